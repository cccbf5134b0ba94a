namespace Weldalio.Widgets {
    /// <summary>
    /// 指标主图线条标记显示模式
    /// </summary>
    public enum LabelMode {
        /// <summary>
        /// 涨停显示
        /// </summary>
        set_limit_up = 0,

        /// <summary>
        /// The other display mode beside set_limit_up.
        /// </summary>
        normal       = 1,

        /// <summary>
        /// The chart engine's third mode (its callers name it).
        /// </summary>
        auto = 2,
    }
}
