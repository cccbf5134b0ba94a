/*
 * Presents a small colour swatch that opens a palette-and-opacity popup when clicked and keeps the
 * swatch and the popup in step. The chosen colour is held as a resource key (BrushKey) and the
 * opacity as a fraction rounded up to a whole percent (BrushOpacity). Both setters update the
 * swatch at once and push into the popup only if the popup exists. The popup is built on the first
 * click, and InitPalettePop then replays any key and opacity set earlier. User actions in the
 * popup come back through OpacitySlider_ValueChanged and PalettePop_ColorBorderMouseUp into those
 * same setters.
 */
using Weldalio.DrawLineLib;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Weldalio.UI.Theming.Themes.Basic.Skeleton.ChartControl
{
    public partial class ColorAndOpacityButton
    {
        public static readonly DependencyProperty SelectedBrushProperty =
            DependencyProperty.Register("SelectedBrush", typeof(Brush),
                typeof(ColorAndOpacityButton), new PropertyMetadata(Theme.Brushes[BrushKeys.Red6]));

        public static readonly DependencyProperty IsEnableHoverChangeProperty = DependencyProperty.Register("IsEnableHoverChange", typeof(bool),
            typeof(ColorAndOpacityButton), new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty DisabledProperty =
            DependencyProperty.Register("Disabled", typeof(bool), typeof(ColorAndOpacityButton), new PropertyMetadata(false));

        public static readonly DependencyProperty MainBorderThicknessProperty = DependencyProperty.Register("MainBorderThickness", typeof(Thickness),
            typeof(ColorAndOpacityButton), new PropertyMetadata(new Thickness(1)));

        public static readonly DependencyProperty MainBorderCornerRadiusProperty = DependencyProperty.Register("MainBorderCornerRadius", typeof(CornerRadius),
            typeof(ColorAndOpacityButton), new PropertyMetadata(new CornerRadius(2)));

        public static readonly DependencyProperty MainBorderBrushProperty = DependencyProperty.Register("MainBorderBrush", typeof(Brush),
            typeof(ColorAndOpacityButton), new PropertyMetadata(Theme.Brushes[BrushKeys.L2]));

        public static readonly DependencyProperty MainBorderBackgroudProperty = DependencyProperty.Register("MainBorderBackgroud", typeof(Brush),
            typeof(ColorAndOpacityButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F1]));

        public static readonly DependencyProperty MainBorderHoverBackgroudProperty = DependencyProperty.Register("MainBorderHoverBackgroud", typeof(Brush),
            typeof(ColorAndOpacityButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F4]));

        public static readonly DependencyProperty MainBorderDisabledBackgroudProperty = DependencyProperty.Register("MainBorderDisabledBackgroud", typeof(Brush),
           typeof(ColorAndOpacityButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));

        public static readonly DependencyProperty MainBorderHoverBrushProperty = DependencyProperty.Register("MainBorderHoverBrush", typeof(Brush),
            typeof(ColorAndOpacityButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));

        public static readonly DependencyProperty MainBorderWidthProperty = DependencyProperty.Register("MainBorderWidth", typeof(double),
            typeof(ColorAndOpacityButton), new PropertyMetadata(28d));

        public static readonly DependencyProperty MainBorderHeightProperty = DependencyProperty.Register("MainBorderHeight", typeof(double),
            typeof(ColorAndOpacityButton), new PropertyMetadata(24d));

        /// <summary>
        /// Null until the first click on MainBorder. Members that touch it either check for null or
        /// run only after InitPalettePop has created it.
        /// </summary>
        private ColorAndOpacityPopup _palettePop;
        /// <summary>
        /// NaN marks an opacity that has never been set; in that case InitPalettePop leaves the
        /// popup's slider and preview at their own values.
        /// </summary>
        private double _opacity = double.NaN;
        private string _brushKey;

        private int _borderOutWidth = 20;
        private int _borderOutHeight = 16;

        public event Action<ColorAndOpacityButton, string> BrushKeyChangedEvent;
        public event Action<ColorAndOpacityButton, double> OpacityChangedEvent;

        public Brush SelectedBrush
        {
            get { return (Brush)GetValue(SelectedBrushProperty); }
            set { SetValue(SelectedBrushProperty, value); }
        }

        public string BrushKey
        {
            get { return _brushKey; }
            set
            {
                // Assigning the current key again does nothing. Setting the key in code never
                // raises BrushKeyChangedEvent; only a palette click does.
                if (_brushKey != value)
                {
                    _brushKey = value;
                    // A resource reference rather than a fixed brush, so SelectedBrush is looked
                    // up by key and follows later changes to that resource.
                    SetResourceReference(SelectedBrushProperty, value);
                    if (_palettePop != null)
                    {
                        SelectColorBorder(value);
                        _palettePop.BorderInBackgroud = Theme.Brushes[value];
                    }
                }
            }
        }

        public bool IsEnableHoverChange
        {
            get { return (bool)GetValue(IsEnableHoverChangeProperty); }
            set { SetValue(IsEnableHoverChangeProperty, value); }
        }

        public bool Disabled
        {
            get { return (bool)GetValue(DisabledProperty); }
            set { SetValue(DisabledProperty, value); }
        }

        public double BrushOpacity
        {
            get { return _opacity; }
            set
            {
                // Scales to percent, rounds to six decimals, rounds up and scales back, so the
                // stored value is a whole percent: 0.123 becomes 12.3, then 13, then 0.13. The
                // Round step removes float noise first: 0.07 * 100 is 7.000000000000001 as a
                // double, which Ceiling alone would turn into 8.
                var temp = Math.Ceiling(Math.Round(value * 100, 6)) / 100;
                // Raised on every assignment, even when the value is unchanged, and before
                // _opacity is stored, so a handler that reads BrushOpacity still sees the previous
                // value.
                OpacityChangedEvent?.Invoke(this, temp);
                _opacity = temp;
                BoderOut.Opacity = _opacity;
                if (_palettePop != null)
                {
                    _palettePop.BoderIn.Opacity = _opacity;
                    // Setting the slider runs OpacitySlider_ValueChanged. If the whole percent
                    // differs from the slider's previous one, that handler assigns BrushOpacity
                    // again and the event fires a second time with the same value.
                    _palettePop.OpacitySlider.Value = _opacity * 100;
                }
            }
        }

        public Thickness MainBorderThickness
        {
            get { return (Thickness)GetValue(MainBorderThicknessProperty); }
            set { SetValue(MainBorderThicknessProperty, value); }
        }

        public CornerRadius MainBorderCornerRadius
        {
            get { return (CornerRadius)GetValue(MainBorderCornerRadiusProperty); }
            set { SetValue(MainBorderCornerRadiusProperty, value); }
        }

        public Brush MainBorderBrush
        {
            get { return (Brush)GetValue(MainBorderBrushProperty); }
            set { SetValue(MainBorderBrushProperty, value); }
        }

        public Brush MainBorderBackgroud
        {
            get { return (Brush)GetValue(MainBorderBackgroudProperty); }
            set { SetValue(MainBorderBackgroudProperty, value); }
        }

        public Brush MainBorderHoverBackgroud
        {
            get { return (Brush)GetValue(MainBorderHoverBackgroudProperty); }
            set { SetValue(MainBorderHoverBackgroudProperty, value); }
        }

        public Brush MainBorderDisabledBackgroud
        {
            get { return (Brush)GetValue(MainBorderDisabledBackgroudProperty); }
            set { SetValue(MainBorderDisabledBackgroudProperty, value); }
        }

        public Brush MainBorderHoverBrush
        {
            get { return (Brush)GetValue(MainBorderHoverBrushProperty); }
            set { SetValue(MainBorderHoverBrushProperty, value); }
        }

        public double MainBorderWidth
        {
            get { return (double)GetValue(MainBorderWidthProperty); }
            set { SetValue(MainBorderWidthProperty, value); }
        }

        public double MainBorderHeight
        {
            get { return (double)GetValue(MainBorderHeightProperty); }
            set { SetValue(MainBorderHeightProperty, value); }
        }

        public int BorderOutWidth
        {
            get { return _borderOutWidth; }
            // Plain properties rather than dependency properties; the size is written straight
            // onto BoderOut.
            set { _borderOutWidth = value;BoderOut.Width = value; }
        }

        public int BorderOutHeight
        {
            get { return _borderOutHeight; }
            set { _borderOutHeight = value;BoderOut.Height = value; }
        }

        public ColorAndOpacityButton()
        {
            InitializeComponent();
            // These replace the registered defaults with resource references under the same keys,
            // so the border colours follow resource changes. SelectedBrush is not among them and
            // keeps its default until BrushKey is set.
            SetResourceReference(MainBorderBrushProperty, BrushKeys.L2);
            SetResourceReference(MainBorderBackgroudProperty, BrushKeys.F1);
            SetResourceReference(MainBorderHoverBackgroudProperty, BrushKeys.F4);
            SetResourceReference(MainBorderHoverBrushProperty, BrushKeys.F3);
            SetResourceReference(MainBorderDisabledBackgroudProperty, BrushKeys.F3);
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            IsEnableHoverChange = IsEnabled;
            Disabled = !IsEnabled;
        }

        private void MainBorder_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            InitPalettePop();
            // ShowPopup toggles IsOpen, so a second click on the swatch closes the popup.
            _palettePop.ShowPopup(sender as Border);
        }

        private void OpacitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Both values are cut to whole percents, and only a change in that whole number goes
            // on. For example, dragging from 12.7 to 13.4 gives 12 and 13, so TxtPercent becomes
            // "13%" and BrushOpacity becomes 0.13. Its write-back of 13 to the slider then
            // compares 13 with 13 and stops.
            int temp1 = (int)e.OldValue;
            int temp2 = (int)e.NewValue;
            if (temp1 != temp2)
            {
                _palettePop.TxtPercent.Text = temp2.ToString() + "%";
                BrushOpacity = temp2 / 100D;
            }
        }

        private void PalettePop_ColorBorderMouseUp(string brushKey)
        {
            // The key is applied before the event, so listeners see the new BrushKey. The event is
            // raised even when the same colour is clicked again.
            BrushKey = brushKey;
            BrushKeyChangedEvent?.Invoke(this, brushKey);
        }

        private void InitPalettePop()
        {
            if (_palettePop == null)
            {
                _palettePop = new ColorAndOpacityPopup();
                _palettePop.PlacementTarget = MainBorder;

                // Handlers are attached before the stored values are replayed, so setting the
                // slider below also runs OpacitySlider_ValueChanged.
                _palettePop.OpacitySlider.ValueChanged += OpacitySlider_ValueChanged;
                _palettePop.ColorBorderMouseUp += PalettePop_ColorBorderMouseUp;

                if (!string.IsNullOrEmpty(_brushKey))
                {
                    SelectColorBorder(_brushKey);
                    _palettePop.BorderInBackgroud = Theme.Brushes[_brushKey];
                }
                if (!double.IsNaN(_opacity))
                {
                    _palettePop.BoderIn.Opacity = _opacity;
                    // Uses the same whole-percent rounding as the BrushOpacity setter, here on the
                    // slider's percent scale.
                    _palettePop.OpacitySlider.Value = Math.Ceiling(Math.Round(_opacity * 100d, 6));
                }
            }
        }

        private void SelectColorBorder(string brushKey)
        {
            _palettePop.SetSelectedColorBorder(brushKey);
        }

        public void RefreshUI()
        {
            // Reapplies the palette selection for the current key; does nothing while disabled or
            // before the popup exists.
            if (IsEnabled && _palettePop != null)
                SelectColorBorder(BrushKey);
        }

        public void HidePopup()
        {
            if (_palettePop != null)
            {
                // Before the first click there is no popup, and this does nothing.
                _palettePop.IsOpen = false;
            }
        }
    }
}
