/// <summary>
/// Describes fighting item rows as IItem for display, with name, comment, icon and tip strings
/// looked up on first use and cached per row. Unlike item_equip, the comment is plain text for the
/// comment id, so the tip shows that text.
/// </summary>
public class item_fighting : Cyterix.TableService.Table {

    public class row : Cyterix.TableService.TableRow, IItem {
        public int id = -1;
        public int text;
        public int comment;
		public int sell_currency_type;
		public int sell_currency_value;
        public Rare rarity;
        
        private string mName;
        private string mContent;
        private string mIcon;
        private string mInfo;

		ItemType IItem.Type {
			get { return ItemType.fighting; }
		}

		string IItem.Text {
			get {
				
                if (string.IsNullOrEmpty(this.mName)) {
                    mName = Cyterix.Singleton<Cyterix.TextService>.Instance.GetText(this.text);
                }
				return mName;
			}
		}

		/// <summary>
		/// Ignores showType and returns the same cached text for every mode.
		/// </summary>
		string IItem.Comment(ShowCommonType showType) {
			
            if (string.IsNullOrEmpty(mContent)) {
                mContent = Cyterix.Singleton<Cyterix.TextService>.Instance.GetText(this.comment);
            }
            return mContent;
		}

		string IItem.Icon {
			get {
				if(string.IsNullOrEmpty(this.mIcon)) {
					this.mIcon = NameConvention.GetItemTypeTextureName(((IItem)this).Type, this.id);
				}
				return this.mIcon;
			}
		}
			
		/// <summary>
		/// Cut once to TipUIComp.ItemTipMaxWordNum characters plus an ellipsis, then cached. A
		/// negative count prints as "?".
		/// </summary>
		string IItem.TipInfo(int count) {
            
            if (string.IsNullOrEmpty(this.mInfo)) {
				this.mInfo = ((IItem)this).Comment(ShowCommonType.OnlyValue);
                
                int len = this.mInfo.Length;
                int max = TipUIComp.ItemTipMaxWordNum;
                if(len > max) {
                    this.mInfo = this.mInfo.Remove(max, len - max);
                    this.mInfo += "…";
                }
			}

            var message = Cyterix.Singleton<Cyterix.TextService>.Instance.GetText(TextConfig.ItemInfoTip);
			return string.Format(message, 
                count < 0 ? "?" : count.ToString(), 
                mInfo
            );
		}

		int IItem.ID {
			get { return this.id; }
		}

		int IItem.SellType {
			get {
				return this.sell_currency_type;
			}
		}

		int IItem.SellValue {
			get {
				return this.sell_currency_value;
			}
		}

		Rare IItem.Rarity {
			get { return this.rarity; }
		}

		

		public override object GetKey() {
			return this.id;
		}

		/// <summary>
		/// The sub key is the text id, not the item id.
		/// </summary>
		public override object GetSubKey() {
			return this.text;
		}

		/// <summary>
		/// Public copy of IItem.ID for callers that do not go through the interface.
		/// </summary>
		public int ID {
			get { return id; }
		}
    }

	public override Cyterix.TableService.TableRow CreateTableRow() {
        return new row();
    }
}
