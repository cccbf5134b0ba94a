/*
 * A WPF user control that shows a mosaic swatch and, when its main border gets a mouse-up, opens a
 * colour and opacity popup where a brush key and a percentage can be picked. Choices from the
 * popup go through the BrushKey and ColorOpacity setters, which restyle the swatch and mirror the
 * value back into the popup once it exists. The popup is built only on the first click, so
 * InitPalettePop copies in any key and opacity set before then. Border brushes are bound to theme
 * resources in the constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// MosaicColorAndOpacityButton.xaml 的交互逻辑
    /// 马赛克不透明度控件
    /// </summary>
    public partial class MosaicColorAndOpacityButton : UserControl
    {
        /// <summary>
        /// Null until the first mouse-up on the main border. Code that touches it either checks for
        /// null first or is only reached through handlers attached to it.
        /// </summary>
        private ColorAndOpacityPopup _palettePop;

        /// <summary>
        /// Raised only for picks made by the user, from a swatch or from the popup, and even when
        /// the same key is picked again. Setting BrushKey in code does not raise it.
        /// </summary>
        public event Action<MosaicColorAndOpacityButton, string> BrushKeyChangedEvent;
        /// <summary>
        /// Raised by the ColorOpacity setter for any change, including ones made in code, and
        /// before the field is updated, so a handler reading ColorOpacity still sees the old value.
        /// </summary>
        public event Action<MosaicColorAndOpacityButton, double> OpacityChangedEvent;

        /// <summary>
        /// The default is a fixed brush looked up once; the BrushKey setter replaces it with a
        /// resource reference.
        /// </summary>
        public static readonly DependencyProperty SelectedBrushProperty = DependencyProperty.Register("SelectedBrush",
            typeof(Brush), typeof(MosaicColorAndOpacityButton), new PropertyMetadata(Theme.Brushes[BrushKeys.Red6]));

        public Brush SelectedBrush
        {
            get { return (Brush)GetValue(SelectedBrushProperty); }
            set
            {
                SetValue(SelectedBrushProperty, value);
            }
        }

        private string _brushKey;

        public string BrushKey
        {
            get
            {
                return _brushKey;
            }
            set
            {
                // Assigning the key that is already held does nothing: the resource reference is
                // not set again and the popup is not touched.
                if (_brushKey != value)
                {
                    _brushKey = value;
                    // A resource reference, so SelectedBrush follows the key's resource when the
                    // theme changes.
                    SetResourceReference(SelectedBrushProperty, value);
                    if (_palettePop != null)
                    {
                        SelectColorBorder(value);
                        // The popup's inner preview gets a brush looked up once from
                        // Theme.Brushes, not a resource reference.
                        _palettePop.BorderInBackgroud = Theme.Brushes[value];
                    }
                }
            }
        }

        public static readonly DependencyProperty IsEnableHoverChangeProperty = DependencyProperty.Register("IsEnableHoverChange",
            typeof(bool), typeof(MosaicColorAndOpacityButton), new FrameworkPropertyMetadata(true));

        public bool IsEnableHoverChange
        {
            get { return (bool)GetValue(IsEnableHoverChangeProperty); }
            set { SetValue(IsEnableHoverChangeProperty, value); }
        }

        public static readonly DependencyProperty DisabledProperty = DependencyProperty.Register("Disabled",
            typeof(bool), typeof(MosaicColorAndOpacityButton), new PropertyMetadata(false));

        public bool Disabled
        {
            get { return (bool)GetValue(DisabledProperty); }
            set
            {
                SetValue(DisabledProperty, value);
            }
        }

        /// <summary>
        /// NaN marks an opacity that has never been set, and InitPalettePop skips it. Because NaN
        /// != NaN is true, assigning NaN always passes the change check and raises
        /// OpacityChangedEvent.
        /// </summary>
        private double _colorOpacity = Double.NaN;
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
                        // While the popup exists, setting the slider fires
                        // OpacitySlider_ValueChanged, which writes back a whole percent. For
                        // example, 0.255 gives a slider value of 26, so ColorOpacity is set again
                        // to 0.26 and the event fires twice.
                        _palettePop.BoderIn.Opacity = _colorOpacity;
                        // The slider works in percent. Rounding to 6 digits removes floating-point
                        // noise before Ceiling: 0.07 * 100 is 7.000000000000001, which Ceiling
                        // alone would make 8, but rounding first gives 7.
                        _palettePop.OpacitySlider.Value = Math.Ceiling(Math.Round(_colorOpacity * 100, 6));
                    }
                }
            }
        }

        public static readonly DependencyProperty MainBorderThicknessProperty = DependencyProperty.Register("MainBorderThickness",
           typeof(Thickness), typeof(MosaicColorAndOpacityButton), new PropertyMetadata(new Thickness(1)));

        public Thickness MainBorderThickness
        {
            get { return (Thickness)GetValue(MainBorderThicknessProperty); }
            set { SetValue(MainBorderThicknessProperty, value); }
        }

        public static readonly DependencyProperty MainBorderCornerRadiusProperty = DependencyProperty.Register("MainBorderCornerRadius",
         typeof(CornerRadius), typeof(MosaicColorAndOpacityButton), new PropertyMetadata(new CornerRadius(2)));

        public CornerRadius MainBorderCornerRadius
        {
            get { return (CornerRadius)GetValue(MainBorderCornerRadiusProperty); }
            set { SetValue(MainBorderCornerRadiusProperty, value); }
        }

        public static readonly DependencyProperty MainBorderBrushProperty = DependencyProperty.Register("MainBorderBrush",
         typeof(Brush), typeof(MosaicColorAndOpacityButton), new PropertyMetadata(Theme.Brushes[BrushKeys.L2]));

        public Brush MainBorderBrush
        {
            get { return (Brush)GetValue(MainBorderBrushProperty); }
            set { SetValue(MainBorderBrushProperty, value); }
        }

        public static readonly DependencyProperty MainBorderBackgroudProperty = DependencyProperty.Register("MainBorderBackgroud",
         typeof(Brush), typeof(MosaicColorAndOpacityButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F1]));

        public Brush MainBorderBackgroud
        {
            get { return (Brush)GetValue(MainBorderBackgroudProperty); }
            set { SetValue(MainBorderBackgroudProperty, value); }
        }

        public static readonly DependencyProperty MainBorderHoverBackgroudProperty = DependencyProperty.Register("MainBorderHoverBackgroud",
         typeof(Brush), typeof(MosaicColorAndOpacityButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F4]));

        public Brush MainBorderHoverBackgroud
        {
            get { return (Brush)GetValue(MainBorderHoverBackgroudProperty); }
            set { SetValue(MainBorderHoverBackgroudProperty, value); }
        }

        public static readonly DependencyProperty MainBorderDisabledBackgroudProperty = DependencyProperty.Register("MainBorderDisabledBackgroud",
         typeof(Brush), typeof(MosaicColorAndOpacityButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));

        public Brush MainBorderDisabledBackgroud
        {
            get { return (Brush)GetValue(MainBorderDisabledBackgroudProperty); }
            set { SetValue(MainBorderDisabledBackgroudProperty, value); }
        }

        public static readonly DependencyProperty MainBorderHoverBrushProperty = DependencyProperty.Register("MainBorderHoverBrush",
         typeof(Brush), typeof(MosaicColorAndOpacityButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));

        public Brush MainBorderHoverBrush
        {
            get { return (Brush)GetValue(MainBorderHoverBrushProperty); }
            set { SetValue(MainBorderHoverBrushProperty, value); }
        }

        private int _borderOutWidth = 20;
        public int BorderOutWidth
        {
            get { return _borderOutWidth; }
            set
            {
                _borderOutWidth = value;
                // The icon is kept 2 pixels smaller than its border; a width of 20 gives an icon
                // 18 wide.
                MosaicIcon.Width = value - 2;
                MosaicBorder.Width = value;
                BorderOut.Width = value;
            }
        }

        private int _borderOutHeight = 16;
        public int BorderOutHeight
        {
            get { return _borderOutHeight; }
            set
            {
                _borderOutHeight = value;
                // The same 2-pixel inset as the width, so a height of 16 gives an icon 14 high.
                MosaicIcon.Height = value - 2;
                MosaicBorder.Height = value;
                BorderOut.Height = value;
            }
        }
        public static readonly DependencyProperty MainBorderWidthProperty = DependencyProperty.Register("MainBorderWidth",
        typeof(double), typeof(MosaicColorAndOpacityButton), new PropertyMetadata(28d));

        public double MainBorderWidth
        {
            get { return (double)GetValue(MainBorderWidthProperty); }
            set { SetValue(MainBorderWidthProperty, value); }
        }

        public static readonly DependencyProperty MainBorderHeightProperty = DependencyProperty.Register("MainBorderHeight",
        typeof(double), typeof(MosaicColorAndOpacityButton), new PropertyMetadata(24d));

        public double MainBorderHeight
        {
            get { return (double)GetValue(MainBorderHeightProperty); }
            set { SetValue(MainBorderHeightProperty, value); }
        }

        public MosaicColorAndOpacityButton()
        {
            InitializeComponent();
            // These dynamic references override the metadata defaults for each instance, so the
            // brushes follow theme changes. MainBorderHoverBrush and MainBorderDisabledBackgroud
            // share the F3 key.
            this.SetResourceReference(MainBorderBrushProperty, BrushKeys.L2);
            this.SetResourceReference(MainBorderBackgroudProperty, BrushKeys.F1);
            this.SetResourceReference(MainBorderHoverBackgroudProperty, BrushKeys.F4);
            this.SetResourceReference(MainBorderHoverBrushProperty, BrushKeys.F3);
            this.SetResourceReference(MainBorderDisabledBackgroudProperty, BrushKeys.F3);
        }

        private void ColorBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked Border's Tag must hold the brush key; any object works because it is
            // converted with ToString.
            BrushKey = ((sender as Border).Tag).ToString();
            BrushKeyChangedEvent?.Invoke(this, BrushKey);
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Keeps the hover flag and Disabled in step with IsEnabled, with Disabled always its
            // inverse.
            this.IsEnableHoverChange = this.IsEnabled;
            this.Disabled = !this.IsEnabled;
        }

        private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Creates the popup on the first click only; later clicks reopen the same instance
            // anchored at the clicked border.
            InitPalettePop();
            _palettePop.ShowPopup(sender as Border);
        }

        private void OpacitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The casts drop the fractional part, so a move that stays within one whole percent
            // (say 42.3 to 42.8) changes neither the label nor the opacity.
            int oldValue = (int)e.OldValue;
            int newValue = (int)e.NewValue;
            if (oldValue != newValue)
            {
                _palettePop.TxtPercent.Text = newValue + "%";
                // Goes through the ColorOpacity setter, so the swatch and the popup preview update
                // and OpacityChangedEvent fires.
                ColorOpacity = newValue / 100.0;
            }
        }

        private void PalettePop_ColorBorderMouseUp(string brushKey)
        {
            // Setting BrushKey also marks the swatch inside the popup and updates its preview,
            // because the popup exists by now.
            BrushKey = brushKey;
            BrushKeyChangedEvent?.Invoke(this, brushKey);
        }

        //初始颜色和不透明度选择弹出控件
        private void InitPalettePop()
        {
            if (_palettePop == null)
            {
                _palettePop = new ColorAndOpacityPopup();
                _palettePop.PlacementTarget = this.MainBorder;
                _palettePop.OpacitySlider.ValueChanged += OpacitySlider_ValueChanged;
                _palettePop.ColorBorderMouseUp += PalettePop_ColorBorderMouseUp;

                // Copies in a key assigned before the popup existed. The BrushKey setter skipped
                // the popup then because it was null.
                if (!string.IsNullOrEmpty(_brushKey))
                {
                    SelectColorBorder(_brushKey);
                    _palettePop.BorderInBackgroud = Theme.Brushes[_brushKey];
                }

                // Same catch-up for opacity, which also moves the slider. This triggers
                // OpacitySlider_ValueChanged and rounds the stored value to a whole percent.
                if (!Double.IsNaN(_colorOpacity))
                {
                    _palettePop.BoderIn.Opacity = _colorOpacity;
                    _palettePop.OpacitySlider.Value = Math.Ceiling(Math.Round(_colorOpacity * 100, 6));
                }
            }
        }

        /// <summary>
        /// 选中指定的颜色
        /// </summary>
        /// <param name="brushKey"></param>
        private void SelectColorBorder(string brushKey)
        {
            // Does not check for null; every caller first makes sure _palettePop exists.
            _palettePop.SetSelectedColorBorder(brushKey);
        }

        /// <summary>
        /// 刷新UI
        /// </summary>
        public void RefreshUI()
        {
            // Does nothing while the control is disabled or before the popup has been created;
            // otherwise it marks the current BrushKey in the popup again.
            if (IsEnabled)
            {
                if (_palettePop != null)
                {
                    SelectColorBorder(BrushKey);
                }
            }
        }

        /// <summary>
        /// 隐藏弹出的调色板
        /// </summary>
        public void HidePopup()
        {
            if (_palettePop != null)
            {
                // Only closes the popup. The instance is kept, so the next click shows it again
                // with its state intact.
                _palettePop.IsOpen = false;
            }
        }
    }
}
