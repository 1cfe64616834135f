/*
 * Shows a pet's detail sheet. OnConstructor finds each child widget by name under
 * DataContent_Panel once and keeps it in a field. ShowInfotData fills those widgets from a
 * PetData: level and experience, grade, stats with train foods applied, the reinforcement
 * indicator, the personality and attitude images and the special skill. HideInfotData blanks them
 * again. Both methods read the cached fields, so OnConstructor must have run first, and any
 * renamed child in the layout leaves its field null because of the `as` casts.
 */
using UnityEngine;
using Cyterix;

public class PetInformationUIComp : CyterixComponent
{
    private EditText mGradeEditText; //稀有度
    private EditText mDetailInfoLvEditText;
    private EditText mDetailInfoLvMaxEditText;
    private EditText mDetailInfoHpEditText;
    private Panel mDetailHpPanel;
    private EditText mDetailInfoAtkEditText;
    private EditText mDetailInfoDefEditText;
    private EditText mDetailInfoSpdEditText;
    private EditText mDetailInfoMatkEditText;
    private Image mDetailInfoAttitudeImage;
    private Image mDetailInfoPersonalityImage;
    private ProgressBar mDetailInfoExpProgressBar;
    private Image mDetailInfoSpecialSkillNameImage;
    private EditText mDetailInfoSpecialSkillContentEditText;
    private EditText mDetailInfoIntervalMaxApEditText;
    private Image mMaxPointImage;   //個體值

    public PetInformationUIComp()
    {
    }

    protected override void OnConstructor()
    {
        // Most widgets hang off DataContent_Panel, but the level, max-level and remaining-exp
        // texts are children of the progress bar, so the bar must be found before them.
        BaseUI DetailInfo_UI = GetComponent<BaseUI>();
        Panel DataContentPanel = DetailInfo_UI.GetChild("DataContent_Panel") as Panel;
        mDetailInfoExpProgressBar = DataContentPanel.GetChild("Exp_ProgressBar") as ProgressBar;
        mGradeEditText = DataContentPanel.GetChild("Grade_Text") as EditText;
        mDetailInfoLvEditText = mDetailInfoExpProgressBar.GetChild("LV_Value_EditText") as EditText;
        mDetailInfoLvMaxEditText = mDetailInfoExpProgressBar.GetChild("LV_Max_EditText") as EditText;
        mDetailInfoIntervalMaxApEditText = mDetailInfoExpProgressBar.GetChild("IntervalMaxApInfo_Text") as EditText;
        mDetailHpPanel = DataContentPanel.GetChild("Hp_Panel") as Panel;
        mDetailInfoHpEditText = DataContentPanel.GetChild("Hp_Value_EditText") as EditText;
        mDetailInfoAtkEditText = DataContentPanel.GetChild("AtkValue_Text") as EditText;
        mDetailInfoDefEditText = DataContentPanel.GetChild("DefValue_Text") as EditText;
        mDetailInfoSpdEditText = DataContentPanel.GetChild("SpdValue_Text") as EditText;
        mDetailInfoMatkEditText = DataContentPanel.GetChild("MatkValue_Text") as EditText;
        mDetailInfoAttitudeImage = DataContentPanel.GetChild("Attitude_Image") as Image;
        mDetailInfoPersonalityImage = DataContentPanel.GetChild("Personality_Image") as Image;
        mMaxPointImage = DataContentPanel.GetChild("MaxPoint_Image") as Image;
        mDetailInfoSpecialSkillNameImage = DataContentPanel.GetChild("BuffSkillName_Image") as Image;
        mDetailInfoSpecialSkillContentEditText = DataContentPanel.GetChild("BuffSkillContent_Text") as EditText;
    }

    public void ShowInfotData(PetData petData, int player_level)
    {
        int current_level = petData.PlayerPetRow.level;
        mDetailInfoLvEditText.Text = current_level.ToString();
        // The max-level label shows the player_level argument, not a value from the pet tables.
        mDetailInfoLvMaxEditText.Text = player_level.ToString();
        pet_level.row level_row = InstanceService<PetService>.Instance.GetPetLevelTableRow(current_level);
        // The bar starts full and is only overwritten when the level table has a row for this
        // level, so a level with no row shows a full bar.
        mDetailInfoExpProgressBar.Percent = 1.0f;
        // The remaining-exp text is computed from PetData.MaxExp and Exp, while the bar below uses
        // PlayerPetRow.exp over the table's need_exp; these are two separate sources.
        mDetailInfoIntervalMaxApEditText.Text = (petData.MaxExp - petData.Exp).ToString();
        if (level_row != null)
        {
            // The float cast avoids integer division, which would give 0 for any partial level;
            // for example exp 30 and need_exp 120 gives 0.25.
            mDetailInfoExpProgressBar.Percent = petData.PlayerPetRow.exp / (float)level_row.need_exp;
        }

        mGradeEditText.Text = petData.PetRow.Grade.ToString();
        // Stats shown here already include train-food effects, as the method name on PetData
        // indicates.
        PetElement petElement = petData.GetBasicPetElementDataWithTrainFoods();
        mDetailInfoHpEditText.Text = petElement.hp.ToString();
        mDetailInfoAtkEditText.Text = petElement.atk.ToString();
        mDetailInfoDefEditText.Text = petElement.def.ToString();
        mDetailInfoSpdEditText.Text = petElement.spd.ToString();
        mDetailInfoMatkEditText.Text = petElement.matk.ToString();

        int get_value = petData.PlayerPetRow.getTotalReinforceCount();
        // The animation index is offset by the total reinforce count: 0 plays the base state and 3
        // plays the base plus 3. HideInfotData returns it to the base state.
        mMaxPointImage.PlayEffectAnimation(GuiState.IMAGE_PET_ONE_MAX_POINT + get_value);

        mDetailInfoPersonalityImage.TextureFrameName = petData.PersonalityRow.TextureName;
        mDetailInfoAttitudeImage.TextureFrameName = petData.AttitudeRow.TextureName;

        TableService.Table star_level_table = InstanceService<TableService>.Instance.GetTable(typeof(pet_star_level));
        pet_star_level.row star_level_row = null;
        int level = petData.PlayerPetRow.level;
        while (star_level_row == null)
        {
            star_level_row = (pet_star_level.row) star_level_table.Find(level);
            level--;
            if (level == 0) break;
        }

        TableService.Table table_pet_ability = InstanceService<TableService>.Instance.GetTable(typeof(skill));
        // The front special skill wins; the back one is used only when the front id is 0, and when
        // both are 0 the none branch runs.
        int skill_id = petData.PetRow.front_special_skill_id;
        if (skill_id == 0)
            skill_id = petData.PetRow.back_special_skill_id;

        if (skill_id != 0)
        {
            skill.row pet_data_detail_row = (skill.row)table_pet_ability.Find(skill_id);

            // Both skill widgets are switched to the special-skill state before their texture and
            // text are filled.
            mDetailInfoSpecialSkillNameImage.PlayEffectAnimation(GuiState.IMAGE_PET_SPECIAL_SKILL);
            mDetailInfoSpecialSkillContentEditText.PlayEffectAnimation(GuiState.IMAGE_PET_SPECIAL_SKILL);

            mDetailInfoSpecialSkillNameImage.TextureFrameName = NameConvention.GetSpecialSkillTextureFrameName(pet_data_detail_row.text);
            mDetailInfoSpecialSkillContentEditText.Text = Singleton<TextService>.Instance.GetText(pet_data_detail_row.skill_info);
        }
        else
        {
            // In the none branch the text is cleared, but the name image keeps its current texture
            // and only its animation state changes.
            mDetailInfoSpecialSkillNameImage.PlayEffectAnimation(GuiState.IMAGE_PET_NONE_SPECIAL_SKILL);
            mDetailInfoSpecialSkillContentEditText.Text = string.Empty;
            mDetailInfoSpecialSkillContentEditText.PlayEffectAnimation(GuiState.IMAGE_PET_NONE_SPECIAL_SKILL);
        }
    }
    /// <summary>
    /// Blanks the texts and textures that ShowInfotData fills, empties the bar and returns the
    /// reinforcement image to its base state. The special-skill animation states stay as they were.
    /// </summary>
    public void HideInfotData()
    {
        mDetailInfoLvEditText.Text = string.Empty;
        mDetailInfoLvMaxEditText.Text = string.Empty;
        mDetailInfoExpProgressBar.Percent = 0f;
        mDetailInfoIntervalMaxApEditText.Text = string.Empty;
        mDetailInfoHpEditText.Text = string.Empty;
        mGradeEditText.Text = string.Empty;
        mDetailInfoAtkEditText.Text = string.Empty;
        mDetailInfoDefEditText.Text = string.Empty;
        mDetailInfoSpdEditText.Text = string.Empty;
        mDetailInfoMatkEditText.Text = string.Empty;
        mMaxPointImage.PlayEffectAnimation(GuiState.IMAGE_PET_ONE_MAX_POINT);
        mDetailInfoPersonalityImage.TextureFrameName = string.Empty;
        mDetailInfoAttitudeImage.TextureFrameName = string.Empty;
        mDetailInfoSpecialSkillNameImage.TextureFrameName = string.Empty;
        mDetailInfoSpecialSkillContentEditText.Text = string.Empty;
    }
}
