/*
 * Shows a popup and reshapes its border outline so a small pointer notch sits where the popup
 * meets its anchor. ShowPopup toggles IsOpen and finds the monitor under a point 24 units below
 * the popup's origin. It scales that point by the factor read at construction, then chooses the
 * notch's edge and shift before giving the geometry to BorderPath.
 */
using Weldalio.UI;
using Weldalio.Util;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// ColorSelectorPopup.xaml 的交互逻辑
    /// </summary>
    public partial class ColorSelectorPopup : Popup
    {
        /// <summary>
        /// Divisor from physical pixels to WPF units, replaced by OS.dpi_scale in the constructor;
        /// at 1.5 a screen X of 1500 becomes 1000.
        /// </summary>
        private double _dpiScale = 1;
        public ColorSelectorPopup()
        {
            InitializeComponent();
            _dpiScale = OS.dpi_scale;
        }

        public void ShowPopup()
        {
            // Toggles rather than opens, so a second call closes the popup, and the outline is
            // still rebuilt on that closing call.
            this.IsOpen = !this.IsOpen;
            Point pOS = this.PointToScreen(new Point(0, 24));

            // Screen.FromPoint works in physical pixels, so the monitor is found before the popup
            // point is scaled.
            var scr = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)pOS.X, (int)pOS.Y));

            pOS = new Point(pOS.X / _dpiScale, pOS.Y / _dpiScale);

            var scr_with = scr.Bounds.Width / _dpiScale;//水平副屏的大小（有多宽）
            var scr_Height = scr.Bounds.Height / _dpiScale;//垂直副屏的大小(有多高）

            // Notch shift is 273 plus HorizontalOffset minus the point's distance to the monitor's
            // right edge. With scale 1, monitor X 0, width 1920, offset 0 and point X 1800, that
            // is 273 - 120 = 153, putting the tip at x 178. At point X 1000 the result is
            // negative, so it is clamped to 0 and the tip sits at x 25.
            var doubleId = 273 + HorizontalOffset;
            var horizontalOffsetX = doubleId - scr.Bounds.X / _dpiScale - (scr_with - pOS.X);
            if (horizontalOffsetX < 0)
            {
                horizontalOffsetX = 0;
            }
            // With under 300 units below the point, the notch goes on the bottom edge, pointing
            // down to y 299. Otherwise it goes on the top edge, pointing up to y 0.
            if (scr_Height - (pOS.Y - scr.Bounds.Y / _dpiScale) < 300)
            {
                // Clockwise box 271 wide with radius-4 corner arcs; the polyline carries the
                // bottom edge leftward through the notch.
                PathFigure star = new PathFigure();
                star.StartPoint = new Point(5, 5);
                star.Segments.Add(new LineSegment(new Point(267, 5), true));
                star.Segments.Add(new ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                star.Segments.Add(new LineSegment(new Point(271, 290), true));
                star.Segments.Add(new ArcSegment(new Point(267, 294), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                Point[] linePoints = new Point[] { new Point(30 + horizontalOffsetX, 294), new Point(25 + horizontalOffsetX, 299), new Point(20 + horizontalOffsetX, 294), new Point(5, 294) };
                PolyLineSegment polyLineSegment = new PolyLineSegment();
                polyLineSegment.Points = new PointCollection(linePoints);
                star.Segments.Add(polyLineSegment);
                star.Segments.Add(new ArcSegment(new Point(0, 290), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                star.Segments.Add(new LineSegment(new Point(0, 9), true));
                star.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                PathGeometry pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(star);
                this.BorderPath.Data = pathGeometry;
            }
            else
            {
                PathFigure star = new PathFigure();
                star.StartPoint = new Point(5, 5);
                Point[] linePoints = new Point[] { new Point(20 + horizontalOffsetX, 5), new Point(25 + horizontalOffsetX, 0), new Point(30 + horizontalOffsetX, 5), new Point(267, 5) };
                PolyLineSegment polyLineSegment = new PolyLineSegment();
                polyLineSegment.Points = new PointCollection(linePoints);
                star.Segments.Add(polyLineSegment);
                star.Segments.Add(new ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                star.Segments.Add(new LineSegment(new Point(271, 290), true));
                star.Segments.Add(new ArcSegment(new Point(267, 294), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                star.Segments.Add(new LineSegment(new Point(5, 294), true));
                star.Segments.Add(new ArcSegment(new Point(0, 290), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                star.Segments.Add(new LineSegment(new Point(0, 9), true));
                star.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                PathGeometry pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(star);
                this.BorderPath.Data = pathGeometry;
            }
        }
    }
}
