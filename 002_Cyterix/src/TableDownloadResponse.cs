using Cyterix;

/// <summary>
/// One packet of a table download: a big table comes in package_count packets, which the table
/// service joins before it hands the rows over by load_type.
/// </summary>
public class TableDownloadResponse : CyterixMessageObject
{
    public TableService.TableInfo table_info;
    public int package_count = 1;
    public MessageType load_type = MessageType.TABLE_LOAD;

    protected override SFSXtType GetXtType()
    {
        return SFSXtType.TableService;
    }

    protected override MessageType GetMessageType()
    {
        return MessageType.TABLE_DOWNLOAD;
    }
}
