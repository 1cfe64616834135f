/*
 * Describes a store entry for an item with its price, quantity and dates, exposed as an ISaleItem
 * priced in gems. IsDiscount checks the discount flag first and only then reads the clock.
 */
using System;

public class item_store : Cyterix.TableService.Table {

    public class row : Cyterix.TableService.TableRow, ISaleItem {
        public string my_name;
        public int quantity;

        public int id = EmptyIndex;
        public int item_id = -1;
        public bool is_sell;
        public int selling_price;
        public string create_date;

        public DateTime valid_date_start;
        public DateTime valid_date_end;

        public bool is_discount;
        public int discount_price;
        public DateTime discount_date_start;
        public DateTime discount_date_end;

        #region ISaleItem
        /// <summary>
        /// is_sell, selling_price and quantity pass through unchanged; the resource is fixed to
        /// gem.
        /// </summary>
        bool ISaleItem.is_sell {
            get { return is_sell; }
        }

        ResourceType ISaleItem.resource_type {
            get { return ResourceType.gem; }
        }

        int ISaleItem.selling_price {
            get { return this.selling_price; }
        }

        int ISaleItem.quantity {
            get { return this.quantity; }
        }
        #endregion

        public override object GetKey() {
            return id;
        }

        /// <summary>
        /// The sale holds only strictly between its start and end, using CyterixUtils.GetNowTime
        /// taken as ticks.
        /// </summary>
        public bool IsDiscount() {
            if (this.is_discount) {
                var now = new DateTime(CyterixUtils.GetNowTime());
                // Both ends are excluded: a sale from 10:00 to 12:00 is off at exactly 10:00 and
                // at 12:00.
                if (now.CompareTo(this.discount_date_start) > 0 && now.CompareTo(this.discount_date_end) < 0) {
                    return true;
                }
            }
            return false;
        }
    }

    public override Cyterix.TableService.TableRow CreateTableRow() {
        return new row();
    }
}
