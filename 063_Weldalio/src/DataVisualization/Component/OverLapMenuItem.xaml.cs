/*
 * Builds a chart context-menu entry whose submenu opens a picker dialog for custom overlay
 * securities, toggles automatic overlays (market index, industry index, and H-share, A-share or
 * conversion counterparts) and clears all overlays. OnNotifyContextMenuOpening must run first. It
 * stores the security and the trend flag that every handler reads. Each time the submenu opens,
 * the overlap manager is asked for counterpart securities, and the entries' visibility and check
 * marks are set from those counterparts and the saved automatic configuration. A toggle records
 * the change through UpdateXmlDocument and then raises NotifyHostEvent with the securities the
 * host should add or remove.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System.Collections.Generic;
using Weldalio.Core;
using System.Linq;
using static Weldalio.Sdk.WeldalioBratenor;
using Weldalio.Core.Protocols;
using System;
using Weldalio.DataModel.Business;

namespace Weldalio.DataVisualization.Component
{
    public class OverLapMenuItem : MenuItem, IMenuItem, IChartFunction, IOverlapFunction
    {
        /// <summary>
        /// True when the period passed at menu opening equals Periods.trend. It selects which saved
        /// overlap configuration is read and written, and it goes into every event argument.
        /// </summary>
        private bool _isTrend;
        /// <summary>
        /// Holds the most recent quantity-limit warning tip; it is only assigned, each time a limit
        /// warning is shown.
        /// </summary>
        private MildTip? _mildTip;

        /// <summary>
        /// The setter both stores the key and applies it through set_header_text, so the
        /// constructor assigning the field's own default back through this property is what puts
        /// the initial header on the item.
        /// </summary>
        public string HeaderTextKey
        {
            get
            {
                return _HeaderTextKey;
            }
            set
            {
                _HeaderTextKey = value;
                this.set_header_text(value);
            }
        }

        public IOuterDataProvider? DataProvider { get; set; }

        /// <summary>
        /// Hides the whole entry for second-based periods. If the picker control already exists, it
        /// receives the new security and trend flag at once; otherwise GetControlSingleton later
        /// builds it with the stored security.
        /// </summary>
        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            _security = security;
            Visibility = period.IsSecond ? Visibility.Collapsed : Visibility.Visible;
            _isTrend = period == Periods.trend;

            if (_varityOverlappingControl != null)
            {
                _varityOverlappingControl.CurSecurity = security;
                _varityOverlappingControl.IsTrend = _isTrend;
            }
        }

        /// <summary>
        /// The five submenu entries are created once per instance and reused on every opening; the
        /// order of the Items.Add calls in the constructor is their display order.
        /// </summary>
        private readonly MenuItem _customOverlapSecurityMenuItem = new MenuItem();
        private readonly MenuItem _marketIndexMenuItem = new MenuItem();
        private readonly MenuItem _industrytIndexMenuItem = new MenuItem();
        private readonly MenuItem _bHStockConvertibleBondMenuItem = new MenuItem();
        private readonly MenuItem _clearOverlapSecurityMenuItem = new MenuItem();
        /// <summary>
        /// Starts as Security.BadSecurity, so the add and picker handlers return early until a
        /// context menu has been opened with a valid security; the clear handler does not test it.
        /// </summary>
        private Security _security { get; set; } = Security.BadSecurity;
        private string _HeaderTextKey = "Charting.OverlaySecurity";
        public List<EventType> NeededEvents { get; set; } = new List<EventType>();
        public ComponentType componentType { get; } = ComponentType.OverLapMenuItem;
        public OverLapMenuItem()
        {
            IsNeedReverseNotify = true;
            HeaderTextKey = _HeaderTextKey;
            this.SetResourceReference(StyleProperty, typeof(MenuItem));

            _customOverlapSecurityMenuItem.set_header_text("Charting.CustomOverlapSecurity");
            _customOverlapSecurityMenuItem.Click += CustomOverlapSecurityMenuItem_Click;

            _marketIndexMenuItem.set_header_text("Charting.AutomaticOverlapMarketIndex");
            _marketIndexMenuItem.Click += MarketIndexMenuItem_Click;

            _industrytIndexMenuItem.set_header_text("Charting.AutomaticOverlapIndustrytIndex");
            _industrytIndexMenuItem.Click += IndustrytIndexMenuItem_Click;

            _bHStockConvertibleBondMenuItem.set_header_text("Charting.AutomaticOverlapBHStockConvertibleBond");
            _bHStockConvertibleBondMenuItem.Click += BHStockConvertibleBondMenuItem_Click;

            _clearOverlapSecurityMenuItem.set_header_text("Charting.ClearAllOverlapSecurity");
            _clearOverlapSecurityMenuItem.Click += ClearOverlapSecurityMenuItem_Click;

            Items.Add(_customOverlapSecurityMenuItem);
            Items.Add(_marketIndexMenuItem);
            Items.Add(_industrytIndexMenuItem);
            Items.Add(_bHStockConvertibleBondMenuItem);
            Items.Add(_clearOverlapSecurityMenuItem);

            // Subscribing here means visibility and check marks are recomputed on every submenu
            // opening rather than once.
            SubmenuOpened += OverLapMenuItem_SubmenuOpened;
        }

        /// <summary>
        /// CounterpartSecurities is read only after RequestCounterpartSecuritiesAsync completes, so
        /// the entries reflect the current security; until then they keep the states from the
        /// previous opening. Example: for an IsHSJStockA security whose counterparts hold one
        /// IndustryIndex entry and no H-share, A-share or conversion entry, the industry entry is
        /// shown and the bond entry collapsed.
        /// </summary>
        private async void OverLapMenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            await OverlapHandler!.RequestCounterpartSecuritiesAsync(_security);
            var isHSJStockA = OverlapHandler.IsHSJStockA(_security);
            // The market-index entry is hidden when the current security is itself a market index.
            _marketIndexMenuItem.Visibility = OverlapHandler.IsMaketIndex(_security) ? Visibility.Collapsed : Visibility.Visible;
            // Each check mark comes from whether the saved automatic configuration holds a
            // non-null time for that kind.
            var overlapInfo = OverlapHandler.ConvertToOverlapInfo(_isTrend, _security, false);
            _marketIndexMenuItem.IsChecked = overlapInfo.AutomaticConfig.MarketIndexTime != null;

            // Industry and bond entries are offered only for IsHSJStockA securities; in the other
            // branch they are collapsed and their check marks are left as they were.
            if (isHSJStockA)
            {
                _industrytIndexMenuItem.IsChecked = overlapInfo.AutomaticConfig.IndustryIndexTime != null;
                _bHStockConvertibleBondMenuItem.IsChecked = overlapInfo.AutomaticConfig.BHStockConvertibleBondTime != null;
                _industrytIndexMenuItem.Visibility = OverlapHandler.CounterpartSecurities.Any(s => s.Kind == OverlapKind.IndustryIndex)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                _bHStockConvertibleBondMenuItem.Visibility = OverlapHandler.CounterpartSecurities.Any(s => s.Kind == OverlapKind.HStock || s.Kind == OverlapKind.AStock || s.Kind == OverlapKind.Conversion)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
            else
            {
                _industrytIndexMenuItem.Visibility = Visibility.Collapsed;
                _bHStockConvertibleBondMenuItem.Visibility = Visibility.Collapsed;
            }
        }

        public ITrendOuterDataProvider? trendDataCollection { get; set; }
        public ICandleOuterDataProvider? candleDataCollection { get; set; }
        public ITickOuterDataProvider? tickDataCollection { get; set; }
        public IGetContainer? Containers { get; set; }
        public bool IsNeedReverseNotify { get; set; }
        /// <summary>
        /// Must be set by the host before the submenu opens or any entry is clicked, because every
        /// handler dereferences it.
        /// </summary>
        public IOverlapManager OverlapHandler { get; set; } = null!;
        /// <summary>
        /// Carries overlay add, cancel and clear requests to the host; every raise uses ?.Invoke,
        /// so without a subscriber a toggle only updates the saved configuration.
        /// </summary>
        public event ChartNotifyHostEventHandler? NotifyHostEvent;

        public void RemoveComponent()
        {
        }

        /// <summary>
        /// Returns a new empty list whatever the flag; this item asks for no quote fields.
        /// </summary>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void RegistComponent()
        {
        }

        /// <summary>
        /// Lazily creates the picker control with the current security and manager, then returns
        /// the same instance on later calls, so the picker keeps its state between dialogs. The
        /// lock object is static and therefore shared by all instances.
        /// </summary>
        private VarityOverlappingControl GetControlSingleton()
        {
            if (_varityOverlappingControl == null)
            {
                lock (SyncLock)
                {
                    _varityOverlappingControl ??= new VarityOverlappingControl(_security, OverlapHandler);
                }
            }

            return _varityOverlappingControl;
        }

        private VarityOverlappingControl? _varityOverlappingControl;
        private static readonly object SyncLock = new object();
        private WeldalioWindow? _currentOverlapWindow;

        /// <summary>
        /// The picker control's host event handler, security and trend flag are refreshed before
        /// every showing, so it acts on the chart's current state. After ShowDialogWithLayer
        /// returns, the window reference is cleared, so the next call builds a new window around
        /// the same control.
        /// </summary>
        public void SetWindow()
        {
            if (_currentOverlapWindow == null)
            {
                _varityOverlappingControl = GetControlSingleton();
                _currentOverlapWindow = CreateOverlapWindow(_varityOverlappingControl);
            }
            // Hands over the current NotifyHostEvent subscribers so the picker raises its overlay
            // requests to the same host as this menu.
            _varityOverlappingControl!.UpdatNotifyHostEvent(NotifyHostEvent);
            _varityOverlappingControl.CurSecurity = _security;
            _varityOverlappingControl.IsTrend = _isTrend;
            _currentOverlapWindow.ShowDialogWithLayer();
            _currentOverlapWindow = null;
        }

        /// <summary>The overlay picker's dialog window around the control (this menu's and 063's VarityOverlappingManage's).</summary>
        internal static WeldalioWindow CreateOverlapWindow(VarityOverlappingControl control)
        {
            // Auto-sizing is off and resizing is disabled, so the picker is always laid out in a
            // fixed 465 by 362 window centred on screen.
            var window = new WeldalioWindow(autoSizeToContent: false)
            {
                ResizeMode = ResizeMode.NoResize,
                Width = 465,
                Height = 362,
                ShowInTaskbar = true,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };
            window.HideMaxAndMinBtn();
            window.SetTitleContentByKey("Charting.OverlaySecurity");
            window.Content = control;
            return window;
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
        }

        /// <summary>
        /// Ignores a bad security, calls SendActionNew with code 25215, then opens the picker
        /// dialog.
        /// </summary>
        private void CustomOverlapSecurityMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (_security.IsNullOrBad())
                return;
            WeldalioBratenor.Current.SendActionNew(25215, NoneKey, LeftButtonDown, "个股", "图表", _isTrend ? "分时" : "K线", "右键菜单", "自定义叠加品种");

            SetWindow();
        }

        /// <summary>
        /// The limit is checked only when turning the overlay on, so unchecking works even when
        /// full. Example: with MaxCount 6 and six securities overlaid, clicking the unchecked entry
        /// shows the warning tip and returns with the check mark unchanged.
        /// </summary>
        private void MarketIndexMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (_security.IsNullOrBad())
                return;

            if (OverlapHandler.OverlappedSecurities.Count >= OverlapHandler.MaxCount && _marketIndexMenuItem.IsChecked == false)
            {
                _mildTip = Application.Current.MainWindow.ShowDefaultTip(
                    DirectionType.Right,
                    TipIconType.Warn,
                    "Charting.OverlaySecurityQuantityLimit"
                );

                return;
            }

            // A WPF MenuItem flips IsChecked on click only when IsCheckable is true, which is
            // never set here, so the toggle is done by hand and the new state decides add or
            // remove.
            _marketIndexMenuItem.IsChecked = !_marketIndexMenuItem.IsChecked;

            var isChecked = _marketIndexMenuItem.IsChecked;
            if (isChecked)
            {
                WeldalioBratenor.Current.SendActionNew(25215, NoneKey, LeftButtonDown, "个股", "图表", _isTrend ? "分时" : "K线", "右键菜单", "自动叠加对应大盘指数");
            }

            // A counterpart list without a market index entry yields no security, so the not-found
            // tip below is shown; the visibility check in the submenu handler does not cover this
            // kind.
            var marketIndex = OverlapHandler.CounterpartSecurities.FirstOrDefault(f => f.Kind == OverlapKind.MarketIndex);
            var marketSecurity = marketIndex?.Security;
            var marketSecurityName = marketIndex?.SecurityName;
            // The saved setting is updated before the not-found check, so it changes even when no
            // usable market index counterpart exists and no event is raised.
            OverlapHandler.UpdateXmlDocument(_isTrend, _security, isChecked ? OverlapOperation.AddAutomaticMarketIndex : OverlapOperation.RemoveAutomaticMarketIndex);
            if (marketSecurity.IsNullOrBad())
            {
                Weldalio.Sdk.TippBox.Show(string.Empty,
                    Languages.GetCurrentLanguageText("未找到对应大盘指数"),
                    Application.Current.MainWindow,
                    System.Windows.Controls.Primitives.PlacementMode.Center,
                    1);
                return;
            }

            // When adding, a security that is already overlaid raises nothing, which avoids a
            // duplicate overlay; removal always raises the cancel event.
            if (isChecked && OverlapHandler.OverlappedSecurities.Any(o => o.Security == marketSecurity))
            {
                return;
            }

            // TryGetValue leaves colorKey at its default when the security has no colour assigned
            // yet.
            OverlapHandler.OverlapColorDic.TryGetValue(marketSecurity, out var colorKey);
            NotifyHostEvent?.Invoke(isChecked ? EventType.VarityOverlapping : EventType.CancelVarityOverlapping, this,
                new VarityOverlappingEventArgs(_isTrend,
                    new List<Security>() { marketSecurity },
                    new Dictionary<Security, OverlapDetail>() { { marketSecurity, new OverlapDetail() { TitleMsg = new List<string>() { marketSecurityName }, BrushKey = colorKey } } }));
        }

        /// <summary>
        /// Follows the market-index flow (limit check when turning on, manual toggle, save,
        /// not-found tip, duplicate skip, single-security event) for the IndustryIndex counterpart.
        /// </summary>
        private void IndustrytIndexMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (_security.IsNullOrBad())
                return;

            if (OverlapHandler.OverlappedSecurities.Count >= OverlapHandler.MaxCount && _industrytIndexMenuItem.IsChecked == false)
            {
                _mildTip = Application.Current.MainWindow.ShowDefaultTip(
                    DirectionType.Right,
                    TipIconType.Warn,
                    "Charting.OverlaySecurityQuantityLimit"
                );

                return;
            }

            _industrytIndexMenuItem.IsChecked = !_industrytIndexMenuItem.IsChecked;

            var isChecked = _industrytIndexMenuItem.IsChecked;
            if (isChecked)
            {
                WeldalioBratenor.Current.SendActionNew(25215, NoneKey, LeftButtonDown, "个股", "图表", _isTrend ? "分时" : "K线", "右键菜单", "自动叠加对应行业指数");
            }

            // Takes the IndustryIndex counterpart; the submenu handler shows this entry only when
            // such a counterpart exists.
            var industryIndex = OverlapHandler.CounterpartSecurities.First(f => f.Kind == OverlapKind.IndustryIndex);
            var industryIndexSecurity = industryIndex.Security;
            var industryIndexSecurityName = industryIndex.SecurityName;
            OverlapHandler.UpdateXmlDocument(_isTrend, _security, isChecked ? OverlapOperation.AddAutomaticIndustryIndex : OverlapOperation.RemoveAutomaticIndustryIndex);
            if (industryIndexSecurity.IsNullOrBad())
            {
                Weldalio.Sdk.TippBox.Show(string.Empty,
                    Languages.GetCurrentLanguageText("未找到对应行业指数"),
                    Application.Current.MainWindow,
                    System.Windows.Controls.Primitives.PlacementMode.Center,
                    1);
                return;
            }

            if (isChecked && OverlapHandler.OverlappedSecurities.Any(o => o.Security == industryIndexSecurity))
            {
                return;
            }

            OverlapHandler.OverlapColorDic.TryGetValue(industryIndexSecurity, out var colorKey);
            NotifyHostEvent?.Invoke(isChecked ? EventType.VarityOverlapping : EventType.CancelVarityOverlapping, this,
                new VarityOverlappingEventArgs(_isTrend,
                    new List<Security>() { industryIndexSecurity },
                    new Dictionary<Security, OverlapDetail>() { { industryIndexSecurity, new OverlapDetail() { TitleMsg = new List<string>() { industryIndexSecurityName }, BrushKey = colorKey } } }));
        }

        /// <summary>
        /// Unlike the two index handlers, this saves the change first and then raises one event per
        /// counterpart, collected in H-share, A-share and conversion order. It shows no not-found
        /// tip when none exist.
        /// </summary>
        private void BHStockConvertibleBondMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (_security.IsNullOrBad())
                return;

            if (OverlapHandler.OverlappedSecurities.Count >= OverlapHandler.MaxCount && _bHStockConvertibleBondMenuItem.IsChecked == false)
            {
                _mildTip = Application.Current.MainWindow.ShowDefaultTip(
                    DirectionType.Right,
                    TipIconType.Warn,
                    "Charting.OverlaySecurityQuantityLimit"
                );

                return;
            }

            _bHStockConvertibleBondMenuItem.IsChecked = !_bHStockConvertibleBondMenuItem.IsChecked;

            var isChecked = _bHStockConvertibleBondMenuItem.IsChecked;
            if (isChecked)
            {
                WeldalioBratenor.Current.SendActionNew(25215, NoneKey, LeftButtonDown, "个股", "图表", _isTrend ? "分时" : "K线", "右键菜单", "自动叠加对应BH/可转债");
            }

            OverlapHandler.UpdateXmlDocument(_isTrend, _security, isChecked ? OverlapOperation.AddAutomaticBHStockConvertibleBond : OverlapOperation.RemoveAutomaticBHStockConvertibleBond);

            List<OverlapSecuritiy> counterpartSecurities = new List<OverlapSecuritiy>();
            counterpartSecurities.AddRange(OverlapHandler.CounterpartSecurities.FindAll(s => s.Kind == OverlapKind.HStock));
            counterpartSecurities.AddRange(OverlapHandler.CounterpartSecurities.FindAll(s => s.Kind == OverlapKind.AStock));
            counterpartSecurities.AddRange(OverlapHandler.CounterpartSecurities.FindAll(s => s.Kind == OverlapKind.Conversion));

            // While adding, the limit is rechecked for each counterpart, so once
            // OverlappedSecurities reaches MaxCount the rest are skipped. When removing, every
            // counterpart receives a cancel event whether or not it is overlaid.
            foreach (var item in counterpartSecurities)
            {
                if (isChecked && OverlapHandler.OverlappedSecurities.Any(o => o.Security == item.Security))
                {
                    continue;
                }

                if (isChecked && OverlapHandler.OverlappedSecurities.Count >= OverlapHandler.MaxCount)
                {
                    continue;
                }

                OverlapHandler.OverlapColorDic.TryGetValue(item.Security, out var colorKey);
                NotifyHostEvent?.Invoke(isChecked ? EventType.VarityOverlapping : EventType.CancelVarityOverlapping, this,
                    new VarityOverlappingEventArgs(_isTrend,
                        new List<Security>() { item.Security },
                        new Dictionary<Security, OverlapDetail>() { { item.Security, new OverlapDetail() { TitleMsg = new List<string>() { item.SecurityName }, BrushKey = colorKey } } }));
            }
        }

        /// <summary>
        /// Does not test the security. It always saves ClearOverlap, and it raises the clear event
        /// only when something is overlaid, with a single BadSecurity in the list and the clicked
        /// entry as sender.
        /// </summary>
        private void ClearOverlapSecurityMenuItem_Click(object sender, RoutedEventArgs e)
        {
            OverlapHandler.UpdateXmlDocument(_isTrend, _security, OverlapOperation.ClearOverlap);
            if (OverlapHandler.OverlappedSecurities.Count > 0)
            {
                NotifyHostEvent?.Invoke(EventType.ClearVarityOverlapping, sender, new VarityOverlappingEventArgs(_isTrend, new List<Security>() { Security.BadSecurity }));
            }
        }
    }
}
