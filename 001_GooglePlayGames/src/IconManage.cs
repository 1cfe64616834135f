/*
 * Manages one item icon UI and one pet icon UI, both opened through GUI events on the attached
 * BaseUI. SetIconComp shows the requested event's layer. The first time a kind is set, it also
 * caches that UI's icon component and the event name. It then closes the other kind's event, so
 * only one kind is left shown. The PetIcon and ItemIcon getters throw until their kind has been
 * set, and CloseIcon closes each event recorded so far.
 */
using UnityEngine;
using Cyterix;
using System;

public class IconManage : CyterixComponent 
{
	private BaseUI mUI;
	private PetIconComp mPetIconComp;
	private IconComp mItemIconComp;
	private string mPetIconEvent = string.Empty;
	private string mItemIconEvent = string.Empty;
	public PetIconComp PetIcon 
	{ 
		get
		{
			if(mPetIconComp == null) 
				throw new System.ArgumentException("PetIconComp is null, Make sure IconManage use SetIconComp funtion");
			return mPetIconComp;
		}
	}

	public IconComp ItemIcon 
	{ 
		get
		{
			if(mItemIconComp == null) 
				throw new System.ArgumentException("ItemIconComp is null, Make sure IconManage use SetIconComp funtion");
			return mItemIconComp;
		}
	}

	protected override void OnConstructor ()
	{
		// Every other method goes through mUI, so a BaseUI must sit on the same object.
		mUI = GetComponent<BaseUI>();
	}
	
	public void SetIconComp(IconType iconType, string eventName)
	{
		var ui = mUI.TriggerGuiEvent(eventName, (int)GuiState.SHOW_LAYER1);
		switch (iconType)
		{
			case IconType.ItemIcon:
				// A later call with a different eventName still shows that UI, but the first
				// cached component and event name are kept.
				if(mItemIconComp == null)
				{
					mItemIconEvent = eventName;
					mItemIconComp = ui.GetComponent<IconComp>();
				}
				mUI.TriggerGuiEvent(mPetIconEvent,(int) GuiState.CLOSE);
				break;
			case IconType.PetIcon:
				if(mPetIconComp == null)
				{
					mPetIconEvent = eventName;
					mPetIconComp = ui.GetComponent<PetIconComp>();
				}
				mUI.TriggerGuiEvent(mItemIconEvent,(int) GuiState.CLOSE);
				break;
		}
	}

	/// <summary>
	/// 呼叫動畫Animator
	/// </summary>
	/// <param name="guiState">Gui state.</param>
	public void PlayMainAnimaion(GuiState guiState)
	{
		mUI.PlayEffectAnimation(guiState);
	}

	/// <summary>
	/// The empty checks skip any kind that has never been set.
	/// </summary>
	public void CloseIcon()
	{
		if(!string.IsNullOrEmpty(mPetIconEvent))
			mUI.TriggerGuiEvent(mPetIconEvent,(int) GuiState.CLOSE);
		if(!string.IsNullOrEmpty(mItemIconEvent))
			mUI.TriggerGuiEvent(mItemIconEvent,(int) GuiState.CLOSE);
	}

}
