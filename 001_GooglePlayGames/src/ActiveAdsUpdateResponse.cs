/*
 * Holds the active-ads reply: an error code, active_ads rows and a long update countdown that
 * starts at 0. It is tagged EVENT_ACTIVE_ADS_UPDATE for ActiveAdService.
 */
using Cyterix;
using UnityEngine;

public class ActiveAdsUpdateResponse :CyterixMessageObject
{
    
	//Response
    public int error_code;
    public active_ads.row[] active_ads_rows;
    public long update_countdown = 0;

	protected override Cyterix.MessageType GetMessageType ()
	{
		return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ACTIVE_ADS_UPDATE);
	}
	
	protected override SFSXtType GetXtType ()
	{
		return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.ActiveAdService);
	}
}
