/*
 * Defines a popup that combines a color palette (CotPLColor) with a row of line-thickness borders
 * and draws its own outline with a pointer notch. Palette clicks are forwarded as
 * ColorBorderMouseUp, and clicks on thickness borders raise LineBorderMouseUp with the border's
 * Tag as an integer. Highlighting the chosen thickness is left to the caller through
 * SelectLineThickness. ShowPopup toggles visibility and rebuilds the outline each time, placing
 * the notch on the top or bottom edge and shifting it right, based on where the anchor sits on its
 * screen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.UI;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using Weldalio.Util;
using System.Windows.Shapes;



namespace Weldalio.CompositeControl
{
    /// <summary>
    /// Interaction logic for ColorOpacityThicknessPopup.xaml
    /// </summary>
    public partial class ColorOpacityThicknessPopup : Popup
    {
        /// <summary>
        /// The outline's height in device-independent units, used to test whether the popup fits
        /// above or below the anchor.
        /// </summary>
        private const double POPUPHEIGHT = 431d;

        public ColorOpacityThicknessPopup()
        {
            InitializeComponent();

            // Captured once at construction; PointToScreen and Windows Forms screen bounds are in
            // physical pixels and are divided by this to get device-independent units.
            _colorOpThickDpiScale = OS.dpi_scale;
            CotPLColor.BorderMouseUp += new Action<string>(CotPLColor_BorderMouseUp);
        }

        /// <summary>
        /// Relays the palette's click so owners subscribe only to this popup.
        /// </summary>
        void CotPLColor_BorderMouseUp(string brushKey)
        {
            if (ColorBorderMouseUp != null)
                ColorBorderMouseUp(brushKey);
        }

        #region Color
        public static readonly DependencyProperty BorderInBackgroudProperty =
            DependencyProperty.Register("BorderInBackgroud", typeof(Brush), typeof(ColorOpacityThicknessPopup),
            new PropertyMetadata(Theme.Brushes[BrushKeys.Red6]));

        public Brush BorderInBackgroud
        {
            get { return (Brush)GetValue(BorderInBackgroudProperty); }
            set { SetValue(BorderInBackgroudProperty, value); }
        }

        /// <summary>
        /// call setselectedcolorBorder to set it
        /// </summary>
        public event Action<string> ColorBorderMouseUp;
        #endregion Color

        #region Line Thickness
        public event Action<int> LineBorderMouseUp;
        /// <summary>
        /// The default of 1 is replaced by OS.dpi_scale in the constructor.
        /// </summary>
        private double _colorOpThickDpiScale = 1;

        #endregion Line Thickness

        #region Public Functions
        public void ShowPopup(Border border)
        {
            // IsOpen is flipped first, so a call while open closes the popup, yet the outline is
            // still rebuilt. The anchor is the border's point (0, 24), 24 units below its top-left
            // corner.
            this.IsOpen = !this.IsOpen;
            // Get Pointer Point which is on the Border
            Point pt = border.PointToScreen(new Point(0, 24));
            // Get the current Screen of Point
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)pt.X, (int)pt.Y));
            // Screen.FromPoint takes physical pixels, so the point is converted only after the
            // screen has been found.
            pt = new Point(pt.X / _colorOpThickDpiScale, pt.Y / _colorOpThickDpiScale);

            //To get the current screen width/height
            double width = screen.Bounds.Width / _colorOpThickDpiScale;
            double height = screen.Bounds.Height / _colorOpThickDpiScale;

            //Compute offsetX, the adjust length of This-Popup
            double _horizontaloffset = 273d;
            // offsetX is how far a 273-wide popup starting at the anchor would pass the screen's
            // right edge, and it shifts the notch right by that much. With HorizontalOffset 0 on a
            // 1920-wide screen at X 0, anchor X 1800 gives 273 - 120 = 153; anchor X 1000 gives a
            // negative value, clamped to 0 so the notch stays at 20 to 30.
            double offsetX = _horizontaloffset + this.HorizontalOffset - screen.Bounds.X / _colorOpThickDpiScale - (width - pt.X);
            if (offsetX < 0)
                offsetX = 0;
            // 1. when the current position is not enough to display this popup,
            //      then let this popup display upside of the target
            double screenTop = screen.Bounds.Y / _colorOpThickDpiScale;
            double availableBottomHeight = height - (pt.Y - screenTop) - ColorOpacityThicknessPopup.POPUPHEIGHT;
            double availableTopHeight = pt.Y - screenTop - 24 - ColorOpacityThicknessPopup.POPUPHEIGHT;
            // Screen height 1080 from top 0 with anchor Y 800: below is 1080 - 800 - 431 = -151
            // and above is 800 - 24 - 431 = 345, so the bottom-notch outline is drawn. The notch
            // moves to the bottom only when the popup does not fit below and there is more room
            // above.
            if (availableBottomHeight < 0 && availableTopHeight > availableBottomHeight)
            {
                // Create Path Figure
                PathFigure figure = new PathFigure();
                figure.StartPoint = new Point(5, 5);
                figure.Segments.Add(new LineSegment(new Point(267, 5), true));
                figure.Segments.Add(new ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(271, 421), true));
                figure.Segments.Add(new ArcSegment(new Point(267, 425), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                // The notch points down: a 10-wide triangle on the bottom edge reaching y 430,
                // shifted by offsetX.
                Point[] pts = new Point[]{new Point(30+offsetX, 425),
                    new Point(25+offsetX,430), new Point(20+offsetX,425),new Point(5,425)};
                PolyLineSegment seg = new PolyLineSegment();
                seg.Points = new PointCollection(pts);
                figure.Segments.Add(seg);
                figure.Segments.Add(new ArcSegment(new Point(0, 421), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(0, 9), true));
                figure.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                PathGeometry geo = new PathGeometry();
                geo.Figures.Add(figure);
                this.BorderPath.Data = geo;
            }
            else
            {
                // Create Path Figure
                PathFigure figure = new PathFigure();
                figure.StartPoint = new Point(5, 5);
                // The same rounded outline from (0, 5) to (271, 425), with the notch on the top
                // edge reaching up to y 0.
                Point[] pts = new Point[]{new Point(20+offsetX, 5),new Point(25+offsetX,0),
                    new Point(30+offsetX,5), new Point(267,5)};
                PolyLineSegment seg = new PolyLineSegment();
                seg.Points = new PointCollection(pts);
                figure.Segments.Add(seg);
                figure.Segments.Add(new ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(271, 421), true));
                figure.Segments.Add(new ArcSegment(new Point(267, 425), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(5, 425), true));
                figure.Segments.Add(new ArcSegment(new Point(0, 421), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                figure.Segments.Add(new LineSegment(new Point(0, 9), true));
                figure.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                PathGeometry geo = new PathGeometry();
                geo.Figures.Add(figure);

                this.BorderPath.Data = geo;
            }
        }

        public void SetSelectedColorBorder(string brushKey)
        {
            this.CotPLColor.SetSelectedColorBorder(brushKey);
        }

        /// <summary>
        /// Paints every Border whose Tag converts to the given thickness with F4 and resets the
        /// rest to F1; children that are not Borders are skipped. Convert.ToInt32 turns a null Tag
        /// into 0, so untagged borders match a thickness of 0.
        /// </summary>
        public void SelectLineThickness(int thickness)
        {
            foreach (object obj in this.LineStackPanel.Children)
            {
                if (obj is Border)
                {
                    Border border = obj as Border;
                    if (Convert.ToInt32(border.Tag) == thickness)
                        border.Background = Theme.Brushes[BrushKeys.F4];
                    else
                        border.Background = Theme.Brushes[BrushKeys.F1];
                }
            }
        }
        #endregion Public Functions

        #region Mouse Event
        /// <summary>
        /// Hover feedback: Gray10 while the pointer is over a rectangle, C2 after it leaves.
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
        /// The Tag holds the thickness. This only reports it, and the highlight changes only when
        /// SelectLineThickness is called.
        /// </summary>
        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            int th = Convert.ToInt32((sender as Border).Tag);
            if (LineBorderMouseUp != null)
                LineBorderMouseUp(th);
        }
        #endregion
    }
}
