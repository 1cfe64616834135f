/*
 * Turns pointer input on one team-pet list cell into drag states on the DragData the list hands
 * in, and forwards every change to the owning ListItem through ItemExecute with the cell's
 * MonsterData attached. A press sets press, and from there one of three things follows. Moving
 * further than the drag threshold switches to be_drag. Holding for the long-press time switches to
 * show_detail_information. Releasing from press or be_drag switches to release and marks the data
 * selected. Entering and leaving the cell toggles between wait_drag and hang_on. OnRefreshData and
 * ChangeData set the MonsterData that drives the experience bar and icon.
 */
using System;
using System.Linq;
using UnityEngine;
using Cyterix;


class TeamMember_ListItemComp : AdvanceComponent
{
	// 物品信息
	private DragData mDragData;
    // 宠物信息
    private MonsterData mData;
	// 从拿起到放下的过程中间固定坐标
	private Vector2 mMousePressPosition = Vector2.zero;
	// 从拿起到放下的过程中间所移动的最小距离
	private float mMinStartDragSqr = 50f;

    private Button mUI;
    private ProgressBar mExpProgressBar;
    private ListItem mListItem;
    
    // 鼠标是否按下初始状态
    private bool mIsMouseDown = false;
    // 鼠标长按时间
    private float mMouseDownContinueTime = 0f;
    private PetStarComp mPetStarComp;
	private PetIconComp mPetIconComp;
    protected override void OnConstructor()
    {
        // The button events below feed the drag state machine; movement comes from the global
        // InputService subscription, which OnCompDestroy removes.
        mUI = GetComponent<Button>();
        mUI.OnMouseRelease = OnButtonRelease;
        mUI.OnMousePress = OnButtonPress;
        mUI.OnMouseEnter = OnMouseEnter;
        mUI.OnMouseExit = OnButtonExit;

		mPetIconComp = mUI.GetChild("Grid").GetComponent<PetIconComp>();

        // 经验
		mExpProgressBar = (ProgressBar)mUI.GetChild("Exp_ProgressBar");

        mListItem = GetComponent<ListItem>();
        if (mListItem != null)
        {
            mListItem.OnRefreshData = OnRefreshData;
        }

        if ( !InputService.IsNull() )
        {
            InputService inputService = InputService.Instance;
            inputService.OnMouseMoved += OnMouseMoved;
        }
    }

    // 检测长按, 显示详细信息
    protected override void OnUpdate(float dt)
    {
        // Time accumulates only while the data is still in press and the pointer is down; moving
        // into a drag or releasing resets it through ResetLongPressStatus.
        if (mDragData != null
            && mDragData.itemState == DragItemState.press
            && mIsMouseDown)
        {
            mMouseDownContinueTime += dt;
            if (mMouseDownContinueTime >= InstanceService<GameSettingComp>.Instance.MouseLongPressTime)
            {
                // The status is reset before the state changes, so a long press fires only once; a
                // later release leaves show_detail_information unchanged, because OnButtonRelease
                // reacts only to press or be_drag.
                ResetLongPressStatus();
                // 显示详细信息
                mDragData.itemState = DragItemState.show_detail_information;
                ItemExecute();
            }
        }
    }

    void ResetLongPressStatus()
    {
        mIsMouseDown = false;
        mMouseDownContinueTime = 0;
    }

    protected override void OnInit()
    {
        // 经验条
        ProgressBar expBar = mExpProgressBar;
        Image expLeft = (Image)expBar.GetChild("RightExpBar_Image");
        expLeft.IsVerticalReverse = true;
    }

    protected override void OnCompDestroy()
    {
        if (!InputService.IsNull())
        {
            InputService inputService = InputService.Instance;
            inputService.OnMouseMoved -= OnMouseMoved;
        }
    }

    private void OnButtonPress(Button btn)
    {
    	// 新手引导
        if (!InstanceService<TeachService>.IsNull())
        {
            if (InstanceService<TeachService>.Instance.IsTeaching())
            {
                // During this teaching step, presses on team cells are ignored.
                if (InstanceService<TeachService>.Instance.CurrentTeach.id == TeachService.TeachSelectTeamPetFinalMissionStep)
                {
                    return;
                }
            }
        }

        BaseUI ui = InstanceService<GuiService>.Instance.TriggerGuiEvent("SelectOKVisible_Event", 1, true);
        ui.AnimOppositePos = mUI.RealPos;

        mDragData.itemState = DragItemState.press;
        if (Application.isMobilePlatform)
        {
            // The start position is recorded so that OnMouseMoved can measure the distance; touch
            // 0 is used on mobile and the mouse elsewhere.
            mMousePressPosition = InputService.Instance.GetTouchPosition(0);
        }
        else
        {
            mMousePressPosition = InputService.Instance.MousePosition;
        }
        
        mIsMouseDown = true;
        ItemExecute();
        if(null != GameUIEvent.OnTeamPetClick )
        {
            GameUIEvent.OnTeamPetClick(mListItem.Index);
        }
    }

    /// <summary>
    /// The event arguments are not used; the current position is read again in the same way as in
    /// OnButtonPress.
    /// </summary>
    private void OnMouseMoved(int index, Vector2 pos)
    {
        if ( mDragData == null )
            return;

        if ( mDragData.itemState == DragItemState.press )
        {
            Vector2 mousePosNow = Vector2.zero;
            if (Application.isMobilePlatform)
            {
                mousePosNow = InputService.Instance.GetTouchPosition(0);
            }
            else
            {
                mousePosNow = InputService.Instance.MousePosition;
            }

            Vector2 toVectorDis = mousePosNow - mMousePressPosition;
            // mMinStartDragSqr is a squared distance. For example, moving from (100,100) to
            // (105,106) gives 25 + 36 = 61 > 50 and starts a drag, while (104,104) gives 32 and
            // does not.
            if (toVectorDis.sqrMagnitude > mMinStartDragSqr)
            {
                mDragData.itemState = DragItemState.be_drag;
                ResetLongPressStatus();
                ItemExecute();
            }
        }
    }

    private void OnButtonRelease(Button btn)
    {
        if (mDragData == null)
        {
            return;
        }

        if (mDragData.itemState == DragItemState.press
            || mDragData.itemState == DragItemState.be_drag)
        {
            // The cell is marked selected on release, and OnRefreshData then shows the selection
            // frame at this cell.
            mDragData.isSelected = true;
            mIsMouseDown = false;
            mDragData.itemState = DragItemState.release;
            ResetLongPressStatus();
            ItemExecute();
        }
    }
    
    private void OnMouseEnter()
    {
    }

	private void OnMouseEnter(Button btn)
    {
        if (mDragData == null)
        {
            return;
        }
        // Hovering counts only while another drag is waiting, which gives hang_on; OnButtonExit
        // switches back to wait_drag.
        if ( mDragData.itemState == DragItemState.wait_drag )
        {
            mDragData.itemState = DragItemState.hang_on;
            ItemExecute();
        }
    }

	private void OnButtonExit(Button btn)
    {
        if (mDragData == null)
        {
            return;
        }
        if ( mDragData.itemState == DragItemState.hang_on )
        {
            mDragData.itemState = DragItemState.wait_drag;
            ItemExecute();
        }
    }

	private void ItemExecute()
	{
		// The MonsterData travels inside the DragData, so whatever handles ItemExecute, and the
		// next OnRefreshData, can read it back.
		mDragData.userData = mData;
		mListItem.ItemExecute(mDragData);
	}

    private void OnRefreshData(object userData)
    {
        // A null refresh leaves the previous DragData and MonsterData in place.
        if (userData == null)
        {
            return;
        }

        mDragData = (DragData)userData;

        if (mDragData.isSelected)
        {
            BaseUI ui = InstanceService<GuiService>.Instance.TriggerGuiEvent("SelectFrameVisible_Event", 1, true);
            ui.AnimOppositePos = mUI.RealPos;
        }

        // mData is cleared first, so a DragData without userData shows as empty instead of keeping
        // the old pet.
        mData = null;
        if (mDragData.userData != null)
        {
            mData = (MonsterData)mDragData.userData;
        }
        SetPetUIInforMationVisible();
        SetPetImage(mListItem.Index);
    }

    /// <summary>
    /// 更改宠物信息
    /// <param name="data">宠物信息</param>
    /// <param name="index">码流中的下标(如果没有则传-1)</param>
    /// </summary>
    public void ChangeData(MonsterData data, int index)
    {
        mData = data;
        SetPetUIInforMationVisible();      
        SetPetImage(index);
    }

    /// <summary>
    /// 是否显示宠物的基本信息
    /// </summary>
    public void SetPetUIInforMationVisible()
    {
        //将不需要显示宠物信息的图片隐藏
        bool realvisible = mData != null && mData.petData != null;
        // The experience bar is shown only when the cell holds pet data.
        mExpProgressBar.IsVisible = realvisible;
    }

    private void SetPetImage(int index)
    {
        // There are three display states: no DragData gives Closed, a pet gives Opened with its
        // icon, and otherwise the cell shows the AttackWillDefense state.
        if (mDragData == null)
        {
            // 未显示领取
            mUI.PlayEffectAnimation(GuiState.Closed);
            SetPetListItem();
        }
        else if (mData != null && mData.petData != null)
        {
            mUI.PlayEffectAnimation(GuiState.Opened);
			SetPetListItem();
        }
        else
        {
            // 正常状态(未选中)
            mUI.PlayEffectAnimation(GuiState.AttackWillDefense);
        }
    }

    private void SetPetListItem()
    {
    	mPetIconComp.SetPetInfo(mData.petData.PlayerPetRow, 0);
		TableService.Table petlevelTable = InstanceService<TableService>.Instance.GetTable(typeof(pet_level));
	    pet_level.row petLevelRow = petlevelTable.Find(mData.petData.PlayerPetRow.level) as pet_level.row;

	    // The bar stays full when no level row exists; otherwise, for example, exp 30 against
	    // need_exp 120 gives 0.25.
	    mExpProgressBar.Percent = 1;
	    if (petLevelRow != null)
	    {
	        mExpProgressBar.Percent = (float)mData.petData.PlayerPetRow.exp / petLevelRow.need_exp;
	    }
    }
}
