/*
 * Models an owned pet row and the bonus bookkeeping for its skills. Train item ids, equipment and
 * reinforce stage caps are decoded lazily from stored fields and cached on the row. Skill bonuses
 * are two-phase: UpdateLevelBonusForType accumulates into unrealized values level by level,
 * SaveUnrealizedValue commits them to the live fields, and ResetUnrealizedValue rolls the
 * unrealized side back, so previews can be built and discarded. SkillLevelBonus owns one
 * BuffLevelBonus per buff of its skill and cascades save and reset to them.
 */
using System;
using Cyterix;
using static Cyterix.TableService;

public class player_pet : Table
{
    public override TableRow CreateTableRow()
    {
        return new row();
    }

    public class row : TableRow
    {
        public int id = -1;

        public int account_id = -1;

        public int pet_id = -1;

        public string pet_name;

        public int skill_group_id;

        public int hp_bonus;

        public int atk_bonus;

        public int def_bonus;

        public int matk_bonus;

        public int spd_bonus;

        public int level;

        public int exp;

        public int is_view;

        public int attitude_id;

        public int attitude_exp;

        public int personality_id;

        public int strengthen_level;

        public int equipment1_id;

        public int equipment2_id;

        public int equipment3_id;

        public string train_item_ids;

        public int star_level;

        public int anger;

        public int cure;

        public int critical_strike_chance;

        public int atk_hit;

        public int atk_skill_level;

        public int magic_skill_level;

        public int buff_skill_level;

        public int ultra_skill_level;

        /// <summary>
        /// Each skill slot gets its own bonus object at construction, so these are non-null unless
        /// reassigned; UpdateLevelBonus, SaveLevelBonus and ReUpdateLevelBonus call into all four
        /// without null checks.
        /// </summary>
        public SkillLevelBonus atk_skill_level_bonus = new SkillLevelBonus();

        public SkillLevelBonus magic_skill_level_bonus = new SkillLevelBonus();

        public SkillLevelBonus buff_skill_level_bonus = new SkillLevelBonus();

        public SkillLevelBonus ultra_skill_level_bonus = new SkillLevelBonus();

        public int rein_hp_level;

        public int rein_hp_exp;
        /// <summary>
        /// Stage caps start at 1 per stat; ParseReinLimit and SetReinLimit add one for each
        /// matching entry.
        /// </summary>
        private int mReinAtkStage = 1;

        private int mReinMatkStage = 1;

        private int mReinDefStage = 1;

        private int mReinSpdStage = 1;

        public int rein_atk_level;

        public int rein_atk_exp;

        public int rein_matk_level;

        public int rein_matk_exp;

        public int rein_def_level;

        public int rein_def_exp;

        public int rein_spd_level;

        public int rein_spd_exp;

        /// <summary>
        /// Comma-joined stage increments; ParseReinLimit reads 1 to 5 as hp, atk, matk, def and
        /// spd, and SetReinLimit rewrites it.
        /// </summary>
        public string rein_limit;

        public int is_delete;

        public int is_lock;

        /// <summary>
        /// Decoded from train_item_ids on the first read of TrainItemIds and kept afterwards;
        /// ResetTrainItemIds zeroes it in place.
        /// </summary>
        private int[] mTrainItemIds;

        /// <summary>
        /// Built once by GetEquips and reused on every later call.
        /// </summary>
        private item_equip.row[] mEquips;

        /// <summary>
        /// Has no initializer, so it starts at 0, which ParseReinLimit takes as the sign that
        /// stages are not yet computed; every reset sets it to 1.
        /// </summary>
        private int mReinHpStage;

        public override object GetKey()
        {
            return this.id;
        }

        /// <summary>
        /// Sub key is the owning account; the main key is this row's id.
        /// </summary>
        public override object GetSubKey()
        {
            return this.account_id;
        }

        /// <summary>
        /// Returns the cached array if present; otherwise allocates or zeroes it and fills
        /// positions from the comma-separated train_item_ids. Example: "12,,7" sets positions 0 to
        /// 2 to 12, 0 and 7, since the empty entry fails TryParse and keeps 0, and remaining
        /// positions stay 0. The length is PlayerPetService.MaxTrainFoodCount, not the entry count.
        /// </summary>
        public int[] TrainItemIds
        {
            get
            {
                if (this.mTrainItemIds != null)
                {
                    return this.mTrainItemIds;
                }
                this.ResetTrainItemIds();
                // A null or empty string leaves every slot at 0, and the zeroed array is still
                // cached.
                if (string.IsNullOrEmpty(this.train_item_ids))
                {
                    return this.mTrainItemIds;
                }
                string[] array = this.train_item_ids.Split(new char[]
                {
                    ','
                });
                int i = 0;
                int num = array.Length;
                while (i < num)
                {
                    int num2;
                    if (int.TryParse(array[i], out num2))
                    {
                        this.mTrainItemIds[i] = num2;
                    }
                    i++;
                }
                return this.mTrainItemIds;
            }
        }

        /// <summary>
        /// Writes through the cached array, decoding train_item_ids first if needed; train_item_ids
        /// itself is not updated here.
        /// </summary>
        public void SetTrainItemId(int item_train_id, int index)
        {
            this.TrainItemIds[index] = item_train_id;
        }

        /// <summary>
        /// Allocates on first use; later calls zero in place, so references already handed out see
        /// the reset.
        /// </summary>
        public void ResetTrainItemIds()
        {
            if (this.mTrainItemIds == null)
            {
                this.mTrainItemIds = new int[PlayerPetService.MaxTrainFoodCount];
                return;
            }
            int i = 0;
            int num = this.mTrainItemIds.Length;
            while (i < num)
            {
                this.mTrainItemIds[i] = 0;
                i++;
            }
        }

        /// <summary>
        /// Resolves the three equipment slots into definition rows on the first call and caches
        /// them; later calls return the same array whatever ascription they pass. A slot whose item
        /// isn't found comes back null.
        /// </summary>
        public item_equip.row[] GetEquips(PetAscription ascription = PetAscription.self)
        {
            if (this.mEquips == null)
            {
                this.mEquips = new item_equip.row[]
                {
                    this.getEquip(this.equipment1_id, ascription),
                    this.getEquip(this.equipment2_id, ascription),
                    this.getEquip(this.equipment3_id, ascription)
                };
            }
            return this.mEquips;
        }

        /// <summary>
        /// Picks the source of the owned item row: PlayerItemService for self, ArenaService for
        /// arena and PlayerFriendService for other, the last two also given this pet's account_id.
        /// The found row's Item is cast to item_equip.row.
        /// </summary>
        private item_equip.row getEquip(int player_item_id, PetAscription ascription = PetAscription.self)
        {
            player_item.row row = null;
            switch (ascription)
            {
                case PetAscription.self:
                    row = InstanceService<PlayerItemService>.Instance.GetPlayerItemFromClient(player_item_id);
                    break;
                case PetAscription.arena:
                    row = InstanceService<ArenaService>.Instance.GetPlayerItem(this.account_id, player_item_id);
                    break;
                case PetAscription.other:
                    row = InstanceService<PlayerFriendService>.Instance.GetPlayerItem(this.account_id, player_item_id);
                    break;
            }
            if (row == null)
            {
                return null;
            }
            return (item_equip.row)row.Item;
        }

        /// <summary>
        /// Raises each of the four skill bonuses to the pet's current skill level, using the skill
        /// ids from pet_row, then commits the results. Only levels above the last unrealized level
        /// are applied, so repeated calls at the same level add nothing.
        /// </summary>
        public void UpdateLevelBonus(pet.row pet_row)
        {
            this.UpdateLevelBonusForType(pet_row.atk_skill_id, this.atk_skill_level, this.atk_skill_level_bonus, null);
            this.UpdateLevelBonusForType(pet_row.magic_skill_id, this.magic_skill_level, this.magic_skill_level_bonus, null);
            this.UpdateLevelBonusForType(pet_row.buff_skill_id, this.buff_skill_level, this.buff_skill_level_bonus, null);
            this.UpdateLevelBonusForType(pet_row.ultra_skill_id, this.ultra_skill_level, this.ultra_skill_level_bonus, null);
            this.SaveLevelBonus();
        }

        public void SaveLevelBonus()
        {
            this.atk_skill_level_bonus.SaveUnrealizedValue();
            this.magic_skill_level_bonus.SaveUnrealizedValue();
            this.buff_skill_level_bonus.SaveUnrealizedValue();
            this.ultra_skill_level_bonus.SaveUnrealizedValue();
        }

        /// <summary>
        /// Rolls unrealized values back to the committed ones before recomputing, so an uncommitted
        /// preview built through UpdateLevelBonusForType is discarded rather than stacked.
        /// </summary>
        public void ReUpdateLevelBonus(pet.row pet_row)
        {
            this.atk_skill_level_bonus.ResetUnrealizedValue();
            this.magic_skill_level_bonus.ResetUnrealizedValue();
            this.buff_skill_level_bonus.ResetUnrealizedValue();
            this.ultra_skill_level_bonus.ResetUnrealizedValue();
            this.UpdateLevelBonus(pet_row);
        }

        /// <summary>
        /// Steps unrealized_affect_level up one at a time until it reaches target_skill_level, at
        /// each new level applying the skill_upgrade rows whose period matches and advancing every
        /// buff's own level with its buff_upgrade rows. Example: from level 1 to target 3 the body
        /// runs for levels 2 and 3. Values go only to the unrealized side; showMap, when given,
        /// records the first value per display type.
        /// </summary>
        public void UpdateLevelBonusForType(int skill_id, int target_skill_level, SkillLevelBonus skill_level_bonus, CyterixSTL.Dictionary<SkillShowType, int> showMap = null)
        {
            while (skill_level_bonus.unrealized_affect_level < target_skill_level)
            {
                // Fetched inside the loop; an unknown skill_id ends the loop before the level is
                // raised, leaving the bonus at the level already reached.
                skill.row skill = InstanceService<SkillService>.Instance.GetSkill(skill_id);
                if (skill == null)
                {
                    break;
                }
                skill_level_bonus.unrealized_affect_level++;
                skill_upgrade.row[] skillUpgradeRows = InstanceService<SkillService>.Instance.GetSkillUpgradeRows(skill.level_affect_group_id, skill_level_bonus.unrealized_affect_level);
                for (int i = 0; i < skillUpgradeRows.Length; i++)
                {
                    if (skillUpgradeRows[i] != null)
                    {
                        if (this.IsNeedAddBonusThisLevel(skillUpgradeRows[i], skill_level_bonus.unrealized_affect_level))
                        {
                            skill_level_bonus.AddUnrealizedValue(skillUpgradeRows[i].value_type, skillUpgradeRows[i].value, showMap);
                        }
                    }
                }
                // The buff array is created on first need, sized to and typed from the skill's
                // BuffRows, and reused afterwards by the same indexes.
                if (skill.BuffRows.Length > 0)
                {
                    BuffLevelBonus[] array;
                    if (skill_level_bonus.buff_level_bonus == null)
                    {
                        array = new BuffLevelBonus[skill.BuffRows.Length];
                        for (int j = 0; j < array.Length; j++)
                        {
                            array[j] = new BuffLevelBonus();
                            array[j].buffType = skill.BuffRows[j].buff_type;
                        }
                        skill_level_bonus.buff_level_bonus = array;
                    }
                    else
                    {
                        array = skill_level_bonus.buff_level_bonus;
                    }
                    for (int k = 0; k < skill.BuffRows.Length; k++)
                    {
                        // Each buff advances one level per pass, in step with the skill level.
                        array[k].unrealized_affect_level++;
                        int level_affect_group_id = skill.BuffRows[k].level_affect_group_id;
                        buff_upgrade.row[] buffUpgradeRows = InstanceService<SkillService>.Instance.GetBuffUpgradeRows(level_affect_group_id, array[k].unrealized_affect_level);
                        for (int l = 0; l < buffUpgradeRows.Length; l++)
                        {
                            if (buffUpgradeRows[l] != null)
                            {
                                buff_upgrade.row row = buffUpgradeRows[l];
                                if (this.IsNeedAddBonusThisLevel(row, array[k].unrealized_affect_level))
                                {
                                    array[k].AddUnrealizedValue(row.value_type, row.value, showMap);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True on every level_period-th level counted from upgradeRow.level + 1. Example: level 1
        /// with period 2 applies at levels 2, 4 and 6 and skips 3 and 5.
        /// </summary>
        private bool IsNeedAddBonusThisLevel(skill_upgrade.row upgradeRow, int level)
        {
            return (level - (upgradeRow.level + 1)) % upgradeRow.level_period == 0;
        }

        /// <summary>
        /// Same rule for buff upgrade rows.
        /// </summary>
        private bool IsNeedAddBonusThisLevel(buff_upgrade.row upgradeRow, int level)
        {
            return (level - (upgradeRow.level + 1)) % upgradeRow.level_period == 0;
        }

        /// <summary>
        /// Maps a skill type to its bonus object; any other type returns null.
        /// </summary>
        public player_pet.SkillLevelBonus GetSkillLevelBonus(skill.SkillType type)
        {
            switch (type)
            {
                case skill.SkillType.normal:
                    {
                        return this.atk_skill_level_bonus;
                    }
                case skill.SkillType.magic:
                    {
                        return this.magic_skill_level_bonus;
                    }
                case skill.SkillType.buff:
                    {
                        return this.buff_skill_level_bonus;
                    }
                case skill.SkillType.ultra:
                    {
                        return this.ultra_skill_level_bonus;
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        /// <summary>
        /// Reads the reinforce level field for the stat; unlisted types give 0.
        /// </summary>
        public int GetReinforceLevel(ReinforceType type)
        {
            int result = 0;
            switch (type)
            {
                case ReinforceType.hp:
                    result = this.rein_hp_level;
                    break;
                case ReinforceType.atk:
                    result = this.rein_atk_level;
                    break;
                case ReinforceType.matk:
                    result = this.rein_matk_level;
                    break;
                case ReinforceType.def:
                    result = this.rein_def_level;
                    break;
                case ReinforceType.spd:
                    result = this.rein_spd_level;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Same mapping for reinforce experience, with 0 for unlisted types.
        /// </summary>
        public int GetReinforceExp(ReinforceType type)
        {
            int result = 0;
            switch (type)
            {
                case ReinforceType.hp:
                    result = this.rein_hp_exp;
                    break;
                case ReinforceType.atk:
                    result = this.rein_atk_exp;
                    break;
                case ReinforceType.matk:
                    result = this.rein_matk_exp;
                    break;
                case ReinforceType.def:
                    result = this.rein_def_exp;
                    break;
                case ReinforceType.spd:
                    result = this.rein_spd_exp;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Writes the matching level field; an unlisted type changes nothing.
        /// </summary>
        public void SetReinforceLevel(ReinforceType type, int value)
        {
            switch (type)
            {
                case ReinforceType.hp:
                    this.rein_hp_level = value;
                    break;
                case ReinforceType.atk:
                    this.rein_atk_level = value;
                    break;
                case ReinforceType.matk:
                    this.rein_matk_level = value;
                    break;
                case ReinforceType.def:
                    this.rein_def_level = value;
                    break;
                case ReinforceType.spd:
                    this.rein_spd_level = value;
                    break;
            }
        }

        /// <summary>
        /// Writes the matching experience field; an unlisted type changes nothing.
        /// </summary>
        public void SetReinforceExp(ReinforceType type, int value)
        {
            switch (type)
            {
                case ReinforceType.hp:
                    this.rein_hp_exp = value;
                    break;
                case ReinforceType.atk:
                    this.rein_atk_exp = value;
                    break;
                case ReinforceType.matk:
                    this.rein_matk_exp = value;
                    break;
                case ReinforceType.def:
                    this.rein_def_exp = value;
                    break;
                case ReinforceType.spd:
                    this.rein_spd_exp = value;
                    break;
            }
        }

        /// <summary>
        /// Sets every stage cap back to 1, which also marks the stages as computed for
        /// ParseReinLimit.
        /// </summary>
        public void ResetAllStage()
        {
            this.mReinHpStage = 1;
            this.mReinAtkStage = 1;
            this.mReinMatkStage = 1;
            this.mReinDefStage = 1;
            this.mReinSpdStage = 1;
        }

        /// <summary>
        /// Runs only while mReinHpStage is 0, so rein_limit is decoded once per row. Each entry
        /// adds one to a stage and numbers other than 1 to 5 are skipped. Example: "1,1,3" gives hp
        /// 3, matk 2 and the rest 1.
        /// </summary>
        public void ParseReinLimit()
        {
            if (this.mReinHpStage == 0)
            {
                this.ResetAllStage();
                if (!string.IsNullOrEmpty(this.rein_limit))
                {
                    foreach (int num in CyterixConvert.ToIntArray(this.rein_limit))
                    {
                        switch (num)
                        {
                            case 1:
                                this.mReinHpStage++;
                                break;
                            case 2:
                                this.mReinAtkStage++;
                                break;
                            case 3:
                                this.mReinMatkStage++;
                                break;
                            case 4:
                                this.mReinDefStage++;
                                break;
                            case 5:
                                this.mReinSpdStage++;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ensures stages are decoded, then returns the stat's cap; 0 for unlisted types.
        /// </summary>
        public int GetReinforceMaxStage(ReinforceType type)
        {
            this.ParseReinLimit();
            switch (type)
            {
                case ReinforceType.hp:
                    return this.mReinHpStage;
                case ReinforceType.atk:
                    return this.mReinAtkStage;
                case ReinforceType.matk:
                    return this.mReinMatkStage;
                case ReinforceType.def:
                    return this.mReinDefStage;
                case ReinforceType.spd:
                    return this.mReinSpdStage;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Decodes first, then raises one stat's cap in memory only; rein_limit is not rewritten,
        /// and because decoding has happened a later ParseReinLimit will not overwrite the
        /// increment.
        /// </summary>
        public void addReinforceMaxStage(ReinforceType type)
        {
            this.ParseReinLimit();
            switch (type)
            {
                case ReinforceType.hp:
                    this.mReinHpStage++;
                    break;
                case ReinforceType.atk:
                    this.mReinAtkStage++;
                    break;
                case ReinforceType.matk:
                    this.mReinMatkStage++;
                    break;
                case ReinforceType.def:
                    this.mReinDefStage++;
                    break;
                case ReinforceType.spd:
                    this.mReinSpdStage++;
                    break;
            }
        }

        /// <summary>
        /// Sums the five caps and subtracts their baseline of 1 each; with "1,1,3" that is
        /// 3+1+2+1+1-5 = 3, the number of applied increments.
        /// </summary>
        public int getTotalReinforceCount()
        {
            return this.GetReinforceMaxStage(ReinforceType.hp) + this.GetReinforceMaxStage(ReinforceType.atk) + this.GetReinforceMaxStage(ReinforceType.matk) + this.GetReinforceMaxStage(ReinforceType.def) + this.GetReinforceMaxStage(ReinforceType.spd) - 5;
        }

        /// <summary>
        /// Rebuilds rein_limit from the array and recomputes the caps together. ResetAllStage must
        /// come first: it sets mReinHpStage to 1, so the ParseReinLimit inside addReinforceMaxStage
        /// does not decode the partly built string. Example: [2, 2] writes "2,2" and raises the
        /// stage of the ReinforceType each value casts to twice; an empty array leaves an empty
        /// string and all caps at 1.
        /// </summary>
        public void SetReinLimit(int[] reinefore)
        {
            this.rein_limit = string.Empty;
            this.ResetAllStage();
            for (int i = 0; i < reinefore.Length; i++)
            {
                if (this.rein_limit.Length > 0)
                {
                    this.rein_limit += ",";
                }
                this.rein_limit += reinefore[i];
                this.addReinforceMaxStage((ReinforceType)reinefore[i]);
            }
        }
    }

    /// <summary>
    /// Per-buff counterpart of SkillLevelBonus with the same committed and unrealized split; power
    /// values are reported under a display type chosen by buffType.
    /// </summary>
    public class BuffLevelBonus
    {
        /// <summary>
        /// Adds to the unrealized field for type; hit and trigger_time never touch the map,
        /// duration_time and duration_count share the buff_duration key so whichever arrives first
        /// is shown, and other types are ignored.
        /// </summary>
        public void AddUnrealizedValue(SkillUpgradValueType type, int value, CyterixSTL.Dictionary<SkillShowType, int> map)
        {
            switch (type)
            {
                case SkillUpgradValueType.power:
                    this.unrealized_power += value;
                    switch (this.buffType)
                    {
                        case buff.Type.LifeOnHit:
                        case buff.Type.LifeStealing:
                            this.AddShowMap(map, SkillShowType.recovery_on_attack, value);
                            break;
                        case buff.Type.Explode:
                            this.AddShowMap(map, SkillShowType.explode, value);
                            break;
                        default:
                            this.AddShowMap(map, SkillShowType.buff_power, value);
                            break;
                    }
                    break;
                case SkillUpgradValueType.hit:
                    this.unrealized_hit += value;
                    break;
                case SkillUpgradValueType.trigger_time:
                    this.unrealized_trigger_time += value;
                    break;
                case SkillUpgradValueType.duration_time:
                    this.unrealized_duration_time += value;
                    this.AddShowMap(map, SkillShowType.buff_duration, value);
                    break;
                case SkillUpgradValueType.duration_count:
                    this.unrealized_duration_count += value;
                    this.AddShowMap(map, SkillShowType.buff_duration, value);
                    break;
                case SkillUpgradValueType.destory_time:
                    this.AddShowMap(map, SkillShowType.destory_time, value);
                    this.unrealized_destory_time += value;
                    break;
            }
        }

        /// <summary>
        /// Commits the unrealized values, level included, to the live fields.
        /// </summary>
        public void SaveUnrealizedValue()
        {
            this.now_affect_level = this.unrealized_affect_level;
            this.power = this.unrealized_power;
            this.hit = this.unrealized_hit;
            this.trigger_time = this.unrealized_trigger_time;
            this.duration_time = this.unrealized_duration_time;
            this.duration_count = this.unrealized_duration_count;
            this.destory_time = this.unrealized_destory_time;
        }

        /// <summary>
        /// Discards unrealized changes by copying the live values back.
        /// </summary>
        public void ResetUnrealizedValue()
        {
            this.unrealized_affect_level = this.now_affect_level;
            this.unrealized_power = this.power;
            this.unrealized_hit = this.hit;
            this.unrealized_trigger_time = this.trigger_time;
            this.unrealized_duration_time = this.duration_time;
            this.unrealized_duration_count = this.duration_count;
            this.unrealized_destory_time = this.destory_time;
        }

        /// <summary>
        /// Records only the first value per display type and does nothing when map is null.
        /// </summary>
        public void AddShowMap(CyterixSTL.Dictionary<SkillShowType, int> map, SkillShowType type, int value)
        {
            if (map != null && !map.ContainsKey(type))
            {
                map.Add(type, value, -1);
            }
        }

        /// <summary>
        /// Both levels start at 1, so the first level UpdateLevelBonusForType applies is 2.
        /// </summary>
        public int now_affect_level = 1;

        public int unrealized_affect_level = 1;

        public int power;

        public int hit;

        public int trigger_time;

        public int duration_time;

        public int duration_count;

        public int destory_time;

        public int unrealized_power;

        public int unrealized_hit;

        public int unrealized_trigger_time;

        public int unrealized_duration_time;

        public int unrealized_duration_count;

        public int unrealized_destory_time;

        public buff.Type buffType;

        public bool isHate;

        public bool isSacrificeAttack;
    }

    /// <summary>
    /// Holds one skill slot's committed bonuses and the unrealized values being built for it, plus
    /// one BuffLevelBonus per buff once a level of a skill with buffs has been applied.
    /// </summary>
    public class SkillLevelBonus
    {
        /// <summary>
        /// Accumulates into the matching unrealized field and records the first value per display
        /// type; value types other than power, crt, hit and buff_hit are ignored.
        /// </summary>
        public void AddUnrealizedValue(SkillUpgradValueType type, int value, CyterixSTL.Dictionary<SkillShowType, int> showMap)
        {
            switch (type)
            {
                case SkillUpgradValueType.power:
                    this.unrealized_power += value;
                    this.AddShowMap(SkillShowType.power, value, showMap);
                    break;
                case SkillUpgradValueType.crt:
                    this.unrealized_crt += value;
                    this.AddShowMap(SkillShowType.crt, value, showMap);
                    break;
                case SkillUpgradValueType.hit:
                    this.unrealized_hit += value;
                    this.AddShowMap(SkillShowType.hit, value, showMap);
                    break;
                case SkillUpgradValueType.buff_hit:
                    this.unrealized_buff_hit += value;
                    this.AddShowMap(SkillShowType.buff_hit, value, showMap);
                    break;
            }
        }

        /// <summary>
        /// Commits this slot and then each buff bonus, so one call saves the whole set.
        /// </summary>
        public void SaveUnrealizedValue()
        {
            this.now_affect_level = this.unrealized_affect_level;
            this.power = this.unrealized_power;
            this.crt = this.unrealized_crt;
            this.hit = this.unrealized_hit;
            this.buff_hit = this.unrealized_buff_hit;
            if (this.buff_level_bonus != null)
            {
                for (int i = 0; i < this.buff_level_bonus.Length; i++)
                {
                    this.buff_level_bonus[i].SaveUnrealizedValue();
                }
            }
        }

        /// <summary>
        /// Rolls this slot and each buff bonus back to the committed values.
        /// </summary>
        public void ResetUnrealizedValue()
        {
            this.unrealized_affect_level = this.now_affect_level;
            this.unrealized_power = this.power;
            this.unrealized_crt = this.crt;
            this.unrealized_hit = this.hit;
            this.unrealized_buff_hit = this.buff_hit;
            if (this.buff_level_bonus != null)
            {
                for (int i = 0; i < this.buff_level_bonus.Length; i++)
                {
                    this.buff_level_bonus[i].ResetUnrealizedValue();
                }
            }
        }

        private void AddShowMap(SkillShowType type, int value, CyterixSTL.Dictionary<SkillShowType, int> showMap)
        {
            if (showMap == null || showMap.ContainsKey(type))
            {
                return;
            }
            showMap.Add(type, value, -1);
        }

        public int now_affect_level = 1;

        public int unrealized_affect_level = 1;

        public int power;

        public int crt;

        public int hit;

        public int buff_hit;

        public int unrealized_power;

        public int unrealized_crt;

        public int unrealized_hit;

        public int unrealized_buff_hit;

        /// <summary>
        /// Null until UpdateLevelBonusForType meets a skill with buffs; save and reset skip it
        /// while null.
        /// </summary>
        public BuffLevelBonus[] buff_level_bonus;
    }
}
