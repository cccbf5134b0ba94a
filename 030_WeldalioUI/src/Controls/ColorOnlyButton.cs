/*
 * Implements a colour-only picker button that shows the chosen theme colour on boderOut and opens
 * a ColorOnlyPopup when clicked. The popup is created on the first click and toggled by later
 * ones, and its ColorBorderMouseUp event is routed back into the BrushKey setter. That setter
 * raises BrushKeyChangedEvent, sets the face by brush key and copies the choice into the popup
 * once it exists. NotFillLayoutVisibility is copied into the popup only when the popup is created.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.UI.Controls
{
    public partial class ColorOnlyButton : UserControl
    {
        /// <summary>
        /// Invoked before _brushKey changes, so a handler that reads BrushKey still sees the
        /// previous key.
        /// </summary>
        public Action<ColorOnlyButton, string> BrushKeyChangedEvent;

        #region Property

        /// <summary>
        /// Defaults to Collapsed. Changes made after the first click do not reach the popup.
        /// </summary>
        public static readonly DependencyProperty NotFillLayoutVisibilityProperty =
            DependencyProperty.Register("NotFillLayoutVisibility", typeof(Visibility), typeof(ColorOnlyButton), new PropertyMetadata(System.Windows.Visibility.Collapsed));

        public Visibility NotFillLayoutVisibility
        {
            get { return (Visibility)GetValue(NotFillLayoutVisibilityProperty); }
            set { SetValue(NotFillLayoutVisibilityProperty, value); }
        }

        /// <summary>
        /// An unchanged, null or empty key is ignored. Unlike the brush lookups in RefreshUI, the
        /// face is set through BorderExtension by key, and the popup gets the key string, not a
        /// brush.
        /// </summary>
        public string BrushKey
        {
            get
            {
                return this._brushKey;
            }
            set
            {
                if (_brushKey != value && !String.IsNullOrEmpty(value))
                {
                    BrushKeyChangedEvent?.Invoke(this, value);
                    this._brushKey = value;
                    BorderExtension.SetBackgroundKey(this.boderOut, _brushKey);
                    if (_palettePop != null)
                    {
                        SelectColorBorder(value);
                        this._palettePop.BorderInBackgroud = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gives callers read-only access to the border that shows the chosen colour.
        /// </summary>
        public Border BoderOut
        {
            get
            {
                return boderOut;
            }

        }

        #endregion

        ColorOnlyPopup _palettePop;
        string _brushKey = null;

        public ColorOnlyButton()
        {
            InitializeComponent();
        }

        #region Event

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            BorderExtension.SetBorderBrushKey(this.border, "Brush.L4");
            BorderExtension.SetBackgroundKey(this.border, "Brush.F4");
        }

        /// <summary>
        /// Leaving restores a transparent background, not the Brush.F1 that SetEnableStyle and
        /// RefreshUI use.
        /// </summary>
        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            BorderExtension.SetBorderBrushKey(this.border, "Brush.L2");
            BorderExtension.SetBackgroundKey(this.border, "Brush.Transparent");
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetEnableStyle(this.IsEnabled);
        }
        #endregion

        /// <summary>
        /// The popup is created only on the first click; each click after that toggles it.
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
        /// The choice goes through the setter so that the callback fires and picking the current
        /// colour again does nothing.
        /// </summary>
        private void PalettePop_ColorBorderMouseUp(string brushKey)
        {
            this.BrushKey = brushKey;
        }

        #region Private
        /// <summary>
        /// Runs its setup only once, so the handler is attached a single time and the stored key is
        /// copied into the popup only at creation.
        /// </summary>
        void InitPalettePop()
        {
            if (_palettePop == null)
            {
                _palettePop = new ColorOnlyPopup();
                _palettePop.PlacementTarget = border;
                _palettePop.ColorBorderMouseUp += PalettePop_ColorBorderMouseUp;
                _palettePop.NotFillLayoutVisibility = NotFillLayoutVisibility;
                if (!string.IsNullOrEmpty(_brushKey))
                {
                    SelectColorBorder(_brushKey);
                    _palettePop.BorderInBackgroud = _brushKey;
                }
            }
        }

        /// <summary>
        /// Skips null or empty keys, and does nothing while the popup does not exist yet.
        /// </summary>
        void SelectColorBorder(string brushKey)
        {
            if (!string.IsNullOrEmpty(brushKey))
            {
                _palettePop?.SetSelectedColorBorder(brushKey);
            }
        }

        void SetEnableStyle(bool isEnabled)
        {
            if (isEnabled)
            {
                BorderExtension.SetBackgroundKey(this.border, "Brush.F1");
            }
            else
            {

                BorderExtension.SetBackgroundKey(this.border, "Brush.F3");
            }
        }

        #endregion

        /// <summary>
        /// Reads the face brush from Theme.Brushes by _brushKey and copies the selection into the
        /// popup again. A disabled control is left unchanged.
        /// </summary>
        public void RefreshUI()
        {
            if (this.IsEnabled)
            {
                border.BorderBrush = Theme.Brushes["Brush.L2"];
                border.Background = Theme.Brushes["Brush.F1"];
                this.boderOut.Background = Theme.Brushes[_brushKey];
                if (_palettePop != null)
                {
                    SelectColorBorder(_brushKey);
                    _palettePop.BorderInBackgroud = _brushKey;
                }
            }
        }

        /// <summary>
        /// Only closes the popup; it stays created for later clicks.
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
