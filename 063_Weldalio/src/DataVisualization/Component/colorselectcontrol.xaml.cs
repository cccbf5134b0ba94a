/*
 * A themed colour picker: a button area that shows the current brush, and a popup palette of
 * swatch borders whose Tag strings are brush keys into Theme.Brushes. Clicking a swatch sets
 * BrushKey, which notifies the BrushKeyChangedEvent subscriber, highlights the matching swatch and
 * repaints the preview elements. Clicking the button toggles the popup and redraws its outline.
 * The pointer notch goes on the top or bottom edge depending on the room left on the current
 * screen, and shifts sideways when the popup overruns the right edge. The DPI scale read once in
 * the constructor converts between device pixels and WPF units for these checks.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Drawing;
using WinF=System.Windows.Forms;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Point = System.Windows.Point;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// ColorSelectControl.xaml 的交互逻辑
    /// </summary>
    public partial class ColorSelectControl : UserControl
    {
        /// <summary>
        /// Called with the control and the new key before the key is stored, so a handler that
        /// reads BrushKey still sees the previous value.
        /// </summary>
        public Action<ColorSelectControl, string> BrushKeyChangedEvent;

        
        public string BrushKey
        {
            get
            {
                return this.brushKey;
            }
            set
            {
                // Setting the same key again does nothing: no event and no repaint.
                if (this.brushKey != value)
                {
                    if (this.BrushKeyChangedEvent != null)
                    {
                        this.BrushKeyChangedEvent(this, value);
                    }
                                       
                    this.brushKey = value;
                    // The swatch highlight and the three preview elements all follow the new key.
                    SelectColorBorder(value);
                    boderIn.Background = Theme.Brushes[this.brushKey];
                    lineIn.Background = Theme.Brushes[this.brushKey];
                    boderOut.Background = Theme.Brushes[this.brushKey];                    
                }
                
            }
        }

        /// <summary>
        /// Write-only switch called from UserControl_IsEnabledChanged: the background key of border
        /// is F1 when enabled and F3 when disabled.
        /// </summary>
        public bool _enable
        {
            set
            {
                if (value)
                {
                  Weldalio.UI.Controls.BorderExtension.SetBackgroundKey(this.border, Weldalio.UI.BrushKeys.F1);
                }
                else
                {
                    Weldalio.UI.Controls.BorderExtension.SetBackgroundKey(this.border, Weldalio.UI.BrushKeys.F3);
                }
            }
        }


        /// <summary>
        /// Swatch borders found under plColor in the constructor; SelectColorBorder and the click
        /// handler rely on each one's Tag.
        /// </summary>
        private List<Border> colorBorders = new List<Border>();
        private string brushKey;
        /// <summary>
        /// Ratio of screen DPI to 96, e.g. 144 DPI gives 1.5; it stays 1.0 only until the
        /// constructor reads it.
        /// </summary>
        private double _dpiScale = 1.0;

        
        public ColorSelectControl()
        {
            InitializeComponent();

            // Gathers every Border under plColor into colorBorders and wires each one to the same
            // click handler, so the set of swatches comes from the XAML alone.
            Helpers.FindChildControl<Border>(this.plColor, ref this.colorBorders);
            if (colorBorders != null)
            {
                colorBorders.ForEach(border=>border.MouseDown += this.ColorBorder_MouseDown);
            }

            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                // Uses the desktop's horizontal DPI; at 120 DPI the scale is 1.25.
                _dpiScale = graphics.DpiX / 96.0;
            }

        }

        private void ColorBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked swatch's Tag string becomes the new key, going through the setter so the
            // event and the repaint run.
            this.BrushKey =(sender as Border).Tag.ToString();
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover look: L4 outline and F3 fill; MouseLeave restores the L2 outline and F1 fill
            // that RefreshUI also applies.
            border.BorderBrush = Theme.Brushes[BrushKeys.L4];
            border.Background = Theme.Brushes[BrushKeys.F3];
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            border.BorderBrush = Theme.Brushes[BrushKeys.L2];
            border.Background = Theme.Brushes[BrushKeys.F1];
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this._enable = this.IsEnabled;
        }


        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Toggles the popup, then reshapes its outline on every click, whether it opened or
            // closed.
            palettePop.IsOpen = !palettePop.IsOpen;

            var pointInWpf = this.palettePop.PointToScreen(new Point(0,24));
            // Screen position at 24 units below the popup origin, in device pixels divided by the
            // DPI scale, used to find the room left on the screen, which is looked up in device
            // pixels.
            var pointInWin = new Point(pointInWpf.X / _dpiScale , pointInWpf.Y /_dpiScale);
            // The screen lookup takes the unscaled point because System.Windows.Forms screens are
            // in device pixels; only the sizes below are scaled.
            var screensByHwnd = WinF.Screen.FromPoint(new System.Drawing.Point((int)pointInWpf.X, (int)pointInWpf.Y));            
            double maxWidth = screensByHwnd.Bounds.Width / _dpiScale;
            double maxHeight = screensByHwnd.Bounds.Height / _dpiScale;
            // Width the popup needs to the right of the anchor: 273 plus its horizontal offset.
            double offsetOrg = 273 + palettePop.HorizontalOffset;
            // Amount by which that width overruns the screen's right edge, i.e. width minus
            // (bounds X / scale + maxWidth − pointInWin.X). Example at scale 1 on a 1920-wide
            // screen at X 0, anchor at 1800, no offset: 273 − 0 − 120 = 153, so the notch moves
            // 153 units right.
            double offset = offsetOrg - screensByHwnd.Bounds.X / _dpiScale - (maxWidth - pointInWin.X);
            // No overrun keeps the notch at its default place, 20 to 30 units from the left.
            if (offset < 0)
            {
                offset = 0;
            }
            // Less than 300 units between the anchor and the screen bottom selects the notch on
            // the bottom edge, e.g. 1080 − 900 = 180; otherwise the notch goes on top.
            if ((maxHeight - (pointInWin.Y - screensByHwnd.Bounds.Y / _dpiScale)) < 300)
            {
                // Outline: a body from x 0 to 271 and y 5 to 294 with corners of radius 4, traced
                // clockwise from (5,5); here the notch dips to y 299 between 20 + offset and 30 +
                // offset.
                PathFigure tempPathFigure = new PathFigure();

                tempPathFigure.StartPoint = new Point(5, 5);
                tempPathFigure.Segments.Add(new LineSegment(new Point(267, 5), true));
                tempPathFigure.Segments.Add(new ArcSegment(new Point(271, 9), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                tempPathFigure.Segments.Add(new LineSegment(new Point(271, 290), true));
                tempPathFigure.Segments.Add(new ArcSegment(new Point(267, 294), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                Point[] points = { new Point(30+offset, 294), new Point(25+offset, 299), new Point(20+offset, 294), new Point(5, 294) };
                PolyLineSegment polyLineSegment = new PolyLineSegment();
                polyLineSegment.Points = new PointCollection(points);
                tempPathFigure.Segments.Add(polyLineSegment);
                tempPathFigure.Segments.Add(new ArcSegment(new Point(0, 290), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                tempPathFigure.Segments.Add(new LineSegment(new Point(0, 9), true));
                tempPathFigure.Segments.Add(new ArcSegment(new Point(5, 5), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                PathGeometry tempGeometry = new PathGeometry();
                tempGeometry.Figures.Add(tempPathFigure);
                this.BorderPath.Data = tempGeometry;
            }
            else
            {
                // Same body, but the notch rises to y 0 on the top edge before the top-right
                // corner.
                PathFigure tempPathFigure = new PathFigure();
                tempPathFigure.StartPoint = new Point(5, 5);

                Point[] points = { new Point(20+offset, 5), new Point(25 + offset, 0), new Point(30 + offset, 5), new Point(267, 5) };

                PolyLineSegment polyLineSegment = new PolyLineSegment();
                polyLineSegment.Points = new PointCollection(points);
                tempPathFigure.Segments.Add(polyLineSegment);

                tempPathFigure.Segments.Add(new ArcSegment(new Point(271, 9), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                tempPathFigure.Segments.Add(new LineSegment(new Point(271, 290), true));
                tempPathFigure.Segments.Add(new ArcSegment(new Point(267, 294), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                tempPathFigure.Segments.Add(new LineSegment(new Point(5, 294), true));
                tempPathFigure.Segments.Add(new ArcSegment(new Point(0, 290), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                tempPathFigure.Segments.Add(new LineSegment(new Point(0, 9), true));
                tempPathFigure.Segments.Add(new ArcSegment(new Point(5, 5), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                PathGeometry tempGeometry = new PathGeometry();
                tempGeometry.Figures.Add(tempPathFigure);
                this.BorderPath.Data = tempGeometry;
            }
        }      

        private void SelectColorBorder(string borderKey)
        {
            // Every swatch whose Tag equals the key gets a 2-unit Gray10 frame with radius 3; all
            // others lose theirs, so only matching swatches stay framed.
            colorBorders.ForEach(o => {

                if (o.Tag.ToString().Equals(borderKey))
                {
                    o.BorderBrush = Theme.Brushes[BrushKeys.Gray10];
                    o.CornerRadius = new System.Windows.CornerRadius(3, 3, 3, 3);
                    o.BorderThickness = new Thickness(2, 2, 2, 2);
                }
                else
                {
                    o.BorderBrush = null;
                    o.CornerRadius = new System.Windows.CornerRadius(0, 0, 0, 0); ;
                    o.BorderThickness = new Thickness(0, 0, 0, 0);
                } 
            
            });
        }

        /// <summary>
        /// Re-reads every brush from Theme.Brushes so replaced theme brushes show up; does nothing
        /// while the control is disabled.
        /// </summary>
        public void RefreshUI()
        {
            if (this.IsEnabled)
            {
                border.BorderBrush = Theme.Brushes[BrushKeys.L2];
                border.Background = Theme.Brushes[BrushKeys.F1];
                boderIn.Background = Theme.Brushes[brushKey];
                lineIn.Background = Theme.Brushes[brushKey];
                boderOut.Background = Theme.Brushes[brushKey];
                SelectColorBorder(brushKey);
            }
        }

        public void HidePopup()
        {
            // Closes the popup whatever its state, unlike the toggle in Border_MouseUp.
            this.palettePop.IsOpen = false;
        }
    }
}
