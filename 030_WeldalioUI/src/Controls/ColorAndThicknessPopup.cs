/*
 * Implements the drop-down that ColorAndThicknessButton opens: a palette, plColor, plus a row of
 * bordered thickness options in LineStackPanel. The popup raises clicks as plain events:
 * ColorBorderMouseUp passes on the palette's brush key, and LineBorderMouseUp passes a border's
 * Tag as an int. The owner answers by calling SetSelectedColorBorder and SelectLineThickness,
 * which only mark the selection. ShowPopup toggles the popup and rebuilds the outline path,
 * flipping the arrow to the bottom edge when there is too little room below the button. It also
 * slides the arrow right to keep it over the button near the right edge of the screen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    public partial class ColorAndThicknessPopup : Popup
    {
        /// <summary>
        /// Both events are raised only when a handler is attached; without one, a click only
        /// changes the highlight.
        /// </summary>
        public event Action<string> ColorBorderMouseUp;
        public event Action<int> LineBorderMouseUp;

        public Brush BorderInBackgroud
        {
            get { return (Brush)GetValue(BorderInBackgroudProperty); }
            set { SetValue(BorderInBackgroudProperty, value); }
        }

        /// <summary>
        /// The default brush is looked up in Theme.Brushes once, when the type is first used.
        /// </summary>
        public static readonly DependencyProperty BorderInBackgroudProperty =
            DependencyProperty.Register("BorderInBackgroud", typeof(Brush), typeof(ColorAndThicknessPopup), new PropertyMetadata(Theme.Brushes["Brush.Red6"]));

        /// <summary>
        /// Read once in the constructor and used in ShowPopup to turn device pixels into layout
        /// units; 1.0 until then.
        /// </summary>
        private double _colorThicknessPopDpiScale = 1.0;

        public ColorAndThicknessPopup()
        {
            this.InitializeComponent();
            this._colorThicknessPopDpiScale=WeldalioOSHelpers.GetDpiScale();
            plColor.BorderMouseUp += PlColor_BorderMouseUp;
        }

        private void PlColor_BorderMouseUp(string brushKey)
        {
            if (ColorBorderMouseUp != null)
            {
                ColorBorderMouseUp(brushKey);
            }
        }

        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Border b = sender as Border;
            if (b != null)
            {
                // A null Tag converts to 0.
                int tgt = Convert.ToInt32(b.Tag);
                if (LineBorderMouseUp != null)
                {
                    LineBorderMouseUp(tgt);
                }
            }
        }

        /// <summary>
        /// Hover fill for a rectangle; MouseLeave puts back Brush.C2 rather than any fill set in
        /// markup.
        /// </summary>
        private void Rectangle_MouseEnter(object sender, MouseEventArgs e)
        {
            System.Windows.Shapes.Rectangle mShape = sender as System.Windows.Shapes.Rectangle;
            if (mShape != null)
            {
                mShape.Fill = Theme.Brushes["Brush.Gray10"];
            }
        }

        private void Rectangle_MouseLeave(object sender, MouseEventArgs e)
        {
            System.Windows.Shapes.Rectangle mShape = sender as System.Windows.Shapes.Rectangle;
            if (mShape != null)
            {
                mShape.Fill = Theme.Brushes["Brush.C2"];
            }
        }

        // Show Colorspicker and thickness 
        public void ShowPopup(Border border)
        {
            // IsOpen is toggled before the outline is built, so the path is rebuilt on the closing
            // click as well.
            this.IsOpen = !this.IsOpen;

            // Takes the screen position 24 units below the button's top-left corner, which is
            // where the outline is measured from.
            Point point = border.PointToScreen(new Point(0, 24));
            // Screen.FromPoint takes device pixels, so the monitor is found before the point is
            // divided.
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)point.X, (int)point.Y));
            // From here on, all values are divided by the scale so they match the 273-wide outline
            // drawn below.
            point = new Point(point.X / this._colorThicknessPopDpiScale, point.Y / this._colorThicknessPopDpiScale);
            var width = screen.Bounds.Width / this._colorThicknessPopDpiScale;
            var height = screen.Bounds.Height / this._colorThicknessPopDpiScale;
            // Works out how far the popup, plus HorizontalOffset, would run past the right edge of
            // the screen. At scale 1, on a screen at X 0 that is 1920 wide, with point.X at 1800,
            // this gives 273 - (0 + 120) = 153, and the arrow tip moves to 25 + 153 = 178. With
            // point.X at 1000 the result is negative, so it is clamped to 0 below.
            double xDifLeft = (273 + this.HorizontalOffset) - ((screen.Bounds.X / this._colorThicknessPopDpiScale) + (width - point.X));
            if (xDifLeft < 0)
            {
                xDifLeft = 0;
            }
            var yDiff = point.Y - (screen.Bounds.Y / this._colorThicknessPopDpiScale);
            // The outline is 369 units tall with its arrow, so less than 370 units of space below
            // the button draws the arrow on the bottom edge instead of the top. For example, with
            // 300 units left, the tip ends at y 369.
            if (height - yDiff < 370)
            {
                // The outline runs clockwise from (5,5), with corners of radius 4 and a body that
                // spans x 0 to 271 and y 5 to 364. The 10-wide arrow is a notch in the bottom edge
                // whose tip is at y 369.
                var pathFigure = new System.Windows.Media.PathFigure();
                pathFigure.StartPoint = new Point(5, 5);
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(267, 5), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(271, 360), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(267, 364), new Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                System.Windows.Point[] pointArray = new System.Windows.Point[]
                {
                    new System.Windows.Point(30+ xDifLeft,364),//Second arrow right
                    new System.Windows.Point(25+ xDifLeft,369),//Botton arrow
                    new System.Windows.Point(20+ xDifLeft,364),//Second arrow left
                    new System.Windows.Point(5,364),
                };
                var polyLineSegment = new System.Windows.Media.PolyLineSegment();
                polyLineSegment.Points = new System.Windows.Media.PointCollection(pointArray);
                pathFigure.Segments.Add(polyLineSegment);
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(0, 360), new Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(0, 9), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                var pathGeometry = new System.Windows.Media.PathGeometry();
                pathGeometry.Figures.Add(pathFigure);
                this.BorderPath.Data = pathGeometry;
            }
            else
            {
                // The same outline with the arrow notch in the top edge instead, its tip at y 0.
                // The body stays from y 5 to 364, so both shapes have the same size.
                var pathFigure = new System.Windows.Media.PathFigure();
                pathFigure.StartPoint = new Point(5, 5);
                System.Windows.Point[] pointArray = new System.Windows.Point[]
                {
                    new System.Windows.Point(20+ xDifLeft,5),//Topleft arrow left
                    new System.Windows.Point(25+ xDifLeft,0),//Top arrow
                    new System.Windows.Point(30+ xDifLeft,5),//Topleft arrow right
                    new System.Windows.Point(267,5),
                };
                var polyLineSegment = new System.Windows.Media.PolyLineSegment();
                polyLineSegment.Points = new System.Windows.Media.PointCollection(pointArray);
                pathFigure.Segments.Add(polyLineSegment);
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(271, 360), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(267, 364), new Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(5, 364), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(0, 360), new Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(0, 9), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                var pathGeometry = new System.Windows.Media.PathGeometry();
                pathGeometry.Figures.Add(pathFigure);
                this.BorderPath.Data = pathGeometry;
            }
        }

        /// <summary>
        /// A null or empty key leaves the palette's current selection as it is.
        /// </summary>
        public void SetSelectedColorBorder(string brushKey)
        {
            if (!string.IsNullOrEmpty(brushKey))
            {
                this.plColor.SetSelectedColorBorder(brushKey);
            }
        }

        /// <summary>
        /// Only Border children with a matching Tag get Brush.F4 and all others get Brush.F1, so at
        /// most the matching options look selected. A thickness with no matching Tag clears every
        /// highlight.
        /// </summary>
        public void SelectLineThickness(int thickness)
        {
            foreach (var obj in LineStackPanel.Children)
            {
                System.Windows.Controls.Border b = obj as System.Windows.Controls.Border;
                if (b != null)
                {
                    if (Convert.ToInt32(b.Tag) == thickness)
                    {
                        b.Background = Theme.Brushes["Brush.F4"];
                    }
                    else
                    {
                        b.Background = Theme.Brushes["Brush.F1"];
                    }
                }
            }
        }
    }
}
