/*
 * Color-only form of the same button pattern. The first click creates a ColorOnlyPopup, and every
 * click toggles it. Picks in the popup come back through ColorBorderMouseUp into the BrushKey
 * setter. That setter notifies the owner, recolors the boderOut swatch and syncs the popup's
 * highlight and inner border. RefreshUI reapplies theme brushes while enabled, and HidePopup
 * closes the popup if one exists.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// ColorOnlyButton.xaml 的交互逻辑
    /// </summary>
    public partial class ColorOnlyButton : UserControl
    {
        /// <summary>
        /// Invoked with the new key before _brushKey is updated, so BrushKey still returns the old
        /// key inside the handler.
        /// </summary>
        public System.Action<ColorOnlyButton, string> BrushKeyChangedEvent = null;

        private ColorOnlyPopup _palettePop = null;
        private string _brushKey = null;
        public string BrushKey
        {
            get { return _brushKey; }
            set
            {
                // Equal keys are ignored, so picking the current color again raises no callback.
                if (_brushKey != value)
                {
                    if (null != BrushKeyChangedEvent) BrushKeyChangedEvent(this, value);

                    _brushKey = value;

                    this.boderOut.Background = Theme.Brushes[this._brushKey];

                    // Until the first click creates the popup, only the button swatch changes.
                    if (null != _palettePop)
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

        private void Border_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.border.BorderBrush = Theme.Brushes[BrushKeys.L4];
            this.border.Background = Theme.Brushes[BrushKeys.F3];
        }

        private void Border_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.border.BorderBrush = Theme.Brushes[BrushKeys.L2];
            this.border.Background = Theme.Brushes[BrushKeys.F1];
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetEnableStyle(this.IsEnabled);
        }

        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            InitPalettePop();
            _palettePop.ShowPopup(sender as Border);
        }

        private void PalettePop_ColorBorderMouseUp(string brushKey)
        {
            this.BrushKey = brushKey;
        }

        private void InitPalettePop()
        {
            if (null == _palettePop)
            {
                _palettePop = new ColorOnlyPopup();
                _palettePop.PlacementTarget = this.border;
                _palettePop.ColorBorderMouseUp += PalettePop_ColorBorderMouseUp;

                // A key set before the first click is copied into the new popup here. An empty key
                // leaves the popup's default highlight.
                if (!string.IsNullOrEmpty(_brushKey))
                {
                    SelectColorBorder(_brushKey);
                    _palettePop.BorderInBackgroud = Theme.Brushes[_brushKey];
                }
            }
        }

        private void SelectColorBorder(string brushKey)
        {
            _palettePop.SetSelectedColorBorder(brushKey);
        }

        private void SetEnableStyle(bool isEnabled)
        {
            if (isEnabled) BorderExtension.SetBackgroundKey(this.border, BrushKeys.F1);
            else BorderExtension.SetBackgroundKey(this.border, BrushKeys.F3);
        }

        public void RefreshUI()
        {
            // While disabled nothing is refreshed, so the button keeps its old brushes until
            // RefreshUI runs again while it is enabled.
            if (this.IsEnabled)
            {
                this.border.BorderBrush = Theme.Brushes[BrushKeys.L2];
                this.border.Background = Theme.Brushes[BrushKeys.F1];

                boderOut.Background = Theme.Brushes[_brushKey];

                if (null != _palettePop)
                {
                    SelectColorBorder(_brushKey);
                    _palettePop.BorderInBackgroud = Theme.Brushes[_brushKey];
                }
            }
            
        }

        public void HidePopup()
        {
            if (null != _palettePop) _palettePop.IsOpen = false;
        }

    }
}
