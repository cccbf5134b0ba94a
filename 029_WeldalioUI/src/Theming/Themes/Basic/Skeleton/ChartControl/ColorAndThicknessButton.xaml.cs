/*
 * A toolbar button that shows a line's colour and thickness and opens a palette popup to change
 * them. The popup is built lazily on the first click and then kept. InitPalettePop copies the
 * current key and thickness into it, and from then on the BrushKey and LineThickness setters keep
 * it in sync. Picks made in the popup come back through its events and go through those same
 * setters, so the swatch, the line preview, the popup highlight and listeners are all updated from
 * one place.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;

namespace Weldalio.UI.Theming.Themes.Basic.Skeleton.ChartControl
{
    /// <summary>
    /// ColorAndThicknessButton.xaml 的交互逻辑
    /// </summary>
    public partial class ColorAndThicknessButton : UserControl
    {
        /// <summary>
        /// These are public delegate fields, not events, so any caller can replace or invoke them.
        /// Both are raised before the new value is stored, so a handler reading the property sees
        /// the old value.
        /// </summary>
        public System.Action<ColorAndThicknessButton, string> BrushKeyChangedEvent;
        public System.Action<ColorAndThicknessButton, int> LineThicknessChangedEvent;

        private ColorAndThicknessPopup _palettePop;
        private string _brushKey;

        /// <summary>
        /// The key is used to index Theme.Brushes, so it must name a theme brush. Assigning the
        /// current key does nothing and raises no event.
        /// </summary>
        public string BrushKey
        {
            get
            {
                return _brushKey;
            }

            set
            {
                if (_brushKey != value)
                {
                    BrushKeyChangedEvent?.Invoke(this, value);
                    _brushKey = value;
                    BorderOut.Background = Theme.Brushes[_brushKey];
                    LineOut.Background = Theme.Brushes[_brushKey];
                    if (_palettePop != null)
                    {
                        SelectColorBorder(value);
                        _palettePop.BorderInBackgroud = Theme.Brushes[value];
                    }
                }
            }
        }

        /// <summary>
        /// Starts at 1. InitPalettePop only pushes it to the popup when it is above 0.
        /// </summary>
        private int _lineThickness = 1;
        public int LineThickness
        {
            get
            {
                return _lineThickness;
            }

            set
            {
                if (_lineThickness != value)
                {
                    LineThicknessChangedEvent?.Invoke(this, value);
                    _lineThickness = value;
                    if (_palettePop != null)
                    {
                        // Height is the thickness of the popup's line preview; SelectLineThickness
                        // then highlights the list entry whose Tag matches.
                        _palettePop.LineIn.Height = value;
                        SelectLineThickness(value);
                    }
                    LineOut.Height = value;
                }
            }
        }

        public ColorAndThicknessButton()
        {
            InitializeComponent();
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
            SetEnableStyle(this.IsEnabled);
        }

        /// <summary>
        /// ShowPopup flips IsOpen, so each click toggles the popup, and the first click also
        /// creates it.
        /// </summary>
        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            InitPalettePop();

            _palettePop.ShowPopup(sender as Border);
        }

        private void LineBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Thickness comes from the clicked Border's Tag converted to int; a Border without a
            // Tag gives 0.
            LineThickness = Convert.ToInt32((sender as System.Windows.Controls.Border).Tag);
        }

        private void PalettePop_ColorBorderMouseUp(string brushKey)
        {
            BrushKey = brushKey;
        }

        private void LineBorder_MouseUp(int thickness)
        {
            LineThickness = thickness;
        }

        /// <summary>
        /// Creates the popup and attaches its two events only on the first call, so repeated clicks
        /// add no duplicate handlers. It then copies over the key and thickness that were set while
        /// no popup existed.
        /// </summary>
        private void InitPalettePop()
        {
            if (_palettePop == null)
            {
                _palettePop = new ColorAndThicknessPopup();
                _palettePop.PlacementTarget = MainBorder;
                _palettePop.ColorBorderMouseUp += PalettePop_ColorBorderMouseUp;
                _palettePop.LineBorderMouseUp += LineBorder_MouseUp;
                if (!string.IsNullOrEmpty(_brushKey))
                {
                    this.SelectColorBorder(_brushKey);
                    _palettePop.BorderInBackgroud = Theme.Brushes[_brushKey];
                }
                if (_lineThickness > 0)
                {
                    this.SelectLineThickness(_lineThickness);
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
        /// Disabled shows the F3 background and enabled shows F1; the key is handed to
        /// BorderExtension rather than assigned as a brush.
        /// </summary>
        private void SetEnableStyle(bool isEnable)
        {
            if (isEnable)
            {
                UI.Controls.BorderExtension.SetBackgroundKey(MainBorder, BrushKeys.F1);
            }
            else
            {
                UI.Controls.BorderExtension.SetBackgroundKey(MainBorder, BrushKeys.F3);
            }
        }

        /// <summary>
        /// Re-reads every brush from Theme.Brushes, including the popup's when it exists. When the
        /// control is disabled it does nothing, leaving the look set by SetEnableStyle.
        /// </summary>
        public void RefreshUI()
        {
            if (this.IsEnabled)
            {
                MainBorder.BorderBrush = Theme.Brushes[BrushKeys.L2];
                MainBorder.Background = Theme.Brushes[BrushKeys.F1];
                BorderOut.Background = Theme.Brushes[_brushKey];
                LineOut.Background = Theme.Brushes[_brushKey];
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

        /// <summary>
        /// Does nothing if the popup has never been created.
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
