/*
 * Acts as a scene switcher for testing. It always calls RegisterTable.Register on construction.
 * When IsTestMode is set, it keeps the object across scene loads, lays out one button for each
 * CustomSceneConfig value above 2, closes the loading screen, and draws a "LoadScene" toggle that
 * shows those buttons. Otherwise it changes to the Login scene, but only when a PlayerDataService
 * instance exists.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using CyterixSTL;
using Cyterix;

[AddComponentMenu("Main/GameFlowMain")]
public class GameFlowMain : CyterixComponent {
    private Rect mLoadSceneBtnRect;
    private bool mIsShowLoadScene;

    /// <summary>
    /// A public field, so Unity can serialize it and set it from the Inspector; it defaults to
    /// true.
    /// </summary>
    public bool IsTestMode = true;

    private CyterixSTL.Dictionary<CustomSceneConfig, Rect> mLoadSceneBtnRects = new CyterixSTL.Dictionary<CustomSceneConfig, Rect>();

    #region Construct
    protected override void OnConstructor() {
        if(IsTestMode) {
            GameObject.DontDestroyOnLoad(this);
        }

        RegisterTable.Register();
    }
    #endregion Construct

    #region Init
    protected override void OnInit() {
        if(IsTestMode) {
            // The toggle sits 350 px from the right edge, 150 px wide and 25 px high.
            mLoadSceneBtnRect = new Rect(Screen.width - 350, 0, 150, 25);
            int height = 25;
            int i = 0;
            foreach(CustomSceneConfig sc in Enum.GetValues(typeof(CustomSceneConfig))) {
                // Only values above 2 get a button. The i-th kept value sits at y = 25 × (i + 1),
                // so the first is at 25, just under the toggle, and the second is at 50.
                if((int)sc > 2) {
                    mLoadSceneBtnRects.Add(sc, new Rect(Screen.width - 350, height * (i+1), 150, height));
                    i ++;
                }
            }
            InstanceService<LoadingService>.Instance.Close();
        } else if(!InstanceService<PlayerDataService>.IsNull()) {
            InstanceService<SceneService>.Instance.ChangeScene(CustomSceneConfig.Login.ConvertCustomEnum<SceneConfig>());
        }
    }
    #endregion Init

    /// <summary>
    /// GUI.Button returns true on the frame it is clicked, so each click flips the toggle once.
    /// </summary>
    private void OnGUI() {
        if(IsTestMode) {
            if(GUI.Button(mLoadSceneBtnRect, "LoadScene")) {
                mIsShowLoadScene = !mIsShowLoadScene;
            }
            if(mIsShowLoadScene) {
                foreach(var kvp in mLoadSceneBtnRects) {
                    if(GUI.Button(kvp.Value, kvp.Key.ToString())) {
                        InstanceService<SceneService>.Instance.ChangeScene(kvp.Key.ConvertCustomEnum<SceneConfig>());
                        // Hides the list after a scene is chosen.
                        mIsShowLoadScene = false;
                    }
                }
            }
        }
    }
}
