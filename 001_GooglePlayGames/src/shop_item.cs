using UnityEngine;
using System;

using Cyterix;
using static Cyterix.TableService;

public class shop_item : Table
{
    public shop_item()
    {
    }

    /// <summary>
    /// Loads only items whose group belongs to a store with ignore_valid=1, matching the stores
    /// that list every item in getShopItems.
    /// </summary>
    public override void Load()
    {
        InstanceService<TableService>.Instance.StartCoroutine(WaitSelectLoad("group_id IN (SELECT shop_item_group_id FROM shop_store_content WHERE shop_store_id IN (SELECT id FROM shop_store WHERE ignore_valid=1))"));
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
    	public int group_id;
        public ItemType item_type;
    	public int ref_id;
    	public int count;
        public int currency_type;
    	public int currency_value;
    	public String valid_date_start;
    	public String valid_date_end;
        public int active;
        public int bonus_g_id;
        

        public row()
            : base()
        {
        }

        public override object GetKey()
        { return id; }

        public override object GetSubKey()
        { return group_id; }

        private int _count;
            
        /// <summary>
        /// For coin, the count grows with VIP level and player level. Example: count 100, VIP 3
        /// with bonus 10, level 5 with bonus 20 gives 100 + 30 + 80 = 210.
        /// </summary>
        public int GetCount()
        {
            // Cached after the first non-zero result, so later VIP or level changes do not change
            // it until the row is rebuilt. A result of 0 is worked out again on every call.
            if(_count == 0)
            {
                if (item_type == ItemType.coin)
                {
                    var cc = MiscellaneousService.Instance.GetValue<int>(MiscellaneousConfig.Vip_Buy_Coin_Bonus_Base);
                    var dd = MiscellaneousService.Instance.GetValue<int>(MiscellaneousConfig.Player_Level_Buy_Coin_Bonus_Base);
                    _count = count + (PlayerDataService.Instance.SelfPlayerData.PlayerVipLevel * cc) + ((PlayerDataService.Instance.SelfPlayerData.PlayerLevel - 1) * dd);
                }
                else
                {
                    _count = count;
                }
            }
            return _count;
        }
    }
}
