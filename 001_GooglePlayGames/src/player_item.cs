/*
 * Models an owned item row that lazily resolves its definition from one of four item tables chosen
 * by item_type, plus a comparer that orders such rows per item category. The Item property caches
 * the resolved definition, GetCount subtracts in-use copies, and IsNew with HideNew track a seen
 * flag. CustomSort.Get mutates a single static instance, so the category set by the most recent
 * Get governs every sort using it; call Get right before sorting.
 */
using System;
using System.Collections.Generic;
using Cyterix;
using static Cyterix.TableService;


public class player_item : Table
{
    public player_item()
    {
    }

    public override TableRow CreateTableRow()
    {
        return new row();
    }

    public class row : TableRow
    {
        /// <summary>
        /// Account id of self.
        /// </summary>
        public int account_id = -1;

        public int id;

        public int item_id;

        public int count;

        public int using_count;

        public ItemType item_type;

        public int level;

        private bool mIsNew;

        private bool mIsSee;

        /// <summary>
        /// Cached definition row; stays null until Item resolves it.
        /// </summary>
        private IItem mItem;
        /// <summary>
        /// Reads as mIsNew XOR mIsSee; HideNew only ever clears mIsSee, after which IsNew equals
        /// mIsNew.
        /// </summary>
        public bool IsNew
        {
            get
            {
                return this.mIsNew ^ this.mIsSee;
            }
            set
            {
                this.mIsNew = value;
                this.mIsSee = !value;
            }
        }

        public override object GetKey()
        {
            return this.id;
        }

        /// <summary>
        /// Sub key is the item category, which also selects the definition table in Item.
        /// </summary>
        public override object GetSubKey()
        {
            return this.item_type;
        }

        public IItem Item
        {
            get
            {
                // Lookup runs only for rows with a positive id and while nothing is cached; a
                // failed lookup logs an error and leaves mItem null, so the next access searches
                // again.
                if (this.mItem == null && this.id > 0)
                {
                    Table table = null;
                    switch (this.item_type)
                    {
                        case ItemType.train:
                            table = InstanceService<TableService>.Instance.GetTable(typeof(item_train));
                            break;
                        case ItemType.fighting:
                            table = InstanceService<TableService>.Instance.GetTable(typeof(item_fighting));
                            break;
                        case ItemType.equip:
                            table = InstanceService<TableService>.Instance.GetTable(typeof(item_equip));
                            break;
                        case ItemType.tame:
                            table = InstanceService<TableService>.Instance.GetTable(typeof(item_tame));
                            break;
                    }
                    // item_id indexes the chosen definition table, whereas id identifies this
                    // owned row.
                    this.mItem = (IItem)table.Find(this.item_id);
                    if (this.mItem == null)
                    {
                        CyterixDebug.Log(CyterixDebug.Type.Service, CyterixDebug.Level.Error, "Can not found item item_type:" + this.item_type + " item_id: " + this.item_id + " in player_item_id: " + this.id, null, true, false);
                    }
                }
                return this.mItem;
            }
        }

        public int GetCount()
        {
            // Copies free for use, e.g. count 5 with using_count 2 gives 3.
            return this.count - this.using_count;
        }

        public void HideNew()
        {
            if (this.mIsSee)
            {
                this.mIsSee = !this.mIsSee;
            }
        }
    }

    public class CustomSort : IComparer<TableRow>
    {
        private static readonly player_item.CustomSort Instance = new player_item.CustomSort();

        private ItemType mCurrentItemType;

        /// <summary>
        /// Stores itemType on the one shared instance and returns it; a later Get for another
        /// category changes the ordering of any sort still holding that instance.
        /// </summary>
        public static player_item.CustomSort Get(ItemType itemType)
        {
            player_item.CustomSort.Instance.mCurrentItemType = itemType;
            return player_item.CustomSort.Instance;
        }

        /// <summary>
        /// Dispatches on the category from the last Get; categories other than equip, tame and
        /// train compare as -1.
        /// </summary>
        public int Compare(TableRow x, TableRow y)
        {
            switch (this.mCurrentItemType)
            {
                case ItemType.equip:
                    return this.EquipCompare((player_item.row)x, (player_item.row)y);
                case ItemType.tame:
                    return this.TameComparer((player_item.row)x, (player_item.row)y);
                case ItemType.train:
                    return this.TrainComparer((player_item.row)x, (player_item.row)y);
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Crystals and rare crystals come before other equipment, then higher definition id first.
        /// Example: a crystal against a non-crystal gives num 1 and num2 -1, so num3 is -1 and the
        /// crystal sorts first. If either definition is missing the result is 1.
        /// </summary>
        private int EquipCompare(player_item.row x, player_item.row y)
        {
            item_equip.row row = x.Item as item_equip.row;
            item_equip.row row2 = y.Item as item_equip.row;
            if (row != null && row2 != null)
            {
                int num = (row.type == ItemEquipType.crystal || row.type == ItemEquipType.rare_crystal) ? 1 : -1;
                int num2 = (row2.type == ItemEquipType.crystal || row2.type == ItemEquipType.rare_crystal) ? 1 : -1;
                int num3 = -num.CompareTo(num2);
                if (num3 == 0)
                {
                    num3 = -row.id.CompareTo(row2.id);
                }
                return num3;
            }
            return 1;
        }

        /// <summary>
        /// Higher tameprobability first, ties broken by higher definition id; -1 when either
        /// definition is missing.
        /// </summary>
        private int TameComparer(player_item.row x, player_item.row y)
        {
            item_tame.row row = x.Item as item_tame.row;
            item_tame.row row2 = y.Item as item_tame.row;
            if (row != null && row2 != null)
            {
                int num = -row.tameprobability.CompareTo(row2.tameprobability);
                if (num == 0)
                {
                    num = -row.id.CompareTo(row2.id);
                }
                return num;
            }
            return -1;
        }

        /// <summary>
        /// Higher train type first; within one type, exp_book items run by ascending id and all
        /// other types by descending id; -1 when either definition is missing.
        /// </summary>
        private int TrainComparer(player_item.row x, player_item.row y)
        {
            item_train.row row = x.Item as item_train.row;
            item_train.row row2 = y.Item as item_train.row;
            if (row != null && row2 != null)
            {
                int num = -row.type.CompareTo(row2.type);
                if (num == 0)
                {
                    if (row2.type == ItemTrainType.exp_book)
                    {
                        num = row.id.CompareTo(row2.id);
                    }
                    else
                    {
                        num = -row.id.CompareTo(row2.id);
                    }
                }
                return num;
            }
            return -1;
        }
    }
}
