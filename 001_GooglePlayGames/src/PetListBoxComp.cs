using Cyterix;

/// <summary>
/// Keeps a list box of MonsterData rows in step with the player's pets. It fills the list at
/// construction and adds or removes rows when PlayerPetService raises its events. Press, release
/// and click events from the rows drive a long-press timer that OnUpdate advances every frame. The
/// component raises callbacks for a click, a long press and any add or remove.
/// </summary>
public class PetListBoxComp : AdvanceComponent
{
	private ListBox mPetListBox;

    private MonsterData mMonsterData;
	public delegate void OnSelectPetItemExecuteFunPtr(MonsterData monsterData);
	public OnSelectPetItemExecuteFunPtr OnSelectPetItemExecute;

    public delegate void OnMouseLongPressFunPtr(MonsterData monsterData);
    public OnMouseLongPressFunPtr OnMouseLongPress;

    public delegate void OnAddOrRemovePetFunPtr();
    public OnAddOrRemovePetFunPtr OnAddOrRemovePet;

    /// <summary>
    /// mIsMouseDown, mMouseDownContinueTime and mMonsterData together hold a pending long press;
    /// ResetLongPressStatus clears the first two.
    /// </summary>
    private bool mIsMouseDown;
    private float mMouseDownContinueTime;
    private bool mIsExcludeSpecifyPet;
    private bool mIsDrag;

    public PetListBoxComp()
    { }

    #region property

    public bool IsExcludeSpecifyPet
    {
        set
        {
            // Assigning the value it already holds does nothing. A change is copied to every
            // MonsterData row, and then all rows are redrawn.
            if (mIsExcludeSpecifyPet != value)
            {
                mIsExcludeSpecifyPet = value;
                for (int id = 0; id < mPetListBox.ItemCount; id++)
                {
                    MonsterData monsterData = mPetListBox[id] as MonsterData;
                    if (monsterData != null)
                        monsterData.isExcludeSpecifyPet = mIsExcludeSpecifyPet;
                }
                mPetListBox.UpdateAllItem();
            }
        }
    }

    #endregion

    protected override void OnConstructor()
    {
        mPetListBox = GetComponent<ListBox>();
		// The handler is attached before the rows are added.
		mPetListBox.OnItemExecute = OnSelectPetIconItemExecute;
        InitPlayerPetMonsterList();
    }

    protected override void OnInit()
    {
        // Each handler added here is removed in OnCompDestroy, both under the same IsNull guard.
        if (!InstanceService<PlayerPetService>.IsNull())
        {
            InstanceService<PlayerPetService>.Instance.OnAddPet += OnAddPet;
            InstanceService<PlayerPetService>.Instance.OnRemovePet += OnRemovePet;
        }
    }

    protected override void OnCompDestroy()
    {
        if (!InstanceService<PlayerPetService>.IsNull())
        {
            InstanceService<PlayerPetService>.Instance.OnAddPet -= OnAddPet;
            InstanceService<PlayerPetService>.Instance.OnRemovePet -= OnRemovePet;
        }
    }

    protected override void OnUpdate(float dt)
    {
        // Releasing the left button is the only place shown where the drag flag is cleared.
        if (mIsDrag && InstanceService<MouseService>.Instance.GetMouseState(Mouse.LeftButton) == MouseState.Release)
        {
            mIsDrag = false;
        }

        if (mIsMouseDown)
        {
            // While dragging, a pending press is cancelled every frame, and the timer below
            // restarts from 0.
            if (mIsDrag)
            {
                ResetLongPressStatus();
            }

            mMouseDownContinueTime += dt;
            // With a threshold of 0.5 and frames of 0.2, the third frame reaches 0.6 and the
            // callback fires once. The reset means it does not fire again until the next press.
            if (mMouseDownContinueTime >= InstanceService<GameSettingComp>.Instance.MouseLongPressTime)
            {
                ResetLongPressStatus();
                if (OnMouseLongPress != null)
                {
                    OnMouseLongPress(mMonsterData);
                }
            }
        }
    }

    private void OnSelectPetIconItemExecute(ListItem listItem, object userData)
    {
        // While dragging, every row event is ignored, including clicks.
        if (mIsDrag)
        {
            return;
        }

        // userData must be a MonsterDragState; a press stores the pet and starts the long-press
        // timer.
        MonsterDragState monsterDragState = (MonsterDragState)userData;
        if (monsterDragState.mDragItemState == DragItemState.press)
        {
            mMonsterData = monsterDragState.mMonsterData;
            mIsMouseDown = true;
        }
        else if (monsterDragState.mDragItemState == DragItemState.release)
        {
            ResetLongPressStatus();
        }
        else if(monsterDragState.mDragItemState == DragItemState.click)
        {
            // A click raises the select callback and also cancels any pending long press.
            if (OnSelectPetItemExecute != null)
            {
                OnSelectPetItemExecute(monsterDragState.mMonsterData);
            }
            ResetLongPressStatus();
        }
    }

    private void OnAddPet(PetData petData)
    {
        MonsterData monsterData = new MonsterData();
        monsterData.petData = petData;
        monsterData.isSelected = false;
        monsterData.hasJoined = false;
        monsterData.isExcludeSpecifyPet = mIsExcludeSpecifyPet;
        mPetListBox.AddItem(monsterData);

        if (OnAddOrRemovePet != null)
            OnAddOrRemovePet();
    }

    private void OnRemovePet(int player_pet_id)
    {
        // Only the first row whose PlayerPetID matches is removed, and the scan stops there.
        for(int i = 0;i < mPetListBox.ItemCount;i++)
        {
            MonsterData monster = (MonsterData)mPetListBox[i];
            if (monster == null) continue;

            if (monster.petData.PlayerPetID == player_pet_id)
            {
                mPetListBox.RemoveItem(monster);
                break;
            }
        }

        // The callback is raised even when no row matched the id.
        if (OnAddOrRemovePet != null)
            OnAddOrRemovePet();
    }

    private void InitPlayerPetMonsterList()
    {
        // Rows follow the enumeration order of PetDataList, and each row copies the current
        // exclude flag.
        foreach (var item in InstanceService<PlayerPetService>.Instance.PetDataList)
        {
            MonsterData monsterData = new MonsterData();
            monsterData.petData = item.Value;
            monsterData.isSelected = false;
            monsterData.hasJoined = false;
            monsterData.isExcludeSpecifyPet = mIsExcludeSpecifyPet;
            mPetListBox.AddItem(monsterData);
        }
    }

    private void ResetLongPressStatus()
    {
        mIsMouseDown = false;
        mMouseDownContinueTime = 0f;
    }

}
