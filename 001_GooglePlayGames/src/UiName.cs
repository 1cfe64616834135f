/// <summary>
/// PostUI through MainTitleBottomUI take 0 to 11 implicitly. Battle is pinned at 12, which
/// continues that sequence, and Adventure follows as 13.
/// </summary>
public enum UiName
{
    PostUI,
    AdventureUI,
    ContestUI,
    PetEquipmentUI,
    SubPetEquipmentUI,
    PetStrengthenUI,
    StoreUI,
    PaymentUI,
    GashaponUI,
    FriendsUI,
    OptionUI,
    MainTitleBottomUI,
    Battle = 12,
    Adventure
}
