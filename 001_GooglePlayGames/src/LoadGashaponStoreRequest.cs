/*
 * Field-less request to load the gashapon store, tagged EVENT_LOAD_GASHAPON_STORE and routed to
 * PlayerGashaponService.
 */
using Cyterix;

public class LoadGashaponStoreRequest : CyterixMessageObject
{
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerGashaponService);
    }

    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOAD_GASHAPON_STORE);
    }
}
