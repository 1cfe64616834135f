/*
 * Contest-join reply with an array of TableInfo entries, the enemy id, action points and an
 * error_message initialised to -1. It is tagged ContestJoin for ContestService.
 */
using Cyterix;
using UnityEngine;
/// <summary>
/// Now , not yet add contest item .
/// </summary>
public class ContestJoinResponse: CyterixMessageObject
{
    /// <summary>
    /// enemy
    /// </summary>
    public Cyterix.TableService.TableInfo[] player_info;
    public int enemy_id;
    public int action_point;
    public int error_message = -1;

    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.ContestJoin);
    }

    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.ContestService);
    }
}
