using UnityEngine;

using Cyterix;
using static Cyterix.TableService;

public class skill_upgrade : Table
{
    public skill_upgrade()
    {
    }

    //===============================
    // Public Method
    //===============================
    public override TableRow CreateTableRow()
    {
        return new row();
    }

    //===============================
    // Other
    //===============================
    public class row : TableRow
    {
        public int id = -1;
        public int group_id;
        /// <summary>
        /// Stays -1 unless parsing fills in the level.
        /// </summary>
        public int level = -1;
        public SkillUpgradValueType value_type; // 1 : 공격력, 2 : 치명데미지, 3 : 치명확률, 4 : 적중률, 5 : 버프량
        public int value;
        public int level_period;

        public row()
            : base()
        {
        }

        public override object GetKey()
        { return id; }

        public override object GetSubKey()
        { return group_id; }
    }
}
