/*------------------------------------------------------
 * @file     ：SkillService.cs
 * @brief    ： 技能服务
 * @date     ：2011/11/25
 * --------------------------------------
 */
using System;
using System.Collections;
using System.Collections.Generic;//CAUTION:使用.Net支持的泛型
using UnityEngine;


/// <summary>
/// Singleton service, through its InstanceService base, for skill and buff data and battle
/// targeting. OnInit caches the skill, skill group, buff, buff group and upgrade tables from
/// TableService, and every lookup depends on those fields having been filled. Target picking
/// branches on the skill's target and type: a hate-weighted roll over enemies, a dead-first choice
/// for revives, or the ally missing the largest share of HP. The upgrade lookups sort each group's
/// category rows by level on first request and record the group ID so the sort is not repeated.
/// Per-skill speed overrides fall back to one shared default speed.
/// </summary>
public class SkillService : Cyterix.InstanceService<SkillService>
{
	private Cyterix.TableService.Table			mBuffTable = null;
	private Cyterix.TableService.Table			mBuffGroupTable = null;
	private Cyterix.TableService.Table			mSkillTable = null;
	private Cyterix.TableService.Table			mSkillGroupTable = null;
	private Cyterix.TableService.Table			mSkillUpgradeTable = null;
	/// <summary>
	/// Group IDs whose skill upgrade category has already been sorted by level, so
	/// GetSkillUpgradListByGroupId sorts each group once.
	/// </summary>
	private CyterixSTL.List<int>				mSkillUpgradeSortedGroupIdList = null;
	private Cyterix.TableService.Table			mBuffUpgradeTable = null;
	private CyterixSTL.List<int>				mBuffUpgradeSortedGroupIdList = null;

	/// <summary>
	/// Default speed that GetSkillSpeed returns for any skill without its own entry in
	/// mSkillSpeedDic.
	/// </summary>
	private float							mSkillSpeed = 1f;				//技能速度係數
	/// <summary>
	/// Per-skill speed overrides keyed by skill ID; SetSkillSpeed fills it and GetSkillSpeed reads
	/// it first.
	/// </summary>
	private CyterixSTL.Dictionary<int, float>	mSkillSpeedDic = new CyterixSTL.Dictionary<int, float>();//技能速度係數辞書


	/// <summary>
	/// Changing this default leaves existing per-skill entries untouched; they still take
	/// precedence.
	/// </summary>
	public float SkillSpeed
	{
		set{ mSkillSpeed = value; }
		get{ return mSkillSpeed; }
	}

	/*--------------------------------------------------
	 * @brief ： 设定技能速度
	 * @note  ： params : skill_id 技能ID
	 *                  : speed    設定速度
	*/
	public void SetSkillSpeed( int skillId, float speed )
	{
		// Overwrites an existing entry or adds a new one, so repeated calls for the same skill
		// keep only the last speed.
		if( mSkillSpeedDic.ContainsKey( skillId ) )
		{
			mSkillSpeedDic [ skillId ] = speed;
		}
		else
		{
			mSkillSpeedDic.Add( skillId, speed );
		}
	}


	/*--------------------------------------------------
	 * @brief ： 技能速度取得
	 * @note  ： params : skill_id 技能ID
	 * @return: 技能発動速度
	*/
	public float GetSkillSpeed(int skillId)
	{
		if (mSkillSpeedDic.ContainsKey (skillId))
		{
			return mSkillSpeedDic [skillId];
		}

		// Fallback path: with SkillSpeed set to 1.5 and no entry for skill 7, GetSkillSpeed(7)
		// returns 1.5.
		return mSkillSpeed;
	}

	 
	

	protected override void OnInit()
	{
		// Each null check lets a repeated OnInit keep tables and lists that were already loaded
		// instead of fetching them again.
		if (mSkillTable == null)
		{
			mSkillTable = Cyterix.InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(skill));
		}

		if (mSkillGroupTable == null)
		{
			mSkillGroupTable = Cyterix.InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(skill_group));
		}

		if (mBuffTable == null)
		{
		    mBuffTable = Cyterix.InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(buff));
		}

		if (mBuffGroupTable == null)
		{
		    mBuffGroupTable = Cyterix.InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(buff_group));
		}

		if (mSkillUpgradeTable == null)
		{
		    mSkillUpgradeTable = Cyterix.InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(skill_upgrade));
		}

		// The sorted-group lists start empty, so the first upgrade lookup for any group triggers a
		// sort.
		if (mSkillUpgradeSortedGroupIdList == null)
		{
		    mSkillUpgradeSortedGroupIdList = new CyterixSTL.List<int>();
		}

		if (mBuffUpgradeTable == null)
		{
		    mBuffUpgradeTable = Cyterix.InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(buff_upgrade));
		}

		if (mBuffUpgradeSortedGroupIdList == null)
		{
		    mBuffUpgradeSortedGroupIdList = new CyterixSTL.List<int>();
		}

		InitSkillContent();
	}
	
	private void InitSkillContent()
	{
	}

	/// <summary>
	/// スキルを取得する
	/// </summary>
	/// <param id="id">スキルID</param>
	/// <returns>skill.row</returns>
	public skill.row GetSkill(int id)
	{
		// A missing ID logs an error but still returns null, so callers must handle a null row.
		skill.row row = (skill.row)mSkillTable.Find(id);
		if (row == null)
		{
			CyterixDebug.Log(CyterixDebug.Type.TYPE_SYSTEM, CyterixDebug.Level.Error, "can not find skill.id = " + id);
		}
		return row;
	}

	/// <summary>
	/// スキルを取得する
	/// </summary>
	/// <param id="id">スキルグループID</param>
	/// <param id="evo_state">進化状態</param>
	/// <returns>skill.row</returns>
	public skill.row GetSkillFromGroup(int group_id, int evo_state)
	{
		// group_row is dereferenced below without a null check, so group_id must exist in the
		// skill group table.
		skill_group.row group_row = GetSkillGroup(group_id);

		// Evolution states 0, 1 and 2 select skill_id_1, skill_id_2 and skill_id_3; any other
		// value returns null without logging.
		switch (evo_state)
		{
			case 0:
				return GetSkill(group_row.skill_id_1);
			case 1:
				return GetSkill(group_row.skill_id_2);
			case 2:
				return GetSkill(group_row.skill_id_3);
		}
		return null;
	}

	/// <summary>
	/// スキルグループを取得する
	/// </summary>
	/// <param id="id">スキルグループID</param>
	/// <returns>skill_group.row</returns>
	public skill_group.row GetSkillGroup(int id)
	{
		skill_group.row row = (skill_group.row)mSkillGroupTable.Find(id);
		if (row == null)
		{
			CyterixDebug.Log(CyterixDebug.Type.TYPE_SYSTEM, CyterixDebug.Level.Error, "can not find skill_group.id = " + id);
		}
		return row;
	}

	/// <summary>
	/// バフを取得する
	/// </summary>
	/// <param id="id">バフID</param>
	/// <returns>buff.row</returns>
	public buff.row GetBuff(int id)
	{
		buff.row row = (buff.row)mBuffTable.Find(id);
		// ID 0 is treated as an empty slot: its missing row comes back as null with no error
		// logged.
		if (row == null && id != 0)
		{
			CyterixDebug.Log(CyterixDebug.Type.TYPE_SYSTEM, CyterixDebug.Level.Error, "can not find buff.id = " + id);
		}
		return row;
	}

	/// <summary>
	/// バフグループを取得する
	/// </summary>
	/// <param id="id">バフグループID</param>
	/// <returns>buff_group.row</returns>
	public buff_group.row GetBuffGroup(int id)
	{
		buff_group.row row = (buff_group.row)mBuffGroupTable.Find(id);
		if (row == null)
		{
			CyterixDebug.Log(CyterixDebug.Type.TYPE_SYSTEM, CyterixDebug.Level.Error, "can not find buff_group.id = " + id);
		}
		return row;
	}

	/// <summary>
	/// バフ一覧を取得する
	/// </summary>
	/// <param name="buff_group_id">バフグループID</param>
	/// <returns>buff.rowのリスト</returns>
	public buff.row[] GetBuffs(int buff_group_id)
	{
		buff_group.row buff_group_row = GetBuffGroup(buff_group_id);
		if (buff_group_row == null)
		{
			// An unknown group yields an empty array rather than null, so callers can iterate
			// without checking.
			return new buff.row[]{};
		}
		// One result entry per ID in BuffIds, in the same order; an entry is null wherever GetBuff
		// finds no row.
		int[] ids = buff_group_row.BuffIds;
		int length = ids.Length;
		buff.row[] buff_rows = new buff.row[length];
		for (int i = 0; i < length; i++)
		{
			buff_rows[i] = GetBuff(ids[i]);
		}
		return buff_rows;
	}

	/// <summary>
	/// ターゲットを取得する
	/// </summary>
	/// <param name="skill_row">スキル情報</param>
	/// <param name="pets">選択候補</param>
	/// <returns>選択されたターゲット</returns>
	public BattlePetComp[] GetRandomTarget(skill.row skill_row, BattlePetComp[] pets)
	{
		// The checks run in this order, so a skill aimed at enemies or all always uses the
		// hate-weighted roll, even if it is also a revive or magic skill.
		if (skill_row.target == skill.Target.all || skill_row.target == skill.Target.enemy)
		{
			return new[] {GetAtkTarget(pets)};
		}
		if (skill_row.IsReviveSkill)
		{
			return new[] {GetReviveTarget(pets)};
		}
		if (skill_row.type == skill.SkillType.magic)
		{
			return new[] {GetRecoveryTarget(pets)};
		}
		// Any other skill takes a pick from the full candidate array via CyterixUtils.Random.
		return new[] {(BattlePetComp)CyterixUtils.Random(pets)};
	}

		/// <summary>
		/// 復活対象のペットを取得する
		/// </summary>
		/// <param name="pets">選択候補</param>
		/// <returns>選択されたペット</returns>
		private BattlePetComp GetReviveTarget(BattlePetComp[] pets)
		{
			// Partitions candidates into one array: dead pets fill from the front and living pets
			// from the back. For example [alive A, dead B, dead C] gives [B, C, A], with deadCount
			// 1 and offset 2.
			int length = pets.Length;
			BattlePetComp[] deadPets = new BattlePetComp[length];
			int offset = length;
			int deadCount = -1;
			for (int i = 0; i < length; ++i)
			{
				BattlePetComp pet = pets[i];
				int index;
				if (pet.IsDead)
				{
					index = ++deadCount;
				}
				else
				{
					index = --offset;
				}
				deadPets[index] = pet;
			}
			BattlePetComp result;
			// deadCount is the index of the last dead pet, or -1 when none is dead, so the random
			// index range 0..deadCount covers only the dead part.
			if (deadCount >= 0)
			{
				// 死んでいる対象がいたら、その中からランダムに返す
				result = deadPets[CyterixUtils.Random(0, deadCount)];
			}
			else
			{
				// 死んでる対象がいない場合は回復スキルと同様に動作
				result = GetRecoveryTarget(pets);
			}
			return result;
		}

		/// <summary>
		/// リスト内のペットの憎悪値が全て同じかを返す
		/// </summary>
		/// <param name="enemyPetCompList">敵のペットコンポーネントリスト</param>
		/// <returns>全て憎悪値が同じという場合、true、それ以外はfalse</returns>
		private bool IsHateTheSame(BattlePetComp[] enemyPetCompList)
		{
		    //0番目の憎悪値を判定用とする
			int sameValue = enemyPetCompList[0].HateValue;
			// Element 0 serves as the reference, so the array must be non-empty; a single pet
			// counts as all the same.
			for (int i = 1; i < enemyPetCompList.Length; i++)
			{
				if (sameValue != enemyPetCompList[i].HateValue)
				{
					return false;
				}
			}
            return true;
		}


    /*--------------------------------------------------
        * @brief   攻撃対象取得処理
        * @note    第一引數 ２次元派列達 ( 敵のペットStatus のみ入れること )
        *          戻り値　攻撃対象がBattlePetComp
        *          
        */
    BattlePetComp GetAtkTarget( BattlePetComp[] enemyPetCompList )
    {
        // Picks an attack target with probability proportional to each enemy's HateValue.
        int num = 0;

        //全て同じ憎悪値では、ランダムで対象を決め、以下の処理は中断する
        if(IsHateTheSame(enemyPetCompList))
        {
            // Equal hate, including all zero, picks an index from 0..Length-1 directly, which also
            // keeps the weighted roll below from running with a zero total.
            num = CyterixUtils.Random(0, enemyPetCompList.Length -1);
            return enemyPetCompList[num];
        }

        // 敵の憎悪値の総計
        int enemyHate = 0;

        // The total hate is the upper bound for the roll below.
        for(int i = 0;i < enemyPetCompList.Length ;i ++ )
        {
            enemyHate += enemyPetCompList[i].HateValue;
        }

        // 攻撃対象のランダム値を決定
        num = CyterixUtils.Random( 1 , enemyHate );

        // Defaults to the first enemy in case the subtraction loop never reaches zero or below.
        BattlePetComp atkTarget = enemyPetCompList[0];

        // Roulette walk: with hates [10, 30, 60] and a roll of 45, the remainder goes 35, 5, -55,
        // so index 2 is chosen. A roll of 40 stops at index 1, where it reaches 0.
        for (int i = 0; i < enemyPetCompList.Length; i ++)
        {
            num -= enemyPetCompList[i].HateValue;
            if(num <= 0)
            {
                atkTarget = enemyPetCompList[i];
                break;
            }
        }
       
        return atkTarget;
    }


	/// <summary>
	/// 回復対象のペットを取得する
	/// </summary>
	/// <param name="targetPetCompList">選択候補</param>
	/// <returns>選択されたペット</returns>
	private BattlePetComp GetRecoveryTarget(BattlePetComp[] targetPetCompList)
	{
		// HP割合が一番低い味方を求める
		int ratio = (int)((1.0f - targetPetCompList[0].Hp / (float)targetPetCompList[0].MaxHP)*100.0f);
		// The ratio is the percentage of HP lost, truncated to an integer: Hp 30 of MaxHP 120
		// gives (1 - 0.25) * 100 = 75.
		BattlePetComp targetPet = targetPetCompList[0];
		for (int i = 1; i < targetPetCompList.Length; ++i)
		{
			int current_ratio = (int)((1.0f - targetPetCompList[i].Hp / (float)targetPetCompList[i].MaxHP)*100.0f);
			// The strict comparison keeps the earliest pet when two pets have the same lost
			// percentage.
			if (ratio < current_ratio)
			{
				targetPet = targetPetCompList[i];
				ratio = current_ratio;
			}
		}
		return targetPet;
	}

	/// <summary>
	/// スキルを発動するカットシーン名を返す
	/// </summary>
	/// <param name="skill_row">スキル情報</param>
	/// <returns>カットシーン名</returns>
	public string GetSkillCutscene(skill.row skill_row)
	{
		// Ultra skills always use "ultra" whatever their atk_type; other skills get "atk" for a
		// normal attack type and "skill" otherwise.
		if (skill_row.type == skill.SkillType.ultra)
		{
			return "ultra";
		}
		else
		{
			if (skill_row.atk_type == skill.SkillATKType.normal)
			{
				return "atk";
			}
			else
			{
				return "skill";
			}
		}
	}

	/// <summary>
	/// 闘技場用のActorSkill、ActorBuffを作成する
	/// </summary>
	public void CreateArenaBuff()
	{
		// Adds buff rows to the loaded table that have only their IDs set; all other fields keep
		// whatever CreateTableRow gives them.
		buff.row buff_row;
		
		buff_row = (buff.row)mBuffTable.CreateTableRow();
		buff_row.id = 1001;
		mBuffTable.Add(buff_row);
		
		buff_row = (buff.row)mBuffTable.CreateTableRow();
		buff_row.id = 1002;
		mBuffTable.Add(buff_row);

		buff_row = (buff.row)mBuffTable.CreateTableRow();
		buff_row.id = 2001;
		mBuffTable.Add(buff_row);
			
		buff_row = (buff.row)mBuffTable.CreateTableRow();
		buff_row.id = 2002;
		mBuffTable.Add(buff_row);
			
		buff_row = (buff.row)mBuffTable.CreateTableRow();
		buff_row.id = 2102;
		mBuffTable.Add(buff_row);

		buff_row = (buff.row)mBuffTable.CreateTableRow();
		buff_row.id = 3001;
		mBuffTable.Add(buff_row);

		buff_group.row buff_group_row;

		// Groups combine the arena buffs added above. For example, group 1004 holds buffs 1001,
		// 2002 and 3001, while 1101 holds only 2102.
		buff_group_row = (buff_group.row)mBuffGroupTable.CreateTableRow();
		buff_group_row.id = 1001;
		buff_group_row.buff_id_1 = 1001;
		mBuffGroupTable.Add(buff_group_row);

		buff_group_row = (buff_group.row)mBuffGroupTable.CreateTableRow();
		buff_group_row.id = 1002;
		buff_group_row.buff_id_1 = 1001;
		buff_group_row.buff_id_2 = 2001;
		mBuffGroupTable.Add(buff_group_row);

		buff_group_row = (buff_group.row)mBuffGroupTable.CreateTableRow();
		buff_group_row.id = 1003;
		buff_group_row.buff_id_1 = 1001;
		buff_group_row.buff_id_2 = 2002;
		mBuffGroupTable.Add(buff_group_row);

		buff_group_row = (buff_group.row)mBuffGroupTable.CreateTableRow();
		buff_group_row.id = 1004;
		buff_group_row.buff_id_1 = 1001;
		buff_group_row.buff_id_2 = 2002;
		buff_group_row.buff_id_3 = 3001;
		mBuffGroupTable.Add(buff_group_row);

		buff_group_row = (buff_group.row)mBuffGroupTable.CreateTableRow();
		buff_group_row.id = 1005;
		buff_group_row.buff_id_1 = 1002;
		buff_group_row.buff_id_2 = 2002;
		buff_group_row.buff_id_3 = 3001;
		mBuffGroupTable.Add(buff_group_row);

		buff_group_row = (buff_group.row)mBuffGroupTable.CreateTableRow();
		buff_group_row.id = 1101;
		buff_group_row.buff_id_1 = 2102;
		mBuffGroupTable.Add(buff_group_row);
	}

	/// <summary>
	/// スキル強化効果を取得する
	/// </summary>
	/// <param name="group_id">スキル強化効果グループID</param>
	/// <param name="level">ペットレベル</param>
	/// <returns>スキル強化効果</returns>
	public skill_upgrade.row[] GetSkillUpgradeRows(int group_id, int level)
	{
		// One slot per SkillUpgradValueType name, indexed by value_type. Slots with no qualifying
		// row stay null.
		skill_upgrade.row[] result = new skill_upgrade.row[Enum.GetNames(typeof(SkillUpgradValueType)).Length];
		CyterixSTL.List<Cyterix.TableService.TableRow> upgradeList = GetSkillUpgradListByGroupId(group_id);
		for (int i = 0; i < upgradeList.Count; i++)
		{
			skill_upgrade.row row = (skill_upgrade.row)upgradeList[i];
			// Rows must be strictly below the level. Because later rows overwrite earlier ones of
			// the same type, each slot ends with the highest-level match: rows at levels 1, 5 and
			// 10 with level 6 store 1, then 5, and stop at 10.
			if (row.level < level)
			{
                result[(int)row.value_type] = row;
			}
			else
			{
				// Stopping early is valid only because GetSkillUpgradListByGroupId returns the
				// rows sorted ascending by level.
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// スキル強化グループIDに基づいた強化リストを返す
	/// レベル毎にLevelに基づいてソートされている
	/// </summary>
	/// <param name="group_id">グループID</param>
	/// <returns>強化リスト</returns>
	private CyterixSTL.List<Cyterix.TableService.TableRow> GetSkillUpgradListByGroupId(int group_id)
	{
		// The sort happens only on a group's first request; later calls rely on GetCategory still
		// returning the rows in that sorted order.
		CyterixSTL.List<Cyterix.TableService.TableRow> upgradeList = mSkillUpgradeTable.GetCategory(group_id);
		if (!mSkillUpgradeSortedGroupIdList.Contains(group_id))
		{
			upgradeList.Sort(SkillUpgradeMapComparer.Instance);
			mSkillUpgradeSortedGroupIdList.Add(group_id);
		}
		return upgradeList;
	}

	/// <summary>
	/// バフ強化効果を取得する
	/// </summary>
	/// <param name="group_id">バフ強化効果グループID</param>
	/// <param name="level">ペットレベル</param>
	/// <returns>バフ強化効果</returns>
	public buff_upgrade.row[] GetBuffUpgradeRows(int group_id, int level)
	{
		// Same level walk as GetSkillUpgradeRows, with the result array also sized by
		// SkillUpgradValueType and indexed by each buff row's value_type.
		buff_upgrade.row[] result = new buff_upgrade.row[Enum.GetNames(typeof(SkillUpgradValueType)).Length];
		CyterixSTL.List<Cyterix.TableService.TableRow> upgradeList = GetBuffUpgradListByGroupId(group_id);
		for (int i = 0; i < upgradeList.Count; i++)
		{
			buff_upgrade.row row = (buff_upgrade.row)upgradeList[i];
			if (row.level < level)
			{
                result[(int)row.value_type] = row;
			}
			else
			{
				// Exits once a row reaches the level, which relies on the ascending sort from
				// GetBuffUpgradListByGroupId.
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// バフ強化グループIDに基づいた強化リストを返す
	/// レベル毎にLevelに基づいてソートされている
	/// </summary>
	/// <param name="group_id">グループID</param>
	/// <returns>強化リスト</returns>
	private CyterixSTL.List<Cyterix.TableService.TableRow> GetBuffUpgradListByGroupId(int group_id)
	{
		CyterixSTL.List<Cyterix.TableService.TableRow> upgradeList = mBuffUpgradeTable.GetCategory(group_id);
		// Mirrors the skill version: sorts the group's buff upgrade rows in place once and records
		// the group ID.
		if (!mBuffUpgradeSortedGroupIdList.Contains(group_id))
		{
			upgradeList.Sort(BuffUpgradeMapComparer.Instance);
			mBuffUpgradeSortedGroupIdList.Add(group_id);
		}
		return upgradeList;
	}

	/// <summary>
	/// Orders rows by ascending level. It casts both arguments to skill_upgrade.row, so it suits
	/// only rows from the skill upgrade table.
	/// </summary>
	public class SkillUpgradeMapComparer : IComparer<Cyterix.TableService.TableRow>
	{
		public static SkillUpgradeMapComparer Instance = new SkillUpgradeMapComparer();

		public int Compare(Cyterix.TableService.TableRow x, Cyterix.TableService.TableRow y)
		{
			return ((skill_upgrade.row)x).level.CompareTo(((skill_upgrade.row)y).level);
		}
	}

	/// <summary>
	/// Ascending-level order for buff_upgrade rows, used by GetBuffUpgradListByGroupId. It casts to
	/// buff_upgrade.row and suits only that table.
	/// </summary>
	public class BuffUpgradeMapComparer : IComparer<Cyterix.TableService.TableRow>
	{
		public static BuffUpgradeMapComparer Instance = new BuffUpgradeMapComparer();

		public int Compare(Cyterix.TableService.TableRow x, Cyterix.TableService.TableRow y)
		{
			return ((buff_upgrade.row)x).level.CompareTo(((buff_upgrade.row)y).level);
		}
	}
}
