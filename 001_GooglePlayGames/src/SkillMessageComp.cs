/*
 * Keeps the skill-name image centered horizontally on screen. The center X is half the UI
 * resolution width, taken once in OnInit, and whenever the image's size changes its X is set to
 * that center minus half its width. A visibility handler is added in OnInit and removed in
 * OnCompDestroy.
 */
using UnityEngine;
using Cyterix;

public class SkillMessageComp : CyterixComponent {

	private Panel mSkillMessagePanel;
	private Image mSkillNameImage;
	private Vector2 BasePos;
	

	protected override void OnInit()
	{
		mSkillMessagePanel = (Panel)GetComponent<BaseUI>();
		mSkillNameImage =( Image)mSkillMessagePanel.GetChild("Skill_Message_image");
		mSkillMessagePanel.OnVisibleChange += OnPlaySkillUI;
		mSkillNameImage.OnUISizeChanged += OnSizeChange;

		// Y keeps the image's position at init; only X is recentred later.
		BasePos = new Vector2((InstanceService<SingletonService>.Instance.UIResolution.x/2),mSkillNameImage.Pos.y);
	}
	private void OnPlaySkillUI(BaseUI ui, bool flag)
	{
	}

	private void OnSizeChange()
	{
		Vector2 targetVec2 = mSkillNameImage.Pos;
		
		// With a 960-wide UI the center is 480, so a 200-wide image is placed at x = 380.
		targetVec2.x = BasePos.x-mSkillNameImage.Size.x/2;

		mSkillNameImage.Pos = targetVec2;
	}
	protected override void OnCompDestroy () 
	{
		if( mSkillMessagePanel != null )
		{ 
			mSkillMessagePanel.OnVisibleChange -= OnPlaySkillUI;
		}
	}
}
