/*
 * Describes a gashapon store with an optional validity window and four gashapon slots. The date
 * strings are parsed lazily into DateTime values. IsValid compares the local clock against them on
 * every read, so a store opens and closes without reloading the table.
 */
using System;

public class gashapon_store : Cyterix.TableService.Table {

    public class row : Cyterix.TableService.TableRow {

        public int id;
        public string my_name;
        public int group_id;
        public int text;
        public string image;

        public string valid_date_start;
        public string valid_date_end;
        public string show_pets;

        public int gashapon0;
        public int gashapon1;
        public int gashapon2;
        public int gashapon3;

        public gashapon.row gashapon_row0;
        public gashapon.row gashapon_row1;
        public gashapon.row gashapon_row2;
        public gashapon.row gashapon_row3;

        /// <summary>
        /// Start falls back to DateTime.MinValue and end to DateTime.MaxValue when their strings
        /// are empty, so a missing bound leaves that side open.
        /// </summary>
        private DateTime mValidDateStart = DateTime.MinValue;
        private DateTime mValidDateEnd = DateTime.MaxValue;

        public override object GetKey() {
            return id;
        }

        public bool IsDefault {
            get {
                if (string.IsNullOrEmpty(valid_date_start) && string.IsNullOrEmpty(valid_date_end)) {
                    return true;
                }
                return false;
            }
        }
        
        public bool IsValid {
            get {
                return CheckValid() == 1;
            }
        }

        public DateTime ValidDateStart {
            get {
                if (!string.IsNullOrEmpty(valid_date_start) && mValidDateStart.Equals(DateTime.MinValue)) {
                    mValidDateStart = CyterixConvert.ToDateTime(this.valid_date_start);
                }
                return mValidDateStart;                    
            }
        }

        public DateTime ValidDateEnd {
            get {
                if (!string.IsNullOrEmpty(valid_date_end) && mValidDateEnd.Equals(DateTime.MaxValue)) {
                    mValidDateEnd = CyterixConvert.ToDateTime(this.valid_date_end);
                } 
                return mValidDateEnd;
            }
        }

        /// <summary>
        /// Valid when start &lt;= now &lt; end on the local clock. With start 10:00 and end 12:00,
        /// 11:59 passes but 12:00 fails. The result is 1 or 0 rather than a bool.
        /// </summary>
        private int CheckValid() {
            
            int is_valid = 1;
            var now = DateTime.Now;
            
            
            if (now.CompareTo(this.ValidDateStart) < 0) {
                is_valid = 0;
            }
            if (now.CompareTo(this.ValidDateEnd) >= 0) {
                is_valid = 0;
            }
            
            return is_valid;
        }

        /// <summary>
        /// Slots 0 to 3 map to the four gashapon_row fields; any other index returns null.
        /// </summary>
        public gashapon.row GetGashapon(int idx) {
            if (idx == 0) return this.gashapon_row0;
            if (idx == 1) return this.gashapon_row1;
            if (idx == 2) return this.gashapon_row2;
            if (idx == 3) return this.gashapon_row3;
            return null;
        }
    }

    public override Cyterix.TableService.TableRow CreateTableRow() {
        return new row();
    }
}
