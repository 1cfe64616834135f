/*
 * Reply to a letter load under EVENT_LOAD_PLAYER_LETTER on PlayerLetterService, returning the
 * letter rows plus the first and last letter ids of the loaded range.
 */
using Cyterix;

public class LoadPlayerLetterResponse : CyterixMessageObject
{
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOAD_PLAYER_LETTER);
    }
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerLetterService);
    }

    //讀取到的資料 loaded letters
    public player_letter.row[] player_letter_rows;
    public int total_letter_count; //多少郵件
    /// <summary>
    /// An int here, while several other replies carry string error codes.
    /// </summary>
    public int error_code;
    //第一封郵件編號 first letter id
    public int load_first_letter_id;
    //最後一封郵件編號 last letter id
    public int load_last_letter_id;
}
