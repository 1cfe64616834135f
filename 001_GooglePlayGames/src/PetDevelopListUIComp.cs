/*
 * Connects the pet list's back and select callbacks to page changes in the main menu: back returns
 * to the world map, and selecting a pet opens the level-up panel and passes it the pet data.
 */
using UnityEngine;
using Cyterix;


public class PetDevelopListUIComp: CyterixComponent
{
    private MonsterListComp mMonsterListComp;
    private PetLevelUpUIComp mPetLevelUpUIComp;

    protected override void OnInit()
    {
        mMonsterListComp = GetComponent<MonsterListComp>();
        mMonsterListComp.OnReturnBackRelease = OnReturnBackRelease;
        mMonsterListComp.OnSelectPetHeader = OnSelectPetHeader;
    }

    private void OnReturnBackRelease()
    {
        MenuMainUIComp.Instance.ChangePage(MenuMainUIComp.PageType.WorldMapUIVisible, false, (int)MenuPanelViewType.Left, (int)BarPanelViewType.top);
    }

    private void OnSelectPetHeader(MonsterData monsterData)
    {
        MenuMainUIComp.Instance.ChangePage(MenuMainUIComp.PageType.PetLevelUpPanelUIVisible, false, (int)MenuPanelViewType.Left, (int)BarPanelViewType.top);
        // The level-up component is looked up by widget name once and kept for later selections.
        if (mPetLevelUpUIComp == null)
        {
            Panel petLevelUpUIPanel = (Panel)InstanceService<GuiService>.Instance.GetWidget("PetLevelUpUI_Panel");
            mPetLevelUpUIComp = petLevelUpUIPanel.GetComponent<PetLevelUpUIComp>();
        }
        mPetLevelUpUIComp.SetPetData(monsterData.petData);
    }
}
