/*
 * Implements a button that shows a chosen colour, opacity and line thickness and opens a
 * ColorOpacityThicknessPopup to change them. The three public properties hold the state: each
 * setter raises its change event, stores the value, then updates the outer swatch (boderOut,
 * lineOut) and, once the popup exists, the popup's preview and selection. The popup is built
 * lazily on the first click by InitPalettePop, which copies in whatever state was set before it
 * existed. Its slider, colour and line callbacks feed back into the same setters, so user picks
 * and code assignments follow one path.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 颜色、透明度、线宽
    /// </summary>
    public partial class ColorOpacityThicknessButton : UserControl
    {
        /// <summary>
        /// Null until the first click on MainBorder; every setter checks it, so values set earlier
        /// reach the popup only through InitPalettePop.
        /// </summary>
        private ColorOpacityThicknessPopup _palettePop;

        private string _brushKey;
        public event Action<ColorOpacityThicknessButton, string> BrushKeyChangedEvent;

        public string BrushKey
        {
            get { return _brushKey; }
            set
            {
                if (_brushKey != value)
                {
                    // The event fires before the field is written, so a handler that reads
                    // BrushKey gets the old key and sees the new one only through the argument;
                    // BrushOpacity and LineThickness keep the same order.
                    BrushKeyChangedEvent?.Invoke(this, value);
                    _brushKey = value;

                    //更新UI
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
        /// 透明度
        /// </summary>
        private double _opacity = double.NaN;
        public event Action<ColorOpacityThicknessButton, double> OpacityChangedEvent;

        /// <summary>
        /// _opacity starts as NaN to mean unset, and while it is NaN InitPalettePop leaves the
        /// slider alone. Because NaN never equals itself, assigning NaN passes the check below
        /// every time and raises OpacityChangedEvent again.
        /// </summary>
        public double BrushOpacity
        {
            get { return _opacity; }
            set
            {
                if (_opacity != value)
                {
                    OpacityChangedEvent?.Invoke(this, value);
                    _opacity = value;

                    //更新UI
                    if (_palettePop != null)
                    {
                        _palettePop.BoderIn.Opacity = _opacity;
                        // The slider takes the value in percent, rounded up. Its handler leaves
                        // BrushOpacity alone when it already maps to that percent, so 0.355 gives
                        // 36 and stays 0.355.
                        _palettePop.OpacitySlider.Value = Math.Ceiling(Math.Round(_opacity * 100, 6));
                    }

                    boderOut.Opacity = _opacity;
                    lineOut.Opacity = _opacity;

                }
            }
        }

        /// <summary>
        /// 线宽
        /// </summary>
        private int _lineThickness;
        public event Action<ColorOpacityThicknessButton, int> LineThicknessChangedEvent;
        /// <summary>
        /// A thickness of 0, the initial value, counts as unset: InitPalettePop selects a line only
        /// when it is above 0.
        /// </summary>
        public int LineThickness
        {
            get { return _lineThickness; }
            set
            {
                if (_lineThickness != value)
                {
                    LineThicknessChangedEvent?.Invoke(this, value);
                    _lineThickness = value;

                    //更新UI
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

        /// <summary>
        /// Creates the popup on first use and opens it at the clicked element; sender is cast with
        /// as, so a sender that is not a Border passes null.
        /// </summary>
        private void MainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            InitPalettePop();
            this._palettePop.ShowPopup(sender as Border);
        }

        /// <summary>
        /// Hover styling assigns brushes directly; RefreshUI reapplies the resting pair L2/F1.
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            this.MainBorder.BorderBrush = Theme.Brushes[BrushKeys.L4];
            this.MainBorder.Background = Theme.Brushes[BrushKeys.F3];
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            this.MainBorder.BorderBrush = Theme.Brushes[BrushKeys.L2];
            this.MainBorder.Background = Theme.Brushes[BrushKeys.F1];
        }

        /// <summary>
        /// 控件失效、生效
        /// </summary>
        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetEnableStyle(this.IsEnabled);
        }

        /// <summary>
        /// 透明度切换
        /// </summary>
        private void OpacitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // newValue holds the slider's previous value and oldValue its current one, both
            // truncated to a whole percent, so a move within one percent, such as 42.2 to 42.7, is
            // ignored.
            int newValue = (int)e.OldValue;
            int oldValue = (int)e.NewValue;
            if (newValue != oldValue)
            {
                _palettePop.TxtPercent.Text = oldValue.ToString() + "%";
                // Skipping the write when the current opacity already rounds up to this percent
                // ends the exchange with the BrushOpacity setter: dragging to 42.7 sets 0.42, the
                // setter moves the slider to 42, and that second event truncates both 42.7 and 42
                // to 42, so nothing more happens.
                if (Math.Ceiling(Math.Round(_opacity * 100, 6)) != oldValue)
                    this.BrushOpacity = oldValue / 100d;
            }
        }

        /// <summary>
        /// Popup colour and line picks go through the public setters, so the change events fire and
        /// the popup selection follows.
        /// </summary>
        private void PalettePop_ColorBorderMouseUp(string brushKey)
        {
            this.BrushKey = brushKey;
        }

        private void LineBorder_MouseUp(int thickness)
        {
            this.LineThickness = thickness;
        }

        private void SetEnableStyle(bool isEnable)
        {
            if (isEnable)
            {
                this.MainBorder.SetBackgroundKey(BrushKeys.F1);
            }
            else
            {
                this.MainBorder.SetBackgroundKey(BrushKeys.F3);
            }
        }

        /// <summary>
        /// 创建控件
        /// </summary>
        private void InitPalettePop()
        {
            // Handlers are attached before the state is copied, so setting OpacitySlider.Value
            // below already runs OpacitySlider_ValueChanged and fills TxtPercent, while its guard
            // keeps _opacity unchanged.
            if (_palettePop == null)
            {
                _palettePop = new ColorOpacityThicknessPopup();
                _palettePop.PlacementTarget = this.MainBorder;
                _palettePop.OpacitySlider.ValueChanged += OpacitySlider_ValueChanged;
                _palettePop.ColorBorderMouseUp += this.PalettePop_ColorBorderMouseUp;
                _palettePop.LineBorderMouseUp += this.LineBorder_MouseUp;

                // 颜色显示控件初始化
                if (!string.IsNullOrEmpty(_brushKey))
                {
                    SelectColorBorder(_brushKey);
                    _palettePop.BorderInBackgroud = Theme.Brushes[_brushKey];
                }

                if (!double.IsNaN(_opacity))
                {
                    // 透明度控件初始化
                    _palettePop.BoderIn.Opacity = _opacity;
                    _palettePop.OpacitySlider.Value = Math.Ceiling(Math.Round(_opacity * 100, 6));
                }
                if (_lineThickness > 0)
                {
                    SelectLineThickness(_lineThickness);
                    _palettePop.LineIn.Height = _lineThickness;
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
        /// Looks every brush up again in Theme.Brushes so the control shows what the theme now
        /// holds; nothing happens while the control is disabled.
        /// </summary>
        public void RefreshUI()
        {
            if (this.IsEnabled)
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
                    SelectLineThickness(_lineThickness);
                    SelectColorBorder(this.BrushKey);
                }
            }
        }
    }
}
