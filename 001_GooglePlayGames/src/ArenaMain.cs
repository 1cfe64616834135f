/*
 * Runs the arena scene as a layout service. It registers ArenaDataService before init, then loads
 * the ArenaUI layout, listens for friend detail info and starts the arena music. Each frame it
 * waits for the arena data to be ready, opens the first UI and closes the loading screen. The
 * friend handler is removed on destroy.
 */
using UnityEngine;
using Cyterix;

[AddComponentMenu("Main/ArenaMain")]
class ArenaMain : CyterixService
{
    protected override void OnConstructor()
    {
        SetServiceType(ServiceType.Layout);
    }

    /// <summary>
    /// 初始化前
    /// </summary>
    protected override void OnPreInit()
    {
        Register(typeof(ArenaDataService));
    }

    /// <summary>
    /// 初始
    /// </summary>
    protected override void OnInit()
    {
        Cyterix.InstanceService<LayoutService>.Instance.LoadLayout("ArenaUI");

        Cyterix.InstanceService<PlayerFriendService>.Instance.OnReceiveFriendDetailInfoEnd += OnOpenFriendInfoUI;
        Cyterix.InstanceService<GameAudioService>.Instance.PlayerBackGroundMusic(AudioMusicType.Arena,0);
    }

    protected override void OnCompDestroy()
    {
        // Skips unsubscribing when the friend service no longer exists.
        if (!Cyterix.InstanceService<PlayerFriendService>.IsNull())
        {
            Cyterix.InstanceService<PlayerFriendService>.Instance.OnReceiveFriendDetailInfoEnd -= OnOpenFriendInfoUI;
        }
        
    }
    /// <summary>
    /// Latched true on the first ready frame so the UI events and the loading close run only once.
    /// </summary>
    bool mIsCloseLoading = false;
    protected override void OnUpdate(float dt)
    {
        if (!mIsCloseLoading && Cyterix.InstanceService<ArenaDataService>.Instance.IsReady)
        {
            // A pending battle message is shown before the usual head and main UIs, which open
            // only when there is none.
            if (Cyterix.InstanceService<ArenaDataService>.Instance.HasBattleMessage)
            {
                Cyterix.InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_BattleMessageUI", 1,true);
            }

            // 其他
            else
            {
                Cyterix.InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_HeadUI", 1,true);
                Cyterix.InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_MainUI", 1,true);

            }
            // Loading closes only after the arena data is ready and the first UI event has been
            // triggered.
            Cyterix.InstanceService<LoadingService>.Instance.Close();
            mIsCloseLoading = true;
        }
    }


    /// <summary>
    /// Subscribed in OnInit, so each friend detail info received opens the friend info UI and
    /// passes it the received data.
    /// </summary>
    public void OnOpenFriendInfoUI(PlayerFriendService.playerFriendBasicInfo basicInfo)
    {
        Cyterix.InstanceService<GuiService>.Instance.TriggerGuiEvent("Event_FriendInfoUI", 1,true);
        Cyterix.InstanceService<PlayerFriendService>.Instance.SetPlayerDetailInfo(basicInfo);
    }
}
