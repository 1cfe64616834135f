/*
 * Wraps the MonsterListComp on the same object as a main-pet picker. OnInit sets Rank as the
 * default sort and hooks the list's back and header-selection events. Picking a pet passes its
 * PetData to OnSelectMainPet and switches back to the world-map page; going back also fires the
 * player-information event.
 */
using UnityEngine;
using Cyterix;

/// <summary>
/// Select main pet ui comp.
/// </summary>
public class SelectMonsterUIComp : Cyterix.CyterixComponent 
{
	public delegate void OnSelectMainPetFunPtr ( PetData petData );
	public OnSelectMainPetFunPtr OnSelectMainPet;
	
	#region 成員變數
	private MonsterListComp mMonsterListComp = null ; 
	#endregion
	
	#region virutal method override
	/// <summary>
	/// Init Component , will call after CyterixComponent.OnCallInitial
	/// </summary>
	protected override void OnInit ( ) 
	{
		// init mMonsterListComp
		mMonsterListComp = GetComponent<MonsterListComp>() ; 
		mMonsterListComp.SetDefaultSort(SortType.Rank);
		mMonsterListComp.OnReturnBackRelease = OnReturnBackRelease;
		mMonsterListComp.OnSelectPetHeader = OnSelectPetHeader;
	}

    private void OnReturnBackRelease()
    {       
        // Both this handler and a successful selection return to the world-map page with the same
        // ChangePage arguments.
        MenuMainUIComp.Instance.ChangePage(MenuMainUIComp.PageType.WorldMapUIVisible, false, 2, 1);//子UI返回的方法
        InstanceService<GuiService>.Instance.TriggerGuiEvent("PlayerInformationVisible_Event", 1, true);
    }


	private void OnSelectPetHeader( MonsterData monsterData)
	{
        // With no subscriber, picking a pet does nothing and the page stays open.
        if (OnSelectMainPet != null)
        {
            OnSelectMainPet(monsterData.petData);
            MenuMainUIComp.Instance.ChangePage(MenuMainUIComp.PageType.WorldMapUIVisible, false, 2, 1);
        }
	
	}
	/// <summary>
	/// 重設生物列表排序
	/// </summary>
	public void ResetSort ()
	{
		mMonsterListComp.ResetSort();
	}	
	#endregion
}
