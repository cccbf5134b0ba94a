/*
 * A 20-pixel-high bar with vertically centred content and its background taken from the theme
 * brush key F4.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Expression.Drawing;
using Microsoft.Expression.Shapes;
using Microsoft.Win32;
using Weldalio.Core;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI.Controls;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class chart_bar : UserControl
    {
        public chart_bar()
        {
            this.Height = 20;
            this.VerticalContentAlignment = VerticalAlignment.Center;
            this.SetBackgroundKey(BrushKeys.F4);
        }
    }
}
