/*
 * A toolbar button that shows one colour and opens a palette popup to pick another. The popup is
 * created on the first click and then kept. BrushKey is the single path through which a pick
 * updates the swatch, the popup's highlight and preview, and listeners.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.UI.Theming.Themes.Basic.Skeleton.ChartControl
{
    /// <summary>
    /// ColorOnlyButton.xaml 的交互逻辑
    /// </summary>
    public partial class ColorOnlyButton : UserControl
    {
        /// <summary>
        /// A public delegate field rather than an event, so any caller can replace it. It is raised
        /// before _brushKey is stored, so handlers see the old BrushKey.
        /// </summary>
        public System.Action<ColorOnlyButton, string> BrushKeyChangedEvent;

        private ColorOnlyPopup _palettePop;
        private string _brushKey;
        /// <summary>
        /// Keys are looked up in Theme.Brushes, and assigning the current key is ignored. The popup
        /// is only updated once it exists; InitPalettePop catches up on any key set before that.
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
                    boderOut.Background = Theme.Brushes[_brushKey];
                    if (_palettePop != null)
                    {
                        SelectColorBorder(value);
                        _palettePop.BorderInBackgroud = Theme.Brushes[value];
                    }
                }
            }
        }

        public ColorOnlyButton()
        {
            InitializeComponent();
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            border.BorderBrush = Theme.Brushes[BrushKeys.L4];
            border.Background = Theme.Brushes[BrushKeys.F3];
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            border.BorderBrush = Theme.Brushes[BrushKeys.L2];
            border.Background = Theme.Brushes[BrushKeys.F1];
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetEnableStyle(this.IsEnabled);
        }

        /// <summary>
        /// ShowPopup flips IsOpen, so a second click on the button closes the popup.
        /// </summary>
        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            InitPalettePop();

            this._palettePop.ShowPopup(sender as Border);
        }

        private void PalettePop_ColorBorderMouseUp(string brushKey)
        {
            // The BrushKey setter raises BrushKeyChangedEvent when the key changes. Picking the
            // same colour notifies listeners once, from the next line.
            if (BrushKey == brushKey)
                BrushKeyChangedEvent?.Invoke(this, brushKey);
            BrushKey = brushKey;
        }

        /// <summary>
        /// Builds the popup and wires its event only once. A null or empty key leaves the popup
        /// with its default Red6 preview.
        /// </summary>
        private void InitPalettePop()
        {
            if (_palettePop == null)
            {
                _palettePop = new ColorOnlyPopup();
                _palettePop.PlacementTarget = border;
                _palettePop.ColorBorderMouseUp += PalettePop_ColorBorderMouseUp;
                if (!string.IsNullOrEmpty(_brushKey))
                {
                    this.SelectColorBorder(_brushKey);
                    _palettePop.BorderInBackgroud = Theme.Brushes[_brushKey];
                }
            }
        }

        private void SelectColorBorder(string brushKey)
        {
            _palettePop.SetSelectedColorBorder(brushKey);
        }

        /// <summary>
        /// Hands the F1 or F3 key to BorderExtension rather than assigning a brush directly.
        /// </summary>
        private void SetEnableStyle(bool isEnabled)
        {
            if (isEnabled)
            {
                UI.Controls.BorderExtension.SetBackgroundKey(border, BrushKeys.F1);
            }
            else
            {
                UI.Controls.BorderExtension.SetBackgroundKey(border, BrushKeys.F3);
            }
        }

        /// <summary>
        /// Re-reads the brushes from Theme.Brushes. It is skipped while the control is disabled,
        /// keeping the look set by SetEnableStyle.
        /// </summary>
        public void RefreshUI()
        {
            if (this.IsEnabled)
            {
                border.BorderBrush = Theme.Brushes[BrushKeys.L2];
                border.Background = Theme.Brushes[BrushKeys.F1];
                boderOut.Background = Theme.Brushes[_brushKey];
                if (_palettePop != null)
                {
                    this.SelectColorBorder(this.BrushKey);
                    this._palettePop.BorderInBackgroud = Theme.Brushes[_brushKey];
                }
            }
        }

        /// <summary>
        /// Does nothing if the popup was never created.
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
