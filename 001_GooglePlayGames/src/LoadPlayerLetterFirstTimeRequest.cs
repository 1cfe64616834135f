using Cyterix;

///只讀取第一次訊息用（最新郵件read_id） Only for reading the first message (the latest email read_id)
public class LoadPlayerLetterFirstTimeRequest : CyterixMessageObject
{
    /// <summary>
    /// Initial mail load. count sets how many letters to read in a row.
    /// </summary>
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOAD_PLAYER_LETTER_FIRST_TIME);
    }
    /// <summary>
    /// This uses the letter service, the same as all mail messages below.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerLetterService);
    }

    //連續讀取 xx 數量出來 Continuous read xx quantity out
    public int count;
}
