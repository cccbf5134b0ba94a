/*
 * Hosts a trend chart group set up as a mini simple chart with a float mask, a cross line and no
 * indicator panel; unlike the candle variant it stays visible and keeps its cast group.
 */
using Weldalio.DataVisualization.Interface;

namespace Weldalio.DataVisualization
{
    public class TrendSimple : ControlBase
    {
        public TrendSimple()
        {
            widget = new TrendChartGroup(null)
            {
                IsMiniChart = true,
            };
            (widget as IRefactoryChartGroup).InitFloatMask();
            (widget as IRefactoryChartGroup).ChartGroupType = ChartGroupBusType.MiniSimple;
            (widget as IRefactoryChartGroup).is_have_cross_line = true;
            (widget as IRefactoryChartGroup).InitializeLayout();
            (widget as IindictorKeysSettable).ShowIndicatorPanel = false;
            Content = widget;
        }
    }

}
