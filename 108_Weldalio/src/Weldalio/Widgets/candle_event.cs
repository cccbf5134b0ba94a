/*
 * Draws a strip of clickable event markers along the bottom of a candle chart, plus the tables
 * that some markers open. start_all_request is the entry point. On a new security it resets all
 * lists and tables and fires independent async requests. Each reply is parsed into
 * canvas_data_list, whose entries hold a bar date and a sub_list of marker types. Each reply then
 * calls do_effect on the UI thread, which clears the canvas and rebuilds every marker. Reply
 * handlers compare the security they were requested for with _security and drop stale replies, and
 * _sync guards the lists that parsers and table fillers share.
 */
using ReplyData = Weldalio.Core.ReplyData;
using btntype = Module.Charting.btntype;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Core.Extension;
using System.Windows.Input;
using System.Xaml;
using Weldalio.UI;
using Weldalio.UI.Theming;
using System.Data;
using System.Windows.Documents;
using Weldalio.UI.Controls;
using System.Xml;
using Weldalio.Core.Common;
using System.Text.RegularExpressions;
using Weldalio.Sdk.ModuleModel;
using System.Globalization;
using Weldalio.DataModel.Business;

namespace Weldalio.Widgets
{
    /// <summary>
    /// A WPF control whose Content is one Canvas; every marker is a DockPanel placed on it by
    /// absolute coordinates.
    /// </summary>
    public class candle_event : UserControl
    {
        /// <summary>
        /// Supplies plot_area and axis_x for every date-to-pixel conversion, so it must be set
        /// before start_all_request, which reads it for the strip margin and through the parsers.
        /// </summary>
        private ChartCanvas _parent_canvas;
        private Security _security = Security.BadSecurity;
        private string _codename = string.Empty;
        /// <summary>
        /// Bar width and gap in pixels; start_all_request replaces these defaults from series_data
        /// so marker x positions match the drawn candles.
        /// </summary>
        private double stick_width = 5;
        private double stick_interval = 2;
        /// <summary>
        /// Height of the marker strip; the constructor makes it the control height and
        /// start_all_request subtracts it from the plot bottom to place the strip.
        /// </summary>
        private double _canvas_height = 23;
        /// <summary>
        /// Marker box size; half of btn_width centres a marker on its bar, so a bar centred at x =
        /// 100 gives a left edge of 92.
        /// </summary>
        const double btn_width = 16;
        const double btn_height = 16;
        const double row_height = 25;
        /// <summary>
        /// Top offset of each marker panel inside the strip.
        /// </summary>
        const double margin_y = 6;
        /// <summary>
        /// Bottom offset of the issue-price label, which is anchored to the strip's bottom-right
        /// corner instead of to a bar.
        /// </summary>
        const double issue_position = 2;
        private static double font_size = 9;
        private Canvas main_canva = new Canvas();

        /// <summary>
        /// Base addresses that the click handlers extend with the security code and query parts
        /// before opening a web window.
        /// </summary>
        private const string bang_URL = "http://data.quotes.example/client/index/code/";
        private const string zhang_URL = "http://qd.quotes.example/client/lhb/index.php?";
        private const string cai_URL = "http://basic.quotes.example/new/";
        private const string q_URL = "http://basic.quotes.example/stock_jiejing/";

        /// <summary>
        /// Latest parsed bang, zhang and cai dates after snapping to a bar; the bang click handler
        /// reads bang_time when it builds its address.
        /// </summary>
        private DateTime bang_time;
        private DateTime zhang_time;
        private DateTime cai_time;

        public ChartCanvas parent_canvas
        {
            get { return _parent_canvas; }
            set { _parent_canvas = value; }
        }

        public double canvas_height
        {
            get { return _canvas_height; }
        }
        /// <summary>
        /// These strings serve both as DataTable column names and as the keys that init_data_grid
        /// matches to choose column width and alignment.
        /// </summary>
        const string _TITLE = "标题";
        const string _TIME = "时间";
        const string _URL = "地址";

        const string _QXZL = "权息资料";

        const string _DATE = "日期";
        const string _COUNT = "数量(万股)";
        const string _RATIO = "占股本比";
        const string _TYPE = "类型";


        /// <summary>
        /// Lock taken by init_Q_data, the other parsers, calac_L_data and fill_cai_data_to_table
        /// around the shared marker and item lists.
        /// </summary>
        object _sync = new object();

        /// <summary>
        /// cai_datagrid is opened in its own window by the cai marker; the other two grids become
        /// the two tabs of Q_tabcontrol.
        /// </summary>
        private DataGrid cai_datagrid = new DataGrid { BorderThickness = ThickNessHelper.zero };
        private DataGrid qxzl_datagrid = new DataGrid();
        private DataGrid psgss_datagrid = new DataGrid();

        private DataTable cai_datatable = new DataTable();
        private DataTable qxzl_datatable = new DataTable();
        private DataTable psgss_datatable = new DataTable();
        private Weldalio.UI.Controls.WeldalioTabControl Q_tabcontrol = new UI.Controls.WeldalioTabControl();

        TabItem QXZL_tag = new TabItem { Header = _QXZL };
        TabItem PSGSS_tag = new TabItem { Header = "配售股上市" };



        /// <summary>
        /// Builds the three table and grid pairs and puts two of the grids into Q_tabcontrol as
        /// tabs; the z-index of 10 keeps the strip above sibling chart layers with lower values.
        /// </summary>
        public candle_event()
        {
            VerticalAlignment = VerticalAlignment.Top;
            Height = canvas_height;
            Content = main_canva;

            init_data_table(cai_datatable, "cai");
            init_data_grid(cai_datagrid, cai_datatable, "cai");

            init_data_table(qxzl_datatable, "qxzl");
            init_data_grid(qxzl_datagrid, qxzl_datatable, "qxzl");

            init_data_table(psgss_datatable, "psgss");
            init_data_grid(psgss_datagrid, psgss_datatable, "psgss");

            QXZL_tag.Content = qxzl_datagrid;
            Q_tabcontrol.AddItem(QXZL_tag);

            PSGSS_tag.Content = psgss_datagrid;
            Q_tabcontrol.AddItem(PSGSS_tag);

            Panel.SetZIndex(this, 10);
        }

        #region 权息资料

        private int overlapping_flag = 0;
        private int candle_count = 0;
        /// <summary>
        /// Each entry holds one bar date, its x pixel and a sub_list of marker types with tips. All
        /// parsers merge into it by date, and do_effect draws from it.
        /// </summary>
        private List<canvas_data> canvas_data_list = new List<canvas_data>();
        /// <summary>
        /// Rows for the qxzl tab, sorted newest first by init_Q_data.
        /// </summary>
        private List<qxzl_item_data> qxzl_item_data_list = new List<qxzl_item_data>();
        private List<cai_item_data> cai_item_data_list = new List<cai_item_data>();
        private List<l_item_data> L_item_data_list = new List<l_item_data>();
        /// <summary>
        /// Fields asked for in the candle_financial request: the bar date and the QXSM text that
        /// feeds both the Q markers and the qxzl tab.
        /// </summary>
        private readonly List<QuoteField> _fields = new List<QuoteField>
        {
            QuoteFields.date_time,
            QuoteFields.QXSM
        };
        private readonly List<Field> request_fields = new List<Field>
        {
            QuoteFields.DQLTG
        };


        /// <summary>
        /// Period used for display. The bang, zhang, cai and FXJ labels and the grouping borders
        /// become visible only when it equals Periods.day.
        /// </summary>
        public Period candle_period = Periods.day;

        public RightStatus candle_right = RightStatus.front_adjusted;

        public DateTime last_time;

        /// <summary>
        /// Text shown on the FXJ label; "--" stays until request_FXJ reads a usable quote.
        /// </summary>
        public string issue_price = "--";

        public double double_issue_price = double.NaN;

        /// <summary>
        /// A reply for a security the user has already left is dropped. Otherwise the data is
        /// parsed first, then table filling and redrawing are marshalled onto the UI thread with
        /// Dispatcher.Invoke, because the grids and canvas belong to it.
        /// </summary>
        private void Handle_Q(CandleReplyDataV2 data, Security currentsecurity)
        {
            var reply_data = data;

            if (currentsecurity != _security)
            {
                return;
            }

            init_Q_data(reply_data);

            Dispatcher.Invoke(() =>
            {
                fill_qxzl_data_to_dable(qxzl_item_data_list);

                do_effect(currentsecurity);
            });
        }

        /// <summary>
        /// Null or empty replies are ignored. Otherwise the text is re-encoded and handed to
        /// init_q_data on the UI thread, because that method rebinds psgss_datagrid.
        /// </summary>
        private void Handle_http(string str_reply)
        {
            if (!string.IsNullOrEmpty(str_reply))
            {
                var buff1 = System.Text.Encoding.Default.GetBytes(str_reply);
                var buff2 = System.Text.Encoding.Convert(System.Text.Encoding.UTF8, System.Text.Encoding.Default, buff1);
                var strbuffer = System.Text.Encoding.Default.GetString(buff2);
                Dispatcher.Invoke(() =>
                {
                    init_q_data(strbuffer);
                });
            }
        }

        /// <summary>
        /// Runs two fetches in sequence. The first gets candle_financial rows carrying QXSM text
        /// for the Q markers and qxzl tab. The second gets a per-code text file for the psgss tab.
        /// </summary>
        private async void request_Q(Security currentsecurity, ViewableModule parent_module)
        {
            var rsp1 = await DataCenterExtension.RequestCandleV2(Sdk.NewProtocol.DataCenter, _security, Periods.candle_financial, 0, "0", _fields.ToArray(), new RightArgs { Status = RightStatus.front_adjusted });

            // Building CandleReplyDataV2 runs on the thread pool, so converting the raw reply does
            // not block the calling thread.
            var rsp2 = await Task.Run(() =>
            {
                return new CandleReplyDataV2(rsp1, Periods.candle_financial);
            });

            Handle_Q(rsp2, currentsecurity);

            // The psgss file is named after the security code, and its reply is applied only if
            // that security is still current when it arrives.
            var str = await Globals.HttpGetStringAsync(q_URL + currentsecurity.Code.ToString() + ".txt");
            if (currentsecurity == _security)
            {
                Handle_http(str);
            }

        }

        #endregion

        #region 龙虎榜
        /// <summary>
        /// Same pattern as Handle_Q: a stale reply is dropped, parsing runs first and the redraw is
        /// marshalled to the UI thread.
        /// </summary>
        private void Handle_bang(InfoServerFileReplyData reply_data, Security currentsecurity)
        {
            if (currentsecurity != _security)
            {
                return;
            }

            init_bang_data(reply_data);

            Dispatcher.Invoke(() =>
            {
                do_effect(currentsecurity);
            });
        }

        private async void request_bang(Security currentsecurity, ViewableModule parent_module)
        {
            // The reply is an XML file per security code; init_bang_data reads only the date of
            // its first item.
            var filepath = "client/lhb/" + currentsecurity.Code.ToString() + ".xml";

            var rsp1 = await DataCenterExtension.RequestInfoServerFileV2(Sdk.NewProtocol.DataCenter, filepath);

            var rsp2 = await Task.Run(() =>
            {
                return new InfoServerFileReplyData(rsp1);
            });
            Handle_bang(rsp2, currentsecurity);
        }
        #endregion

        #region 涨停揭秘
        private void Handle_zhang(InfoServerFileReplyData reply_data, Security currentsecurity)
        {
            if (currentsecurity != _security)
            {
                return;
            }

            init_zhang_data(reply_data);

            Dispatcher.Invoke(() =>
            {
                do_effect(currentsecurity);
            });
        }

        /// <summary>
        /// Resets the issue price first, so a missing quote leaves NaN and "--" rather than the
        /// previous security's value.
        /// </summary>
        private async void request_FXJ(Security currentsecurity, ViewableModule parent_module, int cache_count)
        {
            issue_price = "--";
            double_issue_price = double.NaN;
            // Requests the single FXJ field for this security and keeps the per-security
            // dictionary of the reply.
            var cache_dic = new RealtimeReplyData(await DataCenterExtension.RequestRealtimeV2(Sdk.NewProtocol.DataCenter,
                201,
                currentsecurity.Market,
                new List<Code> { currentsecurity.Code },
                new List<QuoteField> { QuoteFields.FXJ })
            ).data;
            // The nested lookups skip a missing security, a missing field or a bad value, and each
            // of those leaves double_issue_price at NaN.
            if (cache_dic.TryGetValue(currentsecurity, out var dic))
            {
                if (dic.TryGetValue(QuoteFields.FXJ, out var r))
                {
                    if (!r.IsBad())
                    {
                        double_issue_price = Convert.ToDouble(r);
                    }
                }
            }

            // The label is added only when cache_count is between 1 and 60, the period is daily,
            // the security is still current and its market passes IsOneOfShanghaiShenzhenStockA. A
            // cache_count of 0 or 61 leaves canvas_data_list unchanged.
            if (cache_count > 0 && cache_count <= 60 && candle_period == Periods.day && currentsecurity == _security && currentsecurity.Market.IsOneOfShanghaiShenzhenStockA())
            {
                // When the quote was missing or bad, double_issue_price stays NaN and the label
                // keeps the "--" placeholder.
                issue_price = double.IsNaN(double_issue_price) ? "--" : double_issue_price.ToString("F2");
                // Any earlier issue-price entry is replaced, so only one label is drawn.
                canvas_data_list.RemoveAll((rep1) => { return rep1.time == DateTime.MaxValue; });
                // DateTime.MaxValue is the sentinel date for this entry. do_effect anchors it
                // bottom-right instead of at a bar, and the ascending sort puts it last.
                canvas_data_list.Add(new canvas_data(DateTime.MaxValue, 0, btntype.FXJ, ""));

                Dispatcher.Invoke(() =>
                {
                    do_effect(currentsecurity);
                });
            }

        }

        /// <summary>
        /// Same flow as request_bang, but the file path carries the code as a query parameter and
        /// the reply is read by init_zhang_data.
        /// </summary>
        private async void request_zhang(Security currentsecurity, ViewableModule parent_module)
        {
            var filepath = "/zx/harden.lua?code=" + currentsecurity.Code.ToString();

            var rsp1 = await DataCenterExtension.RequestInfoServerFileV2(Sdk.NewProtocol.DataCenter, filepath);

            var rsp2 = await Task.Run(() =>
            {
                return new InfoServerFileReplyData(rsp1);
            });
            Handle_zhang(rsp2, currentsecurity);
        }
        #endregion

        #region 财报
        /// <summary>
        /// Same pattern as Handle_bang, but it also refills the cai table on the UI thread before
        /// redrawing.
        /// </summary>
        private void handle_cai(InfoServerFileReplyData reply_data, Security currentsecurity)
        {
            if (currentsecurity != _security)
            {
                return;
            }

            init_cai_data(reply_data);

            Dispatcher.Invoke(() =>
            {
                fill_cai_data_to_table();

                do_effect(currentsecurity);
            });
        }

        private async void request_cai(Security currentsecurity, ViewableModule parent_module)
        {
            // Report file per code; every /finance/item in it becomes a table row, and the first
            // one places the marker.
            var filepath = "client/report/" + currentsecurity.Code.ToString() + ".xml";

            var rsp1 = await DataCenterExtension.RequestInfoServerFileV2(Sdk.NewProtocol.DataCenter, filepath);

            var rsp2 = await Task.Run(() =>
            {
                return new InfoServerFileReplyData(rsp1);
            });
            handle_cai(rsp2, currentsecurity);
        }
        #endregion


        /// <summary>
        /// Reads each candle_financial row into the qxzl list and into canvas_data_list. Rows with
        /// a bad date or a bad QXSM value are skipped, and an exception while parsing a row drops
        /// only that row.
        /// </summary>
        private void init_Q_data(CandleReplyDataV2 reply)
        {
            lock (_sync)
            {
                foreach (var data_line in reply.data)
                {
                    data_line.TryGetValue(QuoteFields.date_time, out FieldValue h_date_time);
                    data_line.TryGetValue(QuoteFields.QXSM, out FieldValue qx_value);

                    // A string date is also rejected when it converts to zero or less, for example
                    // "0".
                    if (h_date_time.Equals(FieldValue.bad_value) || ((h_date_time.value is string) && Convert.ToInt32(h_date_time.value) <= 0))
                    {
                        continue;
                    }

                    if (!qx_value.Equals(FieldValue.bad_value))
                    {
                        try
                        {
                            //处理权息数据
                            var dt = DateTime.ParseExact(h_date_time.ValueAsString(), "yyyyMMdd", CultureInfo.CurrentCulture);
                            string qx_str = qx_value.ValueAsString();
                            // The marker tip is the QXSM text minus its last character, while the
                            // qxzl tab keeps the full text; an empty string stays empty.
                            string link_str = qx_str.Length > 0 ? qx_str.Substring(0, qx_str.Length - 1) : string.Empty;
                            qxzl_item_data_list.Add(new qxzl_item_data(dt, qx_str));



                            //处理绘图数据

                            var pt = polyline_point_to_drawing_point(dt);
                            // pt.Y holds the bar index, not a y coordinate, and looking the index
                            // back up gives that bar's own date. If the two dates differ and the
                            // index is positive, the event takes the bar date, so it joins any
                            // entry already on that bar. An index of 0 or -1 keeps the original
                            // date.
                            var t = parent_canvas.axis_x.index_to_value((int)pt.Y);
                            if (t != dt)
                            {
                                if (pt.Y > 0)
                                {
                                    dt = t;
                                }
                            }

                            // An entry with the same date gains another sub_data; otherwise a new
                            // entry starts at pt.X.
                            var dt_find = canvas_data_list.Find((rep1) => { return rep1.time == dt; });
                            if (dt_find != null)
                            {
                                dt_find.sub_list.Add(new sub_data(btntype.Q, link_str));
                            }
                            else
                            {
                                canvas_data_list.Add(new canvas_data(dt, pt.X, btntype.Q, link_str));
                            }


                        }
                        catch
                        {
                            continue;
                        }
                    }


                }
                // Descending comparison, so the newest entry is first in the qxzl tab.
                qxzl_item_data_list.Sort((rep1, rep2) => { return rep1.time > rep2.time ? -1 : rep1.time == rep2.time ? 0 : 1; });
            }
        }

        /// <summary>
        /// Splits the reply into lines on '\n' and each line on '|'. A line needs at least four
        /// fields: field 0 goes to date, 1 to count, 3 to ratio and 2 to type. Shorter lines are
        /// skipped without advancing num.
        /// </summary>
        private void init_q_data(string buff)
        {
            var lines = buff.Split('\n');
            var num = 0;
            // ItemsSource is detached while rows are added and reattached at the end, so the grid
            // binds once to the filled view.
            psgss_datagrid.ItemsSource = null;
            foreach (var line in lines)
            {
                try
                {
                    var items = line.Split('|');
                    if (items.Length < 4)
                    {
                        continue;
                    }
                    psgss_datatable.Rows.Add();
                    // Rows[num] is the row just added only while the table started empty;
                    // start_all_request clears it before request_Q runs.
                    var dr = psgss_datatable.Rows[num];
                    dr[_DATE] = new ChartItemDataValue(items[0], BrushKeys.C2);
                    dr[_COUNT] = new ChartItemDataValue(items[1], BrushKeys.C2);
                    dr[_RATIO] = new ChartItemDataValue(items[3], BrushKeys.C2);
                    dr[_TYPE] = new ChartItemDataValue(items[2], BrushKeys.C2);
                    num++;
                }
                catch
                {
                    continue;
                }
            }

            psgss_datagrid.ItemsSource = psgss_datatable.DefaultView;
        }

        /// <summary>
        /// Reads the first child text of the first /finance/item node as a yyyyMMdd date, snaps it
        /// to a bar as init_Q_data does and merges a bang sub_data. An empty node list, a missing
        /// child or a bad date throws, and the catch leaves canvas_data_list unchanged.
        /// </summary>
        private void init_bang_data(InfoServerFileReplyData reply)
        {
            string time = string.Empty;
            try
            {
                var xmldata = reply.data;

                var doc = new XmlDocument();
                doc.LoadXml(xmldata);

                var filepath = "/finance/item";
                var xnl = doc.SelectNodes(filepath);

                // Only the first item matters here; later items in the file do not affect the
                // marker.
                time = xnl[0].FirstChild.InnerText;

                //将时间换算为横坐标
                bang_time = DateTime.ParseExact(time, "yyyyMMdd", CultureInfo.CurrentCulture);
                Point pt = polyline_point_to_drawing_point(bang_time);
                var t = parent_canvas.axis_x.index_to_value((int)pt.Y);
                if (t != bang_time)
                {
                    if (pt.Y > 0)
                    {
                        bang_time = t;
                    }
                }

                // The lock covers only the merge into canvas_data_list; XML parsing and the
                // coordinate lookups run outside it.
                lock (_sync)
                {
                    var canvas_find = canvas_data_list.Find((rep1) => { return rep1.time == bang_time; });
                    if (canvas_find != null)
                    {
                        canvas_find.sub_list.Add(new sub_data(btntype.bang, ""));
                    }
                    else
                    {
                        canvas_data_list.Add(new canvas_data(bang_time, pt.X, btntype.bang, ""));
                    }
                }

            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Reads the text of the first element named after the security code, so for code ABC the
        /// pattern matches &lt;ABC&gt;…&lt;/ABC&gt;. With no match, time stays empty, ParseExact
        /// throws and the catch adds no marker. A found date is snapped and merged like the bang
        /// date.
        /// </summary>
        private void init_zhang_data(InfoServerFileReplyData reply)
        {
            string time = string.Empty;
            try
            {
                var xmldata = reply.data;
                var code = _security.Code.ToString();
                // The non-greedy group stops at the first closing tag, so only the first element's
                // text is captured.
                var str = $@"<{code}>(?<time>.*?)</{code}>";
                var m = Regex.Match(xmldata, str);
                if (m.Success)
                {
                    time = m.Groups["time"].Value;
                }

                //根据时间转换为横坐标
                zhang_time = DateTime.ParseExact(time, "yyyyMMdd", CultureInfo.CurrentCulture);
                Point pt = polyline_point_to_drawing_point(zhang_time);
                var t = parent_canvas.axis_x.index_to_value((int)pt.Y);

                if (t != zhang_time)
                {
                    if (pt.Y > 0)
                    {
                        zhang_time = t;
                    }
                }

                lock (_sync)
                {
                    var canvas_find = canvas_data_list.Find((rep1) => { return rep1.time == zhang_time; });
                    if (canvas_find != null)
                    {
                        canvas_find.sub_list.Add(new sub_data(btntype.zhang, ""));
                    }
                    else
                    {
                        canvas_data_list.Add(new canvas_data(zhang_time, pt.X, btntype.zhang, ""));
                    }
                }

            }
            catch (Exception ex)
            {
            }

        }
        /// <summary>
        /// Parses the report XML. The first item's date places one cai marker, then every item adds
        /// a cai_item_data row from its first child (date), second child (title) and last child
        /// (url).
        /// </summary>
        private void init_cai_data(InfoServerFileReplyData reply)
        {
            string time = string.Empty;
            try
            {
                // Here the lock wraps the whole parse, including the row list, because
                // fill_cai_data_to_table reads cai_item_data_list under the same lock.
                lock (_sync)
                {
                    var xmldata = reply.data;

                    var doc = new XmlDocument();
                    doc.LoadXml(xmldata);

                    var filepath = "/finance/item";
                    XmlNodeList xnl = doc.SelectNodes(filepath);

                    // If the first item is missing or its date is bad, the outer catch skips the
                    // marker and every row.
                    time = xnl[0].FirstChild.InnerText;
                    //将时间换算为横坐标
                    cai_time = DateTime.ParseExact(time, "yyyyMMdd", CultureInfo.CurrentCulture);
                    Point pt = polyline_point_to_drawing_point(cai_time);
                    var t = parent_canvas.axis_x.index_to_value((int)pt.Y);

                    if (t != cai_time)
                    {
                        if (pt.Y > 0)
                        {
                            cai_time = t;
                        }
                    }

                    var canvas_find = canvas_data_list.Find((rep1) => { return rep1.time == cai_time; });
                    if (canvas_find != null)
                    {
                        canvas_find.sub_list.Add(new sub_data(btntype.cai, ""));
                    }
                    else
                    {
                        canvas_data_list.Add(new canvas_data(cai_time, pt.X, btntype.cai, ""));
                    }

                    // Rows are appended to cai_item_data_list, which start_all_request clears only
                    // on a security switch.
                    for (int i = 0; i < xnl.Count; i++)
                    {
                        XmlElement elt = (XmlElement)xnl[i];
                        var title = xnl[i].FirstChild.NextSibling.InnerText;

                        // A bad date in one item drops only that item's row.
                        try
                        {
                            DateTime timestamp = DateTime.ParseExact(xnl[i].FirstChild.InnerText, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                            string url = xnl[i].LastChild.InnerText;
                            var item = new cai_item_data(title, timestamp, url);
                            cai_item_data_list.Add(item);
                        }
                        catch
                        {
                            continue;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// 画流通股变更
        /// </summary>
        /// <param name="cursecurity"></param>
        /// <param name="dic_time_to_DQLTG"></param>
        public void Draw_L(Security cursecurity, Dictionary<DateTime, L> dic_time_to_DQLTG)
        {
            // A null dictionary leaves canvas_data_list as it is.
            if (dic_time_to_DQLTG == null)
                return;
            List<l_item_data> l_list = new List<l_item_data>();
            try
            {
                foreach (var data_line in dic_time_to_DQLTG)
                {
                    if (data_line.Value != null)
                    {
                        // Entries with a null value are skipped; l_changed is cast to long because
                        // get_str works on whole share counts.
                        l_list.Add(new l_item_data(data_line.Key, (long)data_line.Value.l_changed, data_line.Value.last_time));
                    }
                }

            }
            catch (Exception ex)
            {
                // If reading any entry throws, nothing is recalculated.
                return;
            }

            // Ascending date order, so calac_L_data sees changes oldest first.
            l_list.Sort((rep1, rep2) => { return rep1.time > rep2.time ? 1 : rep1.time == rep2.time ? 0 : -1; });

            // The security check follows the list building, so a switch in the meantime discards
            // the result.
            if (_security != cursecurity)
            {
                return;
            }
            calac_L_data(l_list);
        }

        /// <summary>
        /// The tooltip shows a fixed heading over the tip text. The left-button handler marks the
        /// press handled, so the press stops at the marker and does not continue to the chart
        /// beneath.
        /// </summary>
        private Label new_Q_lab(DateTime dt, string tip)
        {
            DockPanel dp = new DockPanel { LastChildFill = true };
            Label qx_lab = new Label { Content = "除权标识" };
            DockPanel.SetDock(qx_lab, Dock.Top);
            dp.Children.Add(qx_lab);

            Label tip_lab = new Label { Content = tip };
            DockPanel.SetDock(tip_lab, Dock.Top);
            dp.Children.Add(tip_lab);


            var iamge = new Image { Source = (ImageSource)Theme.Drawings["DrawingGroup.Q"] };

            var lab = new Label
            {
                BorderThickness = new Thickness(1, 1, 1, 1),
                BorderBrush = Brushes.Transparent,
                ToolTip = dp,
                Padding = ThickNessHelper.zero,
                Width = 13,
                Height = 13,
                Content = iamge,
                HorizontalContentAlignment = HorizontalAlignment.Center,
            };
            // Handling the preview event stops the matching bubbling event from being raised at
            // all.
            lab.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                e.Handled = true;
            };


            return lab;
        }

        /// <summary>
        /// The label starts collapsed and is shown only for the daily period. Its click address
        /// uses the field bang_time, the latest parsed bang date, not the dt argument.
        /// </summary>
        private Label new_bang_lab(DateTime dt)
        {
            DockPanel dp = new DockPanel { LastChildFill = true };
            Label qx_lab = new Label { Content = "点击查看龙虎榜消息" };
            DockPanel.SetDock(qx_lab, Dock.Top);
            dp.Children.Add(qx_lab);

            var iamge = new Image { Source = (ImageSource)Theme.Drawings["DrawingGroup.bang"] };

            var lab = new Label
            {
                Content = iamge,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                ToolTip = dp,
                Visibility = Visibility.Collapsed,
                Padding = ThickNessHelper.zero,
                Background = System.Windows.Media.Brushes.Transparent,
            };
            lab.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                // The address combines the code and bang_time formatted as yyyyMMdd.
                var param = bang_URL + _security.Code.ToString() + "/date/" + bang_time.ToString("yyyyMMdd") + "/nohead";
                Weldalio.Common.web_windows_show.candel_bang_zhang_instance.show_bang_zhang_window(this, param, 943, 600);
            };

            if (candle_period == Periods.day)
            {
                lab.Visibility = Visibility.Visible;
            }


            return lab;
        }
        /// <summary>
        /// Built like new_bang_lab, but its click address depends only on the code, and the click
        /// is marked handled.
        /// </summary>
        private Label new_zhang_lab(DateTime dt)
        {
            DockPanel dp = new DockPanel { LastChildFill = true };
            Label qx_lab = new Label { Content = "点击查看涨停分析" };
            DockPanel.SetDock(qx_lab, Dock.Top);
            dp.Children.Add(qx_lab);

            var iamge = new Image { Source = (ImageSource)Theme.Drawings["DrawingGroup.zhang"] };

            var lab = new Label
            {
                Content = iamge,
                Visibility = Visibility.Collapsed,
                ToolTip = dp,
                Padding = ThickNessHelper.zero,
                Background = System.Windows.Media.Brushes.Transparent,
            };
            lab.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                // Unlike the bang address, this one carries no date.
                var param = zhang_URL + "code=" + _security.Code.ToString() + "&op=2";
                Weldalio.Common.web_windows_show.candel_bang_zhang_instance.show_bang_zhang_window(this, param, 565, 510);
                e.Handled = true;
            };

            if (candle_period == Periods.day)
            {
                lab.Visibility = Visibility.Visible;
            }


            return lab;
        }

        /// <summary>
        /// Built like new_bang_lab, but a click opens the shared cai_datagrid in a window instead
        /// of a web address.
        /// </summary>
        private Label new_cai_lab(DateTime dt)
        {
            DockPanel dp = new DockPanel { LastChildFill = true };
            Label qx_lab = new Label { Content = "点击查看全部财报消息" };
            DockPanel.SetDock(qx_lab, Dock.Top);
            dp.Children.Add(qx_lab);

            var iamge = new Image { Source = (ImageSource)Theme.Drawings["DrawingGroup.cai"] };

            var lab = new Label
            {
                Content = iamge,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Visibility = Visibility.Collapsed,
                ToolTip = dp,
                Padding = ThickNessHelper.zero,
                Background = System.Windows.Media.Brushes.Transparent,
            };
            lab.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                // cai_datagrid is one control and a WPF element can have only one parent. So the
                // window opens only while the grid is unparented, and a second click while it is
                // open does nothing.
                if (cai_datagrid.Parent == null)
                {
                    new Weldalio.Common.web_windows_show().show_cai_window(this, cai_datagrid, 355, 255);
                }
                e.Handled = true;
            };

            if (candle_period == Periods.day)
            {
                lab.Visibility = Visibility.Visible;
            }

            return lab;
        }

        private void rest_zhen_position(DateTime dt)
        {

        }

        /// <summary>
        /// Tooltip shows a fixed heading and "实际流通股" followed by the get_str text.
        /// </summary>
        private Label new_L_lab(DateTime dt, string tip)
        {
            DockPanel dp = new DockPanel { LastChildFill = true };
            Label qx_lab = new Label { Content = "实际流通股变动" };
            DockPanel.SetDock(qx_lab, Dock.Top);
            dp.Children.Add(qx_lab);

            Label tip_lab = new Label { Content = "实际流通股" + tip };
            DockPanel.SetDock(tip_lab, Dock.Top);
            dp.Children.Add(tip_lab);

            // The drawing depends on whether tip contains "增加", the word get_str writes for a
            // non-negative change, so rises and falls get different drawings.
            var iamge = new Image { Source = (ImageSource)(tip.Contains("增加") ? Theme.Drawings["DrawingGroup.L_BLUE"] : Theme.Drawings["DrawingGroup.L_RED"]) };

            var lab = new Label
            {
                Content = iamge,
                BorderThickness = new Thickness(1, 1, 1, 1),
                BorderBrush = Brushes.Transparent,
                ToolTip = dp,
                Padding = new Thickness(0, 0, 0, 0),
                Width = 13,
                Height = 13,
                Background = System.Windows.Media.Brushes.Transparent,
                HorizontalContentAlignment = HorizontalAlignment.Center,

            };

            return lab;
        }

        /// <summary>
        /// First walks every entry's sub_list to take out L entries from an earlier call. It then
        /// adds one L sub_data for each list element after the first, with a tip from that
        /// element's change and lasttime. Unlike the other parsers, L dates are not snapped to a
        /// bar. For elements dated A &lt; B &lt; C, markers land on B and C.
        /// </summary>
        private void calac_L_data(List<l_item_data> l_list)
        {
            lock (_sync)
            {
                foreach (var item in canvas_data_list)
                {
                    for (int i = 0; i < item.sub_list.Count; i++)
                    {
                        if (item.sub_list[i].sub_type == btntype.L)
                        {
                            item.sub_list.Remove(item.sub_list[i]);
                        }
                    }
                }

                for (int i = 0; i < l_list.Count; i++)
                {
                    // The last index is skipped because each pass reads element i + 1.
                    if (i + 1 >= l_list.Count)
                    {
                        continue;
                    }

                    // Only pt.X is used here, as the x position of a new entry.
                    Point pt = polyline_point_to_drawing_point(l_list[i + 1].time);

                    var canvas_find = canvas_data_list.Find((rep1) => { return rep1.time == l_list[i + 1].time; });
                    if (canvas_find != null)
                    {
                        canvas_find.sub_list.Add(new sub_data(btntype.L, get_str(l_list[i + 1].changed, l_list[i + 1].lasttime)));
                    }
                    else
                    {
                        canvas_data_list.Add(new canvas_data(l_list[i + 1].time, pt.X, btntype.L, get_str(l_list[i + 1].changed, l_list[i + 1].lasttime)));
                    }
                }
            }
        }

        /// <summary>
        /// Clears the canvas, sorts entries ascending so the MaxValue entry comes last, and builds
        /// one panel per entry. The big panel holds the first label; a collapsed small panel docked
        /// right holds the rest. An exception stops the rebuild and keeps whatever was added before
        /// it.
        /// </summary>
        private void do_effect(Security currentsecurity)
        {
            try
            {
                if (currentsecurity != _security)
                {
                    return;
                }

                // main_canva is cleared on every call, so every call rebuilds all markers from
                // canvas_data_list.
                overlapping_flag = 0;
                main_canva.Children.Clear();

                canvas_data_list.Sort((rep1, rep2) => { return rep1.time > rep2.time ? 1 : rep1.time == rep2.time ? 0 : -1; });

                List<time_data> stat = new List<time_data>();

                foreach (var item in canvas_data_list)
                {
                    // The red border behind a grouped entry is added to the canvas only for
                    // entries with more than one sub_data, and it becomes visible only for the
                    // daily period.
                    Border boder = new Border
                    {
                        Width = btn_width,
                        Height = btn_height,
                        Opacity = 1,
                        ClipToBounds = true,
                        Visibility = Visibility.Collapsed
                    };

                    BorderExtension.SetBackgroundKey(boder, BrushKeys.Red2);
                    if (candle_period == Periods.day)
                    {
                        boder.Visibility = Visibility.Visible;
                    }

                    // Z-index -10 keeps the border under the labels.
                    Panel.SetZIndex(boder, -10);

                    Point pt = polyline_point_to_drawing_point(item.time);

                    #region 求时间
                    // The bar date at the entry's index is recorded in stat to detect two entries
                    // landing on one bar.
                    var find_time = parent_canvas.axis_x.index_to_value((int)pt.Y);
                    #endregion

                    DockPanel big_dokpanle = new DockPanel
                    {
                        LastChildFill = true,
                        Background = System.Windows.Media.Brushes.Transparent
                    };

                    DockPanel small_dokpanle = new DockPanel
                    {
                        LastChildFill = true,
                        Background = System.Windows.Media.Brushes.Transparent,
                        Visibility = Visibility.Collapsed
                    };

                    // A normal entry sits margin_y from the top, centred on its bar, so x = 120
                    // gives a left edge of 112. The MaxValue issue-price entry is instead anchored
                    // 59 from the right and issue_position from the bottom.
                    if (item.time != DateTime.MaxValue)
                    {
                        Canvas.SetTop(big_dokpanle, margin_y);
                        Canvas.SetLeft(big_dokpanle, pt.X - btn_width / 2);
                    }
                    else
                    {
                        Canvas.SetBottom(big_dokpanle, issue_position);
                        Canvas.SetRight(big_dokpanle, 59);
                    }

                    DockPanel.SetDock(small_dokpanle, Dock.Right);
                    big_dokpanle.Children.Add(small_dokpanle);
                    main_canva.Children.Add(big_dokpanle);

                    // An entry with an empty sub_list keeps its empty panel and draws nothing.
                    if (item.sub_list.Count >= 1)
                    {
                        item.sort();

                        var cur = item.sub_list.First();
                        // If an earlier entry already claimed this bar and this entry leads with
                        // an L or Q marker, the entry is skipped; other leading types still draw
                        // on the shared bar. The panel added above stays on the canvas, empty.
                        if (stat.Find((re) => { return re.time == find_time; }) != null && (cur.sub_type == btntype.L || cur.sub_type == btntype.Q))
                            continue;
                        else
                        {
                            stat.Add(new time_data(find_time, cur.sub_type));

                            // The border sits at top 3, two pixels right of the panel's left edge.
                            Canvas.SetTop(boder, 3);
                            Canvas.SetLeft(boder, pt.X - btn_width / 2 + 2);

                            foreach (var i in item.sub_list)
                            {

                                Label ement_lab = get_btn(item.time, i.sub_type, i.tip);
                                if (ement_lab != null)
                                {
                                    // Only the first sub_data goes into the big panel; later ones
                                    // go into small_dokpanle, which appears on hover.
                                    if (i == item.sub_list[0])
                                    {
                                        int zindex = Panel.GetZIndex(big_dokpanle);

                                        // A grouped entry changes the first label: a Q label
                                        // switches to the QEX drawing, and the label gets the F2
                                        // background. Hovering shows the small panel and hides the
                                        // border, and leaving reverses both.
                                        if (item.sub_list.Count > 1)
                                        {

                                            if (i.sub_type == btntype.Q)
                                            {
                                                Image qxex_img = new Image
                                                {
                                                    Width = 13,
                                                    Height = 13,
                                                    Stretch = Stretch.Fill
                                                };
                                                qxex_img.Source = (ImageSource)Theme.Drawings["DrawingGroup.QEX"];
                                                ement_lab.Content = qxex_img;
                                                ement_lab.BorderThickness = ThickNessHelper.zero;
                                            }

                                            ement_lab.SetBackgroundKey(BrushKeys.F2);

                                            big_dokpanle.MouseEnter += (sender, e) =>
                                            {
                                                small_dokpanle.Visibility = Visibility.Visible;
                                                boder.Visibility = Visibility.Collapsed;
                                                // Near the plot's right edge the panel shifts left
                                                // so the expanded labels stay inside. With 3 labels
                                                // 13 wide and only 30 px left, the left edge becomes
                                                // pt.X − 8 − 26.
                                                if (parent_canvas.plot_area.BottomRight.X - pt.X < item.sub_list.Count * ement_lab.ActualWidth)
                                                {
                                                    Canvas.SetLeft(big_dokpanle, pt.X - btn_width / 2 - (item.sub_list.Count - 1) * ement_lab.ActualWidth);
                                                }
                                            };
                                            big_dokpanle.MouseLeave += (sender, e) =>
                                            {
                                                small_dokpanle.Visibility = Visibility.Collapsed;
                                                boder.Visibility = Visibility.Visible;
                                                // Leaving restores the centred left edge.
                                                Canvas.SetLeft(big_dokpanle, pt.X - btn_width / 2);
                                            };

                                            main_canva.Children.Add(boder);
                                        }

                                        // The hover raises the panel's z-index to 1000 so the
                                        // expanded labels cover their neighbours, and leaving
                                        // restores the value read before.
                                        big_dokpanle.MouseEnter += (sender, e) =>
                                        {
                                            Panel.SetZIndex(big_dokpanle, 1000);
                                        };
                                        big_dokpanle.MouseLeave += (sender, e) =>
                                        {
                                            Panel.SetZIndex(big_dokpanle, zindex);
                                        };


                                        // WPF throws when adding an element that already has a
                                        // parent, so the label is added only if it has none.
                                        if (!big_dokpanle.Children.Contains(ement_lab) && ement_lab.Parent == null)
                                        {
                                            big_dokpanle.Children.Add(ement_lab);
                                        }
                                    }
                                    else
                                    {
                                        // Labels in the small panel dock left with a 2 px gap,
                                        // which lines them up to the right of the first label.
                                        DockPanel.SetDock(ement_lab, Dock.Left);
                                        ement_lab.Margin = new Thickness(2, 0, 0, 0);

                                        if (!small_dokpanle.Children.Contains(ement_lab) && ement_lab.Parent == null)
                                        {
                                            small_dokpanle.Children.Add(ement_lab);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Maps each btntype to its label factory. Types with no branch return null, and do_effect
        /// skips them.
        /// </summary>
        Label get_btn(DateTime dt, btntype type, string tip)
        {
            if (type == btntype.Q)
            {
                return new_Q_lab(dt, tip);
            }
            else if (type == btntype.bang)
            {
                return new_bang_lab(dt);
            }
            else if (type == btntype.zhang)
            {
                return new_zhang_lab(dt);
            }
            else if (type == btntype.cai)
            {
                return new_cai_lab(dt);
            }
            else if (type == btntype.L)
            {
                return new_L_lab(dt, tip);
            }
            else if (type == btntype.FXJ)
            {
                // The text reads issue_price at draw time, so request_FXJ sets it before calling
                // do_effect.
                var label = new Label { Content = $"发行价:{issue_price}", Visibility = candle_period == Periods.day ? Visibility.Visible : Visibility.Collapsed, BorderThickness = new Thickness(1), Padding = new Thickness(4, 2, 4, 2) };

                label.SetBorderBrushKey(BrushKeys.L3);

                return label;
            }

            return null;
        }

        int get_canvas_index(btntype type)
        {
            if (type == btntype.Q)
            {
                return 6;
            }
            else if (type == btntype.bang)
            {
                return 5;
            }
            else if (type == btntype.zhang)
            {
                return 4;
            }
            else if (type == btntype.cai)
            {
                return 3;
            }
            else if (type == btntype.L)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Builds the L tip from lasttime as a year-month-day string, an increase or decrease word
        /// chosen by sign (zero counts as increase), and the size of the change. Below 10000 the
        /// exact share count is used. Otherwise it is truncated to units of 10000, so −25000
        /// becomes 2 with the decrease word.
        /// </summary>
        string get_str(long changed, DateTime lasttime)
        {
            // Integer division truncates, so 19999 also gives 1.
            long wan_dan = Math.Abs(changed) / 10000;
            if (Math.Abs(changed) < 10000)
            {
                return "较" + lasttime.ToString("yyyy年MM月dd日") + (changed >= 0 ? "增加" : "减少") + Math.Abs(changed) + "股";
            }
            else
            {
                return "较" + lasttime.ToString("yyyy年MM月dd日") + (changed >= 0 ? "增加" : "减少") + wan_dan + "万股";
            }


        }

        /// <summary>
        /// Stores the security name and sets Q_tabcontrol's Tag to "name(code)" on the UI thread; a
        /// reply without the current security is ignored.
        /// </summary>
        private void handle_quotation_code_name(ReplyData data)
        {
            var realtime = data as RealtimeReplyDataWithCache;

            if (!realtime.Data.ContainsKey(this._security))
            {
                return;
            }

            string code_name = realtime.Data[_security][QuoteFields.security_name].ValueAsString();
            _codename = code_name;

            Dispatcher.Invoke(() =>
            {
                Q_tabcontrol.Tag = code_name + "(" + _security.Code.ToString() + ")";
            });
        }

        /// <summary>
        /// Main entry, called with the chart's current security, geometry, period and L data. A
        /// period change triggers a fresh issue-price request even for the same security.
        /// </summary>
        public async void start_all_request(Security currentsecurity, ViewableModule parent_module, candle_series_data series_data, Period per, RightArgs _right, Dictionary<DateTime, L> dic_time_to_DQLTG, int cache_count)
        {
            stick_width = series_data.stick_width;
            stick_interval = series_data.stick_interval;

            // request_FXJ compares against candle_period, so the period is stored before that
            // call.
            if (candle_period != per)
            {
                candle_period = per;

                request_FXJ(currentsecurity, parent_module, cache_count);
            }

            // Other markets, or a hidden control, clear the markers. Other markets still record the
            // security, so returning to a supported one counts as a switch; a hidden control records
            // none, so showing it again loads the security's data.
            if (!(currentsecurity.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk, Markets.ShanghaiFund, Markets.ShenzhenFund)) || !IsVisible)
            {
                main_canva.Children.Clear();
                _security = IsVisible ? currentsecurity : Security.BadSecurity;
                return;
            }

            // On a security switch, the lists and tables are cleared, the strip is repositioned
            // and the name is loaded. Then L markers are computed and the four request methods
            // start. Being async void, they run concurrently, and each redraws when its reply
            // arrives, in any order.
            if (_security != currentsecurity)
            {
                canvas_data_list.Clear();

                // The top margin puts the strip canvas_height above the plot bottom, so a bottom
                // at 400 gives a top margin of 377.
                Margin = new Thickness(0, _parent_canvas.plot_area.BottomLeft.Y - canvas_height, 0, 0);
                _security = currentsecurity;
                qxzl_item_data_list.Clear();
                cai_item_data_list.Clear();
                L_item_data_list.Clear();

                cai_datatable.Rows.Clear();
                qxzl_datatable.Rows.Clear();
                psgss_datatable.Rows.Clear();

                var fields = new List<QuoteField>()
                {
                    QuoteFields.security_name,
                };
                var rollinginfo = new RealtimeReplyDataWithCache(await DataCenterExtension.RequestRealTimeV2WithCache(Sdk.NewProtocol.DataCenter, new List<Security> { currentsecurity }, fields));
                handle_quotation_code_name(rollinginfo);

                overlapping_flag = 0;
                // L markers come from the caller's dictionary, not from a request, so they are in
                // place before any reply redraws.
                Draw_L(currentsecurity, dic_time_to_DQLTG);
                request_FXJ(currentsecurity, parent_module, cache_count);
                request_bang(currentsecurity, parent_module);
                request_zhang(currentsecurity, parent_module);
                request_cai(currentsecurity, parent_module);
                request_Q(currentsecurity, parent_module);
            }
            else
            {
                // For the same security, only L markers are recomputed from the new dictionary.
                // The redraw uses the new geometry and reuses entries stored from earlier replies.
                Draw_L(currentsecurity, dic_time_to_DQLTG);

                do_effect(currentsecurity);
            }
        }

        /// <summary>
        /// Removes drawn markers and entries but keeps _security. The next start_all_request for
        /// the same security therefore takes the redraw path, where only L markers are rebuilt.
        /// </summary>
        public void ClearDraw()
        {
            main_canva.Children.Clear();
            canvas_data_list.Clear();
        }

        private void init_data_grid(DataGrid datagrid, DataTable datatable, string type)
        {
            datagrid.IsReadOnly = true;
            datagrid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
            datagrid.AutoGenerateColumns = true;
            datagrid.SelectionMode = DataGridSelectionMode.Single;
            datagrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            DataGridExtension.SetBackgroundKey(datagrid, BrushKeys.F1);
            if (type == "qxzl")
            {
                datagrid.GridLinesVisibility = DataGridGridLinesVisibility.None;
                datagrid.HeadersVisibility = DataGridHeadersVisibility.None;
            }
            else if (type == "cai")
            {
                datagrid.GridLinesVisibility = DataGridGridLinesVisibility.All;
                datagrid.HeadersVisibility = DataGridHeadersVisibility.All;

                // The double-click closes the hosting WeldalioWindow if there is one, then calls
                // WinApi.keybd_event with 121, and marks the click handled.
                datagrid.PreviewMouseDoubleClick += (sender, e) =>
                {
                    WeldalioWindow hevowindow = datagrid.Parent as WeldalioWindow;
                    if (hevowindow != null)
                    {
                        hevowindow.Close();
                    }
                    WinApi.keybd_event(121, 0, 0, 0);
                    e.Handled = true;
                };
            }
            else if (type == "psgss")
            {
                datagrid.GridLinesVisibility = DataGridGridLinesVisibility.None;
                datagrid.HeadersVisibility = DataGridHeadersVisibility.All;
            }
            datagrid.BorderThickness = new Thickness(0, 1, 1, 0);

            // Each generated column is replaced by a text column bound to the same name. Its
            // header is centred, and its foreground is bound through event_color_convert with
            // type_id 0.
            datagrid.AutoGeneratingColumn += (sender, e) =>
            {
                var dc = new DataGridTextColumn();

                Style cellStyle = Theme.MakeCellStyleCopy();
                var textBlockStyle = new Style { TargetType = typeof(TextBlock) };
                textBlockStyle.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));

                dc.Binding = new Binding(e.PropertyName);

                var header = new DataGridColumnHeader
                {
                    Content = e.PropertyName,
                    HorizontalContentAlignment = HorizontalAlignment.Center
                };
                // Width and alignment are chosen by column name; an unmatched name keeps default
                // width and alignment.
                if (e.PropertyName == _TITLE)
                {
                    textBlockStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                    dc.Width = 220;
                }
                else if (e.PropertyName == _TIME)
                {
                    dc.Width = 120;
                    textBlockStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                }
                else if (e.PropertyName == _QXZL)
                {
                    textBlockStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                    dc.Width = 370;
                }
                else if (e.PropertyName == _DATE)
                {
                    textBlockStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                    dc.Width = 90;
                }
                else if (e.PropertyName == _COUNT)
                {
                    textBlockStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                    dc.Width = 80;
                }
                else if (e.PropertyName == _RATIO)
                {
                    textBlockStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                    dc.Width = 80;
                }
                else if (e.PropertyName == _TYPE)
                {
                    textBlockStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                }
                dc.Header = header;
                Binding binding_color = new Binding(e.PropertyName);
                var t = new event_color_convert();
                binding_color.Converter = t;
                t.type_id = 0;
                cellStyle.Setters.Add(new Setter(DataGridCell.ForegroundProperty, binding_color));



                dc.CellStyle = cellStyle;
                dc.ElementStyle = textBlockStyle;
                e.Column = dc;
            };

            datagrid.SizeChanged += (sender, e) =>
            {
                // Row height stretches so whole rows fill the grid. An ActualHeight of 112 leaves
                // 110, 110/25 gives 4 rows and RowHeight becomes 27.5. Under 25 px the row count
                // is 0 and the height is left alone, avoiding division by zero.
                var newheight = datagrid.ActualHeight - 2;
                if ((int)(newheight / row_height) != 0)
                {
                    datagrid.RowHeight = newheight / (int)(newheight / row_height);
                }
            };
            datagrid.ItemsSource = datatable.DefaultView;
        }

        /// <summary>
        /// Adds ChartItemDataValue columns per type: title and time for "cai", one text column for
        /// "qxzl", four columns for "psgss".
        /// </summary>
        private void init_data_table(DataTable datatable, string type)
        {
            if (type == "cai")
            {
                var dc = new DataColumn(_TITLE, typeof(ChartItemDataValue));
                datatable.Columns.Add(dc);
                var dc1 = new DataColumn(_TIME, typeof(ChartItemDataValue));
                datatable.Columns.Add(dc1);
            }
            else if (type == "qxzl")
            {
                var dc2 = new DataColumn(_QXZL, typeof(ChartItemDataValue));
                datatable.Columns.Add(dc2);
            }
            else if (type == "psgss")
            {
                var dc2 = new DataColumn(_DATE, typeof(ChartItemDataValue));
                datatable.Columns.Add(dc2);
                var dc3 = new DataColumn(_COUNT, typeof(ChartItemDataValue));
                datatable.Columns.Add(dc3);
                var dc4 = new DataColumn(_RATIO, typeof(ChartItemDataValue));
                datatable.Columns.Add(dc4);
                var dc5 = new DataColumn(_TYPE, typeof(ChartItemDataValue));
                datatable.Columns.Add(dc5);
            }
            datatable.Rows.Clear();
        }

        /// <summary>
        /// Writes one row per item in list order, using the same row-indexing rule and rebinding as
        /// init_q_data.
        /// </summary>
        private void fill_qxzl_data_to_dable(List<qxzl_item_data> qxzl_list)
        {
            var num = 0;
            qxzl_datagrid.ItemsSource = null;
            foreach (var rep in qxzl_list)
            {
                qxzl_datatable.Rows.Add();
                qxzl_datatable.Rows[num][_QXZL] = new ChartItemDataValue(rep.text, BrushKeys.C2);
                num++;
            }
            qxzl_datagrid.ItemsSource = qxzl_datatable.DefaultView;
        }

        /// <summary>
        /// Under _sync, writes each report row's title and its date formatted yyyy-MM-dd, then
        /// rebinds cai_datagrid.
        /// </summary>
        private void fill_cai_data_to_table()
        {
            lock (_sync)
            {
                var num = 0;
                cai_datagrid.ItemsSource = null;
                foreach (var rep in cai_item_data_list)
                {
                    cai_datatable.Rows.Add();
                    var dr = cai_datatable.Rows[num];

                    insert_to_dr(dr, rep.title, rep.time.ToString("yyyy-MM-dd"), rep.url);

                    num++;
                }
                cai_datagrid.ItemsSource = cai_datatable.DefaultView;
            }
        }

        /// <summary>
        /// Only the title and time columns exist in cai_datatable, so these two are the only cells
        /// set.
        /// </summary>
        void insert_to_dr(DataRow dr, string title, string time, string url)
        {
            dr[_TITLE] = new ChartItemDataValue(title, BrushKeys.C2);
            dr[_TIME] = new ChartItemDataValue(time, BrushKeys.C2);
        }
        /// <summary>
        /// 将数据坐标转换为画图坐标
        /// </summary>
        /// <param name="dt">处理数据实体</param>
        /// <returns>画图坐标</returns>
        public Point polyline_point_to_drawing_point(DateTime dt)
        {
            // The returned Point carries the x pixel in X and the bar index in Y.
            Point leftTop = parent_canvas.plot_area.TopLeft;

            int position = parent_canvas.axis_x.value_to_index1(dt);

            // The MaxValue sentinel maps to the plot's right edge with the count of axis times as
            // its index.
            if (dt == DateTime.MaxValue)
            {
                return new Point(parent_canvas.plot_area.BottomRight.X, parent_canvas.axis_x.get_list_times().Count);
            }

            // A date not on the axis gets x 10000 and index −1; the snapping code treats −1 as no
            // bar.
            if (position == -1)
            {
                return new Point(10000, position);
            }
            else
            {
                // For index 3, width 5, gap 2 and default margin 4, this gives 3 × 7 + 4 + 2.5 =
                // 27.5, which passes through fix_position_value and is then offset by the plot's
                // left edge.
                return new Point(Misc.fix_position_value(position * (stick_width + stick_interval) + parent_canvas.default_margin_x + stick_width / 2) + leftTop.X, position);
            }
        }

        int visable_count()
        {
            return parent_canvas.axis_x.get_count();
        }

        /// <summary>
        /// Minute periods are formatted through Sdk.Helpers.to_garvitia_time; every other period
        /// yields the date as yyyyMMdd.
        /// </summary>
        public string get_end_time_by_period(DateTime date_time, Period candle_period)
        {
            if (candle_period == Periods.one_min || candle_period == Periods.five_min || candle_period == Periods.fifteen_min || candle_period == Periods.thirty_min || candle_period == Periods.sixty_min)
            {
                return Sdk.Helpers.to_garvitia_time(date_time).ToString();
            }

            return date_time.ToString("yyyyMMdd");
        }



    }
}
