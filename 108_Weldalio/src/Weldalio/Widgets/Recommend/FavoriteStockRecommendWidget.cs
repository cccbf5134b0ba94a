/*
 * Shows up to six recommended stocks from the shared SelfStockRecommendMng list in a seven-row
 * grid, with one header row and one row per stock, and keeps their quotes live. When the manager's
 * list changes, the securities setter puts each stock into a RecommendItem row. It then calls
 * RequestData, which fetches a snapshot and subscribes to pushes; DoSubScribeReply applies each
 * push and, at most once every two seconds, asks again for the computed change-ratio fields. Mouse
 * handlers turn a pointer Y position into a row index. A single click sends the stock to widgets
 * in the same cast group, and a double click opens the quotation page. Tracking events record
 * opening, closing, selection and favourites added from the list.
 */
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.LayoutManager.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Managers;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Operations;
using Weldalio.Sdk.Operations.Defines;
using Weldalio.Sdk.StockWarn;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets.Recommend;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using PageNames = Weldalio.Context.Misc.PageNames;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using BratenorBurying = Weldalio.Sdk.BratenorBurying;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;

namespace Weldalio.Widgets.Recommend
{
    /// <summary>
    /// 自选股精选组件
    /// </summary>
    public class FavoriteStockRecommendWidget : Widget, IFixedWidget, IClawContext
    {
        /// <summary>
        /// Mirrors the self-stock subscription state so the bindSelfStockChanged setter can skip
        /// repeated subscribe or unsubscribe calls.
        /// </summary>
        private bool _bindSelfStockChanged = false;
        /// <summary>
        /// Zero-based index into Items of the clicked row; -1 means no row has been selected yet.
        /// </summary>
        private int SelectIndex = -1;
        /// <summary>
        /// Zero-based index into Items of the row under the pointer; -1 until the mouse first moves
        /// over a data row.
        /// </summary>
        private int MouseOverIndex = -1;
        /// <summary>
        /// Width given to the five fixed data columns by HandleSizeChanged while the widget is 1080
        /// pixels wide or less; its unit type is Auto.
        /// </summary>
        private GridLength DefaultGridLength = new GridLength(80, GridUnitType.Auto);
        /// <summary>
        /// Docked to the right of the title bar by InitTitileBar; clicking it switches the
        /// recommendation manager off.
        /// </summary>
        private System.Windows.Controls.Label close_button = new System.Windows.Controls.Label() { Style = Weldalio.Sdk.Helpers._global_res["RefreshButton"] as Style, ToolTip = Weldalio.Sdk.Helpers._global_res["FundFlowCard.WidgetCloseButton"] as String };
        private DockPanel title_bar = new DockPanel();
        private System.Windows.Controls.Label tips_button = new System.Windows.Controls.Label { Width = 16, Margin = new Thickness(0, 0, 5, 0), Style = Weldalio.Sdk.Helpers._global_res["RiseFallToolTip"] as Style };
        /// <summary>
        /// Backing field for the securities property; it holds the manager's list as returned,
        /// before it is spread over the six rows.
        /// </summary>
        private ICollection<Security> _securities;
        /// <summary>
        /// 请求指标
        /// </summary>
        private List<QuoteField> req_fields = new List<QuoteField>();
        /// <summary>
        /// Centered message that spans the whole grid and is shown while there are no recommended
        /// securities.
        /// </summary>
        private TextBlock NetWorkErrorTip = new TextBlock().Set(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center).Set(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
        /// <summary>
        /// Six row models created by InitGrid, filled in order from the securities list; a mouse
        /// row index maps straight into this list.
        /// </summary>
        private List<RecommendItem> Items = new List<RecommendItem>();
        /// <summary>
        /// Seven rows (header plus six stocks) and seven columns, built in InitGrid.
        /// </summary>
        private Grid MainGrid = new Grid().Set(Grid.BackgroundProperty, Weldalio.Sdk.Helpers._global_res["BrushUnknown"]);
        /// <summary>
        /// 内部保存的推送任务
        /// </summary>
        private List<DataPushJob> push_jobs = new List<DataPushJob>();
        /// <summary>
        /// 用于控制 实时请求指标后 再请求计算指标的时间
        /// </summary>
        private DateTime request_time = DateTime.Now;
        /// <summary>
        /// 计算指标
        /// </summary>
        public readonly List<QuoteField> Calcfields = new List<QuoteField>
            {
                //今日涨跌幅
                QuoteFields.today_change_ratio,
                //5日涨跌幅
                QuoteFields.field0xe010205d, 
                //20日涨跌幅
                QuoteFields.field0xe018205d,
                //年初至今涨跌幅（截至过去一个交易日）
                QuoteFields.field0xe011205d
            };
        /// <summary>
        /// Builds the visual tree at once, defers the data load to the first Loaded event, and
        /// subscribes to the manager's SecuritiesChanged through IsBindHandler.
        /// </summary>
        public FavoriteStockRecommendWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            Child = CreateDefaultLayout();
            Loaded += HandleLoaded;
            IsBindHandler = true;
        }
        /// <summary>
        /// Fixed height of 202 pixels for the host layout.
        /// </summary>
        public GridLength DefaultHeight
        {
            get { return new GridLength(202); }
        }

        /// <summary>
        /// A star width of 100, so the widget takes the available horizontal space.
        /// </summary>
        public GridLength DefaultWidth
        {
            get { return new GridLength(100, GridUnitType.Star); }
        }
        /// <summary>
        /// Always reports true, and assignments are ignored.
        /// </summary>
        public override bool isLogicSealMember
        {
            get { return true; }
            set { }
        }
        /// <summary>
        /// Runs once, because it removes itself from Loaded first. It subscribes to self-stock
        /// changes, waits for the manager to refresh, and fills the rows if the widget is still
        /// visible. It then checks the operation switch: when the switch is off, it closes the
        /// manager, drops the self-stock subscription and sends a shut event; otherwise it sends an
        /// open event only if the manager is open.
        /// </summary>
        private async void HandleLoaded(Object obj, EventArgs e)
        {
            Loaded -= HandleLoaded;
            bindSelfStockChanged = true;
            await SelfStockRecommendMng.Instance.DoUpadate();
            if (IsVisible)
            {
                securities = SelfStockRecommendMng.Instance.GetSecurities();
                // Reads the backing field directly, so the tip is shown for both a null list and
                // an empty one.
                NetWorkErrorTip.Visibility = _securities == null || _securities.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
            var isOpen = await OperationSwitches.Instance.IsOpen("自选股推荐开关", OperationDefines.RecommendedStock);
            if (!isOpen)
            {
                SelfStockRecommendMng.Instance.IsOpen = false;
                bindSelfStockChanged = false;
                WeldalioBratenor.Current.SendActionInPage((int)PageIndex.Act_SelfStockRecommend_ShutMsg, BratenorInputDevice.Browser, BratenorUserInput.ManualOpEvent, BratenorBurying.Interface, "自选股精选", "运营关闭");
            }
            else if (SelfStockRecommendMng.Instance.IsOpen)
            {
                WeldalioBratenor.Current.SendActionInPage((int)PageIndex.Act_SelfStockRecommend_Open, BratenorInputDevice.Browser, BratenorUserInput.ManualOpEvent, BratenorBurying.Interface, "自选股精选", "开启");
            }
        }
        /// <summary>
        /// Write-only switch. Setting true attaches HandleSelfStockChanged to the global self-stock
        /// event and setting false detaches it, and only a real change of value does either. This
        /// keeps the handler from being attached twice.
        /// </summary>
        public bool bindSelfStockChanged
        {
            set
            {
                if (_bindSelfStockChanged != value)
                {
                    _bindSelfStockChanged = value;
                    if (_bindSelfStockChanged)
                    {
                        NewProtocol.SelfStock.SelfStockChanged += HandleSelfStockChanged;
                    }
                    else
                    {
                        NewProtocol.SelfStock.SelfStockChanged -= HandleSelfStockChanged;
                    }
                }
            }
        }
        /// <summary>
        /// Does nothing while the manager is closed, the arguments are null or the widget is
        /// hidden. For each added security that is one of the recommendations, it sends a tracking
        /// event with its 1-based position. It then refreshes every row's self-stock flag, so
        /// removals are reflected too.
        /// </summary>
        void HandleSelfStockChanged(object sender, SelfStockChangedEventArgs args)
        {
            if (!SelfStockRecommendMng.Instance.IsOpen) return;
            if (args is null) return;
            if (IsVisible)
            {
                if (args.Added != null)
                {
                    foreach (var security in args.Added)
                    {
                        if (securities != null && securities.Contains(security))
                        {
                            // The position comes from IndexOf on the list cast to List<Security>;
                            // a stock third in the list is reported as the 3rd.
                            WeldalioBratenor.Current.SendActionInPage((int)PageIndex.Act_SelfStockRecommend_AddSelfStock, BratenorInputDevice.Browser, BratenorUserInput.ManualOpEvent, BratenorBurying.Interface, "自选股精选.添加自选", $"添加第{(securities as List<Security>).IndexOf(security) + 1}只股票");
                        }
                    }
                }
                foreach (RecommendItem item in Items)
                {
                    item.isSelfStock = NewProtocol.SelfStock.Contains(item.Code);
                }
            }
        }

        /// <summary>
        /// Builds the title bar docked at the top with the grid below it, and wires
        /// HandleSizeChanged before the grid columns exist; those columns are created by InitGrid
        /// in the same call.
        /// </summary>
        public UserControl CreateDefaultLayout()
        {
            var widget = new UserControl();
            widget.SetDefaultFontConfig();
            var main_dock_panel = new DockPanel();
            main_dock_panel.Children.Add(title_bar);
            DockPanel.SetDock(title_bar, Dock.Top);
            SizeChanged += HandleSizeChanged;
            InitTitileBar();
            InitGrid();
            main_dock_panel.Children.Add(MainGrid);
            DockPanel.SetDock(MainGrid, Dock.Top);
            widget.Content = main_dock_panel;
            return widget;
        }

        /// <summary>
        /// Appends count rows with default (star) height, so all rows of the grid share its height
        /// equally.
        /// </summary>
        public void AddRows(int count = 1)
        {
            for (int i = 0; i < count; i++)
            {
                RowDefinition row = new RowDefinition();
                MainGrid.RowDefinitions.Add(row);
            }
        }
        /// <summary>
        /// A second click is passed to MouseDoubleClickHandle. Otherwise the pointer Y is scaled to
        /// the seven equal rows and reduced by one to skip the header. For example, with a
        /// 175-pixel grid and Y = 60, 60/175*7 = 2.4, which truncates to 2 and gives index 1, the
        /// second stock. Clicks on the header row give a negative index and are ignored.
        /// </summary>
        void MouseDownHandle(Object obj, MouseButtonEventArgs e)
        {
            if (e.ClickCount >= 2)
            {
                MouseDoubleClickHandle(obj, e);
                return;
            }
            Point p = e.GetPosition(MainGrid);
            int tonSelectIndex = (int)(p.Y / MainGrid.ActualHeight * 7) - 1;
            if (tonSelectIndex < 0)
            {
                return;
            }
            // Clicking the row that is already selected sends nothing again; only a change of row
            // moves the highlight, logs the event and casts the stock.
            if (SelectIndex != tonSelectIndex)
            {
                if (SelectIndex >= 0 && SelectIndex < Items.Count)
                {
                    Items[SelectIndex].IsSelect = false;
                }
                SelectIndex = tonSelectIndex;
                Items[SelectIndex].IsSelect = true;
                WeldalioBratenor.Current.SendActionInPage((int)PageIndex.Act_SelfStockRecommend_EvaluateUse, BratenorInputDevice.MouseBoard, BratenorUserInput.Unknown, BratenorBurying.Interface, "自选股精选", $"第{SelectIndex + 1}只");
                Security select_security = Items[SelectIndex].Code;
                // Rows without a valid code are highlighted, but nothing is sent to linked
                // widgets.
                if (!Security.IsNullOrBad(select_security))
                {
                    CastSecurity(select_security);
                }
            }
        }

        /// <summary>
        /// Works on SelectIndex, which the first click of the same double click has already set,
        /// rather than on the index computed here; that index only gates the action and labels the
        /// tracking event. It passes the whole row list as the browsing sequence, switches to the
        /// quotation page and then runs the keyboard-elf cast command.
        /// </summary>
        void MouseDoubleClickHandle(Object obj, MouseEventArgs e)
        {
            Point p = e.GetPosition(MainGrid);
            int tonSelectIndex = (int)(p.Y / MainGrid.ActualHeight * 7) - 1;
            if (tonSelectIndex >= 0)
            {
                if (SelectIndex >= 0)
                {
                    if (Security.IsNullOrBad(Items[SelectIndex].Code))
                    {
                        return;
                    }
                    KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();
                    args.new_security = Items[SelectIndex].Code;
                    args.index = SelectIndex;
                    args.order = SortOrder.Ascending;
                    args.sort_id = QuoteFields.zero;
                    args.from_type = where_from_type.UnKnown;
                    args.source = this;
                    args.total_count = Items.Count;
                    args.block = new Core.Block(0, "每日个股精选");
                    // Lists the codes of all six rows in display order, so the quotation page can
                    // step through them starting at args.index.
                    args.securities = Items.Select(item => item.Code).ToList();
                    Weldalio.Sdk.ModuleModel.ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage);
                    ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
                    WeldalioBratenor.Current.SendActionInPage((int)PageIndex.Act_SelfStockRecommend_EvaluateEnter, BratenorInputDevice.MouseBoard, BratenorUserInput.LeftDbClick, BratenorBurying.Interface, "自选股精选", $"第{tonSelectIndex + 1}只");
                }
            }
        }

        /// <summary>
        /// Clears only the hover flag; MouseOverIndex keeps its value, so moving back onto the same
        /// row does not set the hover again until the pointer passes another row.
        /// </summary>
        void MouseLeaveHandle(Object obj, MouseEventArgs e)
        {
            if (MouseOverIndex >= 0 && MouseOverIndex < Items.Count)
            {
                Items[MouseOverIndex].IsMouseHover = false;
            }
        }

        /// <summary>
        /// Uses the same Y-to-row mapping as the click handler and changes the hover flags only
        /// when the pointer moves to a different data row; the header row is ignored.
        /// </summary>
        void MouseMoveHandle(Object obj, MouseEventArgs e)
        {
            Point p = e.GetPosition(MainGrid);
            int temMouseIndex = (int)(p.Y / MainGrid.ActualHeight * 7) - 1;
            if (temMouseIndex >= 0)
            {
                if (MouseOverIndex != temMouseIndex)
                {
                    if (MouseOverIndex >= 0 && MouseOverIndex < Items.Count)
                    {
                        Items[MouseOverIndex].IsMouseHover = false;
                    }
                    MouseOverIndex = temMouseIndex;
                    if (MouseOverIndex >= 0 && MouseOverIndex < Items.Count)
                    {
                        Items[MouseOverIndex].IsMouseHover = true;
                    }
                }
            }
        }
        /// <summary>
        /// Looks up every ISecuritySettable widget under the parent module group. If this widget
        /// has no cast group, the loop ends on its first pass. Readers that are widgets of type
        /// RepeatMarkGroup are skipped. Other groupable readers in this widget's group, except the
        /// widget itself, get the security and update the global current security; a user-action
        /// entry is pushed only when that security actually changes. A SecurityGridWidget whose
        /// group is in CastGroups also gets it, and the warning controller always does.
        /// </summary>
        private void CastSecurity(Weldalio.Core.Security security)
        {
            var readers = LogicTreeHelpers.FindLogicWigetChildren<ISecuritySettable>(ParentModuleGroupObject);
            int index = 0;
            foreach (var reader in readers)
            {
                ++index;
                if (CastGroup == WidgetGroups.NoGroup) break;
                if (reader is IGroupable)
                {
                    if (!(reader is Weldalio.Sdk.ModuleModel.Widget) || (reader as Weldalio.Sdk.ModuleModel.Widget).CastGroupType != WidgetGroupType.RepeatMarkGroup)
                    {
                        IGroupable groupable = reader as IGroupable;
                        if (groupable.CastGroup == this.CastGroup && groupable != this)
                        {
                            reader.Security = security;
                            var old_sec = Helpers._Security;
                            Helpers._Security = security;
                            if (!Security.Equals(old_sec, security))
                            {
                                string operation = string.Format("每日个股精选列表切换代码{0} -> {1}", old_sec, security);
                                WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush(operation);
                            }
                        }
                        if (CastGroups != null && CastGroups.IndexOf(groupable.CastGroup) >= 0)
                        {
                            if (reader is SecurityGridWidget)
                            {
                                reader.Security = security;
                            }
                        }
                    }
                }
            }
            WarnController.Instance.Security = security;
        }
        /// <summary>
        /// Above 1080 pixels, each fixed column grows by a tenth of the extra width, rounded down.
        /// For example, a width of 1280 gives floor(200 * 0.1) = 20, so the column is 100 pixels.
        /// Columns 1 (star) and 6 (60 pixels) are left as they are.
        /// </summary>
        void HandleSizeChanged(Object obj, SizeChangedEventArgs e)
        {
            var width = e.NewSize.Width;
            var defaultGridLength = DefaultGridLength;
            if (width > 1080)
            {
                var addWidth = Math.Floor((width - 1080) * 0.1);
                defaultGridLength = new GridLength(80 + addWidth, GridUnitType.Pixel);
            }
            // The indexes rely on the column order set up in InitGrid.
            MainGrid.ColumnDefinitions[0].Width = defaultGridLength;
            MainGrid.ColumnDefinitions[2].Width = defaultGridLength;
            MainGrid.ColumnDefinitions[3].Width = defaultGridLength;
            MainGrid.ColumnDefinitions[4].Width = defaultGridLength;
            MainGrid.ColumnDefinitions[5].Width = defaultGridLength;
        }

        /// <summary>
        /// Creates the seven rows, then the columns: name (80), reason (star), four change columns
        /// (80 each) and an action column (60). The first column exists before AddHeaders runs; the
        /// others are added right after it. Each RecommendItem gets a 1-based row number, so row 0
        /// stays free for the headers.
        /// </summary>
        void InitGrid()
        {
            AddRows(7);
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Pixel) });
            AddHeaders();
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Pixel) });
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Pixel) });
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Pixel) });
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Pixel) });
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Pixel) });
            int index = 1;
            for (int i = 0; i < 6; i++)
            {
                Items.Add(new RecommendItem(MainGrid, index++));
            }
            int rowCount = MainGrid.RowDefinitions.Count;
            int columnCount = MainGrid.ColumnDefinitions.Count;
            // Adds one Border per cell. Only row 0 has a top edge, the last column has no right
            // edge and every cell has a bottom edge, so neighbouring cells share single lines.
            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < columnCount; j++)
                {
                    var border = new Border().Set(Border.BorderThicknessProperty, new Thickness(0, i == 0 ? 1 : 0, j == columnCount - 1 ? 0 : 1, 1));
                    BorderExtension.SetBorderBrushKey(border, BrushKeys.L1);
                    Grid.SetRow(border, i);
                    Grid.SetColumn(border, j);
                    MainGrid.Children.Add(border);
                }
            }
            NetWorkErrorTip.Text = "推荐算法正在更新中，请您稍后再试~";
            NetWorkErrorTip.FontSize = 22;
            // Added after the borders and spanning all seven rows and columns, so the message is
            // drawn on top of the whole table.
            MainGrid.Children.Add(NetWorkErrorTip);
            Grid.SetColumnSpan(NetWorkErrorTip, 7);
            Grid.SetRowSpan(NetWorkErrorTip, 7);
        }

        /// <summary>
        /// Header order matches the column order in InitGrid; the stock-name header has no column
        /// argument, so it goes into column 0.
        /// </summary>
        void AddHeaders()
        {
            MainGrid.AddChild(CreateHeader("股票名称", HorizontalAlignment.Left, new Thickness(12, 0, 0, 0)));
            MainGrid.AddChild(CreateHeader("推荐原因", HorizontalAlignment.Center, new Thickness(0)), 1);
            MainGrid.AddChild(CreateHeader("今日涨幅", HorizontalAlignment.Right, new Thickness(0, 0, 12, 0)), 2);
            MainGrid.AddChild(CreateHeader("5日涨幅", HorizontalAlignment.Right, new Thickness(0, 0, 12, 0)), 3);
            MainGrid.AddChild(CreateHeader("20日涨幅", HorizontalAlignment.Right, new Thickness(0, 0, 12, 0)), 4);
            MainGrid.AddChild(CreateHeader("年初至今", HorizontalAlignment.Right, new Thickness(0, 0, 12, 0)), 5);
            MainGrid.AddChild(CreateHeader("操作", HorizontalAlignment.Center, new Thickness(0)), 6);
        }

        /// <summary>
        /// Creates a vertically centered header label in the given alignment and margin, colored
        /// with the C2 brush key.
        /// </summary>
        TextBlock CreateHeader(String name, HorizontalAlignment type, Thickness thick)
        {
            TextBlock t = new TextBlock()
            {
                Text = name,
                HorizontalAlignment = type,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = thick,
            };
            TextBlockExtension.SetForegroundKey(t, BrushKeys.C2);
            return t;
        }

        /// <summary>
        /// The title bar is a DockPanel, so the close button docked to the right must be added
        /// first. The title, the tips icon and the optional description follow from the left in the
        /// order they are added.
        /// </summary>
        void InitTitileBar()
        {
            tips_button.ToolTip = FindResource("LimitupGene.Disclaimer");
            var go_link_button = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Padding = new Thickness(12, 0, 0, 0), Text = "每日个股精选 Beta" };
            TextBlockExtension.SetFontSizeKey(go_link_button, FontKeys.Biggest);
            TextBlockExtension.SetForegroundKey(go_link_button, BrushKeys.T4);
            title_bar.Children.Add(close_button);
            title_bar.Children.Add(go_link_button);
            title_bar.Children.Add(tips_button);
            if (Helpers.GetSpecialConfig(Functions.KForecastWidget))
            {
                TextBlock p = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Text = "(根据您的投资偏好，为您精选大牛自选股，每日21点更新)" };
                title_bar.Children.Add(p);
            }
            // This only sets the manager's IsOpen to false and sends a close event; the widget
            // itself is left as it is here.
            close_button.MouseDown += (sender, e) =>
            {
                SelfStockRecommendMng.Instance.IsOpen = false;
                WeldalioBratenor.Current.SendActionInPage((int)PageIndex.Act_SelfStockRecommend_CloseRecommond, BratenorInputDevice.MouseBoard, BratenorUserInput.Unknown, BratenorBurying.Interface, "自选股精选点击", "关闭");
            };
            DockPanel.SetDock(close_button, Dock.Right);
        }

        /// <summary>
        /// Setting a non-null list while visible queues work on the application dispatcher. That
        /// work hides the empty-list tip if the list has items, copies the first six securities
        /// into the rows in order, fetches data and then refreshes each row's reason text. A null
        /// list, or any list set while hidden, is only stored.
        /// </summary>
        public ICollection<Security> securities
        {
            get { return _securities; }
            set
            {
                _securities = value;
                if (IsVisible)
                {
                    if (value != null)
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
                        {
                            if (_securities.Count > 0)
                            {
                                NetWorkErrorTip.Visibility = Visibility.Collapsed;
                            }
                            var index = 0;
                            foreach (var se in _securities)
                            {
                                if (index >= Items.Count) break;
                                Items[index].Code = se;
                                index++;
                            }
                            await RequestData();
                            Items.ForEach(item => item.UpateReason());
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// 初始化推荐股票数据,更新股票列表需要调用此函数
        /// </summary>
        public async Task RequestData()
        {
            // Takes a one-time snapshot first, so the rows have values before any push arrives. It
            // subscribes only if the widget is still visible after the await.
            await RequestQuoteRealtime(_securities, req_fields);
            if (IsVisible)
            {
                DoSubScribe();
            }
        }

        public void DoSubScribe()
        {
            if (IsVisible)
            {
                // Bad or null securities are filtered out before subscribing. Each call first
                // stops the previous jobs, then stores the new ones in push_jobs.
                PushStop();
                var jobs = DataCenterExtension.SubscribeRealtimeV2(NewProtocol.DataCenter, securities.Where(item => !Security.IsNullOrBad(item)), req_fields);
                foreach (DataPushJob j in jobs)
                {
                    j.Pushed += DoSubScribeReply;
                }
                push_jobs.AddRange(jobs);
            }
        }

        /// <summary>
        /// Detaches the handler before stopping the jobs, so a stopped job can no longer reach
        /// DoSubScribeReply. It then clears the list so the next DoSubScribe starts empty.
        /// </summary>
        public void PushStop()
        {
            foreach (DataPushJob j in push_jobs)
            {
                j.Pushed -= DoSubScribeReply;
            }
            Weldalio.Table.PushJobsExtension.Stop(push_jobs);
            push_jobs.Clear();
        }

        /// <summary>
        /// Push callbacks are moved to this widget's dispatcher at Background priority, and any
        /// exception is logged instead of being raised. A push is ignored if none of its securities
        /// is in the current list. Otherwise each record updates its matching row, and a record
        /// that carries the latest price marks the list for recalculation.
        /// </summary>
        public void DoSubScribeReply(DataPushJob push_job, DataResponse rsp_v2)
        {
            Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    var data = (rsp_v2 as DataResponseV2).AsPushChanged();

                    var list_my_ser = securities.ToList();

                    var lstSusp = data.Keys.ToList();
                    if (!lstSusp.Where(se => list_my_ser.Contains(se)).Any())
                    {
                        return;
                    }
                    List<Security> needCalAgainSecrity = new List<Security>();
                    GenericSubscribePushData rspData = new GenericSubscribePushData(rsp_v2 as DataResponseV2, req_fields);

                    foreach (var item in rspData.data)
                    {
                        var replied_security = (Security)item[QuoteFields.full_code];
                        if (securities.Contains(replied_security))
                        {
                            RecommendItem eachItem = Items.FirstOrDefault(da => da.Code.Equals(replied_security));
                            if (eachItem != null)
                            {
                                eachItem.UpdateData(item);
                                if (item.ContainsKey(QuoteFields.latest))
                                {
                                    needCalAgainSecrity.Add(replied_security);
                                }
                            }
                        }
                    }
                    // A new request for the computed fields is sent at most once every two
                    // seconds. For example, with request_time at 0, pushes at 2.5 s and 5 s both
                    // send a request, but a push at 1.5 s does not. request_time starts at
                    // construction, so pushes in the first two seconds never send one.
                    if (needCalAgainSecrity.Count > 0)
                    {
                        //计算周期
                        if ((DateTime.Now - request_time).TotalSeconds > 2)
                        {
                            request_time = DateTime.Now;
                            //上方块 -- 指定需要推送及回调处理函数
                            await RequestQuoteRealtime(list_my_ser, this.Calcfields);
                        }
                    }                   
                }
                catch (Exception e)
                {
                    Logger.Error("FavoriteStockRecommendWidget -> DoSubScribeReply -> " + e.Message);
                }
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Requests the given fields for the given securities through the cached realtime call and
        /// updates only the rows whose code is in the reply. Any failure is caught, and the rows
        /// keep their previous values.
        /// </summary>
        async Task RequestQuoteRealtime(IEnumerable<Security> securities, List<QuoteField> quote_fields)
        {
            try
            {
                var raw_reply = await DataCenterExtension.RequestRealTimeV2WithCache(NewProtocol.DataCenter, securities, quote_fields, "");
                var reply = new RealtimeReplyDataWithCache(raw_reply, securities, quote_fields);
                foreach (var item in Items)
                {
                    if (reply.Data.ContainsKey(item.Code))
                    {
                        item.UpdateData(reply.Data[item.Code]);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public override void MarketChanged(string market)
        {
        }
        /// <summary>
        /// Same guard pattern as bindSelfStockChanged: the manager's SecuritiesChanged event is
        /// attached or detached only when the value really changes. The constructor sets it to
        /// true.
        /// </summary>
        public bool IsBindHandler
        {
            get { return _IsBindHandler; }
            set
            {
                if (_IsBindHandler != value)
                {
                    _IsBindHandler = value;
                    if (_IsBindHandler)
                    {
                        SelfStockRecommendMng.Instance.SecuritiesChanged += HandleSecuritiesChanged;
                    }
                    else
                    {
                        SelfStockRecommendMng.Instance.SecuritiesChanged -= HandleSecuritiesChanged;
                    }
                }
            }
        }
        bool _IsBindHandler;
        /// <summary>
        /// Reloads the whole list from the manager, which fills the rows again through the
        /// securities setter.
        /// </summary>
        public void HandleSecuritiesChanged(Object obj, EventArgs e)
        {
            securities = SelfStockRecommendMng.Instance.GetSecurities();
        }
        /// <summary>
        /// Reloads the list from the manager. If the widget is loaded and the list is empty, it
        /// runs the manager's update again on the dispatcher, but only when DoUpdateTime has been
        /// set (a year after 2000 excludes the default DateTime) and more than DoUpdateInterval
        /// seconds have passed since it.
        /// </summary>
        public override void StartDataFeed()
        {
            securities = SelfStockRecommendMng.Instance.GetSecurities();
            if (IsLoaded)
            {
                if (securities.Count == 0)
                {
                    if (SelfStockRecommendMng.Instance.DoUpdateTime.Year > 2000 & (DateTime.Now - SelfStockRecommendMng.Instance.DoUpdateTime).TotalSeconds > DoUpdateInterval)
                    {
                        Dispatcher.BeginInvoke(new Action(async () =>
                        {
                            await SelfStockRecommendMng.Instance.DoUpadate();
                            if (IsVisible)
                            {
                                securities = SelfStockRecommendMng.Instance.GetSecurities();
                            }
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Minimum number of seconds between manager updates that StartDataFeed runs for an empty
        /// list.
        /// </summary>
        private const int DoUpdateInterval = 10;

        /// <summary>
        /// Stops only the push subscription; the rows keep their last values until data is fed
        /// again.
        /// </summary>
        public override void StopDataFeed()
        {
            PushStop();
        }

        /// <summary>
        /// Hides the base member with new. It returns the component name, the instance id, each
        /// row's GetData dictionary under Data, and the selected row's code under SelectSecurity,
        /// or an empty string when no valid row is selected.
        /// </summary>
        public new async Task<Dictionary<string, object>> GetPluginContext()
        {
            var result = new Dictionary<string, object>() { { "ComponentName", "自选股推荐" }, { "ComponentId", ComponentId } };
            List<Dictionary<string, object>> data_all = new List<Dictionary<string, object>>();
            foreach (var item in Items)
            {
                data_all.Add(item.GetData());
            }
            result["Data"] = data_all;
            result["SelectSecurity"] = (SelectIndex >= 0 && SelectIndex < Items.Count) ? Items[SelectIndex].Code.ToString() : "";
            return result;
        }

        public string ComponentName { get; set; }
        private string _componentId;
        /// <summary>
        /// Created lazily as a new GUID string on first read and then kept for the lifetime of the
        /// instance.
        /// </summary>
        public string ComponentId
{
            get
            {
                if (_componentId == null)
                {
                    _componentId = Guid.NewGuid().ToString();
                }
                return _componentId;
            }
        }
        public bool IsCanVisble
        {
            get { return IsVisible; }
        }

        /// <summary>
        /// Returns an array holding a single empty JSON object, whatever arguments are passed.
        /// </summary>
        public async Task<JArray> GetDataToMcpServiceAsync(string moduleName = "kline", bool includeDataConfig = false, bool includeCurrentData = false)
        {
            JArray result = new JArray();
            result.Add(new JObject());
            return result;
        }
    }
}
