/*
 * Base for mini chart user controls whose subclasses create the widget and make it their Content.
 * A Security set on the control, in code or through the dependency property, is passed on to that
 * widget.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.DataVisualization
{
    public abstract class ControlBase : UserControl, ISecuritySettable
    {
        protected Widget widget;

        public static readonly DependencyProperty SecurityProperty =
            DependencyProperty.Register("Security",
            typeof(Security),
            typeof(UserControl), new FrameworkPropertyMetadata(
                OnSecurityChanged));

        /// <summary>
        /// A null or bad security is ignored, so the widget keeps its previous one; otherwise the
        /// CLR setter runs, and its SetValue with the same value does not raise this callback
        /// again.
        /// </summary>
        private static void OnSecurityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (Security.IsNullOrBad(e.NewValue as Security))
                return;
            ((d as ISecuritySettable)).Security = e.NewValue as Security;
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

        protected ControlBase()
        {
            
        }        
    }

    public static class ControlBaseExtension
    {
        public static void RegisterFunction(this ControlBase controlBase, ChartFamily chartFamily, List<IChartFunction> chartFunctions)
        {
            // The control's Content is handed to the factory as the registerable chart.
            ChartGroupFactory.RegisterFunctionByComponentType((controlBase.Content as IChartRegisterable), chartFamily, chartFunctions);
        }
    }

}
