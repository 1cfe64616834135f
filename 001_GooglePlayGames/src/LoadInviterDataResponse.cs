using Cyterix;

///指定玩家已發出或接收的邀請資訊之回應 Response of the specified player's sent or received invitation information
public class LoadInviterDataResponse : CyterixMessageObject
{
    /// <summary>
    /// Reply listing invitation entries, with counts of pending and accepted invites.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOAD_INVITER_DATA);
    }
    /// <summary>
    /// error_code -1 is an error and 0 is success. The array is meaningful only at 0.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerFriendService);
    }

    //邀請資訊 basic info Invitation information basic info
    public PlayerFriendService.playerFriendBasicInfo[] inviter_basic_info;
    //接到 新的邀請函 以及 已發出的新的邀請函 總數量 Receives the new invitation letter and the total number of new invitation letters that have been sent
    public int total_inviter_count;
    //-1 = 錯誤, 0 = 回傳成功 -1 = error, 0 = return success
    public int error_code;
    //接受 的 好友邀請 總數量 Accepted friend invitation total number
    public int invite_success_count; 
}
