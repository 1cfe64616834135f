/*
 * Registers the core singleton services, from scenes, tables, login and network to the Google Play
 * Games and Facebook services. In test mode it also draws a button that saves debug logs to the
 * server. GameSingleton and RegisterTable read _UseAnalytics and _IsUseTableAssets through its
 * Instance.
 */
using UnityEngine;
using Cyterix;

[AddComponentMenu("Essential/SingletonService")]
public class SingletonService : Cyterix.SingletonService
{

    protected override void OnPreInit()
    {
        base.Register(typeof(SceneService));
        base.Register(typeof(MenuService));
        base.Register(typeof(MouseService));
        base.Register(typeof(ResourceGroupService));
        base.Register(typeof(WidgetFactoryService));
        base.Register(typeof(LayoutService));
        base.Register(typeof(FPSService));
        base.Register(typeof(SmartFoxService));
        base.Register(typeof(TableService));
        base.Register(typeof(MixerService));
        base.Register(typeof(LoginService));
        base.Register(typeof(LoadingService));
        base.Register(typeof(NetworkService));
        base.Register(typeof(GooglePlayGameUnityService));
        base.Register(typeof(FacebookService));
    }

    private float mButtonHeigth;
    private float mButtonWidth = 150f;
    void OnGUI()
    {
        if (_IsTestModel)
        {
            // The height is 70 scaled by GuiService.ScreenProportion.y and recomputed on every
            // OnGUI call, while the width stays at 150 pixels. For example, with a proportion of
            // 0.5 the button is 150 by 35 at (Screen.width - 150, Screen.height - 35), flush with
            // the bottom-right corner.
            mButtonHeigth = 70 * GuiService.ScreenProportion.y;
            if (GUI.Button(new Rect(Screen.width - mButtonWidth,
                Screen.height - mButtonHeigth, mButtonWidth,
                mButtonHeigth), "save logs to server"))
            {
                DebugService.Instance.SaveToServer();
            }
        }
    }
}
