/*
 * Carries no fields; its overrides tag the message as EVENT_ACTIVE_ADS_UPDATE for ActiveAdService
 * through CyterixConvert.ConvertCustomEnum.
 */
using Cyterix;

public class ActiveAdsUpdateRequest :CyterixMessageObject
{
    

	protected override Cyterix.MessageType GetMessageType ()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ACTIVE_ADS_UPDATE);
	}
	
	protected override SFSXtType GetXtType ()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.ActiveAdService);

	}
}
