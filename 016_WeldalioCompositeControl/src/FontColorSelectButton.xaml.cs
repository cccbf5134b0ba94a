/*
 * Provides a compact font-colour button: a bordered icon with a colour bar under it and a colour
 * palette popup. Clicking the main border creates one ColorOnlyPopup on first use, wires its pick
 * event, and shows or hides it. Picking a colour sets BrushKey, which updates SelectedBrush and,
 * once the popup exists, also updates the popup's highlighted colour and its background brush.
 * Only after that is FontBrushKeyChangedEvent raised. Most members are appearance dependency
 * properties whose brush values the constructor ties to theme resource keys. IsEnabled changes are
 * mirrored into IsEnableHoverChange and Disabled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl
{
    public partial class FontColorSelectButton : UserControl
    {
        /// <summary>
        /// Raised after BrushKey has been updated, with this button and the picked key, so handlers
        /// that read BrushKey see the new value.
        /// </summary>
        public event System.Action<FontColorSelectButton, string> FontBrushKeyChangedEvent;

        /// <summary>
        /// Brush for the picked colour; the BrushKey setter replaces it, and it defaults to the
        /// theme's Red6 brush until a key is set.
        /// </summary>
        public Brush SelectedBrush
        {
            get { return (Brush)GetValue(SelectedBrushProperty); }
            set { SetValue(SelectedBrushProperty, value); }
        }

        public static readonly DependencyProperty SelectedBrushProperty =
                       DependencyProperty.Register("SelectedBrush", typeof(Brush), typeof(FontColorSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.Red6]));

        /// <summary>
        /// Stays null until the first click on the main border; every member that uses it checks
        /// for null or goes through InitPalettePop first.
        /// </summary>
        private ColorOnlyPopup _palettePop;
        private string _brushKey;
        /// <summary>
        /// The setter only acts when the key really changes, so assigning the same key twice does
        /// not touch SelectedBrush or the popup.
        /// </summary>
        public string BrushKey
        {
            get { return _brushKey; }
            set
            {
                if (_brushKey != value)
                {
                    _brushKey = value;
                    this.SelectedBrush = Theme.Brushes[value];
                    // Before the popup exists, only the field is stored; InitPalettePop copies it
                    // into the popup when it creates the popup.
                    if (_palettePop != null)
                    {
                        this.SelectColorBorder(value);
                        _palettePop.BorderInBackgroud = Theme.Brushes[value];
                    }
                }
            }
        }

        /// <summary>
        /// Defaults to true and is rewritten from IsEnabled whenever that changes.
        /// </summary>
        public bool IsEnableHoverChange
        {
            get { return (bool)GetValue(IsEnableHoverChangeProperty); }
            set { SetValue(IsEnableHoverChangeProperty, value); }
        }
        public static readonly DependencyProperty IsEnableHoverChangeProperty =
                       DependencyProperty.Register("IsEnableHoverChange", typeof(bool), typeof(FontColorSelectButton), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Always the opposite of IsEnabled after an IsEnabled change; it defaults to false.
        /// </summary>
        public bool Disabled
        {
            get { return (bool)GetValue(DisabledProperty); }
            set { SetValue(DisabledProperty, value); }
        }

        //更新bool字段变更
        public static readonly DependencyProperty DisabledProperty =
                       DependencyProperty.Register("Disabled", typeof(bool), typeof(FontColorSelectButton), new PropertyMetadata(false));

        public Thickness MainBorderThickness
        {
            get { return (Thickness)GetValue(MainBorderThicknessProperty); }
            set { SetValue(MainBorderThicknessProperty, value); }
        }

        public static readonly DependencyProperty MainBorderThicknessProperty =
                       DependencyProperty.Register("MainBorderThickness", typeof(Thickness), typeof(FontColorSelectButton), new PropertyMetadata(new Thickness(1)));


        public CornerRadius MainBorderCornerRadius
        {
            get { return (CornerRadius)GetValue(MainBorderCornerRadiusProperty); }
            set { SetValue(MainBorderCornerRadiusProperty, value); }
        }

        public static readonly DependencyProperty MainBorderCornerRadiusProperty =
                       DependencyProperty.Register("MainBorderCornerRadius", typeof(CornerRadius), typeof(FontColorSelectButton), new PropertyMetadata(new CornerRadius(2)));


        public Brush MainBorderBrush
        {
            get { return (Brush)GetValue(MainBorderBrushProperty); }
            set { SetValue(MainBorderBrushProperty, value); }
        }

        public static readonly DependencyProperty MainBorderBrushProperty =
                       DependencyProperty.Register("MainBorderBrush", typeof(Brush), typeof(FontColorSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.L2]));


        public Brush MainBorderBackgroud
        {
            get { return (Brush)GetValue(MainBorderBackgroudProperty); }
            set { SetValue(MainBorderBackgroudProperty, value); }
        }

        public static readonly DependencyProperty MainBorderBackgroudProperty =
                       DependencyProperty.Register("MainBorderBackgroud", typeof(Brush), typeof(FontColorSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F1]));


        public Brush MainBorderHoverBackgroud
        {
            get { return (Brush)GetValue(MainBorderHoverBackgroudProperty); }
            set { SetValue(MainBorderHoverBackgroudProperty, value); }
        }

        public static readonly DependencyProperty MainBorderHoverBackgroudProperty =
                       DependencyProperty.Register("MainBorderHoverBackgroud", typeof(Brush), typeof(FontColorSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F4]));


        public Brush MainBorderDisabledBackgroud
        {
            get { return (Brush)GetValue(MainBorderDisabledBackgroudProperty); }
            set { SetValue(MainBorderDisabledBackgroudProperty, value); }
        }

        public static readonly DependencyProperty MainBorderDisabledBackgroudProperty =
                       DependencyProperty.Register("MainBorderDisabledBackgroud", typeof(Brush), typeof(FontColorSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));


        public Brush MainBorderHoverBrush
        {
            get { return (Brush)GetValue(MainBorderHoverBrushProperty); }
            set { SetValue(MainBorderHoverBrushProperty, value); }
        }

        public static readonly DependencyProperty MainBorderHoverBrushProperty =
                       DependencyProperty.Register("MainBorderHoverBrush", typeof(Brush), typeof(FontColorSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));


        /// <summary>
        /// Default size 28 by 24, together with MainBorderHeight.
        /// </summary>
        public double MainBorderWidth
        {
            get { return (double)GetValue(MainBorderWidthProperty); }
            set { SetValue(MainBorderWidthProperty, value); }
        }

        public static readonly DependencyProperty MainBorderWidthProperty =
                       DependencyProperty.Register("MainBorderWidth", typeof(double), typeof(FontColorSelectButton), new PropertyMetadata(28.0));


        public double MainBorderHeight
        {
            get { return (double)GetValue(MainBorderHeightProperty); }
            set { SetValue(MainBorderHeightProperty, value); }
        }

        public static readonly DependencyProperty MainBorderHeightProperty =
                       DependencyProperty.Register("MainBorderHeight", typeof(double), typeof(FontColorSelectButton), new PropertyMetadata(24.0));

        /// <summary>
        /// The initial 14 in this field is not pushed to FontAIcon or ColorRectBorder; element
        /// sizes change only when the setter runs.
        /// </summary>
        private int _borderOutWidth = 14;
        public int BorderOutWidth
        {
            get { return _borderOutWidth; }
            set
            {
                // No equality check here, so every assignment resizes the elements.
                _borderOutWidth = value;
                FontAIcon.Width = (double)value;
                ColorRectBorder.Width = (double)(value - 1);
                // Integer division happens before the cast, so 14 gives a bar 13 wide and (14 - 1)
                // / 6 = 2 high, and any value below 7 gives a height of 0.
                ColorRectBorder.Height = (double)((value - 1) / 6);
            }
        }

        private int _borderOutHeight = 14;
        /// <summary>
        /// Only the icon height follows this value; the colour bar keeps its own height, which
        /// comes from BorderOutWidth.
        /// </summary>
        public int BorderOutHeight
        {
            get { return _borderOutHeight; }
            set
            {
                _borderOutHeight = value;
                FontAIcon.Height = (double)value;
            }
        }

        public Brush IconFill
        {
            get { return (Brush)GetValue(IconFillProperty); }
            set { SetValue(IconFillProperty, value); }
        }

        public static readonly DependencyProperty IconFillProperty =
                       DependencyProperty.Register("IconFill", typeof(Brush), typeof(FontColorSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.Gray8]));


        public Brush IconHoverFill
        {
            get { return (Brush)GetValue(IconHoverFillProperty); }
            set { SetValue(IconHoverFillProperty, value); }
        }

        public static readonly DependencyProperty IconHoverFillProperty =
                       DependencyProperty.Register("IconHoverFill", typeof(Brush), typeof(FontColorSelectButton), new PropertyMetadata(Theme.Brushes[BrushKeys.Gray9]));


        public FontColorSelectButton()
        {
            this.InitializeComponent();
            // Resource references replace the static defaults from the property metadata, so these
            // brushes follow the theme's current resources instead of the values captured at
            // registration.
            this.SetResourceReference(FontColorSelectButton.MainBorderBrushProperty, BrushKeys.L2);
            this.SetResourceReference(FontColorSelectButton.MainBorderBackgroudProperty, BrushKeys.F1);
            this.SetResourceReference(FontColorSelectButton.MainBorderHoverBackgroudProperty, BrushKeys.F4);
            this.SetResourceReference(FontColorSelectButton.MainBorderHoverBrushProperty, BrushKeys.F3);
            this.SetResourceReference(FontColorSelectButton.IconFillProperty, BrushKeys.Gray8);
            this.SetResourceReference(FontColorSelectButton.IconHoverFillProperty, BrushKeys.Gray9);
            this.SetResourceReference(FontColorSelectButton.MainBorderDisabledBackgroudProperty, BrushKeys.F3);
        }

        /// <summary>
        /// Keeps the hover flag and the Disabled flag in step with IsEnabled in one place.
        /// </summary>
        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.IsEnableHoverChange = this.IsEnabled;
            this.Disabled = !this.IsEnabled;
        }

        #region 功能逻辑
        /// <summary>
        /// The sender is passed as the anchor for ShowPopup, which reads its screen position; the
        /// popup is created only on the first click.
        /// </summary>
        private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            InitPalettePop();
            _palettePop.ShowPopup(sender as Border);
        }

        /// <summary>
        /// The key is applied before the event is raised. If the same key is picked again, the
        /// setter changes nothing, but the event still fires.
        /// </summary>
        private void PalettePop_ColorBorderMouseUp(string brushKey)
        {
            this.BrushKey = brushKey;
            if (this.FontBrushKeyChangedEvent != null)
            {
                this.FontBrushKeyChangedEvent(this, brushKey);
            }
        }

        /// <summary>
        /// Switches the main border between the F1 resource key when enabled and F3 when disabled,
        /// the same keys the constructor uses for the normal and disabled backgrounds.
        /// </summary>
        private void SetEnableStyle(bool isEnable)
        {
            if (isEnable)
            {
                MainBorder.SetBackgroundKey(BrushKeys.F1);
            }
            else
            {
                MainBorder.SetBackgroundKey(BrushKeys.F3);
            }
        }

        /// <summary>
        /// Idempotent: the popup is created, targeted at MainBorder and subscribed only once, so
        /// repeated clicks never add duplicate handlers.
        /// </summary>
        private void InitPalettePop()
        {
            if (this._palettePop == null)
            {
                _palettePop = new ColorOnlyPopup();
                this._palettePop.PlacementTarget = MainBorder;
                this._palettePop.ColorBorderMouseUp += PalettePop_ColorBorderMouseUp;
                //若存在的话，先覆盖一次
                if (!string.IsNullOrEmpty(this._brushKey))
                {
                    // Brings a popup created after BrushKey was set up to date with the selection
                    // and background the setter would otherwise have applied.
                    this.SelectColorBorder(this._brushKey);
                    this._palettePop.BorderInBackgroud = Theme.Brushes[this._brushKey];
                }
            }
        }

        private void SelectColorBorder(string brushKey)
        {
            _palettePop.SetSelectedColorBorder(brushKey);
        }

        /// <summary>
        /// Reapplies the stored key to the palette, but only when the control is enabled and the
        /// popup has already been created.
        /// </summary>
        public void RefreshUI()
        {
            if (this.IsEnabled && _palettePop != null)
            {
                this.SelectColorBorder(this._brushKey);
            }
        }

        /// <summary>
        /// Closes the popup if it exists; it never creates one.
        /// </summary>
        public void HidePopup()
        {
            if (_palettePop != null)
            {
                _palettePop.IsOpen = false;
            }
        }
        #endregion
    }
}
