/*
 * Fills one list item with a pet's stats, picture and skill details, and shows a skill tip while
 * one of its skill buttons is held. OnConstructor caches the widgets, wires the press, release and
 * exit handlers of the five skill buttons, and hooks OnRefreshData into the ListItem. Each refresh
 * passes the PetData to the tip component and rewrites every stat and skill field, so the item can
 * be reused for another pet. mIsSkillButtonMouseDown keeps a held press from placing the tip again
 * until a release or exit clears it and hides the tip.
 */
using System;
using UnityEngine;
using Cyterix;

class GashaponPetInfoListItemComp : Cyterix.CyterixComponent
{
    ListItem mListItem;

    BaseUI mUI;
    EditText mPetName_Text;

    EditText mHp_Text;
    EditText mATK_Text;
    EditText mSPD_Text;
    EditText mDEF_Text;
    EditText mMATK_Text;
    EditText mGrade_Text;
    Image mPet_Image;

    EditText mDetailInfoAtkSkillNameEditText;
    EditText mDetailInfoAtkSkillPowerEditText;
    EditText mDetailInfoMatkSkillNameEditText;
    EditText mDetailInfoMatkSkillPowerEditText;
    Image mDetailInfoMatkSkillRaceBgImage;
    EditText mDetailInfoBuffSkillNameEditText;
    EditText mDetailInfoUltraSkillNameEditText;
    EditText mDetailInfoUltraSkillPowerEditText;
    EditText mDetailInfoCoopSkillNameEditText;
    EditText mDetailInfoCoopSkillPowerEditText;
    Image mDetailInfoUltraSkillRaceBgImage;

    SkillTipUIComp mSkillTipUIComp;
    /// <summary>
    /// Set on the first press and cleared on release or exit. While it is set, further presses are
    /// ignored.
    /// </summary>
    bool mIsSkillButtonMouseDown;

    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        mListItem = GetComponent<ListItem>();

        // The stat texts sit under InfoBg_Image, while the name, picture and skill panel are
        // direct children of the item.
        Image panel = mUI.GetChild("InfoBg_Image") as Image;
        mPetName_Text = mUI.GetChild("PetName_Text") as EditText;
        mHp_Text = panel.GetChild("Hp_Text") as EditText;
        mATK_Text = panel.GetChild("ATK_Text") as EditText;
        mSPD_Text = panel.GetChild("SPD_Text") as EditText;
        mDEF_Text = panel.GetChild("DEF_Text") as EditText;
        mMATK_Text = panel.GetChild("MATK_Text") as EditText;
        mGrade_Text = panel.GetChild("Grade_Text") as EditText;
        mPet_Image = mUI.GetChild("Pet_Image") as Image;

        Panel skillPanel = mUI.GetChild("Skill_Panel") as Panel;

        // All five skill buttons share the same three handlers. OnSkillButtonMousePress tells them
        // apart only by the button's name.
        Button button = skillPanel.GetChild("AtkSkill_Button") as Button;
        button.OnMousePress = OnSkillButtonMousePress;
        button.OnMouseExit = OnSkillButtonMouseReleaseAndExit;
        button.OnMouseRelease = OnSkillButtonMouseReleaseAndExit;
        mDetailInfoAtkSkillNameEditText = button.GetChild("SkillName_Text") as EditText;
        mDetailInfoAtkSkillPowerEditText = button.GetChild("PowerValue_Text") as EditText;

        button = skillPanel.GetChild("MatkSkill_Button") as Button;
        button.OnMousePress = OnSkillButtonMousePress;
        button.OnMouseRelease = OnSkillButtonMouseReleaseAndExit;
        button.OnMouseExit = OnSkillButtonMouseReleaseAndExit;
        mDetailInfoMatkSkillNameEditText = button.GetChild("SkillName_Text") as EditText;
        mDetailInfoMatkSkillPowerEditText = button.GetChild("PowerValue_Text") as EditText;
        mDetailInfoMatkSkillRaceBgImage = button.GetChild("RaceBorder_Image") as Image;

        button = skillPanel.GetChild("BuffSkill_Button") as Button;
        button.OnMousePress = OnSkillButtonMousePress;
        button.OnMouseRelease = OnSkillButtonMouseReleaseAndExit;
        button.OnMouseExit = OnSkillButtonMouseReleaseAndExit;
        mDetailInfoBuffSkillNameEditText = button.GetChild("SkillName_Text") as EditText;

        button = skillPanel.GetChild("UltraSkill_Button") as Button;
        button.OnMousePress = OnSkillButtonMousePress;
        button.OnMouseRelease = OnSkillButtonMouseReleaseAndExit;
        button.OnMouseExit = OnSkillButtonMouseReleaseAndExit;
        mDetailInfoUltraSkillNameEditText = button.GetChild("SkillName_Text") as EditText;
        mDetailInfoUltraSkillPowerEditText = button.GetChild("PowerValue_Text") as EditText;
        mDetailInfoUltraSkillRaceBgImage = button.GetChild("RaceBorder_Image") as Image;

        button = skillPanel.GetChild("CoopSkill_Button") as Button;
        button.OnMousePress = OnSkillButtonMousePress;
        button.OnMouseRelease = OnSkillButtonMouseReleaseAndExit;
        button.OnMouseExit = OnSkillButtonMouseReleaseAndExit;
        mDetailInfoCoopSkillNameEditText = button.GetChild("SkillName_Text") as EditText;
        mDetailInfoCoopSkillPowerEditText = button.GetChild("PowerValue_Text") as EditText;

        // The tip widget is a child of this item, which is why its position is later given
        // relative to the item.
        mSkillTipUIComp = mUI.GetChild("SkillInfo_Tip").GetComponent<SkillTipUIComp>();

        // From here on, the ListItem drives updates through OnRefreshData.
        mListItem.OnRefreshData = OnRefreshData;
    }

    void OnRefreshData(System.Object userData)
    {
        // A null userData leaves the item unchanged. Any other value must be a PetData, or the
        // cast throws InvalidCastException.
        if (userData != null)
        {
            PetData petData = (PetData)userData;

            // The tip receives the same pet, so it can describe whichever skill is pressed later.
            mSkillTipUIComp.PetSkillData = petData;

            mPetName_Text.Text = petData.PetName.ToString();
            mHp_Text.Text = petData.Hp.ToString();
            mATK_Text.Text = petData.Atk.ToString();
            mSPD_Text.Text = petData.Speed.ToString();
            mDEF_Text.Text = petData.Def.ToString();
            mMATK_Text.Text = petData.MAtk.ToString();
            // Grade is read from the pet's table row, unlike the other stats, which come from the
            // PetData itself.
            mGrade_Text.Text = petData.PetRow.Grade.ToString();

            // The picture is chosen by the model_id of the pet's table row.
            InstanceService<PetService>.Instance.CreatePetImage(mPet_Image, petData.PetRow.model_id, true);

            SetDetailInfoWindow(petData);
        }
    }

    void OnSkillButtonMousePress(Button button)
    {
        if (!mIsSkillButtonMouseDown)
        {
            mIsSkillButtonMouseDown = true;

            // Defaults to the attack skill, which is also what a button with an unlisted name
            // falls back to.
            PetData.PetSkillType type = PetData.PetSkillType.atk_skill;

            switch (button.name)
            {
                case "AtkSkill_Button":
                    type = PetData.PetSkillType.atk_skill;
                    break;
                case "MatkSkill_Button":
                    type = PetData.PetSkillType.magic_skill;
                    break;
                case "BuffSkill_Button":
                    type = PetData.PetSkillType.buff_skill;
                    break;
                case "UltraSkill_Button":
                    type = PetData.PetSkillType.ultra_skill;
                    break;
                case "CoopSkill_Button":
                    type = PetData.PetSkillType.coop_skill;
                    break;
            }

            // The tip is placed at the button's position minus the item's, that is, relative to
            // this item.
            mSkillTipUIComp.SetTip(button.RealPos - mUI.RealPos, type);
        }
    }


    /// <summary>
    /// A skill id of 0 means no skill; that slot, like one whose id is not in the skill table, is
    /// left empty, so a recycled list item does not keep a previous pet's skill.
    /// </summary>
    void SetDetailInfoWindow(PetData petData)
    {
        // A single skill table lookup serves all five slots.
        Cyterix.TableService.Table table = InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(skill));

        mDetailInfoAtkSkillNameEditText.Text = string.Empty;
        mDetailInfoAtkSkillPowerEditText.Text = string.Empty;
        int atkSkillId = petData.PetRow.atk_skill_id;
        if (atkSkillId != 0)
        {
            skill.row skillRow = table.Find(atkSkillId) as skill.row;
            if (skillRow != null)
            {
                mDetailInfoAtkSkillNameEditText.Text = Singleton<TextService>.Instance.GetText(skillRow.text);
                // Power is shown as a magnitude, so an atk_base of -120 displays as 120.
                mDetailInfoAtkSkillPowerEditText.Text = Math.Abs(skillRow.atk_base).ToString();
            }
        }

        mDetailInfoMatkSkillNameEditText.Text = string.Empty;
        mDetailInfoMatkSkillPowerEditText.Text = string.Empty;
        // The race border stays hidden unless a magic skill row is found.
        mDetailInfoMatkSkillRaceBgImage.IsVisible = false;
        int magicSkillId = petData.PetRow.magic_skill_id;
        if (magicSkillId != 0)
        {
            skill.row skillRow = table.Find(magicSkillId) as skill.row;
            if (skillRow != null)
            {
                mDetailInfoMatkSkillNameEditText.Text = Singleton<TextService>.Instance.GetText(skillRow.text);
                mDetailInfoMatkSkillPowerEditText.Text = Math.Abs(skillRow.atk_base).ToString();
                // The border animation is offset from PetInfoRace_0 by the skill's element value,
                // so element 2 plays the state two after PetInfoRace_0.
                mDetailInfoMatkSkillRaceBgImage.PlayEffectAnimation(GuiState.PetInfoRace_0 + (int)skillRow.element);
                mDetailInfoMatkSkillRaceBgImage.IsVisible = true;
            }
        }

        // The buff slot shows a name only; no power text or race border is set for it.
        mDetailInfoBuffSkillNameEditText.Text = string.Empty;
        int buffSkillId = petData.PetRow.buff_skill_id;
        if (buffSkillId != 0)
        {
            skill.row skillRow = table.Find(buffSkillId) as skill.row;
            if (skillRow != null)
            {
                mDetailInfoBuffSkillNameEditText.Text = Singleton<TextService>.Instance.GetText(skillRow.text);
            }
        }

        // The ultra slot follows the magic slot's pattern, including the element-based race
        // border.
        mDetailInfoUltraSkillNameEditText.Text = string.Empty;
        mDetailInfoUltraSkillPowerEditText.Text = string.Empty;
        mDetailInfoUltraSkillRaceBgImage.IsVisible = false;
        int UltraSkillId = petData.PetRow.ultra_skill_id;
        if (UltraSkillId != 0)
        {
            skill.row skillRow = table.Find(UltraSkillId) as skill.row;
            if (skillRow != null)
            {
                mDetailInfoUltraSkillNameEditText.Text = Singleton<TextService>.Instance.GetText(skillRow.text);
                mDetailInfoUltraSkillPowerEditText.Text = Math.Abs(skillRow.atk_base).ToString();
                mDetailInfoUltraSkillRaceBgImage.PlayEffectAnimation(GuiState.PetInfoRace_0 + (int)skillRow.element);
                mDetailInfoUltraSkillRaceBgImage.IsVisible = true;
            }
        }

        // Like the attack slot, the coop slot shows a name and power without a race border.
        mDetailInfoCoopSkillNameEditText.Text = string.Empty;
        mDetailInfoCoopSkillPowerEditText.Text = string.Empty;
        int coopSkillId = petData.PetRow.coop_skill_id;
        if (coopSkillId != 0)
        {
            skill.row skillRow = table.Find(coopSkillId) as skill.row;
            if (skillRow != null)
            {
                mDetailInfoCoopSkillNameEditText.Text = Singleton<TextService>.Instance.GetText(skillRow.text);
                mDetailInfoCoopSkillPowerEditText.Text = Math.Abs(skillRow.atk_base).ToString();
            }
        }
    }

    /// <summary>
    /// Releasing or leaving any skill button hides the tip and lets the next press show it again.
    /// </summary>
    void OnSkillButtonMouseReleaseAndExit(Button button)
    {
        mIsSkillButtonMouseDown = false;
        mSkillTipUIComp.IsVisible = false;
    }
}
