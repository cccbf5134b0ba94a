namespace Weldalio.Widgets
{
	using System.Windows;
	using System.Windows.Controls;
	using Weldalio.Sdk.ModuleModel;
	using Weldalio.Sdk;
	using Weldalio.Widgets.ChartWidgetFn;
	using Weldalio.Widgets.Characting.Indicator;
	using Weldalio.Core;
	using Weldalio.DataVisualization;
	using Weldalio.Windows.Controls;
	using Weldalio.Widgets.ChartingSdkFn;
}
