/*
 * Builds a bid/ask board widget. The constructor reads two saved panel-visibility flags, wires the
 * money-display and full-quote menu items, and sets the intervals and handlers of three timers.
 * The iwencai timer handler throttles its own ticks, then requests one retry field for the current
 * security. It writes the returned text into the ask-side or bid-side first tip label on the UI
 * thread. The 8-second and 30-second timers only raise the is_in_trade and is_in_Result flags.
 * create_commision_Widget builds a security-brief child widget laid out as one row of two labels.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using System.Timers;
using System.Linq;
using Weldalio.UI.Controls;
using Weldalio.Core;
using web_windows_show = Weldalio.Common.web_windows_show;
using RankControl = Weldalio.CompositeControl.RankControl;


using Theme = Weldalio.UI.Theme;
using Weldalio.Context.Misc;
using Weldalio.DataModel.Business;
using ReplyData = Weldalio.Sdk.ReplyData;
namespace Module.BidAskBoard
{
    public partial class BidAskBoardWidget : Widget, ISecuritySettable, ISetFields, IItemsCountSettable, ITradeInterface, IResizeWidth, Weldalio.Sdk.ModuleModel.IWeekEventListenerNode
    {
        /// <summary>
        /// Targets that receive the security; kept separately for the commission area and the bid
        /// and ask sides.
        /// </summary>
        private ISecuritySettable commision_security;
        private ISecuritySettable bid_security;
        private ISecuritySettable ask_security;
        private double preClose;
        public string _key;
        private Widget commission_Widget;
        private Widget FiveHundred_Widget;
        private Requestor _price_distribution_requestor;
        private Requestor _UpperResult_distribution_requestor;
        private Requestor _lastest_price_requestor;
        /// <summary>
        /// Counts iwencai timer ticks; compared against time_try_count to decide whether a tick
        /// actually sends a request.
        /// </summary>
        private int retry_cout;
        /// <summary>
        /// Loaded in the constructor from the saved bid-side hide key; true only when the stored
        /// text is "true" in any letter case.
        /// </summary>
        private bool IsBidShinkPanelVisible;
        private bool IsAskShinkPanelVisible;
        protected Subscriptor _subscriptor;
        private Requestor DoRetry_requestor;
        private bool is_in_trade;
        private bool is_in_Result;
        private WidgetMode ModuleType;
        private WeldalioWindow FiveHundredWindow;
        private web_windows_show ShowDetial;
        private RankControl DetialControl;
        private Point OffestPoint;
        private ListBox CurrentListBox;
        private ListBox ask_list_box;
        private ListBox bid_list_box;
        public GenericSubscriptor brief_subscriptor;
        public Requestor brief_requestor;
        private bool _IsDataFromSuperTradeCache;
        public DateTime _CurTime;
        public bid_count_show_type __bid_count_show_type;
        /// <summary>
        /// Price-to-volume lookups for the buy and sell sides; the two index maps below are keyed
        /// by level index instead of price.
        /// </summary>
        private Dictionary<double, double> map_buy_price_to_volume;
        private Dictionary<double, double> map_sell_price_to_volume;
        private Dictionary<int, double> map_buy_index_to_diff;
        private Dictionary<int, double> map_sell_index_to_diff;

        private Dictionary<Field, FieldValue> lastedCache = new Dictionary<Field, FieldValue>();
        private ICollection<ISecuritySettable> bid_ask_securities = new List<ISecuritySettable>();
        private StackPanel main_panel = new StackPanel { Orientation = Orientation.Vertical, HorizontalAlignment = HorizontalAlignment.Stretch };
        private DockPanel ask_panel = new DockPanel { Name = "AskPanel", Visibility = Visibility.Visible, Margin = new Thickness(0, 0, 0, 0) };
        private DockPanel bid_panel = new DockPanel { Name = "bidPanel", Visibility = Visibility.Visible, Margin = new Thickness(0, 0, 0, 0) };
        private DockPanel ShirinkPanel = new DockPanel { Name = "ShirinkPanel", Visibility = Visibility.Collapsed, Margin = new Thickness(0, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
        private DockPanel BidShirinkPanel = new DockPanel { Name = "BidShirinkPanel", Visibility = Visibility.Collapsed, Margin = new Thickness(0, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
        private Label Shrink_LeftImage = new Label();
        private Label BidShrink_LeftImage = new Label();
        private Label Money_Image = new Label { Visibility = Visibility.Collapsed, Width = 14, VerticalContentAlignment = VerticalAlignment.Center, Padding = new Thickness(2) };
        private Label Money_Image2 = new Label { Visibility = Visibility.Collapsed, Width = 14, VerticalContentAlignment = VerticalAlignment.Center, Padding = new Thickness(2) };
        private Label ask_LeftImage = new Label { Visibility = Visibility.Collapsed };
        private Label bid_LeftImage = new Label { Visibility = Visibility.Collapsed };
        private ShowTipTextBlock lbl_First_Three_Tip = new ShowTipTextBlock { Padding = new Thickness(5, 0, 0, 0), Text = "--", HorizontalAlignment = HorizontalAlignment.Left };
        private ShowTipTextBlock Bidlbl_First_Tip = new ShowTipTextBlock { Padding = new Thickness(5, 0, 0, 0), Text = "--", HorizontalAlignment = HorizontalAlignment.Left };
        private FormattedText size = OS.make_formatted_text(TestText, Brushes.White, Theme.GetFontSize("FontSize.Smallest"));
        private Label lbl_second_Three_Tip = new Label { Content = "", HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Padding = new Thickness(0) };
        private Label lbl_third_Three_Tip = new Label { Content = "", HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Padding = new Thickness(0) };
        private Label lbl_Forth_Three_Tip = new Label { Content = "", HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Padding = new Thickness(0) };
        private Label lbl_Fifth_Three_Tip = new Label { Content = "", HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Padding = new Thickness(0) };
        private Label Bidlbl_second_Three_Tip = new Label { Content = "", HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Padding = new Thickness(0) };
        private Label Bidlbl_third_Three_Tip = new Label { Content = "", HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Padding = new Thickness(0) };
        private Label Bidlbl_Forth_Three_Tip = new Label { Content = "", HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Padding = new Thickness(0) };
        private Label Bidlbl_Fifth_Three_Tip = new Label { Content = "", HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center, Padding = new Thickness(0) };
        private Label Level2DetialIconLab = new Label { Visibility = Visibility.Collapsed, Width = 15, Height = 15, Padding = new Thickness(2), Margin = new Thickness(0, 0, 10, 0) };
        private Label NormalDetialIconLab = new Label { Visibility = Visibility.Collapsed, Width = 15, Height = 15, Padding = new Thickness(2), Margin = new Thickness(0, 0, 10, 0) };
        private ContextMenu menu = new ContextMenu();
        private Dictionary<Field, FieldValue> resultDic = new Dictionary<Field, FieldValue>();
        /// <summary>
        /// Fires every 2 seconds and drives TimerIwencaiDoTryEventHandler.
        /// </summary>
        private Timer _iwencai_timer = new Timer();
        /// <summary>
        /// Starts at 1, so every tick sends a request; once raised to 5, only every fifth tick
        /// does, which at 2 seconds per tick is one request per 10 seconds.
        /// </summary>
        private int time_try_count = 1;
        private Timer _timer = new Timer();
        private Timer _timer_Result = new Timer();
        private string FontSizeKey = "FontSize.Normal";
        private Field[] fields = new Field[] { QuoteField.latest, QuoteField.upperlim, QuoteField.ask_count_1, QuoteField.ask_price_1 };
        private Dictionary<Field, label_with_layout> map_id_to_label_struct = new Dictionary<Field, label_with_layout>();
        private Dictionary<Field, Label> map_id_to_rectanges = new Dictionary<Field, Label>();
        /// <summary>
        /// Fixed column widths in device-independent units for the price, count, rank and
        /// count-change columns.
        /// </summary>
        private double priceWidth = 60;
        private double countWidth = 72;
        private double RankWidth = 12;
        private double diffWidth = 65;
        private Thickness IndexPadding = new Thickness(1, 0, 1, 0);
        private MenuItem DetailMenuItem = new MenuItem();
        private MenuItem show_money_item = new MenuItem();
        private MenuItem full_price_item = new MenuItem();
        private double FiveHundredWindowHeight = -1;
        private double FiveHundredWindowWidth = -1;
        private ScrollViewer scroll_viewer = new ScrollViewer();
        private ScrollViewer bidscroll_viewer = new ScrollViewer();
        private List<Label> list_lab = new List<Label>();
        /// <summary>
        /// Stays Security.BadSecurity until a security is assigned.
        /// </summary>
        private Security _security = Security.BadSecurity;
        /// <summary>
        /// Number of book levels shown per side; the field arrays below hold ten levels, so this
        /// default of five uses the first half.
        /// </summary>
        private int _ItemsCount = 5;
        /// <summary>
        /// The single field the iwencai retry requests; starts as QuoteField.zero.
        /// </summary>
        private Field retry_iwencai_field = QuoteField.zero;
        private object _syc = new object();
        public List<Field> list_current_fields = new List<Field>();

        /// <summary>
        /// Level-ordered field ids: index i holds level i+1, so index 0 is the best bid or ask and
        /// index 9 is the tenth level. The price, count and count-change arrays for each side share
        /// this indexing.
        /// </summary>
        public QuoteField[] bid_count_filed_id = new QuoteField[]
        {
            QuoteField.bid_count_1, QuoteField.bid_count_2, QuoteField.bid_count_3, QuoteField.bid_count_4, QuoteField.bid_count_5,
            QuoteField.bid_count_6, QuoteField.bid_count_7, QuoteField.bid_count_8, QuoteField.bid_count_9, QuoteField.bid_count_10
        };
        public QuoteField[] ask_count_filed_id = new QuoteField[]
        {
            QuoteField.ask_count_1, QuoteField.ask_count_2, QuoteField.ask_count_3, QuoteField.ask_count_4, QuoteField.ask_count_5,
            QuoteField.ask_count_6, QuoteField.ask_count_7, QuoteField.ask_count_8, QuoteField.ask_count_9, QuoteField.ask_count_10
        };
        /// <summary>
        /// Latest price, upper and lower price limits, outstanding shares and transaction volume,
        /// grouped for limit-related display.
        /// </summary>
        public QuoteField[] LimitUpperAndLowerFiledId = new QuoteField[]
        {
            QuoteField.latest, QuoteField.upperlim, QuoteField.lowerlim, QuoteField.outstanding_shares, QuoteField.transaction_volume
        };
        public QuoteField[] bid_price_filed_id = new QuoteField[]
        {
            QuoteField.bid_price_1, QuoteField.bid_price_2, QuoteField.bid_price_3, QuoteField.bid_price_4, QuoteField.bid_price_5,
            QuoteField.bid_price_6, QuoteField.bid_price_7, QuoteField.bid_price_8, QuoteField.bid_price_9, QuoteField.bid_price_10
        };
        public QuoteField[] ask_price_filed_id = new QuoteField[]
        {
            QuoteField.ask_price_1, QuoteField.ask_price_2, QuoteField.ask_price_3, QuoteField.ask_price_4, QuoteField.ask_price_5,
            QuoteField.ask_price_6, QuoteField.ask_price_7, QuoteField.ask_price_8, QuoteField.ask_price_9, QuoteField.ask_price_10
        };
        public QuoteField[] bid_diff_filed_id = new QuoteField[]
        {
            QuoteField.bid_count_diff_1, QuoteField.bid_count_diff_2, QuoteField.bid_count_diff_3, QuoteField.bid_count_diff_4, QuoteField.bid_count_diff_5,
            QuoteField.bid_count_diff_6, QuoteField.bid_count_diff_7, QuoteField.bid_count_diff_8, QuoteField.bid_count_diff_9, QuoteField.bid_count_diff_10
        };
        public QuoteField[] ask_diff_filed_id = new QuoteField[]
        {
            QuoteField.ask_count_diff_1, QuoteField.ask_count_diff_2, QuoteField.ask_count_diff_3, QuoteField.ask_count_diff_4, QuoteField.ask_count_diff_5,
            QuoteField.ask_count_diff_6, QuoteField.ask_count_diff_7, QuoteField.ask_count_diff_8, QuoteField.ask_count_diff_9, QuoteField.ask_count_diff_10
        };
        /// <summary>
        /// Pairs each count field with the price field of the same side and level: ten bid entries
        /// and ten ask entries. It lets code holding a count field find the price shown beside it.
        /// </summary>
        public Dictionary<Field, Field> dic_count_id_to_price_id = new Dictionary<Field, Field>
        {
            { QuoteField.bid_count_1, QuoteField.bid_price_1 },
            { QuoteField.bid_count_2, QuoteField.bid_price_2 },
            { QuoteField.bid_count_3, QuoteField.bid_price_3 },
            { QuoteField.bid_count_4, QuoteField.bid_price_4 },
            { QuoteField.bid_count_5, QuoteField.bid_price_5 },
            { QuoteField.bid_count_6, QuoteField.bid_price_6 },
            { QuoteField.bid_count_7, QuoteField.bid_price_7 },
            { QuoteField.bid_count_8, QuoteField.bid_price_8 },
            { QuoteField.bid_count_9, QuoteField.bid_price_9 },
            { QuoteField.bid_count_10, QuoteField.bid_price_10 },
            { QuoteField.ask_count_1, QuoteField.ask_price_1 },
            { QuoteField.ask_count_2, QuoteField.ask_price_2 },
            { QuoteField.ask_count_3, QuoteField.ask_price_3 },
            { QuoteField.ask_count_4, QuoteField.ask_price_4 },
            { QuoteField.ask_count_5, QuoteField.ask_price_5 },
            { QuoteField.ask_count_6, QuoteField.ask_price_6 },
            { QuoteField.ask_count_7, QuoteField.ask_price_7 },
            { QuoteField.ask_count_8, QuoteField.ask_price_8 },
            { QuoteField.ask_count_9, QuoteField.ask_price_9 },
            { QuoteField.ask_count_10, QuoteField.ask_price_10 }
        };
        /// <summary>
        /// One iwencai field built from its UI text; the retry callback matches reply keys against
        /// this same text to choose which label to fill.
        /// </summary>
        public IwencaiField[] IwencaiFieldResult = new IwencaiField[] { IwencaiField.from_ui_text("涨停原因类别") };
        public bool m_is_change_code = true;

        //初始化
        public BidAskBoardWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            // ToLower makes the comparison case-insensitive, so "True" and "TRUE" both hide the
            // panel, and any other text leaves it shown.
            IsAskShinkPanelVisible = personal_center.instance.GetValue("function_set/LimitAnalysis/AskShinkPanel_HideKey").ToLower() == "true";
            IsBidShinkPanelVisible = personal_center.instance.GetValue("function_set/LimitAnalysis/BidShinkPanel_HideKey").ToLower() == "true";

            Money_Image.Content = new WeldalioIcon("DrawingGroup.RMB");
            Money_Image.Margin = new Thickness(0, 0, 4, 0);

            Money_Image2.Content = new WeldalioIcon("DrawingGroup.RMB");
            Money_Image2.Margin = new Thickness(0, 0, 4, 0);
            // Only the interval and handler are set here; the timer fires once something starts
            // it.
            _iwencai_timer.Interval = 2000;
            _iwencai_timer.Elapsed += this.TimerIwencaiDoTryEventHandler;
            // Fills list_current_fields in place through the ref parameter before the timers are
            // configured.
            this.get_current_fields(ref list_current_fields);
            // 8-second and 30-second timers whose handlers only set is_in_trade and is_in_Result;
            // nothing in this class clears those flags.
            _timer.Interval = 8000;
            _timer.Elapsed += this._timer_elapsed;

            _timer_Result.Interval = 30000;
            _timer_Result.Elapsed += this._timer_Result_elapsed;

            // Registers through a weak event manager so theme font-size changes reach
            // ForwardWeakEvent without the theme holding the widget alive.
            ThemeFontSizeEventMananger.AddListener(Theme.current, (IWeakEventListener)this);

            Level2DetialIconLab.Content = new WeldalioIcon("DrawingGroup.DetailQueues");
            NormalDetialIconLab.Content = new WeldalioIcon("DrawingGroup.DetailQueues");

            show_money_item.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.ShowType");
            // Flips the check mark and saves it as lowercase "true" or "false" under the money
            // key. It then swaps the display between hand and money, but only when the current
            // type is one of those two.
            show_money_item.Click += (sender, e) =>
            {
                var _show = !show_money_item.IsChecked;
                show_money_item.IsChecked = _show;
                personal_center.instance.SetValue("basic_set/Keyboard/Money", ((bool)_show).ToString().ToLower(), true);
                if (_bid_count_show_type == BidAskBoardWidget.bid_count_show_type.hand)
                {
                    SetShowType(BidAskBoardWidget.bid_count_show_type.money);
                    // The usage event is sent only when switching from hand to money, not on the
                    // way back.
                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.mouse, BratenorUserInput.left_click, BratenorBurying.java, "买卖盘显示金额", "盘口");

                }
                else if (_bid_count_show_type == BidAskBoardWidget.bid_count_show_type.money)
                {
                    SetShowType(BidAskBoardWidget.bid_count_show_type.hand);
                }
            };

            full_price_item.SetResourceReference(MenuItem.HeaderProperty, "BidAskBoard.ViewFullPrice");
            full_price_item.Click += (sender, e) =>
            {
                // Opens the full-quote window, then records the click as a level2 usage event.
                this.InitWindow();
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.mouse, BratenorUserInput.left_click, BratenorBurying.java, "查看完整报价", "level2");
            };
        }
        /// <summary>
        /// Returns true for any manager type. It returns false only when handling the font-size
        /// event throws, for example when e is not a ThemeFontSizeEventArgs or the
        /// "FontSize.Normal" resource cannot be found.
        /// </summary>
        public bool ForwardWeakEvent(Type managerType, object source, EventArgs e)
        {
            try
            {
                if (managerType == typeof(ThemeFontSizeEventMananger))
                {
                    double tmp = (e as ThemeFontSizeEventArgs).FontSize;
                    double z = (double)(Application.Current.FindResource("FontSize.Normal"));
                }
                return true;

            }
            catch
            {
                return false;
            }
        }

        //IwencaiTimer 事件处理
        private void TimerIwencaiDoTryEventHandler(object sender, ElapsedEventArgs e)
        {
            // Worked example after time_try_count becomes 5: ticks 1 to 4 fail the first check,
            // ticks 6 to 9 fail the modulo check, and ticks 5, 10 and 15 proceed. While
            // time_try_count is 1, every tick proceeds.
            retry_cout++;


            if (retry_cout < time_try_count)
            {
                return;
            }

            if (time_try_count > 1)
            {
                if (retry_cout % time_try_count != 0)
                {
                    return;
                }
            }

            // Asks for just the retry field for the current security.
            RealtimeRequestArgs args = new RealtimeRequestArgs(this._security, new List<Field>() { this.retry_iwencai_field });
            // Cancels any earlier request before building a new one, so a slow reply cannot
            // overwrite a newer one. This happens even when the new args turn out bad.
            this.DoRetry_requestor?.Cancel();
            if (args.IsBad)
            {
                return;
            }
            this.DoRetry_requestor = DataService.Current.Provider.SendRequest((RequestArgs)args);
            // Labels are only touched through Dispatcher.BeginInvoke because the timer's Elapsed,
            // and with it this reply handling, does not run on the UI thread.
            this.DoRetry_requestor.RequestReplied(delegate (Requestor _, ReplyData data)
            {
                RealtimeReplyData replydata = data as RealtimeReplyData;
                // Taken before the count check; when the reply is empty this is the default pair
                // and is never read.
                KeyValuePair<Security, Dictionary<Field, FieldValue>> tmp = replydata.data.FirstOrDefault();
                // A reply with no securities resets only the ask-side first tip to "--"; the
                // bid-side tip keeps its text.
                if (replydata.data.Count == 0)
                {
                    base.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.lbl_First_Three_Tip.Text = "--";
                    }), new object[0]);
                    return;
                }
                try
                {
                    // Slows the cadence to every fifth tick once at least five ticks have passed
                    // or every requested field has replied. time_try_count is never lowered again
                    // here.
                    if (this.retry_cout >= 5 || replydata.notReplyedFields.Count == 0)
                    {
                        if (this.time_try_count != 5)
                        {
                            this.time_try_count = 5;
                        }
                    }
                    // Picks the first reply entry whose key is an iwencai field. If there is none,
                    // the default pair has a null key, and ToString throws into the catch below,
                    // leaving both labels unchanged.
                    KeyValuePair<Field, FieldValue> upperResult = tmp.Value.FirstOrDefault((KeyValuePair<Field, FieldValue> q) => q.Key is IwencaiField);
                    // A key naming the limit-up reason category goes to the ask-side first tip;
                    // any other iwencai field goes to the bid-side first tip.
                    if (upperResult.Key.ToString().Contains("涨停原因类别"))
                    {
                        base.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.lbl_First_Three_Tip.Text = upperResult.Value.ToString();
                        }), new object[0]);

                    }
                    else
                    {
                        base.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Bidlbl_First_Tip.Text = upperResult.Value.ToString();
                        }), new object[0]);
                    }
                }
                catch (Exception)
                {
                    return;
                }
            });
        }

        //8秒定时器事件
        private void _timer_elapsed(object sender, ElapsedEventArgs e)
        {
            // Only raises the flag; clearing it is left to whoever reads it.
            this.is_in_trade = true;
        }

        //30秒定时器事件
        private void _timer_Result_elapsed(object sender, ElapsedEventArgs e)
        {
            this.is_in_Result = true;
        }

        //常规界面建立内部Widget
        private Widget create_commision_Widget(List<Field> fields)
        {
            // The child comes from the SecurityBrief module, so its field rendering is done by
            // that module's widget.
            Widget widget = ModuleHost.GetViewableModule(InternalKeys.SecurityBrief).CreateWidget();
            widget.Padding = new Thickness(4, 0, 4, 0);
            widget.Margin = new Thickness(0, 0, 4, 0);
            // Passes the super-trade cache flag on to the child; the cast assumes the brief widget
            // implements ITradeInterface.
            if (_IsDataFromSuperTradeCache)
            {
                (widget as ITradeInterface).IsDataFromSuperTradeCache = true;
            }
            // The layout set below is applied through this interface, so the brief widget must
            // implement IFieldLayoutsSettable for the assignment to succeed.
            IFieldLayoutsSettable settable = widget as IFieldLayoutsSettable;
            SecurityFieldAndLayouts layouts =
                new SecurityFieldAndLayouts
                {
                    Fields = fields,
                    isWhereFrom = BriefBoardType.bidask_board
                };
            // One row of two columns, matched one-to-one with the two label configs below. Both
            // show neutral-coloured names and change-coloured values. The first uses the general
            // format and the second the bid_ask_board format.
            layouts.LabelLayout.column_count = 2;
            layouts.LabelLayout.row_count = 1;
            layouts.LabelLayout.label_configs = new List<LabelConfig>
            {
                new LabelConfig(double.NaN, double.NaN, false, FieldValueColor.change, FieldValueFormat.general, HorizontalAlignment.Center, VerticalAlignment.Center, "FontSize.Normal") { field_name_color = FieldValueColor.neutral },
                new LabelConfig(double.NaN, double.NaN, false, FieldValueColor.change, FieldValueFormat.bid_ask_board, HorizontalAlignment.Center, VerticalAlignment.Center, "FontSize.Normal") { field_name_color = FieldValueColor.neutral }
            };
            // Assigning the finished layout last means the child receives fields, grid size and
            // label configs together.
            settable.fields_and_layouts = layouts;
            return widget;
        }
    }
}
