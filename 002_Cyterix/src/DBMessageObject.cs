/*
 * Message objects for table actions sent to and answered by the table service, where each request
 * log pairs an action type with a row.
 */
using Cyterix;
using static Cyterix.TableService;

public class TableActionRequest : CyterixMessageObject
{
    public string TableName;
    public ActionRequestLog[] mLogs;

    protected override SFSXtType GetXtType()
    {
        return SFSXtType.TableService;
    }

    protected override MessageType GetMessageType()
    {
        return MessageType.TABLE_ACTION;
    }

    /// <summary>
    /// Lets each row prepare for the action it is logged with; does nothing when mLogs is null and
    /// skips entries without a row.
    /// </summary>
    public void BeforeSave()
    {
        if (mLogs == null) return;
        foreach (ActionRequestLog log in mLogs)
        {
            if (log.row != null)
                log.row.OnBeforeSave(log.type);
        }
    }
}

public class TableActionResponse : CyterixMessageObject
{
    public string TableName;
    public ActionResponseLog[] mLogs;

    protected override SFSXtType GetXtType()
    {
        return SFSXtType.TableService;
    }

    protected override MessageType GetMessageType()
    {
        return MessageType.TABLE_ACTION;
    }
}

public class ActionRequestLog
{
    public MessageType type;
    public TableRow row;

    public ActionRequestLog() { }

    public ActionRequestLog(MessageType edittype , TableRow row)
    {
        type = edittype;
        this.row = row;
    }

    public override string ToString()
    {
        // The row is described by its own ToString, so row must be set.
        return "type: " + type + " row key: " + row.ToString();
    }
}

public class ActionResponseLog
{
    public MessageType type;
    public NetworkObject row;
}
