namespace Weldalio.Sdk.Config
{
    /// <summary>
    /// 股票列表模式
    /// </summary>
    public enum LayoutType
    {
        /// <summary>
        /// 排名模式（偏仿同花顺模式）
        /// </summary>
        Rank = 0x1,
        /// <summary>
        /// 左右模式
        /// </summary>
        LeftRight = 0x2,
        /// <summary>
        /// 上下模式
        /// </summary>
        UpDown = 0x3,
        /// <summary>
        /// 默认空模式
        /// </summary>
        Special = 0x4,
        // 002's multi-period page's names of the modes above (aliases): a rows-by-columns grid, a left and a
        // right column, a top and a bottom row, one big chart with the small ones round it.
        Fixed = Rank,
        ColFixed = LeftRight,
        RowFixed = UpDown,
        BigSmall = Special,
    }
}
