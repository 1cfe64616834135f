/*
 * Plain data holder passed to UI code: current, needed and added values with a level, flags for
 * the level-up animation and completion, and a per-add time of 0.5 seconds.
 */
using UnityEngine;


/// <summary>
/// 数据集合类
/// 用来传递UI使用
/// </summary>
public class ValueSetting
{
    public int now_value;

    public int need_value;

    public int add_value;

    public int already_add_value;

    public bool play_level_up_anim = false;

    /// <summary>
    /// 等级升级动画是否播放
    /// </summary>
    public bool start_level_up_anim;

    /// <summary>
    /// 传递数据是否完毕
    /// </summary>
    public bool is_finish;

    /// <summary>
    /// 添加值的时间值
    /// </summary>
    public float value_add_time = 0.5f;
    public int now_level;
    public ValueSetting( int now, int max, int add,int level )
    {
        now_value = now;
        need_value = max;
        add_value = add;
        now_level = level;
    }

    /// <summary>
    /// This constructor leaves need_value and now_level at 0.
    /// </summary>
    public ValueSetting(int now, int add)
    {
        now_value = now;
        add_value = add;
    }
}
