/*
 * Drives the shop's purchase detail panel: SetPurchaseInfo fills it for one shop item and stores
 * that item and its store row, and the purchase button sends them to
 * TransactionService.BuyStoreItem. Pets show their icon and five stats computed by formula; other
 * items show an icon, a description and an owned count fetched through a callback. The price plays
 * one of two states depending on whether the player's resource covers the cost. TransactionService
 * events subscribed in OnConstructor close or re-animate the panel and report finished non-coin
 * purchases to OnBuyItemEndFromTransactionPurchaseUI; OnCompDestroy removes the subscriptions.
 */
using UnityEngine;
using Cyterix;

class TransactionPurchaseUIComp : CyterixComponent
{
    public delegate void OnBuyItemEndFromTransactionPurchaseUIFunPtr();

    /// <summary>
    /// Called after a purchase from a non-coin store ends, once the panel has played its visible
    /// state.
    /// </summary>
    public OnBuyItemEndFromTransactionPurchaseUIFunPtr OnBuyItemEndFromTransactionPurchaseUI;

    private BaseUI mUi;

    private IconComp mIconComp;

    private Image mPurchase_ItemIcon_Image;
    private EditText mPurchase_ItemName_Text;
    private EditText mPurchase_OwnNum_Text;
    private EditText mPurchase_ItemInfo_Text;
    private EditText mPurchase_NumOfPurchase_Text;

    private Image mPurchase_Resource_Image;
    private EditText mPurchase_Price_Text;

    private bool mIsReloadCountdown;
    /// <summary>
    /// Set together by SetPurchaseInfo and read by OnPurchaseButtonClick.
    /// </summary>
    private player_shop_store.row mPlayerStoreRow;
    private shop_item.row mSelectedStoreItem;

    /// <summary>
    /// 购买物品ui上面的Icon图标
    /// </summary>
    private PetIconComp mPetIconComp;

    private BaseUI mPurchasePanel;
    private EditText mHPEditText;
    private EditText mATKEditText;
    private EditText mMATKEditText;
    private EditText mDEFEditText;
    private EditText mSPDEditText;

    protected override void OnConstructor()
    {
        mUi = GetComponent<BaseUI>();
        BaseUI purchase = mUi.GetChild("Purchase");
        mIconComp = purchase.GetChild("ItemIcon_Image").GetComponent<IconComp>();
        mPurchase_NumOfPurchase_Text = (EditText)purchase.GetChild("NumOfPurchase_Text");
        mPurchase_OwnNum_Text = (EditText)purchase.GetChild("OwnNum_Text");
        mPurchase_ItemName_Text = (EditText)purchase.GetChild("ItemName_Text");
        // The description text sits under the icon image, so a child path is used.
        mPurchase_ItemInfo_Text = (EditText)purchase.GetChild("ItemIcon_Image/ItemInfo_Text");

        mPurchase_Resource_Image = (Image)purchase.GetChild("Resource_Image");
        mPurchase_Price_Text = (EditText)purchase.GetChild("Price_Text");

        //Buy item
        BaseUI image_petIcon = purchase.GetChild("PetIcon_Image");
        mPetIconComp = image_petIcon.GetComponent<PetIconComp>();

        //属性数值
        BaseUI purchase_comment = purchase.GetChild("PetComment_Image");

        mHPEditText = (EditText)purchase_comment.GetChild("HP_Text");
        mATKEditText = (EditText)purchase_comment.GetChild("ATK_Text");
        mMATKEditText = (EditText)purchase_comment.GetChild("MATK_Text");
        mDEFEditText = (EditText)purchase_comment.GetChild("DEF_Text");
        mSPDEditText = (EditText)purchase_comment.GetChild("SPD_Text");

        mPurchasePanel = purchase;

        Button closePurchase = (Button)purchase.GetChild("Return_Button");
        closePurchase.OnMouseClick = OnClosePurchasButtonClick;
        Button doPurchase = (Button)purchase.GetChild("Purchase_Button");
        doPurchase.OnMouseClick = OnPurchaseButtonClick;

        // Subscribed here rather than in the empty OnInit; OnCompDestroy removes all three.
        InstanceService<TransactionService>.Instance.OnCloseShopStore += OnCloseShopStore;

        InstanceService<TransactionService>.Instance.OnBuyItemEnd += OnBuyItemEnd;

        InstanceService<TransactionService>.Instance.OnMessageBoxSelectOK += OnMessageBoxSelectOK;
    }
    
    protected override void OnInit()
    {
    }
    
    protected override void OnCompDestroy()
    {
        if (!InstanceService<TransactionService>.IsNull())
        {
            InstanceService<TransactionService>.Instance.OnCloseShopStore -= OnCloseShopStore;
            InstanceService<TransactionService>.Instance.OnBuyItemEnd -= OnBuyItemEnd;
            InstanceService<TransactionService>.Instance.OnMessageBoxSelectOK -= OnMessageBoxSelectOK;
        }
    }

    private void OnBuyItemEnd(shop_store.ShopStoreType storeType, RewardInfo rewardinfo, int shop_item_id)
    {
        // Purchases from the Coin store are ignored by this panel.
        if (storeType != shop_store.ShopStoreType.Coin)
        {
            mUi.PlayEffectAnimation(GuiState.visible);
            
            if (OnBuyItemEndFromTransactionPurchaseUI != null)
            {
                OnBuyItemEndFromTransactionPurchaseUI();
            }
        }
    }

    /// <summary>
    /// 设置购买物品的详细信息
    /// </summary>
    /// <param name="shopItemRow">物品信息</param>
    /// <param name="playerStoreRow">物商店控制信息</param>
    public void SetPurchaseInfo(shop_item.row shopItemRow, player_shop_store.row playerStoreRow)
    {
        // If either row is missing, the panel and the stored selection stay unchanged.
        if (shopItemRow == null || playerStoreRow == null) return;
        mSelectedStoreItem = shopItemRow;
        mPlayerStoreRow = playerStoreRow;
        IItem item = InstanceService<RewardService>.Instance.GetRewardInfo(shopItemRow.item_type, shopItemRow.ref_id);
        mPurchase_ItemName_Text.Text = item.Text;

        // Pets play the Sale state on the panel; other items play the visible state.
        if (shopItemRow.item_type == ItemType.pet)
        {
            mPurchasePanel.PlayEffectAnimation(GuiState.Sale);

            pet.row petRow = (pet.row)item;

            mPetIconComp.SetPetInfo(petRow, false);

            // Each stat comes from PetData's static formulas with 1 as the last argument.
            mHPEditText.Text = PetData.HpFormula(petRow, 1).ToString();
            mATKEditText.Text = PetData.MutiFormula(petRow, StatsType.ATK, 1).ToString();
            mMATKEditText.Text = PetData.MutiFormula(petRow, StatsType.MATK, 1).ToString();
            mDEFEditText.Text = PetData.MutiFormula(petRow, StatsType.DEF, 1).ToString();
            mSPDEditText.Text = PetData.MutiFormula(petRow, StatsType.SPD, 1).ToString();
        }
        else
        {
            mPurchasePanel.PlayEffectAnimation(GuiState.visible);

            mIconComp.SetItemIcon(item);
            // Shows 0 until the player item callback sets the count.
            mPurchase_OwnNum_Text.Text = "0";
            //获取item， 然后更改为页面的数据
            InstanceService<PlayerItemService>.Instance.GetPlayerItem(item.Type, (CyterixSTL.List<TableService.TableRow> list) => 
            {
                // The callback ignores its list argument and reads the count from the client-side
                // data, showing 0 when the player holds none.
                player_item.row playerItem = InstanceService<PlayerItemService>.Instance.GetPlayerItemFromClient(item.Type, item.ID);
                mPurchase_OwnNum_Text.Text = playerItem == null ? "0" :playerItem.GetCount().ToString();
            });
            mPurchase_ItemInfo_Text.Text = item.Comment(ShowCommonType.OnlyValue);
        }

        mPurchase_Resource_Image.TextureName = NameConvention.GetCommonIconTextureName(((ResourceType)shopItemRow.currency_type).ToString());
        // The count gets a plus sign, so a count of 10 shows as +10.
        mPurchase_NumOfPurchase_Text.Text = "+" + shopItemRow.count;
        mPurchase_Price_Text.Text = shopItemRow.currency_value.ToString("#,0");

        CyterixDebug.Log(CyterixDebug.Type.scripts, CyterixDebug.Level.info, 
            "TransactionPurchaseUIComp : SetPurchaseInfo => currency_value = " 
            + shopItemRow.currency_value 
            +" self resource vale = " 
            + (int)InstanceService<PlayerDataService>.Instance.GetSelfResource((ResourceType)shopItemRow.currency_type));
        // The resource is cast to int before the comparison: holding 99 against a price of 100
        // plays visible on the price, holding 100 or more plays Sale.
        if ((int)InstanceService<PlayerDataService>.Instance.GetSelfResource((ResourceType)shopItemRow.currency_type)
            < shopItemRow.currency_value)
        {
            mPurchase_Price_Text.PlayEffectAnimation(GuiState.visible);
        }
        else
        {
            mPurchase_Price_Text.PlayEffectAnimation(GuiState.Sale);
        }
    }

    /// <summary>
    /// 关闭购买界面
    /// </summary>
    private void CloseTransactionPurchaseUI()
    {
        // Clears the selected item and plays visible on the whole UI, the same state that
        // OnBuyItemEnd and OnMessageBoxSelectOK play.
        mSelectedStoreItem = null;
        mUi.PlayEffectAnimation(GuiState.visible);
    }

    private void OnClosePurchasButtonClick(Button button)
    {
        CloseTransactionPurchaseUI();
    }

    private void OnPurchaseButtonClick(Button button)
    {
        // Uses the store and item stored by the last SetPurchaseInfo call.
        InstanceService<TransactionService>.Instance.BuyStoreItem(mPlayerStoreRow.shop_store_id, mSelectedStoreItem.id);
    }

    private void OnCloseShopStore(shop_store.ShopStoreType shopStoreType)
    {
        // The panel is closed only if it is visible when the shop store closes.
        if (mUi.IsVisible)
        {
            CloseTransactionPurchaseUI();
        }
    }

    private void OnMessageBoxSelectOK()
    {
        // Unlike CloseTransactionPurchaseUI, this keeps the selected item.
        if (mUi.IsVisible)
        {
            mUi.PlayEffectAnimation(GuiState.visible);
        }
    }
}
