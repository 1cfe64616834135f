using UnityEngine;
using System;

using Cyterix;
using static Cyterix.TableService;

/// <summary>
/// Resource definitions, such as a cap and a restore timer, exposed as items through IItem.
/// </summary>
public class resource : Table
{
    public resource()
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
    public class row : TableRow, IItem
    {
        /// <summary>
        /// Starts as TableRow.EmptyIndex until parsing fills it in.
        /// </summary>
        public int id = TableRow.EmptyIndex;
        public ResourceType my_type;
        public int text;
        public int max_count;
        public int restore_time;

        private string mName;
        private string mIcon;

        public row()
            : base()
        {
        }


        public string Text
        {
            get
            {
                // Looked up on every read, while IItem.Text caches the same text.
                return TextService.Instance.GetText(text);
            }
        }


        public override object GetKey()
        {
            return id;
        }
        #region IItem implement
        ItemType IItem.Type
        {
            get
            {
                return ItemType.resource;
            }
        }
        string IItem.Text
        {
            get
            {
                // An empty lookup result is not cached, so the lookup is tried again on the next
                // read.
                if (string.IsNullOrEmpty(mName))
                {
                    mName = TextService.Instance.GetText(this.text);
                }
                return mName;
            }
        }

        string IItem.Comment(ShowCommonType showType)
        {
            return string.Empty;
        }

        string IItem.Icon
        {
            get
            {
                if (string.IsNullOrEmpty(mIcon))
                {
                    // The row id is treated as the ResourceType value when choosing the icon name.
                    ResourceType eType = (ResourceType)id;
                    switch(eType)
                    {
                        case ResourceType.coin:
                            // Coin uses the icon whose name has the "02" suffix.
                            mIcon = NameConvention.GetCommonIconTextureName(eType + "02");
                        break;
                        default:
                            mIcon = NameConvention.GetCommonIconTextureName(eType.ToString());
                        break;
                    }
                }
                return mIcon;
            }
        }

        string IItem.TipInfo(int count)
        {
            var player = InstanceService<PlayerDataService>.Instance;
            // Shows the player's current amount of this resource. The count argument is not used.
            return string.Format(TextService.Instance.GetText(TextConfig.ItemInfoTip), (int)player.GetSelfResource(my_type), null);
        }

        int IItem.ID
        {
            get { return this.id; }
        }

        int IItem.SellType
        {
            get { return 0; }
        }

        int IItem.SellValue
        {
            get { return 0; }
        }

        Rare IItem.Rarity
        {
            get { return Rare.None; }
        }
        #endregion

        /// <summary>
        /// restore_time is in minutes. For example, restore_time 5 gives 5 * MINUTE_SECOND seconds.
        /// A value of zero or less is logged as an error but still returned as it is.
        /// </summary>
        public int GetRestoreTimeToSecond()
        {
            if(restore_time <= 0)
            {
                CyterixDebug.Log(CyterixDebug.Type.Table, CyterixDebug.Level.Error, "restore_time <= 0! resource id is " + id, null, true, false);
            }
            return restore_time * SmartFoxService.MINUTE_SECOND;
        }

        /// <summary>
        /// Each restore tick gives exactly one unit.
        /// </summary>
        public int GetRestoreValue()
        {
            return 1;
        }
    }
}
