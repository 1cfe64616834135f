using UnityEngine;

using Cyterix;
using static Cyterix.TableService;

/// <summary>
/// Reinforcement experience per race, with one value for each grade.
/// </summary>
public class reinforce_pet_race : Table
{
    public reinforce_pet_race()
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
    	public int id;
    	public Race race;
    	public ReinforceType type;
    	public int grade_s_exp;
    	public int grade_a_exp;
    	public int grade_b_exp;
    	public int grade_c_exp;
    	public int grade_d_exp;
    	public int grade_e_exp;

        public row()
            : base()
        {
        }

        public override object GetKey()
        { return id; }

        /// <summary>
        /// The race sub key lets rows be looked up by race.
        /// </summary>
        public override object GetSubKey()
        { return race; }

        public int GetExp(GradeType type)
        {
            switch(type)
            {
                case GradeType.S:
                    return grade_s_exp;
                case GradeType.A:
                    return grade_a_exp;
                case GradeType.B:
                    return grade_b_exp;
                case GradeType.C:
                        return grade_c_exp;
                case GradeType.D:
                        return grade_d_exp;
                // E, and any grade not listed above, uses grade_e_exp.
                default:
                        return grade_e_exp;
            }
        }
    }
}
