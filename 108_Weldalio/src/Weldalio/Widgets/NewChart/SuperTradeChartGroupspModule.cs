/*
 * Builds the super trader chart group for its widget key. The widget gets a float mask, the same
 * group type and single volume-pack indicator as the other chart modules, and a layout.
 * Stock-family function components are registered on it last.
 */
using Weldalio.Common;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.ChartGroup;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

using System.Collections.Generic;

namespace Weldalio.Widgets.NewChart
{
    public class SuperTradeChartGroupspModule : ViewableModule
    {
        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.SuperTraderChart;
            }
        }
        public override Widget CreateWidget()
        {
            var widget = new SuperTradeChartGroups(this)
            {
                CastGroup = WidgetGroups.NoGroup
            };
            widget.InitFloatMask();
            widget.ChartGroupType = ChartGroupBusType.台基;
            widget.AllIndicatorKeys = new HashSet<string>() { indictorskeys.VolumePack };
            widget.InitializeLayout();
            // Function components for the linked-and-not-linked trend type are fetched and
            // registered only once the layout has been initialized.
            var functionItems = FuncComponentConfigManager.Instance.GetSuperTrendComponents(TrendComponentTypes.LinkedAndNoLinked);
            ChartGroupFactory.RegisterFunctionByComponentType(widget, ChartFamily.Stock, functionItems);
            return widget;
        }
    }
}
