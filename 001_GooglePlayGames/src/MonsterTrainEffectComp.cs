/*
 * Shows a before/after effect for a pet's personality or attitude change. OnConstructor finds the
 * background panel by path and the two images under it. SetEffectAndPlayerAnimation switches the
 * background and both images to the variant for the train type, assigns frame names taken from the
 * two table rows, and then starts the whole UI's animation. Personality uses state NONE_MAX and
 * Attitude uses NONE_MAX + 1; any other type logs errors and leaves both frame names null.
 */
using UnityEngine;
using Cyterix;

public class MonsterTrainEffectComp : CyterixComponent
{
	BaseUI mUI;

	Image ChangePersonalityBefore_Image;
	Image ChangePersonalityAfter_Image;
	Image mBackgroundImage;

	/// <summary>
	/// 元件初始時，頭一個被調用的函數
	/// </summary>
	protected override void OnConstructor()
	{
		mUI = GetComponent<BaseUI>();

		// Both images are looked up under this panel, so it has to be found first.
		mBackgroundImage = mUI.GetChild("MonsterTrainUI_Panel/Bg_Panel1") as Image;
		ChangePersonalityBefore_Image = mBackgroundImage.GetChild("MonsterTrainEffect_Image1") as Image;
		ChangePersonalityAfter_Image = mBackgroundImage.GetChild("MonsterTrainEffect_Image2") as Image;
	}

	/// <summary>
	/// 元件初始時，做初始化工作
	/// </summary>
	protected override void OnInit()
	{

	}

	/// <summary>
	/// 元件被刪除前，清掉一些不需要的東西
	/// </summary>
	protected override void OnCompDestroy()
	{

	}

	public void SetEffectAndPlayerAnimation(MonsterTrainUIComp.TrainType type, TableService.TableRow changeBefore, TableService.TableRow changeAfter)
	{
		// These stay null for a type not handled below, which clears both frames.
		string beforeTexturePack = null, afterTexturePack = null;

		SetBackground(type);
		SetImageTexturePack(type);

		// Each row is cast to the row class for the type, so rows from another table throw
		// InvalidCastException.
		switch(type)
		{
			case MonsterTrainUIComp.TrainType.Personality:
				beforeTexturePack = ((personality.row)changeBefore).TextureName;
				afterTexturePack = ((personality.row)changeAfter).TextureName;
				break;

			case MonsterTrainUIComp.TrainType.Attitude:
				beforeTexturePack = ((attitude.row)changeBefore).TextureName;
				afterTexturePack = ((attitude.row)changeAfter).TextureName;
				break;
		}

		ChangePersonalityBefore_Image.TextureFrameName = beforeTexturePack;
		ChangePersonalityAfter_Image.TextureFrameName = afterTexturePack;

		// The UI's own animation starts only after both frames are assigned.
		mUI.PlayEffectAnimation(GuiState.NONE_MAX);
	}

	/// <summary>
	/// Personality selects variant NONE_MAX and Attitude selects NONE_MAX + 1.
	/// </summary>
	private void SetBackground(MonsterTrainUIComp.TrainType type)
	{
		switch (type)
		{
			case MonsterTrainUIComp.TrainType.Personality:
				mBackgroundImage.PlayEffectAnimation(GuiState.NONE_MAX);
				break;

			case MonsterTrainUIComp.TrainType.Attitude:
				mBackgroundImage.PlayEffectAnimation(GuiState.NONE_MAX + 1);
				break;

			default:
				CyterixDebug.Log(CyterixDebug.Type.ERROR, CyterixDebug.Level.HIGH, "MonsterTrainEffectComp : SetBackground => With Error Type = " + type);
				break;
		}
	}

	/// <summary>
	/// Both images are switched to the same variant state as the background.
	/// </summary>
	private void SetImageTexturePack(MonsterTrainUIComp.TrainType type)
	{
		switch (type)
		{
			case MonsterTrainUIComp.TrainType.Personality:
				ChangePersonalityBefore_Image.PlayEffectAnimation(GuiState.NONE_MAX);
				ChangePersonalityAfter_Image.PlayEffectAnimation(GuiState.NONE_MAX);
				break;

			case MonsterTrainUIComp.TrainType.Attitude:
				ChangePersonalityBefore_Image.PlayEffectAnimation(GuiState.NONE_MAX + 1);
				ChangePersonalityAfter_Image.PlayEffectAnimation(GuiState.NONE_MAX + 1);
				break;

			default:
				CyterixDebug.Log(CyterixDebug.Type.ERROR, CyterixDebug.Level.HIGH, "MonsterTrainEffectComp : SetImageTexturePack => With Error Type = " + type);
				break;
		}
	}
}
