/*
 * Shows a bell for one security, redrawn from the shared StockWarnModule.Bell state. Refresh asks
 * Bell for the security's state, maps it to a visual through BellVisual, picks the enabled or
 * disabled drawing and raises StateChanged; it runs on Security changes, on Bell.Changed and when
 * loaded. Flashing follows the module-wide FlashTick and FlashOn, so all flashing bells blink in
 * step.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.Sdk.StockWarn.Core.Model;
using Weldalio.Sdk.StockWarn.UI.Presentation;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;

namespace Weldalio.Sdk.StockWarn.UI.Views
{
    /// <summary>
    /// 行情软件里放的铃铛小控件。
    ///  · 它只指向绑定的 Security;
    ///  · 状态由 <see cref="BellVisual"/> 给出。
    /// </summary>
    public class WarnBell : TransparentButton
    {
        /// <summary>
        /// Defaults to Security.BadSecurity; any change re-runs Refresh for the new security.
        /// </summary>
        public static readonly DependencyProperty SecurityProperty =
            DependencyProperty.Register(nameof(Security), typeof(Security), typeof(WarnBell),
                new PropertyMetadata(Security.BadSecurity,
                    (d, _) => ((WarnBell)d).Refresh()));

        public Security Security
        {
            get => (Security)GetValue(SecurityProperty);
            set => SetValue(SecurityProperty, value);
        }

        /// <summary>主题 Drawings 中的图标键名。</summary>
        private const string DisableKey = "DrawingGroup.AlertDisAble";
        private const string EnableKey = "DrawingGroup.AlertAble";

        /// <summary>Default=无预警时显示停用图标;其余模式无预警时隐藏。</summary>
        public BellMode Mode { get; set; }
        public bool OpenWindowOnClick { get; set; }

        private readonly Image _icon;
        private bool _flashing;

        /// <summary>铃铛状态刷新后触发。</summary>
        public event EventHandler<BellStateChangedEventArgs>? StateChanged;

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Subscribing on load and removing on unload keeps module-wide events from reaching a
            // bell that is no longer in the visual tree.
            StockWarnModule.Bell.Changed += OnBellChanged;
            StockWarnModule.Bell.FlashTick += OnFlashTick;
            Refresh();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            StockWarnModule.Bell.Changed -= OnBellChanged;
            StockWarnModule.Bell.FlashTick -= OnFlashTick;
        }

        private void OnFlashTick(object? sender, EventArgs e)
        {
            // Hidden rather than Collapsed, so blinking does not change the layout around the
            // bell.
            if (_flashing) _icon.Visibility = StockWarnModule.Bell.FlashOn ? Visibility.Visible : Visibility.Hidden;
        }

        private void OnBellChanged(object? sender, BellStateChangedEventArgs e) => Refresh();

        private void Refresh()
        {
            var state = StockWarnModule.Bell.GetState(Security);
            var visual = BellVisual.From(state);
            // This branch overrides BellVisual's hidden result only for Default mode and still
            // raises StateChanged before returning.
            if (!visual.Visible && Mode == BellMode.Default)
            {
                // 默认模式下无预警时常亮显示停用图标(不闪烁)。
                Visibility = Visibility.Visible;
                _icon.Visibility = Visibility.Visible;
                _icon.Source = (System.Windows.Media.ImageSource)Weldalio.UI.Theme.Drawings[DisableKey];
                _flashing = false;
                StateChanged?.Invoke(this, new BellStateChangedEventArgs(state));
                return;
            }
            Visibility = visual.Visible ? Visibility.Visible : Visibility.Collapsed;
            if (!visual.Visible) { _flashing = false; StateChanged?.Invoke(this, new BellStateChangedEventArgs(state)); return; }
            _icon.Visibility = Visibility.Visible;
            _icon.Source = (System.Windows.Media.ImageSource)Weldalio.UI.Theme.Drawings[
                visual.Glyph == BellGlyph.Disabled ? DisableKey : EnableKey];
            _flashing = visual.Flashing;
            // A bell that starts flashing during the off phase is hidden at once, so it joins the
            // shared blink in step instead of waiting a tick.
            if (_flashing && !StockWarnModule.Bell.FlashOn) _icon.Visibility = Visibility.Hidden;
            StateChanged?.Invoke(this, new BellStateChangedEventArgs(state));
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            if (!OpenWindowOnClick) return;
            // The initial tab is chosen by the warn service with a null argument, and the bell's
            // own security is passed to the window.
            var tab = StockWarnModule.Warn.ResolveInitialTab(null);
            StockWarnModule.ShowWindow(new WarnWindowRequest { Security = Security, Tab = tab });
        }
    }
}
