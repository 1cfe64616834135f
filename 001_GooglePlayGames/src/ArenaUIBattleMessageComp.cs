/*
 * Arena battle-record screen with header stats, the player's main pet image and a scrolling
 * history list. The constructor wires the children, loads the pet image, makes list drags request
 * more history, and subscribes to ArenaService's OnGetBattleMsg so that delivered pages are
 * appended. OnInit fills the counts and the first page from the cached BattleMessage. Closing
 * restores the head and main UIs and removes this screen. OnCompDestroy unsubscribes.
 */
using System.Collections.Generic;
using Cyterix;

// 競技場戰韻
internal class ArenaUIBattleMessageComp : CyterixComponent
{
    private ListBox mListBox;

    private EditText mArenaPointText;
    private EditText mAPBonusText;
    private EditText mWinCountText;
    private EditText mLoseCountText;

    private Image mPetIcon;

    protected override void OnConstructor()
    {
        BaseUI ui = GetComponent<BaseUI>();

        BaseUI infoBG = ui.GetChild("InfoBG_Image");
        mArenaPointText = (EditText)infoBG.GetChild("ArenaPoint_Text");
        mAPBonusText = (EditText)infoBG.GetChild("APBonus_Text");
        mWinCountText = (EditText)infoBG.GetChild("WinCount_Text");
        mLoseCountText = (EditText)infoBG.GetChild("LoseCount_Text");

        mPetIcon = (Image)ui.GetChild("Enemy_Image");

        PetData petData = InstanceService<PlayerPetService>.Instance.GetPetData(InstanceService<PlayerDataService>.Instance.SelfPlayerData.MainPetId);
        InstanceService<PetService>.Instance.CreatePetImage(mPetIcon, petData.PetRow.model_id, true);

        mListBox = ui.GetChild("BattleMsg_Listbox").GetComponent<ListBox>();
        // When the list reports a drag over its item range, further history is requested; pages
        // that arrive through the ArenaService event are appended by OnGetBattleMsgData.
        mListBox.OnDragOverItemIndexRange = delegate()
        {
            InstanceService<ArenaDataService>.Instance.GetOtherBattleMsg();
        };

        Button closeBtn = (Button)ui.GetChild("Close_Button");
        closeBtn.OnMouseClick = OnCloseButtonClick;

        InstanceService<ArenaService>.Instance.OnGetBattleMsg += OnGetBattleMsgData;
    }

    protected override void OnInit()
    {
        ArenaService.BattleMsgData battleMsgData = InstanceService<ArenaDataService>.Instance.BattleMessage;
        mWinCountText.Text = battleMsgData.Win.ToString();
        mLoseCountText.Text = battleMsgData.Lose.ToString();

        int point = battleMsgData.Point;

        // Shows the points before the recorded change: with SelfArenaPoint 1200 and Point 15 it
        // shows 1185 and "+15"; with Point -8 it shows 1208 and "-8".
        mArenaPointText.Text = (InstanceService<ArenaDataService>.Instance.SelfArenaPoint - point).ToString();
        mAPBonusText.Text = point > 0 ? string.Format("+{0}", point) : point.ToString();
        // Animation offset 1 for a loss of points, 0 for a gain or for zero; zero displays as "0".
        mAPBonusText.PlayEffectAnimation(point < 0 ? GuiState.AdvSceneGuiStateUpdate + 1 : GuiState.AdvSceneGuiStateUpdate + 0);

        mListBox.AddItems(battleMsgData.Historys);
    }

    protected override void OnCompDestroy()
    {
        if (InstanceService<ArenaService>.IsNull() == false)
        {
            InstanceService<ArenaService>.Instance.OnGetBattleMsg -= OnGetBattleMsgData;
        }
    }

    private void OnGetBattleMsgData(System.Collections.ICollection userDataList)
    {
        // A null or empty page adds nothing.
        if (userDataList == null || userDataList.Count == 0)
        {
            return;
        }

        mListBox.AddItems(userDataList);
    }

    private void OnCloseButtonClick(Button button)
    {
        // The head and main UIs are added back before this screen is removed.
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_HeadUI", (int)eGuiEvent.OnAddUI, true);
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_MainUI", (int)eGuiEvent.OnAddUI, true);
        InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_BattleMessageUI", (int)eGuiEvent.OnRemoveUI, true);
    }
}
