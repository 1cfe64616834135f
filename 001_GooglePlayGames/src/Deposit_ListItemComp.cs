/*
 * Shows one purchasable in-app product as a list row and buys it on click. The owning ListItem
 * calls OnRefreshData with an iap row. That call fills the icon, name, price, bonus line,
 * background state and recommend badge, and keeps the row in mIapRow. OnMouseClick later passes
 * that same stored row to TransactionService.CashBuyProduct. The monthly-card flag is recomputed
 * on every refresh and switches both the name and the bonus text to their monthly-card forms.
 */
using static iap;
using Cyterix;

public class Deposit_ListItemComp : CyterixComponent
{
    /// <summary>
    /// Set only by OnRefreshData; it is the row a click buys.
    /// </summary>
    private row mIapRow;
    private Button mButton;
    private ListItem mListItem;
    private Image mRecommendEdit_Image;
    private IconComp mItemIconComp;
    private EditText mNameEditText;
    private EditText mPriceEditText;
    private EditText mExtraInfoEditText;

    private bool mIsMonthCard;

    protected override void OnConstructor()
    {
        mListItem = GetComponent<ListItem>();
        if (mListItem != null)
        {
            mListItem.OnRefreshData = OnRefreshData;
        }
        mButton = GetComponent<Button>();
        mButton.OnMouseClick = OnMouseClick;
        mRecommendEdit_Image = (Image)mButton.GetChild("Recommend_Image");
        var icon_Image = mButton.GetChild("Icon_Image");
        mNameEditText = (EditText)mButton.GetChild("Title_Text");
        mPriceEditText = (EditText)mButton.GetChild("Price_Text");
        mExtraInfoEditText = (EditText)mButton.GetChild("YellowPlateBg_Image/ExtraInfo_Text");

        mItemIconComp = icon_Image.GetComponent<IconComp>();
    }

    private void OnMouseClick(Button button)
    {
        InstanceService<TransactionService>.Instance.CashBuyProduct(mIapRow);
    }

    private void OnRefreshData(object userData)
    {
        // A null payload leaves the previous row and every text as they were.
        if (userData == null)
        {
            return;
        }

        mIapRow = (row)userData;

        mItemIconComp.SetItemIcon(ItemType.resource, mIapRow.from_currency, mIapRow.icon_name);

        var resource = InstanceService<ResourceService>.Instance.GetResource(1);
        mIsMonthCard = InstanceService<TransactionService>.Instance.IsMonthlyCard(mIapRow.id);
        if (mIsMonthCard)
        {
            mNameEditText.Text = NameConvention.GetMessageStr((int)MessageText.Message016, false,mIapRow.to_value);
        }
        else
        {
            // Non-card products read as the amount followed by the text of resource 1, for example
            // "500 <resource text>".
            mNameEditText.Text = string.Format("{0} {1}", mIapRow.to_value, Singleton<TextService>.Instance.GetText(resource.text));
        }

        // The "#,0.##" format groups thousands and keeps at most two decimals: 1234.5 shows as
        // 1,234.5, 4.99 as 4.99 and 5 as 5.
        mPriceEditText.Text =NameConvention.GetMessageStr((int)MessageText.Message012,false,mIapRow.GetPriceUI().ToString("#,0.##"));
        if (mIapRow.IsDiscount())
        {
            mButton.PlayEffectAnimation(GuiState.BoonItemBg_Promotion);
        }
        else
        {
            mButton.PlayEffectAnimation(GuiState.BoonItemBg_Normal);
        }

        var iap_ids = InstanceService<PlayerDataService>.Instance.SelfPlayerData.Iap_ids;
        // A product counts as a first purchase when the player's purchased-id list is null or does
        // not contain this id.
        var isFirstBuy = !(iap_ids != null && iap_ids.Contains(mIapRow.id));

        if (mIsMonthCard)
        {
            var reamin_day = InstanceService<PlayerDataService>.Instance.GetMonthlyCardLastDays();
            // Positive remaining days, exactly zero and negative values each pick a different
            // message; only the negative case shows the card's extra_number.
            if(reamin_day>0)
            {
                mExtraInfoEditText.Text =NameConvention.GetMessageStr((int)MessageText.Message009,false,reamin_day);
            }
            else if (reamin_day ==0)
            {
                mExtraInfoEditText.Text = NameConvention.GetMessageStr((int)MessageText.Message014,false);
            }
            else
            {
                mExtraInfoEditText.Text = NameConvention.GetMessageStr((int)MessageText.Message008, false,mIapRow.extra_number.ToString("#,0"));
            }
        }
        else
        {
            var real_extra_num = 0;
            var texId = (int)MessageText.Message011;
            // First purchases show first_buy_number with one template and repeat purchases show
            // extra_number with another. An amount of zero or less blanks the line, so
            // first_buy_number 0 on a first buy shows nothing.
            if (isFirstBuy)
            {
                real_extra_num = mIapRow.first_buy_number;
                texId = (int)MessageText.Message010;
            }
            else
            {
                real_extra_num = mIapRow.extra_number;
            }
            mExtraInfoEditText.Text = real_extra_num > 0 ? NameConvention.GetMessageStr((int)texId,false,real_extra_num.ToString("#,0")) : string.Empty;    
        }
        

        // 是折扣的
        // 有首次购买额外赠送
        if (mIapRow.IsDiscount()
        || isFirstBuy)
        {
            // The badge shows for discounted products and for any product not bought before,
            // including a monthly card that has never been bought.
            mRecommendEdit_Image.IsVisible = true;
        }
        else
        {
            mRecommendEdit_Image.IsVisible = false;
        }
    }
}
