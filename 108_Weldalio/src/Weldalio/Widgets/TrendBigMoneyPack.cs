/*
 * Draws a one-line "主力净额" subchart for a security, kept in step with the main trend series of its
 * chart group, which is found through m_group_manager_id. update_request_reply_from_main_series
 * picks one of two paths. For super users, request_diff_data builds a cumulative per-minute diff
 * series from transaction detail, keeps it in a daily XML cache file, and then calls ReqBollData
 * to add ±30 columns from a Bollinger middle band. For everyone else, request_data turns trend
 * replies into a net-money line. Both paths copy axis settings from the main series and refill
 * kdj_dic, which UpdateTitleData and summary_from_position read to label the title bar and the
 * hover readout.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Linq.Expressions;
using System.IO;
using System.Xml.Serialization;
using System.Globalization;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Core.Auth.V1;
using RuntimeMonitor = Weldalio.Common.RuntimeMonitor;

namespace Weldalio.Widgets {
    /// <summary>
    /// Every request path copies x scales, auction flags and multi-day settings from the group's
    /// main series, which it casts to TrendAndMaPack and TrendBasePack. The group's main series
    /// must therefore be of those types before any refresh runs.
    /// </summary>
    public class TrendBigMoneyPack : TrendBasePack {

        /// <summary>
        /// 记录上次请求时间
        /// </summary>
        public DateTime pre_request_tick_count;
        /// <summary>
        /// Latest minute held in DicTimeToDiff. The default DateTime means nothing is known yet, so
        /// request_diff_data starts its window at 9:30. Otherwise it starts three minutes before
        /// this value.
        /// </summary>
        private DateTime last_time;
        /// <summary>
        /// Set while a full, non-push load is in progress. Push calls to request_diff_data return
        /// at once while it is true. It is cleared on an error reply, after the first load when
        /// there is no cache file, and at the end of request_diff_data.
        /// </summary>
        private bool is_requset_not_complete;
        /// <summary>
        /// The list stays empty, so no pre-request fields are asked for.
        /// </summary>
        public override List<QuoteField> get_pre_request_fields() {
            return pre_request_fields;
        }

        /// <summary>
        /// These are the same eight buy and sell money fields that the Level-2 branch of
        /// request_data requests. That branch builds its own set rather than reading this list.
        /// </summary>
        public List<QuoteField> get_mulity_request_fields() {
            return mulity_request_fields;
        }
        public override List<Field> get_request_fields() {
            return request_fields;
        }


        /// <summary>
        /// The pack has no adjustable parameters, so the defaults, the shown flags and the colors
        /// are all empty lists.
        /// </summary>
        public override List<int> get_default_param() {
            //返回默认参数的list
            return new List<int>();
        }


        public override List<int> get_default_show() {
            //返回默认参数的list
            return new List<int>();
        }


        public override List<string> get_default_color() {
            //返回默认参数的list
            return new List<string>();
        }


        /// <summary>
        /// Reports false for any list, including an empty one.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param) {
            return false;
        }
        /// <summary>
        /// The setter ignores assigned values, so the name is fixed.
        /// </summary>
        public override string pack_name {
            get {
                return "主力净额";
            }
            set { }
        }


        public override string display_name {
            get {
                return "主力净额";
            }
            set { }
        }
        /// <summary>
        /// Maps each plotted minute to its drawn value. Sorted order lets the title code take the
        /// last two keys as the latest and previous minutes. Both request paths clear it before
        /// refilling, so minutes that are no longer plotted do not linger in the hover text.
        /// </summary>
        SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();

        readonly List<QuoteField> pre_request_fields = new List<QuoteField>();
        readonly List<QuoteField> mulity_request_fields = new List<QuoteField>() {
            QuoteFields.BIGBUYMONEY1, QuoteFields.BIGBUYMONEY2, QuoteFields.P_BIGBUYMONEY1, QuoteFields.P_BIGBUYMONEY2,
            QuoteFields.BIGSELLMONEY1, QuoteFields.BIGSELLMONEY2, QuoteFields.P_BIGSELLMONEY1, QuoteFields.P_BIGSELLMONEY2
        };

        readonly List<Field> request_fields = new List<Field>();
        readonly List<Field> subscription_fields = new List<Field>();

        /// <summary>
        /// 分时主力
        /// </summary>
        polyline_series_arrow k_series = new polyline_series_arrow();


        /// <summary>
        /// 布林
        /// </summary>
        column_series co_series = new column_series {
            family = chart_family.multi_arrows
        };

        /// <summary>
        /// The two auction series are given empty or shared data on every refresh, so they draw no
        /// values from this pack's replies. The Kcb series only receives begin and end times.
        /// </summary>
        auction_series bid_series = new auction_series();
        kcb_auction_series kcb_series = new kcb_auction_series();

        /// <summary>
        /// This one instance is handed to kcb_series on every refresh instead of a new object each
        /// time.
        /// </summary>
        kcb_auction_series_data kcb_series_data = new kcb_auction_series_data();

        /// <summary>
        /// Candle fields that ReqBollData requests; it reads close and date_time back from each
        /// bar.
        /// </summary>
        List<QuoteField> fields = new List<QuoteField>() { QuoteFields.close, QuoteFields.date_time };

        /// <summary>
        /// Minute to cumulative diff for today. It is serialized with XmlSerializer to
        /// users\public\TransDetail\&lt;yyyyMMdd&gt;\&lt;security&gt;.dat and read back on the next
        /// full load.
        /// </summary>
        SerializableDictionary<DateTime, int> DicTimeToDiff = new SerializableDictionary<DateTime, int>();

        //主力净额只有正负两轴
        List<KeyValuePair<int, int>> list_min_max =  new List<KeyValuePair<int, int>>();

        /// <summary>
        /// k_series is added as the canvas's main series and is the first entry of list_series. The
        /// later code that copies list_series[0].series_pen relies on that order.
        /// </summary>
        public TrendBigMoneyPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            :  base(chart_navi) {

            parent_chart_navi = chart_navi;
            parent_canvas.add_series(k_series, true);
            parent_canvas.add_series(bid_series, false);
            parent_canvas.add_series(kcb_series, false);
            k_series.name = "主力净额";
            list_series.Add(k_series);

            k_series.series_pen = Weldalio.UI.Theme.Pens.MakePen(Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(0));
             
            m_group_manager_id = group_manager_id;

            _is_main_serise_in_group = is_main_series_in_group;

            // Only the auction series receives these grid and type settings; its data is reset to
            // empty on each refresh.
            bid_series.grid_lines_y_ratios = 3;
            bid_series.type = 2;

            // Recalculating the y divisions before re-plotting keeps the grid at about 30 px per
            // division after a resize. A hidden canvas is skipped until it is shown again.
            parent_canvas.SizeChanged += (sender, e) => {
                if (parent_canvas.IsVisible) {
                    cal_y_axis_count();
                    parent_canvas.re_plot_all_serieses();
                }
            };
            // Only super users get the Bollinger column series and the double-click cache reset.
            // This matches the super-user branch in update_request_reply_from_main_series.
            if (RuntimeMonitor.Current.IsSuperUsers()) {
                parent_canvas.add_series(co_series, false);
                list_series.Add(co_series);

                // A double click deletes today's cache file for this security and clears the
                // in-memory series. The next load then starts again from 9:30 instead of merging
                // with the old cache. Delete failures, such as a locked file, are ignored.
                parent_canvas.MouseLeftButtonDown += (sender,e) => {
                    if (e.ClickCount > 1) {
                        DicTimeToDiff = new SerializableDictionary<DateTime, int>();
                        last_time = new DateTime();
                        // This path must match the one built in request_diff_data, or the reset
                        // would delete a different file than the one that is later read.
                        string file_path = AppDomain.CurrentDomain.BaseDirectory + "users\\public\\TransDetail\\" + DateTime.Today.Date.ToString("yyyyMMdd") + "\\" + Security + ".dat";
                        if (System.IO.File.Exists(file_path)) {
                            try {
                                System.IO.File.Delete(file_path);
                            }catch(Exception) { }
                        }
                    }
                };
            }
        }

        /// <summary>
        /// The base class handles the line series; the auction series needs its own theme call.
        /// </summary>
        public override void DoThemeColorChanged() {
            base.DoThemeColorChanged();
            bid_series.DoThemeColorChanged();
        }

        public override void update_pre_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal) {

        }

        /// <summary>
        /// async void, so callers cannot await it and exceptions after the first await do not reach
        /// them. It returns quietly when the group is missing, the group has no main series, a push
        /// comes within 30 s of the last good reply, or the reply is null or bad.
        /// </summary>
        private async void request_data(bool is_push) {
            GroupGather g;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out g)) {
                if (g.main_serise == null)
                    return;
                // 1 means a single-day trend. Any other value makes the code below merge this
                // reply with the main series' cached multi-day data.
                int mulity_day_trend_count = (g.main_serise as TrendAndMaPack).mulity_day_trend_count;

                TrendReplyData rsp = null;
                if (is_push) {
                    TimeSpan ts = DateTime.Now - pre_request_tick_count;
                    if (ts.TotalSeconds <= 30)
                        return;
                }
                // Level-2 users get eight big-order money fields under one request code. Others
                // get the single big_trade_money field under another code. Each branch builds its
                // own field collection.
                bool is_level2 = NewProtocol.CurrentToken.AuthPassport.IsLevel2();
                if (is_level2) {
                    var fields = new HashSet<QuoteField>() { QuoteFields.BIGBUYMONEY1, QuoteFields.BIGBUYMONEY2, QuoteFields.P_BIGBUYMONEY1, QuoteFields.P_BIGBUYMONEY2,
                        QuoteFields.BIGSELLMONEY1, QuoteFields.BIGSELLMONEY2, QuoteFields.P_BIGSELLMONEY1, QuoteFields.P_BIGSELLMONEY2
                    };
                    var rsp_v2 = await NewProtocol.DataCenter.RequestTrendV2(207, _security, "0",fields);
                    // The reply is converted on the thread pool so parsing does not run on the
                    // caller's context.
                    rsp = await Task.Run(() => { return new TrendReplyData(rsp_v2); });
                }
                else {
                    var fields = new List<QuoteField>() { QuoteFields.big_trade_money };
                    var rsp_v2 = await NewProtocol.DataCenter.RequestTrendV2(307, _security, "0",fields);
                    rsp = await Task.Run(() => { return new TrendReplyData(rsp_v2); });
                }
               

                if (rsp == null || rsp.IsBad()) {
                    return;
                }

                // Stamped only after a usable reply, so failed requests do not hold off the next
                // push.
                pre_request_tick_count = DateTime.Now;

                TrendReplyData rsp2 = null;
                List<TrendReplyDataItem> data = null;                
                // In the multi-day case the flag starts true. It flips to false if any reply
                // item's time matches a cached item that already has BIGBUYMONEY1. For example, if
                // a reply minute at 09:31 is already present in the cache with that field, the
                // cached data is used alone. Otherwise the cache and the reply are unioned.
                if(mulity_day_trend_count == 1) {
                    data = rsp.data;
                    rsp2 = rsp;
                }else { 

                    rsp2 = (g.main_serise as TrendBasePack).group_trend_data_cache_dic;
                    if (rsp2 == null)
                        return;
                    bool has_unrequest_or_unreceive = true;
                    foreach(var item1 in rsp.data) {
                        foreach(var item2 in rsp2.data) {
                            if(item1.date_time == item2.date_time && item2.field_values.ContainsKey(Weldalio.Core.QuoteFields.BIGBUYMONEY1)) {
                                has_unrequest_or_unreceive = false;
                                break;
                            }
                        }
                    }
                    if (has_unrequest_or_unreceive)
                        data = rsp2.data.Union(rsp.data).ToList();
                    else
                        data = rsp2.data;
                }

                // The auction flags and area come from the main series so both charts leave the
                // same space for the auction region.
                parent_canvas.has_jihe = (g.main_serise as TrendAndMaPack).parent_canvas.has_jihe;
                parent_canvas.jihe_area = (g.main_serise as TrendAndMaPack).parent_canvas.jihe_area;
                parent_canvas.has_kcb_jihe = (g.main_serise as TrendAndMaPack).parent_canvas.has_kcb_jihe;

                // Cleared before the loop so the hover table only holds minutes from this reply.
                kdj_dic.Clear();

                var s1 = new polyline_series_data();

                //科创板
                if (SecurityToBlock.instance.IsCYB_KCB(_security) && parent_canvas.has_kcb_jihe) {

                    // Year 1 is the default DateTime, so the session bounds are parsed only until
                    // both are set. Fields 4 and 5 of the comma list are read with the
                    // yyyyMMddHHmm pattern. A begin of 09:15 and an end of 09:25 on the same day
                    // give total_seconds 600. A failed parse leaves DateTime.MinValue, which keeps
                    // the check true for the next call.
                    if (kcb_series.begin_time.Year == 1 || kcb_series.end_time.Year == 1) {
                        string[] param_list = time_zone_market_info_service.instance.GetAuctiontimeSession(_security).Split(new char[] { ',' });

                        if(param_list.Length >= 6) {
                            string kcb_be_string = param_list[4];
                            string kcb_en_string = param_list[5];
                            try {
                                DateTime kcb_bt = new DateTime();
                                DateTime.TryParseExact(kcb_be_string, "yyyyMMddHHmm", CultureInfo.CurrentCulture, DateTimeStyles.None, out kcb_bt);

                                DateTime kcb_et = new DateTime();
                                DateTime.TryParseExact(kcb_en_string, "yyyyMMddHHmm", CultureInfo.CurrentCulture, DateTimeStyles.None, out kcb_et);

                                TimeSpan begintime = new TimeSpan(kcb_bt.Ticks);
                                TimeSpan endtime = new TimeSpan(kcb_et.Ticks);

                                kcb_series.total_seconds = endtime.Subtract(begintime).TotalSeconds;
                                kcb_series.begin_time = kcb_bt;
                                kcb_series.end_time = kcb_et;
                            }catch(Exception e) { }
                        }
                    }
                }
                // With no extended data the line gets one NaN point at the current time. The
                // auction series are reset, and the x scales are still copied so the empty chart
                // lines up with the main series. The edit-mode pair with finally keeps the canvas
                // from being left in edit mode if an assignment throws.
                if (rsp2 == null || rsp2.data_ex == null || rsp2.data_ex.Count <= 0) {
                    s1.points.Clear();
                    s1.points.Add(new polyline_point(double.NaN, DateTime.Now));

                    parent_canvas.BeginEditMode();
                    try {
                        k_series.series_data = s1;
                        bid_series.series_data = new acuction_series_data();
                        kcb_series.series_data = kcb_series_data;
                        parent_canvas.axis_x.set_scales((g.main_serise as TrendBasePack).trend_asix_scales);
                    } finally {
                        parent_canvas.EndEditMode();
                    }
                    UpdateTitleData();
                    return;
                }

                // Copying the main series' x scales first ensures that the item times checked in
                // the loop below map onto the same axis positions.
                parent_canvas.axis_x.set_scales((g.main_serise as TrendBasePack).trend_asix_scales);
                parent_canvas.axis_x.is_mulity_trend = (g.main_serise as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;
                parent_canvas.axis_x.mulity_count = (g.main_serise as TrendAndMaPack).parent_canvas.axis_x.mulity_count;
                // Trading sessions are applied only for single-day display. Multi-day axes keep
                // the settings copied from the main series.
                if (!parent_canvas.axis_x.is_mulity_trend || parent_canvas.axis_x.mulity_count == 1)
                {
                    if (_security.Market.Info.TradeTime != null)
                    {
                        parent_canvas.axis_x.set_trading_session_collection(_security.Market.Info.TradeTime);
                    }
                }
                parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());
                // The axes and grid have already been updated when this returns, but the line
                // keeps its previous data.
                if (data == null)
                    return;
                // Only items whose time appears in the main series' x scales are plotted. The
                // per-item catch drops an item that throws, for example a Level-2 item that has
                // BIGBUYMONEY1 and BIGBUYMONEY2 but lacks one of the other six keys.
                foreach (var item in data) {
                    try {
                        if ((g.main_serise as TrendBasePack).trend_asix_scales.Contains(item.date_time))
                        {
                            if (is_level2)
                            {
                                if (item.field_values.ContainsKey(QuoteFields.BIGBUYMONEY1) && item.field_values.ContainsKey(QuoteFields.BIGBUYMONEY2))
                                {
                                    var buy1 = item.field_values[QuoteFields.BIGBUYMONEY1].ValueAsDouble();
                                    var buy2 = item.field_values[QuoteFields.BIGBUYMONEY2].ValueAsDouble();
                                    var buy1_p = item.field_values[QuoteFields.P_BIGBUYMONEY1].ValueAsDouble();
                                    var buy2_p = item.field_values[QuoteFields.P_BIGBUYMONEY2].ValueAsDouble();
                                    var sell1 = item.field_values[QuoteFields.BIGSELLMONEY1].ValueAsDouble();
                                    var sell2 = item.field_values[QuoteFields.BIGSELLMONEY2].ValueAsDouble();
                                    var sell1_p = item.field_values[QuoteFields.P_BIGSELLMONEY1].ValueAsDouble();
                                    var sell2_p = item.field_values[QuoteFields.P_BIGSELLMONEY2].ValueAsDouble();

                                    // Net money is the four buy fields minus the four sell fields.
                                    // Buys of 10, 20, 5, 5 and sells of 8, 12, 4, 6 give 40 − 30 =
                                    // 10.
                                    var jghe = buy1 + buy2 + buy1_p + buy2_p - sell1 - sell2 - sell1_p - sell2_p; 
                                    s1.points.Add(new polyline_point(jghe, item.date_time));

                                    kdj_item_data kdj_info = new kdj_item_data();
                                    kdj_info.k_value = jghe;
                                    kdj_dic[item.date_time] = kdj_info;

                                }
                            }
                            else
                            {
                                if (item.field_values.ContainsKey(QuoteFields.big_trade_money))
                                {
                                    double cj = item.field_values[QuoteFields.big_trade_money].ValueAsDouble();
                                    s1.points.Add(new polyline_point(cj, item.date_time));

                                    kdj_item_data kdj_info = new kdj_item_data();
                                    kdj_info.k_value = cj;
                                    kdj_dic[item.date_time] = kdj_info;
                                }
                            }
                        }
                    } catch (Exception) {
                    }
                }

                // A NaN extreme, as with no points, becomes 0. This path sets no minimum span,
                // unlike the ±30 floor in request_diff_data.
                double low = s1.lowest;
                double high = s1.highest;
                low = double.IsNaN(low) ? 0 : low;
                high = double.IsNaN(high) ? 0 : high;
                
                parent_canvas.axis_y.set_single_range(low, high);
                parent_canvas.axis_y.unit_scale = 1;
                parent_canvas.axis_y.show_unit = true; //显示轴单位
                // list_series[0] is k_series itself, so this keeps the palette pen set in the
                // constructor.
                k_series.series_pen = list_series[0].series_pen;
                k_series.series_data = s1;

                bid_series.series_data = new acuction_series_data();
                kcb_series.series_data = kcb_series_data;
                UpdateTitleData();
            }
        }

        /// <summary>
        /// 请求布林数据  成交量为主的那根柱子 颜色显示
        /// </summary>
        async void ReqBollData() {
            // The columns are cleared before the await, so nothing old is shown while the candle
            // request is pending. Bars are requested for one-minute periods with no rights
            // adjustment, and the method returns with empty columns if none come back.
            column_series_data s1 = new column_series_data();
            this.co_series.series_data = s1;
            CandleReplyDataV2 rsp_v2 = new CandleReplyDataV2(await NewProtocol.DataCenter.RequestCandleV2(_security, Weldalio.Core.Periods.one_min, 
                261, "0", fields, new RightArgs { Status = RightStatus.no_right, IsVolumeExclude = false }),
                 Weldalio.Core.Periods.one_min, null);            
            if (rsp_v2.data.Count == 0)
                return;

            var s2 = new List<double>();
            var bol_s1_rev = new List<DateTime>();

            foreach (var prices in rsp_v2.data) {
                FieldValue time_value;
                prices.TryGetValue(QuoteFields.date_time, out time_value);
                FieldValue close_value;
                prices.TryGetValue(QuoteFields.close, out close_value);

                // The time field is a Unix timestamp converted through WeldalioHelper. The list
                // positions of s2 and bol_s1_rev stay paired for the index loop below.
                DateTime dtm = WeldalioHelper.UnixTimeStampToDateTime(time_value.ValueAsInt64());
                s2.Add(close_value.ValueAsDouble());
                bol_s1_rev.Add(dtm);
            }
            if(s2.Count > 0) {
                var datas = s2.ToArray();
                var md = new double[s2.Count];
                var up = new double[s2.Count];
                var dn = new double[s2.Count];
                // get_boll_data fills the middle, upper and lower arrays for a 20-bar window with
                // a width of 2. Only md is read below.
                Weldalio.Sdk.Misc.formulas.get_boll_data(datas, md, up, dn, 20, 2);
                for (var i = 0; i < s2.Count; i++) {
                    var dt = bol_s1_rev[i];
                    // Bars from earlier days only feed the 20-bar window. Only bars on the
                    // server's current date are drawn: a column from 0 up to 30 when the close is
                    // at or above the middle band, and from 0 down to −30 otherwise.
                    if (dt.Date == Weldalio.Core.DataCenter.Current.ServerTimeV2.Date) {
                        if (s2[i] >= md[i])
                            s1.points.Add(new column_point(30, 0, dt, 30, ""));
                        else
                            s1.points.Add(new column_point(0, -30, dt, -30, ""));
                    }
                }
            }
            this.co_series.series_data = s1;
        }

        /// <summary>
        /// Throttled and guarded. A push is dropped while a full load is in progress or within 2 s
        /// of the last write. A push always merges new minutes into DicTimeToDiff, while a non-push
        /// call reloads from the cache file first. The cache directory for today is created even
        /// when the call later returns early.
        /// </summary>
        private async void request_diff_data(bool is_push) {
            if (is_push && is_requset_not_complete)
                return;
            string file_path = AppDomain.CurrentDomain.BaseDirectory + "users\\public\\TransDetail\\" + DateTime.Today.Date.ToString("yyyyMMdd") + "\\";
            if (!Directory.Exists(file_path))
            {
                Directory.CreateDirectory(file_path);
            }
            file_path = file_path + Security + ".dat";
            try {
                bool HasRequestDiff = false;
                GroupGather g;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out g)) {
                    if (g.main_serise == null)
                        return;
                    int mulity_day_trend_count = (g.main_serise as TrendAndMaPack).mulity_day_trend_count;

                    // Marking a push as HasRequestDiff makes its reply merge into the existing
                    // dictionary instead of replacing it.
                    if (is_push)
                    {
                        TimeSpan ts = DateTime.Now - pre_request_tick_count;
                        if (ts.TotalSeconds <= 2)
                            return;
                        HasRequestDiff = true;
                    }
                    else
                    {
                        // A full load blanks the line and the columns at once. The series are then
                        // rebuilt from the cache file, if any, plus the reply.
                        var s0 = new polyline_series_data();
                        k_series.series_data = s0;
                        co_series.series_data = new column_series_data();

                        //读入历史数据  存入文件
                        last_time = new DateTime();
                        DicTimeToDiff = new SerializableDictionary<DateTime, int>();
                        if (File.Exists(file_path))
                        {
                            // FileMode.Open throws when the file vanishes between the Exists check
                            // and the open. The outer catch then ends the call without drawing.
                            using (FileStream fs = new FileStream(file_path, FileMode.Open)) {
                                XmlSerializer xs = new XmlSerializer(typeof(SerializableDictionary<DateTime, int>));
                                DicTimeToDiff = (SerializableDictionary<DateTime, int>)xs.Deserialize(fs);
                            }
                            // The last key read back becomes last_time, so the request below only
                            // fetches from three minutes before it.
                            last_time = DicTimeToDiff.Keys.ToList().Last();
                            HasRequestDiff = true;
                        }
                        is_requset_not_complete = true;
                    }

                    List<QuoteField> request_fields = new List<QuoteField>() { QuoteFields.trade_time, QuoteFields.QZXCJL, QuoteFields.QZXCCBHL };

                    // The window is 9:30 to 15:00 of the local date. With last_time at 10:42 the
                    // request begins at 10:39, so the last cached minutes are fetched again and
                    // overwritten by the merge.
                    DateTime endtime = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 15, 0, 0);
                    DateTime begintime = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 9, 30, 0);

                    if (last_time != new DateTime()) {
                        begintime = last_time.AddMinutes(-3);
                    }
                    TransactionDetailReplyData rsp2 = null;
                    // Both the full-load path and the push path reach here with this condition
                    // true, so rsp2 is set before the merge uses it.
                    if(is_requset_not_complete || is_push) {
                        var trans_rsp = await NewProtocol.DataCenter.RequestTransactionDetailV2(_security, request_fields, begintime, endtime);
                        rsp2 = new TransactionDetailReplyData(trans_rsp, true);
                        // The return skips the flag reset at the end of the method, so the flag is
                        // cleared here. Otherwise later pushes would be blocked.
                        if (rsp2.ErrorCode == 1) {
                            is_requset_not_complete = false;
                            return;
                        }
                    }



                    if (HasRequestDiff) {
                        // Cached minutes that the reply does not cover are kept, and preDiff ends
                        // as the value of the last such minute in enumeration order. Reply values
                        // are then added cumulatively on top of it. Cache {10:38=5, 10:39=7,
                        // 10:40=9} and a reply {10:39=+1, 10:40=+2, 10:41=−1} give {10:38=5,
                        // 10:39=6, 10:40=8, 10:41=7}.
                        SerializableDictionary<DateTime, int> NewDicTimeToDiff = new SerializableDictionary<DateTime, int>();
                        int preDiff = 0;

                        //请求的时间之外
                        foreach (var item in DicTimeToDiff)
                        {
                            if (!rsp2.DicTimeToDiff.ContainsKey(item.Key)) {
                                NewDicTimeToDiff.Add(item.Key, item.Value);
                                preDiff = item.Value;
                            }
                        }

                        foreach (var item in rsp2.DicTimeToDiff)
                        {
                            int _last;
                            if (NewDicTimeToDiff.TryGetValue(item.Key, out _last))
                            {
                                NewDicTimeToDiff[item.Key] = _last + item.Value;
                            }
                            else
                            {
                                NewDicTimeToDiff[item.Key] = preDiff + item.Value;
                                preDiff += item.Value;
                            }
                        }
                        DicTimeToDiff = NewDicTimeToDiff;
                    }
                    else
                    {

                        // With no cache and no prior data, the reply's dictionary is copied as it
                        // stands, without the running sum used in the merge above.
                        if (is_requset_not_complete)
                            DicTimeToDiff = new SerializableDictionary<DateTime, int>(rsp2.DicTimeToDiff);
                        is_requset_not_complete = false;
                    }

                    //写入文件
                    using (FileStream fs = new FileStream(file_path, FileMode.Create)) {
                        // FileMode.Create replaces the whole file, so it always holds the full
                        // current dictionary.
                        XmlSerializer xs = new XmlSerializer(typeof(SerializableDictionary<DateTime, int>));
                        xs.Serialize(fs, DicTimeToDiff);
                    }
                    pre_request_tick_count = DateTime.Now;

                    // The same auction-area copy as in request_data, so both charts leave matching
                    // room.
                    parent_canvas.has_jihe = (g.main_serise as TrendAndMaPack).parent_canvas.has_jihe;
                    parent_canvas.jihe_area = (g.main_serise as TrendAndMaPack).parent_canvas.jihe_area;
                    parent_canvas.has_kcb_jihe = (g.main_serise as TrendAndMaPack).parent_canvas.has_kcb_jihe;

                    kdj_dic.Clear();
                    var s1 = new polyline_series_data();
                    //科创板
                    if (SecurityToBlock.instance.IsCYB_KCB(_security) && parent_canvas.has_kcb_jihe) {
                        if (kcb_series.begin_time.Year == 1 || kcb_series.end_time.Year == 1) {
                            string[] param_list = time_zone_market_info_service.instance.GetAuctiontimeSession(_security).Split(new char[] { ',' });
                            if (param_list.Length >= 6) {
                                string kcb_be_string = param_list[4];
                                string kcb_en_string = param_list[5];
                                try {
                                    DateTime kcb_et = new DateTime();
                                    DateTime kcb_bt = new DateTime();
                                    DateTime.TryParseExact(kcb_be_string, "yyyyMMddHHmm", CultureInfo.CurrentCulture, DateTimeStyles.None, out kcb_bt);
                                    DateTime.TryParseExact(kcb_en_string, "yyyyMMddHHmm", CultureInfo.CurrentCulture, DateTimeStyles.None, out kcb_et);

                                    TimeSpan begintime1 = new TimeSpan(kcb_bt.Ticks);
                                    TimeSpan endtime1 = new TimeSpan(kcb_et.Ticks);

                                    kcb_series.total_seconds = endtime1.Subtract(begintime1).TotalSeconds;
                                    kcb_series.begin_time = kcb_bt;
                                    kcb_series.end_time = kcb_et;
                                } catch (Exception e) {
                                }
                            }

                        }
                    }
                    parent_canvas.axis_x.set_scales((g.main_serise as TrendBasePack).trend_asix_scales);
                    parent_canvas.axis_x.is_mulity_trend = (g.main_serise as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;
                    parent_canvas.axis_x.mulity_count = (g.main_serise as TrendAndMaPack).parent_canvas.axis_x.mulity_count;
                    if (!parent_canvas.axis_x.is_mulity_trend || parent_canvas.axis_x.mulity_count == 1)
                    {
                        if (_security.Market.Info.TradeTime != null)
                        {
                            parent_canvas.axis_x.set_trading_session_collection(_security.Market.Info.TradeTime);
                        }
                    }
                    parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());

                    // The diff is drawn negated, in both the line and the hover values. last_time
                    // advances to the newest key, so the next push's window starts three minutes
                    // before it.
                    foreach (var item in DicTimeToDiff) {
                        try {
                            s1.points.Add(new polyline_point(-item.Value, item.Key));
                            if (item.Key > last_time)
                                last_time = item.Key;

                            kdj_item_data kdj_info = new kdj_item_data();
                            kdj_info.k_value = -item.Value;
                            kdj_dic[item.Key] = kdj_info;
                        } catch (Exception e) {
                        }
                    }
                    double low = s1.lowest;
                    double high = s1.highest;
                    low = double.IsNaN(low) ? 0 : low;
                    high = double.IsNaN(high) ? 0 : high;

                    // Keeping at least [-30, 30] also ensures that the ±30 columns drawn by
                    // ReqBollData always fit, even when the diff line is flat.
                    if (low > -30)
                        low = -30;                                      //副图最大值最小值为[-30,30]
                    if (high < 30)
                        high = 30;
                    parent_canvas.axis_y.set_single_range(low, high);
                    parent_canvas.axis_y.unit_scale = 1;
                    parent_canvas.axis_y.show_unit = true; //显示轴单位
                    k_series.series_pen = list_series[0].series_pen;
                    k_series.series_data = s1;

                    bid_series.series_data = new acuction_series_data();
                    kcb_series.series_data = kcb_series_data;
                    UpdateTitleData();

                    // Not awaited. The columns fill in later, after the line series and title have
                    // been set.
                    ReqBollData();
                }
            } catch (Exception e) {
            }

            // Reached after success and after any exception caught above, so a failed full load
            // does not leave pushes blocked.
            is_requset_not_complete = false;
        }

        public override List<KeyValuePair<int, int>> get_list_min_max() {
            return list_min_max;
        }

        public override List<string> get_left_param_name() {
            return new List<string>();
        }

        /// <summary>
        /// is_lastest_update is passed through as is_push, choosing between a throttled incremental
        /// refresh and a full reload. Since both targets are async void, this catch only covers
        /// exceptions thrown before their first await.
        /// </summary>
        public override void update_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal) {
            try {
                if (RuntimeMonitor.Current.IsSuperUsers()) {
                    request_diff_data(is_lastest_update);
                }
                else {
                    request_data(is_lastest_update);
                }
            } catch (Exception e) {
            }
        }

        /// <summary>
        /// The Bollinger columns and DicTimeToDiff are left as they are, so a later diff refresh
        /// still merges onto the existing minutes.
        /// </summary>
        public override void ClearPoints() {
            k_series.OnlyClearSeries_data();
            bid_series.OnlyClearSeries_data();
            kdj_dic.Clear();
        }

        /// <summary>
        /// This gives an even number of divisions, about one per 30 px. A plot height of 250 gives
        /// floor(250 / 2 / 30) = 4, then 8 divisions. Heights under 60 give 0, which is raised to
        /// 1.
        /// </summary>
        private void cal_y_axis_count() {
            var rl = (uint)Math.Floor(parent_canvas.plot_area.Height / 2 / 30) * 2;
            if (rl < 1)
                rl = 1U;
            parent_canvas.axes.y_ratios = Misc.average_layout(rl);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(rl);
        }

        /// <summary>
        /// Shows the value at the last mouse position, or at the right edge when the mouse is
        /// outside the grid. If that minute is not in kdj_dic, it shows the latest minute instead.
        /// The up, down or equal mark compares the value with the previous minute. When the
        /// crosshair menu is on and the mouse is inside the grid, the title is left to the hover
        /// path.
        /// </summary>
        public void UpdateTitleData() {
            try {
                var chart_navi_p = Helpers.get_nearest_parent_with_type<ChartGroupWidget>(parent_chart_navi);
                if (chart_navi_p.menu_is_show_cross_line && !chart_navi_p.is_out_chart_grid())                
                    return;                
                // When neither the auction area nor the y-axis area has width, a fixed 100 px
                // offset stands in for them. Otherwise both widths are subtracted before dividing
                // by the plot width.
                double mouse_ratio = parent_canvas.jihe_area.Width == 0 && parent_canvas.axis_y_area.Width == 0 ?
                    (pre_mouse_x - 100) / parent_canvas.plot_area.Width : (pre_mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
                if (chart_navi_p.is_out_chart_grid())
                    mouse_ratio = 1;

                List<summary_value> title = new List<summary_value>();
                title.Add(new summary_value("分时主力净额: ", UI.BrushKeys.Gray8, SeriesMark.equal));

                if (kdj_dic.ContainsKey(parent_canvas.axis_x.ratio_to_value(mouse_ratio))) {
                    DateTime nowtime = parent_canvas.axis_x.ratio_to_value(mouse_ratio);
                    int time_id = parent_canvas.axis_x.value_to_index(nowtime);
                    // Index 0 has no previous minute, so it is compared with itself and gets an
                    // equal mark.
                    time_id = time_id - 1 >= 0 ? time_id - 1 : 0;
                    DateTime lasttime = parent_canvas.axis_x.index_to_value(time_id);
                    if (!kdj_dic.ContainsKey(nowtime) || !kdj_dic.ContainsKey(lasttime))
                        return;

                    double k_value = kdj_dic[nowtime].k_value;
                    double last_value = kdj_dic[lasttime].k_value;
                    SeriesMark k_mark = SeriesMark.equal;
                    if (k_value > last_value) {
                        k_mark = SeriesMark.up;
                    }
                    else if (k_value < last_value) {
                        k_mark = SeriesMark.down;
                    }

                    title.Add(new summary_value(
                        "净额:" + (double.IsNaN(k_value) ? "0.00" : make_sumary_value(k_value)),
                        "kdj.k",
                      k_mark, k_series.series_pen.Brush.ToString()));

                    chart_navi_p.FillTitleBarContent(title, GetType());
                    return;
                }
                // Fallback to the last two sorted keys. With a single key, time_id is 0 and both
                // reads use the same minute, giving an equal mark. With an empty table, only the
                // label entry is sent.
                if (kdj_dic.Any()) {
                    List<DateTime> keys = kdj_dic.Keys.ToList();
                    DateTime nowtime = keys[keys.Count - 1];
                    int time_id = keys.Count - 2 >= 0 ? keys.Count - 2 : 0;
                    DateTime lasttime = keys[time_id];

                    if (!kdj_dic.ContainsKey(nowtime) || !kdj_dic.ContainsKey(lasttime))
                        return;

                    double k_value = kdj_dic[nowtime].k_value;
                    double last_value = kdj_dic[lasttime].k_value;
                    SeriesMark k_mark = SeriesMark.equal;
                    if (k_value > last_value) {
                        k_mark = SeriesMark.up;
                    }
                    else if (k_value < last_value) {
                        k_mark = SeriesMark.down;
                    }

                    title.Add(new summary_value(
                        "净额:" + (double.IsNaN(k_value) ? "0.00" : make_sumary_value(k_value)),
                        "kdj.k",
                      k_mark, k_series.series_pen.Brush.ToString()));
                }

                chart_navi_p.FillTitleBarContent(title, GetType());
            }
            catch (Exception _e) {

            }
        }

        /// <summary>
        /// Stores mouse_x for UpdateTitleData. A time with no plotted value snaps to the last
        /// minute in kdj_dic. The previous minute is taken from the axis index before it, floored
        /// at 0.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x) {
            pre_mouse_x = mouse_x;
            double mouse_ratio = (mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
            DateTime now_dtm = parent_canvas.axis_x.ratio_to_value(mouse_ratio);
            if (!kdj_dic.ContainsKey(now_dtm) && kdj_dic.Count != 0) now_dtm = kdj_dic.Last().Key;//找到最后一分钟
            int time_id = parent_canvas.axis_x.value_to_index(now_dtm);
            time_id = time_id - 1 > 0 ? time_id - 1 : 0;
            DateTime last_dtm = parent_canvas.axis_x.index_to_value(time_id);
            return summary_from_position(now_dtm, last_dtm);
        }
        /// <summary>
        /// Both minutes must be in kdj_dic, or an empty list is returned and nothing is shown for
        /// this pack.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_date_time) {
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_date_time))
            {
                List<KeyValuePair<string, summary_value>> info = new List<KeyValuePair<string, summary_value>>();
                info.Add(new KeyValuePair<string, summary_value>("分时主力净额: ", new summary_value("", UI.BrushKeys.Gray8, SeriesMark.equal)));
                double k_value = kdj_dic[date_time].k_value;
                double last_value = kdj_dic[before_date_time].k_value;
                SeriesMark k_mark = SeriesMark.equal;
                if (k_value > last_value) {
                    k_mark = SeriesMark.up;
                }
                else if (k_value < last_value) {
                    k_mark = SeriesMark.down;
                }

                info.Add(new KeyValuePair<string, summary_value>("净额:", new summary_value(
                        (double.IsNaN(kdj_dic[date_time].k_value) ? "0.00" : make_sumary_value(kdj_dic[date_time].k_value)),
                        "kdj.k",
                      k_mark, k_series.series_pen.Brush.ToString())));
                return info;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// Formats the absolute value with two decimals and a unit suffix, then puts the sign back.
        /// For example, −123456789 falls in the 1e8 band and becomes "-1.23亿", and 5000 stays
        /// "5000.00". NaN gives an empty string, though the callers above already show "0.00" for
        /// NaN.
        /// </summary>
        private string make_sumary_value(double money)
        {
            
            double show_money = Math.Abs(money);
            string rlt = "";
            if (double.IsNaN(show_money)) {
                rlt = string.Empty;
            } else {
                if (show_money >= 1000000000000) {
                        rlt = (show_money / 1000000000000).ToString("F2") + "万亿";
                }
                else if (show_money >= 100000000 && show_money < 1000000000000) {
                    rlt = (show_money / 100000000).ToString("F2") + "亿";
                }
                else if (show_money >= 10000 && show_money < 100000000) {
                    rlt = (show_money / 10000).ToString("F2") + "万";
                }
                else {
                    rlt = show_money.ToString("F2");
                }
            }
            if(money < 0) {
                rlt  = "-" + rlt;
            }
            return rlt;
        }

    }
}
