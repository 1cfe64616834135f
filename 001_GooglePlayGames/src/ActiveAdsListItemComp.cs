/*
 * Binds one active-ad row to the child UI of a list item. The list item pushes a row through
 * OnRefreshData, which stores it and redraws, and the child UI also redraws each time it becomes
 * visible. Redrawing hides the UI when no row is set. Otherwise it fills the icon and text, picks
 * an effect state from the row's regional type, and enables the action button only inside the
 * row's active window. The close button raises a GUI event, and the action button hands the row's
 * regional type and value to the ad service.
 */
using Cyterix;

public class ActiveAdsListItemComp : CyterixComponent
{
    ListItem mListitem;
    BaseUI mUI;
    Image mTitleImage;
    EditText mContentText;
    Button mCloseBtn;
    Button mActionLinkBtn;


    active_ads.row mData;

    protected override void OnConstructor()
    {
        mListitem = GetComponent<ListItem>();
        mListitem.OnRefreshData = OnRefreshData;

        mUI = mListitem.ItemUI.GetChild("ActiveAds_ListItem");
        mUI.OnVisibleChange = OnVisibleChange;

        mTitleImage = (Image)mUI.GetChild("IconImage");
        mContentText = (EditText)mUI.GetChild("ContentText");
        mCloseBtn = (Button)mUI.GetChild("CloseButton");
        mCloseBtn.OnMouseClick = OnCloseRelease;
        mActionLinkBtn = (Button)mUI.GetChild("ActionLinkButton");
        mActionLinkBtn.OnMouseClick = OnActionLinkRelease;
    }

    void OnVisibleChange(BaseUI ui, bool isVisible)
    {
        if (isVisible)
        {
            RefreshUI();
        }
    }

    void OnRefreshData(object userData)
    {
        if (null == userData)
        {
            mData = null;
        }
        else
        {
            mData = (active_ads.row)userData;
        }

        RefreshUI();
    }

    void RefreshUI()
    {
        if (null == mData)
        {
            mUI.IsVisible = false;
        }
        else
        {

            // Falls back to the image's default failure texture when icon_url is null or empty.
            mTitleImage.TextureName = string.IsNullOrEmpty(mData.icon_url)? mTitleImage.DefaultWhenFailedTextureName : mData.icon_url;

            mContentText.Text = mData.content;

            // Offsets SHOW01 by the converted "has a regional type" flag, so ads with a regional
            // type and ads with none play different show states.
            mUI.PlayEffectAnimation(GuiState.GUI_STATE_SHOW01 + CyterixConvert.ToInt(mData.regional_type != AdRegionalType.none));

            // Only a visible button is re-evaluated; a hidden one keeps whatever enable state it
            // last had.
            if (mActionLinkBtn.IsVisible)
            {
                // Converts milliseconds to seconds, then shifts by the server time zone in hours;
                // an offset of 8 adds 28800 seconds.
                long utcSeconds = CyterixUtils.GetUtcNowTime() / 1000 + CyterixUtils.ServerTimeZoneOffset * 3600;
                // Both bounds are strict, so the button is disabled at exactly the start or the
                // end timestamp.
                mActionLinkBtn.IsEnable = utcSeconds > mData.GetActiveStartTimestamp() && utcSeconds < mData.GetActiveEndTimestamp();
            }
            
            mUI.IsVisible = true;
        }
    }

    void OnCloseRelease(Button btn)
    {
        InstanceService<GuiService>.Instance.TriggerGuiEvent("ActiveAdsUIVisible_Event", (int)ActiveAdsEventType.OnRefreshDataAndUIVisible, true);
    }

    void OnActionLinkRelease(Button btn)
    {
        InstanceService<ActiveAdService>.Instance.ActiveAdsActionLink(
            mData.regional_type, mData.regional_value);
    }
}
