/*
 * Manages price alerts for a chosen security inside a single shared WPF control. It builds an
 * alert-list window with two tabs (configured alerts and triggered results), an add-alert dialog
 * and an alert-mode dialog. Market data enters through StartDataFeed, which first fetches a
 * snapshot and then subscribes to pushes; both paths reach DoSomething on the UI dispatcher, which
 * hands each security's fields to the matching WarnData entries in Warn.AddWarnDataList. The add
 * dialog shares state through the AddWarnCheckBox, AddWarnTextBox and AddWarnLabel maps keyed by
 * WarnType, with LastPrice and ClosePrice as the baselines: MakeAddContentPanel fills the maps,
 * InitAddDialogData writes default thresholds into them, and the OK handler turns valid checked
 * rows into WarnData. A tip label's Tag holds a bool that says whether that row's input is
 * currently acceptable, and edits are saved through Warn's Update...ToJson methods.
 */
using Weldalio.Api.Quotes;
using Weldalio.Bratenor;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Component;
using GalvoLin.Abstractions;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Threading;
using System.Timers;
using System.Windows.Interop;
using Flight.Sdk;
using Jalsavan.Sdk;
namespace Weldalio.CompositeControl
{
    /// <summary>
    /// Only one instance exists, reached through GetInstance. ISecuritySettable is met through the
    /// security property, and IGroupable through CastGroup.
    /// </summary>
    public class StockWarn : UserControl, ISecuritySettable, IGroupable
    {
        /// <summary>
        /// Runs once, from the static _Current initializer. It prepares the two result tabs, builds
        /// the search box, loads saved alerts and results from JSON, and then wires the events that
        /// restart the data feed and open the result window.
        /// </summary>
        private StockWarn()
        {
            // This Content is temporary: ResultDialog replaces each tab's Content with a freshly
            // built panel every time the window is created. The tab header comes from the field
            // initializer.
            WDYJTag.Content = "我的预警";
            ResultTabcontrol.Items.Add(WDYJTag);

            YJJGTag.Content = "预警结果";
            ResultTabcontrol.Items.Add(YJJGTag);

            // The alert and result list boxes are shared through Warn, so their foreground key is
            // set once here rather than per window.
            Warn.WDYJ_listbox.SetForegroundKey(BrushKeys.C2);

            Warn.YJJG_listbox.SetForegroundKey(BrushKeys.C2);

            option_listbox.SetForegroundKey(BrushKeys.C2);

            no_resule_label.SetBackgroundKey(BrushKeys.L2);

            tip_lab.SetBackgroundKey(BrushKeys.L2);

            // Replaces the main_textbox field with a configured instance and hooks its search
            // popup. It must run before any dialog places the box into its layout.
            InitIputMainTextBox();//初始化输入框

            this.Visibility = Visibility.Visible;


            // Saved alerts and results are loaded before any handler is attached, so the lists
            // already hold data when a window first builds from them.
            Warn.UpdateJsonToWarnDataList();
            Warn.UpdateJsonToWarnResultDataList();
            // Keeps the delete button's enabled state in step with the per-item checkboxes
            // reported through this handler.
            Warn.DeleteBtnStausHanler += do_DeleteBtnStausHanler;
            // Selecting a result row marks it as read; a selection that is not a ResultItem is
            // ignored.
            Warn.YJJG_listbox.SelectionChanged += (sender, e) =>
            {
                var item = Warn.YJJG_listbox.SelectedItem as ResultItem;
                if (item != null)
                {
                    item.ReadItem();
                }
            };
            // Used only to report a user switch to the results tab; see
            // ResultTabcontrol_SelectionChanged for the filtering.
            this.ResultTabcontrol.SelectionChanged += ResultTabcontrol_SelectionChanged;

            //切换行情源 结果选项卡内容更新
            DataService.MarketChanged += (sender, e) =>
            {
                // Switching the quote source restarts the feed, so the snapshot and subscriptions
                // are rebuilt against the new market source.
                this.StartDataFeed();
            };
            // When the data center comes online again, the same full restart repeats the snapshot
            // request and re-subscribes.
            NewProtocol.DataCenter.Onlined += () =>
            {
                this.StartDataFeed();
            };

            //预警界面打开，关闭
            this.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                // Any left click on this control either restores the existing result window or
                // creates it.
                this.ResultDialog();
            };
            //是否开启集合竞价预警
            is_jihe_warn = ExtreWarnManger.instance.get_key_value("is_jihejingjia_warn") == "true";
            //设置预警框闪烁的相关参数
            WarnFlashingtimer.Interval = new TimeSpan(0, 0, 0, 0, 800);
            // Every 800 ms tick calls HandlerFlashTick. The constructor only configures the timer
            // and does not start it.
            WarnFlashingtimer.Tick += HandlerFlashTick;
        }
        /// <summary>
        /// Created eagerly in the static initializer. It joins the layout group instead of the
        /// default Standalone group held in _cast_group.
        /// </summary>
        private static StockWarn _Current = new StockWarn() { CastGroup = WidgetGroups.InLayout };
        /// <summary>
        /// Every caller receives the same instance, so every dialog and every list shares the
        /// fields below.
        /// </summary>
        public static StockWarn GetInstance { get { return _Current; } }

        /// <summary>
        /// The security that the Add button opens the dialog for. It starts as Security.BadSecurity
        /// until a caller sets it.
        /// </summary>
        public Security security
        {
            get
            {
                return _curSecurity;
            }
            set
            {
                _curSecurity = value;
            }
        }
        /// <summary>
        /// The fields requested for the snapshot, the subscription and the Add button.
        /// InitAddDialogData requires every field here except pre_settlement and open, which it
        /// reads only when present.
        /// </summary>
        QuoteField[] list_fields = new QuoteField[]
            {
               QuoteFields.security_name,
                QuoteFields.prev_close,
                QuoteFields.pre_settlement,
                QuoteFields.latest,
                QuoteFields.rise_percentage,
                QuoteFields.open,
                QuoteFields.high,
                QuoteFields.low,
                QuoteFields.BLOCK_ACCER
            };
        Security _curSecurity = Security.BadSecurity;
        /// <summary>
        /// When true, DoSomething skips securities for which FutureHelper.IsNeedBidBySecurity
        /// returns true between 9:15 and 9:29. The value is loaded from and saved to the
        /// ExtreWarnManger key "is_jihejingjia_warn".
        /// </summary>
        public bool is_jihe_warn;
        public Widget StockWarn_nav;
        /// <summary>
        /// A 0.0001 fraction, 0.01 once shown as a percent, added beyond today's range when
        /// InitAddDialogData picks default daily rise and fall thresholds.
        /// </summary>
        private double m_Step = 0.0001;
        #region  结果选项卡
        /// <summary>
        /// Tab index 0 shows the configured alerts and index 1 shows the triggered results;
        /// ResultDialog and the Tab-key handler switch between them by index.
        /// </summary>
        WeldalioTabControl ResultTabcontrol = new WeldalioTabControl();
        TabItem WDYJTag = new TabItem() { Header = "我的预警" };
        TabItem YJJGTag = new TabItem() { Header = "预警结果" };
        #endregion
        /// <summary>
        /// The header select-all checkbox. MakeListBoxTitle replaces this static field each time
        /// the alerts tab is built, and each NoticeItem receives whichever instance is current when
        /// it is created.
        /// </summary>
        public static CheckBox WDYJ_checkbox = new CheckBox() { Focusable = false };
        /// <summary>
        /// Replaced by MakeWDYJTabItemContent on each build. It is enabled by select-all, by
        /// do_DeleteBtnStausHanler, and by nothing else.
        /// </summary>
        private Button WDYJ_DeleteBtn = new Button();//我的预警删除按钮

        public CheckBox YJJG_checkbox = new CheckBox() { Focusable = false };
        /// <summary>
        /// This label and the next are recreated by MakeAddContentPanel for every add dialog, and
        /// InitAddDialogData writes the latest price and change into them.
        /// </summary>
        public Label zxj_valuelab = new Label();
        public Label zdf_valuelab = new Label();
        /// <summary>
        /// A single search and code box reused by every add dialog. AddWarnDialog detaches it from
        /// the previous dialog's panel before a new panel adds it again.
        /// </summary>
        public TextBoxHotKeyControl main_textbox = new TextBoxHotKeyControl();
        //当前股票
        public Security CurSeccurity = Security.BadSecurity;
        //当前的Code -名称
        public string CodeName = string.Empty;
        //添加预警的  输入框  dic
        public Dictionary<WarnType, CheckBox> AddWarnCheckBox = new Dictionary<WarnType, CheckBox>();
        /// <summary>
        /// Maps each alert condition to its input box. The price conditions hold a
        /// FlightDoubleOnlyTextBoxSpin, which InitAddDialogData casts to set the decimal limit.
        /// </summary>
        public Dictionary<WarnType, TextBox> AddWarnTextBox = new Dictionary<WarnType, TextBox>();
        /// <summary>
        /// Each label's Tag holds a bool that the OK handler reads: false blocks adding alerts
        /// while that row's checkbox is checked.
        /// </summary>
        public Dictionary<WarnType, Label> AddWarnLabel = new Dictionary<WarnType, Label>();

        #region  预警闪烁的timer  还有 用来缓存 已经闪烁的Security
        /// <summary>
        /// Drives HandlerFlashTick; its interval and handler are set in the constructor.
        /// </summary>
        public DispatcherTimer WarnFlashingtimer = new DispatcherTimer();


        /// <summary>
        /// Holds the securities already announced during the current tick. It is cleared at the
        /// start of every tick, so each tick announces every flashing security once.
        /// </summary>
        private List<Security> AlertFlashingSecurityes = new List<Security>();
        /// <summary>
        /// Raises AlertFlashingTriggered once per distinct security among the results whose
        /// BellType is Flashing, in list order. For example, three flashing results for A, A, B
        /// give two events, A then B.
        /// </summary>
        void HandlerFlashTick(Object sender, EventArgs e) //到点该干嘛就干嘛
        {
            //第一步 找出WarnResultDataList中所有的类型是Flashing的ResulltData
            var FlashingWarn = from item in Warn.WarnResultDataList
                               where item.BellType == ImageType.Flashing
                               select item;

            //第二步，去第一步结果中那出warning，然后去重，
            //注意  AlertFlashingSecurityes每次freash是要清空的
            AlertFlashingSecurityes.Clear();
            // The loop keeps results with BellType Flashing and uses the list to skip a security
            // that was already announced in this tick.
            foreach (var resultdata in Warn.WarnResultDataList)
            {
                if (resultdata.BellType == ImageType.Flashing)
                {
                    if (!AlertFlashingSecurityes.Contains(resultdata.warndata.seccurity))
                    {
                        Warn.AlertFlashingTriggered?.Invoke(this, new AlertEventArgs(resultdata.warndata.seccurity, resultdata.BellType));//通知AC重新绘制预警
                        AlertFlashingSecurityes.Add(resultdata.warndata.seccurity);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Marks every tip label valid (Tag true) and resets its color before new defaults are
        /// written. Without this, an error left from the previous security would keep blocking the
        /// OK button.
        /// </summary>
        public void init_Dictionary_controls()
        {
            //循环赋值 label为真 字体颜色重置
            foreach (var item in AddWarnLabel)
            {
                item.Value.Tag = true;
                item.Value.SetForegroundKey(BrushKeys.C2);
            }
        }
        /// <summary>
        /// Each entry is the whole job set returned by one SubscribeRealtimeV2 call. SubscribeAsync
        /// clears the list before adding, so it holds at most one set.
        /// </summary>
        private List<IEnumerable<DataPushJob>> push_jobs = new List<IEnumerable<DataPushJob>>();
        /// <summary>
        /// Order matters: stop old jobs, await the snapshot, which is evaluated on the UI thread
        /// before the await completes, and only then subscribe. The snapshot is therefore evaluated
        /// before any push arrives. Being async void, exceptions are not returned to the caller.
        /// </summary>
        public async void StartDataFeed()
        {
            StopDataFeed();//一面有的没有一走了之 需要先清除一下
            await RequestAsync();//启动之后先要请求啊 不然怎么订阅
            SubscribeAsync();//先请求  再订阅 这个顺序不能反
        }

        /// <summary>
        /// Fetches one snapshot of list_fields for every security that alerts currently watch. When
        /// no security is watched, nothing is requested and DoSomething is not called.
        /// </summary>
        private async Task RequestAsync()
        {
            List<Security> secs = Warn.GetWorkSecyritys();
            if (secs.Count == 0)
            {
                return;
            }
            var responses = await NewProtocol.DataCenter.RequestRealtimeV2(secs, list_fields);
            // The reply wrapper is built from responses before Reset is called on it.
            RealtimeReplyData reply = new RealtimeReplyData(responses, list_fields);
            responses.Reset();
            // Dispatcher.Invoke blocks until DoSomething finishes on the UI thread, so the
            // WarnData evaluation never runs on whichever thread the await resumed on.
            this.Dispatcher.Invoke(new Action(() =>
            {
                DoSomething(reply);
            }));
        }

        /// <summary>
        /// Runs synchronously despite its name. It stops and drops any existing jobs, then
        /// subscribes all watched securities again; with no watched security it returns before
        /// touching the jobs.
        /// </summary>
        private void SubscribeAsync()
        {
            List<Security> secs = Warn.GetWorkSecyritys();
            if (secs.Count == 0)
            {
                return;
            }
            foreach (var jobs in push_jobs)
            {
                if (jobs != null)
                {
                    jobs.Stop();
                }
            }
            push_jobs.Clear();
            // Each job in the returned set forwards pushes to StockWarn_Push, and the whole set is
            // kept so that StopDataFeed can stop it later.
            var new_jobs = NewProtocol.DataCenter.SubscribeRealtimeV2(secs, list_fields);
            foreach (var job in new_jobs)
            {
                job.Pushed += StockWarn_Push;
            }
            push_jobs.Add(new_jobs);
        }

        /// <summary>
        /// Each push is wrapped with list_fields and evaluated on the UI thread. The `as` cast
        /// yields null when the response is not a DataResponseV2.
        /// </summary>
        private void StockWarn_Push(DataPushJob push_job, DataResponse rsp_v2)
        {
            GenericSubscribePushData push_data = new GenericSubscribePushData(rsp_v2 as DataResponseV2, list_fields);
            this.Dispatcher.Invoke(new Action(() =>
            {
                DoSomething(push_data);
            }));
        }

        /// <summary>
        /// Stops every stored job set and forgets it. StartDataFeed calls this first, so that a
        /// restart leaves no duplicate subscriptions.
        /// </summary>
        public void StopDataFeed()
        {
            foreach (var jobs in push_jobs)
            {
                jobs.Stop();
            }
            push_jobs.Clear();
        }

        #region  IGroupable 聚合块信号交互
        /// <summary>
        /// Starts as Standalone; the singleton's initializer sets it to InLayout.
        /// </summary>
        protected WidgetGroup _cast_group = WidgetGroups.Standalone;
        public WidgetGroup CastGroup
        {
            get
            {
                return _cast_group;
            }
            set
            {
                _cast_group = value;
            }
        }
        #endregion

        Label no_resule_label = new Label() { Content = "没有匹配到合适的股票" };
        Label tip_lab = new Label() { Content = "输入代码/名称/拼音" };
        /// <summary>
        /// The candidate list shown under the search box. InitIputMainTextBox sets its placement,
        /// its target and StaysOpen = false.
        /// </summary>
        TopMostPopup pop_up = new TopMostPopup(true) { IsActiovePop = false, Topmost = false, AllowsTransparency = false };
        /// <summary>
        /// Holds one ListBoxItem per search result. Its height is capped at 210, so longer result
        /// lists scroll.
        /// </summary>
        ListBoxHotKeyControl option_listbox = new ListBoxHotKeyControl() { MaxHeight = 210, BorderThickness = new Thickness(1.0) };
        #region 输入选择框  添加界面颜色修改and  预警文本框输入锁定
        /// <summary>
        /// True while the box shows the prompt text. on_got_focus clears it and
        /// set_default_input_box sets it again.
        /// </summary>
        bool is_show_tip_text = true;

        /// <summary>
        /// 输入框失去焦点
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void on_lose_focus(object obj, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 输入框获取焦点，前景和背景对调
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void on_got_focus(object obj, RoutedEventArgs e)
        {
            // Focus hides the search icon and shows the clear icon through the box's resources. It
            // then empties the text; the blank text is ignored by on_text_change.
            main_textbox.Resources["bool_is_searche_parth_visibility"] = Visibility.Collapsed;
            main_textbox.Resources["bool_is_close_parth_visibility"] = Visibility.Visible;
            main_textbox.Text = "";
            is_show_tip_text = false;
        }

        /// <summary>
        /// Restores the prompt text. on_text_change compares against this exact string, so the
        /// prompt never triggers a search.
        /// </summary>
        private void set_default_input_box()
        {
            main_textbox.Text = "输入代码/名称/拼音";
            main_textbox.Resources["bool_is_searche_parth_visibility"] = Visibility.Visible;
            main_textbox.Resources["bool_is_close_parth_visibility"] = Visibility.Collapsed;
            is_show_tip_text = true;
        }

        /// <summary>
        /// 双击检索选择，自动列出选择列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void on_double_click(object sender, MouseButtonEventArgs e)
        {
            // Marked handled so that a double click in the box goes no further up the element
            // tree.
            e.Handled = true;
        }

        /// <summary>
        /// Searches only for real input. Blank text and the prompt string are skipped, so for
        /// example typing "60" queries "60", while clearing the box queries nothing.
        /// </summary>
        private void on_text_change(object obj, TextChangedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(main_textbox.Text)
                && main_textbox.Text != "输入代码/名称/拼音")
            {
                string key = main_textbox.Text;
                query_and_fill_options(key);
            }
        }

        private void on_text_input()
        {
        }

        /// <summary>
        /// 查询给定字符串的结果
        /// </summary>
        /// <param name="query_key"></param>
        private async void query_and_fill_options(string query_key)
        {
            // The lookup is asynchronous, so the reply is checked against the current text before
            // use.
            var scanCodes = await NewProtocol.DataCenter.RequestQuerySecuritiesV2(query_key);
            // Drops stale replies. If "6" is sent and the user has typed "60" by the time it
            // returns, the reply for "6" is discarded and only the one for "60" fills the list.
            if (query_key != main_textbox.Text)
            {
                return;
            }
            CodeListReplyData replyData = new CodeListReplyData(scanCodes);
            fill_options_from_code_list_items(replyData, query_key);
        }

        /// <summary>
        /// 列出查询的结果
        /// </summary>
        /// <param name="reply"></param>
        private void fill_options_from_code_list_items(CodeListReplyData reply, string query_key)
        {
            // The list is emptied first, so an empty reply leaves no candidates and does not open
            // or close the popup.
            option_listbox.Items.Clear();
            if (reply.data.Count == 0)
            {
                return;
            }

            int index = 0;
            foreach (var item in reply.data)
            {
                // Each candidate gets a back reference to this control, so choosing it calls
                // on_result_item_click.
                WarnKeyboardElfItem option_item = new WarnKeyboardElfItem(this) { code_item = item };
                ListBoxItem popitem = new ListBoxItem { Content = option_item };
                option_listbox.Items.Add(popitem);
                // The first candidate gets the T3 highlight; pop_up.Opened later paints it red
                // when the popup opens.
                if (index == 0)
                {
                    popitem.SetBackgroundKey(BrushKeys.T3);
                }
                index++;
            }

            // Opens the popup only when it is closed, so refreshing the candidates while the popup
            // is open does not reopen it.
            if (!pop_up.IsOpen)
            {
                pop_up.IsOpen = true;
            }
        }

        /// <summary>
        /// Switches the open add dialog to the chosen security. It closes the popup, builds a
        /// Security from the candidate's market and code, fetches Warn.list_fields, and refreshes
        /// every field through InitAddDialogData.
        /// </summary>
        public async void on_result_item_click(WarnKeyboardElfItem option_item)
        {
            pop_up.IsOpen = false;
            var sec = new Security(option_item.code_item.market_str, option_item.code_item.code);
            var scanSec = await NewProtocol.DataCenter.RequestRealtimeV2(sec, Warn.list_fields);
            RealtimeReplyData replyData = new RealtimeReplyData(scanSec, Warn.list_fields);
            scanSec.Reset();
            // An empty reply leaves the dialog showing the previous security.
            if (replyData.data.Count == 0)
            {
                return;
            }
            InitAddDialogData(replyData, sec);
        }
        #endregion
        #region 添加预警
        /// <summary>
        /// Baselines that the validation handlers in MakeAddWarnItemPanel compare against.
        /// LastPrice is the latest price; ClosePrice is the base price for daily percentages,
        /// chosen in InitAddDialogData.
        /// </summary>
        public double LastPrice = 0;
        public double ClosePrice = 0;
        /// <summary>
        /// 添加预警界面
        /// </summary>
        public void AddWarnDialog(Security sec, RealtimeReplyData replay, bool main_textbox_is_able = true, Window ownerWindow = null)
        {
            // An element can have only one visual parent, so the shared search box is taken out of
            // the DockPanel of the previous dialog before MakeAddContentPanel adds it to the new
            // one.
            if (main_textbox.Parent != null)
            {
                var parentpanel = VisualTreeHelper.GetParent(main_textbox) as DockPanel;
                parentpanel.Children.Remove(main_textbox);
            }
            //主框体
            var add_window = new WeldalioWindow(false, false)
            {
                Height = 400,
                Width = 460,
                Title = Weldalio.Sdk.Helpers.TryFindAppStringResource("Common.StockWarningFuture"),
                Owner = ownerWindow == null ? Application.Current.MainWindow : ownerWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
                BorderThickness = new Thickness(1)
            };
            // Lets Escape close the dialog.
            add_window.EnableEscapeQuit();
            //主内容
            add_window.Content = MakeAddContentPanel(add_window);
            add_window.HideMaxAndMinBtn();

            //初始化添加界面的数据（stockname  value，zdf）     填充Dictionary中的控件，添加预警界面和设置预警模式界面是同一对象


            InitAddDialogData(replay, sec);


            // InitAddDialogData above runs after MakeAddContentPanel because it writes into the
            // dictionaries and value labels that the panel build has just recreated.
            add_window.Loaded += (sender1, e1) =>
            {
                add_window.SetTitleContent(Weldalio.Sdk.Helpers.TryFindAppStringResource("Common.StockWarningFuture"));
                //点击界面获得焦点 并 设置证券名称和代码
                add_window.PreviewMouseDown += (sender, e) =>
                {
                    // A click anywhere in the dialog puts the tagged code and name back into the
                    // box, discarding half-typed search text, and moves focus to the content.
                    if (main_textbox.Tag is WarnTag tag)
                    {
                        main_textbox.Text = tag.WarnSecurity.Code + " " + tag.Name + "";
                    }
                    (add_window.Content as UIElement).Focus();
                };
                // Passing false means an existing alert is being modified: the security cannot be
                // changed and the title switches. The shared box keeps IsEnabled, so each dialog
                // sets it explicitly.
                if (!main_textbox_is_able)
                {
                    main_textbox.IsEnabled = false;
                    add_window.SetTitleContentByKey("StockWarn.WarnModify");

                }
                else
                {
                    main_textbox.IsEnabled = true;
                }
            };


            add_window.Closing += (sender, e) =>
            {
            };

            // Modal: the call returns only after the dialog closes through OK, Cancel or Escape.
            add_window.ShowDialog();
        }
        /// <summary>
        /// 每次打开添加预警或者切换证券，首先设置添加预警框的值
        /// </summary>
        /// <param name="replay"></param>
        /// <param name="sec"></param>
        private void InitAddDialogData(RealtimeReplyData replay, Security sec)
        {


            // Returns without changes when the reply lacks this security, so the controls keep the
            // values of the previous security.
            if (!replay.data.ContainsKey(sec))
            {
                return;
            }

            var td = replay.data[sec];

            // Every field read without a presence check below is required here; pre_settlement and
            // open are optional and are checked where they are used.
            if (!td.ContainsKey(QuoteFields.security_name) || !td.ContainsKey(QuoteFields.latest) || !td.ContainsKey(QuoteFields.prev_close) || !td.ContainsKey(QuoteFields.rise_percentage) || !td.ContainsKey(QuoteFields.high) || !td.ContainsKey(QuoteFields.low) || !td.ContainsKey(QuoteFields.BLOCK_ACCER))
            {
                return;
            }
            // Clears leftover error flags before the new defaults are written.
            init_Dictionary_controls();
            string instrument_name = string.Empty;
            double last_price = 0;
            double prev_close = 0;
            double quote_rise_percentage = 0;
            double high = 0;
            double low = 0;
            double weihuang = 0;

            instrument_name = td[QuoteFields.security_name].ValueAsString();//名称
            last_price = td[QuoteFields.latest].ValueAsDouble(); //最新
            // LastPrice is the raw latest price and never takes the base-price adjustment below.
            LastPrice = last_price;
            prev_close = td[QuoteFields.prev_close].ValueAsDouble(); //昨收

            ClosePrice = prev_close;
            // Picks the base price. It stays prev_close unless pre_settlement is present and not
            // NaN. Then a security that is not a home future uses pre_settlement; a home future or
            // option uses pre_settlement in FirstPreSettle mode, or the open price in FirstOpen
            // mode when that price is present and not NaN. Example: a future with prev_close 100,
            // pre_settlement 102 and FirstPreSettle mode gets base 102.
            if (td.ContainsKey(QuoteFields.pre_settlement))
            {
                double pre_settlement = td[QuoteFields.pre_settlement].ValueAsDouble();
                if (!double.IsNaN(pre_settlement))//昨结（昨收和昨结一般不一样，需要处理）
                {
                    // ClosePrice and prev_close are always changed together, so the labels and the
                    // validation handlers share one base.
                    if (sec.Market.IsNotHomeFutures())//非期货
                    {
                        ClosePrice = pre_settlement;
                        prev_close = pre_settlement;
                    }
                    else if (sec.Market.IsHomeFutures() || sec.Market.IsOption())//期货和期权
                    {
                        if (RiseType.ShowRiseType == RiseType.RiseFallModeType.FirstPreSettle)//昨结计算
                        {
                            ClosePrice = pre_settlement;
                            prev_close = pre_settlement;
                        }
                        else if (RiseType.ShowRiseType == RiseType.RiseFallModeType.FirstOpen && td.ContainsKey(QuoteFields.open))//开盘计算
                        {
                            // Read only when present. The open field is requested in
                            // list_fields, but it is not among the fields verified above.
                            var open = td[QuoteFields.open].ValueAsDouble();
                            if (!double.IsNaN(open))
                            {
                                ClosePrice = open;
                                prev_close = open;
                            }
                        }
                    }
                }
            }
            quote_rise_percentage = td[QuoteFields.rise_percentage].ValueAsDouble();  //涨跌幅
            high = td[QuoteFields.high].ValueAsDouble(); //最高
            double Low = td[QuoteFields.low].ValueAsDouble();//最低   
            weihuang = td[QuoteFields.BLOCK_ACCER].ValueAsDouble();//委幅
            // CodeName and CurSeccurity become the security and name of every WarnData that the OK
            // handler creates.
            CodeName = instrument_name.Trim(); //名称index赋值给单例控件 后面方法中添加预警  复用这个控件赋值
            CurSeccurity = sec;//单例子福建本身的instument对象
            //代码和名称
            main_textbox.Text = sec.Code + " " + instrument_name + "";

            // The tag lets the dialog's mouse handler restore "code name" after a partial search.
            main_textbox.Tag = new WarnTag(sec, instrument_name);

            // Today's high and low as fractions of the base price. With base 10, high 10.5 and low
            // 9.8, this gives 0.05 and -0.02. A zero base yields infinity or NaN.
            var zx_num = (high - prev_close) / prev_close;
            var zdf_num = (Low - prev_close) / prev_close;
            // The latest-price color compares the latest price with the base, not with the raw
            // previous close.
            if (last_price > prev_close)
            {
                zxj_valuelab.SetForegroundKey(BrushKeys.DataRise);
            }
            else if (last_price == prev_close)
            {
                zxj_valuelab.SetForegroundKey(BrushKeys.DataUnchanged);
            }
            else
            {
                zxj_valuelab.SetForegroundKey(BrushKeys.DataFall);
            }

            // The change label is colored by sign, while its text shows the absolute value.
            if (quote_rise_percentage > 0)
            {
                zdf_valuelab.SetForegroundKey(BrushKeys.DataRise);
            }
            else if (quote_rise_percentage == 0)
            {
                zdf_valuelab.SetForegroundKey(BrushKeys.DataUnchanged);
            }
            else
            {
                zdf_valuelab.SetForegroundKey(BrushKeys.DataFall);
            }
            // The tick size is 10 to the power of minus the security's decimal count. For example,
            // 2 decimals give D = 100, a step of 0.01 and the format "F2".
            uint codeDecimal = collection_profile.GetCodeDecimal(sec);
            string formatString = "F" + codeDecimal;
            double D = 1.0;
            for (uint i = 0; i < codeDecimal; i++)
            {
                D *= 10;
            }
            double smallStep = 1.0 / D;//最小跳动单位
            zxj_valuelab.Content = last_price.ToString(formatString);//最新价
            zdf_valuelab.Content = Math.Abs(quote_rise_percentage).ToString("F2") + Warn.StrPresent; //涨跌幅




            // Without a latest price no thresholds can be derived, so dashes are shown and every
            // condition input and checkbox is disabled.
            if (double.IsNaN(last_price))
            {
                zdf_valuelab.SetForegroundKey(BrushKeys.DataUnchanged);
                zxj_valuelab.SetForegroundKey(BrushKeys.DataUnchanged);
                zxj_valuelab.Content = "--";
                zdf_valuelab.Content = "--";

                foreach (var item in AddWarnTextBox)
                {
                    item.Value.IsEnabled = false;
                }
                foreach (var item in AddWarnCheckBox)
                {
                    item.Value.IsEnabled = false;
                }
            }
            else
            {
                foreach (var item in AddWarnTextBox)
                {
                    item.Value.IsEnabled = true;
                }
                foreach (var item in AddWarnCheckBox)
                {
                    item.Value.IsEnabled = true;
                }
                // The default price-up threshold is one tick above the latest price. With last
                // 10.00 and a tick of 0.01, the text is 10.01 and the label shows a gap of 0.001,
                // displayed as 0.10%.
                var gjszvalue_in_double = last_price + smallStep;
                double GJSZValue = (gjszvalue_in_double - last_price) / last_price;
                ((AddWarnTextBox[WarnType.GJSZ] as FlightDoubleOnlyTextBoxSpin)).MaxDecimalNumber = (int)collection_profile.GetCodeDecimal(CurSeccurity);
                // Setting Text raises the GJSZ TextChanged check; the next line then writes the
                // label explicitly.
                AddWarnTextBox[WarnType.GJSZ].Text = gjszvalue_in_double.ToString(formatString);
                AddWarnLabel[WarnType.GJSZ].Content = Warn.GetWarnTypeTipText(WarnType.GJSZ) + (GJSZValue * 100).ToString("F2") + Warn.StrPresent; //文本框旁边的提示

                // The default price-down threshold is one tick below the latest price, with the
                // label showing the same style of percent gap.
                var gjxd_in_doulle = last_price - smallStep;

                double GJXDValue = (last_price - gjxd_in_doulle) / last_price;
                AddWarnTextBox[WarnType.GJXD].Text = gjxd_in_doulle.ToString(formatString);
                AddWarnLabel[WarnType.GJXD].Content = Warn.GetWarnTypeTipText(WarnType.GJXD) + (GJXDValue * 100).ToString("F2") + Warn.StrPresent; //文本框旁边的提示
                ((AddWarnTextBox[WarnType.GJXD] as FlightDoubleOnlyTextBoxSpin)).MaxDecimalNumber = (int)collection_profile.GetCodeDecimal(CurSeccurity);
                #region  涨速  和  跌速  按穿真情况赋值
                // Defaults lie just beyond today's range as measured from the base. With base 10,
                // high 10.5 and low 9.8, RZF = 0.0501 and RDF = -0.0201, so the boxes show 5.01
                // and 2.01 and the labels show 10.50 and 9.80.
                double RZFValue = 0;
                double RDFValue = 0;
                // When both high and low are above the base, the fall default becomes the small
                // positive m_Step. Zero, NaN and the remaining sign mixes also fall back to m_Step
                // for both.
                if (zx_num > 0 && zdf_num > 0)
                {
                    RZFValue = zx_num + m_Step;
                    RDFValue = m_Step;
                }
                else if (zx_num < 0 && zdf_num < 0)
                {
                    RZFValue = m_Step;
                    RDFValue = zdf_num - m_Step;
                }
                else if (zx_num > 0 && zdf_num < 0)
                {
                    RZFValue = zx_num + m_Step;
                    RDFValue = zdf_num - m_Step;
                }
                else
                {
                    RZFValue = m_Step;
                    RDFValue = m_Step;
                }
                // The boxes hold unsigned percentages; the RDF TextChanged handler applies the
                // minus sign itself.
                AddWarnTextBox[WarnType.RZF].Text = Math.Abs(RZFValue * 100).ToString("F2");
                AddWarnTextBox[WarnType.RDF].Text = Math.Abs(RDFValue * 100).ToString("F2"); ;
                // These labels overwrite what the TextChanged handlers wrote just above.
                // prev_close equals ClosePrice at this point, so the price comes from the same
                // base either way.
                AddWarnLabel[WarnType.RZF].Content = Warn.GetWarnTypeTipText(WarnType.RZF) + (prev_close * (1 + RZFValue)).ToString("F2"); //文本框旁边的提示
                AddWarnLabel[WarnType.RDF].Content = Warn.GetWarnTypeTipText(WarnType.RDF) + (prev_close * (1 + RDFValue)).ToString("F2"); //文本框旁边的提示
                // The quick rise and fall defaults come from the BLOCK_ACCER value in percent,
                // widened by 0.01. For example, -1.5 gives KSDF 1.51 and KSZF 0.01, while 0 gives
                // 0.01 for both.
                if (weihuang > 0)
                {
                    AddWarnTextBox[WarnType.KSZF].Text = Math.Abs(weihuang + 0.01).ToString("F2");
                    AddWarnTextBox[WarnType.KSDF].Text = Math.Abs(0.01).ToString("F2");
                }
                else if (weihuang < 0)
                {
                    AddWarnTextBox[WarnType.KSZF].Text = Math.Abs(0.01).ToString("F2");
                    AddWarnTextBox[WarnType.KSDF].Text = Math.Abs(weihuang - 0.01).ToString("F2");
                }
                else
                {
                    AddWarnTextBox[WarnType.KSZF].Text = Math.Abs(0.01).ToString("F2");
                    AddWarnTextBox[WarnType.KSDF].Text = Math.Abs(0.01).ToString("F2");
                }
                // These two rows show no tip text.
                AddWarnLabel[WarnType.KSZF].Content = "";
                AddWarnLabel[WarnType.KSDF].Content = "";

                #endregion

            }

        }
        #endregion
        #region 设置预警模式

        /// <summary>
        /// 设置预警模式界面
        /// </summary>
        /// <param name="cn"></param>
        /// <param name="warnData"></param>
        public void SetNoticeStyleDialog(UIElement cn, WarnData warnData = null)
        {
            // Opened from the add dialog with no warnData, it edits the defaults for new alerts
            // and docks to the bottom center of cn. Given a warnData, it edits that alert and
            // centers on its owner.
            WeldalioWindow outerWindow = (cn as WeldalioWindow);
            //主窗体
            OkButton yesbtn = new OkButton() { };
            // The buttons are created here so that MakeSetStyleContentPanel can attach its
            // write-back handler first. That handler then runs before the close-and-save handler
            // attached below.
            DialogButton cancelbtn = new DialogButton("Common.DialogCancel") { };
            yesbtn.Height = 28;
            cancelbtn.Height = 28;
            var set_window = new WeldalioWindow(false, false)
            {
                Height = 280,
                Width = 415,
                Title = Weldalio.Sdk.Helpers.TryFindAppStringResource("Common.StockWarningFuture"),
                Content = MakeSetStyleContentPanel(yesbtn, cancelbtn, warnData),
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.Manual,
                BorderThickness = new Thickness(1)
            };
            // Manual placement. For an outer window of 460 by 400 at (100, 100), Top = 100 + 400 -
            // 280 = 220 and Left = 100 + (460 - 415) / 2 = 122.5.
            if (warnData != null)
            {
                set_window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                set_window.Top = outerWindow.Height - 280 + outerWindow.Top;
                set_window.Left = (outerWindow.Width - 415) / 2 + outerWindow.Left;
            }

            set_window.ResizeMode = ResizeMode.NoResize;
            set_window.EnableEscapeQuit();
            // The owner is the window that contains cn.
            set_window.Owner = Window.GetWindow(cn);
            set_window.HideMaxAndMinBtn();


            set_window.Loaded += (sender1, e1) =>
            {
                set_window.SetTitleContentByKey("StockWarn.WarnMode");
            };
            //点击确定或者取消按钮退出 
            yesbtn.Click += (sender, e) =>
            {
                // Runs after the mode flags have been written by the earlier handler, so the
                // results saved to JSON include them.
                set_window.Close();
                Warn.UpdateResultDataListToJson();

            };

            cancelbtn.Click += (sender, e) =>
            {
                set_window.Close();
            };
            // Modal; returns once OK, Cancel or Escape closes it.
            set_window.ShowDialog();
        }
        #endregion

        #region  结果弹窗
        /// <summary>
        /// Null whenever no result window is open. The Closing handler resets it, so the next
        /// ResultDialog builds a fresh window.
        /// </summary>
        WeldalioWindowHotKeyControl result_window = null;

        #region    数据流模拟计算
        /// <summary>
        /// Evaluates a push. For each watched security present in it, every alert on that security
        /// receives the field dictionary through CalculatePushData, after the latest price is
        /// written into that dictionary.
        /// </summary>
        public void DoSomething(GenericSubscribePushData reply)
        {
            foreach (Security sec in Warn.WarnSeccurityList)
            {
                var dic = reply.FindDataBySecurity(sec);
                if (dic != null)
                {
                    // With auction alerts enabled, securities for which IsNeedBidBySecurity is
                    // true are skipped from 9:15:00 to 9:29:59 local time. A push at 9:20 is
                    // ignored; one at 9:30 is evaluated.
                    if (is_jihe_warn && FutureHelper.IsNeedBidBySecurity(sec))
                    {
                        var now_datatime = DateTime.Now;
                        if (now_datatime.Hour == 9 && now_datatime.Minute >= 15 && now_datatime.Minute <= 29)
                        {
                            continue;
                        }
                    }
                    foreach (var warndata in Warn.AddWarnDataList)
                    {

                        if (warndata.seccurity == sec && dic != null)
                        {
                            // Writes the latest price into the dictionary returned by
                            // FindDataBySecurity before each CalculatePushData call.
                            dic[QuoteFields.latest] = reply.find_data_by_security_and_field(sec, QuoteFields.latest);
                            warndata.CalculatePushData(dic);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Evaluates the snapshot in the same way as the push overload, including the auction-time
        /// skip, but passes the reply's dictionary as it is.
        /// </summary>
        public void DoSomething(RealtimeReplyData reply)
        {
            foreach (Security sec in Warn.WarnSeccurityList)
            {
                if (reply.data.ContainsKey(sec))
                {

                    if (is_jihe_warn && FutureHelper.IsNeedBidBySecurity(sec))
                    {
                        var now_datatime = DateTime.Now;
                        if (now_datatime.Hour == 9 && now_datatime.Minute >= 15 && now_datatime.Minute <= 29)
                        {
                            continue;
                        }
                    }
                    var dic = reply.data[sec];

                    foreach (var warndata in Warn.AddWarnDataList)
                    {

                        if (warndata.seccurity == sec && dic != null)
                        {
                            warndata.CalculatePushData(dic);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The delete button is enabled exactly when the reported flag is true.
        /// </summary>
        public void do_DeleteBtnStausHanler(Object sender, bool Ischecked)
        {
            if (Ischecked == true)
            {
                WDYJ_DeleteBtn.IsEnabled = true;
            }
            else
            {
                WDYJ_DeleteBtn.IsEnabled = false;
            }
        }
        #endregion

        /// <summary>
        /// 结果弹窗界面，有两个，我的预警和预警结果
        /// </summary>
        public void ResultDialog(Window ownerWindow = null)
        {
            // An open window is only restored from minimized; its contents are not rebuilt.
            if (result_window != null)
            {
                result_window.WindowState = WindowState.Normal;
            }
            else
            {
                //判断父节点是否存在 存在的情况下先提出来
                if (Warn.WDYJ_listbox.Parent != null)
                {
                    // The list boxes are shared through Warn, so each is taken from its previous
                    // DockPanel before the new tab panels add it again.
                    var parentpanel = VisualTreeHelper.GetParent(Warn.WDYJ_listbox) as DockPanel;
                    parentpanel.Children.Remove(Warn.WDYJ_listbox);
                }
                if (Warn.YJJG_listbox.Parent != null)
                {
                    var parentpanel = VisualTreeHelper.GetParent(Warn.YJJG_listbox) as DockPanel;
                    parentpanel.Children.Remove(Warn.YJJG_listbox);
                }
                result_window = new WeldalioWindowHotKeyControl(false, false)
                {
                    Height = 437,
                    Width = 750,
                    Title = Weldalio.Sdk.Helpers.TryFindAppStringResource("Common.StockWarningFuture"),
                    Owner = ownerWindow == null ? Application.Current.MainWindow : ownerWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    ResizeMode = ResizeMode.NoResize,
                    Focusable = true,
                    Tag = "预警界面",
                };
                result_window.EnableEscapeQuit();
                // Both tabs are rebuilt on every new window, which also reloads the list boxes
                // from the current data lists.
                var wdyj_tab = WDYJTag.Content = MakeWDYJTabItemContent();//我的预警
                var yjjg_tab = YJJGTag.Content = MakeYJJGTabItemContent();//预警结果

                var main_grid = new Grid() { Margin = new Thickness(15, 15, 15, 15) };
                main_grid.Children.Add(ResultTabcontrol);
                // TipBox sits in the same grid cell as the tab control, layered above it.
                main_grid.Children.Add(Warn.TipBox);

                //内容

                result_window.HideMaxBtn();
                result_window.Content = main_grid;
                // Opens on the alerts tab, or on the results tab when at least one result exists.
                ResultTabcontrol.SelectedIndex = 0; //切换tabItem
                if (Warn.ResultCount > 0) //如果预警一有结果 直接进入结果选项卡
                {
                    ResultTabcontrol.SelectedIndex = 1;
                }

                result_window.Loaded += (sender1, e1) =>
                {
                    result_window.SetTitleContent(Weldalio.Sdk.Helpers.TryFindAppStringResource("Common.StockWarningFuture"));
                };

                result_window.PreviewKeyDownAction += Result_window_PreviewKeyDownAction;

                result_window.PreviewMouseDown += (sender, e) =>
                {
                    (result_window.Content as UIElement).Focus();

                };
                // Dropping the content and the references lets the panels and list boxes be
                // reparented the next time a window is built.
                result_window.Closing += (sender, e) =>
                {
                    WDYJTag.Content = null;
                    result_window.Content = null;
                    result_window = null;
                    main_grid.Children.Clear();
                };
                // Saves both alert lists after every close of the result window.
                result_window.Closed += (sender, e) =>
                {
                    Warn.UpdateWarnDataListToJson();
                    Warn.UpdateResultDataListToJson();
                };

                result_window.Show();
            }
        }

        /// <summary>
        /// Tab toggles between the two tabs. Only the switch to the results tab sends a
        /// BratenorControl action.
        /// </summary>
        private void Result_window_PreviewKeyDownAction(HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                if (ResultTabcontrol.SelectedIndex == 0)
                {
                    ResultTabcontrol.SelectedIndex = 1;
                    // Reports the keyboard switch to the results tab through BratenorControl.
                    BratenorControl.SendActionByModulePath(24858, "stock_warn", new BratenorKeyInput() { Key_value = 9 }, BratenorMouseInput.NoneMouse, "预警结果", "股票预警");
                }
                else
                {
                    ResultTabcontrol.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// SelectionChanged bubbles up from the inner list boxes too, so only events raised by the
        /// tab control itself, under the mouse and landing on index 1, are reported.
        /// </summary>
        private void ResultTabcontrol_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tabControl = sender as WeldalioTabControl;
            if (e.Source is WeldalioTabControl && tabControl != null && tabControl.IsMouseOver && tabControl.SelectedIndex == 1)
            {
                BratenorControl.SendActionByModulePath(24842, "stock_warn", BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "预警结果", "股票预警");
            }
        }

        #region 结果界面，我的预警选项卡
        /// <summary>
        /// 
        /// 我的预警选项卡页面
        /// </summary>
        /// <returns></returns>
        private DockPanel MakeWDYJTabItemContent()
        {
            //主界面
            DockPanel Maincontent = new DockPanel() { LastChildFill = false, Margin = new Thickness(0, 0, 0, 0) };
            // The tab panel is rebuilt from scratch on every new result window.
            Maincontent.SetBackgroundKey(BrushKeys.F2);

            //添加按钮warning
            var addbtn = make_button("StockWarn.WarnAdd");
            addbtn.Margin = this.Margin = new Thickness(2, 5, 0, 0);
            //删除按钮
            WDYJ_DeleteBtn = make_button("StockWarn.WarnDelete");
            WDYJ_DeleteBtn.IsEnabled = false;
            WDYJ_DeleteBtn.Margin = new Thickness(10, 5, 0, 0);
            // Builds the header first because it creates a new WDYJ_checkbox. The NoticeItems
            // below must receive that new instance.
            var WDYJ_TitlePanel = MakeListBoxTitle(Warn.WDYJ_listbox, " StockWarn.TitleName", "StockWarn.TitleCondition", "StockWarn.TitleMode", "StockWarn.TitleStatu", "StockWarn.TitleOperation");

            // Refills the alert list from AddWarnDataList in list order.
            Warn.WDYJ_listbox.Items.Clear();
            foreach (var item in Warn.AddWarnDataList)
            {
                Warn.WDYJ_listbox.Items.Add(new NoticeItem(WDYJ_checkbox, item));
            }

            //底部操作panenl
            DockPanel bottomPanel = new DockPanel { LastChildFill = false, HorizontalAlignment = HorizontalAlignment.Left };

            //添加按钮事件逻辑
            addbtn.Click +=  Addbtn_Click;

            //删除按钮事件逻辑
            WDYJ_DeleteBtn.Click += (sender, e) =>
            {
                // Checked items are gathered first and removed in a second pass, so Items is not
                // being enumerated while removals happen.
                List<NoticeItem> ToRemoveList = new List<NoticeItem>();
                foreach (var temp in Warn.WDYJ_listbox.Items)
                {
                    var temp_warndata = temp as NoticeItem;
                    if (temp_warndata.checkbox.IsChecked.Value)
                    {
                        ToRemoveList.Add(temp_warndata);
                    }
                }

                foreach (var temp in ToRemoveList)
                {
                    temp.Remove();
                }

                // Clears select-all once nothing remains to select.
                if (Warn.WDYJ_listbox.Items.Count == 0)
                {
                    WDYJ_checkbox.IsChecked = false;
                }
                ChartConfigManager.ExecuteEvent(ChartConfigEunm.UserIdChecked);
            };

            DockPanel.SetDock(WDYJ_TitlePanel, Dock.Top);
            DockPanel.SetDock(Warn.WDYJ_listbox, Dock.Top);
            DockPanel.SetDock(bottomPanel, Dock.Top);
            Maincontent.Children.Add(WDYJ_TitlePanel);
            Maincontent.Children.Add(Warn.WDYJ_listbox);
            Maincontent.Children.Add(bottomPanel);

            DockPanel.SetDock(addbtn, Dock.Left);
            DockPanel.SetDock(WDYJ_DeleteBtn, Dock.Right);
            bottomPanel.Children.Add(addbtn);
            bottomPanel.Children.Add(WDYJ_DeleteBtn);
            return Maincontent;
        }
        #region 添加预警逻辑
        /// <summary>
        /// 点击添加预警按钮响应方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Addbtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Fetches the current security before opening the dialog. When no data returns, for
            // example while security is still BadSecurity, nothing opens.
            var scanSRes = await NewProtocol.DataCenter.RequestRealtimeV2(new List<Security>() { security }, list_fields);
           
            RealtimeReplyData realtimerep = new RealtimeReplyData(scanSRes, list_fields);
            scanSRes.Reset();

            if (realtimerep.data.Count == 0)
            {
                return;
            }

            BratenorControl.SendActionByModulePath(24859, "stock_warn", BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, "添加预警", "股票预警");
            var btn = sender as Button;
            // The dialog is owned by the window that contains the clicked button.
            AddWarnDialog(security, realtimerep, true, btn.GetOwnerWindow());
        }
        #endregion

        #endregion
        #region 结果界面： 预警结果选项卡
        //预警结果
        private DockPanel MakeYJJGTabItemContent()
        {
            DockPanel Maincontent = new DockPanel()
            {
                LastChildFill = false,
                Margin = new Thickness(0, 0, 0, 0)
            };
            Maincontent.SetBackgroundKey(BrushKeys.F2);
            var YJJG_TitlePanel = MakeResultListBoxTitle("StockWarn.TitleName", "StockWarn.TitleType", "StockWarn.TitleCondition", "StockWarn.TitlePrice", "StockWarn.TitleTime", "StockWarn.TitleOperation");
            DockPanel btnPanel = new DockPanel { LastChildFill = false, HorizontalAlignment = HorizontalAlignment.Left };//底部战香panenl
            var clearbtn = make_button("StockWarn.WarnClear");
            clearbtn.Margin = this.Margin = new Thickness(2, 5, 0, 0);
            Warn.YJJG_listbox.Items.Clear();
            // Clearing empties the displayed list, the stored results and the counter. It then
            // raises ResultTriggered with ImageType.None for CurSeccurity.
            clearbtn.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                Warn.YJJG_listbox.Items.Clear();
                Warn.WarnResultDataList.Clear();
                Warn.ResultCount = 0;
                if (Warn.ResultTriggered != null)
                {
                    Warn.ResultTriggered(this, new AlertEventArgs(CurSeccurity, ImageType.None));
                }
                ChartConfigManager.ExecuteEvent(ChartConfigEunm.UserIdChecked);
            };
            Warn.YJJG_listbox.Items.Clear();
            foreach (var item in Warn.WarnResultDataList)
            {
                Warn.YJJG_listbox.Items.Add(new ResultItem(item));
            }
            DockPanel.SetDock(YJJG_TitlePanel, Dock.Top);
            DockPanel.SetDock(Warn.YJJG_listbox, Dock.Top);
            DockPanel.SetDock(btnPanel, Dock.Top);
            DockPanel.SetDock(clearbtn, Dock.Left);
            btnPanel.Children.Add(clearbtn);
            Maincontent.Children.Add(YJJG_TitlePanel);
            Maincontent.Children.Add(Warn.YJJG_listbox);
            Maincontent.Children.Add(btnPanel);
            return Maincontent;
        }
        #endregion
        /// <summary>
        /// Builds the header row of the results tab: six text columns docked left, five of them
        /// with fixed widths of 140, 70, 160, 70 and 130.
        /// </summary>
        private DockPanel MakeResultListBoxTitle(string headerKey, string styleKey, string conditionKey, string valueKey, string timeKey, string otherKey)
        {
            DockPanel TitlePanel = new DockPanel()
            {
                Height = 28,
                VerticalAlignment = VerticalAlignment.Center,
                LastChildFill = false,
                Margin = new Thickness(0, 0, 0, 0)
            };
            TitlePanel.SetBackgroundKey(BrushKeys.F2);


            TextBlock headerTB = new TextBlock()
            {
                Width = 140,
                TextAlignment = TextAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(3, 0, 0, 0),
            };
            headerTB.SetUIText(headerKey);

            TextBlock styleTB = new TextBlock()
            {
                Width = 70,

                Margin = new Thickness(10, 0, 0, 0),

                VerticalAlignment = VerticalAlignment.Center
            };
            styleTB.SetUIText(styleKey);

            TextBlock conditionTB = new TextBlock()
            {
                Width = 160,
                Margin = new Thickness(10, 0, 0, 0),
                TextAlignment = TextAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center
            };
            conditionTB.SetUIText(conditionKey);


            TextBlock valueTB = new TextBlock()
            {
                Width = 70,
                TextAlignment = TextAlignment.Left,
                Margin = new Thickness(10, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            valueTB.SetUIText(valueKey);

            TextBlock timeTB = new TextBlock()
            {
                Width = 130,
                TextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            timeTB.SetUIText(timeKey);
            TextBlock delTB = new TextBlock()
            {
                Margin = new Thickness(10, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            delTB.SetUIText(otherKey);
            DockPanel.SetDock(headerTB, Dock.Left);
            DockPanel.SetDock(styleTB, Dock.Left);
            DockPanel.SetDock(conditionTB, Dock.Left);
            DockPanel.SetDock(valueTB, Dock.Left);
            DockPanel.SetDock(timeTB, Dock.Left);
            DockPanel.SetDock(delTB, Dock.Left);
            TitlePanel.Children.Add(headerTB);
            TitlePanel.Children.Add(styleTB);
            TitlePanel.Children.Add(conditionTB);
            TitlePanel.Children.Add(valueTB);
            TitlePanel.Children.Add(timeTB);
            TitlePanel.Children.Add(delTB);
            return TitlePanel;
        }
        #region  添加预警界面 和  预警模式界面 同一个界面
        /// <summary>
        /// 添加预警界面
        /// </summary>
        /// <param name="cn"></param>
        private DockPanel MakeAddContentPanel(UIElement cn)
        {
            //主界面
            DockPanel MainPanel = new DockPanel() { LastChildFill = true, Margin = new Thickness(15, 15, 15, 5), Focusable = true };

            Border Mainboder = new Border() { BorderThickness = new Thickness(1)};
            Mainboder.SetBorderBrushKey(BrushKeys.F1);

            Grid MainGrid = new Grid() { Focusable = true };
            // Four rows: the search row (star), the conditions (auto), the mode button (25 px) and
            // a 15 px spacer.
            for (int i = 0; i < 4; i++)
            {
                RowDefinition rowD = new RowDefinition();
                if (i == 0)
                {
                    rowD.Height = new GridLength(50, GridUnitType.Star);
                }
                else if (i == 1)
                {
                    rowD.Height = new GridLength(50, GridUnitType.Auto);
                }
                else if (i == 2)
                {
                    rowD.Height = new GridLength(25, GridUnitType.Pixel);
                }
                else
                {
                    rowD.Height = new GridLength(15, GridUnitType.Pixel);
                }
                MainGrid.RowDefinitions.Add(rowD);
            }

            DockPanel SearcheBoxPanel = new DockPanel() { Margin = new Thickness(10, 10, 0, 0) };
            DockPanel zxjDockPanel = new DockPanel() { Margin = new Thickness(10, 30, 0, 0) };
            // A 1 px separator placed 50 px down across rows 0 and 1, below the search row.
            Rectangle mainline = new Rectangle()
            {
                VerticalAlignment = VerticalAlignment.Top,
                Height = 1,
                Width = 412,
                Margin = new Thickness(10, 50, 10, 0)

            };
            mainline.SetResourceReference(Shape.StrokeProperty, BrushKeys.F1);
            DockPanel ModepanelBotton = new DockPanel() { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 20, 0) };//更改预警模式 设置用的
            //底部按钮
            DockPanel BtnPanel = new DockPanel() { HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 5, 0, 0), Focusable = true };

            Grid.SetRow(SearcheBoxPanel, 0);
            Grid.SetRow(mainline, 0);
            Grid.SetRowSpan(mainline, 2);

            Grid.SetRow(zxjDockPanel, 1);
            Grid.SetRow(ModepanelBotton, 2);



            //document边框等 完成
            Mainboder.Child = MainGrid;
            DockPanel.SetDock(MainGrid, Dock.Top);
            DockPanel.SetDock(BtnPanel, Dock.Bottom);

            // The buttons are added before the border. With LastChildFill true, the border fills
            // whatever space the bottom-docked buttons leave.
            MainPanel.Children.Add(BtnPanel);
            MainPanel.Children.Add(Mainboder);

            MainGrid.Children.Add(SearcheBoxPanel);
            MainGrid.Children.Add(mainline);
            MainGrid.Children.Add(zxjDockPanel);
            MainGrid.Children.Add(ModepanelBotton);




            Label lastprice_lab = new Label() { Margin = new Thickness(15, 0, 0, 0) };
            lastprice_lab.SetUIText("StockWarn.LatestPrice");
            // Fresh value labels for each dialog replace the fields, so InitAddDialogData must run
            // after this panel is built.
            zxj_valuelab = new Label() { Content = "" };

            Label zdf_lab = new Label() { Margin = new Thickness(15, 0, 0, 0) };
            zdf_lab.SetUIText("StockWarn.RiseFallWave");
            zdf_valuelab = new Label() { Content = "" };


            // AddWarnDialog has already removed the shared box from any previous parent.
            DockPanel.SetDock(main_textbox, Dock.Left);
            DockPanel.SetDock(lastprice_lab, Dock.Left);
            DockPanel.SetDock(zxj_valuelab, Dock.Left);
            DockPanel.SetDock(zdf_lab, Dock.Left);
            DockPanel.SetDock(zdf_valuelab, Dock.Left);
            SearcheBoxPanel.Children.Add(main_textbox);
            SearcheBoxPanel.Children.Add(lastprice_lab);
            SearcheBoxPanel.Children.Add(zxj_valuelab);
            SearcheBoxPanel.Children.Add(zdf_lab);
            SearcheBoxPanel.Children.Add(zdf_valuelab);

            //预警条件内容赋值
            AddWarnCheckBox.Clear();
            // Together with the checkbox map cleared just above, these maps are emptied because
            // MakeAddWarnItemPanel uses Dictionary.Add, which throws on a key that already exists.
            AddWarnTextBox.Clear();
            AddWarnLabel.Clear();

            var GJSZ_DockPanel = MakeAddWarnItemPanel(WarnType.GJSZ, Warn.WarnTypeMap[WarnType.GJSZ], Warn.StrYuan);
            var GJXD_DockPanel = MakeAddWarnItemPanel(WarnType.GJXD, Warn.WarnTypeMap[WarnType.GJXD], Warn.StrYuan);
            var RZF_DockPanel = MakeAddWarnItemPanel(WarnType.RZF, Warn.WarnTypeMap[WarnType.RZF], Warn.StrPresent);//日涨幅
            var RDF_DockPanel = MakeAddWarnItemPanel(WarnType.RDF, Warn.WarnTypeMap[WarnType.RDF], Warn.StrPresent);//日跌幅
            var KSZF_DockPanel = MakeAddWarnItemPanel(WarnType.KSZF, Warn.WarnTypeMap[WarnType.KSZF], Warn.StrPresent, true, true, false);
            var KSDF_DockPanel = MakeAddWarnItemPanel(WarnType.KSDF, Warn.WarnTypeMap[WarnType.KSDF], Warn.StrPresent, true, true, false);
            // The auction and latest-report rows show only a checkbox, with no input box or unit.
            var jhtj_DockPanel = MakeAddWarnItemPanel(WarnType.JHJJYJ, "Common.SecurityBiddingEnsembleFuture", "", false, false, false);//集合竞价预警
            var zxgg_DockPanel = MakeAddWarnItemPanel(WarnType.ZXGG, "Warn.WarnType.ReportEtc", "", false, false, false);//最新公告
            // The latest-report row is built and registered but kept hidden.
            zxgg_DockPanel.Visibility = Visibility.Collapsed;
            DockPanel.SetDock(GJSZ_DockPanel, Dock.Top);
            DockPanel.SetDock(GJXD_DockPanel, Dock.Top);
            DockPanel.SetDock(RZF_DockPanel, Dock.Top);
            DockPanel.SetDock(RDF_DockPanel, Dock.Top);
            DockPanel.SetDock(KSZF_DockPanel, Dock.Top);
            DockPanel.SetDock(KSDF_DockPanel, Dock.Top);
            DockPanel.SetDock(zxgg_DockPanel, Dock.Top);
            DockPanel.SetDock(jhtj_DockPanel, Dock.Top);

            zxjDockPanel.Children.Add(GJSZ_DockPanel);
            zxjDockPanel.Children.Add(GJXD_DockPanel);
            zxjDockPanel.Children.Add(RZF_DockPanel);
            zxjDockPanel.Children.Add(RDF_DockPanel);
            zxjDockPanel.Children.Add(KSZF_DockPanel);
            zxjDockPanel.Children.Add(KSDF_DockPanel);
            zxjDockPanel.Children.Add(zxgg_DockPanel);
            zxjDockPanel.Children.Add(jhtj_DockPanel);
            //底部按钮
            var setModebtn = make_button("StockWarn.WarnMode");
            //设置预警模式选项
            var mainWindow = cn as WeldalioWindow;
            main_textbox.PreviewMouseDown += (sender, e) =>
            {
            };
            setModebtn.Click += (sender, e) =>
            {



                // Opens the mode dialog without an alert, so it edits Last_WarnModeMap, the
                // defaults that new alerts copy.
                SetNoticeStyleDialog(cn);

            };
            DockPanel.SetDock(setModebtn, Dock.Right);
            ModepanelBotton.Children.Add(setModebtn);

            //主按钮
            OkButton YesBtn = new OkButton();
            DialogButton CancelBtn = new DialogButton();
            CancelBtn.SetContentKey("Common.DialogCancel");
            // The OK handler has two passes: validation, then creation. Any checked row whose tip
            // Tag is false stops everything, and that row's label blinks once.
            YesBtn.Click += (sender, e) =>
            {

                foreach (var item in AddWarnCheckBox)
                {
                    if (item.Value.IsChecked.Value)
                    {
                        Label label = AddWarnLabel[item.Key];
                        if ((bool)label.Tag == false)
                        {
                            label.Visibility = Visibility.Hidden;
                            // System.Timers.Timer raises Elapsed on a thread pool thread, so the
                            // label is shown again through the Dispatcher about 200 ms later.
                            System.Timers.Timer t = new System.Timers.Timer(200)//实例化Timer类，设置间隔时间为200ms；
                            {
                                AutoReset = false,

                            };
                            t.Elapsed += new ElapsedEventHandler((object source, ElapsedEventArgs e1) =>
                            {
                                this.Dispatcher.Invoke(new Action(() => { label.Visibility = Visibility.Visible; }));

                            });
                            t.Start();
                            // Returns before anything is added or saved, leaving the dialog open.
                            return;
                        }
                    }
                }

                //能走向这里 说明 上面  有效返回没有遇到  表示已经没错了 可以添加预警了
                foreach (KeyValuePair<WarnType, CheckBox> temp in AddWarnCheckBox)
                {
                    // Reached only when every checked row is valid.
                    var tempcheckbox = temp.Value;
                    if (tempcheckbox.Content.ToString().Contains("集合竞价"))
                    {
                        // The auction checkbox is recognized by its content text. It only stores
                        // the auction setting and updates is_jihe_warn, and it never becomes a
                        // WarnData.
                        ExtreWarnManger.instance.write_key_value("is_jihejingjia_warn", tempcheckbox.IsChecked == true ? "true" : "false");
                        is_jihe_warn = tempcheckbox.IsChecked == true ? true : false;

                        continue;
                    }
                    if (temp.Value.IsChecked.Value) //如果有一个 预警条件的checkbox 是被勾选的
                    {
                        // Each checked, valid condition becomes its own WarnData. Checking both
                        // the price-up and daily-rise rows, for example, adds two alerts.
                        if (AddWarnLabel[temp.Key].Tag != null && (bool)AddWarnLabel[temp.Key].Tag == true)
                        {
                            var value_textbox = AddWarnTextBox[temp.Key];
                            // The threshold is stored as the box's raw text, together with the
                            // current default alert modes.
                            var item = new WarnData(CurSeccurity, CodeName, temp.Key, value_textbox.Text, Warn.Last_WarnModeMap);

                            // Inserting at index 0 in both the data list and the list box keeps
                            // them aligned, with the newest alert first.
                            Warn.AddWarnDataList.Insert(0, item);//添加到预警数据列表
                            Warn.WDYJ_listbox.Items.Insert(0, new NoticeItem(WDYJ_checkbox, item));//添加到ListItem中
                            // Adds the security to the watched list through AddSeccurityListItem.
                            Warn.AddSeccurityListItem(CurSeccurity);
                            Warn.IsMode = true;
                        }
                    }
                }
                // 通知ChartControl add alert
                if (Warn.ResultTriggered != null)
                {
                    // Raised after every successful OK, whether or not any condition was checked.
                    Warn.ResultTriggered(this, new AlertEventArgs(CurSeccurity, ImageType.Able));
                }

                // Saves before closing the dialog.
                Warn.UpdateWarnDataListToJson();
                mainWindow.Close();
                ChartConfigManager.ExecuteEvent(ChartConfigEunm.UserIdChecked);
            };
            CancelBtn.Click += (sender, e) =>
            {
                mainWindow.Close();
            };
            CancelBtn.Margin = new Thickness(100, 0, 0, 0);
            DockPanel.SetDock(YesBtn, Dock.Left);
            DockPanel.SetDock(CancelBtn, Dock.Left);
            BtnPanel.Children.Add(YesBtn);
            BtnPanel.Children.Add(CancelBtn);

            return MainPanel;
        }
        /// <summary>
        /// 设置预警界面
        /// </summary>
        /// <param name="yesbtn"></param>
        /// <param name="cancelbtn"></param>
        /// <param name="warnData"></param>
        private DockPanel MakeSetStyleContentPanel(Button yesbtn, Button cancelbtn, WarnData warnData = null)
        {
            //主界面
            var upperDockPanel = new DockPanel() { LastChildFill = false, Margin = new Thickness(15, 10, 15, 10) };
            #region 上部

            // Fixed-height panel holding the desktop mode checkboxes, the hidden phone option and
            // the usage tips.
            var zxjDockPanel = new DockPanel() { LastChildFill = false, Height = 190 };
            zxjDockPanel.SetBackgroundKey(BrushKeys.F2);

            Label PCLab = new Label();
            PCLab.SetContentKey("StockWarn.PCWarn"); ;
            // Each checkbox starts from the edited alert's own flag when one is given, and
            // otherwise from the defaults for new alerts.
            CheckBox check1 = MakeWarnModeItem(warnData == null ? Warn.Last_WarnModeMap[WarnMode.MessageTip] : warnData.WarnModedic[WarnMode.MessageTip], Weldalio.Sdk.Helpers.TryFindAppStringResource("StockWarn.WarnMode.PopWindow"));
            CheckBox check2 = MakeWarnModeItem(warnData == null ? Warn.Last_WarnModeMap[WarnMode.Voice] : warnData.WarnModedic[WarnMode.Voice], Weldalio.Sdk.Helpers.TryFindAppStringResource("StockWarn.WarnMode.Alert"));
            CheckBox check3 = MakeWarnModeItem(warnData == null ? Warn.Last_WarnModeMap[WarnMode.Always] : warnData.WarnModedic[WarnMode.Always], Weldalio.Sdk.Helpers.TryFindAppStringResource("StockWarn.WarnMode.ContinuousMonitTip"));
            check1.Margin = new Thickness(0, 0, 0, 0);
            check2.Margin = new Thickness(0, 0, 0, 0);
            check3.Margin = new Thickness(0, 0, 0, 0);
            // The mobile heading stays collapsed, and MakeWarnModeItem also hides check4.
            Label mobileLab = new Label() { Visibility = Visibility.Collapsed };
            mobileLab.SetContentKey("StockWarn.MobileWarn");



            // Hidden by MakeWarnModeItem because its header matches the EarlyWaring resource.
            CheckBox check4 = MakeWarnModeItem(warnData == null ? Warn.Last_WarnModeMap[WarnMode.Phone] : warnData.WarnModedic[WarnMode.Phone], Weldalio.Sdk.Helpers.TryFindAppStringResource("StockWarn.WarnMode.EarlyWaring"));
            check4.Margin = new Thickness(0, 0, 0, 0);

            TextBlock ModeTip1_lbl = new TextBlock() { Margin = new Thickness(0, 5, 0, 0), TextWrapping = TextWrapping.Wrap };
            ModeTip1_lbl.SetUIText("StockWarn.UsageTip1");


            TextBlock ModeTip2_lbl = new TextBlock() { Margin = new Thickness(28, 5, 0, 0), Visibility = Visibility.Collapsed };
            ModeTip2_lbl.SetUIText("StockWarn.UsageTip2");
            TextBlock ModeTip3_lbl = new TextBlock() { Margin = new Thickness(28, 5, 0, 0), Visibility = Visibility.Collapsed };
            ModeTip3_lbl.SetUIText("StockWarn.UsageTip3");
            #endregion
            #region 底部
            //底部按钮
            DockPanel botton = new DockPanel() { HorizontalAlignment = HorizontalAlignment.Center };
            #endregion

            //页面组装
            DockPanel.SetDock(zxjDockPanel, Dock.Top);
            DockPanel.SetDock(botton, Dock.Bottom);


            DockPanel.SetDock(PCLab, Dock.Top);
            DockPanel.SetDock(check1, Dock.Top);
            DockPanel.SetDock(check2, Dock.Top);
            DockPanel.SetDock(check3, Dock.Top);
            DockPanel.SetDock(mobileLab, Dock.Top);
            DockPanel.SetDock(check4, Dock.Top);
            DockPanel.SetDock(ModeTip1_lbl, Dock.Top);
            DockPanel.SetDock(ModeTip2_lbl, Dock.Top);
            DockPanel.SetDock(ModeTip3_lbl, Dock.Top);





            zxjDockPanel.Children.Add(PCLab);
            zxjDockPanel.Children.Add(check1);
            zxjDockPanel.Children.Add(check2);
            zxjDockPanel.Children.Add(check3);
            zxjDockPanel.Children.Add(mobileLab);
            zxjDockPanel.Children.Add(check4);
            zxjDockPanel.Children.Add(ModeTip1_lbl);

            zxjDockPanel.Children.Add(ModeTip2_lbl);
            zxjDockPanel.Children.Add(ModeTip3_lbl);


            upperDockPanel.Children.Add(zxjDockPanel);
            upperDockPanel.Children.Add(botton);


            yesbtn.Click += (sender, e) =>
            {
                // Without an alert, only the defaults are changed.
                if (warnData != null)
                {
                    warnData.WarnModedic[WarnMode.MessageTip] = check1.IsChecked.Value;
                    warnData.WarnModedic[WarnMode.Voice] = check2.IsChecked.Value;
                    warnData.WarnModedic[WarnMode.Always] = check3.IsChecked.Value;
                    warnData.WarnModedic[WarnMode.Phone] = check4.IsChecked.Value;

                    string WarnStaus = string.Empty;
                    if (warnData.warn_status == WarnStatus.Able)
                    {
                        WarnStaus = "1";
                    }
                    else
                    {
                        WarnStaus = "0";
                    }
                    // Rebuilds the alert's comma-separated mode string in the order Always,
                    // MessageTip, Voice, status (1 for Able, otherwise 0), AlertVoice, Phone. The
                    // four flags are mapped through WarnModeJsonMap.
                    warnData.mode = Warn.WarnModeJsonMap[warnData.WarnModedic[WarnMode.Always]] + "," + Warn.WarnModeJsonMap[warnData.WarnModedic[WarnMode.MessageTip]] + "," + Warn.WarnModeJsonMap[warnData.WarnModedic[WarnMode.Voice]] + "," + WarnStaus + "," + warnData.AlertVoice + "," + Warn.WarnModeJsonMap[warnData.WarnModedic[WarnMode.Phone]];//更新warnmode 为了写到json文件中第三个参数
                }


                // The defaults are updated on every OK, so editing one alert's modes also changes
                // the modes for the next new alert.
                Warn.Last_WarnModeMap[WarnMode.MessageTip] = check1.IsChecked.Value;
                Warn.Last_WarnModeMap[WarnMode.Voice] = check2.IsChecked.Value;
                Warn.Last_WarnModeMap[WarnMode.Always] = check3.IsChecked.Value;
                Warn.Last_WarnModeMap[WarnMode.Phone] = check4.IsChecked.Value;
            };
            cancelbtn.Margin = new Thickness(100, 0, 0, 0);
            DockPanel.SetDock(yesbtn, Dock.Left);
            DockPanel.SetDock(cancelbtn, Dock.Left);
            botton.Children.Add(yesbtn);
            botton.Children.Add(cancelbtn);


            return upperDockPanel;
        }
        #endregion
        #region 供我的预警和添加预警和设置预警模式 公用的预警方法
        /// <summary>
        /// 预警条件界面
        /// </summary>
        private DockPanel MakeAddWarnItemPanel(WarnType type, string headerKey, string unit, bool textboxflag = true, bool unitflag = true, bool tipflag = true, bool lengthflag = true)
        {
            // Builds one condition row: a checkbox, an input box, a unit label and a tip label,
            // all registered under type. The validation handlers chosen by type keep the tip label
            // and its Tag in step with the input.
            TextBox texbox;
            DockPanel Maincontent = new DockPanel()
            {
                LastChildFill = false,
                Margin = new Thickness(0, 5, 0, 0),
                Focusable = true
            };
            // Price rows get a spin box whose decimal count matches the security. The others get a
            // plain box that blocks spaces and non-numeric characters.
            if (type == WarnType.GJSZ || type == WarnType.GJXD)
            {
                texbox = MakePriceTextBox("", 70);
            }
            else
            {
                texbox = MakeTextBox("", 70);
                var t = texbox as TextBoxHotKeyControl;
                t.PreviewKeyDownAction += Texbox_PreviewKeyDownAction;
                texbox.PreviewTextInput += OnTextBoxPreviewTextInput;
            }
            texbox.Margin = new Thickness(0, -8, 0, 0);
            Label tailsLab = new Label() { Content = unit };
            // Tag starts true, so an untouched row counts as valid.
            Label tip_lab = new Label() { Margin = new Thickness(50, 0, 0, 0), Tag = true };
            tip_lab.SetForegroundKey(BrushKeys.C2);
            CheckBox headercheckbox = new CheckBox() { Height = 25 };
            headercheckbox.SetContentKey(headerKey);
            // Each type may be registered once per panel build; MakeAddContentPanel clears the
            // maps first.
            AddWarnCheckBox.Add(type, headercheckbox);
            AddWarnTextBox.Add(type, texbox);
            AddWarnLabel.Add(type, tip_lab);
            // A fixed width aligns the boxes; rows without a box get a wider checkbox below.
            if (lengthflag)
            {
                headercheckbox.Width = 115;
            }
            DockPanel.SetDock(headercheckbox, Dock.Left);
            DockPanel.SetDock(texbox, Dock.Left);
            DockPanel.SetDock(tailsLab, Dock.Left);
            DockPanel.SetDock(tip_lab, Dock.Left);
            Maincontent.Children.Add(headercheckbox);
            Maincontent.Children.Add(texbox);
            Maincontent.Children.Add(tailsLab);
            Maincontent.Children.Add(tip_lab);

            if (!textboxflag) { texbox.Visibility = Visibility.Collapsed; }
            if ((!textboxflag) && lengthflag)
            {
                headercheckbox.Width = 300;
            }
            if (!unitflag) { tailsLab.Visibility = Visibility.Collapsed; }
            //文本框内容改变提示    XX 的内容改变 那么将该label和控件的tag属性标记为true  利用不同的hadnle匹配不同提示逻辑

            texbox.TextChanged += (sender, e) =>
            {
                // This handler is attached first, so it runs first: empty input is always an
                // error. The type-specific handlers below leave the label alone for empty text
                // because TryParse fails.
                if (texbox.Text == "")
                {
                    tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.ErrorNull);
                    tip_lab.SetForegroundKey(BrushKeys.DataRise);
                    tip_lab.Tag = false;
                    return;
                }
            };
            if (type == WarnType.JHJJYJ)
            {
                // Reloads the saved auction flag, so the checkbox reflects it whenever the dialog
                // opens.
                is_jihe_warn = ExtreWarnManger.instance.get_key_value("is_jihejingjia_warn") == "true";
                headercheckbox.IsChecked = is_jihe_warn;
            }

            if (type == WarnType.GJSZ)
            {
                texbox.TextChanged += (sender, e) =>
                {
                    if (double.TryParse(texbox.Text, out double temp_value))//值是否为数字
                    {
                        // The up threshold may not be below the latest price; equal to it is
                        // valid. With LastPrice 10, entering 10.5 shows a 5.00% gap, while 9.9 is
                        // flagged.
                        if (temp_value < LastPrice) //小于最新价
                        {
                            tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.GJSZErrorfalse);//填入提示
                            tip_lab.SetForegroundKey(BrushKeys.DataRise);
                            tip_lab.Tag = false;
                        }
                        else
                        {
                            var temp_value_gap = (temp_value - LastPrice) / LastPrice;
                            tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.GJSZ) + (temp_value_gap * 100).ToString("F2") + Warn.StrPresent; //文本框旁边的提示
                            tip_lab.SetForegroundKey(BrushKeys.C2);
                            tip_lab.Tag = true;
                        }
                    }
                };
            }
            if (type == WarnType.GJXD)
            {
                texbox.TextChanged += (sender, e) =>
                {
                    // Mirror of the up check: above the latest price is invalid. With LastPrice
                    // 10, entering 9.5 shows a 5.00% gap.
                    if (double.TryParse(texbox.Text, out double temp_value))//值是否为数字
                    {
                        if (temp_value > LastPrice) //大于最新价
                        {
                            tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.GJXDErrorfalse);//填入提示
                            tip_lab.SetForegroundKey(BrushKeys.DataRise);
                            tip_lab.Tag = false;
                        }
                        else
                        {
                            var temp_value_gap = (LastPrice - temp_value) / LastPrice;
                            tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.GJXD) + (temp_value_gap * 100).ToString("F2") + Warn.StrPresent; //文本框旁边的提示
                            tip_lab.SetForegroundKey(BrushKeys.C2);
                            tip_lab.Tag = true;
                        }
                    }
                };
            }
            if (type == WarnType.RZF)
            {
                texbox.TextChanged += (sender, e) =>
                {
                    // Non-numeric text, handled in the else branch, is wiped, which raises
                    // TextChanged again with empty text and shows the empty-input error.
                    if (double.TryParse(texbox.Text, out double temp_value))//值是否为数字
                    {
                        if (temp_value == 0)//涨幅为零的情况，较特殊属于异常
                        {
                            tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.ZeroError);
                            tip_lab.SetForegroundKey(BrushKeys.DataRise);
                            tip_lab.Tag = false;
                        }
                        else
                        {

                            // The label shows the price implied by the rise. With ClosePrice 20
                            // and input 3, that is 20 × 1.03 = 20.60.
                            var temp_value_value = ClosePrice * (1 + temp_value / 100);
                            tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.RZF) + temp_value_value.ToString("F2"); //文本框旁边的提示
                            tip_lab.SetForegroundKey(BrushKeys.C2);
                            tip_lab.Tag = true;

                        }
                    }
                    else
                    {
                        texbox.Text = "";
                    }
                };
            }
            if (type == WarnType.RDF)
            {
                texbox.TextChanged += (sender, e) =>
                {
                    if (double.TryParse(texbox.Text, out double temp_value))//值是否为数字
                    {
                        if (temp_value == 0)//涨幅为零的情况，较特殊属于异常
                        {
                            tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.ZeroError);
                            tip_lab.SetForegroundKey(BrushKeys.DataRise);
                            tip_lab.Tag = false;
                        }
                        else
                        {

                            // The box holds an unsigned fall. With ClosePrice 20 and input 3, the
                            // label shows 20 × 0.97 = 19.40.
                            double temp_value_value = ClosePrice * (1 - temp_value / 100);
                            tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.RDF) + temp_value_value.ToString("F2"); //文本框旁边的提示
                            tip_lab.SetForegroundKey(BrushKeys.C2);
                            tip_lab.Tag = true;

                        }
                    }
                    else
                    {
                        texbox.Text = "";
                    }
                };
            }

            if (type == WarnType.KSZF || type == WarnType.KSDF)
            {
                texbox.TextChanged += (sender, e) =>
                {
                    if (double.TryParse(texbox.Text, out double temp_value))//值是否为数字
                    {
                        // Quick rise and fall rows only reject zero; a valid value shows no tip.
                        if (temp_value == 0)//涨幅为零的情况，较特殊属于异常
                        {
                            tip_lab.Content = Warn.GetWarnTypeTipText(WarnType.ZeroError);
                            tip_lab.SetForegroundKey(BrushKeys.DataRise);
                            tip_lab.Tag = false;
                        }
                        else
                        {
                            tip_lab.Content = "";
                            tip_lab.SetForegroundKey(BrushKeys.C2);
                            tip_lab.Tag = true;
                        }
                    }
                    else
                    {
                        texbox.Text = "";
                    }
                };
            }
            return Maincontent;
        }
        private void Texbox_PreviewKeyDownAction(HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
        {
            // Blocks spaces in the plain condition boxes.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }
        private void OnTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Allows a single decimal point: typing "." into "12.5" is rejected. Any other
            // character must pass formulas.isNumberic.
            TextBox tb = sender as TextBox;
            //判断小数点
            if (e.Text == ".")
            {
                //判断输入框中是否已存在小数点
                if (tb.Text.IndexOf('.') >= 0)
                {
                    e.Handled = true;
                }
            }
            else
            {
                //判断检测是否是数字类型
                bool h = formulas.isNumberic(e.Text);
                if (!h) //如果不为数字类型
                    e.Handled = true;
            }
        }
        private CheckBox MakeWarnModeItem(bool ischecked, string header)
        {
            CheckBox item =
                new CheckBox()
                {
                    Focusable = false,
                    Margin = new Thickness(0, 0, 0, 0),
                    IsChecked = ischecked,
                    Content = header,
                    Height = 25
                };
            // The phone option is identified by its localized header text and hidden.
            if (header.Equals(Weldalio.Sdk.Helpers.TryFindAppStringResource("StockWarn.WarnMode.EarlyWaring")))
            {
                item.Visibility = Visibility.Collapsed;
            }
            return item;
        }
        private TextBoxHotKeyControl MakeTextBox(string text, double width, bool lengthflag = true)
        {
            var temp = new TextBoxHotKeyControl()
            {
                Text = text,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Width = width,
                VerticalAlignment = VerticalAlignment.Center,
                Height = 23,
                BorderThickness = new Thickness(1),
            };
            // Turning off the input method keeps the box to direct key input, and the
            // PreviewTextInput filter handles the rest.
            System.Windows.Input.InputMethod.SetIsInputMethodEnabled(temp, false);//设置中文输入法无效
            if (lengthflag)
            {
                // With the default flag, condition inputs are capped at 7 characters.
                temp.MaxLength = 7; //预警条件输入框长度为 7位
            }
            return temp;
        }
        private FlightDoubleOnlyTextBoxSpin MakePriceTextBox(string text, double width)
        {
            // The decimal limit is taken from CurSeccurity when the box is built;
            // InitAddDialogData sets it again once the security is known.
            return new FlightDoubleOnlyTextBoxSpin()
            {
                Text = text,
                Width = width,
                Height = 25,
                SupportNegative = true,
                MaxLength = 10,
                IsShowUpDown = false,
                MaxDecimalNumber = (int)collection_profile.GetCodeDecimal(CurSeccurity),
            };
        }
        private Button make_button(string contentKey, bool flag = false)
        {
            Button item =
                new Button()
                {
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                };
            // The label comes from a resource key, so the text follows the app's string resources.
            item.SetContentKey(contentKey);
            return item;
        }


        /// <summary>
        /// 待切换界面上的选择条目标题
        /// </summary>
        /// <param name="lisbox">标题勾选框控制的列表</param>
        /// <returns></returns>
        private DockPanel MakeListBoxTitle(ListBox lisbox, string headerKey, string conditionKey, string styleKey, string statusKey, string otherKey)
        {
            // Builds the alerts tab header. The leading checkbox selects or clears every row and
            // is stored in WDYJ_checkbox.
            DockPanel TitlePanel = new DockPanel()
            {
                Height = 28,
                VerticalAlignment = VerticalAlignment.Center,
                LastChildFill = true,
                Margin = new Thickness(0, 0, 0, 0),
            };
            TitlePanel.SetBackgroundKey(BrushKeys.F2);
            //左边勾选 checkbox
            WDYJ_checkbox = new CheckBox()
            {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(4, 0, 0, 0),
                IsTabStop = false
            };
            // Select-all checks or clears every NoticeItem checkbox and enables or disables the
            // delete button to match.
            WDYJ_checkbox.Click += (sender, e) =>
            {
                //所有都全选 或者所有都不选
                if (WDYJ_checkbox.IsChecked.Value)
                {
                    foreach (var temp in lisbox.Items)
                    {
                        (temp as NoticeItem).checkbox.IsChecked = true;
                    }
                    WDYJ_DeleteBtn.IsEnabled = true;
                }
                else
                {
                    foreach (var temp in lisbox.Items)
                    {
                        (temp as NoticeItem).checkbox.IsChecked = false;
                    }
                    WDYJ_DeleteBtn.IsEnabled = false;
                }
            };

            #region 切换标签
            TextBlock headerTB = new TextBlock()
            {
                Width = 140,
                TextAlignment = TextAlignment.Left,
            };
            headerTB.SetTextKey("StockWarn.TitleName");
            //鼠标左键点击名称不切换
            headerTB.PreviewMouseDown += (sender, e) =>
            {
                // The name text is the checkbox's content; handling its mouse down keeps a click
                // on the title from toggling select-all.
                e.Handled = true;
            };

            TextBlock conditionTB = new TextBlock()
            {
                Width = 160,
                Margin = new Thickness(10, 0, 0, 0),
                TextAlignment = TextAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center
            };
            conditionTB.SetUIText(conditionKey);
            TextBlock StyleTB = new TextBlock()
            {
                Width = 160,
                TextAlignment = TextAlignment.Left,

                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };
            StyleTB.SetUIText(styleKey);
            TextBlock statuTB = new TextBlock()
            {
                Width = 60,
                TextAlignment = TextAlignment.Left,
                Margin = new Thickness(10, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            statuTB.SetUIText(statusKey);

            TextBlock delTB = new TextBlock()
            {
                TextAlignment = TextAlignment.Center,
                Margin = new Thickness(-5, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            delTB.SetUIText(otherKey);
            #endregion

            // The name column is the select-all checkbox's own content, so the two share one
            // column.
            WDYJ_checkbox.Content = headerTB;

            DockPanel.SetDock(WDYJ_checkbox, Dock.Left);
            DockPanel.SetDock(conditionTB, Dock.Left);
            DockPanel.SetDock(StyleTB, Dock.Left);
            DockPanel.SetDock(statuTB, Dock.Left);
            DockPanel.SetDock(delTB, Dock.Left);
            TitlePanel.Children.Add(WDYJ_checkbox);
            TitlePanel.Children.Add(conditionTB);
            TitlePanel.Children.Add(StyleTB);
            TitlePanel.Children.Add(statuTB);
            TitlePanel.Children.Add(delTB);
            return TitlePanel;
        }


        /// <summary>
        /// 初始化输入框
        /// </summary>
        private void InitIputMainTextBox()
        {
            //初始化input控制
            main_textbox = new TextBoxHotKeyControl()
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Width = 150,
                VerticalAlignment = VerticalAlignment.Center,
            };
            // Input is shown upper-cased, so code searches are sent in capitals.
            main_textbox.CharacterCasing = CharacterCasing.Upper; //大写显示
            main_textbox.TextWrapping = TextWrapping.Wrap;//设置文本可换行
            main_textbox.PreviewKeyDownAction += Main_textbox_PreviewKeyDownAction;
            main_textbox.TextChanged += on_text_change;

            //输入获得焦点 切换前景和背景色
            main_textbox.LostFocus += on_lose_focus;
            main_textbox.GotFocus += on_got_focus;


            //候选列表界面
            pop_up.Placement = PlacementMode.Bottom;
            // The popup closes by itself when focus or clicks move outside it.
            pop_up.StaysOpen = false; //默认自动消失
            pop_up.Child = option_listbox;
            pop_up.PlacementTarget = main_textbox;

            //弹出后，第一项标红
            pop_up.Opened += (sender, e) =>
            {
                // Paints the first candidate red when the popup opens.
                if (option_listbox.Items.Count > 0)
                {
                    (option_listbox.Items[0] as ListBoxItem).Background = Brushes.Red;
                }
            };
            option_listbox.SetBorderBrushKey(BrushKeys.L3);
            //候选列表加载之后，默认选中第一个
            option_listbox.Loaded += (sender, e) =>
            {
                if (option_listbox.Items.Count > 0)
                {
                    // Preselects the first candidate, so Enter in the list picks it without any
                    // navigation.
                    option_listbox.SelectedIndex = 0;
                }
            };

            //检索候选控制选择
            option_listbox.KeyDownAction += Option_listbox_KeyDownAction; ;
        }

        private void Option_listbox_KeyDownAction(HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
        {


            // Enter in the candidate list picks the selected entry; with nothing selected it does
            // nothing.
            if (e.Key == Key.Enter)
            {
                var item = option_listbox.SelectedItem;
                if (item == null) return;

                var lb_item = item as System.Windows.Controls.ListBoxItem;


                on_result_item_click(lb_item.Content as WarnKeyboardElfItem);
            }
        }

        /// <summary>
        /// 快捷检索home和 Enter 控制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Main_textbox_PreviewKeyDownAction(HotkeyEnum hotkeyEnum, object o, KeyEventArgs e)
        {
            //如果检索框有焦点
            if (main_textbox.IsFocused)
            {
                // Down moves into the list. It clears the first item's highlight, focuses the list
                // and replays a synthetic Down key so the selection advances inside the list.
                if (e.Key == Key.Down)
                {
                    if (option_listbox.Items.Count > 0)
                    {
                        (option_listbox.Items[0] as ListBoxItem).Background = null;
                        option_listbox.Focus();
                        var arg = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, Key.Down);
                        arg.RoutedEvent = Keyboard.KeyDownEvent;
                        option_listbox.RaiseEvent(arg);
                    }
                }
                else if (e.Key == Key.Enter)
                {
                    // Enter in the box picks the first candidate, but only while the popup list is
                    // visible and not empty.
                    if (option_listbox.IsVisible && option_listbox.Items.Count > 0)
                    {
                        try
                        {
                            ListBoxItem item = option_listbox.Items[0] as ListBoxItem;
                            if (item != null && item.Content is WarnKeyboardElfItem)
                            {
                                on_result_item_click(item.Content as WarnKeyboardElfItem);
                                item.Focus();
                            }
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }
                else if (e.Key == Key.ImeProcessed)
                {
                    // During input-method composition, letters, digits, numpad keys, Backspace,
                    // Enter and Delete keep focus in the box.
                    if (((e.ImeProcessedKey >= Key.D0) && (e.ImeProcessedKey <= Key.Z)) ||
                        ((e.ImeProcessedKey >= Key.D0) && (e.ImeProcessedKey <= Key.D9)) ||
                        (e.ImeProcessedKey.IsNumPad()) ||
                        (e.ImeProcessedKey == Key.Back) ||
                        (e.ImeProcessedKey == Key.Enter) ||
                        (e.ImeProcessedKey == Key.Delete))
                    {
                        main_textbox.Focus();
                    }
                }
                else if (((e.Key >= Key.D0) && (e.Key <= Key.Z)) ||
                        ((e.Key >= Key.D0) && (e.Key <= Key.D9)) ||
                        ((e.Key >= Key.NumPad0) && (e.Key <= Key.NumPad9)) ||
                        (e.Key == Key.Back) ||
                        (e.Key == Key.Enter) ||
                        (e.Key == Key.Delete))
                {
                    // The same keys without an input method also keep focus in the box.
                    main_textbox.Focus();
                }
            }
        }

        #endregion
        #endregion
    }
}
