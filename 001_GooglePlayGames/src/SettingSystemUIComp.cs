/*
 * Runs the settings panel. OnConstructor looks up each control by path, skips any that are
 * missing, wires its click handler and sets its first state. The music and sound toggles mirror
 * GameAudioService, the push toggle is disabled, the Facebook and official-site buttons are
 * enabled according to the public flags, and the Google bind button is disabled once the user is
 * authenticated. Binding is a callback chain: a click shows a Waiting message and requests a
 * server auth code, a successful login waits for the access token, and the token is then sent to
 * LoginService.BindAcount.
 */
using Cyterix;
using UnityEngine;

public class SettingSystemUIComp : CyterixComponent 
{
	/// <summary>
	/// Read only inside OnConstructor, so changing it later does not change the Facebook button's
	/// enabled state; mIsNeedShowOfficialWeb works the same way.
	/// </summary>
	public bool mIsNeedShowFacebook = true ; 
	public bool mIsNeedShowOfficialWeb = false ; 
	// 是否開啟推播功能
	private bool IsPushNotification = true ; 

	private BaseUI mBaseUI = null ; 
	private Button mGoogleBindBtn = null;
        protected override void OnConstructor()
        {
                mBaseUI = GetComponent<BaseUI>();

				Button backgroundMusicOnOff_Button = (Button)mBaseUI.GetChild ( "BackgroundMusicTitle_Image/BackgroundMusicOnOff_Button" ) ; 
				// Unity's object bool test is false for a missing child, so that control is simply
				// skipped.
				if ( backgroundMusicOnOff_Button )
				{
						backgroundMusicOnOff_Button.OnMouseClick = OnBackgroundMusicOnOffMouseClick ; 
						// Without an audio service the button keeps the state it already had.
						if ( !InstanceService<GameAudioService>.IsNull () )
						{
								// The on/off look is chosen by offsetting GuiState.Disable by the
								// converted flag, so the two setting values map to two adjacent
								// GuiState values.
								backgroundMusicOnOff_Button.PlayEffectAnimation ( GuiState.Disable + 
								                                                 CyterixConvert.ToInt ( InstanceService<GameAudioService>.Instance.IsPlayBackgroundMusic )) ;
						} 
				}

				// 開啟音效
				backgroundMusicOnOff_Button = (Button)mBaseUI.GetChild ( "SoundEffectTitle_Image/SoundEffectOnOff_Button" ) ; 
				if ( backgroundMusicOnOff_Button )
				{
						backgroundMusicOnOff_Button.OnMouseClick = OnSoundOnOffMouseClick ; 
						if ( !InstanceService<GameAudioService>.IsNull () )
						{
								backgroundMusicOnOff_Button.PlayEffectAnimation ( GuiState.Disable + 
								                                                 CyterixConvert.ToInt ( InstanceService<GameAudioService>.Instance.IsPlaySoundEffect )) ;
						} 
				}

				// 開啟推播
				backgroundMusicOnOff_Button = (Button)mBaseUI.GetChild ( "PushNotificationTitle_Image/PushNotificationOnOff_Button" ) ; 
				if ( backgroundMusicOnOff_Button )
				{
						backgroundMusicOnOff_Button.OnMouseClick = OnPushNotificationOnOffMouseClick ; 
						// The push toggle stays disabled, so its handler cannot be reached through
						// this button.
						backgroundMusicOnOff_Button.IsEnable = false ; // 無此功能
				}
				
				// Facebook按鈕
				backgroundMusicOnOff_Button = (Button)mBaseUI.GetChild ( "Facebook_Button" ) ; 
				if ( backgroundMusicOnOff_Button )
				{
						backgroundMusicOnOff_Button.OnMouseClick = OnFacebookMouseClick ;
						backgroundMusicOnOff_Button.IsEnable = mIsNeedShowFacebook ;
				}

				// 官網按鈕
				backgroundMusicOnOff_Button = (Button)mBaseUI.GetChild ( "OfficialWeb_Button" ) ; 
				if ( backgroundMusicOnOff_Button )
				{
						backgroundMusicOnOff_Button.OnMouseClick = OnOfficialWebMouseClick ;
						backgroundMusicOnOff_Button.IsEnable = mIsNeedShowOfficialWeb ;
				}
				
				// 返回按鈕
				backgroundMusicOnOff_Button = (Button)mBaseUI.GetChild ( "Return_Button" ) ; 
				if ( backgroundMusicOnOff_Button )
				{
						backgroundMusicOnOff_Button.OnMouseClick = OnReturnMouseClick ;
				}

				//Google Plus Binding Button
				mGoogleBindBtn = (Button)mBaseUI.GetChild ( "Google_Bind_Button" );
				// The bind button is optional like the others; when present it is kept in a field
				// so StartBindAccountWithGooglePlus can disable it.
				if ( mGoogleBindBtn)
				{
					mGoogleBindBtn.OnMouseClick = OnGoogleBindButtonClick;
					// An already authenticated user has nothing to bind, so the button starts
					// disabled.
					if (InstanceService<GooglePlayGameUnityService>.Instance.IsUserAuthenticated)
						mGoogleBindBtn.IsEnable = false;
				}
        }

		/// <summary>
		/// 背景音樂開關處理
		/// </summary>
		/// <param name="btn">Button</param>
		private void OnBackgroundMusicOnOffMouseClick ( Button btn )
		{
				if ( !InstanceService<GameAudioService>.IsNull () )
				{
						// The value is flipped in the service first, and the look is then read
						// back from the service, so the button always reflects the stored setting.
						InstanceService<GameAudioService>.Instance.IsPlayBackgroundMusic =  !InstanceService<GameAudioService>.Instance.IsPlayBackgroundMusic ;
						btn.PlayEffectAnimation ( GuiState.Disable + 
						                          CyterixConvert.ToInt ( InstanceService<GameAudioService>.Instance.IsPlayBackgroundMusic )) ;
				}
		}
		/// <summary>
		/// 音效開關
		/// </summary>
		/// <param name="btn">Button</param>
		private void OnSoundOnOffMouseClick ( Button btn )
		{
				if ( !InstanceService<GameAudioService>.IsNull () )
				{
						InstanceService<GameAudioService>.Instance.IsPlaySoundEffect =  !InstanceService<GameAudioService>.Instance.IsPlaySoundEffect ;
						btn.PlayEffectAnimation ( GuiState.Disable + 
						                          CyterixConvert.ToInt ( InstanceService<GameAudioService>.Instance.IsPlaySoundEffect )) ;
				}
		}

		private void OnPushNotificationOnOffMouseClick ( Button btn )
		{
				if ( !InstanceService<GameAudioService>.IsNull () )
				{
						// Flips only the local flag and redraws the button; no other part of the
						// component reads it.
						IsPushNotification =  !IsPushNotification ;
						btn.PlayEffectAnimation ( GuiState.Disable + 
						                          CyterixConvert.ToInt ( IsPushNotification )) ;
				}
		}

		/// <summary>
		/// Facebook按鈕點擊處理
		/// </summary>
		/// <param name="btn">Button</param>
		private void OnFacebookMouseClick ( Button btn )
		{
			// The URL is looked up by key on every click, not cached.
			string fbUrl = Singleton<UrlService>.Instance.GetUrlPath ( "FbUrl" );
			UnityEngine.Application.OpenURL ( fbUrl ) ;
		}

		/// <summary>
		/// 官方網站按鈕點擊處理
		/// </summary>
		/// <param name="btn">Button</param>
		private void OnOfficialWebMouseClick ( Button btn )
		{
			string officialWebsite = Singleton<UrlService>.Instance.GetUrlPath ( "OfficialWebUrl" );
			UnityEngine.Application.OpenURL ( officialWebsite ) ;
		}

		/// <summary>
		/// 返回按鈕點擊處理
		/// </summary>
		/// <param name="btn">Button</param>
		private void OnReturnMouseClick ( Button btn )
		{
				// 關閉SettingSystemUIComp UI
				mBaseUI.IsVisible = false ; 
		}

		#region Google Plus Login
		/// <summary>
		/// GooglePlus bind button click handler
		/// </summary>
		/// <param name="button">Button</param>
		private void OnGoogleBindButtonClick(Button button)
		{
			// If the Google Play Games service does not exist, the click does nothing.
			if(!InstanceService<GooglePlayGameUnityService>.IsNull())
			{
				if(InstanceService<GooglePlayGameUnityService>.Instance.IsUserAuthenticated)
				{
					InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.AccountBindGooglePlusSuccess), GameMessageBox.Type.ok ,GameMessageBox.SkinType.none);
				}else{													
					// Passes null because OnLaunchGooglePlusBinding does not use its argument.
					OnLaunchGooglePlusBinding(null);
				}
			}			
		}

		private void OnLaunchGooglePlusBinding(object userData)
		{
			// 綁定中跳出文字訊息呈現Waiting...(以文字直接顯示了事,不用文字檔Key值,如果多國言則改作)
			InstanceService<GameMessageBox>.Instance.Show(GameMessage.Waiting, GameMessageBox.Type.none ,InstanceService<GameSettingComp>.Instance._WaitingDelayTime);
			// OnGoogleLoginFinish is called back with the outcome of the auth code request.
			InstanceService<GooglePlayGameUnityService>.Instance.GetServerAuthCode(OnGoogleLoginFinish);
		}

		private void OnGoogleLoginFinish(bool success )
		{
			if(success == true)				
			{
				// After a successful login, binding waits until the service reports the access
				// token, then continues in StartBindAccountWithGooglePlus.
				InstanceService<GooglePlayGameUnityService>.Instance.IsAccessTokenReady(StartBindAccountWithGooglePlus);	
			}	
			else
			{
				// The Waiting box is closed before the warning, so the two messages never show
				// together.
				InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
				InstanceService<GameMessageBox>.Instance.Show ( Singleton<TextService>.Instance.GetText(TextConfig.AccountLoginFailedCantLoginGooglePlus) ,GameMessageBox.Type.ok , GameMessageBox.SkinType.warning ) ;
			}
					
		}

		private void StartBindAccountWithGooglePlus(bool success)
		{
			// Binding goes ahead whenever AccessToken is non-empty; an empty token takes the
			// failure path.
			string accessToken = InstanceService<GooglePlayGameUnityService>.Instance.AccessToken;
			
			if (!string.IsNullOrEmpty(accessToken))
			{
				// 傳綁定訊息時Password無意義,直接重送Access Token
				InstanceService<LoginService>.Instance.BindAcount(accessToken,LoginType.google_plus,accessToken);
				// Disabled once the bind request is sent, so binding cannot be started again from
				// this panel.
				this.mGoogleBindBtn.IsEnable = false;				
			}
			else
			{
				InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
				InstanceService<GameMessageBox>.Instance.Show ( Singleton<TextService>.Instance.GetText(TextConfig.AccountLoginFailedCantLoginGooglePlus) ,GameMessageBox.Type.ok , GameMessageBox.SkinType.warning ) ;				
			}
		}
		#endregion
}
