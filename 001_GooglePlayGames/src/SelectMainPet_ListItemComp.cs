using UnityEngine;
using Cyterix;

/// <summary>
/// Select main pet ListItemComp.
/// </summary>
class SelectMainPet_ListItemComp : CyterixComponent
{
	#region 成員變數
	private Button mBaseUI = null ;
	private ListItem mListItem = null ;
	private PetIconComp mIconComp = null;
	private MonsterData mMonsterData = null ;
	#endregion

	#region virutal method override
	/// <summary>
	/// 建構子 , 會早於 OnInit() 被呼叫
	/// </summary>
	protected override void OnConstructor ( ) 
	{
		mBaseUI = GetComponent<Button>() ; 
		mBaseUI.OnMousePress = OnPetIconPress ;
		mBaseUI.OnMouseClick = OnPetIconClick ;
		mBaseUI.OnMouseExit = OnPetIconExit ;

		// Child lookups happen in OnConstructor because layouts load asynchronously, which makes
		// Start unreliable for this.
		mIconComp = mBaseUI.GetChild ( "Grid" ).GetComponent<PetIconComp> () ; 
		// play load xml ui 的延遲問題不可用start

		mListItem = GetComponent<ListItem> ();
		if(mListItem != null)
			mListItem.OnRefreshData = OnRefreshData ;
	}
	/// <summary>
	/// Components the destroy.
	/// </summary>
	protected override void OnCompDestroy ( ) 
	{
	
	}
	#endregion

	/// <summary>
	/// 當滑鼠離開按鈕處理 
	/// </summary>
	private void OnPetIconExit(Cyterix.Button btn )
	{
 		ItemExecute(DragItemState.release);
	}
	/// <summary>
	/// 當滑鼠點擊按鈕時處理
	/// </summary>
	/// <param name="btn">Button</param>
	private void OnPetIconClick(Cyterix.Button btn )
	{
		CyterixDebug.Log ( CyterixDebug.Type.Cyterix , CyterixDebug.Level.Info , "SelectMainPet_ListItemComp => OnPetIconClick" ) ; 
		ItemExecute(DragItemState.click) ; 
	}
	/// <summary>
	/// 當按下滑鼠時所有處理
	/// </summary>
	/// <param name="btn">Button</param>
	private void OnPetIconPress(Cyterix.Button btn )
	{
 		ItemExecute(DragItemState.press);
	}
	/// <summary>
	/// 更新資料 OnRefreshData 實作
	/// </summary>
	/// <param name="userData">
	/// MonsterData
	/// </param>
	private void OnRefreshData(object userData )
	{
		// The data is stored even when null, so ItemExecute stops forwarding events for an empty
		// slot.
		mBaseUI.IsVisible = ( userData != null ) ; 
		mMonsterData = (MonsterData)userData;
		if( userData == null ) 
			return ; 
		mIconComp.SetPetInfo ( mMonsterData.petData.PlayerPetRow, 0) ; 
	}
	/// <summary>
	/// 處理主宰生物列表 list item
	/// </summary>
	/// <param name="dragItemState">
	/// 觸發滑鼠事件種類
	/// </param>
	private void ItemExecute(DragItemState dragItemState)
	{
		
		// Monster ItemData exist
		if( mMonsterData == null  ) 
			return ; 
		// monster state
		MonsterDragState monsterDragState = new MonsterDragState () ; 
		monsterDragState.mMonsterData = mMonsterData ;
		monsterDragState.mDragItemState = dragItemState ; 
		// ItemExecute
		mListItem.ItemExecute( monsterDragState ) ; 
	}
}
