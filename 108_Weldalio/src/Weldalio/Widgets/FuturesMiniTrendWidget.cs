/*
 * Draws a small intraday price line for one security inside a canvas, and keeps the line updated
 * from live pushes. Setting Security starts an async chain. It makes sure the trading session is
 * cached, then requests a realtime quote and a trend series in parallel and parses them off the UI
 * thread. It stores the base prices and trend items, rebuilds the points and a y-range centred on
 * the base price, and then subscribes to trend pushes. After each await the current security is
 * compared with the one requested, so results for a security that has since been replaced are
 * dropped. The module class at the end creates a FuturesSecurityGridWidget under its widget key.
 */
namespace Weldalio.Widgets
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Concurrent;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;

    using Weldalio.Core;
    using Weldalio.Core.Common;
    using Weldalio.Core.Protocols;
    using Weldalio.Core.Extension;
    using Weldalio.Sdk;
    using Weldalio.Sdk.ModuleModel;
    using Weldalio.UI;
    using Weldalio.Widgets.FuturesMiniTrend;

    public class FuturesMiniTrendWidget : Widget, ISecuritySettable
    {
        /// <summary>
        /// Base price used to colour the line and to stand in for missing prices; CachePrePrice
        /// derives it from the realtime cache.
        /// </summary>
        public double grid_base_line { get; set; }

        private double pre_close = 0;
        /// <summary>
        /// After CachePrePrice this equals grid_base_line, and it centres the y-axis range in
        /// UpdateReplied.
        /// </summary>
        private double pre_settlement = 0;

        private DrawCanvas drawCanvas = new DrawCanvas();

        public PolyLineData trend_series_data = new PolyLineData();
        private PolyLineDataPlotter polyLineDataPlotter = new PolyLineDataPlotter();

        public NumericAxis axis_y = new NumericAxis();
        public DateTimeDiscreteAxis axis_x = new DateTimeDiscreteAxis();

        /// <summary>
        /// Live subscriptions; the request path stops and clears them before adding a new one, so
        /// at most one stays active from that path.
        /// </summary>
        private List<DataPushJob> PushJobs = new List<DataPushJob>();

        /// <summary>
        /// Both caches are reset to null by StopDataFeed, which makes late push callbacks skip
        /// their update.
        /// </summary>
        private Dictionary<Core.Field, FieldValue> PreRealtimeCache = null;
        private TrendReplyData trendReplyDataCache = null;

        /// <summary>
        /// Per-time record of price and per-bucket volume, rebuilt from scratch on every
        /// UpdateReplied.
        /// </summary>
        private Dictionary<DateTime, float_item_data> float_dic = new Dictionary<DateTime, float_item_data>();

        public FuturesMiniTrendWidget(ViewableModule parent_module) : base(parent_module)
        {
            this.Child = this.drawCanvas;

            // A resize needs a new plot area, so the plotter parameters are rebuilt and the line
            // redrawn, but only while visible and holding a valid security.
            this.SizeChanged += (sender, e) =>
            {
                if (base.Visibility == System.Windows.Visibility.Visible)
                {
                    if (!_security.IsNullOrBad())
                    {
                        this.InitPlotter(trend_series_data);
                        this.DrawPloyLine();
                    }
                }
            };
        }

        private double pre_transaction_volume;

        private Security _security = Security.BadSecurity;
        public Security Security
        {
            set
            {
                this._security = value;
                // A null or bad security stops the feed and detaches the plotter, so the redraw
                // leaves an empty canvas.
                if (this._security.IsNullOrBad())
                {
                    StopDataFeed();
                    this.drawCanvas.MainSeriesVisual.RemovePlotter(this.polyLineDataPlotter);
                    DrawPloyLine();
                    return;
                }
                this.drawCanvas.MainSeriesVisual.AddPlotter(this.polyLineDataPlotter);
                this.RequestTrendAsyac(this._security);
            }
            get
            {
                return this._security;
            }
        }

        HashSet<QuoteField> GetPerRequestField(Security _security)
        {
            var data_ex_fields = new HashSet<QuoteField>() { QuoteFields.high, QuoteFields.low, QuoteFields.latest };
            // Futures, spot and option markets also need pre_settlement, which CachePrePrice
            // prefers as their base price.
            if (_security.Market.IsFutureOrSpot() || _security.Market.IsOption())
            {
                data_ex_fields.Add(QuoteFields.pre_settlement);
                data_ex_fields.Add(QuoteFields.prev_close);
            }
            else
            {
                data_ex_fields.Add(QuoteFields.prev_close);
            }

            return data_ex_fields;
        }

        HashSet<QuoteField> GetTrendRequestField(Security _security)
        {
            var data_ex_fields = new HashSet<QuoteField>() { QuoteFields.transaction_volume };
            return data_ex_fields;
        }

        /// <summary>
        /// Pushes only need time and latest price to update a trend bucket.
        /// </summary>
        public HashSet<QuoteField> get_subscribe_fields(Security _security)
        {
            var data_ex_fields = new HashSet<QuoteField>() { QuoteFields.date_time, QuoteFields.latest };
            return data_ex_fields;
        }

        private async void RequestTrendAsyac(Security temp_security)
        {
            StopDataFeed();//由于从新拉取数据了，所以得关闭之前的订阅。

            // The old subscription is already stopped, so a hidden widget ends up with no feed
            // until StartDataFeed runs again.
            if (!this.IsVisible)
            {
                return;
            }
            if (!this._security.Equals(temp_security))
            {
                return;
            }

            #region 过滤数据
            List<Task<DataResponseV2>> Tasklist = new List<Task<DataResponseV2>>();

            // The session string is fetched and cached only once per security; UpdateReplied needs
            // it to set up the x-axis trading time.
            if (string.IsNullOrEmpty(time_zone_market_info_service.instance.GetSession(temp_security)))
            {
                var session = await Sdk.NewProtocol.DataCenter.RequestTodayTimeInfoV2(temp_security);
                time_zone_market_info_service.instance.SaveData(temp_security, session.AsString());
            }

            if (!this._security.Equals(temp_security))
            {
                return;
            }
            // Request IDs 200 and 207 are how the replies are told apart after Task.WhenAll, so
            // they must match the checks in the parsing loop.
            Tasklist.Add(Sdk.NewProtocol.DataCenter.RequestRealtimeV2(
                                       200,
                                       temp_security.Market,
                                       new List<Code>() { temp_security.Code },
                                       GetPerRequestField(temp_security)));

            var _requestTrendFields = GetTrendRequestField(this._security);

            Tasklist.Add(Sdk.NewProtocol.DataCenter.RequestTrendV2(
                                      207,
                                      temp_security,
                                      "0",
                                      _requestTrendFields));

            // Both requests run concurrently; a failed reply is handled below through its IsBad
            // flag.
            var rsps_v2 = await Task.WhenAll(Tasklist.ToArray());
            #endregion
            if (!this._security.Equals(temp_security))
            {
                return;
            }

            RealtimeReplyData preReplyData = null;
            TrendReplyData trendReplyData = null;
            #region 处理数据
            // Reply parsing runs on a pool thread; the results come back through the captured
            // locals preReplyData and trendReplyData.
            await Task.Run(() =>
            {
                Debugger.Log(0, "", $"taskRunDealdata  {_security.Code}");
                foreach (DataResponseV2 rsp_v2 in rsps_v2)
                {
                    if (!rsp_v2.IsBad)
                    {
                        if (rsp_v2.Request != null)
                        {
                            if ((rsp_v2.Request as DataRequestV2).RequestType.RequestID == 200U)
                            {
                                preReplyData = new RealtimeReplyData(rsp_v2, _security, GetPerRequestField(_security));
                            }
                            else if ((rsp_v2.Request as DataRequestV2).RequestType.RequestID == 207U)
                            {
                                // Trend timestamps are converted from the security's zone and
                                // daylight setting, taken from the session service.
                                ConvertTimeArg _arg = GetTimeConvertArg(this._security);
                                trendReplyData = new TrendReplyData(rsp_v2, _arg);
                            }
                        }
                    }
                    else if (!rsp_v2.IsTimeOutResponse)
                    {
                        if (rsp_v2.Request != null)
                        {
                            if ((rsp_v2.Request as DataRequestV2).RequestType.RequestID == 207U)
                            {
                                // A non-timeout failure of the trend request still yields an empty
                                // trend tagged with the full code, so the widget draws a flat,
                                // empty state. A timeout leaves it null and aborts below.
                                trendReplyData = new TrendReplyData(new List<TrendReplyDataItem>(),
                                                                    new Dictionary<Field, FieldValue>() {
                                                                            { QuoteFields.full_code,new FieldValue(this._security.ToString())}
                                                                    });
                            }
                        }
                    }

                }
            });
            #endregion
            if (!this._security.Equals(temp_security))
            {
                return;
            }
            Debugger.Log(0, "", $"begininvoke   {_security.Code}");

            // Without both replies nothing is cached or drawn.
            if (trendReplyData == null || preReplyData == null)
            {
                return;
            }
            // Order matters: CachePrePrice reads PreRealtimeCache filled here, and UpdateReplied
            // reads trendReplyDataCache set next.
            this.cache_pre_realtime_data(preReplyData, this.Security);
            this.CachePrePrice(trendReplyData);
            this.trendReplyDataCache = trendReplyData;
            // pre_settlement has just been set equal to grid_base_line by CachePrePrice, so both
            // arguments carry the same base price.
            this.UpdateReplied(temp_security, this.grid_base_line, this.pre_settlement);
            PushJobs.Stop();
            PushJobs.Clear();

            if (this.IsVisible)
            {
                var job = Sdk.NewProtocol.DataCenter.SubscribeTrendV2("trend_push",
                                                                        temp_security,
                                                                        this.get_subscribe_fields(temp_security));
                job.Pushed += PushJobr_Pushed;
                this.PushJobs.Add(job);
            }
        }

        private void PushJobr_Pushed(DataPushJob pushjob, DataResponse data_response)
        {
            // Pushes arrive off the UI thread; Dispatcher.Invoke runs the merge and redraw where
            // the axis and canvas can be touched.
            base.Dispatcher.Invoke(() =>
            {
                // No time-convert argument is given, so push timestamps are used as delivered.
                TrendReplyData data = new TrendReplyData(data_response as DataResponseV2, null);

                if (data == null || data.IsBad())
                {
                    return;
                }

                // Pushes tagged with another security's full code are dropped, guarding against
                // late data after a switch.
                if (data.data_ex.ContainsKey(Core.QuoteFields.full_code))
                {
                    if (data.data_ex[Core.QuoteFields.full_code].ValueAsString() != this.Security.ToString())
                    {
                        return;
                    }
                }
                if (this.trendReplyDataCache != null)
                {
                    // Only the first pushed item is merged.
                    TrendReplyDataItem new_trend_data_item = data.data[0];

                    var new_datetime = new_trend_data_item.date_time;

                    DateTime seraching_date_time = default;

                    if (time_zone_market_info_service.instance.IsNewTime(_security))
                    {
                        // In new-time mode a tick is filed under the end of its minute, e.g.
                        // 09:30:25 becomes 09:31:00. A result at minute 1 that is missing from the
                        // axis, e.g. 10:01, steps back to 10:00.
                        seraching_date_time = (new_trend_data_item.date_time.AddSeconds(-new_trend_data_item.date_time.Second)).AddMinutes(1);
                        if (seraching_date_time.Minute == 1)
                        {
                            if (this.axis_x.value_to_index(seraching_date_time) < 0)
                            {
                                seraching_date_time = seraching_date_time.AddMinutes(-1);
                            }
                        }
                    }
                    else
                    {
                        // Otherwise the tick is filed under the start of its minute, e.g. 09:30:25
                        // becomes 09:30:00.
                        seraching_date_time = (new_trend_data_item.date_time.AddSeconds(-new_trend_data_item.date_time.Second));
                    }

                    // A time outside the trading sessions is redirected to the cached item at the
                    // index of the last plotted point.
                    if (this.axis_x.value_to_index(seraching_date_time) < 0)
                    {
                        if (this.trendReplyDataCache == null || this.trendReplyDataCache.data.Count == 0
                            || this.trend_series_data.points.Count == 0)
                        {
                            return;
                        }

                        seraching_date_time = this.trendReplyDataCache.data[this.trend_series_data.points.Count - 1].date_time;
                    }

                    bool is_new_dt = true;
                    // An existing bucket with the exact time has the pushed fields written over
                    // its own, keeping fields the push lacks.
                    foreach (var dt in this.trendReplyDataCache.data)
                    {
                        if (dt.date_time == seraching_date_time)
                        {
                            foreach (var k_v in new_trend_data_item.field_values)
                            {
                                dt.field_values[k_v.Key] = k_v.Value;
                            }
                            is_new_dt = false;
                            break;
                        }
                    }

                    if (is_new_dt)
                    {
                        // A time not yet cached is appended as a new bucket, and the whole series
                        // is rebuilt from the cache below.
                        this.trendReplyDataCache.data.Add(new TrendReplyDataItem(seraching_date_time, new_trend_data_item.field_values, true));
                    }

                    this.UpdateReplied(this.Security, this.grid_base_line, this.pre_settlement);
                }
            });
        }

        /// <summary>
        /// The source zone and daylight flag depend on the security, while the target conversion is
        /// fixed at -28800 with no daylight.
        /// </summary>
        private ConvertTimeArg GetTimeConvertArg(Security security)
        {
            var arg = new ConvertTimeArg();
            arg.TimeZone = time_zone_market_info_service.instance.get_time_zone(security);
            arg.IsDayLight = time_zone_market_info_service.instance.get_time_daylights(security);

            arg.TimeZoneConvert = -28800;
            arg.IsDayLightConvert = false;

            return arg;
        }

        public void cache_pre_realtime_data(RealtimeReplyData realtime_replied, Security security)
        {
            // Any exception is swallowed, leaving the cache empty or as it was.
            try
            {
                if (PreRealtimeCache == null)
                    PreRealtimeCache = new Dictionary<Field, FieldValue>();

                if (realtime_replied.data.ContainsKey(security))
                {
                    Dictionary<Field, object> sec_data_kv = realtime_replied.data[security];
                    // The whole cache is replaced by the security's fields, not merged.
                    PreRealtimeCache = sec_data_kv.ConvertToFieldValueDic();
                }
            }
            catch
            {
            }
        }

        private void CachePrePrice(TrendReplyData trendReplyData)
        {
            trendReplyData.data_ex.TryGetValue(Core.QuoteFields.prev_close, out var fieldValue);
            this.pre_close = fieldValue.ValueAsDouble();

            // Here pre_settlement still holds the value from the previous call, because it is
            // reassigned only at the end of this method.
            if ((this.Security.Market.IsFutureOrSpot() || this.Security.Market.IsOption()))
            {
                if (!double.IsNaN(this.pre_settlement) && this.pre_settlement > 0.0000000001)
                    this.pre_close = this.pre_settlement;
            }


            // The realtime reply may lack the chosen field; a missing key leaves no cached value.
            this.PreRealtimeCache.TryGetValue((this.Security.Market.IsFutureOrSpot() || this.Security.Market.IsOption() ? Core.QuoteFields.pre_settlement : Core.QuoteFields.prev_close), out var baseValue);
            this.grid_base_line = baseValue.ValueAsDouble();
            // For futures, spot and options a NaN settlement falls back to the previous close.
            if ((this.Security.Market.IsFutureOrSpot() || this.Security.Market.IsOption()))
            {
                if (double.IsNaN(this.grid_base_line))
                {
                    this.PreRealtimeCache.TryGetValue(Core.QuoteFields.prev_close, out var closeValue);
                    this.grid_base_line = closeValue.ValueAsDouble();
                }
            }

            this.pre_settlement = this.grid_base_line;
        }

        public void UpdateReplied(Security security, double grid_base_line, double pre_settlement)
        {
            var session = time_zone_market_info_service.instance.GetSession(security);

            // The session string reshapes the market's trade times and the x-axis before any point
            // is placed on it.
            if (!string.IsNullOrEmpty(session))
            {
                ConvertTimeArg _arg = GetTimeConvertArg(security);
                TradeTimeSpanCollectionHelper.ChangeTradeTime(security.Market, session, _arg);
                this.axis_x.set_trading_session_collection(security.Market.Info.TradeTime);
            }


            // Points and the float records are cleared first, so a missing cache leaves an empty
            // line.
            this.trend_series_data.points.Clear();
            float_dic.Clear();
            if (trendReplyDataCache == null || trendReplyDataCache.data_ex == null) return;

            var max = double.MinValue;
            var min = double.MaxValue;

            this.pre_transaction_volume = 0;
            foreach (var item in trendReplyDataCache.data)
            {
                var latest = double.NaN;

                latest = (item.field_values.ContainsKey(QuoteFields.latest) ? item.field_values[QuoteFields.latest].ValueAsDouble() : double.NaN);

                // NaN or MinValue marks a missing price; the base price is drawn in its place so
                // the line stays continuous.
                if (double.IsNaN(latest) || latest == double.MinValue)
                {
                    latest = grid_base_line;
                }
                // In these markets a zero price is also treated as missing.
                if ((security.Market.IsOneOfNewThreeOrBeiJing()) || security.Market.IsFutureOrSpot() || security.Market.IsOption())
                {
                    if (latest == 0)
                    {
                        latest = grid_base_line;
                    }
                }

                if (latest > max) max = latest;
                if (latest < min) min = latest;

                this.trend_series_data.points.Add(new PolyLinePoint(latest, item.date_time));

                double transaction_volume = 0;
                item.field_values.TryGetValue(Core.QuoteFields.transaction_volume, out var fv);
                transaction_volume = fv.ValueAsDouble();

                // Volume per bucket is the cumulative value minus the previous bucket's, e.g. 1500
                // after 1200 gives 300; the first bucket is measured against zero.
                var item_data = new float_item_data()
                {
                    date_time = item.date_time,
                    lastest_price = latest,
                    transaction_volume = transaction_volume - pre_transaction_volume,
                };

                this.pre_transaction_volume = transaction_volume;

                // A missing cumulative volume is reset to zero, so the next bucket is measured
                // against zero.
                if (double.IsNaN(this.pre_transaction_volume) || double.MinValue == this.pre_transaction_volume)
                {
                    this.pre_transaction_volume = 0;
                }

                this.float_dic[item.date_time] = item_data;
            }
            // The range is symmetric about the base price so it sits mid-height, e.g. base 100,
            // min 97, max 102 gives a half-width of 3 and a range of 97 to 103.
            var value = Math.Max(Math.Abs(pre_settlement - min), Math.Abs(max - pre_settlement));
            axis_y.set_single_range(pre_settlement - value, pre_settlement + value);
            this.InitPlotter(trend_series_data);
            this.DrawPloyLine();
        }

        private void InitPlotter(PolyLineData trend_series_data)
        {
            var view_ploy_line = new Weldalio.Widgets.FuturesMiniTrend.PloyLineParamter();
            // The pen compares the last point with grid_base_line: above uses the rise pen, below
            // the fall pen, and equal or no points the unchanged pen.
            view_ploy_line.series_pen = (trend_series_data.points.Count > 0 && trend_series_data.points.Last().value > this.grid_base_line) ? Theme.Pens[PenKeys.DataRise] : ((trend_series_data.points.Count > 0 && trend_series_data.points.Last().value < this.grid_base_line) ? Theme.Pens[PenKeys.DataFall] : Theme.Pens[PenKeys.DataUnchanged]);
            view_ploy_line.plot_area = this.GetPlotArea();
            view_ploy_line.series_data = trend_series_data;
            view_ploy_line.axis_x = this.axis_x;
            view_ploy_line.axis_y = this.axis_y;
            this.polyLineDataPlotter.listParamter = new List<PloyLineParamter>() { view_ploy_line };


        }
        private void DrawPloyLine()
        {
            drawCanvas.MainSeriesVisual.PlotVisual();
        }

        /// <summary>
        /// Leaves a 5-unit margin on each side, clamped at zero, e.g. 200 by 80 gives a 190 by 70
        /// area at (5,5).
        /// </summary>
        public virtual Rect GetPlotArea()
        {
            var width = this.ActualWidth;
            width = width - 10 < 0 ? 0 : width - 10;
            var height = this.ActualHeight;
            height = height - 10 < 0 ? 0 : height - 10;
            Rect plot_area = new Rect(new Point(5, 5), new Size(width, height));
            return plot_area;
        }

        public override bool isLogicSealMember { get; set; }
        /// <summary>
        /// Market changes are ignored; the data depends only on Security.
        /// </summary>
        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
            // Without a valid security there is nothing to request.
            if (this._security.IsNullOrBad())
            {
                return;
            }
            try
            {
                this.RequestTrendAsyac(this.Security);
            }
            catch (Exception)
            {

            }
        }

        public override void StopDataFeed()
        {
            // Clearing trendReplyDataCache makes any push that arrives later skip its merge.
            PreRealtimeCache = null;
            trendReplyDataCache = null;
            PushJobs.Stop();
            PushJobs.Clear();
        }
    }

    public class FuturesSecurityGridModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.FuturesSecurityGrid;

        public override Widget CreateWidget()
        {
            return new FuturesSecurityGridWidget(this);
        }
    }

}
