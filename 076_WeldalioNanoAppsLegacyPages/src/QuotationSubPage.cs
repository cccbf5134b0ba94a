using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.UI.Controls;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// A tab page of the quotation page for one kind of market: the chart grid, the security
    /// header and the tags under it, and a bottom tab container that folds down to its strip.
    /// Each page lays these out itself from MakeRootLayouter. The page's security goes to every
    /// widget of the page that is in the layout's link group.
    /// </summary>
    public class QuotationSubPage : Border, ISecurityCastable
    {
        /// <summary>
        /// The layout key of the page (a QuotationLayoutKeys value); the saved panel states and the
        /// indicator sets are kept under it.
        /// </summary>
        public string page_name = string.Empty;

        /// <summary>
        /// The bottom tab to open again when the folded bottom container is opened.
        /// </summary>
        public int tab_index;

        public FuturesLayout right_layouter;

        public FuturesLayout bottom_layouter;

        /// <summary>
        /// The intraday and candle indicator packs the chart grid is made with.
        /// </summary>
        public HashSet<string> TrendIndicator;

        public HashSet<string> CandleIndicator;

        public Widget security_header;

        public TransparentButton btn_lgt = new TransparentButton
        {
            Padding = new Thickness(7.0, -2.0, 7.0, 0.0),
            Height = 22.0,
            Content = "论股堂",
            Name = "论股堂",
            Visibility = Visibility.Visible,
            BorderThickness = new Thickness(0.0, 1.0, 0.0, 0.0),
            FontSize = 13.0,
            VerticalAlignment = VerticalAlignment.Stretch
        };

        protected Security _security;

        private Widget _chart_grid_module;

        private WidgetContainer _bottom_container;

        private const string BottomButtonKey = "quotation_page_bottom_button";

        private const string RightButtonKey = "quotation_page_right_button";

        public event EventMessageNotify EventMessageNotifyed;

        /// <summary>
        /// The security the page shows; setting it hands it to the page's widgets of the layout's
        /// link group and shows the security's tip.
        /// </summary>
        public virtual Security security
        {
            get => _security;
            set
            {
                _security = value;
                foreach (var settable in LogicTreeHelpers.FindLogicWigetChildren<ISecuritySettable>(this))
                {
                    if (settable is IGroupable groupable && groupable.CastGroup != WidgetGroups.InLayout)
                        continue;
                    settable.Security = value;
                }
                _ = ShowSecurityTip();
            }
        }

        /// <summary>
        /// The chart parts and menus the page's intraday and candle charts show (each page names its own).
        /// </summary>
        public virtual TrendComponentTypes TrendComponentTypes { get; set; }

        public virtual CandleComponentTypes CandleComponentTypes { get; set; }

        public virtual TrendMenuItemsTypes TrendMenuItemsTypes { get; set; }

        public virtual TrendMenuToolTypes TrendMenuToolTypes { get; set; }

        public virtual CandleMenuItemsTypes CandleMenuItemsTypes { get; set; }

        public virtual CandleMenuToolTypes CandleMenuToolTypes { get; set; }

        /// <summary>
        /// The chart grid of the page, made by CreateChartGridModule when first asked for.
        /// </summary>
        public Widget ChartGridModule
        {
            get => _chart_grid_module ?? (_chart_grid_module = CreateChartGridModule());
            set => _chart_grid_module = value;
        }

        /// <summary>
        /// The bottom tab container, made by CreateBottomContainer when first asked for.
        /// </summary>
        public WidgetContainer BottomContainer
        {
            get => _bottom_container ?? (_bottom_container = CreateBottomContainer());
            set => _bottom_container = value;
        }

        /// <summary>
        /// Shows the bottom container when asked and the chart shown allows panels around it;
        /// hides it otherwise.
        /// </summary>
        public bool ShowBottomContainer
        {
            get => BottomContainer != null && BottomContainer.Visibility == Visibility.Visible;
            set
            {
                if (BottomContainer == null)
                    return;
                var supported = !(ChartGridModule is IQuotationChartSet chart) || chart.IsArroundContainerSupport;
                BottomContainer.Visibility = value && supported && BottomContainer.Items.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Hides the 论股堂 (stock discussion) button of the bottom strip (the B2B editions' pages).
        /// </summary>
        public void SetLunGuTangCollassed()
        {
            btn_lgt.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The layouter the page divides into its cells.
        /// </summary>
        public FuturesLayout MakeRootLayouter()
        {
            btn_lgt.set_ui_text("Product.DiscussChurch");
            return new FuturesLayout();
        }

        protected virtual Widget CreateChartGridModule()
        {
            return MakeChartContainer();
        }

        protected virtual WidgetContainer CreateBottomContainer()
        {
            return new WidgetContainer();
        }

        /// <summary>
        /// Makes the chart grid with the page's indicator sets, in the layout's link group, and
        /// makes it the page's chart grid.
        /// </summary>
        protected Widget MakeChartContainer()
        {
            var chart = ModuleHost.CreateWidget(WidgetKeys.ChartGrid);
            if (chart != null)
            {
                chart.CastGroup = WidgetGroups.InLayout;
                if (chart is IQuotationChartSet chart_set)
                {
                    chart_set.TrendIndicator = TrendIndicator;
                    chart_set.CandleIndicator = CandleIndicator;
                }
            }
            _chart_grid_module = chart;
            return chart;
        }

        /// <summary>
        /// The security header of the page, its fields chosen by the layout key.
        /// </summary>
        protected Widget MakeHeader(string key)
        {
            security_header = MakeLayoutWidget(WidgetKeys.SecurityHeader, key);
            return security_header;
        }

        /// <summary>
        /// The row of the security's tags that stands under the header.
        /// </summary>
        protected DockPanel Makeothertags(string key)
        {
            var panel = new DockPanel();
            var tags = MakeLayoutWidget(WidgetKeys.HeaderTag, key);
            if (tags != null)
            {
                DockPanel.SetDock(tags, Dock.Top);
                panel.Children.Add(tags);
            }
            return panel;
        }

        private static Widget MakeLayoutWidget(string widget_key, string layout_key)
        {
            var widget = ModuleHost.CreateWidget(widget_key);
            if (widget != null)
            {
                widget.CastGroup = WidgetGroups.InLayout;
                (widget as ISetFields)?.SetFields(layout_key);
            }
            return widget;
        }

        /// <summary>
        /// Gives the bottom container its fold button; the folded state is kept under the page's
        /// key and applied again when the page is made.
        /// </summary>
        protected void AddCollapseBottomBehavor(WidgetContainer container)
        {
            container.AddCollapseBottomBehavor(collapsed =>
            {
                if (collapsed)
                    tab_index = container.CollapsedIndex;
                SaveButtonState(BottomButtonKey, collapsed);
            });
            if (IsButtonStateSaved(BottomButtonKey))
                container.SetCollapsed(true);
        }

        /// <summary>
        /// Adds the news tab to a page's bottom container, as the fund page makes its own: the news
        /// box in the layout's link group under "Product.Info", opening the folded container when
        /// clicked. Returns the news box (null when the module host has none).
        /// </summary>
        protected Widget AddNewsBoxTab(WidgetContainer container)
        {
            var info_box = ModuleHost.CreateWidget(WidgetKeys.NewsBox);
            if (info_box == null)
                return null;
            info_box.CastGroup = WidgetGroups.InLayout;
            var info_tag = TabItemHelp.MakeTemp("Product.Info", null, container);
            info_tag.Content = info_box;
            info_tag.Name = "资讯";
            container.Items.Add(info_tag);
            info_tag.PreviewMouseDown += (sender, e) => set_tag_height(container);
            info_tag.IsVisibleChanged += (sender, e) =>
            {
                if (!(bool)e.NewValue)
                    tab_index = 0;
            };
            return info_box;
        }

        /// <summary>
        /// Opens the folded bottom container on the tab it showed; true when it had to be opened.
        /// </summary>
        public bool set_tag_height(WidgetContainer tabcontrol)
        {
            if (!tabcontrol.IsCollapsed)
                return false;
            tabcontrol.SetCollapsed(false);
            tabcontrol.SelectedIndex = tab_index;
            SaveButtonState(BottomButtonKey, false);
            return true;
        }

        /// <summary>
        /// The quotation page folded or opened the bottom containers of its pages: the page keeps its bottom
        /// container's state as its own, so it opens again as it was left.
        /// </summary>
        public void ChangedBottomBtnStatus()
        {
            if (BottomContainer != null)
                SaveButtonState(BottomButtonKey, BottomContainer.IsCollapsed);
        }

        /// <summary>
        /// The keys the quotation page leaves go on to the page's chart grid (its own shortcut keys) while the
        /// keyboard focus is outside it (the chart grid hears them itself when it holds the focus).
        /// </summary>
        public virtual void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            var chart = ChartGridModule;
            if (chart == null || e.Handled || chart.IsKeyboardFocusWithin || e.InputSource == null)
                return;
            var forwarded = new KeyEventArgs(e.KeyboardDevice, e.InputSource, e.Timestamp, e.Key) { RoutedEvent = Keyboard.PreviewKeyDownEvent };
            chart.RaiseEvent(forwarded);
            e.Handled = forwarded.Handled;
        }

        Security ISecurityCastable.Security => security;

        void ISecurityCastable.cast_security(Security security) => this.security = security;

        /// <summary>
        /// Takes a security cast to the page: the chart steps through the list it was picked from,
        /// and the bottom container shows again.
        /// </summary>
        protected void ChangePage(KeyboardElfResultCastArgs args)
        {
            if (args == null)
                return;
            if (args.securities != null && ChartGridModule is IQuotationChartSet chart)
                chart.set_lastSecurities(args.securities, args.new_security);
            ShowBottomContainer = true;
        }

        /// <summary>
        /// A Loaded handler for the page's widgets that gives a widget the page's security once it
        /// is loaded.
        /// </summary>
        protected void AddDefaultSecurity(object sender, RoutedEventArgs e)
        {
            if (sender is ISecuritySettable settable && !Security.IsNullOrBad(_security))
                settable.Security = _security;
        }

        /// <summary>
        /// Shows or hides the right column of the page.
        /// </summary>
        public virtual void SetRightLayouterVisible(bool visible, bool force = false)
        {
            if (right_layouter != null)
                right_layouter.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The button that folds the right column away and brings it back; the state is kept under
        /// the page's key.
        /// </summary>
        public virtual Label MakeControlButton_RightPanel()
        {
            var label = Weldalio.UI.Theme.MakeBoolStatusLabel("DrawingGroup.RightPanel", "DrawingGroup.LeftPanel");
            label.Name = "ShowHideRight";
            label.MouseLeftButtonDown += (sender, e) =>
            {
                var visible = right_layouter != null && right_layouter.Visibility != Visibility.Visible;
                SetRightLayouterVisible(visible, true);
                SaveButtonState(RightButtonKey, !visible);
                NotifyRightButtonChanged();
            };
            return label;
        }

        /// <summary>
        /// Hands the page's messages (the right column's button, ...) to the layout that holds it.
        /// </summary>
        /// <summary>
        /// Records the user's switch to a tab of a sub-page (the record the fund sub-page
        /// sends for its bottom tabs, id 24842 with "个股", "底部" and the tab's header). A selection
        /// change that bubbled up from a selector inside the tab (its source is not the tab's own tab
        /// control) is no switch and sends nothing.
        /// </summary>
        public static void SendActionNew(TabItem tab, object source)
        {
            if (tab?.Header == null || !(source is TabControl control) || !control.Items.Contains(tab))
                return;
            WeldalioBratenor.Current.SendActionNew(24842, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "底部", tab.Header.ToString());
        }

        public void SetEventMessageHandler(EventMessageNotify handler)
        {
            EventMessageNotifyed += handler;
        }

        public void NotifyRightButtonChanged()
        {
            EventMessageNotifyed?.Invoke(MessageType.RightLayoutButtonClick);
        }

        /// <summary>
        /// The grid the chart's floating windows dock in.
        /// </summary>
        public virtual void SetFloatwindowDockgrid(Grid grid)
        {
            if (ChartGridModule is IQuotationChartSet chart)
                chart.dock_grid = grid;
        }

        /// <summary>
        /// The chart tab and period the page shows, handed on to the page the layout switches to.
        /// </summary>
        public SubPageInfo get_current_page_info()
        {
            return new SubPageInfo { chart_info = (ChartGridModule as IQuotationChartSet)?.chart_info };
        }

        public void set_page_info(SubPageInfo info)
        {
            if (ChartGridModule is IQuotationChartSet chart && info?.chart_info != null)
                chart.chart_info = info.chart_info;
        }

        /// <summary>
        /// Whether the page's chart grid shows its intraday, candle or tick chart.
        /// </summary>
        public bool IsTrendVisible => ChartGridModule is IQuotationChartSet chart && chart.TrendVisibility;

        public bool IsCandleVisible => ChartGridModule is IQuotationChartSet chart && chart.CandleVisibility;

        public bool IsTickVisible => ChartGridModule is IQuotationChartSet chart && chart.TickVisibility;

        /// <summary>
        /// The period the chart shows: the candle chart's period while it is shown, else tick
        /// while the tick chart is shown, else the intraday period.
        /// </summary>
        public Period GetCurrentPeriod()
        {
            if (IsCandleVisible && (ChartGridModule as IQuotationChartSet).get_period_settable()?.module_period is Period period)
                return period;
            return IsTickVisible ? Periods.tick : Periods.trend;
        }

        /// <summary>
        /// Shows the chart a page code names ("F5", "F10", a period key, ...); false when the page
        /// has no chart grid or the code names no chart.
        /// </summary>
        public bool change_page(string code)
        {
            return ChartGridModule is IQuotationChartSet chart && chart.change_page(code);
        }

        /// <summary>
        /// Shows the given period on the page's chart and selects its tab button.
        /// </summary>
        public void change_period_and_button(Period period)
        {
            (ChartGridModule as IQuotationChartSet)?.change_period_and_button(period, null);
        }

        /// <summary>
        /// Moves the candle chart to the given time (a chart link that carries a time).
        /// </summary>
        public void changeCandleCurrentTime(DateTime time)
        {
            (ChartGridModule as IQuotationChartSet)?.get_datetime(time, false, false);
        }

        /// <summary>
        /// Shows the tip a page gives for its security (a market's real-time rights, ...); the
        /// plain page gives none.
        /// </summary>
        protected virtual Task ShowSecurityTip()
        {
            return Task.FromResult(0);
        }

        private bool IsButtonStateSaved(string button_key)
        {
            return personal_center.instance.GetLayoutValue(page_name, "collapsed_button").Contains(button_key);
        }

        private void SaveButtonState(string button_key, bool collapsed)
        {
            personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/collapsed_button", button_key, collapsed ? "true" : "false");
        }
    }
}
