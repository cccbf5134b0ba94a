/*
 * Strategy for the block candle chart type. Switching to its menu first checks this chart type
 * with the context, then hands the context's current block back to it. Each block change repeats
 * that hand-off, while load and security changes do nothing.
 */
namespace Weldalio.Plugins
{
    public class BlockCandleStrategy : BaseStrategy
    {


        public BlockCandleStrategy(IStrategyContext strategyContext) : base(strategyContext)
        {
            this._analysisChartType = AnalysisChartType.BlockCandle;
        }

        public override void OnSwitchMenu()
        {
            this._strategyContext.CheckStrategy(_analysisChartType);
            this._strategyContext.SetStrategyBlock(_strategyContext.Block);
        }

        public override void OnLoaded()
        {
        }

        public override void OnSecurityChange()
        {
        }

        public override void OnBlockChange()
        {
            this._strategyContext.SetStrategyBlock(_strategyContext.Block);
        }

    }
}
