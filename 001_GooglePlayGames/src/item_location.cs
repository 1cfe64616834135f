/// <summary>
/// Links an item to lists of missions, gashapon texts and shops. Each comma-separated id string is
/// parsed on the first call into mission rows, text strings or shop_store rows, then cached. Each
/// getter returns null when its id string parses to null.
/// </summary>
public class item_location : Cyterix.TableService.Table {

    public class row : Cyterix.TableService.TableRow {
        public int id;
        public ItemType item_type;
        public int item_id;
        public string mission_ids;
        public string gashapon_text_ids;
        public string shop_ids;

        private mission.row[] mMissionRows;
        private string[] mGashaponStoreNames;
        private shop_store.row[] mShopStoreRows;

        /// <summary>
        /// An entry is null when Find gives no mission.row for its id. A null parse leaves the
        /// cache unset, so parsing repeats on every call.
        /// </summary>
        public mission.row[] getMissions() {
            if (this.mMissionRows == null) {
                var ids = CyterixConvert.ToIntArray(this.mission_ids, ',');
				var table = Cyterix.InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(mission));
                if (ids != null) {
                    this.mMissionRows = new mission.row[ids.Length];
                    for (int i = 0; i < ids.Length; ++i) {
						this.mMissionRows[i] = table.Find(ids[i]) as mission.row;
                    }
                }
            }
            return this.mMissionRows;
        }

        /// <summary>
        /// Returns display text for each id rather than gashapon_store rows.
        /// </summary>
        public string[] getGashaponStores() {
            if (this.mGashaponStoreNames == null) {
                var ids = CyterixConvert.ToIntArray(this.gashapon_text_ids, ',');
                if (ids != null) {
                    this.mGashaponStoreNames = new string[ids.Length];
                    for (int i = 0; i < ids.Length; ++i) {
						this.mGashaponStoreNames[i] = Cyterix.Singleton<Cyterix.TextService>.Instance.GetText(ids[i]);
                    }
                }
            }
            return this.mGashaponStoreNames;
        }

        /// <summary>
        /// Same lookup and caching as getMissions, against the shop_store table.
        /// </summary>
        public shop_store.row[] getShopStores() {
            if (this.mShopStoreRows == null) {
                var ids = CyterixConvert.ToIntArray(this.shop_ids, ',');
				var table = Cyterix.InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(shop_store));
                if (ids != null) {
                    this.mShopStoreRows = new shop_store.row[ids.Length];
                    for (int i = 0; i < ids.Length; ++i) {
						this.mShopStoreRows[i] = table.Find(ids[i]) as shop_store.row;
                    }
                }
            }
            return this.mShopStoreRows;
        }

        public override object GetKey() {
            return id;
        }

        /// <summary>
        /// The sub key is item_id rather than id.
        /// </summary>
        public override object GetSubKey() {
            return this.item_id;
        }
    }

	public override Cyterix.TableService.TableRow CreateTableRow() {
        return new row();
    }
}
