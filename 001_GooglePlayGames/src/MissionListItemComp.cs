/*
 * Binds one mission row of a list. Each OnRefreshData call receives a player mission and fills the
 * name, action point cost, enemy max level, type and limit styling, a progress display and an
 * asynchronously loaded pet image. mLoadAssetBundleName holds the file of the latest pet load, so
 * SetPetIcon applies only the load the item currently wants, since the item can be rebound before
 * an earlier load finishes. Clicking forwards the stored mission id to the list and to
 * GameUIEvent.OnAdventureSelect.
 */
using UnityEngine;
using Cyterix;

internal class MissionListItemComp : CyterixComponent
{
    private BaseUI mUI;

    private ListItem mListItem;

    private Button mMission_Button;

    private EditText mMissionName_Text;

    private EditText mActionPoint_Text;

    private Image mProgress_Image;

    private Image mProgressBg_Image;

    private Image mPetImage;
    private BaseUI mMissionInfoPanel;
    private EditText mLevel;
    /// <summary>
    /// The pet whose head texture SetPetIcon applies when its load finishes.
    /// </summary>
    private pet.row mPetRow;
    /// <summary>
    /// File name of the pending pet load, compared against the file each load callback reports.
    /// </summary>
    private string mLoadAssetBundleName = string.Empty;

    protected override void OnConstructor()
    {
        this.mUI = base.GetComponent<BaseUI>();
        this.mListItem = base.GetComponent<ListItem>();
        this.mMission_Button = (Button)mUI.GetChild("Mission_Button");
        this.mMissionName_Text = (EditText)mMission_Button.GetChild("MissionName_Text");
        this.mMissionInfoPanel = mMission_Button.GetChild("MissionInfo_Panel");
        this.mActionPoint_Text = (EditText)mMissionInfoPanel.GetChild("ActionPoint_Text");
        this.mProgressBg_Image = (Image)mMissionInfoPanel.GetChild("ProgressBg_Image");
        this.mProgress_Image = (Image)mMissionInfoPanel.GetChild("Progress_Image");
        this.mPetImage = (Image)mMission_Button.GetChild("Pet_Image");
        BaseUI missionLevelPanel = mMission_Button.GetChild("MissionLevel_Panel");
        this.mLevel = (EditText)missionLevelPanel.GetChild("Level_Text");

        mListItem.OnRefreshData = new ListItem.OnRefreshDataFunPtr(OnRefreshData);
        mMission_Button.OnMouseClick = new Button.OnButtonEventFunPtr(OnMissionButtonClick);

        // The outline colour is applied once at construction, not on each rebind.
        SetMissionNameTextColor();
    }

    /// <summary>
    /// 設定MissionName_Text Outline的顏色
    /// </summary>
    private void SetMissionNameTextColor()
    {
        // Unity's Renderer.material gives this renderer its own material instance, so the colour
        // change doesn't reach other users of the shared material.
        Renderer render = this.mMissionName_Text.GetComponentInChildren<Renderer>();
        if (render == null)
        {
            return;
        }

        Color c = this.mMissionName_Text.GetCustomProperty<Color>("OutlineColor");
        render.material.SetColor("_OutlineColor", c);
    }

    private enum ProgressType
    {
        base_star = 0,
        base_five_sided = 1,
        star = 0,
        o_five_sided = 1,
        g_five_sided = 2,
    }

    private void OnRefreshData(object userData)
    {
        if (userData != null)
        {
            player_mission.row missionPlayer = (player_mission.row)userData;
            mission.row mission = missionPlayer.MissionRow;
            // With no focus pet, the image is cleared instead of loaded.
            pet.row pet = mission.GetMonsterAtlas().GetFocusPet();
            if (pet != null)
            {
                this.mLoadAssetBundleName = NameConvention.GetPetFileName(pet.model_id);
                this.mPetRow = pet;
                // The load reports back through SetPetIcon, which checks the file against
                // mLoadAssetBundleName.
                InstanceService<PetService>.Instance.CreatePetImage(mPetImage, pet.model_id, false, SetPetIcon);
            }
            else
            {
                this.mPetImage.TextureName = string.Empty;
            }

            this.mMissionName_Text.Text = Singleton<TextService>.Instance.GetText(mission.text_id);
            this.mActionPoint_Text.Text = mission.action_point.ToString();
            // The mission type is used as an offset from AdListMissionTypeoption to pick the
            // button style.
            this.mMission_Button.PlayEffectAnimation(GuiState.AdListMissionTypeoption + (int)mission.mission_type);

            this.mLevel.Text = mission.GetEnemyData().MaxLevel.ToString(string.Empty);

            // The limit type likewise picks the info panel style, offset from AdListItemInfoClear.
            this.mMissionInfoPanel.PlayEffectAnimation(GuiState.AdListItemInfoClear + (int)mission.limit_type);
            if ((int)mission.limit_type == (int)MissionLimitType.Progress)
            {
                // progress is a "current/total" string. For "2/5", AdListItemNum9 + 5 plays on the
                // background and AdListItemNum9 + 2 on the fill. Without a slash, nothing plays.
                string[] limitProgress = mission.progress.Split('/');
                if (limitProgress.Length > 1)
                {
                    this.mProgressBg_Image.PlayEffectAnimation(GuiState.AdListItemNum9 + CyterixConvert.ToInt(limitProgress[1]));
                    this.mProgress_Image.PlayEffectAnimation(GuiState.AdListItemNum9 + CyterixConvert.ToInt(limitProgress[0]));
                }
            }
            else if (mission.limit_type == MissionLimitType.No_Limit)
            {
                int star = missionPlayer.star;
                // For unlimited missions, the background shows the maximum stars and the fill
                // shows the stars earned, both offset from AdListItemNum12.
                this.mProgressBg_Image.PlayEffectAnimation(GuiState.AdListItemNum12 + InstanceService<StageService>.Instance.MaxMissionStar);
                this.mProgress_Image.PlayEffectAnimation(GuiState.AdListItemNum12 + star);
            }
            else if (mission.limit_type == MissionLimitType.Every_Day_Limit)
            {
                int limitCount = mission.limit_count;
                int playCount = missionPlayer.clear_count;
                // Daily missions show the limit against clears so far, offset from AdListItemNum9.
                this.mProgressBg_Image.PlayEffectAnimation(GuiState.AdListItemNum9 + limitCount);
                this.mProgress_Image.PlayEffectAnimation(GuiState.AdListItemNum9 + playCount);
            }

            // The mission id is stored on the button so the click handler can pass it on.
            mMission_Button.CustomValue = mission.id;
        }
        else
        {
            // A null row clears the pending file, so a late pet load is ignored.
            this.mLoadAssetBundleName = string.Empty;
        }
    }

    private void SetPetIcon(Object res, Cyterix.ResourceGroupService.ResourceGroup group, string file)
    {
        // Loads for a file other than the latest request are ignored.
        if (this.mLoadAssetBundleName.Equals(file))
        {
            this.mPetImage.TextureName = NameConvention.GetPetHeadTextureName(this.mPetRow.model_id);
        }
    }

    private void OnMissionButtonClick(Button button)
    {
        // The list gets the mission id first, then any OnAdventureSelect listener.
        mListItem.ItemExecute(button.CustomValue);
        if (GameUIEvent.OnAdventureSelect != null)
        {
            GameUIEvent.OnAdventureSelect(button.CustomValue);
        }
    }
}
