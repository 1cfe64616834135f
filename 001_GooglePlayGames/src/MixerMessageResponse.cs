/*
 * Reply using the same EVENT_MIXER type and MixerService routing as the request, returning a
 * level-up flag, the resulting player_pet row and its PetData.
 */
using Cyterix;

public class MixerMessageResponse : CyterixMessageObject
{
    //餵幾次卡片的升級狀況
    public bool levelUp;
    //要製卡的卡片資料
    public player_pet.row row;
    //卡片的數值
    public PetData data;
    protected override SFSXtType GetXtType()
    {
        return CyterixConvert.ConvertCustomEnum<SFSXtType>(CustomSFSXtType.MixerService);
    }
    protected override MessageType GetMessageType()
    {
        return CyterixConvert.ConvertCustomEnum<MessageType>(CustomMessageType.EVENT_MIXER);
    }
}
