/*
 * Shows the current font size as text inside a bordered area and, on mouse-up, opens a
 * FontSizeSelectPopup holding a list of sizes anchored to MainBorder. The popup is built on the
 * first click, kept in _fontPopup and reused afterwards. Sizes move both ways as strings:
 * TextFontSize writes its value into the text block and into the list's SelectedValue, and a list
 * pick is parsed back to a double, stored and reported through FontSizeChangedEvent. The
 * dependency properties carry colours, sizes and enabled-state flags for the control's markup,
 * with the brushes tied to theme resource keys.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 通用调节字体大小按钮
    /// </summary>
    public partial class FontSizeSelectButton : UserControl
    {
        /// <summary>
        /// 是否可用
        /// </summary>
        public static readonly DependencyProperty IsEnableHoverChangeProperty = DependencyProperty.Register("IsEnableHoverChange", typeof(bool), typeof(FontSizeSelectButton),
            new FrameworkPropertyMetadata(true));

        /// <summary>
        /// 是否禁用
        /// </summary>
        public static readonly DependencyProperty DisabledProperty = DependencyProperty.Register("Disabled", typeof(bool), typeof(FontSizeSelectButton),
            new PropertyMetadata(false));

        /// <summary>
        /// 主区域边框厚度
        /// </summary>
        public static readonly DependencyProperty MainBorderThicknessProperty = DependencyProperty.Register("MainBorderThickness", typeof(Thickness), typeof(FontSizeSelectButton),
            new PropertyMetadata(new Thickness(1d)));

        /// <summary>
        /// 主区域圆角
        /// </summary>
        public static readonly DependencyProperty MainBorderCornerRadiusProperty = DependencyProperty.Register("MainBorderCornerRadius", typeof(CornerRadius), typeof(FontSizeSelectButton),
            new PropertyMetadata(new CornerRadius(2d)));

        /// <summary>
        /// 主区域边框
        /// </summary>
        public static readonly DependencyProperty MainBorderBrushProperty = DependencyProperty.Register("MainBorderBrush", typeof(Brush), typeof(FontSizeSelectButton),
            new PropertyMetadata(Theme.Brushes["Brush.L2"]));

        /// <summary>
        /// 主区域背景色
        /// </summary>
        public static readonly DependencyProperty MainBorderBackgroudProperty = DependencyProperty.Register("MainBorderBackgroud", typeof(Brush), typeof(FontSizeSelectButton),
            new PropertyMetadata(Theme.Brushes["Brush.F1"]));

        /// <summary>
        /// 主区域鼠标悬停背景色
        /// </summary>
        public static readonly DependencyProperty MainBorderHoverBackgroudProperty = DependencyProperty.Register("MainBorderHoverBackgroud", typeof(Brush), typeof(FontSizeSelectButton),
            new PropertyMetadata(Theme.Brushes["Brush.F4"]));

        /// <summary>
        /// 主区域禁用背景色
        /// </summary>
        public static readonly DependencyProperty MainBorderDisabledBackgroudProperty = DependencyProperty.Register("MainBorderDisabledBackgroud", typeof(Brush), typeof(FontSizeSelectButton),
            new PropertyMetadata(Theme.Brushes["Brush.F3"]));

        /// <summary>
        /// 主区域边框鼠标悬停背景色
        /// </summary>
        public static readonly DependencyProperty MainBorderHoverBrushProperty = DependencyProperty.Register("MainBorderHoverBrush", typeof(Brush), typeof(FontSizeSelectButton),
            new PropertyMetadata(Theme.Brushes["Brush.F3"]));

        /// <summary>
        /// 主边框宽度
        /// </summary>
        public static readonly DependencyProperty MainBorderWidthProperty = DependencyProperty.Register("MainBorderWidth", typeof(double), typeof(FontSizeSelectButton),
            new PropertyMetadata(28d));

        /// <summary>
        /// 主边框高度
        /// </summary>
        public static readonly DependencyProperty MainBorderHeightProperty = DependencyProperty.Register("MainBorderHeight", typeof(double), typeof(FontSizeSelectButton),
            new PropertyMetadata(24d));

        /// <summary>
        /// 值更改事件
        /// </summary>

        public event Action<FontSizeSelectButton, double> FontSizeChangedEvent;

        /// <summary>
        /// 当前字体大小
        /// </summary>
        private double _textFontSize = 14d;

        /// <summary>
        /// 当前字体大小
        /// </summary>
        public double TextFontSize
        {
            get { return _textFontSize; }
            set
            {
                // Equal values and NaN are ignored, so re-assigning the current size does nothing;
                // the NaN test is needed because NaN never equals anything, including the stored
                // value, and would otherwise pass the first check.
                if (_textFontSize != value && !double.IsNaN(value))
                {
                    _textFontSize = value;
                    // The text uses double.ToString in the current culture, the same culture
                    // double.TryParse uses in FontSizeLB_SelectionChanged, so a size like 10.5
                    // shown as "10.5" or "10,5" parses back either way.
                    this.FontSizeTB.Text = value.ToString();
                    // Before the first click there is no popup, so only the field and text change;
                    // InitFontSizePopup later copies TextFontSize into the list.
                    if (_fontPopup != null)
                    {
                        // Selecting by the value's string form can move the list selection; when
                        // it does, FontSizeLB_SelectionChanged runs and raises
                        // FontSizeChangedEvent, so once the popup exists a set made from code also
                        // notifies listeners.
                        this._fontPopup.FontSizeLB.SelectedValue = value.ToString();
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

        /// <summary>
        /// InitializeComponent builds the markup, including FontSizeTB and MainBorder, which the
        /// TextFontSize setter and the mouse handler rely on.
        /// </summary>
        public FontSizeSelectButton()
        {
            InitializeComponent();
            // Each resource reference replaces the default read from Theme.Brushes at registration
            // with a per-instance lookup of the same key, so a theme that swaps these brushes at
            // run time restyles the control; the hover border and the disabled background share
            // the Brush.F3 key.
            SetResourceReference(MainBorderBrushProperty, "Brush.L2");
            SetResourceReference(MainBorderBackgroudProperty, "Brush.F1");
            SetResourceReference(MainBorderHoverBackgroudProperty, "Brush.F4");
            SetResourceReference(MainBorderHoverBrushProperty, "Brush.F3");
            SetResourceReference(MainBorderDisabledBackgroudProperty, "Brush.F3");
        }

        /// <summary>
        /// 字体选择列表选中事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FontSizeLB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Three conditions must hold: the popup exists, an item is selected (a cleared
            // selection gives null and is ignored), and the value parses as a double in the
            // current culture; otherwise nothing changes and no event is raised.
            if (_fontPopup != null && _fontPopup.FontSizeLB.SelectedValue != null && double.TryParse(_fontPopup.FontSizeLB.SelectedValue.ToString(), out double size))
            {
                // The text block and _textFontSize are both updated here, so TextFontSize matches
                // the list selection.
                _textFontSize = size;
                // The field is written directly rather than through TextFontSize, whose setter
                // would also write SelectedValue back into the list while it is raising this
                // event.
                this.FontSizeTB.Text = size.ToString();
                // Raised after the state is updated, so handlers that read TextFontSize see the
                // new size; it fires both for user picks and for selections made through the
                // TextFontSize setter.
                FontSizeChangedEvent?.Invoke(this, size);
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
            // false and Disabled true, enabling gives the reverse; until the first change they
            // keep their defaults true and false.
            IsEnableHoverChange = IsEnabled;
            Disabled = !IsEnabled;
        }

        /// <summary>
        /// 显示字体选择列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The popup is built on the first mouse-up only and then reused, so its list keeps its
            // selection between openings.
            if (this._fontPopup == null)
            {
                InitFontSizePopup();
            }
            // ShowFontSizeSelectPopup flips IsOpen, so successive mouse-ups alternate between
            // opening and closing; MainBorder is passed so the popup can measure where the button
            // sits on screen.
            this._fontPopup?.ShowFontSizeSelectPopup(MainBorder);
        }

        /// <summary>
        /// 初始化字体大小选择列表
        /// </summary>
        private void InitFontSizePopup()
        {
            this._fontPopup = new FontSizeSelectPopup
            {
                PlacementTarget = this.MainBorder
            };
            // The selection is applied before the handler is attached, so seeding the list with
            // the current size raises no FontSizeChangedEvent.
            this._fontPopup.FontSizeLB.SelectedValue = this.TextFontSize.ToString();
            this._fontPopup.FontSizeLB.SelectionChanged += FontSizeLB_SelectionChanged;
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        public void RefreshUI()
        {
        }

        /// <summary>
        /// 隐藏 Popup
        /// </summary>
        public void HidePopup()
        {
            // There is nothing to hide until the first click has created the popup.
            if (_fontPopup != null)
            {
                _fontPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// 当前字体大小选择popup
        /// </summary>
        private FontSizeSelectPopup _fontPopup;
    }
}
