/*
 * Shows the current line thickness as the stroke width of MainLine and, on mouse-up, opens a
 * LineThicknessSelectPopup with a list of thicknesses, built on the first click and kept in
 * _thicknessPopup. The value lives in _lineThickness and is mirrored into the stroke and into the
 * list's SelectedIndex, while a list pick is read from the chosen item's Tag, applied through
 * LineThickness and reported by LineThicknessChangedEvent. The dependency properties carry colours
 * and sizes for the markup, with brushes tied to theme resource keys and two flags derived from
 * IsEnabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 线条粗细按钮
    /// </summary>
    public partial class LineThicknessSelectButton : UserControl
    {
        /// <summary>
        /// 是否可用状态
        /// </summary>
        public static readonly DependencyProperty IsEnableHoverChangeProperty = DependencyProperty.Register("IsEnableHoverChange", typeof(bool), typeof(LineThicknessSelectButton),
            new FrameworkPropertyMetadata(true));

        /// <summary>
        /// 是否禁用
        /// </summary>
        public static readonly DependencyProperty DisabledProperty = DependencyProperty.Register("Disabled", typeof(bool), typeof(LineThicknessSelectButton),
            new PropertyMetadata(false));

        /// <summary>
        /// 主区域边框厚度
        /// </summary>
        public static readonly DependencyProperty MainBorderThicknessProperty = DependencyProperty.Register("MainBorderThickness", typeof(Thickness), typeof(LineThicknessSelectButton),
            new PropertyMetadata(new Thickness(1d)));

        /// <summary>
        /// 主区域圆角
        /// </summary>
        public static readonly DependencyProperty MainBorderCornerRadiusProperty = DependencyProperty.Register("MainBorderCornerRadius", typeof(CornerRadius), typeof(LineThicknessSelectButton),
            new PropertyMetadata(new CornerRadius(2d)));

        /// <summary>
        /// 主区域边框
        /// </summary>
        public static readonly DependencyProperty MainBorderBrushProperty = DependencyProperty.Register("MainBorderBrush", typeof(Brush), typeof(LineThicknessSelectButton),
            new PropertyMetadata(Theme.Brushes["Brush.L2"]));

        /// <summary>
        /// 主区域背景色
        /// </summary>
        public static readonly DependencyProperty MainBorderBackgroudProperty = DependencyProperty.Register("MainBorderBackgroud", typeof(Brush), typeof(LineThicknessSelectButton),
            new PropertyMetadata(Theme.Brushes["Brush.F1"]));

        /// <summary>
        /// 主区域鼠标悬停背景色
        /// </summary>
        public static readonly DependencyProperty MainBorderHoverBackgroudProperty = DependencyProperty.Register("MainBorderHoverBackgroud", typeof(Brush), typeof(LineThicknessSelectButton),
            new PropertyMetadata(Theme.Brushes["Brush.F4"]));

        /// <summary>
        /// 主区域禁用背景色
        /// </summary>
        public static readonly DependencyProperty MainBorderDisabledBackgroudProperty = DependencyProperty.Register("MainBorderDisabledBackgroud", typeof(Brush), typeof(LineThicknessSelectButton),
            new PropertyMetadata(Theme.Brushes["Brush.F3"]));

        /// <summary>
        /// 主区域边框鼠标悬停背景色
        /// </summary>
        public static readonly DependencyProperty MainBorderHoverBrushProperty = DependencyProperty.Register("MainBorderHoverBrush", typeof(Brush), typeof(LineThicknessSelectButton),
            new PropertyMetadata(Theme.Brushes["Brush.F3"]));

        /// <summary>
        /// 主边框宽度
        /// </summary>
        public static readonly DependencyProperty MainBorderWidthProperty = DependencyProperty.Register("MainBorderWidth", typeof(double), typeof(LineThicknessSelectButton),
            new PropertyMetadata(28d));

        /// <summary>
        /// 主边框高度
        /// </summary>
        public static readonly DependencyProperty MainBorderHeightProperty = DependencyProperty.Register("MainBorderHeight", typeof(double), typeof(LineThicknessSelectButton),
            new PropertyMetadata(24d));

        /// <summary>
        /// 值更改事件
        /// </summary>

        public event Action<LineThicknessSelectButton, int> LineThicknessChangedEvent;

        /// <summary>
        /// 线条粗细
        /// </summary>
        private int _lineThickness = 1;

        /// <summary>
        /// 线条粗细
        /// </summary>
        public int LineThickness
        {
            // Always at least 1; the popup list holds thicknesses 2 to 5, so its index is the
            // thickness minus two.
            get { return _lineThickness; }
            // Zero and negative input fall back to 1, so the stored thickness is never below 1:
            // setting -3 stores 1, draws a 1-unit stroke and clears the list selection.
            set
            {
                // Values from 2 upward map to list index value-2 (the items are tagged 2 to 5); 1 and
                // values past the list select no item.
                if (value > 0)
                {
                    // The stroke width of MainLine is the visible display of the value, so it
                    // changes together with the field.
                    _lineThickness = value;
                    this.MainLine.StrokeThickness = value;
                    // Before the popup exists only the field and stroke change;
                    // InitLineThicknessPopup reapplies the stored value once the list is built.
                    if (_thicknessPopup != null)
                    {
                        // Setting 3 selects index 1. When this moves the selection,
                        // ListBox_SelectionChanged runs, reads that item's Tag, sets LineThickness
                        // again and raises LineThicknessChangedEvent, so a set made from code can
                        // notify listeners.
                        _thicknessPopup.ThicknessLB.SelectedIndex = value - 2;
                    }
                }
                else
                {
                    _lineThickness = 1;
                    this.MainLine.StrokeThickness = 1;
                    if (_thicknessPopup != null)
                    {
                        // With the selection cleared, ListBox_SelectionChanged finds no item and
                        // raises nothing.
                        _thicknessPopup.ThicknessLB.SelectedIndex = -1;
                    }
                }
            }
        }

        /// <summary>
        /// 是否可用
        /// </summary>
        public bool IsEnableHoverChange
        {
            get { return (bool)GetValue(IsEnableHoverChangeProperty); }
            set { SetValue(IsEnableHoverChangeProperty, value); }
        }

        /// <summary>
        /// 是否禁用
        /// </summary>
        public bool Disabled
        {
            get { return (bool)GetValue(DisabledProperty); }
            set { SetValue(DisabledProperty, value); }
        }

        /// <summary>
        /// 主区域边框厚度
        /// </summary>
        public Thickness MainBorderThickness
        {
            get { return (Thickness)GetValue(MainBorderThicknessProperty); }
            set { SetValue(MainBorderThicknessProperty, value); }
        }

        /// <summary>
        /// 主区域圆角
        /// </summary>
        public CornerRadius MainBorderCornerRadius
        {
            get { return (CornerRadius)GetValue(MainBorderCornerRadiusProperty); }
            set { SetValue(MainBorderCornerRadiusProperty, value); }
        }

        /// <summary>
        /// 主区域边框
        /// </summary>
        public Brush MainBorderBrush
        {
            get { return (Brush)GetValue(MainBorderBrushProperty); }
            set { SetValue(MainBorderBrushProperty, value); }
        }

        /// <summary>
        /// 主区域背景色
        /// </summary>
        public Brush MainBorderBackgroud
        {
            get { return (Brush)GetValue(MainBorderBackgroudProperty); }
            set { SetValue(MainBorderBackgroudProperty, value); }
        }

        /// <summary>
        /// 主区域鼠标悬停背景色
        /// </summary>
        public Brush MainBorderHoverBackgroud
        {
            get { return (Brush)GetValue(MainBorderHoverBackgroudProperty); }
            set { SetValue(MainBorderHoverBackgroudProperty, value); }
        }

        /// <summary>
        /// 主区域禁用背景色
        /// </summary>
        public Brush MainBorderDisabledBackgroud
        {
            get { return (Brush)GetValue(MainBorderDisabledBackgroudProperty); }
            set { SetValue(MainBorderDisabledBackgroudProperty, value); }
        }

        /// <summary>
        /// 主区域边框鼠标悬停背景色
        /// </summary>
        public Brush MainBorderHoverBrush
        {
            get { return (Brush)GetValue(MainBorderHoverBrushProperty); }
            set { SetValue(MainBorderHoverBrushProperty, value); }
        }

        /// <summary>
        /// 主边框宽度
        /// </summary>
        public double MainBorderWidth
        {
            get { return (double)GetValue(MainBorderWidthProperty); }
            set { SetValue(MainBorderWidthProperty, value); }
        }

        /// <summary>
        /// 主边框高度
        /// </summary>
        public double MainBorderHeight
        {
            get { return (double)GetValue(MainBorderHeightProperty); }
            set { SetValue(MainBorderHeightProperty, value); }
        }

        public LineThicknessSelectButton()
        {
            // InitializeComponent creates MainLine and MainBorder, which the LineThickness setter
            // and the mouse handler use.
            InitializeComponent();
            // Each resource reference replaces the default read from Theme.Brushes at registration
            // with a per-instance lookup of the same key, so run-time theme changes reach these
            // brushes; the hover border and the disabled background share Brush.F3.
            SetResourceReference(MainBorderBrushProperty, "Brush.L2");
            SetResourceReference(MainBorderBackgroudProperty, "Brush.F1");
            SetResourceReference(MainBorderHoverBackgroudProperty, "Brush.F4");
            SetResourceReference(MainBorderHoverBrushProperty, "Brush.F3");
            SetResourceReference(MainBorderDisabledBackgroudProperty, "Brush.F3");
        }

        /// <summary>
        /// 当前线条粗细选择popup
        /// </summary>
        private LineThicknessSelectPopup _thicknessPopup;

        /// <summary>
        /// 显示线条粗细选择列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Built on the first mouse-up only; later clicks reuse the same popup and its
            // selection.
            if (this._thicknessPopup == null)
            {
                InitLineThicknessPopup();
            }
            // MainBorder is passed so the popup can be shown against the button.
            this._thicknessPopup?.ShowThicknessPopup(MainBorder);
        }

        /// <summary>
        /// 线条粗细改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The sender is the list whose SelectionChanged was subscribed in
            // InitLineThicknessPopup.
            if (sender is ListBox listBox)
            {
                // The thickness comes from the selected ListBoxItem's Tag, not from its index; a
                // cleared selection, an item without a Tag or a Tag that does not parse as an int
                // is ignored, and no event fires for it.
                if (listBox.SelectedItem is ListBoxItem item
                    && item.Tag != null
                    && int.TryParse(item.Tag.ToString(), out int thickness))
                {
                    // Going through the property redraws the stroke and writes the list index back
                    // before listeners are told.
                    LineThickness = thickness;
                    // Reports the parsed Tag value, not the stored one; they differ only for a Tag
                    // of 0 or below, which the setter stores as 1.
                    LineThicknessChangedEvent?.Invoke(this, thickness);
                }
            }
        }

        /// <summary>
        /// 设置启用改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Both flags follow IsEnabled on each change: disabling gives IsEnableHoverChange
            // false and Disabled true; until the first change they keep their defaults true and
            // false.
            IsEnableHoverChange = IsEnabled;
            Disabled = !IsEnabled;
        }

        /// <summary>
        /// 初始化线条粗细选择列表
        /// </summary>
        public void InitLineThicknessPopup()
        {
            // Public, so callers can build the popup before the first click; calling it again puts
            // a new popup in the field and subscribes its list.
            this._thicknessPopup = new LineThicknessSelectPopup
            {
                PlacementTarget = this.MainBorder
            };
            // The handler is attached before the stored thickness is reapplied, so a stored value
            // of 2 or more that selects an item also raises LineThicknessChangedEvent, while the
            // default 1 selects nothing and raises nothing.
            this._thicknessPopup.ThicknessLB.SelectionChanged += ListBox_SelectionChanged;
            LineThickness = _lineThickness;
        }

        /// <summary>
        /// 隐藏 Popup
        /// </summary>
        public void HidePopup()
        {
            // There is nothing to hide until a click or InitLineThicknessPopup has created the
            // popup.
            if (_thicknessPopup != null)
            {
                _thicknessPopup.IsOpen = false;
            }
        }
    }
}
