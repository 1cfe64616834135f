/*
 * Request to collect letter rewards in bulk, sent as EVENT_GET_ALL_PLAYER_LETTER_REWARD to
 * PlayerLetterService, with its two int fields as the payload.
 */
using Cyterix;

public class GetAllPlayerLetterRewardRequest : CyterixMessageObject
{
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_GET_ALL_PLAYER_LETTER_REWARD);
    }
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.PlayerLetterService);
    }

    //最後一封郵件編號 last letter id
    public int load_last_letter_id;
    //多少編號 how many numbers
    public int count;
}
