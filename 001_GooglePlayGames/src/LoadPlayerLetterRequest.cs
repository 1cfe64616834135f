using Cyterix;

/// <summary>
/// Pages through mail between a first and last letter id, reading count letters. is_reopen_ui
/// selects the fresh-open mode.
/// </summary>
public class LoadPlayerLetterRequest : CyterixMessageObject
{
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_LOAD_PLAYER_LETTER);
    }
    /// <summary>
    /// Replies arrive as LoadPlayerLetterResponse, which echoes the page bounds.
    /// </summary>
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerLetterService);
    }

    //是否以新讀取的模式打開UI
    public bool is_reopen_ui;
    //第一封郵件編號 first letter id
    public int load_first_letter_id;
    //最後一封郵件編號 last letter id
    public int load_last_letter_id;
    //讀取數量 number to load
    public int count;
}
