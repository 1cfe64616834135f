/*
 * Groups up to five buff ids under one group id together with an icon type. The five columns are
 * collapsed into a compact array on first use, and item_equip reads that array to size and fill
 * its buff lists.
 */
using System;
using System.Linq;
using System.Collections.Generic;

public class buff_group : Cyterix.TableService.Table {

    public class row : Cyterix.TableService.TableRow {
        public int id = -1;
        public int buff_id_1;
        public int buff_id_2;
        public int buff_id_3;
        public int buff_id_4;
        public int buff_id_5;
        public IconType icon_type;

        private int[] mBuffIds;

        /// <summary>
        /// Built once and cached. Ids of 0 or below are dropped and column order is kept, so
        /// columns 3, 0, 7, -1, 0 give [3, 7]. The array is empty rather than null when no id is
        /// positive, and later changes to the five fields are not reflected.
        /// </summary>
        public int[] BuffIds {
            get {
                if (mBuffIds == null) {

                    LinkedList<int> list = new LinkedList<int>();
                    if (buff_id_1 > 0)
                        list.AddLast(buff_id_1);
                    if (buff_id_2 > 0)
                        list.AddLast(buff_id_2);
                    if (buff_id_3 > 0)
                        list.AddLast(buff_id_3);
                    if (buff_id_4 > 0)
                        list.AddLast(buff_id_4);
                    if (buff_id_5 > 0)
                        list.AddLast(buff_id_5);

                    mBuffIds = list.ToArray();
                }

                return mBuffIds;
            }
        }

        public override object GetKey() {
            return id;
        }

        /// <summary>
        /// Every row returns the same -1.
        /// </summary>
        public override object GetSubKey() {
            //為了能夠查詢group 的所有buff
            return -1;
        }
    }

    public enum IconType {
        None = 0,
        Hp = 1,//HP機率回復
        Atk = 2,//攻擊
        MAtk = 3,//魔法攻擊
        Def = 4,//防守
        Spd = 5,//速度
        All_Property = 6, //全能
        Lazy = 7,//遲鈍
        Hate_Up = 8,//增加仇恨
        Hate_Down = 9,//減少仇恨
        Immovable = 10,//不動
        Sleeping = 11, //睡眠
        Confused = 12,//暴走
        Ban_Skill = 13,//技能封印
    }

    public override Cyterix.TableService.TableRow CreateTableRow() {
        return new row();
    }
}
