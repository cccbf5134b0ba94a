/*
 * Lays out the line-type popup and draws its outline with a pointer notch aimed at the button that
 * opened it. The DPI scale is read once at construction. ShowLineTypePopup toggles IsOpen and
 * converts the button's screen position into device-independent units. It then works out how far
 * the popup would run past the monitor's right edge and rebuilds BorderPath. The notch goes at the
 * top, or at the bottom when fewer than 110 units remain below.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    public partial class LineTypeSelectPopup
    {
        /// <summary>
        /// Set in the constructor and used to divide device-pixel values from PointToScreen and
        /// Screen.Bounds into device-independent units; 1 means no scaling.
        /// </summary>
        private double _lineTypeDpiScale = 1;
        public LineTypeSelectPopup()
        {
            InitializeComponent();
            _lineTypeDpiScale = WeldalioOSHelpers.GetDpiScale();
        }

        public void ShowLineTypePopup(Border border)
        {
            // Flipping IsOpen first lets one call both open and close the popup; the outline is
            // still rebuilt on a closing call.
            this.IsOpen = !this.IsOpen;
            Point borderPoint = border.PointToScreen(new Point(0, 24));
            var screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)borderPoint.X, (int)borderPoint.Y));
            borderPoint = new Point(borderPoint.X / _lineTypeDpiScale, borderPoint.Y / _lineTypeDpiScale);
            var screenWidth = screen.Bounds.Width / _lineTypeDpiScale;
            var screenHeight = screen.Bounds.Height / _lineTypeDpiScale;
            var hw = 102 + this.HorizontalOffset;
            // The overflow past the right edge, clamped at 0, becomes the notch's rightward shift.
            // Example: scale 1.5, a monitor at X 0 and 2880 pixels wide (1920 units), and the
            // anchor at 2700 pixels (1800 units) give room 120 and hw 102. tx is then -18 and
            // clamps to 0.
            var tx = hw - screen.Bounds.X / _lineTypeDpiScale - (screenWidth - borderPoint.X);
            tx = tx < 0 ? 0 : tx;
            var ty = borderPoint.Y;
            PathGeometry pathGeometry;
            // The outline spans y 5 to 104 plus a 5-unit notch. With under 110 units left below
            // the anchor, the notch is drawn on the bottom edge with its apex at (20 + tx, 109).
            if (screenHeight - (ty - screen.Bounds.Y / _lineTypeDpiScale) < 110)
            {
                pathGeometry = new PathGeometry()
                {
                    Figures = {
                            new PathFigure()
                        {
                            StartPoint = new Point(5, 5),
                            Segments = {
                                new LineSegment(new Point(92, 5), true),
                                new ArcSegment(new Point(96, 9),new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true),
                                new LineSegment(new Point(96, 100),true),
                                new ArcSegment(new Point(92, 104),new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true),
                                new PolyLineSegment(new System.Windows.Point[]{
                                    new Point(25+tx, 104), new Point(20+tx, 109), new Point(15+tx, 104), new Point(5, 104)
                                },true),
                                new ArcSegment(new Point(0, 100),new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true),
                                new LineSegment(new Point(0, 9),true),
                                new ArcSegment(new Point(5, 5),new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true),
                            }
                        }
                    }
                };

                BorderPath.Data = pathGeometry;
            }
            else
            {
                // The notch sits on the top edge with its apex at (25 + tx, 0); the body is 96
                // wide from y 5 to 104 with corners of radius 4.
                pathGeometry = new PathGeometry()
                {
                    Figures = {
                        new PathFigure()
                        {
                            StartPoint = new Point(5, 5),
                            Segments = {
                                new PolyLineSegment(new System.Windows.Point[]{
                                    new Point(20+tx, 5), new Point(25+tx, 0), new Point(30+tx, 5), new Point(92, 5)
                                },true),
                                new ArcSegment(new Point(96, 9),new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true),
                                new LineSegment(new Point(96, 100),true),
                                new ArcSegment(new Point(92, 104),new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true),
                                new LineSegment(new Point(5, 104),true),
                                new ArcSegment(new Point(0, 100),new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true),
                                new LineSegment(new Point(0, 9),true),
                                new ArcSegment(new Point(5, 5),new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true),
                            }
                        }
                    }
                };

                BorderPath.Data = pathGeometry;
            }
        }
    }
}
