/*
 * A popup for choosing a line colour and a line thickness. Colour clicks come from plColor and are
 * passed on as a brush key through ColorBorderMouseUp. The thickness borders carry their thickness
 * in Tag, which is raised through LineBorderMouseUp. ShowPopup toggles the popup and redraws its
 * outline, placing a small pointer near the anchor border on the top edge or the bottom edge,
 * depending on the room below. SetSelectedColorBorder and SelectLineThickness highlight the
 * current choices.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.UI;
using Weldalio.Util;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// ColorAndThicknessPopup.xaml 的交互逻辑
    /// </summary>
    public partial class ColorAndThicknessPopup : Popup
    {

        public ColorAndThicknessPopup()
        {
            InitializeComponent();
            // The DPI scale is read once, at construction, and is later used to turn screen pixels
            // into device-independent units.
            _colorThicknessPopDpiScale = OS.dpi_scale;
            plColor.BorderMouseUp += PlColor_BorderMouseUp;
        }

		private void PlColor_BorderMouseUp(string brushKey)
        {
            ColorBorderMouseUp?.Invoke(brushKey);
        }

        public event Action<string> ColorBorderMouseUp;
        public event Action<int> LineBorderMouseUp;

        #region DependencyProperties

        /// <summary>
        /// When nothing is set, the default value is the theme's Red6 brush.
        /// </summary>
        public static readonly DependencyProperty BorderInBackgroudProperty = DependencyProperty.Register("BorderInBackgroud", typeof(System.Windows.Media.Brush), typeof(ColorAndThicknessPopup), new PropertyMetadata(Theme.Brushes[BrushKeys.Red6]));
        /// <summary>
        /// BorderInColor
        /// </summary>
        public System.Windows.Media.Brush BorderInBackgroud
        {
            get { return (System.Windows.Media.Brush)GetValue(BorderInBackgroudProperty); }
            set { SetValue(BorderInBackgroudProperty, value); }
        }

        #endregion

        private double _colorThicknessPopDpiScale = 1.0;
        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The Tag holds the thickness; a null Tag gives 0, and non-numeric text throws.
            int selectedLineThickness = Convert.ToInt32(((Border)sender).Tag);
            LineBorderMouseUp?.Invoke(selectedLineThickness);
        }

        /// <summary>
        /// Hovered rectangles turn Gray10 and return to C2 on MouseLeave.
        /// </summary>
        private void Rectangle_MouseEnter(object sender, MouseEventArgs e)
        {
            ((Rectangle)sender).Fill = Theme.Brushes[BrushKeys.Gray10];
        }

        private void Rectangle_MouseLeave(object sender, MouseEventArgs e)
        {
            ((Rectangle)sender).Fill = Theme.Brushes[BrushKeys.C2];
        }

        public void ShowPopup(Border border)
        {
            // Calling this again closes an open popup, but the outline is still recomputed.
            this.IsOpen = !this.IsOpen;
            // This point is 24 units below the border's top-left corner, converted to screen
            // pixels, and is used to find the monitor.
            var locationBack = border.PointToScreen(new System.Windows.Point(0.0, 24.0));
            // The WinForms Screen API picks the monitor that contains the anchor point, so a
            // multi-monitor setup uses the right bounds.
            var xtremeScreen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)locationBack.X, (int)locationBack.Y));
            //运用多条件多屏幕的相对布局
            locationBack = new System.Windows.Point(locationBack.X / _colorThicknessPopDpiScale, locationBack.Y / _colorThicknessPopDpiScale); //除以dpi缩放比例
            var xtremeScreenWidth = (double)xtremeScreen.Bounds.Width / _colorThicknessPopDpiScale;
            var xtremeScreenHeigth = (double)xtremeScreen.Bounds.Height / _colorThicknessPopDpiScale;
            // 273 is just over the outline width, which spans x 0 to 271, plus any horizontal
            // offset of the popup.
            var xAdjustDvalue = 273 + HorizontalOffset;
            // This is how far the popup would run past the right edge. For example, at scale 1
            // with the screen at X 0 and width 1920, an anchor at X 1800 gives 273 - 0 - 120 =
            // 153, which moves the pointer to x 178.
            var horizontalPlus = xAdjustDvalue - (double)xtremeScreen.Bounds.X / _colorThicknessPopDpiScale - (xtremeScreenWidth - locationBack.X);
            // A popup that fits gives a negative overflow, which is clamped to 0 so the pointer
            // stays at x 25.
            if (horizontalPlus < 0)
            {
                horizontalPlus = 0;
            }
            var yDvalue = (double)xtremeScreen.Bounds.Y / _colorThicknessPopDpiScale;
            // With less than 370 units below the anchor, about the outline's full height, the
            // pointer is drawn on the bottom edge instead of the top.
            if (xtremeScreenHeigth - (locationBack.Y - yDvalue) < 370)
            {
                // The outline is a rectangle from x 0 to 271 and y 5 to 364 with corners of radius
                // 4.
                PathFigure pathFigure = new PathFigure();
                pathFigure.StartPoint = new System.Windows.Point(5, 5);
                pathFigure.Segments.Add(new LineSegment(new System.Windows.Point(267, 5), true));
                pathFigure.Segments.Add(new ArcSegment(new System.Windows.Point(271, 9), new System.Windows.Size(4.0, 4.0), 0, false, SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new LineSegment(new System.Windows.Point(271, 360), true));
                pathFigure.Segments.Add(new ArcSegment(new System.Windows.Point(267, 364), new System.Windows.Size(4.0, 4.0), 0, false, SweepDirection.Clockwise, true));
                // These points cut a 10-wide notch centred on x 25 plus the overflow, pointing
                // down to y 369.
                var points = new[]
                {
                    new System.Windows.Point(30+horizontalPlus, 364),
                    new System.Windows.Point(25+horizontalPlus, 369),
                    new System.Windows.Point(20+horizontalPlus, 364),
                    new System.Windows.Point(5, 364),
                };
                PolyLineSegment segment = new PolyLineSegment();
                segment.Points = new PointCollection(points);
                pathFigure.Segments.Add(segment);
                pathFigure.Segments.Add(new ArcSegment(new System.Windows.Point(0, 360), new System.Windows.Size(4.0, 4.0), 0, false, SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new LineSegment(new System.Windows.Point(0, 9), true));
                pathFigure.Segments.Add(new ArcSegment(new System.Windows.Point(5, 5), new System.Windows.Size(4.0, 4.0), 0, false, SweepDirection.Clockwise, true));

                PathGeometry pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(pathFigure);
                BorderPath.Data = pathGeometry;
            }
            else
            {
                PathFigure pathFigure = new PathFigure();
                pathFigure.StartPoint = new System.Windows.Point(5, 5);
                // These points cut a 10-wide notch centred on x 25 plus the overflow, pointing up
                // to y 0.
                var points = new[]
                {
                    new System.Windows.Point(20+horizontalPlus, 5),
                    new System.Windows.Point(25+horizontalPlus, 0),
                    new System.Windows.Point(30+horizontalPlus, 5),
                    new System.Windows.Point(267, 5),
                };
                PolyLineSegment segment = new PolyLineSegment();
                segment.Points = new PointCollection(points);
                pathFigure.Segments.Add(segment);
                pathFigure.Segments.Add(new ArcSegment(new System.Windows.Point(271, 9), new System.Windows.Size(4.0, 4.0), 0, false, SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new LineSegment(new System.Windows.Point(271, 360), true));
                pathFigure.Segments.Add(new ArcSegment(new System.Windows.Point(267, 364), new System.Windows.Size(4.0, 4.0), 0, false, SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new LineSegment(new System.Windows.Point(5, 364), true));
                pathFigure.Segments.Add(new ArcSegment(new System.Windows.Point(0, 360), new System.Windows.Size(4.0, 4.0), 0, false, SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new LineSegment(new System.Windows.Point(0, 9), true));
                pathFigure.Segments.Add(new ArcSegment(new System.Windows.Point(5, 5), new System.Windows.Size(4.0, 4.0), 0, false, SweepDirection.Clockwise, true));

                PathGeometry pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(pathFigure);
                BorderPath.Data = pathGeometry;
            }
        }

        public void SetSelectedColorBorder(string brushKey)
        {
            // A null or empty key is ignored and leaves the previous colour selection as it was.
            if(!string.IsNullOrEmpty(brushKey))
                plColor.SetSelectedColorBorder(brushKey);
        }

        /// <summary>
        /// Only Border children are considered; the one whose Tag equals the thickness gets F4, and
        /// the others get F1.
        /// </summary>
        public void SelectLineThickness(int thickness)
        {
            foreach (var item in LineStackPanel.Children)
            {
                if (item is Border)
                {
                    Border border = (Border)item;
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
    }
}
