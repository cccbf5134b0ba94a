/*
 * Shows a popup for choosing a font size. The popup is toggled open or closed next to a given
 * border, and its outline is redrawn on every call. ShowFontSizeSelectPopup divides the border's
 * anchor point and its screen's bounds by a scale factor read once at construction, so both use
 * the same units. It then picks one of two outlines: a rounded box with a small arrow on top, or
 * the same box with the arrow on the bottom when less than 243 units remain below the anchor. The
 * arrow moves right when the anchor sits near the screen's right edge.
 */
using Weldalio.DrawLineLib;
using Weldalio.UI;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using WindowsGeometry = System.Windows.Media.Geometry;
using WindowsSize = System.Windows.Size;
using WinForms = System.Windows.Forms;

namespace Weldalio.UI.Theming.Themes.Basic.Skeleton.ChartControl
{
    /// <summary>
    /// The popup for selecting a font size
    /// </summary>
    public partial class FontSizeSelectPopup : Popup
    {
        /// <summary>
        /// Divisor applied to every screen coordinate and bound; it stays 1 until the constructor
        /// replaces it.
        /// </summary>
        private double _fontSizeSelectDpiScale = 1;

        public FontSizeSelectPopup()
        {
            InitializeComponent();

            _fontSizeSelectDpiScale = WeldalioOSHelpers.GetDpiScale();
        }

        public void ShowFontSizeSelectPopup(System.Windows.Controls.Border border)
        {
            // Visibility is toggled first, so the outline below is rebuilt even on a call that
            // closes the popup.
            IsOpen = !IsOpen;

            // The anchor is 24 units below the border's top-left corner, and the screen containing
            // that point supplies the bounds for both placement checks.
            Point point = border.PointToScreen(new Point(0, 24));
            WinForms.Screen screen = WinForms.Screen.FromPoint(new System.Drawing.Point((int)point.X, (int)point.Y));
            point = new Point(point.X / _fontSizeSelectDpiScale, point.Y / _fontSizeSelectDpiScale);

            double screenWidth = screen.Bounds.Width / _fontSizeSelectDpiScale;
            double screenHeight = screen.Bounds.Height / _fontSizeSelectDpiScale;

            // Position of the arrow
            double arrowPositionX = 50 + HorizontalOffset;
            // Equals 50 + HorizontalOffset minus the distance from the anchor to the screen's
            // right edge. Example at scale 1 on a 1920-wide screen at X 0 with offset 0: anchor X
            // 1900 gives 50 - 20 = 30, so the arrow moves 30 right. Anchor X 1000 gives a negative
            // value, which is clamped to 0 below.
            double arrowPositionXOffset = arrowPositionX - screen.Bounds.X / _fontSizeSelectDpiScale - (screenWidth - point.X);
            if (arrowPositionXOffset < 0)
            {
                arrowPositionXOffset = 0;
            }
            // Measures the room left below the anchor on this screen; 243 is the full outline
            // height, with the box reaching y 237 and the arrow y 242. Example: a 1080-high screen
            // at Y 0 with anchor Y 900 leaves 180, so the bottom-arrow outline is used.
            if (screenHeight - (point.Y - screen.Bounds.Y / _fontSizeSelectDpiScale) < 243)
            {
                #region not enough room below the current position, arrow at the bottom
                // Traced clockwise from the top-left: top edge, right side, then the bottom edge,
                // where the arrow dips to y 242 with its tip at x 25 + offset. Arcs of radius 4
                // round each corner.
                var pathFigure = new PathFigure();
                pathFigure.StartPoint = new Point(5, 5);
                pathFigure.Segments.Add(new LineSegment(new Point(44, 5), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(48, 9), new WindowsSize(4, 4), 0, false, SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new LineSegment(new Point(48, 233), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(44, 237), new WindowsSize(4, 4), 0, false, SweepDirection.Clockwise, true));
                Point[] pathPoints = new[] { new Point(30 + arrowPositionXOffset, 237), new Point(25 + arrowPositionXOffset, 242), new Point(20 + arrowPositionXOffset, 237), new Point(5, 237) };
                PolyLineSegment polyLineSegment = new PolyLineSegment();
                polyLineSegment.Points = new PointCollection(pathPoints);
                pathFigure.Segments.Add(polyLineSegment);
                pathFigure.Segments.Add(new ArcSegment(new Point(0, 233), new WindowsSize(4, 4), 0, false, SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new LineSegment(new Point(0, 9), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(5, 5), new WindowsSize(4, 4), 0, false, SweepDirection.Clockwise, true));
                var pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(pathFigure);

                this.BorderPath.Data = pathGeometry;

                #endregion

                // Returning here keeps the top-arrow outline below from replacing this one.
                return;
            }

            #region enough room below the current position, arrow at the top
            // Same 48-wide box, but the arrow rises to y 0 on the top edge with its tip at x 25 +
            // offset.
            var pathFigureTop = new PathFigure();
            pathFigureTop.StartPoint = new Point(5, 5);
            Point[] pathPointsTop = new[] { new Point(20 + arrowPositionXOffset, 5), new Point(25 + arrowPositionXOffset, 0), new Point(30 + arrowPositionXOffset, 5), new Point(44, 5) };
            PolyLineSegment polyLineSegmentTop = new PolyLineSegment();
            polyLineSegmentTop.Points = new PointCollection(pathPointsTop);
            pathFigureTop.Segments.Add(polyLineSegmentTop);
            pathFigureTop.Segments.Add(new ArcSegment(new Point(48, 9), new WindowsSize(4, 4), 0, false, SweepDirection.Clockwise, true));
            pathFigureTop.Segments.Add(new LineSegment(new Point(48, 233), true));
            pathFigureTop.Segments.Add(new ArcSegment(new Point(44, 237), new WindowsSize(4, 4), 0, false, SweepDirection.Clockwise, true));
            pathFigureTop.Segments.Add(new LineSegment(new Point(5, 237), true));
            pathFigureTop.Segments.Add(new ArcSegment(new Point(0, 233), new WindowsSize(4, 4), 0, false, SweepDirection.Clockwise, true));
            pathFigureTop.Segments.Add(new LineSegment(new Point(0, 9), true));
            pathFigureTop.Segments.Add(new ArcSegment(new Point(5, 5), new WindowsSize(4, 4), 0, false, SweepDirection.Clockwise, true));
            var pathGeometryTop = new PathGeometry();
            pathGeometryTop.Figures.Add(pathFigureTop);

            this.BorderPath.Data = pathGeometryTop;
            #endregion
        }
    }
}
