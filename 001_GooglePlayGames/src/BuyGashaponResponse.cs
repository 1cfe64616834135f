/*
 * Gashapon purchase reply that repeats the request's three identifying fields. It adds an error
 * code, the RewardInfo entries and the player_mission rows triggered, under EVENT_BUY_GASHAPON for
 * PlayerGashaponService.
 */
using Cyterix;

public class BuyGashaponResponse : CyterixMessageObject
{
    public int gashapon_idx;
    public int gashapon_store_id;
    public int free_gashapon_type;
    public int error_code;
    public RewardInfo[] reward_infos;
    public player_mission.row[] missionsTriggered;
	
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerGashaponService);
    }

    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BUY_GASHAPON);
    }
}
