/*
 * Dialog for changing a pet's personality. Show fills the current personality and, for a new pet,
 * rebuilds the list from PetService's changeable rows that pass IsCanChangePersonality. Picking an
 * entry stores a pending row, shows its texts and updates the old and new entries. OK reports the
 * change through OnChangePersonalityComplete only if it differs from the pet's current
 * personality, then forgets both pet and row. Cancel clears only the pending row.
 */
using System.Collections.Generic;
using Cyterix;

public class MonsterPersonalityUIComp : CyterixComponent
{
    #region Delegate
    public delegate void OnChangePersonalityCompleteFunPtr(PetData petData, int personalityId);
    public delegate void OnSortFunPtr(SortType sortType);
    #endregion
    #region Var
    private BaseUI mUI;
    private Button mBackGroundButton;

    private EditText mCurrentPersonalityNameText;
    private EditText mCurrentPersonalityInfoText;
    private EditText mChangePersonalityNameText;
    private EditText mChangePersonalityInfoText;
    private ListBox mPersonalityListBox;

    private CyterixSTL.List<personality.row> mCanUsePersonalityRows;
    /// <summary>
    /// Holds the pending choice; Show sets it to the pet's current personality, and Cancel and OK
    /// set it to null.
    /// </summary>
    private personality.row mSelectedPersonalityRow;

    private PetData mSelectedPetData;
    public OnSortFunPtr OnSort;
    public OnChangePersonalityCompleteFunPtr OnChangePersonalityComplete;
    #endregion
    #region Propertys
    public personality.row SelectedPersonalityRow
    {
        get { return mSelectedPersonalityRow; }
    }

    public PetData SelectedPetData
    {
        get { return mSelectedPetData; }
    }
    #endregion
    #region Functions
    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        mBackGroundButton = (Button)mUI;
        mBackGroundButton.OnMouseClick = OnSortButtonBackGroundButtonClick;

        mCurrentPersonalityNameText = (EditText)mUI.GetChild("Content_Panel/CurrentPersonalityName_Text");
        mCurrentPersonalityInfoText = (EditText)mUI.GetChild("Content_Panel/CurrentPersonalityInfo_Text");
        mChangePersonalityNameText = (EditText)mUI.GetChild("Content_Panel/ChangePersonalityName_Text");
        mChangePersonalityInfoText = (EditText)mUI.GetChild("Content_Panel/ChangePersonalityInfo_Text");
        Button okButton = (Button)mUI.GetChild("Content_Panel/Ok_Button");
        okButton.OnMouseClick = OnOkClick;
        okButton = (Button)mUI.GetChild("Content_Panel/Cancel_Button");
        okButton.OnMouseClick = OnCancelClick;

        mPersonalityListBox = (ListBox)mUI.GetChild("Content_Panel/MonsterPersonalityListbox");
        mPersonalityListBox.OnItemExecute = OnMonsterPersonalityItemExecute;
    }

    protected override void OnInit()
    {
    }

    protected override void OnCompDestroy()
    {
    }

    private void OnSortButtonBackGroundButtonClick(Button button)
    {
        mUI.PlayEffectAnimation(GuiState.Normal);
    }

    private void OnOkClick(Button button)
    {
        // Compares rows by reference. The callback gets the pet and the chosen row's id only when
        // the choice differs from the pet's current row.
        if (mSelectedPersonalityRow != mSelectedPetData.PersonalityRow) { if (OnChangePersonalityComplete != null) OnChangePersonalityComplete(mSelectedPetData, mSelectedPersonalityRow.id); }
        mUI.PlayEffectAnimation(GuiState.Normal);
        // Because the pet is cleared here, the next Show always rebuilds the list, even for the
        // same pet.
        ResetPersonalityUI();
    }

    private void OnCancelClick(Button button)
    {
        mUI.PlayEffectAnimation(GuiState.Normal);

        // The old pending row is kept so its list entry can be updated after the field is cleared,
        // which drops that entry's Active state.
        personality.row SelectedRow = mSelectedPersonalityRow;
        mSelectedPersonalityRow = null;
        mPersonalityListBox.UpdateItem(SelectedRow);
    }

    public void Show(PetData petData)
    {
        // Reopening for the same pet object skips the rebuild and only resets the pending choice
        // to the current personality.
        if (mSelectedPetData != null && petData == mSelectedPetData)
        {
            mSelectedPersonalityRow = mSelectedPetData.PersonalityRow;
        }
        else
        {
            mSelectedPetData = petData;
            mSelectedPersonalityRow = mSelectedPetData.PersonalityRow;
            mCurrentPersonalityNameText.Text = mSelectedPersonalityRow.Text;
            mCurrentPersonalityInfoText.Text = mSelectedPersonalityRow.PersonalityInfo;

            if (mCanUsePersonalityRows == null) { mCanUsePersonalityRows = new CyterixSTL.List<personality.row>(); }
            // Old entries are removed before the filtered rows for the new pet are added.
            if (mPersonalityListBox.ItemCount > 0) { mPersonalityListBox.CleanItem(); }

            foreach (personality.row item in InstanceService<PetService>.Instance.GetCanChangePersonalityRows())
            {
                if (mSelectedPetData.IsCanChangePersonality(item))
                {
                    mPersonalityListBox.AddItem(item);
                }
            }
        }
        mUI.PlayEffectAnimation(GuiState.Focus);
        // The texts for the pending choice are always emptied on open, since no other row has been
        // picked yet.
        mChangePersonalityNameText.Text = string.Empty;
        mChangePersonalityInfoText.Text = string.Empty;
        mUI.IsVisible = true;
    }

    private void ResetPersonalityUI()
    {
        mSelectedPersonalityRow = null;
        mSelectedPetData = null;
    }
    /// <summary>
    /// 當玩家選擇不同風格時更新
    /// </summary>
    private void OnMonsterPersonalityItemExecute(ListItem listItem, object userData)
    {
        if (userData != null)
        {
            personality.row row = (personality.row)userData;
            // Picking the row that is already pending, or the pet's own current personality, does
            // nothing.
            if (row != null && mSelectedPersonalityRow.id != row.id && row.id != mSelectedPetData.PersonalityID)
            {
                mUI.PlayEffectAnimation(GuiState.Active);

                personality.row selected = mSelectedPersonalityRow;
                mSelectedPersonalityRow = row;
                mChangePersonalityNameText.Text = mSelectedPersonalityRow.Text;
                mChangePersonalityInfoText.Text = mSelectedPersonalityRow.PersonalityInfo;
                // Both the previous and the new row are updated, so each entry can recompute its
                // state against the new pending selection.
                mPersonalityListBox.UpdateItem(selected);
                mPersonalityListBox.UpdateItem(row);
            }
        }
    }
    #endregion
}
