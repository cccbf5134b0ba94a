/*
 * Shows the chosen brush, opacity and line thickness on boderOut and lineOut, and edits them
 * through a ColorOpacityThicknessPopup created on the first click. The three values live in
 * private fields and can be set before the popup exists; InitPalettePop copies whatever has been
 * set into the new popup. Picks made in the popup come back through its events to the BrushKey,
 * BrushOpacity and LineThickness setters. Those setters raise their change events, update the
 * preview and push the value into the popup again. RefreshUI reapplies theme brushes for the
 * current key.
 */
namespace Weldalio.UI.Theming.Themes.Basic.Skeleton.ChartControl
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using Weldalio.UI.Controls;

    #region ColorOpacityThicknessButton
    public partial class ColorOpacityThicknessButton : UserControl
    {
        /// <summary>
        /// Null until the first click; every popup access outside InitPalettePop sits behind a null
        /// check or runs only from the popup's own events.
        /// </summary>
        private ColorOpacityThicknessPopup _palettePop = null;


        private string _brushKey;
        public event Action<ColorOpacityThicknessButton, string> BrushKeyChangedEvent;
        public string BrushKey
        {
            get
            {
                return _brushKey;
            }
            set
            {
                // The change event fires before the field is written, so a handler that reads
                // BrushKey still sees the old key.
                if (_brushKey != value)
                {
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

        /// <summary>
        /// NaN means no opacity has been set yet; InitPalettePop leaves the slider alone while the
        /// value is NaN.
        /// </summary>
        private double _opacity = double.NaN;
        public event Action<ColorOpacityThicknessButton, double> OpacityChangedEvent;
        public double BrushOpacity
        {
            get
            {
                return _opacity;
            }
            set
            {
                if (_opacity != value)
                {
                    // As with BrushKey, handlers run while the old opacity is still stored.
                    OpacityChangedEvent?.Invoke(this, value);
                    _opacity = value;
                    if (_palettePop != null)
                    {
                        _palettePop.BoderIn.Opacity = _opacity;
                        // The slider runs 0 to 100. Ceiling turns 0.335 into 34; the slider's
                        // ValueChanged leaves BrushOpacity alone when it already maps to that value.
                        _palettePop.OpacitySlider.Value = Math.Ceiling(Math.Round(_opacity * 100, 6));
                    }
                    boderOut.Opacity = _opacity;
                    lineOut.Opacity = _opacity;
                }
            }
        }

        /// <summary>
        /// Zero counts as unset, because InitPalettePop applies only a positive thickness.
        /// </summary>
        private int _lineThickness;
        public event Action<ColorOpacityThicknessButton, int> LineThicknessChangedEvent;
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

        public ColorOpacityThicknessButton()
        {
            InitializeComponent();
        }

        private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The popup is created only once; ShowPopup toggles IsOpen, so repeated clicks
            // alternate it.
            InitPalettePop();
            _palettePop.ShowPopup(sender as Border);
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBorder.BorderBrush = Theme.Brushes[BrushKeys.L4];
            MainBorder.Background = Theme.Brushes[BrushKeys.F3];
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            MainBorder.BorderBrush = Theme.Brushes[BrushKeys.L2];
            MainBorder.Background = Theme.Brushes[BrushKeys.F1];
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetEnableStyle(IsEnabled);
        }

        private void OpacitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Only whole-percent changes count: both values are truncated, so a move from 33.2 to
            // 33.8 does nothing.
            var oVal = (int)e.OldValue;
            var nVal = (int)e.NewValue;
            if (oVal != nVal)
            {
                _palettePop.TxtPercent.Text = nVal.ToString() + "%";
                // This must stay the same expression as in the BrushOpacity setter, so that a
                // value the setter pushed into the slider passes without being written back. For
                // example, 0.07 maps to 7 here, because the rounding stops 0.07 * 100 =
                // 7.000000000000001 from ceiling to 8. Dragging the slider to 50, by contrast,
                // sets BrushOpacity to 0.5.
                if (Math.Ceiling(Math.Round(_opacity * 100, 6)) != nVal)
                {
                    BrushOpacity = nVal / 100.0;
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
                BorderExtension.SetBackgroundKey(MainBorder, BrushKeys.F1);
            }
            else
            {
                BorderExtension.SetBackgroundKey(MainBorder, BrushKeys.F3);
            }
        }

        private void InitPalettePop()
        {
            if (_palettePop == null)
            {
                _palettePop = new ColorOpacityThicknessPopup();
                _palettePop.PlacementTarget = MainBorder;
                // Handlers are attached before the stored values are copied in, so setting
                // OpacitySlider.Value below already runs OpacitySlider_ValueChanged and fills
                // TxtPercent whenever the value differs from the slider's current one.
                _palettePop.OpacitySlider.ValueChanged += OpacitySlider_ValueChanged;
                _palettePop.ColorBorderMouseUp += PalettePop_ColorBorderMouseUp;
                _palettePop.LineBorderMouseUp += LineBorder_MouseUp;

                // Only values set before the first click are copied here; later changes reach the
                // popup through the setters.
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
                if (_lineThickness > 0)
                {
                    SelectLineThickness(_lineThickness);
                    if (_palettePop != null)
                    {
                        _palettePop.LineIn.Height = _lineThickness;
                    }
                }
            }
        }

        private void SelectColorBorder(string brushKey)
        {
            _palettePop.SetSelectedColorBorder(brushKey);
        }

        private void SelectLineThickness(int thickness)
        {
            _palettePop.SelectLineThickness(thickness);
        }

        /// <summary>
        /// Re-reads the brushes from Theme.Brushes for the current key, so the preview and popup
        /// pick up changed theme brushes; nothing happens while the control is disabled.
        /// </summary>
        public void RefreshUI()
        {
            if (IsEnabled)
            {
                MainBorder.BorderBrush = Theme.Brushes[BrushKeys.L2];
                MainBorder.Background = Theme.Brushes[BrushKeys.F1];
                boderOut.Background = Theme.Brushes[_brushKey];
                lineOut.Background = Theme.Brushes[_brushKey];
                if (_palettePop != null)
                {
                    _palettePop.BoderIn.Background = Theme.Brushes[_brushKey];
                    _palettePop.LineIn.Background = Theme.Brushes[_brushKey];
                    _palettePop.BorderInBackgroud = Theme.Brushes[_brushKey];

                    SelectLineThickness(this._lineThickness);
                    SelectColorBorder(BrushKey);
                }
            }
        }
    }
    #endregion
}
