/*
 * Runs a popup that shows one reward as an icon with a line of text. Instance() loads the
 * "ReceiveRewardWindowUI" layout when mInstance is null and returns whatever mInstance then holds;
 * mInstance is set when the layout's component runs OnConstructor. ShowRewardData picks a pet or
 * an item icon, sets the text, stores the caller's callback and shows the window. The confirm
 * button only hides the window, and the stored callback fires later, when the base UI reports a
 * FocusRelease animation finishing.
 */
using UnityEngine;
using Cyterix;

public class ReceiveRewardWindowComp : CyterixComponent
{
	/// <summary>
	/// Set by OnConstructor; if several such components are constructed, the last one wins.
	/// </summary>
	private static ReceiveRewardWindowComp mInstance;
	private BaseUI mBaseUI;
	private Button mConfirmButton;
	private EditText mInformationEditText;

	public delegate void OnConfirmButtonClickFunPtr ( );
	/// <summary>
	/// Replaced on every ShowRewardData call, including with null, so a callback applies only to
	/// the reward shown with it.
	/// </summary>
	public OnConfirmButtonClickFunPtr mOnConfirmButtonClickCallBack;
	private IconManage mIconManage;
        protected override void OnConstructor()
        {
                mInstance = this;
		mBaseUI = (BaseUI)GetComponent(typeof(BaseUI));
		// The confirm callback is driven from animation completion, not from the click itself.
		mBaseUI.OnPlayAnimationFinish = OnPlayAnimationFinish;
                mConfirmButton = (Cyterix.Button)mBaseUI.GetChild("Bg_Panel/Confirm_Button");
                mInformationEditText = (EditText)mBaseUI.GetChild("Bg_Panel/Information_Text");
				mIconManage = mBaseUI.GetChild ("Bg_Panel/ReceiveReward").GetComponent<IconManage> () ;
                mConfirmButton.OnMouseClick = OnConfirmButtonMouseClick;
        }

        /// <summary>
        /// [靜態] 取得 ReceiveRewardWindowComp Instance 物件
        /// </summary>
        /// <returns></returns>
	public static ReceiveRewardWindowComp Instance ()
        {   
                if( mInstance == null ) 
					InstanceService<LayoutService>.Instance.LoadLayout ( "ReceiveRewardWindowUI" ) ; 
                return mInstance;
        }

	private void OnPlayAnimationFinish(GuiState state)
	{
		// Only the FocusRelease state fires the callback; every other finished animation is
		// ignored.
		if(state == GuiState.FocusRelease)
		{
			if(mOnConfirmButtonClickCallBack != null)
				mOnConfirmButtonClickCallBack();
		}
	}

	/// <summary>
	/// 確認按鈕點擊處理
	/// </summary>
	/// <param name="button">Button.</param>
	private void OnConfirmButtonMouseClick( Button button)
	{

		// This only hides the window; the callback is fired from OnPlayAnimationFinish.
		mBaseUI.IsVisible = false ;
	}

	/// <summary>
	/// 顯示頒發獎勵
	/// </summary>
	/// <param name="dailyRewardItem">
	/// 頒發的獎勵項目 。
	/// </param>
	/// <param name="rewardInfoText">獎勵說明文字</param>
	public void ShowRewardData( IItem dailyRewardItem, string rewardInfoText , GuiState state, OnConfirmButtonClickFunPtr onConfirmButtonCallback = null)
	{
		// Pet rewards are cast to pet.row for full pet info, while all other types are shown from
		// their Type and ID.
		if(dailyRewardItem.Type == ItemType.pet)
		{
			mIconManage.SetIconComp (IconType.PetIcon , "ReceiveReward_Pet_Icon_Event" ) ;
			pet.row petRow = (pet.row)dailyRewardItem;
			// A failure while setting the icon is logged, and the text and window are still shown
			// below.
			try
			{
                mIconManage.PetIcon.SetPetInfo(petRow , false);
            }
            catch (System.Exception ex)
			{
				CyterixDebug.Log (CyterixDebug.Type.Cyterix,CyterixDebug.Level.Error,"ReceiveRewardWindowsComp => ShowRewardData : Exception Error = "+ex);
			}

		}
		else
		{
			mIconManage.SetIconComp (IconType.ItemIcon , "ReceiveReward_Item_Icon_Event" ) ;
			try
			{
	                	mIconManage.ItemIcon.SetItemIcon(dailyRewardItem.Type,dailyRewardItem.ID,null);
        		}
        		catch (System.Exception ex)
			{
				CyterixDebug.Log (CyterixDebug.Type.Cyterix,CyterixDebug.Level.Error,"ReceiveRewardWindowsComp => ShowRewardData : Exception Error = "+ex);
			}
		}
		mInformationEditText.Text = rewardInfoText;	
		mOnConfirmButtonClickCallBack = onConfirmButtonCallback;
		mBaseUI.IsVisible = true ;
	}

	
}
