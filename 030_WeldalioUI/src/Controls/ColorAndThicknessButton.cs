/*
 * Implements a button for picking a theme colour and a line thickness; its face shows the current
 * colour and the thickness. The first click creates a ColorAndThicknessPopup and later clicks
 * toggle it. Choices made in the popup come back through its ColorBorderMouseUp and
 * LineBorderMouseUp events and go through the BrushKey and LineThickness setters. Those setters
 * raise the public callbacks, repaint BorderOut and LineOut, and copy the selection into the popup
 * once it exists. InitPalettePop copies _brushKey and _lineThickness into a newly made popup, so a
 * value set before the first click still shows as selected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    public partial class ColorAndThicknessButton : UserControl
    {
        /// <summary>
        /// Both callbacks run before the backing field changes, so a handler that reads BrushKey or
        /// LineThickness still sees the old value.
        /// </summary>
        public Action<ColorAndThicknessButton, string> BrushKeyChangedEvent;
        public Action<ColorAndThicknessButton, int> LineThicknessChangedEvent;

        #region Property
        /// <summary>
        /// An unchanged, null or empty key is ignored. Any other key is looked up in Theme.Brushes
        /// at once, so it must name an existing entry.
        /// </summary>
        public string BrushKey
        {
            get
            {
                return this._brushKey;
            }
            set
            {
                if (this._brushKey != value && !String.IsNullOrEmpty(value))
                {
                    BrushKeyChangedEvent?.Invoke(this, value);
                    this._brushKey = value;
                    this.BorderOut.Background = Theme.Brushes[_brushKey];
                    this.LineOut.Background = Theme.Brushes[_brushKey];
                    if (this._palettePop != null)
                    {
                        SelectColorBorder(value);
                        this._palettePop.BorderInBackgroud = Theme.Brushes[value];
                    }
                }
            }
        }

        /// <summary>
        /// There is no range check. The value becomes the Height of LineOut and of the popup's
        /// LineIn, so 3 draws a bar 3 units tall.
        /// </summary>
        public int LineThickness
        {
            get
            {
                return this._lineThickness;
            }
            set
            {
                if (this._lineThickness != value)
                {
                    LineThicknessChangedEvent?.Invoke(this, value);
                    this._lineThickness = value;
                    if (this._palettePop != null)
                    {
                        this._palettePop.LineIn.Height = value;
                        SelectLineThickness(value);
                    }
                    this.LineOut.Height = value;
                }
            }
        }
        /// <summary>
        /// Starts at 1, which is greater than 0, so InitPalettePop shows it as selected in a new
        /// popup even if the setter was never called.
        /// </summary>
        int _lineThickness = 1;
        #endregion

        /// <summary>
        /// Stays null until the first click on the button, so every use of it is guarded.
        /// </summary>
        ColorAndThicknessPopup _palettePop;
        /// <summary>
        /// Stays null until a non-empty key is set; RefreshUI uses it directly as a lookup key.
        /// </summary>
        string _brushKey = null;

        public ColorAndThicknessButton()
        {
            InitializeComponent();
        }

        #region Event

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBorder.BorderBrush = Theme.Brushes["Brush.L4"];
            MainBorder.Background = Theme.Brushes["Brush.F3"];
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            MainBorder.BorderBrush = Theme.Brushes["Brush.L2"];
            MainBorder.Background = Theme.Brushes["Brush.F1"];
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetEnableStyle(this.IsEnabled);
        }

        /// <summary>
        /// The popup is created only on the first click. ShowPopup flips IsOpen, so a second click
        /// closes the popup.
        /// </summary>
        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            InitPalettePop();
            Border b = sender as Border;
            if (b != null)
            {
                _palettePop?.ShowPopup(b);
            }
        }

        /// <summary>
        /// Tag is converted with Convert.ToInt32, so a border without a Tag gives a thickness of 0.
        /// </summary>
        private void LineBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Border b = sender as Border;
            if (b != null)
            {
                LineThickness = Convert.ToInt32(b.Tag);
            }
        }

        /// <summary>
        /// The choice goes through the setter so that the callback fires, the face repaints and
        /// re-picking the same colour does nothing.
        /// </summary>
        private void PalettePop_ColorBorderMouseUp(string brushKey)
        {
            this.BrushKey = brushKey;
        }

        private void LineBorder_MouseUp(int thickness)
        {
            this.LineThickness = thickness;
        }
        #endregion

        #region Private
        /// <summary>
        /// The null check makes the setup run once: the event handlers are attached a single time,
        /// and the current selection is copied in only at creation.
        /// </summary>
        void InitPalettePop()
        {
            if (_palettePop == null)
            {
                _palettePop = new ColorAndThicknessPopup();
                _palettePop.PlacementTarget = MainBorder;
                _palettePop.ColorBorderMouseUp += PalettePop_ColorBorderMouseUp;
                _palettePop.LineBorderMouseUp += LineBorder_MouseUp;
                if (!string.IsNullOrEmpty(_brushKey))
                {
                    SelectColorBorder(_brushKey);
                    _palettePop.BorderInBackgroud = Theme.Brushes[_brushKey];
                }
                // A thickness of 0 or less is not marked in a new popup.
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
        void SelectColorBorder(string brushKey)
        {
            if (_palettePop != null)
            {
                _palettePop.SetSelectedColorBorder(brushKey);
            }
        }
        void SelectLineThickness(int thickness)
        {
            if (_palettePop != null)
            {
                _palettePop.SelectLineThickness(thickness);
            }
        }

        /// <summary>
        /// The disabled look sets the background by key, while the hover handlers assign brushes
        /// directly.
        /// </summary>
        void SetEnableStyle(bool isEnable)
        {
            if (isEnable)
            {
                BorderExtension.SetBackgroundKey(this.MainBorder, "Brush.F1");
            }
            else
            {

                BorderExtension.SetBackgroundKey(this.MainBorder, "Brush.F3");
            }
        }

        #endregion

        /// <summary>
        /// Reads every brush again from Theme.Brushes and marks the selection again in the popup. A
        /// disabled control is left unchanged.
        /// </summary>
        public void RefreshUI()
        {
            if (this.IsEnabled)
            {
                MainBorder.BorderBrush = Theme.Brushes["Brush.L2"];
                MainBorder.Background = Theme.Brushes["Brush.F1"];
                this.BorderOut.Background = Theme.Brushes[_brushKey];
                this.LineOut.Background = Theme.Brushes[_brushKey];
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

        public void HidePopup()
        {
            if (_palettePop != null)
            {
                _palettePop.IsOpen = false;
            }
        }
    }
}
