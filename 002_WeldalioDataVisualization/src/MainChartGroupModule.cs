/*
 * Registers the main chart group under its widget key, and each CreateWidget call returns a new
 * MainChartGroup bound to this module.
 */
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.DataVisualization;

public class MainChartGroupModule : ViewableModule
{
    public MainChartGroupModule()
    {
    }
    public override string WidgetKey => WidgetKeys.MainChartGroup;

    public override Widget CreateWidget()
    {
        return new MainChartGroup(this);
    }
}
