/*
 * Forwards crosshair calls to one CrossLineMask that it owns. These calls show or collapse the
 * whole mask, show or hide the lines, set the label text, move the crosshair and query its state.
 * It also holds a date-time, the last snapped mouse X and a chart group bar type as plain state
 * that callers set and read back.
 */
using System;
using Weldalio.DataVisualization.Interface;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Core;

namespace Weldalio.DataVisualization
{
    public class CrossLineController : ICrossLineController
    {
        CrossLineMask crossLineMask = new CrossLineMask();
        public CrossLineController()
        {


        }

        public void SetMiniMode(bool IsMiniMode)
        {
            crossLineMask.IsMiniMode = IsMiniMode;
        }
        public System.DateTime CurrentDateTime { get; set; }
        public double CrossLineMouseX { get; set; }
        public UIElement GetMask()
        {
            return crossLineMask;
        }

        public void CollapsedMask()
        {
            crossLineMask.Visibility = Visibility.Collapsed;
        }

        public void ShowMask()
        {
            crossLineMask.Visibility = Visibility.Visible;
        }

        public bool IsCrossLineVisible
        {
            // Follows the bottom label only. The mask collapses that label when X is negative, so
            // this reports false even when the horizontal line is showing.
            get { return crossLineMask.slider_x.Visibility == Visibility.Visible; }
        }

        public void HideLines()
        {
            crossLineMask.HideAll();
        }

        public void ShowLines()
        {
            crossLineMask.ShowAll();
        }
        public void ReSetSliderContent(string left, string right, string bottom)
        {
            crossLineMask.ReSetSliderContent(left, right, bottom);
        }

        public void ReSetLocation(Point point)
        {
            crossLineMask.ReSetLocation(point);
            // X goes through the same fix_delta_value the mask applies to the vertical line, so
            // the stored value matches where that line is drawn.
            CrossLineMouseX = ChartHelpers.fix_delta_value(point.X);
        }

        public Point GetCurrentPoint()
        {
            return crossLineMask.GetCurrentPoint();
        }
        public bool IsShowCrossLine()
        {
            return crossLineMask.IsShowCrossLine();
        }
        private ChartGroupBarTypes _chartGroupBarType { get; set; }
        public void SetChartGroupBarType(ChartGroupBarTypes chartGroupBarType)
        {
            _chartGroupBarType = chartGroupBarType;
        }
        public ChartGroupBarTypes GetChartGroupBarType()
        {
            return _chartGroupBarType;
        }

        public bool IsShowDateLine()
        {
            return crossLineMask.IsShowDateLine();
        }
    }

}
