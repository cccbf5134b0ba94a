/*
 * Shows a colour palette in a popup with a speech-bubble outline that points back at the control
 * that opened it. ShowPopup toggles the popup open or closed, finds the screen under the opener,
 * and redraws BorderPath with a small triangular notch. The notch is moved sideways near the right
 * screen edge and moved to the bottom edge when little room is left below. Colour picks from the
 * inner plColor palette come out through the ColorBorderMouseUp event, and SetSelectedColorBorder
 * passes the current selection back to it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.CompositeControl
{
    public partial class ColorOnlyPopup : Popup
    {
        /// <summary>
        /// Raised with the brush key passed to plColor_BorderMouseUp; FontColorSelectButton
        /// subscribes to it to learn which colour was picked.
        /// </summary>
        public event System.Action<string> ColorBorderMouseUp;

        /// <summary>
        /// Dependency property whose default is the theme's Red6 brush; FontColorSelectButton sets
        /// it to the brush of its current key.
        /// </summary>
        public Brush BorderInBackgroud
        {
            get { return (Brush)GetValue(BorderInBackgroudProperty); }
            set { SetValue(BorderInBackgroudProperty, value); }
        }

        public static readonly DependencyProperty BorderInBackgroudProperty =
                       DependencyProperty.Register("BorderInBackgroud", typeof(Brush), typeof(ColorOnlyPopup), new PropertyMetadata(Theme.Brushes[BrushKeys.Red6]));


        //增加Dpiscale作为考量
        private double _colorPopDpiScale = 1.0;
        /// <summary>
        /// The screen scale factor is read once here, so ShowPopup keeps using that value for this
        /// instance.
        /// </summary>
        public ColorOnlyPopup()
        {
            InitializeComponent();
            _colorPopDpiScale = Weldalio.Util.OS.dpi_scale;
        }

        public void ShowPopup(Border border)
        {
            // Toggles rather than opens, so a second click on the same border closes it; the
            // outline below is rebuilt either way.
            IsOpen = !IsOpen;
            // PointToScreen returns device pixels, which is why the point is matched against
            // Screen bounds first and only then divided by the scale.
            Point point = border.PointToScreen(new Point(0, 24));
            var screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)point.X, (int)point.Y));
            point = new Point(point.X / _colorPopDpiScale, point.Y / _colorPopDpiScale);
            // Screen size in the same scaled units as point, so the two can be compared.
            double width = screen.Bounds.Width / _colorPopDpiScale;
            double height = screen.Bounds.Height / _colorPopDpiScale;
            // Worked example at scale 1 on a screen at X 0 and 1920 wide: point.X 1800 gives xx =
            // 273 - 0 - (1920 - 1800) = 153, so the notch runs from x 173 to 183; point.X 1000
            // gives a negative value, which is clamped to 0.
            double x = 273 + this.HorizontalOffset;
            //调整逻辑，如果出现颜色框超出左侧，将颜色框在屏幕最左侧显示
            double xx = x - screen.Bounds.X / _colorPopDpiScale - (width - point.X);
            if (xx < 0)
            {
                xx = 0;
            }
            // With less than 300 units between the anchor point and the bottom of its screen, the
            // notch goes on the bottom edge; otherwise it goes on the top edge.
            if (height - (point.Y - screen.Bounds.Y / _colorPopDpiScale) < 300)
            {
                PathFigure position1 = new PathFigure();
                position1.StartPoint = new Point(5, 5);
                position1.Segments.Add(new LineSegment(new Point(267, 5), true));
                position1.Segments.Add(new ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                position1.Segments.Add(new LineSegment(new Point(271, 290), true));
                position1.Segments.Add(new ArcSegment(new Point(267, 294), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                var polyLineSegment = new PolyLineSegment();
                // The notch dips from y 294 to 299 at x 25 + xx, so it points downward off the
                // bottom edge.
                polyLineSegment.Points = new PointCollection(new Point[4] { new Point(30 + xx, 294), new Point(25 + xx, 299), new Point(20 + xx, 294), new Point(5, 294) });
                position1.Segments.Add(polyLineSegment);
                position1.Segments.Add(new ArcSegment(new Point(0, 290), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                position1.Segments.Add(new LineSegment(new Point(0, 9), true));
                position1.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                PathGeometry geometry1 = new PathGeometry();
                geometry1.Figures.Add(position1);
                BorderPath.Data = geometry1;
            }
            else
            {
                PathFigure position1 = new PathFigure();
                position1.StartPoint = new Point(5, 5);
                var polyLineSegment = new PolyLineSegment();
                // The notch rises from y 5 to 0 at x 25 + xx, so it points upward off the top
                // edge.
                polyLineSegment.Points = new PointCollection(new Point[4] { new Point(20 + xx, 5), new Point(25 + xx, 0), new Point(30 + xx, 5), new Point(267, 5) });
                position1.Segments.Add(polyLineSegment);
                position1.Segments.Add(new ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                position1.Segments.Add(new LineSegment(new Point(271, 290), true));
                position1.Segments.Add(new ArcSegment(new Point(267, 294), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                position1.Segments.Add(new LineSegment(new Point(5, 294), true));
                position1.Segments.Add(new ArcSegment(new Point(0, 290), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                position1.Segments.Add(new LineSegment(new Point(0, 9), true));
                position1.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                PathGeometry geometry1 = new PathGeometry();
                geometry1.Figures.Add(position1);
                BorderPath.Data = geometry1;
            }
        }

        /// <summary>
        /// Passes the picked brush key on to ColorBorderMouseUp subscribers and does nothing when
        /// there are none.
        /// </summary>
        private void plColor_BorderMouseUp(string brushKey)
        {
            if (this.ColorBorderMouseUp != null)
            {
                this.ColorBorderMouseUp(brushKey);
            }
        }

        /// <summary>
        /// Forwards the key to the inner palette so that it highlights that colour.
        /// </summary>
        public void SetSelectedColorBorder(string brushKey)
        {
            plColor.SetSelectedColorBorder(brushKey);
        }
    }
}
