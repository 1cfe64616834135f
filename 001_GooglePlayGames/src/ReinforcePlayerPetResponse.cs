using Cyterix;

///回復玩家強化卡牌 Restores player enhancement card
public class ReinforcePlayerPetResponse : CyterixMessageObject
{
    /// <summary>
    /// Reply with the resulting levels and exps. error_code is a string.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_REINFORCE_PLAYER_PET);
    }

    /// <summary>
    /// This mirrors ReinforcePlayerPetRequest's service and event.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerPetService);
    }

    //強化卡牌ID Enhanced card ID
    public int src_player_pet_id;
    //消耗卡牌ID Consumable card ID
    public int[] feed_player_pet_ids;
    /// <summary>
    /// The mode as sent in the request.
    /// </summary>
    public ReinforceType reinforce_type;
    //強化卡牌的Level Level of reinforcement card
    public int[] reinforce_levels;
    //強化卡牌的Exps Exps of enhanced cards
    public int[] reinforce_exps;
    //錯誤訊息 Error message
    public string error_code;
}
