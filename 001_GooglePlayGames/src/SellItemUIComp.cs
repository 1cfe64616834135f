/*
 * Drives a sell dialog for one owned item. The constructor finds the child widgets, hooks the
 * button handlers and subscribes to TransactionService.OnSellItemEnd. UpdateSellUIInfo must supply
 * an item row before the add, less, max and sell handlers run, since they all read mPlayerItemRow.
 * The sell quantity is refreshed by UpdateSellInfo and the button states by OperateButton. A
 * successful sale plays animation state MaxLoadCount, whose finish closes the dialog and raises
 * OnSellEnd. A failed sale closes the dialog and raises OnSellEnd at once.
 */
using UnityEngine;
using Cyterix;

public class SellItemUIComp : CyterixComponent
{
    /// <summary>
    /// Used as a GuiState offset: (GuiState)12 is the sale effect animation on the dialog, and 12 +
    /// SellType - 1 picks the sell-type icon state, e.g. SellType 3 gives state 14.
    /// </summary>
    const int MaxLoadCount = 12;

    private BaseUI mBaseUI;

    // 均为子ui 的控件
    private Panel mSellEffect_Panel;
    private EditText mSellItemName_EditText;
    private EditText mPlayerOwnItemCount_EditText;
    private EditText mItemContent_EditText;
    private EditText mGetCoinCount_EditText;
    private EditText mSellItemCount_EditText;
    private Button mAddItemCount_Button;
    private Button mLessItemCount_Button;
    private Image mSellType_Image;
    private Image mPlayAnimationSellType_Image;
    private Button mSellButton;

    private player_item.row mPlayerItemRow;
    private IconComp mIconComp;

    /// <summary>
    /// Quantity to sell, starting at 1 and put back to 1 by CloseSellUI.
    /// </summary>
    private int mSellItemCount = 1;

    public delegate void OnSellEndFunPtr();
    /// <summary>
    /// Raised after the success animation finishes, or right away after a failed sale.
    /// </summary>
    public OnSellEndFunPtr OnSellEnd;

	// Use this for initialization
	protected override void OnConstructor () 
    {
        mBaseUI = GetComponent<BaseUI>();
        mBaseUI.OnPlayAnimationFinish = OnPlayAnimationFinish;

        BaseUI item_content_ui = mBaseUI.GetChild("Content_Panel/SellItemIcon_Image");

        mIconComp = item_content_ui.GetComponent<IconComp>();
        mSellItemName_EditText = item_content_ui.GetChild("ItemName_Text") as EditText;
        mItemContent_EditText = item_content_ui.GetChild("ItemInfo_Text") as EditText;

        BaseUI sell_info_content_ui = mBaseUI.GetChild("Content_Panel/SellBg1_Image");

        mPlayerOwnItemCount_EditText = sell_info_content_ui.GetChild("OwnNum_Text") as EditText;
        mGetCoinCount_EditText = sell_info_content_ui.GetChild("BackPack_GetCoinInfo_EditText") as EditText;
        mSellItemCount_EditText = sell_info_content_ui.GetChild("BackPack_SellItemCount_EditText") as EditText;

        mSellType_Image = sell_info_content_ui.GetChild("BackPack_SellType_Image") as Image;

        mAddItemCount_Button = sell_info_content_ui.GetChild("Backpack_AddNumber_Button") as Button;
        mAddItemCount_Button.OnMouseClick = OnAddItemCountMouseClick;

        mLessItemCount_Button = sell_info_content_ui.GetChild("BackPack_LessNumber_Button") as Button;
        mLessItemCount_Button.OnMouseClick = OnLessItemCountMouseClick;

        Button max_button = sell_info_content_ui.GetChild("Backpack_Max_Button") as Button;

        max_button.OnMouseClick = OnMaxMouseClick;

        mSellEffect_Panel = mBaseUI.GetChild("SellEffectUI_Panel") as Panel;
        mPlayAnimationSellType_Image = mSellEffect_Panel.GetChild("item") as Image;

        Button return_button = mBaseUI.GetChild("Content_Panel/Return_Btn") as Button;
        return_button.OnMouseClick = OnReturnMouseClick;

        mSellButton = mBaseUI.GetChild("Content_Panel/BackpackSell_Button") as Button;
        mSellButton.OnMouseClick = OnSellMouseClick;

        // 卖完道具之后 触发 
        InstanceService<TransactionService>.Instance.OnSellItemEnd += OnSellItemEnd;
	}

    void OnAddItemCountMouseClick(Button btn)
    {
        // The quantity cannot rise above the owned count.
        if (mSellItemCount < mPlayerItemRow.GetCount())
        {
            mSellItemCount++;
            UpdateSellInfo();
        }

        // Runs even when the count did not change, so the button states always match the current
        // quantity.
        OperateButton();
    }

    void OnLessItemCountMouseClick(Button btn)
    {
        if (mSellItemCount > 1)
        {
            mSellItemCount--;
            UpdateSellInfo();
        }

        OperateButton();
    }

    void OnMaxMouseClick(Button btn)
    {
        // Jumps to the full owned count, e.g. 5 owned shows "-5" and 5 × SellValue coins.
        mSellItemCount = mPlayerItemRow.GetCount();
        UpdateSellInfo();

        OperateButton();
    }

    void OnSellMouseClick(Button btn)
    {
        // Disabled before the request so repeated clicks cannot send it twice; it is re-enabled
        // only when SellPlayerItem returns false, otherwise CloseSellUI re-enables it later.
        mSellButton.IsEnable = false;
        if (!InstanceService<TransactionService>.Instance.SellPlayerItem(mPlayerItemRow, mSellItemCount))
        {
            mSellButton.IsEnable = true;
        } 
    }

    void OnReturnMouseClick(Button btn)
    {
        CloseSellUI();
    }

    /// <summary>
    /// 及时更新显示的内容
    /// </summary>
    /// <param name="playerItem"></param>
    public void UpdateSellUIInfo(player_item.row playerItem)
    {
        // A null row is ignored and the previous row stays in use.
        if (playerItem != null)
        {
            mPlayerItemRow = playerItem;

            mSellItemName_EditText.Text = playerItem.Item.Text;
            mIconComp.SetItemIcon(mPlayerItemRow.Item.Type,mPlayerItemRow.Item.ID);
            mPlayerOwnItemCount_EditText.Text = playerItem.GetCount().ToString();
            mItemContent_EditText.Text = playerItem.Item.Comment(ShowCommonType.OnlyValue);
            // The state is offset from MaxLoadCount, e.g. SellType 1 maps to state 12 and SellType
            // 2 to state 13.
            mSellType_Image.PlayEffectAnimation((GuiState)(MaxLoadCount + playerItem.Item.SellType - 1));
            // Copies the texture name as it stands after the call above, so the sale effect shows
            // the same sell-type image.
            mPlayAnimationSellType_Image.TextureName = mSellType_Image.TextureName;

            UpdateSellInfo();

            OperateButton();
        }
    }

    /// <summary>
    /// 点击右上角的 关闭键。将要关闭出售界面
    /// </summary>
    public void CloseSellUI()
    {
        // Resetting the quantity and re-enabling the sell button makes the next opening start
        // fresh.
        mSellItemCount = 1;

        mSellButton.IsEnable = true;

        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_SellItemUI", 2, true);
    }

    /// <summary>
    /// 根据销售的数量更新销售信息显示：销售数量 获取金额
    /// </summary>
    private void UpdateSellInfo()
    {
        // Quantity is shown with a leading minus; the coin total uses the "#,0" grouping format,
        // e.g. 3 × 1500 shows "4,500".
        mSellItemCount_EditText.Text = "-" + mSellItemCount;

        mGetCoinCount_EditText.Text = (mSellItemCount * mPlayerItemRow.Item.SellValue).ToString("#,0");
    }

    /// <summary>
    /// 根据数量决定按键是否可用
    /// </summary>
    private void OperateButton()
    {
        // At quantity 1 the less button is disabled, and at the owned count the add button is
        // disabled.
        mLessItemCount_Button.IsEnable = mSellItemCount > 1;
        mAddItemCount_Button.IsEnable = mSellItemCount < mPlayerItemRow.GetCount();
    }

    /// <summary>
    /// 卖完道具之后 触发 
    /// </summary>
    /// <param name="isSuccess"></param>
    private void OnSellItemEnd(bool isSuccess)
    {
        if (isSuccess && mBaseUI.IsVisible)
        {
            // On success the closing is deferred: OnPlayAnimationFinish closes the dialog when
            // this effect ends.
            mBaseUI.PlayEffectAnimation((GuiState)MaxLoadCount);
        }
        else if (!isSuccess && mBaseUI.IsVisible)
        {
            CloseSellUI();

            if (null != OnSellEnd)
            {
                OnSellEnd();
            }
        }
    }

    void OnPlayAnimationFinish(GuiState custom)
    {
        // Reacts only to the sale effect state; other animation ends on the dialog are ignored.
        if (custom == (GuiState)MaxLoadCount)
        {
            CloseSellUI();
            mSellEffect_Panel.IsVisible = false;

            if (null != OnSellEnd)
            {
                OnSellEnd();
            }
        }
    }
}
