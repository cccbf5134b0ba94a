namespace Weldalio.Widgets
{
    /// <summary>
    /// 信息图层布局类型
    /// </summary>
    public enum InfoMineBarLayoutType
    {
        /// <summary>
        /// 走势
        /// </summary>
        trend = 0,

        /// <summary>
        /// k线
        /// </summary>
        candle = 1,

        /// <summary>
        /// 分笔
        /// </summary>
        tick = 2,

        /// <summary>
        /// 强弱
        /// </summary>
        strength = 3,

        /// <summary>
        /// 投资
        /// </summary>
        invest = 4,

        /// <summary>
        /// 动态图
        /// </summary>
        normal = 5,

        /// <summary>No info bar (chart_grid_mask's name).</summary>
        none = 6,
    }
}
