/*
 * Holds a single ContestService.ContestListItem, not an array, as the ContestList reply for
 * ContestService.
 */
using Cyterix;
using UnityEngine;

public class ContestListResponse : CyterixMessageObject
{
    public ContestService.ContestListItem contests;

    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.ContestList);
    }

    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.ContestService);
    }
}
