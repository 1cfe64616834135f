using Cyterix;
//全部封之郵件獎勵回應（取得郵件獎勵） Total mail reward response (get mail reward)
public class GetAllPlayerLetterRewardResponse : CyterixMessageObject
{
    /// <summary>
    /// Bulk claim result, with the refreshed letters and the new total.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_ALL_PLAYER_LETTER_REWARD);
    }
    /// <summary>
    /// missionsTriggered may be null when no mission was started.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerLetterService);
    }

    //指名要領取哪一些郵件名 Nominate which mail names to receive
    public string letter_ids;
    /// <summary>
    /// The result code for the bulk claim.
    /// </summary>
    public int error_code;
    //讀取到的資料 loaded letters
    public player_letter.row[] player_letter_rows;
    /// <summary>
    /// The letter total after the claim.
    /// </summary>
    public int total_letter_count;
    //任務信件會觸發新任務，假如沒有觸發會回復null Mission letters will trigger new missions, if not triggered will return null
    public player_mission.row[] missionsTriggered;
    //獎勵資訊 reward infos
    public RewardInfo[] reward_infos;
}
