using UnityEngine;
using System.Collections.Generic;

using Cyterix;
using static Cyterix.TableService;

/// <summary>
/// Plain data for one shop slot. AfterParse passes each entry to
/// TransactionService.RefreshShopItemRow.
/// </summary>
public class ShopItemSimpleData
{
    public int id;
    public ItemType item_type;
    public int ref_id;
    public int count;
    public int currency_type;
    public int currency_value;
}

/// <summary>
/// A player's state for one shop store. Rows are keyed by shop_store_id, so each store has one row
/// per player.
/// </summary>
public class player_shop_store : Table
{
    public player_shop_store()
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
        public int account_id;
        public int shop_store_id;
        public string shop_item_ids; //random만큼의 shop_item_id 집합
        public string sale_out_items; //판매된 아이템 id 집합
        public string refresh_time;
        public int active;

        private CyterixSTL.List<int> mSaleoutItems;
        public float _reload_countdown;
        public ShopItemSimpleData[] _shop_items;

        public row(): base()
        {
        }


        /// <summary>
        /// True only when the row is active and its store definition exists with a positive
        /// close_time. The store row is looked up once and then reused.
        /// </summary>
        public bool IsAlwaysOpen()
        {
            if(mShopStoreRow == null)
            {
                mShopStoreRow = InstanceService<TransactionService>.Instance.GetShopStoreRow(shop_store_id);
            }
            
            if(mShopStoreRow == null || active == 0 || mShopStoreRow.close_time <= 0)
            {
                return false;
            }

            return true;
        }

        public override object GetKey()
        {
            return this.shop_store_id;
        }

        protected override void AfterParse()
        {
            // An active row with a reload countdown still running is marked with load state 2.
            if(_reload_countdown > 0 && active > 0)
            {
                SetIsLoad(2);
            }

            // Each shop item sent with the row is passed on, so the shared shop item rows match
            // this player's data.
            if(_shop_items != null)
            {
                for(int i = 0; i < _shop_items.Length; ++i)
                {
                    InstanceService<TransactionService>.Instance.RefreshShopItemRow(_shop_items[i]);
                }
            }

            // Clearing both caches makes getShopItems and GetSaleOutItems rebuild from the id
            // strings that were just parsed.
            mShopItems = null;
            mSaleoutItems = null;
        }

        int[] mShopItemsIntArray;
        /// <summary>
        /// Parses shop_item_ids again on every call, so the result always follows the current
        /// string.
        /// </summary>
        public int[] GetShopItemsArray()
        {
            mShopItemsIntArray = CyterixConvert.ToIntArray(shop_item_ids);
            return mShopItemsIntArray;
        }




        private shop_item.row[] mShopItems;



        /// <summary>
        /// return shop item id
        /// </summary>
        /// <returns></returns>
        public CyterixSTL.List<int> GetSaleOutItems()
        {
            // Built once from sale_out_items and kept. Later additions go only to this list, not
            // back into the string.
            if(mSaleoutItems == null)
            {
                mSaleoutItems = new CyterixSTL.List<int>();
                int[] items = CyterixConvert.ToIntArray(sale_out_items);
                if(items != null && items.Length > 0)
                {
                    for(int i = 0; i < items.Length; ++i)
                    {
                        mSaleoutItems.Add(items[i]);
                    }
                }
            }
            return mSaleoutItems;
        }

        /// <summary>
        /// Duplicates are not checked, so adding the same id twice counts as two sales.
        /// </summary>
        public void AddSaleOutItem(int shop_item_id)
        {
            var list = GetSaleOutItems();
            list.Add(shop_item_id);
        }

        /// <summary>
        /// Stores with ignore_valid &gt; 0 list every item the service holds for the store. Other
        /// stores use the ids saved on this row, in that order. The result is cached until the next
        /// parse and stays null if neither source gives items.
        /// </summary>
        public shop_item.row[] getShopItems()
        {
            if (mShopItems == null)
            {
                var shop_store_row = GetShopStore();
                if (shop_store_row.ignore_valid > 0)
                { 
                    var list = InstanceService<TransactionService>.Instance.GetShopItemsListByShopStoreId(shop_store_row.id);
                    if(list != null)
                    {
                        mShopItems = list.ToArray();
                    }
                }
                else
                {
                    var arr_id = CyterixConvert.ToIntArray(shop_item_ids);
                    if(arr_id != null)
                    {
                        mShopItems = new shop_item.row[arr_id.Length];
                        for (int i = 0; i < arr_id.Length; ++i)
                        {
                            // An id with no matching row leaves a null entry at its position.
                            mShopItems[i] = InstanceService<TransactionService>.Instance.GetShopItemRow(arr_id[i]);
                        }
                    }   
                }
            }
            return mShopItems;
        }

        /// <summary>
        /// ref_id is the purchase number here: after 2 sales this returns the item with ref_id 3.
        /// Returns null when the VIP rules forbid buying coin or no item matches.
        /// </summary>
        public shop_item.row getLastShopItems()
        {
            if(!InstanceService<VipService>.Instance.CanBuyCoin())
            {
                return null;
            }

            var buy_count = GetSaleOutItems().Count + 1;
            var items = getShopItems();
            if (items == null)
                return null;

            foreach(var item in items)
            {
                if (item != null && item.ref_id == buy_count)
                    return item;
            }

            return null;
        }

        /// <summary>
        /// Uses the same numbering as getLastShopItems, but for the purchase already made: after 2
        /// sales it returns the item with ref_id 2.
        /// </summary>
        public shop_item.row getLastBuiedShopItem()
        {
            var idx = GetSaleOutItems().Count;
            var items = getShopItems();
            if (items == null)
                return null;

            foreach (var item in items)
            {
                if (item != null && item.ref_id == idx)
                    return item;
            }

            return null;
        }


        /// <summary>
        /// Load state set by callers. AfterParse sets it to 2 while a reload countdown is running.
        /// </summary>
        int mIsLoad;
        public int IsLoad()
        {
            return mIsLoad;
        }
        public void SetIsLoad(int load)
        {
            mIsLoad = load;
        }

        shop_store.row mShopStoreRow;
        public shop_store.row GetShopStore()
        {
            if(mShopStoreRow == null)
            {
                mShopStoreRow = InstanceService<TransactionService>.Instance.GetShopStoreRow(shop_store_id);
            }
            return mShopStoreRow;
        }

        public bool HasThisShopItem(int shop_item_id)
        {
            var itemses = getShopItems();
            for(int i =0; itemses != null && i < itemses.Length; ++i)
            {
                if(itemses[i] != null && itemses[i].id == shop_item_id)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
