/*
 * Describes an access-error event message sent on the table service channel, carrying an error
 * text.
 */
using System;
 
using Cyterix;

public class AccessErrorResponse: CyterixMessageObject
{
    public String  error = "";   

    protected override SFSXtType GetXtType()
    {
        return SFSXtType.TableService;
    }

    protected override MessageType GetMessageType()
    {
        return MessageType.EVENT_ACCESS_ERROR;
    }
}
