/*
 * Buys from a gashapon identified by index, store id and free-gashapon type. It is sent as
 * EVENT_BUY_GASHAPON to PlayerGashaponService.
 */
using Cyterix;

public class BuyGashaponRequest : CyterixMessageObject
{
    public int gashapon_idx;
    public int gashapon_store_id;
    public int free_gashapon_type;
    
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerGashaponService);
    }

    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_BUY_GASHAPON);
    }
}
