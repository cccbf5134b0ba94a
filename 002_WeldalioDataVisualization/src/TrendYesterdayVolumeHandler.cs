/*
 * Draws a sub-chart that compares each minute's traded volume or amount today with the same minute
 * of an earlier session, and builds the title text that shows both values and their change rate.
 * RequestOtherData fetches the earlier session's trend for the security that CalcPlotData last
 * stored in _security. CalcPlotData then builds the earlier series, builds today's series from the
 * cached filtered trend, moves the earlier timestamps onto today's date and fills a per-time
 * lookup. VerifyYesterdayData runs last. InitVisualParameter turns both data sets into line
 * parameters on one shared Y range, and GetTitleInfoDataSet reads the lookup for a hovered time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.UI;
using Weldalio.Util;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// Besides the shared base handler behaviour, it exposes playback state; when IsTrendPlayback
    /// is set, the earlier session is found from PlaybackCurTime instead of the live date.
    /// </summary>
    public class TrendYesterdayVolumeHandler : TrendIndicatorsBaseDataHandler, ITrendPlaybackRealtime
    {
        /// <summary>
        /// Set only by CalcPlotData, so RequestOtherData works on whatever security was last
        /// calculated.
        /// </summary>
        private Security _security;
        /// <summary>
        /// Raw earlier-session trend reply; it is null for excluded markets, when no day bar comes
        /// back or when the trend request throws.
        /// </summary>
        private TrendReplyData _yestertodayTrendReplyData;
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        /// <summary>
        /// Line parameter index 1 is drawn on this visual; index 0 goes to the today visual.
        /// </summary>
        private readonly IPolyLineVisual _yestertodayPolyLineVisual = new PolyLineVisual();
        private readonly PolyLineDataSet _yestertodayPolyLineDataSet = new PolyLineDataSet();
        private readonly IPolyLineVisual _todayPolyLineVisual = new PolyLineVisual();
        private readonly PolyLineDataSet _todayPolyLineDataSet = new PolyLineDataSet();

        /// <summary>
        /// Kept in step with the point lists, except in multiple-trend mode where earlier-day
        /// placeholder points get no entry here.
        /// </summary>
        private readonly List<double> _todayResult = new List<double>();
        private readonly List<double> _yestertodayResult = new List<double>();
        /// <summary>
        /// Keyed by the earlier-session point times after they are moved onto today's date; value1
        /// holds today's value and value2 the earlier one.
        /// </summary>
        private SortedDictionary<DateTime, index_item_data> _indexData = new SortedDictionary<DateTime, index_item_data>();

        public override YAxisHandler BaseYAxisHandler { get; } = new DeputyChartNormalYAxisHandler();

        /// <summary>
        /// Both visuals are registered in the base list; the flag marks that this handler needs the
        /// extra request made by RequestOtherData.
        /// </summary>
        public TrendYesterdayVolumeHandler(ITrendInnerDataProvider trendDataHandler) : base(trendDataHandler)
        {
            visualList.Add(_yestertodayPolyLineVisual);
            visualList.Add(_todayPolyLineVisual);

            _trendDataHandler = trendDataHandler;
            IsNeedRequestOtherData = true;
        }
        public bool IsTrendPlayback { get; set; }
        public DateTime PlaybackCurTime { get; set; }
        /// <summary>
        /// Set by VerifyYesterdayData; when false, GetTitleInfoDataSet hides the earlier-session
        /// title and the change rate.
        /// </summary>
        public bool IsYesterdayDataValid { get; set; }
        /// <summary>
        /// Rebuilds the earlier series from the stored reply; with no reply it leaves both
        /// collections empty, which later leaves _indexData empty.
        /// </summary>
        private void CalYestertodayVolumeData(Security sec)
        {
            _yestertodayResult.Clear();
            _yestertodayPolyLineDataSet.Points.Clear();
            if (_yestertodayTrendReplyData == null || _yestertodayTrendReplyData.data == null)
            {
                return;
            }
            // Entry 1 of this list chooses the unit: shown means volume, hidden means amount, so
            // the list must hold at least two entries.
            List<IndicatorParamsInfo> paramsInfoList =  Singleton<IndicatorParamterManager>.GetInstance().GetParamsInfoList(IndicatorKeys.YestodayVolumePack, Periods.trend);
            DateTime? closeAuctionEndTime = null;
            // Only markets that support close-auction display get a cutoff, and the cutoff is the
            // start of the auction span.
            if (FutureHelper.IsSupportShowCloseAuction(sec))
            {
                var closeAuctionItem = time_zone_market_info_service.instance.GetAuctionTimeSpan(sec);
                if (closeAuctionItem != null)
                {
                    closeAuctionEndTime = closeAuctionItem.start;
                }
            }
            foreach (var replyDataItem in _yestertodayTrendReplyData.data)
            {
                // Items after the cutoff's time of day are dropped only while the trend handler
                // reports auction state; for a 14:57 start, a 14:58 item is skipped.
                if (closeAuctionEndTime != null && closeAuctionEndTime.Value != DateTime.MinValue
                    && this._trendDataHandler.GetAuctionState() && replyDataItem.date_time.TimeOfDay.CompareTo(closeAuctionEndTime.Value.TimeOfDay) > 0) continue;
                double value = 0.0;
                // A missing field leaves value at 0, so the point is still added; volume is
                // divided by shares per unit, for example 50000 / 100 = 500.
                if (paramsInfoList[1].IsShow)
                {
                    if (replyDataItem.field_values.ContainsKey(QuoteFields.transaction_volume))
                    {
                        value = replyDataItem.field_values[QuoteFields.transaction_volume].ValueAsDouble();
                    }
                    _yestertodayResult.Add(value / sec.Market.Info.ShareCountPerUnit);
                    _yestertodayPolyLineDataSet.Points.Add(new PolyLinePoint(value / sec.Market.Info.ShareCountPerUnit, replyDataItem.date_time));
                }
                else
                {
                    if (replyDataItem.field_values.ContainsKey(QuoteFields.transaction_amount))
                    {
                        value = replyDataItem.field_values[QuoteFields.transaction_amount].ValueAsDouble();
                    }
                    _yestertodayResult.Add(value);
                    _yestertodayPolyLineDataSet.Points.Add(new PolyLinePoint(value, replyDataItem.date_time));
                }
            }
        }

        /// <summary>
        /// Asks for one day bar with the date "0", or the playback date formatted as yyyyMMdd, and
        /// takes that bar's date as the session whose minute trend is then requested.
        /// </summary>
        private async Task<TrendReplyData> RequestYestertodayVolumeData(Security sec)
        {
            var date = IsTrendPlayback?PlaybackCurTime.ToString("yyyyMMdd"):"0";
            // This request sits outside the try block, so its exceptions reach the caller instead
            // of being logged here.
            CandleReplyDataV2 candle = new CandleReplyDataV2(
                await NewProtocol.DataCenter.RequestCandleV2(sec, Periods.day, 1, date,
                new List<QuoteField>() { QuoteFields.date_time, QuoteFields.open }, new RightArgs() { Status = RightStatus.RightNone}), Periods.day,null);
            try
            {
                // With no day bar there is no session date to ask for, so null is returned and the
                // earlier line stays empty.
                if (candle.data.Count>0)
                {
                    string daytime = candle.data[0][QuoteFields.date_time].ValueAsString();
                    var trendReply =
                        await NewProtocol.DataCenter.RequestTrendV2(sec, daytime, new QuoteField[] { QuoteFields.transaction_volume, QuoteFields.transaction_amount });

                    // The reply is parsed into TrendReplyData on the thread pool.
                    return await Task.Run(() => new TrendReplyData(trendReply, null));
                }
                else
                {
                    return null;
                }
                
            }
            catch (Exception ex)
            {
                // Failures are logged and reported to APM, and null is returned, so the chart goes
                // on with today's line only.
                Logger.Error(ex.ToString());
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "TrendYesterdayVolumeHandler" ,Business = "CalYestertodayVolumeData"}, ex);
                return null;
            }
           
        }

        /// <summary>
        /// Builds today's series, then reshapes the earlier series against it; it relies on
        /// CalYestertodayVolumeData having run first, because it edits the earlier points and pairs
        /// them with today's values.
        /// </summary>
        private void CalTodayVolumeData(TrendReplyData trendReplyData, Security sec)
        {
            _todayPolyLineDataSet.Points.Clear();
            _todayResult.Clear();
            _indexData.Clear();
            DateTime _maxTodayDateTime = new DateTime();
            DateTime _todayTime = new DateTime();
            // The date of the last item counts as "today"; in multiple-trend mode, items from
            // other dates become placeholders.
            if (trendReplyData.data.Any())
                _todayTime = trendReplyData.data.Last().date_time.Date;
            List<IndicatorParamsInfo> paramsInfoList = Singleton<IndicatorParamterManager>.GetInstance().GetParamsInfoList(IndicatorKeys.YestodayVolumePack, Periods.trend);
            foreach (TrendReplyDataItem replyDataItem in trendReplyData.data)
            {
                 // Earlier days in a multiple-trend view get a zero point so the X positions still
                 // line up, but no value is added to _todayResult.
                 if(trendXDataHandler.IsMultipleTrend)
                {
                    if (_todayTime == replyDataItem.date_time.Date)
                    {
                        double ret = 0; if (paramsInfoList[1].IsShow)
                        {
                            if (replyDataItem.field_values.ContainsKey(QuoteFields.transaction_volume))
                            {
                                ret = replyDataItem.field_values[QuoteFields.transaction_volume].ValueAsDouble();
                                // A negative value drops the whole item, point included, so points
                                // and results both shrink.
                                if (ret < 0) continue;
                            }
                            _todayPolyLineDataSet.Points.Add(new PolyLinePoint(ret / sec.Market.Info.ShareCountPerUnit, replyDataItem.date_time));
                            _todayResult.Add(ret / sec.Market.Info.ShareCountPerUnit);
                        }
                        else
                        {
                            if (replyDataItem.field_values.ContainsKey(QuoteFields.transaction_amount))
                            {
                                ret = replyDataItem.field_values[QuoteFields.transaction_amount].ValueAsDouble();
                                if (ret < 0) continue;
                            }
                            _todayPolyLineDataSet.Points.Add(new PolyLinePoint(ret, replyDataItem.date_time));
                            _todayResult.Add(ret);
                        }
                    }
                    else
                    {
                        _todayPolyLineDataSet.Points.Add(new PolyLinePoint(0, replyDataItem.date_time));
                    }
                }
                else
                {
                    double ret = 0;
                    if (paramsInfoList[1].IsShow)
                    {
                        if (replyDataItem.field_values.ContainsKey(QuoteFields.transaction_volume))
                        {
                            ret = replyDataItem.field_values[QuoteFields.transaction_volume].ValueAsDouble();
                            if (ret < 0) continue;
                        }
                        _todayPolyLineDataSet.Points.Add(new PolyLinePoint(ret / sec.Market.Info.ShareCountPerUnit, replyDataItem.date_time));
                        _todayResult.Add(ret / sec.Market.Info.ShareCountPerUnit);
                    }
                    else
                    {
                        if (replyDataItem.field_values.ContainsKey(QuoteFields.transaction_amount))
                        {
                            ret = replyDataItem.field_values[QuoteFields.transaction_amount].ValueAsDouble();
                            // NaN amounts are skipped only in this single-day branch; the
                            // multiple-trend branch lets them through.
                            if (ret < 0 || double.IsNaN(ret)) continue;
                        }
                        _todayPolyLineDataSet.Points.Add(new PolyLinePoint(ret, replyDataItem.date_time));
                        _todayResult.Add(ret);
                    }
                }
            }

            // With no points, _maxTodayDateTime keeps the default DateTime, and the loops below
            // then skip moving timestamps.
            if (_todayPolyLineDataSet.Points.Count > 0)
                _maxTodayDateTime = _todayPolyLineDataSet.Points[_todayPolyLineDataSet.Points.Count-1].DateTime.Date;

            // Keeps each earlier point's time of day on today's date, so a 10:31 point lands at
            // 10:31 today and can match the X axis scales.
            for (var i = 0; i < _yestertodayResult.Count; i++)
            {
                if (_maxTodayDateTime != new DateTime())
                    _yestertodayPolyLineDataSet.Points[i].DateTime = _maxTodayDateTime + _yestertodayPolyLineDataSet.Points[i].DateTime.TimeOfDay;
            }

            // Drops earlier points whose moved time is not an X axis scale; i-- looks at the same
            // index again after a removal.
            var yestertodayCount = _yestertodayResult.Count;
            for (int i = 0; i < yestertodayCount; i++)
            {
                // The Count - 1 > i test means the last earlier point is never removed, even when
                // it is off the scales.
                if (_yestertodayPolyLineDataSet.Points.Count - 1 > i && _yestertodayResult.Count - 1 > i && !this.trendXDataHandler.GetScales().Contains(_yestertodayPolyLineDataSet.Points[i].DateTime))
                {
                    _yestertodayPolyLineDataSet.Points.RemoveAt(i);
                    _yestertodayResult.RemoveAt(i);
                    i--;
                }
            }

            // Pairs values by position, not by time: value1 is today's i-th result and stays at
            // its default when today has fewer entries.
            for (int i = 0; i < _yestertodayResult.Count; i++)
            {
                if (_maxTodayDateTime != new DateTime())
                    _yestertodayPolyLineDataSet.Points[i].DateTime = _maxTodayDateTime + _yestertodayPolyLineDataSet.Points[i].DateTime.TimeOfDay;

               var item = new index_item_data();
                if (i < _todayResult.Count)
                    item.value1 = _todayResult[i];
                item.value2 = _yestertodayResult[i];
                // SortedDictionary.Add throws on a duplicate key, so two earlier points with the
                // same moved time would raise here.
                _indexData.Add(_yestertodayPolyLineDataSet.Points[i].DateTime, item);
            }
        }
        /// <summary>
        /// Index 0 is today's line and index 1 the earlier line; a hidden line adds no parameter,
        /// so its visual draws nothing.
        /// </summary>
        private void CreatePolyLineParameter(int index, PolyLineDataSet polyLineDataSet, List<PolylineParameter> polylineParameterList)
        {
            PolylineParameter obj = new PolylineParameter();
            var paramsInfoList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.YestodayVolumePack, Periods.trend);
            if (!paramsInfoList[index].IsShow)
            {
                return;
            }
            obj.series_pen = paramsInfoList[index].pen;

            obj.plot_area = plotAreaData.GetPlotArea();
            obj.series_data = polyLineDataSet;
            obj.axis_x = BaseXAxisHandler.GetXAxis();
            obj.axis_y = BaseYAxisHandler.GetYAxis();
            polylineParameterList.Add(obj);
        }

        /// <summary>
        /// Returns the percent change of k against d, with its colour key through brushKey. Zero,
        /// NaN or MinValue on either side gives "0.00%" unchanged; for example, k=120 and d=100
        /// give "20.00%" rise.
        /// </summary>
        private string GetChangeRateStr(double k_value, double d_value, out string brushKey)
        {
            if (d_value == 0 || k_value == 0 || double.IsNaN(k_value) || double.IsNaN(d_value) || k_value == double.MinValue || d_value == double.MinValue)
            {
                brushKey = BrushKeys.DataUnchanged;
                return "0.00%";
            }

            var ret = (k_value - d_value) / d_value * 100;
            if (Double.IsNaN(ret))
            {
                brushKey = BrushKeys.DataUnchanged;
                return "--";
            }

            // k equal to d gives ret 0, which falls through to the fall colour with "0.00%".
            if (ret > 0)
            {
                brushKey = BrushKeys.DataRise;
                return ret.ToString("F2") + "%";
            }
            
            brushKey = BrushKeys.DataFall;
            return ret.ToString("F2") + "%";
        }

        /// <summary>
        /// Formats a value for the title: 250000000 becomes "2.50亿", 35000 becomes "3.50万", and
        /// 9999.7 is cut to "9999". Exactly 10000 stays "10000" because the tests are strict.
        /// </summary>
        string get_kdj_value(double value)
        {
            if (double.IsNaN(value) || value == double.MinValue)
            {
                return "0.00";
            }

            if (value > 100000000)
            {
                return (value/100000000).ToString("F2") + "亿";
            }

            if (value > 10000)
            {
                return (value/10000.0).ToString("F2") + "万";
            }

            return ((int)value).ToString("F0");
        }
        /// <summary>
        /// The reply is reset first, so an excluded or failing security never keeps the previous
        /// security's data.
        /// </summary>
        public override async Task RequestOtherData()
        {
            _yestertodayTrendReplyData = null;
            //获取昨日的成交量
            if (_security.IsBad() ||_security.Market.IsFutureStock() || _security.Market.IsOneOf(Markets.BasicForeignExchange, Markets.RegularForeignExChange, Markets.ReverseForeignExchange,Markets.CrossForeignExchange, Markets.PreciousMetal))
            {
                return;
            }
            _yestertodayTrendReplyData = await RequestYestertodayVolumeData(_security);
        }
        /// <summary>
        /// The same market exclusions as RequestOtherData apply, and all data and line parameters
        /// are cleared for those securities.
        /// </summary>
        public override void CalcPlotData(Security calSecurity,bool isPush = false)
        {
            _security = calSecurity;
            if (_security.IsBad() ||_security.Market.IsFutureStock() || _security.Market.IsOneOf(Weldalio.DataModel.Business.Markets.BasicForeignExchange, Weldalio.DataModel.Business.Markets.RegularForeignExChange, Weldalio.DataModel.Business.Markets.ReverseForeignExchange, Weldalio.DataModel.Business.Markets.CrossForeignExchange, Weldalio.DataModel.Business.Markets.PreciousMetal))
            {
                ClearAllData();
                return;
            }

            CalYestertodayVolumeData(calSecurity);
            TrendReplyData trendReplyData = _trendDataHandler.GetFilterTrendCacheDic();
            // Today's data needs both data_ex and data to be non-empty; otherwise everything is
            // cleared, including the earlier series just built.
            if (trendReplyData == null || trendReplyData.data_ex == null ||
                trendReplyData.data_ex.Count <= 0 || trendReplyData.data.Count <= 0)
            {
                ClearAllData();
                return;
            }
            CalTodayVolumeData(trendReplyData, calSecurity);
            // Runs last because it may clear the earlier points that CalTodayVolumeData just
            // built.
            VerifyYesterdayData(trendReplyData);
        }

        /// <summary>
        /// Marks the earlier data invalid when it is missing, or when its last date equals today's
        /// last date, which means the request returned the current session.
        /// </summary>
        private void VerifyYesterdayData(TrendReplyData trendReplied)
        {
            IsYesterdayDataValid = true;
            if (_yestertodayTrendReplyData != null && _yestertodayTrendReplyData.data!=null && 
               _yestertodayTrendReplyData.data.Count > 0)
            {
                if (trendReplied.data.Last().date_time.Date ==
                    _yestertodayTrendReplyData.data.Last().date_time.Date)
                {
                    // Only the drawn points are cleared; _yestertodayResult and _indexData keep
                    // their values, and the title hides them through the flag.
                    _yestertodayPolyLineDataSet.Points.Clear();
                    IsYesterdayDataValid = false;
                }
            }
            else
            {
                IsYesterdayDataValid = false;
            }
        }

        private void ClearAllData()
        {
            _todayPolyLineDataSet.Points.Clear();
            _todayResult.Clear();
            _indexData.Clear();

            _yestertodayResult.Clear();
            _yestertodayPolyLineDataSet.Points.Clear();
            ClearData();
        }
        /// <summary>
        /// Drops only the line parameters and leaves the data sets intact, so the next
        /// InitVisualParameter can rebuild them.
        /// </summary>
        public override void ClearData()
        {
            _yestertodayPolyLineVisual.listParameter.Clear();
            _todayPolyLineVisual.listParameter.Clear();
        }

        /// <summary>
        /// Finds the today point that is offest X-axis steps away from date and returns its screen
        /// position and time.
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date) // offest代表左右移位数，date为当前日期
        {
            var offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            var targetPoint = _todayPolyLineDataSet.Points.Find(p => p.DateTime == offestDate);
            
            // The end keys jump straight to the first or last today point, whatever the stepped
            // date was.
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                targetPoint = offest == CandleConfig.KeyRightEnd
                    ? _todayPolyLineDataSet.Points.LastOrDefault()
                    : _todayPolyLineDataSet.Points.FirstOrDefault();
            }
                        
            // When no point sits at the stepped date, a positive offset falls back to the last
            // point and any other offset to the first; with no points at all, the origin is
            // returned with the given date.
            if (targetPoint == null)
            {
                targetPoint = offest>0?_todayPolyLineDataSet.Points.LastOrDefault():_todayPolyLineDataSet.Points.FirstOrDefault();

                if (targetPoint == null)
                {
                    return new Tuple<Point, DateTime>(new Point(0,0), date);
                }
            }

            var helper = plotAreaData.GetPlotArea();
            var chartTopLeft = helper.TopLeft; // 图表区域左上点

            // 计算选中点位置
            var locationChartPoint = new Point();
            
            locationChartPoint.X = BaseXAxisHandler.GetXAxis().DateTimeToPointX(targetPoint.DateTime);
            // The ratio counts from the bottom, so with height 200, ratio 0.25 and top 10, Y = 200
            // * 0.75 + 10 = 160.
            locationChartPoint.Y = plotAreaData.PlotAreaHeight * (1.0 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(targetPoint.Value)) + chartTopLeft.Y;
            return new Tuple<Point, DateTime>(locationChartPoint, targetPoint.DateTime);
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            try
            {
                // MinValue means no hovered time, so the latest today point is used.
                if (dateTime == DateTime.MinValue && _todayPolyLineDataSet.Points.Count > 0)
                {
                    dateTime = _todayPolyLineDataSet.Points.Last().DateTime;
                }

                index_item_data indexValue;
                // Only times in _indexData have values; any other time gives one empty gray title.
                if (_indexData.ContainsKey(dateTime))
                {
                    indexValue = _indexData[dateTime];
                }
                else
                {
                    return new List<MainTitleArgs>() {
                        new MainTitleArgs("", BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness)};
                }

                string _t_text = "--";
                string _y_text = "--";

                if (indexValue != null)
                {
                    _t_text = get_kdj_value(indexValue.value1);
                    _y_text = get_kdj_value(indexValue.value2);
                }

                titleArgsList.Clear();
                var paramsList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.YestodayVolumePack, Periods.trend);
                var paramsInfoList = Singleton<IndicatorParamterManager>.GetInstance().GetParamsInfoList(IndicatorKeys.YestodayVolumePack, Periods.trend);
                // paramsList controls line visibility, while paramsInfoList[1] only switches the
                // label between volume and amount.
                if (paramsList[0].IsShow)
                {
                    MainTitleArgs _t;
                    if (paramsInfoList[1].IsShow)
                    {
                        _t = new MainTitleArgs("今日总量:" + _t_text, paramsList[0].ColorIndex, null, ChartHelpers.DefaultZeroThickness);
                    }
                    else
                    {
                        _t = new MainTitleArgs("今日总额:" + _t_text, paramsList[0].ColorIndex, null, ChartHelpers.DefaultZeroThickness);
                    }
                    titleArgsList.Add(_t);
                }
                
                if (paramsList[1].IsShow && IsYesterdayDataValid)
                {
                    MainTitleArgs _y;
                    if (paramsInfoList[1].IsShow)
                    {
                        _y = new MainTitleArgs("昨日总量:" + _y_text, paramsList[1].ColorIndex, null, ChartHelpers.DefaultParamThickness);
                    }
                    else
                    {
                        _y = new MainTitleArgs("昨日总额:" + _y_text, paramsList[1].ColorIndex, null, ChartHelpers.DefaultParamThickness);
                    }
                    titleArgsList.Add(_y);
                }

                //如果没有昨日成交量数据则不要显示盘中设置的数据
                if (IsYesterdayDataValid)
                {
                    // Change rate is today against the earlier value at the same time; it is shown
                    // only when the earlier data is valid.
                    string _difference_str;
                    string _changeRateBandKey;
                    _difference_str = GetChangeRateStr(indexValue.value1, indexValue.value2, out _changeRateBandKey);

                    MainTitleArgs _k = new MainTitleArgs("变化率 " + _difference_str, _changeRateBandKey, null, ChartHelpers.DefaultParamThickness);

                    titleArgsList.Add(_k);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are reported and give an empty list; on success the reused
                // titleArgsList field is returned, so each call returns the same instance.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "TrendYesterdayVolumeHandler", Business = "GetTitleInfoDataSet" }, ex);
                return new List<MainTitleArgs>();
            }


            return titleArgsList;
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(_yestertodayPolyLineVisual);
            chart.AdjustVisuals(_todayPolyLineVisual);
        }

        /// <summary>
        /// Both lines share one Y range taken from the lowest and highest of both data sets, so
        /// they are drawn on the same scale; this must follow CalcPlotData.
        /// </summary>
        public override void InitVisualParameter()
        {
            _yestertodayPolyLineVisual.listParameter.Clear();
            _todayPolyLineVisual.listParameter.Clear();

            var lowest = Math.Min(_todayPolyLineDataSet.Lowest, _yestertodayPolyLineDataSet.Lowest);
            var highest = Math.Max(_todayPolyLineDataSet.Highest, _yestertodayPolyLineDataSet.Highest);
            BaseYAxisHandler.SetYSingleRange(lowest, highest);
            BaseYAxisHandler.SetYaSingleRange(lowest, highest);

            CreatePolyLineParameter(0, _todayPolyLineDataSet, _todayPolyLineVisual.listParameter);
            CreatePolyLineParameter(1, _yestertodayPolyLineDataSet, _yestertodayPolyLineVisual.listParameter);
        }
    }
}
