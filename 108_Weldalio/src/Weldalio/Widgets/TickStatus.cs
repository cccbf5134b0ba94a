namespace Weldalio.Widgets
{
    /// <summary>
    /// 分笔面板中，内外盘单子的大小分类。
    /// </summary>
    public enum TickStatus
    {
        /// <summary>
        /// 大卖
        /// </summary>
        reduce3,

        /// <summary>
        ///偏大卖
        /// </summary>
        reduce2,

        /// <summary>
        /// 小卖
        /// </summary>
        reduce1,

        /// <summary>
        /// 中等买卖
        /// </summary>
        defualt,

        /// <summary>
        /// 小买
        /// </summary>
        add1,

        /// <summary>
        /// 偏大买
        /// </summary>
        add2,

        /// <summary>
        /// 大买
        /// </summary>
        add3
    }
}
