/*
 * Asks DailyRewardService for the daily reward of account_id, under EVENT_GET_DAILY_REWARD.
 */
using Cyterix;

public class GetDailyRewardRequest : CyterixMessageObject
{
    public int account_id;

    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_DAILY_REWARD);
    }

    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.DailyRewardService);
    }
}
