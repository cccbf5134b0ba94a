namespace Weldalio.Widgets
{
    /// <summary>
    /// 配色类型
    /// </summary>
    public enum Color_Schemes
    {
        /// <summary>
        /// K线
        /// </summary>
        KLine = 0,//Bug Id=23168,36521 .The candle style by default should use the one in Measure instead.
        /// <summary>
        /// 柱状体配色
        /// </summary>
        VOLSTICK = 1001,
        /// <summary>
        /// 取消K线的红绿换色
        /// </summary>
        COLORSTICK = 1002,

        /// <summary>
        /// 用户自定义颜色
        /// </summary>
        Custom = 1003,

        /// <summary>
        /// 调色板颜色
        /// </summary>
        Palette = 1004,

        /// <summary>
        /// 用户自定义颜色, 自定义前景色
        /// </summary>
        Custom_Without_Brush = 1005,

        /// <summary>
        /// 调色板颜色,取消前景色
        /// </summary>
        Palette_Without_Brush = 1006,

        /// <summary>
        /// BUG ID=35269, 期权 柱状体颜色取消
        /// </summary>
        COLORSTICK_Wide = 1007,

        /// <summary>
        /// The scheme the engine's callers name as default.
        /// </summary>
        DEFAULT = 1008
    }
}
