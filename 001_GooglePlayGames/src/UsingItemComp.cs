/*
 * List entry for an item slot in use. A refresh either shows the row's icon and enables the
 * button, or, for an empty row, clears the icon, disables the button and plays the gray effect. A
 * click passes only the row's id, not the whole TameItemData, to the ListItem's ItemExecute.
 */
using Cyterix;

public class UsingItemComp : CyterixComponent
{
    private ListItem mListItem;
    private TameItemData mPlayerItem;
    private Button mUsingItemButton;

    private IconComp mIconComp;

    protected override void OnConstructor()
    {
        mListItem = GetComponent<ListItem>();
        if(mListItem != null)
        {
            mListItem.OnRefreshData = OnRefreshData;
        }

        mUsingItemButton = GetComponent<Button>();
        // Plain assignment replaces any click handler already on the button instead of adding to
        // it.
        mUsingItemButton.OnMouseClick = OnCancelItemClick;

        BaseUI uiCompObj = mUsingItemButton.GetChild("UsingItem_Icon");
        mIconComp = uiCompObj.GetComponent<IconComp>();
    }

    private void OnCancelItemClick(Button button)
    {
        // The log line reports either the row id or that the row is null, before the guard below
        // decides whether to act.
        CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Info, "UsingItemComp => OnCancelItemClick : mPlayerItemRow " + ( mPlayerItem != null && mPlayerItem.mPlayerItemRow != null ? " id = " + mPlayerItem.mPlayerItemRow.id : " is Null"));
        if (mPlayerItem != null && mPlayerItem.mPlayerItemRow != null)
        {
            mListItem.ItemExecute(mPlayerItem.mPlayerItemRow.id);
        }
    }

    private void OnRefreshData(object userData)
    {
        if(userData == null )
        {
            return;
        }

        // Non-null payloads are cast to TameItemData, and the cast throws for any other type.
        mPlayerItem = (TameItemData)userData;
        if (mPlayerItem.mPlayerItemRow != null)
        {
            mIconComp.SetItemIcon(mPlayerItem.mPlayerItemRow.Item.Type, mPlayerItem.mPlayerItemRow.Item.ID);
            mUsingItemButton.IsEnable = true;
        }else
        {
            mIconComp.CleanItemIcon(true);
            mUsingItemButton.IsEnable = false;
            mUsingItemButton.PlayEffectAnimation(GuiState.UI_GUI_STATE_GRAY);
        }
    }
}
