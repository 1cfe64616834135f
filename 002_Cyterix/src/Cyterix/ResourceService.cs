/*
 * Caches Unity assets by file name for a generic service and loads them through
 * ResourceGroupService under a group that subclasses can choose. It also starts URL downloads,
 * capping them at ten in flight with a counter that only the completion and failure callbacks
 * decrement.
 */
using UnityEngine;
using System.Collections;

using Cyterix;

namespace Cyterix
{
using CyterixSTL;

public class ResourceService<T> : InstanceService<T> where T : class
{
	/// <summary>
	/// A failed load is stored as a null entry, so a later Load with the same file name returns
	/// early and does not retry.
	/// </summary>
	protected Dictionary<string, UnityEngine.Object> mResources = new Dictionary<string, UnityEngine.Object>();
	/// <summary>
	/// Overrides of OnLoadFromUrlComplete or OnLoadFromUrlFailed must call base, or this count
	/// never drops and later downloads wait forever.
	/// </summary>
	private int mLoadingThreads = 0;

	/// <summary>
	/// Subclasses override this to load from a different resource group.
	/// </summary>
	protected virtual ResourceGroupService.ResourceGroup GetResourceGroup() {
		return ResourceGroupService.ResourceGroup.General;
	}

	protected virtual void Load(string file)
	{
		if (!mResources.ContainsKey(file)) {
            UnityEngine.Object asset = InstanceService<ResourceGroupService>.Instance.LoadResource(GetResourceGroup(), file);
            mResources.Add(file, asset);
            // A TextureService failure is logged as a warning and any other service's failure as
            // an error. Nothing is logged once ResourceGroupService is destroyed.
            if (asset == null && !InstanceService<ResourceGroupService>.Instance.IsDestroyed) {
                if (GetType() == typeof(TextureService)) {
                    CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Warning, this + " load '" + file + "' failed!!!");
                }
                else {
					CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, this + " load '" + file + "' failed!!!");
				}
            }
		}
	}
	
	protected virtual IEnumerator LoadFromUrl(string file)
	{
		if(string.IsNullOrEmpty(file))
		{
			CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, this + " file name is null or empty!!!");
			yield break;
		}
		
		// Yields one frame at a time, so an eleventh request waits until a callback brings the
		// count down to nine.
		while(mLoadingThreads >= 10)
			yield return false;
		
		++mLoadingThreads;
		CyterixNetwork network = new CyterixNetwork(file);
		network.IsCheckExtraData = false;
		network.IsUseDefaultRootUrl = false;
		network.IsUseVerifyCode = false;
		network.OnWWWCallback = OnWWWCallback;
		network.OnLoadDataCompleteCallback = OnLoadFromUrlComplete;
		network.OnLoadDataFailedCallback = OnLoadFromUrlFailed;
		// The file name travels with the request so the callbacks can tell which file finished.
		network.UserData = file;
		yield return StartCoroutine(network.SendData());
	}
	
	protected virtual void OnWWWCallback(CyterixNetwork.WebData webData) {}
	protected virtual void OnLoadFromUrlComplete(CyterixNetwork.WebData webData) 
	{
		--mLoadingThreads;
	}
	
	protected virtual void OnLoadFromUrlFailed(CyterixNetwork.WebData webData) 
	{
		--mLoadingThreads;
	}
}
}
