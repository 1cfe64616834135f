/*
 * Draws one list row that holds a six-slot team and passes slot touches back to the owning list.
 * The constructor finds each slot's button and its icon component. The list then pushes a team
 * dictionary through OnRefreshData, which sets each slot's look. A press on a slot forwards that
 * button to the list, and a release or exit forwards null, so the list can track whether a slot is
 * held down.
 */
using CyterixSTL;
using Cyterix;


class ApTeamListItemComp : CyterixComponent
{
    Cyterix.BaseUI mUI;
    ListItem mListItem;

    Button[] mTeamMemberButtonList;
    Dictionary<int, PetData> mTeamInfo;
    PetIconComp[] mIconComp;

    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        mListItem = GetComponent<ListItem>();

        // 初始化
        int memberCount = 6;
        mTeamMemberButtonList = new Button[memberCount];
        mIconComp = new PetIconComp[memberCount];
        for (int teamMemberIndex = 0; teamMemberIndex < memberCount; teamMemberIndex++)
        {
            Button teamMemberButton = (Button)mUI.GetChild("TeamMember" + (teamMemberIndex + 1) + "_Button");
            // CustomValue is one-based (1..6), the same as the button name and the team dictionary
            // keys read in OnRefreshData.
            teamMemberButton.CustomValue = teamMemberIndex + 1;

            mTeamMemberButtonList[teamMemberIndex] = teamMemberButton;
            teamMemberButton.OnMousePress = OnTeamMemberButtonPress;
            teamMemberButton.OnMouseRelease = OnTeamMemberButtonReleaseOrExit;
            teamMemberButton.OnMouseExit = OnTeamMemberButtonReleaseOrExit;
            if (mIconComp[teamMemberIndex] == null)
            {
                mIconComp[teamMemberIndex] = teamMemberButton.GetChild("Grid").GetComponent<PetIconComp>();
            }
        }
        mListItem.OnRefreshData = OnRefreshData;
    }

    private void OnRefreshData(object userData)
    {
        if (userData != null)
        {
            Dictionary<int, PetData> teamInfo = (Dictionary<int, PetData>)userData;
            // Keys are read as i + 1, so the dictionary must hold every key from 1 through Count,
            // and Count must be at most six, the length of both arrays.
            for (int i = 0; i < teamInfo.Count; i++)
            {
                PetData petData = teamInfo[i + 1];
                if (petData != null)
                {
                    mTeamMemberButtonList[i].PlayEffectAnimation(GuiState.TeamMemberButton_unlock);
                    mIconComp[i].SetPetInfo(petData.PlayerPetRow, 0);
                }
                else
                {
                    // Empty slots from index 3 (the fourth) on show as locked, and the first three
                    // show as empty. For example, a null at key 5 plays the lock state and a null
                    // at key 2 plays the empty state.
                    if (i >= 3)
                        mTeamMemberButtonList[i].PlayEffectAnimation(GuiState.TeamMemberButton_lock);
                    else
                        mTeamMemberButtonList[i].PlayEffectAnimation(GuiState.TeamMemberButton_empty);
                }
            }
        }
    }

    private void OnTeamMemberButtonPress(Button button)
    {
        mListItem.OnItemExecute(mListItem, button);
    }

    private void OnTeamMemberButtonReleaseOrExit(Button button)
    {
        mListItem.OnItemExecute(mListItem, null);
    }
}
