/*
 * Field-less request for battle result rewards, tagged EVENT_LOAD_BATTLE_RESULT_REWARD, with its
 * SFSXtType from RewardService.
 */
using Cyterix;

public class LoadBattleResultRewardRequest: CyterixMessageObject
{

    protected override MessageType GetMessageType()
    {
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOAD_BATTLE_RESULT_REWARD);	
    }

    protected override SFSXtType GetXtType()
    {
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.RewardService);		
    }
}
