/// <summary>
/// Value struct that names a pet id along with item infos, group counts and a star-upgrade flag.
/// Its arrays stay null in a default instance.
/// </summary>
public struct PetUseItem
{
    public int player_pet_id;
    public PlayerItemInfo[] player_item_infos;
    public int[] group_count;
    public bool is_upgrade_star;
}
