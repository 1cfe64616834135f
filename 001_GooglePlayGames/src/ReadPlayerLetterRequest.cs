using Cyterix;

///讀取指定郵件 Read specified mail
public class ReadPlayerLetterRequest : CyterixMessageObject
{
    /// <summary>
    /// Marks letters read. letter_ids is one string holding the ids; count is how many there are.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_READ_PLAYER_LETTER);
    }
    /// <summary>
    /// This uses the letter service.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerLetterService);
    }

    //指名要讀取哪一封郵件 Nominate which email to read
    public string letter_ids;
    //指名要讀取多少郵件 Nominate how many mail to read
    public int count;
}
