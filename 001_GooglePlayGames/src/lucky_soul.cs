/*
 * Rows define lucky soul outcomes. Each row belongs to a group_id, which is returned as the sub
 * key, and gives an attribute, an effect level, a value and an integer probability. The enums
 * carry explicit numeric values for the stored data.
 */
using Cyterix;
using static Cyterix.TableService;

public class lucky_soul : Table
{
	public enum LuckySoulAttribute
	{
		recovery_hp_rate = 0,
		recovery_rp_rate = 1,
		increase_exp_rate = 2,
		increase_improve_rate = 3,
		add_coin_value = 4,
		add_gem_value = 5,
	}

	public enum LuckySoulEffectLV
	{
		general = 0,
		advanced = 1,
		rare = 2,
	}

	public class row : TableRow
	{
		#region db field
		public int id = -1;
		public int group_id = 0;					//幸運之魂組別編號
		/// <summary>
		/// Defaults to add_coin_value when the column leaves it unset.
		/// </summary>
		public LuckySoulAttribute attribute = LuckySoulAttribute.add_coin_value;				//幸運之魂數值屬性
		public LuckySoulEffectLV effect_lv;							//幸運之魂效果等級
		public int value = 0;						//幸運之魂數值
		public int probability = 0;					//幸運之魂數值出現機率
		#endregion db field

		public override object GetKey()
		{
            return id;
		}
		
		public override object GetSubKey()
		{
			return group_id;
		}
	}
	
	/// <summary>
	/// TableRow是该表格中行的基类型。<p>
	/// 该类型由外部调用以实现独立于数据库结构的TableService逻辑框架。
	/// </summary>
	public override TableRow CreateTableRow()
	{
		return new row();
	}
}
