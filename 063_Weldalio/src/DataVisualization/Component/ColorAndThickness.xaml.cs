/*
 * Handles a line-style picker that keeps one brush key and one integer line thickness and shows
 * them in preview elements. Clicking a color cell or a thickness row writes the BrushKey or
 * LineThickness property. The setters run only on a real change: they first raise the matching
 * callback, then store the value, move the selection highlight and update the previews.
 * Border_MouseUp toggles palettePop and rebuilds its bubble outline from the popup's screen
 * position, which is scaled by a DPI factor read when the control is constructed. RefreshUI and
 * SetEnableStyle apply theme brushes again to match the current values and the enabled state.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Point = System.Windows.Point;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// ColorAndThickness.xaml 的交互逻辑
    /// </summary>
    public partial class ColorAndThickness
    {
        #region delegate
        /// <summary>
        /// 当颜色号发生改变时触发
        /// </summary>
        public Action<ColorAndThickness, string> BrushKeyChangedEvent;


        /// <summary>
        /// 当线宽发生改变时触发
        /// </summary>
        public Action<ColorAndThickness, Int32> LineThicknessChangedEvent;
        #endregion


        #region variable
        /// <summary>
        /// 当前颜色号
        /// </summary>
        string brushKey = null;

        /// <summary>
        /// 当前线宽
        /// </summary>
        Int32 lineThickness = 1;

        /// <summary>
        /// 获取can组件里的Border对象集合
        /// </summary>
        List<Border> colorBorders = new List<Border>();

        /// <summary>
        /// 获取can组件里的Border对象集合
        /// </summary>
        List<Border> lineBorders = new List<Border>();

        /// <summary>
        /// This is the ratio of horizontal DPI to 96, set by _initScale. Border_MouseUp divides
        /// pixel values from PointToScreen and Screen.Bounds by it, so at 144 DPI a value of 1.5
        /// turns 1800 pixels into 1200 units.
        /// </summary>
        private double _dpiScale = 1;
        #endregion

        #region constructor method
        /// <summary>
        /// 颜色选择器组件构造函数
        /// </summary>
        public ColorAndThickness()
        {
            InitializeComponent();
            // The named panels must exist when these lookups run, so they come after
            // InitializeComponent. colorBorders and lineBorders are filled by reference, and their
            // Tags are later read as the brush key and the thickness.
            Helpers.FindChildControl<Border>(plColor, ref colorBorders);
            Helpers.FindChildControl<Border>(lineStackPanel, ref lineBorders);

            // A click on any collected color cell reaches the BrushKey setter through
            // ColorBorder_MouseDown.
            colorBorders?.ForEach(border =>
            {
                border.MouseDown += ColorBorder_MouseDown;
            });

            // A click on any collected thickness row reaches the LineThickness setter through
            // LineBorder_MouseDown.
            lineBorders?.ForEach(border =>
            {
                border.MouseDown += LineBorder_MouseDown;
            });
            // Until this runs, _dpiScale keeps its default of 1.
            _initScale();
        }
        #endregion

        #region  initialize scaled
        private void _initScale()
        {
            // A handle of IntPtr.Zero gives a Graphics for the whole screen, so DpiX is the system
            // DPI rather than the DPI of this control's window, and the using block disposes it.
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                this._dpiScale = graphics.DpiX / 96.0; // 96（标准DPI）
            }
        }
        #endregion

        #region Property
        /// <summary>
        /// 颜色号
        /// </summary>
        public string BrushKey
        {
            get
            {
                return brushKey;
            }
            set
            {
                // Setting the same key again does nothing, with no callback and no redraw. The
                // callback runs before the assignment, so a handler that reads BrushKey gets the
                // old key and receives the new one as its argument.
                if (brushKey != value)
                {
                    BrushKeyChangedEvent?.Invoke(this, value);
                    brushKey = value;
                    // The matching color cell gets its outline, and then the four preview elements
                    // take the brush for the new key.
                    this.SelectColorBorder(value);
                    boderIn.Background = Theme.Brushes[brushKey];
                    lineIn.Background = Theme.Brushes[brushKey];
                    boderOut.Background = Theme.Brushes[brushKey];
                    lineOut.Background = Theme.Brushes[brushKey];
                }
            }
        }

        /// <summary>
        /// 当前颜色选择器是否可用
        ///     为true时：颜色选择器可用，并且显示选择背景
        ///     为false时：颜色选择器不可用，并且不显示选择背景
        /// </summary>
        bool _enable
        {
            set
            {
                // There is only a setter; the property exists so that IsEnabled changes reach
                // SetEnableStyle.
                this.SetEnableStyle(value);
            }
        }

        /// <summary>
        /// 当前线宽
        /// </summary>
        public Int32 LineThickness
        {
            get
            {
                return lineThickness;
            }
            set
            {
                // This uses the same rules as BrushKey: nothing happens on an equal value, and the
                // callback runs before the field is updated.
                if (lineThickness != value)
                {
                    LineThicknessChangedEvent?.Invoke(this, value);
                    lineThickness = value;
                    this.SelectLineBorder(value);
                    // The preview lines are as tall as the thickness, so a value of 3 makes them 3
                    // units high.
                    lineIn.Height = value;
                    lineOut.Height = value;
                }
            }
        }

        #endregion

        #region Private method

        /// <summary>
        /// 鼠标单击颜色按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ColorBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The Tag's text becomes the new key, and clicking the cell that is already selected
            // changes nothing because of the setter's equality check.
            this.BrushKey = (sender as Border).Tag.ToString();
        }

        /// <summary>
        /// 获取焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            // The hover look goes on the named outer border, not on the sender.
            border.BorderBrush = Theme.Brushes[BrushKeys.L4];
            border.Background = Theme.Brushes[BrushKeys.F3];
        }

        /// <summary>
        /// 丢失焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            // These are the same L2 and F1 brushes that RefreshUI applies while the control is
            // enabled.
            border.BorderBrush = Theme.Brushes[BrushKeys.L2];
            border.Background = Theme.Brushes[BrushKeys.F1];
        }

        #region Event
        /// <summary>
        /// 当组件可用性发生变化的时候，重新绘制界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this._enable = this.IsEnabled;
        }

        /// <summary>
        /// This works like ColorAndOpacityPopup.ShowPopup but measures palettePop and its
        /// HorizontalOffset, and it writes this control's BorderPath. The popup is toggled before
        /// measuring, so the outline is rebuilt on both opening and closing.
        /// </summary>
        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            palettePop.IsOpen = !palettePop.IsOpen;
            var point = palettePop.PointToScreen(new Point(0, 24));
            var scr = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)point.X, (int)point.Y));
            point = new Point(point.X / _dpiScale, point.Y / _dpiScale);
            var maxWidth = scr.Bounds.Width / _dpiScale;
            var maxHeight = scr.Bounds.Height / _dpiScale;
            var offset = 273 + palettePop.HorizontalOffset - scr.Bounds.X / _dpiScale;
            // This is the overshoot past the screen's right edge. At scale 1 on a 1920-wide screen
            // at X 0 with point.X 1700, offset is 273 and offsetX = 273 - 220 = 53, which moves
            // the notch to x 73 to 83.
            var offsetX = offset - (maxWidth - point.X);
            if (offsetX < 0)
            {
                offsetX = 0;
            }
            // If fewer than 370 units are left below the point, the notch is drawn on the bottom
            // edge, with its tip at y 369. Otherwise it goes on the top edge with its tip at y 0.
            if ((maxHeight - (point.Y - scr.Bounds.Y / _dpiScale)) < 370)
            {
                PathFigure pathFigure = new PathFigure();
                pathFigure.StartPoint = new Point(5, 5);
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(267, 5), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(271, 9), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(271, 360), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(267, 364), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(
                    new System.Windows.Media.PolyLineSegment()
                    {
                        Points = new PointCollection()
                        {//绘制起点和draw the start point and 结束点的连线the connect of end point
                            new Point(30+offsetX,364),
                            new Point(25+offsetX,369),
                            new Point(20+offsetX,364),
                            new Point(5,364)
                        }
                    }
                    );
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(0, 360), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(0, 9), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(5, 5), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));

                var pathGeometry = new System.Windows.Media.PathGeometry();
                pathGeometry.Figures.Add(pathFigure);
                this.BorderPath.Data = pathGeometry;
            }
            else
            {
                PathFigure pathFigure = new PathFigure();
                pathFigure.StartPoint = new Point(5, 5);
                pathFigure.Segments.Add(
                    new System.Windows.Media.PolyLineSegment()
                    {
                        Points = new PointCollection()
                        {//绘制起点和draw the start point and 结束点的连线the connect of end point
                            new Point(20+offsetX,5),
                            new Point(25+offsetX,0),
                            new Point(30+offsetX,5),
                            new Point(267,5)
                        }
                    }
                    );
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(271, 9), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(271, 360), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(267, 364), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(5, 364), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(0, 360), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new System.Windows.Media.LineSegment(new Point(0, 9), true));
                pathFigure.Segments.Add(new System.Windows.Media.ArcSegment(new Point(5, 5), new System.Windows.Size(4, 4), 0, false, System.Windows.Media.SweepDirection.Clockwise, true));

                var pathGeometry = new System.Windows.Media.PathGeometry();
                pathGeometry.Figures.Add(pathFigure);
                this.BorderPath.Data = pathGeometry;
            }
        }
        #endregion
        #region Event

        /// <summary>
        /// 当线宽发生改变的时候触发线宽改变函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LineBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The Tag is converted to an integer, so a Tag of "2" sets the thickness to 2.
            this.LineThickness = Convert.ToInt32((sender as Border).Tag);
        }

        /// <summary>
        /// 获取焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Rectangle_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Rectangle).Fill = Theme.Brushes[BrushKeys.Gray10];
        }

        /// <summary>
        /// 丢失焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Rectangle_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Rectangle).Fill = Theme.Brushes[BrushKeys.C2];
        }

        #endregion


        /// <summary>
        /// 设置可用性
        /// </summary>
        /// <param name="isEnable"></param>
        private void SetEnableStyle(bool isEnable)
        {
            // The enabled state only changes the outer border's background key: F1 when enabled
            // and F3 when disabled.
            if (isEnable)
            {
                this.border.SetBackgroundKey(BrushKeys.F1);
            }
            else
            {
                this.border.SetBackgroundKey(BrushKeys.F3);
            }
        }

        /// <summary>
        /// 选择当前线条
        /// </summary>
        /// <param name="lineThickness"></param>
        private void SelectLineBorder(int lineThickness)
        {
            lineBorders.ForEach(o =>
            {
                // Rows are matched by comparing their Tag as an integer with the thickness, so the
                // matching rows get F4 and all others go back to F1.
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
        /// 选择当前颜色
        /// </summary>
        /// <param name="borderKey"></param>
        private void SelectColorBorder(string borderKey)
        {
            colorBorders.ForEach(o =>
            {
                // This is an ordinal string match on the Tag. A null key matches no cell, so every
                // cell loses its outline.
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
        #endregion

        #region 刷新UI界面
        /// <summary>
        /// 刷新UI界面
        /// </summary>
        public void RefreshUI()
        {
            // While the control is disabled nothing is applied again. When it is enabled, the
            // outer border, the thickness highlight, the previews and the color outline are all
            // set again from Theme.Brushes for the stored values.
            if (this.IsEnabled)
            {
                border.BorderBrush = Theme.Brushes[BrushKeys.L2];
                border.Background = Theme.Brushes[BrushKeys.F1];

                // The current row is highlighted again and the other rows get the plain
                // background.
                this.SelectLineBorder(lineThickness);

                boderIn.Background = Theme.Brushes[brushKey];
                lineIn.Background = Theme.Brushes[brushKey];
                boderOut.Background = Theme.Brushes[brushKey];
                lineOut.Background = Theme.Brushes[brushKey];

                this.SelectColorBorder(brushKey);
            }
        }
        #endregion


        #region HidePopup method
        /// <summary>
        /// 隐藏Popup
        /// </summary>
        public void HidePopup()
        {
            // This only closes the popup, while Border_MouseUp toggles it.
            palettePop.IsOpen = false;
        }
        #endregion
    }
}
