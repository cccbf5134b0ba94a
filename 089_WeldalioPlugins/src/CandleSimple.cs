/*
 * Two mini-chart controls that each wrap a chart-group widget. Each constructor builds the widget
 * in mini-chart mode and takes it out of widget grouping. It then configures the widget through
 * its chart interfaces, hides the indicator panel and hosts the widget as Content. ControlBase
 * later forwards Security to that widget.
 */
using System.Windows;

namespace Weldalio.Plugins
{
    public class CandleSimple : ControlBase
    {
        public CandleSimple()
        {
            widget = new Weldalio.DataVisualization.CandleChartGroup(null)
            {
                IsMiniChart = true

            };

            // These `as` casts assume the widget implements each interface; if not, the cast
            // yields null and the member access throws.
            widget.CastGroup = Weldalio.Sdk.ModuleModel.WidgetGroups.NoGroup;
            (widget as Weldalio.DataVisualization.Interface.IRefactoryChartGroup).ChartGroupType = Weldalio.DataVisualization.Interface.ChartGroupBusType.CandleChartGroup;
            (widget as Weldalio.DataVisualization.Interface.IRefactoryChartGroup).is_have_cross_line = true;
            (widget as Weldalio.DataVisualization.Interface.IRefactoryChartGroup).InitializeLayout();
            (widget as Weldalio.DataVisualization.Interface.IindictorKeysSettable).ShowIndicatorPanel = false;
            this.Content = widget;
            // CandleSimple starts collapsed; TrendSimple leaves Visibility at its default.
            this.Visibility = Visibility.Collapsed;
        }
    }


    public class TrendSimple : ControlBase
    {
        public TrendSimple()
        {
            widget = new Weldalio.DataVisualization.TrendChartGroup(null)
            {
                IsMiniChart = true,
            };

            widget.CastGroup = Weldalio.Sdk.ModuleModel.WidgetGroups.NoGroup;

            (widget as Weldalio.DataVisualization.Interface.IRefactoryChartGroup).InitFloatMask();
            (widget as Weldalio.DataVisualization.Interface.IRefactoryChartGroup).ChartGroupType = Weldalio.DataVisualization.Interface.ChartGroupBusType.CandleChartGroup;
            (widget as Weldalio.DataVisualization.Interface.IRefactoryChartGroup).is_have_cross_line = true;
            (widget as Weldalio.DataVisualization.Interface.IRefactoryChartGroup).InitializeLayout();
            (widget as Weldalio.DataVisualization.Interface.IindictorKeysSettable).ShowIndicatorPanel = false;
            this.Content = widget;
        }
    }
}
