using UnityEngine;

namespace Cyterix
{
    /// <summary>
    /// Only None is negative; InGame is 0 and later layers count up by one, from Back = 1 to
    /// LoadingBar = 14.
    /// </summary>
    public enum GuiLayer
    {
        /// <summary>
        /// -1 lies outside the 0-based layer range, so it can mark "no layer" and never collide
        /// with a real layer.
        /// </summary>
        None = -1,
        /// <summary>
        /// 游戏内
        /// </summary>
        InGame = 0,
        /// <summary>
        /// 背景
        /// </summary>
        Back,
        /// <summary>
        /// 中层(主背景面板)
        /// </summary>
        Middle,
        /// <summary>
        /// 主面板
        /// </summary>
        Main,
        /// <summary>
        /// 信息面板
        /// </summary>
        Info,
        /// <summary>
        /// 顶层
        /// </summary>
        Top,
        /// <summary>
        /// 永久最高
        /// </summary>
        AlwaysOnTop,
        /// <summary>
        /// 消息类型 第一层
        /// </summary>
        Message,
        /// <summary>
        /// 消息类型 第二层
        /// </summary>
        Message_1,
        /// <summary>
        /// 消息类型 第三层
        /// </summary>
        Message_2,
        /// <summary>
        /// 游戏内消息层
        /// </summary>
        GameMessage,
        /// <summary>
        /// 游戏内消息层
        /// </summary>
        TopGameMessage,
        /// <summary>
        /// 提示层
        /// </summary>
        Tooltip,
        /// <summary>
        /// 加载栏
        /// </summary>
        LoadingBar

    }

    /// <summary>
    /// Values are implicit: enter = 0 through update = 11.
    /// </summary>
    public enum GuiState
    {
        /// <summary>
        /// 页面进入
        /// </summary>
        enter,
        /// <summary>
        /// 页面退出
        /// </summary>
        exit,
        /// <summary>
        /// 页面离开
        /// </summary>
        leave,
        /// <summary>
        /// 正常
        /// </summary>
        normal,
        /// <summary>
        /// 悬停
        /// </summary>
        hover,
        /// <summary>
        /// 激活
        /// </summary>
        active,
        /// <summary>
        /// 聚焦
        /// </summary>
        focus,
        /// <summary>
        /// 禁用
        /// </summary>
        disable,
        /// <summary>
        /// 点击
        /// </summary>
        click,
        /// <summary>
        /// 显示
        /// </summary>
        show,
        /// <summary>
        /// 隐藏
        /// </summary>
        hide,
        /// <summary>
        /// 更新
        /// </summary>
        update,
        /// <summary>
        /// The custom entries are contiguous, custom_01 = 12 through custom_50 = 61, so custom_01 +
        /// (n - 1) gives custom_n.
        /// </summary>
        custom_01,
        custom_02,
        custom_03,
        custom_04,
        custom_05,
        custom_06,
        custom_07,
        custom_08,
        custom_09,
        custom_10,
        custom_11,
        custom_12,
        custom_13,
        custom_14,
        custom_15,
        custom_16,
        custom_17,
        custom_18,
        custom_19,
        custom_20,
        custom_21,
        custom_22,
        custom_23,
        custom_24,
        custom_25,
        custom_26,
        custom_27,
        custom_28,
        custom_29,
        custom_30,
        custom_31,
        custom_32,
        custom_33,
        custom_34,
        custom_35,
        custom_36,
        custom_37,
        custom_38,
        custom_39,
        custom_40,
        custom_41,
        custom_42,
        custom_43,
        custom_44,
        custom_45,
        custom_46,
        custom_47,
        custom_48,
        custom_49,
        custom_50,
    }
}
