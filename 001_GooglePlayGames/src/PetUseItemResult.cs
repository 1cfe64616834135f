/// <summary>
/// Value struct holding an errors array, corrected player_item rows, a jagged array of item-info
/// arrays and group counts. It also holds a star-upgrade flag with its own error code.
/// </summary>
public struct PetUseItemResult
{
    public int[] errors;
    public player_item.row[] correct_data;
    public int player_pet_id;
    public PlayerItemInfo[][] player_item_infos;
    public int[] group_count;
    public bool is_upgrade_star;
    public int upgrade_star_error;
}
