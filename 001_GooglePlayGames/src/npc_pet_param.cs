/*
 * Battle parameters for NPC pets keyed by id: star, hp multiplier, action limit, attitude,
 * personalities, ultra flag, starting anger and four skill levels.
 */
using Cyterix;
using static Cyterix.TableService;

// npc宠物信息
public class npc_pet_param : Table
{
	public class row : TableRow
	{
		#region db field
		public int id;
		public int star;				// 星级
		public int multiple_hp;			// hp加成
		public int action_max;			// 行动条上限
		public int attitude_id;			// 亲密度
		public string personality_id;	// 个性编号
		public int is_ultra;			// 是否启动ultra
		public int start_anger;			// 初始怒值
		public int atk_skill_level;		// atk技能等级
		public int magic_skill_level;	// magic技能等级
		public int buff_skill_level;	// buff技能等级
		public int ultra_skill_level;	// ultra技能等级

		int[] mPersonalityIds;
		#endregion db field
		
		public override object GetKey()
		{
            return id;
		}

        public int[] PersonalityIds
        {
            get
            {
                // Null when the personality_id column is empty. Otherwise the column is parsed
                // once with CyterixConvert.ToIntArray and cached, so every caller gets the same
                // array instance.
                return string.IsNullOrEmpty(personality_id) ?
                    null :
                    mPersonalityIds ?? (mPersonalityIds = CyterixConvert.ToIntArray(personality_id));
            }
        }
	}
	
	public npc_pet_param()
	{
	}
	
	/// <summary>
	/// TableRow是该表格中行的基类型。<p>
	/// 该类型由外部调用以实现独立于数据库结构的TableService逻辑框架。
	/// </summary>
	override public TableRow CreateTableRow() 
	{ 
		return new row(); 
	}
}
