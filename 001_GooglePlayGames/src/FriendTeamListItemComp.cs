/*
 * Shows one friend's team of six pets as a list row and opens pet details when a filled slot is
 * pressed. OnConstructor finds TeamMember1_Button to TeamMember6_Button, tags each with its
 * zero-based index in CustomValue and caches its PetIconComp. OnRefreshData takes a PlayerTeam,
 * keeps its pet array and player level, and sets each slot's state. OnTeamMemberMousePress uses
 * CustomValue to find the pressed slot's pet and passes it, with the player level, to
 * PlayerFriendService.
 */
using UnityEngine;
using Cyterix;

/// <summary>
/// 好友隊伍組件
/// </summary>
class FriendTeamListItemComp : CyterixComponent
{
    /// <summary>
    /// 隊伍資訊
    /// </summary>
    public struct PlayerTeam
    {
        /// <summary>
        /// 隊伍資訊
        /// </summary>
        public PetData[] TeamInfo;
        /// <summary>
        /// 玩家等級
        /// </summary>
        public int PlayerLevel;

        /// <summary>
        /// 隊伍資訊
        /// </summary>
        /// <param name="pet_datas"></param>
        /// <param name="player_level"></param>
        public PlayerTeam(PetData[] pet_datas, int player_level)
        {
            TeamInfo = pet_datas;
            PlayerLevel = player_level;
        }
    }

    /// <summary>
    /// 元件物件
    /// </summary>
    BaseUI mUI;
    /// <summary>
    /// 列表物件
    /// </summary>
    ListItem mListItem;
    /// <summary>
    /// 隊伍按鈕
    /// </summary>
    Button[] mTeamMemberButtonList;
    /// <summary>
    /// 隊伍寵物資訊
    /// </summary>
    PetData[] mTeamInfo;
    /// <summary>
    /// 寵物元件
    /// </summary>
    PetIconComp[] mIconComp;
    /// <summary>
    /// 玩家隊伍
    /// </summary>
    PlayerTeam mPlayerTeam;

    protected override void OnConstructor()
    {
        mUI = GetComponent<BaseUI>();
        mListItem = GetComponent<ListItem>();
        // There are six slots: indices 0 to 2 are leaders and 3 to 5 are teammates.
        int count = 6;
        mTeamMemberButtonList = new Button[count];
        // The array starts as all nulls, so presses before the first refresh do nothing.
        mTeamInfo = new PetData[count];
        mIconComp = new PetIconComp[count];
        for (int a = 0; a < count; a++)
        {
            // 隊長 1-3 隊友 4-6
            var member_button = (Button)mUI.GetChild("TeamMember" + (a + 1) + "_Button");
            // The index stored here lets the shared press handler map a button back to its entry
            // in mTeamInfo.
            member_button.CustomValue = a;
            mTeamMemberButtonList[a] = member_button;
            member_button.OnMousePress = OnTeamMemberMousePress;
            if (mIconComp[a] == null)
            {
                mIconComp[a] = member_button.GetChild("Grid").GetComponent<PetIconComp>();
            }
        }
        mListItem.OnRefreshData = OnRefreshData;
    }

    /// <summary>
    /// 刷新列表項目資訊
    /// </summary>
    /// <param name="userData"></param>
    void OnRefreshData(System.Object userData)
    {
        // A null refresh keeps the previous team and slot states.
        if (userData != null)
        {
            mPlayerTeam = (PlayerTeam)userData;
            mTeamInfo = mPlayerTeam.TeamInfo;
            // The loop follows the length of the given array, not the six slots. Slots beyond that
            // length keep their previous state.
            for (int a = 0; a < mTeamInfo.Length; a++)
            {
                PetData pet_data = mTeamInfo[a];
                if (pet_data != null)
                {
                    mTeamMemberButtonList[a].PlayEffectAnimation(GuiState.NormalState);
                    mIconComp[a].SetPetInfo(pet_data.PlayerPetRow);
                }
                else
                {
                    // An empty leader slot (index 0 to 2) shows Star0, while an empty teammate
                    // slot (3 to 5) shows Lock.
                    if (a < 3)
                        mTeamMemberButtonList[a].PlayEffectAnimation(GuiState.Star0);
                    else
                        mTeamMemberButtonList[a].PlayEffectAnimation(GuiState.Lock);
                }
            }
        }
    }

    /// <summary>
    /// 隊伍按鈕
    /// </summary>
    /// <param name="button"></param>
    void OnTeamMemberMousePress(Button button)
    {
        // Pressing an empty slot does nothing.
        if (mTeamInfo[button.CustomValue] != null)
        {
            InstanceService<PlayerFriendService>.Instance.OpenDetailInformationUI(mTeamInfo[button.CustomValue].PlayerPetRow, mPlayerTeam.PlayerLevel);
        }
    }
}
