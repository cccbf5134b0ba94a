using System;
using System.Windows;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The crosshair of a chart group: its lines, sliders and mask, and where it points.
    /// </summary>
    public interface ICrossLineController
    {
        DateTime CurrentDateTime { get; set; }

        void CollapsedMask();

        void ShowMask();

        void HideLines();

        void ShowLines();

        void ReSetSliderContent(string left, string right, string bottom);

        void ReSetLocation(Point point);

        Point GetCurrentPoint();

        bool IsShowCrossLine();

        bool IsShowDateLine();

        ChartGroupBarTypes GetChartGroupBarType();

        /// <summary>
        /// The x of the crosshair's vertical line.
        /// </summary>
        double CrossLineMouseX { get; set; }

        /// <summary>
        /// The element the crosshair and its sliders stand on, over the charts.
        /// </summary>
        UIElement GetMask();
    }
}
