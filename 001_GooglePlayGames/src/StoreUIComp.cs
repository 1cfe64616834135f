/*
 * Refreshes the store's TabMenu item list box each time the store UI becomes visible, by hooking
 * the BaseUI visibility-change event in the constructor.
 */
using UnityEngine;
using Cyterix;

public class StoreUIComp : CyterixComponent
{
    TabPage mTabMenu;

    protected override void OnConstructor()
    {
        BaseUI ui = GetComponent<BaseUI>();
        mTabMenu = (TabPage)ui.GetChild("TabMenu");
        ui.OnVisibleChange += OnVisibleChanged;
    }

    private void OnVisibleChanged(BaseUI ui ,bool isvisible)
    {
        if(isvisible)
            mTabMenu.RefreshItemListBox();
    }

    protected override void OnInit()
    {
    }

}
