/*
 * Popup for choosing a colour and an opacity. It forwards the inner palette's colour clicks as
 * ColorBorderMouseUp. Each call to ShowPopup redraws its frame outline with a small pointer arrow.
 * The outline depends on where the anchor border sits on its monitor, measured in
 * device-independent units using a DPI scale read once in the constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// ColorAndOpacityPopup.xaml 的交互逻辑
    /// </summary>
    public partial class ColorAndOpacityPopup : Popup
    {
        public event Action<string> ColorBorderMouseUp;

        public Brush BorderInBackgroud {
            get { return (Brush)GetValue(BorderInBackgroudProperty); }
            set { SetValue(BorderInBackgroudProperty, value); }
        }
        public static readonly DependencyProperty BorderInBackgroudProperty =
            DependencyProperty.Register("BorderInBackgroud", typeof(Brush), typeof(ColorAndOpacityPopup), new PropertyMetadata(Theme.Brushes["Brush.Red6"]));

        /// <summary>
        /// Divisor from device pixels to WPF units; stays 1 until the constructor reads the real
        /// value.
        /// </summary>
        private double _colorOpacityDpiScale = 1;

        public ColorAndOpacityPopup()
        {
            InitializeComponent();
            _colorOpacityDpiScale = WeldalioOSHelpers.GetDpiScale();
            PLColor.BorderMouseUp += PLColor_BorderMouseUp;
        }

        private void PLColor_BorderMouseUp(string brushKey)
        {
            ColorBorderMouseUp?.Invoke(brushKey);
        }

        //see: https://social.msdn.microsoft.com/Forums/vstudio/en-US/78dfd454-e849-4596-9b75-6b33a5dc9857/positioning-popup-windows-wpf?forum=wpf
        public void ShowPopup(Border border)
        {
            // Opening and closing share this call, and the outline is rebuilt either way. The
            // point 24 units below the border's top-left corner, in screen pixels, is divided by
            // the DPI scale, and Screen.FromPoint picks the monitor holding it.
            IsOpen = !IsOpen;
            Point transdPoint = border.PointToScreen(new Point(0, 24));
            var screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)transdPoint.X, (int)transdPoint.Y));
            Point location = new Point(transdPoint.X / _colorOpacityDpiScale, transdPoint.Y / _colorOpacityDpiScale);

            double screenWidth = screen.Bounds.Width / _colorOpacityDpiScale;
            double screenHeight = screen.Bounds.Height / _colorOpacityDpiScale;

            double contentMidpoint = 273 + HorizontalOffset;
            // This is 273 plus HorizontalOffset, minus the room left to the monitor's right edge,
            // so the arrow moves right by the amount that width passes the edge. Example at scale
            // 1 on a monitor at X 0 with width 1920: location.X 1800 gives 273 - 120 = 153, and
            // location.X 1000 gives a negative value, clamped to 0.
            double arrowTriangleSize = contentMidpoint - screen.Bounds.X / _colorOpacityDpiScale - (screenWidth - location.X);
            if (arrowTriangleSize < 0)
            {
                arrowTriangleSize = 0;
            }

            // With less than 370 units between the point and the monitor's bottom, the arrow goes
            // on the bottom edge, pointing down to y 369; otherwise it sits on the top edge,
            // pointing up to y 0.
            if (screenHeight - (location.Y - screen.Bounds.Y / _colorOpacityDpiScale) < 370)
            {
                // The box spans x 0 to 271 and y 5 to 364 with 4-unit rounded corners; the arrow
                // is 10 wide and 5 tall, starting at x 20 plus the shift.
                PathFigure figure = new PathFigure();
                figure.StartPoint = new Point(5, 5);
                figure.Segments.Add(new LineSegment(new Point(267, 5), true));
                figure.Segments.Add(new ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(271, 360), true));
                figure.Segments.Add(new ArcSegment(new Point(267, 364), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                Point[] point = new Point[]{new Point(30+ arrowTriangleSize, 364),
                                            new Point(25+ arrowTriangleSize, 369),
                                            new Point(20+ arrowTriangleSize, 364),
                                            new Point(5, 364)};
                var polyLineSegment = new PolyLineSegment();
                polyLineSegment.Points = new PointCollection(point);
                figure.Segments.Add(polyLineSegment);
                figure.Segments.Add(new ArcSegment(new Point(0, 360), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(0, 9), true));
                figure.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                PathGeometry pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(figure);
                BorderPath.Data = pathGeometry;
            }
            else
            {
                // Same box, with the arrow on the top edge instead.
                PathFigure figure = new PathFigure();
                figure.StartPoint = new Point(5, 5);
                Point[] point = new Point[]{new Point(20 + arrowTriangleSize, 5),
                                            new Point(25 + arrowTriangleSize, 0),
                                            new Point(30+ arrowTriangleSize, 5),
                                            new Point(267, 5)};
                var polyLineSegment = new PolyLineSegment();
                polyLineSegment.Points = new PointCollection(point);
                figure.Segments.Add(polyLineSegment);
                figure.Segments.Add(new ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(271, 360), true));
                figure.Segments.Add(new ArcSegment(new Point(267, 364), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(5, 364), true));
                figure.Segments.Add(new ArcSegment(new Point(0, 360), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(0, 9), true));
                figure.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                PathGeometry pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(figure);
                BorderPath.Data = pathGeometry;
            }
        }

        public void SetSelectedColorBorder(string brushKey)
        {
            // Null or empty keys keep the palette's current selection.
            if (!string.IsNullOrEmpty(brushKey))
            {
                PLColor.SetSelectedColorBorder(brushKey);
            }

        }
    }

}
