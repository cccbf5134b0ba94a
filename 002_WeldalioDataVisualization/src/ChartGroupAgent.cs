using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.DataVisualization
{
    public class ChartGroupAgent : Widget, IChartGroupAgent
    {
        public ChartGroupAgent(ViewableModule parent_module)
            : base(parent_module)
        {
        }

        public override bool isLogicSealMember { get; set; }

        /// <summary>
        /// Factory that maps a chart family to its chart group: the trend, candle and tick
        /// families that the pages ask by (as their multi-day, multi-period and tick names). UNKNOWN
        /// and any unlisted value return null, so callers must handle null.
        /// </summary>
        public IRefactoryChartGroup MakeChartGroup(ChartFamily chartFamily)
        {
            switch (chartFamily)
            {
                case ChartFamily.UNKNOWN:
                    break;
                case ChartFamily.Trend:
                case ChartFamily.MULTIDAYS:
                    {
                        return new TrendChartGroup(this.ParentModule);
                    }
                case ChartFamily.Candle:
                case ChartFamily.MULTIPERIOD:
                    {
                        return new CandleChartGroup(this.ParentModule);
                    }
                case ChartFamily.Tick:
                case ChartFamily.TICK:
                    {
                        return new TickChartGroup(this.ParentModule);
                    }
                default:
                    break;
            }
            return null;
        }


        /// <summary>
        /// The agent holds no market or data feed of its own, so these overrides intentionally do
        /// nothing.
        /// </summary>
        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }
    }
}
