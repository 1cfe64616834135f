/*
 * Orders MonsterData objects for list sorting, and each subclass supplies its primary key through
 * CustomCompare. The shared Compare then breaks ties by level, highest first, and then by
 * PlayerPetID, lowest first. Each comparer implements both the non-generic IComparer and
 * IComparer<object>, so one static Instance can sort an ArrayList or a List<object>. Most
 * subclasses put larger values first by comparing y against x, while RaceComparer sorts ascending.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// 用於生物屬性排序的父類(共通處理)
/// </summary>
public class PetComparer : IComparer ,  IComparer<object>
{
	/// <summary>
	/// Returns 0 so that a subclass without an override, such as LevelComparer, falls straight
	/// through to the level and ID tie-breaks.
	/// </summary>
	protected virtual int CustomCompare ( MonsterData x , MonsterData y )
	{
			return 0 ;
	}

	public int Compare ( object x , object y )
	{
			MonsterData mx = x as MonsterData ;
			MonsterData my = y as MonsterData ;
			// If either argument is null or not a MonsterData, the pair counts as equal and no key
			// is compared.
			if ( mx == null || my == null )
					return 0 ;
			int noEqual = CustomCompare ( mx , my ) ;
			// 等級
			if ( noEqual == 0 )
			{
					// Comparing y's level against x's puts higher levels first; for x at level 10
					// and y at level 7, 7.CompareTo(10) is -1, so x sorts ahead.
					noEqual = my.petData.Level.CompareTo ( mx.petData.Level ) ;
					// 排序ID
					if ( noEqual == 0 )
					{
							// This is the last tie-break: ascending PlayerPetID gives a fixed
							// order when the primary key and level are both equal.
							noEqual = mx.petData.PlayerPetID.CompareTo ( my.petData.PlayerPetID ) ;
					}
			}
			return noEqual ;
	}
}

/// <summary>
/// 以生物屬性(五大元素)來作排序
/// </summary>
public class ElementComparer : PetComparer
{
		public static readonly ElementComparer Instance = new ElementComparer ( ) ;
		
		protected override int CustomCompare ( MonsterData x , MonsterData y )
		{
			int xSortedEnum = TransformSorEnum(x.petData.Element );
			int ySortedEnum = TransformSorEnum (y.petData.Element);
				// Higher mapped values come first; for x Fire (5) and y Water (1), 1.CompareTo(5)
				// is -1, so Fire sorts ahead.
				return ySortedEnum.CompareTo ( xSortedEnum ) ; 
		}
		
		/// <summary>
		/// 轉換Element屬性為 SortEnum 枚舉，讓排序的時候,
		/// 可依火、木、土、雷、水、闇 依序排序
		/// </summary>
		/// <returns>The sor enum.</returns>
		/// <param name="elementType">Element type.</param>
		private int TransformSorEnum( Element elementType)
		{
			switch(elementType)
			{
				case Element.Fire:
					return 5;
				case Element.Wood:
					return 4;
				case Element.Earth:
					return 3;
				case Element.Lightning:
					return 2;
				case Element.Water:
					return 1;
				case Element.Dark:
					return 0;
				// Any element not listed maps to -1 and sorts after Dark.
				default:
					return -1;
			}
		}
}

/// <summary>
/// 以生物種族來作排序
/// </summary>
public class RaceComparer  : PetComparer
{
		public static readonly RaceComparer Instance = new RaceComparer ( ) ;

		protected override int CustomCompare ( MonsterData x , MonsterData y )
		{
				// Ascending by Race, the only comparer here that passes x before y.
				return x.petData.Race.CompareTo ( y.petData.Race ) ;
		}
}

/// <summary>
/// 以生物等級數來作排序
/// </summary>
public class LevelComparer : PetComparer 
{ 
		/// <summary>
		/// There is no CustomCompare override, so the order is level descending, then PlayerPetID
		/// ascending.
		/// </summary>
		public static readonly LevelComparer Instance = new LevelComparer ( ) ; 
}

/// <summary>
/// 以生物HP屬性數來作排序
/// </summary>
public class HPComparer : PetComparer
{
		public static readonly HPComparer Instance = new HPComparer ( ) ;

		protected override int CustomCompare ( MonsterData x , MonsterData y )
		{
				// Descending by Hp; the Atk, Def, Speed and MAtk comparers below follow the same
				// y-versus-x pattern.
				return y.petData.Hp.CompareTo ( x.petData.Hp ) ;
		}
}

/// <summary>
/// 以生物Atk屬性數來作排序
/// </summary>
public class AtkComparer : PetComparer
{
		public static readonly AtkComparer Instance = new AtkComparer ( ) ;

		protected override int CustomCompare ( MonsterData x , MonsterData y )
		{
				return y.petData.Atk.CompareTo ( x.petData.Atk ) ;
		}
}

/// <summary>
/// 以生物Def屬性數來作排序
/// </summary>
public class DefComparer : PetComparer 
{
		public static readonly DefComparer Instance = new DefComparer ( ) ;

		protected override int CustomCompare ( MonsterData x , MonsterData y )
		{
				return y.petData.Def.CompareTo ( x.petData.Def ) ;
		}
}

/// <summary>
/// 以生物Spd屬性數來作排序
/// </summary>
public class SpdComparer : PetComparer 
{
		public static readonly SpdComparer Instance = new SpdComparer ( ) ;

		protected override int CustomCompare ( MonsterData x , MonsterData y )
		{
				return y.petData.Speed.CompareTo ( x.petData.Speed ) ;
		}
}

/// <summary>
/// 以生物Matk屬性數來作排序
/// </summary>
public class MatkComparer : PetComparer 
{
		public static readonly MatkComparer Instance = new MatkComparer ( ) ;

		protected override int CustomCompare ( MonsterData x , MonsterData y )
		{
				return y.petData.MAtk.CompareTo ( x.petData.MAtk ) ;
		}
}

/// <summary>
/// 以生物Rank屬性數來作排序
/// </summary>
public class RankComparer : PetComparer 
{
		public static readonly RankComparer Instance = new RankComparer ( ) ;
		
		protected override int CustomCompare ( MonsterData x , MonsterData y )
		{
				// Descending by the Grade of the pet's table row reached through PetRow.
				return y.petData.PetRow.Grade.CompareTo ( x.petData.PetRow.Grade ) ;
		}
}
