/*
 * Fills one row of the elite mission list from a player_mission.row and reports that row's mission
 * id when its button is clicked. OnConstructor finds the child widgets and registers OnRefreshData
 * as the ListItem refresh callback and OnListItemClick as the button's click handler.
 * OnRefreshData shows the mission's unlock state, action point cost, star progress, and the level,
 * image and name of its last boss. The boss image loads asynchronously. SetPetIcon applies the
 * full-body texture only when the finished file matches the bundle name stored by the most recent
 * refresh.
 */
using UnityEngine;
using Cyterix;

/// <summary>
/// 任務列表項目物件
/// </summary>
class EliteMissionListItemComp : CyterixComponent
{
    /// <summary>
    /// 列表項目物件
    /// </summary>
    ListItem mListItem;
    /// <summary>
    /// 任務Id
    /// </summary>
    int mMissionId;
    /// <summary>
    /// 怪物圖片
    /// </summary>
    Image mMonsterImage;
    /// <summary>
    /// 怪物名稱
    /// </summary>
    EditText mMonsterName;
    /// <summary>
    /// 等級
    /// </summary>
    EditText mLevel;
    /// <summary>
    /// 行動力
    /// </summary>
    EditText mActionPoint;
    /// <summary>
    /// 解鎖狀態
    /// </summary>
    BaseUI mStatusImage;
    /// <summary>
    /// 星星底圖
    /// </summary>
    BaseUI mProgressBackground;
    /// <summary>
    /// 星星進度
    /// </summary>
    BaseUI mProgress;
    /// <summary>
    /// 怪物資訊
    /// </summary>
    pet.row petRow;
    /// <summary>
    /// 怪物圖片載入中的AssetBundle
    /// </summary>
    string mLoadAssetBundleName = string.Empty;

    protected override void OnConstructor()
    {
        var ui = GetComponent<BaseUI>();
        mMonsterImage = (Image)ui.GetChild("Monster_Image");
        mMonsterName = (EditText)ui.GetChild("MonsterName_Text");
        mStatusImage = ui.GetChild("Status_Image");
        var sub_panel_01 = ui.GetChild("MissionLevel_Panel");
        mLevel = (EditText)sub_panel_01.GetChild("Level_Text");
        sub_panel_01 = ui.GetChild("ActionPoint_Panel");
        mActionPoint = (EditText)sub_panel_01.GetChild("ActionPoint_Text");

        mProgressBackground = ui.GetChild("ProgressBackground_Image");
        mProgress = ui.GetChild("Progress_Image");
        // The background shows the maximum star count as an integer offset from EliteMissionsStar.
        // For example, a MaxMissionStar of 3 selects the state three values past
        // EliteMissionsStar.
        mProgressBackground.PlayEffectAnimation((GuiState)((int)GuiState.EliteMissionsStar + InstanceService<StageService>.Instance.MaxMissionStar));
        // Progress starts at the base star state with no offset, and OnRefreshData replaces it
        // with the mission's real star count.
        mProgress.PlayEffectAnimation(GuiState.EliteMissionsStar);

        mListItem = GetComponent<ListItem>();
        mListItem.OnRefreshData = OnRefreshData;

        var button = GetComponent<Button>();
        button.OnMouseClick = OnListItemClick;
    }

    /// <summary>
    /// 刷新顯示資料
    /// </summary>
    /// <param name="userData"></param>
    void OnRefreshData(System.Object userData)
    {
        // Both fields are reset before the null check, so a row refreshed with null keeps no id or
        // bundle name from its earlier data.
        mMissionId = 0;
        mLoadAssetBundleName = string.Empty;
        if (userData == null)
            return;
        // userData must be a player_mission.row. Any other type throws an invalid cast exception
        // here.
        var mission_info = (player_mission.row)userData;
        mission.row current_mission = mission_info.MissionRow;
        mMissionId = current_mission.id;

        // The status image is shown only when the mission has never been cleared, meaning both
        // clear_count and clear_date are 0.
        mStatusImage.IsVisible = mission_info.clear_count == 0 && mission_info.clear_date == 0;
        mActionPoint.Text = current_mission.action_point.ToString(string.Empty);
        // The star state is an offset from MissionStar. A mission with 2 stars selects the state
        // two values past MissionStar.
        mProgress.PlayEffectAnimation((GuiState)((int)GuiState.MissionStar + mission_info.star));

        // The row's displayed level is the level of the mission's last boss, not a level stored on
        // the mission itself.
        mLevel.Text = current_mission.GetEnemyData().LastBoss.level.ToString(string.Empty);

        MissionEnemyData.EnemyInfo mission_boss_info = current_mission.GetEnemyData().LastBoss;
        petRow = InstanceService<PetService>.Instance.GetPetTableRow(mission_boss_info.petId);
        // The expected file name is stored before the load starts, so SetPetIcon can recognise
        // which completion belongs to the current data.
        mLoadAssetBundleName = NameConvention.GetPetFileName(petRow.model_id);
        // The loading state stays in place until the matching image arrives.
        mMonsterImage.PlayEffectAnimation(GuiState.MissionPetIcon);
        InstanceService<PetService>.Instance.CreatePetImage(mMonsterImage, petRow.model_id, true, SetPetIcon);
        mMonsterName.Text = petRow != null ? Singleton<TextService>.Instance.GetText(petRow.text) : string.Empty;
    }

    /// <summary>
    /// 設定怪物圖片
    /// </summary>
    /// <param name="res"></param>
    /// <param name="group"></param>
    /// <param name="file"></param>
    void SetPetIcon(Object res, ResourceGroupService.ResourceGroup group, string file)
    {
        // List rows are reused, so a load started for earlier data can finish after a new refresh.
        // Such a load is ignored because its file differs from the stored name.
        if (mLoadAssetBundleName.Equals(file))
        {
            // The state one past MissionPetIcon marks the image as loaded.
            mMonsterImage.PlayEffectAnimation(GuiState.MissionPetIcon + 1);
            mMonsterImage.TextureName = NameConvention.GetPetAllBodyTextureName(petRow.model_id);
        }
    }

    /// <summary>
    /// 選擇任務列表項目
    /// </summary>
    /// <param name="button"></param>
    void OnListItemClick(Button button)
    {
        // The row passes only its mission id. The selection screen casts this value back to int,
        // so it must stay an int.
        mListItem.ItemExecute(mMissionId);
    }
}
