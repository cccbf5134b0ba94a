/*
 * ControlBase is a WPF UserControl that holds a chart widget and exposes Security as a dependency
 * property kept in step with that widget. The extension registers chart functions against whatever
 * the control hosts as Content.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.Plugins
{
    public abstract class ControlBase : UserControl, ISecuritySettable
    {
        protected Weldalio.Sdk.ModuleModel.Widget widget;

        public static readonly DependencyProperty SecurityProperty =
            DependencyProperty.Register(
                nameof(Security),
                typeof(Security),
                typeof(ControlBase),
                new FrameworkPropertyMetadata(OnSecurityChanged));

        /// <summary>
        /// Runs when SecurityProperty changes, ignoring null or bad values and otherwise routing
        /// the value through the Security setter. That setter calls SetValue with the same value,
        /// which WPF treats as no change, so it does not loop.
        /// </summary>
        private static void OnSecurityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (Weldalio.Core.Security.IsNullOrBad(e.NewValue as Security))
                return;
            (d as ISecuritySettable).Security = e.NewValue as Security;
        }

        public Security Security
        {
            get
            {
                return (Security)GetValue(SecurityProperty);
            }
            set
            {
                (widget as ISecuritySettable).Security = value;
                SetValue(SecurityProperty, value);
            }
        }
    }


    public static class ControlBaseExtension
    {
        public static void RegisterFunction(
           this ControlBase controlBase,
           ChartFamily chartFamily,
           List<IChartFunction> chartFunctions)
        {
            // Content is passed as IChartRegisterable; if it does not implement that interface,
            // the factory receives null.
            Weldalio.Common.ChartGroupFactory.RegisterFunctionByComponentType(controlBase.Content as IChartRegisterable, chartFamily, chartFunctions);
        }
    }
}
