/*
 * A Popup that draws its own outline with a pointer notch, using the same geometry as
 * ColorSelectControl's palette popup. ShowPopup toggles IsOpen, then picks the notch edge and its
 * horizontal shift from the anchor point's place on its screen. It converts between device pixels
 * and WPF units with the DPI scale read at construction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Weldalio.Util;
using WinF = System.Windows.Forms;
using Weldalio.Sdk;
using System.Drawing;
using Weldalio.UI;
using Weldalio.Sdk.Misc;
using Point = System.Windows.Point;
using OS = Weldalio.Sdk.Misc.OS;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// ColorSelectorPopup.xaml 的交互逻辑
    /// </summary>
    public partial class ColorSelectorPopup : Popup
    {
        private double _dpiScale = 1.0;

        public ColorSelectorPopup()
        {
            InitializeComponent();
            // The scale comes from OS.dpi_scale rather than a GDI query; all screen sizes below
            // are divided by it.
            _dpiScale = OS.dpi_scale;
        }
       
        public void ShowPopup()
        {
            // Toggles, so a second call closes the popup; the outline is still rebuilt either way.
            this.IsOpen = !IsOpen;
            // Point 24 units below the popup origin, in screen device pixels; dividing by the
            // scale gives the WPF-unit position compared with the screen's scaled bounds.
            var pointInWpf = this.PointToScreen(new Point(0, 24));
            var pointInWin = new Point(pointInWpf.X / _dpiScale, pointInWpf.Y / _dpiScale);
            // The screen lookup uses device pixels, hence the unscaled point.
            var screensByHwnd = WinF.Screen.FromPoint(new System.Drawing.Point((int)pointInWpf.X, (int)pointInWpf.Y));          
            double maxWidth = screensByHwnd.Bounds.Width / _dpiScale;
            double maxHeight = screensByHwnd.Bounds.Height / _dpiScale;
            double offsetOrg = 273 + this.HorizontalOffset;
            // Overrun past the screen's right edge: needed width 273 + HorizontalOffset minus the
            // room between the anchor and that edge, floored at 0 below.
            double offset = offsetOrg - screensByHwnd.Bounds.X / _dpiScale - (maxWidth - pointInWin.X);
            if (offset < 0)
            {
                offset = 0;
            }
            // Under 300 units of room below the anchor puts the notch on the bottom edge;
            // otherwise it goes on top.
            if ((maxHeight - (pointInWin.Y - screensByHwnd.Bounds.Y / _dpiScale)) < 300)
            {
                PathFigure tempPathFigure = new PathFigure();

                tempPathFigure.StartPoint = new Point(5, 5);
                tempPathFigure.Segments.Add(new LineSegment(new Point(267, 5), true));
                tempPathFigure.Segments.Add(new ArcSegment(new Point(271, 9), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                tempPathFigure.Segments.Add(new LineSegment(new Point(271, 290), true));
                tempPathFigure.Segments.Add(new ArcSegment(new Point(267, 294), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                // Bottom notch: tip at (25 + offset, 299), base from 30 + offset to 20 + offset on
                // y 294, traced right to left.
                Point[] points = { new Point(30+offset, 294), new Point(25+offset, 299), new Point(20+offset, 294), new Point(5, 294) };
                PolyLineSegment polyLineSegment = new PolyLineSegment();
                polyLineSegment.Points = new PointCollection(points);
                tempPathFigure.Segments.Add(polyLineSegment);
                tempPathFigure.Segments.Add(new ArcSegment(new Point(0, 290), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                tempPathFigure.Segments.Add(new LineSegment(new Point(0, 9), true));
                tempPathFigure.Segments.Add(new ArcSegment(new Point(5, 5), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                PathGeometry tempGeometry = new PathGeometry();
                tempGeometry.Figures.Add(tempPathFigure);
                this.BorderPath.Data = tempGeometry;
            }
            else
            {
                PathFigure tempPathFigure = new PathFigure();
                tempPathFigure.StartPoint = new Point(5, 5);

                // Top notch: tip at (25 + offset, 0), base on y 5, traced left to right.
                Point[] points = { new Point(20+offset, 5), new Point(25 + offset, 0), new Point(30 + offset, 5), new Point(267, 5) };

                PolyLineSegment polyLineSegment = new PolyLineSegment();
                polyLineSegment.Points = new PointCollection(points);
                tempPathFigure.Segments.Add(polyLineSegment);
                    
                tempPathFigure.Segments.Add(new ArcSegment(new Point(271, 9), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                tempPathFigure.Segments.Add(new LineSegment(new Point(271, 290), true));
                tempPathFigure.Segments.Add(new ArcSegment(new Point(267, 294), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                tempPathFigure.Segments.Add(new LineSegment(new Point(5, 294), true));
                tempPathFigure.Segments.Add(new ArcSegment(new Point(0, 290), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                tempPathFigure.Segments.Add(new LineSegment(new Point(0, 9), true));
                tempPathFigure.Segments.Add(new ArcSegment(new Point(5, 5), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                PathGeometry tempGeometry = new PathGeometry();
                tempGeometry.Figures.Add(tempPathFigure);
                this.BorderPath.Data = tempGeometry;
            }
        }
    }
}
