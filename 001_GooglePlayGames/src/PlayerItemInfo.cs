/*
 * Refers to one player item by id and index and fetches its table row lazily from
 * PlayerItemService the first time PlayerItemRow is read, taking the item id from that row.
 * Because this is a struct, the cached row and item id stay only in the copy whose getter ran.
 */
using CyterixSTL;
using Cyterix;
/// <summary>
///用来记录玩家身上或背包中玩家数据
/// </summary>
public struct PlayerItemInfo
{
    public int player_item_id;
    public int index;
    public int use_count;
    private player_item.row mPlayerItemRow;
    private int mItemId;
    public PlayerItemInfo(player_item.row playerItemRow, int i = 0, ItemType itemType = default(ItemType), int count = 1)
    {
        if (playerItemRow != null)
        {
            player_item_id = playerItemRow.id;
            mItemId = playerItemRow.item_id;
        }
        else
        {
            // Without a row, an equip slot gets id -1, while other types get 0.
            if (itemType == ItemType.equip)
            {
                player_item_id = -1;
                mItemId = 0;
            }
            else
            {
                player_item_id = 0;
                mItemId = 0;
            }
        }
        index = i;
        mPlayerItemRow = playerItemRow;
        use_count = count;
    }
    /// <summary>
    /// Knows only the item id. Reading PlayerItemRow later looks up player item 0, and that lookup
    /// replaces the item id if it finds a row.
    /// </summary>
    public PlayerItemInfo(int item_id, int idx)
    {
        player_item_id = 0;
        index = idx;
        use_count = 0;
        mItemId = item_id;
        mPlayerItemRow = null;
    }
    public player_item.row PlayerItemRow
    {
        get
        {
            if (mPlayerItemRow == null)
            {

                mPlayerItemRow = PlayerItemService.GetInstance().GetPlayerItemFromClient(player_item_id);
                if (mPlayerItemRow != null)
                {
                    mItemId = mPlayerItemRow.item_id;
                }

            }
            return mPlayerItemRow;
        }
        set { mPlayerItemRow = value; }
    }
    public int itemId { get { return mItemId; } }
}
