namespace Weldalio.Widgets
{
	using System.Windows;
	using System.Windows.Controls;
	using Weldalio.Sdk.ModuleModel;
	using Weldalio.Sdk;
	using Weldalio.Core;
	using Weldalio.DataVisualization;
}
