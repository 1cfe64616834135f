/// <summary>
/// Row shape that holds, for each of five stats (hp, atk, def, matk, spd), a grade, a proportion, a
/// minimum and a deviation, keyed by id.
/// </summary>
public class grade_list : Cyterix.TableService.Table {

    public class row : Cyterix.TableService.TableRow {
        public int id = -1;
        public GradeType hp_grade;
        public GradeType atk_grade;
        public GradeType def_grade;
        public GradeType matk_grade;
        public GradeType spd_grade;

        /// <summary>
        /// Each group below repeats the same five stats in the same order as the grade fields.
        /// </summary>
        public int proportion_hp;
        public int proportion_atk;
        public int proportion_def;
        public int proportion_matk;
        public int proportion_spd;

        public int min_hp;
        public int min_atk;
        public int min_def;
        public int min_matk;
        public int min_spd;

        public int deviation_hp;
        public int deviation_atk;
        public int deviation_def;
        public int deviation_matk;
        public int deviation_spd;

        public override object GetKey() {
            return id;
        }
    }

    public override Cyterix.TableService.TableRow CreateTableRow() {
        return new row();
    }
}
