/// <summary>
/// Implicit values 0 to 5, from player_exp at 0 to player_add_friend at 5.
/// </summary>
public enum PlayerContentType
{
    player_exp,
    player_ap,
    player_add_ap,
    player_add_pet,
    player_add_bag,
    player_add_friend
}
