using Cyterix;

///強化玩家卡牌 Reinforce player card
public class ReinforcePlayerPetRequest : CyterixMessageObject
{
    /// <summary>
    /// Strengthens src_player_pet_id by consuming the feed cards. reinforce_type selects the mode.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_REINFORCE_PLAYER_PET);
    }

    /// <summary>
    /// This uses the pet service; the reply echoes the same ids.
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
    /// The mode, which the reply echoes back.
    /// </summary>
    public ReinforceType reinforce_type;
}
