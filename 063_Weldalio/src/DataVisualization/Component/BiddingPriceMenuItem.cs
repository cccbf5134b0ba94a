/*
 * Context-menu items for the chart, each implementing IMenuItem. Before the menu shows, the host
 * calls OnNotifyContextMenuOpening with the current security and period; each item then stores
 * what it needs, sets its Visibility by market, period, permission or config, and syncs IsChecked
 * from shared state. That shared state is either the BigTradeWaring_instance singleton or
 * personal_center settings under "function_set/information/...". Clicks act on what the last
 * opening notification left behind: they toggle that state, persist it, execute a ConsoleCommands
 * command against the main window, and send a tracking action through WeldalioBratenor.
 * TrendOrderLineMenuItem is an abstract base whose bid and ask subclasses differ only in component
 * type, header key and order direction.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using ModuleModel = Weldalio.Sdk.ModuleModel;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// Toggle for the market-wide big-volume push, shown only for Shanghai/Shenzhen A-share
    /// securities. Its on/off state and widget live in the BigTradeWaring_instance singleton, so
    /// every instance of this item sees the same state.
    /// </summary>
    public class MarketBigVolumePushMenuItem : MenuItem, IMenuItem
    {
        private string _HeaderTextKey = "Charting.FullMarketPush";

        public string HeaderTextKey
        {
            get { return _HeaderTextKey; }
            // Storing the key and then calling set_header_text means the constructor's
            // self-assignment of the initial key is what first applies the header text.
            set
            {
                _HeaderTextKey = value;
                this.set_header_text(value);
            }
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.security = security;
            this.Visibility = security.Market.IsOneOfShanghaiShenzhenStockA() ? Visibility.Visible : Visibility.Collapsed;
            // IsChecked is re-read from the shared flag on every opening, so a change made
            // elsewhere shows the next time the menu opens.
            IsChecked = BigTradeWaring_instance.instance.IsOpenBigTradePush;
        }

        public Security security { get; set; } = Security.BadSecurity;

        public MarketBigVolumePushMenuItem()
        {
            this.HeaderTextKey = _HeaderTextKey;
            Click += MarketBigVolumePushMenuItem_Click;
            this.SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        private void MarketBigVolumePushMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The click follows one of three paths. With no widget yet, it creates one, marks it
            // as the first subscription and turns the push on. With a widget that is off, it
            // reuses the widget with IsFirstDoSub false and turns the push on. With the push on,
            // it sets IsCancel on the widget and turns the push off.
            if (BigTradeWaring_instance.instance.big_trade_waring == null)
            {
                // The widget is created once and kept on the singleton; later clicks only flip
                // flags on it, through the IBigTradeWaringSub interface.
                BigTradeWaring_instance.instance.big_trade_waring = ModuleModel.ModuleHost.CreateWidget(ModuleModel.WidgetKeys.BigTradeWarining);
                (BigTradeWaring_instance.instance.big_trade_waring as ModuleModel.IBigTradeWaringSub).IsFirstDoSub = true;
                BigTradeWaring_instance.instance.IsOpenBigTradePush = true;
                // Action 25139 is sent for both ways of opening, the first creation and a reopen.
                // Closing sends 25140.
                WeldalioBratenor.Current.SendActionAnywhere(25139, PageNames.QuotationPage, BratenorInputDevice.Other, BratenorUserInput.Left, BratenorBurying.CLicked, new string[] { "个股.open_全市场大单推送_工具" });
            }
            else
            {
                if (!BigTradeWaring_instance.instance.IsOpenBigTradePush)
                {
                    (BigTradeWaring_instance.instance.big_trade_waring as ModuleModel.IBigTradeWaringSub).IsFirstDoSub = false;
                    BigTradeWaring_instance.instance.IsOpenBigTradePush = true;
                    WeldalioBratenor.Current.SendActionAnywhere(25139, PageNames.QuotationPage, BratenorInputDevice.Other, BratenorUserInput.Left, BratenorBurying.CLicked, new string[] { "个股.open_全市场大单推送_工具" });
                }
                else 
                {
                    (BigTradeWaring_instance.instance.big_trade_waring as ModuleModel.IBigTradeWaringSub).IsCancel = true;
                    BigTradeWaring_instance.instance.IsOpenBigTradePush = false;
                    WeldalioBratenor.Current.SendActionAnywhere(25140, PageNames.QuotationPage, BratenorInputDevice.Other, BratenorUserInput.Left, BratenorBurying.CLicked, new string[] { "个股.close_全市场大单推送_工具" });
                }
            }
        }
    }

    /// <summary>
    /// Opens the summary ranking page. The item is hidden only when the security belongs to a
    /// B-share market.
    /// </summary>
    public class Ranking80MenuItem : MenuItem, IMenuItem
    {
        private string _HeaderTextKey = "Charting.Ranking";

        public string HeaderTextKey
        {
            get { return _HeaderTextKey; }
            set
            {
                _HeaderTextKey = value;
                this.set_header_text(value);
            }
        }

        public Security security { get; set; } = Security.BadSecurity;

        public Ranking80MenuItem()
        {
            this.HeaderTextKey = _HeaderTextKey;
            Click += Ranking80MenuItem_Click;
            this.SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        private void Ranking80MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The command is executed with an empty string parameter and the main window as its
            // target element.
            ConsoleCommands.goto_summary_rank_page.command.Execute(string.Empty, Application.Current.MainWindow);
            WeldalioBratenor.Current.SendActionNew(25204, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "工具", "综合排名" });
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.security = security;
            if (security.Market.IsOneOfStockB())
            {
                this.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Every market that is not B-share, including non-stock markets, shows the item.
                this.Visibility = Visibility.Visible;
            }
        }
    }

    /// <summary>
    /// Toggle for the real-time valuation line. It is shown only for fund-market securities that
    /// SecurityToBlock identifies as ETFs.
    /// </summary>
    public class RealTimeValuationLineMenuItem : MenuItem, IMenuItem
    {
        private string _headerTextKey = "Charting.RealTimeValuationLine";
        private bool _isShow;

        public string HeaderTextKey
        {
            get { return _headerTextKey; }
            set
            {
                _headerTextKey = value;
                this.set_header_text(value);
            }
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            Visibility = (security.Market.IsOneOfFund() && SecurityToBlock.instance.IsETFSecurity(security)) ? Visibility.Visible : Visibility.Collapsed;
            // The line counts as shown when the setting is "true" or the literal "bad_value". Any
            // other value, such as "false", counts as hidden.
            _isShow = personal_center.instance.GetValue("function_set/information/show_valuation_line_trend") == "true" || personal_center.instance.GetValue("function_set/information/show_valuation_line_trend") == "bad_value";
            IsChecked = _isShow;
        }

        public RealTimeValuationLineMenuItem()
        {
            this.HeaderTextKey = _headerTextKey;
            this.Click += RealTimeValuationLineMenuItem_Click;
            this.SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        private void RealTimeValuationLineMenuItem_Click(object sender, RoutedEventArgs s)
        {
            WeldalioBratenor.Current.SendActionNew(25247, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "分时", "工具", "实时估值线" });
            // The toggle flips the value last read at menu opening, so the opening notification
            // has to run before a click for the flip to start from the stored setting.
            _isShow = !_isShow;
            // bool.ToString gives "True" or "False". Lower-casing it to "true" or "false" lets the
            // comparison in the opening handler match the saved value.
            personal_center.instance.SetValue("function_set/information/show_valuation_line_trend", _isShow.ToString().ToLower(), true);
            // The command receives the new boolean, so the chart can show or hide the line without
            // reading the setting back.
            ConsoleCommands.ShowValuationLineCommand.command.Execute(_isShow, Application.Current.MainWindow);
        }
    }

    /// <summary>
    /// Toggle for the simplified company profile panel. It is shown on the trend period only, for
    /// Shanghai/Shenzhen A shares or the USTM market.
    /// </summary>
    public class SimpleF10MenuItem : MenuItem, IMenuItem
    {
        private bool isshow;
        private string _HeaderTextKey = "Charting.SimplifyF10";

        public string HeaderTextKey
        {
            get { return _HeaderTextKey; }
            set
            {
                _HeaderTextKey = value;
                this.set_header_text(value);
            }
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.Visibility = ((security.Market.IsOneOfShanghaiShenzhenStockA() || security.Market.IsOneOf(Markets.USTM)) && period == Periods.trend) ? Visibility.Visible : Visibility.Collapsed;
            this.security = security;
            // Unlike the valuation and underlying-stock lines, only "true" counts as on here. A
            // "bad_value" setting leaves the item unchecked.
            isshow = personal_center.instance.GetValue("function_set/information/simple_F10") == "true";
            IsChecked = isshow;
        }

        public Security security { get; set; } = Security.BadSecurity;

        public SimpleF10MenuItem()
        {
            this.HeaderTextKey = _HeaderTextKey;
            Click += SimpleF10MenuItem_Click;
            this.SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        private void SimpleF10MenuItem_Click(object sender, RoutedEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(25204, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "分时", "工具", "个股简介" });
            isshow = !isshow;
            personal_center.instance.SetValue("function_set/information/simple_F10", isshow.ToString().ToLower(), true);
            // The setting is written before the command runs, and the command itself is given a
            // null parameter.
            ConsoleCommands.ShowF10Command.command.Execute(null, Application.Current.MainWindow);
        }
    }

    /// <summary>
    /// Toggle for unusual big-trade alerts on the trend chart. The checked state comes from the
    /// singleton's IsOpenUnusualBigTrade flag, not from the saved setting.
    /// </summary>
    public class TrendBigTradeMenuItem : MenuItem, IMenuItem
    {
        private bool isshow;
        private string _HeaderTextKey = "Charting.BigTrade";

        public string HeaderTextKey
        {
            get { return _HeaderTextKey; }
            set
            {
                _HeaderTextKey = value;
                this.set_header_text(value);
            }
        }

        public Security security { get; set; } = Security.BadSecurity;

        public TrendBigTradeMenuItem()
        {
            this.HeaderTextKey = _HeaderTextKey;
            this.SetResourceReference(StyleProperty, typeof(MenuItem));

            Click += BigTradeMenuItem_Click;
        }

        private void BigTradeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The flipped value goes to three places in order: the shared singleton flag, the
            // persisted setting, and then the show command, which is given the security stored at
            // opening.
            isshow = !isshow;
            BigTradeWaring_instance.instance.IsOpenUnusualBigTrade = isshow;
            personal_center.instance.SetValue("function_set/information/show_trend_bigtrade_push", isshow.ToString().ToLower(), true);
            ConsoleCommands.ShowBigTradeCommand.command.Execute(this.security, Application.Current.MainWindow);

            WeldalioBratenor.Current.SendActionNew(25204, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "分时", "工具", "大单异动" });
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.security = security;

            // A bad security or a missing token or passport collapses the item and returns early,
            // leaving isshow and IsChecked as they were. The null-conditional also makes the
            // CurrentToken dereference below it reachable only with a token present.
            if (Security.IsNullOrBad(security) || NewProtocol.CurrentToken?.AuthPassport == null)
            {
                this.Visibility = Visibility.Collapsed;
                return;
            }
            // Permission comes from either the web-side flag or a passport that passes
            // IsLevel2ExHS. Visibility then also requires the trend period and an A-share market.
            var isHavePermission = BigTradeWaring_instance.instance.IsWebOpenUnusualBigTrade || NewProtocol.CurrentToken.AuthPassport.IsLevel2ExHS();
            this.Visibility = isHavePermission && period == Periods.trend && security.Market.IsOneOfShanghaiShenzhenStockA() ? Visibility.Visible : Visibility.Collapsed;
            isshow = BigTradeWaring_instance.instance.IsOpenUnusualBigTrade;
            this.IsChecked = isshow;
        }
    }

    /// <summary>
    /// Buy-side variant, labelled with the "Charting.Bid" resource key.
    /// </summary>
    public class TrendBidOrderLineMenuItem : TrendOrderLineMenuItem
    {
        public TrendBidOrderLineMenuItem()
            : base(ComponentType.TrendBidOrderLineMenuItem, "Charting.Bid", OrderDirection.buy)
        {
        }
    }

    /// <summary>
    /// Sell-side variant, labelled with the "Charting.Ask" resource key.
    /// </summary>
    public class TrendAskOrderLineMenuItem : TrendOrderLineMenuItem
    {
        public TrendAskOrderLineMenuItem()
            : base(ComponentType.TrendAskOrderLineMenuItem, "Charting.Ask", OrderDirection.sell)
        {
        }
    }

    /// <summary>
    /// 分时盘口下单菜单项
    /// </summary>
    public abstract class TrendOrderLineMenuItem : MenuItem, IMenuItem, IMenuArgs, IChartFunction
    {
        private string _headerTextKey;

        /// <summary>
        /// Set once by the subclass constructor. The click passes it to DoTrendOrder unchanged.
        /// </summary>
        private OrderDirection Direction { get; }

        #region interface

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public string HeaderTextKey
        {
            get => _headerTextKey;
            set
            {
                _headerTextKey = value;
                this.set_header_text(value);
            }
        }

        /// <summary>
        /// Set by the host before opening. OriginalSource decides visibility and CursorTop gives
        /// the price to order at, so a null value both hides the item and makes a click do nothing.
        /// </summary>
        public ContextMenuEventArgs EventArgs { get; set; }

        public ComponentType componentType { get; }

        public bool IsNeedReverseNotify
        {
            get;
            set;
        }

        public ITrendOuterDataProvider trendDataCollection { get; set; }
        public ICandleOuterDataProvider candleDataCollection { get; set; }
        public ITickOuterDataProvider tickDataCollection { get; set; }
        public IGetContainer Containers { get; set; }
        /// <summary>
        /// Its trendDataCollection converts the cursor's vertical position into a price and
        /// supplies the digit value used to format it.
        /// </summary>
        public IOuterDataProvider DataProvider { get; set; }

        #endregion

        /// <summary>
        /// Protected, so only subclasses choose the component type, header key and direction.
        /// Setting HeaderTextKey here also applies the header text.
        /// </summary>
        protected TrendOrderLineMenuItem(ComponentType type, string textkey, OrderDirection direction)
        {
            componentType = type;
            HeaderTextKey = textkey;
            Direction = direction;
            Click += TrendOrderLineMenuItem_Click;
            this.SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        private void TrendOrderLineMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DoTrendOrder(Direction);
        }

        private Security CurrentSecurity { get; set; } = Security.BadSecurity;

        public List<EventType> NeededEvents { get; set; } = new List<EventType>();

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            CurrentSecurity = security;
            var visible = Visibility.Collapsed;
            // The item becomes visible only when three things hold: the chart is on the trend
            // period, TrendOrderLineManager supports the security, and the right-click originated
            // on the container's mask element.
            if (period == Periods.trend && TrendOrderLineManager.Instanse.IsSupportType(security))
            {
                // With EventArgs null the null-conditional yields null, which does not equal a
                // non-null mask element, so the item stays collapsed.
                if (this.EventArgs?.OriginalSource == Containers.GetElementMask())
                {
                    visible = Visibility.Visible;
                }
            }

            Visibility = visible;
        }

        public void OnNotifyCustomizedEvent(EventType type, System.EventArgs e)
        {

        }

        public void RemoveComponent()
        {

        }

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return null;
        }

        public void RegistComponent()
        {

        }

        /// <summary>
        /// Returns quietly when there is no valid security or no event args. Otherwise it maps the
        /// stored cursor top to a price and places the order through trade_commands.
        /// </summary>
        private void DoTrendOrder(OrderDirection direction)
        {
            if (Security.IsNullOrBad(CurrentSecurity))
            {
                return;
            }

            if (EventArgs == null)
            {
                return;
            }

            var price = DataProvider.trendDataCollection.GetYValueByMouseY(EventArgs.CursorTop);
            var digit = DataProvider.trendDataCollection.GetDigit();

            // The price is passed as text, formatted with the trend data's digit value.
            trade_commands.instance.DoTrendOrder(CurrentSecurity, direction, price.ToString(digit));
        }
    }

    /// <summary>
    /// Toggle for the underlying-stock line. It is shown only for bond-market securities that
    /// SecurityToBlock identifies as KZZ.
    /// </summary>
    public class UnderlyingStockLineMenuItem : MenuItem, IMenuItem
    {
        private string _headerTextKey = "Charting.UnderlyingStock";
        private bool _isShow;

        public string HeaderTextKey
        {
            get { return _headerTextKey; }
            set
            {
                _headerTextKey = value;
                this.set_header_text(value);
            }
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            Visibility = (security.Market.IsOneofBonds() && SecurityToBlock.instance.IsKZZSecurity(security)) ? Visibility.Visible : Visibility.Collapsed;
            // As with the valuation line, both "true" and the literal "bad_value" count as shown.
            _isShow = personal_center.instance.GetValue("function_set/information/show_underlyingstock_line_trend") == "true" || personal_center.instance.GetValue("function_set/information/show_underlyingstock_line_trend") == "bad_value";
            IsChecked = _isShow;
        }

        public UnderlyingStockLineMenuItem()
        {
            this.HeaderTextKey = _headerTextKey;
            this.Click += UnderlyingStockLineMenuItem_Click;
            this.SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        private void UnderlyingStockLineMenuItem_Click(object sender, RoutedEventArgs s)
        {
            WeldalioBratenor.Current.SendActionNew(25247, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "分时", "工具", "正股走势线" });
            _isShow = !_isShow;
            personal_center.instance.SetValue("function_set/information/show_underlyingstock_line_trend", _isShow.ToString().ToLower(), true);
            // The setting is saved before the command runs, and the command receives the new
            // boolean directly.
            ConsoleCommands.ShowUnderlyingStockLineCommand.command.Execute(_isShow, Application.Current.MainWindow);
        }
    }

    /// <summary>
    /// Parent menu for trade marks with no click handler of its own; its child items carry the
    /// actions. Opening switches the header by period, forwards the notification to the children,
    /// and then decides its own visibility.
    /// </summary>
    public class TradeMarkMenuItem : MenuItem, IMenuItem
    {
        private string _HeaderTextKey = "Charting.TradeMark";
        /// <summary>
        /// Records the period from the last opening notification.
        /// </summary>
        public Period period;
        public string HeaderTextKey
        {
            get { return _HeaderTextKey; }
            set
            {
                _HeaderTextKey = value;
                this.set_header_text(value);
            }
        }

        public TradeMarkMenuItem()
        {
            this.HeaderTextKey = _HeaderTextKey;
            this.SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.period = period;
            if (period == Periods.trend)
            {
                // The header is rebound to a resource on every opening, replacing the text the
                // constructor applied through set_header_text. The trend period uses
                // "Charting.TradeMark" and every other period uses "Charting.TradeMarkCandle".
                this.SetResourceReference(System.Windows.Controls.HeaderedItemsControl.HeaderProperty, "Charting.TradeMark");
            }
            else
            {
                this.SetResourceReference(System.Windows.Controls.HeaderedItemsControl.HeaderProperty, "Charting.TradeMarkCandle");
            }

            // Children that do not implement IMenuItem are skipped. Those that do get the same
            // security and period, so their visibility is settled together with the parent's.
            foreach (var i in Items)
            {

                var imenu = i as IMenuItem;
                if (imenu != null)
                {
                    imenu.OnNotifyContextMenuOpening(security, period);
                }
            }

            //控制菜单项开关
            if (Weldalio.Sdk.Helpers.GetSpecialConfig(Functions.TradePointMenu, true))
            {
                // When the config switch, which defaults to true, allows the menu, visibility
                // depends on whether TradePointManager supports buy/sell points for the security.
                // Otherwise the item is always collapsed.
                Visibility = Weldalio.Sdk.TradePointManager.instance.IsSupportBTSPoint(security) ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                Visibility = Visibility.Collapsed;
            }
        }
    }

    public class TrendPlaybackMenuItem : MenuItem, IMenuItem
    {
        public string HeaderTextKey
        {
            get { return _HeaderTextKey; }
            set
            {
                _HeaderTextKey = value;
                this.set_header_text(value);
            }
        }

        /// <summary>
        /// Stays BadSecurity until the first opening notification, so the playback window receives
        /// whatever security was stored last.
        /// </summary>
        public Security Security { get; set; } = Security.BadSecurity;

        private string _HeaderTextKey = "Charting.TrendPlayback";

        public TrendPlaybackMenuItem()
        {
            this.HeaderTextKey = _HeaderTextKey;
            Click += TrendPlaybackMenuItem_Click;
            this.SetResourceReference(StyleProperty, typeof(MenuItem));
        }

        private void TrendPlaybackMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Opens the playback window for the stored security, then records action 24842.
            TrendPlaybackManager.Instance.ShowTrendPlaybackWindow(Security);
            WeldalioBratenor.Current.SendActionNew(24842, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "分时", "工具", "分时回放" });
        }

        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            this.Security = security;
            var isSupportTrendReplay = FutureHelper.IsSupportTrendReplay(security);
            // The item is visible only on the trend period and only when FutureHelper reports that
            // trend replay is supported for the security.
            this.Visibility = period.Equals(Periods.trend) && isSupportTrendReplay ? Visibility.Visible : Visibility.Collapsed;

        }
    }
}
