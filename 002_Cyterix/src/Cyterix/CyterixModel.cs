/*
 * Shows one model instance as a child of this component. It loads the model from the resource
 * group either directly or after a URL download. mShowIdx counts requests: every LoadModel or
 * DestroyModel increments it, so a download that finishes after a newer request does not
 * instantiate its stale result. A static list records downloaded file names so that any later
 * component loads them directly.
 */
using System;
using System.Collections;

namespace Cyterix
{
	public class CyterixModel : CyterixComponent
	{
		public delegate void OnLoadModelCompletedFunPtr();
		
		private static CyterixSTL.List<string> mFileLoadedList = new CyterixSTL.List<string>();
		private string mModelName = "";
		private ResourceGroupService.ResourceGroup mResourceGroup;
		private UnityEngine.GameObject mModel;
		private bool mIsLoading = false;
		private int mShowIdx = 0;
		
		public string ModelName
		{
			get
			{
				return mModelName;
			}
		}
		
		public ResourceGroupService.ResourceGroup ResourceGroup
		{
			get
			{
				return mResourceGroup;
			}
			set
			{
				mResourceGroup = value;
			}
		}
		
		public UnityEngine.GameObject Model
		{
			get
			{
				return mModel;
			}
		}
		
		public void DestroyModel()
		{
			mShowIdx++;
			mModelName = "";
			UnityEngine.Object.DestroyObject(mModel);
		}
		
		/// <summary>
		/// Requesting the current name only reruns the callback, and only when no download is
		/// pending. An empty name clears the model and completes at once. With isUseUrl false the
		/// file is taken straight from the resource group.
		/// </summary>
		public void LoadModel(string assetBundleType, string fileName, string version = null, OnLoadModelCompletedFunPtr onLoadModelCompleted = null, bool isUseUrl = true)
		{
			if(mModelName == fileName)
			{
				if(!mIsLoading && onLoadModelCompleted !=null)
				{
					onLoadModelCompleted();
				}
				return;
			}
			
			mShowIdx++;
			mModelName = fileName;
			if(mModel != null)
			{
				UnityEngine.Object.DestroyObject(mModel);
			}
			if(string.IsNullOrEmpty(fileName))
			{
				if(onLoadModelCompleted !=null)
				{
					onLoadModelCompleted();
				}
				return;
			}
			if(isUseUrl && !IsFileLoaded(fileName))
			{
				StartCoroutine(LoadUrlModel(assetBundleType, fileName, version, onLoadModelCompleted));
				return;
			}
			LoadModelCompleted(fileName, onLoadModelCompleted);
		}
		
		private IEnumerator LoadUrlModel(string assetBundleType, string fileName, string version, OnLoadModelCompletedFunPtr onLoadModelCompleted)
		{
			// Captures the request counter. If LoadModel or DestroyModel runs during the download,
			// the counters differ and neither the model nor the callback is produced.
			int showIdx = mShowIdx;
			mIsLoading = true;
			yield return StartCoroutine(InstanceService<ResourceGroupService>.Instance.LoadResourceFromUrl(assetBundleType, mResourceGroup, fileName, version));
			AddLoadedFile(fileName);
			mIsLoading = false;
			
			if(showIdx == mShowIdx)
			{
				LoadModelCompleted(fileName, onLoadModelCompleted);
			}
		}
		
		private void LoadModelCompleted(string fileName, OnLoadModelCompletedFunPtr onLoadModelCompleted)
		{
			UnityEngine.Object tempModel = InstanceService<ResourceGroupService>.Instance.LoadResource(mResourceGroup, fileName);

			// A missing resource is only logged, and the callback still runs without a new model.
			if(tempModel == null)
			{
				CyterixDebug.Log(CyterixDebug.Type.Graphics, CyterixDebug.Level.Error, "Load model " + fileName + " failed!!!");
			}
			else
			{
				mModel = UnityEngine.Object.Instantiate(tempModel) as UnityEngine.GameObject;
				mModel.transform.parent = transform;
				mModel.transform.localPosition = UnityEngine.Vector3.zero;
				mModel.transform.localRotation = UnityEngine.Quaternion.identity;
			}
			if(onLoadModelCompleted !=null)
			{
				onLoadModelCompleted();
			}
		}
		
		private static void AddLoadedFile(string fileName)
		{	
			if(!IsFileLoaded(fileName))
			{
				mFileLoadedList.Add(fileName);
			}
		}
		
		public static bool IsFileLoaded(string fileName)
		{	
			return mFileLoadedList.Contains(fileName);
		}
	}
}
