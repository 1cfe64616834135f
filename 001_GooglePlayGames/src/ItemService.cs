/*
 * Gives typed access to four item config tables. OnConstructor fetches each table once and keeps
 * it in a field. The getters cast the untyped row from Find to the matching row type. Location
 * rows are found by category and then by item type.
 */
using Cyterix;

public class ItemService : InstanceService< ItemService >
{
  TableService.Table mItemTameTable;
  TableService.Table mItemTrainTable;
  TableService.Table mItemEquipTable;
  TableService.Table mItemLocationlTable;

  protected override void OnConstructor()
  {
        mItemTameTable = TableService.Instance.GetTable(typeof(item_tame));
        mItemTrainTable = TableService.Instance.GetTable(typeof(item_train));
        mItemEquipTable = TableService.Instance.GetTable(typeof(item_equip));
        mItemLocationlTable  = TableService.Instance.GetTable(typeof(item_location));
  }

  public item_tame.row GetmItemTameTableRow(int id)
  {
      return (item_tame.row)mItemTameTable.Find(id);
  }

  public item_train.row GetmItemTrainTableRow(int id)
  {
      return (item_train.row)mItemTrainTable.Find(id);
  }

  public item_equip.row GetmItemEquipTableRow(int id)
  {
      return (item_equip.row)mItemEquipTable.Find(id);
  }

  public item_location.row GetItemLocationlTableRow(ItemType itemType, int itemId)
  {
        // item_location rows are grouped by item id, and rows for different item types may share
        // an id. The loop returns the first row in that category whose item_type matches. It
        // returns null when the category is missing or nothing matches.
        var rows = mItemLocationlTable.GetCategory( itemId );
        if(rows == null)
        {
            CyterixDebug.Log( "ItemService : GetItemLocationlTableRow => not found item_location Rows, itemType = " + itemType + " itemiId = " + itemId );
            return null;
        }

        for ( int i = 0; i < rows.Count; ++i )
        {
            var  item =  (item_location.row) rows[ i ];
               if( item.item_type == itemType )
               {
                 return item;
               }
        }
        return null;
  }

}
