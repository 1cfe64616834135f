/*
 * Turns game data (elements, model ids, skills, items, buffs, sounds, UI scenes) into the
 * resource, sprite, sound and layout names used to load assets, and into localized display strings
 * built from TextService templates. Most methods are pure string formatting; the ones that
 * describe skills, rewards, item affects and buffs first read rows from SkillService, PetService
 * or RewardService and then pick a name or template from what they find.
 * GetItemAffectIntroAndValue calls GetItemAffectValue, which calls GetAffectName,
 * GetItemAffectElementName or GetItemAffectBuffName for each affect, and the buff limit text found
 * deep in that chain is passed back out to choose how the outer template is filled.
 * StaticTextConfig keeps a small set of built-in six-language messages that are read by the
 * current language index without going through TextService.
 */
using System;
using Cyterix;

/// <summary>
/// Stateless static helpers; nothing is cached, so every call re-reads the services it uses.
/// </summary>
public class NameConvention
{
    /// <summary>
    /// The description is the prefix written in front of a resource name; model has an empty
    /// description, so model names get no prefix at all.
    /// </summary>
    public enum ObjectResourceType
    {
        [CyterixConvert.Description("")]
        model = 0,
        [CyterixConvert.Description("p")]
        prefab,
        [CyterixConvert.Description("t")]
        texture,
        [CyterixConvert.Description("i")]
        icon,
    }
    
    /// <summary>
    /// The description is the object-type letter that follows the resource prefix in
    /// GetObjectResourceName.
    /// </summary>
    public enum ObjectType
    {
        [CyterixConvert.Description("n")]
        npc = 0,
        [CyterixConvert.Description("s")]
        scene,
        [CyterixConvert.Description("w")]
        weapon,
    }

    /// <summary>
    /// Joins up to five parts with "_": the resource prefix (skipped when its description is
    /// empty), the object letter, specName, modelId when non-empty, and textureId only for texture
    /// and icon types. Example: texture, npc, "abc", "01", "02" gives "t_n_abc_01_02"; the same
    /// call with model gives "n_abc_01", because model has no prefix and drops the texture id.
    /// </summary>
    public static string GetObjectResourceName(ObjectResourceType rType, ObjectType oType, string specName, string modelId, string textureId)
    {
        string retName = string.Empty;
        if (CyterixConvert.GetDescription(rType) != string.Empty)
            retName = CyterixConvert.GetDescription(rType) + "_";

        retName = retName + CyterixConvert.GetDescription(oType) + "_" + specName;

        if (modelId != string.Empty)
            retName = retName + "_" + modelId;
        // Model and prefab names never carry a texture id, even when one is passed.
        if (textureId != string.Empty && rType != ObjectResourceType.model && rType != ObjectResourceType.prefab)
            retName = retName + "_" + textureId;

        return retName;
    }

    /// <summary>
    /// The enum member is only a key; the description holds the actual prefab name that is
    /// returned.
    /// </summary>
    public enum FxPrefabSpecName
    {
        [CyterixConvert.Description("p_fx_click")]
        character_move = 0,
        [CyterixConvert.Description("p_fx_translight")]
        character_appear = 1,
    }
    
    /// <summary>
    /// Returns the description attached to the member, for example character_appear gives
    /// "p_fx_translight".
    /// </summary>
    public static string GetFxPrefabName(FxPrefabSpecName specName)
    {
        return CyterixConvert.GetDescription(specName);
    }

    /// <summary>
    /// Each description repeats the member name, so renaming a member without changing its
    /// attribute leaves the returned sound name unchanged.
    /// </summary>
    public enum AudioType
    {
        [CyterixConvert.Description("fightui_buff_get")]
        fightui_buff_get = 0,
        [CyterixConvert.Description("fightui_debuff_get")]
        fightui_debuff_get,

        [CyterixConvert.Description("fightui_buff_expend")]
        fightui_buff_expend,
        [CyterixConvert.Description("fightui_debuff_expend")]
        fightui_debuff_expend,
        [CyterixConvert.Description("fightui_card_get")]
        fightui_card_get,
        [CyterixConvert.Description("fightui_energy_get")]
        fightui_energy_get,
        [CyterixConvert.Description("fightui_card_cancel")]
        fightui_card_cancel,

    }
    
    public static string GetAudioPrefabName(AudioType specName)
    {
        return CyterixConvert.GetDescription(specName);
    }

    /// <summary>
    /// The element letter comes from GetElementChar, the model id is padded to three digits, and
    /// the evolution state is turned into a letter counted from 'a'. Example: Fire, 7, 1 gives
    /// "icon_f007b".
    /// </summary>
    public static string GetPetIconName(Element element, int model_id, int evo_state)
    {
        return string.Format("icon_{0}{1:000}{2}", GetElementChar(element), model_id, Convert.ToChar('a' + evo_state));
    }

    /// <summary>
    /// Same pattern as the icon name with a "pose_" prefix; evolution state 0 gives the letter 'a'.
    /// </summary>
    public static string GetPetPoseTextureName(Element element, int model_id, int evo_state)
    {
        return string.Format("pose_{0}{1:000}{2}", GetElementChar(element), model_id, Convert.ToChar('a' + evo_state));
    }

    public static string GetCommonIconTextureName(string iconName)
    {
        return string.Format("i_{0}", iconName);
    }

    /// <summary>
    /// Frame names are the texture name plus ".png"; typeName comes first, so "card", Water, 12, 0
    /// gives "card_i012a.png".
    /// </summary>
    public static string GetPetTextureFrameName(string typeName, Element element, int model_id, int evo_state)
    {
        return string.Format("{0}_{1}{2:000}{3}.png", typeName, GetElementChar(element), model_id, Convert.ToChar('a' + evo_state));
    }

    /// <summary>
    /// Same as GetPetTextureFrameName without the ".png" suffix, used where a texture rather than
    /// an atlas frame is loaded.
    /// </summary>
    public static string GetPetTextureName(string typeName, Element element, int model_id, int evo_state)
    {
        return string.Format("{0}_{1}{2:000}{3}", typeName, GetElementChar(element), model_id, Convert.ToChar('a' + evo_state));
    } 

    /// <summary>
    /// Scene id is padded to three digits, for example 5 gives "bg_g005".
    /// </summary>
    public static string GetTameSceneTextureName(int scene_id)
    {
        return string.Format("bg_g{0:000}", scene_id);
    }

    /// <summary>
    /// Self and enemy locations share one dummy name, so the side is not encoded in the name.
    /// </summary>
    public static string GetDummyObjectName(DummyLocation dummylocation)
    {
        string name = string.Empty;

        // Any location not listed, like World, falls back to "fx_w_000".
        switch (dummylocation)
        {
            case DummyLocation.Self_top:
            case DummyLocation.Enemy_top:
                name = "fx_s_t";
                break;

            case DummyLocation.Self_body:
            case DummyLocation.Enemy_body:
                name = "fx_s_m";
                break;
            case DummyLocation.Self_front:
            case DummyLocation.Enemy_front:
                name = "fx_s_m";
                break;

            case DummyLocation.Self_bottom:
            case DummyLocation.Enemy_bottom:
                name = "fx_s_d";
                break;

            case DummyLocation.World: 
                name = "fx_w_000";
                break;
            case DummyLocation.Camera_front: 
                name = "camera_fx";
                break;
            case DummyLocation.Enemy_team:
            case DummyLocation.Self_team:
                name = "TeamFx";
                break;
            case DummyLocation.Camera_front_body:
                name = "fx_camera_f_body";
                break;
            default:
                name = "fx_w_000";
                break;
        }

        return name;
    }

    /// <summary>
    /// The race enum's numeric value is padded to two digits, for example 3 gives "race_03.png".
    /// </summary>
    public static string GetPetRaceTextureFreamName(Race race)
    {
        return string.Format("race_{0:D2}.png", (int)race);
    }

    #region 物品圖檔名轉換

    /// <summary>
    /// Item ids are padded to at least three digits; 12 gives "i_012.png".
    /// </summary>
    public static string GetItemTextureName(int item_id)
    {
        return string.Format("i_{0:000}.png", item_id);
    }

    /// <summary>
    /// The item type name is lower-cased, so type equip with id 5 gives "i_equip_005".
    /// </summary>
    public static string GetItemTypeTextureName(ItemType item_type, int item_id)
    {
        return string.Format("i_{0}_{1:000}", item_type.ToString().ToLower(), item_id);

    }

    /// <summary>
    /// Equipment uses four-digit padding instead of three, so id 12 gives "i_equip_0012".
    /// </summary>
    public static string GetEquipItemTextureName(int item_id)
    {
        return string.Format("i_{0}_{1:0000}", ItemType.equip.ToString().ToLower(), item_id);
    }

    /// <summary>
    /// The pedestal index is always 1, so Water gives "p_scene_pedestal_i001".
    /// </summary>
    public static string GetPedestalFileName(Element element)
    {
        return "p_scene_pedestal_" + GetElementChar(element) + string.Format("{0:000}", 1);
    }

    #endregion

    /// <summary>
    /// Maps each listed element to its one-letter code; any other value, such as None, returns an
    /// empty string, and names built from it simply lose that letter.
    /// </summary>
    static string GetElementChar(Element element)
    {
        string c = string.Empty;
        switch (element)
        {
            case Element.Wood:
                c = "t";
                break;
            case Element.Fire:
                c = "f";
                break;
            case Element.Water:
                c = "i";
                break;
            case Element.Earth:
                c = "e";
                break;
            case Element.Lightning:
                c = "l";
                break;
            case Element.Dark:
                c = "d";
                break;
        }

        return c;
    }

    #region MaxSkill 配置檔名轉換
    
    /// <summary>
    /// Chooses the ultra-skill layout in order: a normal attack with atk_base 0 gets Debuff; a
    /// magic attack with element None gets Debuff when atk_base is above 0, otherwise Buff; any
    /// remaining normal attack gets Normal; everything else gets "UltraSkill_Magic_" plus the
    /// element name, for example "UltraSkill_Magic_Fire".
    /// </summary>
    public static string GetMaxSkillLayoutName(skill.row skillRow)
    {
        // A skill that is not an ultra skill is logged as an error and still gets the Normal
        // layout, so callers always receive a usable name.
        if (skillRow.type != skill.SkillType.ultra)
        {
            CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Error, "NameConvention : GetMaxSkillLayoutName =>  Skill is not a Ultra Skill !!!!", null, true, false);
            return "UltraSkill_Normal";
        }

        // 物種攻擊，無傷害 為 Debuff
        if (skillRow.atk_type == skill.SkillATKType.normal && skillRow.atk_base == 0)
            return "UltraSkill_Debuff";
        // 物種不克制 、魔攻 為 Buff or Debuff
        if (skillRow.atk_type == skill.SkillATKType.magic && skillRow.element == Element.None)
            return (skillRow.atk_base > 0)
                     ? "UltraSkill_Debuff"
                     : "UltraSkill_Buff";

        // 其他的 看是物功還是魔攻
        return (skillRow.atk_type == skill.SkillATKType.normal)
                    ? "UltraSkill_Normal"
                    : "UltraSkill_Magic_" + skillRow.element.ToString();        
    }
    #endregion

    #region Pet ConfigName 轉換

    /// <summary>
    /// The element argument is ignored; the whole-body texture name depends only on the model id.
    /// </summary>
    public static string GetPetAllBodyTextureName(Element element, int model_id)
    {
        return GetPetAllBodyTextureName(model_id);
    }

    /// <summary>
    /// Model id padded to three digits, for example 42 gives "mon_042".
    /// </summary>
    public static string GetPetAllBodyTextureName(int model_id)
    {
        return string.Format("mon_{0:000}", model_id);
    }

    /// <summary>
    /// Same number as the body texture with a "_head" suffix, for example "mon_042_head".
    /// </summary>
    public static string GetPetHeadTextureName(int model_id)
    {
        return string.Format("mon_{0:000}_head", model_id);
    }

    /// <summary>
    /// Pet prefab name, for example 42 gives "p_mon_042".
    /// </summary>
    public static string GetPetFileName(int model_id)
    {
        return string.Format("p_mon_{0:000}", model_id);
    }
    #endregion

    #region Reward Effect

    /// <summary>
    /// Pets get a gacha effect chosen by their grade; all other reward types get a treasure effect
    /// chosen by rarity.
    /// </summary>
    public static string GetPetRewardFxName(RewardInfo info)
    {
        if (info.type == ItemType.pet)
        {
            // The pet table is searched by ref_id; when no row exists the method falls through and
            // returns an empty string.
            pet.row r = InstanceService<PetService>.Instance.GetPetTableRow(info.ref_id);
            if (r != null)
            { 
                // The grade enum name is lower-cased and appended directly to the effect prefix.
                return  "p_e_gashapon_" + r._grade.ToString().ToLower();
            }
        }
        else
        {
            var item = InstanceService<RewardService>.Instance.GetRewardInfo(info.type, info.ref_id);
            // Only Rare.S gets the "h" effect; every other rarity gets "l".
            return "p_e_treasure_" + ((item.Rarity == Rare.S) ? "h" : "l");
        }

        return "";
    }
    #endregion

    #region CoopSkill

    /// <summary>
    /// Physical maps to 01, Magic to 02, and any other coop type to 03.
    /// </summary>
    public static string GetPetSkillTextureFrameName(CoopSkillType type)
    {
        return (((type == CoopSkillType.Physical) ? "linkskill_01" : (type == CoopSkillType.Magic) ? "linkskill_02" : "linkskill_03") + ".png");
    }
    #endregion

    #region PetTeam
    /// <summary>
    /// Builds the scene object name of a team button, for example 2 gives "Team2_Button".
    /// </summary>
    public static string GetTeamListButtonName(int buttonID)
    {
        return string.Format("Team{0}_Button", buttonID);
    }
    #endregion

    #region PetSort
    /// <summary>
    /// Builds the scene object name of a sort button, for example 3 gives "Sort3_Button".
    /// </summary>
    public static string GetSortButtonName(int buttonID)
    {
        return string.Format("Sort{0}_Button", buttonID);
    }
    #endregion

    #region 1000 - 9999 Pet Textures

    #region Pet Sepcial Story Info

    /// <summary>
    /// The id is padded to three digits and used as the frame name, for example 7 gives "007.png";
    /// the attitude and personality frames below use the same scheme.
    /// </summary>
    public static string GetSpecialSkillTextureFrameName(int special_skill_id)
    {
        return string.Format("{0:000}", special_skill_id) + ".png";
    }

    public static string GetAttitudeTextureFrameName(int attitude_id)
    {
        return string.Format("{0:000}", attitude_id) + ".png";
    }

    public static string GetPersonalityTextureFrameName(int personality_id)
    {
        return string.Format("{0:000}", personality_id) + ".png";
    }
    #endregion

    #endregion

    #region 10000 - Common Textures

    #region BuffIcon
    /// <summary>
    /// The icon type name is lower-cased and followed by "_d" for a debuff or "_u" otherwise, then
    /// ".png".
    /// </summary>
    public static string GetBuffTextureFreamName(buff_group.IconType type, bool isDebuff)
    {
        string typeString = type.ToString().ToLower();
        return typeString + "_" + ((isDebuff) ? "d" : "u") + ".png";
    }

    #endregion
    #endregion


    #region 音效

    /// <summary>
    ///  取得交換寵物的音效相關資料
    /// </summary>
    /// <param name="isSuccess"></param>
    /// <returns></returns>
    public static string GetSwapSoundEffectName(bool isSuccess)
    {
        // Success gives "ui_act_001", failure gives "ui_act_002".
        return "ui_act_00" + ((isSuccess) ? "1" : "2");
    }

    /// <summary>
    /// 取得按鈕音效
    /// </summary>
    /// <param name="type">"basic" or "maxskill"</param>
    /// <returns></returns>
    public static string GetButtonSoundEffect(string type)
    {
        // Only the two listed types add a number; any other string returns the bare "button_".
        string str = "button_";
        if (type == "basic") str += "001";
        if (type == "maxskill") str += "002";
        return str;
    }

    /// <summary>
    /// Any type other than "coin" or "exp" returns an empty sound name.
    /// </summary>
    public static string GetAddingSoundEffect(string type)
    {
        switch (type)
        {
            case "coin" : return "ui_act_010";    // game_coin
            case "exp"  : return "ui_act_006";    // pet_exp
             default: return "" ;
        }
    }
    #endregion

    #region Battle Sound Effect 
    /// <summary>
    /// The numeric value of each member is the sound file number used by GetBattleSoundEffect, so
    /// values must not be renumbered.
    /// </summary>
    public enum BattleAudioType
    {
        pet_dead = 1,  // 寵物死亡
        pet_sleep = 2,  // 寵物睡眠
        pet_blue = 3,  // 寵物藍色HP
        pet_use_skill = 4,  // 寵物使用技能

        // 跳字
        jumpernumber_miss = 5,  // 跳Miss
        jumpernumber_damage = 6,  // 跳傷
        jumpernumber_crit = 7,  // 跳爆擊
        jumpernumber_dot = 8,  // 跳加扣血
        jumpernumber_heal = 9,  // 跳回血
        launch_max_skill = 10,  // 發動大絕招

        // 必殺攻擊出現時
        launch_special_skill = 11,
        // 戰鬥開始
        battle_start = 12,
        // 戰勝 
        battle_win = 13,
        // 戰敗
        battle_failed = 14,
        // 陣型特效
        formation = 15,

        // 移除debuff
        debuff_clear = 16,

        // 獲得
        buff_get = 17,
        debuff_get = 18,
        // 當有寵物死亡，出現 UI Bench 與 隊伍晶片 的死亡動畫時。
        pet_dead_ui = 19,
        // BOSS 警告
        boss_warning = 20,

        /// <summary>
        /// Its value is 101, so its sound name is "fight_101" instead of following the 1 to 20 run.
        /// </summary>
        boss_enter = 101,           // BOSS 進場
    };

    /// <summary>
    /// 取得戰鬥特效的音效名稱
    /// </summary>
    /// <param name="type">狀態類型列舉 BattleAudioType</param>
    /// <returns></returns>
    public static string GetBattleSoundEffect(BattleAudioType type)
    {
        // The enum value is padded to three digits, for example pet_dead gives "fight_001" and
        // boss_enter gives "fight_101".
        return string.Format("fight_{0:000}", (int)type);
    }
    
    public static string GetLevelUpSoundEffect()
    {
        return "ui_act_009";
    }
        
    public static string GetStarSoundEffect()
    {
        return "ui_act_013";
    }

	/// <summary>
	/// Shelter hit, broken and fly-out sounds use fixed consecutive names 027, 028 and 029.
	/// </summary>
	public static string GetShelterHitSoundEffect()
	{
		return "ui_act_027";
	}
	public static string GetShelterBrokenSoundEffect()
	{
		return "ui_act_028";
	}
	public static string GetShelterFlyOutSoundEffect()
	{
		return "ui_act_029";
	}

    #endregion

    #region  Depolit
    /// <summary>
    /// The id is appended after a fixed "00", so id 1 gives "i_deposit_gem_001".
    /// </summary>
    public static string GetDepolitIconName(int id)
    {
        return "i_deposit_gem_00"+id;
    }
    #endregion
    #region Login

    /// <summary>
    /// Builds a query fragment starting with "&amp;"; the values are inserted verbatim, and the
    /// game version from GameSettingComp is always added last.
    /// </summary>
    public static string GetLoginPasswordParameters(string action, string nick,string loginWebType, string quickLoginType)
    {        
        return "&action=" + action + "&nick=" + nick  + "&logintype=" + loginWebType + "&quicklogintype=" + quickLoginType + "&version=" + InstanceService<GameSettingComp>.Instance._Version;
    }
    #endregion 

    #region Net

    /// <summary>
    /// Error codes are shown with the Err template and the code number; other ids are looked up as
    /// text and then formatted with args.
    /// </summary>
    public static string GetMessageStr(int id, bool isErrorCode = false, params object[] args)
    {
        // In the error path args is not used; only the id is placed into the template.
        if (isErrorCode)
        {
            string error = Singleton<TextService>.Instance.GetText(TextConfig.Err);
            if (string.IsNullOrEmpty(error))
            {
                // Fallback template when the Err text is missing or empty, so an error code 42
                // still shows "Error: 42".
                error = "Error: {0}";
            }
            return CyterixConvert.StringFormat(error, id);
        }

        else
        {
            string msg = Singleton<TextService>.Instance.GetText(id);
            // With no extra arguments, params passes an empty array rather than null, so the text
            // still goes through StringFormat; null is only seen when a caller passes null
            // explicitly.
            return (args == null) ? msg : CyterixConvert.StringFormat(msg, args);
        }
    }
    #endregion

    #region 運氣好字縮寫
    /// <summary>
    /// Example: 5 gives "HP+5%".
    /// </summary>
    public static string GetLuckySoulNumber(int num)
    {
        return string.Format("HP+{0}%", num.ToString());
    }
    #endregion

    public static string GetResourceValue(int resourceType, int resourceId, int resourceCount )
    {
        // Since && binds tighter than ||, a value is grouped either when type is 7 with id 2, or
        // when the id alone matches any listed resource, whatever the type.
        if (resourceType == 7 && resourceId == 2 || (
            resourceId == (int)ResourceType.LuckySouls ||
            resourceId == (int)ResourceType.SilverCoin ||
            resourceId == (int)ResourceType.Food ||
            resourceId == (int)ResourceType.coin ||
            resourceId == (int)ResourceType.friend_point ||
            resourceId == (int)ResourceType.Exp || 
            resourceId == (int)ResourceType.RankingPoint ||
            resourceId == (int)ResourceType.Candy
        )) // TRAININ_EXP
        {
            // "#,0" inserts group separators, so 1234567 becomes "1,234,567"; other resources show
            // the bare number.
            return resourceCount.ToString("#,0");
        }
        return resourceCount.ToString();
    }

    /// <summary>
    /// 依照傳入物品特殊能力組合成訊息 
    /// </summary>
    /// <param name="args"></param>
    /// <param name="comment"></param>
    /// <returns></returns>
    public static string GetItemAffectIntroAndValue(Affect[] args,int comment)
    {
        // The comment id selects the template that frames the combined affect list.
        TextService service = Singleton<TextService>.Instance;
        string commentMsg = service.GetText(comment);

        string limitMsg = string.Empty;
        bool hasBuffType = false;
        string affectNameValueMsg = GetItemAffectValue(args, out hasBuffType, out limitMsg);

        // When a buff affect was found the template takes two arguments, the limit text first and
        // the affect list second; otherwise only the affect list is filled in.
        if (hasBuffType)     // 有buff 類型 需要限制文字msg
            return CyterixConvert.StringFormat(commentMsg, limitMsg, affectNameValueMsg);

        return CyterixConvert.StringFormat(commentMsg, affectNameValueMsg);
    }
    
    /// <summary>
    /// 依照傳入的 物品使用後可能產生的 加成 轉換成文字敘述
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public static string GetItemAffectValue(Affect[] args, out bool hasBuffType, out string limit)
    {
        // Builds one comma-separated line from every affect in args; hasBuffType becomes true when
        // any affect is a buff group.
        string name = string.Empty;

        hasBuffType = false;
        limit = string.Empty;

        for (int i = 0; i < args.Length; ++i)
        {
            // The affect value is an amount for stat affects but a buff group id for buff affects.
            int value = args[i].Value;

            // The separator is added before each entry after the first.
            if (name.Length > 0)
                name = name + ", ";

            switch (args[i].Type)
            {
                case ItemAffectType.buff:
                    // Each buff affect calls GetItemAffectBuffName, which resets limit, so limit
                    // ends up as whatever the last buff affect in args produced.
                    name = name + GetItemAffectBuffName(args[i].Value, out limit);         // 寵物所有數值 增加
                    hasBuffType = true;
                    break;
                case ItemAffectType.atk:
                    name = name + GetAffectName(value, TextConfig.ElementName_ATK);   // 物功
                    break;
                case ItemAffectType.exp:
                    name = name + GetAffectName(value, TextConfig.ElementName_EXP);   // 經驗值
                    break;
                case ItemAffectType.def:
                    name = name + GetAffectName(value, TextConfig.ElementName_DEF);   // 物防
                    break;
                case ItemAffectType.matk:
                    name = name + GetAffectName(value, TextConfig.ElementName_MATK);   // 魔功
                    break;
                case ItemAffectType.max_hp:
                    name = name + GetAffectName(value, TextConfig.EquipItem_ElementName_HpMax);   // 體力
                    break;
                case ItemAffectType.speed:
                    name = name + GetAffectName(value, TextConfig.ElementName_SPD);   // 速度
                    break;
                case ItemAffectType.critical_strike_chance:
                    // Critical, hit and cure values are shown with a "%" unit; the other stat
                    // affects are shown as plain numbers.
                    name = name + GetAffectName(value, TextConfig.EquipItem_ElementName_Critical, "%");   // 爆擊  
                    break;
                case ItemAffectType.atk_hit:
                    name = name + GetAffectName(value, TextConfig.EquipItem_ElementName_Hit, "%");   // 命中
                    break;
                case ItemAffectType.cure:
                    name = name + GetAffectName(value, TextConfig.EquipItem_ElementName_Cure, "%");   // 回復
                    break;
                case ItemAffectType.anger:
                    name = name + GetAffectName(value, TextConfig.EquipItem_ElementName_ANGER);   // 狂暴
                    break;
                case ItemAffectType.matk_fire:
                    // Element affects use a shared template with the value and the element's
                    // display name; matk entries use the extra-damage template and mdef entries
                    // the reduced-damage template.
                    name = name + GetItemAffectElementName(value, TextConfig.EquipItem_ElementName_ExtraElementHurt, Element.Fire);   // 火魔功
                    break;
                case ItemAffectType.matk_dark:
                    name = name + GetItemAffectElementName(value, TextConfig.EquipItem_ElementName_ExtraElementHurt, Element.Dark);   // 暗魔功
                    break;
                case ItemAffectType.matk_earth:
                    name = name + GetItemAffectElementName(value, TextConfig.EquipItem_ElementName_ExtraElementHurt, Element.Earth);   // 土魔功
                    break;
                case ItemAffectType.matk_forzen:
                    name = name + GetItemAffectElementName(value, TextConfig.EquipItem_ElementName_ExtraElementHurt, Element.Water);   // 冰魔功
                    break;
                case ItemAffectType.matk_forrest:
                    name = name + GetItemAffectElementName(value, TextConfig.EquipItem_ElementName_ExtraElementHurt, Element.Wood);   // 森魔功
                    break;
                case ItemAffectType.matk_thounder:
                    name = name + GetItemAffectElementName(value, TextConfig.EquipItem_ElementName_ExtraElementHurt, Element.Lightning);   // 雷魔功
                    break;
                case ItemAffectType.mdef_fire:
                    name = name + GetItemAffectElementName(value, TextConfig.EquipItem_ElementName_ReduceElementHurt, Element.Fire);   // 火魔防
                    break;
                case ItemAffectType.mdef_dark:
                    name = name + GetItemAffectElementName(value, TextConfig.EquipItem_ElementName_ReduceElementHurt, Element.Dark);   // 暗魔防
                    break;
                case ItemAffectType.mdef_earth:
                    name = name + GetItemAffectElementName(value, TextConfig.EquipItem_ElementName_ReduceElementHurt, Element.Earth);   // 土魔防
                    break;
                case ItemAffectType.mdef_forzen:
                    name = name + GetItemAffectElementName(value, TextConfig.EquipItem_ElementName_ReduceElementHurt, Element.Water);   // 冰魔防
                    break;
                case ItemAffectType.mdef_forrest:
                    name = name + GetItemAffectElementName(value, TextConfig.EquipItem_ElementName_ReduceElementHurt, Element.Wood);   // 森魔防
                    break;
                case ItemAffectType.mdef_thounder:
                    name = name + GetItemAffectElementName(value, TextConfig.EquipItem_ElementName_ReduceElementHurt, Element.Lightning);   // 雷魔防
                    break;
                default:
                    break;
            }

        }
        return name;
    }

    /// <summary>
    /// 取得 屬性敘述資料
    /// </summary>
    /// <param name="affectValue"></param>
    /// <param name="textConfig"></param>
    /// <param name="unit"></param>
    /// <returns></returns>
    static string GetAffectName(int affectValue, int textConfig, string unit = "")
    {
        // Only positive values get an explicit "+"; negative values keep their own minus sign and
        // zero has no sign. Example: 15, ATK text, "%" gives the ATK label followed by "+15%".
        string symbol = (affectValue > 0) ? "+" : "";
        return Singleton<TextService>.Instance.GetText(textConfig)+ symbol + affectValue + unit;
    }

    /// <summary>
    ///  取得 物功 + 水 格式敘述
    /// </summary>
    /// <param name="affectValue"></param>
    /// <param name="textConfig"></param>
    /// <param name="element"></param>
    /// <returns></returns>
    static string GetItemAffectElementName(int affectValue, int textConfig, Element element)
    {
        // The element's display text id is the element's numeric value added to
        // SYS_enemy_ElementType_1, and it is passed as the second argument to the template after
        // the value.
        return GetMessageStr(textConfig, false, affectValue, Singleton<TextService>.Instance.GetText((int)element + stringKey.SYS_enemy_ElementType_1));
    }

    /// <summary>
    /// Describes every buff in a buff group and returns the first exclusivity restriction found
    /// through limit.
    /// </summary>
    public static string GetItemAffectBuffName(int affectValue,out string limit)
    {
        // limit is cleared first, so a missing group returns both an empty name and an empty
        // limit.
        limit = string.Empty;
        buff_group.row  buffGrouprow = InstanceService<SkillService>.Instance.GetBuffGroup(affectValue);
        // A group id with no row is logged and yields an empty description instead of throwing.
        if (buffGrouprow == null)
        {
            CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Error, "NameConvention : GetItemAffectBuffName => buffGrouprow is Null, affectValue = " + affectValue, null, true, false);
            return string.Empty;
        }

        string name = string.Empty;
        for (int i = 0; i < buffGrouprow.BuffIds.Length; ++i)
        {
            string src = string.Empty;

            // A buff id with no row is logged and skipped, and the remaining buffs are still
            // described.
            buff.row buffRow = InstanceService<SkillService>.Instance.GetBuff(buffGrouprow.BuffIds[i]);
            if (buffRow == null)
            {
                CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Error, "NameConvention : GetItemAffectBuffName => BuffRow is Null, buff id = " + buffGrouprow.BuffIds[i] + " buffGroupId = " + buffGrouprow.id, null, true, false);
                continue;
            }

            // Only the first buff with an exclusivity rule sets limit; later buffs in the group
            // cannot overwrite it.
            if (string.IsNullOrEmpty(limit) && buffRow.exclusive_type != buff.ExclusiveType.None)
            {
                if (buffRow.exclusive_type == buff.ExclusiveType.Element)
                {
                    // Element restrictions use the value directly as an offset from
                    // SYS_enemy_ElementType_1.
                    limit = Singleton<TextService>.Instance.GetText(stringKey.SYS_enemy_ElementType_1 + buffRow.exclusive_value);
                }
                else if (buffRow.exclusive_type == buff.ExclusiveType.Race)
                {
                    // Race restrictions subtract 1, so exclusive_value 1 maps to
                    // SYS_enemy_SquadType_1 itself.
                    limit = Singleton<TextService>.Instance.GetText(stringKey.SYS_enemy_SquadType_1 + buffRow.exclusive_value - 1);
                }
            }

            switch (buffRow.buff_type)
            {
                case buff.Type.Atk:
                    // Atk, Def and Spd buffs are shown as percentages; MAtk and Hp buffs are shown
                    // as plain values.
                    src = GetAffectName(buffRow.buff_value, TextConfig.ElementName_ATK, "%");   // 物功
                    break;
                case buff.Type.Def:
                    src = GetAffectName(buffRow.buff_value, TextConfig.ElementName_DEF, "%");   // 物防
                    break;
                case buff.Type.Spd:
                    src = GetAffectName(buffRow.buff_value, TextConfig.ElementName_SPD, "%");   // 速度
                    break;
                case buff.Type.MAtk:
                    src = GetAffectName(buffRow.buff_value, TextConfig.ElementName_MATK);   // 魔功
                    break;
                case buff.Type.Hp:
                    src = GetAffectName(buffRow.buff_value, TextConfig.EquipItem_ElementName_HpMax);   // 體力
                    break;
                case buff.Type.BuffMiss:
                    // The BuffMiss text embeds limit as it stands at this point, so it only
                    // includes a restriction set by this buff or an earlier one.
                    src = CyterixConvert.StringFormat(Singleton<TextService>.Instance.GetText(TextConfig.EquipItem_ElementName_BuffMiss), limit);    
                    break;
            }

            // Buff types not handled above leave src empty and add nothing to the list.
            if (src.Length > 0)
            {
                // Buff entries are joined with "、", unlike the ", " that GetItemAffectValue places
                // between affects.
                if (name.Length > 0)
                    name = name + "、" + src;
                else
                    name = src;
            }
        }
        return name;
    }

    /// <summary>
    /// 傳出遊戲訊息視窗要用哪一個外型資源(依據場景來判斷)
    /// </summary>
    /// <param name="sceneConfig"></param>
    /// <returns></returns>
    public static string GetGameMessageBoxLayoutName(CustomSceneConfig sceneConfig)
    {
        // Only the battle scene uses its own message box layout; every other scene shares the
        // default one.
        switch (sceneConfig)
        {
            case CustomSceneConfig.Battle:
                return "GameMessageBox_Battle";
            default:
                return "GameMessageBox";
        }
    }

    /// <summary>
    /// 用千分號顯示整數字串
    /// </summary>
    /// <param name="value"></param>
    public static string GetValueWithThousandsSeparator(int value)
    {
        // Values below 1000, including all negative values, are printed without grouping.
        if (value < 1000)
        { return string.Format("{0}", value); }

        // The "0,0" format adds culture group separators, for example 1234567 gives "1,234,567".
        return string.Format("{0:0,0}", value);
    }

    /// <summary>
    /// 倒數計時 s=>mm:ss
    /// </summary>
    /// <param name="seconds"></param>
    /// <returns></returns>
    public static string GetCountdownTimerString(int seconds)
    { return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60); }

    /// <summary>
    /// 得到強化後數值字串
    /// </summary>
    /// <param name="type"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static string GetReinforceValueString(ReinforceType type, int value)
    {
        // The reinforce type does not affect the result; any value is shown with a leading "+",
        // for example 3 gives "+3".
        return string.Format("+{0}", value);
    }

    /// <summary>
    /// 得到技能攻擊資訊(atk_base)的字串
    /// </summary>
    /// <param name="atk_base"></param>
    /// <param name="count"></param>
    /// <returns></returns>
    public static string GetSkillAtkInfoString(int atk_base, int count)
    {
        // A base of zero shows "--" whatever the count.
        if (atk_base == 0)
        { return "--"; }

        // The sign of atk_base is dropped; -120 with count 3 gives "120 x 3", while a count of 1
        // or less gives just "120".
        if (count > 1)
        { return string.Format("{0} x {1}", Math.Abs(atk_base), count); }

        return string.Format("{0}", Math.Abs(atk_base));
    }

    /// <summary>
    /// 得到 "110-704-581" 的邀請碼格式
    /// </summary>
    /// <param name="invite_code"></param>
    /// <returns></returns>
    public static string GetFormatedInviteCode(string invite_code)
    {
        // Null or empty codes show a placeholder of question marks in the same three-group shape.
        if (string.IsNullOrEmpty(invite_code))
        { return "???-???-???"; }

        // Only a code of exactly nine characters is split into three groups, for example
        // "123456789" gives "123-456-789"; any other length is returned unchanged.
        if (invite_code.Length == 9)
        { return invite_code.Substring(0, 3) + "-" + invite_code.Substring(3, 3) + "-" + invite_code.Substring(6); }

        return invite_code;
    }

    /// <summary>
    /// 取得距離上次玩家登入已過幾日
    /// </summary>
    /// <param name="last_login"></param>
    /// <returns></returns>
    public static string GetLastLoginTime(DateTime last_login)
    {
        // Builds the current server-local time: UTC milliseconds plus the server offset in hours
        // times 3,600,000 milliseconds, converted to ticks and added to the Unix epoch.
        DateTime il = new DateTime(
            (CyterixUtils.GetUtcNowTime() + (CyterixUtils.ServerTimeZoneOffset * 3600000)) * TimeSpan.TicksPerMillisecond
                + CyterixUtils.Jan1st1970.Ticks);

        // Only calendar dates are compared, so a login late last night counts as one day ago even
        // if only minutes have passed.
        var diff = il.Date - last_login.Date;

        // Same date shows the Today text.
        if (diff.Days == 0)
        { return NameConvention.GetMessageStr(TextConfig.Today, false); }

        // More than 99 days collapses into the ThreeMonth text rather than a day count.
        if (diff.Days > 99)
        { return NameConvention.GetMessageStr(TextConfig.ThreeMonth, false); }

        // Between 1 and 99 days the count is passed to the DayBefore template; a last_login later
        // than server today gives a negative count here.
        return NameConvention.GetMessageStr(TextConfig.DayBefore, false, diff.Days);
    }
}

/// <summary>
/// Holds built-in messages in six languages that can be shown without the TextService text tables.
/// </summary>
class StaticTextConfig
{
    /// <summary>
    /// Keeps one string per language in a fixed slot order: traditional Chinese, simplified
    /// Chinese, English, Japanese, Korean, Thai, following the constructor's parameter order.
    /// </summary>
    public struct StaticText
    {
        /// <summary>
        /// The array is filled only by the constructor; a default-constructed StaticText leaves it
        /// null.
        /// </summary>
        private string[] mTexts;

        public StaticText(String ch_t, String ch_s, String en, String jp, String ko, String th)
        {
            mTexts = new string[6] { ch_t, ch_s, en, jp, ko, th };
        }
        /// <summary>
        /// Returns the internal array itself, so a caller that changes an element changes the
        /// shared static message.
        /// </summary>
        public string[] Texts { get { return mTexts; } }
    }

    /// <summary>
    /// Most entries repeat the English text in every non-Chinese slot, so every language index
    /// still finds a string.
    /// </summary>
    public static StaticText AccountLoginFailedCantLoginGooglePlus = new StaticText("Google Plus 帳號登入失敗。",
        "Login with GooglePlus account failed.",
        "Login with GooglePlus account failed.",
        "Login with GooglePlus account failed.",
        "Login with GooglePlus account failed.",
        "Login with GooglePlus account failed.");

    public static StaticText ConnectionLost = new StaticText(
        "連線中斷。",
        "Connection Lost.",
        "Connection Lost.",
        "Connection Lost.",
        "Connection Lost.",
        "Connection Lost.");

    public static StaticText ConnectionFailed = new StaticText(
        "連線失敗。",
        "Connection Failed.",
        "Connection Failed.",
        "Connection Failed.",
        "Connection Failed.",
        "Connection Failed.");

    public static StaticText AccountLock = new StaticText(
        "您的帳號已被封鎖。",
        "Your account is locked.",
        "Your account is locked.",
        "Your account is locked.",
        "Your account is locked.",
        "Your account is locked.");
    /// <summary>
    /// Uses the same texts as AccountLoginFailedCantLoginGooglePlus under a separate name.
    /// </summary>
    public static StaticText AccountVaildFailed = new StaticText(
        "Google Plus 帳號登入失敗。",
        "Login with GooglePlus account failed.",
        "Login with GooglePlus account failed.",
        "Login with GooglePlus account failed.",
        "Login with GooglePlus account failed.",
        "Login with GooglePlus account failed.");
    public static StaticText ReLogin = new StaticText(
        "重新登入中...",
        "Reconnecting…",
        "Reconnecting…",
        "Reconnecting…",
        "Reconnecting…",
        "Reconnecting…");
    public static StaticText ConnectionTryReLogin = new StaticText(
        "是否重新連線？",
        "Sure to reconnect?",
        "Sure to reconnect?",
        "Sure to reconnect?",
        "Sure to reconnect?",
        "Sure to reconnect?");
    public static StaticText AccessError = new StaticText("存取錯誤", "Access Error", "Access Error", "Access Error", "Access Error", "Access Error");

    public static StaticText CopyRight = new StaticText(
        "©2016 Dravevio Team. All Rights Reserved. Published by Dravevio Team.",
        "©2016 Dravevio Team. All Rights Reserved. Published by Dravevio Team.",
        "©2016 Dravevio Team. All Rights Reserved. Published by Dravevio Team.",
        "©2016 Dravevio Team. All Rights Reserved. Published by Dravevio Team.",
        "©2016 Dravevio Team. All Rights Reserved. Published by Dravevio Team.",
        "©2016 Dravevio Team. All Rights Reserved. Published by Dravevio Team.");

    public static StaticText TitleMainLoadFailed = new StaticText("Internet error. Data download failed. Please check that your Internet is stable and try to connect again.",
                                                                  "Internet error. Data download failed. Please check that your Internet is stable and try to connect again.",
                                                                  "Internet error. Data download failed. Please check that your Internet is stable and try to connect again.",
                                                                  "Internet error. Data download failed. Please check that your Internet is stable and try to connect again.",
                                                                  "Internet error. Data download failed. Please check that your Internet is stable and try to connect again.",
                                                                  "Internet error. Data download failed. Please check that your Internet is stable and try to connect again.");

    public static StaticText VersionError = new StaticText(
        "This Game Version can't run !! please update game",
        "This Game Version can't run !! please update game",
        "This Game Version can't run !! please update game",
        "This Game Version can't run !! please update game",
        "This Game Version can't run !! please update game",
        "This Game Version can't run !! please update game");

    public static StaticText DownloadAllAssetBundleStage = new StaticText(
        "Using the batch download function to download game data will reduce communication and improve gameplay. Would you like to perform a batch download now?\n\n(unnecessary)",
        "Using the batch download function to download game data will reduce communication and improve gameplay. Would you like to perform a batch download now?\n\n(unnecessary)",
        "Using the batch download function to download game data will reduce communication and improve gameplay. Would you like to perform a batch download now?\n\n(unnecessary)",
        "Using the batch download function to download game data will reduce communication and improve gameplay. Would you like to perform a batch download now?\n\n(unnecessary)",
        "Using the batch download function to download game data will reduce communication and improve gameplay. Would you like to perform a batch download now?\n\n(unnecessary)",
        "Using the batch download function to download game data will reduce communication and improve gameplay. Would you like to perform a batch download now?\n\n(unnecessary)");

    public static StaticText ServerMaintain = new StaticText(
        "Sorry, the server is currently under maintenance. Please come back later.",
        "Sorry, the server is currently under maintenance. Please come back later.",
        "Sorry, the server is currently under maintenance. Please come back later.",
        "Sorry, the server is currently under maintenance. Please come back later.",
        "Sorry, the server is currently under maintenance. Please come back later.",
        "Sorry, the server is currently under maintenance. Please come back later.");

    public static StaticText ServerFull = new StaticText(
        "對不起伺服器已滿，請選其他伺服器或者等一下再連",
        "对不起伺服器已满，请选其他伺服器或者等一下再连",
        "Sorry this server is full. Please select another server or wait for a while.",
        "Sorry this server is full. Please select another server or wait for a while.",
        "Sorry this server is full. Please select another server or wait for a while.",
        "Sorry this server is full. Please select another server or wait for a while.");
    /// <summary>
    /// Reads the current language from SingletonService and uses its numeric value as the index
    /// into Texts.
    /// </summary>
    public static string GetStaticText(StaticText st)
    {
        // Falls back to English when no SingletonService instance exists yet, so these texts can
        // be shown before the service is created.
        FontService.LanguageType language = InstanceService<SingletonService>.IsNull() == false ? InstanceService<SingletonService>.Instance._Language : FontService.LanguageType.  en ;
        // A language value outside 0 to 5 would throw IndexOutOfRangeException, since each
        // StaticText holds exactly six entries.
        return st.Texts[(int)language];

    }
}
