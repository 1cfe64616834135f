/*
 * Gashapon store snapshot holding an error code, store and gashapon rows, an int reload countdown,
 * and normal and advanced free resource values. It also holds float times for the next normal
 * reset and the next normal and advanced restores, under EVENT_LOAD_GASHAPON_STORE.
 */
using Cyterix;

public class LoadGashaponStoreResponse : CyterixMessageObject
{
    public int error_code;
    public gashapon_store.row[] gashapon_store_rows;
    public gashapon.row[] gashapon_rows;
    public int reload_countdown = 0; // 下次刷新倒數
    public int normal_free_resource_value;
    public int advance_free_resource_value;
    public float next_normal_free_reset_time;
    public float next_normal_free_restore_time;
    public float next_advance_free_restore_time;

    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerGashaponService);
    }

    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOAD_GASHAPON_STORE);
    }
}
