namespace Weldalio.Sdk
{
    public static class StrategyHelp
    {
        /// <summary>
        /// A shared static hook; only one board can be assigned, and setting it again replaces the
        /// earlier one.
        /// </summary>
        public static NegativeVsStrategyFilterlHandler NegativePoolVsFilterBoard;
    }

    /// <summary>
    /// 选股工具中 阴跌池和策略 之间 关联 用 委托类型委托
    /// </summary>
    public delegate void NegativeVsStrategyFilterlHandler(object sender, int selectedindex);
}
