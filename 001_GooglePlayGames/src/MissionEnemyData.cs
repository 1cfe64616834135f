/*
 * Builds a mission's enemy roster by walking its event chain from a start event and collecting the
 * NPC pets of each battle and boss battle event. The constructor groups bosses ahead of other pets
 * and orders each group by level. It then copies the pets into EnemyInfo entries, noting the last
 * boss found and the highest level. ShowEnemys later derives a cached, petId-deduplicated view of
 * that array.
 */
using System;
using System.Collections.Generic;
using Cyterix;

public class MissionEnemyData
{
	public struct EnemyInfo
	{
		public string headTextureName;

		public string name;

		public int star;

		public bool isBoss;

		public int strengh;

		public Race race;

		public Element element;

		public int petId;

		public int level;

		public GradeType grade;
	}

	private MissionEnemyData.EnemyInfo[] mShowEnemys;

	public MissionEnemyData.EnemyInfo LastBoss
	{
		get;
		private set;
	}

	public MissionEnemyData.EnemyInfo[] Enemys
	{
		get;
		private set;
	}

	public MissionEnemyData.EnemyInfo[] ShowEnemys
	{
		get
		{
			// This is built once and cached. When Enemys is empty it stays null, so callers get
			// null rather than an empty array.
			if (this.mShowEnemys == null && this.Enemys != null && this.Enemys.Length > 0)
			{
				List<MissionEnemyData.EnemyInfo> list = new List<MissionEnemyData.EnemyInfo>();
				for (int i = 0; i < this.Enemys.Length; i++)
				{
					bool flag = false;
					for (int j = 0; j < list.Count; j++)
					{
						// Keeps only the first entry per petId, so the order of Enemys is
						// preserved.
						if (this.Enemys[i].petId == list[j].petId)
						{
							flag = true;
							break;
						}
					}
					if (!flag)
					{
						list.Add(this.Enemys[i]);
					}
				}
				this.mShowEnemys = list.ToArray();
			}
			return this.mShowEnemys;
		}
	}

	public int MaxLevel
	{
		get;
		private set;
	}

	public MissionEnemyData(int mission_id, int start_event_id)
	{
		TableService instance = InstanceService<TableService>.Instance;
		TableService.Table table = instance.GetTable(typeof(mission_event));
		List<PetData> list = new List<PetData>();
		PetData petData = null;
		int num = start_event_id;
		// Follows after_event_id links until a link is 0, a row is missing, or a row points to
		// itself.
		while (num > 0)
		{
			mission_event.row row = (mission_event.row)table.Find(num);
			if (row != null)
			{
				if (row.type == MissionEventType.Battle || row.type == MissionEventType.BossBattle)
				{
					List<PetData> npcPetDatas = InstanceService<NpcPetService>.Instance.GetNpcPetDatas(row);
					int count = npcPetDatas.Count;
					for (int i = 0; i < count; i++)
					{
						if (!(npcPetDatas[i] == null))
						{
							list.Add(npcPetDatas[i]);
							if (npcPetDatas[i].IsBoss)
							{
								// Later bosses overwrite this, so LastBoss ends up as the final
								// boss found in the chain.
								petData = npcPetDatas[i];
								// Moves the new boss ahead of every non-boss. For example, [A, B,
								// X(boss)] becomes [X, B, A] when A swaps with X, then [X, A, B]
								// when B swaps with A.
								for (int j = 0; j < list.Count; j++)
								{
									if (!list[j].IsBoss)
									{
										PetData value = list[j];
										list[j] = list[list.Count - 1];
										list[list.Count - 1] = value;
									}
								}
							}
						}
					}
				}
				num = row.after_event_id;
				if (row.after_event_id == row.id)
				{
					CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.AUTO, "missionEventRow, id & after_event_id is the same!!! , id:" + mission_id, null, true, false);
					break;
				}
			}
			else
			{
				CyterixDebug.Log(CyterixDebug.Type.BATTLE, CyterixDebug.Level.AUTO, "missionEventRow == null ! , id:" + mission_id, null, true, false);
				num = 0;
			}
		}
		for (int k = 0; k < list.Count; k++)
		{
			for (int l = k + 1; l < list.Count; l++)
			{
				// Swaps only pets of the same boss kind, so each group keeps its place. Within a
				// group, higher levels come first and equal levels are ordered by ascending PetId.
				if (list[k].IsBoss == list[l].IsBoss && (list[k].Level < list[l].Level || (list[l].Level == list[k].Level && list[l].PetId < list[k].PetId)))
				{
					PetData value = list[l];
					list[l] = list[k];
					list[k] = value;
				}
			}
		}
		this.Enemys = new MissionEnemyData.EnemyInfo[list.Count];
		for (int m = 0; m < this.Enemys.Length; m++)
		{
			this.Enemys[m].petId = list[m].PetId;
			this.Enemys[m].headTextureName = list[m].TextureName;
			this.Enemys[m].name = list[m].PetName;
			this.Enemys[m].isBoss = list[m].IsBoss;
			this.Enemys[m].star = list[m].StarLevel;
			this.Enemys[m].strengh = list[m].GetStrengh();
			this.Enemys[m].race = list[m].Race;
			this.Enemys[m].grade = list[m].PetRow.Grade;
			this.Enemys[m].element = list[m].Element;
			this.Enemys[m].level = list[m].Level;
			// The reference comparison picks the entry built from the recorded boss. With no boss,
			// LastBoss stays the default struct.
			if (petData != null && list[m] == petData)
			{
				this.LastBoss = this.Enemys[m];
			}
			// MaxLevel starts at 0, so an empty roster reports 0.
			this.MaxLevel = Math.Max(this.Enemys[m].level, this.MaxLevel);
		}
	}
}
