/*
 * Card-mixing request sent as EVENT_MIXER to MixerService, carrying a base card id, material ids
 * and types as two arrays, an item id and a money amount.
 */
using Cyterix;

public class MixerMessageRequest : CyterixMessageObject
{
    //要製卡的卡片資料編號
    public int baseCardId;
    //餵幾次卡片的酪比id
    public int[] staffID;
    //餵幾次卡片的酪比Type
    public string[ ] staffType;
    //請求使用道具編號
    public int itemId;
    //請求使用金錢數
    public int money;
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.MixerService);
    }
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_MIXER);
    }

}
