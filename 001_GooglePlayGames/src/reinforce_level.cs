using UnityEngine;

using Cyterix;
using static Cyterix.TableService;

/// <summary>
/// Reinforcement steps by stage and level, with the experience each step needs.
/// </summary>
public class reinforce_level : Table
{
    public reinforce_level()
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
    	public int stage;
    	public int level;
    	public ReinforceType type;
    	public int value;
    	/// <summary>
    	/// Experience required to reach this level.
    	/// </summary>
    	public int need_exp;

        public row()
            : base()
        {
        }

        public override object GetKey()
        { return id; }
    }
}
