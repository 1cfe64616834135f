/*
 * Controls a member select panel: it shows the player card limit, sends the back button to the
 * previous menu page and requests the match list whenever the panel becomes visible. After a match
 * confirmation it either loads the battle scene behind a loading screen or enables the start
 * button again.
 */
using System;
using Cyterix;
using UnityEngine;
public class MemberSelectUIComp : CyterixComponent
{
    private Panel mMemberSelectPanel;
    private EditText mPlayerCardLimit;
    private Button mStartFight;
    private Button mBackButton;



    protected override void OnConstructor()
    {
        mMemberSelectPanel = (Panel)GetComponent<BaseUI>();
        // Runs on every visibility change; AskMatchList acts only when the panel turns visible.
        mMemberSelectPanel.OnVisibleChange += AskMatchList;
        mPlayerCardLimit = (EditText)mMemberSelectPanel.GetChild("MenuUI_MemberSelect_Panel/CardCountPanel/MainUI_Text_CardNum/MainUI_Text_CardLimit");
        mStartFight = (Button)mMemberSelectPanel.GetChild("MenuUI_MemberSelect_Panel/MainUI_Btn_Menu_Match");
        mBackButton = (Button)mMemberSelectPanel.GetChild("MenuUI_MemberSelect_Panel/MainUI_Btn_ColseMenu");
        mStartFight.OnMouseClick+=OnStartFightClick;
        mBackButton.OnMouseClick+=OnBackClick;
    }

    protected override void OnInit()
    {
        mPlayerCardLimit.Text = PlayerDataService.PLAYERCARDLIMITATION.ToString();
    }

    protected override void OnCompDestroy()
    {
        
    }
    private void OnBackClick(Button button)
    {
        InstanceService<MenuService>.Instance.PreviosPage();
    }

    private void OnStartFightClick(Button button)
    {
    }
    

    private void OnMatchConfirmFinish(bool succeeded)
    {
        if (succeeded)
        {
            // Switches the message box layout to the battle scene's before loading, so message
            // boxes there use it.
            GameMessageBox.LayoutName = NameConvention.GetGameMessageBoxLayoutName(CustomSceneConfig.Battle);
            InstanceService<LoadingService>.Instance.Show(LoadingType.Normal);
            InstanceService<SceneService>.Instance.ChangeScene(CyterixConvert.ConvertCustomEnum<SceneConfig>(CustomSceneConfig.Battle));
        }
        else
        {
            // On failure the start button is enabled again so the player can retry.
            mStartFight.IsEnable = true;
        }
    }

    private void OnUseBPClick(System.Object userData)
    {

    }

    private void OnGoToShopClick(System.Object userData)
    {
        // Hides this panel before switching to the store page.
        mMemberSelectPanel.IsVisible = false;
        InstanceService<MenuService>.Instance.ChangePage(MenuService.PageTitle.Store);
    }
    private void AskMatchList(BaseUI ui, bool isvisible)
    {
        if (isvisible)
        {
            RequestMatchList();
        }
    }
    private void RequestMatchList()
    {
    }
}
