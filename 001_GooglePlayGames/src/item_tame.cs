/*
 * Describes tame items loaded from a table: each row holds element and race flags, a tame
 * probability and sell data, and implements IItem for display. Display strings are built lazily
 * and cached in private string fields. IItem.TipInfo reuses IItem.Comment with OnlyValue, and
 * Comment calls GetTameKind, which picks an "All", race, element or "None" label from the flag
 * fields. A flag counts as set only when it equals exactly 1.
 */
using UnityEngine;
using Cyterix;
using static Cyterix.TableService;

public class item_tame : Table
{
	public class row : TableRow , IItem
	{
		#region db field
		public int id = TableRow.EmptyIndex;
		public int text = 0;							// text_id
		public int comment = 0;						// text_id
		/// <summary>
		/// The element flags fire to dark and the race flags walkingdead to demon are each compared
		/// with exactly 1 by AllowElement, AllowRace and the IsAll helpers, so any other value
		/// counts as unset.
		/// </summary>
		public int fire = 0;							
		public int lightning = 0;					
		public int earth = 0;						
		public int water = 0;						
		public int wood = 0;						
		public int dark = 0;						
		public int walkingdead = 0;					
		public int fairy = 0;						
		public int ghost = 0;						
		public int artifact = 0;						
		public int beast = 0;						
		public int demon = 0;						
		/// <summary>
		/// Passed with the tame kind label into the TextConfig.TameItem_Element message, so it
		/// shows up in the item's value text.
		/// </summary>
		public float tameprobability = 0f;					
		public int sell_currency_type = 0;						
		public int sell_currency_value = 0;						
		public Rare rarity;						
		#endregion db field
		#region IItem 成员

		ItemType IItem.Type
		{
			get { return ItemType.tame;}
		}

		string IItem.Text
		{
			get 
			{
				// The name is fetched from TextService once; an empty result is fetched again on
				// the next read.
				if (string.IsNullOrEmpty(mName))
				{
					mName = Singleton<TextService>.Instance.GetText(text);
				}
				return mName; 
			}
		}
		/// <summary>
		/// CompleteIntro formats the localized comment with the value string as its argument, and
		/// OnlyValue returns the value string alone. Any other showtype returns mContent as an
		/// earlier call left it, or null on first use.
		/// </summary>
		string IItem.Comment(ShowCommonType showtype)
		{
			string originalcomment = Singleton<TextService>.Instance.GetText(comment);
			string valueStr = NameConvention.GetMessageStr(TextConfig.TameItem_Element, false, GetTameKind(), tameprobability);

			switch(showtype)
			{
				case ShowCommonType.CompleteIntro:
					mContent = CyterixConvert.StringFormat(originalcomment, valueStr);
					break;
				case ShowCommonType.OnlyValue:
					mContent = valueStr;
					break;
			}

			return mContent;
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
			// mInfo is built once, so later calls only change the count. Example: with
			// ItemTipMaxWordNum 10 and a 14-character value text, Remove(10, 4) keeps the first 10
			// characters and an ellipsis is appended.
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

           // A negative count shows as "?" in the tip.
           return string.Format(Singleton<TextService>.Instance.GetText(TextConfig.ItemInfoTip), count < 0 ? "?" : count.ToString(), mInfo);
        }
		int IItem.ID
		{
			get
			{
				return id;
			}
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
		
		public override object GetKey()
		{
            return id;
		}

		public override object GetSubKey()
		{
			return text;
		}
		
		
		/// <summary>
		/// Any element outside the six listed cases returns false.
		/// </summary>
		public bool AllowElement( Element element )
		{
			switch( element )
			{
				case Element.Fire:
					return fire == 1;
				case Element.Water:
					return water == 1;
				case Element.Lightning:
					return lightning == 1;
				case Element.Earth:
					return earth == 1;
				case Element.Dark:
					return dark == 1;
				case Element.Wood:
					return wood == 1;
				default:
					return false;
			}
		}
		
		private bool IsAllElement()
		{
			return fire == 1 && water == 1 && earth == 1 && lightning == 1 && dark == 1 && wood == 1;
		}
		
		public bool AllowRace( Race race )
		{
			switch( race )
			{
				case Race.artifact:
					return artifact == 1;
				case Race.beast:
					return beast == 1;
				case Race.walkingdead:
					return walkingdead == 1;
				case Race.demon:
					return demon == 1;
				case Race.fairy:
					return fairy == 1;
				case Race.ghost:
					return ghost == 1;
				default :
					return false;
			}			
		}
		
		private bool IsAllRace()
		{
			return artifact == 1 && beast == 1 && walkingdead == 1 && demon == 1 && fairy == 1 && ghost == 1;
		}

        public int ID
        {
            get { return this.id; }
        }
		
		public string SpecificElement
		{
			get { 
				// Takes the first set flag in the order fire, water, earth, lightning, dark, wood.
				// With no flag set the value stays null and is looked up again on the next read.
				if( string.IsNullOrEmpty( mSpecificElement ))
				{
					if( fire == 1 )
						mSpecificElement	= Singleton<TextService>.Instance.GetText( TextConfig.ElementName_Fire );
	
					else if( water == 1 )
						mSpecificElement	= Singleton<TextService>.Instance.GetText( TextConfig.ElementName_Water );
	
					else if( earth == 1 )
						mSpecificElement	= Singleton<TextService>.Instance.GetText( TextConfig.ElementName_Earth );
	
					else if( lightning == 1 )
						mSpecificElement	= Singleton<TextService>.Instance.GetText( TextConfig.ElementName_Lightning );
	
					else if( dark == 1 )
						mSpecificElement	= Singleton<TextService>.Instance.GetText( TextConfig.ElementName_Dark );
	
					else if( wood == 1 )
						mSpecificElement	= Singleton<TextService>.Instance.GetText( TextConfig.ElementName_Wood );
				}
				return mSpecificElement;
			}
		}

		public string SpecificRace
		{
			get { 
				if( string.IsNullOrEmpty( mSpecificRace ) )
				{
					// Names only the first set flag, in the order walkingdead, fairy, ghost,
					// artifact, beast, demon.
					if( walkingdead == 1 )
						mSpecificRace		= Singleton<TextService>.Instance.GetText( TextConfig.RaceName_WalkingDead );
	
					else if( fairy == 1 )
						mSpecificRace		= Singleton<TextService>.Instance.GetText( TextConfig.RaceName_Fairy );
	
					else if( ghost == 1 )
						mSpecificRace		= Singleton<TextService>.Instance.GetText( TextConfig.RaceName_Ghost );
	
					else if( artifact == 1 )
						mSpecificRace		= Singleton<TextService>.Instance.GetText( TextConfig.RaceName_Artifact );
	
					else if( beast == 1 )
						mSpecificRace		= Singleton<TextService>.Instance.GetText( TextConfig.RaceName_Beast );
	
					else if( demon == 1 )
						mSpecificRace		= Singleton<TextService>.Instance.GetText( TextConfig.RaceName_Demon );
				}
				return mSpecificRace;
			}
		}
		
		/// <summary>
		/// Example: all six element flags set and only beast among the races gives the localized
		/// beast name. All element and race flags set gives the literal "All". Neither set complete
		/// gives "None".
		/// </summary>
		private string GetTameKind()
		{
			bool isAllElement = IsAllElement();
			bool isAllRace = IsAllRace();

			if( isAllElement && isAllRace )
				return "All";
			if( isAllElement )
				return SpecificRace;
			else if( isAllRace )
				return SpecificElement;
			else
				return "None";
		}
		
		string mName;
		string mSpecificElement;
		string mSpecificRace;
		string mContent;
		string mIcon;
		string mInfo;
	}
	
	public item_tame()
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
