/*
 * Lets the player step through team ids 1 to 6 with minus and plus buttons, wrapping at both ends.
 * Every change refreshes TeamMemberComp and the title text, then raises OnChangeTeam with the new
 * id. Pressing a member button shows a tip for that pet near the button, and releasing or leaving
 * it hides the tip.
 */
using UnityEngine;
using Cyterix;

public class PlayerTeamListUIComp : CyterixComponent
{
    public delegate void OnChangeTeamFunPtr(int team_id);
    public event OnChangeTeamFunPtr OnChangeTeam;

    private BaseUI mUI;
    private TeamMemberComp mTeamMemberComp;
    private EditText mTeamTitleText;
    /// <summary>
    /// Starts at team 1; the button handlers keep it within 1 to 6.
    /// </summary>
    private int mCurrentTeamId = 1;

    public int CurrentTeamId
    {
        get{ return mCurrentTeamId; }
    }

    private TipUIComp mTipUIcomp;

    protected override void OnConstructor()
    {
        this.mUI = this.GetComponent<BaseUI>();
        this.mTeamMemberComp = this.GetComponent<TeamMemberComp>();
        this.mTeamMemberComp.OnTeamMemberPress = this.OnTeamMemberPress;
        this.mTeamMemberComp.OnTeamMemberRelease = this.OnTeamMemberRelease;
        // Exit is treated like release, so the tip also hides when the pointer leaves the member
        // button.
        this.mTeamMemberComp.OnTeamMemberExit = this.OnTeamMemberRelease;

        Cyterix.Button minusBtn = (Cyterix.Button)this.mUI.GetChild("Minus_Button");
        minusBtn.OnMouseClick = this.OnMinusButtonClick;

        Cyterix.Button plusBtn = (Cyterix.Button)this.mUI.GetChild("Plus_Button");
        plusBtn.OnMouseClick = this.OnPlusButtonClick;
        this.mTeamTitleText = (Cyterix.EditText)this.mUI.GetChild("TeamBg_Image/TeamText");

        this.mTipUIcomp = this.mUI.GetComponentInChildren<TipUIComp>();
    }

    protected override void OnInit()
    {
        this.RefreshData(this.mCurrentTeamId);
    }

    void OnMinusButtonClick(Cyterix.Button button)
    {
        this.mCurrentTeamId--;
        // For example, at team 1 a minus click gives 0, which wraps to 6.
        if (this.mCurrentTeamId == 0)
        {
            this.mCurrentTeamId = 6;
        }
        this.RefreshData(this.mCurrentTeamId);
    }

    void OnPlusButtonClick(Cyterix.Button button)
    {
        this.mCurrentTeamId++;
        // At team 6 a plus click gives 7, which wraps to 1.
        if (this.mCurrentTeamId > 6)
        {
            this.mCurrentTeamId = 1;
        }
        this.RefreshData(this.mCurrentTeamId);
    }

    void RefreshData(int team_id)
    {
        this.mTeamMemberComp.RefreshData(team_id);
        this.mTeamTitleText.Text = NameConvention.GetMessageStr(TextConfig.TeamNum, false, team_id);
        // The event is null when there are no subscribers, so it is raised only after this check.
        if(this.OnChangeTeam != null)
        {
            this.OnChangeTeam(team_id);
        }
    }

    void OnTeamMemberPress(Cyterix.Button button)
    {
        // Member buttons without UserData, or a panel with no TipUIComp, show no tip.
        if (mTipUIcomp == null || button == null || button.UserData == null)
        {
            return;
        }
        var pet = (PetData)button.UserData;
        // Subtracting the panel's RealPos from the button's gives a tip position relative to this
        // panel.
        mTipUIcomp.SetTip(button.RealPos - mUI.RealPos, pet.PetRow);
    }

    void OnTeamMemberRelease(Cyterix.Button button)
    {
        if (mTipUIcomp != null)
        {
            mTipUIcomp.IsVisible = false;
        }
    }
}
