/*
 * Draws a strip of clickable date markers along the bottom of a candlestick chart and fills the
 * two pop-up grids that some markers open. A CandlestickUpdatedSent event places the control in
 * the chart's component canvas and starts start_all_request. That method fetches several data sets
 * in parallel, merges their dates into BtnDic, fills the two DataTables, and then calls DoEffect
 * on the dispatcher. DoEffect turns each date into an x position through
 * PolylinePointToDrawingPoint and builds its labels through the director. Qresult, Lresult and
 * BtnDic are kept between fetches, so resize and left-refresh events can redraw without fetching
 * again.
 */
using Weldalio.Context.Interface;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.Theming;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using static Weldalio.Sdk.NewProtocol;
using static Weldalio.Widgets.UIExtension;
using web_windows_show = Weldalio.Common.web_windows_show;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// A chart component that is attached to its host through IChartFunction; the host delivers
    /// events through OnNotifyCustomizedEvent.
    /// </summary>
    public class CandleBottomLine : UserControl, IChartFunction
    {
        /// <summary>
        /// The control's own height. It is also subtracted from the plot-area bottom when the strip
        /// is placed, so the strip ends at that bottom edge.
        /// </summary>
        private const double canvas_height = 23d;
        private const double btn_width = 16d;
        private const double btn_height = 16d;
        /// <summary>
        /// The target row height for the grids. The SizeChanged handler in InitDataGrid stretches
        /// rows so a whole number of them fills the grid.
        /// </summary>
        private const double row_height = 25d;
        /// <summary>
        /// Top offset of each date's dock on the canvas, and the top margin of a label when its
        /// date has only one label.
        /// </summary>
        private const double margin_y = 3d;
        private const string bang_URL = "http://data.quotes.example/client/index/code/";
        private const string zhang_URL = "http://qd.quotes.example/client/lhb/index.php?";
        /// <summary>
        /// Column names used by InitDataTable and by the fill methods. The AutoGeneratingColumn
        /// handler matches on these names to choose each column's width and alignment.
        /// </summary>
        private const string _TITLE = "标题";
        private const string _TIME = "时间";
        private const string _QXZL = "权息资料";
        private const string _DATE = "日期";
        private const string _COUNT = "数量(万股)";
        private const string _RATIO = "占股本比";
        private const string _TYPE = "类型";
        /// <summary>
        /// Each instance holds its own grid and table. Each refresh overwrites both with the data
        /// of this chart's security.
        /// </summary>
        readonly DataGrid qxzl_datagrid = new ();
        readonly DataTable qxzl_datatable = new ();
        /// <summary>
        /// Counts calls to start_all_request. A fetch whose captured number no longer matches this
        /// value is dropped, so only the latest call updates the tables and the canvas.
        /// </summary>
        private int request_version;

        /// <summary>
        /// The control's content. It holds one DockPanel per visible date, and DoEffect clears and
        /// rebuilds it.
        /// </summary>
        private readonly Canvas main_canva = new ();

        private readonly DataGrid cai_datagrid = new ();
        private readonly DataTable cai_datatable = new ();

        /// <summary>
        /// The security is BadSecurity until a SecurityChanged event sets it. Every request and
        /// click URL reads the code from this field.
        /// </summary>
        private Security _security = Security.BadSecurity;
        /// <summary>
        /// The latest results, kept for redraws. DoEffect reads a description per Q date from
        /// Qresult, and reads the earlier date and share change per L date from Lresult.
        /// </summary>
        private Dictionary<DateTime, string>? Qresult;
        private Dictionary<DateTime, Tuple<DateTime, long>>? Lresult;
        /// <summary>
        /// Maps each date to the button types to show on it, in the order AddContent added them.
        /// The first entry is the label shown when the dock is collapsed.
        /// </summary>
        private Dictionary<DateTime, List<BtnType>> BtnDic = new();
        private readonly CandleBottomDirector director = new ();
        /// <summary>
        /// Lock object used while start_all_request rebuilds BtnDic.
        /// </summary>
        private object obj = new ();
        public event ChartNotifyHostEventHandler? NotifyHostEvent;
        public List<EventType>? NeededEvents { get; set; } = new () { EventType.CandlestickUpdatedSent, EventType.Portreform, 
            EventType.CandleLeftRefresh, EventType.SecurityChanged, EventType.SystemThemeChanged };
        public ComponentType componentType { get; } = ComponentType.CBL;
        public IOuterDataProvider DataProvider { get; set; }

        public CandleBottomLine()
        {
            VerticalAlignment = VerticalAlignment.Top;
            Height = canvas_height;
            InitDataTable(qxzl_datatable,"qxzl");
            InitDataGrid(qxzl_datagrid,qxzl_datatable,"qxzl");
            InitDataTable(cai_datatable, "cai");
            InitDataGrid(cai_datagrid, cai_datatable,"cai");
            // A z-index of 10 within the host canvas.
            Panel.SetZIndex(this, 10);
            Content = main_canva;
        }

        public ITrendOuterDataProvider? trendDataCollection { get; set; }
        public ICandleOuterDataProvider? candleDataCollection { get; set; }
        public ITickOuterDataProvider? tickDataCollection { get; set; }
        public IGetContainer? Containers { get; set; }
        public bool IsNeedReverseNotify { get; set; }

        /// <summary>
        /// The parameters have the same names as the fields and hide them; every caller passes the
        /// fields. Dates whose position comes back as -1 get no dock.
        /// </summary>
        private void DoEffect(Dictionary<DateTime, string>?  Qresult, Dictionary<DateTime, Tuple<DateTime, long>>? Lresult)
        {
            main_canva.Children.Clear();
            foreach (var item in BtnDic)
            {
                var htm_i = PolylinePointToDrawingPoint(item.Key); // 计算屏幕位置

                if (htm_i >= 0)
                {
                    var EachDateDock = new DockPanel() { LastChildFill = false };
                    Canvas.SetTop(EachDateDock, margin_y);
                    Panel.SetZIndex(EachDateDock, 1000);
                    // Centres the dock on the candle. For example, an x of 37 with a button width
                    // of 16 gives a left of 29.
                    Canvas.SetLeft(EachDateDock, htm_i - btn_width / 2);
                    main_canva.Children.Add(EachDateDock);

                    // One builder per button type on this date, in BtnDic order. The click
                    // handlers capture this iteration's item, so each handler uses its own date.
                    var BuilderList = new List<CandleBottomBuilder>();
                    for (int i = 0; i < item.Value.Count; i++)
                    {
                        CandleBottomBuilder builder = null;
                        switch(item.Value[i])
                        {
                            case BtnType.Q:
                            {
                                // The second argument reads this date's description from Qresult
                                // when the label is built, not when it is clicked.
                                builder = new QLabelBuilder((_, e) =>
                                {
                                    // The Parent check stops a second window opening while the
                                    // grid is already hosted.
                                    if (qxzl_datagrid.Parent is null)
                                        new web_windows_show().show_Q_window(this, qxzl_datagrid, 390, 340);
                                    e.Handled = true;
                                }, Qresult[item.Key]);
                                break;
                            }

                            case BtnType.bang:
                            {
                                // The bang URL combines the security code with this date in
                                // yyyyMMdd form. The zhang URL below uses the code only.
                                builder = new BangLabelBuilder((_, e) =>
                                {
                                    var url = bang_URL + _security.Code.ToString() + "/date/" + item.Key.ToString("yyyyMMdd") + "/nohead";
                                    web_windows_show.candel_bang_zhang_instance.show_bang_zhang_window(this, url, 943, 584 + 16);
                                    e.Handled = true;
                                });
                                break;
                            }

                            case BtnType.zhang:
                            {
                                builder = new ZhangLabelBuilder((_, e) =>
                                {
                                    var url = zhang_URL + $@"code={this._security.Code.ToString()}&op=2";
                                    web_windows_show.candel_bang_zhang_instance.show_bang_zhang_window(this, url, 565, 494 + 16);
                                    e.Handled = true;
                                });
                                break;
                            }

                            case BtnType.cai:
                            {
                                builder = new CaiLabelBuilder((_, e) =>
                                {
                                    if (cai_datagrid.Parent is null)
                                        new web_windows_show().show_cai_window(this, cai_datagrid, 355, 255);
                                    e.Handled = true;
                                });
                                break;
                            }

                            // The L label has no click handler. Its text comes from GetQToolTip,
                            // which uses this date's share change and the earlier date it is
                            // measured against.
                            case BtnType.L:
                            {
                                builder = new LLabelBuilder(GetQToolTip(Lresult[item.Key].Item2, Lresult[item.Key].Item1));
                                break;
                            }
                        }

                        // The director applies the builder's settings. GetLabel later returns the
                        // label built from it.
                        director.SetClickAction(builder);
                        BuilderList.Add(builder);
                    }

                    // With several types on one date, only the first label shows until the pointer
                    // enters the dock. The other labels are collapsed and take no space in the
                    // DockPanel.
                    if (item.Value.Count > 1)
                    {
                        // 设置控件状态
                        for (int i = 0; i < BuilderList.Count; i++)
                        {
                            director.SetMutiState(BuilderList[i], i == 0 ? Visibility.Visible : Visibility.Collapsed);
                            EachDateDock.AddChild(director.GetLabel(BuilderList[i]), Dock.Left);
                        }

                        // A red square docked after the visible label. The negative left margin
                        // pulls it back under that label, and its z-index of -10 keeps it behind
                        // the label.
                        var border = new Border
                        {
                            Width = btn_width,
                            Height = btn_height,
                            Opacity = 1,
                            ClipToBounds = true,
                            Visibility = Visibility.Visible,
                        };

                        border.SetBackgroundKey(BrushKeys.Red2);
                        Panel.SetZIndex(border, -10);
                        border.Margin = new Thickness(-14d, 0d, 0d, 0d);
                        EachDateDock.AddChild(border, Dock.Left);

                        // On hover the remaining labels appear, the red square hides, and the dock
                        // rises to 1001. The expanded labels then draw over neighbouring docks,
                        // which stay at 1000.
                        EachDateDock.MouseEnter += (_, e) =>
                        {
                            border.Visibility = Visibility.Collapsed;
                            for (int i = 1; i < BuilderList.Count; i++)
                            {
                                director.GetLabel(BuilderList[i]).Visibility = Visibility.Visible;
                            }
                            Panel.SetZIndex(EachDateDock, 1001);
                        };

                        // Leaving the dock restores the collapsed state set up above: only the
                        // first label, the square shown, and z-index 1000.
                        EachDateDock.MouseLeave += (_, e) =>
                        {
                            border.Visibility = Visibility.Visible;
                            for (int i = 1; i < BuilderList.Count; i++)
                            {
                                director.GetLabel(BuilderList[i]).Visibility = Visibility.Collapsed;
                            }
                            Panel.SetZIndex(EachDateDock, 1000);
                        };
                    }
                    else
                    {
                        // A single label gets the top margin that the collapsed group does not
                        // use.
                        var label = director.GetLabel(BuilderList.First());
                        label.Margin = new Thickness(0d, margin_y, 0d, 0d);
                        EachDateDock.AddChild(label, Dock.Left);

                        EachDateDock.MouseEnter += (_, e) =>
                        {
                            Panel.SetZIndex(EachDateDock, 1001);
                        };

                        EachDateDock.MouseLeave += (_, e) =>
                        {
                            Panel.SetZIndex(EachDateDock, 1000);
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Builds the L label text from the share change and the earlier date. Changes below 10000
        /// shares in absolute value are shown in shares; larger ones in units of 10000 shares.
        /// </summary>
        private string GetQToolTip(long changed, DateTime lasttime)
        {
            // Integer division of a long drops the remainder. For -25000, changed_abs is 2 and the
            // decrease wording is used; for 5000, the first branch shows 5000 shares with the
            // increase wording.
            var changed_abs = Math.Abs(changed) / 10000;
            if (Math.Abs(changed) < 10000.0)
            {
                return $@"较{lasttime:yyyy年MM月dd日}{(changed >= 0 ? "增加" : "减少")}{Math.Abs(changed)}股";
            }
            return $"较" + lasttime.ToString("yyyy年MM月dd日") + (changed >= 0 ? "增加" : "减少") + changed_abs + "万股";
        }

        /// <summary>
        /// Bundles the three results of GetZhangBangCaiDataAsync.
        /// </summary>
        private struct ZhangBangCaiData
        {
            public List<DateTime> ZhangResult;
            public List<DateTime> BangResult;
            public Dictionary<DateTime, string> CaiResult;
        }

        /// <summary>
        /// Starts three info-server file requests in parallel and waits for all of them. Each
        /// request catches its own exceptions and returns whatever it collected, so this method
        /// yields empty or partial results instead of failing.
        /// </summary>
        private async Task<ZhangBangCaiData> GetZhangBangCaiDataAsync()
        {
            // Looks for a single element named after the security code and parses its text as a
            // yyyyMMdd date. Only the first match is used, so the list holds at most one date.
            Task<List<DateTime>> ZhangRequst = Task.Run(async () =>
            {
                var TimeList = new List<DateTime>();
                try
                {
                    var res = $"/zx/harden.lua?code={_security.Code.ToString()}";
                    var resv2 = await NewProtocol.DataCenter.RequestInfoServerFileV2(res);
                    var replyDatav2 = new InfoServerFileReplyData(resv2);
                    var xupdatetime = replyDatav2.data;

                    //目前只有返回一个时间
                    var head = _security.Code.ToString();
                    string patternupdatetime = $"<{head}>" + "(?<time>.*?)" + $"</{head}>";
                    var matchtupdatetime = Regex.Match(xupdatetime, patternupdatetime);
                    if (matchtupdatetime.Success)
                    {
                        var timestrtemp2 = matchtupdatetime.Groups["time"].Value;
                        var timeresult = DateTime.ParseExact(timestrtemp2, "yyyyMMdd", CultureInfo.CurrentCulture);
                        TimeList.Add(timeresult);
                    }
                }
                catch
                {
                    return TimeList;
                }
                return TimeList;
            });

            // Only the first /finance/item node is read, and its first child's text is parsed as a
            // yyyyMMdd date. The list therefore holds at most one date.
            Task<List<DateTime>> BangRequst = Task.Run(async () =>
            {
                var TimeList = new List<DateTime>();
                try
                {
                    // 获取龙虎榜
                    var res = "client/lhb/" + _security.Code.ToString() + ".xml";
                    var resv2 = await NewProtocol.DataCenter.RequestInfoServerFileV2(res);
                    var replyDatav2 = new InfoServerFileReplyData(resv2);
                    var replyData = replyDatav2.data;

                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.LoadXml(replyData);
                    var xmlpath = @"/finance/item";
                    XmlNodeList xmlNodeList = xmldoc.SelectNodes(xmlpath);
                    if (xmlNodeList.Count > 0)
                    {
                        var timeresult = DateTime.ParseExact(xmlNodeList[0].FirstChild.InnerText, "yyyyMMdd", CultureInfo.CurrentCulture);
                        TimeList.Add(timeresult);
                    }
                }
                catch
                {
                    return TimeList;
                }
                return TimeList;
            });

            // Parse errors abort the loop through the catch. Items read before the error stay in
            // the dictionary.
            Task<Dictionary<DateTime, string>> CaiRequst = Task.Run(async () =>
            {
                var TimeDic = new Dictionary<DateTime, string>();
                try
                {
                    var res = "client/report/" + _security.Code.ToString() + ".xml";
                    var resv2 = await NewProtocol.DataCenter.RequestInfoServerFileV2(res);
                    var replyDatav2 = new InfoServerFileReplyData(resv2);
                    var replyData = replyDatav2.data;

                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.LoadXml(replyData);
                    var xmlpath = @"/finance/item";
                    foreach (XmlNode xn in xmldoc.SelectNodes(xmlpath))
                    {
                        // The first child is taken as the date and its next sibling as the title.
                        // A repeated date keeps the first title and the remaining items are still
                        // read.
                        var content = xn.FirstChild.NextSibling.InnerText;
                        var date = DateTime.ParseExact(xn.FirstChild.InnerText, "yyyyMMdd", CultureInfo.CurrentCulture);
                        TimeDic.TryAdd(date, content);
                    }
                }
                catch
                {
                    return TimeDic;
                }
                return TimeDic;
            });

            // Awaiting all three tasks here makes the Result reads below complete without
            // blocking.
            await Task.WhenAll(new Task[] { ZhangRequst, BangRequst, CaiRequst });
            return new()
            {
                ZhangResult = ZhangRequst.Result,
                BangResult = BangRequst.Result,
                CaiResult = CaiRequst.Result
            };
        }

        /// <summary>
        /// Fetches the marker data for the current security and redraws the strip. It is started
        /// from CandlestickUpdatedSent without being awaited. A later call makes the results of
        /// every earlier pending call obsolete.
        /// </summary>
        public async Task start_all_request()
        {
            var candle_period = DataProvider.candleDataCollection.KlinePeriod;
            // The counter is raised before the early return, so leaving the strip empty also
            // cancels any earlier call still waiting.
            var version = ++request_version;

            // Clears the strip and stops when the control is not visible, or when the market is
            // neither in the listed set nor a US market.
            if (!_security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA,
                    Markets.ShanghaiRisk, Markets.ShanghaiFund, Markets.ShenzhenFund,
                    Markets.HongkongStock, Markets.HongkongStockG, Markets.JalsavanIndex, Markets.USTM)
                && !_security.Market.IsOneOfUsa() || !IsVisible)
            {
                main_canva.Children.Clear();
                return;
            }  // 主板和北交所+港股

            main_canva.Children.Clear();

            var ZhangResult = new List<DateTime>();
            var BangResult = new List<DateTime>();
            var CaiResult = new Dictionary<DateTime, string>();

            // Q dates come from the financial candle series with date_time and QXSM. Each kept
            // date maps to its QXSM text, with every $ replaced by a space.
            Task<Dictionary<DateTime, string>> QRequst = Task.Run(async () =>
            {
                var TimeDic = new Dictionary<DateTime, string>();
                try
                {
                    var cb = await NewProtocol.DataCenter.RequestCandleV2(_security, Periods.candle_financial, 0, "0",
                        new List<QuoteField>()
                        {
                            QuoteFields.date_time,
                            QuoteFields.QXSM
                        }, new RightArgs()
                        {
                            Status = RightStatus.None,
                        });
                    var datav2 = new CandleReplyDataV2(cb, Periods.candle_financial);
                    foreach (var unorderdata in datav2.data)
                    {
                        unorderdata.TryGetValue(QuoteFields.date_time, out var time);
                        unorderdata.TryGetValue(QuoteFields.QXSM, out var date);
                        if (!time.Equals(FieldValue.bad_value))
                        {
                            if ((time.value is not string) || (Convert.ToInt32(time.value) > 0)) //基金的时间是由日期2024-01-30 15:00转成 = 1706598000，默认有时间，无时间为0或不存在
                            {
                                if (!date.Equals(FieldValue.bad_value))
                                {
                                    var dt_time = DateTime.ParseExact(time.ValueAsString(), "yyyyMMdd", CultureInfo.CurrentCulture);
                                    var dt_date = date.ValueAsString();

                                    // An empty QXSM string stays empty. The date is still added
                                    // and gets a label with empty text.
                                    var dt_date_v2 = string.Empty;
                                    if (dt_date.Length > 0)
                                    {
                                        if (dt_date.Contains(@"$"))
                                        {
                                            dt_date_v2 = dt_date.Replace(@"$", " ");
                                        }
                                        else
                                        {
                                            dt_date_v2 = dt_date;
                                        }
                                    }
                                    // Add throws on a repeated date. The catch then returns the
                                    // entries gathered so far.
                                    TimeDic.Add(dt_time, dt_date_v2);
                                }
                            }
                        }
                    }
                }
                catch
                {
                    return TimeDic;
                }
                return TimeDic;

            });

            // L dates come from the same financial series, with DQLTG2 and DQLTG3.
            Task<Dictionary<DateTime, Tuple<DateTime, long>>> LRequst = Task.Run(async () =>
            {
                var TimeDic = new Dictionary<DateTime, Tuple<DateTime, long>>();
                // These markets get no L data, so no L labels are shown for them.
                if (_security.Market.IsOneOf(Markets.HongkongStock, Markets.JalsavanIndex, Markets.USTM) || _security.Market.IsOneOfUsa())
                {
                    return TimeDic;
                }
                try
                {
                    var cb = await NewProtocol.DataCenter.RequestCandleV2(_security, Periods.candle_financial, 0, "0",
                        new List<QuoteField>()
                        {
                            QuoteFields.DQLTG2,
                            QuoteFields.DQLTG3,
                        }, new RightArgs()
                        {
                            Status = RightStatus.None,
                            IsVolumeExclude = false
                        });
                    var datav2 = new CandleReplyDataV2(cb, Periods.candle_financial);

                    foreach (var series in datav2.data)
                    {
                        var time = series[QuoteFields.date_time];
                        var dtime = DateTime.ParseExact(time.ValueAsString(), "yyyyMMdd", CultureInfo.CurrentCulture);

                        var lasttime = series[QuoteFields.DQLTG2];
                        var dlasttime = DateTime.ParseExact(lasttime.ValueAsString(), "yyyyMMdd", CultureInfo.CurrentCulture);

                        // Only rows whose own date differs from the DQLTG2 date are kept. The
                        // value stored is the DQLTG2 date paired with DQLTG3 converted to a long.
                        if (dtime.ToString("yyyyMMdd") != dlasttime.ToString("yyyyMMdd"))
                        {
                            var change = series[QuoteFields.DQLTG3];
                            // Convert.ToInt64 rounds the double to the nearest whole number, so
                            // 12345.6 becomes 12346.
                            var change_value = Convert.ToInt64(change.ValueAsDouble());
                            TimeDic.Add(dtime, new(dlasttime, change_value));
                        }
                    }
                }
                catch
                {
                    return TimeDic;
                }
                return TimeDic;

            });

            // Returns an empty string when the security is missing from the reply or the request
            // fails. The grid's Tag then shows only the code in parentheses.
            Task<string?> NameRequst = Task.Run(async () =>
            {
                try
                {
                    List<QuoteField> fields = new() { QuoteFields.security_name };

                    var res = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { _security }, fields);
                    var repdata = new RealtimeReplyDataWithCache(res);

                    if (!repdata.Data.ContainsKey(_security))
                        return string.Empty;

                    return repdata.Data[_security][QuoteFields.security_name].ValueAsString();
                }
                catch
                {
                    return string.Empty;
                }
            });

            // Zhang, bang and cai data are fetched only for the day period and only outside the
            // excluded markets. Otherwise their lists stay empty and no buttons are made for them.
            if (candle_period == Periods.day
                && !_security.Market.IsOneOf(Markets.HongkongStock, Markets.JalsavanIndex, Markets.USTM)
                && !_security.Market.IsOneOfUsa())
            {
                Task<ZhangBangCaiData> ZBCTask = GetZhangBangCaiDataAsync();
                await Task.WhenAll(new Task[] { QRequst, LRequst, NameRequst , ZBCTask});
                // A newer call started while this one was waiting. Leaving here keeps its older
                // data out of the tables and BtnDic.
                if (version != request_version)
                    return;

                ZhangResult = ZBCTask.Result.ZhangResult;
                BangResult = ZBCTask.Result.BangResult;
                CaiResult = ZBCTask.Result.CaiResult;
                FillCaiDataToTable(CaiResult);
            }
            else
            {
                await Task.WhenAll(new Task[] { QRequst, LRequst, NameRequst });
                if (version != request_version)
                    return;
            }

            //防止核心1时间轴线程 跟核心1鼠标线程同时运行，导致btndic在使用时被清空
            lock (obj)
            {
                BtnDic.Clear();
                AddContent(QRequst.Result.Keys, BtnType.Q);
                if (candle_period == Periods.day)
                {
                    AddContent(BangResult, BtnType.bang);
                    AddContent(ZhangResult, BtnType.zhang);
                    // Only the first cai date gets a button, but FillCaiDataToTable above puts
                    // every cai entry into the table that button opens.
                    if (CaiResult.Any())
                        AddContent(new List<DateTime> { CaiResult.Keys.First() }, BtnType.cai);
                    AddContent(LRequst.Result.Keys, BtnType.L);
                }

                // The new dictionary replaces the reference that DoEffect reads, built from the
                // entries sorted by date.
                BtnDic = BtnDic.OrderBy(it=>it.Key).ToDictionary(x => x.Key, y => y.Value); // 按时间时序加载
            }

            // The stored Qresult and Lresult are replaced only after BtnDic has been rebuilt for
            // them.
            FillQxzlDataToTable(QRequst.Result.Values);
            Qresult = QRequst.Result;
            Lresult = LRequst.Result;

            // The version is checked again on the dispatcher, because a newer call may have
            // started between the check above and this point.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (version != request_version)
                    return;
                qxzl_datagrid.Tag = string.Format(@"{0}({1})", NameRequst.Result, _security.Code);
                DoEffect(Qresult, Lresult);
            });
        }

        /// <summary>
        /// Returns an empty list for both values of isOnlySubQuotes.
        /// </summary>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void RegistComponent()
        {
        }

        /// <summary>
        /// Adds one button type for each date. The first call for a date creates its list, and
        /// later calls append to it. The order of calls in start_all_request (Q, bang, zhang, cai,
        /// L) therefore decides which label shows first.
        /// </summary>
        void AddContent(IEnumerable<DateTime> dateTimes, BtnType zhang)
        {
            foreach (DateTime dt in dateTimes)
            {
                if (BtnDic.ContainsKey(dt))
                {
                    BtnDic[dt].Add(zhang);
                    continue;
                }
                BtnDic[dt] = new List<BtnType>()
                {
                    zhang
                };
            }
        }

        /// <summary>
        /// Sets up either grid. type picks the look: qxzl has no headers or grid lines, while cai
        /// has both and closes its host on double-click.
        /// </summary>
        private static void InitDataGrid(DataGrid datagrid, DataTable datatable, string type)
        {
            datagrid.IsReadOnly = true;
            datagrid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
            datagrid.AutoGenerateColumns = true;
            datagrid.SelectionMode = DataGridSelectionMode.Single;
            datagrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            datagrid.SetBackgroundKey(BrushKeys.F1);

            if (type == "qxzl")
            {
                datagrid.GridLinesVisibility = DataGridGridLinesVisibility.None;
                datagrid.HeadersVisibility = DataGridHeadersVisibility.None;
            }

            else if (type == "cai")
            {
                datagrid.GridLinesVisibility = DataGridGridLinesVisibility.All;
                datagrid.HeadersVisibility = DataGridHeadersVisibility.All;

                // Closes the host window only if the grid sits directly in a WeldalioWindow, then
                // sends a simulated key event through WinApi with the constant code shown.
                datagrid.PreviewMouseDoubleClick += (_, e) =>
                {
                    if (datagrid.Parent is WeldalioWindow window)
                        window.Close();

                    WinApi.keybd_event(0x79, 0x0, 0x0, 0x0);
                    e.Handled = true;
                };
            }

            datagrid.BorderThickness = new Thickness(0d, 1d, 1d, 0d);

            datagrid.AutoGeneratingColumn += (_, e) =>
            {
                var col = new DataGridTextColumn();

                // Each column gets its own style object from MakeCellStyleCopy, and the foreground
                // setter is added to that object.
                var cell_style_copy = Theme.MakeCellStyleCopy();

                var ele_style = new Style(typeof(TextBlock));
                ele_style.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));

                var binding = new Binding(e.PropertyName);
                col.Binding = binding;

                var colheader = new DataGridColumnHeader();
                var header = colheader;
                header.Content = e.PropertyName;
                header.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);

                if (e.PropertyName == _TITLE)
                {
                    ele_style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                    col.Width = 220;
                }
                else if (e.PropertyName == _TIME)
                {
                    col.Width = 120;
                    ele_style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                }
                else if (e.PropertyName == _QXZL)
                {
                    ele_style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                }
                else if (e.PropertyName is _DATE)
                {
                    ele_style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                    col.Width = 90;
                }
                else if (e.PropertyName is _COUNT or _RATIO)
                {
                    ele_style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                    col.Width = 80;
                }
                else if (e.PropertyName is _TYPE)
                {
                    ele_style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                }
                
                col.Header = colheader;

                // The foreground is bound to the same cell value through EventColorConvert, so a
                // cell's colour comes from its ChartItemDataValue.
                var fore_groundByND = new Binding(e.PropertyName);

                var convert = new EventColorConvert();
                fore_groundByND.Converter = convert;
                cell_style_copy.Setters.Add(new Setter(TextBlock.ForegroundProperty, fore_groundByND));
                col.CellStyle = cell_style_copy;
                col.ElementStyle = ele_style;

                e.Column = col;
            };

            // Stretches rows so whole rows fill the grid. For ActualHeight 257, height is 255,
            // 255/25 gives 10 rows, and RowHeight becomes 25.5. Below 25 the count is 0 and
            // RowHeight is left unchanged.
            datagrid.SizeChanged += (_, e) =>
            {
                var height = datagrid.ActualHeight - 2;
                if ((int)(height / row_height) != 0)
                {
                    datagrid.RowHeight = height / (int)(height / row_height);
                }

            };

            // Binds to the table's default view. The fill methods detach and reattach this binding
            // around each rebuild.
            datagrid.ItemsSource = datatable.DefaultView;
            datagrid.IsVisibleChanged += Datagrid_IsVisibleChanged;
        }

        /// <summary>
        /// Resets the horizontal scroll to the start each time a grid becomes visible. Nothing
        /// happens if no ScrollViewer is found yet.
        /// </summary>
        private static void Datagrid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //设置水平滚动条回到起点
            if (sender is DataGrid dg && dg.IsVisible)
            {
                var v = dg.FindVisualChildren<ScrollViewer>().FirstOrDefault();
                v?.ScrollToHorizontalOffset(0.00);
            }
        }

        /// <summary>
        /// Both tables store ChartItemDataValue cells. cai gets the title and time columns; qxzl
        /// gets one column.
        /// </summary>
        private static void InitDataTable(DataTable datatable,string type)
        {
            if (type == "cai")
            {
                DataColumn cl = new DataColumn(_TITLE, typeof(ChartItemDataValue));
                datatable.Columns.Add(cl);
                DataColumn c2 = new DataColumn(_TIME, typeof(ChartItemDataValue));
                datatable.Columns.Add(c2);
            }
            else if (type == "qxzl")
            {
                DataColumn cl = new DataColumn(_QXZL, typeof(ChartItemDataValue));
                datatable.Columns.Add(cl);
            }
            datatable.Rows.Clear();
        }

        /// <summary>
        /// Rebuilds the qxzl table with one row per description. Rows appear in the reverse of the
        /// order in which the values enumerate.
        /// </summary>
        private void FillQxzlDataToTable(IEnumerable<string> result)
        {
            int rowst = 0;
            // The grid is detached while rows are rebuilt, so it only sees the finished view when
            // it is reattached.
            qxzl_datagrid.ItemsSource = null;
            qxzl_datatable.Rows.Clear();

            foreach (var pair in result.Reverse())
            {
                qxzl_datatable.Rows.Add();
                qxzl_datatable.Rows[rowst][_QXZL] = new ChartItemDataValue(pair, BrushKeys.C2);
                rowst++;
            }

            qxzl_datagrid.ItemsSource = qxzl_datatable.DefaultView;
        }

        /// <summary>
        /// One row per cai entry: the title and the date in yyyy-MM-dd form. Both are shown with
        /// brush C2.
        /// </summary>
        private void FillCaiDataToTable(Dictionary<DateTime, string> result)
        {
            int rowst = 0;
            cai_datagrid.ItemsSource = null;
            cai_datatable.Rows.Clear();
            foreach (var pair in result)
            {
                cai_datatable.Rows.Add();
                DataRow row = cai_datatable.Rows[rowst];
                row[_TITLE] = new ChartItemDataValue(pair.Value, BrushKeys.C2);
                row[_TIME] = new ChartItemDataValue(pair.Key.ToString("yyyy-MM-dd"), BrushKeys.C2);
                rowst++;
            }
            cai_datagrid.ItemsSource = cai_datatable.DefaultView;
        }

        /// <summary>
        /// Converts a date to an x position within this control. It returns -1 when no candle lies
        /// at or after the date.
        /// </summary>
        private double PolylinePointToDrawingPoint(DateTime dt)
        {
            var dataIndex = DataProvider.candleDataCollection.GetIndexByDatetime(dt);

            // With no exact candle, the first candle at or after the date is used instead. The
            // date is dropped if that candle sits at index 0.
            if (dataIndex == -1)
            {
                var data_list = DataProvider.candleDataCollection.GetCandleSeriesData().points.Select(it => it.date_time).ToList().
                    Where(item => item.Ticks >= dt.Ticks).ToList();
                if (data_list.Count <= 0)
                    return -1;

                dataIndex = DataProvider.candleDataCollection.GetIndexByDatetime(data_list.First());
                if (dataIndex == 0)
                    return -1;
            }
            // x is index times (stickWidth plus stickInterval), plus LeftDefaultMargin, plus half
            // a stick. For example, index 3, width 6, interval 2 and margin 10 give 24 + 10 + 3 =
            // 37.
            return dataIndex * (DataProvider.candleDataCollection.stickWidth + DataProvider.candleDataCollection.stickInterval) + DataProvider.candleDataCollection.LeftDefaultMargin + DataProvider.candleDataCollection.stickWidth / 2d;

        }

        /// <summary>
        /// Handles the events listed in NeededEvents. Only CandlestickUpdatedSent starts a fetch;
        /// the resize and left-refresh branches redraw from cached data.
        /// </summary>
        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {

            if (type.Equals(EventType.CandlestickUpdatedSent)) //重新计算自己被重绘
            {
                // Adds the control to the components canvas the first time, then places it. For
                // example, title 20, interval 5 and plot height 300 give a top of 20 + 5 + 300 -
                // 23 = 302.
                if (!Containers.GetComponentsContainer().AsCanvas().Children.Contains(this)) //添加
                {
                    Containers.GetComponentsContainer().AsCanvas().Children.Add(this);
                    var f = Containers.GetPlotAreaData();
                    Canvas.SetTop(this, f.TitleBarHeight + f.TopInterval + f.PlotAreaHeight - canvas_height);
                    Canvas.SetLeft(this, f.LeftAxisWidth);
                    Width = f.PlotAreaWidth < 0 ? 0 : f.PlotAreaWidth;
                }
                 // Fire-and-forget: the task is discarded, and the version counter alone handles
                 // overlapping calls.
                 _ = start_all_request();
            }

            else if (type.Equals(EventType.SecurityChanged))
            {
                 // Only stores the new security. Data for it is fetched on the next
                 // CandlestickUpdatedSent.
                 _security = (e as SecurityChangedArgs).NewSecurity;
            }

            else if (type.Equals(EventType.Portreform))//窗口改变重绘
            {
                // Repositions only when the control is already hosted. The markers are redrawn
                // only when the width shrinks; otherwise they keep their positions until the next
                // redraw.
                if (Containers.GetComponentsContainer().AsCanvas().Children.Contains(this))
                {
                    var f = Containers.GetPlotAreaData();
                    Canvas.SetTop(this, f.TitleBarHeight + f.TopInterval + f.PlotAreaHeight - canvas_height);
                    Canvas.SetLeft(this, f.LeftAxisWidth);
                    Width = f.PlotAreaWidth < 0 ? 0 : f.PlotAreaWidth;
                    if (e is SizeChangedEventArgs info)
                    {
                        if (info.PreviousSize.Width > info.NewSize.Width)
                        {
                            Dispatcher.Invoke(() =>
                            {
                                DoEffect(Qresult, Lresult);
                            });
                        }
                    }
                }
            }

            else if (type.Equals(EventType.CandleLeftRefresh))
            {
                // Redraws from the cached results. Before the first fetch, BtnDic is empty, so
                // this only clears the canvas.
                Dispatcher.Invoke(() =>
                {
                    DoEffect(Qresult, Lresult);
                });
            }
        }

        public void RemoveComponent()
        {
        }

    }

}
