/*
 * Hosts a candle chart group set up as a mini simple chart, with no widget group, a cross line and
 * no indicator panel. The control starts collapsed and passes Security to the widget through
 * ControlBase.
 */
using System.Runtime.CompilerServices;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization
{
    public class CandleSimple : ControlBase
    {
        public CandleSimple()
        {
            widget = new CandleChartGroup(null)
            {
                IsMiniChart = true,
            };
            widget.CastGroup = Sdk.ModuleModel.WidgetGroups.NoGroup;
            (widget as IRefactoryChartGroup).ChartGroupType = ChartGroupBusType.MiniSimple;

            (widget as IRefactoryChartGroup).is_have_cross_line = true;
            (widget as IRefactoryChartGroup).InitializeLayout();
            (widget as IindictorKeysSettable).ShowIndicatorPanel = false;
            
            Content = widget;
            Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
