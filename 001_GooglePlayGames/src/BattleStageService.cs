/*
 * Builds fixed battle stage lists. The stage-based list only checks its stage id for zero, and
 * otherwise always yields three waves with the third marked as boss. The arena list yields two
 * non-boss waves. In both, each entry's id equals its wave number and total_wave equals the list
 * length.
 */
using UnityEngine;
using System.Collections.Generic;

using Cyterix;

public class battle_stage
{
	public int id;
	public int now_wave;
	public int total_wave;
	public bool is_boss;
}

public class BattleStageService : InstanceService<BattleStageService>
{
	public CyterixSTL.List<battle_stage> GetBattleStagePetGroupList(int stage_id)
	{
		// Zero is the only stage id that yields null, so callers must handle a null list.
		if(stage_id == 0)
			return null;

		CyterixSTL.List<battle_stage> stage_list = new CyterixSTL.List<battle_stage>();

		battle_stage stage = new battle_stage();
		stage.id = 1;
		stage.now_wave = 1;
		stage.total_wave = 3;
		stage_list.Add(stage);

		stage = new battle_stage();
		stage.id = 2;
		stage.now_wave = 2;
		stage.total_wave = 3;
		stage_list.Add(stage);

		stage = new battle_stage();
		stage.id = 3;
		stage.now_wave = 3;
		stage.total_wave = 3;
		stage.is_boss = true;
		stage_list.Add(stage);

		return stage_list;
	}

	public battle_stage[] GetArenaBattleStage()
	{
		battle_stage[] ret = new battle_stage[2];
		for ( int i = 0 ; i < ret.Length ; ++i )
		{
			battle_stage stage = new battle_stage();
			// Slot i holds wave i+1, so slot 0 gives id 1, wave 1 of 2.
			int wave = i + 1;
			stage.id = wave;
			stage.now_wave = wave;
			stage.total_wave = 2;
	
			ret[i] = stage;
		}
		return ret;
	}
}
