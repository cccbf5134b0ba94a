/*
 * Shows a bell button whose look follows the alert state of one security. Setting Security while
 * BellType is Normal, or a matching WarnController trigger, asks WarnController.GetBellType for an
 * ImageType. BellImageType then maps that type to hidden, steady gold, plain or flashing, with a
 * DispatcherTimer driving the flashing. IsShowWarning reports visibility changes through
 * WarningShowChanged. Subscribing to WarnTriggered is opt-in through RegisterWarnTriggered and
 * then follows Loaded and Unloaded. Clicking opens a StockWarnWindow for the same security.
 */
using Weldalio.CompositeControl;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Weldalio.Sdk.StockWarn
{
    public class AnimatableBell : WeldalioIconButton
    {
        private const string BellGeometryKey = "DrawingGroup.AlertBell";
        private AlertType _bellType = AlertType.Normal;
        private bool _isShowWarning;
        private Security _security = Security.BadSecurity;
        private ImageType _type = ImageType.Gone;
        /// <summary>
        /// Runs only while the bell is in the Warning state; each tick toggles Opacity.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer();
        /// <summary>
        /// Set by RegisterWarnTriggered so that Loaded can subscribe again after Unloaded removed
        /// the handler.
        /// </summary>
        private bool _isWarnRegistered;
        public string FromPage { get; set; } = string.Empty;

        public AnimatableBell(ImageType defaultImageType = ImageType.Gone)
        {
            GeometryKey = BellGeometryKey;
            IconStretch = System.Windows.Media.Stretch.Uniform;
            // At 800 ms per tick, one full off-and-on flash cycle takes 1.6 s.
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 800);
            _timer.Tick += HandlerFlashTick;
            Loaded += (sender, e) =>
            {
                if (_isWarnRegistered) RegisterWarnTriggered();
            };
            Unloaded += (sender, e) => WarnController.Instance.WarnTriggered -= WarnTriggered;
            // Starts hidden; the bell only appears once BellImageType or BellType, or Security
            // while BellType is Normal, drives it into a visible state.
            Visibility = Visibility.Hidden;
            Click += (sender, e) =>
            {
                BratenorData.set_cur_module_path("stock_warn", 0, PageNames.GlobalPage);
                if (BratenorData.Is_Module_In_Current_Page("stock_warn", PageNames.FavouritesPage))
                {
                    WeldalioBratenor.Current.SendActionByModulePath(24837, "stock_warn", BratenorInputDevice.mouse, BratenorUserInput.click,
                        BratenorBurying.action, "预警标志", "股票预警");
                }
                WeldalioBratenor.Current.SendActionAnywhere(25080, PageNames.GlobalPage, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.action, "预警");
                // The window opens on this bell's security, with its first tab chosen by
                // WarnController.
                var module = new StockWarnWindow()
                {
                    Security = Security,
                    SelectedIndex = WarnController.Instance.GetInitShowTabType(null)
                };
                module.Show();
            };
            // Assigned to the field rather than through BellImageType, so the default type neither
            // changes visibility nor starts the timer here.
            _type = defaultImageType;
        }

        public event Action<bool> WarningShowChanged;

        public ImageType BellImageType
        {
            get => _type;
            set
            {
                _type = value;
                // Any value other than Warning, Normal or Disabled, including Gone, collapses the
                // bell.
                if (value == ImageType.Warning)
                    StartFlashing();
                else if (value == ImageType.Normal)
                    Enable();
                else if (value == ImageType.Disabled)
                    Disable();
                else
                    Clear();
            }
        }

        public AlertType BellType
        {
            get => _bellType;
            set
            {
                // A title bar bell becomes visible and plain at once. Afterwards the Security
                // setter leaves its image alone because BellType is not Normal, but WarnTriggered
                // can still change it.
                if (value.Equals(AlertType.TitleBar))
                {
                    Visibility = Visibility.Visible;
                    Disable();
                }
                _bellType = value;
            }
        }

        public FlashingEventHandler FlashingEvent { get; set; }

        public bool IsShowWarning
        {
            get => _isShowWarning;
            set
            {
                if (_isShowWarning == value) return;
                _isShowWarning = value;
                WarningShowChanged?.Invoke(value);
            }
        }

        public Security Security
        {
            get => _security;
            set
            {
                _security = value;
                // Passing through Gone first stops the timer and sets IsShowWarning false, so
                // listeners see a fresh true when the looked-up state is visible. FlashingEvent
                // receives true only for Warning.
                if (BellType.Equals(AlertType.Normal))
                {
                    BellImageType = ImageType.Gone;
                    BellImageType = WarnController.Instance.GetBellType(value);
                    FlashingEvent?.Invoke(this, BellImageType == ImageType.Warning);
                }
            }
        }

        /// <summary>
        /// Subscribes to a singleton event once; the handler is removed while the bell is unloaded
        /// and added again when it is loaded.
        /// </summary>
        public void RegisterWarnTriggered()
        {
            _isWarnRegistered = true;
            WarnController.Instance.WarnTriggered -= WarnTriggered;
            WarnController.Instance.WarnTriggered += WarnTriggered;
        }

        private void Clear()
        {
            _timer.Stop();
            Opacity = 1.0;
            Visibility = Visibility.Collapsed;
            IsShowWarning = false;
        }

        private void Disable()
        {
            _timer.Stop();
            // Dropping the local Foreground lets the styled foreground show, unlike Enable and
            // StartFlashing, which set the gold key.
            ClearValue(ForegroundProperty);
            Opacity = 1.0;
            Visibility = Visibility.Visible;
            IsShowWarning = true;
        }

        private void Enable()
        {
            _timer.Stop();
            ApplyEnableColor();
            Opacity = 1.0;
            Visibility = Visibility.Visible;
            IsShowWarning = true;
        }

        private void ApplyEnableColor()
        {
            this.SetForegroundKey(BrushKeys.Gold7);
        }

        /// <summary>
        /// Opacity alternates between 1 and 0 on each tick, for example 1, 0, 1, 0.
        /// </summary>
        private void HandlerFlashTick(object sender, EventArgs e) => Opacity = Opacity < 0.5 ? 1 : 0;

        private void StartFlashing()
        {
            _timer.Start();
            ApplyEnableColor();
            Opacity = 1.0;
            Visibility = Visibility.Visible;
            IsShowWarning = true;
        }

        private void WarnTriggered(AlertEventArgs e)
        {
            // Events for other securities, or events arriving while the bell has no valid
            // security, are ignored.
            if (Security.IsNullOrBad(_security) || !e.Security.Equals(_security)) return;
            var imageType = WarnController.Instance.GetBellType(e.Security);
            FlashingEvent?.Invoke(this, imageType == ImageType.Warning);
            // A Gone result still raises FlashingEvent with false, but it leaves the current image
            // in place instead of hiding the bell.
            if (imageType != ImageType.Gone) BellImageType = imageType;
        }
    }
}
