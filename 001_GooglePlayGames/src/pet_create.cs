/*
 * Pet creation rows keyed by their own id, not by pet_id. Each row gives the pet id, name and
 * skill group, plus a base value, a bonus amplitude and a grade for six stats.
 */
using Cyterix;
using static Cyterix.TableService;

/// <summary>
/// 怪物生产表
/// </summary>
public class pet_create : Table
{
	public class row : TableRow
	{
		#region db field
        public int id = -1;						                 //怪物编号
        public int pet_id;                                       //怪物编号
        public string pet_name;                                  //怪物名字
        public int skill_group_id;						         //技能组别
        /// <summary>
        /// hp, atk, def, matk, mdef and spd each use the same three columns in this order: base,
        /// bonus and grade. This class does no calculation on them.
        /// </summary>
        public int hp_base;							             //血力的基础值
        public int hp_bonus;						             //血力的追加幅度
        public GradeType hp_grade;                               //血力的等级
        public int atk_base;						             //攻击力的基础值
        public int atk_bonus;						             //攻击力的追加幅度
        public GradeType atk_grade;                              //攻击力的等级
        public int def_base;						             //防御力的基础值
        public int def_bonus;						             //防御力的追加幅度
        public GradeType def_grade;                              //防御力的等级
        public int matk_base;						             //魔力的基础值
        public int matk_bonus;						             //魔力的追加幅度
        public GradeType matk_grade;                             //魔力的等级
        public int mdef_base;						             //魔力防御的基础值
        public int mdef_bonus;						             //魔力防御的追加幅度
        public GradeType mdef_grade;                             //魔力防御的等级
        public int spd_base;						             //速度的基础值
        public int spd_bonus;						             //速度的追加幅度
        public GradeType spd_grade;                              //速度的等级
		#endregion db field
		public override object GetKey()
		{
            return id;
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
