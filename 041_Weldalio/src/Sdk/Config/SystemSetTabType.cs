namespace Weldalio.Sdk.Config
{
    /// <summary>
    /// Tabs of the system settings window. The numbers are tab indexes and follow the tab order.
    /// </summary>
    public enum SystemSetTabType
    {
        /// <summary>
        /// 基本设置
        /// </summary>
        BaseSettings = 0,
        /// <summary>
        /// 列表设置
        /// </summary>
        ListSettings = 1,
        /// <summary>
        /// K线设置
        /// </summary>
        ChartSettings = 2,
        /// <summary>
        /// 交易设置
        /// </summary>
        TradeSettings = 3,

        /// <summary>
        /// 语音设置
        /// </summary>
        VoiceSettings = 4
    }
}
