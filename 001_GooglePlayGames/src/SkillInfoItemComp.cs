/*
 * Fills one skill row in a list from the SkillPower object the list hands in, and reports presses
 * and releases on the row back to the list. OnConstructor registers OnRefreshData with the
 * ListItem and wires the row's button, so every later press or release sends the SkillPower from
 * the most recent refresh, tagged with a drag state, through ListItem.ItemExecute.
 */
#region Header

using System;

using Cyterix;

using UnityEngine;

#endregion Header

/// <summary>
/// 技能信息列表項 UI 控件.
/// </summary>
public class SkillInfoItemComp : CyterixComponent
{
    #region CachedComponent

    /// <summary>
    /// Component: Cyterix.BaseUI.
    /// </summary>
    private BaseUI mUI;

    /// <summary>
    /// Component: Cyterix.ListItem.
    /// </summary>
    private ListItem mListItem;

    /// <summary>
    /// Component: Cyterix.EditText.
    /// </summary>
    private EditText mSkillNameEditText;

    /// <summary>
    /// Component: Cyterix.EditText.
    /// </summary>
    private EditText mSkillRankEditText;

    /// <summary>
    /// Component: Cyterix.EditText.
    /// </summary>
    private EditText mSkillPowerEditText;

    /// <summary>
    /// Component: Cyterix.Image.
    /// </summary>
    private Image mSkillRaceBgImage;

    #endregion CachedComponent

    /// <summary>
    /// SkillPower.
    /// </summary>
    private SkillPower mSkillPower;

    /// <summary>
    /// Called when [constructor].
    /// </summary>
    protected override void OnConstructor()
    {
        // ListItem is optional; without it, no refresh callback is registered and the row never
        // receives data.
        mListItem = GetComponent<ListItem>();
        if (mListItem != null)
        {
            mListItem.OnRefreshData = OnRefreshData;
        }

        mUI = GetComponent<BaseUI>();
        // The button is read without a null check, so every row prefab needs a Button component.
        Button mButton = GetComponent<Button>();
        mButton.OnMouseRelease = OnIntroSkillRelease;
        mButton.OnMousePress = OnIntroSkillPress;
        // Mapping exit to the release handler means dragging the pointer off the row ends the
        // press just as letting go would.
        mButton.OnMouseExit = OnIntroSkillRelease;
        // The text and image children are found by path under the button; a missing child or a
        // different component type makes the cast fail.
        mSkillNameEditText = (EditText)GetComponent<Button>().GetChild("SkillName_Text");
        mSkillRankEditText = (EditText)GetComponent<Button>().GetChild("SkillValueBg/StarNum_Text");
        mSkillPowerEditText = (EditText)GetComponent<Button>().GetChild("SkillValueBg/PowerValue_Text");
        mSkillRaceBgImage = (Image)GetComponent<Button>().GetChild("SkillValueBg/RaceBorder_Image");
    }

    /// <summary>
    /// Called when [intro skill release].
    /// </summary>
    /// <param name="button">The button.</param>
    private void OnIntroSkillRelease(Button button)
    {
        // mSkillPower is whatever the last OnRefreshData stored, so press and release report the
        // skill currently shown.
        mSkillPower.DragState = DragItemState.release;
        mListItem.ItemExecute(mSkillPower);
    }

    /// <summary>
    /// Called when [intro skill press].
    /// </summary>
    /// <param name="button">The button.</param>
    private void OnIntroSkillPress(Button button)
    {
        mSkillPower.DragState = DragItemState.press;
        mListItem.ItemExecute(mSkillPower);
    }

    /// <summary>
    /// Called when [refresh data].
    /// </summary>
    /// <param name="userData">The user data.</param>
    private void OnRefreshData(object userData)
    {
        // A null refresh leaves the previous skill's text and the stored mSkillPower untouched.
        if (userData == null)
        {
            return;
        }

        mSkillPower = (SkillPower)userData;

        // 技能名
        mSkillNameEditText.Text = Singleton<TextService>.Instance.GetText(mSkillPower.SkillRow.text);
        // 技能等級
        mSkillRankEditText.Text = mSkillPower.SkillRow.level.ToString();

        // 技能等級
        if (mSkillPower.SkillRow.level > 0)
        {
            // Only positive levels are shown as numbers: level 3 shows "3", while level 0 or below
            // falls to the "--" branch.
            mSkillRankEditText.Text = mSkillPower.SkillRow.level.ToString();
        }
        else
        {
            mSkillRankEditText.Text = "--";
        }

        // 技能屬性
        mSkillRaceBgImage.IsVisible = mSkillPower.SkillRow.element != Element.None;

        // Every listed type writes the same power text and differs only in the row animation; a
        // type not listed keeps the previous row's power text and animation.
        switch (mSkillPower.SkillRow.type)
        {
            case skill.SkillType.normal:
                mSkillPowerEditText.Text = NameConvention.GetSkillAtkInfoString(mSkillPower.Power, mSkillPower.Count);
                mUI.PlayEffectAnimation(GuiState.normal);
                break;
            case skill.SkillType.magic:
                mSkillPowerEditText.Text = NameConvention.GetSkillAtkInfoString(mSkillPower.Power, mSkillPower.Count);
                mUI.PlayEffectAnimation(GuiState.magic);
                // Magic and ultra rows also tint the element border, picking the state offset from
                // element_None by the element's integer value, so element value 2 selects the
                // state two after element_None.
                mSkillRaceBgImage.PlayEffectAnimation(GuiState.element_None + (int)mSkillPower.SkillRow.element);
                break;
            case skill.SkillType.buff:
                mSkillPowerEditText.Text = NameConvention.GetSkillAtkInfoString(mSkillPower.Power, mSkillPower.Count);
                mUI.PlayEffectAnimation(GuiState.buff);
                break;
            case skill.SkillType.ultra:
                mSkillPowerEditText.Text = NameConvention.GetSkillAtkInfoString(mSkillPower.Power, mSkillPower.Count);
                mUI.PlayEffectAnimation(GuiState.ultra);
                mSkillRaceBgImage.PlayEffectAnimation(GuiState.element_None + (int)mSkillPower.SkillRow.element);
                break;
            case skill.SkillType.coop:
                mSkillPowerEditText.Text = NameConvention.GetSkillAtkInfoString(mSkillPower.Power, mSkillPower.Count);
                mUI.PlayEffectAnimation(GuiState.coop_skill);
                break;
        }
    }
}
