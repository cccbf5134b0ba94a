/*
 * Hosts the color palette CotPLColor, the opacity controls and a column of tagged line-thickness
 * borders inside a popup outline drawn in code. Clicks on swatches and thickness borders go out as
 * ColorBorderMouseUp and LineBorderMouseUp without changing any state here. The owner picks the
 * new value and calls SetSelectedColorBorder or SelectLineThickness to move the highlight.
 * ShowPopup toggles the popup and builds a 425-high outline, with the pointer on the top or bottom
 * edge depending on the vertical room on the screen.
 */
namespace Weldalio.UI.Theming.Themes.Basic.Skeleton.ChartControl
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using Weldalio.DrawLineLib;

    #region ColorOpacityThicknessPopup

    public partial class ColorOpacityThicknessPopup : Popup
    {
        /// <summary>
        /// The Red6 default is read once, at static initialization, and is shared by all instances
        /// until a value is set.
        /// </summary>
        public static readonly DependencyProperty BorderInBackgroudProperty =
            DependencyProperty.Register("BorderInBackgroud", typeof(Brush),
                typeof(ColorOpacityThicknessPopup), new PropertyMetadata(Theme.Brushes[BrushKeys.Red6]));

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
        public event Action<int> LineBorderMouseUp;

        /// <summary>
        /// Divides pixels into device-independent units; it stays 1 only until the constructor
        /// replaces it.
        /// </summary>
        private double _colorOpThickDpiScale = 1;
        public ColorOpacityThicknessPopup()
        {
            InitializeComponent();
            _colorOpThickDpiScale = WeldalioOSHelpers.GetDpiScale();
            // Subscribed once here, so palette picks reach ColorBorderMouseUp for the popup's
            // whole lifetime.
            CotPLColor.BorderMouseUp += CotPLColor_BorderMouseUp;
        }

        private void CotPLColor_BorderMouseUp(string brushKey)
        {
            ColorBorderMouseUp?.Invoke(brushKey);
        }

        public void ShowPopup(Border border)
        {
            IsOpen = !(IsOpen);
            Point borderPoint = border.PointToScreen(new Point(0, 24));
            System.Windows.Forms.Screen myScreen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)borderPoint.X, (int)borderPoint.Y));
            borderPoint = new Point(borderPoint.X / _colorOpThickDpiScale, borderPoint.Y / _colorOpThickDpiScale);
            double myScreenWidth = myScreen.Bounds.Width / _colorOpThickDpiScale;
            double myScreenHeight = myScreen.Bounds.Height / _colorOpThickDpiScale;
            // Same right-edge overflow as in ColorOnlyPopup, but the offset comes from palettePop
            // rather than this popup's own HorizontalOffset; it is clamped to 0 when the 273-wide
            // span fits.
            double tmpX = 273 + palettePop.HorizontalOffset - myScreen.Bounds.X / _colorOpThickDpiScale - (myScreenWidth - borderPoint.X);
            if (tmpX < 0)
            {
                tmpX = 0;
            }

            // Room below the anchor minus the 431 units that the outline and pointer need; a
            // negative value means the popup does not fit below.
            double wax = myScreenHeight - (borderPoint.Y - myScreen.Bounds.Y / _colorOpThickDpiScale) - 431;
            // Room above the border's top (the anchor minus 24), minus the same 431 units.
            double man = borderPoint.Y - myScreen.Bounds.Y / _colorOpThickDpiScale - 24 - 431;

            //Work Area
            if (wax < 0 && man > wax)
            {                
                // The pointer goes on the bottom edge only when the popup does not fit below and
                // there is more room above. A 1080-high screen at Y 0 with the anchor at 900 gives
                // wax -251 and man 445, so the pointer goes on the bottom. A 600-high screen with
                // the anchor at 300 gives wax -131 and man -155, so the top pointer is kept.
                PathFigure pathFigured = new PathFigure();
                pathFigured.StartPoint = new Point(5, 5);
                pathFigured.Segments.Add(new LineSegment(new Point(267, 5), true));
                pathFigured.Segments.Add(new ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                pathFigured.Segments.Add(new LineSegment(new Point(271, 421), true));
                pathFigured.Segments.Add(new ArcSegment(new Point(267, 425), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                var polyLineSeg = new PolyLineSegment();
                // The pointer tip is at 25 + tmpX, y 430, five units below the bottom edge at 425.
                polyLineSeg.Points = new PointCollection(new[] { new Point(30 + tmpX, 425), new Point(25 + tmpX, 430), new Point(20 + tmpX, 425), new Point(5, 425) });
                pathFigured.Segments.Add(polyLineSeg);
                pathFigured.Segments.Add(new ArcSegment(new Point(0, 421), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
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
                // The pointer tip is at 25 + tmpX, y 0, above the top edge at 5.
                polyLineSeg.Points = new PointCollection(new[] { new Point(20 + tmpX, 5), new Point(25 + tmpX, 0), new Point(30 + tmpX, 5), new Point(267, 5) });
                pathFigured.Segments.Add(polyLineSeg);
                pathFigured.Segments.Add(new ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                pathFigured.Segments.Add(new LineSegment(new Point(271, 421), true));
                pathFigured.Segments.Add(new ArcSegment(new Point(267, 425), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                pathFigured.Segments.Add(new LineSegment(new Point(5, 425), true));
                pathFigured.Segments.Add(new ArcSegment(new Point(0, 421), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                pathFigured.Segments.Add(new LineSegment(new Point(0, 9), true));
                pathFigured.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                PathGeometry pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(pathFigured);
                BorderPath.Data = pathGeometry;
            }
        }

        public void SetSelectedColorBorder(string brushKey)
        {
            CotPLColor.SetSelectedColorBorder(brushKey);
        }

        /// <summary>
        /// Gives F4 to every Border child of LineStackPanel whose Tag converts to the thickness,
        /// and resets the other Borders to F1; children that are not Borders are left alone. The
        /// Tag goes through Convert.ToInt32, so a string Tag of "2" matches a thickness of 2.
        /// </summary>
        public void SelectLineThickness(int thickness)
        {
            foreach (var o in LineStackPanel.Children)
            {
                if (o is Border)
                {
                    var border = o as Border;
                    if (Convert.ToInt32(border.Tag) == thickness)
                    {
                        border.Background = Theme.Brushes[BrushKeys.F4];
                    }
                    else
                    {
                        border.Background = Theme.Brushes[BrushKeys.F1];
                    }
                }
            }
        }

        /// <summary>
        /// Hover fill for the rectangles: Gray10 while the pointer is over them, C2 after it
        /// leaves.
        /// </summary>
        private void Rectangle_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Rectangle).Fill = Theme.Brushes[BrushKeys.Gray10];
        }

        private void Rectangle_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Rectangle).Fill = Theme.Brushes[BrushKeys.C2];
        }

        /// <summary>
        /// Only reports the clicked border's thickness; the highlight moves when the owner calls
        /// SelectLineThickness.
        /// </summary>
        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var tmpInt = Convert.ToInt32((sender as Border).Tag);
            LineBorderMouseUp?.Invoke(tmpInt);
        }
    }
    #endregion
}
