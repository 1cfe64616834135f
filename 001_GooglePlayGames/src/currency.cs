/*
 * Holds price rows with one integer column per currency. GetCurrency picks the column for a Type
 * and returns 0 for any value outside USD and TWD.
 */
using System;


public class currency : Cyterix.TableService.Table {

    public class row : Cyterix.TableService.TableRow {
        public int id;
        public int USD;
        public int TWD;

        public override object GetKey() {
            return id;
        }

        /// <summary>
        /// iap divides this value by 100 for display, so 199 shows as 1.99.
        /// </summary>
        public int GetCurrency(Type type) {
            switch (type) {
                case Type.USD:
                    return this.USD;
                case Type.TWD:
                    return this.TWD;
                default:
                    return 0;
            }
        }
    }

    public enum Type {
        USD = 0,
        TWD = 1,
    }

    public override Cyterix.TableService.TableRow CreateTableRow() {
        return new row();
    }
}
