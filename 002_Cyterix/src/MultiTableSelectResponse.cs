/*
 * Defines the MULTI_TABLE_SELECT message, which carries an array of table info and uses no
 * extension type.
 */
using Cyterix;

public class MultiTableSelectResponse : CyterixMessageObject
{
    public TableService.TableInfo[] table_info;
    protected override SFSXtType GetXtType()
    {
        return SFSXtType.None;
    }

    protected override MessageType GetMessageType()
    {
        return MessageType.MULTI_TABLE_SELECT;
    }
}
