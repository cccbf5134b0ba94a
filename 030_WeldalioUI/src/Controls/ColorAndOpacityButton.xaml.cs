/*
 * Colour-and-opacity picker button. The first click on the main border builds a
 * ColorAndOpacityPopup, and every click toggles it; choices made there come back as BrushKey and
 * BrushOpacity, each raising its own event. The button keeps the brush key and a two-decimal
 * opacity in fields and pushes them to its own border, and to the popup once it exists.
 * InitPalettePop copies the stored values into a newly built popup, so setting them before the
 * first click still shows up. Theme brushes are set as resource references, so they follow
 * resource changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// ColorAndOpacityButton.xaml 的交互逻辑
    /// </summary>
    public partial class ColorAndOpacityButton : UserControl
    {
        /// <summary>
        /// Null until the first click; every popup update is guarded on it.
        /// </summary>
        private ColorAndOpacityPopup _palettePop;
        /// <summary>
        /// Theme resource key of the chosen colour; stays null until a non-empty key is set.
        /// </summary>
        private string _brushKey;
        public event Action<ColorAndOpacityButton, string> BrushKeyChangedEvent;
        public event Action<ColorAndOpacityButton, double> OpacityChangedEvent;

        public Brush SelectedBrush {
            get { return (Brush)GetValue(SelectedBrushProperty); }
            set { SetValue(SelectedBrushProperty, value); }
        }
        public static readonly DependencyProperty SelectedBrushProperty =
            DependencyProperty.Register("SelectedBrush", typeof(Brush), typeof(ColorAndOpacityButton), new PropertyMetadata(Theme.Brushes["Brush.Red6"]));

        public string BrushKey {
            get { return _brushKey; }
            set {
                // Null, empty and repeated keys leave all state untouched.
                if (_brushKey != value && !string.IsNullOrEmpty(value)) {
                    _brushKey = value;

                    // A resource reference rather than a value, so SelectedBrush follows later
                    // changes to the resource behind this key.
                    SetResourceReference(SelectedBrushProperty, value);

                    if (_palettePop != null) {
                        SelectColorBorder(value);
                        // The popup preview gets the brush value itself, looked up in
                        // Theme.Brushes.
                        _palettePop.BorderInBackgroud = Theme.Brushes[value];
                    }
                }
            }
        }

        public bool IsEnableHoverChange {
            get { return (bool)GetValue(IsEnableHoverChangeProperty); }
            set { SetValue(IsEnableHoverChangeProperty, value); }
        }
        public static readonly DependencyProperty IsEnableHoverChangeProperty =
            DependencyProperty.Register("IsEnableHoverChange", typeof(bool), typeof(ColorAndOpacityButton), new FrameworkPropertyMetadata(true));

        public bool Disabled {
            get { return (bool)GetValue(DisabledProperty); }
            set { SetValue(DisabledProperty, value); }
        }
        public static readonly DependencyProperty DisabledProperty =
            DependencyProperty.Register("Disabled", typeof(bool), typeof(ColorAndOpacityButton), new PropertyMetadata(false));


        /// <summary>
        /// NaN means no opacity has been set yet; InitPalettePop then leaves the popup slider at
        /// its own value.
        /// </summary>
        double _opacity = Double.NaN;
        public double BrushOpacity {
            get {
                return _opacity;
            }
            set {
                //save opacity
                var roundedOpacity = Math.Ceiling(Math.Round(value * 100, 6)) / 100;
                // The value is rounded up to a whole percent: 0.355 gives 35.5, ceiling 36, so
                // 0.36. Rounding to six places first keeps 0.14 * 100 = 14.000000000000002 at 14
                // instead of 15. The event fires on every set, before the field changes, even when
                // the value is the same.
                OpacityChangedEvent?.Invoke(this, roundedOpacity);

                _opacity = roundedOpacity;
                // BoderOut on the button shows the opacity even while no popup exists.
                BoderOut.Opacity = _opacity;

                if (_palettePop != null)
                {
                    _palettePop.BoderIn.Opacity = _opacity;
                    // Writing the slider can raise OpacitySlider_ValueChanged, which sets this
                    // property again with the same whole percent; the slider value is then
                    // unchanged, so it stops there.
                    _palettePop.OpacitySlider.Value = (_opacity * 100);
                }
            }
        }


        public Thickness MainBorderThickness {
            get { return (Thickness)GetValue(MainBorderThicknessProperty); }
            set { SetValue(MainBorderThicknessProperty, value); }
        }

        public static readonly DependencyProperty MainBorderThicknessProperty =
            DependencyProperty.Register("MainBorderThickness", typeof(Thickness), typeof(ColorAndOpacityButton), new PropertyMetadata(new Thickness(1)));


        public CornerRadius MainBorderCornerRadius {
            get { return (CornerRadius)GetValue(MainBorderCornerRadiusProperty); }
            set { SetValue(MainBorderCornerRadiusProperty, value); }
        }

        public static readonly DependencyProperty MainBorderCornerRadiusProperty =
            DependencyProperty.Register("MainBorderCornerRadius", typeof(CornerRadius), typeof(ColorAndOpacityButton), new PropertyMetadata(new CornerRadius(2)));

        
        public Brush MainBorderBrush {
            get { return (Brush)GetValue(MainBorderBrushProperty); }
            set { SetValue(MainBorderBrushProperty, value); }
        }
        
        public static readonly DependencyProperty MainBorderBrushProperty =
            DependencyProperty.Register("MainBorderBrush", typeof(Brush), typeof(ColorAndOpacityButton), new PropertyMetadata(Theme.Brushes["Brush.L2"]));

        
        public Brush MainBorderBackgroud {
            get { return (Brush)GetValue(MainBorderBackgroudProperty); }
            set { SetValue(MainBorderBackgroudProperty, value); }
        }

        public static readonly DependencyProperty MainBorderBackgroudProperty =
            DependencyProperty.Register("MainBorderBackgroud", typeof(Brush), typeof(ColorAndOpacityButton), new PropertyMetadata(Theme.Brushes["Brush.F1"]));


        public Brush MainBorderHoverBackgroud {
            get { return (Brush)GetValue(MainBorderHoverBackgroudProperty); }
            set { SetValue(MainBorderHoverBackgroudProperty, value); }
        }

        public static readonly DependencyProperty MainBorderHoverBackgroudProperty =
            DependencyProperty.Register("MainBorderHoverBackgroud", typeof(Brush), typeof(ColorAndOpacityButton), new PropertyMetadata(Theme.Brushes["Brush.F4"]));

        
        public Brush MainBorderDisabledBackgroud {
            get { return (Brush)GetValue(MainBorderDisabledBackgroudProperty); }
            set { SetValue(MainBorderDisabledBackgroudProperty, value); }
        }

        public static readonly DependencyProperty MainBorderDisabledBackgroudProperty =
            DependencyProperty.Register("MainBorderDisabledBackgroud", typeof(Brush), typeof(ColorAndOpacityButton), new PropertyMetadata(Theme.Brushes["Brush.F3"]));


        public Brush MainBorderHoverBrush {
            get { return (Brush)GetValue(MainBorderHoverBrushProperty); }
            set { SetValue(MainBorderHoverBrushProperty, value); }
        }

        
        public static readonly DependencyProperty MainBorderHoverBrushProperty =
            DependencyProperty.Register("MainBorderHoverBrush", typeof(Brush), typeof(ColorAndOpacityButton), new PropertyMetadata(Theme.Brushes["Brush.F3"]));


        public double MainBorderWidth {
            get { return (double)GetValue(MainBorderWidthProperty); }
            set { SetValue(MainBorderWidthProperty, value); }
        }

        public static readonly DependencyProperty MainBorderWidthProperty =
            DependencyProperty.Register("MainBorderWidth", typeof(double), typeof(ColorAndOpacityButton), new PropertyMetadata((double)28));

        
        public double MainBorderHeight {
            get { return (double)GetValue(MainBorderHeightProperty); }
            set { SetValue(MainBorderHeightProperty, value); }
        }

        public static readonly DependencyProperty MainBorderHeightProperty =
            DependencyProperty.Register("MainBorderHeight", typeof(double), typeof(ColorAndOpacityButton), new PropertyMetadata((double)24));


        /// <summary>
        /// These setters write straight to BoderOut; the backing fields only remember the last
        /// value.
        /// </summary>
        private int _borderOutWidth = 20;
        public int BorderOutWidth {
            get { return _borderOutWidth; }
            set {
                _borderOutWidth = value;
                BoderOut.Width = value;
            }
        }
        private int _borderOutHeight = 16;
        public int BorderOutHeight {
            get { return _borderOutHeight; }
            set {
                _borderOutHeight = value;
                BoderOut.Height = value;
            }
        }

        public ColorAndOpacityButton()
        {
            InitializeComponent();
            // These replace the registration defaults, which are fixed brush values, with resource
            // references so that theme changes reach the button.
            SetResourceReference(MainBorderBrushProperty, "Brush.L2");
            SetResourceReference(MainBorderBackgroudProperty, "Brush.F1");
            SetResourceReference(MainBorderHoverBackgroudProperty, "Brush.F4");
            SetResourceReference(MainBorderHoverBrushProperty, "Brush.F3");
            SetResourceReference(MainBorderDisabledBackgroudProperty, "Brush.F3");
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The hover change is switched off and the disabled look switched on together with
            // IsEnabled.
            IsEnableHoverChange = IsEnabled;
            Disabled = !IsEnabled;
        }


        private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The popup is created on the first click and then reused; ShowPopup toggles it, so a
            // second click closes it.
            InitPalettePop();

            if (sender is Border bord)
            {
                _palettePop?.ShowPopup(bord);
            }
        }

        private void OpacitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Values are compared as truncated whole percents: moving from 35.2 to 35.8 does
            // nothing, while 35.8 to 36.1 sets opacity 0.36.
            int oldOp = (int)e.OldValue;
            int newOp = (int)e.NewValue;
            if (oldOp != newOp)
            {
                if (_palettePop is not null)
                    _palettePop.TxtPercent.Text = newOp.ToString() + "%";

                BrushOpacity = (newOp / 100.0);
            }
        }

        private void PalettePop_ColorBorderMouseUp(string brushKey)
        {
            BrushKey = brushKey;
            // The event fires even when BrushKey ignored the key as empty or unchanged.
            BrushKeyChangedEvent?.Invoke(this, brushKey);
        }

        private void InitPalettePop()
        {
            if (_palettePop == null) {
                _palettePop = new ColorAndOpacityPopup();
                _palettePop.PlacementTarget = MainBorder;
                // Handlers are attached only when the popup is created, so they never stack.
                _palettePop.OpacitySlider.ValueChanged += OpacitySlider_ValueChanged;
                _palettePop.ColorBorderMouseUp += PalettePop_ColorBorderMouseUp;
                //load data intial
                if (!string.IsNullOrEmpty(_brushKey)) {
                    SelectColorBorder(_brushKey);
                    _palettePop.BorderInBackgroud = Theme.Brushes[_brushKey];
                }
                if (!Double.IsNaN(_opacity)) {
                    _palettePop.BoderIn.Opacity = _opacity;
                    // This uses the same round-up as BrushOpacity, so the slider gets a whole
                    // percent; setting it can call back into BrushOpacity.
                    _palettePop.OpacitySlider.Value = Math.Ceiling(Math.Round(_opacity * 100, 6));
                }
            }
        }

        private void SelectColorBorder(string brushKey)
        {
            _palettePop?.SetSelectedColorBorder(brushKey);
        }
        public void RefreshUI()
        {
            // Only re-marks the selected colour in an existing popup; nothing happens while the
            // button is disabled.
            if (IsEnabled && _palettePop is not null)
                SelectColorBorder(BrushKey);
        }

        public void HidePopup()
        {
            // The popup is only closed, not discarded, so the next click reopens it with its state
            // kept.
            if (_palettePop != null)
                _palettePop.IsOpen = false;
        }
    }


}
