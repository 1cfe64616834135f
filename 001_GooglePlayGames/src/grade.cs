/// <summary>
/// Row shape for stat grades: for a stat type and a grade it holds a base value and an increase,
/// keyed by id with stats_type as sub key.
/// </summary>
public class grade : Cyterix.TableService.Table {

    public class row : Cyterix.TableService.TableRow {
        
        public int id = -1;
    
        public StatsType stats_type;
        public GradeType grade;
        public int base_value;
        public int increase;

        public override object GetKey() {
            return id;
        }

        public override object GetSubKey() {
            return stats_type;
        }
    }

    public override Cyterix.TableService.TableRow CreateTableRow() {
        return new row();
    }
}
