/*
 * Tracks the regeneration of one player resource type. Its starting countdown comes from the
 * player's misc row, and restored amounts are added through PlayerDataService as time passes.
 * Update must be called repeatedly with the elapsed time: its first call only fetches the resource
 * definition, and later calls count down and restore.
 */
using Cyterix;

public class PlayerResource
{
    private ResourceType mType;
    private float mRemainTime;
    /// <summary>
    /// Extra capacity added to the table maximum. It is not used for action points, whose maximum
    /// comes from player data.
    /// </summary>
    private int mExtraMaxValue = 0;
    /// <summary>
    /// Resource definition, fetched on the first Update. MaxValue reads it for every type except
    /// action points.
    /// </summary>
    private resource.row mResourceRow = null;

    /// <summary>
    /// Amount held back for display; it is subtracted only in ValueForUI.
    /// </summary>
    public int use_count = 0;

    public PlayerResource(ResourceType resourceType, player_misc.row player_misc_row)
    {
        mType = resourceType;

        // Any type other than these three keeps a countdown of zero.
        switch (resourceType)
        {
            case ResourceType.skill_point:
                mRemainTime = player_misc_row._skill_point_remain;
                break;
            case ResourceType.action_point:
                mRemainTime = player_misc_row._ap_remain;
                break;
            case ResourceType.arena_ticket:
                mRemainTime = player_misc_row._at_remain;
                break;
        }
    }

    public ResourceType Type
    {
        get { return mType; }
    }

    public int RemainTime
    {
        get { return (int)mRemainTime; }
    }

    public int ExtraMaxValue
    {
        set { mExtraMaxValue = value; }
    }

    /// <summary>
    /// 最大值=Resource最大值+其他加成資訊(包括經驗圖騰拉最大值)
    /// </summary>
    public int MaxValue
    {
        get
        {
            if (mType == ResourceType.action_point)
                return InstanceService<PlayerDataService>.Instance.SelfPlayerData.PlayerMaxAP;

            return mResourceRow.max_count + mExtraMaxValue;
        }
    }

    public void Update(float dt)
    {
        //取得Player的能源資訊
        if (mResourceRow == null)
        {
            mResourceRow = InstanceService<ResourceService>.Instance.GetResource((int)mType);
            // When the resource is already full at the first fetch, the countdown restarts at one
            // full interval.
            if (mResourceRow != null && Value >= MaxValue)
                mRemainTime = mResourceRow.GetRestoreTimeToSecond();
        }
        else
        {
            //能量尚未滿或是動作力尚未達上限
            if (Value >= MaxValue || (Type == ResourceType.arena_ticket && Value >= InstanceService<PlayerDataService>.Instance.ArenaTicketRecoverByTimeMaxValue))
                return;

            // No countdown runs while the resource is full, or while arena tickets are at their
            // time-recovery cap.
            mRemainTime -= dt;
            if (mRemainTime <= 0)
            {
                int restoreSecond = mResourceRow.GetRestoreTimeToSecond();
                // times counts the intervals elapsed, including overshoot. With a 300 s interval
                // and a countdown at -650, times is floor(650/300)+1 = 3, so three portions are
                // restored and the countdown moves to 250.
                int times = UnityEngine.Mathf.FloorToInt(UnityEngine.Mathf.Abs(mRemainTime / restoreSecond)) + 1;

                // The amount added is capped at the room left below MaxValue.
                int restoreValue = UnityEngine.Mathf.Min(mResourceRow.GetRestoreValue() * times, MaxValue - Value);

                InstanceService<PlayerDataService>.Instance.AddSelfResource(mType, restoreValue);
                mRemainTime += times * restoreSecond;
            }
        }
    }

    public int ValueForUI
    {
        get
        {
            return (int)InstanceService<PlayerDataService>.Instance.GetSelfResource(mType) - use_count;

        }
    }

    public int Value
    {
        get
        {
            return (int)InstanceService<PlayerDataService>.Instance.GetSelfResource(mType);
        }
    }

    public void SetRemainTime(float time)
    {
        mRemainTime = time;
    }
}
