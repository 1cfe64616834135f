/*
 * Requests one slice of the arena ranking by count and index, with an update_time. It is tagged
 * EVENT_ARENA_RANK for ArenaService.
 */
using Cyterix;

public class ArenaRankDataRequest: CyterixMessageObject
{
    public int count;
    public int index;
    public int update_time;


    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_ARENA_RANK);
    }

    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.ArenaService);
    }
}
