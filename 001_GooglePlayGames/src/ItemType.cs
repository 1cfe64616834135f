/// <summary>
/// none is 0, so a default RewardInfo.type reads as none.
/// </summary>
public enum ItemType
{
    none,
    equip,
    train,
    tame,
    fighting,
    gashapon,
    pet,
    resource,
    coin,
    m_chase,
    mb_tame,
    text,           // a letter reward that is a text id (ItemTextType)
    invalid = -1,   // an invite reward row without an item
}
