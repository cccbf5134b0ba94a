/*
 * Implements a button whose swatch shows a chosen colour and opacity and opens a
 * ColorAndOpacityPopup to change them. The colour is kept as a resource key: the BrushKey setter
 * ties SelectedBrush to that key by resource reference, while opacity is applied straight to
 * BorderOut. Most visuals are exposed as dependency properties whose theme defaults the
 * constructor replaces with resource references. The popup is built on the first click by
 * InitPalettePop, which copies the stored key and opacity into it; its slider and colour callbacks
 * then write back through BrushKey and ColorOpacity.
 */
using Weldalio.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.CompositeControl
{
    public partial class MosaicColorAndOpacityButton : UserControl
    {
        /// <summary>
        /// The default is looked up once in Theme.Brushes when the type is initialised; after
        /// BrushKey is set, the property follows the resource with that key instead.
        /// </summary>
        public static readonly DependencyProperty SelectedBrushProperty = DependencyProperty.Register("SelectedBrush", typeof(System.Windows.Media.Brush), typeof(MosaicColorAndOpacityButton), new PropertyMetadata(Theme.Brushes[BrushKeys.Red6]));

        public System.Windows.Media.Brush SelectedBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(SelectedBrushProperty); }
            set { SetValue(SelectedBrushProperty, value); }
        }

        /// <summary>
        /// Null until the first click; the setters touch the popup only once it exists.
        /// </summary>
        private ColorAndOpacityPopup _palettePop;

        private string _brushKey;
        public event Action<MosaicColorAndOpacityButton, string> BrushKeyChangedEvent;

        /// <summary>
        /// Unlike ColorOpacity, this setter raises no event. BrushKeyChangedEvent is raised by the
        /// two click handlers after they assign, even when the key is unchanged, so code that
        /// assigns BrushKey directly is not notified.
        /// </summary>
        public string BrushKey
        {
            get { return _brushKey; }
            set
            {
                if (_brushKey != value)
                {
                    _brushKey = value;
                             
                    // SetResourceReference makes SelectedBrush track the resource named by the
                    // key, so it updates when that resource is replaced.
                    this.SetResourceReference(SelectedBrushProperty, value);

                    if (_palettePop != null)
                    {
                        SelectColorBorder( value);
                        _palettePop.BorderInBackgroud = Theme.Brushes[value];
                    }
                }
            }
        }

        /// <summary>
        /// IsEnableHoverChange and Disabled are kept as opposites by UserControl_IsEnabledChanged;
        /// nothing else in this class reads them.
        /// </summary>
        public bool IsEnableHoverChange
        {
            get { return (bool)GetValue(IsEnableHoverChangeProperty); }
            set { SetValue(IsEnableHoverChangeProperty, value); }
        }
        public static readonly DependencyProperty IsEnableHoverChangeProperty = DependencyProperty.Register("IsEnableHoverChange", typeof(bool), typeof(MosaicColorAndOpacityButton), new FrameworkPropertyMetadata(true));


        public bool Disabled
        {
            get { return (bool)GetValue(DisabledProperty); }
            set { SetValue(DisabledProperty, value); }
        }
        public static readonly DependencyProperty DisabledProperty = DependencyProperty.Register("Disabled", typeof(bool), typeof(MosaicColorAndOpacityButton), new PropertyMetadata(false));

        /// <summary>
        /// 透明度
        /// </summary>
        private double _colorOpacity = double.NaN;
        public event Action<MosaicColorAndOpacityButton, double> OpacityChangedEvent;

        /// <summary>
        /// NaN marks an opacity never set, and InitPalettePop skips the slider while it is NaN. The
        /// event fires before the field changes, so handlers reading ColorOpacity see the previous
        /// value.
        /// </summary>
        public double ColorOpacity
        {
            get { return _colorOpacity; }
            set
            {
                if (_colorOpacity != value)
                {
                    OpacityChangedEvent?.Invoke(this, value);
                    _colorOpacity = value;
                    BorderOut.Opacity = _colorOpacity;
                    if (_palettePop != null)
                    {
                        _palettePop.BoderIn.Opacity = _colorOpacity;
                        // Setting the slider runs OpacitySlider_ValueChanged synchronously, and
                        // that handler has no guard, so the value comes back rounded: if the
                        // slider was not already at 36, setting 0.355 moves it to 36, the handler
                        // sets ColorOpacity to 0.36, and OpacityChangedEvent is raised a second
                        // time.
                        _palettePop.OpacitySlider.Value = Math.Ceiling(Math.Round(_colorOpacity * 100, 6));
                    }
                }
            }
        }

        public Thickness MainBorderThickness
        {
            get { return (System.Windows.Thickness)GetValue(MainBorderThicknessProperty); }
            set { SetValue(MainBorderThicknessProperty, value); }
        }
        public static readonly DependencyProperty MainBorderThicknessProperty = DependencyProperty.Register("MainBorderThickness", typeof(System.Windows.Thickness), typeof(MosaicColorAndOpacityButton), new PropertyMetadata(new System.Windows.Thickness(1)));

        public CornerRadius MainBorderCornerRadius
        {
            get { return (System.Windows.CornerRadius)GetValue(MainBorderCornerRadiusProperty); }
            set { SetValue(MainBorderCornerRadiusProperty, value); }
        }
        public static readonly DependencyProperty MainBorderCornerRadiusProperty = DependencyProperty.Register("MainBorderCornerRadius", typeof(System.Windows.CornerRadius), typeof(MosaicColorAndOpacityButton), new PropertyMetadata(new System.Windows.CornerRadius(2)));

        public System.Windows.Media.Brush MainBorderBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(MainBorderBrushProperty); }
            set { SetValue(MainBorderBrushProperty, value); }
        }
        public static readonly DependencyProperty MainBorderBrushProperty = DependencyProperty.Register("MainBorderBrush", typeof(System.Windows.Media.Brush), typeof(MosaicColorAndOpacityButton), new PropertyMetadata(Theme.Brushes[BrushKeys.L2]));

        public System.Windows.Media.Brush MainBorderBackgroud
        {
            get { return (System.Windows.Media.Brush)GetValue(MainBorderBackgroudProperty); }
            set { SetValue(MainBorderBackgroudProperty, value); }
        }
        public static readonly DependencyProperty MainBorderBackgroudProperty = DependencyProperty.Register("MainBorderBackgroud", typeof(System.Windows.Media.Brush), typeof(MosaicColorAndOpacityButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F1]));


        public System.Windows.Media.Brush MainBorderHoverBackgroud
        {
            get { return (System.Windows.Media.Brush)GetValue(MainBorderHoverBackgroudProperty); }
            set { SetValue(MainBorderHoverBackgroudProperty, value); }
        }
        public static readonly DependencyProperty MainBorderHoverBackgroudProperty = DependencyProperty.Register("MainBorderHoverBackgroud", typeof(System.Windows.Media.Brush), typeof(MosaicColorAndOpacityButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F4]));

        public System.Windows.Media.Brush MainBorderDisabledBackgroud
        {
            get { return (System.Windows.Media.Brush)GetValue(MainBorderDisabledBackgroudProperty); }
            set { SetValue(MainBorderDisabledBackgroudProperty, value); }
        }
        public static readonly DependencyProperty MainBorderDisabledBackgroudProperty = DependencyProperty.Register("MainBorderDisabledBackgroud", typeof(System.Windows.Media.Brush), typeof(MosaicColorAndOpacityButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));

        public System.Windows.Media.Brush MainBorderHoverBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(MainBorderHoverBrushProperty); }
            set { SetValue(MainBorderHoverBrushProperty, value); }
        }
        public static readonly DependencyProperty MainBorderHoverBrushProperty = DependencyProperty.Register("MainBorderHoverBrush", typeof(System.Windows.Media.Brush), typeof(MosaicColorAndOpacityButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));

        public double MainBorderWidth
        {
            get { return (double)GetValue(MainBorderWidthProperty); }
            set { SetValue(MainBorderWidthProperty, value); }
        }
        public static readonly DependencyProperty MainBorderWidthProperty = DependencyProperty.Register("MainBorderWidth", typeof(double), typeof(MosaicColorAndOpacityButton), new PropertyMetadata(28d));

        public double MainBorderHeight
        {
            get { return (double)GetValue(MainBorderHeightProperty); }
            set { SetValue(MainBorderHeightProperty, value); }
        }
        public static readonly DependencyProperty MainBorderHeightProperty = DependencyProperty.Register("MainBorderHeight", typeof(double), typeof(MosaicColorAndOpacityButton), new PropertyMetadata(24d));

        private int _borderOutWidth = 20;
        /// <summary>
        /// The setter reapplies the sizes on every assignment, with no equality check, and keeps
        /// the icon 2 smaller than the two borders: 20 gives borders 20 wide and an icon 18 wide.
        /// The initial 20 and 16 are only stored; the elements keep their XAML sizes until a setter
        /// runs.
        /// </summary>
        public int BorderOutWidth
        {
            get { return _borderOutWidth; }
            set
            {
                _borderOutWidth = value;
                MosaicIcon.Width = _borderOutWidth - 2;
                MosaicBorder.Width = _borderOutWidth;
                this.BorderOut.Width = _borderOutWidth;
            }
        }

        private int _borderOutHeight = 16;
        public int BorderOutHeight
        {
            get { return _borderOutHeight; }
            set
            {
                _borderOutHeight = value;

                MosaicIcon.Height = _borderOutHeight - 2;
                MosaicBorder.Height = _borderOutHeight;
                this.BorderOut.Height = _borderOutHeight;
            }
        }

        /// <summary>
        /// The resource references are set after InitializeComponent and override the metadata
        /// defaults, so these five brushes follow later changes to the resources instead of keeping
        /// the brush looked up at type initialisation.
        /// </summary>
        public MosaicColorAndOpacityButton()
        {
            InitializeComponent();

            this.SetResourceReference(MainBorderBrushProperty, BrushKeys.L2);
            this.SetResourceReference(MainBorderBackgroudProperty, BrushKeys.F1);
            this.SetResourceReference(MainBorderHoverBackgroudProperty, BrushKeys.F4);
            this.SetResourceReference(MainBorderHoverBrushProperty, BrushKeys.F3);
            this.SetResourceReference(MainBorderDisabledBackgroudProperty, BrushKeys.F3);
        }

        /// <summary>
        /// Picking a colour on the control itself: the clicked Border's Tag holds the resource key,
        /// and a null Tag or a sender that is not a Border makes this line throw.
        /// </summary>
        private void ColorBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.BrushKey = (sender as Border).Tag.ToString();
            BrushKeyChangedEvent?.Invoke(this, this.BrushKey);
        }

        /// <summary>
        /// 控件失效、生效
        /// </summary>
        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.IsEnableHoverChange = this.IsEnabled;
            this.Disabled = !this.IsEnabled;
        }

        private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            InitPalettePop();

            this._palettePop.ShowPopup(sender as Border);
        }

        /// <summary>
        /// newValue holds the slider's previous value and oldValue its current one, each truncated
        /// to a whole percent; only a change of the whole percent updates TxtPercent and
        /// ColorOpacity.
        /// </summary>
        private void OpacitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            int newValue = (int)e.OldValue;
            int oldValue = (int)e.NewValue;
            if (newValue != oldValue)
            {
                _palettePop.TxtPercent.Text = oldValue.ToString() + "%";
                // There is no comparison with the current ColorOpacity, so any whole-percent move
                // overwrites it, e.g. 36 gives 0.36.
                this.ColorOpacity = oldValue / 100d;
            }
        }

        /// <summary>
        /// The event is raised here rather than in the BrushKey setter, so it fires on every pick,
        /// including a pick of the key already selected.
        /// </summary>
        private void PalettePop_ColorBorderMouseUp(string brushKey)
        {

            this.BrushKey = brushKey;
            BrushKeyChangedEvent?.Invoke(this, brushKey);
        }

        /// <summary>
        /// 创建控件
        /// </summary>
        private void InitPalettePop()
        {
            // Handlers are attached before the stored state is copied, so setting
            // OpacitySlider.Value below already runs OpacitySlider_ValueChanged. When the slider
            // had a different whole value, that fills TxtPercent and rewrites ColorOpacity to the
            // whole percent, so 0.355 becomes 0.36.
            if (_palettePop == null)
            {
                _palettePop = new ColorAndOpacityPopup();
                _palettePop.PlacementTarget = this.MainBorder;
                _palettePop.OpacitySlider.ValueChanged += OpacitySlider_ValueChanged;
                _palettePop.ColorBorderMouseUp += this.PalettePop_ColorBorderMouseUp;

                // 颜色显示控件初始化
                if (!string.IsNullOrEmpty(_brushKey))
                {
                    SelectColorBorder(_brushKey);
                    _palettePop.BorderInBackgroud = Theme.Brushes[_brushKey];
                }

                if (!double.IsNaN(_colorOpacity))
                {
                    // 透明度控件初始化
                    _palettePop.BoderIn.Opacity = _colorOpacity;
                    _palettePop.OpacitySlider.Value = Math.Ceiling(Math.Round(_colorOpacity * 100, 6));
                }
            }
        }

        private void SelectColorBorder(string brushKey)
        {
            _palettePop.SetSelectedColorBorder(brushKey);
        }

        /// <summary>
        /// Only re-marks the selected colour in an existing popup while enabled; unlike
        /// ColorOpacityThicknessButton.RefreshUI, it reassigns no brushes.
        /// </summary>
        public void RefreshUI()
        {
            if (this.IsEnabled)
            {
                if (_palettePop != null)
                {
                    SelectColorBorder(this.BrushKey);
                }
            }
        }

        /// <summary>
        /// Closes the popup through IsOpen; before the first click there is no popup and the call
        /// does nothing.
        /// </summary>
        public void HidePopup()
        {
            if (_palettePop != null)
            {
                _palettePop.IsOpen = false;
            }
        }
    }
}
