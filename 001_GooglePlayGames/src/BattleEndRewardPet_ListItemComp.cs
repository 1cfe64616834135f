/*
 * Shows a pet reward in the battle-end list. OnConstructor wires the button events and the list
 * refresh callback. OnRefreshData looks up the pet row by ref_id and fills the pet icon. When the
 * item becomes visible and the parent list's CustomValue is positive, it plays an intro state, and
 * OnUpdate plays the final state after an index-scaled delay. Press and release pass a
 * PetListItemData to ItemExecute only while a pet row is held.
 */
using UnityEngine;
using Cyterix;

public class PetListItemData
{
    public int index;
    public pet.row pet_row;
    public DragItemState itemState;
    public PetListItemData(int i, pet.row petRow)
    {
        index = i;
        pet_row = petRow;
        itemState = DragItemState.normal;
    }
}

public class BattleEndRewardPet_ListItemComp : AdvanceComponent
{
    private static float mDelayTime = 0.1f;
    private BaseUI baseUI;

    private Button mUI;
    private ListItem mListBoxItem;
    private bool mIsPlayAnim = false;
    private float mTime = 0;
    private pet.row pet_row;
    private PetIconComp mIconComp;

    protected override void OnConstructor()
    {
        mListBoxItem = GetComponent<ListItem>();
        mUI = GetComponent<Button>();
        mUI.OnVisibleChange = OnVisibleChange;
        mUI.OnMousePress = OnMousePress;
        mUI.OnMouseRelease = OnMouseReleaseOrExit;
        mUI.OnMouseExit = OnMouseReleaseOrExit;

        if (null != mListBoxItem)
        {
            mListBoxItem.OnRefreshData = OnRefreshData;
        }

        baseUI = GetComponent<BaseUI>();
        mIconComp = baseUI.GetChild("PetFrame_Image").GetComponent<PetIconComp>();
    }

    private void OnVisibleChange(BaseUI ui, bool isVisible)
    {
        // Any positive CustomValue starts the delayed animation, unlike the item list, which
        // requires exactly 1.
        if (isVisible && mListBoxItem.ParentListBox.CustomValue > 0)
        {
            mIsPlayAnim = true;
            mTime = 0;
            baseUI.PlayEffectAnimation(GuiState.GuiState_Preallocate3);
        }
    }

    protected override void OnUpdate(float dt)
    {
        if (mIsPlayAnim)
        {
            mTime += dt;
            // For example, the item at index 2 switches to Preallocate0 once 0.2 seconds have
            // passed since it became visible.
            if(mTime >= mDelayTime * mListBoxItem.Index)
            {
                baseUI.PlayEffectAnimation(GuiState.GuiState_Preallocate0);
                mIsPlayAnim = false;
            }
        }
    }

    void OnMousePress(Button btn)
    {
        SetPet(DragItemState.press);
    }

    void OnMouseReleaseOrExit(Button btn)
    {
        SetPet(DragItemState.release);
    }

    private void OnRefreshData(object userData)
    {
        if (null == userData)
        {
            return;
        }

        //得到物品数据
        RewardInfo rwd = (RewardInfo)userData;
        if (rwd.type != ItemType.none)
        {
            var path = string.Empty;
            mUI.TriggerGuiEvent(mUI.name + "_Bonus_Image_Event", rwd.is_extra_reward ? 1 : 2, true);
            var petTable = InstanceService<TableService>.Instance.GetTable(typeof(pet));
            // If ref_id is not in the pet table, pet_row is null, path stays empty and the icon is
            // left as it was.
            pet_row = (pet.row)petTable.Find(rwd.ref_id);

            if ((null != pet_row) )
            {
                path = NameConvention.GetPetHeadTextureName(pet_row.model_id);
            }

            // A filled slot always plays Preallocate2 here, even when the pet row was not found.
            baseUI.PlayEffectAnimation(GuiState.GuiState_Preallocate2);
            if (path != string.Empty)
            {
                mIconComp.SetPetInfo(pet_row);
            }
        }
        else
        {
            // Clearing the row makes SetPet ignore presses on an empty slot.
            pet_row = null;
            baseUI.PlayEffectAnimation(GuiState.GuiState_Preallocate1);
        }
    }

    private void SetPet(DragItemState state)
    {
        if (null != pet_row)
        {
            PetListItemData data = new PetListItemData(mListBoxItem.Index, pet_row);
            data.itemState = state;
            mListBoxItem.ItemExecute(data);
        }
    }
}
