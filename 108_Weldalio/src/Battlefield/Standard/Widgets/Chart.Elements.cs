/*
 * Defines the axis slots and the contract for chart elements that draw themselves into a plot
 * rectangle.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace Battlefield.Standard.Widgets
{
    public enum AxisPosition
    {
        X, Y, X2, Y2
    }



    public interface IChartElement
    {
        void Plot(DrawingContext dc, Rect plot_area);
        bool IsVisible { get; set; }
    }

}
