/*
 * Runs a preview tool for visual effects. OnLoadData reads config.xml, waits for the InitGame
 * asset bundles, then fetches the model from the Fx group and the effect from the General group.
 * OnInit instantiates that model from the Fx group, so the loading has to finish first. Each
 * frame, F1 to F8 run whatever Menu action is assigned to them. These actions create, start, stop
 * or destroy an effect under the current key, change the model's control state, or play an
 * animation together with a new effect.
 */
using UnityEngine;
using System.Collections;
using System;
using Cyterix;

    [AddComponentMenu("Viewer/Fx")]
    public class ViewerFxMain : CyterixService
    {
        /// <summary>
        /// Actions that can be bound to the function keys; None only logs a warning.
        /// </summary>
        public enum Menu
        {
            None,

            CreateFx,
            StartFx,
            StopFx,
            QuickStopFx,
            DestroyFx,

            Idle,
            Standby,
            Active,
            Action,
        }

        #region 菜单配置
        /// <summary>
        /// Each field picks the action for the function key with the same number; unassigned fields
        /// default to None.
        /// </summary>
        public Menu _F1;
        public Menu _F2;
        public Menu _F3;
        public Menu _F4;
        public Menu _F5;
        public Menu _F6;
        public Menu _F7;
        public Menu _F8;
        #endregion

        public string _FxName = "";
        public string _ModelName = "";
        public string _AnimationName = "";

        private GameObject mObj;
        private GameObject mFx;

        private AnimationPlayer mAnimPlayer;
        private ControlStateComp mControlStateComp;
        /// <summary>
        /// Key under which FxService tracks the effect; it starts as "01", and CreateFx replaces it
        /// with this object's name plus the current time, e.g. "Viewer12.5".
        /// </summary>
        private string mFxKey = "01";

        protected override void OnConstructor()
        {

            SetServiceType(ServiceType.Service_02);
        }

        protected override IEnumerator OnLoadData()
        {
            // The URL handler is subscribed only while config.xml loads and is removed right
            // after, so it reacts to this one load.
            InstanceService<ResourceGroupService>.Instance.OnLoadConfigCallback += Singleton<UrlService>.Instance.OnLoadUrlConfig;
            yield return StartCoroutine(InstanceService<ResourceGroupService>.Instance.LoadConfig("config.xml"));
            CyterixDebug.Log(CyterixDebug.Type.Info, CyterixDebug.Level.Normal, "load config.xml finished");
            InstanceService<ResourceGroupService>.Instance.OnLoadConfigCallback -= Singleton<UrlService>.Instance.OnLoadUrlConfig;

            InstanceService<ResourceGroupService>.Instance.LoadAssetBundles(AssetBundleType.InitGame.ToString());

            float progress = 0f;
            // Polls the bundle progress once per frame until it reaches 1; if it never does, the
            // coroutine never ends.
            while (progress < 1.0f)
            {
                progress = InstanceService<ResourceGroupService>.Instance.GetLoadProgressForAssetBundles();
                yield return false;
            }

            yield return StartCoroutine(InstanceService<ResourceGroupService>.Instance.LoadResourceFromUrl(AssetBundleType.InitGame.ToString(), ResourceGroupService.ResourceGroup.Fx, _ModelName));
            yield return StartCoroutine(InstanceService<ResourceGroupService>.Instance.LoadResourceFromUrl(AssetBundleType.InitGame.ToString(), ResourceGroupService.ResourceGroup.General, _FxName));
        }

        protected override void OnInit()
        {
			// With no model name a bare GameObject serves as the effect parent, and the animation
			// player and control state stay null, so the state keys and the animation step do
			// nothing.
			if (_ModelName != "") {
				mObj = Instantiate (InstanceService<ResourceGroupService>.Instance.LoadResource(ResourceGroupService.ResourceGroup.Fx, _ModelName))as GameObject;
				mAnimPlayer = mObj.GetComponent<AnimationPlayer> ();
				mControlStateComp = mObj.GetComponent<ControlStateComp> ();
			} else {
				mObj = new GameObject ("obj");
			}
        }

        protected override void OnUpdate(float dt)
        {
            // GetKeyDown fires once per press, and several keys pressed in the same frame each run
            // their action in F1 to F8 order.
            if (Input.GetKeyDown(KeyCode.F1))
            {
                Work(_F1);
            }
            if (Input.GetKeyDown(KeyCode.F2))
            {
                Work(_F2);
            }
            if (Input.GetKeyDown(KeyCode.F3))
            {
                Work(_F3);
            }
            if (Input.GetKeyDown(KeyCode.F4))
            {
                Work(_F4);
            }
            if (Input.GetKeyDown(KeyCode.F5))
            {
                Work(_F5);
            }
            if (Input.GetKeyDown(KeyCode.F6))
            {
                Work(_F6);
            }
            if (Input.GetKeyDown(KeyCode.F7))
            {
                Work(_F7);
            }
            if (Input.GetKeyDown(KeyCode.F8))
            {
                Work(_F8);
            }

			// Space doubles the effect's local scale on each press, e.g. 1 to 2 to 4; it needs
			// mFx, which only the Action case sets.
			if (Input.GetKeyDown (KeyCode.Space) && mFx != null) {
				Vector3 scale = mFx.transform.localScale;
				scale *= 2;
				mFx.transform.localScale = scale;
			}
        }

        private void Work(Menu menu)
        {
            switch (menu)
            {
                case Menu.None:
                    Debug.LogWarning("Hi!");
                    break;
                case Menu.CreateFx:
                    // mFx is assigned only by Action, so this guard blocks creation only after
                    // Action has run.
                    if (_FxName != "" && mFx == null)
                    {
                        mFxKey = name + Time.time;

						Debug.LogWarning("CreateFx: "+Time.time);
						InstanceService<FxService>.Instance.CreateFx(mFxKey, _FxName, mObj.transform);
						
						Debug.LogWarning("StartFx: "+Time.time);
                    }
                    break;
                case Menu.StartFx:
                    // Start, stop, quick stop and destroy all target the current mFxKey, which is
                    // the last key CreateFx made, or "01".
                    InstanceService<FxService>.Instance.StartFx(mFxKey);
                    break;
                case Menu.StopFx:
                    InstanceService<FxService>.Instance.StopFx(mFxKey);
                    break;
                case Menu.QuickStopFx:
                    InstanceService<FxService>.Instance.QuickStopFx(mFxKey);
                    break;
                case Menu.DestroyFx:
                    InstanceService<FxService>.Instance.DestroyFx(mFxKey);
                    break;

                case Menu.Idle:
						Debug.LogWarning ("Idle: " + Time.time);
                    // State changes are skipped when the model has no ControlStateComp.
                    if (mControlStateComp != null)
                    {
                        mControlStateComp.ChangeActionType((int)ControlStateComp.ActionType.Idle);
                    }
                    break;
                case Menu.Standby:
						Debug.LogWarning ("Standby: " + Time.time);
                    if (mControlStateComp != null)
                    {
                        mControlStateComp.ChangeActionType((int)ControlStateComp.ActionType.Standby);
                    }
                    break;
                case Menu.Active:
						Debug.LogWarning ("Active: " + Time.time);
                    if (mControlStateComp != null)
                    {
                        mControlStateComp.ChangeActionType((int)ControlStateComp.ActionType.Active);
                    }
                    break;
                case Menu.Action:
                    // Plays the named animation once, and only when both an animation player and a
                    // name exist.
                    if (mAnimPlayer != null && _AnimationName != "")
                    {
                        mAnimPlayer.PlayAnimation(_AnimationName, 1f, WrapMode.Once);
                    }
                    if (_FxName != "")
                    {
                        // Reuses the current key instead of making a new one, and keeps the
                        // returned object so Space scaling can act on it.
                        mFx = InstanceService<FxService>.Instance.CreateFx(mFxKey, _FxName, mObj.transform);
                        InstanceService<FxService>.Instance.StartFx(mFxKey);
                    }
                    break;
            }
        }
    }
