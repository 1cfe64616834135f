using Cyterix;

///得到指定郵件之獎勵回應（取得郵件獎勵） Respond to the specified mail reward (get mail reward)
public class GetPlayerLetterRewardResponse : CyterixMessageObject
{
    /// <summary>
    /// Reply to claiming one letter's reward. missionsTriggered is null when no mission starts, so
    /// check it before use.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_PLAYER_LETTER_REWARD);
    }

    /// <summary>
    /// This mirrors the request's letter service.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerLetterService);
    }

    //指名要領取哪一封郵件獎勵 Nominates which mail reward to receive
    public int letter_id;
    /// <summary>
    /// The result code for the claim.
    /// </summary>
    public int error_code;
    //獎勵資訊 reward info
    public RewardInfo reward_info;
    //任務信件會觸發新任務，假如沒有觸發會回復null Mission letters will trigger new missions, if not triggered will return null
    public player_mission.row[] missionsTriggered;
}
