/*
 * Sub-menu panel whose two buttons switch MenuService to the normal or the rare gashapon page and
 * then hide the panel. Click handlers are added with += in OnConstructor and removed with -= in
 * OnCompDestroy, so the buttons drop their references to this component when it is destroyed.
 */
using Cyterix;

public class SubGashaponUIComp : CyterixComponent
{
    private Panel mSubMenuPanel;
    private Button mNormalGacha;
    private Button mRareGacha;

    protected override void OnConstructor()
    {
        mSubMenuPanel = GetComponent<BaseUI>() as Panel;
        // Paths are relative to the panel. If a child is missing or is not a Button, the cast
        // yields null and the subscription below throws.
        mNormalGacha = mSubMenuPanel.GetChild("MenuUI_SubGashapon_Panel/MainUI_Btn_Menu_Normal") as Button;
        mRareGacha = mSubMenuPanel.GetChild("MenuUI_SubGashapon_Panel/MainUI_Btn_Menu_Rare") as Button;

        mNormalGacha.OnMouseClick += OnNormalGachaClick;
        mRareGacha.OnMouseClick += OnRareGachaClick;
    }

    protected override void OnInit() { }

    protected override void OnCompDestroy()
    {
        mNormalGacha.OnMouseClick -= OnNormalGachaClick;
        mRareGacha.OnMouseClick -= OnRareGachaClick;
    }

    private void OnNormalGachaClick(Button btn)
    {
        CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Info, "SubGashaponUIComp => OnNormalGachaClick");

        // The page change is requested before the panel hides.
        InstanceService<MenuService>.Instance.ChangePage(MenuService.PageTitle.Gashapon_Normal);
        mSubMenuPanel.IsVisible = false;
    }

    private void OnRareGachaClick(Button btn)
    {
        CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Info, "SubGashaponUIComp => OnRareGachaClick");

        InstanceService<MenuService>.Instance.ChangePage(MenuService.PageTitle.Gashapon_Rare);
        mSubMenuPanel.IsVisible = false;
    }

    private void OnLoginFinish()
    {
        InstanceService<LoginService>.Instance.BindAcount(true);
    }
}
