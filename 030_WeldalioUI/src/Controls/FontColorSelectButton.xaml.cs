/*
 * A compact font-color button that shows the current color and opens a color-only popup when its
 * main border is clicked. The popup is created on the first click and then reused. Picking a color
 * in the popup sets BrushKey, which resolves SelectedBrush from Theme.Brushes, marks the matching
 * option in the popup, passes the key to the popup, and then raises FontBrushKeyChangedEvent. A
 * key set before the popup exists is stored and applied when the popup is created. The other
 * properties only style the main border and icon, and the constructor ties most brushes to theme
 * resources.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI.Controls;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// Interaction logic for FontColorSelectButton.xaml
    /// </summary>
    public partial class FontColorSelectButton : UserControl
    {
        /// <summary>
        /// Creates a subscribeable event that will throw this button and the chosen
        /// brush key whenever a color is picked in the side popup.
        /// </summary>
        public event Action<FontColorSelectButton, string> FontBrushKeyChangedEvent;
        /// <summary>
        /// Stays null until the first click on the main border. Once InitPalettePop creates it,
        /// every later BrushKey change also restyles it.
        /// </summary>
        private ColorOnlyPopup _palettePop;
        /// <summary>
        /// Until BrushKey is set, the shown brush is this default. It is read from Theme.Brushes
        /// once, when the property is registered.
        /// </summary>
        public static readonly DependencyProperty SelectedBrushProperty = DependencyProperty.Register(nameof(SelectedBrush), typeof(Brush), typeof(FontColorSelectButton), new PropertyMetadata(Theme.Brushes["Brush.Red6"]));
        public Brush SelectedBrush
        {
            get { return (Brush)GetValue(SelectedBrushProperty); }
            set { SetValue(SelectedBrushProperty, value); }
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
                // Null, empty and unchanged keys are ignored, so picking the already-selected
                // color does no work here.
                if (_brushKey != value && !string.IsNullOrEmpty(value))
                {
                    _brushKey = value;
                    SelectedBrush = (Brush)Theme.Brushes[value];
                    // If the popup does not exist yet, only the field and SelectedBrush change.
                    // InitPalettePop applies the stored key later.
                    if (_palettePop != null)
                    {
                        SelectColorBorder(value);
                        _palettePop.BorderInBackgroud = value;
                    }

                }
            }
        }
        /// <summary>
        /// Defaults to true. UserControl_IsEnabledChanged then keeps it equal to IsEnabled.
        /// </summary>
        public static readonly DependencyProperty IsEnableHoverChangeProperty = DependencyProperty.Register(nameof(IsEnableHoverChange), typeof(bool), typeof(FontColorSelectButton), new FrameworkPropertyMetadata(true));
        public bool IsEnableHoverChange
        {
            get { return (bool)GetValue(IsEnableHoverChangeProperty); }
            set { SetValue(IsEnableHoverChangeProperty, value); }
        }
        public static readonly DependencyProperty DisabledProperty = DependencyProperty.Register(nameof(Disabled), typeof(bool), typeof(FontColorSelectButton), new PropertyMetadata(false));
        public bool Disabled
        {
            get { return (bool)GetValue(DisabledProperty); }
            set { SetValue(DisabledProperty, value); }
        }
        /// <summary>
        /// These Main* properties are registered by string name rather than nameof, so renaming a
        /// wrapper property also means editing its string.
        /// </summary>
        public static readonly DependencyProperty MainBorderThicknessProperty = DependencyProperty.Register("MainBorderThickness", typeof(Thickness), typeof(FontColorSelectButton), new PropertyMetadata(new Thickness(1)));
        public Thickness MainBorderThickness
        {
            get { return (Thickness)GetValue(MainBorderThicknessProperty); }
            set { SetValue(MainBorderThicknessProperty, value); }
        }
        public static readonly DependencyProperty MainBorderCornerRadiusProperty = DependencyProperty.Register("MainBorderCornerRadius", typeof(CornerRadius), typeof(FontColorSelectButton), new PropertyMetadata(new CornerRadius(2)));
        public CornerRadius MainBorderCornerRadius
        {
            get { return (CornerRadius)GetValue(MainBorderCornerRadiusProperty); }
            set { SetValue(MainBorderCornerRadiusProperty, value); }
        }
        public static readonly DependencyProperty MainBorderBrushProperty = DependencyProperty.Register("MainBorderBrush", typeof(Brush), typeof(FontColorSelectButton), new PropertyMetadata((Brush)Theme.Brushes["Brush.L2"]));
        public Brush MainBorderBrush
        {
            get { return (Brush)GetValue(MainBorderBrushProperty); }
            set { SetValue(MainBorderBrushProperty, value); }
        }
        public static readonly DependencyProperty MainBorderBackgroudProperty = DependencyProperty.Register("MainBorderBackgroud", typeof(Brush), typeof(FontColorSelectButton), new PropertyMetadata((Brush)Theme.Brushes["Brush.F1"]));
        public Brush MainBorderBackgroud
        {
            get { return (Brush)GetValue(MainBorderBackgroudProperty); }
            set { SetValue(MainBorderBackgroudProperty, value); }
        }
        public static readonly DependencyProperty MainBorderHoverBackgroudProperty = DependencyProperty.Register("MainBorderHoverBackgroud", typeof(Brush), typeof(FontColorSelectButton), new PropertyMetadata((Brush)Theme.Brushes["Brush.F4"]));
        public Brush MainBorderHoverBackgroud
        {
            get { return (Brush)GetValue(MainBorderHoverBackgroudProperty); }
            set { SetValue(MainBorderHoverBackgroudProperty, value); }
        }
        public static readonly DependencyProperty MainBorderDisabledBackgroudProperty = DependencyProperty.Register("MainBorderDisabledBackgroud", typeof(Brush), typeof(FontColorSelectButton), new PropertyMetadata((Brush)Theme.Brushes["Brush.F3"]));
        public Brush MainBorderDisabledBackgroud
        {
            get { return (Brush)GetValue(MainBorderDisabledBackgroudProperty); }
            set { SetValue(MainBorderDisabledBackgroudProperty, value); }
        }
        public static readonly DependencyProperty MainBorderHoverBrushProperty = DependencyProperty.Register("MainBorderHoverBrush", typeof(Brush), typeof(FontColorSelectButton), new PropertyMetadata((Brush)Theme.Brushes["Brush.F3"]));
        public Brush MainBorderHoverBrush
        {
            get { return (Brush)GetValue(MainBorderHoverBrushProperty); }
            set { SetValue(MainBorderHoverBrushProperty, value); }
        }
        public static readonly DependencyProperty MainBorderWidthProperty = DependencyProperty.Register("MainBorderWidth", typeof(double), typeof(FontColorSelectButton), new PropertyMetadata((double)28));
        public double MainBorderWidth
        {
            get { return (double)GetValue(MainBorderWidthProperty); }
            set { SetValue(MainBorderWidthProperty, value); }
        }
        public static readonly DependencyProperty MainBorderHeightProperty = DependencyProperty.Register("MainBorderHeight", typeof(double), typeof(FontColorSelectButton), new PropertyMetadata((double)24));
        public double MainBorderHeight
        {
            get { return (double)GetValue(MainBorderHeightProperty); }
            set { SetValue(MainBorderHeightProperty, value); }
        }
        /// <summary>
        /// Not a dependency property. The setter resizes the icon and color bar directly, so the
        /// initial 14 has no effect on them until the setter runs. For example, a value of 14 gives
        /// an icon width of 14, a bar width of 13 and a bar height of 13/6, about 2.17.
        /// </summary>
        private int _borderOutWidth = 14;
        public int BorderOutWidth
        {
            get { return _borderOutWidth; }
            set
            {
                _borderOutWidth = value;
                FontAIcon.Width = value;
                ColorRectBorder.Width = value - 1;
                ColorRectBorder.Height = (value - 1) / 6d;
            }
        }
        /// <summary>
        /// Only the icon height follows this value. The color bar height is derived from
        /// BorderOutWidth instead.
        /// </summary>
        private int _borderOutHeight = 14;
        public int BorderOutHeight
        {
            get { return _borderOutHeight; }
            set
            {
                _borderOutHeight = value;
                FontAIcon.Height = value;
            }
        }
        public static readonly DependencyProperty IconFillProperty = DependencyProperty.Register("IconFill", typeof(Brush), typeof(FontColorSelectButton), new PropertyMetadata(Theme.Brushes["Brush.Gray8"]));
        public Brush IconFill
        {
            get { return (Brush)GetValue(IconFillProperty); }
            set { SetValue(IconFillProperty, value); }
        }
        public static readonly DependencyProperty IconHoverFillProperty = DependencyProperty.Register("IconHoverFill", typeof(Brush), typeof(FontColorSelectButton), new PropertyMetadata(Theme.Brushes["Brush.Gray9"]));
        public Brush IconHoverFill
        {
            get { return (Brush)GetValue(IconHoverFillProperty); }
            set { SetValue(IconHoverFillProperty, value); }
        }
        public FontColorSelectButton()
        {
            InitializeComponent();
            // These resource references replace the static metadata defaults and follow later
            // changes to the named resources. MainBorderWidth, MainBorderHeight and Disabled keep
            // their static defaults.
            SetResourceReference(MainBorderBrushProperty, "Brush.L2");
            SetResourceReference(MainBorderBackgroudProperty, "Brush.F1");
            SetResourceReference(MainBorderHoverBackgroudProperty, "Brush.F4");
            SetResourceReference(MainBorderHoverBrushProperty, "Brush.F3");
            SetResourceReference(IconFillProperty, "Brush.Gray8");
            SetResourceReference(IconHoverFillProperty, "Brush.Gray9");
            SetResourceReference(MainBorderDisabledBackgroudProperty, "Brush.F3");
        }
        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Keeps both flags in step with IsEnabled. Hover styling is on while the control is
            // enabled, and Disabled is its inverse.
            IsEnableHoverChange = IsEnabled;
            Disabled = !IsEnabled;
        }
        private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Creates the popup on the first click and reuses it on later clicks.
            InitPalettePop();
            var border = sender as Border;
            if (border != null)
            {
                // The clicked border is passed so the popup can be positioned relative to it. The
                // call does nothing if sender is not a Border.
                _palettePop?.ShowPopup(border);
            }
        }
        private void PalettePop_ColorBorderMouseUp(string brushKey)
        {
            // Update the selected color and notify subscribers
            BrushKey = brushKey;
            // Raised after BrushKey is updated, so subscribers see the new SelectedBrush. It fires
            // on every pick, even when the key is unchanged and the setter skipped its work.
            FontBrushKeyChangedEvent?.Invoke(this, brushKey);
        }
        /// <summary>
        /// Creates the <see cref="ColorOnlyPopup"/> _palettePop object if
        /// necessary and assigns the proper event handlers and styling to it
        /// to allow for correct behavior and usability.
        /// </summary>
        private void InitPalettePop()
        {
            // This guard makes creation, and the handler subscription below, happen only once per
            // button.
            if (_palettePop == null)
            {
                // Anchoring the popup to MainBorder makes it place itself relative to the button.
                this._palettePop = new ColorOnlyPopup()
                {
                    PlacementTarget = this.MainBorder,
                };
                this._palettePop.ColorBorderMouseUp += this.PalettePop_ColorBorderMouseUp;
                // Applies a key that was set before the popup existed, because the BrushKey setter
                // skips the popup while it is null.
                if (!string.IsNullOrEmpty(_brushKey))
                {
                    SelectColorBorder(_brushKey);
                    _palettePop.BorderInBackgroud = _brushKey;
                }
            }
        }
        /// <summary>
        /// Selects the proper color border for the color options in the
        /// side popup. This just changes the styling for the color options
        /// in the side popup, but to alter the actual value of the
        /// <see cref="SelectedBrush"/>, set the <see cref="BrushKey"/> property.
        /// </summary>
        /// <param name="brushKey"> The <see cref="SelectedBrush"/> value
        /// to be selected on the popup.</param>
        private void SelectColorBorder(string brushKey)
        {
            // Does nothing before the popup has been created.
            _palettePop?.SetSelectedColorBorder(brushKey);
        }

        public void RefreshUI()
        {
            // Re-marks the stored color only when the control is enabled, the popup exists and a
            // key is set. Otherwise the call has no effect.
            if (IsEnabled && _palettePop != null && !string.IsNullOrEmpty(_brushKey))
            {
                SelectColorBorder(_brushKey);
            }
        }

        public void HidePopup()
        {
            // Does nothing before the first click, since the popup is only created then. It never
            // creates the popup just to close it.
            if (_palettePop != null)
            {
                _palettePop.IsOpen = false;
            }
        }
    }
}
