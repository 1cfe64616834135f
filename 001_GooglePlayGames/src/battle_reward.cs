/// <summary>
/// Row shape for battle rewards: each row names a product type, its id, level, star level, quantity
/// and probability, keyed by dinosaur_id, which defaults to -1.
/// </summary>
public class battle_reward : Cyterix.TableService.Table {

    public class row : Cyterix.TableService.TableRow {

        public int dinosaur_id = -1;
        public ProductType type;
        public int type_id;
        public int level;
        public int star_level;
        public int quantity;
        public int probability;

        public override object GetKey() {
            return dinosaur_id;
        }

        public string getKeyName() {
            return "dinosaur_id";
        }
    }

    public override Cyterix.TableService.TableRow CreateTableRow() {
        return new row();
    }
}
