/*
 * A WPF user control that lets the user pick a theme brush key and an integer line thickness, and
 * shows both in a preview. The constructor collects the Border children of plColor and
 * lineStackPanel, hooks their MouseDown handlers and reads the system DPI scale. Clicking a swatch
 * or a thickness row sets BrushKey or LineThickness. Each setter calls its callback before storing
 * the value, then restyles the selection and the preview elements. Clicking the main border
 * toggles palettePop and rebuilds its outline so the pointer notch sits on the side with room, and
 * RefreshUI reapplies all styling from the stored fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Shapes;

using Weldalio.UI;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Screen = System.Windows.Forms.Screen;
using Bitmap = System.Drawing.Bitmap;
using Rectangle = System.Windows.Shapes.Rectangle;


namespace Weldalio.CompositeControl
{
    public partial class ColorAndThickness : UserControl, IComponentConnector
    {
        /// <summary>
        /// Invoked with the new key before the field is stored, so a handler that reads BrushKey
        /// still sees the previous key.
        /// </summary>
        public Action<ColorAndThickness, string> BrushKeyChangedEvent;
        public Action<ColorAndThickness, int> LineThicknessChangedEvent;
        /// <summary>
        /// Filled in the constructor with the Border children of plColor; each Tag, turned into a
        /// string, is a brush key for Theme.Brushes.
        /// </summary>
        List<Border> colorBorders = new List<Border>();
        /// <summary>
        /// Filled with the Border children of lineStackPanel; each Tag is read through
        /// Convert.ToInt32 as a thickness.
        /// </summary>
        List<Border> lineBorders = new List<Border>();
        /// <summary>
        /// Ratio of the system DPI to 96, for example 1.25 at 120 DPI; screen pixels are divided by
        /// it to get device-independent units.
        /// </summary>
        private double _dpiScale = 1;
        /// <summary>
        /// Stays null until a swatch is clicked or BrushKey is assigned.
        /// </summary>
        string brushKey;
        public string BrushKey
        {
            get { return brushKey; }
            set {
                // Assigning the current key does nothing: no callback, no restyling.
                if (brushKey != value)
                {
                    if (BrushKeyChangedEvent != null)
                        BrushKeyChangedEvent(this, value);
                    brushKey = value;
                    SelectColorBorder(value);

                    // The four preview elements take the brush that Theme.Brushes holds for the
                    // new key.
                    boderIn.Background = Theme.Brushes[brushKey];
                    lineIn.Background = Theme.Brushes[brushKey];
                    boderOut.Background = Theme.Brushes[brushKey];
                    lineOut.Background = Theme.Brushes[brushKey];
                }
            }
        }

        /// <summary>
        /// Write-only; assigning it only forwards the value to SetEnableStyle.
        /// </summary>
        bool _enable { set { SetEnableStyle(value); } }

        /// <summary>
        /// Starts at 1, so assigning 1 before any other value is a no-op and leaves the rows
        /// unstyled.
        /// </summary>
        int lineThickness = 1;
        public int LineThickness
        {
            get { return lineThickness; }
            set
            {
                if (lineThickness != value)
                {
                    if (LineThicknessChangedEvent != null)
                        LineThicknessChangedEvent(this, value);
                    lineThickness = value;
                    SelectLineBorder(value);

                    // The thickness becomes the preview lines' height in device-independent units.
                    lineIn.Height = value;
                    lineOut.Height = value;
                }
            }
        }

        public ColorAndThickness()
        {
            InitializeComponent();
            // FindChildControl fills the lists passed by ref; the lambdas below then subscribe
            // every collected Border.
            plColor.FindChildControl<Border>(ref colorBorders);
            lineStackPanel.FindChildControl<Border>(ref lineBorders);
            colorBorders?.ForEach(border => border.MouseDown += ColorBorder_MouseDown);
            lineBorders?.ForEach(border => border.MouseDown += LineBorder_MouseDown);

            // 获得当前系统Dpi（96 = 100%）
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                // DpiX of the desktop device context (hwnd zero), for example 144 / 96 = 1.5.
                _dpiScale = g.DpiX / 96;
            }
        }

        private void ColorBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked Border's Tag becomes the key; a Border with a null Tag would throw here.
            this.BrushKey = (sender as Border).Tag.ToString();
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover look of the main border; Border_MouseLeave restores the L2/F1 pair.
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
            // Goes through the write-only _enable property to SetEnableStyle.
            this._enable = this.IsEnabled;
        }

        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The outline below is recomputed on every click, whether the popup is opening or
            // closing.
            palettePop.IsOpen = !palettePop.IsOpen;
            
            // 确定弹出层显示区域大小
            System.Windows.Point lowerLeft = palettePop.PointToScreen(new System.Windows.Point(0, 24)); // 弹出框左下角坐标
            // Screen.FromPoint takes physical pixels, so the screen is looked up before the point
            // is divided by _dpiScale.
            Screen sc = Screen.FromPoint(new System.Drawing.Point((int)lowerLeft.X, (int)lowerLeft.Y));
            lowerLeft = new System.Windows.Point(lowerLeft.X / _dpiScale, lowerLeft.Y / _dpiScale);
            double width = sc.Bounds.Width / _dpiScale;
            double height = sc.Bounds.Height / _dpiScale;
            // Amount by which a 273-unit-wide popup would run past the screen's right edge, and so
            // how far right the notch is shifted. Example at scale 1: bounds X 0, width 1920,
            // lowerLeft.X 1800, offset 0 gives 273 − 0 − 120 = 153, so the notch spans x 173–183.
            // When the popup fits, the result is negative and is clamped to 0.
            double offsetX = 273 + palettePop.HorizontalOffset - sc.Bounds.X / _dpiScale - (width - lowerLeft.X);
            if (offsetX < 0) offsetX = 0;

            // Less than 370 units from the anchor to the screen's bottom selects the outline with
            // the notch on the bottom edge, pointing down. Otherwise the notch sits on the top
            // edge, pointing up.
            if (height - (lowerLeft.Y - sc.Bounds.Y / _dpiScale) < 370)
            {
                // Rounded rectangle from (0,5) to (271,364) with radius-4 arcs, traced clockwise
                // from the top-left corner.
                PathFigure borderFigure = new PathFigure();
                borderFigure.StartPoint = new System.Windows.Point(5, 5);
                borderFigure.Segments.Add(new LineSegment(new System.Windows.Point(267, 5), true));
                borderFigure.Segments.Add(new ArcSegment(new System.Windows.Point(271, 9), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                borderFigure.Segments.Add(new LineSegment(new System.Windows.Point(271, 360), true));
                borderFigure.Segments.Add(new ArcSegment(new System.Windows.Point(267, 364), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                // Bottom edge is drawn right to left, dipping to a 5-unit tip at (25 + offsetX,
                // 369) before reaching the corner.
                System.Windows.Point[] linePoints = {
                    new System.Windows.Point(30 + offsetX, 364),
                    new System.Windows.Point(25 + offsetX, 369),
                    new System.Windows.Point(20 + offsetX, 364),
                    new System.Windows.Point(5, 364)};
                PolyLineSegment lineSegment = new PolyLineSegment();
                lineSegment.Points = new System.Windows.Media.PointCollection(linePoints);
                borderFigure.Segments.Add(lineSegment);

                borderFigure.Segments.Add(new ArcSegment(new System.Windows.Point(0, 360), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                borderFigure.Segments.Add(new LineSegment(new System.Windows.Point(0, 9), true));
                borderFigure.Segments.Add(new ArcSegment(new System.Windows.Point(5, 5), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                PathGeometry path = new PathGeometry();
                path.Figures.Add(borderFigure);

                BorderPath.Data = path;
            }
            else
            {
                // Same rectangle, with the notch on the top edge rising to a tip at (25 + offsetX,
                // 0).
                PathFigure borderFigure = new PathFigure();
                borderFigure.StartPoint = new System.Windows.Point(5, 5);

                System.Windows.Point[] linePoints = {
                    new System.Windows.Point(20 + offsetX, 5),
                    new System.Windows.Point(25 + offsetX, 0),
                    new System.Windows.Point(30 + offsetX, 5),
                    new System.Windows.Point(267, 5)
                };

                PolyLineSegment lineSegment = new PolyLineSegment();
                lineSegment.Points = new System.Windows.Media.PointCollection(linePoints);
                borderFigure.Segments.Add(lineSegment);

                borderFigure.Segments.Add(new ArcSegment(new System.Windows.Point(271, 9), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                borderFigure.Segments.Add(new LineSegment(new System.Windows.Point(271, 360), true));
                borderFigure.Segments.Add(new ArcSegment(new System.Windows.Point(267, 364), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                borderFigure.Segments.Add(new LineSegment(new System.Windows.Point(5, 364), true));
                borderFigure.Segments.Add(new ArcSegment(new System.Windows.Point(0, 360), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                borderFigure.Segments.Add(new LineSegment(new System.Windows.Point(0, 9), true));
                borderFigure.Segments.Add(new ArcSegment(new System.Windows.Point(5, 5), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                PathGeometry path = new PathGeometry();
                path.Figures.Add(borderFigure);

                BorderPath.Data = path;
            }
        }

        private void LineBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Convert.ToInt32 accepts either a numeric Tag or a string Tag such as "3".
            this.LineThickness = Convert.ToInt32((sender as Border).Tag);
        }

        /// <summary>
        /// Hover fill Gray10; Rectangle_MouseLeave puts back C2.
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
        /// 设置颜色的Enable属性对应的样式
        /// </summary>
        /// <param name="isEnable"></param>
        void SetEnableStyle(bool isEnable)
        {
            // Only the background key changes; the border brush set by hover or RefreshUI is left
            // as is.
            if (isEnable)
            {
                border.SetBackgroundKey(BrushKeys.F1);
            }
            else
            {
                border.SetBackgroundKey(BrushKeys.F3);
            }
        }
        /// <summary>
        /// 设置线宽选择列表的样式
        /// </summary>
        /// <param name="lineThickness"></param>
        void SelectLineBorder(int lineThickness)
        {
            // A row whose Tag equals the thickness gets F4, and all others get F1; if no Tag
            // matches, every row is F1.
            lineBorders.ForEach(o =>
            {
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
        /// <summary>
        /// 设置颜色选择框的样式
        /// </summary>
        /// <param name="borderKey"></param>
        void SelectColorBorder(string borderKey)
        {
            // Exact, case-sensitive string match; the selected swatch gets a 2-unit Gray10 frame
            // with radius 3, and every other swatch loses its frame.
            colorBorders.ForEach(o =>
            {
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
            // When disabled nothing is restyled, which keeps the F3 background set by
            // SetEnableStyle.
            if (this.IsEnabled)
            {
                border.BorderBrush = Theme.Brushes[BrushKeys.L2];
                border.Background = Theme.Brushes[BrushKeys.F1];
                // Marks the current thickness again and clears the other rows.
                SelectLineBorder(lineThickness);

                // Writes the brushes straight from the fields, so neither callback fires.
                boderIn.Background = Theme.Brushes[brushKey];
                lineIn.Background = Theme.Brushes[brushKey];
                boderOut.Background = Theme.Brushes[brushKey];
                lineOut.Background = Theme.Brushes[brushKey];

                SelectColorBorder(brushKey);
            }
        }

        public void HidePopup()
        {
            // Only closes the popup; BorderPath keeps the outline built on the last toggle.
            palettePop.IsOpen = false;
        }


    }
}
