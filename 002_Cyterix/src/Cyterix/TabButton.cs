using UnityEngine;

namespace Cyterix
{
    /// <summary>
    /// The script of each tab in a TabPage's tab list: it shows its TabItem (focus and enabled
    /// state on the item's Button) and, when clicked, focuses that tab on the TabPage, which then
    /// fills the item list with the tab's items.
    /// </summary>
    public class TabButton : CyterixComponent
    {
        private Button mButton;
        private ListItem mListItem;
        private TabItem mTabItem;

        protected override void OnConstructor()
        {
            mListItem = (ListItem)GetComponent(typeof(ListItem));
            if (mListItem != null)
                mListItem.OnRefreshData += OnRefreshData;
            mButton = (Button)GetComponentInChildren(typeof(Button));
            if (mButton != null)
                mButton.OnMouseClick = OnTabClick;
        }

        protected override void OnCompDestroy()
        {
            if (mListItem != null)
                mListItem.OnRefreshData -= OnRefreshData;
        }

        void OnRefreshData(object userData)
        {
            mTabItem = userData as TabItem;
            if (mTabItem == null || mButton == null)
                return;
            mButton.IsFocus = mTabItem.IsFocus;
            mButton.IsEnable = mTabItem.IsEnable;
        }

        void OnTabClick(Button button)
        {
            if (mTabItem == null || !mTabItem.IsEnable)
                return;
            TabPage tabPage = FindTabPage();
            if (tabPage != null && !mTabItem.IsFocus)
            {
                tabPage.UnFocusAllTab();
                mTabItem.IsFocus = true;
                tabPage.OnTabPress(mTabItem.Name);
            }
            mListItem.ItemExecute(mTabItem);
        }

        private TabPage FindTabPage()
        {
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                TabPage tabPage = (TabPage)t.GetComponent(typeof(TabPage));
                if (tabPage != null)
                    return tabPage;
            }
            return null;
        }
    }
}
