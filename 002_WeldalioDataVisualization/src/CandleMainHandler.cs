/*
 * Turns four extra per-day fields into a chart pane: stacked columns for each candle with ZDMR and
 * BDMR drawn upward and ZDMC and BDMC downward, plus one moving-average polyline. RequestOtherData
 * fetches up to 500 records of those fields for the current security and merges them by parsed
 * date into series_cache_dic. CalcPlotData then clears the plot sets and runs DealData, which
 * aligns the cache with the main candle points, fills kdj_dic and the line and column points, and
 * widens a Y range that is then made symmetric around zero. InitVisualParameter binds those sets
 * and the shared axes to the two visuals, while GetTitleInfoDataSet and GetMoveNextPoint read
 * kdj_dic and the line points for a given date.
 */
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Interface;
using Weldalio.DataModel.Business;
using GalvoLin.Interface;
using Weldalio.EventAggragetor;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Sdk.Common;
using Weldalio.Sdk.Apm;
using Weldalio.UI;
using System.Windows;
using Weldalio.Sdk.Interface;

namespace Weldalio.DataVisualization
{
    using EntityPointsDict = Dictionary<DateTime, Dictionary<Weldalio.Core.Field, Weldalio.Core.FieldValue>>;

    public class CandleMainHandler : CandleIndicatorsBaseDataHandler
    {
        /// <summary>
        /// Holds one point per candle with the average-line value; GetMoveNextPoint also searches
        /// this list to place the cursor.
        /// </summary>
        PolyLineDataSet ma5poLyLineSeriesData = new PolyLineDataSet();
        public IPolyLineVisual ma5poLyLinePlotter = new PolyLineVisual();

        /// <summary>
        /// Column points built by DealData, each with two upward values and two negated downward
        /// values.
        /// </summary>
        public MainColumnDataSet column_series_data = new MainColumnDataSet();
        public IColumnVisual columnPlotter = new MainCandleColumnVisual();

        //标题
        readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();

        /// <summary>
        /// Per-date results of DealData, keyed by candle date and read by the title; emptied on
        /// every CalcPlotData.
        /// </summary>
        SortedDictionary<DateTime, main_item_data> kdj_dic = new SortedDictionary<DateTime, main_item_data>();

        /// <summary>
        /// The four fields sent in ZDMR_request; DealData pairs ZDMR with BDMR on the buy side and
        /// ZDMC with BDMC on the sell side.
        /// </summary>
        readonly List<QuoteField> request_fields = new List<QuoteField>
        {
            QuoteFields.ZDMR,
            QuoteFields.ZDMC,
            QuoteFields.BDMR,
            QuoteFields.BDMC
        };
        /// <summary>
        /// Raw reply values keyed by parsed date; filled by on_ZDMR_replied and cleared at the
        /// start of every request.
        /// </summary>
        SortedDictionary<DateTime, Dictionary<Field, FieldValue>> series_cache_dic = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>();
        /// <summary>
        /// Per-date raw values copied from the cache in DealData; dates the cache lacks get no
        /// entry, so TryGetValue reads them as 0.
        /// </summary>
        Dictionary<DateTime, double> all_ZDMR = new Dictionary<DateTime, double>();
        Dictionary<DateTime, double> all_ZDMC = new Dictionary<DateTime, double>();
        Dictionary<DateTime, double> all_BDMR = new Dictionary<DateTime, double>();
        Dictionary<DateTime, double> all_BDMC = new Dictionary<DateTime, double>();

        /// <summary>
        /// Registers both visuals with the base list, then sets IsNeedRequestOtherData to true.
        /// </summary>
        public CandleMainHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            this.visualList.Add(ma5poLyLinePlotter);
            this.visualList.Add(columnPlotter);
            this.IsNeedRequestOtherData = true;
        }

        /// <summary>
        /// Works only from series_cache_dic and the main candle points; the security and push
        /// arguments are not read here.
        /// </summary>
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            this.InitLineParam();//计算参数

            this.InitPreData();//数据初始化



            // These defaults give a -100..100 Y range when the cache is empty or DealData returns
            // early; DealData only widens them.
            double min = 0, max = 100;

            if (this.series_cache_dic.Count > 0)
            {
                this.DealData(ref min, ref max);
            }
            // The range is made symmetric so zero sits mid-pane, e.g. min -250 and max 180 give
            // -250..250.
            max = Math.Max(Math.Abs(min), Math.Abs(max));

            this.BaseYAxisHandler.SetYSingleRange(-max, max);
            this.BaseYAxisHandler.SetYaSingleRange(-max, max);
        }

        void InitLineParam()
        {

        }

        /// <summary>
        /// Empties the per-date results and both plot sets so DealData can append fresh points
        /// without duplicates.
        /// </summary>
        void InitPreData()
        {
            this.kdj_dic.Clear();

            this.ma5poLyLineSeriesData.Points.Clear();
            this.column_series_data.points.Clear();

        }

        /// <summary>
        /// Clears the line visual's parameters, the column visual's bound series and the line
        /// points; kdj_dic and the column point list are left as they are.
        /// </summary>
        public override void ClearData()
        {
            this.ma5poLyLinePlotter?.listParameter?.Clear();
            this.columnPlotter?.columnParameter?.series_data?.Clear();
            this.ma5poLyLineSeriesData?.Points?.Clear();
        }

        /// <summary>
        /// Finds the line point at date moved by offest bars and returns its screen position with
        /// its date; it returns (0,0) and the input date when there are no line points.
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            DateTime offestDate = this.BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            var pd = this.ma5poLyLineSeriesData.Points.Find(p => p.DateTime == offestDate);
            // The two end keys jump straight to the first or last point, whatever GetPerNextDate
            // returned.
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                pd = offest == CandleConfig.KeyRightEnd ? this.ma5poLyLineSeriesData.Points.LastOrDefault() : this.ma5poLyLineSeriesData.Points.FirstOrDefault();
            }
            // A date with no point, such as one past either end, falls back to the last point for
            // positive offsets and the first otherwise.
            if (pd == null)
            {
                pd = offest > 0 ? this.ma5poLyLineSeriesData.Points.LastOrDefault() : this.ma5poLyLineSeriesData.Points.FirstOrDefault();
                if (pd == null) { return new Tuple<Point, DateTime>(new Point(0, 0), date); }
            }
            System.Windows.Point top_left = this.plotAreaData.GetPlotArea().TopLeft;
            int index = this.BaseXAxisHandler.GetXAxis().value_to_index(pd.DateTime);
            var _candleLineData = this._candleDataHandler.GetCandleSeriesData();
            // Centre of the stick: with index 3, stickWidth 7, stickInterval 2, left 10 and margin
            // 5, x = 27 + 10 + 5 + 3 = 45.
            double x = index * (_candleLineData.stickWidth + _candleLineData.stickInterval) + top_left.X + _candleLineData.leftDefaultMargin + (_candleLineData.stickWidth - 1) / 2;
            // Y is flipped because screen y grows downward: height 200, ratio 0.25 and top 20 give
            // 150 + 20 = 170.
            double y = this.plotAreaData.PlotAreaHeight * (1 - this.BaseYAxisHandler.GetYAxis().ConvertValueToRatio(pd.Value)) + top_left.Y;
            return new Tuple<Point, DateTime>(new Point(x, y), pd.DateTime);
        }

        /// <summary>
        /// The column visual is adjusted first; the polyline gets its Z-index before it is
        /// adjusted.
        /// </summary>
        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(this.columnPlotter);
            CanvasLayered.SetZIndex(this.ma5poLyLinePlotter.AsDrawingVisual(), TrendCandleZIndexValue.CONSTKeyPriceLine);
            chart.AdjustVisuals(this.ma5poLyLinePlotter);
        }

        /// <summary>
        /// Rebuilds both visual parameters from the current stick geometry and axes; both visuals
        /// draw against the same X and Y axes.
        /// </summary>
        public override void InitVisualParameter()
        {
            var _candleLineData = this._candleDataHandler.GetCandleSeriesData();
            this.ma5poLyLinePlotter.listParameter.Clear();
            var parameter = new PolylineParameter() { isCandle = true };
            var lineInfoList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleMainPack, this._candleDataHandler.KlinePeriod);
            // When the first line is hidden, only the average line parameter is skipped; the
            // column parameter is still built.
            if (lineInfoList[0].IsShow)
            {
                parameter.series_pen = lineInfoList[0].pen;
                parameter.plot_area = this.plotAreaData.GetPlotArea();
                parameter.series_data = this.ma5poLyLineSeriesData;
                parameter.axis_x = this.BaseXAxisHandler.GetXAxis();
                parameter.axis_y = this.BaseYAxisHandler.GetYAxis();
                parameter.stickInterval = this._candleDataHandler.GetCandleSeriesData().stickInterval;
                parameter.stickWidth = this._candleDataHandler.GetCandleSeriesData().stickWidth;
                parameter.leftDefaultMargin = this._candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
                this.ma5poLyLinePlotter.listParameter.Add(parameter);
            }

            // The column parameter is always rebuilt and replaces the previous one, so column
            // drawing does not depend on line visibility.
            MainCandleColumnLineParameter columnParam = new MainCandleColumnLineParameter();
            columnParam.plot_area = this.plotAreaData.GetPlotArea();
            columnParam.series_data = this.column_series_data;
            columnParam.axis_x = this.BaseXAxisHandler.GetXAxis();
            columnParam.axis_y = this.BaseYAxisHandler.GetYAxis();
            columnParam.stickWidth = _candleLineData.stickWidth;
            columnParam.stickInterval = _candleLineData.stickInterval;
            columnParam.leftDefaultMargin = _candleLineData.leftDefaultMargin;
            // Each column is as wide as a candle stick.
            columnParam.LineWidth = columnParam.stickWidth;

            this.columnPlotter.columnParameter = columnParam;
        }

        /// <summary>
        /// Only the one field request is made.
        /// </summary>
        public override async Task RequestOtherData()
        {
            await ZDMR_request();
        }


        /// <summary>
        /// 最大买入、买出
        /// </summary>
        async Task ZDMR_request()
        {
            // The cache is cleared before the early return, so a request made with no candles
            // leaves it empty and CalcPlotData falls back to its default range.
            this.series_cache_dic.Clear();

            CandleLineDataSet _candleLineData = this._candleDataHandler.GetCandleSeriesData();
            if (_candleLineData == null || _candleLineData.points == null || _candleLineData.points.Count == 0) { return; }


            // Asks for 500 records, which may not match the number of candles shown; DealData only
            // uses dates present in both.
            int dayCount = 500;
            RightArgs immortalRight = new RightArgs
            {
                Status = RightStatus.Immortal,
                IsVolumeExclude = false,
            };

            var rsp2_v2 = await NewProtocol.DataCenter.RequestCandleV2(
                    _candleDataHandler.curSecurity,
                    Periods.candle_financial,
                    dayCount,
                    "0",
                    request_fields,
                    immortalRight,
                    "");

            // The reply is parsed into CandleReplyDataV2 on a pool thread; on_ZDMR_replied then
            // runs after the await.
            var data = await Task.Run(() =>
        {
            return new CandleReplyDataV2(rsp2_v2, Periods.candle_financial);
        });

            on_ZDMR_replied(data);
        }

        /// <summary>
        /// Merges the reply into series_cache_dic by date; it does not clear the cache itself, so
        /// repeated calls overwrite matching fields and add new ones.
        /// </summary>
        public void on_ZDMR_replied(CandleReplyDataV2 data)
        {
            var rsp_data = data;
            // An empty reply leaves the cache unchanged.
            if (rsp_data.data.Count <= 0) { return; }
            foreach (var item in rsp_data.data)
            {
                DateTime date_time;
                // Rows whose date field does not parse exactly as yyyyMMdd are skipped entirely.
                if (DateTime.TryParseExact(item[QuoteFields.date_time.AsField()].ValueAsString(),
                    "yyyyMMdd",
                    System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None,
                    out date_time))
                {
                    // Every field except the date is stored; a later row with the same date
                    // overwrites earlier values field by field.
                    foreach (var pair in item.Where(p => p.Key.FieldID != QuoteFields.date_time.FieldID))
                    {
                        if (!this.series_cache_dic.ContainsKey(date_time))
                        {
                            Dictionary<Field, FieldValue> dic_temp = new Dictionary<Field, FieldValue>();
                            dic_temp.Add(pair.Key, pair.Value);
                            this.series_cache_dic.Add(date_time, dic_temp);
                        }
                        else
                        {
                            this.series_cache_dic[date_time][pair.Key] = pair.Value;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 数据处理
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        void DealData(ref double min, ref double max)
        {
            // Fills kdj_dic and both plot sets from candle points and the cache, widening min and
            // max to the tallest buy stack and deepest sell stack.
            CandleLineDataSet _candleLineData = this._candleDataHandler.GetCandleSeriesData();
            if (_candleLineData == null || _candleLineData.points == null || _candleLineData.points.Count == 0) { return; }
            if (this.series_cache_dic.Count <= 0) { return; }
            // All of these lists stay parallel to the candle points: each loop pass adds exactly
            // one entry to each, so index which later matches the candle order.
            List<double> all_vol_values = new List<double>();
            List<double> MR_values = new List<double>();
            List<double> MC_values = new List<double>();
            List<double> JMR_values = new List<double>();
            List<double> MR_ma = new List<double>();
            List<double> MC_ma = new List<double>();
            List<double> JMT_ma = new List<double>();
            List<double> AVE_LINE = new List<double>();
            List<double> vol_ma = new List<double>();
            all_ZDMR.Clear();
            all_ZDMC.Clear();
            all_BDMR.Clear();
            all_BDMC.Clear();
            try
            {
                SortedDictionary<DateTime, Dictionary<Field, FieldValue>> main_cacheData = this.series_cache_dic;
                EntityPointsDict cacheData = this._candleDataHandler.GetPartialCacheData();
                foreach (var item in _candleLineData.points)
                {
                    DateTime date = item.date_time;
                    // A candle missing from the partial cache or its volume field throws here;
                    // volume falls back to 0 and the failure is logged, but the loop continues.
                    try
                    {
                        double volume_value = cacheData[date][QuoteFields.transaction_volume.AsField()].ValueAsDouble();
                        all_vol_values.Add(volume_value);
                    }
                    catch (Exception e)
                    {
                        all_vol_values.Add(0);
                        StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "CandleMainHandler", Business = "DealData", Message = "K线数据遍历异常" }, e);
                    }
                    // Candles without cached field data get zeros in every list, keeping the lists
                    // aligned.
                    if (!main_cacheData.ContainsKey(date))
                    {
                        MR_values.Add(0);
                        MC_values.Add(0);
                        JMR_values.Add(0);
                        MR_ma.Add(0);
                        MC_ma.Add(0);
                        JMT_ma.Add(0);
                        AVE_LINE.Add(0);
                        vol_ma.Add(0);
                        continue;
                    }

                    // These dictionaries are cleared at the start of each pass, so they hold only
                    // the dates the cache holds on this pass.
                    all_ZDMR[date] = GetFieldDoubleValue(main_cacheData[date], QuoteFields.ZDMR);
                    all_ZDMC[date] = GetFieldDoubleValue(main_cacheData[date], QuoteFields.ZDMC);
                    all_BDMR[date] = GetFieldDoubleValue(main_cacheData[date], QuoteFields.BDMR);
                    all_BDMC[date] = GetFieldDoubleValue(main_cacheData[date], QuoteFields.BDMC);

                    // Reads back the values just stored; the defaults only matter if a key were
                    // absent.
                    double ZDMR = 0;
                    all_ZDMR.TryGetValue(date, out ZDMR);
                    double BDMR = 0;
                    all_BDMR.TryGetValue(date, out BDMR);
                    double ZDMC = 0;
                    all_ZDMC.TryGetValue(date, out ZDMC);
                    double BDMC = 0;
                    all_BDMC.TryGetValue(date, out BDMC);

                    // Example: ZDMR 300 and BDMR 200 give SMR 500; ZDMC 100 and BDMC 50 give SMC
                    // 150, so the net value is 350.
                    var SMR = ZDMR + BDMR;
                    var SMC = ZDMC + BDMC;

                    MR_values.Add(SMR);
                    MC_values.Add(SMC);
                    JMR_values.Add(SMR - SMC);
                    // The average slots are filled with zeros here and written later by
                    // formulas.ma.
                    MR_ma.Add(0);
                    MC_ma.Add(0);
                    JMT_ma.Add(0);
                    AVE_LINE.Add(0);
                    vol_ma.Add(0);
                }
            }
            catch (Exception e)
            {
                // Any other failure in the loop ends processing with nothing plotted and min and
                // max left at their defaults.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "CandleMainHandler", Business = "DealData" }, e);
                return;
            }
            this.kdj_dic.Clear();

            // The first configured parameter is the moving-average length in days, used for all
            // five averages.
            var paramList = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleMainPack, this._candleDataHandler.KlinePeriod);
            var ma_day = paramList[0];
            formulas.ma(MR_values, MR_ma, ma_day, 1);
            formulas.ma(MC_values, MC_ma, ma_day, 1);
            formulas.ma(JMR_values, JMT_ma, ma_day, 1);
            // The average line is computed from the same net series as JMT_ma but with -1 as the
            // last argument.
            formulas.ma(JMR_values, AVE_LINE, ma_day, -1);
            formulas.ma(all_vol_values, vol_ma, ma_day, 1);

            // Index into the parallel lists, advanced once per candle in the same order as the
            // first loop.
            int which = 0;
            foreach (var item in _candleLineData.points)
            {
                DateTime date = item.date_time;
                main_item_data data = new main_item_data();

                double ZDMR = 0;
                all_ZDMR.TryGetValue(date, out ZDMR);
                double BDMR = 0;
                all_BDMR.TryGetValue(date, out BDMR);
                double ZDMC = 0;
                all_ZDMC.TryGetValue(date, out ZDMC);
                double BDMC = 0;
                all_BDMC.TryGetValue(date, out BDMC);

                // Raw values are divided by 100 for plotting; dates absent from the cache keep 0.
                data.ZDMR_value = ZDMR / 100;
                data.ZDMC_value = ZDMC / 100;
                data.BDMR_value = BDMR / 100;
                data.BDMC_value = BDMC / 100;
                data.vol_value = vol_ma[which];
                data.MR_value = MR_ma[which];
                data.MC_value = MC_ma[which];
                data.JMR_value = MR_ma[which];
                // The average line gets the same 100 divisor as the column values so both share
                // one Y scale.
                data.ave_value = AVE_LINE[which] / 100;
                // Duplicate candle dates overwrite each other here, with the later position
                // winning.
                this.kdj_dic[date] = data;
                which++;
            }

            // Every candle date was written to kdj_dic by the loop above, so this indexer lookup
            // finds each one.
            foreach (var item in _candleLineData.points)
            {
                DateTime date = item.date_time;
                var data = this.kdj_dic[date];
                ma5poLyLineSeriesData.Points.Add(new PolyLinePoint(data.ave_value, date));

                // Example: ZDMR_value 3 and BDMR_value 2 raise max to at least 5; ZDMC_value 1 and
                // BDMC_value 0.5 lower min to at most -1.5.
                max = Math.Max(max, data.ZDMR_value + data.BDMR_value);
                min = Math.Min(min, -(data.ZDMC_value + data.BDMC_value));

                // Sell values are negated so they are drawn below zero, matching the negative min.
                column_series_data.points.Add(new MainColumnPonit(date, data.ZDMR_value, data.BDMR_value, -data.ZDMC_value, -data.BDMC_value, -1));
            }
        }

        /// <summary>
        /// Returns 0 when the field is missing or its value is NaN, so gaps plot at zero.
        /// </summary>
        public static double GetFieldDoubleValue(Dictionary<Field, FieldValue> dic, Field field)
        {
            FieldValue value;
            if (dic.TryGetValue(field, out value))
            {
                return DoubleNaNToNum(value.ValueAsDouble(), 0);
            }
            return 0;
        }

        /// <summary>
        /// Replaces NaN with defaultValue; other values, infinities included, pass through
        /// unchanged.
        /// </summary>
        public static double DoubleNaNToNum(double data, double defaultValue)
        {
            if (!double.IsNaN(data))
            {
                return data;
            }
            return defaultValue;
        }

        /// <summary>
        /// Builds one summary line for dateTime from kdj_dic, or returns an empty list when that
        /// date has no data.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            this.titleArgsList.Clear();
            double ave = 0.0;
            double net = 0.0;
            double buy_value = 0;
            double sell_value = 0;
            if (this.kdj_dic.ContainsKey(dateTime))
            {
                // Averaged buy and sell values are divided by 1,000,000 for display: MR_value
                // 3,000,000 gives 3.0 and MC_value 1,000,000 gives 1.0, so net is 2.0.
                buy_value = this.kdj_dic[dateTime].MR_value / (10000 * 100);
                sell_value = this.kdj_dic[dateTime].MC_value / (10000 * 100);
                net = buy_value - sell_value;
                ave = net;
            }
            else
            {
                return this.titleArgsList;
            }

            // The suffix wording switches when net is negative; the amount itself is shown as an
            // absolute value.
            string str = "万手，净买入 ";
            if (net < 0)
            {
                str = "万手，净卖出 ";
            }

            // The averaged volume is scaled by the same 1,000,000 so the share below is unitless.
            double all_vol = double.IsNaN(this.kdj_dic[dateTime].vol_value) ? 0 : this.kdj_dic[dateTime].vol_value;
            all_vol = all_vol / (10000 * 100);

            // Share of volume as a percent: net 2.0 over volume 10 gives 20; with zero or negative
            // volume it stays 0.
            double perpence = 0;
            if (all_vol > 0)
            {
                perpence = Math.Abs(net) / all_vol * 100;
            }

            DateTime lastDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            main_item_data lastData;
            kdj_dic.TryGetValue(lastDate, out lastData);
            ArrowHeadDataSet adds = new ArrowHeadDataSet();

            if (!double.IsNaN(ave))
            {
                string valueStr = ave.ToString("F2");
            }

            // The day count shown in the title is the same first parameter used as the average
            // length in DealData.
            var paramList = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleMainPack, this._candleDataHandler.KlinePeriod);
            this.titleArgsList.Add(new MainTitleArgs(
               $"统计：{paramList[0]}天机构买入 {buy_value.ToString("F1")}万手，卖出 {sell_value.ToString("F1")}{str}{Math.Abs(net).ToString("F1")}万手，占总成交 {perpence.ToString("F1")}%",
                    BrushKeys.C1));
            return this.titleArgsList;
        }
    }
}
