/*
 * Loads cutscene prefabs under a play name, instantiates them, and plays or stops them on demand.
 * mLoadDataList maps each play name to a CutsceneData and holds null while the first load is in
 * flight, so lookups must tell a missing entry apart from one still loading. CutsceneData tracks
 * the cutscene components of one instance and counts asset load callbacks to decide when it is
 * ready. LateUpdate polls every entry so that a finished play switches back to stop and fires its
 * callback once. The usual order is LoadCutscene then PlayCutscene, or the PlayCutscene overload
 * that does both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cyterix;

public class CutsceneService : InstanceService<CutsceneService>
{
	public delegate void OnLoadFinishFunPtr();
	public delegate void OnPlayFinishFunPtr();

	/// <summary>
	/// Wraps one instantiated cutscene object. The play/stop state it keeps is read by Update and
	/// by the load callback to decide whether the object stays visible.
	/// </summary>
	public class CutsceneData
	{
		public enum CutsceneBehaviorType
		{
			play = 0,
			stop,
		}

		public OnPlayFinishFunPtr OnPlayFinish;
		public OnLoadFinishFunPtr OnLoadCutsceneAssetComplete;

		private bool mIsLoadComplete;
		public bool IsLoadComplete
		{
			get{ return mIsLoadComplete;}
		}

		/// <summary>
		/// Incremented once per finished asset load. Loading counts as complete when the counter
		/// reaches the number of collected Cutscene components.
		/// </summary>
		private int mLoadCompleteCount;
		private GameObject mGameObj;
		public GameObject GameObj
		{
			get{ return mGameObj;}
		}

		private ActionData mActionData;

		private CyterixSTL.List<Cutscene> mCutsceneList = new CyterixSTL.List<Cutscene>();

		private CutsceneBehaviorType mCurrentBehaviorType = CutsceneBehaviorType.stop;

		public void AddCutscene(GameObject obj)
		{
			if( obj == null )
				return;

			mGameObj = obj;
			// If no component is returned, the object counts as already loaded by bumping the
			// counter instead of waiting for a callback.
			ActionLoadAssetComp loadAssetComp = obj.AddComponent<ActionLoadAssetComp>();
			if( loadAssetComp == null )
			{
				mLoadCompleteCount ++;
			}
			else
			{
				loadAssetComp.OnLoadAssetComplete = LoadCutsceneAssetComplete;
			}

			// Only the first Cutscene found below the object is collected. If none is found the
			// list stays empty, so the first load callback already meets the completion count of
			// zero.
			Cutscene cutscene = obj.GetComponentInChildren<Cutscene>();
			if( cutscene )
			{
				mCutsceneList.Add(cutscene);
			}
			else
			{
				CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "GameObject found cutscene fail obj name = " + obj.name );
			}

			mActionData = obj.AddComponent<ActionData>();
		}

		public void AddCutscene(Cutscene cutscene)
		{
			mCutsceneList.Add(cutscene);
		}

		public void ChangeFx()
		{
			mGameObj.SetActive(true);
			// Rewinds the counter so that one more load callback completes the reload. With one
			// cutscene it is set to 0, and the next callback makes it 1, which meets the count.
			mLoadCompleteCount = mCutsceneList.Count - 1;
			// find fx
			ActionLoadAssetComp loadAssetComp = mGameObj.GetComponent<ActionLoadAssetComp>();
			if( loadAssetComp != null )
			{
				loadAssetComp.FindNeedWaitComp();
			}
		}

		/// <summary>
		/// The object is hidden again after every load callback, loaded or not, so it stays
		/// invisible until it plays; a play started from the completion callback keeps it shown.
		/// </summary>
		private void LoadCutsceneAssetComplete( string name )
		{
			mLoadCompleteCount ++;
			if( mLoadCompleteCount >= mCutsceneList.Count )
			{
				mIsLoadComplete = true;
				if( OnLoadCutsceneAssetComplete != null )
				{
					OnLoadCutsceneAssetComplete();
				}
			}
			if( mCurrentBehaviorType != CutsceneBehaviorType.play )
				mGameObj.SetActive(false);
		}

		public void SetCutsceneBehavior(CutsceneBehaviorType type)
		{
			// Requests made before loading completes are dropped, and the state does not change.
			if( mIsLoadComplete == false )
				return;

			if( type == CutsceneBehaviorType.play )
			{
				// The object is shown before Play is called, and hidden only after Stop has run on
				// every cutscene.
				mGameObj.SetActive(true);
			}

			for( int i = 0; i < mCutsceneList.Count; ++i )
			{
				switch(type)
				{
				case CutsceneBehaviorType.play:
					mCutsceneList[i].Play();
					break;
				case CutsceneBehaviorType.stop:
					mCutsceneList[i].Stop();
					break;
				}
			}

			if( type == CutsceneBehaviorType.stop )
			{
				mGameObj.SetActive(false);
			}

			// Stored last. Update only polls while this is play.
			mCurrentBehaviorType = type;
		}

		public void Update()
		{
			if( mCurrentBehaviorType != CutsceneBehaviorType.play )
				return;

			// Any cutscene still playing delays the finish to a later frame.
			foreach( Cutscene cutscene in mCutsceneList )
			{
				if( cutscene.playing )
					return;
			}

			// The finish also waits for the ActionData's PlayingCount to drop to zero or below.
			// Without ActionData, only the cutscenes count.
			if( mActionData == null || mActionData.PlayingCount <= 0 )
			{
				// The state goes to stop before the callback, so later frames skip this check and
				// the callback fires once per play.
				mCurrentBehaviorType = CutsceneBehaviorType.stop;

				if( OnPlayFinish != null )
				{
					OnPlayFinish();
				}

				mGameObj.SetActive(false);
			}
		}

		public void SetCutscentActionData(ICutsceneActionData cutsceneActionData)
		{
			if( mActionData != null )
			{
				mActionData.SetCutscentActionData(cutsceneActionData);
			}
		}

		public void ClearConnectObj()
		{
			// Expects a MirrorPointComp on the root cutscene object.
			MirrorPointComp mirrorComp = mGameObj.GetComponent<MirrorPointComp>();
			mirrorComp.ClearConnectObject();
		}

		public void ChangeConnectObject(Action_ConnectObject.Player attackPlayerType, string selfObjectName, string[] enemyObjectNames)
		{
			MirrorPointComp mirrorComp = mGameObj.GetComponent<MirrorPointComp>();
			mirrorComp.ChangeConnectObject(attackPlayerType, selfObjectName, enemyObjectNames);
		}

		public void ChangeConnectObject(string cutsceneObjectName, string[] objectNames)
		{
			MirrorPointComp mirrorComp = mGameObj.GetComponent<MirrorPointComp>();
			mirrorComp.ChangeConnectObject(cutsceneObjectName, objectNames);
		}

		public void ClearActionData()
		{
			if( mActionData != null )
			{
				mActionData.ClearCutsceneActionData();
			}
		}
	}

	/// <summary>
	/// Maps a play name to its loaded data. A null value marks a load that has started but has not
	/// produced an instance yet.
	/// </summary>
	private CyterixSTL.Dictionary<string, CutsceneData> mLoadDataList = new CyterixSTL.Dictionary<string, CutsceneData>();

	protected override void OnConstructor ()
	{
	}

	protected override void OnUpdate(float dt)
	{
	}

	/// <summary>
	/// Runs each frame after Update and drives every entry's finish check.
	/// </summary>
	void LateUpdate()
	{
		if( null != mLoadDataList )
		{
			foreach( CutsceneData aCutsceneData in mLoadDataList.Values )
			{
				if( null != aCutsceneData )
					aCutsceneData.Update();
			}
		}
	}

	public void LoadCutscene(string playName, OnLoadFinishFunPtr finishCallback, string fileName, string[] fxList = null)
	{
		LoadCutscene( playName, finishCallback, new string[]{fileName}, fxList);
	}
	public void LoadCutscene(string playName, OnLoadFinishFunPtr finishCallback, string[] fileNameList, string[] fxList)
	{
		if( mLoadDataList.ContainsKey(playName) == false )
		{
			// The placeholder reserves the name, so repeat calls during loading take the else
			// branch instead of starting another load.
			mLoadDataList.Add(playName, null);

			for( int i = 0; i < fileNameList.Length; ++i )
			{
				Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(CyterixConvert.ConvertCustomEnum<AssetBundleType>( CustomAssetBundleType.Battle ), ResourceGroupService.ResourceGroup.Package, fileNameList[i], delegate(UnityEngine.Object res, ResourceGroupService.ResourceGroup group, string file) {
					// If the URL load gave nothing, the resource is looked up in the Battle
					// package group directly.
					if (res == null)
						res = InstanceService<ResourceGroupService>.Instance.LoadResource(ResourceGroupService.ResourceGroup.Package, file, CustomAssetBundleType.Battle.ToString());

					if( res != null )
					{
						GameObject gameObj = (GameObject) GameObject.Instantiate( res );
						// Named after the play name rather than the file.
						gameObj.name = playName;

						if( fxList != null && fxList.Length > 0 )
						{
							SetCutsceneFx(gameObj, fxList);
						}

						CutsceneData data = new CutsceneData();
						data.AddCutscene(gameObj);
						mLoadDataList[playName] = data;

						// The caller's callback fires when the CutsceneData reports all assets
						// loaded, not when instantiation finishes.
						mLoadDataList[playName].OnLoadCutsceneAssetComplete = delegate() {
							if( finishCallback != null )
							{
								finishCallback();
							}
						};

					}
					else
					{
						// On failure the name is freed so a later call can retry, and
						// finishCallback still runs. A play chained to it then finds no data and
						// returns null.
						mLoadDataList.Remove(playName);
						if( finishCallback != null )
						{
							finishCallback();
						}
					}

				});
			}
		}
		else
		{
			// For a name already known, new fx names trigger a reload through ChangeFx and the
			// callback waits for it. Without fx the callback runs at once.
			if( fxList != null && fxList.Length > 0 )
			{
				mLoadDataList[playName].ChangeFx();
				SetCutsceneFx(mLoadDataList[playName].GameObj, fxList);

				mLoadDataList[playName].OnLoadCutsceneAssetComplete = delegate() {
							if( finishCallback != null )
							{
								finishCallback();
							}
						};
			}
			else
			{
				if( finishCallback != null )
				{
					finishCallback();
				}
			}
		}
	}

	private void SetCutsceneFx(GameObject obj, string[] fxList)
	{
		Action_PlayFx playFxComp = obj.GetComponentInChildren<Action_PlayFx>();
		if( playFxComp != null )
		{
			int count = 0;
			if( playFxComp._FxData.Length != fxList.Length )
			{
				// Only the shorter length is applied. Three names for two fx slots fill two slots,
				// the third name is ignored, and a warning is logged.
				count = fxList.Length > playFxComp._FxData.Length ? playFxComp._FxData.Length : fxList.Length;
				CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "SetCutsceneFx fx._FxData.Length != fxList.Length  " );
			}
			else
			{
				count = playFxComp._FxData.Length;
			}

			for( int i = 0 ; i < count ; ++i )
			{
				playFxComp._FxData[i]._FxName = fxList[i];
			}
			playFxComp.LoadFx();
		}
		else if( playFxComp == null )
		{
			CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "SetCutsceneFx fail  fx = null" );
		}
	}

	public void PlayCutscene(string playName, ICutsceneActionData cutsceneActionData, OnPlayFinishFunPtr finishCallback, string fileName, string[] fxList = null)
	{
		PlayCutscene( playName, cutsceneActionData, finishCallback, new string[]{fileName}, fxList);
	}
	public void PlayCutscene(string playName, ICutsceneActionData cutsceneActionData, OnPlayFinishFunPtr finishCallback, string[] fileNameList, string[] fxList = null)
	{
		// Play is chained to the load callback, so it runs after the assets finish loading or
		// after a failed load.
		LoadCutscene(playName, delegate() {
			PlayCutscene(playName, cutsceneActionData, finishCallback);
		}, fileNameList, fxList);
	}
	public CutsceneData PlayCutscene(string playName, ICutsceneActionData cutsceneActionData = null, OnPlayFinishFunPtr finishCallback = null)
	{
		if( mLoadDataList.ContainsKey(playName) == false )
		{
			CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "CutsceneService : PlayCutscene => Have no LoadData PlayName = " + playName );
			return null;
		}

		CutsceneData data = mLoadDataList[playName];
		if( data == null )
		{
			CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "CutsceneService : PlayCutscene => LoadData still loading PlayName = " + playName );
			return null;
		}
		data.SetCutscentActionData(cutsceneActionData);
		data.SetCutsceneBehavior(CutsceneData.CutsceneBehaviorType.play);
		// OnPlayFinish is replaced on every play, so only the latest finishCallback is called.
		data.OnPlayFinish = delegate() {
			if( finishCallback != null )
			{
				finishCallback();
			}
		};

		// The returned data lets callers adjust the running cutscene. Null means the entry is
		// missing or still loading.
		return data;
	}

	public void StopCutscene(string playName)
	{
		if( playName != null && mLoadDataList.ContainsKey(playName) == true && mLoadDataList[playName] != null )
		{
			mLoadDataList[playName].SetCutsceneBehavior(CutsceneData.CutsceneBehaviorType.stop);
		}
		else
		{
			CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "Not found cutscene  playName = " + playName );
		}
	}
	
	public void ClearConnectObj(string playName)
	{
		if( playName != null && mLoadDataList.ContainsKey(playName) == true && mLoadDataList[playName] != null )
		{
			mLoadDataList[playName].ClearConnectObj();
		}
	}

	public void ChangeConnectObject(string playName, Action_ConnectObject.Player attackPlayerType, string selfObjectName, string[] enemyObjectNames)
	{
		if( mLoadDataList.ContainsKey(playName) == true && mLoadDataList[playName] != null )
		{
			mLoadDataList[playName].ChangeConnectObject(attackPlayerType, selfObjectName, enemyObjectNames);
		}
		else
		{
			CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "On SetSide Not found cutscene  playName = " + playName );
		}
	}

	public void ChangeConnectObject(string playName, string cutsceneObjectName, params string[] objectNames)
	{
		if( mLoadDataList.ContainsKey(playName) == true && mLoadDataList[playName] != null )
		{
			mLoadDataList[playName].ChangeConnectObject(cutsceneObjectName, objectNames);
		}
		else
		{
			CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Warning, "On SetSide Not found cutscene  playName = " + playName );
		}
	}

	public CutsceneData GetCutsceneData(string playName)
	{
		if( mLoadDataList.ContainsKey(playName) )
		{
			return mLoadDataList[playName];
		}
		
		return null;
	}

	/// <summary>
	/// Coroutine variant that waits for the URL load and then loads the resource synchronously. It
	/// names the instance after the file, and adds its cutscene to an existing entry instead of
	/// replacing it.
	/// </summary>
	IEnumerator LoadAsset(string playName, string fileName)
	{
		yield return StartCoroutine(InstanceService<ResourceGroupService>.Instance.LoadResourceFromUrl(CustomAssetBundleType.Battle.ToString(), ResourceGroupService.ResourceGroup.Package, fileName));
		UnityEngine.Object res = InstanceService<ResourceGroupService>.Instance.LoadResource(ResourceGroupService.ResourceGroup.Package, fileName);
		
		if( res )
		{
			GameObject gameObj = (GameObject) GameObject.Instantiate( res );
			gameObj.name = fileName;
			if( mLoadDataList.ContainsKey(playName) == false )
			{
				CutsceneData data = new CutsceneData();
				data.AddCutscene(gameObj);
				mLoadDataList.Add(playName, data);
			}
			else
			{
				mLoadDataList[playName].AddCutscene(gameObj);
			}

		}
	}

}
