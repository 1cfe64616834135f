/*
 * Defines equipment rows that expose up to three typed effects and serve as IItem for display.
 * Affects and GetBuffs both read the three affect_type/affect_value pairs in slot order and keep
 * only filled slots. GetBuffs goes on from buff-type slots to buff_group rows and then to buff
 * rows from SkillService. Name, icon and tip strings are cached per row after first use.
 * IsCanEquip tests a pet against the parsed rt_ref_value list according to require_type.
 */
using System;
using System.Linq;

/// <summary>
/// Pairs one effect type with its value; item_equip builds these from its affect slots.
/// </summary>
public struct Affect{
	public ItemAffectType Type;
	public int Value;

	public Affect(ItemAffectType type, int value) {
		this.Type = type;
		this.Value = value;
	}
}

public class item_equip : Cyterix.TableService.Table {
    
    public class row : Cyterix.TableService.TableRow, IItem {
        public int id = -1;
        public int text;
        public int comment;

        public ItemEquipType type;
        public RequireType require_type;
        public string rt_ref_value;

        public ItemAffectType affect_type1;
        public int affect_value1;

        public ItemAffectType affect_type2;
        public int affect_value2;
        
        public ItemAffectType affect_type3;
        public int affect_value3;
        
		public int sell_currency_type;
		public int sell_currency_value;
        public Rare rarity;
				
		private Affect[] mAffects;
        private int[] mRequireValue;

        private string mName;
        private string mContent;
        private string mIcon;
        private string mInfo;

		ItemType IItem.Type {
			get { return ItemType.equip; }
		}

		string IItem.Text {
			get {
				
                if (string.IsNullOrEmpty(mName)) {
                    mName = NameConvention.GetMessageStr(this.text, false);
                }
				return mName;
			}
		}

		/// <summary>
		/// CompleteIntro and OnlyValue rebuild mContent on every call. Any other ShowCommonType
		/// value leaves it as an earlier call set it.
		/// </summary>
		string IItem.Comment(ShowCommonType showType) {
			
            switch (showType) {
                case ShowCommonType.CompleteIntro:
                    mContent = NameConvention.GetItemAffectIntroAndValue(this.Affects, comment);
                    break;
                case ShowCommonType.OnlyValue:
                    bool foo;
                    string bar;
                    mContent = NameConvention.GetItemAffectValue(this.Affects, out foo, out bar);
                    break;
            }

            return mContent;
		}

		string IItem.Icon {
			get {
                if (string.IsNullOrEmpty(mIcon)) {
                    mIcon = NameConvention.GetEquipItemTextureName(this.id);
                }
                return mIcon;
			}
		}

		/// <summary>
		/// The tip text is built once from the OnlyValue comment and cut to
		/// TipUIComp.ItemTipMaxWordNum characters plus an ellipsis. With a limit of 20, a
		/// 25-character string keeps 20 characters and gains "…". A negative count prints as "?".
		/// </summary>
		string IItem.TipInfo(int count) {
			
            if(string.IsNullOrEmpty(mInfo)) {
                mInfo = ((IItem)this).Comment(ShowCommonType.OnlyValue);
                int len = mInfo.Length;
                int max = TipUIComp.ItemTipMaxWordNum;
                if(len > max) {
                    mInfo = mInfo.Remove(max, len - max);
                    mInfo += "…";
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

        /// <summary>
        /// Built once in two passes. The first pass counts slots whose type is above 0 to size the
        /// array, and the second fills it in slot order, so types 0, A, B give [A, B].
        /// </summary>
        public Affect[] Affects {
            get {
				
				if(mAffects == null) {

					var count = 0;
					if(this.affect_type1 > 0) { count += 1; }
					if(this.affect_type2 > 0) { count += 1; }
					if(this.affect_type3 > 0) { count += 1; }
					mAffects = new Affect[count];

					count = 0;
					if(this.affect_type1 > 0) {
						mAffects[count] = new Affect(this.affect_type1, this.affect_value1);
						count += 1;
					}
					if (this.affect_type2 > 0) {
						mAffects[count] = new Affect(this.affect_type2, this.affect_value2);
						count += 1;
					}
					if (this.affect_type3 > 0) {
						mAffects[count] = new Affect(this.affect_type3, this.affect_value3);
					}
					
				}
				return this.mAffects;
            }
        }
        
        /// <summary>
        /// Parsed from rt_ref_value on the first call and cached.
        /// </summary>
        public int[] GetRequireValue() {

            if (this.mRequireValue == null) {
                this.mRequireValue = CyterixConvert.ToIntArray(this.rt_ref_value);
			}
			return this.mRequireValue;
		}

		/// <summary>
		/// A null requirement list accepts any pet. Otherwise the pet's race, id or group id must
		/// appear in the list according to require_type, and any other require_type accepts the
		/// pet.
		/// </summary>
		public bool IsCanEquip(pet.row pet_row) {
            
			if (this.GetRequireValue() == null) {
				return true;
			} else {

				switch(this.require_type){
					case RequireType.race:
						return this.GetRequireValue().Contains((int)pet_row.race);
					case RequireType.pet:
						return this.GetRequireValue().Contains(pet_row.id);
					case RequireType.p_group:
						return this.GetRequireValue().Contains(pet_row.p_group_id);
					default :
						return true;
				}
			}
		}

        /// <summary>
        /// Feeds all three affect pairs, filled or not, into AddValue on one PetElement passed by
        /// reference.
        /// </summary>
        public PetElement GetPetElement() {
            
			var result = new PetElement();
				result.AddValue(ref result, this.affect_type1, this.affect_value1);
				result.AddValue(ref result, this.affect_type2, this.affect_value2);
				result.AddValue(ref result, this.affect_type3, this.affect_value3);
			
            return result;
        }

        /// <summary>
        /// First sizes the array by summing the buff counts of every slot whose type is buff, where
        /// the slot's value is a buff_group id, then fills it. Groups of 2 in slot 1 and 3 in slot
        /// 3 give 5 entries, at indices 0–1 and 2–4. With no buff slots the result is an empty
        /// array.
        /// </summary>
        public buff.row[] GetBuffs() {
            
            int total = 0;
            if (this.affect_type1 == ItemAffectType.buff) {
                total += GetBuffGroupCount(this.affect_value1);
            }
            if (this.affect_type2 == ItemAffectType.buff) {
                total += GetBuffGroupCount(this.affect_value2);
            }
            if (this.affect_type3 == ItemAffectType.buff) {
                total += GetBuffGroupCount(this.affect_value3);
            }

            var result = new buff.row[total];
            if (result.Length > 0) {
                total = 0;
                if (this.affect_type1 == ItemAffectType.buff) {
                    total = SetBuffs(result, total, this.affect_value1);
                }
                if (this.affect_type2 == ItemAffectType.buff) {
                    total = SetBuffs(result, total, this.affect_value2);
                }
                if (this.affect_type3 == ItemAffectType.buff) {
                    total = SetBuffs(result, total, this.affect_value3);
                }
            }
            return result;
        }

        private int GetBuffGroupCount(int id) {
            var table = Cyterix.InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(buff_group));
            var row = table.Find(id) as buff_group.row;
            return row.BuffIds == null ? 0 : row.BuffIds.Length;
        }

        /// <summary>
        /// Writes the group's buffs starting at index count and returns the next free index, which
        /// the caller passes on for the following slot.
        /// </summary>
        private int SetBuffs(buff.row[] buffs, int count, int buff_group_id) {
            var table = Cyterix.InstanceService<Cyterix.TableService>.Instance.GetTable(typeof(buff_group));
            var row = table.Find(buff_group_id) as buff_group.row;
            if (row.BuffIds != null && row.BuffIds.Length > 0) {
                for (int i = 0, max = row.BuffIds.Length; i < max; ++i) {
                    buffs[count] = Cyterix.InstanceService<SkillService>.Instance.GetBuff(row.BuffIds[i]);
                    count += 1;
                }
            }
            return count;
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
    }

	public override Cyterix.TableService.TableRow CreateTableRow() {
        return new row();
    }
}
