/*
 * Toggles the line thickness popup and redraws its outline to fit the monitor under the anchor
 * border. ShowThicknessPopup finds that monitor from a point just below the border and converts
 * pixel values to device-independent units with the scale read in the constructor. From these it
 * works out how far right the arrow notch must slide and whether the notch sits on the top or
 * bottom edge, then writes a new PathGeometry into BorderPath.Data.
 */
using System.Windows;
using Weldalio.Util;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// LineThicknessSelectPopup.xaml 的交互逻辑
    /// </summary>
    public partial class LineThicknessSelectPopup
    {
        /// <summary>
        /// Divisor that turns the pixel values from PointToScreen and Screen.Bounds into
        /// device-independent units; it starts at 1, so the arithmetic is unchanged until the
        /// constructor replaces it.
        /// </summary>
        private double _lineThicknessDpiScale = 1;

        public LineThicknessSelectPopup()
        {
            InitializeComponent();
            _lineThicknessDpiScale = OS.dpi_scale;
        }

        public void ShowThicknessPopup(System.Windows.Controls.Border border)
        {
            // The open state flips before the outline is rebuilt, so a call that closes the popup
            // still recomputes the geometry.
            this.IsOpen = !this.IsOpen;

            // Screen pixels of a point 24 units below the border's top-left corner;
            // Screen.FromPoint picks the monitor containing it, and that monitor's edges are the
            // ones tested below.
            Point borderPoint = border.PointToScreen(new Point(0, 24));
            var screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)borderPoint.X, (int)borderPoint.Y));
            borderPoint = new Point(borderPoint.X / _lineThicknessDpiScale, borderPoint.Y / _lineThicknessDpiScale);

            var width = screen.Bounds.Width / _lineThicknessDpiScale;
            var height = screen.Bounds.Height / _lineThicknessDpiScale;
            // Equals 102 plus the offset, minus the space from the point to the monitor's right
            // edge, i.e. how far the popup would run past that edge. Example: scale 1, monitor at
            // X 0 and 1920 wide, point at X 1850, offset 0: 102 - 70 = 32, so the notch moves 32
            // units right.
            var offX = 102 + this.PalettePop.HorizontalOffset - screen.Bounds.X / _lineThicknessDpiScale - (width - borderPoint.X);
            if (offX < 0)
            {
                offX = 0;
            }

            // With fewer than 145 units between the point and the monitor's bottom, the notch goes
            // on the bottom edge pointing down; otherwise it goes on the top edge pointing up.
            if (height - (borderPoint.Y - screen.Bounds.Y / _lineThicknessDpiScale) < 145)
            {
                // Clockwise outline of a box 96 wide from y 5 to 139 with corners of size 4; the
                // bottom edge runs right to left and breaks for a notch whose tip is at (20 +
                // offX, 144).
                var pathFigure = new System.Windows.Media.PathFigure();
                pathFigure.StartPoint = new Point(5, 5);
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(92, 5), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(96, 9), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(96, 135), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(92, 139), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                Point[] points = { new Point(25 + offX, 139), new Point(20 + offX, 144), new Point(15 + offX, 139), new Point(5, 139) };
                System.Windows.Media.PolyLineSegment polyLine = new System.Windows.Media.PolyLineSegment();
                polyLine.Points = new System.Windows.Media.PointCollection(points);
                pathFigure.Segments.Add(polyLine);
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(0, 135), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(0, 9), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(5, 5), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                var pathGeometry = new System.Windows.Media.PathGeometry();
                pathGeometry.Figures.Add(pathFigure);
                this.BorderPath.Data = pathGeometry;
            }
            else
            {
                // Same box, but the top edge carries the notch with its tip at (25 + offX, 0);
                // with offX 32 the notch spans x 52 to 62.
                var pathFigure = new System.Windows.Media.PathFigure();
                pathFigure.StartPoint = new Point(5, 5);
                Point[] points = { new Point(20 + offX, 5), new Point(25 + offX, 0), new Point(30 + offX, 5), new Point(92, 5) };
                System.Windows.Media.PolyLineSegment polyLine = new System.Windows.Media.PolyLineSegment();
                polyLine.Points = new System.Windows.Media.PointCollection(points);
                pathFigure.Segments.Add(polyLine);
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(96, 9), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(96, 135), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(92, 139), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(5, 139), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(0, 135), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(0, 9), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(5, 5), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                var pathGeometry = new System.Windows.Media.PathGeometry();
                pathGeometry.Figures.Add(pathFigure);
                this.BorderPath.Data = pathGeometry;
            }
        }
    }
}
