/// <summary>
/// Ai配置，行为，结局配置
/// </summary>
public class BehaviorConfig
{
    /// <summary>
    /// AI决策表的Id和类型配置
    /// </summary>
    public enum Id
    {
        /// <summary>
        /// These values are decision-table ids, so their numbers must match the AI config data.
        /// </summary>
        Normal = 1, //正常的AI对战类型，先设置的怪物
        Interaction = 2,//战棋类型（玩家放置卡牌，给怪物使用）
        PlayerPlayCard = 3, //战棋时候玩家的AI类型
        NpcPlayCard = 4, //战棋时候怪物的AI类型
        Idle = 5, //战棋时候玩家的待机类型
        Cutscene = 6, //战棋时候玩家的cutscene类型
    }

    /// <summary>
    /// AI雷达感应类型(包含全局)
    /// </summary>
    public enum SensorType
    {
        /// <summary>
        /// The numbers are stored in the config, so reordering the names changes the meaning of
        /// existing data.
        /// </summary>
        Obstacle = 0, //雷达触障碍
        Path = 1, //雷达关卡的
        Path_Obstacle = 2, //行走路线
    }
}
