/*
 * Drives the invite code entry dialog. One edit box takes the typing; each change is normalised by
 * PlayerFriendService and split by CommunityUIComp across three display boxes. InviteCodeService
 * opens the dialog through the OnOpenInputInviteCodeUI hook set in the constructor, supplying a
 * starting code and the OK callback. OK joins the three boxes and passes the result to that
 * callback. Both OK and Cancel raise the same Event_InputInviteCodeUI GUI event and play the same
 * animation.
 */
using System;

using Cyterix;

public class InputInviteCodeUIComp : CyterixComponent
{
    // =================================================
    // Delegate region
    // =================================================
    #region delegate

    public delegate void OnOkButtonClickFunPtr(string inviteCode);

    #endregion
    // =================================================
    // Fields
    // =================================================
    #region field

    private BaseUI mUI = null;
    private EditText mEditInviteCodeText = null;
    private EditText mInputText1 = null;
    private EditText mInputText2 = null;
    private EditText mInputText3 = null;

    /// <summary>
    /// Community page for which the dialog was last reset. Reopening on that same page keeps the
    /// typed code, so input is cleared only when the page changes.
    /// </summary>
    private CommunityUIComp.CommunityPageType mInputInviteCodeInCurrentPage =
                                    CommunityUIComp.CommunityPageType.none;

    /// <summary>
    /// Callback supplied by each OpenInputInviteCodeUI call and replaced on every open.
    /// </summary>
    public InputInviteCodeUIComp.OnOkButtonClickFunPtr mOnOkButtonClickCallBack = null;
    #endregion

    // =================================================
    // Method region
    // =================================================
    #region method

    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        Button button = (Button)mUI.GetChild("FriendItemBg_Panel/OKButton");
        button.OnMouseClick = OnOKButtonClick;
        button = (Button)mUI.GetChild("FriendItemBg_Panel/CancelButton");
        button.OnMouseClick = OnCancelButtonClick;

        mEditInviteCodeText = (EditText)mUI.GetChild("FriendItemBg_Panel/EditInviteCodeText");
        mInputText1 = (EditText)mUI.GetChild("FriendItemBg_Panel/InviteCode1_Image/InviteCodeText");
        mInputText2 = (EditText)mUI.GetChild("FriendItemBg_Panel/InviteCode2_Image/InviteCodeText");
        mInputText3 = (EditText)mUI.GetChild("FriendItemBg_Panel/InviteCode3_Image/InviteCodeText");

        mEditInviteCodeText.OnEditTextChange = OnEditTextChange;
        // The code is redistributed when the edit box's active state changes, as well as on each
        // text change.
        mEditInviteCodeText.OnActiveChange = OnInputText1ActiveChange;

        // Plain assignment, not +=, so only the most recently constructed dialog receives open
        // requests.
        InstanceService<InviteCodeService>.Instance.OnOpenInputInviteCodeUI = OpenInputInviteCodeUI;
    }

    private void OnOKButtonClick(Button button)
    {
        // The code is rebuilt from the three display boxes. For example, "12", "34" and "56" give
        // "123456".
        string inviteCode = mInputText1.Text + mInputText2.Text + mInputText3.Text;
        if (mOnOkButtonClickCallBack != null)
        {
            // Nothing is sent when no callback has been set.
            mOnOkButtonClickCallBack(inviteCode);
        }
        InstanceService<GuiService>.Instance.TriggerGuiEvent(
            "Event_InputInviteCodeUI",
            2,
            true);
        mUI.PlayEffectAnimation(GuiState.VIP_FRAME_NOT_VIP);
    }

    private void OnCancelButtonClick(Button button)
    {
        // Cancel clears the typed code; OK leaves it in place.
        mEditInviteCodeText.Text = string.Empty;
        InstanceService<GuiService>.Instance.TriggerGuiEvent(
            "Event_InputInviteCodeUI",
            2,
            true);
        mUI.PlayEffectAnimation(GuiState.VIP_FRAME_NOT_VIP);
    }

    private void OnEditTextChange(EditText text)
    {
        // The service's result replaces the typed text before it is split into the three boxes.
        text.Text = InstanceService<PlayerFriendService>.Instance.DecideAndProcessStringByNumber(text.Text);
        CommunityUIComp.Instance.SetInviteCodeToEditText(mEditInviteCodeText.Text, mInputText1, mInputText2, mInputText3);
    }

    private void OnInputText1ActiveChange(bool active)
    {
        CommunityUIComp.Instance.SetInviteCodeToEditText(mEditInviteCodeText.Text, mInputText1, mInputText2, mInputText3);
    }

    #region InviteCodeService callback method

    private void OpenInputInviteCodeUI(string inviteCode, OnOkButtonClickFunPtr OnButtonClick)
    {
        // 圖片切換，被邀請的會有紅色邊框
        // 清除上一次輸入的數字，只能夠輸入一次被邀請
        if (CommunityUIComp.Instance.CurrentType == CommunityUIComp.CommunityPageType.search &&
            CommunityUIComp.Instance.CurrentType != mInputInviteCodeInCurrentPage)
        {
            mEditInviteCodeText.Text = string.Empty;
            mInputInviteCodeInCurrentPage = CommunityUIComp.Instance.CurrentType;
            mUI.PlayEffectAnimation(GuiState.INPUT_CODE_INVITED);
        }
        else if (CommunityUIComp.Instance.CurrentType == CommunityUIComp.CommunityPageType.inviter_reward &&
                 CommunityUIComp.Instance.CurrentType != mInputInviteCodeInCurrentPage)
        {
            mEditInviteCodeText.Text = string.Empty;
            mInputInviteCodeInCurrentPage = CommunityUIComp.Instance.CurrentType;
            mUI.PlayEffectAnimation(GuiState.INPUT_CODE_INVITER);
        }

        // The callback and the shown code are set on every open, even when the reset above is
        // skipped.
        mOnOkButtonClickCallBack = OnButtonClick;

        // The passed code fills the three boxes without being written into the edit box.
        CommunityUIComp.Instance.SetInviteCodeToEditText(inviteCode, mInputText1, mInputText2, mInputText3);
    }

    #endregion
    #endregion
}
