/*
 * Shows a limit-up analysis change list, with five tag buttons above a security grid that choose
 * the pool. The widget fetches pool rows over HTTP as JSON and turns them into per-security field
 * values. A button click stores the chosen block and board type, then pushes them into the inner
 * grid on the UI thread, with a default descending sort on rise percentage. Request builds a query
 * from the selected market, date, sort order and the column definitions of the current board type,
 * and hands each reply to Analyse. Both read the page size and page number that CalcPageAndLimit
 * derives from VisibleBegin and VisibleCount. Hovering over a grid name cell shows either a
 * sticky-note bubble or, after a 100 ms delay, a trend chart popup for that security.
 */
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Block = Weldalio.Core.Block;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Widgets
{
    public class ChangeGridWidget : DateAndMarketControlWidget, ICellMouseOverShow
    {
        /// <summary>
        /// Maps a quote field id to the code string the server expects in the field and orderField
        /// parameters. A field missing here is sent as its own numeric id, and only when the
        /// requested date is not today.
        /// </summary>
        public static readonly Dictionary<uint, string> ToRequestField = new Dictionary<uint, string>
        {
            {QuoteFields.OPENBOARDNUM.FieldID, "9002"},    //surge_limit_num
			{QuoteFields.LOCKEDVALUE.FieldID, "133970"},   //full_amount
			{QuoteFields.LOCKEDVOLUME.FieldID, "133971"},  //full_amount
            {QuoteFields.LOCKLIMITBOARDRADIOLASTYEAR.FieldID, "9003"},//a_year_suc_surge_limit_rate
			{QuoteFields.FIRSTLIMITDOWN.FieldID, "330333"},    //first_file_down_stop_time
			{QuoteFields.LASTLIMITDOWN.FieldID, "330334"},    //last_file_down_stop_time
			{QuoteFields.REASON.FieldID, "9001"},
            {QuoteFields.LIMITDOWNTYPE.FieldID, "330335"} //file_down_stop_type
        };

        /// <summary>
        /// Gives the strategy query value for each board type. Request indexes it with
        /// SelectedStrategy, so each board type the buttons can select has an entry.
        /// </summary>
        public static readonly Dictionary<GridBoardTypes, string> ToRequestStrategy = new Dictionary<GridBoardTypes, string>
        {
            {GridBoardTypes.涨停列表, "limit_up_pool"},
            {GridBoardTypes.涨停冲刺, "sprint_limit_up"},
            {GridBoardTypes.连板池, "connect_broad_pool"},
            {GridBoardTypes.开板池, "open_limit_up_pool"},
            {GridBoardTypes.跌停板, "limit_down_pool"}
        };

        /// <summary>
        /// Maps a quote field id to the JSON property name Analyse reads from each returned row. A
        /// field missing here ends up as an empty string in the parsed data.
        /// </summary>
        public static readonly Dictionary<uint, string> FieldToAnalyseName = new Dictionary<uint, string>
        {
            {QuoteFields.security_name.FieldID, "name" },
			{QuoteFields.rise_percentage.FieldID, "change_rate" },
			{QuoteFields.latest.FieldID, "latest" },
			{QuoteFields.turnover_rate.FieldID, "turnover_rate" },
			{QuoteFields.LTSZ.FieldID, "currency_value" },
			{QuoteFields.market_capitalization.FieldID, "sum_market_value" },
			{QuoteFields.rise_per_five_minutes.FieldID, "rise_rate" },
			{QuoteFields.transaction_amount.FieldID, "turnover" },
			{QuoteFields.LOCKEDVALUE.FieldID, "order_amount" },
			{QuoteFields.LOCKEDVOLUME.FieldID, "order_volume" },
			{QuoteFields.SCZTTIME.FieldID, "first_limit_up_time" },
			{QuoteFields.ZZZTTIME.FieldID, "last_limit_up_time" },
			{QuoteFields.REASON.FieldID, "reason_type" },
			{QuoteFields.RiseLimitType.FieldID, "limit_up_type" },
			{QuoteFields.OPENBOARDNUM.FieldID, "open_num" },
			{QuoteFields.RiseLimitState.FieldID, "high_days" },
			{QuoteFields.LIMITDOWNTYPE.FieldID, "limit_down_type" },
            {QuoteFields.FIRSTLIMITDOWN.FieldID, "first_limit_down_time" },
            {QuoteFields.LASTLIMITDOWN.FieldID, "last_limit_down_time"},
            {QuoteFields.LOCKLIMITBOARDRADIOLASTYEAR.FieldID, "limit_up_suc_rate" }
        };
        //此类中读特殊项requestfield内是品种code在映射表中的码表id，如果查不到映射则用字符串自拼

        public string RequestFields { set { _strRequestFields = value; } }

        /// <summary>
        /// Rows shown in the grid. A changed value recomputes the page size and page number used by
        /// Request.
        /// </summary>
        public int VisibleCount
        {
            get => _visibleCount;
            set
            {
                if (_visibleCount != value)
                {
                    _visibleCount = value;
                    CalcPageAndLimit();
                }
            }
        }

        /// <summary>
        /// Index of the first visible row. A changed value recomputes the page size and page
        /// number, just as VisibleCount does.
        /// </summary>
        public int VisibleBegin
        {
            get => _visibleBegin;
            set
            {
                if (_visibleBegin != value)
                {
                    _visibleBegin = value;
                    CalcPageAndLimit();
                }
            }
        }

        /// <summary>
        /// Write-only. Request reads it to build orderField, using the ToRequestField code if one
        /// is mapped and the numeric field id if not.
        /// </summary>
        public Core.Field SortField
        {
            set
            {
                _sortField = value;
            }
        }

        /// <summary>
        /// Write-only. Request sends orderType "0" for Descending and "1" for any other value.
        /// </summary>
        public SortOrder SortType
        {
            set
            {
                _sortType = value;
            }
        }

        private Core.Field _sortField;

        private SortOrder _sortType;

        /// <summary>
        /// Comma-joined request codes built by ToRequestFilds. When it is empty, Request returns an
        /// empty result without sending anything.
        /// </summary>
        private string _strRequestFields;

        /// <summary>
        /// Page size sent as limit, from CalcPageAndLimit. It is never below VisibleCount.
        /// </summary>
        private int _limit;

        /// <summary>
        /// One-based page number sent as page, from CalcPageAndLimit.
        /// </summary>
        private int _page;

        /// <summary>
        /// Fields parsed from the current column definitions. Analyse writes one value per entry
        /// for every returned security, and ToRequestFilds clears and refills it.
        /// </summary>
        HashSet<Core.Field> ReqeustFields = new HashSet<Core.Field>();

        /// <summary>
        /// Board type chosen by the buttons. It selects the strategy parameter and the column
        /// scheme.
        /// </summary>
        private GridBoardTypes SelectedStrategy;

        private Block SelectedBlock;

        /// <summary>
        /// Base of the change-table query. Request appends the strategy, filter, date, field,
        /// orderField, orderType, limit and page parameters to it.
        /// </summary>
        const string _requestPrefix = "https://dq.quotes.example/telsatix/pc_weldalio_ztjj/focus_limit_up/v1/change-table?";

        private int _visibleCount;

        private int _visibleBegin;

        /// <summary>
        /// Read from the shared context on each access, not cached.
        /// </summary>
        static ICookieManager _cookieManager => WeldalioContextHelper.WeldalioContext.CookieManager;
        /// <summary>
        /// Registered with the cookie manager when the server answers 401, and unregistered in
        /// StopDataFeed.
        /// </summary>
        Action<bool> _afterUpdateCookieAction;
        private WeldalioTag _btnLimitUpList;
        private WeldalioTag _btnLimitUpSprintList;
        private WeldalioTag _btnEvenBoardPool;
        private WeldalioTag _btnBombBoardPool;
        private WeldalioTag _btnLimitDownPool;
        /// <summary>
        /// Title row of the chart popup. It is visible only for a date other than today and shows
        /// the history date and weekday.
        /// </summary>
        private TextBlock _tbHistoryTrendTitle;

        public WeldalioPopUp chartTipPopup { get; set; }
        /// <summary>
        /// Creates the tip chart on first access and then returns the same instance. The popup and
        /// the hover code share that one chart.
        /// </summary>
        public Widget ChartWidget
        {
            get
            {
                if (chartWidget == null)
                    chartWidget = CellMouseOverShowExtensions.TipChart();
                return chartWidget;
            }
        }

        public Widget chartWidget { get; set; } = null;

        /// <summary>
        /// One-shot timer that delays opening the chart popup. It is created on first use and
        /// reused afterwards.
        /// </summary>
        public Timer MouseOverTimer { get; set; }

        /// <summary>
        /// The inner security grid. CreateChangeList creates it, and the code casts it to several
        /// grid interfaces.
        /// </summary>
        public Widget ChangeWidget;

        public bool ShowCurrentTrend { get; set; } = true;

        /// <summary>
        /// 提示框
        /// </summary>
        public BubbleWrapper NoteBubble { get; set; }

        /// <summary>
        /// A click count of 2 or more reports the double-click action, and any other left press
        /// reports the click action. Both use the same four path labels.
        /// </summary>
        public void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount >= 2)
                WeldalioBratenor.Current.SendActionNew(25300, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDoubleClick, new string[] { "自选", "涨停分析", "涨停聚焦", "异动列表跳转" });
            else
                WeldalioBratenor.Current.SendActionNew(25299, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "自选", "涨停分析", "涨停聚焦", "异动列表点击" });
        }

        /// <summary>
        /// A right press reports the ordinary click action first and then the settings action.
        /// </summary>
        public void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            WeldalioBratenor.Current.SendActionNew(25299, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "自选", "涨停分析", "涨停聚焦", "异动列表点击" });
            WeldalioBratenor.Current.SendActionNew(25301, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "自选", "涨停分析", "涨停聚焦", "异动列表设置" });
        }

        /// <summary>
        /// Each pool button passes its block and board type through the same path. The default sort
        /// is reapplied each time.
        /// </summary>
        public void OnBtnLimitUpListClick(object sender, RoutedEventArgs e)
        {
            ChangeSecurityGridWidgetBlockAndType(Blocks.limitup_limit_up, GridBoardTypes.涨停列表);
        }

        public void OnBtnLimitUpSprintListClick(object sender, RoutedEventArgs e)
        {
            ChangeSecurityGridWidgetBlockAndType(Blocks.limitup_sprint, GridBoardTypes.涨停冲刺);
        }

        public void OnBtnEvenBoardPoolClick(object sender, RoutedEventArgs e)
        {
            ChangeSecurityGridWidgetBlockAndType(Blocks.limitup_even_board, GridBoardTypes.连板池);
        }

        public void OnBtnBombBoardPoolClick(object sender, RoutedEventArgs e)
        {
            ChangeSecurityGridWidgetBlockAndType(Blocks.limitup_bomb_board, GridBoardTypes.开板池);
        }

        public void OnBtnLimitDownPoolClick(object sender, RoutedEventArgs e)
        {
            ChangeSecurityGridWidgetBlockAndType(Blocks.limitup_limit_down, GridBoardTypes.跌停板);
        }

        /// <summary>
        /// Stores the choice first, so that later Request and SetFields calls use the new board
        /// type. The grid changes run through Dispatcher.Invoke because callers may not be on the
        /// UI thread.
        /// </summary>
        public void ChangeSecurityGridWidgetBlockAndType(Block changeBlock, GridBoardTypes type, bool needDefaultSort = true)
        {
            SelectedStrategy = type;
            SelectedBlock = changeBlock;

            Dispatcher.Invoke(() =>
            {
                // Resets the header arrow and the grid's sort field to rise percentage,
                // descending. Pass false to keep the user's current sort.
                if (needDefaultSort)
                {
                    (ChangeWidget as SecurityGridWidget).update_header(QuoteFields.rise_percentage, SortOrder.Descending);
                    (ChangeWidget as SecurityGridWidget).sort_field = QuoteFields.rise_percentage;
                }

                (ChangeWidget as IBlockSettable).Block = changeBlock;
                (ChangeWidget as IBoardTypeSettable).SetBoardType(GridIdentity.CreateGridIdentity(type));
            });
        }

        /// <summary>
        /// Rebuilds the request code string from the column definitions of the selected board type.
        /// Request calls it for each page, so the fields follow whatever pool is current.
        /// </summary>
        public void SetFields()
        {
            List<IDDtos> IDDtoss = list_head_scheme_manager.instance.GetItemsDefs(GridIdentity.CreateGridIdentity(SelectedStrategy));
            RequestFields = ToRequestFilds(IDDtoss);
        }

        /// <summary>
        /// Picks the smallest page size, starting at VisibleCount, for which row VisibleBegin and
        /// row VisibleBegin+VisibleCount fall on the same page, so one request covers every visible
        /// row. For example, begin 25 and count 20 try sizes 20, 21 and 22 (25/size=1 but
        /// 45/size=2) and stop at 23, giving page 25/23+1=2, which spans rows 23 to 45.
        /// </summary>
        private void CalcPageAndLimit()
        {
            _limit = _visibleCount;
            // The search always ends by size i+1 at the latest, since there both quotients are 0.
            // With begin 0 and count 20 it gives size 21 on page 1.
            for (int i = _visibleBegin + _visibleCount, result = _limit; result <= i + 1; ++result)
            {//分页大小遍历countomize结果在[limit, count + 1]
                if (_visibleBegin / result == i / result)
                {
                    _limit = result;
                    break;
                }
            }
            _page = _visibleBegin / _limit + 1;
        }

        /// <summary>
        /// Turns column definitions into request codes. A mapped id uses its ToRequestField code,
        /// an unmapped id uses its numeric text, and id 0 is skipped. For example, OPENBOARDNUM and
        /// REASON on a past date give "9002,9001".
        /// </summary>
        private string ToRequestFilds(List<IDDtos> IDDtoss)
        {
            ReqeustFields.Clear();
            StringBuilder filds = new StringBuilder("");
            foreach (IDDtos iDdto in IDDtoss)
            {
                string str = string.Empty;

                uint realid = (uint)iDdto.RealID;
                //页面并不是所有品种都需要，如仅全代码
                if (realid != 0)
                {
                    //先查映射表
                    if (ToRequestField.ContainsKey(realid))
                    {
                        str = ToRequestField[realid];
                    }
                    else
                    {
                        // For today, an unmapped id is skipped completely. It is not requested,
                        // and it is not added to ReqeustFields, so Analyse will not write a value
                        // for it.
                        if (requestDateIsToday)
                        {
                            //备选品种中拥有值为name，full_code，time有效性要根据时间判断，因此在当前涨停分析界面中不存储此类品种
                            continue;
                        }
                        else
                        {
                            str = realid.ToString();
                        }
                    }
                    //req_field集合里存QuoteField，数据获取时不识别码表id，现在解析然后返回给数据获取的地方使用
                    ReqeustFields.Add(list_head_scheme_manager.ParseField(iDdto));

                    //确保填入的id全部有效
                    if (!string.IsNullOrEmpty(str))
                    {
                        filds.Append(str + ",");
                    }
                }
            }

            if (filds.Length > 0)
            {
                // Drops the trailing comma left by the last Append.
                filds.Remove(filds.Length - 1, 1);
            }

            return filds.ToString();
        }

        /// <summary>The limit-up grid of its module (ChangeGridModule): the pool buttons over the change list.</summary>
        public ChangeGridWidget(ViewableModule parent_module) : base(parent_module)
        {
            CreateDefaultLayout();
        }

        /// <summary>
        /// Wraps each pool tag in a label with an 8 px right margin, puts the inner grid under a
        /// top border line, and docks all five labels to the right of the ModuleBlock header.
        /// </summary>
        public void CreateDefaultLayout()
        {
            Label lbl_limitup_list = new Label()
            {
                Content = _btnLimitUpList,
                Margin = new Thickness(0, 0, 8, 0)
            };

            Label lbl_limitup_sprint_list = new Label()
            {
                Content = _btnLimitUpSprintList,
                Margin = new Thickness(0, 0, 8, 0)
            };

            Label lbl_even_board_pool = new Label()
            {
                Content = _btnEvenBoardPool,
                Margin = new Thickness(0, 0, 8, 0)
            };

            Label lbl_bomb_board_pool = new Label()
            {
                Content = _btnBombBoardPool,
                Margin = new Thickness(0, 0, 8, 0)
            };

            Label lbl_limitdown_pool = new Label()
            {
                Content = _btnLimitDownPool,
                Margin = new Thickness(0, 0, 8, 0)
            };

            Border border = new Border
            {
                BorderThickness = new Thickness(0, 1, 0, 0)
            };

            // Hooks the grid's mouse events so clicks on the list are reported through OnMouseDown
            // and OnMouseRightButtonDown.
            ChangeWidget = CreateChangeList();
            (ChangeWidget as SecurityGridWidget).PreviewMouseLeftButtonDown += OnMouseDown;
            (ChangeWidget as SecurityGridWidget).MouseRightButtonDown += OnMouseRightButtonDown;

            border.Child = ChangeWidget;

            ModuleBlock wrap = new ModuleBlock("", border, lbl_limitdown_pool, lbl_bomb_board_pool, lbl_even_board_pool, lbl_limitup_sprint_list, lbl_limitup_list);

            DockPanel.SetDock(lbl_limitup_list, Dock.Right);
            DockPanel.SetDock(lbl_limitup_sprint_list, Dock.Right);
            DockPanel.SetDock(lbl_even_board_pool, Dock.Right);
            DockPanel.SetDock(lbl_bomb_board_pool, Dock.Right);
            DockPanel.SetDock(lbl_limitdown_pool, Dock.Right);

            _tbHistoryTrendTitle.SetBackgroundKey(BrushKeys.F1);
            _tbHistoryTrendTitle.SetForegroundKey(BrushKeys.C2);

            wrap.Set_Ui_Text("LimitUpAnalyse.ChangList");

            wrap.dock_header.SetBackgroundKey(BrushKeys.F3);

            Border outerBorder = new Border
            {
                BorderThickness = new Thickness(1),
            };
            outerBorder.SetBorderBrushKey(BrushKeys.L1);
            outerBorder.Child = wrap;
            Child = outerBorder;
        }
        /// <summary>
        /// Creates the inner grid from the module host with the limit-up list as its starting board
        /// type and block, sorted by rise percentage descending, with five frozen columns. The
        /// widget is registered as the grid's mouse-over provider, which is how Show and Hide
        /// receive cell hover events.
        /// </summary>
        public Widget CreateChangeList()
        {
            ChangeWidget = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            ChangeWidget.CastGroup = WidgetGroups.InLayout;
            (ChangeWidget as IBoardTypeSettable).SetBoardType(GridIdentity.CreateGridIdentity(GridBoardTypes.涨停列表));
            (ChangeWidget as IBlockSettable).Block = Blocks.limitup_limit_up;
            (ChangeWidget as IBoardTypeSettable).SetDefaultFields(QuoteFields.rise_percentage, SortOrder.Descending);
            (ChangeWidget as IFrozenColumnCountSettable).SetFrozenColumnCount(5);
            //打开超级笔刷
            (ChangeWidget as IFunctionSettable).weldalio_func = weldalio_function.super_pen;
            //打开KEY精灵功能
            (ChangeWidget as IFunctionSettable).weldalio_func = weldalio_function.key_elf;
            //打开弹性算子 
            (ChangeWidget as IFunctionSettable).weldalio_func = weldalio_function.flexible_operator;
            (ChangeWidget as IGridConf).SetGrid(FontKeys.Smaller);
            (ChangeWidget as ICellShowProvider).MouseOverShowProvider = this;
            // Marks the first pool as selected, to match the board type set on the grid above.
            _btnLimitUpList.IsChecked = true;
            SelectedStrategy = GridBoardTypes.涨停列表;
            return ChangeWidget;
        }

        /// <summary>
        /// Reapplies the stored block and board type with the default sort.
        /// </summary>
        public async override Task RefreshGrid(bool needSetDefaultSelectItem = false, bool needReRequest = true)
        {
            ChangeSecurityGridWidgetBlockAndType(SelectedBlock, SelectedStrategy);
        }

        /// <summary>
        /// Returns the parsed securities in row order, their field values wrapped in
        /// RealtimeReplyData, and the server's total. Nothing is requested, and empty results come
        /// back, when the market is empty, no board type is selected, or the date is outside the
        /// allowed range.
        /// </summary>
        public async Task<(List<Security> Securities, RealtimeReplyData IndexResult, int Total)> Request(bool needRequestTotal = false)
        {
            List<Security> resultSecurities = new List<Security>();
            Dictionary<Security, Dictionary<Core.Field, object>> resultFieldData = new Dictionary<Security, Dictionary<Core.Field, object>>();
            int resultNum = 0;
            int tempLimit = _limit;
            int requestCount = 1;

            //需要请求全量数据时
            if (needRequestTotal)
            {

                // A full load asks for 100 rows a page and as many pages as the grid's total_count
                // needs. For example, 250 rows make 3 requests, pages 1 to 3, and a total of 0
                // makes none.
                tempLimit = 100;
                double result = (ChangeWidget as SecurityGridWidget).total_count;
                requestCount = (int)Math.Ceiling(result / 100);
            }
            // resultSecurities and resultFieldData build up across pages, while resultNum keeps
            // the total from the last page that was parsed.
            for (int i = 1; i <= requestCount; ++i)
            {
                string URL = string.Empty;
                if (!string.IsNullOrEmpty(SelectedMarket) && SelectedStrategy != default(GridBoardTypes))
                {
                    //仅请求两年内且不晚于服务器时间的日期
                    if ((SelectedDate <= DataCenter.Current.ServerTimeV2 && SelectedDate > DataCenter.Current.ServerTimeV2.AddYears(-2)))
                    {
                        string cookies = _cookieManager.OfficialSiteCookies;
                        SetFields();
                        // Computed for each page, so a sort change between pages would take effect
                        // on the next page.
                        var orderfield = _sortType == SortOrder.Descending ? "0" : "1";
                        var requestfield = ToRequestField.ContainsKey(_sortField.FieldID) ? ToRequestField[_sortField.FieldID] : _sortField.FieldID.ToString();
                        //因pool接口一次只提供100条数据，所以要自行分页
                        //请求全量时逐页请求
                        int requestPage = needRequestTotal ? i : _page;
                        //排序字段或请求字段为空时返回空数据
                        if (orderfield == null || requestfield == null || string.IsNullOrEmpty(_strRequestFields)/*Field为空则强转Int64宕机*/)
                        {
                            // Returns what earlier pages gathered, without requesting the rest.
                            return (resultSecurities, new RealtimeReplyData(resultFieldData), resultNum);
                        }
                        // The date is formatted as yyyyMMdd. During a full load the page number is
                        // the loop index rather than _page.
                        URL = _requestPrefix +
                                                $"strategy={ToRequestStrategy[SelectedStrategy]}&filter={SelectedMarket}&date={SelectedDate.ToString("yyyyMMdd")}" +
                                                $"&field={_strRequestFields}&orderField={requestfield}&orderType={orderfield}&limit={tempLimit}&page={requestPage}";
                        var data = await WeldalioContextHelper.DataAccessor.DataProviders.HttpProvider.HttpGetStringAsync(URL, cookies,
                            new Dictionary<string, string>() { { "Referer", "PC_Weldalio_FocusLimitUp_ChangeGridWidget" } }) as string;
                        // An empty reply ends the whole request and returns what has been gathered
                        // so far.
                        if (string.IsNullOrEmpty(data)) return (resultSecurities, new RealtimeReplyData(resultFieldData), resultNum);

                        try
                        {
                            //在json解析有误时异常处理为返回空数据
                            using (JsonDocument jsonDocument = JsonDocument.Parse(data))
                            {
                                JsonElement root = jsonDocument.RootElement;

                                if (root.TryGetProperty("status_code", out JsonElement statusCodeElem))
                                {
                                    string statusCode = statusCodeElem.ToString();

                                    // 状态码为0，数据请求成功
                                    if (statusCode == "0")
                                    {
                                        JsonElement dataElem = root.GetProperty("data");

                                        // Only status "0" yields rows. Its data object holds both
                                        // the row array and the page total that Analyse reads.
                                        resultNum = Analyse(dataElem, needRequestTotal, resultSecurities, resultFieldData);
                                    }
                                    else if (statusCode == ((int)HttpStatusCode.Unauthorized).ToString())
                                    {
                                        // 鉴权失败，cookie更新后重新请求
                                        _cookieManager.RegisterCookieUpdateExecution(_afterUpdateCookieAction);

                                    }
                                    else
                                    {
                                        // Any other status is only logged with the URL, and that
                                        // page contributes nothing.
                                        Logger.Info("LimitUpAnalyse-ChangeGridWidget-异动列表请求回包状态码异常-" + statusCodeElem.ToString() + " requestUrl:" + URL, true);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Parse or read failures are reported and logged, and the loop moves
                            // on to the next page.
                            StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                            {
                                WidgetName = "ChangeGridWidget",
                                Business = nameof(RefreshGrid),
                                Message = "异动列表请求异常"
                            }, ex);
                            Logger.Info($"LimitUpAnalyse-ChangeGridWidget-{nameof(RefreshGrid)}-{ex}", true);
                        }
                    }
                }
            }
            return (resultSecurities, new RealtimeReplyData(resultFieldData), resultNum);
        }

        /// <summary>
        /// A successful cookie update leads to a fresh RefreshGrid. A failed update does nothing.
        /// </summary>
        private async void OnCookieUpdated(bool getCookieSuccess)
        {
            if (getCookieSuccess)
            {
                await RefreshGrid(false, true);
            }
        }

        //返回总数供数据计算情绪指标使用
        public int Analyse(JsonElement Data, bool needTotalSecurities, List<Security> sortSecurities, Dictionary<Security, Dictionary<Core.Field, object>> spdata)
        {
            int total = 0;
            JsonElement tempData = Data.GetProperty("data");
            List<JsonElement> Securities = JsonSerializer.Deserialize<List<JsonElement>>(tempData.ToString());
            if (Data.TryGetProperty("page", out JsonElement pageInfo))
            {
                tempData = pageInfo.GetProperty("total");
                Int32.TryParse(tempData.ToString(), out total);
            }
            for (int j = 0; j < Securities.Count; j++)
            {
                if (needTotalSecurities || j >= VisibleBegin - (_page - 1) * _limit)
                {
                    Dictionary<Core.Field, object> docResult = new Dictionary<Core.Field, object>();
                    docResult[QuoteFields.security_name] = Securities[j].GetProperty("name").ToString();
                    string code = Securities[j].GetProperty("code").ToString();
                    // The market comes from market_id and the code from code. The name is always
                    // stored as security_name before the requested fields are processed.
                    Security tempSecurity = new Security(Market.Parse(Securities[j].GetProperty("market_id").ToString()), code);
                    sortSecurities.TryAddWithoutDuplicates(tempSecurity);

                    foreach (Core.Field field in ReqeustFields)
                    {
                        if (field is null)
                            continue;

                        // The full code is not looked up in the JSON, since the row code already
                        // gives it.
                        if (field.FieldID == QuoteFields.full_code.FieldID)
                        {
                            docResult[field] = code ?? "";
                            continue;
                        }

                        // A field with no mapped property name, a property missing from the row,
                        // or a JSON null value all become an empty string.
                        if (FieldToAnalyseName.TryGetValue(field.FieldID, out string analyseName) &&
                            Securities[j].TryGetProperty(analyseName, out JsonElement element) &&
                            element.ValueKind != JsonValueKind.Null)
                        {
                            docResult[field] = element.ToString();
                        }
                        else
                        {
                            docResult[field] = "";
                        }
                    }

                    // Keyed by security, so a later row for the same security replaces the earlier
                    // values.
                    spdata[tempSecurity] = docResult;
                }
            }
            spdata = null;
            return total;
        }

        /// <summary>
        /// Takes the date from the trade-day picker and the market string for the limit-up view,
        /// then reapplies the current pool so the grid reloads with them.
        /// </summary>
        public override void StartDataFeed()
        {
            SelectedDate = TradeDayCalendar.DatePickerSelectDate.Value;

            SelectedMarket = MarketSelection.GetLimtUpFocusStrMarket();

            ChangeSecurityGridWidgetBlockAndType(SelectedBlock, SelectedStrategy);
        }

        /// <summary>
        /// Removes any cookie-update registration that Request made after a 401 reply.
        /// </summary>
        public override void StopDataFeed()
        {
            _cookieManager.UnRegisterCookieUpdateExecution(_afterUpdateCookieAction);
        }


        #region 鼠标悬浮提示
        /// <summary>
        /// 每个cell自行实现的弹出样式
        /// </summary>
        /// <param name="TargetUIElement"></param>
        /// <param name="e"></param>
        public void Show(FrameworkElement TargetUIElement, MouseEventArgs e)
        {
            Point pos = e.GetPosition(TargetUIElement);
            if (TargetUIElement is WeldalioGridNameCell target)
            {
                if (target._series is SecurityNameSeries ns)
                {
                    //消息提示框的状态图标位置修改
                    var rcMarker = ns.MarkerRect;
                    // The hit area is the marker enlarged by 1 px on every side, so a pointer just
                    // outside the icon still counts.
                    var rcNewMarker = new Rect(rcMarker.X - 1, rcMarker.Y - 1, rcMarker.Width + 2, rcMarker.Height + 2);//点击区域稍微大一部分
                    NoteBubble = new BubbleWrapper(TargetUIElement, null, PositionType.TopCenter, PositionType.TopLeft, false)
                    {
                        CloseType = BubbleCloseType.OnlyCloseByClose
                    };
                    // Centres the bubble over the marker, shifted 21 px. For example, marker X 100
                    // and width 10 give an offset of 84.
                    NoteBubble.XOffset = rcMarker.X - 21 + rcMarker.Width / 2;
                    NoteBubble.YOffset -= rcMarker.Y;

                    //鼠标悬浮在便签区域且状态图标宽度大于0
                    if (ns.MarkerRect.Width > 0 && rcNewMarker.Contains(pos))
                    {
                        // No bubble is shown when the cell has no sticky note or its latest note
                        // has no timestamp.
                        if (target.StickyNote?.StickyNotes.LastOrDefault()?.TimeStamp is null)
                            return;

                        TipControlExtension.ShowNote(NoteBubble, target.StickyNote, target.CellNameDataText.value);

                        // A note bubble and the chart popup never stay open together.
                        if (chartTipPopup != null)
                            SetChartPopupOpen(false);
                        return;
                    }
                    else
                    {
                        NoteBubble.Close();
                    }

                    // Built on first hover and reused, so the chart widget is placed in only one
                    // popup.
                    if (chartTipPopup == null)
                        chartTipPopup = MakeChartTipPopup(ChartWidget);
                    Security security = target.CellNameDataText.security;
                    var l = new HistoryTrendEventArgs()
                    {
                        IsHistoryTrend = false,
                        HistoryDate = SelectedDate
                    };

                    // Today's date shows a live trend without a title. A past date shows a history
                    // trend without the auction part, titled with the date and weekday.
                    if (requestDateIsToday)
                        _tbHistoryTrendTitle.Visibility = Visibility.Collapsed;
                    else
                    {
                        // The escaped slashes keep a literal "/" whatever date separator the
                        // current culture uses.
                        _tbHistoryTrendTitle.Text = ("历史分时-" + SelectedDate.ToString(@"yyyy\/MM\/dd") + " " + CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(SelectedDate.DayOfWeek)).GetCurrentLanguageText();
                        _tbHistoryTrendTitle.Visibility = Visibility.Visible;
                        l.IsHistoryTrend = true;
                        l.NotShowAuction = true;
                    }

                    (((IChartGroupGetable)((Decorator)ChartWidget).Child).CurrentChartGroup as IHistoryTrendOverlap).OnHistoryStatusChanged(l);

                    ((ISecuritySettable)ChartWidget).Security = security;

                    ((Widget)((IChartGroupGetable)((Decorator)ChartWidget).Child).CurrentChartGroup).RestartDataFeed();

                    // The chart is still pointed at the hovered security, but the popup stays
                    // closed when the trend window setting is off.
                    if (SystemConfig.Instance.BaseSet.IsShowTrendWindow is false)
                    {
                        SetChartPopupOpen(false);
                        return;
                    }
                    chartTipPopup.PlacementTarget = TargetUIElement;
                    // Places the popup against the cell, offset by the cell height less 4 px.
                    chartTipPopup.VerticalOffset = target.ActualHeight - 4;
                    SetChartPopupOpen(true);
                }
            }
        }
        #region 生成悬浮表格
        /// <summary>
        /// Builds a 400 by 220 popup that holds the history title above the chart. It stays open
        /// until it is closed in code and starts closed with the title hidden.
        /// </summary>
        private WeldalioPopUp MakeChartTipPopup(Widget hoverWidget)
        {
            WeldalioPopUp popup = new WeldalioPopUp
            {
                StaysOpen = true,
                IsOpen = false,
                Height = 220,
                Width = 400,
                AllowsTransparency = true,
            };

            DockPanel internalDock = new DockPanel();
            internalDock.AddChild(_tbHistoryTrendTitle, Dock.Top);
            internalDock.AddChild(hoverWidget, Dock.Top);

            popup.StaysOpen = true;
            popup.Focusable = true;
            popup.Placement = PlacementMode.Left;
            _tbHistoryTrendTitle.Visibility = Visibility.Collapsed;

            Border border = new Border();
            border.SetBorderBrushKey(BrushKeys.L4);
            border.BorderThickness = new Thickness(1);
            border.Child = internalDock;
            popup.Child = border;

            return popup;
        }
        /// <summary>
        /// Opening is delayed through the 100 ms one-shot timer. Closing stops the timer first, so
        /// an open that is still pending does not fire after the pointer has moved away.
        /// </summary>
        public void SetChartPopupOpen(bool isOpen)
        {
            if (isOpen)
            {
                if (MouseOverTimer == null)
                {
                    MouseOverTimer = new Timer(100)
                    {
                        AutoReset = false
                    };
                    MouseOverTimer.Elapsed += ChartPopupOpenEventHandler;
                }
                MouseOverTimer.Start();
            }
            else
            {
                MouseOverTimer?.Stop();
                if (chartTipPopup != null)
                    chartTipPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// The timer fires on a thread-pool thread, so IsOpen is set through the application
        /// dispatcher.
        /// </summary>
        public void ChartPopupOpenEventHandler(object sender, ElapsedEventArgs e)
        {
            MouseOverTimer.Stop();
            if (chartTipPopup != null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    chartTipPopup.IsOpen = true;
                });
            }
        }

        /// <summary>
        /// 关闭便签提示框和分时弹窗
        /// </summary>
        /// <param name="TargetUIElement"></param>
        /// <param name="e"></param>
        public void Hide(UIElement TargetUIElement, MouseEventArgs e)
        {
            if (NoteBubble != null)
                NoteBubble.Close();
            if (chartTipPopup != null)
            {
                SetChartPopupOpen(false);
                _tbHistoryTrendTitle.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        #endregion
    }
}
