/*
 * Loads the asset bundles that mission_assetbundles lists for a mission, one at a time in order,
 * then runs a callback. SetMissionResouce picks the mission, and LoadMissionResource starts the
 * load at most once per pick. The private loader advances mIndex only from each load's completion
 * callback, so the next asset is requested only after the previous one finishes. Assets named
 * after the adv_story_map or teach_dialog tables fill those tables by group instead, and a waiting
 * box covers the load unless the mission changes scene.
 */
using System;
using UnityEngine;
using System.Collections;
using Cyterix;

public class MissionResourceService : Singleton<MissionResourceService>
{
	public delegate void OnLoadCompleteFunPtr();

	/// <summary>
	/// Name fragments matched with Contains to choose each asset's bundle type and resource group.
	/// </summary>
	private const string AdvPlace = "adv_place";
	private const string AdvBgm = "adv_bgm";
	private const string AdvSe = "adv_se";
	private const string AdvNpc = "adv_npc";
	private const string AdvCg = "adv_cg";
	private const string AdvBgPack = "adv_bg_pack";
	private const string AdvTeach = "adv_teach";
	private const string AdvPet = "p_mon_";

	private readonly TableService.Table mAdvStoryMapTable;
	private readonly TableService.Table mTeachDialogTable;
	private readonly TableService.Table mMissionAssetbundles;
	private mission.row mLoadMission;
	private bool mIsLoad = false;
	/// <summary>
	/// Index of the next asset in the current list; every step of the chained load shares it, and
	/// SetMissionResouce resets it to 0.
	/// </summary>
	private int mIndex = 0;
	private OnLoadCompleteFunPtr OnLoadComplete;
	private string mCurrentAssetBundleType;

	public MissionResourceService()
	{
		mAdvStoryMapTable = InstanceService<TableService>.Instance.GetTable(typeof(adv_story_map));
		// Auto clear is off for both story tables; this service empties them itself with RemoveAll
		// before each load and on unload.
		mAdvStoryMapTable.IsAutoClear = false;

		mTeachDialogTable = InstanceService<TableService>.Instance.GetTable(typeof(teach_dialog));
		mTeachDialogTable.IsAutoClear = false;

		mMissionAssetbundles = InstanceService<TableService>.Instance.GetTable(typeof (mission_assetbundles));
	}

	public void SetMissionResouce(mission.row mission_row)
	{
		mLoadMission = mission_row;
		mIsLoad = false;
		mIndex = 0;
		OnLoadComplete = null;
	}

	public void LoadMissionResource(OnLoadCompleteFunPtr callback)
	{
		// With no mission set, or with a load already started, the callback runs at once and
		// nothing is loaded.
		if (mLoadMission == null || mIsLoad) 
        {
			if(callback!=null) 
            {
				callback();
			}
			return;
		}
		mIsLoad = true;
		StartLoadMissionResource (mLoadMission, callback);

	}

	public void UnLoadMissionResource()
	{
		Singleton<GameResourceGroupService>.Instance.UnLoadAssetBundles(mCurrentAssetBundleType);
		mAdvStoryMapTable.RemoveAll ();
		mTeachDialogTable.RemoveAll ();
	}

	private void StartLoadMissionResource(mission.row mission_row, OnLoadCompleteFunPtr callback)
	{
        if (!Singleton<MissionEventService>.Instance.IsNeedChangeScene(mission_row))
        {
            InstanceService<GameMessageBox>.Instance.Show(GameMessage.Waiting);
        }
	    
        // Example: mission id 12 gives the bundle type mission_12, which UnLoadMissionResource
        // later unloads.
        mCurrentAssetBundleType = string.Format("mission_{0}",mission_row.id);
		InstanceService<ResourceGroupService>.Instance.CreateAssetBundleType(mCurrentAssetBundleType);

		mission_assetbundles.row row = (mission_assetbundles.row)mMissionAssetbundles.Find(mission_row.id);

		// Also returns here, hiding the waiting box if it was just shown.
		if (row == null || row.Assetbundles == null) 
        {
			if (!Singleton<MissionEventService>.Instance.IsNeedChangeScene(mission_row))
			{
				InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
			}
			if(callback!=null) 
            {
				callback();
			}
			return;
		}

		mAdvStoryMapTable.RemoveAll ();
		mTeachDialogTable.RemoveAll ();

		OnLoadComplete = callback;
		StartLoadMissionResource (row.Assetbundles,mCurrentAssetBundleType);
	}

	private void StartLoadMissionResource(string[] assetbundles,string type)
	{
		// Once every asset is done, the waiting box is hidden and OnLoadComplete runs. The scene
		// check here uses StageService's current player mission, not the mission passed in.
		if (mIndex < assetbundles.Length) 
        {
            string asset = assetbundles[mIndex];
            ResourceGroupService.ResourceGroup groupType = GetResourceGroup (asset);

			string temp = type;
            // Shared adv assets go under the Common bundle type, and p_mon_ assets under a type
            // looked up by ResourceGroupService; any other asset is registered as a file under the
            // mission's own type.
            if (asset.Contains(AdvPlace) || asset.Contains(AdvBgm) || asset.Contains(AdvSe) 
              || asset.Contains(AdvNpc) || asset.Contains(AdvCg) || asset.Contains(AdvBgPack) || asset.Contains(AdvTeach))
            {
                
                temp = AssetBundleType.Common.ToString();
            }
            else if(asset.Contains(AdvPet))
            {
				temp = InstanceService<ResourceGroupService>.Instance.GetAssetBundleType(asset,AssetBundleType.Common.ToString());
			}
            else 
            {
				InstanceService<ResourceGroupService>.Instance.CreateAssetBundleFile(type, asset, groupType);
			}

			// Table assets are handed to IsLoadTable, whose LoadTable step advances mIndex; all
			// other assets are fetched here and advance mIndex in the callback.
			if (!IsLoadTable (assetbundles, type, asset)) 
            {
				Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl (temp, groupType, asset, (result, rs, name) => 
                {

                    // NPC and teach bundles also need their text asset, named text_ plus the asset
                    // name, before the chain moves on.
                    if (asset.Contains(AdvNpc) || asset.Contains(AdvTeach)) 
                    {
						string textAssetString = string.Format("text_{0}",asset);
						Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl (temp, ResourceGroupService.ResourceGroup.StorySceneTable, textAssetString, (result1, rs1, name1) => 
                        {
							mIndex ++;
							StartLoadMissionResource (assetbundles, type);
						});
					} 
                    else 
                    {
						mIndex ++;
						StartLoadMissionResource (assetbundles, type);
					}
				});
			}
		} 
        else if(OnLoadComplete != null) 
        {
            if (!Singleton<MissionEventService>.Instance.IsNeedChangeScene(InstanceService<StageService>.Instance.CurrentPlayerMission.MissionRow))
            {
                InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
            }
            
            OnLoadComplete();
		}
	}

    /// <summary>
    /// Example: a name containing adv_bgm maps to AudioFile, and a name matching none of the
    /// fragments maps to None; adv_place is tested first.
    /// </summary>
    private ResourceGroupService.ResourceGroup GetResourceGroup(string asset)
    {
        ResourceGroupService.ResourceGroup type = ResourceGroupService.ResourceGroup.None;
        if (asset.Contains(AdvPlace))
        {
            type = ResourceGroupService.ResourceGroup.StorySceneTable;
        }
        else if (asset.Contains(AdvBgm) || asset.Contains(AdvSe))
        {
            type = ResourceGroupService.ResourceGroup.AudioFile;
        }

        else if (asset.Contains(AdvNpc) || asset.Contains(AdvCg) 
           || asset.Contains(AdvBgPack) || asset.Contains(AdvTeach))
        {
            type = ResourceGroupService.ResourceGroup.Other;
        }

        return type;
    }

	private bool IsLoadTable(string[] assetbundles,string type, string asset)
	{
        TableService.Table table;
		// Matches when the table's Name appears in the asset name. A false result tells the caller
		// to load the asset normally.
		if (asset.Contains (mAdvStoryMapTable.Name)) {
            table = mAdvStoryMapTable;
		} else if (asset.Contains (mTeachDialogTable.Name)) {
			table = mTeachDialogTable;
		} else {
			return false;
		}

		// A Url table takes the asset name as its source and waits for that bundle to download
		// into Common before selecting rows.
		if(table.TableAssetType == TableService.Table.AssetType.Url)
		{
			table.TableSource = asset;
			Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl (AssetBundleType.Common, ResourceGroupService.ResourceGroup.StorySceneTable, asset,
			                                                                  (aa, bb, cc) => {
				InstanceService<ResourceGroupService>.Instance.StartCoroutine (LoadTable (table, assetbundles,type, asset));
			});

		}
		else
		{
			InstanceService<ResourceGroupService>.Instance.StartCoroutine (LoadTable (table,assetbundles,type,asset));
		}
		return true;

	}

	private IEnumerator LoadTable(TableService.Table table, string[] assetbundles,string type, string asset)
	{

		int group_id = -1;
		// The group id is the text after the last underscore: an asset ending in _105 selects rows
		// where group_id = 105. With no underscore the whole name is parsed. A parse failure is
		// logged and the chain still moves on.
		if (int.TryParse (asset.Substring(asset.LastIndexOf('_')+1), out group_id)) 
        {
			yield return InstanceService<ResourceGroupService>.Instance.StartCoroutine (table.WaitSelectLoad (string.Format ("group_id = {0}", group_id)));
		} 
        else 
        {
			CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Error, "MissionResourceService : LoadTable => asset parse fail! asset ="+asset);
		}

        mIndex ++;
        StartLoadMissionResource (assetbundles,type);
	}

}
