/*
 * Positions and outlines the thickness-choice popup so its pointer notch lines up with the button
 * that opened it. The constructor reads the DPI scale once. ShowThicknessPopup toggles IsOpen and
 * converts the button's screen position to device-independent units. It then measures how far the
 * popup would run past the monitor's right edge and redraws BorderPath. The notch goes on top, or
 * on the bottom when there is too little room below.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    public partial class LineThicknessSelectPopup
    {
        /// <summary>
        /// Divisor that turns the device-pixel values from PointToScreen and Screen.Bounds into
        /// device-independent units; 1 means no scaling.
        /// </summary>
        private double _lineThicknessDpiScale = 1;
        public LineThicknessSelectPopup()
        {
            InitializeComponent();
            _lineThicknessDpiScale = WeldalioOSHelpers.GetDpiScale();
        }

        public void ShowThicknessPopup(Border border)
        {
            // IsOpen is flipped first, so one call both opens and closes the popup; the outline
            // below is rebuilt on a closing call too.
            IsOpen = !IsOpen;
            // The anchor is the point 24 units below the border's top-left corner;
            // Screen.FromPoint then picks the monitor that holds it.
            Point borderPoint = border.PointToScreen(new Point(0, 24));
            var screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)borderPoint.X, (int)borderPoint.Y));
            borderPoint = new Point(borderPoint.X / _lineThicknessDpiScale, borderPoint.Y / _lineThicknessDpiScale);
            var screenWidth = screen.Bounds.Width / _lineThicknessDpiScale;
            var screenHeight = screen.Bounds.Height / _lineThicknessDpiScale;

            var hw = 102 + HorizontalOffset;
            // tx is how far a popup hw wide, starting at the anchor, would reach past the
            // monitor's right edge. Example: scale 1, a monitor at X 0 that is 1920 wide, the
            // anchor at X 1850 and no offset give hw 102 and room 70, so tx is 32 and the notch
            // moves right by 32.
            var tx = hw - screen.Bounds.X / _lineThicknessDpiScale - (screenWidth - borderPoint.X);
            tx = tx < 0 ? 0 : tx;
            var ty = borderPoint.Y;
            PathGeometry pathGeometry;
            // This is the space left below the anchor on this monitor. Under 145 units, about the
            // outline's full height, the notch is drawn on the bottom edge pointing down. Example:
            // a 1080-high monitor at Y 0 with the anchor at Y 1000 leaves 80, so this branch is
            // taken.
            if (screenHeight - (ty - screen.Bounds.Y / _lineThicknessDpiScale) < 145)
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
                                new LineSegment(new Point(96, 135),true),
                                new ArcSegment(new Point(92, 139),new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true),
                                new PolyLineSegment(new System.Windows.Point[]{
                                    new Point(25+tx, 139), new Point(20+tx, 144), new Point(15+tx, 139), new Point(5, 139)
                                },true),
                                new ArcSegment(new Point(0, 135),new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true),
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
                // With enough room below, the notch sits on the top edge with its apex at (25 +
                // tx, 0), over a body 96 wide from y 5 to 139 with corners of radius 4.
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
                                new LineSegment(new Point(96, 135),true),
                                new ArcSegment(new Point(92, 139),new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true),
                                new LineSegment(new Point(5, 139),true),
                                new ArcSegment(new Point(0, 135),new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true),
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
