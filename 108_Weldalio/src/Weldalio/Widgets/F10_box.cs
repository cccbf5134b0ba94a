// F10_box: the trend chart's simple-F10 box (Chart.xaml.cs makes it over the chart's
// canvas; the chart group shows or hides it, places it above or below the price and gives it the security).
// The company figures that the box summarises come from an F10 source that is not reached here: the box
// names the security it is shown for.
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;

namespace Weldalio.Widgets
{
    public class F10_box : Border
    {
        private readonly TextBlock text = new TextBlock();
        private Security security = Security.BadSecurity;

        public F10_box(ChartCanvas canvas)
        {
            Canvas = canvas;
            Visibility = Visibility.Collapsed;
            HorizontalAlignment = HorizontalAlignment.Left;
            Child = text;
        }

        /// <summary>The chart canvas the box floats over.</summary>
        public ChartCanvas Canvas { get; }

        public Security Security
        {
            get { return security; }
            set
            {
                security = value ?? Security.BadSecurity;
                text.Text = Security.IsNullOrBad(security) ? string.Empty : security.ToString();
            }
        }
    }
}
