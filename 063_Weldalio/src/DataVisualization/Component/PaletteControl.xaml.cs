/*
 * Lets the user pick a theme brush key, an opacity and a line thickness from a popup, and shows
 * the result on four preview elements. Clicks on the color swatches and the line swatches, and
 * moves of the slider, all go through the BrushKey, LineThickness and Opacity setters. Each setter
 * raises its change event, stores the value, restyles the swatches and updates the previews.
 * Clicking the main border toggles the popup and rebuilds its outline, with an arrow notch placed
 * on the top or bottom edge depending on the room on screen. RefreshUI reapplies theme brushes
 * from the stored values.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// PaletteControl.xaml 的交互逻辑
    /// </summary>
    public partial class PaletteControl : UserControl
    {

        /// <summary>
        /// Key looked up in Theme.Brushes for the previews, and compared with each color swatch's
        /// Tag string to find the selected swatch.
        /// </summary>
        string brushKey;

        /// <summary>
        /// Starts at 0, so assigning 0 first passes no change check and raises no event.
        /// </summary>
        int lineThickness;

        /// <summary>
        /// Color swatch Borders collected from plColor in the constructor; each Tag holds a brush
        /// key.
        /// </summary>
        List<Border> colorBorders = new List<Border>();

        /// <summary>
        /// Line swatch Borders collected from lineStackPanel; each Tag converts to an integer
        /// thickness.
        /// </summary>
        List<Border> lineBorders = new List<Border>();

        /// <summary>
        /// Ratio of the screen's horizontal DPI to 96, measured once in the constructor (144 DPI
        /// gives 1.5). It converts between device pixels and WPF units when the popup is placed.
        /// </summary>
        double _dpiScale = 1;

        /// <summary>
        /// Each change event is raised before its backing field is updated, so a handler that reads
        /// the property sees the old value and gets the new one as the argument.
        /// </summary>
        public event Action<PaletteControl, string> BrushKeyChangedEvent;

        public event Action<PaletteControl, double> OpacityChangedEvent;

        public event Action<PaletteControl, int> LineThicknessChangedEvent;

        public string BrushKey
        {
            get { return brushKey; }
            set
            {
                // An equal value is ignored, so clicking the already selected swatch raises no
                // event.
                if (brushKey != value)
                {
                    BrushKeyChangedEvent?.Invoke(this, value);
                    brushKey = value;
                    // Highlights the swatch whose Tag equals the key, then paints the four
                    // previews with the same brush.
                    SelectColorBorder(value);
                    this.boderIn.Background = Theme.Brushes[brushKey];
                    this.lineIn.Background = Theme.Brushes[brushKey];
                    this.boderOut.Background = Theme.Brushes[brushKey];
                    this.lineOut.Background = Theme.Brushes[brushKey];
                }
            }
        }

        /// <summary>
        /// Write-only. It is set only from the IsEnabled handler and just switches the main
        /// border's background.
        /// </summary>
        private bool _enable
        {
            set
            {
                SetEnableStyle(value);
            }
        }

        /// <summary>
        /// NaN compares unequal to every value, so the first assignment always passes the change
        /// check.
        /// </summary>
        double opacity = double.NaN;
        public double Opacity
        {
            get { return opacity; }
            set
            {
                if (opacity != value)
                {
                    OpacityChangedEvent?.Invoke(this, value);
                    opacity = value;
                    this.boderIn.Opacity = opacity;
                    this.lineIn.Opacity = opacity;
                    this.boderOut.Opacity = opacity;
                    this.lineOut.Opacity = opacity;
                    // The slider holds transparency in percent, so opacity 0.7 gives 30. Rounding
                    // to 10 places before Ceiling keeps a floating remainder such as 30.0000000001
                    // from being lifted to 31. This assignment re-enters the setter through
                    // slider_ValueChanged; the field is already stored, so a matching value stops
                    // there.
                    this.slider.Value = Math.Ceiling(Math.Round(100 - (opacity * 100), 10));
                }
            }
        }

        public int LineThickness
        {
            get { return lineThickness; }
            set
            {
                if (lineThickness != value)
                {
                    // Same order as BrushKey: the event first, then the field, the swatch
                    // highlight and the preview heights.
                    LineThicknessChangedEvent?.Invoke(this, value);
                    lineThickness = value;
                    SelectLineBorder(value);
                    lineIn.Height = value;
                    this.lineOut.Height = value;
                }
            }
        }

        public PaletteControl()
        {
            InitializeComponent();
            // FindChildControl fills the lists passed by ref. The null-conditional ForEach calls
            // below also cope with a list left null.
            Weldalio.Sdk.Helpers.FindChildControl(plColor, ref colorBorders);
            Weldalio.Sdk.Helpers.FindChildControl(lineStackPanel, ref lineBorders);
            colorBorders?.ForEach(border =>
            {
                border.MouseDown += ColorBorder_MouseDown;
            });
            lineBorders?.ForEach(border =>
            {
                border.MouseDown += LineBorder_MouseDown;
            });
            // A Graphics object for the desktop handle reports the system DPI. It is read only
            // here, so a later DPI change is not picked up.
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                _dpiScale = g.DpiX / 96.0;
            }
        }

        private void ColorBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The swatch's Tag string becomes the new key through the BrushKey setter.
            this.BrushKey = (sender as Border).Tag.ToString();
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover colors. MouseLeave and RefreshUI restore the L2/F1 pair.
            this.border.BorderBrush = Theme.Brushes[BrushKeys.L4];
            this.border.Background = Theme.Brushes[BrushKeys.F3];
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            this.border.BorderBrush = Theme.Brushes[BrushKeys.L2];
            this.border.Background = Theme.Brushes[BrushKeys.F1];
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Applies the enabled or disabled background each time IsEnabled toggles.
            this._enable = this.IsEnabled;
        }

        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The popup is toggled first; the outline below is rebuilt on every click, whether the
            // popup opens or closes.
            this.palettePop.IsOpen = !this.palettePop.IsOpen;
            // Screen position, in device pixels, of the point 24 units below the control's
            // top-left corner.
            var pointAccordingScreen = this.border.PointToScreen(new Point(0, 24));

            // Converted to WPF units, so (300, 600) at scale 1.5 becomes (200, 400).
            pointAccordingScreen = new Point(pointAccordingScreen.X / this._dpiScale, pointAccordingScreen.Y / this._dpiScale);

            // Screen.FromPoint works in device pixels, so the point is scaled back up to find the
            // monitor that contains it.
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)(pointAccordingScreen.X * this._dpiScale), (int)(pointAccordingScreen.Y * this._dpiScale)));
            double screenWidth, screenHeight, destinySelection, destinyUp;

            screenWidth = screen.Bounds.Width / this._dpiScale;
            screenHeight = screen.Bounds.Height / this._dpiScale;

            // offestX is how far the popup would run past the monitor's right edge, clamped at 0.
            // Example: monitor at X 0, HorizontalOffset 0 and 200 units of room to the right give
            // 273 - 200 = 73, which moves the arrow notch right by 73.
            double relativeX = 273 + palettePop.HorizontalOffset;
            var relativeRightX = relativeX - screen.Bounds.X / this._dpiScale;
            var distance2ScreenRight = screenWidth - pointAccordingScreen.X;
            var offestX = relativeRightX - distance2ScreenRight;

            if (offestX < 0)
            {
                offestX = 0;
            }

            // Room below the anchor and room above the control, each less 431. Example: height
            // 1000 and Y 700 give -131 below and 245 above, so the arrow is drawn on the bottom
            // edge.
            destinySelection = screenHeight - pointAccordingScreen.Y - 431;
            destinyUp = pointAccordingScreen.Y - 24 - 431;
            if (destinySelection < 0 && destinyUp > destinySelection)
            {
                // The notch sits on the bottom edge between x 20 and 30 plus offestX, with its tip
                // at y 430, under the 425 baseline. Corners are clockwise arcs of radius 4.
                var pathFigure = new PathFigure();
                pathFigure.StartPoint = new Point(5, 5);
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(267, 5), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(271, 421), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(267, 425), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                Point[] leftPs = { new Point(30+ offestX, 425), new Point(25 + offestX, 430), new Point(20 + offestX, 425), new Point(5, 425) };
                var polyLineSegment = new System.Windows.Media.PolyLineSegment();
                polyLineSegment.Points = new System.Windows.Media.PointCollection(leftPs);
                pathFigure.Segments.Add(polyLineSegment);                            
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(0, 421), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(0, 9), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                var pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(pathFigure);
                this.BorderPath.Data = pathGeometry;
            }
            else
            {
                // The notch sits on the top edge, with its tip at y 0, above the 5 baseline.
                var pathFigure = new PathFigure();
                pathFigure.StartPoint = new Point(5, 5);
                Point[] rightPs = { new Point(20 +offestX, 5), new Point(25 + offestX, 0), new Point(30 + offestX, 5), new Point(267, 5) };
                var polyLineSegment = new System.Windows.Media.PolyLineSegment();
                polyLineSegment.Points = new System.Windows.Media.PointCollection(rightPs);
                pathFigure.Segments.Add(polyLineSegment);
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(271, 9), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(271, 421), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(267, 425), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(5, 425), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(0, 421), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(0, 9), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(5, 5), new Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                var pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(pathFigure);
                this.BorderPath.Data = pathGeometry;
            }
        }

        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Only whole-number changes count: moving from 30.2 to 30.7 truncates both to 30 and
            // does nothing. A value of 30 shows "30%" and sets opacity to 0.7.
            int oldValue = (int)e.OldValue;
            int newValue = (int)e.NewValue;
            if (oldValue != newValue)
            {
                this.txtPercent.Text = newValue.ToString() + "%";
                this.Opacity = 1.0 - (newValue / 100.0);
            }
        }

        private void LineBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The Tag, converted to int, becomes the thickness through the LineThickness setter.
            this.LineThickness = Convert.ToInt32((sender as Border).Tag);
        }

        private void Rectangle_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Rectangle).Fill = Theme.Brushes[BrushKeys.Gray10];
        }

        private void Rectangle_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Rectangle).Fill = Theme.Brushes[BrushKeys.C2];
        }

        private void SetEnableStyle(bool isEnable)
        {
            // Goes through BorderExtension.SetBackgroundKey rather than assigning a brush
            // directly. F1 is used when enabled and F3 when disabled.
            if (isEnable)
            {
                Weldalio.UI.Controls.BorderExtension.SetBackgroundKey(border, BrushKeys.F1);
            }
            else
            {
                Weldalio.UI.Controls.BorderExtension.SetBackgroundKey(border, BrushKeys.F3);
            }
        }

        private void SelectLineBorder(int lineThickness)
        {
            lineBorders.ForEach(o =>
            {
                // Every swatch whose integer Tag equals the thickness is highlighted, so duplicate
                // Tags would all show as selected.
                if (Convert.ToInt32(o.Tag) == lineThickness)
                {
                    o.Background = Theme.Brushes[BrushKeys.F4];
                }
                else
                {
                    o.Background = Theme.Brushes[BrushKeys.F1];
                }
            });
        }

        private void SelectColorBorder(string borderKey)
        {
            colorBorders.ForEach(o =>
            {
                // Ordinal string comparison. The match gets a 2-unit Gray10 frame with corners of
                // radius 3; every other swatch loses its frame.
                if (o.Tag.ToString().Equals(borderKey))
                {
                    o.BorderBrush = Theme.Brushes[BrushKeys.Gray10];
                    o.CornerRadius = new CornerRadius(3, 3, 3, 3);
                    o.BorderThickness = new Thickness(2, 2, 2, 2);
                }
                else
                {
                    o.BorderBrush = null;
                    o.CornerRadius = new CornerRadius(0, 0, 0, 0);
                    o.BorderThickness = new Thickness(0, 0, 0, 0);
                }
            });
        }

        public void RefreshUI()
        {
            // Runs only while enabled; a disabled control keeps the brushes it already has.
            if (this.IsEnabled)
            {
                this.border.BorderBrush = Theme.Brushes[BrushKeys.L2];
                this.border.Background = Theme.Brushes[BrushKeys.F1];
                lineBorders?.ForEach(o =>
                {
                    o.Background = Theme.Brushes[BrushKeys.F1];
                });
                this.boderIn.Background = Theme.Brushes[brushKey];
                this.lineIn.Background = Theme.Brushes[brushKey];
                this.boderOut.Background = Theme.Brushes[brushKey];
                this.lineOut.Background = Theme.Brushes[brushKey];
                SelectColorBorder(this.brushKey);
                SelectLineBorder(this.lineThickness);
            }
        }
    }
}
