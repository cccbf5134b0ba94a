/*
 * Shapes a popup's bubble border so its pointer lines up with the popup's position and stays on
 * screen. ShowPopup flips the popup's open state and takes the point 24 units below its top-left
 * corner in screen pixels. It converts that point and the containing screen's bounds to
 * device-independent units with _dpiScale. From these it builds a new PathGeometry for BorderPath:
 * a 271 by 364 outline with corner arcs of size 4 and a small triangular notch. The notch sits on
 * the top or bottom edge and moves right when the screen's right edge is close.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk.Misc;
using Weldalio.Util;
using OS = Weldalio.Sdk.Misc.OS;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// ColorAndOpacityPopup.xaml 的交互逻辑
    /// </summary>
    public partial class ColorAndOpacityPopup
    {
        /// <summary>
        /// Divisor from screen pixels to device-independent units. The constructor replaces the
        /// default of 1 with OS.dpi_scale, so a scale of 1.5 turns 1800 pixels into 1200 units.
        /// </summary>
        private double _dpiScale = 1;

        #region Constructor method
        /// <summary>
        /// 颜色选择器组件构造函数
        /// </summary>
        public ColorAndOpacityPopup()
        {
            InitializeComponent();
            this._dpiScale = OS.dpi_scale; //使用 OS.dpi_scale 值替代
        }
        #endregion


        public void ShowPopup()
        {
            // The open state flips first, so one call opens and the next closes, and the border is
            // rebuilt on both calls.
            this.IsOpen = !this.IsOpen;

            var point = this.PointToScreen(new Point(0, 24));
            // The screen is looked up with the device-pixel point, cast to whole pixels by
            // truncation.
            var scr = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)point.X, (int)point.Y));
            // From here on positions are in device-independent units, and the screen bounds below
            // get the same division so the two can be compared.
            point = new Point(point.X / _dpiScale, point.Y / _dpiScale);
            var maxWidth = scr.Bounds.Width / _dpiScale;
            var maxHeight = scr.Bounds.Height / _dpiScale;
            var offset = 273 + HorizontalOffset - scr.Bounds.X / _dpiScale;
            // offsetX is how far 273 plus HorizontalOffset overshoots the room between the point
            // and the screen's right edge. At scale 1 on a 1920-wide screen at X 0, point.X 1800
            // leaves 120, so offsetX = 273 - 120 = 153.
            var offsetX = offset - (maxWidth - point.X);
            // When there is enough room the overshoot is negative and is clamped to 0, which keeps
            // the notch at x 20 to 30.
            if (offsetX < 0)
            {
                offsetX = 0;
            }
            // This is the space from the point down to the screen's bottom edge. A 1080-high
            // screen at Y 0 with point.Y 800 leaves 280, which is under 370, so the notch goes on
            // the bottom edge.
            if ((maxHeight - (point.Y - scr.Bounds.Y / _dpiScale)) < 370)
            {
                PathFigure pathFigure = new PathFigure();
                pathFigure.StartPoint = new Point(5, 5);
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(267, 5), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(271, 9), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(271, 360), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(267, 364), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                // The bottom edge is drawn right to left, so the notch runs from x 30+offsetX down
                // to a tip at y 369 and back up at x 20+offsetX.
                pathFigure.Segments.Add(
                    new System.Windows.Media.PolyLineSegment()
                    {
                        Points = new PointCollection()
                        {//绘制起点和draw the start point and 结束点的连线the connect of end point
                            new Point(30+offsetX,364),
                            new Point(25+offsetX,369),
                            new Point(20+offsetX,364),
                            new Point(5,364)
                        }
                    }
                    );
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(0, 360), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(0, 9), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(5, 5), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));

                var pathGeometry = new System.Windows.Media.PathGeometry();
                pathGeometry.Figures.Add(pathFigure);
                this.BorderPath.Data = pathGeometry;
            }
            else
            {
                PathFigure pathFigure = new PathFigure();
                pathFigure.StartPoint = new Point(5, 5);
                // For the top-edge notch the outline rises from y 5 to a tip at y 0 and comes back
                // down before reaching the top-right corner.
                pathFigure.Segments.Add(
                    new System.Windows.Media.PolyLineSegment()
                    {
                        Points = new PointCollection()
                        {//绘制起点和draw the start point and 结束点的连线the connect of end point
                            new Point(20+offsetX,5),
                            new Point(25+offsetX,0),
                            new Point(30+offsetX,5),
                            new Point(267,5)
                        }
                    }
                    );
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(271, 9), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(271, 360), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(267, 364), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(5, 364), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(0, 360), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(0, 9), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(5, 5), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));

                var pathGeometry = new System.Windows.Media.PathGeometry();
                pathGeometry.Figures.Add(pathFigure);
                this.BorderPath.Data = pathGeometry;
            }
        }
    }
}
