/*
 * Manages the trend chart pack's information-icon clicks, the auction refresh, request-field
 * collection and up to three overlaid securities drawn against the main trend. Overlay entries
 * live in list_over_lap and are stored per account and per main security in an INI file under the
 * "Trend" section. Each entry flows from load_all_over_lap through a realtime request, then a
 * trend request, then handle_one_security_overlap_trend, which adds a polyline and may widen the
 * shared Y axes. That same user data is then reused by the push subscription, so later pushes
 * update the same series. Colour slots 0, 1 and 2 are tracked in list_color_index and decide both
 * the brush and the title-bar slot.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using ReplyData = Weldalio.Core.ReplyData;
using static Weldalio.Table.PushJobsExtension;
using web_windows_show = Weldalio.Common.web_windows_show;
using Weldalio.UI;
using Weldalio.UI.Theming;
using Weldalio.Widgets;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Weldalio.Sdk.ModuleModel;
using System.Threading;
using Weldalio.DataModel.Business;
namespace Weldalio.Widgets
{
    public sealed partial class TrendAndMaPack : TrendBasePack, IFunctionSettable
    {
        #region 图例数据及位置设置

        /// <summary>
        /// Handles a left click on the chart. Only a click whose Y in control coordinates is
        /// between 22 and 36 inclusive, at a time that has a detail icon, is handled. The X is
        /// shifted by a quarter of the stick width before it is turned into a time, so a click
        /// slightly left of a stick still maps to that stick.
        /// </summary>
        private async void on_trend_and_ma_pack_leftbuttondown(object obj,MouseButtonEventArgs e)
        {
            ChartWidget cn = obj as ChartWidget;
            discrete_series_data detail_data = this.info_mine_series.series_data as discrete_series_data;
            if (detail_data == null || cn == null)
            {
                return;
            }
            // Compares the exact runtime type, so the click is acted on only when this chart hosts
            // a TrendAndMaPack.
            if (cn.series_pack.GetType() == typeof(TrendAndMaPack))
            {
                if (!detail_data.is_empty)
                {
                    Point pt = e.GetPosition(cn);
                    double x = pt.X;
                    double y = pt.Y;
                    DateTime ct = history_trend_date(x + detail_data.stick_width / 4);
                    string url = string.Empty;

                    if (y >= 22 && y <= 36)
                    {
                        if (detail_data.to_find_time(ct))//当前点击坐标有详情图标
                        {
                            // The first handled click fetches the detail list and fills
                            // detail_data, keyed by times truncated to the minute, then sets
                            // is_mouse_left_button_down. Later clicks skip the request and look
                            // the URL up in the cached data below.
                            if (!this.info_mine_series.is_mouse_left_button_down)
                            {
                                try
                                {
                                    InfoMineReplyData data = new InfoMineReplyData(await NewProtocol.DataCenter.RequestRealtimeInfoMinesDetailsV2(this._security));
                                    foreach (InfoMineReplyDataItem item in data.data)
                                    {
                                        detail_data.fill_trend_detaildata(new DateTime(item.time.Year, item.time.Month, item.time.Day,item.time.Hour,item.time.Minute,0), item.url);
                                    }
                                    if (detail_data.to_find_url(ct, ref url) && detail_data.to_find_url(ct, ref url))
                                    {
                                        web_windows_show.trend_informine_instance.show_window(cn, url, 900, 620);
                                    }
                                    this.info_mine_series.is_mouse_left_button_down = true;
                                }
                                catch (Exception)
                                {

                                    // On a failed request the flag stays false, so the next click
                                    // tries the request again, and e.Handled is left unset.
                                    return;
                                }

                            }
                            // The URL is still empty when this click used the cache, or when the
                            // fresh fetch found no URL for this time. In both cases the cached
                            // lookup runs once more before the event is marked handled.
                            if (url.Length == 0)
                            {
                                if (this.info_mine_series.is_mouse_left_button_down)
                                {
                                    if (detail_data.to_find_url(ct, ref url))
                                    {
                                        web_windows_show.trend_informine_instance.show_window(cn, url, 900, 620);
                                    }
                                }
                            }
                            e.Handled = true;
                        }


                    }




                }
            }
        }



        /// <summary>
        /// Returns rise_precent from float_dic for the timestamp of the last trend point. It
        /// returns the sentinel -1000 when the trend is empty, when its highest or lowest value is
        /// not positive, or when float_dic has no entry for that time.
        /// </summary>
        public double get_last_point_ma_value()
        {
            polyline_series_data s = this.trend_series.series_data as polyline_series_data;
            
            if (s != null && !s.is_empty)
            {
                if (s.highest <= 0 || s.lowest <= 0)
                {
                    return -1000;
                }
                polyline_point last = s.points.Last();
                float_item_data data = null;
                if (float_dic.TryGetValue(last.date_time,out data))
                {
                    return data.rise_precent;
                }
            }
            return -1000;
        }
        #endregion
        /// <summary>
        /// The setter acts on every assignment, even when the value is unchanged. True switches
        /// number_series to the trend family and recomputes its data. False empties the points and
        /// reassigns the series data so the series redraws with nothing.
        /// </summary>
        public bool is_show_9zhuan
        {
            get
            {
                return _is_show_9zhuan;
            }
            set
            {
                _is_show_9zhuan = value;
                if (_is_show_9zhuan)
                {
                    number_series.family = chart_family.trend;
                    update_9zhuan_data();
                }
                else
                {
                    number_data.points.Clear();
                    number_series.series_data = number_data;
                }
            }
        }

        #region 集合竞价与指数集合竞价(300999和上证指数)

        /// <summary>
        /// Decides whether it is auction time from the session and trade date cached for a fixed
        /// security. The result is true only when the cached trade date equals the local date and
        /// the server clock is at or before 09:25. For example, 09:25 gives true because the minute
        /// is not above 25, 09:26 gives false, and 08:50 gives true.
        /// </summary>
        async Task<bool> IsAuctionTime()
        {
            try
            {
                Security sec = new Security("USHI", "1A0001");
                string session = time_zone_market_info_service.instance.GetSession(sec);
                if (string.IsNullOrEmpty(session))
                {
                    // With no cached session, only the first call fetches and stores today's time
                    // info. Any later call returns false until the cache has a session.
                    if (!IsFirstRequestTimeZone)
                    {
                        return false;
                    }
                    IsFirstRequestTimeZone = false;
                    DataResponseV2 rsp = await NewProtocol.DataCenter.RequestTodayTimeInfoV2(sec);
                    string str = rsp.AsString();
                    time_zone_market_info_service.instance.SaveData(sec, str);
                    // If parsing fails, datetradeDate keeps its default value, which never matches
                    // today, so the method returns false.
                    DateTime.TryParseExact(time_zone_market_info_service.instance.GetTradeDate(sec), "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out var datetradeDate);
                    if (datetradeDate.Date.CompareTo(DateTime.Now.Date) == 0)
                    {
                        DateTime serverdt = NewProtocol.DataCenter.ServerTimeV2;
                        if ((serverdt.Hour == 9 && serverdt.Minute > 25) || serverdt.Hour > 9)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // ParseExact throws on a malformed trade date, and the catch below turns that
                    // into false.
                    DateTime datetradeDate = DateTime.ParseExact(time_zone_market_info_service.instance.GetTradeDate(sec), "yyyyMMdd", CultureInfo.CurrentCulture);
                    if (datetradeDate.Date.CompareTo(DateTime.Now.Date) == 0)
                    {
                        DateTime serverdt = NewProtocol.DataCenter.ServerTimeV2;
                        if ((serverdt.Hour == 9 && serverdt.Minute > 25) || serverdt.Hour > 9)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }

                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
           
        }
        /// <summary>
        /// Runs only when is_need_bid is set and IsAuctionTime reports auction time. It fetches
        /// index auction data for the current security and hands a non-empty table to
        /// on_bid_replied on the UI thread.
        /// </summary>
        private async void IndexAuctionUpdate(object state)
        {

            if(is_need_bid)
            {
                if (!IsAuctionTime().Result)
                {
                    return;
                }
                else
                {

                    // indexAucUpdateLock works as a non-blocking gate. If a previous run still
                    // holds it, this call does nothing rather than waiting, and the finally block
                    // releases it.
                    if (Interlocked.Exchange(ref indexAucUpdateLock, 1) == 0)
                    {
                        try
                        {
                            DataResponseV2[] rsp;
                            List<Task<DataResponseV2>> list = new List<Task<DataResponseV2>>();//定义任务列表
                            Task<DataResponseV2> rspOpen = NewProtocol.DataCenter.RequestMarketIndexAuction(_security, false);//添加开盘
                            list.Add(rspOpen);                          
                            rsp = await Task.WhenAll(list.ToArray());
                            AuctionReplyData reply_data = new AuctionReplyData {  };
                            
                            // The JSON is turned into tables on a worker thread. A return inside
                            // the lambda only ends that loop, and the code after the await still
                            // runs with whatever reply_data holds.
                            await Task.Run(() =>
                            {
                                foreach (var r in rsp)
                                {
                                    if (!r.IsBad)
                                    {
                                        var request = r.Request as DataRequestV2;
                                        var requestid = request.RequestType;
                                        // Only responses whose request type ID equals 242u are
                                        // merged. Any other response is ignored.
                                        if (requestid.RequestID.Equals(242u))
                                        {
                                            string fullCode=rspOpen.Result.AsString();
                                            var tablee= ConvertJsonResponseToDataTable(fullCode);
                                            var table = ConvertJsonResponseToDataTable(r.AsString());
                                            if (table == null)
                                            {
                                                return;
                                            }
                                            // reply_data starts with no table, so the first table
                                            // replaces it and tags the reply with the current
                                            // security's code. Any later matching response is
                                            // merged into that table.
                                            if (reply_data != null && reply_data.Table!=null)
                                            {
                                                reply_data.MergeDataTable(table);
                                            }
                                            else
                                            {
                                                reply_data = new AuctionReplyData();
                                                reply_data.data_ex[QuoteFields.full_code] = new FieldValue(this._security.ToString());
                                                reply_data.ReplaceDataTable(table);
                                            }
                                            Logger.Debug("集合竞价数据返回", true);
                                        }
                                            
                                    }
                                }
                            });
                          
                            // The security may have changed while the request was pending. A reply
                            // tagged with a different code is dropped so stale auction data is not
                            // drawn.
                            if (reply_data.data_ex.ContainsKey(QuoteFields.full_code))
                            {
                                if (reply_data.data_ex[QuoteFields.full_code].ValueAsString() != this._security.ToString())
                                {
                                    return;
                                }
                            }
                            if (reply_data.Table == null || reply_data.Table.Rows.Count == 0)
                            {
                                return;
                            }
                            // Invoke blocks until on_bid_replied has finished on the UI thread, so
                            // the lock is released only after the data is applied.
                            Application.Current.Dispatcher.Invoke((Action<AuctionReplyData>)on_bid_replied, reply_data);
                        }
                        finally
                        {
                            Interlocked.Exchange(ref indexAucUpdateLock, 0);
                        }
                    
                    }
                }

            }
           
        }
        #endregion
        /// <summary>
        /// Adds the pack's pre-request fields to the shared set. The HashSet removes duplicates
        /// across packs, and a null series, a series that is not a TrendBasePack, or a null list
        /// adds nothing.
        /// </summary>
        private void AddTrendPackPreRequestFields(HashSet<QuoteField> all_fields, SecuritySeriesPack ser)
        {
            if (ser == null || !(ser is TrendBasePack))
            {
                return;
            }
            List<QuoteField> fields = (ser as TrendBasePack).get_pre_request_fields();
            if (fields == null)
            {
                return;
            }
            foreach (QuoteField field in fields)
            {
                all_fields.Add(field);
            }
        }
        /// <summary>
        /// Works like the pre-request version, but keeps only the entries that are QuoteField
        /// instances from the broader Field list.
        /// </summary>
        private void AddTrendPackRequestFields(HashSet<QuoteField> all_fields, SecuritySeriesPack ser)
        {
            if (ser == null || !(ser is TrendBasePack))
            {
                return;
            }
            List<Field> fields = (ser as TrendBasePack).get_request_fields();
            if (fields == null)
            {
                return;
            }
            foreach (Field field in fields)
            {
                if (field is QuoteField f)
                {
                    all_fields.Add(f);
                }
            }
        }
        ///////---------------叠加品种---------------//
        #region 叠加品种
        public void add_over_lap(Security security, string name)
        {
            // Takes the first colour slot from 0 to 2 that is not in list_color_index. If all
            // three are in use, the security is not added and nothing is saved or redrawn.
            code_to_name ctn = new code_to_name(security, name);
            for (int i = 0; i < 3; i++)
            {
                if (this.list_color_index.IndexOf(i) < 0)
                {
                    ctn.color_index = i;
                    this.list_over_lap.Add(ctn);
                    this.save_cur_security_over_lap();
                    // The entry is saved before the reload, which lets a reload that reads the INI
                    // file see the new overlay.
                    this.LoadOverLapAndDrawLine(true);
                    return;
                }
            }
        }

        /// <summary>
        /// Rebuilds list_over_lap and list_color_index from the INI file. Existing push
        /// subscriptions are stopped first so no stale entry keeps receiving data.
        /// </summary>
        private void load_cur_security_over_lap()
        {
            foreach (code_to_name ctn in list_over_lap)
            {
                if (ctn.sub != null)
                {
                    ctn.sub.Stop();
                }
            }

            this.list_over_lap.Clear();
            this.list_color_index.Clear();
        
            // With no valid main security there is no INI key to read, so both lists are left
            // empty.
            if (this.Security == null || Security.IsNullOrBad(this.Security))
            {
                return;
            }


            try
            {
                string account = NewProtocol.CurrentToken.Info.Account;
                string user_path = AppDomain.CurrentDomain.BaseDirectory + "users\\" + account;
                string over_lap_conf = user_path + "\\" + "over_lap.ini";
                // The value holds entries of the form "market+code&name&colour" separated by ';',
                // such as "ABCD600000&Name&1;". Here the first four characters, "ABCD", are the
                // market, "600000" is the code and 1 is the colour slot.
                string code_set_str = ini_file.GetPrivateProfileString("Trend", this.Security.ToString(), "", over_lap_conf);
                string[] code_set_list = code_set_str.Split(';');
                foreach (string code_set in code_set_list)
                {
                    string[] data = code_set.Split('&');
                    // The empty piece after a trailing ';' has an empty data[0], and this
                    // short-circuits before data[1] is read. Any exception, such as a piece
                    // without '&' or an ID shorter than four characters, ends loading through the
                    // outer catch, leaving only the entries added so far.
                    if (!string.IsNullOrEmpty(data[0]) && !string.IsNullOrEmpty(data[1]))
                    {
                        string secID = data[0];
                        string mkt = secID.Substring(0, 4);
                        string code = secID.Substring(4);
                        code_to_name ctn = new code_to_name(new Security(mkt, code), data[1]);
                        if (data.Length >= 3 && !string.IsNullOrEmpty(data[2]))
                        {
                            try
                            {
                                ctn.color_index = Convert.ToInt32(data[2]);
                                this.list_color_index.Add(ctn.color_index);
                            }
                            catch (Exception)
                            {
                                // An unparsable colour becomes -1 and is not recorded as used, so
                                // a free slot is assigned when the line is drawn.
                                ctn.color_index = -1;
                            }
                        }
                        this.list_over_lap.Add(ctn);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Writes list_over_lap back in the format that load_cur_security_over_lap reads. Entries
        /// with a negative colour index are written without the third '&amp;' part, and any error
        /// leaves the file unchanged.
        /// </summary>
        private void save_cur_security_over_lap()
        {
            if (Security == null || Security.IsNullOrBad(this.Security))
            {
                return;
            }
            try
            {
                string str = "";
                foreach (code_to_name ctn in list_over_lap)
                {
                    if (ctn != null)
                    {
                        string secid = ctn._se.ToString();
                        string _name = ctn._name;
                        if (ctn.color_index >= 0)
                        {
                            string color_index = ctn.color_index.ToString();
                            str += secid + "&" + _name + "&" + color_index + ";";
                        }
                        else
                        {
                            str += secid + "&" + _name + ";";
                        }                     
                        
                    }
                }
                string account = NewProtocol.CurrentToken.Info.Account;
                string user_path = AppDomain.CurrentDomain.BaseDirectory + "users\\" + account;
                string over_lap_conf = user_path + "\\" + "over_lap.ini";
                WinApi.WritePrivateProfileString("Trend", this.Security.ToString(), str, over_lap_conf);
            }
            catch (Exception)
            {
                //ignore...
            }
        }
        /// <summary>
        /// Resets the overlay state in this order: it stops the subscriptions, removes the known
        /// overlay polylines, then removes any other series still flagged is_overlap. It also
        /// clears the labels, blanks title-bar slots 0 to 2, and finally reloads the list from the
        /// INI file.
        /// </summary>
        public void load_all_over_lap_first_step()
        {
            foreach (code_to_name ctn in list_over_lap)
            {
                if (ctn.sub != null)
                {
                    ctn.sub.Stop();
                }
            }
            //去掉旧线条
            foreach (linse_series_to_security over_lap in list_over_lap_polyline)
            {
                if (parent_canvas.serieses.Contains(over_lap.series))
                {
                    parent_canvas.remove_series(over_lap.series);
                }
            }
            //再去掉残留系列数据
            foreach (BaseSeries se in parent_canvas.serieses.Where(s => (s as polyline_series)?.is_overlap ?? false).ToList())
            {
                parent_canvas.remove_series(se);
            }
            list_over_lap_polyline.Clear();
        
            grid_over_lap_label.Children.Clear();

            OverLapRiseInvoke("", "", "", 0,null);
            OverLapRiseInvoke("", "", "", 1, null);
            OverLapRiseInvoke("", "", "", 2, null);
            load_cur_security_over_lap();
        }
        /// <summary>
        /// Builds a time axis from the security's cached session string, and returns null when no
        /// session is cached. For each trading span it adds the span's stop time to the split list,
        /// plus one entry per minute including both ends. A span from 09:30 to 11:30 therefore adds
        /// 121 times.
        /// </summary>
        private date_time_discrete_axis GetTimeAixs(Security se, List<DateTime> time_axis_split_list, ref TrendReplyData trend_replied, ref List<DateTime> cur_overlap_code_date_list)
        {
            date_time_discrete_axis timeAixs = new date_time_discrete_axis();
            string session = time_zone_market_info_service.instance.GetSession(se);
            if (string.IsNullOrEmpty(session))
            {
                return null;
            }
            // A trailing comma is trimmed first so Split does not produce an empty last span
            // string.
            if (session[session.Length - 1] == ',')
            {
                session = session.Substring(0, session.Length - 1);
            }
            string[] session_list = session.Split(',');
            ConvertTimeArg arg = Helpers.GetTimeConvertArg(se, this._showExchangeTime, _security);
            TradeTimeSpanCollection timeSpans = TradeTimeSpanCollectionHelper.FromFieldStrings(session_list, arg);
            foreach (TradeTimeSpan span in timeSpans)
            {
                time_axis_split_list.Add(span.stop);
                double minutes = (span.stop - span.start).TotalMinutes;
                for (int i = 0; i <= minutes; i++)
                {
                    cur_overlap_code_date_list.Add(span.start.AddMinutes(i));
                }
            }
            // A multi-day chart uses the pack's prepared scales, while a single-day chart derives
            // its scales from the session spans.
            if (mulity_day_trend_count > 1)
            {
                timeAixs.set_scales(trend_asix_scales);
            }
            else
            {
                timeAixs.set_trading_session_collection(timeSpans);
            }
            return timeAixs;
        }
        /// <summary>
        /// Stops and clears the shared overlay push job before anything is reloaded. The securities
        /// are then loaded one after another, and each is awaited before the next starts.
        /// </summary>
        public async Task load_all_over_lap(bool need_reload_all=true)
        {
            overlap_push_job?.Stop();
            overlap_push_job?.Clear();
            if (need_reload_all)
            {
                load_all_over_lap_first_step();
            }
            //依次请求品种的数据
            foreach (code_to_name ctn in list_over_lap)
            {
                Security sesstion_security = ctn._se;
                string session = time_zone_market_info_service.instance.GetSession(sesstion_security);
                // GetTimeAixs returns null without a cached session, so the session is fetched and
                // cached before that security is loaded.
                if (string.IsNullOrEmpty(session))
                {
                    DataResponseV2 rsp = await NewProtocol.DataCenter.RequestTodayTimeInfoV2(sesstion_security);
                    string str = rsp.AsString();
                    time_zone_market_info_service.instance.SaveData(sesstion_security, str);
                    await load_one_security_overlap(ctn);
                }
                else
                {
                    await load_one_security_overlap(ctn);
                }
            
            }
        }
        /// <summary>
        /// Seeds the overlay's range from the realtime high and low. The base price is the previous
        /// settlement, or the previous close when there is no settlement. It then loads the
        /// intraday trend and subscribes to pushes that reuse the same user_data.
        /// </summary>
        private async Task handle_one_security_overlap_realtime(RealtimeReplyData data, code_to_name se)
        {
            // When high or low is missing, the starting extremes stay at MinValue and MaxValue so
            // the first trend value replaces them.
            double highest = double.MinValue;
            double lowest = double.MaxValue;

            RealtimeReplyData real = data;
            if (real.data.Count <= 0)
            {
                return;
            }
            Dictionary<Field, object> sc = real.data[se._se];
            double d_high = double.NaN, d_low = double.NaN;
            if (sc.ContainsKey(QuoteFields.high))
            {
                d_high = sc[QuoteFields.high].ValueAsDouble();
                if (!double.IsNaN(d_high))
                {
                    highest = d_high;
                }
            }
            if (sc.ContainsKey(QuoteFields.low))
            {
                d_low = sc[QuoteFields.low].ValueAsDouble();
                if (!double.IsNaN(d_low))
                {
                    lowest = d_low;
                }
            }

            double qipan = double.NaN;
            if (sc.ContainsKey(QuoteFields.pre_settlement))
            {
                qipan = sc[QuoteFields.pre_settlement].ValueAsDouble();  //昨结算

            }
            if (double.IsNaN(qipan) && sc.ContainsKey(QuoteFields.prev_close))
            {
                qipan = (sc[QuoteFields.prev_close].ValueAsDouble());
            }

            List<DateTime> all_date = new List<DateTime>();
        
            List<QuoteField> flist = new List<QuoteField>() { QuoteFields.latest };
            polyline_series_data data_series = new polyline_series_data();
            lap_info linfo = new lap_info()
            {
                lap_max = highest,
                lap_min = lowest,
                pre = qipan,
                high = d_high,
                low = d_low,
            };
            var user_data = new OverlapUserData
            {
                ctn = se,
                date_times = all_date,
                linfo = linfo,
                series_data = data_series,
            };

            TrendReplyData trend = await BatchRequestTrend(se._se, "0", flist);

            // The security may have been removed during the await, and in that case nothing is
            // drawn or subscribed.
            if (!this.IsSecurityInListOverLap(se._se))
            {
                return;
            }
            this.handle_one_security_overlap_trend(user_data, trend);
            List<QuoteField> pushfields = new List<QuoteField>();
            pushfields.Add(QuoteFields.latest);
            pushfields.Add(QuoteFields.high);
            pushfields.Add(QuoteFields.low);
            ICollection<QuoteField> subscribe_fields = this.get_subscribe_fields();

            var sub = NewProtocol.DataCenter.SubscribeTrendV2("trend_overlap_push", se._se, subscribe_fields);

            overlap_push_job.Add(sub);

            // Pushes carry this user_data, so they extend the same point list, date list and
            // lap_info as the first trend response.
            sub.user_data = user_data;

            if (sub != null)
            {
                se.sub = sub;
                sub.Pushed += handle_one_security_overlap_trend_push;
            }
        }
        /// <summary>
        /// Runs on the push thread. It computes the auction flag there, then calls
        /// OverlapPushCall.Run synchronously on the UI thread.
        /// </summary>
        private void handle_one_security_overlap_trend_push(DataPushJob push_job, DataResponse data1)
        {
            OverlapPushCall h = new OverlapPushCall();
            h.push_job = push_job;
            h.owner_pack = this;
            h.data1 = data1;
            h.is_auction = false;
            if (this.is_need_bid)
            {
                h.is_auction = IsAuctionTime().Result;
            }
            Application.Current.Dispatcher.Invoke(new Action(h.Run));
        }
        /// <summary>
        /// Draws, or redraws, one overlay from a trend reply. It collects the non-NaN latest values
        /// into the series, widens lap_max and lap_min, picks a colour, adds the polyline, rescales
        /// the axes and updates the title bar.
        /// </summary>
        private void handle_one_security_overlap_trend(OverlapUserData user_data, ReplyData data1)
        {
            if (user_data == null)
            {
                return;
            }
            code_to_name se = user_data.ctn;
            List<DateTime> all_date = user_data.date_times;
            lap_info linfo = user_data.linfo;
            polyline_series_data data_series = user_data.series_data;

            TrendReplyData trend = data1 as TrendReplyData;
            if (trend == null || trend.data_ex == null ||trend.data_ex.Count <= 0)
            {
                return;
            }

      

            List<DateTime> split_list = new List<DateTime>(); //分割线

            // all_date is the list held in user_data, so the per-minute times are appended to that
            // shared list.
            date_time_discrete_axis timeAixs = GetTimeAixs(se._se, split_list, ref trend, ref all_date);
            if (timeAixs == null)
            {
                return;
            }

            foreach (TrendReplyDataItem d in trend.data)
            {
                FieldValue point = d.field_values[QuoteFields.latest];
                double val = point.ValueAsDouble();
                if (double.IsNaN(val))
                {
                    continue;
                }
                if (val > linfo.lap_max)
                {
                    linfo.lap_max = val;
                }
                if (val < linfo.lap_min)
                {
                    linfo.lap_min = val;
                }
                data_series.points.Add(new polyline_point(val, d.date_time));
            }

            overlap_line_series pipe2 = new overlap_line_series();

            pipe2.is_overlap = true;//这里才加入就会调用draw画出，要先设置is_overlap，否则不画后面的判断就不能进行，加到最后就会有三条线出现
            if (split_list != null && split_list.Count > 0)
            {
                pipe2.over_lap_time_axis = split_list;
                pipe2.time_axis = timeAixs;

            }
            se.data = pipe2;

            // A stored colour index 0 maps to NewTrend1, 1 to NewTrend2, and any other
            // non-negative value to NewTrend3. Without a stored index, the first free slot is
            // claimed and recorded. If all three slots are taken, index stays -1 and BrushKey
            // keeps its default.
            int index = -1;
            if (se.color_index >= 0)
            {
                if (se.color_index == 0)
                {
                    pipe2.BrushKey = BrushKeys.NewTrend1;
                }
                else if (se.color_index == 1)
                {
                    pipe2.BrushKey = BrushKeys.NewTrend2;
                }
                else
                {
                    pipe2.BrushKey = BrushKeys.NewTrend3;
                }
                index = se.color_index;
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    if (this.list_color_index.IndexOf(i) < 0)
                    {
                        if (i == 0)
                        {
                            pipe2.BrushKey = BrushKeys.NewTrend1;
                        }
                        else if (i == 1)
                        {
                            pipe2.BrushKey = BrushKeys.NewTrend2;
                        }
                        else
                        {
                            pipe2.BrushKey = BrushKeys.NewTrend3;
                        }
                        this.list_color_index.Add(i);
                        index = i;
                        break;
                    }
                }

            }
            linse_series_to_security linse_series = new linse_series_to_security(se._se, pipe2, linfo.pre,se._name); //品种与新闻线对应关系
            // The count includes overlays already on the canvas, so a fourth line is never added.
            // Returning here also skips the title-bar update for this security.
            if (this.parent_canvas.serieses.Where((BaseSeries se1) => (se1 as polyline_series)?.is_overlap ?? false).Count() == 3)
            {
                //最多叠加3条  
                return;
            }
            this.parent_canvas.add_series(pipe2, false);
            double base_value = linfo.pre;


            if (trend.data.Count > 0)
            {

                // The base value is recorded per trading day, keyed by the first point's date as
                // yyyyMMdd. The first value stored for a day is kept.
                if (!se.over_mulity_date_basevalue.ContainsKey(trend.data[0].date_time.ToString("yyyyMMdd")))
                {
                    se.over_mulity_date_basevalue.Add(trend.data[0].date_time.ToString("yyyyMMdd"), base_value);
                }
            }
            bool is_contain = false;
            foreach (linse_series_to_security ls in list_over_lap_polyline)
            {
                if (ls.security.Equals(linse_series.security))
                {
                    is_contain = true;
                }
            }

            if (!is_contain)
            {
                list_over_lap_polyline.Add(linse_series);
            }


            // d3 is the larger distance of either extreme from the base. d3 / base_value is then
            // the relative half-range the overlay needs on the percentage axis.
            double d1 = Math.Abs(base_value - linfo.lap_min);
            double d2 = Math.Abs(base_value - linfo.lap_max);
            double d3 = Math.Max(d1, d2);

            // A multi-day chart delegates scaling to request_over_lap_mulity_trend. The series
            // receives its points here only in the single-day branch.
            if (this.mulity_day_trend_count > 1)
            {

                this.request_over_lap_mulity_trend(se, pipe2, data_series, linfo.lap_max, linfo.lap_min);
            }
            else
            {
                //流畅版走这里修改辅助坐标
                if (!double.IsNaN(linfo.high) && !double.IsNaN(linfo.low))
                {
                    if (this.parent_canvas.axis_ya != null && this.parent_canvas.axis_ya.ranges.Count > 0)
                    {
                        double old_max = this.parent_canvas.axis_ya.ranges[0].max;
                        // For example, with base 10, low 9.5 and high 10.8, d3 is 0.8 and new_max
                        // is 0.08. If the current half-range is 0.05, temp becomes 0.08, axis_y
                        // spans base×0.92 to base×1.08, and axis_ya spans −0.08 to 0.08.
                        double new_max = d3 / base_value;
                        double temp = Math.Max(old_max, new_max);
                        // Rounds the half-range up to four decimals, so 0.012345 becomes 0.0124.
                        // The axes are therefore only ever widened here, never narrowed.
                        temp = Math.Ceiling(temp * 10000) / 10000f;
                        if (temp > old_max)
                        {

                            double axis_max = parent_canvas.axis_y.base_value * (1 + temp);
                            double axis_min = parent_canvas.axis_y.base_value * (1 - temp);

                            this.parent_canvas.axis_y.set_single_range(axis_min, axis_max);
                            this.parent_canvas.axis_ya.set_single_range(-temp, temp);
                            this.parent_canvas.axes.replot();
                            //主走势刷新
                            hlz_series.series_data = hlz_series_data;
                            ma_series.series_data = ma_series_data;
                            trend_series.series_data = trend_series_data;
                            bid_series.series_data = bid_series_data;
                            bid_kcb_Series.series_data = bid_kcb_Series_data;
                            info_mine_series.series_data = m_info_mine_series_data;
                            update_9zhuan_data();

                            //叠加图走势刷新
                            foreach (linse_series_to_security similar_se in list_over_lap_polyline)
                            {
                                similar_se.series.over_lap_y_max = similar_se.base_value * (1 + temp);
                                similar_se.series.over_lap_y_min = similar_se.base_value * (1 - temp);
                                similar_se.series.replot();
                            }

                        }
                        // The new overlay always gets bounds from temp, even when the axis did not
                        // grow, so it matches the others.
                        pipe2.over_lap_y_max = base_value * (1 + temp);
                        pipe2.over_lap_y_min = base_value * (1 - temp);
                    }
                }
                pipe2.series_data = data_series;
            }
            //叠加品种的百分比
            polyline_series_data high_value = data_series;
            double cur_value = double.NaN;
            if (high_value.points.Count > 0)
            {
                cur_value = high_value.points[high_value.points.Count - 1].value;
            }
            if (!double.IsNaN(base_value) && base_value != 0)
            {
                if (double.IsNaN(cur_value))
                {
                    OverLapRiseInvoke("【" + se._name + "】", "--", "--", index, se._se);
                }
                else
                {
                    // For example, with base 10 and latest 10.25 the result is 2.50, shown as
                    // "+2.50%" and padded to " +2.50%". A value of −1.2 becomes " -1.20%", and
                    // zero gets no plus sign. When the base is NaN or 0, no title-bar text is
                    // sent.
                    double rise_per = (cur_value - base_value) / base_value * 100;
                    string hhhh = rise_per.ToString("F2") + "%";
                    if (rise_per > 0)
                    {
                        hhhh = "+" + hhhh;
                    }
                    hhhh = hhhh.PadLeft(7);
                    OverLapRiseInvoke("【" + se._name + "】", cur_value.ToString("F2"), hhhh, index, se._se);
                }


                // The chosen slot is written back, so a later save keeps this security on the same
                // colour.
                if (index >= 0 && index < 3)
                {
                    se.color_index = index;

                }
                if (mulity_day_trend_count == 1)
                {
                    se.base_value = base_value;
                }
            }





        }
        /// <summary>
        /// Requests the realtime fields for one overlay security, then passes them on to build the
        /// trend and push subscription.
        /// </summary>
        private async Task load_one_security_overlap(code_to_name se)
        {
            IEnumerable<DataResponseV2> responses = await NewProtocol.DataCenter.RequestRealtimeV2(se._se, over_lap_field_list);
            RealtimeReplyData data1 = new RealtimeReplyData(responses, null);
            responses.Reset();
            if (!this.IsSecurityInListOverLap(se._se))  //在获取异步返回的数据的时候可能会出现品种已经被删除的情况，要进行判断
            {
                return;
            }
            await this.handle_one_security_overlap_realtime(data1, se);

        }
        #endregion
        /// <summary>
        /// Matches by Security equality against the current list. It is checked after each await so
        /// results for removed securities are dropped.
        /// </summary>
        bool IsSecurityInListOverLap(Security sec)
        {
            foreach (code_to_name se in this.list_over_lap)
            {
                if (se._se == sec)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 每次叠加同行都会通知顶栏更新后，然后接着向外抛出更新
        /// </summary>
        /// <param name="nameText"> 名字</param>
        /// <param name="latestText">值</param>
        /// <param name="risePercentageText">涨跌幅</param>
        /// <param name="index">品种id，0，1，2 格式化抛出名字</param>
        private void OverLapRiseInvoke(string nameText,string latestText,string risePercentageText, int index, Security sec)
        {
            // The keys carry the slot number, so slot 1 fills "name1", "latest1" and
            // "rise_percentage1". Empty strings are used to blank a slot.
            if (p_chart_Widget != null)
            {
                TitleBarDataNotifyEventArgs e1 = new TitleBarDataNotifyEventArgs();
                e1.IndexListDataDic.Add(new KeyValuePair<string, FieldValue>("name" + index, new FieldValue(nameText)));
                e1.IndexListDataDic.Add(new KeyValuePair<string, FieldValue>("latest" + index, new FieldValue(latestText)));
                e1.IndexListDataDic.Add(new KeyValuePair<string, FieldValue>("rise_percentage" + index, new FieldValue(risePercentageText)));
                p_chart_Widget.FillOverLapTitleBarContent(null, e1,index, sec);
            }
        }

        /// <summary>
        /// Maps a time to its fractional position in scales, and scales must be sorted for the
        /// binary search to be valid. For example, index 120 of 241 scales gives about 0.498. A
        /// time not present in the list returns -1, and the last scale gives (Count−1)/Count, never
        /// 1.
        /// </summary>
        public double overlap_value_to_ratio(DateTime value, List<DateTime> scales)
        {
            int idx = scales.BinarySearch(value, new Weldalio.DataVisualization.Interface.date_compare());
            if (idx >= 0)
            {
                return idx / (double)scales.Count;
            }
            return -1;
        }
    }
}
