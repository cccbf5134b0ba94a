/*
 * Holds the state and setup for an order-book board widget with ask and bid level panels, limit-up
 * reason tip labels and menu entries for extra views. The constructor builds the default layout,
 * reads two panel preferences from personal_center, wires three System.Timers timers and sets up
 * two context menu items. _iwencai_timer polls a realtime Wencai request for the current _security
 * and throttles itself through retry_cout and time_try_count. Replies are written to tip labels
 * through Dispatcher.Invoke. The 8- and 30-second timers only set the is_in_trade and is_in_Result
 * flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Nano;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using System.Windows.Resources;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows.Shapes;
using System.Timers;
using Weldalio.Core.Protocols;
using Weldalio.Widgets;
using label_with_layout = Module.BidAskBoard.label_with_layout;
using web_windows_show = Weldalio.Common.web_windows_show;
using RankControl = Weldalio.CompositeControl.RankControl;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Battlefield.Standard.Widgets
{
    public partial class BidAskBoardNewWidget : Battlefield.Engine.NewWidget, INewSecuritySettable, ISetFields, IItemsCountSettable, ITradeInterface, IResizeWidth, IWeekEventListenerNode, IProductTypeSettable
    {
		private INewSecuritySettable commision_security = null;
		private INewSecuritySettable bid_security = null;
		private INewSecuritySettable ask_security = null;
		private double preClose = 0.0;
		public string _key;
        private Dictionary<Field, object> lastedCache = new Dictionary<Field, object>();
        private ICollection<INewSecuritySettable> bid_ask_securities = new List<INewSecuritySettable>();

        public ProductTypes CurProductType { get; set; }

        //布局参数
        private StackPanel main_panel = new StackPanel { Orientation = Orientation.Vertical, HorizontalAlignment = HorizontalAlignment.Stretch };
        private DockPanel ask_panel = new DockPanel { Name = "AskPanel", Visibility = Visibility.Visible, Margin = new Thickness(0, 0, 0, 0) };
        private DockPanel bid_panel = new DockPanel { Name = "bidPanel", Visibility = Visibility.Visible, Margin = new Thickness(0, 0, 0, 0) };
        private DockPanel ShirinkPanel = new DockPanel { Name = "ShirinkPanel", Visibility = Visibility.Collapsed, Margin = new Thickness(0, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
        private DockPanel BidShirinkPanel = new DockPanel { Name = "BidShirinkPanel", Visibility = Visibility.Collapsed, Margin = new Thickness(0, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };

        private StackPanel ask_panel_jingjia = new StackPanel { Visibility = Visibility.Collapsed, Orientation = Orientation.Vertical, Margin = new Thickness(0) };
        private StackPanel bid_panel_jingjia = new StackPanel { Visibility = Visibility.Collapsed, Orientation = Orientation.Vertical, Margin = new Thickness(0) };
		private Label Shrink_LeftImage = new Label();
        private Label BidShrink_LeftImage = new Label();
        private Label Money_Image = new Label { Visibility = Visibility.Collapsed, HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, Padding = new Thickness(2) }; //委买
        private Label Money_Image2 = new Label { Visibility = Visibility.Collapsed, HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, Padding = new Thickness(2) }; //委卖
        private Label ask_LeftImage = new Label { Visibility = Visibility.Collapsed };
        private Label bid_LeftImage = new Label { Visibility = Visibility.Collapsed };
        private ShowTipTextBlock lbl_First_Three_Tip = new ShowTipTextBlock { Padding = new Thickness(5, 0, 0, 0), Text = "--", HorizontalAlignment = HorizontalAlignment.Left };
        private ShowTipTextBlock Bidlbl_First_Tip = new ShowTipTextBlock { Padding = new Thickness(5, 0, 0, 0), Text = "--", HorizontalAlignment = HorizontalAlignment.Left };
        private System.Windows.Media.FormattedText size = Helpers.MakeFormattedText(TestText, System.Windows.Media.Brushes.White, Theme.GetFontSize(FontKeys.Smaller));
        private Label lbl_second_Three_Tip = new Label { Content = "", HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Padding = ThickNessHelper.zero };
        private Label lbl_third_Three_Tip = new Label { Content = "", HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Padding = ThickNessHelper.zero };
        private Label lbl_Forth_Three_Tip = new Label { Content = "", HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Padding = ThickNessHelper.zero };
        private Label lbl_Fifth_Three_Tip = new Label { Content = "", HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Padding = ThickNessHelper.zero };

        private Label Bidlbl_second_Three_Tip = new Label { Content = "", HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Padding = ThickNessHelper.zero };
        private Label Bidlbl_third_Three_Tip = new Label { Content = "", HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Padding = ThickNessHelper.zero };
        private Label Bidlbl_Forth_Three_Tip = new Label { Content = "", HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Padding = ThickNessHelper.zero };
        private Label Bidlbl_Fifth_Three_Tip = new Label { Content = "", HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Padding = ThickNessHelper.zero };

        private Label Level2DetialIconLab = new Label { Visibility = Visibility.Collapsed, Padding = new Thickness(2), Margin = new Thickness(0, 0, 4, 0) };
        private Label NormalDetialIconLab = new Label { Visibility = Visibility.Collapsed, Padding = new Thickness(2), Margin = new Thickness(0, 0, 4, 0) };

        private ContextMenu menu = new ContextMenu();
        private Dictionary<Field, object> resultDic = new Dictionary<Field, object>();

        private System.Timers.Timer _iwencai_timer = new System.Timers.Timer();
        /// <summary>
        /// retry_cout counts every tick of _iwencai_timer, and time_try_count is the spacing in
        /// ticks between requests. It starts at 1, so every tick requests, and
        /// TimerIwencaiDoTryEventHandler raises it to 5.
        /// </summary>
        private int retry_cout = 0;
        private int time_try_count = 1;

        private Widget commission_Widget = null;
        private Widget FiveHundred_Widget = null;
        private Widget BiddingWidget = null;
        private Widget WeiTuoDetail_Widget = null;

        //涨停原因三合一参数
        private System.Timers.Timer _timer = new System.Timers.Timer();
        private System.Timers.Timer _timer_Result = new System.Timers.Timer();
        private bool IsBidShinkPanelVisible = false;
        private bool IsAskShinkPanelVisible = false;
        private bool is_in_trade = false;
        private bool is_in_Result = false;

        //设置模式参数
        private string FontSizeKey = FontKeys.Normal;
        private Field[] fields = new Field[] { QuoteFields.latest, QuoteFields.upperlim, QuoteFields.ask_count_1, QuoteFields.ask_price_1 };
        private Dictionary<Field, label_with_layout> map_id_to_label_struct = new Dictionary<Field, label_with_layout>();
        private Dictionary<Field, Rectangle> _bidAskProgressBar = new Dictionary<Field, Rectangle>();
        private Dictionary<Field, Label> map_id_to_rectanges = new Dictionary<Field, Label>();
        private double priceWidth = 60;
        private double countWidth = 72;
        private double RankWidth = 12;
        private double diffWidth = 65;
        private Thickness IndexPadding = new Thickness(1, 0, 1, 0);
        private MenuItem DetailMenuItem = new MenuItem();
        private WidgetMode ModuleType;
        private MenuItem show_money_item = new MenuItem();
        private MenuItem full_price_item = new MenuItem();

        //五百档window 参数
        private double FiveHundredWindowHeight = -1;
        private double FiveHundredWindowWidth = -1;
        private WeldalioWindow FiveHundredWindow;
        private WeldalioWindow WeiTuoDetailWindow;
        private string StopBrandStr = string.Empty;
        private ScrollViewer scroll_viewer = new ScrollViewer();
        private ScrollViewer bidscroll_viewer = new ScrollViewer();
        private List<Label> list_lab = new List<Label>();
        private web_windows_show ShowDetial = null;
        private Security _security = Security.BadSecurity;
        /// <summary>
        /// Starts at 5, while each level array below holds ten fields.
        /// </summary>
        private int _ItemsCount = 5;
        RankControl DetialControl = null;
        private DockPanel Level2Dock = new DockPanel();
        private Point OffestPoint;
        private EllipseBtn WTMXBtn = new EllipseBtn { Content = "委托明细", Width = 66, Margin = new Thickness(0, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center };

        private ListBox CurrentListBox = null;
        private ListBox ask_list_box = null;
        private ListBox bid_list_box = null;
        private Label ask_title;
        private Label bid_title;

        /// <summary>
        /// The Wencai field requested on each eligible tick of _iwencai_timer; it starts as
        /// QuoteFields.zero.
        /// </summary>
        private Field retry_iwencai_field = QuoteFields.zero;
        public Task requestor_task = null;
        private object _syc = new object();
        private bool _IsDataFromSuperTradeCache = false;
        public DateTime _CurTime;

        private TextBlock tb_zuiyou_price_bid;
        private TextBlock tb_zuiyou_price_ask;
        private TextBlock tb_zuiyou_vol_bid;
        private TextBlock tb_zuiyou_vol_ask;
        private TextBlock tb_chenjiao_vol_bid;
        private TextBlock tb_chenjiao_vol_ask;
        private TextBlock tb_chenjiao_price_ask;
        private TextBlock tb_chenjiao_price_bid;
        private TextBlock tb_weipipei_vol_ask;
        private TextBlock tb_weipipei_vol_bid;

        private Dictionary<double, double> map_buy_price_to_volume;
        private Dictionary<double, double> map_sell_price_to_volume;
        private Dictionary<int, double> map_buy_index_to_diff;
        private Dictionary<int, double> map_sell_index_to_diff;
        private const string FieldsKeyString = "FieldsKey";

        public List<QuoteField> list_current_fields = new List<QuoteField>();
        private bool is_first_init = true;
        private List<DataPushJob> push_jobs = new List<DataPushJob>();
        /// <summary>
        /// The count, price and diff arrays for each side are parallel: index i holds the field for
        /// level i+1 (indexes 0 to 9), so one index picks the matching count, price and diff field
        /// of a level.
        /// </summary>
        public QuoteField[] bid_count_filed_id = new QuoteField[] { QuoteFields.bid_count_1, QuoteFields.bid_count_2, QuoteFields.bid_count_3, QuoteFields.bid_count_4, QuoteFields.bid_count_5, QuoteFields.bid_count_6, QuoteFields.bid_count_7, QuoteFields.bid_count_8, QuoteFields.bid_count_9, QuoteFields.bid_count_10 };
        public QuoteField[] ask_count_filed_id = new QuoteField[] { QuoteFields.ask_count_1, QuoteFields.ask_count_2, QuoteFields.ask_count_3, QuoteFields.ask_count_4, QuoteFields.ask_count_5, QuoteFields.ask_count_6, QuoteFields.ask_count_7, QuoteFields.ask_count_8, QuoteFields.ask_count_9, QuoteFields.ask_count_10 };
        public QuoteField[] LimitUpperAndLowerFiledId = new QuoteField[] { QuoteFields.latest, QuoteFields.upperlim, QuoteFields.lowerlim, QuoteFields.outstanding_shares, QuoteFields.transaction_volume };
        public QuoteField[] bid_price_filed_id = new QuoteField[] { QuoteFields.bid_price_1, QuoteFields.bid_price_2, QuoteFields.bid_price_3, QuoteFields.bid_price_4, QuoteFields.bid_price_5, QuoteFields.bid_price_6, QuoteFields.bid_price_7, QuoteFields.bid_price_8, QuoteFields.bid_price_9, QuoteFields.bid_price_10 };
        public QuoteField[] ask_price_filed_id = new QuoteField[] { QuoteFields.ask_price_1, QuoteFields.ask_price_2, QuoteFields.ask_price_3, QuoteFields.ask_price_4, QuoteFields.ask_price_5, QuoteFields.ask_price_6, QuoteFields.ask_price_7, QuoteFields.ask_price_8, QuoteFields.ask_price_9, QuoteFields.ask_price_10 };
        public QuoteField[] bid_diff_filed_id = new QuoteField[] { QuoteFields.bid_count_diff_1, QuoteFields.bid_count_diff_2, QuoteFields.bid_count_diff_3, QuoteFields.bid_count_diff_4, QuoteFields.bid_count_diff_5, QuoteFields.bid_count_diff_6, QuoteFields.bid_count_diff_7, QuoteFields.bid_count_diff_8, QuoteFields.bid_count_diff_9, QuoteFields.bid_count_diff_10 };
        public QuoteField[] ask_diff_filed_id = new QuoteField[] { QuoteFields.ask_count_diff_1, QuoteFields.ask_count_diff_2, QuoteFields.ask_count_diff_3, QuoteFields.ask_count_diff_4, QuoteFields.ask_count_diff_5, QuoteFields.ask_count_diff_6, QuoteFields.ask_count_diff_7, QuoteFields.ask_count_diff_8, QuoteFields.ask_count_diff_9, QuoteFields.ask_count_diff_10 };
        /// <summary>
        /// Pairs each count field with the price field of the same side and level, 20 entries for
        /// levels 1 to 10. A count key can thus be turned into the price key to read alongside it;
        /// a field outside these 20 has no entry and would throw on a direct index.
        /// </summary>
        public Dictionary<Field, Field> dic_count_id_to_price_id = new Dictionary<Field, Field>
        {
            { QuoteFields.bid_count_1, QuoteFields.bid_price_1 },
            { QuoteFields.bid_count_2, QuoteFields.bid_price_2 },
            { QuoteFields.bid_count_3, QuoteFields.bid_price_3 },
            { QuoteFields.bid_count_4, QuoteFields.bid_price_4 },
            { QuoteFields.bid_count_5, QuoteFields.bid_price_5 },
            { QuoteFields.bid_count_6, QuoteFields.bid_price_6 },
            { QuoteFields.bid_count_7, QuoteFields.bid_price_7 },
            { QuoteFields.bid_count_8, QuoteFields.bid_price_8 },
            { QuoteFields.bid_count_9, QuoteFields.bid_price_9 },
            { QuoteFields.bid_count_10, QuoteFields.bid_price_10 },
            { QuoteFields.ask_count_1, QuoteFields.ask_price_1 },
            { QuoteFields.ask_count_2, QuoteFields.ask_price_2 },
            { QuoteFields.ask_count_3, QuoteFields.ask_price_3 },
            { QuoteFields.ask_count_4, QuoteFields.ask_price_4 },
            { QuoteFields.ask_count_5, QuoteFields.ask_price_5 },
            { QuoteFields.ask_count_6, QuoteFields.ask_price_6 },
            { QuoteFields.ask_count_7, QuoteFields.ask_price_7 },
            { QuoteFields.ask_count_8, QuoteFields.ask_price_8 },
            { QuoteFields.ask_count_9, QuoteFields.ask_price_9 },
            { QuoteFields.ask_count_10, QuoteFields.ask_price_10 },
        };
        /// <summary>
        /// A single Wencai field created from its UI text 涨停原因类别; the Wencai handler tests reply
        /// keys for this same text to choose which tip label to fill.
        /// </summary>
        public IwencaiField[] IwencaiFieldResult = new IwencaiField[] { IwencaiField.from_ui_text("涨停原因类别") };
        public bool m_is_change_code = true;

        /// <summary>
        /// Builds the visible content, registers the instance with the shared control counter, then
        /// sets up preferences, icons, timers and menu items. Timer intervals and handlers are set
        /// here, but no timer is started in the constructor.
        /// </summary>
        public BidAskBoardNewWidget()
        {
            Content = CreateDefaultLayout();
            BaseDotNetControlInstance.instance.AddCount("BidAskBoardNewWidget");
            // A panel preference counts as set only when the stored text equals "true" ignoring
            // case; any other stored value leaves the flag false.
            IsAskShinkPanelVisible = personal_center.instance.GetValue("function_set/LimitAnalysis/AskShinkPanel_HideKey").ToLower() == "true";
            IsBidShinkPanelVisible = personal_center.instance.GetValue("function_set/LimitAnalysis/BidShinkPanel_HideKey").ToLower() == "true";


            Money_Image.Content = new WeldalioIcon("DrawingGroup.RMB");
            Money_Image.Margin = new Thickness(0, 0, 4, 0);
            Money_Image2.Content = new WeldalioIcon("DrawingGroup.RMB");

            //timer 块
            _iwencai_timer.Interval = 2000;
            // Ticks every 2 seconds; the handler decides on each tick whether to actually send a
            // request.
            _iwencai_timer.Elapsed += TimerIwencaiDoTryEventHandler;
            get_current_fields(ref list_current_fields);
            // _timer and _timer_Result differ only in interval, 8 and 30 seconds, and each has its
            // own flag handler.
            _timer.Interval = 8000;
            _timer.Elapsed += _timer_elapsed;
            _timer_Result.Interval = 30000;//用同一个timer会产生任务冲突，一个结果在进行中，会覆盖另外一个任务更新时间
            _timer_Result.Elapsed += _timer_Result_elapsed;

            Level2DetialIconLab.Content = new WeldalioIcon("DrawingGroup.Settings");
            NormalDetialIconLab.Content = new WeldalioIcon("DrawingGroup.Settings");

            show_money_item.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.ShowType");
            show_money_item.Click += (sender, e) =>
            {
                // IsChecked is flipped by hand, and the new state is saved as lowercase "true" or
                // "false" under basic_set/Keyboard/Money before the display type changes.
                bool isChecked = !(bool)show_money_item.IsChecked;
                show_money_item.IsChecked = isChecked;
                personal_center.instance.SetValue("basic_set/Keyboard/Money", isChecked.ToString().ToLower(), true);

                // The switch follows the current display type rather than the checkbox: hand
                // becomes money and money becomes hand, and any other type is left unchanged. Only
                // the switch to money sends action 24991 through WeldalioBratenor.
                if (_bid_count_show_type == bid_count_show_type.hand)
                {
                    SetShowType(bid_count_show_type.money);
                    WeldalioBratenor.Current.SendActionInPage(24991, BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.Normal, new string[] { "买卖盘显示金额", "盘口" });
                }
                else if (_bid_count_show_type == bid_count_show_type.money)
                {
                    SetShowType(bid_count_show_type.hand);
                }
            };

            full_price_item.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.ViewFullPrice");
            full_price_item.Click += (sender, e) =>
            {
                // InitWindow runs first, then action 24957 is sent with its two labels.
                InitWindow();
                WeldalioBratenor.Current.SendActionInPage(24957, BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.Normal, new string[] { "查看完整报价", "level2" });
            };
        }
        /// <summary>
        /// Reports every forwarded weak event as handled by returning true, without looking at the
        /// manager type, source or arguments.
        /// </summary>
        public bool ForwardWeakEvent(Type managerType, object source, EventArgs e)
        {
            try
            {
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #region 引用
        /// <summary>
        /// Runs on a thread-pool thread for each 2-second tick. It asks NewProtocol.DataCenter for
        /// the realtime value of retry_iwencai_field for _security and writes the first Wencai
        /// value to a tip label. The write goes through Dispatcher.Invoke because WPF controls may
        /// only be touched on their UI thread. As an async void handler, a slow request can still
        /// be pending when a later tick starts another.
        /// </summary>
        private async void TimerIwencaiDoTryEventHandler(object sender, ElapsedEventArgs e)
        {
            // The counter grows on every tick, including ticks skipped below, so it counts elapsed
            // ticks rather than requests made.
            retry_cout++;
            // While time_try_count is 1, both checks pass and every tick requests. After it
            // becomes 5, ticks below 5 stop here; for example, switched at tick 1, ticks 2 to 4
            // stop at this check.
            if (retry_cout < time_try_count) {
                return;
            }
            // With spacing 5, only ticks whose count is a multiple of 5 go on: tick 5 passes,
            // ticks 6 to 9 stop here and tick 10 passes, giving one request every 10 seconds.
            if (time_try_count > 1 && retry_cout % time_try_count != 0)
            {
                return;
            }
			// Any failure of the request, of parsing the reply or of updating the UI is swallowed.
			// The timer keeps firing, so the next eligible tick tries again.
			try
			{
            // The request covers one security and one field. The reply is wrapped in
            // WencaiRealtimeReplyData so that data and notReplyedFields can be read.
            var reply_result = await
                NewProtocol.DataCenter.RequestWencaiRealtime(new List<Security>{_security}, new List<IwencaiField>{retry_iwencai_field as Weldalio.Core.IwencaiField});
			
			var reply = new WencaiRealtimeReplyData(reply_result);
            var result = reply.data.FirstOrDefault();
            // An empty reply sets lbl_First_Three_Tip back to "--" and leaves time_try_count
            // unchanged, so later ticks keep the current spacing.
            if (reply.data.Count == 0)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    lbl_First_Three_Tip.Text = "--";
                }));
                return;
            }
            else
            {
                try
                {
                    //根据重试次数确定重试间隔时间
                    if (retry_cout >= 5 || reply.notReplyedFields.Count == 0)
                    {
                        // The spacing moves from 1 to 5 once the fifth tick is reached or the
                        // reply left no field unanswered, and this handler never lowers it again.
                        if (time_try_count != 5)
                        {
                            time_try_count = 5;
                        }
                    }
                    // Takes the first pair whose key is an IwencaiField from the first security's
                    // result. If there is none, the default pair has a null key, the ToString call
                    // inside the dispatcher throws, and the inner catch ends the tick.
                    var upperResult = result.Value.FirstOrDefault(q => q.Key is IwencaiField);
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Routing is by key text: a key containing 涨停原因类别 fills
                        // lbl_First_Three_Tip, and any other Wencai key fills Bidlbl_First_Tip.
                        if (upperResult.Key.ToString().Contains("涨停原因类别"))
                        {
                            lbl_First_Three_Tip.Text = upperResult.Value.ToString();

                        }
                        else
                        {
                            Bidlbl_First_Tip.Text = upperResult.Value.ToString();
                        }
                       
                    }));
                }
                catch (Exception)
                {
                    return;
                }
                

                return;
            }
			}
			catch (Exception)
			{}

            
        }
        /// <summary>
        /// Each 8-second tick sets is_in_trade and does nothing else; later ticks leave it true.
        /// </summary>
        private void _timer_elapsed(object sender, ElapsedEventArgs e)
        {
            is_in_trade = true;
        }

        /// <summary>
        /// Each 30-second tick sets is_in_Result and does nothing else; later ticks leave it true.
        /// </summary>
        private void _timer_Result_elapsed(object sender, ElapsedEventArgs e)
        {
            is_in_Result = true;
        }
        #endregion
    }
}
