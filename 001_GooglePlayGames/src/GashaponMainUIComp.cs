/*
 * Drives the gashapon store screen: it caches its child widgets on construction, registers
 * callbacks with PlayerGashaponService and PlayerDataService, and removes them on destroy. When
 * the panel becomes visible it either asks the service to load stores or rebuilds the store list
 * box from the gashapon_store table, noting which stores carry the normal and advance free draws.
 * Those two remembered rows let OnUpdateUIFreeInfo and the one-second tick in OnUpdate redraw only
 * the affected list items while a free-draw countdown runs. Page changes are handed to
 * MenuMainUIComp, and mIsInGashaponStore tracks whether the store counts as open.
 */
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cyterix;


internal class GashaponMainUIComp : Cyterix.AdvanceComponent
{
    /// <summary>
    /// Orders list items by group_id, highest first: comparing right against left puts a row with
    /// group_id 5 before one with 3. An argument that is not a gashapon_store.row compares equal to
    /// everything.
    /// </summary>
    public class GashaponStoreComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            gashapon_store.row left = x as gashapon_store.row;
            gashapon_store.row right = y as gashapon_store.row;
            if (left != null && right != null)
            {
                return right.group_id.CompareTo(left.group_id);
            }

            return 0;
        }
    }

    private BaseUI mUi;
    private BaseUI mGashaponMainUIPanel;
    private ListBox mGashaponAreaList_Listbox;
    private EditText mGashaponTicketNum_Text;
    private EditText mFriendPointNum_Text;

    private gashapon_store.row mSelectedGashaponStore;
    private gashapon.row mSelectedGashapon;
    private int mSelectedGashaponIndex;
    /// <summary>
    /// These are the store rows whose gashapon entries carry the normal or advance free-draw
    /// priority type. UpdateGashaponAreaList sets them, and they let a countdown tick refresh just
    /// those list items.
    /// </summary>
    private gashapon_store.row mNormalFreeGashaponStoreRow;
    private gashapon_store.row mAdvanceFreeGashaponStoreRow;

    /// <summary>
    /// Seconds of real time gathered by OnUpdate since the last free-countdown refresh.
    /// </summary>
    private float mPassTime = 0f;

    public BaseUI GashaponMainUIPanel
    {
        get { return mGashaponMainUIPanel; }
    }

    public gashapon_store.row SelectedGashaponStore
    {
        get { return mSelectedGashaponStore; }
        set { mSelectedGashaponStore = value; }
    }

    public gashapon.row SelectedGashapon
    {
        get { return mSelectedGashapon; }
        set { mSelectedGashapon = value; }
    }

    public int SelectedGashaponIndex
    {
        get { return mSelectedGashaponIndex; }
        set { mSelectedGashaponIndex = value; }
    }

    /// <summary>
    /// Holds the most recently constructed component, so a later instance replaces an earlier one.
    /// </summary>
    private static GashaponMainUIComp mInstance;

    public static GashaponMainUIComp Instance
    {
        get { return GashaponMainUIComp.mInstance; }
    }

    private RewardInfo[] mResultList;

    public RewardInfo[] ResultList
    {
        get { return mResultList; }
        set { mResultList = value; }
    }

    private bool mIsSkip;

    public bool IsSkip
    {
        get { return mIsSkip; }
        set { mIsSkip = value; }
    }

    protected override void OnConstructor()
    {
        GashaponMainUIComp.mInstance = this;

        mUi = GetComponent<BaseUI>();
        mGashaponMainUIPanel = mUi.GetChild("GashaponMainUI_Panel");

        mGashaponAreaList_Listbox = mGashaponMainUIPanel.GetChild("GashaponAreaList_Listbox") as ListBox;
        // This comparer decides the order produced by the Sort call at the end of
        // UpdateGashaponAreaList.
        mGashaponAreaList_Listbox.SortComparer = new GashaponStoreComparer();  

        Button returnBtn = mUi.GetChild("ResourceArea_Image/Return_Button") as Button;
        returnBtn.OnMouseClick = OnReturnButtonClick;

        mGashaponTicketNum_Text = mUi.GetChild("ResourceArea_Image/GashaponTicketIcon_Image/GashaponTicketNum_Text") as EditText;
        mFriendPointNum_Text = mUi.GetChild("ResourceArea_Image/FriendshipIcon_Image/FriendshipNum_Text") as EditText;

        InstanceService<PlayerGashaponService>.Instance.OnUpdateGashaponAreaList = OnUpdateGashaponAreaList;
        InstanceService<PlayerGashaponService>.Instance.OnAfterBuyGashaponCheck = OnAfterBuyGashaponCheck;
        InstanceService<PlayerGashaponService>.Instance.OnCloseGashaponUI = OnCloseGashaponUI;
        InstanceService<PlayerGashaponService>.Instance.OnUpdateUIFreeRT += OnUpdateUIFreeInfo;
        InstanceService<PlayerDataService>.Instance.OnPlayerResourceUpdate += OnUPdateUIResourceInfo;

        mGashaponMainUIPanel.OnVisibleChange = OnVisibleChange;
        mGashaponMainUIPanel.OnPlayAnimationFinish = OnAnimationFinishChangePage;
    }

    protected override void OnCompDestroy()
    {
        // Each service is checked before its handlers are removed, since it may already be gone
        // during teardown.
        if (!InstanceService<PlayerGashaponService>.IsNull())
        {
            InstanceService<PlayerGashaponService>.Instance.OnUpdateGashaponAreaList -= OnUpdateGashaponAreaList;
            InstanceService<PlayerGashaponService>.Instance.OnAfterBuyGashaponCheck -= OnAfterBuyGashaponCheck;
            InstanceService<PlayerGashaponService>.Instance.OnCloseGashaponUI -= OnCloseGashaponUI;
            InstanceService<PlayerGashaponService>.Instance.OnUpdateUIFreeRT -= OnUpdateUIFreeInfo;
        }

        if (!InstanceService<PlayerDataService>.IsNull())
        {
            InstanceService<PlayerDataService>.Instance.OnPlayerResourceUpdate -= OnUPdateUIResourceInfo;

        }

    }

    /// <summary>
    /// Picks the result animation by draw count: 1 maps to offset 0, 10 to 1, 11 to 2, and any
    /// other count to 0. The offset is added to GashaponGettingResultImage_0, so a count of 10
    /// plays the state one after it.
    /// </summary>
    public void GetLotteryImage(BaseUI ui, int count)
    {
        int state;

        switch (count)
        {
            case 1:
                state = 0;
                break;
            case 10:
                state = 1;
                break;
            case 11:
                state = 2;
                break;
            default:
                state = 0;
                break;
        }

        ui.PlayEffectAnimation((GuiState)((int)GuiState.GashaponGettingResultImage_0 + state));
    }

    /// <summary>
    /// True while the store screen counts as open. It is set when stores load or when the return
    /// button reopens the main page, and cleared when the screen closes.
    /// </summary>
    private bool mIsInGashaponStore;

    void OnVisibleChange(BaseUI ui, bool isVisible)
    {
        if (isVisible)
        {
            // LoadGashaponStores is called only while the flag is false, and a true result skips
            // the rebuild here. Otherwise the list is rebuilt only if the flag is still false, so
            // returning to an already open store just replays the intro animation and refreshes
            // resource counts.
            if (!mIsInGashaponStore && InstanceService<PlayerGashaponService>.Instance.LoadGashaponStores())
            {
                mIsInGashaponStore = true;
            }
            else
            {
                UpdateGashaponAreaList(!mIsInGashaponStore);
            }
            
            InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.Gashapon, 0f);

            //Only play effect
            UpdateGashaponBg(false);
        }
    }

    void OnAnimationFinishChangePage(GuiState guiState)
    {
        // When the panel reports that GashaponBgIn has finished, the menu moves to the gashapon
        // detail page.
        if (guiState == GuiState.GashaponBgIn)
        {
            MenuMainUIComp.Instance.ChangePage(MenuMainUIComp.PageType.GashaponDetailUIVisible,
            false, 2, 1);
        }
    }

    public void UpdateGashaponBg(bool isBule)
    {
        if (isBule)
        {
            mUi.PlayEffectAnimation(GuiState.GashaponBgOut);
        }
        else
        {
            mUi.PlayEffectAnimation(GuiState.GashaponBgIn);
        }
    }

    void OnUpdateGashaponAreaList()
    {
        UpdateGashaponAreaList(true);
    }

    /// <summary>
    /// Always replays the intro animations and refreshes the ticket and friend-point counts. The
    /// list itself is cleared and refilled only when isNeedRefresh is true.
    /// </summary>
    void UpdateGashaponAreaList(bool isNeedRefresh)
    {
        mGashaponMainUIPanel.PlayEffectAnimation(GuiState.GashaponMainUIIn);
        mUi.PlayEffectAnimation(GuiState.GashaponMainUIIn);

        OnUpdateResourceNum();

        if (!isNeedRefresh)
            return;

        mGashaponAreaList_Listbox.CleanItem();

        // Handlers of GameUIEvent.OnAddGashaponStore receive the cleared list box before the table
        // rows are added.
        if (GameUIEvent.OnAddGashaponStore != null)
        {
            GameUIEvent.OnAddGashaponStore(mGashaponAreaList_Listbox);
        }

        // Resetting here keeps a rebuild from holding free-draw rows left over from the previous
        // fill.
        mNormalFreeGashaponStoreRow = null;
        mAdvanceFreeGashaponStoreRow = null;

        // Each store is probed at gashapon indices 0 to 3 through GetGashaponRow.
        const int MAX_GASHAPON_INDEX = 4;

        TableService.Table table = InstanceService<TableService>.Instance.GetTable(typeof(gashapon_store));

        foreach (gashapon_store.row row in table.GetAllTableRow())
        {
            // Rows with an id of 0 or below are not listed.
            if (row.id <= 0)
            {
                continue;
            }

            mGashaponAreaList_Listbox.AddItem(row);

            // The probe runs only while one of the two free-draw rows is still unknown, and a
            // later match overwrites an earlier one. For example, suppose the normal type is found
            // in store A and advance is still missing. A later store B that also has the normal
            // type then replaces A.
            if (mNormalFreeGashaponStoreRow == null || mAdvanceFreeGashaponStoreRow == null)
            {
                for (int i = 0; i < MAX_GASHAPON_INDEX; i++)
                {
                    gashapon.row gashaponRow = InstanceService<PlayerGashaponService>.Instance.GetGashaponRow(row.id, i);
                    if (gashaponRow != null && gashaponRow.priority_type > 0)
                    {
                        if (gashaponRow.priority_type == (int)PriorityType.Normal_Point_Free_Prob_Revise)
                        {
                            mNormalFreeGashaponStoreRow = row;
                        }
                        else if (gashaponRow.priority_type == (int)PriorityType.Advance_Point_Free_Prob_Revise)
                        {
                            mAdvanceFreeGashaponStoreRow = row;
                        }
                    }
                }
            }
        }

        // Puts higher group_id first, then redraws every item.
        mGashaponAreaList_Listbox.Sort();
        mGashaponAreaList_Listbox.UpdateAllItem();
    }

    void OnUpdateUIFreeInfo(ResourceType type)
    {
        // Nothing is redrawn while the screen is hidden, and resource types other than the two
        // free draws are ignored.
        if (!mUi.IsVisible)
            return;

        if (type == ResourceType.normal_free_gashapon)
        {
            mGashaponAreaList_Listbox.UpdateItem(mNormalFreeGashaponStoreRow);
        }
        else if (type == ResourceType.advance_free_gashapon)
        {
            mGashaponAreaList_Listbox.UpdateItem(mAdvanceFreeGashaponStoreRow);
        }
    }

    /// <summary>
    /// After a purchase check, the music stops, the dynamic show page replaces this one, and the
    /// panel's close animation plays.
    /// </summary>
    void OnAfterBuyGashaponCheck()
    {
        InstanceService<GameAudioService>.Instance.StopBackGroundMusic();

        MenuMainUIComp.Instance.ChangePageWithEffect(MenuMainUIComp.PageType.GashaponDynamicShowUIVisible, MenuMainUIComp.MainUIEffectState.FadeInNoSound,
            MenuMainUIComp.MainUIEffectState.FadeOutAndCloseNormalityUI, false, null,
            2, 1);

        mUi.PlayEffectAnimation(GuiState.GashaponPanelClose);
    }

    void OnUpdateResourceNum()
    {
        InstanceService<ResourceService>.Instance.SetResourceCount(mGashaponTicketNum_Text, ResourceType.gashapon_ticket);
        InstanceService<ResourceService>.Instance.SetResourceCount(mFriendPointNum_Text, ResourceType.friend_point);
    }

    void OnReturnButtonClick(Button button)
    {
        // With the main panel showing, the button leaves the gashapon screen. Otherwise it returns
        // the menu to the main gashapon page and marks the store as open.
        if (mGashaponMainUIPanel.IsVisible)
        {
            mIsInGashaponStore = false;
            OnCloseGashaponUI();
        }
        else
        {
            mIsInGashaponStore = true;
            MenuMainUIComp.Instance.ChangePage(MenuMainUIComp.PageType.GashaponMainUIVisible,
            false, 2, 1);
        }
    }
    
    void OnCloseGashaponUI()
    {
        mIsInGashaponStore = false;
        InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.Menu, 0f);

        MenuMainUIComp.Instance.Back(MenuMainUIComp.MainUIEffectState.FadeIn, MenuMainUIComp.MainUIEffectState.FadeOutAndOpenNormalityUIAndMainFunctionUI, false, null,
            4, 1);
    }

    void OnUPdateUIResourceInfo()
    {
        OnUpdateResourceNum();
    }

    /// <summary>
    /// Maps a priority type to the service's matching free-draw countdown. Any other type yields 0.
    /// </summary>
    public float GetFreeGashaponCountDown(int type)
    {
        if (type == (int)PriorityType.Normal_Point_Free_Prob_Revise)
        {
            return InstanceService<PlayerGashaponService>.Instance.NormalFreeRestoreTimeCountdown;
        }
        else if (type == (int)PriorityType.Advance_Point_Free_Prob_Revise)
        {
            return InstanceService<PlayerGashaponService>.Instance.AdvanceFreeRestoreTimeCountdown;
        }

        return 0f;
    }

    protected override void OnUpdate(float dt)
    {
        // Accumulates RealDeltaTime from SingletonService, not dt. Once a second has built up,
        // each free item whose countdown is above zero is redrawn and the timer restarts at 0,
        // dropping the excess. For example, frames of 0.6 and 0.5 trigger one refresh at 1.1, and
        // the 0.1 is not carried over.
        mPassTime += InstanceService<SingletonService>.Instance.RealDeltaTime;
        if (mPassTime >= 1.0f)
        {
            if (InstanceService<PlayerGashaponService>.Instance.NormalFreeRestoreTimeCountdown > 0)
            {
                OnUpdateUIFreeInfo(ResourceType.normal_free_gashapon);
            }
            if (InstanceService<PlayerGashaponService>.Instance.AdvanceFreeRestoreTimeCountdown > 0)
            {
                OnUpdateUIFreeInfo(ResourceType.advance_free_gashapon);
            }
            mPassTime = 0f;
        }
    }
}
