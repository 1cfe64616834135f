/*
 * Daily reward reply holding one RewardInfo and an error_code initialised to -1. It is tagged
 * EVENT_GET_DAILY_REWARD for DailyRewardService.
 */
using Cyterix;

public class GetDailyRewardResponse : CyterixMessageObject
{
    public RewardInfo reward_info;
    public int error_code = -1; // 0 為成功

    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_DAILY_REWARD);
    }

    protected override SFSXtType GetXtType()
    {
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.DailyRewardService);
    }
}
