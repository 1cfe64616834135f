/*
 * Fills one purchase-history row from a BuyCoinInformation passed through its list item.
 */
using Cyterix;


class BuyHistoryItemComp : CyterixComponent 
{  
    EditText mUseGemEditText;
    EditText mGetCoinEditText;
    ListItem mBuyCoinInforListItem; 

    protected override void OnConstructor()
    {
        mBuyCoinInforListItem = GetComponent<ListItem>();
        if (mBuyCoinInforListItem != null)
        {
            mBuyCoinInforListItem.OnRefreshData = OnRefreshData;
        }

        BaseUI baseUI = GetComponent<BaseUI>();

        mGetCoinEditText = (EditText)baseUI.GetChild("GetCoin_Text");
        mUseGemEditText = (EditText)baseUI.GetChild("UseGem_Text");
    }

    protected override void OnInit()
    {
    }
    protected override void OnCompDestroy()
    {
    }

    void OnRefreshData(object userData)
    {
        // Null data leaves the row's texts unchanged.
        if (userData == null) { return; }

        BuyCoinInformation info = (BuyCoinInformation)userData;
        // Shows the total received, coins times rate: 1000 coins at rate 3 shows "3,000".
        mGetCoinEditText.Text = (info.GetCoinCount * info.DoubleRate).ToString("#,0");
        mUseGemEditText.Text = info.UseGemCount.ToString("#,0");
    }
}
