/*
 * Field-less request tagged ContestList and routed to ContestService through the converted
 * SFSXtType.
 */
using Cyterix;

public class ContestListRequest: CyterixMessageObject
{
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.ContestList);
    }

    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.ContestService);
    }
}
