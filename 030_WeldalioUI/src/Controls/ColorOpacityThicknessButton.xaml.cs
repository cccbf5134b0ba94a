/*
 * Implements a button that previews a brush key, opacity and line thickness on boderOut and
 * lineOut, and edits them through a ColorOpacityThicknessPopup. The popup is created on the first
 * click. InitPalettePop wires the popup's slider, colour and line events back into the three
 * properties and pushes any values already set. Each property setter raises its change event,
 * stores the value, updates the preview, and updates the popup only once it exists. The popup
 * therefore stays in step whether a value comes from code or from the popup itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// ColorOpacityThicknessButton.xaml 的交互逻辑
    /// </summary>
    public partial class ColorOpacityThicknessButton : UserControl
    {
        /// <summary>
        /// Null until the first click; every popup update checks for it or goes through
        /// InitPalettePop.
        /// </summary>
        ColorOpacityThicknessPopup _palettePop;

        /// <summary>
        /// NaN marks "never set", so InitPalettePop skips the opacity push until a real value
        /// arrives.
        /// </summary>
        double _opacity = double.NaN;

        string _brushKey;
        public string BrushKey
        {
            get { return _brushKey; }
            set
            {
                // Null or empty keys are ignored, as are repeats of the current key.
                if (_brushKey != value && !string.IsNullOrEmpty(value))
                {
                    // The event fires before the field changes, so a handler reading BrushKey
                    // still sees the previous key.
                    BrushKeyChangedEvent?.Invoke(this, value);
                    _brushKey = value;

                    boderOut.Background = Theme.Brushes[_brushKey];
                    lineOut.Background = Theme.Brushes[_brushKey];

                    if (_palettePop != null)
                    {
                        SelectColorBorder(value);
                        _palettePop.BorderInBackgroud = Theme.Brushes[value];
                    }
                }
            }
        }

        public double BrushOpacity
        {
            get { return _opacity; }
            set
            {
                // Because NaN never equals anything, this test passes on every assignment until a
                // real value is stored.
                if (_opacity != value)
                {
                    OpacityChangedEvent?.Invoke(this, value);
                    _opacity = value;
                    if (_palettePop != null)
                    {
                        _palettePop.BoderIn.Opacity = _opacity;
                        // Rounding to six places first strips float noise before the ceiling: 0.07
                        // * 100 gives 7.000000000000001, which would ceil to 8, but rounds to 7.
                        _palettePop.OpacitySlider.Value = Math.Ceiling(Math.Round(_opacity * 100, 6));
                    }
                    boderOut.Opacity = _opacity;
                    lineOut.Opacity = _opacity;
                }
            }
        }

        private int _lineThickness;
        public int LineThickness
        {
            get { return _lineThickness; }
            set
            {
                if (_lineThickness != value)
                {
                    LineThicknessChangedEvent?.Invoke(this, value);

                    _lineThickness = value;
                    if (_palettePop != null)
                    {
                        _palettePop.LineIn.Height = value;
                        SelectLineThickness(value);
                    }
                    lineOut.Height = value;
                }
            }
        }

        public event Action<ColorOpacityThicknessButton, string> BrushKeyChangedEvent;
        public event Action<ColorOpacityThicknessButton, double> OpacityChangedEvent;
        public event Action<ColorOpacityThicknessButton, int> LineThicknessChangedEvent;

        public ColorOpacityThicknessButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lazily builds the popup, then toggles it beneath the clicked border.
        /// </summary>
        private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            InitPalettePop();

            if (sender is Border border)
                _palettePop.ShowPopup(border);
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBorder.SetBorderBrushKey("Brush.L4");
            MainBorder.SetBackgroundKey("Brush.F4");
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            MainBorder.SetBorderBrushKey("Brush.L2");
            MainBorder.SetBackgroundKey("Brush.Transparent");
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetEnableStyle(IsEnabled);
        }

        /// <summary>
        /// Only whole-percent changes count. A drag from 44.9 to 45.7 sets opacity 0.45, which
        /// writes 45 back to the slider. That write fires again with 45.7 to 45, whose integer
        /// parts match, so the feedback loop ends and the slider snaps to whole percents.
        /// </summary>
        private void OpacitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var orginal = (int)e.OldValue;
            var newVal = (int)e.NewValue;
            if (orginal != newVal)
            {
                if (_palettePop != null)
                {
                    _palettePop.TxtPercent.Text = newVal + "%";
                    BrushOpacity = newVal / 100.0d;
                }
            }
        }

        private void PalettePop_ColorBorderMouseUp(string brushKey)
        {
            BrushKey = brushKey;
        }

        private void LineBorder_MouseUp(int thickness)
        {
            LineThickness = thickness;
        }

        private void SetEnableStyle(bool isEnable)
        {
            if (isEnable)
            {
                MainBorder.SetBackgroundKey("Brush.Transparent");
            }
            else
                MainBorder.SetBackgroundKey("Brush.F3");
        }

        /// <summary>
        /// Runs once. The handlers are attached before the existing state is pushed, so pushing the
        /// opacity can reach OpacitySlider_ValueChanged and update the percent text.
        /// </summary>
        private void InitPalettePop()
        {
            if (_palettePop == null)
            {
                _palettePop = new ColorOpacityThicknessPopup();
                _palettePop.PlacementTarget = MainBorder;
                _palettePop.OpacitySlider.ValueChanged += OpacitySlider_ValueChanged;
                _palettePop.ColorBorderMouseUp += PalettePop_ColorBorderMouseUp;
                _palettePop.LineBorderMouseUp += LineBorder_MouseUp;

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

                // Zero, the initial thickness, counts as unset and is not pushed.
                if (_lineThickness > 0)
                {
                    SelectLineThickness(_lineThickness);
                    if (_palettePop != null)
                        _palettePop.LineIn.Height = _lineThickness;
                }
            }
        }

        private void SelectColorBorder(string brushKey)
        {
            if (!string.IsNullOrEmpty(brushKey))
                _palettePop?.SetSelectedColorBorder(brushKey);
        }

        private void SelectLineThickness(int thickness)
        {
            _palettePop?.SelectLineThickness(thickness);
        }

        /// <summary>
        /// Re-reads the current brushes from Theme.Brushes, because these backgrounds are assigned
        /// as brush objects, not resource references. It does nothing while the control is
        /// disabled.
        /// </summary>
        public void RefreshUI()
        {
            if (IsEnabled)
            {
                MainBorder.BorderBrush = Theme.Brushes["Brush.L2"];
                MainBorder.Background = Theme.Brushes["Brush.F1"];
                boderOut.Background = Theme.Brushes[_brushKey];
                lineOut.Background = Theme.Brushes[_brushKey];

                if (_palettePop != null)
                {
                    _palettePop.BoderIn.Background = Theme.Brushes[_brushKey];
                    _palettePop.LineIn.Background = Theme.Brushes[_brushKey];
                    _palettePop.BorderInBackgroud = Theme.Brushes[_brushKey];
                    SelectLineThickness(_lineThickness);
                    SelectColorBorder(BrushKey);
                }
            }
        }
    }
}
