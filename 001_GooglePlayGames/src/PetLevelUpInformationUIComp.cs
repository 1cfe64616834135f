/*
 * Previews a pet's level-up. SetPetData finds the child widgets on its first call, keeps the
 * PetData and writes the current level, experience and stat bonuses. UpdateUIInformation then
 * reads the training deltas from GetTrainElement and writes the resulting values into the
 * New_Value texts beside the current ones. It also plays an up, none or down animation on each
 * stat panel. UpdateUIInformation dereferences mPetData, so SetPetData must be called first.
 */
using UnityEngine;
using Cyterix;

public class PetLevelUpInformationUIComp : CyterixComponent
{
    private BaseUI mUI;
    private Image mPetHeadImage;
    private Image mStarImage;
    private EditText mPetNameEditText;
    private ProgressBar mExpProgressBar;

    private EditText mNeedExpEditText;
    private Image mGetExpValueImage;
    /// <summary>
    /// This is the full width of the gained-exp image, read when the widgets are found. Later
    /// widths are fractions of it, so it must be taken before any resize.
    /// </summary>
    private float mGetExpImageLength;

    private EditText mLevelEditText;
    private EditText mHpEditText;
    private EditText mAtkEditText;
    private EditText mDefEditText;
    private EditText mSpdEditText;
    private EditText mMatkEditText;

    private EditText mNewLevelEditText;
    private EditText mNewHpEditText;
    private EditText mNewAtkEditText;
    private EditText mNewDefEditText;
    private EditText mNewSpdEditText;
    private EditText mNewMatkEditText;

    private Panel mLvPanel;
    private Panel mHpPanel;
    private Panel mAtkPanel;
    private Panel mDefPanel;
    private Panel mSpdPanel;
    private Panel mMatkPanel;

    private PetData mPetData;

    public PetLevelUpInformationUIComp()
    {
    }

    protected override void OnInit()
    {

    }

    public void SetPetData(PetData petData)
    {
        // A null mUI doubles as the "widgets not found yet" flag, so binding happens only once
        // however often SetPetData is called.
        if (mUI == null)
        {
            InitUI();
        }

        mPetData = petData;

        SetUIInformation();
    }

    private void InitUI()
    {
        mUI = GetComponent<BaseUI>();

        Panel headPanel = mUI.GetChild("MonsterHead_Panel") as Panel;
        mPetHeadImage = headPanel.GetChild("MonsterHead_Image") as Image;
        mStarImage = headPanel.GetChild("Star_Image") as Image;
        mPetNameEditText = headPanel.GetChild("PetNameBoard_Panel/PetName_Text") as EditText;

        Panel dataPanel = mUI.GetChild("Data_Panel") as Panel;
        Panel expPanel = dataPanel.GetChild("Exp_Panel") as Panel;
        mNeedExpEditText = expPanel.GetChild("ExpNeedNum_EditText") as EditText;
        mExpProgressBar = expPanel.GetChild("Exp_ProgressBar") as ProgressBar;
        // The right-hand exp bar image is set to IsVerticalReverse once, at bind time.
        Image reverseExpImage = mExpProgressBar.GetChild("RightExpBar_Image") as Image;
        reverseExpImage.IsVerticalReverse = true;

        mLvPanel = dataPanel.GetChild("Level_Panel") as Panel;
        mHpPanel = dataPanel.GetChild("Hp_Panel") as Panel;
        mAtkPanel = dataPanel.GetChild("Atk_Panel") as Panel;
        mDefPanel = dataPanel.GetChild("Def_Panel") as Panel;
        mSpdPanel = dataPanel.GetChild("Spd_Panel") as Panel;
        mMatkPanel = dataPanel.GetChild("Matk_Panel") as Panel;

        // Every stat panel uses the same child names, so each panel has a current-value text and a
        // new-value text that are filled side by side.
        mLevelEditText = mLvPanel.GetChild("Value_EditText") as EditText;
        mHpEditText = mHpPanel.GetChild("Value_EditText") as EditText;
        mAtkEditText = mAtkPanel.GetChild("Value_EditText") as EditText;
        mDefEditText = mDefPanel.GetChild("Value_EditText") as EditText;
        mSpdEditText = mSpdPanel.GetChild("Value_EditText") as EditText;
        mMatkEditText = mMatkPanel.GetChild("Value_EditText") as EditText;

        mNewLevelEditText = mLvPanel.GetChild("New_Value_EditText") as EditText;
        mNewHpEditText = mHpPanel.GetChild("New_Value_EditText") as EditText;
        mNewAtkEditText = mAtkPanel.GetChild("New_Value_EditText") as EditText;
        mNewDefEditText = mDefPanel.GetChild("New_Value_EditText") as EditText;
        mNewSpdEditText = mSpdPanel.GetChild("New_Value_EditText") as EditText;
        mNewMatkEditText = mMatkPanel.GetChild("New_Value_EditText") as EditText;

        mGetExpValueImage = mExpProgressBar.GetChild("GetExpValue_Image") as Image;
        // This is read here, before UpdateUIInformation ever changes Size, so it holds the
        // untouched width.
        mGetExpImageLength = mGetExpValueImage.Size.x;
    }

    public void SetUIInformation()
    {
        // With a null pet nothing is rewritten, and the widgets keep whatever they showed before.
        if (mPetData != null)
        {
            InstanceService<PetService>.Instance.CreatePetImage(mPetHeadImage, mPetData.PetRow.model_id, true);

            // The star animation is offset from IMAGE_BONUS_STAR by star_level minus 1: star level
            // 1 plays the base state and 3 plays the base plus 2.
            mStarImage.PlayEffectAnimation(GuiState.IMAGE_BONUS_STAR + mPetData.PlayerPetRow.star_level - 1);
            mPetNameEditText.Text = Singleton<TextService>.Instance.GetText(mPetData.PetRow.text);

            //等级 
            int current_level = mPetData.PlayerPetRow.level;
            mLevelEditText.Text = current_level.ToString();
            // The float cast keeps the fraction; for example Exp 50 and MaxExp 200 gives 0.25.
            mExpProgressBar.Percent = mPetData.Exp / (float)mPetData.MaxExp;
            mNeedExpEditText.Text = (mPetData.MaxExp - mPetData.Exp).ToString();
			
			// The current column shows only the PlayerPetRow bonus values. UpdateUIInformation
			// adds its deltas to these same bonuses for the new column.
			mHpEditText.Text = mPetData.PlayerPetRow.hp_bonus.ToString();
            mAtkEditText.Text =mPetData.PlayerPetRow.atk_bonus.ToString();
            mDefEditText.Text = mPetData.PlayerPetRow.def_bonus.ToString();
            mSpdEditText.Text = mPetData.PlayerPetRow.spd_bonus.ToString();
            mMatkEditText.Text =mPetData.PlayerPetRow.matk_bonus.ToString();
        }
    }

    public void UpdateUIInformation()
    {
        // The returned lv, hp, atk and other fields are deltas, and each one is added to the
        // current value further down.
        PetElement elements = mPetData.GetTrainElement();

        // An lv delta of 0 means no level is gained, so the gained-exp image shows progress toward
        // the next level instead of a full bar.
        if (elements.lv == 0)
        {
            mLvPanel.PlayEffectAnimation(GuiState.IMAGE_NONE_BONUS);

            // 显示经验条
            if (elements.need_exp >= 0)
            {
                mNeedExpEditText.Text = elements.need_exp.ToString();
                // The width is the earned share of max_exp scaled to the full width. For example,
                // max_exp 200, need_exp 50 and a width of 120 give 150 / 200 * 120 = 90.
                float LengthExp = (elements.max_exp - (float)elements.need_exp) / elements.max_exp * mGetExpImageLength;
                Vector2 s = new Vector2(LengthExp, mGetExpValueImage.Size.y);
                mGetExpValueImage.Size = s;

                // The image is made visible here, in the lv 0 path; the level-gained path below
                // resizes it but does not touch its visibility.
                if (!mGetExpValueImage.IsVisible)
                {
                    mGetExpValueImage.IsVisible = true;
                }
            }
        }
        else
        {
            // When a level is gained the bar is drawn at full width and 0 exp is shown as still
            // needed.
            mNeedExpEditText.Text = "0";
            Vector2 s = new Vector2(mGetExpImageLength, mGetExpValueImage.Size.y);
            mGetExpValueImage.Size = s;
            mLvPanel.PlayEffectAnimation(GuiState.IMAGE_BONUS_UP);
        }

        mNewLevelEditText.Text = (mPetData.PlayerPetRow.level + elements.lv).ToString();
        mNewHpEditText.Text = (elements.hp + mPetData.PlayerPetRow.hp_bonus).ToString();
        mNewAtkEditText.Text = (elements.atk + mPetData.PlayerPetRow.atk_bonus).ToString();
        mNewDefEditText.Text = (elements.def + mPetData.PlayerPetRow.def_bonus).ToString();
        mNewSpdEditText.Text = (elements.spd + mPetData.PlayerPetRow.spd_bonus).ToString();
        mNewMatkEditText.Text = (elements.matk + mPetData.PlayerPetRow.matk_bonus).ToString();

        // The sign of each delta picks the animation: 0 plays none, a positive delta plays up and
        // a negative one plays down. The same pattern repeats for atk, def, spd and matk.
        if (elements.hp == 0)
        {
            mHpPanel.PlayEffectAnimation(GuiState.IMAGE_NONE_BONUS);
        }
        else if (elements.hp > 0)
        {
            mHpPanel.PlayEffectAnimation(GuiState.IMAGE_BONUS_UP);
        }
        else
        {
            mHpPanel.PlayEffectAnimation(GuiState.IMAGE_BONUS_DOWN);
        }

        if (elements.atk == 0)
        {
            mAtkPanel.PlayEffectAnimation(GuiState.IMAGE_NONE_BONUS);
        }
        else if (elements.atk > 0)
        {
            mAtkPanel.PlayEffectAnimation(GuiState.IMAGE_BONUS_UP);
        }
        else
        {
            mAtkPanel.PlayEffectAnimation(GuiState.IMAGE_BONUS_DOWN);
        }

        if (elements.def == 0)
        {
            mDefPanel.PlayEffectAnimation(GuiState.IMAGE_NONE_BONUS);
        }
        else if (elements.def > 0)
        {
            mDefPanel.PlayEffectAnimation(GuiState.IMAGE_BONUS_UP);
        }
        else
        {
            mDefPanel.PlayEffectAnimation(GuiState.IMAGE_BONUS_DOWN);
        }

        if (elements.spd == 0)
        {
            mSpdPanel.PlayEffectAnimation(GuiState.IMAGE_NONE_BONUS);
        }
        else if (elements.spd > 0)
        {
            mSpdPanel.PlayEffectAnimation(GuiState.IMAGE_BONUS_UP);
        }
        else
        {
            mSpdPanel.PlayEffectAnimation(GuiState.IMAGE_BONUS_DOWN);
        }

        if (elements.matk == 0)
        {
            mMatkPanel.PlayEffectAnimation(GuiState.IMAGE_NONE_BONUS);
        }
        else if (elements.matk > 0)
        {
            mMatkPanel.PlayEffectAnimation(GuiState.IMAGE_BONUS_UP);
        }
        else
        {
            mMatkPanel.PlayEffectAnimation(GuiState.IMAGE_BONUS_DOWN);
        }
    }
}
