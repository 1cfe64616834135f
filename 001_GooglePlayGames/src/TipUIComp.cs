/*
 * Fills and shows a tooltip panel, either for an enemy (its name plus a formatted grade line) or
 * for a reward item. OnConstructor caches the panel and its title and content texts, so it must
 * run before any SetTip. Both SetTip overloads end in UpdateTip, which writes the text, refreshes
 * the panel, positions it from the given point and makes it visible.
 */
using CyterixSTL;
using UnityEngine;
using Cyterix;

class TipUIComp : CyterixComponent
{
	public static readonly int ItemTipMaxWordNum = 100;
	private const int mOffsetUpY = 5;	// Y軸向下偏移量

	private BaseUI mUI;
	private ProtoTip mProtoTip;
	private EditText mTipContent_Text;
	private EditText mTipTitle_Text;

	public bool IsVisible
	{
		set { mProtoTip.IsVisible = value; }
		get { return mProtoTip.IsVisible; }
	}

	protected override void OnConstructor()
	{
		mProtoTip = GetComponent< ProtoTip >();
		mTipContent_Text = (EditText) mProtoTip.GetChild( "TipContent_EditText" );
		mTipTitle_Text = (EditText) mProtoTip.GetChild( "TipTitle_Text" );
	}

	protected override void OnCompDestroy()
	{
	}

	public void SetTip( Vector2 pos, MissionEnemyData.EnemyInfo enemyInfo )
	{
		// The race offset is 1-based and the element offset is 0-based.
		var EnemySquadStr = Singleton< TextService >.Instance.GetText( stringKey.SYS_enemy_SquadType_1 + (int) enemyInfo.race - 1 );
		var EnemyElementStr = Singleton< TextService >.Instance.GetText( stringKey.SYS_enemy_ElementType_1 + (int) enemyInfo.element );
		var EnemyGradDescriptionStr = NameConvention.GetMessageStr( ( stringKey.SYS_PetGradeDescriptionFormat ), false, EnemyElementStr, EnemySquadStr, enemyInfo.grade );
		var EnemyNameStr = enemyInfo.name;
		UpdateTip( pos, EnemyNameStr, EnemyGradDescriptionStr );
	}

	public void SetTip( Vector2 pos, IItem reward )
	{
		if( reward == null )
			return;

		string content = string.Empty;
		string title = reward.Text;
		if( reward.Type == ItemType.resource ||
			reward.Type == ItemType.pet )
		{
			content = reward.TipInfo();    //寶物類型和寶石類型不需要Request
		}
		else	// 要從server取得資料來顯示
		{
			// Requests the player's items. The callback writes a count-based text and calls
			// UpdateTip itself. Because content is captured, the call below shows whatever text is
			// set by then.
			bool bExist_r = InstanceService< PlayerItemService >.Instance.GetPlayerItem( reward.Type,
			delegate ( List< TableService.TableRow > list )
				{
					player_item.row g = InstanceService< PlayerItemService >.Instance.GetPlayerItemFromClient( reward.Type, reward.ID );
					int count = 0;
					if( g != null )
						count = g.GetCount();

					content = reward.TipInfo( count );
					UpdateTip( pos, title, content );
				}
			);
			if( !bExist_r )	// 因為有可能取得失敗要顯示 tip
				content = reward.TipInfo();
		}

		UpdateTip( pos, title, content ); //沒有從Server取得也要顯示基礎Tip
	}

	private void SetTipPos( Vector2 pos )
	{
		int curRightPos = (int) ( pos.x + mProtoTip.Size.x );
		int xPos = (int) pos.x;
		// y is the point minus the panel height minus 5.
		int yPos = (int) ( pos.y - mProtoTip.Size.y ) - mOffsetUpY;
		
		int resolutionWidth = (int) InstanceService< SingletonService >.Instance.UIResolution.x;
		// Past the right edge x is clamped. Width 1024 with ProtoTipSize.x 300 gives x 724.
		if( curRightPos > resolutionWidth )
			xPos = resolutionWidth - (int) mProtoTip.ProtoTipSize.x;

		mProtoTip.Pos = new Vector2( xPos, yPos );
	}

	private void UpdateTip( Vector2 pos, string title, string content )
	{
		mTipContent_Text.Text = content;
		mTipTitle_Text.Text = title;
		mProtoTip.RefreshProtoTip();
		// SetTipPos runs after RefreshProtoTip, so it reads Size after the new text is set.
		SetTipPos( pos );
		IsVisible = true;
	}
}
