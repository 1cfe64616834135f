/*
 * Runs a popup of numbered team buttons. OnConstructor finds one button per team under "Frame01"
 * by conventional name, labels it with its team number and wires its release event. A release is
 * matched by GameObject name against names 1 to mTeamCount, reported as a 1-based team id, and
 * then the popup closes. Each time the popup becomes visible, mTeamCount is reset depending on
 * whether the arena function is open.
 */
using UnityEngine;
using Cyterix;

public class SelectTeamButtonListUIComp : CyterixComponent
{
	public delegate void OnSelectedTeamFunPtr(int teamId);
	public OnSelectedTeamFunPtr OnSelectedTeam;

	private BaseUI mSelectTeamButtonListUI = null;
	private Button mTeamButtonBackButton = null;
	private BaseUI mTeamButtonContentUI = null;
	/// <summary>
	/// The array length and the starting mTeamCount both come from TotalTeamCount when the field
	/// initializers run.
	/// </summary>
	private Button[] mTeamButtonsArr = new Button[InstanceService<PlayerPetService>.Instance.TotalTeamCount];
	private Button mPreTeamButton = null;
	private int mTeamCount = InstanceService<PlayerPetService>.Instance.TotalTeamCount;
	
        protected override void OnConstructor()
        {
        	mSelectTeamButtonListUI = GetComponent<BaseUI>();
			mSelectTeamButtonListUI.OnVisibleChange = OnVisibleChange;

        	// The same component is used as a Button, so a click on it closes the popup.
        	mTeamButtonBackButton = (Button)mSelectTeamButtonListUI;
        	mTeamButtonBackButton.OnMouseClick = OnTeamButtonBackButtonClick;

			mTeamButtonContentUI = mSelectTeamButtonListUI.GetChild("Frame01");

        	for(int i = 0;i < mTeamCount;i++)
        	{        		
        		// Button names and labels are 1-based (i+1), while the array is 0-based.
        		mTeamButtonsArr[i] = (Button)(mTeamButtonContentUI.GetChild(NameConvention.GetTeamListButtonName(i+1)));
				((EditText)mTeamButtonsArr[i].GetChild("Button_Text")).Text =  CyterixConvert.StringFormat(Singleton<TextService>.Instance.GetText(TextConfig.TeamNum),i+1);
				mTeamButtonsArr[i].OnMouseRelease = OnTeamListButtonRelease;										
        	}
        	mPreTeamButton = mTeamButtonsArr[0];
        }

		/// <summary>
		/// 當子頁面可視狀態改變
		/// </summary>
		private void OnVisibleChange(BaseUI ui , bool isvisible){
			// Nothing is recomputed when the popup is hidden.
			if (isvisible) {
				if(InstanceService<PlayerDataService>.Instance.CanOpenFunction(ActiveFuctionType.arena)){
					mTeamCount = InstanceService<PlayerPetService>.Instance.TotalTeamCount;
					mTeamButtonContentUI.PlayEffectAnimation(GuiState.Enable);
				}
				else{
					// With the arena locked, the release handler matches only the names for teams
					// 1 to 6.
					mTeamCount = 6;
					mTeamButtonContentUI.PlayEffectAnimation(GuiState.Disable);
				}
			}
		}

        /// <summary>
        /// 關閉按鈕點擊處理
        /// </summary>
        private void OnTeamButtonBackButtonClick(Button btn)
        {
        	mSelectTeamButtonListUI.IsVisible = false;
        }


		/// <summary>
		/// 選定小隊事件
		/// </summary>
		private void OnTeamListButtonRelease( Button btn)
		{
			// A button whose number is above mTeamCount matches nothing, so the popup stays open
			// and no team is reported.
			for( int i = 1; i <= mTeamCount; i++ )
			{
				if( btn.gameObject.name == NameConvention.GetTeamListButtonName(i))
				{
					if(OnSelectedTeam != null)
						OnSelectedTeam.Invoke(i);
					mSelectTeamButtonListUI.IsVisible = false;
					break;
				}
			}
		}

		public void ChangeTeamButtonsStatus(int buttonIndex)
		{
			mPreTeamButton.PlayEffectAnimation(GuiState.Disable);
			// buttonIndex is 1-based, so 3 enables mTeamButtonsArr[2] after the previously
			// highlighted button is disabled.
			mTeamButtonsArr[buttonIndex-1].PlayEffectAnimation (GuiState.Enable) ; 
			mPreTeamButton = mTeamButtonsArr[buttonIndex-1];
		}
		
		public void SwitchVisible(){
			mSelectTeamButtonListUI.IsVisible = !mSelectTeamButtonListUI.IsVisible;		
		}
}
