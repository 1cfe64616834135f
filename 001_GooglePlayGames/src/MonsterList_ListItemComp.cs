/*
 * Turns press, move and release on one pet list row into press and click actions passed to its
 * ListItem, and redraws the row when the list hands it new MonsterData. A press records the
 * pointer position and sends a press at once. The global mouse-move event marks the gesture as
 * moving once the pointer strays far enough, and a release then sends a click only if no move was
 * seen. Press state is reset on every release.
 */
using Cyterix;
using UnityEngine;

class MonsterList_ListItemComp : CyterixComponent
{
    private MonsterData mData;
    
    private Button mUI;
    private ListItem mListItem;
    private PetIconComp mIconComp;

    private bool mAlwaysExecute;
    private bool mIsSpecifyPet;

    private bool mIsMoving;
    private bool mIsPress;
    private Vector2 mPressPos = Vector2.zero;
    /// <summary>
    /// This is compared with a squared distance, so the threshold is 10 units: a move from (0,0) to
    /// (6,8) gives 100 and does not count, while (7,8) gives 113 and does.
    /// </summary>
    private float mMinSqlDistance = 100f;

    protected override void OnConstructor()
    {
        mUI = GetComponent<Button>();
        mAlwaysExecute = mUI.GetCustomProperty<bool>("AlwaysExecute");
        mUI.OnMousePress = OnMousePress;
        mUI.OnMouseRelease = OnMouseRelease;
        if (!InstanceService<InputService>.IsNull())
        {
            InputService inputService = InstanceService<InputService>.Instance;
            // Every row listens to the global move event, which is why OnCompDestroy must remove
            // the handler.
            inputService.OnMouseMoved += OnMouseMoved;
        }

        mIconComp = mUI.GetChild("Grid").GetComponent<PetIconComp>();
        mListItem = GetComponent<Cyterix.ListItem>();
        if (mListItem != null)
        {
            mListItem.OnRefreshData = OnRefreshData;
        }
    }

    protected override void OnCompDestroy()
    {
        if (!InstanceService<InputService>.IsNull())
        {
            InputService inputService = InstanceService<InputService>.Instance;
            inputService.OnMouseMoved -= OnMouseMoved;
        }
    }

    private void OnMouseMoved(int index, Vector2 pos)
    {
        if (!mIsMoving)
        {
            Vector2 curPos = Vector2.zero;
            if (Application.isMobilePlatform)
            {
                curPos = InstanceService<InputService>.Instance.GetTouchPosition(0);
            }
            else
            {
                curPos = InstanceService<InputService>.Instance.MousePosition;
            }

            if ((curPos - mPressPos).sqrMagnitude > mMinSqlDistance)
            {
                mIsMoving = true;
            }
        }
    }

    private void OnMouseRelease(Button btn)
    {
        if (!mIsMoving && mIsPress)
        {
            // When the parent list box's CustomValue is positive, every tap clicks. Otherwise a
            // click needs AlwaysExecute or an unjoined pet, and it never fires for a pet flagged
            // as a specify pet in OnRefreshData.
            if (mListItem.ParentListBox.CustomValue > 0)
            {
                ItemExecute(DragItemState.click);
            }
            else
            {
                if (mAlwaysExecute || !mData.hasJoined)
                {
                    if (!mIsSpecifyPet)
                    {
                        ItemExecute(DragItemState.click);
                    }
                }
            }
        }

        mIsMoving = false;
        mIsPress = false;
        mPressPos = Vector2.zero;
    }

    private void OnMousePress(Button btn)
    {
        if (Application.isMobilePlatform)
        {
            mPressPos = InstanceService<InputService>.Instance.GetTouchPosition(0);
        }
        else
        {
            mPressPos = InstanceService<InputService>.Instance.MousePosition;
        }

        mIsMoving = false;
        mIsPress = true;
        ItemExecute(DragItemState.press);
    }

    private void ItemExecute(DragItemState dragItemState)
    {
        if (mData == null)
        {
            return;
        }

        // Wraps the data and the phase so the list box's handler can tell a press from a click;
        // nothing is sent before OnRefreshData has supplied data.
        MonsterDragState monsterDragState = new MonsterDragState();
        monsterDragState.mMonsterData = mData;
        monsterDragState.mDragItemState = dragItemState;
        mListItem.ItemExecute(monsterDragState);
    }

    private void OnRefreshData(object userData)
    {
        if (userData == null)
        {
            return;
        }

        mData = (MonsterData)userData;
        // Selected takes priority over joined when choosing the AddJoin event state.
        if (mData.isSelected)
        {
            mUI.TriggerGuiEvent("AddJoin_Event", (int)AddJoinState.AddAndEnable);
        }
        else if (mData.hasJoined)
        {
            mUI.TriggerGuiEvent("AddJoin_Event", (int)AddJoinState.AddAndDisable);
        }
        else
        {
            mUI.TriggerGuiEvent("AddJoin_Event", (int)AddJoinState.Remove);
        }
        mIconComp.SetPetInfo(mData.petData.PlayerPetRow);

        // Story pets are marked first, then main pets and team members. Marked pets skip the
        // joined or normal animation and are darkened. When isExcludeSpecifyPet is false,
        // mIsSpecifyPet and the animations are left as they were.
        if (mData.isExcludeSpecifyPet)
        {
            if (InstanceService<PlayerPetService>.Instance.IsMainStoryPet(mData.petData.PetRow.id))
            {
                mIsSpecifyPet = true;
                mUI.PlayEffectAnimation(GuiState.specifyPet);
            }
            else if (InstanceService<PlayerPetService>.Instance.IsMainPet(mData.petData.PlayerPetID) || InstanceService<PlayerPetService>.Instance.IsTeamOfMember(mData.petData))
            {
                mUI.PlayEffectAnimation(GuiState.mainPet);
                mIsSpecifyPet = true;
            }
            else
            {
                mIsSpecifyPet = false;
            }

            if (!mIsSpecifyPet)
            {
                mUI.PlayEffectAnimation(mData.hasJoined ? GuiState.disable : GuiState.normal);
            }

            mIconComp.PetIconDarken(mData.hasJoined || mIsSpecifyPet);
        }
    }
}
