/*
 * Returns one strategy instance per chart type. Each is created on first request and cached for
 * every later call.
 */
using Weldalio.DataModel.Business.Foundation;
using System;
using System.Collections.Generic;

namespace Weldalio.Plugins
{
    internal class StrategyFactory
    {
        private readonly Dictionary<AnalysisChartType, BaseStrategy> _strategyCache = new();

        public BaseStrategy GetStrategy(AnalysisChartType chartType, IStrategyContext strategyContext)
        {
            if (!_strategyCache.TryGetValue(chartType, out var strategy))
            {
                // Later calls return the cached instance even when a different context is passed,
                // because the context is used only at creation.
                strategy = chartType switch
                {
                    AnalysisChartType.Stock => new StockStrategy(strategyContext),//个股
                    AnalysisChartType.Index => new IndexStrategy(strategyContext),//指数
                    AnalysisChartType.Industry => new IndustryStrategy(strategyContext),//板块
                    AnalysisChartType.Bond => new BondStrategy(strategyContext),//债券
                    AnalysisChartType.Fixed => new FixedStrategy(strategyContext),//标的固定
                    _ => null,
                };
                // Unknown types map to null, and that null is cached too, so every later request
                // for the type also returns null.
                _strategyCache[chartType] = strategy;
            }

            return strategy;
        }
    }
}
