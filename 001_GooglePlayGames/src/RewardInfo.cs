/// <summary>
/// Value struct for one reward: an ItemType, a ref id, an int count, a string batch_count, a
/// TableInfo and an extra-reward flag.
/// </summary>
public struct RewardInfo
{
    public ItemType type;
    public int ref_id;
    public int count;
    public string batch_count;
    public Cyterix.TableService.TableInfo table_info;
    public bool is_extra_reward;
}
