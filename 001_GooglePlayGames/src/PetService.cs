/*
 * Loads the pet-related data tables once, when the service is constructed, and answers lookups
 * against them: grades, personalities, training food and reinforce levels. Derived values are
 * built on first request and cached in fields for later calls: the max pet level, the
 * changeable-personality list, the reinforce level maps and the per-stage experience totals. It
 * also starts asynchronous loads of pet textures and prefabs. A texture is first sought in a fixed
 * resource group and otherwise fetched from URL, and results reach the caller through callbacks
 * rather than return values.
 */
using UnityEngine;
using Cyterix;
using CyterixSTL;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;

/// <summary>
/// @brief: 寵物放到Table中，要與美術人員的資料匯出確認有無出入
/// </summary>
public class PetService : InstanceService<PetService>
{
    /// <summary>
    /// Table handles are fetched once in OnConstructor, and every lookup below reads through them,
    /// so construction must have run before any lookup.
    /// </summary>
    private TableService.Table mPetTable;
    private TableService.Table mPetCreateTable;
    private TableService.Table mPetLevelTable;
    private TableService.Table mAttitudeTable;
    private TableService.Table mAttitudeGradeTable;
    private TableService.Table mPersonalityTable;
    private TableService.Table mPetTrainTable;
    private TableService.Table mPetTrainFoodTable;
    private TableService.Table mReinforcePetRaceTable;
    private TableService.Table mGradeListTable;
    private TableService.Table mGradeTable;
    private TableService.Table mPersonalityGroupTable;
    /// <summary>
    /// Cache for GetCanChangePersonalityRows; null means it has not been built yet.
    /// </summary>
    private System.Collections.Generic.List<personality.row> mCanChangePersonalityRows = null;
    /// <summary>
    /// Cached result of GetPetMaxLevel. Zero means not yet computed, so if no row qualifies the
    /// table is scanned again on every call.
    /// </summary>
    private int mPetMaxLevel = 0;

    /// <summary>
    /// Cache for ReinforceLevelMap, keyed by reinforce type and then by level.
    /// </summary>
    private CyterixSTL.Dictionary<ReinforceType, CyterixSTL.Dictionary<int, reinforce_level.row>> mReinforceLevelMap = null;

    /// <summary>
    /// 取得 最大階數 //目前固定為3
    /// </summary>
    private int MaxStage = 3;
    /// <summary>
    /// Cache for ReinforceStageMaxLevelMap, keyed by reinforce type and then by stage, holding the
    /// highest-level row of each stage.
    /// </summary>
    private CyterixSTL.Dictionary<ReinforceType, CyterixSTL.Dictionary<int, reinforce_level.row>> mReinforceStageMaxLevelMap = null;
    /// <summary>
    /// Cache for GetTotalExpByStage, keyed by the reinforce type's integer value. Each array holds
    /// MaxStage running totals.
    /// </summary>
    private CyterixSTL.Dictionary<int, int[]> mTotalExpByStageMap = null;

    #region Override

    /// <summary>
    /// Resolves the listed table handles up front. The reinforce_level table is not held here; it
    /// is fetched when its maps are first built.
    /// </summary>
    protected override void OnConstructor()
    {
        mPetTable = TableService.Instance.GetTable(typeof(pet));
        mPetCreateTable = TableService.Instance.GetTable(typeof(pet_create));
        mPetLevelTable = TableService.Instance.GetTable(typeof(pet_level));
        mPetTrainTable = TableService.Instance.GetTable(typeof(pet_train));
        mPetTrainFoodTable = TableService.Instance.GetTable(typeof(pet_train_food));
        mAttitudeTable = TableService.Instance.GetTable(typeof(attitude));
        mAttitudeGradeTable = TableService.Instance.GetTable(typeof(attitude_grade));
        mPersonalityTable = TableService.Instance.GetTable(typeof(personality));
        mReinforcePetRaceTable = TableService.Instance.GetTable(typeof(reinforce_pet_race));
        mGradeListTable = TableService.Instance.GetTable(typeof(grade_list));
        mGradeTable = TableService.Instance.GetTable(typeof(grade));
        mPersonalityGroupTable = TableService.Instance.GetTable(typeof(personality_group));
    }

    #endregion

    #region Table Rows

    public pet.row GetPetTableRow(int pet_id)
    {
        return (pet.row)mPetTable.Find(pet_id);
    }

    public pet_create.row GetPetCreateTableRow(int pet_id)
    {
        return (pet_create.row)mPetCreateTable.Find(pet_id);
    }

    public pet_level.row GetPetLevelTableRow(int pet_level)
    {
        return (pet_level.row)mPetLevelTable.Find(pet_level);
    }

    public attitude.row GetAttitudeTableRow(int attitude_id)
    {
        return (attitude.row)mAttitudeTable.Find(attitude_id);
    }

    public attitude_grade.row GetAttitudeGradeTableRow(int attitude_grade_id)
    {
        return (attitude_grade.row)mAttitudeGradeTable.Find(attitude_grade_id);
    }

    public personality.row GetPersonalityTableRow(int personality_id)
    {
        return (personality.row)mPersonalityTable.Find(personality_id);
    }

    public grade_list.row GetGradeListTableRow(int grade_list_id)
    {
        return (grade_list.row)mGradeListTable.Find(grade_list_id);
    }

    /// <summary>
    /// Scans the rows in the stats type's category and returns the first whose grade matches, or
    /// null if the category has none.
    /// </summary>
    public grade.row GetGradeTableRow(StatsType statsType, GradeType gradeType)
    {
        var records = mGradeTable.GetCategory(statsType);
        for (int i = 0; i < records.Count; i++)
        {
            var record = (grade.row)records[i];
            if (record.grade == gradeType)
                return record;
        }

        return null;
    }

    /// <summary>
    /// The max level is the pet_level of a row whose need_exp is zero, and if several rows qualify
    /// the last one iterated wins. For example, with levels 1 to 50 where only level 50 needs 0
    /// exp, the result is 50.
    /// </summary>
    public int GetPetMaxLevel()
    {
        if (mPetMaxLevel == 0)
        {
            var rows = mPetLevelTable.GetAllTableRow();
            foreach (var it in rows)
            {
                pet_level.row row = (pet_level.row)it;

                if (row.need_exp == 0)
                    mPetMaxLevel = row.pet_level;
            }
        }

        return mPetMaxLevel;
    }

    #endregion

    /// <summary>
    /// Stores modelId on the image before the load starts. The callback can then tell whether the
    /// image has since been reused for another model, and only if it has not does it apply the
    /// final head or full-body texture name.
    /// </summary>
    public void CreatePetImage(Image petImage, int modelId, bool IsUseAllBody = false)
    {
        petImage.CustomValue = modelId;
        CreatePetImage(petImage, modelId, IsUseAllBody, (res, group, file) =>
        {
            if (petImage.CustomValue != modelId) return; // petImage 換了不做設定
            if (IsUseAllBody)
                petImage.TextureName = NameConvention.GetPetAllBodyTextureName(modelId);
            else
                petImage.TextureName = NameConvention.GetPetHeadTextureName(modelId);
        });
    }

    /// <summary>
    /// CreatePetImage
    /// </summary>
    /// <param name="petImage"></param>
    /// <param name="modelId"></param>
    /// <param name="isUseAllBody"></param>
    /// <param name="callback">callback返回的function參數中的file="pet_xxx文件路徑"</param>
    public void CreatePetImage(Image petImage, int modelId, bool isUseAllBody, ResourceGroupService.OnLoadResourceFromUrlFunPtr callback)
    {
        string assertbundleName = NameConvention.GetPetFileName(modelId); //pet_001.unity3d
        if (petImage != null)
            petImage.TextureName = isUseAllBody ? "mon_000" : "mon_000_head";  //需提供別的texture供載入預覽用，否則島圖中看到紅色錯誤貼圖X

        string petTextureName = isUseAllBody ? NameConvention.GetPetAllBodyTextureName(modelId) : NameConvention.GetPetHeadTextureName(modelId);

        // First looks for the texture in the FIXED_BG group. On a hit, the callback receives the
        // resource with group NONE; on a miss, the pet bundle is requested from URL and the
        // caller's callback is passed straight to that load.
        InstanceService<ResourceGroupService>.Instance.LoadResourceAsync(ResourceGroupService.ResourceGroup.FIXED_BG, petTextureName,
            (nweRes, newGroup, newFile) =>
            {
                if (nweRes != null) //在5個固定Group找到資源
                {
                    if (callback != null)
                    {
                        // The file name is replaced with the pet bundle name, so callers receive
                        // that name rather than the file from the texture lookup.
                        newFile = NameConvention.GetPetFileName(modelId);
                        callback(nweRes, ResourceGroupService.ResourceGroup.NONE, newFile);
                    }
                }
                else
                    Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(string.Empty, ResourceGroupService.ResourceGroup.NONE, assertbundleName, callback, assertbundleName);
            }, null, assertbundleName, true); // 在5個固定Group優先找資源
    }

    public delegate void OnLoadPetResourcesCompleteFunPtr(bool isSuccess);

    /// <summary>
    /// Reports true at once when the texture is already in FIXED_BG. Otherwise the callback runs
    /// first with false, and then again with true once the pet bundle arrives from URL, so a caller
    /// can be invoked twice.
    /// </summary>
    public void LoadPetResources(int modelId, string textureName, OnLoadPetResourcesCompleteFunPtr callback)
    {
        UnityEngine.Object resource = InstanceService<ResourceGroupService>.Instance.LoadResource(ResourceGroupService.ResourceGroup.FIXED_BG, textureName);
        if (resource != null)
        {
            if (callback != null) callback(true);
        }
        else
        {
            if (callback != null) callback(false);

            string bundleName = NameConvention.GetPetFileName(modelId); //pet_001.unity3d
            Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(AssetBundleType.PET, ResourceGroupService.ResourceGroup.NONE, bundleName,
                (res, group, file) =>
                {
                    if (callback != null) callback(true);
                });
        }
    }

    #region Pet3DModel

    public delegate void OnCreatePetCompleteFunPtr(GameObject petObj);

    public void CreatePetImage(int modelId, ResourceGroupService.OnLoadResourceFromUrlFunPtr callback)
    {
        // Passing a null image skips the placeholder texture; the callback still receives the
        // loaded resource.
        this.CreatePetImage(null, modelId, false, callback);
    }

    /// <summary>
    /// A boss pet uses b_model_id when it is positive and model_id otherwise. The evolution state
    /// passed on is zero.
    /// </summary>
    public void CreatePetModel(PetData petData, GameObject parentObj = null, OnCreatePetCompleteFunPtr callback = null)
    {
        var petElement = petData.PetRow.element;

        var modelId = petData.IsBoss && petData.PetRow.b_model_id > 0 ? petData.PetRow.b_model_id : petData.PetRow.model_id;

        CreatePetModel(petElement, modelId, 0, parentObj, callback);
    }

    /// <summary>
    /// The evo_state argument is not read. After the bundle loads, the prefab is looked up by group
    /// and file and instantiated, then started on its idle animation. The callback receives the new
    /// object, or null if the prefab was not found.
    /// </summary>
    public void CreatePetModel(Element element, int model_id, int evo_state, GameObject parentObj = null, OnCreatePetCompleteFunPtr callback = null)
    {
        string petFileName = NameConvention.GetPetFileName(model_id);
        Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl(string.Empty, ResourceGroupService.ResourceGroup.pet, petFileName,
            (res, group, file) =>
            {
                UnityEngine.Object prefab = InstanceService<ResourceGroupService>.Instance.LoadResource(group, file);//假設LastModifiedTime令資源已在檔案中，直接找回資源
                if (prefab != null)
                {
                    GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;   //產生pet分身
                    if (parentObj != null)
                    {
                        // The local transform is reset after parenting, so the model sits at the
                        // parent's origin with unit scale whatever the prefab's saved transform
                        // was.
                        go.transform.parent = parentObj.transform;
                        go.transform.localPosition = Vector3.zero;
                        go.transform.localRotation = Quaternion.identity;
                        go.transform.localScale = Vector3.one;
                    }

                    // An AnimationPlayer is added when the prefab lacks one, so the idle animation
                    // below can be started.
                    AnimationPlayer animationPlayer = go.GetComponent<AnimationPlayer>();
                    if (animationPlayer == null)
                        animationPlayer = go.AddComponent<AnimationPlayer>();

                    animationPlayer.PlayAnimation("idle_01",
                        1,  //水準player用
                        WrapMode.Default, 0);

                    if (callback != null)
                        callback(go);
                }
                else if (callback != null)
                    callback(null);
            });
    }

    #endregion

    public pet_train.row GetPetTrainRow(int id)
    {
        return (pet_train.row)mPetTrainTable.Find(id);
    }

    public pet_train.row GetPetTrainRow(PetData petData)
    {
        return GetPetTrainRow(petData.PetRow.pet_train_id);
    }

    public pet_train_food.row GetPetTrainFoodRow(int id)
    {
        return (pet_train_food.row)mPetTrainFoodTable.Find(id);
    }

    /// <summary>
    /// Returns null when the pet has no training row. Otherwise the food row chosen depends on the
    /// pet's star level.
    /// </summary>
    public pet_train_food.row GetPetTrainFoodRow(PetData petData)
    {
        var petTrainRow = GetPetTrainRow(petData);
        //這個寵物不能餵食
        if (petTrainRow == null)
            return null;

        //獲取到食用這個寵物的食物Table
        return GetPetTrainFoodRow(petTrainRow.GetTrainFoodId(petData.StarLevel));
    }

    public personality.row GetPersonalityRow(int personalityId)
    {
        return (personality.row)mPersonalityTable.Find(personalityId);
    }

    public IEnumerable<TableService.TableRow> GetPersonalityRows()
    {
        return mPersonalityTable.GetCollection();
    }

    /// <summary>
    /// Built on the first call and reused afterwards, leaving out rows whose include_rule is none.
    /// The same list instance is returned every time, so a caller that modifies it changes the
    /// cache.
    /// </summary>
    public System.Collections.Generic.List<personality.row> GetCanChangePersonalityRows()
    {
        if (mCanChangePersonalityRows == null)
        {
            mCanChangePersonalityRows = new System.Collections.Generic.List<personality.row>();
            var rows = mPersonalityTable.GetAllTableRow();

            foreach (var it in rows)
            {
                personality.row row = (personality.row)it;

                if (row.include_rule != personality.row.IncludeRule.none)
                    mCanChangePersonalityRows.Add(row);
            }
        }

        return mCanChangePersonalityRows;
    }

    /// <summary>
    /// A positive id drawn from the parameter row's id list is used as is. Otherwise a weighted
    /// draw is made over the pet's personality group.
    /// </summary>
    public int RandomPersonalityId(pet.row pet_row, npc_pet_param.row param_row = null)
    {
        int[] personalityIds = param_row != null && false == string.IsNullOrEmpty(param_row.personality_id) ? param_row.PersonalityIds : null;

        int personalityId = 0;

        if (personalityIds != null)
        {
            personalityId = (int)CyterixUtils.Random(personalityIds);

            if (personalityId <= 0)
                CyterixDebug.Log(CyterixDebug.Type.HREF_OLD_WARNING, CyterixDebug.Level.Assert, "RandomPersonalityId  id = 0 !!  pet id = " + pet_row.id + " , in param_row id = " + param_row.id + " ,personality_id = \"" + param_row.personality_id + "\"");
        }

        // Weighted draw example: probabilities 10, 30 and 60 give a total of 100. A roll of 35
        // passes the running sum 10 and stops at 40, picking the second entry.
        if (personalityId <= 0)
        {
            int totalProb = 0;
            var groups = mPersonalityGroupTable.GetCategory(pet_row.personality_group_id);

            int count = groups.Count;
            // A group with a single entry returns its personality without rolling.
            if (count == 1)
                return ((personality_group.row)groups[0]).personality_id;

            for (int i = 0; i < count; i++)
                totalProb += ((personality_group.row)groups[i]).probability;

            // The roll starts at 1, and the scan returns the first row whose running sum is at
            // least the roll.
            int random = CyterixUtils.Random(1, totalProb);

            totalProb = 0;
            for (int i = 0; i < count; i++)
            {
                personality_group.row row = (personality_group.row)groups[i];
                totalProb += row.probability;

                if (random <= totalProb)
                    return row.personality_id;
            }
        }
        // Reached with the id drawn from the parameter row, or when no running sum in the group
        // scan reached the roll.
        return personalityId;
    }

    /// <summary>
    /// The grade's integer value is the table key, and zero is returned when no row exists for it.
    /// </summary>
    public int GetDefaultAttitudeIdByGrade(GradeType grade)
    {
        var row = (attitude_grade.row)mAttitudeGradeTable.Find((int)grade);
        if (row != null)
            return row.start_attitude_id;

        return 0;
    }

    //參數放種族表的洗點花費
    public reinforce_pet_race.row GetReinforcePetRaceRowByRace(Race race)
    {
        // 依型態決定要花費
        var rows = mReinforcePetRaceTable.GetAllTableRow();
        // Linear scan that returns the first row whose race matches, or null if none does.
        foreach (var it in rows)
        {
            reinforce_pet_race.row row = (reinforce_pet_race.row)it;
            if (row.race == race)
            {
                return row;
            }
        }
        return null;
    }

    //參數放種族表的洗點花費
    public reinforce_pet_race.row GetReinforcePetRaceRowByType(ReinforceType type)
    {
        // 依型態決定要花費
        var rows = mReinforcePetRaceTable.GetAllTableRow();
        // Linear scan that returns the first row whose reinforce type matches, or null if none
        // does.
        foreach (var it in rows)
        {
            reinforce_pet_race.row row = (reinforce_pet_race.row)it;
            if (row.type == type)
            {
                return row;
            }
        }
        return null;
    }

    //re洗點取得到的officer_exp
    public int GetReinforceExp(ReinforceType type, Race race, GradeType grade)
    {
        //參數放種族表的,返還給官銜0點,依官銜?種族返還不同點數
        int reinforceExp = 0;
        // Experience comes from the race's row in two cases: that row is an all-type reset, or the
        // row found for the requested type is that same row. Otherwise it stays zero. Both
        // branches read the same value, so the second matters only when the first did not apply.
        reinforce_pet_race.row raceRow = this.GetReinforcePetRaceRowByRace(race);
        if (raceRow.type == ReinforceType.all)  //如果是全能力洗  ,,,,,,不管參數帶入什麼當前種族是以種族重置能力的
            reinforceExp = raceRow.GetExp(grade);

        reinforce_pet_race.row typeRow = this.GetReinforcePetRaceRowByType(type);

        if (raceRow.Equals(typeRow))  //當重置類行中有在重置at,,,,,,@種族?類型返還有效
            reinforceExp = raceRow.GetExp(grade);
        return reinforceExp;
    }

    #region Get Reinforce Level Info

    /// <summary>
    /// Built once from the reinforce_level table, keyed by type and then level. When a type has
    /// duplicate levels, the first row seen is kept.
    /// </summary>
    public CyterixSTL.Dictionary<ReinforceType, CyterixSTL.Dictionary<int, reinforce_level.row>> ReinforceLevelMap
    {
        get
        {
            if (mReinforceLevelMap == null)
            {
                mReinforceLevelMap = new CyterixSTL.Dictionary<ReinforceType, CyterixSTL.Dictionary<int, reinforce_level.row>>();
                TableService.Table table = TableService.Instance.GetTable(typeof(reinforce_level));
                var rows = table.GetAllTableRow();
                foreach (reinforce_level.row row in rows)
                {
                    if (!mReinforceLevelMap.ContainsKey(row.type))
                    {
                        var subMap = new CyterixSTL.Dictionary<int, reinforce_level.row>();
                        subMap.Add(row.level, row);
                        mReinforceLevelMap.Add(row.type, subMap);
                    }
                    else
                    {
                        var subMap = mReinforceLevelMap[row.type];
                        if (!subMap.ContainsKey(row.level))
                            subMap.Add(row.level, row);
                    }
                }
            }
            return mReinforceLevelMap;
        }
    }

    /// <summary>
    /// For each type and stage, keeps the row with the highest level, marking the last level of
    /// that stage. When two rows share a level, the earlier one stays.
    /// </summary>
    public CyterixSTL.Dictionary<ReinforceType, CyterixSTL.Dictionary<int, reinforce_level.row>> ReinforceStageMaxLevelMap
    {
        get
        {
            if (mReinforceStageMaxLevelMap == null)
            {
                mReinforceStageMaxLevelMap = new CyterixSTL.Dictionary<ReinforceType, CyterixSTL.Dictionary<int, reinforce_level.row>>();
                TableService.Table table = TableService.Instance.GetTable(typeof(reinforce_level));
                var rows = table.GetAllTableRow();
                foreach (var it in rows)
                {
                    var row = (reinforce_level.row)it;
                    if (!mReinforceStageMaxLevelMap.ContainsKey(row.type))
                    {
                        var subMap = new CyterixSTL.Dictionary<int, reinforce_level.row>();
                        subMap.Add(row.stage, row);
                        mReinforceStageMaxLevelMap.Add(row.type, subMap);
                    }
                    else
                    {
                        var subMap = mReinforceStageMaxLevelMap[row.type];
                        if (!subMap.ContainsKey(row.stage) || subMap[row.stage].level < row.level)
                            subMap[row.stage] = row;
                    }
                }
            }
            return mReinforceStageMaxLevelMap;
        }
    }

    public reinforce_level.row GetReinforceLevelRow(ReinforceType type, int level)
    {
        if (ReinforceLevelMap.ContainsKey(type) && ReinforceLevelMap[type].ContainsKey(level))
        {
            return ReinforceLevelMap[type][level];
        }
        return null;
    }

    /// <summary>
    /// True only when the given row id is the top-level row recorded for that type and stage.
    /// </summary>
    public bool IsMaxLevel(ReinforceType type, int stage, int reinforce_level_id)
    {
        CyterixSTL.Dictionary<int, reinforce_level.row> tmp;
        reinforce_level.row row;
        if (ReinforceStageMaxLevelMap.TryGetValue(type, out tmp) && tmp.TryGetValue(stage, out row) && reinforce_level_id == row.id)
            return true;
        return false;
    }

    /// <summary>
    /// Returns zero when the type or the stage has no entries.
    /// </summary>
    public int GetMaxLevelByStage(ReinforceType type, int stage)
    {
        CyterixSTL.Dictionary<int, reinforce_level.row> tmp;
        reinforce_level.row row;
        if (ReinforceStageMaxLevelMap.TryGetValue(type, out tmp) && tmp.TryGetValue(stage, out row))
            return row.level;
        return 0;
    }

    /// <summary>
    /// Sums need_exp per stage, with stage 1 at index 0, and skips stages outside 1 to MaxStage.
    /// The sums then become running totals: per-stage sums 100, 200 and 300 turn into 100, 300 and
    /// 600. Results are cached per type, and a type with no rows caches all zeros.
    /// </summary>
    public int[] GetTotalExpByStage(ReinforceType type)
    {
        if (mTotalExpByStageMap == null)
            mTotalExpByStageMap = new CyterixSTL.Dictionary<int, int[]>();

        int[] result;
        if (!mTotalExpByStageMap.TryGetValue((int)type, out result))
        {
            result = new int[MaxStage];
            CyterixSTL.Dictionary<int, reinforce_level.row> tmp;
            if (ReinforceLevelMap.TryGetValue(type, out tmp))
            {
                foreach (var level in tmp.Values)
                {
                    if (level != null)
                    {
                        int index = level.stage - 1;
                        if (index < 0 || index >= MaxStage)
                            continue;
                        result[index] += level.need_exp;
                    }
                }
                for (int i = 1; i < MaxStage; i++)
                    result[i] += result[i - 1];
            }
            mTotalExpByStageMap.Add((int)type, result);
        }
        return result;
    }

    /// <summary>
    /// Adds the need_exp of every row at or below the given level. For example, levels 1 to 3
    /// needing 10, 20 and 30 give 60 at level 3. An unknown type gives zero.
    /// </summary>
    public int GetTotalExpAtLevel(ReinforceType type, int level)
    {
        int exp_total = 0;

        CyterixSTL.Dictionary<int, reinforce_level.row> rows;
        if (ReinforceLevelMap.TryGetValue(type, out rows))
        {
            foreach (var row in rows.Values)
            {
                if (row == null || row.level > level) continue;
                exp_total += row.need_exp;
            }
        }

        return exp_total;
    }

    #endregion
}
