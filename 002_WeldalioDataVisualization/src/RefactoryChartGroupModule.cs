/*
 * Registers the refactory chart group widget key and answers CreateWidget with a new
 * ChartGroupAgent bound to this module.
 */
using System.Windows.Controls;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.DataVisualization;

public class RefactoryChartGroupModule : ViewableModule
{
	public RefactoryChartGroupModule()
	{
	}

	public override string WidgetKey => WidgetKeys.RefactoryChartGroup;

	public override Widget CreateWidget()
	{
		return new ChartGroupAgent(this);
	}
}
