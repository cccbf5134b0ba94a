/*
 * Implements a small swatch button that shows a chosen theme color at a chosen opacity and, when
 * clicked, opens a palette popup for changing both. The popup is created lazily on the first
 * mouse-up on MainBorder. Until then, BrushKey and BrushOpacity only store their values, and
 * InitPalettePop replays them into the popup once it exists. Color picks flow from the popup's
 * ColorBorderMouseUp through BrushKey to BrushKeyChangedEvent. Opacity changes flow from the
 * popup's slider through BrushOpacity to OpacityChangedEvent.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using Weldalio.UI;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// Interaction logic for ColorAndOpacityButton.xaml
    /// </summary>
    public partial class ColorAndOpacityButton : UserControl
    {
        /// <summary>
        /// SetResourceReference binds each border brush property to a theme resource key, so the
        /// brush follows changes to that resource; the PropertyMetadata defaults below are only
        /// fixed brushes read from Theme.Brushes once, when the type is first initialized.
        /// </summary>
        public ColorAndOpacityButton()
        {
            this.InitializeComponent();
            SetResourceReference(MainBorderBrushProperty, BrushKeys.L2);
            SetResourceReference(MainBorderBackgroudProperty, BrushKeys.F1);
            SetResourceReference(MainBorderHoverBackgroudProperty, BrushKeys.F4);
            SetResourceReference(MainBorderHoverBrushProperty, BrushKeys.F3);
             SetResourceReference(MainBorderDisabledBackgroudProperty, BrushKeys.F3);
        }

        #region Color & Opacity

        /// <summary>
        /// The default is the Red6 brush fetched once at type initialization; once BrushKey is set,
        /// this property follows the resource named by that key instead.
        /// </summary>
        public static readonly DependencyProperty SelectedBrushProperty =
            DependencyProperty.Register("SelectedBrush", typeof(Brush), typeof(ColorAndOpacityButton),
            new PropertyMetadata(Theme.Brushes[BrushKeys.Red6]));

        public Brush SelectedBrush
        {
            get { return (Brush)GetValue(SelectedBrushProperty); }
            set { SetValue(SelectedBrushProperty, value); }
        }

        public static readonly DependencyProperty SelectedBrushOpacityProperty =
           DependencyProperty.Register("SelectedBrushOpacity", typeof(double), typeof(ColorAndOpacityButton),
           new PropertyMetadata(1.0));

        public double SelectedBrushOpacity
        {
            get { return (double)GetValue(SelectedBrushOpacityProperty); }
            set { SetValue(SelectedBrushOpacityProperty, value); }
        }

        /// <summary>
        /// BrushKeyChangedEvent is raised only after a palette click, not when BrushKey is set in
        /// code; OpacityChangedEvent is raised from the BrushOpacity setter for any change.
        /// </summary>
        public event Action<ColorAndOpacityButton, string> BrushKeyChangedEvent;
        public event Action<ColorAndOpacityButton, double> OpacityChangedEvent;

        /// <summary>
        /// Null until the first click creates it in InitPalettePop, after which it is kept; members
        /// that reach into it check for null first or run only after it exists.
        /// </summary>
        private ColorAndOpacityPopup _palettePop = null;
        public static readonly DependencyProperty IsEnableHoverChangeProperty =
            DependencyProperty.Register("IsEnableHoverChange", typeof(bool), typeof(ColorAndOpacityButton),
            new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty DisabledProperty =
            DependencyProperty.Register("Disabled", typeof(bool), typeof(ColorAndOpacityButton),
            new PropertyMetadata(false));
        private string _brushKey;
        public string BrushKey
        {
            get { return _brushKey; }
            // Only a changed key does any work. SelectedBrush is rebound to the resource with this
            // key rather than given a fixed brush. If the popup already exists, its selected
            // swatch and preview background are updated; otherwise InitPalettePop applies the
            // stored key later.
            set
            {
                if (_brushKey != value)
                {
                    _brushKey = value;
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
        /// <summary>
        /// NaN marks the opacity as never set, and InitPalettePop uses that to skip pushing it into
        /// the slider.
        /// </summary>
        private double _opacity = double.NaN;

        public double BrushOpacity
        {
            get { return _opacity; }
            set
            {
                if (_opacity != value)
                {
                    // Handlers run before _opacity is stored, so reading BrushOpacity inside a
                    // handler still returns the previous value.
                    if (OpacityChangedEvent != null)
                    {
                        OpacityChangedEvent(this, value);
                    }
                    _opacity = value;
                    BoderOut.Opacity = _opacity;
                    if (_palettePop != null)
                    {
                        _palettePop.BoderIn.Opacity = _opacity;
                        // The slider works in whole percent. Scaling can leave float noise, e.g.
                        // 0.07 * 100 is 7.000000000000001, so it is rounded to 6 decimals before
                        // Math.Ceiling, which would otherwise give 8. A changed slider value
                        // re-enters OpacitySlider_ValueChanged, which sets BrushOpacity to percent
                        // / 100: for 0.07 that equals _opacity and stops, but 0.075 gives slider 8
                        // and BrushOpacity 0.08, raising the event a second time.
                        _palettePop.OpacitySlider.Value = Math.Ceiling(Math.Round(_opacity * 100, 6));
                    }
                }
            }
        }
        #endregion Color & Opacity

        #region MainBorder Properties
        public static readonly DependencyProperty MainBorderThicknessProperty =
            DependencyProperty.Register("MainBorderThickness", typeof(Thickness), typeof(ColorAndOpacityButton),
            new PropertyMetadata(new Thickness(1)));

        public Thickness MainBorderThickness
        {
            get { return (Thickness)GetValue(MainBorderThicknessProperty); }
            set { SetValue(MainBorderThicknessProperty, value); }
        }

        public static readonly DependencyProperty MainBorderCornerRadiusProperty =
            DependencyProperty.Register("MainBorderCornerRadius", typeof(CornerRadius), typeof(ColorAndOpacityButton),
            new PropertyMetadata(new CornerRadius(2)));

        public CornerRadius MainBorderCornerRadius
        {
            get { return (CornerRadius)GetValue(MainBorderCornerRadiusProperty); }
            set { SetValue(MainBorderCornerRadiusProperty, value); }
        }

        public static readonly DependencyProperty MainBorderBrushProperty =
            DependencyProperty.Register("MainBorderBrush", typeof(Brush), typeof(ColorAndOpacityButton),
            new PropertyMetadata(Theme.Brushes[BrushKeys.L2]));

        public Brush MainBorderBrush
        {
            get { return (Brush)GetValue(MainBorderBrushProperty); }
            set { SetValue(MainBorderBrushProperty, value); }
        }
        public static readonly DependencyProperty MainBorderBackgroudProperty =
            DependencyProperty.Register("MainBorderBackgroud", typeof(Brush), typeof(ColorAndOpacityButton),
             new PropertyMetadata(Theme.Brushes[BrushKeys.F1]));

        public Brush MainBorderBackgroud
        {
            get { return (Brush)GetValue(MainBorderBackgroudProperty); }
            set { SetValue(MainBorderBackgroudProperty, value); }
        }
        public static readonly DependencyProperty MainBorderHoverBackgroudProperty =
            DependencyProperty.Register("MainBorderHoverBackgroud", typeof(Brush), typeof(ColorAndOpacityButton),
             new PropertyMetadata(Theme.Brushes[BrushKeys.F4]));


        public Brush MainBorderHoverBackgroud
        {
            get { return (Brush)GetValue(MainBorderHoverBackgroudProperty); }
            set { SetValue(MainBorderHoverBackgroudProperty, value); }
        }


        public static readonly DependencyProperty MainBorderDisabledBackgroudProperty =
            DependencyProperty.Register("MainBorderDisabledBackgroud", typeof(Brush), typeof(ColorAndOpacityButton),
             new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));

        public Brush MainBorderDisabledBackgroud
        {
            get { return (Brush)GetValue(MainBorderDisabledBackgroudProperty); }
            set { SetValue(MainBorderDisabledBackgroudProperty, value); }
        }

        public static readonly DependencyProperty MainBorderHoverBrushProperty =
            DependencyProperty.Register("MainBorderHoverBrush", typeof(Brush), typeof(ColorAndOpacityButton),
            new PropertyMetadata(Theme.Brushes[BrushKeys.F3]));

        public Brush MainBorderHoverBrush
        {
            get { return (Brush)GetValue(MainBorderHoverBrushProperty); }
            set { SetValue(MainBorderHoverBrushProperty, value); }
        }

        public static readonly DependencyProperty MainBorderWidthProperty =
            DependencyProperty.Register("MainBorderWidth", typeof(double), typeof(ColorAndOpacityButton),
            new PropertyMetadata(28d));

        public double MainBorderWidth
        {
            get { return (double)GetValue(MainBorderWidthProperty); }
            set { SetValue(MainBorderWidthProperty, value); }
        }

        public static readonly DependencyProperty MainBorderHeightProperty =
            DependencyProperty.Register("MainBorderHeight", typeof(double), typeof(ColorAndOpacityButton),
            new PropertyMetadata(24d));

        public double MainBorderHeight
        {
            get { return (double)GetValue(MainBorderHeightProperty); }
            set { SetValue(MainBorderHeightProperty, value); }
        }

        #endregion MainBorder Properties

        #region BoderOut Properties
        /// <summary>
        /// The field only records the value; BoderOut.Width changes only when the setter runs, not
        /// from this initial value.
        /// </summary>
        private int _borderOutWidth = 20;

        public int BorderOutWidth
        {
            get { return _borderOutWidth; }
            set
            {
                _borderOutWidth = value;
                BoderOut.Width = value;
            }
        }
        /// <summary>
        /// Same as the width: BoderOut.Height changes only through the setter.
        /// </summary>
        private int _borderOutHeight = 16;

        public int BorderOutHeight
        {
            get { return _borderOutHeight; }
            set
            {
                _borderOutHeight = value;
                BoderOut.Height = value;
            }
        }

        #endregion BoderOut Properties

        #region User Events
        /// <summary>
        /// Keeps the two properties equal to IsEnabled and its inverse, so enabling or disabling
        /// the control also flips the hover flag and the disabled flag.
        /// </summary>
        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            IsEnableHoverChange = this.IsEnabled;
            Disabled = !this.IsEnabled;
        }

        /// <summary>
        /// Creates the popup on first use, then shows it for the clicked border; sender is cast
        /// with as, so a sender that is not a Border passes null.
        /// </summary>
        private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            InitPalettePop();
            _palettePop.ShowPopup(sender as Border);
        }

        /// <summary>
        /// Values are truncated to whole percent, and moves within the same percent are ignored:
        /// 45.3 to 45.8 both give 45. This handler is attached only in InitPalettePop after
        /// _palettePop is assigned, so the popup is not null here.
        /// </summary>
        private void OpacitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            int oldValue = (int)e.OldValue;
            int newValue = (int)e.NewValue;
            if (oldValue != newValue)
            {
                _palettePop.TxtPercent.Text = newValue + "%";
                this.BrushOpacity = newValue / 100.0;
            }
        }

        /// <summary>
        /// The key is stored before the event is raised, so handlers see the new BrushKey and
        /// SelectedBrush; the event fires even when the same swatch is clicked again.
        /// </summary>
        private void PalettePop_ColorBorderMouseUp(string brushKey)
        {
            this.BrushKey = brushKey;
            if (BrushKeyChangedEvent != null)
                BrushKeyChangedEvent(this, brushKey);
        }
        #endregion User Events
        #region Private Functions
        /// <summary>
        /// The body runs only once. Handlers are attached before the stored key and opacity are
        /// replayed, so setting the slider here goes through OpacitySlider_ValueChanged, which
        /// writes TxtPercent and calls back into BrushOpacity, where the equality check stops it
        /// for whole-percent values.
        /// </summary>
        private void InitPalettePop()
        {
            if (_palettePop == null)
            {
                _palettePop = new ColorAndOpacityPopup();
                _palettePop.PlacementTarget = MainBorder;
                _palettePop.OpacitySlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(OpacitySlider_ValueChanged);
                _palettePop.ColorBorderMouseUp += new Action<string>(PalettePop_ColorBorderMouseUp);
                if (!string.IsNullOrEmpty(_brushKey))
                {
                    SelectColorBorder(_brushKey);
                    _palettePop.BorderInBackgroud = Theme.Brushes[_brushKey];
                }
                if (!double.IsNaN(_opacity))
                {
                    _palettePop.BoderIn.Opacity = _opacity;
                    _palettePop.OpacitySlider.Value = Math.Ceiling(Math.Round(_opacity * 100, 6));
                }
            }
        }

        private void SelectColorBorder(string brushKey)
        {
            _palettePop.SetSelectedColorBorder(brushKey);
        }
        #endregion Private Functions
        #region Public Functions
        /// <summary>
        /// Reapplies the current key to the popup's swatch selection; does nothing while the
        /// control is disabled or before the popup exists.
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
        /// Does nothing before the first click has created the popup.
        /// </summary>
        public void HidePopup()
        {
            if (_palettePop != null)
            {
                _palettePop.IsOpen = false;
            }
        }
        #endregion Public Functions

    }
}
