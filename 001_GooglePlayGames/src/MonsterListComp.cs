/*
 * Drives the pet list screen: it wires the list box, sort buttons, detail panel and pet-count
 * header found under its BaseUI, and passes selection and back actions to whoever sets the two
 * public delegates. Sorting goes through Sort, which puts one shared comparer on the list box,
 * re-sorts it and redraws it, and does nothing when the requested type is already current.
 * ResetSort and SetDefaultSort clear mCurrentSortType to None so that the next Sort call runs
 * again. The pet counter reads the pet count and the cap from the player services and switches to
 * a warning state near the cap.
 */
using Cyterix;
using UnityEngine;

public class MonsterListComp : CyterixComponent
{
    /// <summary>
    /// Margin below the pet cap at which the counter switches to its warning animation; see
    /// UpdatePetCount.
    /// </summary>
    private const int mPetBeingFullDistance = 2;

    private EditText mPetCountEditText;
    private Image mPetCountImage;
    private EditText mPetMaxCountEditText;
    private ListBox mPetListBox;
    public OnSelectPetHeaderFunPtr OnSelectPetHeader;
    public OnReturnBackReleaseFunPtr OnReturnBackRelease;

    private DetailInfoComp mDetailInfoComp;
    private SortButtonComp mSortButtonComp;
    /// <summary>
    /// Last applied sort. Sort returns early when asked for this same type, so it must be cleared
    /// to SortType.None to force a re-sort.
    /// </summary>
    private SortType mCurrentSortType;
    private SortType mDefaultSortType = SortType.GetTime;
    /// <summary>
    /// Set by ResetSort and cleared by Sort. While it is set, the next time the panel turns visible
    /// it sorts by mDefaultSortType.
    /// </summary>
    private bool mIsResetSort = true;

    protected override void OnConstructor()
    {
        BaseUI ui = GetComponent<BaseUI>();

        ui.OnVisibleChange = OnVisibleChange;

        Button closeBtn = (Button)ui.GetChild("Board_Image/Back_Btn");
        closeBtn.OnMouseClick = OnBackClick;

        //The Sort Comp
        mSortButtonComp = ui.GetComponentInChildren<SortButtonComp>();
        if (mSortButtonComp != null)
        {
            mSortButtonComp.OnSort = OnSort;
        }

        // Detail Info
        BaseUI subUI = ui.GetChild("DetailInformation_Panel");
        if (subUI != null)
        {
            mDetailInfoComp = subUI.GetComponent<DetailInfoComp>();
        }

        //List
        mPetListBox = (ListBox)ui.GetChild("MonsterList_Listbox");
        if (mPetListBox != null)
        {
            PetListBoxComp petListBoxComp = mPetListBox.GetComponent<PetListBoxComp>();
            if (petListBoxComp != null)
            {
                petListBoxComp.OnMouseLongPress = OnShowDetailInfo;
                petListBoxComp.OnSelectPetItemExecute = OnSelectPet;
                petListBoxComp.OnAddOrRemovePet = OnAddOrRemovePet;
            }
        }

        #region Pet Count
        BaseUI childUI = ui.GetChild("Top_Panel");
        mPetCountImage = (Image)childUI.GetChild("ForceBg2_Image");

        mPetCountEditText = (EditText)mPetCountImage.GetChild("PetCount_EditText");
        mPetMaxCountEditText = (EditText)mPetCountImage.GetChild("PetMaxCount_EditText");

        Button btn = (Button)mPetCountImage.GetChild("PetExpansion_Button");
        if (btn != null)
        {
            // The expansion button gets a press handler only when the pet_expansion function is
            // open for the player; otherwise it stays disabled with no handler.
            if (InstanceService<PlayerDataService>.Instance.CanOpenFunction(ActiveFuctionType.pet_expansion))
            {
                btn.IsEnable = true;
                btn.OnMousePress = OnPetExpansionPress;
            }
            else
            {
                btn.IsEnable = false;
            }
        }

        // Fills the counter once at construction; later changes come through OnAddOrRemovePet and,
        // for the cap only, OnPetExpansion.
        UpdatePetCount();
        #endregion
    }

    protected override void OnInit()
    {
        // Subscribed here and removed in OnCompDestroy, in both places only when a VipService
        // instance exists.
        if (!InstanceService<VipService>.IsNull())
        {
            InstanceService<VipService>.Instance.OnPetExpansion += OnPetExpansion;
        }
    }

    protected override void OnCompDestroy()
    {
        if (!InstanceService<VipService>.IsNull())
        {
            InstanceService<VipService>.Instance.OnPetExpansion -= OnPetExpansion;
        }
    }

    #region Events

    private void OnBackClick(Button btn)
    {
        if (OnReturnBackRelease != null)
        {
            OnReturnBackRelease();
        }
    }

    public void OnPetExpansionPress(Button btn)
    {
        if (!InstanceService<VipService>.IsNull())
        {
            InstanceService<VipService>.Instance.BuyPetExpansionConfirm();
        }
    }

    private void OnVisibleChange(BaseUI ui, bool isVisible)
    {
        // The flag is cleared here as well as in Sort because Sort returns before clearing it when
        // the default type is already current, and the reset must still fire only once.
        if (isVisible && mIsResetSort)
        {
            mIsResetSort = false;
            Sort(mDefaultSortType);
        }
    }

    private void OnSelectPet(MonsterData monsterData)
    {
        if (OnSelectPetHeader != null)
        {
            OnSelectPetHeader(monsterData);
        }
    }

    private void OnShowDetailInfo(MonsterData monsterData)
    {
        if (mDetailInfoComp != null)
        {
            mDetailInfoComp.ShowDetailInformationPanel(monsterData, InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerLevel);
        }
    }

    private void OnSort(SortType sortComp)
    {
        Sort(sortComp);
    }

    private void OnAddOrRemovePet()
    {
        UpdatePetCount();
    }

    /// <summary>
    /// Only the cap text is refreshed here; the warning or normal animation is recomputed only by
    /// UpdatePetCount.
    /// </summary>
    private void OnPetExpansion()
    {
        if (mPetMaxCountEditText != null)
        {
            mPetMaxCountEditText.Text = "/" + InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMaxPetCount;
        }
    }
    #endregion Events

    private void UpdatePetCount()
    {
        int petCount = InstanceService<PlayerPetService>.Instance.PetDataList.Count;
        mPetCountEditText.Text = petCount.ToString();
        int maxPetCount = InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMaxPetCount;
        mPetMaxCountEditText.Text = "/" + maxPetCount;

        // The warning plays once the count reaches the cap minus two: with a cap of 50, 48 pets
        // shows the warning and 47 shows normal.
        if (petCount >= (maxPetCount - mPetBeingFullDistance))
        {
            mPetCountImage.PlayEffectAnimation(GuiState.warning);
        }
        else
        {
            mPetCountImage.PlayEffectAnimation(GuiState.normal);
        }
    }

    public void Sort(SortType sortType)
    {
        if (mCurrentSortType == sortType)
        {
            return;
        }
        mCurrentSortType = sortType;

        // An unmatched type such as None leaves the previous comparer in place, but the list is
        // still re-sorted and redrawn below.
        switch (sortType)
        {
            case SortType.GetTime:
                mPetListBox.SortComparer = TimeComparer.Instance;
                break;
            case SortType.Def:
                mPetListBox.SortComparer = DefComparer.Instance;
                break;
            case SortType.Element:
                mPetListBox.SortComparer = ElementComparer.Instance;
                break;
            case SortType.Hp:
                mPetListBox.SortComparer = HPComparer.Instance;
                break;
            case SortType.Lv:
                mPetListBox.SortComparer = LevelComparer.Instance;
                break;
            case SortType.Matk:
                mPetListBox.SortComparer = MatkComparer.Instance;
                break;
            case SortType.Race:
                mPetListBox.SortComparer = RaceComparer.Instance;
                break;
            case SortType.Rank:
                mPetListBox.SortComparer = RankComparer.Instance;
                break;
            case SortType.Speed:
                mPetListBox.SortComparer = SpdComparer.Instance;
                break;
            case SortType.Star:
                mPetListBox.SortComparer = StarComparer.Instance;
                break;
            case SortType.Atk:
                mPetListBox.SortComparer = AtkComparer.Instance;
                break;
            default:
                break;
        }

        mPetListBox.Sort();
        mPetListBox.UpdateAllItem();
        mSortButtonComp.InitSortTitle(sortType);
        mIsResetSort = false;
    }

    public void SetDefaultSort(SortType petSortType)
    {
        // Clearing the current type first makes Sort run even when petSortType equals the type
        // already applied.
        mCurrentSortType = SortType.None;
        mDefaultSortType = petSortType;
        Sort(mDefaultSortType);
    }

    public void ResetSort()
    {
        // Only marks state. The actual re-sort happens on the next change to visible, or on any
        // Sort call, because None matches no real type.
        mIsResetSort = true;
        mCurrentSortType = SortType.None;
    }

    public void RefreshPet(MonsterData monsterData)
    {
        if (monsterData == null)
        {
            return;
        }

        // Matches by PlayerPetID and copies only the joined and selected flags into the list's own
        // entry. It then redraws that one item and stops at the first match.
        for (int i = 0; i < mPetListBox.ItemCount; ++i)
        {
            MonsterData curMonsterData = (MonsterData)mPetListBox.GetItem(i);
            if (curMonsterData == null)
            {
                continue;
            }

            if (curMonsterData.petData.PlayerPetID == monsterData.petData.PlayerPetID)
            {
                curMonsterData.hasJoined = monsterData.hasJoined;
                curMonsterData.isSelected = monsterData.isSelected;
                mPetListBox.UpdateItem(curMonsterData);
                break;
            }
        }
    }

    public void SetPetItems(int[] nonJoinPetIds, int[] joinPetIds)
    {
        for (int i = 0; i < mPetListBox.ItemCount; ++i)
        {
            MonsterData monsterData = (MonsterData)mPetListBox.GetItem(i);
            if (monsterData == null)
            {
                continue;
            }

            // Both arrays must hold at least six entries. A match in nonJoinPetIds clears joined
            // and selected, and a match in joinPetIds sets joined without touching selected. If an
            // ID is in both arrays, the later slot index decides, and at the same index join wins.
            for (int j = 0; j < 6; j++)
            {
                if (nonJoinPetIds[j] == monsterData.petData.PlayerPetID)
                {
                    monsterData.hasJoined = false;
                    monsterData.isSelected = false;
                }

                if (joinPetIds[j] == monsterData.petData.PlayerPetID)
                {
                    monsterData.hasJoined = true;
                }
            }
        }

        mPetListBox.UpdateAllItem();
    }

    public delegate void OnReturnBackReleaseFunPtr();
    public delegate void OnSelectPetHeaderFunPtr(MonsterData petData);
}
