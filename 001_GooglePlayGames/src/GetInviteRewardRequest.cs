using Cyterix;

///送出「取得邀請獎勵」的請求 Submit a request for "Receive Invitation Rewards"
public class GetInviteRewardRequest : CyterixMessageObject
{
    /// <summary>
    /// Claims one invitation reward by its id.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_INVITE_REWARD);
    }
    /// <summary>
    /// This uses the invite code service; the reply echoes invite_reward_id.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.InviteCodeService);
    }

    //邀請成功獎勵的id編號 ID number of reward for successful invitation
    public int invite_reward_id;

}
