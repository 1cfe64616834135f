/*
 * Switches Unity scenes by name, either at once or after ResourceGroupService's
 * LoadResourceFromUrl coroutine finishes. Each switch sets mIsLoadingScene and calls
 * OnChangeSceneCallback before loading, and OnChangedSceneComplete clears the flag. Adding a scene
 * additively fires the separate OnAddSceneCallback and leaves the flag alone.
 */
namespace Cyterix
{
    using UnityEngine;
    using System.Collections;

	public class SceneService : InstanceService<SceneService>
	{
		#region Deletate

		public delegate void OnChangeSceneCallbackFunPtr();

		public delegate void OnAddSceneCallbackFunPtr();

		#endregion

		#region Variable
		
        /// <summary>
        /// A plain delegate field, so assigning with = replaces any earlier handlers, unlike the
        /// OnAddSceneCallback event.
        /// </summary>
        public OnChangeSceneCallbackFunPtr OnChangeSceneCallback;

		public event OnAddSceneCallbackFunPtr OnAddSceneCallback;

        /// <summary>
        /// Set by the SceneConfig overload of ChangeScene and by WaitLoadScene.
        /// </summary>
        private string mCurrentScene = SceneConfig.Title.ToString();

        private bool mIsLoadingScene;

		#endregion

        #region Property

        public string CurrentScene
        {
            get { return mCurrentScene; }
			set { mCurrentScene = value; }
        }

        public bool IsLoadingScene
        {
            get { return mIsLoadingScene; }
        }

        #endregion

        #region Function

		protected override void OnChangedSceneComplete()
		{
            mIsLoadingScene = false;
		}

        public void ChangeScene(string nextScene)
        {
			CyterixDebug.Log(CyterixDebug.Type.Info, CyterixDebug.Level.Normal, "ChangeScene " + nextScene);

            mIsLoadingScene = true;

            if (OnChangeSceneCallback != null)
            {
                OnChangeSceneCallback();
            }
            
			Application.LoadLevel(nextScene);
        }

        /// <summary>
        /// Resolves the scene name through GetCustomEnumString and stops with an error log when the
        /// result is empty. CurrentScene is then set from the enum's ToString, not from the
        /// resolved name.
        /// </summary>
        public void ChangeScene(SceneConfig nextScene)
        {
			string sceneName = CyterixConvert.GetCustomEnumString<SceneConfig>(nextScene);
			if (string.IsNullOrEmpty(sceneName))
			{
				CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, "ChangeScene failed: " + nextScene);
				return;
			}

			CyterixDebug.Log(CyterixDebug.Type.Info, CyterixDebug.Level.Normal, "ChangeScene " + sceneName);
			
            mIsLoadingScene = true;

            if (OnChangeSceneCallback != null)
            {
                OnChangeSceneCallback();
            }
            
			Application.LoadLevel(sceneName);
            mCurrentScene = nextScene.ToString();
        }

        public void LoadScene(string assetBundleType, string nextScene, ResourceGroupService.ResourceGroup resourceGroup, string version)
        {
			StartCoroutine(WaitLoadScene(assetBundleType, nextScene, resourceGroup, version));
        }

        /// <summary>
        /// CurrentScene is set before the download starts. The level loads only after the
        /// LoadResourceFromUrl coroutine finishes.
        /// </summary>
        public IEnumerator WaitLoadScene(string assetBundleType, string nextScene, ResourceGroupService.ResourceGroup resourceGroup, string version)
        {
			mIsLoadingScene = true;
			
			if (OnChangeSceneCallback != null)
			{
				OnChangeSceneCallback();
			}

			mCurrentScene = nextScene;
			
			yield return StartCoroutine(ResourceGroupService.Instance.LoadResourceFromUrl(assetBundleType, resourceGroup, nextScene, version, null));
			
			Application.LoadLevel(nextScene);
        }

        public void AddScene(string assetBundleType, string addScene, ResourceGroupService.ResourceGroup resourceGroup, string version)
        {
            StartCoroutine(WaitAddScene(assetBundleType, addScene, resourceGroup, version));
        }

        /// <summary>
        /// Loads the fetched scene additively on top of the current one and does not touch
        /// mIsLoadingScene.
        /// </summary>
        public IEnumerator WaitAddScene(string assetBundleType, string addScene, ResourceGroupService.ResourceGroup resourceGroup, string version)
        {
			if (OnAddSceneCallback != null)
			{
				OnAddSceneCallback();
			}

			yield return StartCoroutine(ResourceGroupService.Instance.LoadResourceFromUrl(assetBundleType, resourceGroup, addScene, version, null));
			
			Application.LoadLevelAdditive(addScene);
        }

        #endregion
	}
}
