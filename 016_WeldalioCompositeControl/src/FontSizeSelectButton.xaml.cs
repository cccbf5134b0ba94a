/*
 * A compact font-size picker: a clickable border shows the current size in FontSizeTB and opens a
 * FontSizeSelectPopup whose list, FontSizeLB, offers sizes to choose from. The popup is built on
 * the first MouseUp and reused afterwards, so the list can only be kept in step with TextFontSize
 * once it exists. A pick in the list goes through FontSizeLB_SelectionChanged into the stored size
 * and the text, then out through FontSizeChangedEvent. Setting TextFontSize from code moves the
 * list selection with that handler detached, so code-driven changes raise no event.
 */
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Util;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// FontSizeSelectButton.xaml 的交互逻辑
    /// </summary>
    public partial class FontSizeSelectButton : UserControl
    {
        /// <summary>
        /// Null until InitFontSizePopup runs on the first click; the TextFontSize setter,
        /// MainBorder_MouseUp and HidePopup each test for null before using it.
        /// </summary>
        FontSizeSelectPopup _fontPopup;
        /// <summary>
        /// Backing value for TextFontSize, starting at 14; FontSizeLB_SelectionChanged also writes
        /// it directly instead of going through the setter.
        /// </summary>
        private double _textFontSize = 14;//default 14
        
        /// <summary>
        /// Raised only from FontSizeLB_SelectionChanged, with the parsed integer Tag of the chosen
        /// item as the new size; assigning TextFontSize never raises it.
        /// </summary>
        public event Action<FontSizeSelectButton, double> FontSizeChangedEvent;

        public double TextFontSize
        {
            get { return _textFontSize; }
            set
            {
                // NaN is rejected and an equal value is ignored, so assigning the current size
                // again leaves both the text and the list untouched.
                if (_textFontSize != value && !double.IsNaN(value))
                {
                    _textFontSize = value;
                    FontSizeTB.Text = value.ToString();
                    if (_fontPopup != null)
                    {
                        // The handler is detached while the selection moves, so syncing the list
                        // does not run FontSizeLB_SelectionChanged and raise FontSizeChangedEvent
                        // for a change that came from code.
                        _fontPopup.FontSizeLB.SelectionChanged -= FontSizeLB_SelectionChanged;
                        // The list is matched by the string form of the size, so 14 becomes "14";
                        // whether any item gets selected depends on the values the list items
                        // carry.
                        _fontPopup.FontSizeLB.SelectedValue = value.ToString();
                        _fontPopup.FontSizeLB.SelectionChanged += FontSizeLB_SelectionChanged;
                    }
                }
            }
        }

        /// <summary>
        /// 是否鼠标经过时背景颜色改变
        /// </summary>
        public bool IsEnableHoverChange
        {
            get { return (bool)this.GetValue(IsEnableHoverChangeProperty); }
            set { this.SetValue(IsEnableHoverChangeProperty, value); }
        }
        /// <summary>
        /// Defaults to true; UserControl_IsEnabledChanged overwrites it with the current IsEnabled
        /// each time it runs.
        /// </summary>
        public static readonly DependencyProperty IsEnableHoverChangeProperty =
          DependencyProperty.Register(
          "IsEnableHoverChange",
          typeof(Boolean),
          typeof(FontSizeSelectButton),
          new FrameworkPropertyMetadata(true));


        #region Disabled
        /// <summary>
        /// 是否可用; false为可用 true不可用
        /// </summary>
        public bool Disabled
        {
            get { return (bool)GetValue(DisabledProperty); }
            set { SetValue(DisabledProperty, value); }
        }

        /// <summary>
        /// Kept as the inverse of IsEnabled by UserControl_IsEnabledChanged; the default false
        /// means the control is usable.
        /// </summary>
        public static readonly DependencyProperty DisabledProperty =
          DependencyProperty.Register("Disabled", typeof(bool), typeof(FontSizeSelectButton), new PropertyMetadata(false));

        #endregion
        #region Border Thickness
        /// <summary>
        /// 边框粗细
        /// </summary>
        public Thickness MainBorderThickness
        {
            get { return (Thickness)GetValue(MainBorderThicknessProperty); }
            set { SetValue(MainBorderThicknessProperty, value); }
        }
        public static readonly DependencyProperty MainBorderThicknessProperty =
          DependencyProperty.Register("MainBorderThickness", typeof(Thickness), typeof(FontSizeSelectButton), new PropertyMetadata(new Thickness(1)));

        #endregion
        #region Border CornerRadius
        /// <summary>
        /// 边框圆角大小
        /// </summary>
        public CornerRadius MainBorderCornerRadius {
            get { return (CornerRadius)GetValue(MainBorderCornerRadiusProperty); }
            set { SetValue(MainBorderCornerRadiusProperty, value); }
        }
        public static readonly DependencyProperty MainBorderCornerRadiusProperty =
          DependencyProperty.Register("MainBorderCornerRadius", typeof(CornerRadius), typeof(FontSizeSelectButton), new PropertyMetadata(new CornerRadius(2)));
        #endregion
        #region 边框颜色
        /// <summary>
        /// 边框颜色
        /// </summary>
        public Brush MainBorderBrush
        {
            get { return (Brush)GetValue(MainBorderBrushProperty); }
            set { SetValue(MainBorderBrushProperty, value); }
        }
        /// <summary>
        /// Theme.Brushes supplies this default once, when the type's static fields are initialised;
        /// the constructor then puts a resource reference under the same key on each instance.
        /// </summary>
        public static readonly DependencyProperty MainBorderBrushProperty =
          DependencyProperty.Register("MainBorderBrush", typeof(Brush), typeof(FontSizeSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.L2]));
        #endregion
        #region 边框背景颜色
        /// <summary>
        /// 边框背景颜色
        /// </summary>
        public Brush MainBorderBackgroud
        {
            get { return (Brush)GetValue(MainBorderBackgroudProperty); }
            set { SetValue(MainBorderBackgroudProperty, value); }
        }
        public static readonly DependencyProperty MainBorderBackgroudProperty =
          DependencyProperty.Register("MainBorderBackgroud", typeof(Brush), typeof(FontSizeSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F1]));
        #endregion
        #region 边框鼠标经过的背景颜色
        /// <summary>
        /// 边框鼠标经过的背景颜色
        /// </summary>
        public Brush MainBorderHoverBackgroud
        {
            get { return (Brush)GetValue(MainBorderHoverBackgroudProperty); }
            set { SetValue(MainBorderHoverBackgroudProperty, value); }
        }
        public static readonly DependencyProperty MainBorderHoverBackgroudProperty =
          DependencyProperty.Register("MainBorderHoverBackgroud", typeof(Brush), typeof(FontSizeSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F4]));
        #endregion
        #region 边框不可用时的背景颜色
        /// <summary>
        /// 边框不可用时的背景颜色
        /// </summary>
        public Brush MainBorderDisabledBackgroud
        {
            get { return (Brush)GetValue(MainBorderDisabledBackgroudProperty); }
            set { SetValue(MainBorderDisabledBackgroudProperty, value); }
        }
        public static readonly DependencyProperty MainBorderDisabledBackgroudProperty =
          DependencyProperty.Register("MainBorderDisabledBackgroud", typeof(Brush), typeof(FontSizeSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));
        #endregion
        #region 边框鼠标经过的颜色
        /// <summary>
        /// 边框鼠标经过的颜色
        /// </summary>
        public Brush MainBorderHoverBrush
        {
            get { return (Brush)GetValue(MainBorderHoverBrushProperty); }
            set { SetValue(MainBorderHoverBrushProperty, value); }
        }
        public static readonly DependencyProperty MainBorderHoverBrushProperty =
          DependencyProperty.Register("MainBorderHoverBrush", typeof(Brush), typeof(FontSizeSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));
        #endregion
        #region 控件宽度
        /// <summary>
        /// 控件宽度
        /// </summary>
        public double MainBorderWidth
        {
            get { return (double)GetValue(MainBorderWidthProperty); }
            set { SetValue(MainBorderWidthProperty, value); }
        }
        public static readonly DependencyProperty MainBorderWidthProperty =
          DependencyProperty.Register("MainBorderWidth", typeof(double), typeof(FontSizeSelectButton), new PropertyMetadata((double)28));
        #endregion
        #region 控件高度
        /// <summary>
        /// 控件高度
        /// </summary>
        public double MainBorderHeight
        {
            get { return (double)GetValue(MainBorderHeightProperty); }
            set { SetValue(MainBorderHeightProperty, value); }
        }
        public static readonly DependencyProperty MainBorderHeightProperty =
          DependencyProperty.Register("MainBorderHeight", typeof(double), typeof(FontSizeSelectButton), new PropertyMetadata((double)24));
        #endregion
        #region constructor
        public FontSizeSelectButton()
        {
            // InitializeComponent has to run first, so that the XAML elements such as FontSizeTB
            // and MainBorder exist before the setters or handlers touch them.
            this.InitializeComponent();
            // A resource reference looks the brush up by key in the element's resource scope and
            // follows later changes to that resource; a later local SetValue on the property
            // replaces the reference.
            this.SetResourceReference(MainBorderBrushProperty, BrushKeys.L2);
            this.SetResourceReference(MainBorderBackgroudProperty, BrushKeys.F1);
            this.SetResourceReference(MainBorderHoverBackgroudProperty, BrushKeys.F4);
            this.SetResourceReference(MainBorderHoverBrushProperty, BrushKeys.F3);
            this.SetResourceReference(MainBorderDisabledBackgroudProperty, BrushKeys.F3);
        }
        #endregion

        #region event
        /// <summary>
        /// Runs only while the handler is attached, so the initial selection made in
        /// InitFontSizePopup does not reach it. Items with no Tag or a non-integer Tag are ignored,
        /// and so is a cleared selection. An item tagged "18" sets the size to 18, shows "18" and
        /// raises the event with 18.
        /// </summary>
        private void FontSizeLB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox lb = sender as ListBox;
            ListBoxItem item = lb.SelectedItem as ListBoxItem;
            if (item != null)
            {
                int lineThinness = 0;
                if (item.Tag != null && int.TryParse(item.Tag.ToString(), out lineThinness))
                {
                    // Writing the field skips the setter's equality check and its list sync; the
                    // list already shows the item that was just picked.
                    _textFontSize = lineThinness;
                    FontSizeTB.Text = _textFontSize.ToString();
                    if (FontSizeChangedEvent != null)
                        FontSizeChangedEvent(this, lineThinness);
                }
            }
        }
        /// <summary>
        /// Keeps both styling flags in step with the framework's IsEnabled: disabling sets
        /// IsEnableHoverChange to false and Disabled to true, and enabling reverses both.
        /// </summary>
        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.IsEnableHoverChange = this.IsEnabled;
            this.Disabled = !this.IsEnabled;
        }
        /// <summary>
        /// Every mouse release over the border toggles the popup, creating it first if this is the
        /// first click.
        /// </summary>
        private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_fontPopup == null)
            {
                InitFontSizePopup();
            }
            _fontPopup.ShowFontSizeSelectPopup(MainBorder);
        }
        #endregion

        #region function
        /// <summary>
        /// The current size is selected before the handler is attached, so building the popup does
        /// not raise FontSizeChangedEvent; PlacementTarget anchors the popup to the border.
        /// </summary>
        private void InitFontSizePopup()
        {
            _fontPopup = new FontSizeSelectPopup();
            _fontPopup.PlacementTarget = this.MainBorder;
            _fontPopup.FontSizeLB.SelectedValue = this.TextFontSize.ToString();
            _fontPopup.FontSizeLB.SelectionChanged += FontSizeLB_SelectionChanged;
        }

        public void RefreshUI()
        {

        }

        /// <summary>
        /// Does nothing before the popup exists; otherwise it only closes the popup, and the next
        /// click reopens the same instance.
        /// </summary>
        public void HidePopup()
        {
            if (_fontPopup != null)
            {
                _fontPopup.IsOpen = false;
            }
        }
        #endregion
    }
}
