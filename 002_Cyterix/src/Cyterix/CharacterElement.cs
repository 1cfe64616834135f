/*
 * Loads and shares the meshes of a character's parts, one part per element. The first IsLoaded
 * query for a key starts a coroutine that loads the asset bundle and then the part's renderer
 * object and bone names into a static cache entry. Later queries only report whether that entry is
 * done. After that, GetSkinnedMeshRenderer clones the renderer and records its materials, which
 * the texture and color setters then change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cyterix;

namespace Cyterix
{
	public class CharacterElement {
		public string characterName;
		public string name;
		public string bundleName;
		/// <summary>
		/// Cached state for one key; materials stays null until a renderer has been cloned.
		/// </summary>
		class CharacterElementData{
			public Object rendererObject;
			public Material[] materials;
			public StringHolder bone;
			public bool isDone;
		}
		/// <summary>
		/// Shared by all elements and keyed by bundle, character and part name, so each such
		/// element loads once.
		/// </summary>
		static Dictionary<string,CharacterElementData> mBundleList = new Dictionary<string, CharacterElementData>();
		private string mVersion;
		
		/// <summary>
		/// Joins the names with '|', so bundle "b", character "c" and part "arm" give "b|c|arm";
		/// elements with equal names share one entry.
		/// </summary>
		private string DataKey{
			get{ return bundleName + "|" + characterName + "|" + name; }
		}
		
		public CharacterElement(string characterName,string name, string bundleName, string version){
			this.characterName = characterName;
			this.name = name;
			this.bundleName = bundleName;
			mVersion = version;
		}
		
		/// <summary>
		/// The entry is added before the load starts, so a query made while loading finds the key
		/// and does not start a second load.
		/// </summary>
		public bool IsLoaded{
			get{
				if(!mBundleList.ContainsKey(DataKey)){
					CharacterElementData data = new CharacterElementData();
					mBundleList.Add(DataKey,data);
					InstanceService<ResourceGroupService>.Instance.StartCoroutine(LoadAsset());
				}
				if(!mBundleList[DataKey].isDone){
					return false;
				}
				return true;
			}
		}
		
		IEnumerator LoadAsset(){
			yield return InstanceService<ResourceGroupService>.Instance.StartCoroutine(
				InstanceService<ResourceGroupService>.Instance.LoadAssetBundle(AssetBundleType.InitGame.ToString(),ResourceGroupService.ResourceGroup.Model,bundleName + ".unity3d",mVersion)
			);
			// Resource names join character and part names, for example "c_rendererobject_arm".
			mBundleList[DataKey].rendererObject = InstanceService<ResourceGroupService>.Instance.LoadResource(ResourceGroupService.ResourceGroup.Model,characterName + "_rendererobject_" + name, null, true);
			mBundleList[DataKey].bone = (StringHolder)InstanceService<ResourceGroupService>.Instance.LoadResource(ResourceGroupService.ResourceGroup.Model,characterName + "_bonenames_" + name, null, true);
			
			// Set last, so IsLoaded turns true only once both resources are stored.
			mBundleList[DataKey].isDone = true;
		}
		
		/// <summary>
		/// Call only after IsLoaded returns true. Each call makes a new clone and replaces the
		/// entry's materials with that clone's, so the setters act on the latest clone for this
		/// key.
		/// </summary>
		public SkinnedMeshRenderer GetSkinnedMeshRenderer(){
			GameObject go = (GameObject)Object.Instantiate(mBundleList[DataKey].rendererObject);
			Renderer r = go.GetComponent<Renderer>();
			mBundleList[DataKey].materials = r.GetComponent<Renderer>().materials;
			return (SkinnedMeshRenderer)r;
		}
		
		public string[] GetBoneNames(){
			StringHolder holder = mBundleList[DataKey].bone;
			return holder.content;
		}
		
		/// <summary>
		/// Does nothing until GetSkinnedMeshRenderer has been called for this key.
		/// </summary>
		public void SetTexture(Texture texture){
			if(mBundleList[DataKey].materials!=null){
				for(int i=0;i< mBundleList[DataKey].materials.Length;i++){
					mBundleList[DataKey].materials[i].mainTexture = texture;
				}
			}
		}

		public void SetTexture(string name, Texture texture)
	    {
	        if (mBundleList[DataKey].materials != null)
	        {
	            for (int i = 0; i < mBundleList[DataKey].materials.Length; i++)
	            {
	                mBundleList[DataKey].materials[i].SetTexture(name, texture);
	            }
	        }
	    }


	    public void SetColor(string name, Color color)
	    {
	        if (mBundleList[DataKey].materials != null)
	        {
	            for (int i = 0; i < mBundleList[DataKey].materials.Length; i++)
	            {
	                mBundleList[DataKey].materials[i].SetColor(name, color);
	            }
	        }
	    }
	}
}
