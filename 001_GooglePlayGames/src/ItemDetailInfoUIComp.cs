/*
 * Shows an item's details in a panel. OnConstructor finds the child widgets once and wires the
 * Back button. UpdateItemInfo fills the name, count, icon and full description, then rebuilds a
 * list of where the item can be obtained from its item_location row. Callers learn about
 * visibility through two callbacks: OnItemDetailInfoShow fires after the show animation ends, and
 * OnItemDetailInfoHide fires after Back hides the panel.
 */
using UnityEngine;
using Cyterix;

public class ItemDetailInfoUIComp : CyterixComponent
{
    public delegate void OnItemDetailInfoUIVisibleChangeFunPtr();
    public delegate void OnUIVisibleChangeFunPtr();
    #region Var
    private BaseUI mUI;
    private EditText mItemName_EditText;
    private EditText mItemCount_EditText;
    private EditText mItemContent_EditText;
    private ListBox mItemLocationListBox;
    private IconComp mIconComp;

    public OnItemDetailInfoUIVisibleChangeFunPtr OnItemDetailInfoHide;
    public OnItemDetailInfoUIVisibleChangeFunPtr OnItemDetailInfoShow;
    #endregion
    #region Functions
    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        // Used so OnItemDetailInfoShow fires only once the animation that finishes is in the Show
        // state.
        mUI.OnPlayAnimationFinish = OnPlayAnimationFinish;
        BaseUI panel = mUI.GetChild("Content_Panel");

        BaseUI iconParent = panel.GetChild("ChooseItem");
        mIconComp = iconParent.GetComponent<IconComp>();

        mItemLocationListBox = (ListBox)panel.GetChild("LocationList_Listbox");

        // The three texts are children of the ChooseItem icon node, while the list box and Back
        // button are under Content_Panel.
        mItemName_EditText = (EditText)iconParent.GetChild("ItemNameEditText");
        mItemCount_EditText = (EditText)iconParent.GetChild("ItemCountEditText");
        mItemContent_EditText = (EditText)iconParent.GetChild("IntroItemTitle_EditText");

        Button okButton = (Button)panel.GetChild("Back_Btn");
        okButton.OnMouseClick = OnCancelClick;
    }

    private void OnPlayAnimationFinish(GuiState state)
    {
        if (state == GuiState.Show)
            if (OnItemDetailInfoShow != null)
                OnItemDetailInfoShow();
    }

    /// <summary>
    /// 更新物品資訊
    /// </summary>
    /// <param name="item">IItem</param>
    /// <param name="count">物品數量</param>
    public void UpdateItemInfo(IItem item = null, int count = 0)
    {
        // A null item returns before anything changes, so the panel keeps the previous item's
        // contents.
        if (item == null)
        {
            CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Debug, "ItemDetailInfoUIComp => UpdateItemInfo : item is Null");
            return;
        }

        mItemCount_EditText.Text = count.ToString();
        mItemName_EditText.Text = item.Text;
        mIconComp.SetItemIcon(item.Type, item.ID);
        mItemContent_EditText.Text = item.Comment(ShowCommonType.CompleteIntro);
        // The location list is cleared before the lookup, so an item with no location row shows an
        // empty list.
        mItemLocationListBox.CleanItem();

        item_location.row item_location_row = InstanceService<ItemService>.Instance.GetItemLocationlTableRow(item.Type, item.ID);

        if (item_location_row == null) { return; }

        // Missions, gashapon store names and shop stores are added in that order, and any null
        // array is skipped. These element types match the three cases that LocationListItemComp
        // handles.
        mission.row[] missions = item_location_row.getMissions();

        if (missions != null) { mItemLocationListBox.AddItems(missions); }

        string[] gashaponStores = item_location_row.getGashaponStores();

        if (gashaponStores != null) { mItemLocationListBox.AddItems(gashaponStores); }

        shop_store.row[] shopStores = item_location_row.getShopStores();

        if (shopStores != null) { mItemLocationListBox.AddItems(shopStores); }
    }

    public void Refresh(IItem item, int count = 0)
    {
        UpdateItemInfo(item, count);
    }
    #endregion
    #region Event
    private void OnCancelClick(Button button)
    {
        // The panel is hidden before the hide callback runs.
        mUI.IsVisible = false; 
        if (OnItemDetailInfoHide != null)
            OnItemDetailInfoHide();
    }
    #endregion
}
