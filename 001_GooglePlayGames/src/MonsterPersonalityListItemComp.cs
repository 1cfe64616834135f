/*
 * One entry in the personality list. It shows the row's text and picks a state by comparing the
 * row with the parent dialog: Focus for the pet's current personality, Active for the pending
 * choice, Normal otherwise. A click passes the row to ListItem.ItemExecute.
 */
using UnityEngine;
using Cyterix;
public class MonsterPersonalityListItemComp : CyterixComponent
{
    #region Var
    private Button mBaseUI;
    private ListItem mListItem;
    private EditText mPersonalityText;
    private Image mChangeGridImage;
    private MonsterPersonalityUIComp mMonsterPersonalityUIComp;

    private personality.row mPersonalityRow;
    #endregion
    #region Functions
    protected override void OnConstructor()
    {
        mBaseUI = GetComponent<Button>();
        mBaseUI.OnMouseClick = OnPersonalityChangeClick;

        mPersonalityText = (EditText)mBaseUI.GetChild("Button_Text");

        mListItem = GetComponent<ListItem>();
        if (mListItem != null)
        {
            mListItem.OnRefreshData = OnRefreshData;
        }

        mChangeGridImage = (Image)mBaseUI.GetChild("Grid");

        // The parent dialog is looked up once. OnRefreshData relies on it and on its
        // SelectedPetData being set.
        if (mMonsterPersonalityUIComp == null) { mMonsterPersonalityUIComp = GetComponentInParent<MonsterPersonalityUIComp>(); }
    }

    private void OnRefreshData(object userData)
    {
        if (userData == null) { return; }

        // userData is cast directly, so a value that is not a personality row would throw here.
        mPersonalityRow = (personality.row)userData;
        mPersonalityText.Text = mPersonalityRow.Text;

        // The pet's current personality takes priority, so it stays Focus even if it matches the
        // pending selection.
        if (mMonsterPersonalityUIComp.SelectedPetData.PersonalityRow == mPersonalityRow)
        {
            mBaseUI.PlayEffectAnimation(GuiState.Focus);
        }
        else if (mMonsterPersonalityUIComp.SelectedPersonalityRow == mPersonalityRow)
        {
            mBaseUI.PlayEffectAnimation(GuiState.Active);
        }
        else
        {
            mBaseUI.PlayEffectAnimation(GuiState.Normal);
        }
    }

    #endregion
    #region Event
    private void OnPersonalityChangeClick(Button button)
    {
        mListItem.ItemExecute(mPersonalityRow);
    }
    #endregion
}
