/*
 * Describes training items: each row carries up to three affect type/value pairs plus sell data,
 * and implements IItem. Affects packs the pairs whose type is above zero into a compact array
 * once. IItem.Comment and IItem.TipInfo build their text from that array through NameConvention
 * and cache the results in private fields.
 */
using UnityEngine;
using Cyterix;
using static Cyterix.TableService;

public class item_train : Table
{
	public class row : TableRow , IItem
	{
		#region db field
		public int id = -1;
		public int text = 0;							// 道具名称
		public int comment = 0;						// text_id
		public ItemTrainType type = ItemTrainType.None;			// ItemTrainType
        public ItemAffectType affect_type1; // ItemAffectType
		public int affect_value1 = 0;					
        public ItemAffectType affect_type2; // ItemAffectType
		public int affect_value2 = 0;					
        public ItemAffectType affect_type3; // ItemAffectType
		public int affect_value3 = 0;					
		public int sell_currency_type = 0;						
		public int sell_currency_value = 0;						
		public Rare rarity;						
		#endregion db field
		#region IItem 成员

		int IItem.ID
		{
			get { return id; }
		}

		ItemType IItem.Type
		{
			get { return ItemType.train;}
		}
		
		string IItem.Text
		{
			get 
			{
				if (string.IsNullOrEmpty(mName))
				{
					mName = Singleton<TextService>.Instance.GetText(text);
				}
				return mName; 
			}
		}

		/// <summary>
		/// CompleteIntro always uses the intro-and-value text. OnlyValue chooses as follows: a
		/// single exp affect also gets the intro-and-value text; a single max_attitude or
		/// change_personality affect gets the plain comment text; anything else gets the value-only
		/// text, and the isAll and info outputs are discarded. Other show types return the previous
		/// mContent.
		/// </summary>
		string IItem.Comment(ShowCommonType showType)
		{
			switch( showType )
			{
				case ShowCommonType.CompleteIntro:
					mContent = NameConvention.GetItemAffectIntroAndValue( Affects, comment );
					break;
				case ShowCommonType.OnlyValue:
					if( Affects.Length == 1 && Affects[0].Type == ItemAffectType.exp )
						mContent = NameConvention.GetItemAffectIntroAndValue( Affects, comment );
                    else if (Affects.Length == 1 && (Affects[0].Type == ItemAffectType.max_attitude || Affects[0].Type == ItemAffectType.change_personality))
                        mContent = Singleton<TextService>.Instance.GetText(comment);                    
					else
                    {
                        bool isAll;
                        string info;
                        mContent = NameConvention.GetItemAffectValue(Affects, out isAll, out info);
                    }
					break;
			}

			return mContent ; 
		}
		string IItem.Icon
		{
			get
			{
				if (string.IsNullOrEmpty(mIcon))
				{
					mIcon = NameConvention.GetItemTypeTextureName(((IItem)this).Type, id);
				}
				return mIcon; 
			}
		}
        string IItem.TipInfo(int count)
        {
			// The value text is built once and cut to TipUIComp.ItemTipMaxWordNum characters plus
			// an ellipsis. A negative count prints "?".
			if (string.IsNullOrEmpty( mInfo ))
			{
				mInfo = ((IItem)this).Comment( ShowCommonType.OnlyValue );

				int length = mInfo.Length;
				int maxLength = TipUIComp.ItemTipMaxWordNum;
				if (length > maxLength)
				{
                    mInfo = mInfo.Remove(maxLength, length - maxLength);
					mInfo += "…";
				}
			}
            return string.Format(Singleton<TextService>.Instance.GetText(TextConfig.ItemInfoTip), count < 0 ? "?" : count.ToString(), mInfo);
		}
		int IItem.SellType 
		{ 
			get { return sell_currency_type; }
		}
		int IItem.SellValue 
		{ 
			get { return sell_currency_value; }
		}
		Rare IItem.Rarity 
		{ 
			get { return rarity; }
		}
		#endregion IItem 成员

		#region Interface
		public Affect[] Affects
		{
			get
			{
				// Built in two passes: the first counts the set types to size the array, and the
				// second fills it in slot order. Example: types set in slots 1 and 3 only give a
				// two-element array holding pair 1 then pair 3. No set types give an empty array,
				// not null.
				if( mAffects == null )
				{
					int length = 0;
					
					if( affect_type1 > 0 )
						++length;
					
					if( affect_type2 > 0 )
						++length;
					
					if( affect_type3 > 0 )
						++length;
					
					mAffects = new Affect[length];

					length = 0;

					if( affect_type1 > 0 )
						mAffects[length++] = new Affect( affect_type1, affect_value1 );

					if( affect_type2 > 0 )
						mAffects[length++] = new Affect( affect_type2, affect_value2 );
					
					if( affect_type3 > 0 )
						mAffects[length++] = new Affect( affect_type3, affect_value3 );
				}
				return mAffects;
			}
		}
		
		#endregion Interface
		
		public override object GetKey()
		{
            return id;
		}
		
		public override object GetSubKey()
		{
			return text;
		}
		
		Affect[] mAffects;
		string mName;
		string mContent;
		string mIcon;
		string mInfo;
	}
	
	public item_train()
	{
	}
	
	/// <summary>
	/// TableRow是该表格中行的基类型。<p>
	/// 该类型由外部调用以实现独立于数据库结构的TableService逻辑框架。
	/// </summary>
	override public TableRow CreateTableRow()
	{
		return new row();
	}
}
