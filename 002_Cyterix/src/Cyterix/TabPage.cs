/*
 * Builds a tabbed panel from a horizontal tab-strip list box and an item list box that shows the
 * current tab's items. mTabList maps names to TabItem records, mTabNameList keeps names in
 * insertion order, and mTabItemList stores each tab's items, so items outlast tab switches and
 * hiding. Add and remove calls write to that store and reach the item list box only for the
 * current tab. OnTabPress is the one path that switches tabs: it reloads the item list from the
 * store and raises OnTabChanged. Most properties forward to one of the two list boxes.
 */
using System;
using CyterixSTL;
using UnityEngine;
using Cyterix;

namespace Cyterix
{
    /// <summary>
    /// Per-tab record placed in the tab strip. Show decides whether the tab sits in the strip,
    /// while IsEnable and IsFocus are plain flags. A new record starts shown and enabled but not
    /// focused.
    /// </summary>
    public class TabItem
    {
        private string mName = "";
        private object mUserData;
        private bool mShow = true;
        private bool isEnable = true;
        private bool isFocus;

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public object UserData
        {
            get { return mUserData; }
            set { mUserData = value; }
        }

        public bool Show
        {
            get { return mShow; }
            set { mShow = value; }
        }

        public bool IsEnable
        {
            get { return isEnable; }
            set { isEnable = value; }
        }

        public bool IsFocus
        {
            get { return isFocus; }
            set { isFocus = value; }
        }
    }

    public class TabPage : BaseUI
    {
        /// <summary>
        /// Signature of OnTabChanged, which receives the name of the tab just loaded into the item
        /// list.
        /// </summary>
        public delegate void OnTabChangedPtr(String tabName);

        /// <summary>
        /// Name of the tab whose items the item list box shows; an empty string means no tab is
        /// current.
        /// </summary>
        private string mCurTabName = "";
        private ListBox mTabListBox;
        private ListBox mItemListBox;
        /// <summary>
        /// Tab names in insertion order. Loops index it with mTabList.Count, so both collections
        /// must always hold the same names.
        /// </summary>
        private List<String> mTabNameList;
        /// <summary>
        /// Maps names to TabItem records, stored as object, so every read casts the value back.
        /// </summary>
        private Dictionary<String, object> mTabList;
        /// <summary>
        /// Each tab's items, kept while the tab is hidden or not current. A tab gets an entry only
        /// once an item has been added to it.
        /// </summary>
        private Dictionary<String, ArrayList> mTabItemList;

        /// <summary>
        /// Raised at the end of OnTabPress only when a tab is actually loaded, not on the early
        /// return for re-pressing the current tab.
        /// </summary>
        public OnTabChangedPtr OnTabChanged;

        public string CurTabName
        {
            get
            {
                return mCurTabName;
            }
        }

        public bool IsContains(string tabName, object userData)
        {
            // False when the tab has never had items; otherwise ArrayList.Contains compares by
            // Equals.
            if (!mTabItemList.ContainsKey(tabName))

                return false;

            return mTabItemList[tabName].Contains(userData);
        }

        public ListBox.OnListBoxViewItemChangedFunPtr OnItemListBoxPageChanged
        {
            set
            {
                // Write-only pass-through to the item list box's page-change hook.
                mItemListBox.OnListBoxViewItemChanged = value;
            }
        }

        //TAB LISTBOX
        #region Tab Listbox
        public Vector2 TabListBoxPos
        {
            get { return mTabListBox.Pos; }
            set { mTabListBox.Pos = value; }
        }

        public Vector2 TabListBoxSize
        {
            get { return mTabListBox.Size; }
            set
            {
                // Also resizes the item area to the new size while keeping its origin. For
                // example, a size of (400, 60) with the item rect at (10, 5) gives a rect of (10,
                // 5, 400, 60).
                mTabListBox.Size = value;
                mTabListBox.ItemListRect = new Rect(mTabListBox.ItemListRect.x, mTabListBox.ItemListRect.y, value.x, value.y);
            }
        }


        public Vector2 TabListBoxItemBlank
        {
            get { return mTabListBox.ItemBlank; }
            set { mTabListBox.ItemBlank = value; }
        }

        public Vector2 TabListBoxDisplayItemCount
        {
            get { return mTabListBox.DisplayItemCount; }
            set { mTabListBox.DisplayItemCount = value; }
        }

        public string TabListBoxBgTextureName
        {
            get { return mTabListBox.BgImageTextureName; }
            set { mTabListBox.BgImageTextureName = value; }
        }

        public Vector2 TabListBoxBgNormalUV
        {
            get { return mTabListBox.BgImageNormalUV; }
            set { mTabListBox.BgImageNormalUV = value; }
        }

        public Vector2 TabListBoxBgUVDimensions
        {
            get { return mTabListBox.BgImageUVDimensions; }
            set { mTabListBox.BgImageUVDimensions = value; }
        }

        public string TabListBoxBgShaderName
        {
            get { return mTabListBox.BgImageShaderName; }
            set { mTabListBox.BgImageShaderName = value; }
        }

        public Int32 TabListBoxBgTransparentLayer
        {
            get { return mTabListBox.BgTransparentLayer; }
            set { mTabListBox.BgTransparentLayer = value; }
        }

        public string TabListBoxItemLayout
        {
            get { return mTabListBox.ItemLayoutFile; }
            set { mTabListBox.ItemLayoutFile = value; }
        }

        public bool TabSliderActive
        {
            set
            {
                // Setting writes both SliderActive and UseSlider so the slider is enabled and used
                // together; the getter reports only SliderActive.
                mTabListBox.SliderActive = value;
                mTabListBox.UseSlider = value;
            }
            get
            {
                return mTabListBox.SliderActive;
            }
        }

        public Slider.Mode TabSliderMode
        {
            get { return mTabListBox.SliderMode; }
            set { mTabListBox.SliderMode = value; }
        }

        public bool TabSliderOpposite
        {
            get { return mTabListBox.SliderOpposite; }
            set { mTabListBox.SliderOpposite = value; }
        }

        public Vector2 TabPreNextBtnSize
        {
            get { return mTabListBox.PreNextBtnSize; }
            set { mTabListBox.PreNextBtnSize = value; }
        }

        public Vector2 TabThumbSize
        {
            get { return mTabListBox.ThumbSize; }
            set { mTabListBox.ThumbSize = value; }
        }

        public string TabPlusTexName
        {
            get { return mTabListBox.SliderPlusTexName; }
            set { mTabListBox.SliderPlusTexName = value; }
        }

        public Vector2 TabPlusNormalUV
        {
            get { return mTabListBox.SliderPlusNormalUV; }
            set { mTabListBox.SliderPlusNormalUV = value; }
        }

        public string TabMinusTexName
        {
            get { return mTabListBox.SliderMinusTexName; }
            set { mTabListBox.SliderMinusTexName = value; }
        }

        public Vector2 TabMinusNormalUV
        {
            get { return mTabListBox.SliderMinusNormalUV; }
            set { mTabListBox.SliderMinusNormalUV = value; }
        }

        public string TabSliderThumbLayout
        {
            set
            {
                mTabListBox.SliderThumbLayout = mTabListBox.SliderThumbLayout = value;
            }
        }

        public string TabSliderPlusLayout
        {
            set
            {
                mTabListBox.SliderPlusLayout = value;
            }
        }

        public string TabSliderMinusLayout
        {
            set
            {
                mTabListBox.SliderMinusLayout = value;
            }
        }

        public string TabSliderBgTexName
        {
            get { return mTabListBox.SliderBgTexName; }
            set { mTabListBox.SliderBgTexName = value; }
        }

        public Vector2 TabSliderBgNormalUV
        {
            get { return mTabListBox.SliderBgNormalUV; }
            set { mTabListBox.SliderBgNormalUV = value; }
        }

        public string TabSliderThumbTexName
        {
            get { return mTabListBox.SliderThumbTexName; }
            set { mTabListBox.SliderThumbTexName = value; }
        }

        public Vector2 TabThumbNormalUV
        {
            get { return mTabListBox.SliderThumbNormalUV; }
            set { mTabListBox.SliderThumbNormalUV = value; }
        }

        public Vector2 TabSliderPos
        {
            get { return mTabListBox.SliderPos; }
            set { mTabListBox.SliderPos = value; }
        }

        public Vector2 TabSliderSize
        {
            get { return mTabListBox.SliderSize; }
            set { mTabListBox.SliderSize = value; }
        }

        public Vector2 TabSliderBgUVDimension
        {
            get { return mTabListBox.SliderBgUVDimensions; }
            set { mTabListBox.SliderBgUVDimensions = value; }
        }

        public int TabListBoxMoveIndexStep
        {
            get { return mTabListBox.MoveIndexStep; }
            set { mTabListBox.MoveIndexStep = value; }
        }

        public void SetTabListBoxCurrentPage(int page)
        {
            mTabListBox.SetCurrentPage(page);
        }
        #endregion

        //ITEM LISTBOX
        #region ItemListbox
        public ListBox.FilterFunPtr FilterFun
        {
            get { return mItemListBox.Filter; }
            set { mItemListBox.Filter = value; }
        }


        public bool ActiveItemFilter
        {
            get { return mItemListBox.ActiveFilter; }
            set
            {
                // FilterChanged is called only when the filter is turned on; turning it off makes
                // no FilterChanged call here.
                mItemListBox.ActiveFilter = value;
                //active change
                if (value)
                {
                    mItemListBox.FilterChanged();
                }
            }
        }


        public Vector2 ItemListBoxOffset
        {
            get { return mItemListBox.Pos; }
            set { mItemListBox.Pos = value; }
        }

        public Vector2 ItemListBoxSize
        {
            get { return mItemListBox.Size; }
            set { mItemListBox.Size = value; }
        }

        public Rect ItemListBoxItemListRect
        {
            get { return mItemListBox.ItemListRect; }
            set { mItemListBox.ItemListRect = value; }
        }

        public Vector2 ItemListBoxItemBlank
        {
            get { return mItemListBox.ItemBlank; }
            set { mItemListBox.ItemBlank = value; }
        }

        public Vector2 ItemListBoxDisplayItemCount
        {
            get { return mItemListBox.DisplayItemCount; }
            set { mItemListBox.DisplayItemCount = value; }
        }

        public string ItemListBoxBgTextureName
        {
            get { return mItemListBox.BgImageTextureName; }
            set { mItemListBox.BgImageTextureName = value; }
        }

        public Vector2 ItemListBoxBgNormalUV
        {
            get { return mItemListBox.BgImageNormalUV; }
            set { mItemListBox.BgImageNormalUV = value; }
        }

        public string ItemListBoxItemLayout
        {
            get { return mItemListBox.ItemLayoutFile; }
            set { mItemListBox.ItemLayoutFile = value; }
        }

        public bool ItemListBoxSmoothMove
        {
            get { return mItemListBox.SmoothMove; }
            set { mItemListBox.SmoothMove = value; }
        }

        public float ItemListBoxIntervalTime
        {
            get { return mItemListBox.IntervalTime; }
            set { mItemListBox.IntervalTime = value; }
        }


        public bool ItemSliderActive
        {
            get { return mItemListBox.SliderActive; }
            set { mItemListBox.SliderActive = value; }
        }

        public Slider.Mode ItemSliderMode
        {
            get { return mItemListBox.SliderMode; }
            set { mItemListBox.SliderMode = value; }
        }

        public bool ItemSliderOpposite
        {
            get { return mItemListBox.SliderOpposite; }
            set { mItemListBox.SliderOpposite = value; }
        }

        public Vector2 ItemPreNextBtnSize
        {
            get { return mItemListBox.PreNextBtnSize; }
            set { mItemListBox.PreNextBtnSize = value; }
        }

        public Vector2 ItemThumbSize
        {
            get { return mItemListBox.ThumbSize; }
            set { mItemListBox.ThumbSize = value; }
        }

        public string ItemPlusTexName
        {
            get { return mItemListBox.SliderPlusTexName; }
            set { mItemListBox.SliderPlusTexName = value; }
        }

        public Vector2 ItemPlusNormalUV
        {
            get { return mItemListBox.SliderPlusNormalUV; }
            set { mItemListBox.SliderPlusNormalUV = value; }
        }

        public string ItemMinusTexName
        {
            get { return mItemListBox.SliderMinusTexName; }
            set { mItemListBox.SliderMinusTexName = value; }
        }

        public Vector2 ItemMinusNormalUV
        {
            get { return mItemListBox.SliderMinusNormalUV; }
            set { mItemListBox.SliderMinusNormalUV = value; }
        }


        public string ItemSliderThumbLayout
        {
            set
            {
                mItemListBox.SliderThumbLayout = mTabListBox.SliderThumbLayout = value;
            }
        }

        public string ItemSliderPlusLayout
        {
            set
            {
                mItemListBox.SliderPlusLayout = value;
            }
        }

        public string ItemSliderMinusLayout
        {
            set
            {
                mItemListBox.SliderMinusLayout = value;
            }
        }

        public string ItemSliderBgTexName
        {
            get { return mItemListBox.SliderBgTexName; }
            set { mItemListBox.SliderBgTexName = value; }
        }

        public Vector2 ItemSliderBgNormalUV
        {
            get { return mItemListBox.SliderBgNormalUV; }
            set { mItemListBox.SliderBgNormalUV = value; }
        }

        public string ItemSliderThumbTexName
        {
            get { return mItemListBox.SliderThumbTexName; }
            set { mItemListBox.SliderThumbTexName = value; }
        }

        public Vector2 ItemThumbNormalUV
        {
            get { return mItemListBox.SliderThumbNormalUV; }
            set { mItemListBox.SliderThumbNormalUV = value; }
        }

        public Vector2 ItemSliderPos
        {
            get { return mItemListBox.SliderPos; }
            set { mItemListBox.SliderPos = value; }
        }

        public Vector2 ItemSliderSize
        {
            get { return mItemListBox.SliderSize; }
            set { mItemListBox.SliderSize = value; }
        }

        public Vector2 ItemSliderBgUVDimension
        {
            get { return mItemListBox.SliderBgUVDimensions; }
            set { mItemListBox.SliderBgUVDimensions = value; }
        }

        public Color ItemPageTextColor
        {
            get { return mItemListBox.PageTextColor; }
            set { mItemListBox.PageTextColor = value; }
        }

        public float ItemPageTextScale
        {
            get { return mItemListBox.PageTextScale; }
            set { mItemListBox.PageTextScale = value; }
        }

        public Vector2 ItemPageTextPos
        {
            get { return mItemListBox.PageTextPos; }
            set { mItemListBox.PageTextPos = value; }
        }

        public Vector2 ItemPageTextSize
        {
            get { return mItemListBox.PageTextSize; }
            set { mItemListBox.PageTextSize = value; }
        }

        public string ItemPageLayout
        {
            set
            {
                mItemListBox.PageLayout = value;
            }
        }

        public string ItemPageStyle
        {
            get { return mItemListBox.PageStyle; }
            set { mItemListBox.PageStyle = value; }
        }



        public void SetItemCurrentPage(int page)
        {
            mItemListBox.SetCurrentPage(page);
        }

        public void SetItemCurrentIndex(int index)
        {
            // Moves the current index, then calls UpdateAllItem so every item is updated for the
            // new index.
            mItemListBox.CurrentItemIndex = index;
            mItemListBox.UpdateAllItem();
        }
        #endregion

        #region Mask Pic
        public Vector2 ItemListBoxPreviousMaskImagePos
        {
            get { return mItemListBox.PreviousMaskImagePos; }
            set { mItemListBox.PreviousMaskImagePos = value; }
        }

        public Vector2 ItemListBoxPreviousMaskImageSize
        {
            get { return mItemListBox.PreviousMaskImageSize; }
            set { mItemListBox.PreviousMaskImageSize = value; }
        }

        public string ItemListBoxPreviousMaskImageName
        {
            get { return mItemListBox.PreviousMaskImageName; }
            set { mItemListBox.PreviousMaskImageName = value; }
        }

        public Vector2 ItemListBoxPreviousMaskImageNormalUV
        {
            get { return mItemListBox.PreviousMaskImageNormalUV; }
            set { mItemListBox.PreviousMaskImageNormalUV = value; }
        }

        public Vector2 ItemListBoxNextMaskImagePos
        {
            get { return mItemListBox.NextMaskImagePos; }
            set { mItemListBox.NextMaskImagePos = value; }
        }

        public Vector2 ItemListBoxNextMaskImageSize
        {
            get { return mItemListBox.NextMaskImageSize; }
            set { mItemListBox.NextMaskImageSize = value; }
        }

        public string ItemListBoxNextMaskImageName
        {
            get { return mItemListBox.NextMaskImageName; }
            set { mItemListBox.NextMaskImageName = value; }
        }

        public Vector2 ItemListBoxNextMaskImageNormalUV
        {
            get { return mItemListBox.NextMaskImageNormalUV; }
            set { mItemListBox.NextMaskImageNormalUV = value; }
        }
        #endregion

        public ListBox.Mode ItemListBoxListMode
        {
            get { return mItemListBox.ListMode; }
            set { mItemListBox.ListMode = value; }
        }

        public int ItemListBoxMoveIndexStep
        {
            get { return mItemListBox.MoveIndexStep; }
            set { mItemListBox.MoveIndexStep = value; }
        }

        protected override void OnConstructor()
        {
            base.OnConstructor();

            // Creates the stores and both list boxes. This must run before any property or method
            // here is used, since nearly all of them dereference these fields.
            mTabNameList = new List<string>();
            mTabList = new Dictionary<string, object>();
            mTabItemList = new Dictionary<string, ArrayList>();
            mItemListBox = (ListBox)InstanceService<GuiService>.Instance.CreateWidget(typeof(ListBox), "ItemListBox", this);
            mTabListBox = (ListBox)InstanceService<GuiService>.Instance.CreateWidget(typeof(ListBox), "TabListBox", this);
            // The tab strip is laid out horizontally with no slider and no smooth movement, and
            // every tab entry gets a TabButton component.
            mTabListBox.ListMode = ListBox.Mode.Horizontal;
            mTabListBox.UseSlider = false;
            mTabListBox.SmoothMove = false;

            AddTabListBoxUserComp(typeof(TabButton));
        }

        protected override void OnInit()
        {
            base.OnInit();
        }

        protected override void OnParseEnd()
        {
            // After layout parsing, the first shown tab is loaded into the item list. Tabs added
            // later are not loaded until RefreshItemListBox or OnTabPress is called.
            RefreshItemListBox();
        }

        protected override void OnSizeChanged()
        {

        }

        public void SetSliderVisible(bool visible)
        {
            mItemListBox.SetSliderVisible(visible);

        }

        public void AddTab(String name)
        {
            AddTab(name, null);
        }

        public void AddTab(String name, System.Object obj)
        {
            // A duplicate name is ignored silently, so the first tab's record and user data are
            // kept.
            if (mTabList.ContainsKey(name))
            {
                return;
            }

            TabItem tabItem = new TabItem();
            tabItem.Name = name;
            tabItem.UserData = obj;

            mTabList.Add(name, tabItem);
            mTabNameList.Add(name);

            // The new tab appears in the strip but is not selected, and the item list stays on
            // whichever tab was current.
            mTabListBox.AddItem(tabItem);
            mTabListBox.UpdateAllItem();
        }


        public void AddTab(TabItem tabItem)
        {
            if (mTabList.ContainsKey(tabItem.Name))
            {
                return;
            }

            mTabList.Add(tabItem.Name, tabItem);
            mTabNameList.Add(tabItem.Name);

            // Unlike AddTab(name, obj), this takes a record the caller built, and adds it to the
            // strip whatever its Show flag.
            mTabListBox.AddItem(tabItem);
            mTabListBox.UpdateAllItem();
        }

        public Boolean ContainsKey(string tabName)
        {
            if (mTabList.ContainsKey(tabName))
            {
                return true;
            }
            return false;
        }

        public Boolean HasTab()
        {
            // Hidden tabs count too, since mTabNameList keeps every registered tab.
            if (null != mTabNameList && mTabNameList.Count > 0)
            {
                return true;
            }
            return false;
        }

        public int HasItems(String tabName)
        {
            // Returns -1 for a tab that never received items, and the count otherwise. The count
            // is 0 after ClearItem, because clearing keeps the list.
            if (mTabItemList.ContainsKey(tabName))
            {
                return mTabItemList[tabName].Count;
            }
            return -1;
        }

        public void HideTab(string name)
        {
            TabItem tabItem = GetTab(name);

            if (tabItem == null || !tabItem.Show)
            {
                return;
            }

            tabItem.Show = false;

            // The tab leaves only the strip; its record, its place in the name order and its items
            // are kept so ShowTab can restore it.
            mTabListBox.RemoveItem(tabItem);
            // Presses the first still-shown tab; if that tab is already current nothing is
            // reloaded, and if no tab is shown mCurTabName becomes empty.
            RefreshItemListBox();

        }

        public void DisableTab(string name)
        {
            TabItem tabItem = GetTab(name);

            // Hidden or already disabled tabs are left alone, and a disabled tab stays in the
            // strip.
            if (tabItem == null || !tabItem.Show || !tabItem.IsEnable)
            {
                return;
            }

            tabItem.IsEnable = false;

            RefreshItemListBox();
        }

        public void ShowTab(String name)
        {
            TabItem tabItem = GetTab(name);

            if (tabItem == null || tabItem.Show)
            {
                return;
            }
            // The strip is rebuilt from mTabNameList so the restored tab returns to its original
            // slot. With tabs A, B and C and B hidden, the strip is A, C, and showing B gives A,
            // B, C rather than A, C, B.
            mTabListBox.CleanItem();
            tabItem.Show = true;

            for (int i = 0; i < mTabList.Count; i++)
            {
                tabItem = (TabItem)(mTabList[mTabNameList[i]]);

                if (tabItem.Show)
                {
                    mTabListBox.AddItem(tabItem);
                }
            }
            RefreshItemListBox();
        }

        //remove TabItem
        public void ClearAll()
        {
            // Drops every tab and every stored item, so afterwards HasTab is false and item counts
            // read -1.
            mTabList.Clear();
            mTabNameList.Clear();
            mTabItemList.Clear();

            mTabListBox.CleanItem();
            mItemListBox.CleanItem();
            mItemListBox.UpdateAllItem();        
        }

        public void AddItem(string tabName, System.Object userData)
        {
            // Items may be added only to a registered tab; any other call is logged and ignored.
            if(!mTabNameList.Contains(tabName)) 
            {
                CyterixDebug.Log(CyterixDebug.Type.Info, CyterixDebug.Level.Normal,  "Tab is not exist in TabPage->AddItem" );
                return;
            }

            if (mTabItemList.ContainsKey(tabName))
            {
                mTabItemList[tabName].Add(userData);
            }

            else
            {
                ArrayList itemList = new ArrayList();
                itemList.Add(userData);
                mTabItemList.Add(tabName, itemList);
            }

            // The item list box holds only the current tab's items, so items for other tabs wait
            // in the store until their tab is pressed.
            if (tabName == mCurTabName)
            {
                mItemListBox.AddItem(userData);
            }

            mItemListBox._RefreshAllItem();
        }

        public void AddItemAtFirst(string tabName, System.Object userData)
        {
            AddItemAt(tabName, 0, userData);
        }

        public void AddItemAt(string tabName, int indexof, System.Object userData)
        {
            if (!mTabNameList.Contains(tabName))
            {
                CyterixDebug.Log(CyterixDebug.Type.Info, CyterixDebug.Level.Normal, "Tab is not exist in TabPage->AddItem");
                return;
            }

            // indexof must lie between 0 and the tab's item count, or ArrayList.Insert throws. A
            // tab with no list yet gets a new list holding just this item.
            if (mTabItemList.ContainsKey(tabName))
            {
                mTabItemList[tabName].Insert(indexof, userData);
            }

            else
            {
                ArrayList itemList = new ArrayList();
                itemList.Add(userData);
                mTabItemList.Add(tabName, itemList);
            }

            if (tabName == mCurTabName)
            {
                // Inserting at the same index keeps the list box order equal to the store order
                // for the current tab.
                mItemListBox.InsertItem(indexof, userData);
            }

            mItemListBox._RefreshAllItem();
        }

        public void AddItems(string tabName, System.Collections.ICollection userDataList)
        {
            if (!mTabNameList.Contains(tabName))
            {
                CyterixDebug.Log(CyterixDebug.Type.Info, CyterixDebug.Level.Normal, "Tab is not exist in TabPage->AddItem");
                return;
            }

            if (mTabItemList.ContainsKey(tabName))
            {
                // AddRange appends in the collection's enumeration order, and a null collection
                // throws.
                mTabItemList[tabName].AddRange(userDataList);
            }

            else
            {
                ArrayList itemList = new ArrayList();
                itemList.AddRange(userDataList);
                mTabItemList.Add(tabName, itemList);
            }

            if (tabName == mCurTabName)
            {
                mItemListBox.AddItems(userDataList);
            }

            mItemListBox._RefreshAllItem();
        }

        public void ClearItem()
        {
            ClearItem(mCurTabName);

        }

        public void ClearItem(string tabName)
        {
            // Empties the tab's list but keeps its entry, so HasItems and GetItemCount then return
            // 0 rather than -1. A tab without a list is skipped.
            if (!mTabItemList.ContainsKey(tabName))
                return;

            ArrayList itemList = mTabItemList[tabName];
            itemList.Clear();

            if (tabName == mCurTabName)
            {
                mItemListBox.CleanItem();
            }
        }

        public void RemoveItem(System.Object userData)
        {
            RemoveItem(mCurTabName, userData);
        }

        public void RemoveItem(string tabName, System.Object userData)
        {
            // The tab must already have an item list, or the indexer throws KeyNotFoundException.
            ArrayList itemList = mTabItemList[tabName];

            for (int i = 0; i < itemList.Count; ++i)
            {
                if (itemList[i].Equals(userData))
                {
                    itemList.RemoveAt(i);
                    if (tabName == mCurTabName)
                    {
                        // Removing by index i relies on the item list box holding the current
                        // tab's items in the same order as the store.
                        mItemListBox.RemoveItem(i);
                    }
                }
            }
        }

        public void RefreshItem(System.Object userData)
        {
            // Only items currently in the item list box are updated, so data belonging to other
            // tabs is ignored.
            if (mItemListBox.IsContain(userData))
                mItemListBox.UpdateItem(userData);
        }

        public int GetItemCount(string tabName)
        {
            if (mTabItemList.ContainsKey(tabName))
            {
                return mTabItemList[tabName].Count;
            }
            return -1;
        }

        public int GetItemCurrnetIndex()
        {
            // This index is reset to 0 by OnTabPress on every reload.
            return mItemListBox.CurrentItemIndex;    
        }


        public TabItem GetTab(string tabName)
        {
            object ret;

            // Returns null for an unknown name.
            if (mTabList.TryGetValue(tabName, out ret))
            {
                return (TabItem)ret;
            }

            return null;
        }

        public object GetFocusTab()
        {
            // Returns the user data of the first focused tab in name order, or null. Null also
            // comes back when the focused tab has no user data. Nothing in TabPage sets IsFocus to
            // true: FocusTab only asks the tab list box to focus the record.
            for (int i = 0; i < mTabList.Count; i++)
            {
                TabItem tabItem = (TabItem)(mTabList[mTabNameList[i]]);

                if (tabItem.IsFocus)
                {
                    return tabItem.UserData;
                }
            }

            return null;
        }

        public string GetFocusTabName()
        {
            // Same scan as GetFocusTab but returns the name, which separates "no focused tab"
            // (null) from a focused tab whose user data is null.
            for (int i = 0; i < mTabList.Count; i++)
            {
                TabItem tabItem = (TabItem)(mTabList[mTabNameList[i]]);

                if (tabItem.IsFocus)
                {
                    return tabItem.Name;
                }
            }

            return null;
        }

        public void RefreshItemListBox()
        {
            RefreshItemListBox(false);
        }
        
        public void RefreshItemListBox(bool bRefresh)
        {
            // Presses the first shown tab in insertion order, and bRefresh forces a reload even
            // when that tab is already current. For example, with tabs A, B and C and A hidden, B
            // is pressed.
            for (int i = 0; i < mTabList.Count; i++)
            {
                TabItem tabItem = (TabItem)(mTabList[mTabNameList[i]]);

                if (tabItem.Show)
                {
                    OnTabPress(mTabNameList[i],bRefresh);
                    return;
                }
            }

            // With no tab shown, no tab is current, and nothing is cleared from the item list box
            // here.
            mCurTabName = "";
        }

        public void OnTabPress(string name)
        {
            OnTabPress(name, false);
            
        }

        public void OnTabPress(String tabName, bool alwaysUpdate)
        {
            // An unknown name only logs a warning; the method goes on and makes it the current tab
            // with an empty item list.
            if (!mTabNameList.Contains(tabName)) {
                CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Warning, "There's no tabName: " + tabName);           
            }
            // lastPage stays 0 when switching to a different tab, so that tab opens at its first
            // page.
            int lastPage = 0;
            if (tabName == mCurTabName)
            {
                // Re-pressing the current tab records its page first; without alwaysUpdate the
                // press ends here and the list is left untouched.
                lastPage = GetItemPage();
                if (!alwaysUpdate)
                {             
                    return;
                }
            }

            mCurTabName = tabName;

            FocusTab(tabName);
        

            // The list is reset to index 0 and emptied before reloading, so it starts from the
            // chosen tab's stored items.
            mItemListBox.CurrentItemIndex = 0;
            mItemListBox.CleanItem();
            if (mTabItemList.ContainsKey(tabName))
            {
                ArrayList item = mTabItemList[tabName];
                mItemListBox.AddItems(item);
                // After the reload, lastPage - 1 is passed to return to the remembered page: page
                // 3 passes 2, while page 1 needs no move.
                if (lastPage > 1)
                {
                    mItemListBox.OnNextMouseDown(lastPage-1);
                }

            }

            else
            {
                CyterixDebug.Log(CyterixDebug.Type.Info, CyterixDebug.Level.Normal, tabName + " tab doesn't have items yet");
            }
            if (OnTabChanged != null)
            {
                OnTabChanged(tabName);
            }
        }

        public void EnableTab(string tabName, Boolean bEnable)
        {
            TabItem tabItem = GetTab(tabName);
            // tabName must be registered, since the looked-up record is used directly. The strip
            // entry is then refreshed at the tab's position in mTabNameList.
            tabItem.IsEnable = bEnable;
            mTabListBox._RefreshItem(mTabNameList.IndexOf(tabName));
        }

        public void UnFocusAllTab()
        {
            // Empties the item list box and clears mCurTabName so the next OnTabPress of any tab,
            // even the previous one, reloads instead of returning early. Stored items are kept.
            mItemListBox.CleanItem();
            mCurTabName="";
			for (int i = 0; i < mTabList.Count; i++)
			{
				string name = mTabNameList[i];
				TabItem tabItem = GetTab(name);
				tabItem.IsFocus = false;
			}
			mTabListBox._RefreshAllItem();
        }

        public void FocusTab(string tabName)
        {
            TabItem tabItem = GetTab(tabName);
            mTabListBox.FocusItem(tabItem);  
			
        }

        protected override void OnParentVisibleChanged(BaseUI parent)
        {
            base.OnParentVisibleChanged(parent);

            // Maps the focused tab's 1-based position among mTabList.Values to a custom state
            // name: the second tab gives page_2, or page_2_hide when the parent is hidden. Hidden
            // tabs still count toward the position, and if several tabs are focused the last one
            // wins.
            int index = 0;

            foreach (TabItem item in mTabList.Values)
            {
                if (item.IsFocus)
                {
                    string str = "page_" + (index + 1) + (parent.IsVisible ? "" : "_hide");
                    GuiCustomState state = (GuiCustomState)CyterixConvert.ToEnum(typeof(GuiCustomState), str);
                    this.StateValue = (int)(state);

                }

                index++;
            }
        }

        protected override void OnVisibleChanged()
        {
            base.OnVisibleChanged();

            // Same mapping as OnParentVisibleChanged, but it uses this panel's own visibility
            // instead of the parent's.
            int index = 0;

            foreach (TabItem item in mTabList.Values)
            {
                if (item.IsFocus)
                {
                    string str = "page_" + (index + 1) + (IsVisible ? "" : "_hide");

                    GuiCustomState state = (GuiCustomState)CyterixConvert.ToEnum(typeof(GuiCustomState), str);
                    this.StateValue = (int)(state);
                }

                index++;
            }
        }


        public void FocusItem(System.Object userData)
        {
            mItemListBox.FocusItem(userData);
        }


        public object GetFocusItem()
        {
            return mItemListBox.FocusData;

        }

        public int GetItemPage()
        {
            return mItemListBox.GetPage();
        }

        public int GetTabPage()
        {
            return mTabListBox.GetPage();
        }

        public int GetTotalPage()
        {
            return mItemListBox.GetTotalPage();
        }

        public void AddTabListBoxUserComp(System.Type userComponent)
        {
            // Components added here are attached to tab entries, as OnConstructor does with
            // TabButton.
            mTabListBox.AddUserComp(userComponent);
        }

        public void AddTabListBoxUserComp(string userComponent)
        {
            mTabListBox.AddUserComp(userComponent);
        }



        public void AddItemListBoxUserComp(System.Type userComponent)
        {
            mItemListBox.AddUserComp(userComponent);
        }

        public void AddItemListBoxUserComp(string userComponent)
        {
            mItemListBox.AddUserComp(userComponent);
        }

        /// <summary>
        /// Pass-through to the item list box's execute hook, which OnTabPress does not reassign
        /// when tabs switch.
        /// </summary>
        public ListBox.OnItemExecuteFunPtr OnItemExecute
        {
            get
            {
                return mItemListBox.OnItemExecute;
            }

            set
            {
                mItemListBox.OnItemExecute = value;
            }
        }
    }
}
