/*
 * Button that shows the current brush and line thickness and, on click, opens a lazily created
 * ColorAndThicknessPopup for choosing them. Choices in the popup come back through its events into
 * the BrushKey and LineThickness setters. Those setters notify the owner, update the button's
 * swatch and line, and push the selection back into the popup if it exists. InitPalettePop copies
 * the current state into a new popup, and RefreshUI reapplies theme brushes to both while enabled.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace Weldalio.CompositeControl
{
    public partial class ColorAndThicknessButton : UserControl
    {
        /// <summary>
        /// Raised from the setters before the backing field changes, so a handler that reads
        /// BrushKey or LineThickness still sees the old value.
        /// </summary>
        public Action<ColorAndThicknessButton, string> BrushKeyChangedEvent = null;
        public Action<ColorAndThicknessButton, int> LineThicknessChangedEvent = null;

        private ColorAndThicknessPopup _palettePop = null;
        private string _brushKey = null;
        public string BrushKey
        {
            get { return _brushKey; }
            set
            {
                // Assigning the current key does nothing: no callback and no restyle.
                if (_brushKey != value)
                {
                    if (null != BrushKeyChangedEvent) BrushKeyChangedEvent(this, value);

                    _brushKey = value;

                    this.BorderOut.Background = Theme.Brushes[this._brushKey];
                    this.LineOut.Background = Theme.Brushes[this._brushKey];

                    // Until the first click there is no popup to sync; InitPalettePop copies the
                    // key when it creates one.
                    if (null != _palettePop)
                    {
                        SelectColorBorder(value);
                        _palettePop.BorderInBackgroud = Theme.Brushes[value];
                    }
                }
            }
        }

        private int _lineThickness = 1;
        public int LineThickness
        {
            get { return _lineThickness; }
            set
            {
                if (_lineThickness != value)
                {
                    if (null != LineThicknessChangedEvent) LineThicknessChangedEvent(this, value);

                    _lineThickness = value;
                    // The popup's LineIn previews the thickness as its height, matching LineOut on
                    // the button.
                    if (null != _palettePop)
                    {
                        _palettePop.LineIn.Height = value;
                        SelectLineThickness(value);
                    }

                    this.LineOut.Height = value;
                }
            }
        }

        public ColorAndThicknessButton()
        {
            InitializeComponent();
        }

        private void Border_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.MainBorder.BorderBrush = Theme.Brushes[BrushKeys.L4];
            this.MainBorder.Background = Theme.Brushes[BrushKeys.F3];
        }

        private void Border_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.MainBorder.BorderBrush = Theme.Brushes[BrushKeys.L2];
            this.MainBorder.Background = Theme.Brushes[BrushKeys.F1];
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetEnableStyle(this.IsEnabled);
        }

        /// <summary>
        /// Creates the popup on the first click, then toggles it on every click, so a second click
        /// closes it.
        /// </summary>
        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            InitPalettePop();
            _palettePop.ShowPopup(sender as Border);
        }

        private void LineBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked border's Tag carries its thickness; for example, a Tag of "3" sets
            // LineThickness to 3.
            this.LineThickness = Convert.ToInt32((sender as Border).Tag);
        }

        private void PalettePop_ColorBorderMouseUp(string brushKey)
        {
            this.BrushKey = brushKey;
        }

        private void LineBorder_MouseUp(int thickness)
        {
            this.LineThickness = thickness;
        }

        private void InitPalettePop()
        {
            if (null == _palettePop)
            {
                _palettePop = new ColorAndThicknessPopup();
                _palettePop.PlacementTarget = this.MainBorder;
                _palettePop.ColorBorderMouseUp += PalettePop_ColorBorderMouseUp;
                _palettePop.LineBorderMouseUp += LineBorder_MouseUp;

                // An unset key or a thickness of zero or less is not copied, so the popup keeps
                // its own defaults for it.
                if (!string.IsNullOrEmpty(_brushKey))
                {
                    SelectColorBorder(_brushKey);
                    _palettePop.BorderInBackgroud = Theme.Brushes[_brushKey];
                }

                if (_lineThickness > 0)
                {
                    SelectLineThickness(_lineThickness);
                    if (null != _palettePop) _palettePop.LineIn.Height = _lineThickness;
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

        private void SetEnableStyle(bool isEnable)
        {
            if (isEnable) BorderExtension.SetBackgroundKey(this.MainBorder, BrushKeys.F1);
            else BorderExtension.SetBackgroundKey(this.MainBorder, BrushKeys.F3);
        }

        /// <summary>
        /// Does nothing while disabled. Otherwise it restores the normal border colors and re-reads
        /// every brush for the current key from Theme, including the popup's inner border and line.
        /// </summary>
        public  void RefreshUI()
        {
            if (this.IsEnabled)
            {
                this.MainBorder.BorderBrush = Theme.Brushes[BrushKeys.L2];
                this.MainBorder.Background = Theme.Brushes[BrushKeys.F1];

                BorderOut.Background = Theme.Brushes[_brushKey];
                LineOut.Background = Theme.Brushes[_brushKey];

                if (null != _palettePop)
                {
                    _palettePop.BoderIn.Background = Theme.Brushes[_brushKey];
                    _palettePop.LineIn.Background = Theme.Brushes[_brushKey];

                    _palettePop.BorderInBackgroud = Theme.Brushes[_brushKey];
                    SelectLineThickness(_lineThickness);
                    SelectColorBorder(BrushKey);

                }
               
            }
           
        }

        /// <summary>
        /// Closes the popup only if it was ever created; it never creates one.
        /// </summary>
        public void HidePopup()
        {
            if ( null != _palettePop ) _palettePop.IsOpen = false;
        }
    }
}
