/*
 * Personality rows hold a name text id, action percentages for atk, magic, buff and def, up to two
 * stat bonuses and an acquisition rule, which GetSubKey returns. Each Bonus property sums the two
 * bonus slots for one BonusType through GetBonusResult.
 */
using Cyterix;
using static Cyterix.TableService;

/// <summary>
/// 个性表
/// </summary>
public class personality : Table
{
	public class row : TableRow
	{
		#region db field
		public int id = -1;
		public int text = 0;							//名称ID       
		public int atk_percent = 0;						//atk动作幅度
		public int magic_percent = 0;					//magic动作幅度
		public int buff_percent = 0;					//buff动作幅度
		/// <summary>
		/// A default of 0 equals BonusType.atk, so an unset slot counts toward atk with whatever
		/// value its bonus value column holds.
		/// </summary>
		public BonusType bonus_type1 = 0;						//基础能力1
		public int bonus_value1 = 0;					//基础能力1的补正值
		public BonusType bonus_type2 = 0;						//基础能力2
		public int bonus_value2 = 0;					//基础能力2的补正值
		public IncludeRule include_rule = 0;						//入手规则
		public int personality_info = 0;				//个性レポート
		public int def_percent = 0;						//def动作幅度

		#endregion db field
		
		
		
		#region 基础属性
		/// <summary>
		/// 取得对atk的加成总和
		/// </summary>
		public int BonusAtk
		{
			get { return GetBonusResult(BonusType.atk);	}
		}
		
		/// <summary>
		/// 取得对matk的加成总和
		/// </summary>
		public int BonusMatk
		{
			get { return GetBonusResult(BonusType.matk); }
		}
		
		/// <summary>
		/// 取得对def的加成总和
		/// </summary>
		public int BonusDef
		{
			get { return GetBonusResult(BonusType.def); }
		}
		
		/// <summary>
		/// 取得对spd的加成总和
		/// </summary>
		public int BonusSpd
		{
			get { return GetBonusResult(BonusType.spd); }
		}
		
		/// <summary>
		/// 取得对hp的加成总和
		/// </summary>
		public int BonusHp
		{
			get { return GetBonusResult(BonusType.hp); }
		}
		#endregion 基础属性
		
		public override object GetKey()
		{
            return id;
		}
		
		public override object GetSubKey ()
		{
			return include_rule;
		}
		
		
		/// <summary>
		/// 取得名称
		/// </summary>
		public string Text
		{
			// Not cached; each read asks TextService again.
			get { return Singleton<TextService>.Instance.GetText( text ); }
		}

		#region private
		private int GetBonusResult(BonusType type)
		{
			// Both slots may name the same type. Example: bonus_type1 = atk with 5 and bonus_type2
			// = atk with 3 give BonusAtk 8 and 0 for every other type.
			int result = 0;
			if (bonus_type1 == type)
				result += bonus_value1;
			
			if (bonus_type2 == type)
				result += bonus_value2;
			
			return result;
		}
		#endregion private
	
		public enum IncludeRule
		{						
			npc					= 0,				//在NPC中有定義
			magic 				= 1,				//必定出現在魔法型同伴的持有個性中
			heal				= 2,				//必定出現在治癒型同伴的持有個性中
			debuff				= 3,				//必定出現在弱化型同伴的持有個性中
			buff				= 4,				//必定出現在強化型同伴的持有個性中
			none				= 5,				//無法取得		
		}
		
		public enum BonusType
		{
			atk					= 0,				// 攻擊力
			matk				= 1,				// 魔攻力
			def					= 2,				// 防禦力
			spd					= 3,				// 速度
			hp					= 4,				// 體力
		}
        public string TextureName
        {
            get
            {
                return NameConvention.GetPersonalityTextureFrameName(id);
            }
        }
        public string PersonalityInfo
        {
            get
            {
               return Singleton<TextService>.Instance.GetText(personality_info);
            }
        }
	}
	
	public personality()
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
