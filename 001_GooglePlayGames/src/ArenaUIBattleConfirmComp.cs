/*
 * Confirmation dialog shown before an arena battle. Close removes the dialog through a GUI event.
 * Battle sends a request with the selected opponent and the team currently selected in the child
 * team list.
 */
using Cyterix;

/// <summary>
/// 出戰確認
/// </summary>
public class ArenaUIBattleConfirmComp : CyterixComponent
{
    private BaseUI mUI;
    private Button mBattleBtn;
    private PlayerTeamListUIComp mPlayerTeamListUiComp;

    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        // Found once here; the battle click reads its CurrentTeamId at click time, so the team
        // list must exist among the children.
        mPlayerTeamListUiComp = mUI.GetComponentInChildren<PlayerTeamListUIComp>();

        Button closeBtn = (Button)mUI.GetChild("Close_Button");
        closeBtn.OnMouseClick = OnCloseBtnClick;

        mBattleBtn = (Button)mUI.GetChild("Battle_Button");
        mBattleBtn.OnMouseClick = OnBattleBtnClick;
    }

    private void OnCloseBtnClick(Button btn)
    {
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_ArenaBattleConfirm", (int)eGuiEvent.OnRemoveUI, true);
    }

    private void OnBattleBtnClick(Button btn)
    {
        InstanceService<ArenaService>.Instance.SendBattleRequest(InstanceService<ArenaDataService>.Instance.SelectedOpponent, mPlayerTeamListUiComp.CurrentTeamId);
    }
}
