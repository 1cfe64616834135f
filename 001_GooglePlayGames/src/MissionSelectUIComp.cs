/*
 * Lists the player's open missions for the selected place or event area and opens a mission's
 * content page when one is picked. OnConstructor wires the list box, visibility, animation, menu
 * sub-page and mission-complete callbacks, and OnCompDestroy unhooks the external ones. Each time
 * the UI becomes visible the list is rebuilt, unless the place, the mission count and the
 * completion flag all show nothing has changed. Picking an item stores its id, and StageService
 * receives it once the menu records the content sub-page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyterix;

class MissionSelectUIComp : CyterixComponent
{
    /// <summary>
    /// Sorts by mission_type ascending, then by id descending within a type; for example, with both
    /// rows of type 1, id 7 sorts before id 5.
    /// </summary>
    public class MissionComparer : Singleton<MissionComparer>, IComparer
    {
        public int Compare(object x, object y)
        {
            player_mission.row a = x as player_mission.row;
            player_mission.row b = y as player_mission.row;

            if (a != null && b != null)
            {
                mission.row mission_row1 = a.MissionRow;
                mission.row mission_row2 = b.MissionRow;

                if (mission_row1.mission_type == mission_row2.mission_type)
                {
                    return -mission_row1.id.CompareTo(mission_row2.id);
                }
                else
                {
                    return mission_row1.mission_type.CompareTo(mission_row2.mission_type);
                }             
            }
            // If either object is not a player_mission.row, the two are treated as equal.
            return 0;
        }
    }
    /// <summary>
    /// Set in OnConstructor and cleared in OnCompDestroy, so GetInstance returns null outside that
    /// span.
    /// </summary>
    private static MissionSelectUIComp mInstance;
    private BaseUI mUI;
    private Panel mMissionSelect_Panel;
    private ListBox mMissionList_Listbox;

    /// <summary>
    /// mPlaceId and mMissionCountRecord hold the place and mission count from the last rebuild, for
    /// the skip check in RefreshMissionsOnVisibleChange.
    /// </summary>
    private int mPlaceId = 0;

    private int mMissionCountRecord = 0;

    /// <summary>
    /// A pending mission id for the content page; 0 means none is pending.
    /// </summary>
    private int mRefreshMissionContendId = 0;
    private bool mGetPlayerCompleteMission = false;

    public MissionSelectUIComp()
        : base()
    {

    }

    public static MissionSelectUIComp GetInstance()
    {
        return mInstance;
    }


    protected override void OnConstructor()
    {
        mInstance = this;
        mUI = GetComponent<BaseUI>();
        mMissionSelect_Panel = (Panel)mUI.GetChild("MissionSelect_Panel");
        mMissionList_Listbox = mMissionSelect_Panel.GetChild("MissionList_Listbox").GetComponent<ListBox>();

        mMissionList_Listbox.SortComparer = Singleton<MissionComparer>.Instance;
        mMissionList_Listbox.OnItemExecute = OnItemExecute;

        mUI.OnVisibleChange = OnVisibleChange;
        mUI.OnPlayAnimationFinish = OnPlayAnimationFinish;

        MenuMainUIComp.Instance.OnRecordSubPage += OnRecordSubPage;
        MenuMainUIComp.Instance.OnDeRecordSubPage += OnDeRecordSubPage;

        InstanceService<StageService>.Instance.OnPlayerMissionsComplete += OnPlayerMissionComplete;
    }

    protected override void OnCompDestroy()
    {
        mInstance = null;

        // Unsubscribes only while the menu instance is still present.
        if (MenuMainUIComp.Instance)
        {
            MenuMainUIComp.Instance.OnDeRecordSubPage -= OnDeRecordSubPage;
            MenuMainUIComp.Instance.OnRecordSubPage -= OnRecordSubPage;
        }

        if (!InstanceService<StageService>.IsNull())
        {
            InstanceService<StageService>.Instance.OnPlayerMissionsComplete -= OnPlayerMissionComplete;
        }
    }

    private void OnVisibleChange(BaseUI ui, bool isVisible)
    {
        if (isVisible)
        {
            RefreshMissionsOnVisibleChange();
        }
    }

    private void OnPlayAnimationFinish(GuiState state)
    {
        if (state == GuiState.Open)
        {
            InstanceService<GameMessageBox>.Instance.Hide(GameMessage.Waiting);
        }
    }

    private void RefreshMissionsOnVisibleChange()
    {
        CyterixSTL.Dictionary<int, player_mission.row> mission_dict = null;
        int place_id = InstanceService<StageService>.Instance.SelectedPlaceId;
        // A place id of -2 selects the event missions of the selected area instead of a place's
        // missions.
        if (place_id == -2)
        {
            AdventureUIComp.Instance.SetTitleText(NameConvention.GetMessageStr(TextConfig.EventMission));
            mission_dict = InstanceService<StageService>.Instance.GetEventMissions(InstanceService<StageService>.Instance.SelectedAreaId);
        }
        else
        {
            place.row place_row = InstanceService<StageService>.Instance.GetPlaceRow();
            AdventureUIComp.Instance.SetTitleText(place_row != null ? Singleton<TextService>.Instance.GetText(place_row.text_id) : string.Empty);
            mission_dict = InstanceService<StageService>.Instance.MissionDictionary[place_id];
        }

        int mission_count = mission_dict != null ? mission_dict.Count : 0;

        // Skips the rebuild when nothing has changed, for example the same place with 4 missions
        // both times and no completion event since then.
        if (!mGetPlayerCompleteMission && mPlaceId == place_id && mMissionCountRecord == mission_count) return;

        mPlaceId = place_id;

        mMissionCountRecord = mission_count;

        OnRefreshPlayerMissions(mission_dict);
    }

    private void OnRefreshPlayerMissions(CyterixSTL.Dictionary<int, player_mission.row> missionList)
    {
        mMissionList_Listbox.CleanItem();

        if (missionList != null)
        {
            foreach (int id in missionList.Keys)
            {
                player_mission.row player_mission_row1 = missionList[id];
                // Only rows with state 0 are listed.
                if (player_mission_row1.state == 0)
                {
                    mMissionList_Listbox.AddItem(missionList[id]);
                }
            }
        }

        mMissionList_Listbox.Sort();
        mMissionList_Listbox.UpdateAllItem();
        // Clears the flag so later visibility changes use the cached skip check again.
        mGetPlayerCompleteMission = false;
    }
    private void OnItemExecute(ListItem item, object userData)
    {
        // userData must be a boxed int mission id, or the cast throws.
        int id = (int)userData;
        player_mission.row player_mission_row = InstanceService<StageService>.Instance.GetMissionById(id);
        // The mission no longer exists, so an expired message is shown and this page closes when
        // OK is pressed.
        if (player_mission_row == null)
        {
            InstanceService<GameMessageBox>.Instance.Show(
                    NameConvention.GetMessageStr(TextConfig.MissionExpired),
                    GameMessageBox.Type.ok, GameMessageBox.SkinType.warning,
                    (object BoxClick) =>
                    {
                        this.Close();
                    },
                    null);
            return;
        }
        
        InstanceService<StageService>.Instance.CurrentPlayerMission = player_mission_row;

        // Kept until OnRecordSubPage sees the content sub-page being recorded.
        mRefreshMissionContendId = id;
        MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.SubPageType.MissionContentUIVisible, true);
    }

    public void Close()
    {
        // Marks the current sub-page hidden before playing the close animation.
        MenuMainUIComp.Instance.RecordSubPageVisible(MenuMainUIComp.Instance.CurrentSubPage, false);
        mUI.PlayEffectAnimation(GuiState.Close);
    }

    private void OnDeRecordSubPage(MenuMainUIComp.SubPageType subPage)
    {
        if (subPage.Equals( MenuMainUIComp.SubPageType.MissionSelectUIVisible))
        {
            // Showing the UI again raises OnVisibleChange, which runs the refresh check.
            mUI.IsVisible = true;
        }
    }

    private void OnRecordSubPage(MenuMainUIComp.SubPageType subPage)
    {
        if (subPage == MenuMainUIComp.SubPageType.MissionContentUIVisible && mRefreshMissionContendId > 0)
        {
            InstanceService<StageService>.Instance.OnRefreshMissionContent(mRefreshMissionContendId);
            // Reset so the same id is sent only once.
            mRefreshMissionContendId = 0;
        }
    }

    private void OnPlayerMissionComplete(player_mission.row row, bool is_show_battle_clearing_ui, bool is_raids)
    {
        // Only sets the flag; the list is rebuilt the next time this UI becomes visible.
        mGetPlayerCompleteMission = true;
    }
}
