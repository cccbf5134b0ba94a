using Newtonsoft.Json.Linq;
using Weldalio.Indicator;
using Weldalio.Sdk.MCP.ToosEngine;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// The strategy figures a Pine Script strategy pack hands to the MCP tools.
    /// </summary>
    public static class StrategyDataHelper
    {
        /// <summary>
        /// The strategy's performance in the MCP tools' key-value form (CommonUtils), headed by its name.
        /// </summary>
        public static JObject BuildStrategyPerformanceData(StrategyResponse strategy, string strategyName)
        {
            var data = new JObject { ["策略名称"] = strategyName };
            data.Merge(CommonUtils.BuildSimpleKVStrategyData(strategy));
            return data;
        }
    }
}
