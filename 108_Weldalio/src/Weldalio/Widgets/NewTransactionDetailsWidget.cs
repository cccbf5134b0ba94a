/*
 * Shows a live, height-filling list of tick-by-tick trades for one security, with time, price
 * coloured against the previous close, and volume in the market's share units, plus a pause toggle
 * and a button that opens a big-trade analysis window. Setting Security or calling StartDataFeed
 * requests the previous close and the newest ViewCount trades into TradeDetailCache, and only
 * after that subscribes to pushes that also flow into the cache. The cache's change events are
 * coalesced onto the dispatcher, which then redraws either the newest rows or, when a moment has
 * been chosen through SetCurTime, the rows around that moment, found on a background task and
 * highlighted. CurTime, Curprice, CurVolume, CurTimesCount and next_request_param are shared
 * between the UI thread and tasks under _Sync. A CurTime of 0 means the widget follows the newest
 * trades.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Cache;
using System.Windows.Threading;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.Table;
using RefreshByMoney = Weldalio.Common.RefreshByMoney;
using BigTradeAnlysis3 = Module.TransactionDetails.NewBigTradeAnlysis3; // the super users' big-trade analysis window: 070's NewBigTradeAnlysis3, as 070's widget names it
namespace Weldalio.Widgets
{
    internal class NewTransactionDetailsWidget : Widget, ISecuritySettable, ITradeTimeSettable, ITradeInterface, IWeekEventLanguage, IWeekEventFont
    {
        /// <summary>
        /// Non-null while a redraw is queued on the dispatcher. Further cache notifications are
        /// dropped until it runs, so a burst of changes costs one UpdateValueUI.
        /// </summary>
        private DispatcherOperation UpdateUIChangedDispatcherOperation;
        private DispatcherOperation UpdateUIPushChangedDispatcherOperation;
        /// <summary>
        /// Guards pendingPushCount. The push notification adds to it and the queued dispatcher
        /// action reads and clears it, and these two may run on different threads.
        /// </summary>
        object checkpush = new object();
        int pendingPushCount = 0;
        Security _security = Security.BadSecurity;
        bool isDetailRequesting;
        /// <summary>
        /// Stays NaN until a previous close is known. Every redraw path returns early while it is
        /// NaN, so no rows appear before the first prev_close reply.
        /// </summary>
        double preClose = double.NaN;

        /// <summary>
        /// A default only. The Loaded handler replaces it with a value measured from the theme
        /// font.
        /// </summary>
        double RowHeight = 21.5;
        string TestStr = "国国国国";
        /// <summary>
        /// Only ever grows: OnSizeChange adds panels when more rows fit, and surplus panels are
        /// hidden rather than removed.
        /// </summary>
        List<NewDetailPanel> DetailPanles = new List<NewDetailPanel>();
        ModuleBlock title;
        Label label = new Label() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 0, 0) };
        WindowButton button = new WindowButton("Transaction.Super"); //超大单分析
        TradeDetailCache cache = new TradeDetailCache();
        WrapPanel main_panel = new WrapPanel() { Orientation = Orientation.Vertical, FocusVisualStyle = null };

        DockPanel MainDockPanel = new DockPanel();
        DrawingImage stop = Theme.Drawings["DrawingGroup.Stop"];
        DrawingImage start = Theme.Drawings["DrawingGroup.Start"];

        WeldalioWindow module_window;
        BigTradeAnlysis3 big_trade_analysis_tools;

        /// <summary>
        /// When true, UpdatePushValueUI ignores pushes, so the rows are not moved back to the
        /// newest trades.
        /// </summary>
        bool _IsDataFromSuperTradeCache = false;
        DateTime _curtime = new DateTime();

        public NewTransactionDetailsWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            this.Child = this.CreateDefaultLayout();
            this.SizeChanged += new SizeChangedEventHandler(OnWidgetSizeChange);
            // Coalesces cache changes. The queued action swallows any exception so the finally
            // block always clears the pending operation, and later notifications can queue again.
            cache.UpdateUIChanged += () =>
            {
                if (this.UpdateUIChangedDispatcherOperation == null)
                {
                    this.UpdateUIChangedDispatcherOperation = this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            this.UpdateValueUI();
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            this.UpdateUIChangedDispatcherOperation = null;
                        }
                    }));
                }
            };

            // Same coalescing as above for pushes. Counts from coalesced notifications are
            // summed and applied together.
            cache.UpdateUIPushChanged += (count) =>
            {
                // The count is added before checking for a queued action, so counts from
                // notifications that find one already queued are not lost.
                lock (checkpush)
                {
                    this.pendingPushCount += count;
                }
                if (this.UpdateUIPushChangedDispatcherOperation == null)
                {
                    this.UpdateUIPushChangedDispatcherOperation = this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            int total;
                            // Takes and resets the sum in one locked step. For example, pushes of
                            // 1, 2 and 4 arriving before the dispatcher runs produce a single
                            // UpdatePushValueUI(7).
                            lock (checkpush)
                            {
                                total = this.pendingPushCount;
                                this.pendingPushCount = 0;
                            }
                            this.UpdatePushValueUI(total);
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            this.UpdateUIPushChangedDispatcherOperation = null;
                        }
                    }));
                }
            };

            // The tooltip text decides the direction. When it equals the localized text looked up
            // for the given key, the icon switches to start; otherwise it switches back to stop.
            // Either way cache.ChangeState runs once per click.
            label.MouseDown += (sender, e) =>
            {
                if (label.ToolTip.Equals(Theme.Languages.GetCurrentLanguageText("暂停", false)))
                {
                    label.Content = new WeldalioIcon("DrawingGroup.DetailsStart");
                    label.set_text_tooltip("Transaction.Start");
                }
                else
                {
                    label.Content = new WeldalioIcon("DrawingGroup.DetailsStop");
                    label.set_text_tooltip("Transaction.Stop");
                }

                cache.ChangeState();
            };

            // Row height can only be measured once the widget is loaded and the theme font
            // applies.
            Loaded += TransactionDetailsWidget_Loaded;
        }

        /// <summary>
        /// Always reports true, and the setter ignores its value.
        /// </summary>
        public override bool isLogicSealMember
        {
            get { return true; }
            set { }
        }

        void TransactionDetailsWidget_Loaded(object sender, RoutedEventArgs e)
        {
            // Measures TestStr at 14 points in the theme font and adds 2, so text 17.5 high gives
            // 19.5 per row. OnSizeChange then divides the available height by this value.
            var ft = Theme.Fonts.MakeFormattedText(this.TestStr, Brushes.White, 14.0);
            RowHeight = ft.Height + 2;
        }

        /// <summary>
        /// Assigning the same security returns early, so nothing is refetched. A new one is also
        /// given to the cache and resets the label to its stop icon. It hides the analysis button
        /// for fund, B-share and CDR securities, restarts the feed only while visible, and
        /// refreshes the title wording.
        /// </summary>
        public Security Security
        {
            get { return this._security; }
            set
            {
                if (this._security == value)
                {
                    return;
                }

                this._security = value;
                this.cache.security = value;

                label.Content = new WeldalioIcon("DrawingGroup.DetailsStop");
                label.set_text_tooltip("Transaction.Stop");

                if (MarketTypeExtension.IsOneOfFund(value.Market) || MarketTypeExtension.IsOneOfStockB(value.Market) ||
                    SecurityToBlock.instance.IsCdrSecurity(value))
                {
                    this.button.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.button.Visibility = Visibility.Visible;

                }
                if (this.IsVisible)
                {
                    StartDataFeed();
                }


                SetTitleText();
            }
        }
        /// <summary>
        /// Returns the selection to "follow newest" mode by zeroing the time, volume and count.
        /// Curprice is left as it was.
        /// </summary>
        private void ClearCurTime()
        {
            lock (_Sync)
            {
                CurTime = 0;
                CurVolume = 0;
                CurTimesCount = 0;
            }
        }
        /// <summary>
        /// Does nothing on a language change and always returns true.
        /// </summary>
        public bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        {
            return true;
        }

        /// <summary>
        /// Builds the title bar (analysis button, then pause label) docked above main_panel, which
        /// holds one NewDetailPanel per row, all inside MainDockPanel.
        /// </summary>
        public UserControl CreateDefaultLayout()
        {
            UserControl wrapper = new UserControl();
            wrapper.SetDefaultFontConfig();
            Grid grid = new Grid();

            StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal };

            // The analysis control is created once and reused. Its security and parent module are
            // refreshed on every click. The window is rebuilt when it was never made or when
            // Unloaded cleared its Content. Otherwise the existing window is minimized and
            // restored so that it comes to the front.
            button.Click += (sender, e) =>
            {
                if (big_trade_analysis_tools == null)
                {
                    big_trade_analysis_tools = new BigTradeAnlysis3();
                }

                big_trade_analysis_tools.security = this._security;
                big_trade_analysis_tools._ParentModule = ParentModule;

                if (module_window == null || module_window.Content == null)
                {
                    module_window = new WeldalioWindow(true, false);
                    module_window.ResizeMode = ResizeMode.NoResize;
                    big_trade_analysis_tools.parent_window = module_window;
                    module_window.Content = big_trade_analysis_tools;

                    // Width is 847 only when the stored layout flag reads "true"; otherwise the
                    // next check sets it to 567.
                    module_window.Width = 847;
                    module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    module_window.Focus();
                    module_window.Height = 530;
                    if (personal_center.instance.GetValue("layout_set/layout_btn_state/bigtrade_collapsed_button") != "true")
                    {
                        module_window.Width = 567;
                    }
                    // Any resize below 600 wide or 560 high is pushed back up to those values.
                    module_window.SizeChanged += (s1, sizeArgs) =>
                    {
                        if (sizeArgs.NewSize.Width < 600)
                        {
                            module_window.Width = 600;
                        }
                        if (sizeArgs.NewSize.Height < 560)
                        {
                            module_window.Height = 560;
                        }
                    };
                    module_window.Owner = Application.Current.MainWindow;
                    module_window.EnableEscapeQuit();

                    module_window.HideMaxBtn();
                    module_window.Loaded += (sender1, e1) =>
                    {
                        module_window.Title = Helpers.GetSpecialResourceValue("Common.SuperTrans");                        module_window.SetTitleContent(Helpers.GetSpecialResourceValue("Common.SuperTrans"));
                        module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                    };
                    // Clearing Content here is what makes the next button click build a fresh
                    // window. The analysis control itself stays in big_trade_analysis_tools.
                    module_window.Unloaded += (s1, e1) =>
                    {
                        module_window.Content = null;
                    };
                    module_window.Show();
                }
                else
                {
                    module_window.WindowState = WindowState.Minimized;
                    module_window.WindowState = WindowState.Normal;

                    module_window.Show();
                }
            };
            sp.Children.Add(this.button);
            sp.Children.Add(label);
            label.Content = new WeldalioIcon("DrawingGroup.DetailsStop");
            label.set_text_tooltip("Transaction.Stop");
            // The title starts with empty text. SetTitleText right after it picks the wording.
            this.title = new ModuleBlock("", new Label() { Content = sp, VerticalAlignment = VerticalAlignment.Center });
            SetTitleText();
            // The handler is added to a static event for each layout built. It updates the title
            // only while the widget is visible.
            RefreshByMoney.OnRefresh += () => { if (this.IsVisible) { SetTitleText(); } };



            DockPanel.SetDock(this.title, Dock.Top);
            DockPanel.SetDock(this.MainDockPanel, Dock.Top);
            DockPanel.SetDock(this.main_panel, Dock.Top);

            this.MainDockPanel.Children.Add(this.title);
            this.MainDockPanel.Children.Add(this.main_panel);

            grid.Children.Add(this.MainDockPanel);
            wrapper.Content = grid;
            return wrapper;
        }

        /// <summary>
        /// The money display setting takes priority over the market. Shanghai bond, Shenzhen bond
        /// and USTD securities use the denomination wording, and all others use the hand wording.
        /// </summary>
        private void SetTitleText()
        {
            if (personal_center.instance.GetValue("basic_set/Keyboard/Money") == "true")
            {
                this.title.Set_Ui_Text("Transaction.Money");
            }
            else if (this.Security.Market.IsOneOf(Markets.ShanghaiBond, Markets.ShenzhenBond, Markets.USTD))
            {
                this.title.Set_Ui_Text("Transaction.Denomination");
            }
            else
            {
                this.title.Set_Ui_Text("Transaction.Hand");
            }
        }
        public bool IsDataFromSuperTradeCache
        {
            get { return this._IsDataFromSuperTradeCache; }
            set
            {
                _IsDataFromSuperTradeCache = value;
            }
        }

        /// <summary>
        /// Besides storing the time, looks up that day's previous close in SuperTradeCache, keyed
        /// by the date formatted as year, month and day digits. A NaN result keeps the existing
        /// preClose.
        /// </summary>
        DateTime ITradeInterface.CurTime
        {
            get
            {
                return _curtime;
            }
            set
            {
                _curtime = value;
                var value2 = SuperTradeCache.instance.GetData(this._security, value.ToString("yyyyMMdd"), QuoteFields.prev_close);
                if (!double.IsNaN(value2))
                {
                    this.preClose = value2;
                }

            }
        }

        /// <summary>
        /// Reacts only to two-character market codes that appear starting at index 1 of the current
        /// security's market string. It then empties the cache, drops the selection and restarts
        /// the feed through the base class.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length == 2 && !Security.IsNullOrBad(this._security)
                && this._security.Market.ToString().IndexOf(market) == 1)
            {
                this.cache.MarketChanged();
                this.ClearCurTime();
                base.RestartDataFeed();
            }
        }

        /// <summary>
        /// Fields for history requests. The push subscription below also asks for date_time and
        /// full_code.
        /// </summary>
        List<QuoteField> request_fileds = new List<QuoteField>() { QuoteFields.trade_time, QuoteFields.latest, QuoteFields.volclass, QuoteFields.transaction_volume };

        List<QuoteField> SubscribeFileds = new List<QuoteField>() { QuoteFields.date_time, QuoteFields.full_code, QuoteFields.latest, QuoteFields.volclass, QuoteFields.transaction_volume, QuoteFields.trade_time };

 
        /// <summary>
        /// Skips invisible widgets and null or bad securities. StopDataFeed runs first so the old
        /// subscription, cache and selection are cleared. The previous-close request and the
        /// history request are both async void and are not awaited, so they run side by side.
        /// </summary>
        public override void StartDataFeed()
        {
            if (!this.IsVisible || Weldalio.Core.Security.IsNullOrBad(this._security))
            {
                return;
            }
            this.StopDataFeed();
            this.DoRequestTransactionAsync();
            this.DoFirstDetailRequest();
        }

        /// <summary>
        /// Asks for the newest ViewCount trades (DateTime.MinValue as the time argument). When
        /// ViewCount is still 0, nothing is requested and no subscription is made. On timeout it
        /// still subscribes, so pushes arrive without history. Otherwise the cache is filled first
        /// and the subscription follows.
        /// </summary>
        private async void DoFirstDetailRequest()
        {
            int requestcount = ViewCount;

            if (requestcount <= 0)
            {
                return;
            }

            var security = this.Security;

            var history_response = await Weldalio.Core.DataCenterExtension.RequestTransactionDetailV2(NewProtocol.DataCenter, security, request_fileds, requestcount, DateTime.MinValue);
            if (history_response.IsTimeOutResponse)
            {
                this.DoSubScribe();
                return;
            }
            var reply_data = new TransactionDetailReplyData(history_response);
            reply_data.code = security;
            await this.HandleDoFirstHistoryTrendData(reply_data, -requestcount, 0);

            DoSubScribe();
        }
        /// <summary>
        /// Runs on_cache_reply on a thread-pool task. If a range request was deferred while another
        /// was in flight, the marker is cleared and the saved selection is replayed on the UI
        /// thread. CurTime is zeroed first so that SetCurTime's time != CurTime test passes. The
        /// stored tuple's values are not read here.
        /// </summary>
        private async System.Threading.Tasks.Task HandleDoFirstHistoryTrendData(TransactionDetailReplyData reply_data,
            long begin_time, long endtime)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                cache.on_cache_reply(reply_data, begin_time, endtime);
                if (get_next_request_params() != null)
                {
                    set_next_request_params(null);
                    this.Dispatcher.Invoke(() =>
                    {
                        long time;
                        lock (_Sync)
                        {
                            time = CurTime;
                            CurTime = 0;
                        }
                        SetCurTime(time, Curprice, CurVolume, CurTimesCount);
                    });
                }
            });
        }
        /// <summary>
        /// Holds at most one job, because DoSubScribe clears the list before adding.
        /// </summary>
        List<DataPushJob> HistoryPushJob = new List<DataPushJob>();
        private void DoSubScribe()
        {
            (HistoryPushJob)?.Stop();
            this.HistoryPushJob.Clear();
            // Subscribes only while visible; otherwise the list stays empty.
            if (this.IsVisible)
            {
                var request_job = NewProtocol.DataCenter.SubscribeTraderDetailV2(this._security, SubscribeFileds);
                request_job.Pushed += HistoryPushJobr_Pushed;
                this.HistoryPushJob.Add(request_job);
            }
        }

        /// <summary>
        /// Wraps each push as V2 reply data and gives it to the cache. The cache's
        /// UpdateUIPushChanged event then drives the redraw.
        /// </summary>
        private void HistoryPushJobr_Pushed(Weldalio.Core.Protocols.DataPushJob push_job, Weldalio.Core.Protocols.DataResponse data_response)
        {
            var data = new TransactionDetailReplyData(data_response as Weldalio.Core.Protocols.DataResponseV2);
            cache.on_cache_push(data);
        }

        /// <summary>
        /// Fetches the previous close for the current security. The response is reset once its data
        /// is copied into RealtimeReplyData. TryValueAsDouble writes straight into preClose, and a
        /// redraw follows so rows waiting on preClose can appear.
        /// </summary>
        private async void DoRequestTransactionAsync()
        {
            var datas = await Weldalio.Core.DataCenterExtension.RequestRealtimeV2(Weldalio.Sdk.NewProtocol.DataCenter, Security, new List<QuoteField> { QuoteFields.prev_close });
            var data = new RealtimeReplyData(datas);
            datas.Reset();
            if (data.data.Count <= 0)
            {
                return;
            }

            if (data.data.ContainsKey(this._security))
            {
                var values = data.data[this._security];
                if (values.ContainsKey(QuoteFields.prev_close))
                {
                    values[QuoteFields.prev_close].TryValueAsDouble(out preClose);
                    this.UpdateValueUI();
                }
            }
        }

        /// <summary>
        /// Clearing the flag lets the next selection before the cache's range start a new request
        /// instead of being deferred.
        /// </summary>
        private void StopHandler()
        {
            this.isDetailRequesting = false;
        }


        /// <summary>
        /// Stops the subscription, then clears the selection, the cache and the remembered
        /// highlighted window, so no old rows survive a restart.
        /// </summary>
        public override void StopDataFeed()
        {
            (HistoryPushJob)?.Stop();
            this.ClearCurTime();
            this.cache.Clear();
            PreSelectdata = null;
            this.StopHandler();
        }
        /// <summary>
        /// Available height is the widget height minus the title and 5. For example, 250 high with
        /// a 25 high title gives 220, and 220 / 21.5 gives 10 rows of 22 each, always in one
        /// column. At least one row is used. When the cache holds fewer than ViewCount newest rows,
        /// the whole feed restarts; otherwise only a redraw is needed.
        /// </summary>
        private void OnSizeChange()
        {
            double width = 0;

            double height = this.ActualHeight - this.title.ActualHeight - 5;
            double panel_width = this.ActualWidth - width - 2;

            if (height <= 0 || panel_width <= 0)
            {
                return;
            }

            int row_count_max = (int)(height / RowHeight);
            row_count_max = row_count_max <= 0 ? 1 : row_count_max;
            int column_count_max = 1;
            double everywidth = panel_width / column_count_max;
            double everyheight = height / row_count_max;
            this.ViewCount = row_count_max * column_count_max;
            this.main_panel.Width = everywidth;
            this.main_panel.ItemWidth = everywidth;
            this.main_panel.ItemHeight = everyheight;
            if (this.ViewCount >= 0)
            {
                if (this.ViewCount > this.DetailPanles.Count)
                {
                    Helpers.LoopAction(this.ViewCount - this.DetailPanles.Count, () =>
                    {
                        var panel = new NewDetailPanel();
                        this.DetailPanles.Add(panel);
                        this.main_panel.Children.Add(panel);
                    });
                }

                if (this.cache.on_get_last_data(this.ViewCount).valuelist.Count < this.ViewCount)
                {
                    this.StartDataFeed();
                }
                else
                {
                    this.UpdateValueUI();
                }
                this.PreViewCount = this.ViewCount;
            }
        }
        public void OnWidgetSizeChange(object obj, SizeChangedEventArgs args)
        {
            OnSizeChange();
        }

        /// <summary>
        /// A font change only re-pads existing panels; the row count is left unchanged.
        /// </summary>
        public void FontSizeChangedEvent(Type managerType, EventArgs e)
        {
            foreach (var panel in this.DetailPanles)
            {
                panel.UpdateTextPadding();
            }
        }

        /// <summary>
        /// Rows that fit, set by OnSizeChange. It is 0 until the first sizing, so requests and
        /// redraws skip until then.
        /// </summary>
        int ViewCount;
        int PreViewCount = 0;

        /// <summary>
        /// Marks that a range request was wanted while one was already in flight. Read and written
        /// only under _Sync.
        /// </summary>
        Tuple<Security, long, long> next_request_param;

        /// <summary>
        /// A call with the same time as CurTime is ignored, even when the other values differ. A
        /// time inside the cache's range goes straight to UpdateValueUI, which searches because
        /// CurTime is now nonzero. Outside the range, all highlights are cleared first.
        /// </summary>
        public async void SetCurTime(long time, double price, int volume, int times)
        {
            if (time != CurTime)
            {
                lock (_Sync)
                {
                    this.CurTime = time;
                    this.Curprice = price;
                    this.CurVolume = volume;
                    this.CurTimesCount = times;
                }
                

                if (this.cache.IsInRange(time))
                {
                    this.UpdateValueUI();
                }
                else
                {
                    foreach (var panel in this.DetailPanles)
                    {
                        panel.SetBackgroundKey(BrushKeys.Transparent);
                    }

                    var begin = this.cache.begin;

                    if (time < begin) //批量异步请求时间段数据到管理类
                    {
                        if (isDetailRequesting)
                        {
                            // Only marks a pending request. HandleDoFirstHistoryTrendData replays
                            // the selection when the running request finishes.
                            set_next_request_params(new Tuple<Security, long, long>(_security, begin - 1, time - 120l));
                        }
                        else
                        {
                            Security security = this._security;
                            isDetailRequesting = true;
                            // Requests from 120 before the chosen time up to just before the
                            // cache's first time. For example, begin 1000 and time 900 ask for 780
                            // to 999. A reply for a security that has since been replaced is
                            // dropped.
                            var detail_response = await Weldalio.Core.DataCenterExtension.RequestTransactionDetailV2(NewProtocol.DataCenter, security, request_fileds, time - 120, begin - 1);
                            if (security != _security)
                            {
                                return;
                            }
                            TransactionDetailReplyData reply_data = new TransactionDetailReplyData(detail_response);
                            reply_data.code = security;
                            isDetailRequesting = false;
                            var _btime = time - 120;
                            var _etime = begin - 1;
                            await this.HandleDoFirstHistoryTrendData(reply_data, _btime, _etime);
                        }
                    }
                    else
                    {
                        
                        // Beyond the newest cached trade: more than 120 past it shows nothing.
                        // More than 3 past it is pulled back to end + 3, so 5010 with end 5000
                        // becomes 5003 before the search.
                        if (this.CurTime - this.cache.end > 120)
                        {
                            return;
                        }

                        if (this.CurTime - this.cache.end > 3)
                        {
                            this.CurTime = this.cache.end + 3;
                        }

                        this.UpdateValueUI();
                    }
                }
            }
        }
        private void set_next_request_params(Tuple<Security, long, long> next_param)
        {
            lock (_Sync)
            {
                next_request_param = next_param;
            }
        }
        private Tuple<Security, long, long> get_next_request_params()
        {
            lock (_Sync)
            {
                return next_request_param;
            }
        }
        /// <summary>
        /// Lock for the selection fields and next_request_param, which are read from thread-pool
        /// tasks as well as the UI thread.
        /// </summary>
        object _Sync = new object();

        /// <summary>
        /// 0 means "follow the newest trades". Any other value is the selected time that the rows
        /// are searched around.
        /// </summary>
        long CurTime;
        double Curprice = double.NaN;
        int CurVolume = 0;
        int CurTimesCount = 0;
        /// <summary>
        /// The window last drawn with a highlight. FindFromAllData reuses it to move only the
        /// highlight, and UpdatePushValueUI shifts its indices.
        /// </summary>
        CurTimeDetailData PreSelectdata ;
        /// <summary>
        /// True only while all four selection values still equal the snapshot. Searches use it to
        /// abandon work once the user has picked another moment.
        /// </summary>
        private bool IsCheckTime(InqueryInfo info)
        {
            lock(_Sync)
            {
                if (info.CurTime == CurTime && info.Curprice == Curprice && info.CurVolume == CurVolume
                     && info.CurTimesCount == CurTimesCount)
                {
                    return true;
                }

                return false;
            }
        }
        /// <summary>
        /// A push returns the widget to newest mode by zeroing CurTime and redrawing the newest
        /// rows. When a highlighted window is remembered, its Start and End move down by the pushed
        /// count; for example, 5 to 7 with 2 new trades becomes 3 to 5. It is left in place when
        /// the cache count minus its end index is at least the panel count. In both cases the
        /// window takes the new row list.
        /// </summary>
        private void UpdatePushValueUI(int count) 
        {
            if (this.ViewCount <= 0
                || this.DetailPanles.Count < 0
                || double.IsNaN(this.preClose)
                || this._IsDataFromSuperTradeCache)
            {
                return;
            }
            CurTime = 0;
           CurTimeDetailData data=  UpdatelatestUI();
            if(PreSelectdata!=null)
            {
                if(PreSelectdata.CacheCount- PreSelectdata.CacheEndIndex>=DetailPanles.Count)
                {
                    if(data!=null)
                    {
                        PreSelectdata.valuelist = data.valuelist;
                    }
                   
                    return;
                }

                PreSelectdata.Start -= count;
                PreSelectdata.End -= count;
                if (data != null)
                {
                    PreSelectdata.valuelist = data.valuelist;
                }
            }
        }


        /// <summary>
        /// Takes all four selection values in one locked step so a search works on a consistent
        /// snapshot.
        /// </summary>
        private InqueryInfo GetInqueryInfo()
        {
            lock(_Sync)
            {
                return new InqueryInfo(CurTime, Curprice, CurVolume, CurTimesCount);
            }
        }
        private void UpdateCurTimeValueUI()
        {
            if (this.ViewCount <= 0
                || this.DetailPanles.Count < 0
                || double.IsNaN(this.preClose))
            {
                return;
            }
            InqueryInfo info = GetInqueryInfo();
            FindFromAllData( info);
        }
        /// <summary>
        /// Search order for time T: T down to T-8, then T+1 to T+3, then both again with the extra
        /// argument 100. For T 1000 that is 1000…992, then 1001…1003. The first hit stops the
        /// search. After every probe, a changed selection ends the task silently.
        /// </summary>
        private void FindFromAllData(InqueryInfo info)
        {  
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                CurTimeDetailData data = null;
                for (int i = 0; i < 9; i++)
                {
                    data = cache.get_selected_data(info.Curprice, info.CurVolume, info.CurTimesCount, info.CurTime - i, ViewCount);
                    if (!IsCheckTime(info))
                    {
                        return;
                    }

                    if (data.bFind)
                    {
                        break;
                    }
                }

                if (!data.bFind)
                {
                    for (int i = 1; i < 4; i++)
                    {
                        data = cache.get_selected_data(info.Curprice, info.CurVolume, info.CurTimesCount, info.CurTime + i, ViewCount);

                        if (!IsCheckTime(info))
                        {
                            return;
                        }

                        if (data.bFind)
                        {
                            break;
                        }
                    }

                    if (!data.bFind)
                    {
                        for (int i = 0; i < 9; i++)
                        {
                            data = cache.get_selected_data(info.Curprice, info.CurVolume, info.CurTimesCount, info.CurTime - i, ViewCount,100);
                            if (!IsCheckTime(info))
                            {
                                return;
                            }

                            if (data.bFind)
                            {
                                break;
                            }
                        }

                        if (!data.bFind)
                        {
                            for (int i = 1; i < 4; i++)
                            {
                                data = cache.get_selected_data(info.Curprice, info.CurVolume, info.CurTimesCount, info.CurTime + i, ViewCount,100);
                                if (!IsCheckTime(info))
                                {
                                    return;
                                }

                                if (data.bFind)
                                {
                                    break;
                                }
                            }

                        }
                    }
                }

                if (!IsCheckTime(info))
                {
                    return;
                }

                // Checked again on the UI thread, because the selection may change between the
                // task's last check and this invoke.
                this.Dispatcher.Invoke(() =>
                {
                    if (!IsCheckTime(info))
                    {
                        return;
                    }

                    if (data == null || data.bFind == false)
                    {
                        foreach (var panel in this.DetailPanles)
                        {
                            panel.SetBackgroundKey(BrushKeys.Transparent);
                        }
                        return;
                    }

                    // When the previous window holds both ends of the new match and fills the
                    // view, only the highlight moves instead of redrawing rows. This happens when
                    // the two ranges do not overlap, or when the first matched row has the same
                    // price, volume and volclass as the row it maps to. Otherwise the new match
                    // replaces the window and is fully drawn.
                    if (PreSelectdata != null && PreSelectdata.valuelist.Contains(data.valuelist[data.Start]) 
                        && PreSelectdata.valuelist.Contains(data.valuelist[data.End])
                        && PreSelectdata.valuelist.Count>=ViewCount)
                    {
                        int i = PreSelectdata.Start;
                        int j = PreSelectdata.End;

                        int start =PreSelectdata.valuelist.IndexOf(data.valuelist[data.Start]);
                        int end = PreSelectdata.valuelist.IndexOf(data.valuelist[data.End]);
                        var shownRow = PreSelectdata.valuelist[start];
                        var matchedRow = data.valuelist[data.Start];

                        var samePrice = shownRow.Item2[QuoteFields.latest].Equals(matchedRow.Item2[QuoteFields.latest]);
                        var sameVolume = shownRow.Item2[QuoteFields.transaction_volume].Equals(matchedRow.Item2[QuoteFields.transaction_volume]);
                        var sameVolclass = shownRow.Item2[QuoteFields.volclass].Equals(matchedRow.Item2[QuoteFields.volclass]);
                        if (start > j || i > end || (samePrice && sameVolume && sameVolclass))
                        {
                            PreSelectdata.Start = start;
                            PreSelectdata.End = end;
                            UpdatePreSelectdataUI(PreSelectdata);
                            return;
                        }
                    }

                    PreSelectdata = data;
                    UpPanelUI(data);
                });
            });
        }

        /// <summary>
        /// Row k of the list maps to panel k, so the list must not be longer than DetailPanles.
        /// Rows from Start to End inclusive get the T2 background; text is not touched.
        /// </summary>
        private void UpdatePreSelectdataUI(CurTimeDetailData data)
        {
            var count = 0;
            int k = -1;
            foreach (var item in data.valuelist)
            {
                k++;
                var panel = this.DetailPanles[k];
                panel.Visibility = Visibility.Visible;
                var keyname = BrushKeys.Transparent;
                if (k >=data.Start && k <= data.End)
                {
                    keyname = BrushKeys.T2;
                }
                panel.SetBackgroundKey(keyname);
                count++;
            }
        }
        /// <summary>
        /// With islatest set, no row is highlighted. The first row of each timestamp shows the
        /// clock time with a border, and later rows with the same timestamp show a sequence number.
        /// The first group counts on from CurIndex + 2 and later groups from 2. With CurIndex 0,
        /// rows t,t,t,u,u show time, 2, 3, time, 2.
        /// </summary>
        private void UpPanelUI(CurTimeDetailData data,bool islatest=false)
        {
            var count = 0;
            int k = -1;
            long timeconfirm = 0;
            int timerank = 1;
            foreach (var item in data.valuelist)
            {
                k++;
                var panel = this.DetailPanles[k];
                panel.Visibility = Visibility.Visible;
                var keyname =  BrushKeys.Transparent;
                if (!islatest&&k>=data.Start && k <= data.End)
                {
                    keyname =  BrushKeys.T2;
                }
                panel.SetBackgroundKey(keyname);

                if (timeconfirm == 0 || timeconfirm != item.Item1)
                {
                    if (timeconfirm == 0)
                    {
                        timerank = data.CurIndex + 2;
                    }
                    else
                    {
                        timerank =2;
                    }
                    var time_time = converter.to_datetime(item.Item1, -28800, false);
                    panel.SetTime(time_time.ToString("HH:mm:ss"), BrushKeys.Gray8);
                    panel.ShowBorder();
                    timeconfirm = item.Item1;
                }
                else
                {
                    panel.HideBorder();
                    panel.SetTime("  " + timerank.ToString(), BrushKeys.Gray7 );
                    timerank++;
                }

                double dPrice;
                item.Item2[QuoteFields.latest].TryValueAsDouble(out dPrice);
                var key = BrushKeys.DataUnchanged;

                // Prices within 0.0001 of the previous close count as unchanged; anything further
                // above is a rise and anything further below is a fall.
                if (dPrice > this.preClose + 0.0001)
                {
                    key = BrushKeys.DataRise;
                }
                else if (dPrice < this.preClose - 0.0001)
                {
                    key = BrushKeys.DataFall;
                }
                // Uses the security's configured decimal count as a fixed-point format; 2 gives
                // "F2".
                var decis = "F" + collection_profile.GetCodeDecimal(this.Security).ToString();
                panel.SetData(dPrice.ToString(decis), key);

                var volume = item.Item2[QuoteFields.transaction_volume].ValueAsDouble();
                var rolling = item.Item2[QuoteFields.volclass].ValueAsDouble();
                // Volume is rounded to whole shares, then divided by shares per unit and rounded
                // with decimal rounding. 12,345 shares at 100 per unit shows 123.
                var vot = Math.Round((decimal)((int)Math.Round(volume, 0)) / _security.Market.Info.ShareCountPerUnit, 0).ToString();
                panel.SetMask(vot, (int)rolling, _security.Market.Info.ShareCountPerUnit);
                panel.Plot();
                count++;
            }
            // Panels beyond the drawn rows are hidden, so fewer rows than fit leave blank space.
            for (; count < this.DetailPanles.Count; count++)
            {
                this.DetailPanles[count].Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Hides every panel. It is used when the cache has finished its first load and is empty.
        /// </summary>
        private void ClearDataArea()
        {
            var count = 0;
            foreach (var panel in this.DetailPanles)
            {
                panel.Visibility = Visibility.Hidden;
                count++;
            }
        }
        private long GetCurTime()
        {
            lock(_Sync)
            {
                return CurTime;
            }
        }
        /// <summary>
        /// Until the cache's first load completes nothing is drawn. After that, an empty cache
        /// blanks the rows. A CurTime of 0 draws the newest rows; any other value starts the
        /// background search.
        /// </summary>
        private void UpdateValueUI()
        {
            if (cache.isFirst==false && cache.Empty())
            {
                ClearDataArea();
                return;
            }
            if (this.ViewCount <= 0
                || this.DetailPanles.Count < 0
                || double.IsNaN(this.preClose) || cache.isFirst)
            {
                return;
            }
            if (GetCurTime() == 0)
            {
                UpdatelatestUI();
            }
            else
            {
                UpdateCurTimeValueUI();
            }


        }

        /// <summary>
        /// Returns the drawn data so that UpdatePushValueUI can refresh the remembered window. It
        /// returns null when the row count or previous close is not yet known.
        /// </summary>
        private CurTimeDetailData UpdatelatestUI()
        {
            if (this.ViewCount <= 0
              || this.DetailPanles.Count < 0
              || double.IsNaN(this.preClose))
            {
                return null;
            }
            else
            {
                var data = cache.on_get_last_data(this.ViewCount);
                UpPanelUI(data, true);
                return data;
            }
        }
    }
}
