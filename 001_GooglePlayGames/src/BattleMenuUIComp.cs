/*
 * Runs the pause menu shown during a battle. The constructor finds four buttons by child path
 * under Bg_Image and wires their handlers. If GameAudioService exists, it also sets the music and
 * sound buttons to match it. Showing the panel pauses the battle through BattleService and hiding
 * it calls SetBattleSpeed. As a result, both ways of closing the menu (continue, or a confirmed
 * give-up) go back through OnVisibleChange. Each audio button flips the service flag, then plays
 * the open or close animation for the value the flag now holds.
 */
using Cyterix;

/**
 * 战斗菜单組件
 **/
public class BattleMenuUIComp : Cyterix.CyterixComponent
{
	private BaseUI mBaseUI = null;
	private Button mBgmButton = null;
	private Button mSoundButton = null;
	private Button mContinueBattleButton;
	private Button mGiveUpBattleButton;

	protected override void OnConstructor()
	{
		//---------------------------------------------------------
		// 嘗試拿出組件
		mBaseUI = GetComponent<BaseUI>();
		// The as casts give null when a path is missing or is not a Button, and the handler
		// assignment on the next line would then throw.
		mBgmButton = mBaseUI.GetChild( "Bg_Image/Bgm_Button" ) as Button;
		mBgmButton.OnMousePress = OnBgmMousePress;

		mSoundButton = mBaseUI.GetChild( "Bg_Image/Sound_Button" ) as Button;
		mSoundButton.OnMousePress = OnSoundMousePress;

		mContinueBattleButton = mBaseUI.GetChild("Bg_Image/ContiuneBattle_Button") as Button;
		mContinueBattleButton.OnMouseClick = OnContinueBattleMouseClick;

		mGiveUpBattleButton = mBaseUI.GetChild("Bg_Image/GiveUpBattle_Button") as Button;
		mGiveUpBattleButton.OnMouseClick = OnGiveUpBattleMouseClick;
		
		//---------------------------------------------------------
		// 初始化配置
		if( !InstanceService<GameAudioService>.IsNull() )
		{
			// Skipped when the audio service is absent, so the buttons keep their default look
			// until first pressed.
			SetBgmButton( InstanceService<GameAudioService>.Instance.IsPlayBackgroundMusic );
			SetSoundButton( InstanceService<GameAudioService>.Instance.IsPlaySoundEffect );
		}
		
		mBaseUI.OnVisibleChange = OnVisibleChange;
	}
	
	/**
	 * UI是否顯示狀態改變
	 **/ 
	private void OnVisibleChange( BaseUI ui, bool isVisible )
	{
		// Pausing is tied to visibility and not to a button, so setting IsVisible from anywhere
		// pauses or resumes the battle.
		if( isVisible )
		{
			InstanceService<BattleService>.Instance.PauseBattle();
		}
		else
		{
			InstanceService<BattleService>.Instance.SetBattleSpeed();
		}
	}
	
	private void SetBgmButton( bool isOpen )
	{
		if( isOpen )
		{
			mBgmButton.PlayEffectAnimation(GuiState.BATTLE_MENU_BGM_OPEN);
		}
		else
		{
			mBgmButton.PlayEffectAnimation(GuiState.BATTLE_MENU_BGM_CLOSE);
		}
	}
	
	private void SetSoundButton( bool isOpen )
	{
		if( isOpen )
		{
			mSoundButton.PlayEffectAnimation(GuiState.BATTLE_MENU_SOUND_OPEN);
		}
		else
		{
			mSoundButton.PlayEffectAnimation(GuiState.BATTLE_MENU_SOUND_CLOSE);
		}
	}
	
	/**
	 * 背景音樂按鈕點擊事件
	 **/
	private void OnBgmMousePress( Cyterix.Button button )
	{
		if( !InstanceService<GameAudioService>.IsNull() )
		{
			bool isPlayBGM = InstanceService<GameAudioService>.Instance.IsPlayBackgroundMusic;
			InstanceService<GameAudioService>.Instance.IsPlayBackgroundMusic = !isPlayBGM;
			// Reads the flag back from the service instead of reusing !isPlayBGM, so the animation
			// reflects what the service actually stored.
			SetBgmButton( InstanceService<GameAudioService>.Instance.IsPlayBackgroundMusic );
		}
	}
	
	/**
	 * 音效按鈕點擊事件
	 **/
	private void OnSoundMousePress( Cyterix.Button button )
	{
		if( !InstanceService<GameAudioService>.IsNull() )
		{
			InstanceService<GameAudioService>.Instance.IsPlaySoundEffect = !InstanceService<GameAudioService>.Instance.IsPlaySoundEffect;
			SetSoundButton( InstanceService<GameAudioService>.Instance.IsPlaySoundEffect );
		}
	}

	private void OnContinueBattleMouseClick(Cyterix.Button button)
	{
		CyterixDebug.Log(CyterixDebug.Type.ETC, CyterixDebug.Level.INFO, "BattleMenuUIComp => OnContinueBattleMouseClick");
		// Hiding the panel fires OnVisibleChange, which is what resumes the battle.
		mBaseUI.IsVisible = false; //繼續戰鬥

	}

	private void OnGiveUpBattleMouseClick(Cyterix.Button button)
	{
		string massage = NameConvention.GetMessageStr(TextConfig.AskGiveUpBattle);
		// OK calls OnOkButtonClick; the cancel callback is null, so cancelling leaves the menu
		// open and the battle paused.
		InstanceService<GameMessageBox>.Instance.Show(massage,
						GameMessageBox.Type.ok_cancel,
						GameMessageBox.SkinType.warning,
						OnOkButtonClick,
						null);
	}

	private void OnOkButtonClick(object userData)
	{
		CyterixDebug.Log(CyterixDebug.Type.ETC, CyterixDebug.Level.INFO, "BattleMenuUIComp => OnOkButtonClick : Give Up Battle");
		InstanceService<BattleService>.Instance.GiveUpBattle(); //棄

		// GiveUpBattle runs first, then hiding triggers OnVisibleChange, so SetBattleSpeed is
		// still called after the give-up.
		mBaseUI.IsVisible = false;
	}

}
