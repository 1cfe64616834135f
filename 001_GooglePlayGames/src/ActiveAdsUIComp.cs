/*
 * Fills the active-ads list box from the ad service when the UI initialises and each time it
 * becomes visible. It rebuilds only when the service's LastRefreshTime differs from the value seen
 * at the last rebuild.
 */
using Cyterix;
using CyterixSTL;

public class ActiveAdsUIComp : CyterixComponent
{
    BaseUI mUI;
    ListBox mActiveAdsListBox;
    List<active_ads.row> mActiveAdsList;
    Button mPreButton;
    Button mNextButton;
    long mLastRefreshTime;

    protected override void OnInit()
    {
        mUI = GetComponent<BaseUI>();
        mUI.OnVisibleChange = OnVisibleChange;

        mActiveAdsListBox = (ListBox)mUI.GetChild("ActiveAds_ListBox");
        mPreButton = (Button)mActiveAdsListBox.GetChild("ListBoxSlider/Minus");
        mNextButton = (Button)mActiveAdsListBox.GetChild("ListBoxSlider/Plus");


        RefreshShowingList();
    }

    void OnVisibleChange(BaseUI ui, bool isVisible)
    {
        if (isVisible)
        {
            RefreshShowingList();
        }
    }

    void RefreshShowingList()
    {
        // An unchanged refresh time keeps the current items; the first call rebuilds unless the
        // service's time is still the default 0.
        if (mLastRefreshTime == InstanceService<ActiveAdService>.Instance.LastRefreshTime)
        {
            return;
        }
        mLastRefreshTime = InstanceService<ActiveAdService>.Instance.LastRefreshTime;

        mActiveAdsListBox.CleanItem();
        // A null list leaves the box empty, because it was already cleared.
        mActiveAdsList = InstanceService<ActiveAdService>.Instance.RefreshAndGetShowingList(true);
        if (null != mActiveAdsList)
        {
            mActiveAdsListBox.AddItems(mActiveAdsList);
        }
    }
}
