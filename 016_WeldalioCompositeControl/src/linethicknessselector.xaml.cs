/*
 * A WPF user control that shows a sample line inside a bordered box and lets the user pick a line
 * thickness from a popup list. Clicking the box toggles the popup and redraws its outline. Picking
 * a list item parses the item's Tag as an integer, stores it through LineThickness (which updates
 * the sample line's stroke and the list selection) and raises LineThicknessChangedEvent. The box's
 * colours come from brush keys held in fields and resolved through Theme.Brushes on hover, on
 * leave and in RefreshUI.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// LineThicknessSelector.xaml 的交互逻辑
    /// </summary>
    public partial class LineThicknessSelector : UserControl
    {
        /// <summary>
        /// Backing value for LineThickness; the setter keeps it at 1 or more.
        /// </summary>
        private int lineThickness = 1;
        private Thickness _mainBorderThickness = new Thickness(1);
        /// <summary>
        /// Despite its name, this backs MainBorderBackgroudKey and is the background restored on
        /// mouse leave and in RefreshUI.
        /// </summary>
        private string _buttonBorderBackgroudKey = BrushKeys.F1;
        private string _mainBorderBrushKey = BrushKeys.L2;
        /// <summary>
        /// The two hover keys are only stored and read in MainBorder_MouseEnter, so a change shows
        /// on the next hover.
        /// </summary>
        private string _mainBorderMouseEnterBackgroundBrushKey = BrushKeys.F4;
        private string _mainBorderMouseEnterBorderBrushKey = BrushKeys.L4;
        private int _mainBorderWidth = 20;
        private int _mainBorderHeight = 16;
        /// <summary>
        /// Only stored and returned by MainCornerRadius; nothing here applies it to MainBorder.
        /// </summary>
        private CornerRadius _cornerRadius = new CornerRadius(2);

        public LineThicknessSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised with the control and the new thickness from ListBox_SelectionChanged. Because the
        /// LineThickness setter changes SelectedIndex, setting the property from code raises it too
        /// whenever the selection actually changes.
        /// </summary>
        public event Action<LineThicknessSelector, int> LineThicknessChangedEvent;

        public int LineThickness
        {
            get { return (lineThickness); }
            set
            {
                // A positive value maps to list index value - 1, so a thickness of 3 selects the
                // third item. The list must have at least that many items.
                if (value > 0)
                {
                    lineThickness = value;
                    MainLine.StrokeThickness = value;
                    // Changing SelectedIndex fires ListBox_SelectionChanged, which sets this
                    // property again with the same value. That nested set leaves the index
                    // unchanged, so the chain stops there.
                    ThicknessLB.SelectedIndex = value - 1;
                }
                else
                {
                    // Zero or negative input draws the line at 1 but clears the list selection, so
                    // no item looks chosen.
                    lineThickness = 1;
                    MainLine.StrokeThickness = 1;
                    ThicknessLB.SelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// Write-only switch set from UserControl_IsEnabledChanged. It uses fixed keys, F1 when
        /// enabled and F3 when disabled, rather than MainBorderBackgroudKey.
        /// </summary>
        private bool _enable
        {
            set
            {
                if (value)
                    MainBorder.SetBackgroundKey(BrushKeys.F1);
                else
                    MainBorder.SetBackgroundKey(BrushKeys.F3);
            }
        }

        /// <summary>
        /// 主边框边框大小
        /// </summary>
        public Thickness MainBorderThickness
        {
            get { return _mainBorderThickness; }
            set
            {
                _mainBorderThickness = value;
                MainBorder.BorderThickness = value;
                // A zero border also squares the corners, and setting a nonzero thickness later
                // does not round them again.
                if (value == new Thickness(0))
                {
                    MainBorder.CornerRadius = new CornerRadius(0);
                }
            }
        }

        /// <summary>
        /// 主边框背景颜色
        /// </summary>
        public string MainBorderBackgroudKey
        {
            get { return _buttonBorderBackgroudKey; }
            set
            {
                _buttonBorderBackgroudKey = value;
                MainBorder.SetBackgroundKey(value);
            }
        }

        /// <summary>
        /// 主边框边框颜色
        /// </summary>
        public string MainBorderBrushKey
        {
            get { return _mainBorderBrushKey; }
            set
            {
                _mainBorderBrushKey = value;
                MainBorder.SetBorderBrushKey(value);
            }
        }

        /// <summary>
        /// 主边框鼠标经过前端颜色
        /// </summary>
        public string MainBorderMouseEnterBackgroundBrushKey
        {
            get { return _mainBorderMouseEnterBackgroundBrushKey; }
            set
            {
                _mainBorderMouseEnterBackgroundBrushKey = value;
            }
        }

        /// <summary>
        /// 主边框鼠标经过边框颜色
        /// </summary>
        public string MainBorderMouseEnterBorderBrushKey
        {
            get { return _mainBorderMouseEnterBorderBrushKey; }
            set
            {
                _mainBorderMouseEnterBorderBrushKey = value;
            }
        }

        /// <summary>
        /// 主边框宽度
        /// </summary>
        public int MainBorderWidth
        {
            get { return _mainBorderWidth; }
            set
            {
                _mainBorderWidth = value;
                MainBorder.Width = value;
            }
        }

        /// <summary>
        /// 主边框高度
        /// </summary>
        public int MainBorderHeight
        {
            get { return _mainBorderHeight; }
            set
            {
                _mainBorderHeight = value;
                MainBorder.Height = value;
            }
        }

        /// <summary>
        /// 主控件边框圆角
        /// </summary>
        public CornerRadius MainCornerRadius
        {
            get { return _cornerRadius; }
            set { _cornerRadius = value; }
        }

        #region Events
        /// <summary>
        /// Toggles the popup first, then rebuilds BorderPath for its position, so the outline is
        /// recomputed on both opening and closing clicks.
        /// </summary>
        private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            PalettePop.IsOpen = !PalettePop.IsOpen;

            // Screen position 24 px below the popup's origin. Screen.FromPoint picks the monitor
            // that contains it, so the bounds below belong to that monitor.
            var point = PalettePop.PointToScreen(new Point(0, 0 + 24));
            var screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)point.X, (int)point.Y));
            var screenWidth = screen.Bounds.Width;
            var screenHeight = screen.Bounds.Height;
            // 计算实际水平偏移后的位置
            var actualPosition = 102 + PalettePop.HorizontalOffset;
            // 计算隐藏在屏幕外面部分的宽度
            var outWidth = actualPosition - screen.Bounds.X - (screenWidth - point.X);
            // outWidth is how far the popup runs past the monitor's right edge. Example: a monitor
            // at X 0 that is 1920 wide, with point.X 1860 and no horizontal offset, gives 102 - 0
            // - 60 = 42, so the notch moves 42 px right. A popup that fits gives a negative value,
            // which is clamped to 0.
            if (outWidth < 0) outWidth = 0;
            // With less than 145 px of monitor left below the point (the outline reaches y 144),
            // the notch goes on the bottom edge; otherwise it goes on the top edge.
            if (screenHeight - (point.Y - screen.Bounds.Y) < 145)
            {
                // Both branches trace a 96 x 134 rectangle from (0,5) to (96,139) with 4 px arcs
                // at the corners. Only the notch position differs.
                var pathFigure = new PathFigure();
                pathFigure.StartPoint = new Point(5, 5);
                pathFigure.Segments.Add(new LineSegment(new Point(92, 5), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(96, 9), new Size(4, 4), 0.0, false, SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new LineSegment(new Point(96, 135), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(92, 139), new Size(4, 4), 0.0, false, SweepDirection.Clockwise, true));
                var polyline = new PolyLineSegment();
                // Bottom notch: the edge runs right to left with a 10 px wide tip pointing down to
                // y 144, shifted right by outWidth.
                polyline.Points = new PointCollection(new Point[]
                {
                    new Point(25+outWidth, 139),
                    new Point(20+outWidth, 139+5),
                    new Point(15+outWidth, 139),
                 new Point(5,139)
                });
                pathFigure.Segments.Add(polyline);
                pathFigure.Segments.Add(new ArcSegment(new Point(0, 139 - 4), new Size(4, 4), 0.0, false, SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new LineSegment(new Point(0, 5 + 4), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0.0, false, SweepDirection.Clockwise, true));
                var pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(pathFigure);
                BorderPath.Data = pathGeometry;
            }
            else
            {
                // Top notch: a 10 px wide tip rising to y 0 near x 25, shifted right by outWidth
                // before the edge continues to x 92.
                var pathFigure = new PathFigure();
                pathFigure.StartPoint = new Point(5, 5);
                var polyline = new PolyLineSegment();
                polyline.Points = new PointCollection(new Point[]
                {
                    new Point(20+outWidth, 5),
                    new Point(25+outWidth, 0),
                    new Point(30+outWidth, 5),
                 new Point(92, 5)
                });
                pathFigure.Segments.Add(polyline);
                pathFigure.Segments.Add(new ArcSegment(new Point(96, 9), new Size(4, 4), 0.0, false, SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new LineSegment(new Point(96, 135), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(92, 139), new Size(4, 4), 0.0, false, SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new LineSegment(new Point(5, 139), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(0, 139 - 4), new Size(4, 4), 0.0, false, SweepDirection.Clockwise, true));
                pathFigure.Segments.Add(new LineSegment(new Point(0, 5 + 4), true));
                pathFigure.Segments.Add(new ArcSegment(new Point(5, 5), new Size(4, 4), 0.0, false, SweepDirection.Clockwise, true));
                var pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(pathFigure);
                BorderPath.Data = pathGeometry;
            }
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection, an item without a Tag, or a Tag that does not parse as an int
            // changes nothing and raises no event.
            ListBoxItem selectedItem = (sender as ListBox).SelectedItem as ListBoxItem;
            int lineWidth = 0;
            if (selectedItem != null && selectedItem.Tag != null && int.TryParse(selectedItem.Tag.ToString(), out lineWidth))
            {
                LineThickness = lineWidth;

                if (LineThicknessChangedEvent != null)
                {
                    LineThicknessChangedEvent(this, lineWidth);
                }
            }
        }

        /// <summary>
        /// Looks the brushes up by key in Theme.Brushes each time, so key changes made through the
        /// properties take effect here.
        /// </summary>
        private void MainBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBorder.BorderBrush = Theme.Brushes[MainBorderMouseEnterBorderBrushKey];
            MainBorder.Background = Theme.Brushes[MainBorderMouseEnterBackgroundBrushKey];
        }

        /// <summary>
        /// Restores the normal border and background keys, even when the control is disabled and
        /// _enable has set the F3 background.
        /// </summary>
        private void MainBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            MainBorder.BorderBrush = Theme.Brushes[MainBorderBrushKey];
            MainBorder.Background = Theme.Brushes[MainBorderBackgroudKey];
        }

        /// <summary>
        /// Keeps the background in step with IsEnabled by routing through the _enable setter.
        /// </summary>
        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this._enable = this.IsEnabled;
        }
        #endregion

        /// <summary>
        /// Reapplies the stored keys only when enabled, so a disabled control keeps the F3
        /// background set by _enable.
        /// </summary>
        public void RefreshUI()
        {
            if (this.IsEnabled)
            {
                MainBorder.SetBorderBrushKey(MainBorderBrushKey);
                MainBorder.SetBackgroundKey(MainBorderBackgroudKey);
            }
        }

        /// <summary>
        /// 隐藏控件下拉框，可提供外部调用取消下拉框（例如当鼠标在显示区域外单击时）
        /// </summary>
        public void HidePopup()
        {
            // Closes the popup whatever its state, unlike the click handler, which toggles it.
            PalettePop.IsOpen = false;
        }
    }
}
