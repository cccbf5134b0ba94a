/*
 * Implements a popup colour picker whose chosen colour is reported as a theme brush key through
 * ColorBorderMouseUp, either from the palette control plColor or, as "Brush.Transparent", from the
 * "not fill" check box. The current key arrives through BorderInBackgroud, which paints the
 * BoderIn preview and re-syncs the check box. ShowPopup converts the anchor border's screen
 * position into DPI-independent units. It then redraws BorderPath as a rounded panel with a small
 * arrow on the top or bottom edge, depending on the room left below the anchor. The DPI scale is
 * read once in the constructor and reused by every ShowPopup call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// ColorOnlyPopup.xaml 的交互逻辑
    /// </summary>
    public partial class ColorOnlyPopup : Popup
    {
        /// <summary>
        /// Holds a theme resource key such as "Brush.Transparent", not a Brush; the metadata
        /// callback applies it.
        /// </summary>
        public static readonly DependencyProperty BorderInBackgroudProperty = DependencyProperty.Register("BorderInBackgroud", typeof(string), typeof(ColorOnlyPopup),
                                                                                                           new FrameworkPropertyMetadata(BorderInBackgroudChangedCallback));
        public string BorderInBackgroud
        {
            get => (string)GetValue(BorderInBackgroudProperty);
            set => SetValue(BorderInBackgroudProperty, value);
        }

        /// <summary>
        /// Raised with the brush key of a clicked palette swatch, or with "Brush.Transparent" when
        /// the check box becomes checked.
        /// </summary>
        public event Action<string> ColorBorderMouseUp;

        /// <summary>
        /// Ignores values that are not strings, so clearing the property to null leaves the last
        /// background in place.
        /// </summary>
        private static void BorderInBackgroudChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ColorOnlyPopup popup && e.NewValue is string brushKey)
            {
                // A resource reference, rather than a copied brush, keeps the preview following
                // the key if the resource is later replaced.
                popup.BoderIn.SetResourceReference(Border.BackgroundProperty, brushKey);
                SetNotFillCheckBoxStatic(popup);
            }
        }

        /// <summary>
        /// The check box is only synced while this is Visible; the default Collapsed leaves it
        /// untouched.
        /// </summary>
        public static readonly DependencyProperty NotFillLayoutVisibilityProperty = DependencyProperty.Register("NotFillLayoutVisibility", typeof(Visibility), typeof(ColorOnlyPopup), new PropertyMetadata(Visibility.Collapsed));
        public Visibility NotFillLayoutVisibility
        {
            get { return (Visibility)GetValue(NotFillLayoutVisibilityProperty); }
            set { SetValue(NotFillLayoutVisibilityProperty, value); }
        }

        /// <summary>
        /// Factor from device pixels to WPF units, used by ShowPopup to scale screen coordinates; 1
        /// until the constructor reads the real value.
        /// </summary>
        private double _colorPopDpiScale = 1d;

        public ColorOnlyPopup()
        {
            InitializeComponent();
            _colorPopDpiScale = WeldalioOSHelpers.GetDpiScale();
            plColor.BorderMouseUp += plColor_BorderMouseUp;
            notFillChk.Checked += NotFillChk_Checked;
            notFillChk.Unchecked += NotFillChk_Unchecked;
            // The overlay's background is a theme key built from "Brush.F1" at 0.5 opacity. It
            // stays hidden until "not fill" is checked.
            plBlurry.SetResourceReference(Panel.BackgroundProperty, Theme.SolidColorBrushes.MakeOpacityBrushKey("Brush.F1", 0.5));
        }

        private void NotFillChk_Unchecked(object sender, RoutedEventArgs e)
        {
            // Hidden rather than Collapsed keeps the overlay's layout space reserved.
            plBlurry.Visibility = Visibility.Hidden;
        }

        private void NotFillChk_Checked(object sender, RoutedEventArgs e)
        {
            // Reports the transparent key first, then shows the overlay over the palette.
            ColorBorderMouseUp?.Invoke("Brush.Transparent");
            plBlurry.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Assigning IsChecked raises Checked or Unchecked only when the state changes, so
        /// re-syncing to the same value raises no extra ColorBorderMouseUp.
        /// </summary>
        private static void SetNotFillCheckBoxStatic(ColorOnlyPopup popup)
        {
            if (popup.NotFillLayoutVisibility == Visibility.Visible)
            {
                if (popup.BorderInBackgroud == "Brush.Transparent")
                {
                    popup.notFillChk.IsChecked = true;
                }
                else
                {
                    popup.notFillChk.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Opening and closing share this call: each call flips IsOpen, and the path is rebuilt
        /// either way.
        /// </summary>
        public void ShowPopup(Border border)
        {
            IsOpen = !IsOpen;
            // Anchor 24 units below the border's top-left corner, in device pixels as the screen
            // lookup expects.
            System.Windows.Point p = border.PointToScreen(new System.Windows.Point(0, 24));
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)(p.X), (int)(p.Y)));
            p = new System.Windows.Point(p.X / _colorPopDpiScale, p.Y / _colorPopDpiScale);

            // Despite its name, pheight is the screen width in WPF units.
            double pheight = screen.Bounds.Width / _colorPopDpiScale;
            double height = screen.Bounds.Height / _colorPopDpiScale;
            // Arrow offset for a 273-unit-wide panel. With scale 1, a screen at X 0 and 1920 wide,
            // HorizontalOffset 0 and p.X 1800, left = 273 - 0 - 120 = 153, so the arrow tip sits
            // at x 178. With p.X 1000 the result is negative and is clamped to 0, giving tip x 25.
            double left = 273 + HorizontalOffset - screen.Bounds.X / _colorPopDpiScale - (pheight - p.X);
            left = left < 0 ? 0 : left;
            // Less than 300 units between the anchor and the screen's bottom picks the bottom
            // arrow; e.g. height 1080 and p.Y 900 leaves 180.
            if ((height - (p.Y - screen.Bounds.Y / _colorPopDpiScale)) < 300)
            {
                PathFigure pf = new PathFigure();
                pf.StartPoint = new System.Windows.Point(5, 5);
                pf.Segments.Add(new LineSegment(new System.Windows.Point(267, 5), true));
                pf.Segments.Add(new ArcSegment(new System.Windows.Point(271, 9), new Size(4, 4), 0, false,
                                               SweepDirection.Clockwise, true));
                pf.Segments.Add(new LineSegment(new System.Windows.Point(271, 290), true));
                pf.Segments.Add(new ArcSegment(new System.Windows.Point(267, 294), new Size(4, 4), 0, false,
                                               SweepDirection.Clockwise, true));
                // Bottom arrow between x 20+left and 30+left, with its tip pointing down to y 299
                // below the 294 bottom edge.
                var points = new System.Windows.Point[]
                {
                    new System.Windows.Point(30 + left, 294),
                    new System.Windows.Point(25 + left, 299),
                    new System.Windows.Point(20 + left, 294),
                    new System.Windows.Point(5, 294)
                };
                PolyLineSegment pl = new PolyLineSegment();
                pl.Points = new PointCollection(points);
                pf.Segments.Add(pl);
                pf.Segments.Add(new ArcSegment(new System.Windows.Point(0, 290), new Size(4, 4), 0, false,
                                               SweepDirection.Clockwise, true));
                pf.Segments.Add(new LineSegment(new System.Windows.Point(0, 9), true));
                pf.Segments.Add(new ArcSegment(new System.Windows.Point(5, 5), new Size(4, 4), 0, false,
                                               SweepDirection.Clockwise, true));
                PathGeometry myPathGeometry = new PathGeometry();
                myPathGeometry.Figures.Add(pf);
                BorderPath.Data = myPathGeometry;
            }
            else
            {
                // Top arrow with its tip at y 0 above the 5 top edge. The rest is the same
                // 4-radius rounded rectangle from (0,5) to (271,294).
                PathFigure pf = new PathFigure();
                pf.StartPoint = new System.Windows.Point(5, 5);
                var points = new System.Windows.Point[]
                {
                    new System.Windows.Point(20 + left, 5),
                    new System.Windows.Point(25 + left, 0),
                    new System.Windows.Point(30 + left, 5),
                    new System.Windows.Point(267, 5)
                };
                PolyLineSegment pl = new PolyLineSegment();
                pl.Points = new PointCollection(points);
                pf.Segments.Add(pl);
                pf.Segments.Add(new ArcSegment(new System.Windows.Point(271, 9), new Size(4, 4), 0, false,
                                               SweepDirection.Clockwise, true));
                pf.Segments.Add(new LineSegment(new System.Windows.Point(271, 290), true));
                pf.Segments.Add(new ArcSegment(new System.Windows.Point(267, 294), new Size(4, 4), 0, false,
                                               SweepDirection.Clockwise, true));
                pf.Segments.Add(new LineSegment(new System.Windows.Point(5, 294), true));
                pf.Segments.Add(new ArcSegment(new System.Windows.Point(0, 290), new Size(4, 4), 0, false,
                                               SweepDirection.Clockwise, true));
                pf.Segments.Add(new LineSegment(new System.Windows.Point(0, 9), true));
                pf.Segments.Add(new ArcSegment(new System.Windows.Point(5, 5), new Size(4, 4), 0, false,
                                               SweepDirection.Clockwise, true));
                PathGeometry myPathGeometry = new PathGeometry();
                myPathGeometry.Figures.Add(pf);
                BorderPath.Data = myPathGeometry;
            }
            // Re-syncs the check box on every show, because the visibility of the "not fill"
            // layout may have changed since the key was set.
            SetNotFillCheckBoxStatic(this);
        }

        private void plColor_BorderMouseUp(string brushKey)
        {
            ColorBorderMouseUp?.Invoke(brushKey);
        }

        /// <summary>
        /// Passes the key to plColor to mark the matching swatch.
        /// </summary>
        public void SetSelectedColorBorder(string brushKey)
        {
            this.plColor.SetSelectedColorBorder(brushKey);
        }
    }
}
