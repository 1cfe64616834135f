/*
 * Fills one gashapon store list item from a gashapon_store.row: the valid date range, the
 * advertisement image, up to four goods buttons and a free-draw countdown. OnRefreshData looks up
 * each slot through PlayerGashaponService. The click handlers pass the chosen store, slot and row
 * to GashaponMainUIComp and then buy. Each goods button carries its store id and slot packed into
 * CustomValue, which OnGoodsButtonClick unpacks.
 */
using UnityEngine;
using Cyterix;

/// <summary>
/// UI.GashaponAreaListItemComp
/// </summary>
class GashaponAreaListItemComp : CyterixComponent
{
    /// <summary>
    /// Slot count. The slot is packed as the last decimal digit of CustomValue, so this must stay
    /// at 10 or below.
    /// </summary>
    private const int mMaxGoodsCount = 4;

    ListItem mListItem;

    Button mGashaponAdvertisement_Button;
    Image mGashaponAdvertisement_Image;
    Panel mFreeGashaponCountdown_Panel;
    EditText mFreeGashaponCountdownNum;
    Image[] mPreferentialImageList;
    Image[] mResourceIconImageList;
    Image[] mLotteryNumList;
    EditText[] mGoodsInfoTextList;
    Button[] mGoodsButtonList;
    EditText mGashaponValidDate;

    protected override void OnConstructor()
    {
        BaseUI viewUI = GetComponent<BaseUI>();
        mListItem = GetComponent<ListItem>();

        mGashaponAdvertisement_Button = viewUI.GetChild("GashaponAdvertisement_Button") as Button;
        mGashaponAdvertisement_Button.OnMouseClick = OnGashaponAdvertisementButtonClick;
        mGashaponAdvertisement_Image = mGashaponAdvertisement_Button.GetChild("GashaponAdvertisement_Image") as Image;
        mFreeGashaponCountdown_Panel = viewUI.GetChild("FreeGashaponCountdown_Panel") as Panel;
        mFreeGashaponCountdownNum = viewUI.GetChild("FreeGashaponCountdown_Panel/FreeGashaponCountdownNum_Text") as EditText;
        mGashaponValidDate = viewUI.GetChild("GashaponValidDate_Text") as EditText;

        mPreferentialImageList = new Image[mMaxGoodsCount];
        mResourceIconImageList = new Image[mMaxGoodsCount];
        mGoodsInfoTextList = new EditText[mMaxGoodsCount];
        mGoodsButtonList = new Button[mMaxGoodsCount];
        mLotteryNumList = new Image[mMaxGoodsCount];

        Button button = null;
        Image image = null;
        for (int i = 0; i < mMaxGoodsCount; ++i)
        {
            // Buttons are named Goods1_Button to Goods4_Button, and each keeps its parts under
            // Background_Image.
            button = viewUI.GetChild("Goods" + (i + 1) + "_Button") as Button;
            image = button.GetChild("Background_Image") as Image;
            mPreferentialImageList[i] = image.GetChild("Preferential_Image") as Image;
            mResourceIconImageList[i] = image.GetChild("ResourceIcon_Image") as Image;
            mGoodsInfoTextList[i] = image.GetChild("GoodsInfo_Text") as EditText;
            mLotteryNumList[i] = image.GetChild("LotteryNum_Image") as Image;
            button.OnMouseClick = OnGoodsButtonClick;

            mGoodsButtonList[i] = button;
        }

        mListItem.OnRefreshData = OnRefreshData;
    }

    void OnRefreshData(object userData)
    {
        if (userData != null)
        {
            gashapon_store.row gashaponStoreRow = userData as gashapon_store.row;
            mGashaponAdvertisement_Button.CustomValue = gashaponStoreRow.id;

            //Title  Image  Hyper
            string dateStr = gashaponStoreRow.ValidDateStart.ToString("M/d");
            dateStr += "~" + gashaponStoreRow.ValidDateEnd.ToString("M/d");
            mGashaponValidDate.Text = dateStr;
            if (!string.IsNullOrEmpty(gashaponStoreRow.image))
            {
                mGashaponAdvertisement_Image.TextureName = gashaponStoreRow.image;
            }

            gashapon.row[] gashaponRowList = new gashapon.row[mMaxGoodsCount];
            gashapon.row freeGashaponRow = null;
            Button freeGashaponButton = null;
            for (int i = 0; i < mMaxGoodsCount; ++i)
            {
                // With a non-positive store id every slot is skipped, so each button keeps its
                // earlier visibility.
                if (gashaponStoreRow.id <= 0) continue;

                gashaponRowList[i] = InstanceService<PlayerGashaponService>.Instance.GetGashaponRow(gashaponStoreRow.id, i);
                gashapon.row selectGashapon = gashaponRowList[i];
                if (selectGashapon != null)
                {
                    mGoodsButtonList[i].IsVisible = true;
                    mGoodsButtonList[i].PlayEffectAnimation(GuiState.MouseOver);
                    // Packs store id and slot: store 37, slot 2 gives 372, which
                    // OnGoodsButtonClick splits back with /10 and %10.
                    mGoodsButtonList[i].CustomValue = gashaponStoreRow.id * 10 + i;

                    mPreferentialImageList[i].IsVisible = selectGashapon.is_sell == 1 ? true : false;
                    mResourceIconImageList[i].TextureName =
                        NameConvention.GetCommonIconTextureName(((ResourceType)selectGashapon.currency_type).ToString());
                    // Thousands separator and no decimals: 12345 becomes "12,345".
                    mGoodsInfoTextList[i].Text = selectGashapon.currency_value.ToString("#,0");
                    GashaponMainUIComp.Instance.GetLotteryImage(mLotteryNumList[i], selectGashapon._total_count);

                    // Any slot with a positive priority_type becomes the free-draw slot; if
                    // several qualify, the last one wins.
                    if (selectGashapon.priority_type > 0)
                    {
                        freeGashaponRow = selectGashapon;
                        freeGashaponButton = mGoodsButtonList[i];
                    }
                }
                else
                {
                    mGoodsButtonList[i].IsVisible = false;
                }
            }

            if (freeGashaponRow != null)
            {
                resource.row freeGashaponResourceRow = InstanceService<ResourceService>.Instance.GetResource(freeGashaponRow.priority_type);
                // The countdown panel is shown only when that resource has a positive max_count.
                mFreeGashaponCountdown_Panel.IsVisible = freeGashaponResourceRow.max_count > 0;

                CheckFreeGashapon(freeGashaponButton, freeGashaponRow);
                // The countdown text is refreshed only when CheckNormalFreeEnough returns true.
                if (CheckNormalFreeEnough(freeGashaponRow))
                {
                    SetFreeGashaponCountDown(freeGashaponRow.priority_type);
                }
            }
            else
            {
                mFreeGashaponCountdown_Panel.IsVisible = false;
            }
        }
    }

    void CheckFreeGashapon(Button goodsButton, gashapon.row gashaponRow)
    {
        // Default plays when a free draw can be done now, and MouseOver otherwise.
        if (InstanceService<PlayerGashaponService>.Instance.CanDoFreeGashapon(gashaponRow.priority_type))
        {
            goodsButton.PlayEffectAnimation(GuiState.Default);
        }
        else
        {
            goodsButton.PlayEffectAnimation(GuiState.MouseOver);
        }
    }

    bool CheckNormalFreeEnough(gashapon.row gashaponRow)
    {
        // Only priority_type 12 is checked against the player's normal_free_gashapon resource. At
        // zero or below, the panel plays Default and the countdown is left as is. Every other case
        // plays MouseOver and returns true.
        if (gashaponRow.priority_type == 12 &&
            (int)InstanceService<PlayerDataService>.Instance.GetSelfResource(ResourceType.normal_free_gashapon) <= 0)
        {            
            mFreeGashaponCountdown_Panel.PlayEffectAnimation(GuiState.Default);
            return false;
        }            
        mFreeGashaponCountdown_Panel.PlayEffectAnimation(GuiState.MouseOver);
        return true;
    }

    void SetFreeGashaponCountDown(int freeGashaponType)
    {
        float countDown = GashaponMainUIComp.Instance.GetFreeGashaponCountDown(freeGashaponType);
        // Splits the remaining seconds and rounds any partial minute up. Example: 3725.4 gives
        // second 5, allMin 62, minute 2 and hour 1; minute then rounds to 3, so the text shows 01
        // and 03. For 3599.5, minute reaches 60 after rounding and is held at 59, so the hour does
        // not roll over.
        int second = (int)(countDown % 60);
        // The cast binds before the division, so fractional seconds are dropped first.
        int allMin = (int)countDown / 60;
        int minute = allMin % 60;
        int hour = allMin / 60;
        if (second > 0) minute++;
        minute = ( minute == 60 ) ? minute - 1 : minute;
        mFreeGashaponCountdownNum.Text = string.Format(Singleton<TextService>.Instance.GetText(TextConfig.FreeGashaponCountdown), hour.ToString("00"), minute.ToString("00"));
    }

    void OnGashaponAdvertisementButtonClick(Button button)
    {
        // This button's CustomValue is the plain store id set in OnRefreshData.
        GashaponMainUIComp.Instance.SelectedGashaponStore = InstanceService<PlayerGashaponService>.Instance.GetGashaponStoreRow(button.CustomValue);
        GashaponMainUIComp.Instance.GashaponMainUIPanel.PlayEffectAnimation(GuiState.MouseOver);
        GashaponMainUIComp.Instance.UpdateGashaponBg(true);
    }

    void OnGoodsButtonClick(Button button)
    {
        int gashaponStoreId = button.CustomValue / 10;
        int itemIndex = button.CustomValue % 10;
        gashapon.row gashaponRow  = InstanceService<PlayerGashaponService>.Instance.GetGashaponRow(gashaponStoreId, itemIndex);
        GashaponMainUIComp.Instance.SelectedGashaponStore = InstanceService<PlayerGashaponService>.Instance.GetGashaponStoreRow(gashaponStoreId);
        GashaponMainUIComp.Instance.SelectedGashaponIndex = itemIndex;
        GashaponMainUIComp.Instance.SelectedGashapon = gashaponRow;
        bool isFreeGashapon = false;
        // Buys as a free draw whenever the service reports one available for this row's
        // priority_type; otherwise it is a paid draw.
        if (InstanceService<PlayerGashaponService>.Instance.CanDoFreeGashapon(gashaponRow.priority_type))
        {
            isFreeGashapon = true;
        }
        InstanceService<PlayerGashaponService>.Instance.
            BuyGashapon(GashaponMainUIComp.Instance.SelectedGashaponStore.id, GashaponMainUIComp.Instance.SelectedGashaponIndex, isFreeGashapon);
    }
}
