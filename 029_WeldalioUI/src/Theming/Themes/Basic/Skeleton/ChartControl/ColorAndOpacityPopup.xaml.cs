/*
 * Draws the outline of the colour-and-opacity popup with a small arrow that points back at the
 * border it was opened from. ShowPopup toggles the popup and finds where that border sits on its
 * monitor. It then rebuilds BorderPath with the arrow on the top or bottom edge, depending on the
 * room left below. Palette clicks from PLColor are passed on unchanged as ColorBorderMouseUp.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Weldalio.UI.Theming.Themes.Basic.Skeleton.ChartControl
{
    public partial class ColorAndOpacityPopup
    {
        public static readonly DependencyProperty BorderInBackgroudProperty = DependencyProperty.Register("BorderInBackgroud", typeof(Brush),
            typeof(ColorAndOpacityPopup), new PropertyMetadata(Theme.Brushes[BrushKeys.Red6]));
        /// <summary>
        /// Read once in the constructor, so this instance does not pick up any later change in what
        /// GetDpiScale returns.
        /// </summary>
        private double _colorOpacityDpiScale = 1d;

        public event Action<string> ColorBorderMouseUp;

        public Brush BorderInBackgroud
        {
            get { return (Brush)GetValue(BorderInBackgroudProperty); }
            set { SetValue(BorderInBackgroudProperty, value); }
        }

        public ColorAndOpacityPopup()
        {
            InitializeComponent();
            _colorOpacityDpiScale = DrawLineLib.WeldalioOSHelpers.GetDpiScale();
            PLColor.BorderMouseUp += PLColor_BorderMouseUp;
        }

        private void PLColor_BorderMouseUp(string brushKey)
        {
            ColorBorderMouseUp?.Invoke(brushKey);
        }

        public void ShowPopup(System.Windows.Controls.Border border)
        {
            // The geometry below is rebuilt on every call, including the call that closes the
            // popup.
            IsOpen = !IsOpen;
            // A point 24 units below the border's top-left corner, turned into screen pixels and
            // used to pick the monitor it lies on.
            System.Windows.Point pLeftTop = border.PointToScreen(new System.Windows.Point(0, 24));
            var curScreen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)pLeftTop.X, (int)pLeftTop.Y));
            // Screen points and monitor bounds are in pixels. Dividing each by the same scale puts
            // them in one unit system for the arithmetic below.
            pLeftTop = new Point(pLeftTop.X / _colorOpacityDpiScale, pLeftTop.Y / _colorOpacityDpiScale);

            double screenWidth = curScreen.Bounds.Width / _colorOpacityDpiScale;
            double screenHeight = curScreen.Bounds.Height / _colorOpacityDpiScale;

            // Moves the arrow right by how far the popup would pass the monitor's right edge;
            // otherwise it is clamped to 0. With scale 1, HorizontalOffset 0 and a monitor at X 0
            // that is 1920 wide, an anchor at x 1800 gives 273 - 120 = 153, so the arrow tip sits
            // at 25 + 153 = 178. An anchor at x 1000 gives a negative value, and the tip stays at
            // 25.
            double arrowMoveX = 273 + HorizontalOffset - curScreen.Bounds.X / _colorOpacityDpiScale - (screenWidth - pLeftTop.X);
            if (arrowMoveX < 0)
            {
                arrowMoveX = 0;
            }

            double pos1 = pLeftTop.Y - curScreen.Bounds.Y / _colorOpacityDpiScale;
            double diffY = screenHeight - pos1;
            // Less than 370 units between the anchor point and the monitor's bottom chooses the
            // outline with the arrow on the bottom edge; otherwise the arrow goes on the top edge.
            if (diffY < 370)
            {
                // A rounded rectangle from x 0 to 271 and y 5 to 364 with 4-unit corner arcs,
                // drawn clockwise from the top-left. The arrow is cut into the bottom edge and
                // peaks at y 369.
                var figureTop = new System.Windows.Media.PathFigure();
                figureTop.StartPoint = new Point(5, 5);
                figureTop.Segments.Add(new System.Windows.Media.LineSegment(new Point(267, 5), true));
                figureTop.Segments.Add(new System.Windows.Media.ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                figureTop.Segments.Add(new System.Windows.Media.LineSegment(new Point(271, 360), true));
                figureTop.Segments.Add(new System.Windows.Media.ArcSegment(new Point(267, 364), new Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));

                Point[] points = new Point[] { new Point(30 + arrowMoveX, 364), new Point(25 + arrowMoveX, 369), new Point(20 + arrowMoveX, 364), new Point(5, 364) };
                var segmentRight = new System.Windows.Media.PolyLineSegment();
                segmentRight.Points = new System.Windows.Media.PointCollection((System.Collections.Generic.IEnumerable<Point>)points);
                figureTop.Segments.Add(segmentRight);

                figureTop.Segments.Add(new System.Windows.Media.ArcSegment(new Point(0, 360), new Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                figureTop.Segments.Add(new System.Windows.Media.LineSegment(new Point(0, 9), true));
                figureTop.Segments.Add(new System.Windows.Media.ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));

                var pathTop = new System.Windows.Media.PathGeometry();
                pathTop.Figures.Add(figureTop);
                BorderPath.Data = pathTop;
            }
            else
            {
                // The same rounded rectangle, but the arrow is on the top edge, rising from y 5 to
                // a tip at y 0 above x 25 + arrowMoveX.
                var figureBottom = new System.Windows.Media.PathFigure();
                figureBottom.StartPoint = new Point(5, 5);

                Point[] points = new Point[] { new Point(20 + arrowMoveX, 5), new Point(25 + arrowMoveX, 0), new Point(30 + arrowMoveX, 5), new Point(267, 5) };
                var segmentLeft = new System.Windows.Media.PolyLineSegment();
                segmentLeft.Points = new System.Windows.Media.PointCollection((System.Collections.Generic.IEnumerable<Point>)points);
                figureBottom.Segments.Add(segmentLeft);

                figureBottom.Segments.Add(new System.Windows.Media.ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                figureBottom.Segments.Add(new System.Windows.Media.LineSegment(new Point(271, 360), true));
                figureBottom.Segments.Add(new System.Windows.Media.ArcSegment(new Point(267, 364), new Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                figureBottom.Segments.Add(new System.Windows.Media.LineSegment(new Point(5, 364), true));
                figureBottom.Segments.Add(new System.Windows.Media.ArcSegment(new Point(0, 360), new Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                figureBottom.Segments.Add(new System.Windows.Media.LineSegment(new Point(0, 9), true));
                figureBottom.Segments.Add(new System.Windows.Media.ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));

                var pathBottom = new System.Windows.Media.PathGeometry();
                pathBottom.Figures.Add(figureBottom);
                BorderPath.Data = pathBottom;
            }
        }

        public void SetSelectedColorBorder(string brushKey)
        {
            // Null or empty keys are ignored, leaving PLColor's current selection as it is.
            if (!String.IsNullOrEmpty(brushKey))
            {
                PLColor.SetSelectedColorBorder(brushKey);
            }
        }
    }
}
