using System;
using Cyterix;
using CyterixSTL;

/// <summary>
/// Runtime model of one pet: its species row (pet.row), its player row (player_pet.row) and the
/// stats worked out from them and the tables. A player's pet wraps its own player_pet row; an NPC
/// or a species preview gets a player row built here from npc_pet_param (or defaults), so every
/// member reads the same way for all three.
/// Stats (PetElement) = level curve from the grade table, plus the personality bonus in percent of
/// that curve, plus the row's trained bonuses, the reinforce level values and the equipment. They
/// are cached by SetPetElement, which every change made through this class calls again.
/// </summary>
public class PetData
{
    #region Types
    /// <summary>
    /// Starts at 1: AddSkillLevelPack sends these values and the server replies with them, and 0
    /// there means "no skill".
    /// </summary>
    public enum PetSkillType
    {
        atk_skill = 1,
        magic_skill,
        buff_skill,
        ultra_skill,
        coop_skill,
    }

    public delegate void OnLevelChangeFunPtr();
    #endregion

    #region Const
    /// <summary>
    /// Action bar length of a pet with no npc_pet_param action_max; the battle pet starts with the
    /// same value.
    /// </summary>
    public const int DefaultActionMax = 100;
    /// <summary>
    /// Equipment slots of one pet (equipment1_id .. equipment3_id).
    /// </summary>
    public const int EquipCount = 3;
    /// <summary>
    /// Reinforce slots in ReinforceType order: hp, atk, matk, def, spd (index = type - 1).
    /// </summary>
    public const int ReinforceCount = 5;
    #endregion

    #region Field
    private pet.row mPetRow;
    private player_pet.row mPlayerPetRow;
    private npc_pet_param.row mParamRow;
    private PetAscription mAscription = PetAscription.self;
    private bool mIsBoss;
    private PetElement mPetElement;

    /// <summary>
    /// Items waiting for the server, by item type: foods and exp books (ItemType.train) and equip
    /// changes (ItemType.equip, index = slot, player_item_id -1 = take off).
    /// </summary>
    private CyterixSTL.Dictionary<ItemType, CyterixSTL.List<PlayerItemInfo>> mTrainItems = new CyterixSTL.Dictionary<ItemType, CyterixSTL.List<PlayerItemInfo>>();
    private CyterixSTL.List<int> mAddSkillLevelPack = new CyterixSTL.List<int>();

    /// <summary>
    /// Equipment the server has confirmed, per slot; built from the player row on first use.
    /// </summary>
    private item_equip.row[] mEquips;
    /// <summary>
    /// Equipment chosen on the client and not yet confirmed; mIsEquipChanged marks the slots.
    /// </summary>
    private item_equip.row[] mChangedEquips = new item_equip.row[EquipCount];
    private bool[] mIsEquipChanged = new bool[EquipCount];
    private player_item.row[] mChangedEquipItems = new player_item.row[EquipCount];

    public event OnLevelChangeFunPtr OnLevelChange;
    #endregion

    #region Constructor
    /// <summary>
    /// A pet a player owns. ascription says whose items its equipment ids point at.
    /// </summary>
    public PetData(player_pet.row playerPetRow, PetAscription ascription = PetAscription.self)
    {
        mPlayerPetRow = playerPetRow;
        mAscription = ascription;
        mPetRow = InstanceService<PetService>.Instance.GetPetTableRow(playerPetRow.pet_id);
        SetPetElement();
    }

    /// <summary>
    /// A pet nobody owns: an NPC (paramRow set) or a species preview (paramRow null). pos stands in
    /// for the player pet id (the battle seat, or the teaching slot).
    /// </summary>
    public PetData(pet.row petRow, npc_pet_param.row paramRow, int level = 1, int pos = 0, bool isBoss = false)
    {
        mPetRow = petRow;
        mParamRow = paramRow;
        mIsBoss = isBoss;
        mAscription = PetAscription.other;

        PetService petService = InstanceService<PetService>.Instance;
        mPlayerPetRow = new player_pet.row();
        mPlayerPetRow.id = pos;
        mPlayerPetRow.pet_id = petRow.id;
        mPlayerPetRow.skill_group_id = petRow.skill_group_id;
        mPlayerPetRow.level = Math.Max(1, level);
        mPlayerPetRow.star_level = (paramRow != null && paramRow.star > 0) ? paramRow.star : 1;
        mPlayerPetRow.attitude_id = (paramRow != null && paramRow.attitude_id > 0) ? paramRow.attitude_id : petService.GetDefaultAttitudeIdByGrade(petRow.Grade);
        mPlayerPetRow.personality_id = petService.RandomPersonalityId(petRow, paramRow);
        mPlayerPetRow.atk_skill_level = SkillLevelOrOne(paramRow == null ? 0 : paramRow.atk_skill_level);
        mPlayerPetRow.magic_skill_level = SkillLevelOrOne(paramRow == null ? 0 : paramRow.magic_skill_level);
        mPlayerPetRow.buff_skill_level = SkillLevelOrOne(paramRow == null ? 0 : paramRow.buff_skill_level);
        mPlayerPetRow.ultra_skill_level = SkillLevelOrOne(paramRow == null ? 0 : paramRow.ultra_skill_level);
        mEquips = new item_equip.row[EquipCount];
        SetPetElement();
    }

    private static int SkillLevelOrOne(int level)
    {
        return level > 0 ? level : 1;
    }
    #endregion

    #region Rows and identity
    public pet.row PetRow { get { return mPetRow; } }
    public player_pet.row PlayerPetRow { get { return mPlayerPetRow; } }
    public PetAscription Ascription { get { return mAscription; } }
    public int PlayerPetID { get { return mPlayerPetRow.id; } }
    public int PetId { get { return mPlayerPetRow.pet_id; } }
    public bool IsBoss { get { return mIsBoss; } }
    public Element Element { get { return mPetRow == null ? Element.None : mPetRow.element; } }
    public Race Race { get { return mPetRow == null ? Race.none : mPetRow.race; } }
    /// <summary>
    /// Rare and GradeType share their numbers (S = 6 .. E = 1).
    /// </summary>
    public Rare Rare { get { return mPetRow == null ? Rare.None : (Rare)(int)mPetRow.Grade; } }
    public int StarLevel { get { return mPlayerPetRow.star_level; } }

    /// <summary>
    /// The nickname when the player gave one, else the species name.
    /// </summary>
    public string PetName
    {
        get
        {
            if (!string.IsNullOrEmpty(mPlayerPetRow.pet_name))
                return mPlayerPetRow.pet_name;
            return mPetRow == null ? string.Empty : Singleton<TextService>.Instance.GetText(mPetRow.text);
        }
    }

    public string IconTextureName { get { return mPetRow == null ? string.Empty : NameConvention.GetPetIconName(mPetRow.element, mPetRow.model_id, 0); } }
    public string TextureName { get { return mPetRow == null ? string.Empty : NameConvention.GetPetHeadTextureName(mPetRow.model_id); } }

    public int AttitudeID { get { return mPlayerPetRow.attitude_id; } }
    public attitude.row AttitudeRow { get { return InstanceService<PetService>.Instance.GetAttitudeTableRow(mPlayerPetRow.attitude_id); } }
    public int PersonalityID { get { return mPlayerPetRow.personality_id; } }
    public personality.row PersonalityRow { get { return InstanceService<PetService>.Instance.GetPersonalityRow(mPlayerPetRow.personality_id); } }
    #endregion

    #region Level and exp
    /// <summary>
    /// Setting the level refreshes the stats and tells OnLevelChange when it differs.
    /// </summary>
    public int Level
    {
        get { return mPlayerPetRow.level; }
        set
        {
            if (mPlayerPetRow.level == value)
                return;
            mPlayerPetRow.level = value;
            SetPetElement();
            if (OnLevelChange != null)
                OnLevelChange();
        }
    }

    /// <summary>
    /// Exp gathered inside the current level.
    /// </summary>
    public int Exp { get { return mPlayerPetRow.exp; } }

    /// <summary>
    /// Exp the current level needs (pet_level.need_exp); 0 at the top level.
    /// </summary>
    public int MaxExp { get { return GetNeedExp(mPlayerPetRow.level); } }

    private static int GetNeedExp(int level)
    {
        pet_level.row row = InstanceService<PetService>.Instance.GetPetLevelTableRow(level);
        return row == null || row.need_exp < 0 ? 0 : row.need_exp;
    }

    /// <summary>
    /// Level and exp after adding addExp to (level, exp), walking the pet_level need_exp curve.
    /// A level whose need_exp is 0 (or which has no row) is the top: exp stops there at 0.
    /// E.g. need 100 at level 1: (1, 90) + 30 gives (2, 20).
    /// </summary>
    public static void GetLevel(int level, int exp, out int afterLevel, out int afterExp, int addExp)
    {
        afterLevel = level;
        afterExp = exp + addExp;
        int needExp = GetNeedExp(afterLevel);
        while (needExp > 0 && afterExp >= needExp)
        {
            afterExp -= needExp;
            afterLevel++;
            needExp = GetNeedExp(afterLevel);
        }
        if (needExp <= 0)
            afterExp = 0;
    }

    public void AddExp(int exp)
    {
        int level;
        int afterExp;
        GetLevel(mPlayerPetRow.level, mPlayerPetRow.exp, out level, out afterExp, exp);
        mPlayerPetRow.exp = afterExp;
        Level = level;
    }

    /// <summary>
    /// Highest level a pet may reach for a player of playerLevel: the level table's max_pet_level
    /// when it is set and lower than the top of the pet_level curve.
    /// </summary>
    private static int GetLevelCap(int playerLevel)
    {
        int cap = InstanceService<PetService>.Instance.GetPetMaxLevel();
        TableService.Table levelTable = InstanceService<TableService>.Instance.GetTable(typeof(level));
        level.row row = levelTable == null ? null : (level.row)levelTable.Find(playerLevel);
        if (row != null && row.max_pet_level > 0 && (cap <= 0 || row.max_pet_level < cap))
            cap = row.max_pet_level;
        return cap;
    }

    private static int SelfPlayerLevel
    {
        get
        {
            if (InstanceService<PlayerDataService>.IsNull() || InstanceService<PlayerDataService>.Instance.SelfPlayerData == null)
                return 0;
            return InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerLevel;
        }
    }

    /// <summary>
    /// Exp can be added below the level cap of the player's level, and at that cap while the bar
    /// of the capped level is not full.
    /// </summary>
    private static bool IsCanAddExp(int level, int exp, int playerLevel)
    {
        int cap = GetLevelCap(playerLevel);
        if (level < cap)
            return true;
        return level == cap && exp < GetNeedExp(level);
    }

    public static bool IsCanAddExp(int level, int exp)
    {
        return IsCanAddExp(level, exp, SelfPlayerLevel);
    }

    public bool IsCanAddExp()
    {
        return IsCanAddExp(mPlayerPetRow.level, mPlayerPetRow.exp, SelfPlayerLevel);
    }

    public bool IsCanAddExp(int playerLevel)
    {
        return IsCanAddExp(mPlayerPetRow.level, mPlayerPetRow.exp, playerLevel);
    }
    #endregion

    #region Stat formula
    /// <summary>
    /// One stat of a species at a level: the grade table row of (stat, species grade) gives
    /// base_value at level 1 and increase per level; the increase is scaled by the miscellaneous
    /// X_M / X_N pair of that stat when X_N is set. E.g. base 50, increase 4, M/N unset, level 3:
    /// 50 + 4 * 2 = 58.
    /// </summary>
    public static int MutiFormula(pet.row petRow, StatsType type, int level)
    {
        if (petRow == null)
            return 0;
        grade.row gradeRow = InstanceService<PetService>.Instance.GetGradeTableRow(type, petRow.Grade);
        if (gradeRow == null)
            return 0;
        int increase = gradeRow.increase * (level - 1);
        int m = Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.HP_M + (int)type);
        int n = Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.HP_N + (int)type);
        if (n > 0)
            increase = increase * m / n;
        return gradeRow.base_value + increase;
    }

    public static int HpFormula(pet.row petRow, int level)
    {
        return MutiFormula(petRow, StatsType.HP, level);
    }

    /// <summary>
    /// The five base stats and mdef of the species at level, then the personality's percent bonus
    /// on them (bonus 10 on atk 200 adds 20).
    /// </summary>
    private PetElement GetLevelElement(int level)
    {
        PetElement element = new PetElement();
        element.hp = HpFormula(mPetRow, level);
        element.atk = MutiFormula(mPetRow, StatsType.ATK, level);
        element.def = MutiFormula(mPetRow, StatsType.DEF, level);
        element.matk = MutiFormula(mPetRow, StatsType.MATK, level);
        element.mdef = MutiFormula(mPetRow, StatsType.MDEF, level);
        element.spd = MutiFormula(mPetRow, StatsType.SPD, level);

        personality.row personalityRow = PersonalityRow;
        if (personalityRow != null)
        {
            element.hp += element.hp * personalityRow.BonusHp / 100;
            element.atk += element.atk * personalityRow.BonusAtk / 100;
            element.def += element.def * personalityRow.BonusDef / 100;
            element.matk += element.matk * personalityRow.BonusMatk / 100;
            element.spd += element.spd * personalityRow.BonusSpd / 100;
        }

        // An NPC's multiple_hp multiplies its hp (0 or 1 leaves it).
        if (mParamRow != null && mParamRow.multiple_hp > 1)
            element.hp *= mParamRow.multiple_hp;
        return element;
    }

    /// <summary>
    /// What the player row adds: trained bonuses, the battle stats kept on the row, and the value
    /// of each reinforce level.
    /// </summary>
    private PetElement GetPlayerPetElement()
    {
        PetElement element = new PetElement();
        element.hp = mPlayerPetRow.hp_bonus;
        element.atk = mPlayerPetRow.atk_bonus;
        element.def = mPlayerPetRow.def_bonus;
        element.matk = mPlayerPetRow.matk_bonus;
        element.spd = mPlayerPetRow.spd_bonus;
        element.anger = mPlayerPetRow.anger;
        element.cure = mPlayerPetRow.cure;
        element.critical_strike_chance = mPlayerPetRow.critical_strike_chance;
        element.atk_hit = mPlayerPetRow.atk_hit;

        element.hp += GetReinforceValue(ReinforceType.hp);
        element.atk += GetReinforceValue(ReinforceType.atk);
        element.matk += GetReinforceValue(ReinforceType.matk);
        element.def += GetReinforceValue(ReinforceType.def);
        element.spd += GetReinforceValue(ReinforceType.spd);
        return element;
    }

    private int GetReinforceValue(ReinforceType type)
    {
        reinforce_level.row row = InstanceService<PetService>.Instance.GetReinforceLevelRow(type, mPlayerPetRow.GetReinforceLevel(type));
        return row == null ? 0 : row.value;
    }

    private PetElement GetEquipElement()
    {
        PetElement element = new PetElement();
        for (int i = 0; i < EquipCount; i++)
        {
            item_equip.row equip = GetEquip(i);
            if (equip != null)
                element += equip.GetPetElement();
        }
        return element;
    }

    /// <summary>
    /// Full stats at level; lv, max_exp and need_exp describe the pet's current exp bar.
    /// </summary>
    private PetElement GetPetElement(int level)
    {
        PetElement element = GetLevelElement(level) + GetPlayerPetElement() + GetEquipElement();
        element.lv = mPlayerPetRow.level;
        element.max_exp = MaxExp;
        element.need_exp = element.max_exp - mPlayerPetRow.exp;
        return element;
    }

    /// <summary>
    /// Recomputes the cached stats from the rows and tables.
    /// </summary>
    public void SetPetElement()
    {
        mPetElement = GetPetElement(mPlayerPetRow.level);
    }

    /// <summary>
    /// The pet's stats as now saved: level, personality, training, reinforce and equipment.
    /// </summary>
    public PetElement GetBasePetElement()
    {
        return GetPetElement(mPlayerPetRow.level);
    }

    /// <summary>
    /// The saved stats plus the foods fed on the client and not yet sent.
    /// </summary>
    public PetElement GetBasicPetElementDataWithTrainFoods()
    {
        PetElement element = GetBasePetElement() + Singleton<FoodTrainItemMachine>.Instance.GetTrainPetElement(this);
        element.lv = mPlayerPetRow.level;
        element.max_exp = MaxExp;
        element.need_exp = element.max_exp - mPlayerPetRow.exp;
        return element;
    }

    /// <summary>
    /// What the training waiting for the server would change: lv is the levels the pending exp
    /// books give, max_exp and need_exp the bar after them, and the stats the difference between
    /// the pet after (new level plus pending foods) and now.
    /// </summary>
    public PetElement GetTrainElement()
    {
        int level;
        int exp;
        GetLevel(mPlayerPetRow.level, mPlayerPetRow.exp, out level, out exp, GetPendingExp());
        PetElement element = GetPetElement(level) + Singleton<FoodTrainItemMachine>.Instance.GetTrainPetElement(this) - GetBasePetElement();
        element.lv = level - mPlayerPetRow.level;
        element.max_exp = GetNeedExp(level);
        element.need_exp = element.max_exp - exp;
        return element;
    }

    /// <summary>
    /// Sum of the five main stats; the strength shown for enemies.
    /// </summary>
    public int GetStrengh()
    {
        return Hp + Atk + MAtk + Def + Speed;
    }

    public int Rating { get { return GetStrengh(); } }
    #endregion

    #region Stats
    public int Hp { get { return mPetElement.hp; } }
    public int Atk { get { return mPetElement.atk; } }
    public int Def { get { return mPetElement.def; } }
    public int MAtk { get { return mPetElement.matk; } }
    public int Speed { get { return mPetElement.spd; } }

    /// <summary>
    /// The stats with the foods fed on the client counted in, as the training screens show them.
    /// </summary>
    public int CurHp { get { return GetBasicPetElementDataWithTrainFoods().hp; } }
    public int CurAtk { get { return GetBasicPetElementDataWithTrainFoods().atk; } }
    public int CurDef { get { return GetBasicPetElementDataWithTrainFoods().def; } }
    public int CurMatk { get { return GetBasicPetElementDataWithTrainFoods().matk; } }
    public int CurSpeed { get { return GetBasicPetElementDataWithTrainFoods().spd; } }

    /// <summary>
    /// Energy gained per tick on top of the battle's base rate.
    /// </summary>
    public int Anger { get { return mPetElement.anger; } }
    public int StartAnger { get { return mParamRow == null ? 0 : mParamRow.start_anger; } }
    public int ActionMax { get { return mParamRow != null && mParamRow.action_max > 0 ? mParamRow.action_max : DefaultActionMax; } }
    public int AtkHit { get { return mPetElement.atk_hit; } }
    /// <summary>
    /// Buff hit of the buff skill's level bonus.
    /// </summary>
    public int BuffHit { get { return mPlayerPetRow.buff_skill_level_bonus.buff_hit; } }
    public int CriticalStrikeChance { get { return mPetElement.critical_strike_chance; } }
    /// <summary>
    /// Percent values as fractions: cure 20 heals 0.2 more, critical 50 adds 0.5 to a crit.
    /// </summary>
    public float Cure { get { return mPetElement.cure / 100f; } }
    public float CriticalDamage { get { return mPetElement.critical / 100f; } }

    /// <summary>
    /// An NPC uses its ultra skill only when its param row says so; a pet needs an ultra skill.
    /// </summary>
    public bool CanUseUltra
    {
        get
        {
            if (mPetRow == null || mPetRow.ultra_skill_id <= 0)
                return false;
            return mParamRow == null || mParamRow.is_ultra > 0;
        }
    }

    /// <summary>
    /// The ultra skill's casting time, shortened in step with its level up to
    /// UltraSkillMaxCastingTimeShorten at the top skill level.
    /// </summary>
    public float UltraSkillCastingTime
    {
        get
        {
            skill.row row = mPetRow == null ? null : mPetRow.UltraSkillRow;
            if (row == null)
                return 0f;
            float time = row.casting_time;
            int maxLevel = GetMaxSkillLevel(PetSkillType.ultra_skill);
            if (maxLevel > 1)
            {
                float shorten = Singleton<MiscellaneousService>.Instance.GetValue<float>(MiscellaneousConfig.UltraSkillMaxCastingTimeShorten);
                int level = Math.Min(mPlayerPetRow.ultra_skill_level, maxLevel);
                time -= shorten * (level - 1) / (maxLevel - 1);
            }
            return Math.Max(0f, time);
        }
    }

    /// <summary>
    /// Elemental attack and defence for a skill element, as fractions: the element's own value
    /// plus the "all" value, in percent.
    /// </summary>
    public float GetElementAtk(Element element)
    {
        int value = mPetElement.matk_all;
        switch (element)
        {
            case Element.Fire: value += mPetElement.matk_fire; break;
            case Element.Wood: value += mPetElement.matk_forrest; break;
            case Element.Earth: value += mPetElement.matk_earth; break;
            case Element.Lightning: value += mPetElement.matk_thounder; break;
            case Element.Water: value += mPetElement.matk_forzen; break;
            case Element.Dark: value += mPetElement.matk_dark; break;
        }
        return value / 100f;
    }

    public float GetElementDef(Element element)
    {
        int value = mPetElement.mdef_all;
        switch (element)
        {
            case Element.Fire: value += mPetElement.mdef_fire; break;
            case Element.Wood: value += mPetElement.mdef_forrest; break;
            case Element.Earth: value += mPetElement.mdef_earth; break;
            case Element.Lightning: value += mPetElement.mdef_thounder; break;
            case Element.Water: value += mPetElement.mdef_forzen; break;
            case Element.Dark: value += mPetElement.mdef_dark; break;
        }
        return value / 100f;
    }
    #endregion

    #region Skill
    public CyterixSTL.List<int> AddSkillLevelPack { get { return mAddSkillLevelPack; } }

    private int GetSkillLevel(PetSkillType type)
    {
        switch (type)
        {
            case PetSkillType.atk_skill: return mPlayerPetRow.atk_skill_level;
            case PetSkillType.magic_skill: return mPlayerPetRow.magic_skill_level;
            case PetSkillType.buff_skill: return mPlayerPetRow.buff_skill_level;
            case PetSkillType.ultra_skill: return mPlayerPetRow.ultra_skill_level;
            default: return 1;
        }
    }

    private void SetSkillLevel(PetSkillType type, int level)
    {
        switch (type)
        {
            case PetSkillType.atk_skill: mPlayerPetRow.atk_skill_level = level; break;
            case PetSkillType.magic_skill: mPlayerPetRow.magic_skill_level = level; break;
            case PetSkillType.buff_skill: mPlayerPetRow.buff_skill_level = level; break;
            case PetSkillType.ultra_skill: mPlayerPetRow.ultra_skill_level = level; break;
        }
    }

    private skill.row GetSkillRow(PetSkillType type)
    {
        if (mPetRow == null)
            return null;
        switch (type)
        {
            case PetSkillType.atk_skill: return mPetRow.AtkSkillRow;
            case PetSkillType.magic_skill: return mPetRow.MagicSkillRow;
            case PetSkillType.buff_skill: return mPetRow.BuffSkillRow;
            case PetSkillType.ultra_skill: return mPetRow.UltraSkillRow;
            case PetSkillType.coop_skill: return mPetRow.CoopSkillRow;
            default: return null;
        }
    }

    /// <summary>
    /// The coop skill has no level, so it has no bonus.
    /// </summary>
    private player_pet.SkillLevelBonus GetSkillLevelBonus(PetSkillType type)
    {
        switch (type)
        {
            case PetSkillType.atk_skill: return mPlayerPetRow.atk_skill_level_bonus;
            case PetSkillType.magic_skill: return mPlayerPetRow.magic_skill_level_bonus;
            case PetSkillType.buff_skill: return mPlayerPetRow.buff_skill_level_bonus;
            case PetSkillType.ultra_skill: return mPlayerPetRow.ultra_skill_level_bonus;
            default: return null;
        }
    }

    /// <summary>
    /// Max_X_Skill_Level of the skill type; 0 (unset) means the pet level alone limits it.
    /// </summary>
    private static int GetMaxSkillLevel(PetSkillType type)
    {
        switch (type)
        {
            case PetSkillType.atk_skill: return Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Max_Atk_Skill_Level);
            case PetSkillType.magic_skill: return Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Max_Magic_Skill_Level);
            case PetSkillType.buff_skill: return Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Max_Buff_Skill_Level);
            case PetSkillType.ultra_skill: return Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Max_Ultra_Skill_Level);
            default: return 0;
        }
    }

    /// <summary>
    /// Brings every skill's level bonus up to its skill level and commits it.
    /// </summary>
    public void UpdatePetSkillLevel()
    {
        if (mPetRow != null)
            mPlayerPetRow.UpdateLevelBonus(mPetRow);
    }

    /// <summary>
    /// A skill can go up while its level is below the pet's level and below its maximum; buff and
    /// ultra skills also wait for their start level.
    /// </summary>
    public bool IsCanAddSkillLevel(PetSkillType type)
    {
        if (GetSkillRow(type) == null || GetSkillLevelBonus(type) == null)
            return false;
        int level = GetSkillLevel(type);
        if (level >= mPlayerPetRow.level)
            return false;
        int maxLevel = GetMaxSkillLevel(type);
        if (maxLevel > 0 && level >= maxLevel)
            return false;
        switch (type)
        {
            case PetSkillType.buff_skill:
                return mPlayerPetRow.level >= Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Buff_Skill_Upgrade_Start_Level);
            case PetSkillType.ultra_skill:
                return mPlayerPetRow.level >= Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Ultra_Skill_Upgrade_Start_Level);
        }
        return true;
    }

    /// <summary>
    /// Coin to raise the skill from its current level: basic cost + multiple cost * level.
    /// </summary>
    public int GetAddSkillLevelRequireCost(PetSkillType type)
    {
        MiscellaneousConfig basic;
        MiscellaneousConfig multiple;
        switch (type)
        {
            case PetSkillType.atk_skill: basic = MiscellaneousConfig.Atk_Skill_Add_Basic_Cost; multiple = MiscellaneousConfig.Atk_Skill_Add_Multiple_Cost; break;
            case PetSkillType.magic_skill: basic = MiscellaneousConfig.Magic_Skill_Add_Basic_Cost; multiple = MiscellaneousConfig.Magic_Skill_Add_Multiple_Cost; break;
            case PetSkillType.buff_skill: basic = MiscellaneousConfig.Buff_Skill_Add_Basic_Cost; multiple = MiscellaneousConfig.Buff_Skill_Add_Multiple_Cost; break;
            case PetSkillType.ultra_skill: basic = MiscellaneousConfig.Ultra_Skill_Add_Basic_Cost; multiple = MiscellaneousConfig.Ultra_Skill_Add_Multiple_Cost; break;
            default: return 0;
        }
        return Singleton<MiscellaneousService>.Instance.GetValue<int>(basic) + Singleton<MiscellaneousService>.Instance.GetValue<int>(multiple) * GetSkillLevel(type);
    }

    /// <summary>
    /// Raises the skill one level on the client: the new level's bonuses go into the unrealized
    /// values (showMap gets the gains to show) and the type joins AddSkillLevelPack, which
    /// PlayerPetService sends and commits or rolls back on the reply.
    /// </summary>
    public void AddSkillLevel(PetSkillType type, CyterixSTL.Dictionary<SkillShowType, int> showMap)
    {
        player_pet.SkillLevelBonus bonus = GetSkillLevelBonus(type);
        skill.row skillRow = GetSkillRow(type);
        if (bonus == null || skillRow == null)
            return;
        InstanceService<PlayerDataService>.Instance.ConsumeSelfResource(ResourceType.coin, GetAddSkillLevelRequireCost(type));
        int level = GetSkillLevel(type) + 1;
        SetSkillLevel(type, level);
        mPlayerPetRow.UpdateLevelBonusForType(skillRow.id, level, bonus, showMap);
        mAddSkillLevelPack.Add((int)type);
    }

    /// <summary>
    /// The skill's value of one kind with the level bonus (pending levels included), e.g. power =
    /// atk_base + bonus power.
    /// </summary>
    public int CalculateFinalSkiller(PetSkillType type, SkillShowType showType)
    {
        skill.row skillRow = GetSkillRow(type);
        if (skillRow == null)
            return 0;
        player_pet.SkillLevelBonus bonus = GetSkillLevelBonus(type);
        switch (showType)
        {
            case SkillShowType.power: return skillRow.atk_base + (bonus == null ? 0 : bonus.unrealized_power);
            case SkillShowType.crt: return skillRow.crt + (bonus == null ? 0 : bonus.unrealized_crt);
            case SkillShowType.hit: return skillRow.hit + (bonus == null ? 0 : bonus.unrealized_hit);
            case SkillShowType.buff_hit: return skillRow.buff_hit + (bonus == null ? 0 : bonus.unrealized_buff_hit);
            default: return 0;
        }
    }

    /// <summary>
    /// The skill's info text, formatted with {0} power, {1} hit count, {2} level, {3} crt and
    /// {4} hit.
    /// </summary>
    public string GetSkillInfo(PetSkillType type)
    {
        skill.row skillRow = GetSkillRow(type);
        if (skillRow == null)
            return string.Empty;
        string text = Singleton<TextService>.Instance.GetText(skillRow.skill_info);
        return CyterixConvert.StringFormat(text, Math.Abs(CalculateFinalSkiller(type, SkillShowType.power)), skillRow.count, GetSkillLevel(type),
            CalculateFinalSkiller(type, SkillShowType.crt), CalculateFinalSkiller(type, SkillShowType.hit));
    }
    #endregion

    #region Attitude and personality
    /// <summary>
    /// At the end attitude of the species' grade (attitude_grade), or where no higher attitude row
    /// exists.
    /// </summary>
    public bool IsMaxAttitude()
    {
        PetService petService = InstanceService<PetService>.Instance;
        attitude_grade.row gradeRow = mPetRow == null ? null : petService.GetAttitudeGradeTableRow((int)mPetRow.Grade);
        if (gradeRow != null && gradeRow.end_attitude_id > 0 && mPlayerPetRow.attitude_id >= gradeRow.end_attitude_id)
            return true;
        return petService.GetAttitudeTableRow(mPlayerPetRow.attitude_id + 1) == null;
    }

    public void UpgradeAttitude()
    {
        if (IsMaxAttitude())
            return;
        mPlayerPetRow.attitude_id++;
        mPlayerPetRow.attitude_exp = 0;
    }

    public bool IsCanChangePersonality(personality.row row)
    {
        return row != null && row.id != mPlayerPetRow.personality_id;
    }

    public void ChangePersonality(personality.row row)
    {
        if (row == null)
            return;
        mPlayerPetRow.personality_id = row.id;
        SetPetElement();
    }
    #endregion

    #region Train items
    public CyterixSTL.Dictionary<ItemType, CyterixSTL.List<PlayerItemInfo>> TrainItems { get { return mTrainItems; } }

    public CyterixSTL.List<PlayerItemInfo> GetTrainItems(ItemType type)
    {
        CyterixSTL.List<PlayerItemInfo> list;
        if (!mTrainItems.TryGetValue(type, out list))
        {
            list = new CyterixSTL.List<PlayerItemInfo>();
            mTrainItems.Add(type, list);
        }
        return list;
    }

    private static item_train.row GetTrainRow(int itemId)
    {
        return InstanceService<ItemService>.Instance.GetmItemTrainTableRow(itemId);
    }

    private static bool IsExpBook(PlayerItemInfo info)
    {
        item_train.row row = GetTrainRow(info.itemId);
        return row != null && row.type == ItemTrainType.exp_book;
    }

    private static int GetAffectValue(item_train.row row, ItemAffectType type)
    {
        int value = 0;
        if (row.affect_type1 == type) value += row.affect_value1;
        if (row.affect_type2 == type) value += row.affect_value2;
        if (row.affect_type3 == type) value += row.affect_value3;
        return value;
    }

    /// <summary>
    /// Exp of the exp books waiting for the server.
    /// </summary>
    private int GetPendingExp()
    {
        int exp = 0;
        foreach (PlayerItemInfo info in GetTrainItems(ItemType.train))
        {
            item_train.row row = GetTrainRow(info.itemId);
            if (row != null && row.type == ItemTrainType.exp_book)
                exp += GetAffectValue(row, ItemAffectType.exp) * Math.Max(1, info.use_count);
        }
        return exp;
    }

    /// <summary>
    /// A slot is fed when the row holds a food in it, or a food for it waits for the server.
    /// </summary>
    public bool IsAlreadyFeed(int index, ItemType type)
    {
        int[] ids = mPlayerPetRow.TrainItemIds;
        if (index >= 0 && index < ids.Length && ids[index] > 0)
            return true;
        foreach (PlayerItemInfo info in GetTrainItems(type))
        {
            if (info.index == index && !IsExpBook(info))
                return true;
        }
        return false;
    }

    public bool IsAlreadyFeed(player_item.row row, int index)
    {
        return IsAlreadyFeed(index, row == null ? ItemType.train : row.item_type);
    }

    /// <summary>
    /// The item is the food of slot index for the pet's star level, and the pet's level allows
    /// feeding at that star.
    /// </summary>
    public bool CanFeed(int index, player_item.row row)
    {
        if (row == null || row.item_type != ItemType.train)
            return false;
        pet_train_food.row foodRow = InstanceService<PetService>.Instance.GetPetTrainFoodRow(this);
        if (foodRow == null || !foodRow.isOkToTrain(row.item_id, index))
            return false;
        return InstanceService<PlayerPetService>.Instance.IsCanFeedFood(mPlayerPetRow.star_level, mPlayerPetRow.level);
    }

    /// <summary>
    /// Feeds a food into slot index on the client: one item is taken from the bag and the food
    /// waits in TrainItems until SaveTrain sends it.
    /// </summary>
    public void TrainItem(player_item.row row, int index)
    {
        if (row == null || IsAlreadyFeed(row, index))
            return;
        if (!InstanceService<PlayerItemService>.Instance.UsePlayerItemFromClient(row))
            return;
        GetTrainItems(row.item_type).Add(new PlayerItemInfo(row, index, row.item_type));
    }

    /// <summary>
    /// Gives the waiting items of type back to the bag and drops them.
    /// </summary>
    public void CancelTrainItem(ItemType type)
    {
        CyterixSTL.List<PlayerItemInfo> list = GetTrainItems(type);
        for (int i = list.Count - 1; i >= 0; i--)
        {
            if (IsExpBook(list[i]))
                continue;
            player_item.row row = list[i].PlayerItemRow;
            if (row != null)
                InstanceService<PlayerItemService>.Instance.CancelUsePlayerItemFromClient(row);
            list.RemoveAt(i);
        }
    }

    /// <summary>
    /// The server took the foods: their affects become the row's trained bonuses and their ids
    /// fill the row's food slots.
    /// </summary>
    public void RealTrainItem()
    {
        CyterixSTL.List<PlayerItemInfo> list = GetTrainItems(ItemType.train);
        for (int i = list.Count - 1; i >= 0; i--)
        {
            PlayerItemInfo info = list[i];
            item_train.row row = GetTrainRow(info.itemId);
            if (row == null || row.type == ItemTrainType.exp_book)
                continue;
            PetElement element = new PetElement();
            element.AddValue(ref element, row.affect_type1, row.affect_value1);
            element.AddValue(ref element, row.affect_type2, row.affect_value2);
            element.AddValue(ref element, row.affect_type3, row.affect_value3);
            mPlayerPetRow.hp_bonus += element.hp;
            mPlayerPetRow.atk_bonus += element.atk;
            mPlayerPetRow.def_bonus += element.def;
            mPlayerPetRow.matk_bonus += element.matk;
            mPlayerPetRow.spd_bonus += element.spd;
            mPlayerPetRow.anger += element.anger;
            mPlayerPetRow.cure += element.cure;
            mPlayerPetRow.critical_strike_chance += element.critical_strike_chance;
            mPlayerPetRow.atk_hit += element.atk_hit;
            if (info.index >= 0 && info.index < mPlayerPetRow.TrainItemIds.Length)
                mPlayerPetRow.SetTrainItemId(info.itemId, info.index);
            list.RemoveAt(i);
        }
        mPlayerPetRow.train_item_ids = string.Join(",", Array.ConvertAll(mPlayerPetRow.TrainItemIds, id => id.ToString()));
        SetPetElement();
    }

    /// <summary>
    /// Sends the foods and equipment waiting on this pet. False when nothing waits.
    /// </summary>
    public bool SaveTrain()
    {
        CyterixSTL.Dictionary<ItemType, CyterixSTL.List<PlayerItemInfo>> items = new CyterixSTL.Dictionary<ItemType, CyterixSTL.List<PlayerItemInfo>>();
        foreach (ItemType type in mTrainItems.Keys)
        {
            CyterixSTL.List<PlayerItemInfo> list = new CyterixSTL.List<PlayerItemInfo>();
            foreach (PlayerItemInfo info in mTrainItems[type])
            {
                if (type != ItemType.train || !IsExpBook(info))
                    list.Add(info);
            }
            if (list.Count > 0)
                items.Add(type, list);
        }
        return InstanceService<PlayerItemService>.Instance.UsePlayerItemFromServer(this, items);
    }

    /// <summary>
    /// Has the pet been raised at all: foods eaten, a star gained, a skill or a reinforce level
    /// raised.
    /// </summary>
    public bool HasTrained()
    {
        foreach (int id in mPlayerPetRow.TrainItemIds)
        {
            if (id > 0)
                return true;
        }
        if (mPlayerPetRow.star_level > 1)
            return true;
        if (mPlayerPetRow.atk_skill_level > 1 || mPlayerPetRow.magic_skill_level > 1 || mPlayerPetRow.buff_skill_level > 1 || mPlayerPetRow.ultra_skill_level > 1)
            return true;
        foreach (int level in GetReinforceLevels())
        {
            if (level > 0)
                return true;
        }
        return false;
    }
    #endregion

    #region Exp book
    /// <summary>
    /// Queues one exp book (the caller takes it from the bag); its exp is added when the server
    /// confirms (RealUseExpBook).
    /// </summary>
    public void UseExpBook(player_item.row row)
    {
        if (row == null)
            return;
        CyterixSTL.List<PlayerItemInfo> list = GetTrainItems(ItemType.train);
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].player_item_id == row.id)
            {
                PlayerItemInfo info = list[i];
                info.use_count++;
                list[i] = info;
                return;
            }
        }
        list.Add(new PlayerItemInfo(row, 0, row.item_type));
    }

    public void RealUseExpBook()
    {
        int exp = GetPendingExp();
        RemoveExpBooks();
        AddExp(exp);
    }

    public void UseExpBookFail()
    {
        RemoveExpBooks();
    }

    private void RemoveExpBooks()
    {
        CyterixSTL.List<PlayerItemInfo> list = GetTrainItems(ItemType.train);
        for (int i = list.Count - 1; i >= 0; i--)
        {
            if (IsExpBook(list[i]))
                list.RemoveAt(i);
        }
    }
    #endregion

    #region Star
    /// <summary>
    /// A star can be gained while the pet's train table has a food for the next star, and the pet's
    /// level allows feeding at its star.
    /// </summary>
    public bool CanUpgradeStar()
    {
        pet_train.row trainRow = InstanceService<PetService>.Instance.GetPetTrainRow(this);
        if (trainRow == null || trainRow.GetTrainFoodId(mPlayerPetRow.star_level + 1) <= 0)
            return false;
        return InstanceService<PlayerPetService>.Instance.IsCanFeedFood(mPlayerPetRow.star_level, mPlayerPetRow.level);
    }

    /// <summary>
    /// Sends the waiting foods with the star upgrade; RealUpgradeStar follows on success.
    /// </summary>
    public void UpgradeStar()
    {
        CyterixSTL.Dictionary<ItemType, CyterixSTL.List<PlayerItemInfo>> items = new CyterixSTL.Dictionary<ItemType, CyterixSTL.List<PlayerItemInfo>>();
        CyterixSTL.List<PlayerItemInfo> foods = new CyterixSTL.List<PlayerItemInfo>();
        foreach (PlayerItemInfo info in GetTrainItems(ItemType.train))
        {
            if (!IsExpBook(info))
                foods.Add(info);
        }
        if (foods.Count > 0)
            items.Add(ItemType.train, foods);
        InstanceService<PlayerItemService>.Instance.UsePlayerItemFromServer(this, items, true);
    }

    /// <summary>
    /// One star more; the food slots empty for the next star's foods, the bonuses they gave stay.
    /// </summary>
    public void RealUpgradeStar()
    {
        mPlayerPetRow.star_level++;
        mPlayerPetRow.ResetTrainItemIds();
        mPlayerPetRow.train_item_ids = string.Empty;
        SetPetElement();
    }
    #endregion

    #region Equip
    /// <summary>
    /// The confirmed equipment. Only a pet with equipment ids looks items up, through the source
    /// its ascription names.
    /// </summary>
    private item_equip.row[] Equips
    {
        get
        {
            if (mEquips == null)
            {
                if (mPlayerPetRow.equipment1_id > 0 || mPlayerPetRow.equipment2_id > 0 || mPlayerPetRow.equipment3_id > 0)
                    mEquips = (item_equip.row[])mPlayerPetRow.GetEquips(mAscription).Clone();
                else
                    mEquips = new item_equip.row[EquipCount];
            }
            return mEquips;
        }
    }

    /// <summary>
    /// The equipment in slot pos, a change waiting for the server included.
    /// </summary>
    public item_equip.row GetEquip(int pos)
    {
        if (pos < 0 || pos >= EquipCount)
            return null;
        if (mIsEquipChanged[pos])
            return mChangedEquips[pos];
        return Equips[pos];
    }

    public buff.row[] GetEquipBuffs()
    {
        CyterixSTL.List<buff.row> buffs = new CyterixSTL.List<buff.row>();
        for (int i = 0; i < EquipCount; i++)
        {
            item_equip.row equip = GetEquip(i);
            if (equip != null)
                buffs.AddRange(equip.GetBuffs());
        }
        return buffs.ToArray();
    }

    private void RemoveEquipInfo(int pos)
    {
        CyterixSTL.List<PlayerItemInfo> list = GetTrainItems(ItemType.equip);
        for (int i = list.Count - 1; i >= 0; i--)
        {
            if (list[i].index == pos)
                list.RemoveAt(i);
        }
    }

    /// <summary>
    /// Takes off slot pos on the client; a confirmed item is sent as a take-off (player item id
    /// -1), a waiting one just goes back.
    /// </summary>
    public void UnEquipItem(int pos)
    {
        if (pos < 0 || pos >= EquipCount)
            return;
        PlayerItemService itemService = InstanceService<PlayerItemService>.Instance;
        if (mIsEquipChanged[pos] && mChangedEquipItems[pos] != null)
            itemService.UnEquipPet(mChangedEquipItems[pos]);
        RemoveEquipInfo(pos);
        mChangedEquipItems[pos] = null;
        mChangedEquips[pos] = null;
        mIsEquipChanged[pos] = Equips[pos] != null;
        if (mIsEquipChanged[pos])
            GetTrainItems(ItemType.equip).Add(new PlayerItemInfo(null, pos, ItemType.equip));
    }

    /// <summary>
    /// Puts row on slot pos on the client; SaveTrain sends it.
    /// </summary>
    public void EquipItem(player_item.row row, int pos)
    {
        if (row == null || pos < 0 || pos >= EquipCount)
            return;
        item_equip.row equip = row.Item as item_equip.row;
        if (equip == null || !InstanceService<PlayerItemService>.Instance.EquipPet(row))
            return;
        RemoveEquipInfo(pos);
        mChangedEquipItems[pos] = row;
        mChangedEquips[pos] = equip;
        mIsEquipChanged[pos] = true;
        GetTrainItems(ItemType.equip).Add(new PlayerItemInfo(row, pos, ItemType.equip));
    }

    /// <summary>
    /// The server took the equipment changes: they become the pet's equipment, and the items
    /// they replace or take off are free again.
    /// </summary>
    public void RealEquipItem()
    {
        for (int pos = 0; pos < EquipCount; pos++)
        {
            if (!mIsEquipChanged[pos])
                continue;
            Equips[pos] = mChangedEquips[pos];
            mPlayerPetRow.GetEquips(mAscription)[pos] = mChangedEquips[pos];
            int id = mChangedEquipItems[pos] == null ? 0 : mChangedEquipItems[pos].id;
            int previousId = new[] { mPlayerPetRow.equipment1_id, mPlayerPetRow.equipment2_id, mPlayerPetRow.equipment3_id }[pos];
            if (previousId > 0)
                InstanceService<PlayerItemService>.Instance.UnEquipPet(previousId);
            switch (pos)
            {
                case 0: mPlayerPetRow.equipment1_id = id; break;
                case 1: mPlayerPetRow.equipment2_id = id; break;
                case 2: mPlayerPetRow.equipment3_id = id; break;
            }
        }
        ClearEquipChanges();
        SetPetElement();
    }

    /// <summary>
    /// The server refused: the items chosen go back to the bag and the confirmed ones stay on.
    /// </summary>
    public void EquipFail()
    {
        PlayerItemService itemService = InstanceService<PlayerItemService>.Instance;
        for (int pos = 0; pos < EquipCount; pos++)
        {
            if (mIsEquipChanged[pos] && mChangedEquipItems[pos] != null)
                itemService.UnEquipPet(mChangedEquipItems[pos]);
        }
        ClearEquipChanges();
        SetPetElement();
    }

    private void ClearEquipChanges()
    {
        for (int pos = 0; pos < EquipCount; pos++)
        {
            mIsEquipChanged[pos] = false;
            mChangedEquips[pos] = null;
            mChangedEquipItems[pos] = null;
        }
        GetTrainItems(ItemType.equip).Clear();
    }
    #endregion

    #region Reinforce
    private static ReinforceType[] GetReinforceTypes(ReinforceType type)
    {
        if (type == ReinforceType.all)
            return new ReinforceType[] { ReinforceType.hp, ReinforceType.atk, ReinforceType.matk, ReinforceType.def, ReinforceType.spd };
        return new ReinforceType[] { type };
    }

    /// <summary>
    /// Reinforce levels in slot order hp, atk, matk, def, spd (slot = type - 1).
    /// </summary>
    public int[] GetReinforceLevels()
    {
        int[] levels = new int[ReinforceCount];
        for (int i = 0; i < ReinforceCount; i++)
            levels[i] = mPlayerPetRow.GetReinforceLevel((ReinforceType)(i + 1));
        return levels;
    }

    public int[] GetReinforceExps()
    {
        int[] exps = new int[ReinforceCount];
        for (int i = 0; i < ReinforceCount; i++)
            exps[i] = mPlayerPetRow.GetReinforceExp((ReinforceType)(i + 1));
        return exps;
    }

    public void SetReinforceElement(int[] levels, int[] exps)
    {
        for (int i = 0; i < ReinforceCount; i++)
        {
            mPlayerPetRow.SetReinforceLevel((ReinforceType)(i + 1), levels[i]);
            mPlayerPetRow.SetReinforceExp((ReinforceType)(i + 1), exps[i]);
        }
        SetPetElement();
    }

    /// <summary>
    /// Every stat back to stage 1 (the reset of the exceeded limits).
    /// </summary>
    public void ResetStage()
    {
        mPlayerPetRow.SetReinLimit(new int[0]);
    }

    /// <summary>
    /// Where feeding feedPets would take the reinforce of type: for each stat of type (one, or five
    /// for all) the level and the exp left toward the next level. The feeds' exp comes from their
    /// race and grade; levels stop at the cap of the pet's stage, one stage more when isExceed and
    /// the pet may still exceed.
    /// </summary>
    public void CalculateReinforce(out int[] levels, out int[] exps, CyterixSTL.List<PetData> feedPets, ReinforceType type, bool isExceed)
    {
        PetService petService = InstanceService<PetService>.Instance;
        ReinforceType[] types = GetReinforceTypes(type);
        levels = new int[types.Length];
        exps = new int[types.Length];
        for (int t = 0; t < types.Length; t++)
        {
            ReinforceType stat = types[t];
            int level = mPlayerPetRow.GetReinforceLevel(stat);
            int exp = mPlayerPetRow.GetReinforceExp(stat);
            if (feedPets != null)
            {
                for (int i = 0; i < feedPets.Count; i++)
                {
                    if (feedPets[i] != null && feedPets[i].PetRow != null)
                        exp += petService.GetReinforceExp(stat, feedPets[i].Race, feedPets[i].PetRow.Grade);
                }
            }

            int stage = mPlayerPetRow.GetReinforceMaxStage(stat);
            if (isExceed && mPlayerPetRow.getTotalReinforceCount() < PlayerPetService.TotalReinforceLimit)
                stage = Math.Min(stage + 1, PlayerPetService.ReinforceStageLimit);
            int maxLevel = petService.GetMaxLevelByStage(stat, stage);

            reinforce_level.row next = petService.GetReinforceLevelRow(stat, level + 1);
            while (next != null && level < maxLevel && exp >= next.need_exp)
            {
                exp -= next.need_exp;
                level++;
                next = petService.GetReinforceLevelRow(stat, level + 1);
            }
            levels[t] = level;
            exps[t] = exp;
        }
    }

    /// <summary>
    /// Percent multiplier of the species grade on reinforce costs (Pet_Grade_X_Multiply); unset
    /// counts as 100.
    /// </summary>
    private int GetGradeMultiply()
    {
        MiscellaneousConfig config;
        switch (mPetRow == null ? GradeType.None : mPetRow.Grade)
        {
            case GradeType.S: config = MiscellaneousConfig.Pet_Grade_S_Multiply; break;
            case GradeType.A: config = MiscellaneousConfig.Pet_Grade_A_Multiply; break;
            case GradeType.B: config = MiscellaneousConfig.Pet_Grade_B_Multiply; break;
            case GradeType.C: config = MiscellaneousConfig.Pet_Grade_C_Multiply; break;
            case GradeType.D: config = MiscellaneousConfig.Pet_Grade_D_Multiply; break;
            case GradeType.E: config = MiscellaneousConfig.Pet_Grade_E_Multiply; break;
            default: return 100;
        }
        int multiply = Singleton<MiscellaneousService>.Instance.GetValue<int>(config);
        return multiply > 0 ? multiply : 100;
    }

    /// <summary>
    /// Coin for feeding feedCount pets into type: per feed the base cost plus the additional cost
    /// for each reinforce level the stat(s) already have, times the grade multiplier in percent.
    /// E.g. base 100, additional 10, atk level 3, two feeds, multiplier 100: 2 * (100 + 30) = 260.
    /// </summary>
    public int GetReinforceNeedResource(int feedCount, ReinforceType type)
    {
        int level = 0;
        foreach (ReinforceType stat in GetReinforceTypes(type))
            level += mPlayerPetRow.GetReinforceLevel(stat);
        int baseCost = Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Pet_Reinforce_Feed_Base_Cost);
        int additionalCost = Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Pet_Reinforce_Feed_Additional_Cost);
        return feedCount * (baseCost + additionalCost * level) * GetGradeMultiply() / 100;
    }

    /// <summary>
    /// Coin to break the stage limit of exceedType: Exceed_Reinforce_Limit_1_Cost from stage 1,
    /// _2_Cost from stage 2; nothing beyond.
    /// </summary>
    public int GetExceedReinforceNeedResource(ReinforceType exceedType, CyterixSTL.List<PetData> feedPets)
    {
        if (feedPets == null || feedPets.Count == 0)
            return 0;
        switch (mPlayerPetRow.GetReinforceMaxStage(exceedType))
        {
            case 1: return Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Exceed_Reinforce_Limit_1_Cost);
            case 2: return Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Exceed_Reinforce_Limit_2_Cost);
            default: return 0;
        }
    }

    /// <summary>
    /// Gem to reset the exceeded limits.
    /// </summary>
    public int GetResetReinforceNeedResource()
    {
        return Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Reset_Exceed_Reinforce_Limit_Cost_Gem);
    }

    public ErrorType IsCanResetReinforce()
    {
        if (mPlayerPetRow.getTotalReinforceCount() <= 0)
            return ErrorType.NoPetReinforceExceedBefore;
        return ErrorType.None;
    }

    /// <summary>
    /// Checks, in order: the pet's exceed count, the stat's stage, whether the feed may be given
    /// (main pet, story pet, team member), and that the feed has the pet's race and grade.
    /// </summary>
    public ErrorType IsCanExceedReinforce(ReinforceType exceedType, PetData feedPet)
    {
        if (mPlayerPetRow.getTotalReinforceCount() >= PlayerPetService.TotalReinforceLimit)
            return ErrorType.ReachPetReinforceExceedMaxCount;
        if (mPlayerPetRow.GetReinforceMaxStage(exceedType) >= PlayerPetService.ReinforceStageLimit)
            return ErrorType.ReachPetReinforceExceedMaxStage;
        if (feedPet == null)
            return ErrorType.NotTheSameRaceOrGrade;
        PlayerPetService playerPetService = InstanceService<PlayerPetService>.Instance;
        if (playerPetService.IsMainPet(feedPet.PlayerPetID))
            return ErrorType.CanNotUseMainPet;
        if (playerPetService.IsMainStoryPet(feedPet.PetId))
            return ErrorType.CanNotUseMainStoryPet;
        if (playerPetService.IsTeamOfMember(feedPet))
            return ErrorType.CanNotUseMemberOfTeam;
        if (feedPet.Race != Race || feedPet.PetRow == null || mPetRow == null || feedPet.PetRow.Grade != mPetRow.Grade)
            return ErrorType.NotTheSameRaceOrGrade;
        return ErrorType.None;
    }
    #endregion
}
