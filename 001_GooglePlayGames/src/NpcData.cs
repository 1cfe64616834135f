/*
 * Holds an NPC's player data row, fetched by account id in SetAccoundId, plus a PetData list that
 * stays empty here.
 */
using Cyterix;
using CyterixSTL;

public class NpcData : CyterixComponent
{
	private player_data.row mNpcData;

	private List<PetData> mDinosaurList = new List<PetData>();

	public player_data.row CurrentNpcData
	{
		get
		{
			return this.mNpcData;
		}
	}

	public List<PetData> DinosaurList
	{
		get
		{
			return this.mDinosaurList;
		}
	}

	public void SetAccoundId(int account_id)
	{
		this.mNpcData = InstanceService<PlayerDataService>.Instance.GetPlayerData(account_id);
	}
}
