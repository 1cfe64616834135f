/*
 * Fills one shop list row from a shop_item.row passed as list data and, on click, hands that row
 * back to the list through ItemExecute. The row shows either a pet icon or an item icon with a
 * count, then the name, currency icon and grouped price, and a sold-out or on-sale state checked
 * against the store that the transaction service has selected.
 */
using UnityEngine;
using Cyterix;

class TransactionItemListItemComp : CyterixComponent
{
    #region property
    private ListItem mListItem;
    private Button mUi;

    private EditText mItemCount;
    private EditText mItemName;
    private Image mCostResourceIcon;
    private EditText mItemPrice;

    private shop_item.row mCurrentShopItem;
    private IconComp mIconComp;
    private PetIconComp mPetIconComp;

    #endregion
    #region
    protected override void OnConstructor()
    {
        mUi = GetComponent<Button>();
        mUi.OnMouseClick = OnBuyItemButtonClick;
        mListItem = GetComponent<ListItem>();

        BaseUI image_itemBg = mUi.GetChild("ItemBgIcon");
        mIconComp = image_itemBg.GetComponent<IconComp>();
        mItemCount = (EditText)image_itemBg.GetChild("ItemCount_Text");

        mItemName = (EditText)mUi.GetChild("ItemName_Text");
        mCostResourceIcon = (Image)mUi.GetChild("CostResourceIcon_Image");
        mItemPrice = (EditText)mUi.GetChild("ItemPrice_Text");

        BaseUI image_petIcon = mUi.GetChild("PetIcon_Image");
        mPetIconComp = image_petIcon.GetComponent<PetIconComp>();

        mListItem.OnRefreshData = OnRefreshData;
    }
    private void OnRefreshData(object userData)
    {
        // Null data leaves the row as it was last drawn.
        if (userData != null)
        {
            shop_item.row shopItemInfo = (shop_item.row)userData;
            mCurrentShopItem = shopItemInfo;
            IItem rewardInfo = InstanceService<RewardService>.Instance.GetRewardInfo(shopItemInfo.item_type, shopItemInfo.ref_id);

            player_shop_store.row playerStoreRow = InstanceService<TransactionService>.Instance.GetPlayerShopStore(InstanceService<TransactionService>.Instance.SelectedStoreId);
            // Sold-out status is looked up in the player's record of the selected store, not on
            // the shop row itself.
            bool isSaleOut = playerStoreRow.GetSaleOutItems().Contains(shopItemInfo.id);

            // Pet rows play the Pet state and fill the pet icon; other rows play Item and fill the
            // count and the item icon.
            if (shopItemInfo.item_type == ItemType.pet)
            {
                mUi.PlayEffectAnimation(GuiState.Pet);
                mPetIconComp.SetPetInfo((pet.row)rewardInfo, isSaleOut);
            }
            else
            {
                mUi.PlayEffectAnimation(GuiState.Item);
                mItemCount.Text = shopItemInfo.count.ToString();
                mIconComp.SetItemIcon(rewardInfo);
            }

            mItemName.Text = rewardInfo.Text;
            mCostResourceIcon.TextureName = NameConvention.GetCommonIconTextureName(((ResourceType)shopItemInfo.currency_type).ToString());
            // "#,0" groups thousands and drops decimals, so 12345 shows as 12,345 under a culture
            // that uses a comma separator.
            mItemPrice.Text = shopItemInfo.currency_value.ToString("#,0");

            // This state plays after the Pet or Item state.
            if (isSaleOut)
            {
                mUi.PlayEffectAnimation(GuiState.SaleOut);
            }
            else
            {
                mUi.PlayEffectAnimation(GuiState.Sale);
            }
        }
    }

    private void OnBuyItemButtonClick(Button button)
    {
        CyterixDebug.Log(CyterixDebug.Type.scripts, CyterixDebug.Level.info, "TransactionItemListItemComp : OnBuyItemButtonClick");
        // Passes the row set by the last refresh; before any refresh it is null.
        mListItem.ItemExecute(mCurrentShopItem);
    }
    #endregion
}
