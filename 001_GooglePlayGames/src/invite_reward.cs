/// <summary>
/// Row shape for invite rewards: a count paired with an item type, value and value count, keyed by
/// id. getKeyName returns the name of that key field.
/// </summary>
public class invite_reward : Cyterix.TableService.Table {

    public class row : Cyterix.TableService.TableRow {
        public int id = -1;
        public int count;
        public int value;
        public int value_count;
        public ItemType type;

        public override object GetKey() {
            return id;
        }

        public string getKeyName() 
        {
            return "id";
        }
    }

    public override Cyterix.TableService.TableRow CreateTableRow() {
        return new row();
    }
}
