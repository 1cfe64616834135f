/*
 * Renders one reinforce-type row of a pet strengthening list (level text, exp bar and break-button
 * look) and forwards its two button clicks to the parent StrengthenUIComp. OnConstructor wires the
 * list item's refresh callback and the button handlers, and finds the parent through the list box.
 * OnInit and OnCompDestroy subscribe to and unsubscribe from PlayerPetService reinforce events.
 * OnRefreshData reads the row's type from userData and the pet from the parent into mType and
 * mData, which every later redraw reads. Service events redraw the row only after a refresh has
 * assigned it a specific type.
 */
using UnityEngine;
using Cyterix;

public class MonsterStrengthenListItemComp : CyterixComponent
{
	/// <summary>
	/// Supplies the refresh callback; its OnRefreshData is replaced in OnConstructor.
	/// </summary>
	private ListItem mListItem;

	private BaseUI mUI;

	private EditText mLvText;

	private ProgressBar mExpBar;

	private Button mStrengthenBtn;

	private Button mBreakBtn;

	/// <summary>
	/// Found once through the list box; source of PetData and target of both button actions.
	/// </summary>
	private StrengthenUIComp mStrengthenUIComp;

    /// <summary>
    /// Pet read from the parent on the last refresh; every info redraw reads it, so a redraw needs
    /// a prior refresh with a specific type.
    /// </summary>
    private PetData mData;

    /// <summary>
    /// Starts as all, which makes both service handlers ignore events until a refresh assigns a
    /// real type.
    /// </summary>
    private ReinforceType mType = ReinforceType.all;

	/**************************************定義介面*******************************************/


	/// <summary>
	/// 元件初始時，頭一個被調用的函數
	/// </summary>
	protected override void OnConstructor()
    {
        mListItem = GetComponent<ListItem>();
        if (mListItem != null)
        {
            mListItem.OnRefreshData = OnRefreshData;
        }
        mUI = GetComponent<BaseUI>();
        // mListItem is used here without the check above, so a ListItem on this object and a
        // StrengthenUIComp above the list box are required.
        if(mStrengthenUIComp == null)
        {
            mStrengthenUIComp = mListItem.ParentListBox.GetComponentInParent<StrengthenUIComp>();
        }

        // The named children must exist with these types, since the click wiring below uses the
        // results directly.
        mLvText = mUI.GetChild("LvText") as EditText;
        mExpBar = mUI.GetChild("Exp_ProgressBar") as ProgressBar;
        mStrengthenBtn = mUI.GetChild("StrengthenBtn") as Button;
        mBreakBtn = mUI.GetChild("BreakBtn") as Button;
        mStrengthenBtn.OnMouseClick = OnStrengthenBtnClick;
        mBreakBtn.OnMouseClick = OnBreakBtnClick;
	}

	/// <summary>
	/// 元件初始時，做初始化工作
	/// </summary>
	protected override void OnInit()
    {
        // Subscription happens only if the service exists at init; a service created later sends
        // this row no events.
        if(InstanceService<PlayerPetService>.IsNull() == false)
        {
            InstanceService<PlayerPetService>.Instance.OnReinforce += OnReinforcePetResponse;
            InstanceService<PlayerPetService>.Instance.OnResetReinforcePet += OnResetReinforcePet;
        }
    }

	/// <summary>
	/// 元件被刪除前，清掉一些不需要的東西
	/// </summary>
	protected override void OnCompDestroy()
    {
        // Mirrors OnInit so the service stops calling into a destroyed row.
        if(InstanceService<PlayerPetService>.IsNull() == false)
        {
            InstanceService<PlayerPetService>.Instance.OnReinforce -= OnReinforcePetResponse;
            InstanceService<PlayerPetService>.Instance.OnResetReinforcePet -= OnResetReinforcePet;
        }
	}

	/*************************************內部處理函式*****************************************/

	private void OnPlayAnimationFinish(GuiState state)
	{

	}

	/*************************************元件回呼函式*****************************************/
	/// <summary>
	/// 刷新資料回呼函式
	/// </summary>
	/// <param name="userData"></param>
	private void OnRefreshData(object userData)
    {
        // Null data marks an empty slot, so the row is hidden.
        if (userData == null)
        {
            mUI.IsVisible = false;
            return;
        }

        // userData is unboxed as an int, then converted to the enum.
        ReinforceType type = (ReinforceType)(int)userData;

        mData = mStrengthenUIComp.PetData;
        // For all or a missing pet, the row keeps its current visibility and mType.
        if (type == ReinforceType.all || mData == null)
        {
            return;
        }

        mUI.IsVisible = true;
        // mType is set before the two calls below, which both read it.
        mType = type;
        
        SetUIForReinforceType();
        UpdateReinforceInfo();
	}

    private void SetUIForReinforceType()
    {
        //change button data
        mStrengthenBtn.UserData = mType;
        mBreakBtn.UserData = mType;

        // The state is offset by the type's value: a value of 1 plays NONE_MAX, and a value of 2
        // plays NONE_MAX + 1.
        GuiState m_PlayStateNow = GuiState.NONE_MAX + (int)mType - 1;

        mUI.PlayEffectAnimation(m_PlayStateNow);
    }

	/// <summary>
	/// 更新强化按钮状态
	/// </summary>
    private void UpdateButtonState()
    {
        int totalReinforceCount = mData.PlayerPetRow.getTotalReinforceCount();
        if(totalReinforceCount > 0 && totalReinforceCount < PlayerPetService.TotalReinforceLimit)
        {
            int maxStage = mData.PlayerPetRow.GetReinforceMaxStage(mType);
            mBreakBtn.IsEnable = maxStage < Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Exceed_Reinforce_Limit_Max_Level);
        }
        else
        {
            mBreakBtn.IsEnable = InstanceService<PlayerDataService>.Instance.CanOpenFunction(ActiveFuctionType.exceed_reset_reinforce) && totalReinforceCount == 0;
        }
    }

	/// <summary>
	/// process strengthen button click event
	/// </summary>
    private void OnStrengthenBtnClick(Button btn)
    {
        if(mStrengthenUIComp != null)
        {
            mStrengthenUIComp.TrainAction(mType, PetTrainAction.reinforce);
        }
    }

	/// <summary>
	/// process break button click event
	/// </summary>
    private void OnBreakBtnClick(Button btn)
    {
        if (mStrengthenUIComp != null)
        {
            mStrengthenUIComp.TrainAction(mType, PetTrainAction.exceed);
        }
    }

    private void UpdateReinforceInfo()
    {
        int level = mData.PlayerPetRow.GetReinforceLevel(mType);
        int stage = mData.PlayerPetRow.GetReinforceMaxStage(mType);
        int totalReinforceCount = mData.PlayerPetRow.getTotalReinforceCount();
        // Break is active while the stage is below the configured maximum and the total reinforce
        // count is under the service limit.
        bool breakActive = stage < Singleton<MiscellaneousService>.Instance.GetValue<int>(MiscellaneousConfig.Exceed_Reinforce_Limit_Max_Level) && totalReinforceCount < PlayerPetService.TotalReinforceLimit;
        // Inactive states sit 3 after the active ones: active at stage 1 plays NONE_MAX, and
        // inactive at stage 2 plays NONE_MAX + 4.
        mBreakBtn.PlayEffectAnimation(GuiState.NONE_MAX + (breakActive ? 0 : 3) + stage - 1);

        int currentMaxLevel = InstanceService<PetService>.Instance.GetMaxLevelByStage(mType, stage);
        mLvText.Text = string.Format("Lv {0}/{1}", level, currentMaxLevel);

        // The next level's row gives the exp needed to reach it.
        reinforce_level.row levelRow = InstanceService<PetService>.Instance.GetReinforceLevelRow(mType, level + 1);
        int exp = mData.PlayerPetRow.GetReinforceExp(mType);
        // The bar is full with no next row or at the stage cap; otherwise exp 30 with need_exp 120
        // gives 0.25.
        float expPercent = levelRow == null || currentMaxLevel == level ? 1f : (float)exp / levelRow.need_exp;
        mExpBar.Percent = expPercent;
        mExpBar.PlayEffectAnimation(GuiState.NONE_MAX + (currentMaxLevel == level ? 0 : 1));
    }

	/// <summary>
	/// process reinforce pet response
	/// </summary>
    private void OnReinforcePetResponse(bool isError, PetData petData, ReinforceType type)
    {
        // Events for all types or for this row's type redraw it; rows with no assigned type ignore
        // them.
        if (mType != ReinforceType.all && (type == ReinforceType.all || type == mType))
        {
            UpdateReinforceInfo();
        }
    }

	/// <summary>
	/// process reset reinforce pet response
	/// </summary>
    private void OnResetReinforcePet(bool isError, PetData petData)
    {
        // The redraw uses mData, not the petData argument, which only serves as the null check.
        if (mType == ReinforceType.all || petData == null)
        {
            return;
        }
        UpdateReinforceInfo();
    }
}
