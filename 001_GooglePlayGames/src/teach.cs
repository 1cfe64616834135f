using UnityEngine;
using System;

using Cyterix;
using static Cyterix.TableService;

public class teach : Table
{
    public teach()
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

    public enum Type
    {
        /// <summary>
        /// Step types of the tutorial. Each type gives ref_value and action a different meaning.
        /// </summary>
        none = 0,	//아무것도 아님
        wait_battle,//전투가 끝날 때 까지 대기
        wait,				//0.2f 초간 대기 후 다음으로 넘어감
        dialog,			//대화창
        mask,				//마스킹
        u_mask,      //하얀색 강조 효과
        custom,
    }

    public class row : TableRow
    {
        public int id;
        public Type teach_type;
        public int ref_value; //teach_type 에 따른 의미가 다름
        public string action; //ref_value 0 == none, 1~n == action_type
        public int value;
        /// <summary>
        /// The step to run after this one.
        /// </summary>
        public int after_teach_id;

        public row()
            : base()
        {
        }

        public override object GetKey()
        {
            return id;
        }
    };
};
