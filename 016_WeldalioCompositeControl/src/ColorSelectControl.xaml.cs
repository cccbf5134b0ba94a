/*
 * A WPF user control for picking a theme brush key from clickable Border swatches, with a
 * three-element preview of the chosen brush. The constructor collects the Border children of
 * plColor, hooks their MouseDown handlers and stores the system DPI scale. A click assigns
 * BrushKey, whose setter calls the callback, then stores the key, marks the swatch and repaints
 * the preview. Clicking the main border toggles palettePop and rebuilds the popup outline with its
 * notch placed by the available screen space. RefreshUI repaints from the stored key without
 * calling the callback.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

using Weldalio.UI;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Screen = System.Windows.Forms.Screen;
using Bitmap = System.Drawing.Bitmap;

namespace Weldalio.CompositeControl
{
    public partial class ColorSelectControl : UserControl , IComponentConnector
    {
        /// <summary>
        /// 颜色选择改变事件
        /// </summary>
        public Action<ColorSelectControl, string> BrushKeyChangedEvent;
        /// <summary>
        /// Each Border's Tag, turned into a string, is a key into Theme.Brushes.
        /// </summary>
        List<Border> colorBorders = new List<Border>();
        /// <summary>
        /// System DPI divided by 96, for example 1.5 at 144 DPI; it turns screen pixels into
        /// device-independent units.
        /// </summary>
        private double _dpiScale = 1;

        string brushKey;
        /// <summary>
        /// 画刷键（对应Theme中的键）
        /// </summary>
        public string BrushKey
        {
            get { return brushKey; }
            set
            {
                // Reassigning the same key is ignored, so no callback and no repaint happen.
                if (brushKey != value)
                {
                    // The callback runs before brushKey is updated, so the getter still returns
                    // the old key inside it.
                    if (BrushKeyChangedEvent != null)
                        BrushKeyChangedEvent(this, value);
                    brushKey = value;
                    SelectColorBorder(value);

                    // Three preview elements share the brush that Theme.Brushes holds for the new
                    // key.
                    boderIn.Background = Theme.Brushes[brushKey];
                    lineIn.Background = Theme.Brushes[brushKey];
                    boderOut.Background = Theme.Brushes[brushKey];
                }
            }
        }

        /// <summary>
        /// Write-only and public; true sets background F1, false sets F3, and nothing else changes.
        /// </summary>
        public bool _enable
        {
            set
            {
                if (value)
                    border.SetBackgroundKey(BrushKeys.F1);
                else
                    border.SetBackgroundKey(BrushKeys.F3);
            }
        }

       
        public ColorSelectControl()
        {
            InitializeComponent();
            plColor.FindChildControl<Border>(ref colorBorders);
            // Every collected swatch gets the same MouseDown handler.
            colorBorders?.ForEach(border => border.MouseDown += ColorBorder_MouseDown);

            // 获得当前系统Dpi（96 = 100%）
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                // Measured on the desktop device context; 120 DPI gives 1.25.
                _dpiScale = g.DpiX / 96;
            }
        }

        private void ColorBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A swatch without a Tag would throw on ToString here.
            this.BrushKey = (sender as Border).Tag.ToString();
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover colors L4/F3; Border_MouseLeave returns to L2/F1.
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
            // Keeps the background in step with IsEnabled through the _enable setter.
            this._enable = this.IsEnabled;
        }

        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The notch position is recomputed on both opening and closing clicks.
            palettePop.IsOpen = !palettePop.IsOpen;

            // 确定弹出层显示区域大小
            System.Windows.Point lowerLeft = palettePop.PointToScreen(new System.Windows.Point(0, 24)); // 弹出框左下角坐标
            // Screen lookup uses raw pixels, before the point is scaled down to device-independent
            // units.
            Screen sc = Screen.FromPoint(new System.Drawing.Point((int)lowerLeft.X, (int)lowerLeft.Y));
            lowerLeft = new System.Windows.Point(lowerLeft.X / _dpiScale, lowerLeft.Y / _dpiScale);
            double width = sc.Bounds.Width / _dpiScale;
            double height = sc.Bounds.Height / _dpiScale;
            // Overrun of a 273-unit popup past the screen's right edge, used to shift the notch
            // right. Example at scale 1: width 1366, bounds X 0, lowerLeft.X 1200 gives 273 − 166
            // = 107, so the notch spans x 127–137. Negative values clamp to 0, leaving it at
            // 20–30.
            double offsetX = 273 + palettePop.HorizontalOffset - sc.Bounds.X / _dpiScale - (width - lowerLeft.X);
            if (offsetX < 0) offsetX = 0;

            // This panel is shorter, so the threshold is 300 units of space below the anchor
            // instead of 370.
            if (height - (lowerLeft.Y - sc.Bounds.Y / _dpiScale) < 300)
            {
                // Outline from (0,5) to (271,294) with radius-4 corners, drawn clockwise from the
                // top-left.
                PathFigure borderFigure = new PathFigure();
                borderFigure.StartPoint = new System.Windows.Point(5, 5);
                borderFigure.Segments.Add(new LineSegment(new System.Windows.Point(267, 5), true));
                borderFigure.Segments.Add(new ArcSegment(new System.Windows.Point(271, 9), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                borderFigure.Segments.Add(new LineSegment(new System.Windows.Point(271, 290), true));
                borderFigure.Segments.Add(new ArcSegment(new System.Windows.Point(267, 294), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                // Bottom edge runs right to left and dips to a tip at (25 + offsetX, 299).
                System.Windows.Point[] linePoints = {
                    new System.Windows.Point(30 + offsetX, 294),
                    new System.Windows.Point(25 + offsetX, 299),
                    new System.Windows.Point(20 + offsetX, 294),
                    new System.Windows.Point(5, 294)};
                PolyLineSegment lineSegment = new PolyLineSegment();
                lineSegment.Points = new System.Windows.Media.PointCollection(linePoints);
                borderFigure.Segments.Add(lineSegment);

                borderFigure.Segments.Add(new ArcSegment(new System.Windows.Point(0, 290), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                borderFigure.Segments.Add(new LineSegment(new System.Windows.Point(0, 9), true));
                borderFigure.Segments.Add(new ArcSegment(new System.Windows.Point(5, 5), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                PathGeometry path = new PathGeometry();
                path.Figures.Add(borderFigure);

                BorderPath.Data = path;
            }
            else
            {
                PathFigure borderFigure = new PathFigure();
                borderFigure.StartPoint = new System.Windows.Point(5, 5);

                // Top edge runs left to right and rises to a tip at (25 + offsetX, 0).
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
                borderFigure.Segments.Add(new LineSegment(new System.Windows.Point(271, 290), true));
                borderFigure.Segments.Add(new ArcSegment(new System.Windows.Point(267, 294), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                borderFigure.Segments.Add(new LineSegment(new System.Windows.Point(5, 294), true));
                borderFigure.Segments.Add(new ArcSegment(new System.Windows.Point(0, 290), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));
                borderFigure.Segments.Add(new LineSegment(new System.Windows.Point(0, 9), true));
                borderFigure.Segments.Add(new ArcSegment(new System.Windows.Point(5, 5), new System.Windows.Size(4, 4), 0, false, SweepDirection.Clockwise, true));

                PathGeometry path = new PathGeometry();
                path.Figures.Add(borderFigure);

                BorderPath.Data = path;
            }
                
        }

        /// <summary>
        /// 设置颜色选择框的样式
        /// </summary>
        /// <param name="borderKey"></param>
        void SelectColorBorder(string borderKey)
        {
            // The matching swatch gets a 2-unit Gray10 frame with radius 3; all others lose their
            // frame, and if none matches, no swatch is framed.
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
            // A disabled control is left untouched, keeping the F3 background.
            if (this.IsEnabled)
            {
                border.BorderBrush = Theme.Brushes[BrushKeys.L2];
                border.Background = Theme.Brushes[BrushKeys.F1];

                // Uses the field directly, so neither the change check nor the callback runs.
                boderIn.Background = Theme.Brushes[brushKey];
                lineIn.Background = Theme.Brushes[brushKey];
                boderOut.Background = Theme.Brushes[brushKey];

                SelectColorBorder(brushKey);
            }
        }

        public void HidePopup()
        {
            // Closing leaves BorderPath with the last computed outline.
            palettePop.IsOpen = false;
        }
    }
}
