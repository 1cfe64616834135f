/// <summary>
/// Row shape for buff upgrade steps: each row gives a value, its value type and a level period for
/// a level, keyed by id with group_id as sub key.
/// </summary>
public class buff_upgrade : Cyterix.TableService.Table {

    public class row : Cyterix.TableService.TableRow {
        public int group_id;
        public int id = -1;
        public int level = -1;
        public SkillUpgradValueType value_type;
        public int value;
        public int level_period;

        public override object GetKey() {
            return id;
        }

        public override object GetSubKey() {
            return group_id;
        }
    }

    public override Cyterix.TableService.TableRow CreateTableRow() {
        return new row();
    }
}
