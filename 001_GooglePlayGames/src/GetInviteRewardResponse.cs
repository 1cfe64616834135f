using Cyterix;

///送出「取得邀請獎勵」的請求+Response Submit a request for "Receive Invitation Rewards"+Response
public class GetInviteRewardResponse : CyterixMessageObject
{
    /// <summary>
    /// Reply to GetInviteRewardRequest. error_code is a string, with -1 to -3 listed. type, value
    /// and value_count describe the reward granted.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_INVITE_REWARD);
    }
    /// <summary>
    /// This mirrors the request's service.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.InviteCodeService);
    }

    //「邀請成功獎勵」的id編號 "Invitation Success Reward" id number
    public int invite_reward_id;
    //-1 = 代表 查無 「邀請成功獎勵」的id編號，-2 = 代表 不存在該玩家裡， -3 = 代表 不存在於獎勵清單 -1 = there is no ID number of "Invite Success Reward", -2 = represents that the player does not exist, -3 = represents that it does not exist in the reward list
    public string error_code;
    //成功拿到此獎項的類型 Successfully got this type of award
    public ItemType type;
    /// <summary>
    /// Set together with type and value_count.
    /// </summary>
    public int value;
    //可以拿到此獎項的數量
    public int value_count;
}
