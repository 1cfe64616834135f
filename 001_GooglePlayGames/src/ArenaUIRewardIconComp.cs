/*
 * Shows one reward slot as either a pet icon or an item icon with an amount, and tells the caller
 * whether anything is shown. Each icon widget is enabled through a GUI event named on first use,
 * and the component found on the returned UI is cached; switching between pet and item disables
 * the other kind's event. Hide makes the slot invisible and disables whichever events have been
 * named.
 */
using  Cyterix;

/// <summary>
/// ArenaUIRewardIconComp
/// </summary>
internal class ArenaUIRewardIconComp : CyterixComponent
{
    #region Member Variables

    private BaseUI mUI;
    private EditText mEditText;
    private PetIconComp mPetIconComp;
    private IconComp mItemIconComp;
    /// <summary>
    /// Empty until first use; Hide checks for emptiness so it never triggers an unnamed event.
    /// </summary>
    private string mPetIconEvent = string.Empty;
    private string mItemIconEvent = string.Empty;

    #endregion
    #region Inherit Member Method

    /// <summary>
    /// OnConstructor
    /// </summary>
    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        mEditText = mUI.GetChild("Value_Text") as EditText;
    }
    #endregion

    #region Interface Method

    /// <summary>
    /// SetRewardIcon
    /// </summary>
    public int SetRewardIcon(ItemType type, int ref_id, int value)
    {
        int num = 0;

        // A none type, zero id or zero value counts as no reward, hides the slot and returns 0.
        if (type == ItemType.none || ref_id == 0 || value == 0)
        {
            Hide();
        }
        else
        {
            BaseUI ui = null;

            switch (type)
            {
                case ItemType.pet:
                {
                    if (mItemIconComp != null && !string.IsNullOrEmpty(mItemIconEvent))
                    {
                        mUI.TriggerGuiEvent(mItemIconEvent, GuiState.Disable, true);
                    }

                    // An unknown pet id hides the slot; num stays 0, so the visibility line below
                    // keeps it hidden and the caller counts nothing.
                    pet.row row = InstanceService<PetService>.Instance.GetPetTableRow(ref_id);
                    if (row == null)
                    {
                        Hide();
                        break;
                    }

                    if (mPetIconComp == null)
                    {
                        mPetIconEvent = "Rank_Pet_Icon_Event";
                    }
                    // The enable call returns the icon UI, which is read for its PetIconComp only
                    // on first use.
                    ui = mUI.TriggerGuiEvent(mPetIconEvent, GuiState.Enable, true);

                    if (mPetIconComp == null)
                    {
                        mPetIconComp = ui.GetComponent<PetIconComp>();
                    }
                    mPetIconComp.SetPetInfo(row, false);
                    // Pets carry no amount, so the value text is cleared.
                    mEditText.Text = string.Empty;
                    num = 1;
                    break;
                }

                default:
                {
                    if (mPetIconComp != null && !string.IsNullOrEmpty(mPetIconEvent))
                    {
                        mUI.TriggerGuiEvent(mPetIconEvent, GuiState.Disable, true);
                    }

                    if (mItemIconComp == null)
                    {
                        mItemIconEvent = "Rank_Item_Icon_Event";
                    }
                    ui = mUI.TriggerGuiEvent(mItemIconEvent, GuiState.Enable, true);

                    if (mItemIconComp == null)
                    {
                        mItemIconComp = ui.GetComponent<IconComp>();
                    }
                    mItemIconComp.SetItemIcon(type, ref_id, null);
                    // Any non-pet type is treated as an item and shows its value, e.g. value 500
                    // shows "500".
                    mEditText.Text = value.ToString();
                    num = 1;
                    break;
                }
            }

            // Visible only when one of the branches set num to 1.
            mUI.IsVisible = num > 0;
        }

        return num;
    }

    /// <summary>
    /// Hide
    /// </summary>
    public void Hide()
    {
        // Hides the slot itself, then disables each icon event that has ever been named.
        mUI.IsVisible = false;


        if (!string.IsNullOrEmpty(mPetIconEvent))
        {
            mUI.TriggerGuiEvent(mPetIconEvent, GuiState.Disable, true);
        }

        if (!string.IsNullOrEmpty(mItemIconEvent))
        {
            mUI.TriggerGuiEvent(mItemIconEvent, GuiState.Disable, true);
        }
    }

    #endregion
}
