/*
 * Sub-menu panel with three buttons. Each one hides the panel and then asks MenuService for a
 * page: Main, Store, or, for the option button, Pet. Click handlers are added with += in
 * OnConstructor and removed in OnCompDestroy, so the same button objects must be reachable in both
 * calls.
 */
using Cyterix;

public class SubMenuUIComp : CyterixComponent
{
    private Panel mSubMenuPanel;
    private Button mMainPage;
    private Button mStorePage;
    private Button mOptionPage;

    protected override void OnConstructor()
    {
        mSubMenuPanel = GetComponent<BaseUI>() as Panel;
        // Children are looked up by path under the panel. The as Button cast gives null for a
        // missing or non-button child, which then throws on subscription.
        mMainPage = mSubMenuPanel.GetChild("MenuUI_SubMenu_Panel/MainUI_Btn_Menu_Main") as Button;
        mStorePage = mSubMenuPanel.GetChild("MenuUI_SubMenu_Panel/MainUI_Btn_Menu_Store") as Button;
        mOptionPage = mSubMenuPanel.GetChild("MenuUI_SubMenu_Panel/MainUI_Btn_Menu_Option") as Button;

        mMainPage.OnMouseClick += OnMainPageClick;
        mStorePage.OnMouseClick += OnStorePageClick;
        mOptionPage.OnMouseClick += OnOptionPageClick;
    }

    protected override void OnInit() { }

    protected override void OnCompDestroy()
    {
        mMainPage.OnMouseClick -= OnMainPageClick;
        mStorePage.OnMouseClick -= OnStorePageClick;
        mOptionPage.OnMouseClick -= OnOptionPageClick;
    }

    private void OnMainPageClick(Button btn)
    {
        CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Info, "SubMenuUIComp => OnMainPageClick");

        // The panel is hidden before the page change is requested.
        mSubMenuPanel.IsVisible = false;
        InstanceService<MenuService>.Instance.ChangePage(MenuService.PageTitle.Main);
    }

    private void OnStorePageClick(Button btn)
    {
        CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Info, "SubMenuUIComp => OnStorePageClick");

        mSubMenuPanel.IsVisible = false;
        InstanceService<MenuService>.Instance.ChangePage(MenuService.PageTitle.Store);
    }

    private void OnOptionPageClick(Button btn)
    {
        CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Info, "SubMenuUIComp => OnOptionPageClick");

        mSubMenuPanel.IsVisible = false;
        // The option button leads to the Pet page title.
        InstanceService<MenuService>.Instance.ChangePage(MenuService.PageTitle.Pet);
    }
}
