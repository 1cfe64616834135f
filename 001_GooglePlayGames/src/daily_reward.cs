/// <summary>
/// Row shape for daily rewards: an item type, value and count per id, plus a VIP level and a count
/// multiple. Every numeric field defaults to -1 or EmptyIndex.
/// </summary>
public class daily_reward : Cyterix.TableService.Table {

    public class row : Cyterix.TableService.TableRow {
        public int id = EmptyIndex;
        public int value = -1;
        public int value_count = -1;
        public int vip_level = -1; //對應vipTable的id對應的vip_level。以vipTable為準
        public int vip_value_count_multiple = -1;

        public ItemType type;

        public override object GetKey() {
            return id;
        }
    }

    public override Cyterix.TableService.TableRow CreateTableRow() {
        return new row();
    }
}
