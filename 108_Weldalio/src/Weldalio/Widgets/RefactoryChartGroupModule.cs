/*
 * Module for the refactory chart group: its widget key identifies it, and CreateWidget returns a
 * ChartGroupAgent given this module.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Component;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class RefactoryChartGroupModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.RefactoryChartGroup;

        public override Widget CreateWidget()
        {
            // Each call makes a new agent instance.
            return new ChartGroupAgent(this);
        }
    }
}
