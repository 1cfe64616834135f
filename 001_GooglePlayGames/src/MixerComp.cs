/*
 * Runs the card mixing panel: one base card slot, four staff card slots, a Mix button and a Return
 * button. Clicking a slot records the slot in MixerService.Index (-1 for the base card, 0 to 3 for
 * staff) and opens the card deck page. The Mix button asks MixerService to mix and maps the
 * returned status to a warning box. Two MixerService events feed back into the panel:
 * OnSelectMixerComplete refreshes the cost text and OnMixerComplete updates the player's pet.
 * Every handler attached in OnConstructor is detached in OnCompDestroy.
 */
using UnityEngine;
using Cyterix;

public class MixerComp : CyterixComponent {
	
    private Panel mUI;
    private Button mMixBtn;
    /// <summary>
    /// Four slots, bound by index to children StaffCard_0_Btn through StaffCard_3_Btn and to the
    /// four matching handlers.
    /// </summary>
    private Button[] mStaffCardBtn = new Button[4];
    private Button mBaseCardBtn;
    private Button mReturnBtn;

    private EditText mTotalMoney;

	protected override void OnConstructor()
    {
        // The BaseUI on this object must be a Panel, or this cast throws.
        mUI = (Panel)GetComponent<BaseUI>();
        mMixBtn = (Button)mUI.GetChild("Mix_Btn");
        mReturnBtn = (Button)mUI.GetChild("Mix_Btn_Return");
        mBaseCardBtn = (Button)mUI.GetChild("BaseCard_Btn");
        mTotalMoney = (EditText)mUI.GetChild("PlayerGameCoin_Panel/PlayerGameCoin_EditText");

        // Builds each child name from the index; for example, i = 2 gives StaffCard_2_Btn.
        for(int i = 0; i < 4; i++)
        {
            mStaffCardBtn[i] = (Button)mUI.GetChild("StaffCard_" + i.ToString() + "_Btn");
        }

        mMixBtn.OnMouseClick += OnMixClick;
        mReturnBtn.OnMouseClick += OnReturnClick;
        mBaseCardBtn.OnMouseClick += OnBaseCardClick;

        mStaffCardBtn[0].OnMouseClick += OnStaffCardClick_0;
        mStaffCardBtn[1].OnMouseClick += OnStaffCardClick_1;
        mStaffCardBtn[2].OnMouseClick += OnStaffCardClick_2;
        mStaffCardBtn[3].OnMouseClick += OnStaffCardClick_3;

        // These subscriptions on the shared service must be matched by the removals in
        // OnCompDestroy. Otherwise the service keeps calling into a destroyed component.
        InstanceService<MixerService>.Instance.OnMixerComplete += OnMixerComplete;
        InstanceService<MixerService>.Instance.OnSelectMixerComplete += OnSelectMixerComplete;
    }

    protected override void OnCompDestroy()
    {
        mMixBtn.OnMouseClick -= OnMixClick;
        mReturnBtn.OnMouseClick -= OnReturnClick;
        mBaseCardBtn.OnMouseClick -= OnBaseCardClick;

        mStaffCardBtn[0].OnMouseClick -= OnStaffCardClick_0;
        mStaffCardBtn[1].OnMouseClick -= OnStaffCardClick_1;
        mStaffCardBtn[2].OnMouseClick -= OnStaffCardClick_2;
        mStaffCardBtn[3].OnMouseClick -= OnStaffCardClick_3;

        // The service may already be gone at teardown, so its events are detached only while it
        // exists. The button events need no such check.
        if (!InstanceService<MixerService>.IsNull())
        {
            InstanceService<MixerService>.Instance.OnMixerComplete -= OnMixerComplete;
            InstanceService<MixerService>.Instance.OnSelectMixerComplete -= OnSelectMixerComplete;
        }
    }

    void OnMixClick(Button btn)
    {
        // Each error status shows a warning box. Success shows nothing here; the completion
        // message comes from OnMixerComplete.
        switch(InstanceService<MixerService>.Instance.Mix())
        {
            case MixerService.MixMessageType.ERROR_BASE_CARD:
                InstanceService<GameMessageBox>.Instance.Show("基本卡至少一張...", GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                break;
            case MixerService.MixMessageType.ERROR_STAFF:
                InstanceService<GameMessageBox>.Instance.Show("素材至少一張...", GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                break;
            case MixerService.MixMessageType.ERROR_NO_MONEY:
                InstanceService<GameMessageBox>.Instance.Show("遊戲金幣不足...", GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
                break;
            case MixerService.MixMessageType.INFO_SUCCESS:
                break;
        }
    }

    void OnReturnClick(Button btn)
    {
        // Selection data is cleared before going back a page.
        InstanceService<MixerService>.Instance.ClearData();
        InstanceService<MenuService>.Instance.PreviosPage();
    }

    void OnBaseCardClick(Button btn)
    {
        // Index records which slot was clicked before the card deck page opens: -1 for the base
        // card, 0 to 3 for the staff slots below.
        InstanceService<MixerService>.Instance.Index = -1;
        InstanceService<MenuService>.Instance.ChangePage(MenuService.PageTitle.CardDeck);
    }

    void OnStaffCardClick_0(Button btn)
    {
        InstanceService<MixerService>.Instance.Index = 0;
        InstanceService<MenuService>.Instance.ChangePage(MenuService.PageTitle.CardDeck);
    }

    void OnStaffCardClick_1(Button btn)
    {
        InstanceService<MixerService>.Instance.Index = 1;
        InstanceService<MenuService>.Instance.ChangePage(MenuService.PageTitle.CardDeck);
    }

    void OnStaffCardClick_2(Button btn)
    {
        InstanceService<MixerService>.Instance.Index = 2;
        InstanceService<MenuService>.Instance.ChangePage(MenuService.PageTitle.CardDeck);
    }

    void OnStaffCardClick_3(Button btn)
    {
        InstanceService<MixerService>.Instance.Index = 3;
        InstanceService<MenuService>.Instance.ChangePage(MenuService.PageTitle.CardDeck);
    }

    /// <summary>
    /// Passes the returned row to PlayerPetService to update the pet, and resets the displayed cost
    /// to 0.
    /// </summary>
    void OnMixerComplete(player_pet.row row)
    {
        InstanceService<GameMessageBox>.Instance.Show("合成完成!", GameMessageBox.Type.ok);
        InstanceService<PlayerPetService>.Instance.UpdateSelfPet(row);
        mTotalMoney.Text = "0";
    }

    void OnSelectMixerComplete(int index, PetData dinoData, SkillCardData skillData)
    {
        // A base card pick (index -1) leaves the cost text unchanged. Only staff picks refresh it
        // from TotalPayMoney.
        if (index == -1)
            return;

        mTotalMoney.Text = InstanceService<MixerService>.Instance.TotalPayMoney.ToString();
    }
}
