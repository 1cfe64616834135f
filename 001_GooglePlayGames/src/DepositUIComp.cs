/*
 * Runs the deposit store page. OnInit fills the list box with every iap table row, shows the gem
 * count, and subscribes to MenuMainUIComp sub-page records, transaction results and player
 * resource updates. OnCompDestroy removes those handlers under the same null guards. A successful
 * transaction shows a message box whose callback refreshes the purchased row by id; a failed one
 * shows a warning box. The back button plays the hide animation and records the deposit sub-page
 * as closed, as does a BuyCoin sub-page record.
 */
using Cyterix;

public class DepositUIComp : CyterixComponent
{
    private BaseUI mBaseUI;
    private Button mBackButton;
    private Button mPrivilegeButton;
    private ListBox mDepositContentListBox;
    private BaseUI mResourceUI;
    private EditText mResourceText;

    protected override void OnInit()
    {
        mBaseUI = GetComponent<BaseUI>();
        mBackButton = (Button)mBaseUI.GetChild("Back_Button");
        mBackButton.OnMouseClick = OnBackButtonMouseClick;
        mPrivilegeButton = (Button)mBaseUI.GetChild("Privilege_Button");
        mPrivilegeButton.OnMouseClick = OnPrivilegeButtonMouseClick;
        mDepositContentListBox = (ListBox)mBaseUI.GetChild("Deposit_Listbox");

        // VIP and non-VIP players get opposite layout states.
        if (InstanceService<GameSettingComp>.Instance._IsVIP)
        {
            mBaseUI.PlayEffectAnimation(GuiState.DisabledFlashReverse);
        }
        else
        {
            mBaseUI.PlayEffectAnimation(GuiState.DisabledFlash);
        }

        mBaseUI.OnVisibleChange = OnVisibleChange;

        mResourceUI = mBaseUI.GetChild("StoreResource_Image");
        mResourceText = (EditText)mResourceUI.GetChild("PlayerStoreResource_Text");

        if (MenuMainUIComp.Instance)
        {
            MenuMainUIComp.Instance.OnRecordSubPage += OnRecordSubPage;
        }
        if (!InstanceService<TransactionService>.IsNull())
        {
            InstanceService<TransactionService>.Instance.OnShowTransactionInfo += OnShowTransactionInfo;
        }
        if (!(InstanceService<PlayerDataService>.IsNull()))
        {
            InstanceService<PlayerDataService>.Instance.OnPlayerResourceUpdate += OnPlayerResourceUpdate;
        }

        // Sets the gem count once now; OnPlayerResourceUpdate refreshes it after later changes.
        UpdateResourceCount();

        SetDepositData();
    }

    /// <summary>
    /// Each handler is removed under the same guard used when it was added in OnInit.
    /// </summary>
    protected override void OnCompDestroy()
    {
        if (MenuMainUIComp.Instance)
        {
            MenuMainUIComp.Instance.OnRecordSubPage -= OnRecordSubPage;
        }
        if (!InstanceService<TransactionService>.IsNull())
        {
            InstanceService<TransactionService>.Instance.OnShowTransactionInfo -= OnShowTransactionInfo;
        }
        if (!(InstanceService<PlayerDataService>.IsNull()))
        {
            InstanceService<PlayerDataService>.Instance.OnPlayerResourceUpdate -= OnPlayerResourceUpdate;
        }
    }

    private void OnVisibleChange(BaseUI ui, bool isVisible)
    {
        if (isVisible)
        {
            // Each time the page is shown, it returns to the first item and redraws all rows.
            mDepositContentListBox.CurrentItemIndex = 0;
            mDepositContentListBox.UpdateAllItem();
        }
    }

    private void SetDepositData()
    {
        TableService.Table table = InstanceService<TableService>.Instance.GetTable(typeof(iap));
        // Adds iap rows directly as item data, in the order GetAllTableRow returns them.
        foreach (iap.row _row in table.GetAllTableRow())
        {
            mDepositContentListBox.AddItem(_row);
        }
    }

    private void UpdateResourceCount()
    {
        InstanceService<ResourceService>.Instance.SetResourceCount(mResourceText, ResourceType.gem);
    }

    #region ButtonCall
    private void OnBackButtonMouseClick(Cyterix.Button button)
    {
        mBaseUI.PlayEffectAnimation(GuiState.AppearanceToDisappear);

        if (MenuMainUIComp.Instance != null)
        {
            MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.SubPageType.DepositUIVisible, false, false);
        }
    }
    private void OnPrivilegeButtonMouseClick(Cyterix.Button button)
    {
        CyterixDebug.Log(CyterixDebug.Type.GAME_LOGIC, CyterixDebug.Level.INFORMATION, "DepositUIComp => OnPrivilegeButtonMouseClick");
    }
    #endregion

    #region Transaction
    /// <summary>
    /// userData is expected to be the boxed item id given to GameMessageBox.Show in
    /// OnShowTransactionInfo; the matching iap row is redrawn.
    /// </summary>
    private void OnTransactionSuccess(object userData)
    {
        TableService.Table table = InstanceService<TableService>.Instance.GetTable(typeof(iap));
        int id = (int)userData;
        iap.row _row = (iap.row)table.Find(id);
        mDepositContentListBox.UpdateItem(_row);
    }
    #endregion

    private void OnShowTransactionInfo(TransactionVerifyResponse response, int errorCode)
    {
        if (response.result_type == TransactionResultType.success)
        {
            // response.item_id is passed as the last argument so that OnTransactionSuccess can
            // find which row to refresh.
            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.DepositSuccess), GameMessageBox.Type.ok, GameMessageBox.SkinType.none, OnTransactionSuccess, null, response.item_id);
        }
        else
        {
            InstanceService<GameMessageBox>.Instance.Show(NameConvention.GetMessageStr(TextConfig.DepositFail), GameMessageBox.Type.ok, GameMessageBox.SkinType.warning);
        }
    }

    /// <summary>
    /// When the BuyCoin sub-page is recorded, the deposit page is recorded as not visible. This
    /// call differs from the back button's only in its last argument.
    /// </summary>
    private void OnRecordSubPage(MenuMainUIComp.SubPageType subPage)
    {
        if (subPage.Equals(MenuMainUIComp.SubPageType.BuyCoinVisible))
        {
            MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.SubPageType.DepositUIVisible, false, true);
        }
    }

    private void OnPlayerResourceUpdate()
    {
        UpdateResourceCount();
    }
}
