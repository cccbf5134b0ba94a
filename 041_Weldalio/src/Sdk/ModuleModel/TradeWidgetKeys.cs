/*
 * Holds the string keys for the trade client's widgets as static read-only properties, so all
 * callers share one spelling of each key.
 */
namespace Weldalio.Sdk.ModuleModel
{
    // 定义交易客户端模块所有组件键值
    public sealed class TradeWidgetKeys
    {
        /// <summary>
        /// Each key is a get-only auto-property set once by its initializer when the class is first
        /// used, so it cannot be reassigned at run time.
        /// </summary>
        public static string ThreeKeyBoard { get; } = "ThreeKeyBoard";
        public static string TraditionalBoard { get; } = "TraditionalBoard";
        public static string QryTradeInfo { get; } = "QryTradeInfo";
        public static string QryOrderInfo { get; } = "QryOrderInfo";
        public static string QryPositionInfo { get; } = "QryPositionInfo";
        public static string QryStopOrder { get; } = "QryStopOrder";
        public static string QryConditionOrder { get; } = "QryConditionOrder";
        /// <summary>
        /// Unlike the other keys, this value differs from its property name: AssetControl yields
        /// "Asset", so lookups must use the property and not the name.
        /// </summary>
        public static string AssetControl { get; } = "Asset";
        public static string QryTradeLog { get; } = "QryTradeLog";
        public static string TradeToolBar { get; } = "TradeToolBar";
        public static string KeyboardOrder { get; } = "KeyboardOrder";
        public static string TradeMainWidget { get; } = "TradeMainWidget";
        public static string TradeCapturePackage { get; } = "TradeCapturePackage";
        public static string CompanyConfig { get; } = "CompanyConfig";
        public static string GridStrategyTrade { get; } = "GridStrategyTrade"; //网格交易
        public static string AccountAnalyze { get; } = "AccountAnalyze";

        /// <summary>
        /// 鼠标下单组件
        /// </summary>
        public static string MouseOrder { get; } = "MouseOrder";

        /// <summary>
        /// 自定义套利交易、策略管理、套利交易设置
        /// </summary>
        public static string DiyArbitrageTrade { get; } = "DiyArbitrageTrade";
        public static string StrategyManagement { get; } = "StrategyManagement";
        public static string DiyArbitrageTradeSetting { get; } = "DiyArbitrageTradeSetting";
    }
}
