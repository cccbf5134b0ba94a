using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Forms;
using Weldalio.UI.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Input;
using Path = System.Windows.Shapes.Path;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// A popup providing an interface showing line thickness options, color options, and opacity options.
    /// </summary>
    public partial class ColorOpacityThicknessPopup : Popup
    {
        /// <summary>
        /// The event thrown when a color option is clicked.
        /// </summary>
        public event Action<string> ColorBorderMouseUp;
        /// <summary>
        /// The event thrown when a line thickness is clicked.
        /// </summary>
        public event Action<int> LineBorderMouseUp;
        /// <summary>
        /// Factor between physical screen pixels and device-independent units, read once at
        /// construction; a DPI change after that is not picked up.
        /// </summary>
        private double _colorOpThickDpiScale = 1.0;
        public ColorOpacityThicknessPopup()
        {
            InitializeComponent();
            _colorOpThickDpiScale = WeldalioOSHelpers.GetDpiScale();
            CotPLColor.BorderMouseUp += CotPLColor_BorderMouseUp;
        }
        private void CotPLColor_BorderMouseUp(string brushKey)
        {
            ColorBorderMouseUp?.Invoke(brushKey);
        }
        /// <summary>
        /// Shows the popup to the user, ensuring the popup is placed in the correct spot and
        /// displays the proper markings for its creation
        /// </summary>
        /// <param name="border">The border the popup is shown for</param>
        public void ShowPopup(Border border)
        {
            // Toggles rather than opens, so a second click on the same border closes the popup
            // while the geometry below is still rebuilt.
            IsOpen = !IsOpen;

            // gets the point relevant to the parameter border
            Point point = border.PointToScreen(new Point(0, 24));
            // gets the screen location that the border parameter is a part of
            Screen currentWin = Screen.FromPoint(new System.Drawing.Point((int)point.X, (int)point.Y));
            // PointToScreen returns physical pixels; dividing by the DPI scale puts the point in
            // the same units as the 273 and 431 popup constants. At 150% scaling, a screen Y of
            // 900 becomes 600.
            point = new Point(point.X / _colorOpThickDpiScale, point.Y / _colorOpThickDpiScale);

            double screenWidth, screenHeight, leftWidth, remainOfDown, remainOfTop;
            // the total screen width of the screen that the border parameter is a part of
            screenWidth = currentWin.Bounds.Width / _colorOpThickDpiScale;
            // the total screen height of the screen that the border parameter is a part of
            screenHeight = currentWin.Bounds.Height / _colorOpThickDpiScale;
            // how far the popup reaches past the right edge of the screen, used to shift the pointer
            leftWidth = 273 + palettePop.HorizontalOffset - currentWin.Bounds.X / _colorOpThickDpiScale - (screenWidth - point.X);
            // Clamped so the pointer triangle never moves left of its default position when the
            // popup fits on screen.
            if (leftWidth < 0)
            {
                leftWidth = 0;
            }
            // the available screen height under the border parameter
            remainOfDown = screenHeight - (point.Y - currentWin.Bounds.Y / _colorOpThickDpiScale) - 431;
            // the available screen height above the border parameter
            remainOfTop = point.Y - currentWin.Bounds.Y / _colorOpThickDpiScale - 24 - 431;

            // Flips upward only when there is not enough room below and more room above than
            // below; when both sides are short, the side with less shortfall wins.
            if (remainOfDown < 0 && remainOfTop > remainOfDown)
            {
                // border parameter is too low relative to the screen: open the popup above it

                PathFigure figure = new PathFigure();
                // The outline sits in a 272 by 430 box with 4-unit rounded corners; the 5-unit
                // band at the top or bottom holds the pointer triangle.
                figure.StartPoint = new Point(5, 5);
                figure.Segments.Add(new LineSegment(new Point(267, 5), true));
                figure.Segments.Add(new ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(271, 421), true));
                figure.Segments.Add(new ArcSegment(new Point(267, 425), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                // Pointer on the bottom edge, drawn right to left so the figure keeps running
                // clockwise. Its tip at x = 25 + leftWidth moves right as the popup is pushed left
                // off the right edge of the screen.
                Point[] trianglePoints = new Point[]
                {
                new Point(30 + leftWidth, 425),
                new Point(25 + leftWidth, 430),
                new Point(20 + leftWidth, 425),
                new Point(5, 425)
                };
                PolyLineSegment polyLineSegment = new PolyLineSegment();
                polyLineSegment.Points = new PointCollection(trianglePoints);
                figure.Segments.Add(polyLineSegment);
                figure.Segments.Add(new ArcSegment(new Point(0, 421), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(0, 9), true));
                figure.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                PathGeometry pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(figure);
                this.BorderPath.Data = pathGeometry;
            }
            else
            {
                // opens the popup below the border parameter

                PathFigure figure = new PathFigure();
                figure.StartPoint = new Point(5, 5);
                // Pointer on the top edge, tip at (25 + leftWidth, 0), pointing up toward the
                // border the popup opens from.
                Point[] trianglePoints = new Point[]
                {
                new Point(20 + leftWidth, 5),
                new Point(25 + leftWidth, 0),
                new Point(30 + leftWidth, 5),
                new Point(267, 5)
                };
                PolyLineSegment polyLineSegment = new PolyLineSegment();
                polyLineSegment.Points = new PointCollection(trianglePoints);
                figure.Segments.Add(polyLineSegment);
                figure.Segments.Add(new ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(271, 421), true));
                figure.Segments.Add(new ArcSegment(new Point(267, 425), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(5, 425), true));
                figure.Segments.Add(new ArcSegment(new Point(0, 421), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(0, 9), true));
                figure.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                PathGeometry pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(figure);
                this.BorderPath.Data = pathGeometry;
            }


        }
        /// <summary>
        /// Marks the color option with the parameter key as selected. This is meant to simply
        /// style the color positions on the popup when need be, without actually altering the
        /// color value of the property the user interface is changing.
        /// </summary>
        /// <param name="brushKey">The brush key of the color option to be set as selected</param>
        public void SetSelectedColorBorder(string brushKey)
        {
            CotPLColor.SetSelectedColorBorder(brushKey);
        }
        /// <summary>
        /// Sets the line thickness option with the parameter unique index to be the highlighted
        /// or emphasized one of the line thickness options.
        /// </summary>
        /// <param name="thickness">The unique index of the line thickness option to be highlighted</param>
        public void SelectLineThickness(int thickness)
        {
            // Each child Border carries its thickness in Tag; children that are not Borders are
            // skipped. Convert.ToInt32 throws if a Tag is not numeric.
            foreach (var item in LineStackPanel.Children)
            {
                var border = item as Border;
                if (border != null)
                {
                    if (Convert.ToInt32(border.Tag) == thickness)
                    {
                        // Only Borders whose Tag equals the thickness get the highlight brush, so
                        // zero or several can end up highlighted.
                        border.Background = (Brush)Theme.Brushes["Brush.F4"];
                    }
                    else
                    {
                        border.Background = (Brush)Theme.Brushes["Brush.F1"];
                    }
                }
            }
        }

        private void Rectangle_MouseEnter(object sender, MouseEventArgs e)
        {
            var rectangle = sender as Rectangle;
            if (rectangle != null)
            {
                rectangle.Fill = (Brush)Theme.Brushes["Brush.Gray10"];
            }

        }

        private void Rectangle_MouseLeave(object sender, MouseEventArgs e)
        {
            var rectangle = sender as Rectangle;
            if (rectangle != null)
            {
                rectangle.Fill = (Brush)Theme.Brushes["Brush.C2"];
            }
        }

        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var border = sender as Border;
            if (border != null)
            {
                // The Tag value is passed on as the thickness index, matching what
                // SelectLineThickness compares against.
                var index = Convert.ToInt32(border.Tag);
                LineBorderMouseUp?.Invoke(index);
            }
        }

        /// <summary>
        /// The default brush comes from Theme at type load and is shared by every instance.
        /// </summary>
        public static readonly DependencyProperty BorderInBackgroudProperty = DependencyProperty.Register(nameof(BorderInBackgroud), typeof(Brush), typeof(ColorOpacityThicknessPopup), new PropertyMetadata(Theme.Brushes["Brush.Red6"]));
        public Brush BorderInBackgroud
        {
            get { return (Brush)GetValue(BorderInBackgroudProperty); }
            set { SetValue(BorderInBackgroudProperty, value); }
        }
    }
}
