/*
 * Holds lookup keys for several data-analysis plugins that share one environment. Each constant's
 * value equals its own name, and the text comes from this class's resource file through the
 * EnvironmentBase indexer.
 */
using Weldalio.Plugin.Interface;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 组件 环境变量
    /// </summary>
    public class DataAnalysisMTEnvironment: EnvironmentBase
    {
        /// <summary>
        /// 全局——根据组件类型指定的环境变量:名称
        /// </summary>
        public const string NetDataAnalysisMTPluginName = "NetDataAnalysisMTPluginName";
        /// <summary>
        /// Any of these keys passed to the indexer returns the localized text, or the fallback
        /// table's answer.
        /// </summary>
        public const string BalanceDataAnalysisMTPluginName = "BalanceDataAnalysisMTPluginName";
        public const string LgtCumulativeDataAnalysisMTPluginName = "LgtCumulativeDataAnalysisMTPluginName";
        public const string LgtMoneyDataAnalysisMTPluginName = "LgtMoneyDataAnalysisMTPluginName";
        public const string SellingShortDataAnalysisMTMTPluginName = "SellingShortDataAnalysisMTMTPluginName";
        public const string MarginNetDataAnalysisMTPluginName = "MarginNetDataAnalysisMTPluginName";

    }



}
