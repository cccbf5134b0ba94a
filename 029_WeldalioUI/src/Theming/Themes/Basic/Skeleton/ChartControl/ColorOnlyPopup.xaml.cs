/*
 * Toggles a color palette popup, draws its outline as a rounded 271-wide path with a small
 * pointer, and relays picked brush keys. ShowPopup converts the anchor border's screen position
 * into device-independent units, using the DPI scale read at construction. It then uses that
 * position to shift the pointer horizontally and to put it on the top or bottom edge.
 * SetSelectedColorBorder passes highlights down to plColor, and LBColorBorderMouseUp sends picks
 * up through ColorBorderMouseUp.
 */
namespace Weldalio.UI.Theming.Themes.Basic.Skeleton.ChartControl
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using Weldalio.DrawLineLib;
    using System.Windows.Forms;

    #region ColorOnlyPopup

    public partial class ColorOnlyPopup : Popup
    {
        /// <summary>
        /// The Red6 default is read once, when the static fields are initialized, and every
        /// instance shares it until a value is set.
        /// </summary>
        public static readonly DependencyProperty BorderInBackgroudProperty =
            DependencyProperty.Register("BorderInBackgroud", typeof(Brush),
                typeof(ColorOnlyPopup), new PropertyMetadata(Theme.Brushes[BrushKeys.Red6]));

        public Brush BorderInBackgroud
        {
            get
            {
                return (Brush)GetValue(BorderInBackgroudProperty);
            }
            set
            {
                SetValue(BorderInBackgroudProperty, value);
            }
        }

        public event Action<string> ColorBorderMouseUp;

        /// <summary>
        /// Converts pixels to device-independent units: 1500 px at a scale of 1.5 gives 1000.
        /// </summary>
        private double _colorPopDpiScale = 1;
        public ColorOnlyPopup()
        {
            InitializeComponent();
            _colorPopDpiScale = WeldalioOSHelpers.GetDpiScale();
        }

        public void ShowPopup(Border border)
        {
            // Flips IsOpen, but the outline below is rebuilt on every call, whether the popup is
            // opening or closing.
            IsOpen = !(IsOpen);
            // Takes the point 24 units below the border's top-left; PointToScreen gives device
            // pixels, which is what Screen.FromPoint expects.
            Point borderPoint = border.PointToScreen(new Point(0, 24));
            System.Windows.Forms.Screen myScreen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)borderPoint.X, (int)borderPoint.Y));
            borderPoint = new Point(borderPoint.X / _colorPopDpiScale, borderPoint.Y / _colorPopDpiScale);
            double myScreenWidth = myScreen.Bounds.Width / _colorPopDpiScale;
            double myScreenHeight = myScreen.Bounds.Height / _colorPopDpiScale;
            // How far a 273-wide span starting at the anchor runs past the screen's right edge. At
            // scale 1, with a 1920-wide screen at X 0, the anchor at 1800 and no offset, this is
            // 273 - 120 = 153, and the pointer shifts right by that much; when the span fits, the
            // value is clamped to 0 below.
            double tmpX = 273 + HorizontalOffset - myScreen.Bounds.X / _colorPopDpiScale - (myScreenWidth - borderPoint.X);
            if (tmpX < 0)
            {
                tmpX = 0;
            }

            // If there are fewer than 300 units from the anchor to the screen bottom (a 1080-high
            // screen with the anchor at 900 leaves 180), the pointer goes on the bottom edge with
            // its tip at y 299; otherwise it sits on the top edge with its tip at y 0.
            if (myScreenHeight - (borderPoint.Y - myScreen.Bounds.Y / _colorPopDpiScale) < 300)
            {
                //Work Area
                PathFigure pathFigured = new PathFigure();
                pathFigured.StartPoint = new Point(5, 5);
                pathFigured.Segments.Add(new LineSegment(new Point(267, 5), true));
                pathFigured.Segments.Add(new ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                pathFigured.Segments.Add(new LineSegment(new Point(271, 290), true));
                pathFigured.Segments.Add(new ArcSegment(new Point(267, 294), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                var polyLineSeg = new PolyLineSegment();
                // The pointer is traced right to left along the bottom edge, with its tip at 25 +
                // tmpX.
                polyLineSeg.Points = new PointCollection(new[] { new Point(30 + tmpX, 294), new Point(25 + tmpX, 299), new Point(20 + tmpX, 294), new Point(5, 294) });
                pathFigured.Segments.Add(polyLineSeg);
                pathFigured.Segments.Add(new ArcSegment(new Point(0, 290), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                pathFigured.Segments.Add(new LineSegment(new Point(0, 9), true));
                pathFigured.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                PathGeometry pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(pathFigured);
                BorderPath.Data = pathGeometry;
            }
            else
            {
                //Main Screen
                PathFigure pathFigured = new PathFigure();
                pathFigured.StartPoint = new Point(5, 5);
                var polyLineSeg = new PolyLineSegment();
                polyLineSeg.Points = new PointCollection(new[] { new Point(20 + tmpX, 5), new Point(25 + tmpX, 0), new Point(30 + tmpX, 5), new Point(267, 5) });
                pathFigured.Segments.Add(polyLineSeg);
                pathFigured.Segments.Add(new ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                pathFigured.Segments.Add(new LineSegment(new Point(271, 290), true));
                pathFigured.Segments.Add(new ArcSegment(new Point(267, 294), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                pathFigured.Segments.Add(new LineSegment(new Point(5, 294), true));
                pathFigured.Segments.Add(new ArcSegment(new Point(0, 290), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                pathFigured.Segments.Add(new LineSegment(new Point(0, 9), true));
                pathFigured.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                PathGeometry pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(pathFigured);
                BorderPath.Data = pathGeometry;
            }
        }

        /// <summary>
        /// With no subscribers this does nothing.
        /// </summary>
        private void LBColorBorderMouseUp(string brushKey)
        {
            ColorBorderMouseUp?.Invoke(brushKey);
        }

        public void SetSelectedColorBorder(string brushKey)
        {
            plColor.SetSelectedColorBorder(brushKey);
        }
    }
    #endregion
}
