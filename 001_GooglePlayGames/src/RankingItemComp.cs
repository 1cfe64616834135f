/*
 * Shows one row of a ranking list. OnConstructor finds the row's child widgets by path, writes the
 * fixed card limit once and registers OnRefreshData with the ListItem. The list then pushes a
 * RankingListItem, or null for an empty slot, into that callback. OnCompDestroy removes the
 * callback again.
 */
using UnityEngine;
using Cyterix;

public class RankingItemComp : CyterixComponent 
{	
	private Cyterix.ListItem mListItem = null;
	private Cyterix.Panel mPanel = null;
	private Cyterix.EditText mRank = null;
	private Cyterix.Image mRankBG = null;
	private Cyterix.EditText mDinosaurName = null;
	private Cyterix.EditText mPlayerID = null;
	private Cyterix.EditText mDinosaurLV = null;
	private Cyterix.EditText mBattleCount = null;
	private Cyterix.EditText mWinCount = null;
	private Cyterix.EditText mLoseCount = null;
	private Cyterix.EditText mWinningRate = null;
	private Cyterix.EditText mPlayerCardCount = null;
	private Cyterix.EditText mPlayerCardLimit = null;
	private Vector2 mDefaultPos;
	private Vector2 mAdjustPos;
	
	
	
	/// <summary>
	/// Holds the last entry pushed by the list.
	/// </summary>
	private RankingService.RankingListItem mRankingData = null;
	#region virutal method override
	/// <summary>
	/// Init Component , will call after CyterixComponent.OnCallInitial
	/// </summary>
    protected override void OnConstructor()
	{
		mListItem = 		this.GetComponent ( typeof(Cyterix.ListItem) ) as Cyterix.ListItem;
		mPanel = 			GetComponent<Cyterix.Panel>();
		
		mRank =             ( Cyterix.EditText ) mPanel.GetChild ( "Rank" );
		mRankBG =           ( Cyterix.Image ) mPanel.GetChild ( "RankBG" );
		mDinosaurName =     ( Cyterix.EditText ) mPanel.GetChild ( "DinosaurName" );
		mPlayerID =         ( Cyterix.EditText ) mPanel.GetChild ( "PlayerID" );
		mDinosaurLV =       ( Cyterix.EditText ) mPanel.GetChild ( "DinosaurLV" );
		mBattleCount =      ( Cyterix.EditText ) mPanel.GetChild ( "BattleCountPanel/BattleCount" );
		mWinCount =         ( Cyterix.EditText ) mPanel.GetChild ( "WinCountPanel/WinCount" );
		mLoseCount =        ( Cyterix.EditText ) mPanel.GetChild ( "LoseCountPanel/LoseCount" );
		mWinningRate =      ( Cyterix.EditText ) mPanel.GetChild ( "WinningRatePanel/WinningRate" );
		mPlayerCardCount =  ( Cyterix.EditText ) mPanel.GetChild ( "CardCountPanel/CardCount" );
		mPlayerCardLimit =  ( Cyterix.EditText ) mPanel.GetChild ( "CardCountPanel/CardLimit" );
		
		mPlayerCardLimit.Text = PlayerDataService.PLAYERCARDLIMITATION.ToString () ; ;
		// From here on the ListItem drives all updates through OnRefreshData.
		mListItem.OnRefreshData = this.OnRefreshData ; 
		
		// The default position is read before any refresh changes it; the adjusted position is the
		// same point moved 7 units left.
		mDefaultPos = mRank.Pos ; 
		mAdjustPos = new Vector2 ( mDefaultPos.x - 7.0f , mDefaultPos.y ) ; 
    }
    protected override void OnCompDestroy()
	{
		// Clearing the delegate stops the ListItem from calling into this component after it is
		// destroyed.
		mListItem.OnRefreshData = null;
    }
	#endregion
	
	
	#region private method
	/// <summary>
	/// Listitem 更新資料實作
	/// </summary>
	/// <param name="obj">RankingData</param>
	private void OnRefreshData ( object obj )
	{
		// A null entry hides the whole row instead of showing stale values.
		if( obj != null ) 
		{
			mRankingData = (RankingService.RankingListItem)obj;
			// Battles are win plus lose, so 3 wins and 1 loss give 4. The win rate below uses
			// integer division: 100*3/4 shows "75%", 2 wins of 3 show "66%", and zero battles show
			// "0%" rather than dividing by zero.
			int batCount = mRankingData.win + mRankingData.lose;
			
			string tempStr = mRankingData.rank.ToString () ; 
			// Ranks of two or more characters, such as 10 and up, use the smaller text scale and
			// the left-shifted position; ranks 1 to 9 use scale 3 at the default position.
			if ( tempStr.Length >= 2 )
			{
				mRank.TextScale = 2.0f ;
				mRank.Pos = mAdjustPos ; 
			}
            else
			{
				mRank.TextScale = 3.0f ; 
				mRank.Pos = mDefaultPos ; 
			}
			mRank.Text = tempStr ; 
			// 設定排名名次與背景設定
			switch ( mRankingData.rank )
			{
			// Only ranks 1 and 2 get a backplane texture; every other rank hides the background
			// image.
			case 1:
				mRankBG.TextureFrameName = "ui_z_Backplane_no1.png";
				mRankBG.IsVisible = true ;
				break;
			case 2:
				mRankBG.TextureFrameName = "ui_z_Backplane_no2.png";
				mRankBG.IsVisible = true ;
				break;
			default:
				mRankBG.IsVisible = false ;
				break;
			}

			// 設定暱稱
			pet.row currRow = InstanceService<PetService>.Instance.GetPetTableRow(mRankingData.pet_id);
			// When no pet table row exists for pet_id, the name text is left unchanged.
			if (currRow != null)
				mDinosaurName.Text = Singleton<TextService>.Instance.GetText(currRow.text); 
			// 設定基礎ID
			mPlayerID.Text = "000000001" ; 
			// 設定進化LV
			mDinosaurLV.Text = mRankingData.level.ToString () ;
			// 設定對戰數
			mBattleCount.Text = batCount.ToString () ;
			// 設定贏場數
			mWinCount.Text = mRankingData.win.ToString () ; 
			// 設定輸場數
			mLoseCount.Text = mRankingData.lose.ToString () ; 
			// 設定勝率
			mWinningRate.Text = ( batCount == 0 )?  "0%" : (( 100 * mRankingData.win ) /  batCount).ToString () + "%" ; 
			// 設定生物卡牌數
			mPlayerCardCount.Text = mRankingData.pet_count.ToString () ;
			// The panel is made visible only after every field has been filled.
			mPanel.IsVisible = true ; 
		}
		else
		{
			mPanel.IsVisible = false ; 					
		}
	}
	#endregion
}
