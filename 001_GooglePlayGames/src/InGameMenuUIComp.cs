/*
 * Drop-down menu with five buttons, each bound by its child path in OnConstructor. Sign-in and
 * village hide the menu after acting, and so does the close button. The system button leaves the
 * menu open. The redemption button opens the browser and also leaves the menu as it is.
 */
using UnityEngine;
using CyterixSTL;
using Cyterix;
/// <summary>
/// 點擊左上角大頭貼後，顯示的下拉選單UI
/// </summary>
public class InGameMenuUIComp : CyterixComponent
{
    private BaseUI mBaseUI;

    protected override void OnConstructor()
    {
        mBaseUI = GetComponent<BaseUI>();

        // Each path must exist under the layout and be a Button, or the cast or the handler
        // assignment fails during construction.
        Button closeButton = (Button)mBaseUI.GetChild("Bg_Image/Close_Button");
        closeButton.OnMouseClick = OnCloseClick;

        Button signInButton = (Button)mBaseUI.GetChild("Bg_Image/SignIn_Button");
        signInButton.OnMouseClick = OnSignInButtonClick;

        Button systemButton = (Button)mBaseUI.GetChild("Bg_Image/System_Button");
        systemButton.OnMouseClick = OnSystemButtonClick;

        Button goVilliageButton = (Button)mBaseUI.GetChild("Bg_Image/GoVilliage_Button");
        goVilliageButton.OnMouseClick = OnGoVilliageButtonClick;

        Button redemptionCodeButton = (Button)mBaseUI.GetChild("Bg_Image/RedemptionCode_Button");
        redemptionCodeButton.OnMouseClick = OnRedemptionCodeButtonClick;
    }
    //簽到按鈕
    private void OnSignInButtonClick(Button button)
    {
        GuiService.Instance.TriggerGuiEvent("DailyRewardWindowVisible_Event", 1, true);
        mBaseUI.IsVisible = false;
    }
    //系統按鈕
    private void OnSystemButtonClick(Button button)
    {
        GuiService.Instance.TriggerGuiEvent("SystemSettingUIVisible_Event", 1, true);
    }
    //布拉山
    private void OnGoVilliageButtonClick(Button button)
    {
        // Changes page only when the world map isn't already showing, so a second press does not
        // replay the fade; the menu is hidden either way.
        if (MenuMainUIComp.Instance.CurrentPage != MenuMainUIComp.PageType.WorldMapUIVisible)
        {
            MenuMainUIComp.Instance.ChangePageWithEffect(MenuMainUIComp.PageType.WorldMapUIVisible, MenuMainUIComp.MainUIEffectState.FadeIn, MenuMainUIComp.MainUIEffectState.FadeOut);
        }
        mBaseUI.IsVisible = false;
    }

    private void OnRedemptionCodeButtonClick(Button button)
    {
        // Each part is added only when its service and data are present. Example: invite code X
        // and server id 5 give "?gameId=X&gameServer=5". With no player data the result is
        // "?gameServer=5", and with neither part it is empty.
        string queryString = string.Empty;

        if (!InstanceService<PlayerDataService>.IsNull()
            && PlayerDataService.Instance.SelfPlayerData != null
            && PlayerDataService.Instance.SelfPlayerData.CurrentPlayerData != null)
        {            
            queryString = "?gameId=" + PlayerDataService.Instance.SelfPlayerData.CurrentPlayerData.invite_code;
        }

        if (!LoginService.IsNull()
            && LoginService.Instance.SelectedGameSV != null)
        {
            queryString += (queryString.Length == 0 ? "?" : "&");
            queryString += "gameServer=" + LoginService.Instance.SelectedGameSV.id;
        }
        
        string url = UrlService.Instance.GetUrlPath("WebUrl") + "redemption_code.php" + queryString;
        Application.OpenURL(url);//Open the link to openbrowser
    }
    //關閉按鈕
    private void OnCloseClick(Button button)
    {
        mBaseUI.IsVisible = false;
    }

}
