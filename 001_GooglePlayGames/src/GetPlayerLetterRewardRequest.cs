using Cyterix;

///取得指定郵件之獎勵 Get rewards for specified mail
public class GetPlayerLetterRewardRequest : CyterixMessageObject
{
    /// <summary>
    /// Claims the reward of a single letter.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_PLAYER_LETTER_REWARD);
    }
    /// <summary>
    /// The reply carries reward_info and any missions the letter triggered.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerLetterService);
    }

    //指名要領取哪一封郵件獎勵 Nominates which mail reward to receive
    public int letter_id;
    //任務信件會觸發新任務，假如沒有觸發會回復null Mission letters will trigger new missions, if not triggered will return null
    public player_mission.row[] missionsTriggered;
}
