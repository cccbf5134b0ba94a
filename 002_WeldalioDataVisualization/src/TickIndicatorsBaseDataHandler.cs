/*
 * Base for tick-chart indicators: it keeps the tick data provider passed in and points its tick
 * x-axis handler at that provider's x axis, so indicator bars share the tick chart's columns.
 */
using Weldalio.DataVisualization.Interface;

namespace Weldalio.DataVisualization
{
    
    public abstract class TickIndicatorsBaseDataHandler : IndicatorsBaseDataHandler
    {
        public override XAxisHandler BaseXAxisHandler { get; } = new TickXAxisHandler();
        public override YAxisHandler BaseYAxisHandler { get; } = new YAxisHandler();
        protected ITickInnerDataProvider _tickDataHandler { get; set; }
        public TickIndicatorsBaseDataHandler(ITickInnerDataProvider tickDataHandler)
        {
            _tickDataHandler = tickDataHandler;
            BaseXAxisHandler.SetAxis(tickDataHandler.GetXAxis());
        }
    }

}
