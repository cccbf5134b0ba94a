/*
 * Shows one side of a security's first price level as a board: a summary row with price, total
 * volume, order count and average size, a queue caption row, and a grid of per-order volumes drawn
 * into RankPanel rows. Queue snapshots arrive through the OneRankData index event and are kept in
 * orders. First-level price and count come from a one-off realtime request plus a push
 * subscription, and the same request supplies the previous close used for price colours.
 * StartDataFeed resets that state, issues the request, starts the level-2 feed and subscribes,
 * while StopDataFeed and PushStop undo it. Queue rows exist only after the size-change handler has
 * run, and SetFields switches the widget from the bid side to the ask side.
 */
using CME.Core.Protocols;
using DataModel;
using Weldalio.Api.Quotes;
using Weldalio.Api.UI;
using Weldalio.Api.UI.Controls.Icons;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.controls.Rank;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Trade;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using static Weldalio.Sdk.WeldalioBratenor;
using Weldalio.Core.Interfaces.Interface.Reponse;

using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Widgets
{
    public class BidAskRankBoardWidget : Widget, ISecuritySettable, ISetFields, ITradeInterface, IBidAskDateReplyed, ITrendBTSDateReplyed
    {
        private const string _cursel = "1";

        private const int WidgetMinWidthreply = 318;
        /// <summary>
        /// 482 pixels, the 318 narrow width plus 164, used as the full width once a large-order
        /// summary has to fit in the caption row.
        /// </summary>
        private const int WidgetMinWidth = WidgetMinWidthreply + 164;

        /// <summary>
        /// 293 = 318 - 25: caption width kept while a large-order summary shows; the login border
        /// only receives the width beyond it.
        /// </summary>
        private const int leftMinWidth = WidgetMinWidthreply - 25;
        /// <summary>
        /// 138 = 318 - 180, the caption width without a large-order summary, so a widget exactly
        /// 318 wide leaves the border exactly rightMinWidth.
        /// </summary>
        private const int leftMinWidthreply = WidgetMinWidthreply - 180;
        private const int rightMinWidth = 180;  //显示两条文字的宽度
        /// <summary>
        /// Large-order count of the latest queue; besides the caption text, it picks which pair of
        /// width constants the size handler uses.
        /// </summary>
        int BigCount = 0;
        Security _security = Security.BadSecurity;
        /// <summary>
        /// _data supplies the level-2 queue and raises OnIndexChanged; _CurTime is the moment to
        /// locate in the data when IsDataFromSuperTradeCache is set.
        /// </summary>
        readonly OneRankData _data = new OneRankData(); private bool _isDataFromSuperTradeCache; private DateTime _CurTime;
        readonly StackPanel main_panel = new StackPanel { Orientation = Orientation.Vertical };
        /// <summary>
        /// Side key from SetFields, also passed to the level-2 feed; empty means the default bid
        /// side, and the login prompt is only shown while it stays empty.
        /// </summary>
        string key = string.Empty;
        DateTime lastRequestTime = DateTime.MinValue;
        /// <summary>
        /// Push jobs from the current subscription; PushStop detaches and stops them before any new
        /// subscription is made.
        /// </summary>
        List<DataPushJob> push_jobs = new List<DataPushJob>();
        /// <summary>
        /// Bid-side first-level fields by default; SetFields swaps both to the ask fields, and the
        /// bid check on CountField also picks caption wording and entrust type.
        /// </summary>
        public QuoteField CountField = QuoteFields.bid_count_1;
        public QuoteField PriceField = QuoteFields.bid_price_1;
        /// <summary>
        /// NaN marks a first-level value not yet received; StopDataFeed resets both to NaN, and
        /// display paths show "--" or skip work while they are NaN.
        /// </summary>
        double FirstCount = double.NaN;
        double FirstPrice = double.NaN;
        /// <summary>
        /// Latest queue snapshot, stored even while the widget is hidden so resizing and refreshing
        /// can redraw it; null means no queue is shown.
        /// </summary>
        IOrderLevel orders = null;
        string volumesKey = BrushKeys.DataRise;  //挂单
        string BigDefualtKey = BrushKeys.Red3;  //挂单
        string entrustKey = BrushKeys.Blue3;  //委托
        /// <summary>
        /// Pixel height of each queue row, and the divisor when the size handler works out how many
        /// rows fit.
        /// </summary>
        int RowHeight = 25;

        /// <summary>
        /// Queue caption row: cell 0 caption, 1 time of the last queued order, 2 large-order
        /// summary, 3 to 5 entrust info.
        /// </summary>
        readonly RankPanel WeituoTitilePanel = new RankPanel {
            Height = 25,
            SeiresTextAlignment = TextAlignment.Left,
            Margin = new Thickness(0, 4, 0, 0),
        };
        readonly DockPanel WeituoTitleDockPanel = new DockPanel();

        /// <summary>
        /// Opens the queue detail window on click; it is visible only when GetRankInfo reports
        /// details to show.
        /// </summary>
        private WeldalioIcon _icon = new WeldalioIcon("Drawline.Tool.More", BrushKeys.C2, BrushKeys.C2)
        {
            Margin = new Thickness(0, 8, 0, 0),
            SizePattern = IconSizePattern.Pattern9,
            Width = 16,
            Height=16,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
        };
        private Label _moreIcon = new Label
        {
            Visibility = Visibility.Visible,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment= VerticalAlignment.Center,
            BorderThickness=new Thickness(0,0,0,1),//Label有背景色，只显示线条。没有背景色才使用边框
            Width=20,
            Height=30
        };
        /// <summary>
        /// Holds the login prompt text; its width, and that of the text, comes from SetBorderWidth
        /// or the size handler.
        /// </summary>
        private Border _border = new Border
        {
            Height = 30,
            Margin = new Thickness(0, 0, 6, 0),
            BorderThickness = new Thickness(0, 0, 0, 1)
        };
        private TextBlock _TextBlock = new TextBlock {
            FontSize=Theme.Fonts.Smaller,
            HorizontalAlignment=HorizontalAlignment.Center,
            VerticalAlignment=VerticalAlignment.Center,
            Margin=new Thickness(0,5,0,0),
            Height=20,
        };
        /// <summary>
        /// Summary row: cell 0 caption, 1 price, 2 total volume, 3 order count, 4 average volume
        /// per order.
        /// </summary>
        readonly RankPanel TitilePanel = new RankPanel {
            Height = 25,
            SeiresTextAlignment = TextAlignment.Left,
            Margin = new Thickness(0,4,0,0),
        };
        /// <summary>
        /// Queue rows, created by OnWidgetSizeChange and never removed; rows beyond what is needed
        /// are hidden or cleared instead.
        /// </summary>
        readonly List<RankPanel> RankPanles = new List<RankPanel>();

        /// <summary>
        /// Previous close from DoPreCLoseRequest; while it is NaN every comparison with it is
        /// false, so prices keep the unchanged colour.
        /// </summary>
        double preClose = double.NaN;

        /// <summary>
        /// Hooks the level-2 index event, builds the header layout and attaches the money refresh
        /// handler; queue rows are left for the first size change.
        /// </summary>
        public BidAskRankBoardWidget(ViewableModule parent_module) : base(parent_module)
        {
            this.MixinBidAskNotify();
            _data.OnIndexChanged += data_OnIndexChanged;
            this.Child = CreateDefaultLayout();
            this.WidgetKey = WidgetKeys.BidAskRankBoard;
            this.SizeChanged += OnWidgetSizeChange;
            RefreshByMoney.OnRefresh += RefreshBidAskSigns;
            // Removing before adding leaves exactly one subscription after any number of unload
            // and reload cycles, on top of the constructor's own first attach.
            this.Loaded += (s, e) => { RefreshByMoney.OnRefresh -= RefreshBidAskSigns; RefreshByMoney.OnRefresh += RefreshBidAskSigns; };
            this.Unloaded += (s, e) => RefreshByMoney.OnRefresh -= RefreshBidAskSigns;
            // Captions for the default bid side; SetFields overwrites both for the ask side.
            TitilePanel.SetContentKey(0, "BidAskRankBorad.Buyyi", BrushKeys.Gray8);
            WeituoTitilePanel.SetContentKey(0, "BidAskRankBorad.WeiBuyQueue", BrushKeys.DataRise);
        }
        public Security Security
        {
            get => _security;
            set
            {
                // Assigning the same security returns early, so no data is cleared and no feed
                // restart happens.
                if (_security == value)
                {
                    return;
                }
                _security = value;
                // Drops the old security's level-2 data before anything new is requested.
                _data?.Clear();
                // In cached mode the price and volume cells go back to "--" right away.
                if (_isDataFromSuperTradeCache)
                {
                    TitilePanel.SetData(1, "--", BrushKeys.DataUnchanged);
                    TitilePanel.SetData(2, "--", BrushKeys.Cyan6);
                }

                //主动刷新界面  不需要判断当前交易品种
                if (IsVisible)
                {
                    RestartDataFeed();
                }
            }
        }
        public bool IsDataFromSuperTradeCache
        {
            get => _isDataFromSuperTradeCache;
            set
            {
                if (_isDataFromSuperTradeCache == value)
                {
                    return;
                }
                _isDataFromSuperTradeCache = value;
                // The data source also receives the flag, keeping the two in step.
                _data.SuperTrade = value;
            }
        }
        private void data_OnIndexChanged(object sender, IndexEventArgs e)
        {
            // Invoke runs the body on the UI thread and blocks the raiser until the snapshot is
            // stored and, if possible, drawn.
            Dispatcher.Invoke(() => {
                // Stored before the checks below, so a hidden, narrow or row-less widget still
                // keeps the newest snapshot for a later redraw.
                orders = e.IndexData;
                // Width of 50 or less, or no rows yet (only the size handler creates them), skips
                // drawing; OnWidgetSizeChange draws the stored snapshot later.
                if (!IsVisible || ActualWidth <= 50 || RankPanles.Count <= 0)
                {
                    return;
                }
                DoReply(e.IndexData);
            });
        }
        public DateTime CurTime
        {
            get => _CurTime;
            set
            {
                // Every assignment re-runs the lookup, even when the time is unchanged.
                _CurTime = value;
                UpdateCurTime();
            }
        }
        /// <summary>
        /// Always reports true, and assignments are ignored.
        /// </summary>
        public override bool isLogicSealMember { get => true; set { } }
        /// <summary>
        /// Builds the header only: the caption dock row on top, then the summary row; queue rows
        /// are appended below by the size handler.
        /// </summary>
        public UserControl CreateDefaultLayout()
        {
            CreateLoginTitle();
            _border.SetBorderBrushKey(BrushKeys.L1);
            _moreIcon.SetBorderBrushKey(BrushKeys.L1);

            UserControl rs = new UserControl();
            rs.SetDefaultFontConfig();
            _moreIcon.Content = _icon;
            _icon.Visibility= Visibility.Collapsed;
            _icon.Padding = new Thickness(2, 2, 2, 2);
            _border.Child = _TextBlock;
            // Border and icon label dock right in that order, and the caption panel, added last,
            // fills the remaining width of the DockPanel.
            WeituoTitleDockPanel.AddChild(_border, Dock.Right);
            WeituoTitleDockPanel.AddChild(_moreIcon, Dock.Right);
            WeituoTitleDockPanel.AddChild(WeituoTitilePanel, Dock.Left);
            main_panel.Children.Add(WeituoTitleDockPanel);
            main_panel.Children.Add(TitilePanel);
            rs.Content = main_panel;
            // Hover handlers only change the icon's hover fill; a mouse press opens the detail
            // window.
            _icon.MouseDown += ListDown;
            _icon.MouseEnter += IconMouseEnter;
            _icon.MouseLeave += IconMouseLeave;
            return rs;
        }

        private void CreateLoginTitle()
        {
            // With the config switch off, the login text stays collapsed and gets no click
            // handler.
            if (!Helpers.GetSpecialConfig( Functions.RT_OSAuthenticationWidget, true))
            {
                _TextBlock.Visibility = Visibility.Collapsed;
                return;
            }
            // Text is built as three runs; only the middle run shows a hand cursor, but the click
            // handler sits on the whole TextBlock.
            var logintext = new Run("(");
            logintext.SetForegroundKey(BrushKeys.C2);
            _TextBlock.Inlines.Add(logintext);
            var login_run = new Run { Cursor = Cursors.Hand };
            login_run.SetForegroundKey(BrushKeys.C4);
            login_run.SetTextKey("LoginBoxWidget.Login");
            _TextBlock.Inlines.Add(login_run);
            var logininfo = new Run();
            logininfo.SetTextKey("LoginBoxWidget.LoginTrade");
            logininfo.SetForegroundKey(BrushKeys.C2);
            _TextBlock.Inlines.Add(logininfo);

            _TextBlock.MouseLeftButtonDown += loginLabel_MouseLeftButtonDown;
        }
        private void loginLabel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Sends an action report with the numeric id and labels, then starts the trade client.
            WeldalioBratenor.Current.SendActionNew(28928, WeldalioBratenor.NoneKey, LeftButtonDown, new string[] { "个股", "L2买卖队列", "登录" });
            TradeClientController.StartTradeClient(peizhiControl: "1");
        }
        private void IconMouseEnter(object sender, MouseEventArgs e)
        {
            (sender as WeldalioIcon).IconHoverFill = Theme.Brushes[BrushKeys.T4];
        }
        private void IconMouseLeave(object sender, MouseEventArgs e)
        {
            (sender as WeldalioIcon).IconHoverFill = Theme.Brushes[BrushKeys.C2];
        }
        public override void MarketChanged(string market)
        {
            // Restarts only for a two-character market code found at the second character of the
            // current security's market text, and never for a null or bad security.
            if (market.Length == 2 && !Security.IsNullOrBad(_security) && _security.Market.ToString().IndexOf(market) == 1)
            {
                RestartDataFeed();
            }
        }
        public void RefreshBidAskSigns()
        {
            // Skipped when the queue-waiting config is on or data comes from the cache; otherwise
            // it needs a queue, a valid security and a known first price before redrawing.
            if (Helpers.GetSpecialConfig( Functions.RT_TradeButtonQueuWaiting, false) || IsDataFromSuperTradeCache) return;
            if (orders != null && orders.OrderQueue != null && !Security.IsBad()
                && !double.IsNaN(FirstPrice))
            {
                OnUpdateTitle(orders);
                OnUpdateVolums(orders);
            }
        }
        public void BTSTrendDateReply()
        {
            IsShowLoginMessage();
        }
        public void IsShowLoginMessage()
        {
            // Config or cached mode always hides the login border.
            if (Helpers.GetSpecialConfig(Functions.RT_TradeButtonQueuWaiting, false) || IsDataFromSuperTradeCache)
            {
                _border.Visibility = Visibility.Collapsed;
                return;
            }

            if (trader_instance.instance.is_loging == true)
            {
                _border.Visibility = Visibility.Collapsed;
                return;
            }
            // The border is shown only when not logged in and no side key is set; any other case
            // leaves its visibility as it was.
            if (trader_instance.instance.is_loging == false && key == "")
            {
                _border.Visibility = Visibility.Visible;
            }
        }
        public void SetFields(string Key)
        {
            key = Key;
            // "sell" and "AllSell" both switch colours, captions and fields to the ask side, but
            // only "sell" also hides the login border; any other key keeps the bid setup.
            if (Key == "sell")
            {
                volumesKey = BrushKeys.DataFall;
                BigDefualtKey = BrushKeys.Green3;
                TitilePanel.SetContentKey(0, "BidAskRankBorad.Sellyi", BrushKeys.Gray8);
                WeituoTitilePanel.SetContentKey(0, "BidAskRankBorad.WeiSellQueue", BrushKeys.DataFall);
                CountField = QuoteFields.ask_count_1;
                PriceField = QuoteFields.ask_price_1;
                _border.Visibility = Visibility.Collapsed;
            }
            else if (Key == "AllSell")
            {
                volumesKey = BrushKeys.DataFall;
                BigDefualtKey = BrushKeys.Green3;
                TitilePanel.SetContentKey(0, "BidAskRankBorad.Sellyi", BrushKeys.Gray8);
                WeituoTitilePanel.SetContentKey(0, "BidAskRankBorad.WeiSellQueue", BrushKeys.DataFall);
                CountField = QuoteFields.ask_count_1;
                PriceField = QuoteFields.ask_price_1;
            }
        }

        public async void DoPreCLoseRequest()
        {
            // A single request fetches previous close together with the current side's first-level
            // count and price; an empty reply changes nothing.
            var rsp = new RealtimeReplyData(await NewProtocol.DataCenter.RequestRealtimeV2(_security, new QuoteField[] { QuoteFields.prev_close, CountField, PriceField }));
            if (rsp.data.Count <= 0)
            {
                return;
            }
            if (rsp.data.ContainsKey(_security))
            {
                var data = rsp.data[_security];
                if (data.ContainsKey(QuoteFields.prev_close))
                {
                    // TryValueAsDouble writes straight into preClose, and UpdatePrice then
                    // recolours the price against it.
                    data[QuoteFields.prev_close].TryValueAsDouble(out preClose);
                    UpdatePrice();
                }
                bool has_change = false;
                if (data.ContainsKey(CountField))
                {
                    data[CountField].TryValueAsDouble(out FirstCount);
                    has_change = true;
                }
                if (data.ContainsKey(PriceField))
                {
                    data[PriceField].TryValueAsDouble(out FirstPrice);
                    has_change = true;
                }
                // The title is redrawn only when at least one first-level field arrived, using
                // whatever snapshot orders holds, which may be null.
                if (has_change)
                {
                    OnUpdateTitle(this.orders);
                }
            }
        }
        public async Task DoLevel2Request()
        {
            if (Security.IsNullOrBad(_security)) return;

            if (_isDataFromSuperTradeCache)
            {
                // In cached mode the feed starts only when CurTime lies on the security's last
                // trade date, and failures are logged instead of thrown.
                if (!time_zone_market_info_service.instance.IsLastTradeDate(_security, CurTime)) return;
                try
                {
                    await _data.StartDataFeed(key, _security);
                    // After the cached feed starts, CurTime is located in the fresh data, clearing
                    // the display if it is not found.
                    UpdateCurTime();
                }
                catch (Exception e)
                {
                    Logger.Info("DoLevel2Request.UpdateCurTime error:" + e.Message);
                }
            }
            else
            {
                await _data.StartDataFeed(key, _security);
            }
        }
        private void UpdateCurTime()
        {
            // Years up to 1970, including a default DateTime, count as no time set; otherwise a
            // failed lookup resets the price and volume cells and clears the queue display.
            if (CurTime.Year > 1970 && !_data.IndexTimeSearch(CurTime))
            {
                TitilePanel.SetData(1, "--", BrushKeys.DataUnchanged);
                TitilePanel.SetData(2, "--", BrushKeys.Cyan6);
                ClearUI();
            }
        }
        public void PushStop()
        {
            // Handlers are detached before the jobs stop, so no late push reaches
            // DoSubScribeReply.
            foreach (var push_job in push_jobs)
            {
                push_job.Pushed -= DoSubScribeReply;
            }
            push_jobs.Stop();
            push_jobs.Clear();

            // Also stops the level-2 feed, so queue events end as well as first-level pushes.
            _data?.StopDataFeed();
        }

        public void DoSubScribeReply(DataPushJob push_job, DataResponse rsp_v2)
        {
            // Pushes that carry no change for the current security are ignored.
            if (!(rsp_v2 as Weldalio.Core.Protocols.DataResponseV2).AsPushChanged().ContainsKey(this.Security)) return;
            var data = new Weldalio.Api.Quotes.GenericSubscribePushData(rsp_v2 as Weldalio.Core.Protocols.DataResponseV2).find_data_by_security(_security);
            if (data != null)
            {
                if (data.ContainsKey(PriceField))
                {
                    // Count is read only when the price field is present; the new values reach the
                    // screen at the next title update.
                    data[PriceField].TryValueAsDouble(out var cur_price_str);
                    if (FirstPrice != cur_price_str) { FirstPrice = cur_price_str; }
                    data[CountField].TryValueAsDouble(out var cur_count_str);
                    if (FirstCount != cur_count_str) { FirstCount = cur_count_str; }
                }
            }
        }
        private async void DoSubScibe()
        {
            // Previous jobs are always dropped first, and a new subscription is made only while
            // the widget is visible.
            PushStop();
            if (IsVisible)
            {
                var jobs = NewProtocol.DataCenter.SubscribeRealtimeV2(new List<Security> { _security }, new List<QuoteField> { CountField, PriceField });
                foreach (var job in jobs)
                {
                    job.Pushed += DoSubScribeReply;
                }
                push_jobs.AddRange(jobs);
            }
        }
        public override void StartDataFeed()
        {

            // Resets everything first; the previous-close request and the level-2 start are not
            // awaited, so their replies land later on their own.
            this.StopDataFeed();
            DoPreCLoseRequest();
            DoLevel2Request();
            // No subscription or login check without a usable security.
            if (Security.IsNullOrBad(_security))
            {
                return;
            }
            DoSubScibe();
            IsShowLoginMessage();
        }
        public override void StopDataFeed()
        {
            // Clearing orders makes later resizes hide all queue rows until a new snapshot
            // arrives.
            orders = null;
            preClose = double.NaN;
            FirstCount = double.NaN;
            FirstPrice = double.NaN;
            PushStop();
            TitilePanel.SetLabelWidth(1, double.NaN);
        }

        /// <summary>
        /// Price and title are updated before the null check, so the summary still shows
        /// first-level values when there is no queue.
        /// </summary>
        public void DoReply(IOrderLevel data)
        {
            UpdatePrice();
            OnUpdateTitle(data);

            if (data == null)
            {
                ClearUI();
                return;
            }

            OnUpdateVolums(data);
        }
        void ClearUI()
        {
            int index = 0;
            // Rows are hidden, not removed, so the next snapshot can reuse them.
            foreach (var panel in RankPanles)
            {
                panel.Visibility = Visibility.Hidden;
                index++;
            }
            // Price and volume cells keep known first-level values and fall back to "--" only when
            // those are NaN.
            if (double.IsNaN(FirstPrice))
            {
                TitilePanel.SetData(1, "--", BrushKeys.DataUnchanged);
            }
            if (double.IsNaN(FirstCount))
            {
                TitilePanel.SetData(2, "--", BrushKeys.Cyan6);
            }
            TitilePanel.SetData(3, "--", BrushKeys.Cyan6);
            TitilePanel.SetData(4, "--", BrushKeys.Cyan6);

            // Caption cells 2 to 5 are emptied, and the detail icon is hidden with them.
            WeituoTitilePanel.SetData(2, "", volumesKey);
            WeituoTitilePanel.SetData(3, "", volumesKey);
            WeituoTitilePanel.SetData(4, "", volumesKey);
            WeituoTitilePanel.SetData(5, "", volumesKey);
            _icon.Visibility = Visibility.Collapsed;

            TitilePanel.Plot();
            WeituoTitilePanel.Plot();
        }
        /// <summary>
        /// 左面的最新价格
        /// </summary>
        public void UpdateLatestPrice()
        {
            // Zero, negative or NaN first prices show "--" in the unchanged colour.
            if (!double.IsNaN(FirstPrice) && FirstPrice > 0)
            {
                string priceTextKey = GetPriceKey();

                // A null or bad security uses 2 decimals; otherwise the security's own decimal
                // count sets the format, e.g. 3 gives "F3".
                var code_decimal = Security.IsNullOrBad(Security) ? 2 : Weldalio.Core.collection_profile.GetCodeDecimal(Security);
                TitilePanel.SetData(1, FirstPrice.ToString(string.Format("F{0}", code_decimal)), priceTextKey);
            }
            else
            {
                TitilePanel.SetData(1, "--", BrushKeys.DataUnchanged);
            }
        }
        private string GetPriceKey()
        {
            string priceTextKey = BrushKeys.DataUnchanged;
            // A 0.001 tolerance around the previous close: with preClose 10.00, 10.0005 stays
            // unchanged, 10.01 rises and 9.99 falls.
            if (FirstPrice > preClose + 0.001)
            {
                priceTextKey = BrushKeys.DataRise;
            }
            else if (FirstPrice < preClose - 0.001)
            {
                priceTextKey = BrushKeys.DataFall;
            }

            return priceTextKey;
        }
        public void SetBorderWidth(int leftminWidth, int allWidth)
        {
            // With leftminWidth 138 and allWidth 318, a width of 100 gives 0, 250 gives 112, and
            // 318 or more gives rightMinWidth 180.
            if (ActualWidth < leftminWidth)
            {
                _border.Width = 0;
                _TextBlock.Width = 0;
            }
            else if (ActualWidth < allWidth)
            {
                _border.Width = ActualWidth - leftminWidth < 0 ? 0 : ActualWidth - leftminWidth;
                _TextBlock.Width = ActualWidth - leftminWidth < 0 ? 0 : ActualWidth - leftminWidth;
            }
            else
            {
                _border.Width = rightMinWidth;
                _TextBlock.Width = rightMinWidth;
            }
        }
        public void OnUpdateTitle(IOrderLevel data)
        {
            // The time cell is cleared first, so it stays empty whenever there is no queue.
            WeituoTitilePanel.clear_data(1);
            // Without a queue the narrow layout is used and the summary falls back to the
            // first-level count and price.
            if (data == null || !data.OrderQueue.Any())   // 筹码分布与量价趋势没有挂单队列数据
            {
                SetBorderWidth(leftMinWidthreply, WidgetMinWidthreply);

                if (!double.IsNaN(FirstCount))
                {
                    // Shares become units: a first count of 12345 with 100 shares per unit rounds
                    // to 123.
                    TitilePanel.SetData(2, (Math.Round(FirstCount / Security.Market.Info.ShareCountPerUnit, 0)).ToString("F0") + "手".CurrentLanguageText(true), BrushKeys.Cyan6);
                }
                else
                {
                    TitilePanel.SetData(2, "--", BrushKeys.Cyan6);
                }
                TitilePanel.SetData(3, "--", BrushKeys.Cyan6);
                TitilePanel.SetData(4, "--", BrushKeys.Cyan6);

                UpdateLatestPrice();
                return;
            }
            double totalcount = data.TotalQuantity;
            double totalcount_with_big = data.TotalLargeQuantity;
            BigCount = data.TotalLargeCount;
            // Totals become units and are rounded, e.g. 123456 shares at 100 per unit gives 1235.
            totalcount = (Math.Round(totalcount / Security.Market.Info.ShareCountPerUnit, 0));
            totalcount_with_big = (Math.Round(totalcount_with_big / Security.Market.Info.ShareCountPerUnit, 0));
            // The last queued order's time goes into the caption's time cell.
            var lastOne = data.OrderQueue.LastOrDefault();

            WeituoTitilePanel.SetData(1, lastOne.Time.ToString("HH:mm:ss"), BrushKeys.Gray8);
            WeituoTitilePanel.SetFontSize(1, FontKeys.Smaller);

            // A large-order summary switches to the wide width pair, and its wording depends on
            // whether CountField is the bid field.
            if (BigCount > 0)
            {
                if (CountField.Equals(QuoteFields.bid_count_1))
                {
                    WeituoTitilePanel.SetData(2, $"主力买单{FieldTextConverter.get_volume(totalcount_with_big, 1)}{GetSecurityUnit()}，共{BigCount}笔".CurrentLanguageText(true), volumesKey);
                }
                else
                {
                    WeituoTitilePanel.SetData(2, $"主力卖单{FieldTextConverter.get_volume(totalcount_with_big, 1)}{GetSecurityUnit()}，共{BigCount}笔".CurrentLanguageText(true), volumesKey);
                }
                WeituoTitilePanel.SetFontSize(2, FontKeys.Smaller);
                SetBorderWidth(leftMinWidth, WidgetMinWidth);
            }
            else
            {
                SetBorderWidth(leftMinWidthreply, WidgetMinWidthreply);
                WeituoTitilePanel.SetData(2, string.Empty, BrushKeys.DataUnchanged);
            }

            // Volume and order count use the snapshot total when positive, otherwise the
            // first-level count; with neither, those cells keep their previous text.
            if (totalcount > 0)
            {
                TitilePanel.SetData(2, totalcount.ToString() + GetSecurityUnit(), BrushKeys.Cyan6);
                TitilePanel.SetData(3, orders.TotalCount.ToString() + $"笔", BrushKeys.Cyan6);
                double v3 = 0;
                // Average per order is "--" for a zero order count, avoiding division by zero.
                if (double.IsNaN(totalcount) || orders.TotalCount == 0)
                {
                    TitilePanel.SetData(4, "--", BrushKeys.Cyan6);
                }
                else
                {
                    // Example: 1235 units over 50 orders gives 24.7, shown with one decimal.
                    v3 = totalcount / orders.TotalCount;
                    TitilePanel.SetData(4, v3.ToString("F1") + GetSecurityUnit("/笔"), BrushKeys.Cyan6);
                }
                TitilePanel.SetLabelWidth(4, double.NaN);
            }
            else if (FirstCount > 0)
            {
                TitilePanel.SetData(2, ((Math.Round(FirstCount / Security.Market.Info.ShareCountPerUnit, 0)).ToString("F0")) + GetSecurityUnit(), BrushKeys.Cyan6);
                TitilePanel.SetData(3, orders.TotalCount.ToString() + $"笔", BrushKeys.Cyan6);

                if (double.IsNaN(FirstCount) || orders.TotalCount == 0)
                {
                    TitilePanel.SetData(4, "--", BrushKeys.Cyan6);
                }
                else
                {
                    // Same average, but from the first-level count: 5000 shares at 100 per unit
                    // over 20 orders gives 2.5.
                    var v3 = (FirstCount / Security.Market.Info.ShareCountPerUnit) / data.TotalCount;
                    TitilePanel.SetData(4, v3.ToString("F1") + GetSecurityUnit("/笔"), BrushKeys.Cyan6);
                }
                TitilePanel.SetLabelWidth(4, double.NaN);
            }
            // Entrust info fills caption cells 3 to 5 before both rows are plotted.
            this.GetEntrustInfo();
            WeituoTitilePanel.Plot();
            TitilePanel.Plot();
        }

        private void GetEntrustInfo()
        {
            // Returns entrust entries for the current queue and whether the detail icon should
            // show.
            var (enumerable, showdetailicon) = this.GetRankInfo();
            if (enumerable.Any())
            {
                var i = 3;
                // With exact location, up to three entries, each its entrust count and rank text,
                // fill cells 3, 4 and 5 docked right.
                if (_data.SupportLocateExactly)
                {
                    foreach (var row in enumerable.Take(3))
                    {
                        var str = $"{row.EntrustCount}手：{row.RankInfo} ";
                        WeituoTitilePanel.SetData(i, str, BrushKeys.Gray8, alignment: Dock.Right);
                        WeituoTitilePanel.SetFontSize(i, FontKeys.Smaller);
                        i++;
                    }
                }
                else
                {
                    // Otherwise one summary goes in cell 3: total WTAmount in units plus a hint
                    // text, e.g. 30000 shares at 100 per unit gives 300.
                    WeituoTitilePanel.SetData(i, $"{enumerable.Sum(it => it.WTAmount) / Security.Market.Info.ShareCountPerUnit}手 {Theme.Languages.GetCurrentLanguageText("点击详情查看排队", false)}", BrushKeys.Gray8, alignment: Dock.Right);
                    WeituoTitilePanel.SetFontSize(i, FontKeys.Smaller);
                }
            }
            if (showdetailicon)
            {
                _icon.Visibility = Visibility.Visible;
            }
            else
            {
                _icon.Visibility = Visibility.Collapsed;
            }
        }
        private (List<EntrustInfoDto>, bool) GetRankInfo()
        {
            // Side follows CountField: bid fields give buy entrusts, anything else gives sell.
            var entrusttype = CountField.Equals(QuoteFields.bid_count_1) ? EntrustType.B : EntrustType.S;
            // Reads orders directly, so it needs a non-null snapshot.
            return RankController.RefreshEntrustInfo(Security, (double)orders.Price, new Weldalio.Sdk.Controls.DelegateSearcher(orders.OrderQueue), entrusttype, false, "排队");
        }

        private string GetSecurityUnit(string otherUnit = "")
        {
            var unit = "手";
            // Bond markets and USTD use a face-value unit; all others use the lot unit.
            if (Security.Market.IsOneOf(Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.USTD))
            {
                unit = "千元面额";
            }
            // The suffix is joined before localizing, so "/笔" yields a per-order unit text.
            unit += otherUnit;
            return unit.CurrentLanguageText(true);
        }
        /// <summary>
        /// 设置价格与颜色
        /// </summary>
        private void UpdatePrice()
        {
            // No snapshot leaves the price cell untouched.
            if (orders == null)
            {
                return;
            }

            string priceTextKey = BrushKeys.DataUnchanged;
            double price = (double)orders.Price;
            // A zero queue price falls back to the first-level price.
            if (price == 0)
            {
                price = FirstPrice;
            }
            if (price > preClose + 0.001)
            {
                priceTextKey = BrushKeys.DataRise;
            }
            else if (price < preClose - 0.001)
            {
                priceTextKey = BrushKeys.DataFall;
            }

            string format = "F";
            format += Security.IsNullOrBad(Security) ? 2 : Weldalio.Core.collection_profile.GetCodeDecimal(Security);
            // Zero or negative values show "--"; with both prices NaN, "--" is shown as well.
            if (!double.IsNaN(price))
            {
                TitilePanel.SetData(1, price > 0 ? price.ToString(format) : "--", priceTextKey);
            }
            else if (!double.IsNaN(FirstPrice))
            {
                TitilePanel.SetData(1, FirstPrice > 0 ? FirstPrice.ToString(format) : "--", priceTextKey);
            }
            else
            {
                TitilePanel.SetData(1, "--", priceTextKey);
            }
        }
        public void OnUpdateVolums(IOrderLevel orders)
        {
            var orderQueue = orders.OrderQueue;

            int i = 0;
            int rowIndex = -1;
            int columnIndex = -1;
            // Columns that fit after reserving 18 pixels for the icon; if the label width plus 2
            // were 60, a width of 318 gives 300 / 60 = 5 columns.
            int columns = (int)(ActualWidth - 18) / (int)(RankPanel.LabelDefaultWidth + 2); //18这个值是图标的Width，(Label的笔数那里也有个图标Width，18)
            if (columns <= 0)
            {
                return;
            }

            // Spreads spare width evenly: 300 / 5 - 0.5 gives labels 59.5 wide.
            var labelWidth = (ActualWidth - 18) / columns - 0.5;
            // True when the snapshot's total order count differs from the queue length, so a
            // "......" marker follows the last shown value.
            bool allCountContinue = orders.TotalCount != orderQueue.Count; //表示后面还有挂单，所以第一列显示"......"

            var(entinfo, bshowdetailicon) = GetRankInfo();
            foreach (var item in orderQueue)
            {
                // Orders fill rows left to right: with 5 columns, item 7 lands in row 1, column 2.
                rowIndex = i / columns;
                columnIndex = i % columns;

                // Items past the last row are skipped, but counting goes on, so rowIndex can pass
                // the row count.
                if (rowIndex < RankPanles.Count)
                {
                    var rank = RankPanles[rowIndex];
                    rank.Visibility = Visibility.Visible;

                    string dataKey = Weldalio.UI.BrushKeys.Transparent; // 零手会把背景给覆盖显示成compco1的颜色，没必要绘制，设成透明就行了
                    if (item.IsBid)
                    {
                        // Items with IsBid set get the BigDefualtKey background instead of
                        // transparent.
                        dataKey = BigDefualtKey;
                    }

                    //大盘模式最后一行"占位"
                    if (rowIndex == RankPanles.Count - 1 && columnIndex == columns - 1)
                    {
                        // When the queue reaches the last cell of the last row, that cell shows
                        // "......" instead of a value and the loop stops.
                        rank.SetData(columnIndex, "......", volumesKey, dataKey, Dock.Left);
                        rank.clear_data(columnIndex + 1);
                        break;
                    }

                    // Volumes are shown in units after masking, see GetHandsValue.
                    double var = GetHandsValue(item.Volume);
                    // With exact location, an order whose time and volume match an entrust entry
                    // gets the entrust background instead.
                    if (_data.SupportLocateExactly && entinfo.Any(it =>it.MatchedHQTime== item.Time && it.WTAmount == item.Volume))
                    {
                        dataKey = entrustKey;
                    }
                    rank.SetData(columnIndex, var.ToString(), volumesKey, dataKey);
                    rank.SetLabelWidth(columnIndex, labelWidth);

                    //只行列结束时, "......"
                    if (i == (orderQueue.Count - 1) || columnIndex == columns - 1)
                    {
                        // At the end of the queue or of a row, the next cell index is passed to
                        // clear_data, the same call the final loop makes with cell 0 for rows past
                        // the last one used.
                        rank.clear_data(columnIndex + 1);
                    }

                    //添加"......", 需要判断下一行是否可以添加
                    if (i == orderQueue.Count - 1 && allCountContinue)
                    {
                        // The marker is added only if the last value leaves room in its row: with
                        // 5 columns and 10 orders, 10 % 5 == 0, so none is added.
                        if ((i + 1) % columns != 0)
                        {
                            rank.SetData(columnIndex + 1, "......", volumesKey, dataKey);
                        }
                    }
                }
                i++;
            }

            i = 0;
            foreach (var panel in RankPanles)
            {
                // rowIndex is the last row reached; an empty queue leaves it at -1, so every row
                // is cleared.
                if (i > rowIndex)
                {
                    panel.clear_data(0);
                }

                // Only rows whose content changed are replotted.
                if (panel.isContentChanged)
                {
                    panel.Plot();
                }
                i++;
            }
        }
        private double GetHandsValue(long item)
        {
            // Keeps only the low 24 bits, then rounds to units: 150000 shares at 100 per unit
            // gives 1500.
            var var = item & 0xFFFFFF;
            return (Math.Round((double)var / Security.Market.Info.ShareCountPerUnit, 0));
        }
        public void OnWidgetSizeChange(object obj, SizeChangedEventArgs args)
        {
            //ActualWidth比较奇怪，跟其他的界面设置大小不一致，间隔1个左右。 changed width from :318 to :319 changed height from :249 to :249.5
            if (BigCount > 0)
            {
                // Same rules as SetBorderWidth, applied to the new size: with large orders, a
                // width of 400 gives 400 - 293 = 107; without them, 250 gives 250 - 138 = 112.
                if (args.NewSize.Width < WidgetMinWidth)
                {
                    _border.Width = args.NewSize.Width - leftMinWidth < 0 ? 0 : args.NewSize.Width - leftMinWidth;
                    _TextBlock.Width = args.NewSize.Width - leftMinWidth < 0 ? 0 : args.NewSize.Width - leftMinWidth;
                }
                else
                {
                    _border.Width = rightMinWidth;
                    _TextBlock.Width = rightMinWidth;
                }
            }
            else
            {
                if (args.NewSize.Width < WidgetMinWidthreply)
                {
                    _border.Width = args.NewSize.Width - leftMinWidthreply < 0 ? 0 : args.NewSize.Width - leftMinWidthreply;
                    _TextBlock.Width = args.NewSize.Width - leftMinWidthreply < 0 ? 0 : args.NewSize.Width - leftMinWidthreply;
                }
                else
                {
                    _border.Width = rightMinWidth;
                    _TextBlock.Width = rightMinWidth;
                }
            }



            // Two header rows are subtracted: a height of 249.5 gives 249 / 25 - 2 = 7 rows, and
            // heights under 50 return before any row changes.
            int RowCount = (int)(args.NewSize.Height) / RowHeight - 2;  //挂单取整 标题行2行

            if (RowCount < 0)
            {
                return;
            }

            // Only missing rows are created, added collapsed at RowHeight under the header.
            if (RowCount > RankPanles.Count)
            {
                Helpers.LoopAction(RowCount - RankPanles.Count, () => {
                    var panel = new RankPanel { Visibility = Visibility.Collapsed, Height = RowHeight };
                    RankPanles.Add(panel);
                    main_panel.Children.Add(panel);
                });
            }

            var i = 0;
            foreach (var panel in RankPanles)
            {
                // Rows beyond the fitting count are hidden, and all rows stay hidden while no
                // snapshot exists.
                panel.Visibility = i < RowCount && orders != null ? Visibility.Visible : Visibility.Hidden;   //如果_orders为空，不应该显示队列数据
                i++;
            }

            // The stored snapshot is redrawn to the new column and row count.
            if (orders != null)
            {
                OnUpdateVolums(orders);
            }
        }

        private void ListDown(object sender, MouseButtonEventArgs e)
        {
            var item = sender as WeldalioIcon;
            var entrusttype = EntrustType.B;
            var color = BrushKeys.Red3;

            // Starts from the icon's top-left corner in screen coordinates, then moves right by
            // the icon width and up 300 pixels to place the detail window.
            var p = item.TranslatePoint(new Point(0, 0), this);
            p = this.PointToScreen(p);
            p.X += item.Width;
            p.Y -= 300;
            // Ask-side fields switch the detail window to sell entrusts with the Green3 colour.
            if (CountField == QuoteFields.ask_count_1)
            {
                entrusttype = EntrustType.S;
                color = BrushKeys.Green3;
            }
            // Sends an action report, then opens the detail window with the current first price.
            WeldalioBratenor.Current.SendActionNew(28929, NoneKey, LeftButtonDown, new string[] { "个股_L2买卖队列", "L2队列明细" });
            Level2Window.GetLevel2WindowAndShowDetail(this, Security, entrusttype, FirstPrice, color, p);
        }
    }
}
