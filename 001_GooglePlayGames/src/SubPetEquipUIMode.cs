/// <summary>
/// Implicit values 0 to 5, with SelectEquipPet first and FromMainEqipSelectItem last.
/// </summary>
public enum SubPetEquipUIMode
{
    SelectEquipPet,
    SelectMainPet,
    SelectMeterialPet,
    SellPet,
    FromSubEquipSelectItem,
    FromMainEqipSelectItem
}
