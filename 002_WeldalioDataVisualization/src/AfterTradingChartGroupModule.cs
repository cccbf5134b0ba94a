/*
 * Builds the after-trading chart widget. It creates an AfterChartGroup with no widget group, marks
 * it as a trading-room chart group, limits it to the volume-pack indicator and initializes its
 * layout before returning it.
 */
using System.Collections.Generic;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.DataVisualization;

public class AfterTradingChartGroupModule : ViewableModule
{
    public AfterTradingChartGroupModule()
    {
    }

    public override string WidgetKey => WidgetKeys.AfterTradingWidget;

    public override Widget CreateWidget()
    {
        // The bus type and indicator key set are assigned through interface casts first, and
        // InitializeLayout runs last.
        var chartGroup = new AfterChartGroup(this)
        {
            CastGroup            = WidgetGroups.NoGroup
        };
        ((IRefactoryChartGroup)chartGroup).ChartGroupType = ChartGroupBusType.TradingRoom;
        ((IindictorKeysSettable)chartGroup).AllIndicatorKeys = new HashSet<string> {IndicatorKeys.VolumePack};
        ((IRefactoryChartGroup)chartGroup).InitializeLayout();
        return chartGroup;
    }
}
