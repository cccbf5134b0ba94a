/*
 * Mini chart group view that keeps the base view's behavior and only returns B2B-specific trend
 * and candle component types for its mini, no-float and multi-stock charts.
 */
namespace Product.B2B
{
    using Weldalio.Common;
    using Weldalio.DataVisualization;
    using Weldalio.DataVisualization.Interface;
    using Weldalio.Plugins;
    using Weldalio.Sdk.ModuleModel;

    internal class MiniChartGroupViewB2B : MiniChartGroupView
    {
        protected override TrendComponentTypes _trendMiniType => TrendComponentTypes.MiniTrendB2BPlugin;

        protected override TrendComponentTypes _trendMiniWithoutFloatType => TrendComponentTypes.MiniTrendNoFloatB2BPlugin;

        protected override TrendComponentTypes _trendMiniMultiStockType => TrendComponentTypes.MiniTrendMultiStockB2BPlugin;
        protected override CandleComponentTypes _candleMiniWithoutFloatType => CandleComponentTypes.CandleMiniNoFloatB2BPlugin;

        /// <summary>
        /// Passes the title bar straight to the base view.
        /// </summary>
        public MiniChartGroupViewB2B(PluginTitleBar pluginTitleBar) : base(pluginTitleBar)
        {
        }
    }
}
