/*
 * Describes in-app purchase rows and resolves each row's store product id and price from global
 * settings. The payment type picks which product id is sent. The discount flag picks between two
 * currency rows, and the current currency type picks the column within that row. Rows also act as
 * an ISaleItem that is always on sale for gems.
 */
using System;

public class iap : Cyterix.TableService.Table {
    /// <summary>
    /// What row.function makes a purchase do besides the currency.
    /// </summary>
    public enum FunctionType {
        None = 0,
        MonthlyCard = 1,
    }

    public class row : Cyterix.TableService.TableRow, ISaleItem {

        public int id = EmptyIndex;

        public string ios_product_id;
        public string android_product_id;
        public int from_currency = -1;
        public int to_value;
        public string icon_name = string.Empty;
        public int is_discount;
        public string discount_ios_product_id;
        public string discount_android_product_id;
        public int discount_from_currency;

        public int extra_number;
        public int first_buy_number; //首購贈送的鑽石數

        public int function;

        private currency.row mFromCurrencyRow;
        private currency.row mDiscountCurrencyRow;

        public override object GetKey() {
            return id;
        }

        /// <summary>
        /// The none case and one other payment type send the numeric id as text. The google and
        /// apple types send the discount or normal store id, and any other type gives an empty
        /// string.
        /// </summary>
        public string GetProductId() {
            switch (Cyterix.InstanceService<GameSettingComp>.Instance._PaymentType) {
                case PaymentType.none:
                case PaymentType.suntech:
                    return this.id.ToString();

                case PaymentType.google:
                    return this.IsDiscount() ? discount_android_product_id : android_product_id;

                case PaymentType.apple:
                    return this.IsDiscount() ? discount_ios_product_id :ios_product_id;
            }
            return string.Empty;
        }

        public bool IsDiscount() {
            return is_discount > 0;
        }

        public int GetPrice() {
            return IsDiscount() ? this.GetDiscountFromValue() : this.GetFromValue();
        }

        /// <summary>
        /// Prices are stored in hundredths, so 199 becomes 1.99f.
        /// </summary>
        public float GetPriceUI() {
            return GetPrice() / 100.0f;
        }

        /// <summary>
        /// The currency row is looked up once and cached, but the currency type is read on every
        /// call, so a change to it takes effect at once. When no row is found, the lookup repeats
        /// on the next call and the price is Int32.MaxValue.
        /// </summary>
        public int GetFromValue() {
            if (this.mFromCurrencyRow == null) {
                Cyterix.TableService.Table table = Cyterix.InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(currency));
                this.mFromCurrencyRow = table.Find(this.from_currency) as currency.row;
            }
            if (this.mFromCurrencyRow != null) {
                return this.mFromCurrencyRow.GetCurrency(Cyterix.InstanceService<GameSettingComp>.Instance._CurrentType);
            } else {
                return Int32.MaxValue;
            }
        }

        /// <summary>
        /// Same lookup, caching and fallback as GetFromValue, over discount_from_currency.
        /// </summary>
        public int GetDiscountFromValue() {
            if (this.mDiscountCurrencyRow == null) {
                Cyterix.TableService.Table table = Cyterix.InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(currency));
                this.mDiscountCurrencyRow = table.Find(this.discount_from_currency) as currency.row;
            }
            if (this.mDiscountCurrencyRow != null) {
                return this.mDiscountCurrencyRow.GetCurrency(Cyterix.InstanceService<GameSettingComp>.Instance._CurrentType);
            } else {
                return Int32.MaxValue;
            }
        }

        #region ISaleItem

        bool ISaleItem.is_sell {
            get { return true; }
        }

        ResourceType ISaleItem.resource_type {
            get { return ResourceType.gem; }
        }

        int ISaleItem.selling_price {
            get { return this.GetPrice(); }
        }

        int ISaleItem.quantity {
            get { return this.to_value; }
        }
        #endregion
    }

    public override Cyterix.TableService.TableRow CreateTableRow() {
        return new row();
    }
}
