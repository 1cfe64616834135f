/// <summary>
/// Pet_1 is set to 1 and Pet_2 follows as 2, so 0, the default, names no member.
/// </summary>
public enum PlayerEquipPetIndex
{
    Pet_1 = 1,
    Pet_2
}
