/*
 * Shows the pets of the store selected in GashaponMainUIComp in a list box with up to six page
 * indicator images. Each time the view becomes visible, the list is rebuilt from the store's
 * comma-separated show_pets ids. PetData objects are cached by pet id and reused across openings.
 * The slider buttons and the list box's item-changed callback keep the highlighted page image in
 * step with the list.
 */
using UnityEngine;
using Cyterix;

/// <summary>
/// UI.GashaponDetailUIComp
/// </summary>
class GashaponDetailUIComp : CyterixComponent
{
    private const int mMaxPageNum = 6;

    ListBox mGashaponPetInfoList_Listbox;
    EditText mTitleText;
    Image[] mPageList;
    /// <summary>
    /// The 1-based page highlighted last; it starts on page 1.
    /// </summary>
    int mLastPage = 1;
    /// <summary>
    /// List item index recorded after the last slider press, used to tell whether a press moved the
    /// list.
    /// </summary>
    int mCurrentPageIndex;
    CyterixSTL.Dictionary<int, PetData> mGashaponPetDataMap;

    protected override void OnConstructor()
    {
        BaseUI viewUI = GetComponent<BaseUI>();

        mGashaponPetInfoList_Listbox = viewUI.GetChild("GashaponPetInfoList_Listbox") as ListBox;
        mTitleText = viewUI.GetChild("GashaponMainTitle_Image/Title_Text") as EditText;
        Panel detailPagePanel = viewUI.GetChild("DetailPage_Panel") as Panel;

        Button preButton = mGashaponPetInfoList_Listbox.GetChild("ListBoxSlider/Minus") as Button;
        preButton.OnMouseClick = OnPrePageButtonClick;
        Button nextButton = mGashaponPetInfoList_Listbox.GetChild("ListBoxSlider/Plus") as Button;
        nextButton.OnMouseClick = OnNextPageButtonClick;

        mPageList = new Image[mMaxPageNum];
        for (int i = 0; i < mMaxPageNum; ++i)
        {
            mPageList[i] = detailPagePanel.GetChild("Page" + (i + 1) + "_Image") as Image;
        }

        viewUI.OnVisibleChange = OnVisibleChange;
        mGashaponPetInfoList_Listbox.OnListBoxViewItemChanged = OnListBoxViewItemChanged;
    }

    void OnVisibleChange(BaseUI ui, bool isVisible)
    {
        if (isVisible)
        {
            OnUpdateGashaponPetInfoList();
        }
    }

    void OnUpdateGashaponPetInfoList()
    {
        gashapon_store.row gashaponStoreRow = GashaponMainUIComp.Instance.SelectedGashaponStore;
        mTitleText.Text = Singleton<TextService>.Instance.GetText(gashaponStoreRow.text);

        mGashaponPetInfoList_Listbox.CleanItem();

        if (string.IsNullOrEmpty(gashaponStoreRow.show_pets)) return;
        int[] petIds = CyterixConvert.ToIntArray(gashaponStoreRow.show_pets, ',');
        // Only the first six ids are used. Ids with no pet table row are skipped, and the continue
        // also skips that slot's page image update.
        if (petIds.Length > 0 && mGashaponPetDataMap == null) mGashaponPetDataMap = new CyterixSTL.Dictionary<int, PetData>();
        for (int j = 0; j < mMaxPageNum; ++j)
        {
            if (j < petIds.Length)
            {
                int petId = petIds[j];
                PetData petData = null;
                if (mGashaponPetDataMap.ContainsKey(petId))
                {
                    petData = mGashaponPetDataMap[petId];
                }
                else
                {
                    pet.row petRow = InstanceService<PetService>.Instance.GetPetTableRow(petId);
                    if (petRow == null) continue;
                    petData = new PetData(petRow, null);
                    mGashaponPetDataMap.Add(petId, petData);
                }
                mGashaponPetInfoList_Listbox.AddItem(petData);
            }
            mPageList[j].IsVisible = j < petIds.Length ? true : false;
        }
        // Highlights the current page once the list is filled.
        OnListBoxViewItemChanged(mGashaponPetInfoList_Listbox, ListBox.SliderButton.Max);
    }

    void OnPrePageButtonClick(Button button)
    {
        // An index still at 0 since the last press means the list was already on its first item;
        // only then is OnNextMouseDown called with MaxItemIndex.
        if (mGashaponPetInfoList_Listbox.CurrentItemIndex == 0 && mGashaponPetInfoList_Listbox.CurrentItemIndex == mCurrentPageIndex)
        {            
            mGashaponPetInfoList_Listbox.OnNextMouseDown(mGashaponPetInfoList_Listbox.MaxItemIndex);
        }
        mCurrentPageIndex = mGashaponPetInfoList_Listbox.CurrentItemIndex;
    }

    void OnNextPageButtonClick(Button button)
    {
        // Same check at MaxItemIndex, calling OnPreviousMouseDown instead.
        if (mGashaponPetInfoList_Listbox.CurrentItemIndex == mGashaponPetInfoList_Listbox.MaxItemIndex && mGashaponPetInfoList_Listbox.CurrentItemIndex == mCurrentPageIndex)
        {            
            mGashaponPetInfoList_Listbox.OnPreviousMouseDown(mGashaponPetInfoList_Listbox.MaxItemIndex);
        }
        mCurrentPageIndex = mGashaponPetInfoList_Listbox.CurrentItemIndex;
    }

    void OnListBoxViewItemChanged(ListBox listBox, ListBox.SliderButton moveBtnStatus)
    {
        // GetPage is used as 1-based. Moving from page 1 to page 3 plays MouseOver on Page3_Image
        // and Default on Page1_Image, then sets mLastPage to 3.
        int currentPage = mGashaponPetInfoList_Listbox.GetPage();
        mPageList[currentPage - 1].PlayEffectAnimation(GuiState.MouseOver);
        if (mLastPage != currentPage)
        {
            mPageList[mLastPage - 1].PlayEffectAnimation(GuiState.Default);
            mLastPage = currentPage;
        }
    }
}
