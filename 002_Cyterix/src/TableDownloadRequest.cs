using Cyterix;

/// <summary>
/// Asks the table service for a table's rows: load_type says whether they load, select or refresh
/// the table, query_string narrows a select or refresh, and table_class names the client table
/// when the rows come from another source table.
/// </summary>
public class TableDownloadRequest : CyterixMessageObject
{
    public string table_name = "";
    public string table_class = "";
    public string query_string = "";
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
