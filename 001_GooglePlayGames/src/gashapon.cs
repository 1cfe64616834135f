/// <summary>
/// Row shape for a gashapon entry: a name, a sale flag, a price as currency type and value, a
/// substance id, a total count, and a priority type and value, keyed by id.
/// </summary>
public class gashapon : Cyterix.TableService.Table {

    public class row : Cyterix.TableService.TableRow {
        public int id;
        public string my_name;
        public int is_sell;
        //售價
        public int currency_type;
        public int currency_value;

        public int g_substance_id;
        public int _total_count;
        //限量機率
        public int priority_type;
        public int priority_value;

        public override object GetKey() {
            return id;
        }
    }

    public override Cyterix.TableService.TableRow CreateTableRow() {
        return new row();
    }
}
