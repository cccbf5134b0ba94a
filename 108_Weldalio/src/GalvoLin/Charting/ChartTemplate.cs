/*
 * Abstract WPF control that pairs one chart with a layout supplied by a subclass through
 * CreateLayout. Construction only stores the chart and waits for Loaded, and the first Loaded
 * builds the layout and makes it the control's content.
 */
using Weldalio.Sdk;
using System;
using System.Windows;
using System.Windows.Controls;

namespace GalvoLin.Charting
{
    public abstract class ChartTemplate : UserControl
    {
        public abstract string TemplateName { get; }

        public abstract TemplateStyle TemplateStyle { get; set; }

        public ChartPack Chart { get; private set; }

        public ChartTemplate(ChartPack chart)
        {
            // A null chart throws here, and the setter is private, so Chart is never null after
            // construction.
            Chart = chart ?? throw new ArgumentNullException();
            Loaded += ChartTemplate_Loaded;
        }

        public abstract FrameworkElement CreateLayout();

        /// <summary>
        /// Detaches the chart from its parent container so it can be hosted elsewhere; a Panel
        /// parent keeps its other children.
        /// </summary>
        public virtual void Separate()
        {
            if (Chart.Parent is UserControl container)
            {
                container.Content = null;
            }
            else if (Chart.Parent is Panel panel)
            {
                panel.Children.Remove(Chart);
            }
            else if (Chart.Parent is Decorator decorator)
            {
                decorator.Child = null;
            }
        }

        private void ChartTemplate_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler is removed first, so unloading and reloading the control does not build
            // the layout again.
            Loaded -= ChartTemplate_Loaded;
            Content = CreateLayout();
        }
    }
}
