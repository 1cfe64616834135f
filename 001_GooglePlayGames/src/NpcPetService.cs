/*
 * Builds NPC pet data for mission battles from the battle and npc_pet_param tables. A mission
 * event's ref_id selects a group of battle rows, one per wave, which GetBattles sorts by id and
 * caches. Each battle row describes up to three NPC seats. CreatePetData turns one seat into a
 * PetData using the pet table row, the seat's level and its parameter row. The public overloads
 * return either every pet across all waves or the pets of a single 1-based wave.
 */
using UnityEngine;
using System.Collections;
using Cyterix;
using System.Collections.Generic;

public class NpcPetService : InstanceService<NpcPetService>
{
	TableService.Table mBattleTable;
    TableService.Table mNpcPetParamTable;

	/// <summary>
	/// Caches the sorted battle rows per group id; each group is sorted only on its first request.
	/// </summary>
	Dictionary<int , battle.row[]> mBattleMap = new Dictionary<int,battle.row[]>();

	protected override void OnInit()
	{
		mBattleTable = TableService.Instance.GetTable(typeof(battle)) ;
        mNpcPetParamTable = TableService.Instance.GetTable(typeof(npc_pet_param));
	}

    PetData CreatePetData(battle.row battle_row, int seat_idx, bool is_boss = false)
    {        
        int pet_id ;
        int pet_level ;
        int param_id ; 

        // Seat numbers are 1-based: seat 1 reads the npc_pet0 columns, seat 2 npc_pet1 and seat 3
        // npc_pet2.
        switch (seat_idx)
        {
            case 1:
                pet_id = battle_row.npc_pet0;
                pet_level = battle_row.npc_pet0_level;
                param_id = battle_row.npc_pet0_param_id; 
                break; 
            case 2:
                pet_id = battle_row.npc_pet1;
                pet_level = battle_row.npc_pet1_level;
                param_id = battle_row.npc_pet1_param_id; 
                break; 
            case 3:
                pet_id = battle_row.npc_pet2;
                pet_level = battle_row.npc_pet2_level;
                param_id = battle_row.npc_pet2_param_id; 
                break; 
            default:
                CyterixDebug.Log(CyterixDebug.Type.NpcPetService, CyterixDebug.Level.error, "NpcPetService : CreatePetData => Create PetData fail! seat_idx: " + seat_idx + " out of range");
                return null ;

        }
        pet.row pet_row = PetService.Instance.GetPetTableRow(pet_id);

        if (pet_row == null)
        {
            CyterixDebug.Log(CyterixDebug.Type.NpcPetService, CyterixDebug.Level.error, "NpcPetService : CreatePetData => can't find pet row by pet id:" + pet_id);
            // A missing pet row, like an out-of-range seat, yields null rather than throwing.
            return null; 
        }
        npc_pet_param.row param_row = GetNpcPetParam(param_id);
        return new PetData(pet_row, param_row, pet_level, seat_idx, is_boss);  
    }

    public npc_pet_param.row GetNpcPetParam(int id)
    {
        return (npc_pet_param.row)mNpcPetParamTable.Find(id);
    }

    PetData[] GetNpcPetDatas(battle.row battle_row, bool isBossBattle = false)
    {
        // A null battle row, for example from an out-of-range wave, passes straight through as
        // null.
        if (battle_row == null) return null; 

        int npc_pet_num = 0;
        if (battle_row.npc_pet0 > 0) npc_pet_num += 1;
        if (battle_row.npc_pet1 > 0) npc_pet_num += 1;
        if (battle_row.npc_pet2 > 0) npc_pet_num += 1;

        // Only positive pet ids count as filled seats; a row with none returns null instead of an
        // empty array.
        if (npc_pet_num == 0) return null;
        
        // The array always has three entries and keeps the seat positions. npc_pet0=5, npc_pet1=0,
        // npc_pet2=7 gives [pet, null, pet].
        PetData[] petDatas = new PetData[3];
        
        if (battle_row.npc_pet0 > 0) petDatas[0] = CreatePetData(battle_row, 1);
        // Only the middle seat (npc_pet1) receives the boss flag.
        if (battle_row.npc_pet1 > 0) petDatas[1] = CreatePetData(battle_row, 2, isBossBattle);
        if (battle_row.npc_pet2 > 0) petDatas[2] = CreatePetData(battle_row, 3);
        	
		return petDatas;
    }

    public List<PetData> GetNpcPetDatas(mission_event.row mission_event_row)
    {
        battle.row[] battle_rows = GetBattles(mission_event_row.ref_id);
        int count = battle_rows.Length;

		// Zero waves only logs a warning and returns an empty list.
		if (count == 0)
		{
			CyterixDebug.Log ( CyterixDebug.Type.NpcPetService, CyterixDebug.Level.warning,
				"MissionEventid:" + mission_event_row.id + ",MissionType:" + mission_event_row.type + ",ref_id:" + mission_event_row.ref_id + 
				",getBattleWaveCount:" + NpcPetService.Instance.GetBattleWaveCount(mission_event_row.ref_id));
		}

        bool is_boss_battle = mission_event_row.type == MissionEventType.BossBattle;

        List<PetData> petDatas = new List<PetData>();
        for (int i = 0; i < count; i++)
        {
            // Waves that return null and empty seats are skipped, so the list holds only real
            // pets, in wave and seat order.
            PetData[] wave_pets = GetNpcPetDatas(battle_rows[i], is_boss_battle);
            if (wave_pets == null) continue;
            foreach (PetData pet_data in wave_pets)
                if (pet_data != null) petDatas.Add(pet_data);
        }

        return petDatas;
    }

    public PetData[] GetNpcPetDatas(mission_event.row mission_event_row , int battle_wave)
    {
        battle.row[] battle_rows = GetBattles(mission_event_row.ref_id);
        bool is_boss_battle = mission_event_row.type == MissionEventType.BossBattle;

        // battle_wave is 1-based: wave 1 is battle_rows[0], and 0 or anything above the wave count
        // gives null.
        battle.row battle_row = (battle_wave > 0 && battle_wave <= battle_rows.Length ) ? battle_rows[battle_wave - 1] : null;
        return GetNpcPetDatas(battle_row, is_boss_battle);
    }
    public battle.row GetBattleRow(mission_event.row mission_event_row, int battle_wave)
    {
        battle.row[] battle_rows = GetBattles(mission_event_row.ref_id);

        battle.row battle_row = (battle_wave > 0 && battle_wave <= battle_rows.Length) ? battle_rows[battle_wave - 1] : null;
        return battle_row;
    }
   

    public battle.row[] GetBattles(int group_id)
    {
        if (mBattleMap.ContainsKey(group_id))
            return mBattleMap[group_id];

        List<TableService.TableRow> table_rows = mBattleTable.GetCategory(group_id);
        // The list returned by GetCategory is sorted in place by row id, which fixes the wave
        // order.
        table_rows.Sort(BattleComparer.Instance);

        int count = table_rows.Count;
        battle.row[] rows = new battle.row[count];
        for (int i = 0; i < count; i++)        
            rows[i] = table_rows[i] as battle.row;

        mBattleMap.Add(group_id, rows);
        return rows ;
    }


    public int GetBattleWaveCount(int group_id)
    {
        return GetBattles(group_id).Length; 
    }

    class BattleComparer : IComparer<TableService.TableRow>
    {
        public static readonly BattleComparer Instance = new BattleComparer();

        public int Compare(TableService.TableRow x, TableService.TableRow y)
        {
            battle.row a = x as battle.row;
            battle.row b = y as battle.row;
            if (a != null && b != null)
            {
                return a.id.CompareTo(b.id);
            }

            // Rows that aren't battle rows compare as equal, leaving their order to the sort.
            return 0;
        }
    
    }
}
