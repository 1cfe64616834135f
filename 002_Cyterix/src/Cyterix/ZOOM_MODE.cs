namespace Cyterix
{
    /// <summary>
    /// 画面比例群
    /// </summary>
    public enum ZOOM_MODE
    {
        /// <summary>
        /// 满画面等比例显示画面
        /// </summary>
        NORMAL,
        /// <summary>
        /// 宽度模式(不考虑屏幕小于720)
        /// </summary>
        WIDTH,
        /// <summary>
        /// 高度模式
        /// </summary>
        HEIGHT,
        /// <summary>
        /// 自动模式
        /// </summary>
        AUTO,
        /// <summary>
        /// 智能模式
        /// </summary>
        SMART
    }
}
