/*
 * Manages six team-slot buttons named TeamMember1_Button to TeamMember6_Button. Construction
 * caches each button that exists along with its pet icon component, stores its 1-based slot number
 * in CustomValue, and routes press, release and exit to the public delegates. The RefreshData
 * overloads fill the slots from a team id (through PlayerPetService) or from an array, store each
 * PetData in the button's UserData and pick an animation state per slot.
 */
using UnityEngine;
using Cyterix;

public class TeamMemberComp : CyterixComponent
{
    BaseUI mUi = null;
    Button[] mTeamMemberButtons = null;
    PetIconComp[] mIconComps = null;
    public Button.OnButtonEventFunPtr OnTeamMemberPress = null;
    public Button.OnButtonEventFunPtr OnTeamMemberRelease = null;
    public Button.OnButtonEventFunPtr OnTeamMemberExit = null;

    protected override void OnConstructor()
    {
        mUi = GetComponent<BaseUI>();

        const int MAX_TEAM_MEMBER = 6;
        mTeamMemberButtons = new Button[MAX_TEAM_MEMBER];
        mIconComps = new PetIconComp[MAX_TEAM_MEMBER];
        for (int i = 0; i < MAX_TEAM_MEMBER; ++i)
        {
            int team_index = i + 1;
            Button button = mUi.GetChild("TeamMember" + team_index + "_Button") as Button;
            // A missing button leaves a null entry, which RefreshData(int, PetData) later skips.
            if (button == null)
            {
                continue;
            }
            // Assignment replaces any handlers already on the button.
            button.OnMousePress = OnMousePress;
            button.OnMouseRelease = OnMouseRelease;
            button.OnMouseExit = OnMouseExit;
            
            button.CustomValue = team_index;
            mTeamMemberButtons[i] = button;
            mIconComps[i] = button.GetComponentInChildren<PetIconComp>();
        }
    }

    /// <summary>
    /// Each forwarder checks its delegate first, so events with no subscriber are ignored.
    /// </summary>
    void OnMousePress(Button button)
    {
        if (OnTeamMemberPress != null)
        {
            OnTeamMemberPress(button);
        }
    }

    void OnMouseRelease(Button button)
    {
        if (OnTeamMemberRelease != null)
        {
            OnTeamMemberRelease(button);
        }
    }

    void OnMouseExit(Button button)
    {
        if (OnTeamMemberExit != null)
        {
            OnTeamMemberExit(button);
        }
    }

    /// <summary>
    /// For an empty slot, indexes 3-5 (slots 4-6) play OPEN and the first three play OFF. A filled
    /// slot plays ON and passes the pet row to its icon with 0 as the second argument.
    /// </summary>
    void RefreshData(int index, PetData petData)
    {
        Button button = mTeamMemberButtons[index];
        if(button == null)
        {
            return;
        }

        button.UserData = petData;

        if (petData == null)
        {
            if(index >= 3)
            {
                button.PlayEffectAnimation(GuiState.OPEN);
            }
            else
            {
                button.PlayEffectAnimation(GuiState.OFF);
            }
        }
        else
        {
            button.PlayEffectAnimation(GuiState.ON);

            PetIconComp iconComp = mIconComps[index];
            if(iconComp != null)
            {
                iconComp.SetPetInfo(petData.PlayerPetRow, 0);
            }
        }
    }

    public void RefreshData(int team_id)
    {
        var team_members = InstanceService<PlayerPetService>.Instance.GetPlayerTeam(team_id);
        const int MAX_TEAM_MEMBER = 6;
        for (int i = 0; i < MAX_TEAM_MEMBER; ++i)
        {
            PetData pet_data;
            // The team dictionary is keyed by slot number 1-6; a null team or a missing key
            // empties that slot.
            if(team_members != null && team_members.TryGetValue(i + 1, out pet_data))
            {
                RefreshData(i, pet_data);
            }
            else
            {
                RefreshData(i, null);
            }
        }
    }

    public void RefreshData(PetData[] pets)
    {
        // A null array empties all six slots. Otherwise there is one slot per element, so the
        // array must have at most six entries, the size of mTeamMemberButtons.
        var length = pets == null ? 6 : pets.Length;
        for(int i = 0; i < length; ++i)
        {
            var pet = pets == null ? null : pets[i];
            RefreshData(i, pet);
        }
    }
}
