using Cyterix;

/// <summary>
/// This class not be deleted , because it will use in Service.
/// </summary>
public class ContestJoinRequest: CyterixMessageObject
{
    /// <summary>
    /// Joins contest_id, and the server skips the accounts in ignore_account when choosing the
    /// opponent.
    /// </summary>
    public int contest_id;
    public int player_level;
    public int[] ignore_account;

    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.ContestJoin);	
    }

    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.ContestService);
    }
}
