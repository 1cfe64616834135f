/*
 * Wires the sub-fight panel's Match and LBS buttons: either click hides the panel, and the LBS
 * click also switches the menu to the LBSFight page. The handlers are added in the constructor and
 * removed on destroy.
 */
using UnityEngine;
using Cyterix;
using CyterixSTL;

public class SubFightUIComp : CyterixComponent
{
	Panel mSubFightPanel;
	Button mMatchPage;
	Button mLBSPage;
	
	protected override void OnConstructor()
	{
		mSubFightPanel = (Panel)GetComponent<BaseUI>();
		mMatchPage = (Button)mSubFightPanel.GetChild("MenuUI_SubFight_Panel/MainUI_Btn_Menu_Match");
		mLBSPage = (Button)mSubFightPanel.GetChild("MenuUI_SubFight_Panel/MainUI_Btn_Menu_Lbs");
		mMatchPage.OnMouseClick += OnMatchPageClick;
		mLBSPage.OnMouseClick += OnLBSPageClick;
	}
	
	protected override void OnInit()
	{
	}
	
	protected override void OnCompDestroy()
	{
		mMatchPage.OnMouseClick -= OnMatchPageClick;
		mLBSPage.OnMouseClick -= OnLBSPageClick;
	}
	
	private void OnMatchPageClick(Button btn)
	{
		mSubFightPanel.IsVisible = false;
	}
	
	private void OnLBSPageClick(Button btn)
	{
		mSubFightPanel.IsVisible = false;
		InstanceService<MenuService>.Instance.ChangePage(MenuService.PageTitle.LBSFight);
	}
}
