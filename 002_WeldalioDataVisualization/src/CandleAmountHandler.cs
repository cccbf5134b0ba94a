/*
 * Builds the plot data for a candle-chart sub-panel of per-candle transaction amounts: one column
 * per candle, up to three moving-average lines, a dashed estimated column for the current day and
 * extra columns for limit states. CalcPlotData rebuilds everything from the candle cache, calling
 * CalcaMa first so the MA lists it indexes exist, and fills the time-keyed dictionaries that
 * GetTitleInfoDataSet reads later. InitVisualParameter then binds these datasets to the six
 * plotters and sets the Y range, so it has to run after CalcPlotData. Limit-state columns are
 * filled by CalcPriceLimitsPlotData, bound by InitPriceLimitsPlotParameter and drawn by
 * PriceLimitsPlot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Misc;
using static Weldalio.Sdk.NewProtocol;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using System.Windows.Controls;
using Weldalio.Context;
using GalvoLin.Interface;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// Besides the amount columns and MA lines, also serves the limit-state columns through
    /// ICandlePriceLimitsOperation.
    /// </summary>
    public class CandleAmountHandler : CandleIndicatorsBaseDataHandler, ICandlePriceLimitsOperation
    {
        /// <summary>
        /// Upper bound of the plotted data, set by CalcPlotData as the larger of the highest column
        /// and the highest MA value, and used for the Y range.
        /// </summary>
        public double highest;
        public double lowest;

        /// <summary>
        /// Packs the columns from the last CalcPlotData as time string plus amount pairs; returns
        /// an empty array if no columns have been built.
        /// </summary>
        public override Newtonsoft.Json.Linq.JArray GetPackJsonData()
        {
            var array = new Newtonsoft.Json.Linq.JArray();
            foreach (var column in column_series_data.points)
            {
                var date = column.date_time;
                var jObject = new Newtonsoft.Json.Linq.JObject
                {
                    ["time"] = date.ToString(),
                    ["成交额"] = column.endValue
                };
                array.Add(jObject);
            }
            return array;
        }

        #region 属性与字段
        /// <summary>
        /// Dashed pen (4 on, 2 off) that marks the estimated column apart from real ones.
        /// </summary>
        private Pen _virtualAmountPen = Pens.MakePen(BrushKeys.SecurityName, 1.0, new DashStyle(new DoubleCollection { 4, 2 }, 0));


        public override YAxisHandler BaseYAxisHandler { get; } = new DeputyChartNormalYAxisHandler();

        //始终为PolyLinePoint类型集合
        private readonly PolyLineDataSet ma5_series_data = new PolyLineDataSet();
        private readonly PolyLineDataSet ma10_series_data = new PolyLineDataSet();
        private readonly PolyLineDataSet ma20_series_data = new PolyLineDataSet();
        /// <summary>
        /// One point per visible candle, in the same order as the candle series; GetVirtualAmount
        /// and GetMoveNextPoint read it as well as the plotter.
        /// </summary>
        private readonly ColumnDataSet column_series_data = new ColumnDataSet();
        /// <summary>
        /// Holds at most one point, the estimated column for the last candle.
        /// </summary>
        private readonly ColumnDataSet virtual_column_series_data = new ColumnDataSet();
        private readonly ColumnDataSet _priceLimitsSeriesData = new ColumnDataSet();

        private readonly IPolyLineVisual ma5poLyLinePlotter = new PolyLineVisual();
        private readonly IPolyLineVisual ma10poLyLinePlotter = new PolyLineVisual();
        private readonly IPolyLineVisual ma20poLyLinePlotter = new PolyLineVisual();
        private readonly IColumnVisual columnPlotter = new CandleColumnVisual();
        private readonly IColumnVisual virtualColumnPlotter = new CandleColumnVisual();
        private readonly IColumnVisual _priceLimitsColumnPlotter = new CandleColumnVisual();

        /// <summary>
        /// Three lists for the first, second and third MA line; each entry pairs a cached candle
        /// time with its MA value, and a list stays empty while its line is hidden.
        /// </summary>
        private readonly List<List<MaForAmountData>> dic_mavol_list = new List<List<MaForAmountData>>();
        /// <summary>
        /// Keyed by candle time so title lookups for a hovered date need no search; these are
        /// refilled on each CalcPlotData.
        /// </summary>
        private readonly Dictionary<DateTime, double> amountDic = new Dictionary<DateTime, double>();
        private readonly Dictionary<DateTime, double> m5Dic = new Dictionary<DateTime, double>();
        private readonly Dictionary<DateTime, double> m10Dic = new Dictionary<DateTime, double>();
        private readonly Dictionary<DateTime, double> m20Dic = new Dictionary<DateTime, double>();
        /// <summary>
        /// Reused across calls: GetTitleInfoDataSet returns this same instance, so its content
        /// changes on the next call.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();

        /// <summary>
        /// Requests the realtime fields GetVirtualAmount reads, registers all six visuals, and adds
        /// three empty lists so indexes 0 to 2 exist before CalcaMa runs.
        /// </summary>
        public CandleAmountHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            AdditionRealtimeFieldList = new List<Weldalio.Core.QuoteField> { QuoteFields.LTSZ, QuoteFields.upperlim, QuoteFields.lowerlim };

            visualList.Add(ma5poLyLinePlotter);
            visualList.Add(ma10poLyLinePlotter);
            visualList.Add(ma20poLyLinePlotter);
            visualList.Add(columnPlotter);
            visualList.Add(virtualColumnPlotter);
            visualList.Add(_priceLimitsColumnPlotter);

            dic_mavol_list.Add(new List<MaForAmountData>());
            dic_mavol_list.Add(new List<MaForAmountData>());
            dic_mavol_list.Add(new List<MaForAmountData>());
        }

        /// <summary>
        /// Puts the estimated column in place of any earlier one; it is skipped when the estimate
        /// is NaN or infinite, there are no columns, the estimate equals the last real amount, or
        /// the security is no longer the current one.
        /// </summary>
        private void ReplotLastColumn(Security security)
        {
            var amount = GetVirtualAmount();
            if (double.IsInfinity(amount) || double.IsNaN(amount))
                return;
            if (column_series_data.points.Count <= 0)
                return;
            if (amount == column_series_data.points.Last().endValue || amount == double.NaN || security != _candleDataHandler.curSecurity || column_series_data.points.Count <= 0)
                return;
            // The second value is the last real amount plus one, where real columns use zero; e.g.
            // last amount 500000000 and estimate 800000000 give a point with 500000001 and
            // 800000000 on the last candle's date.
            var testp = new ColumnPonit(column_series_data.points.Last().date_time.Date, column_series_data.points.Last().endValue + 1, amount, _virtualAmountPen, false);
            virtual_column_series_data.points.Clear();
            virtual_column_series_data.points.Add(testp);
        }

        #endregion

        #region PlotData

        /// <summary>
        /// Clears all series and dictionaries before reading the cache, so an empty cache leaves
        /// nothing from a previous security or period.
        /// </summary>
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            amountDic.Clear();
            m5Dic.Clear();
            m10Dic.Clear();
            m20Dic.Clear();

            ma5_series_data.Points.Clear();
            ma10_series_data.Points.Clear();
            ma20_series_data.Points.Clear();
            column_series_data.points.Clear();

            dic_mavol_list[0].Clear();
            dic_mavol_list[1].Clear();
            dic_mavol_list[2].Clear();

            // Largest MA value met while filling the lines, so the Y range can cover MA lines that
            // rise above every column.
            var maxMa = 0d;

            var kLineData = _candleDataHandler.GetAllCandleCacheData();
            var lineDataSet = _candleDataHandler.GetCandleSeriesData();
            var pre_close = lineDataSet.pre_close;
            if (kLineData == null || kLineData.Count == 0)
                return;

            // Only the first cached candle is checked; without the amount field the axis is set
            // from the emptied column set and nothing is drawn.
            var item = kLineData.First();
            if (!item.Value.ContainsKey(QuoteFields.transaction_amount))
            {
                BaseYAxisHandler.SetYSingleRange(column_series_data.lowest, column_series_data.highest);
                BaseYAxisHandler.SetYaSingleRange(column_series_data.lowest, column_series_data.highest);

                return;
            }

            // Must run before the loop, which reads dic_mavol_list by position.
            CalcaMa();

            var candleParamList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.candle_amount_pack, _candleDataHandler.KlinePeriod);

            var risebrush = CandleConfig.NormalCandleLineBodyRisePen.Brush;
            var falllbrush = CandleConfig.NormalCandleLineBodyFallPen.Brush;

            // Position in the MA lists of the first visible candle, found once through the first
            // shown line and then advanced by one per candle; all three lists come from the same
            // cache entries in the same order, so any shown list gives the same position, e.g. 29
            // for i = 0 then 30 for i = 1.
            var maIndex = 0;
            for (int i = 0; i < lineDataSet.points.Count; i++)
            {
                //得到索引index
                if (i == 0)
                {
                    if (candleParamList[0].IsShow)
                    {
                        maIndex = dic_mavol_list[0].FindIndex(temp => temp.Time == lineDataSet.points[0].date_time);
                    }
                    else if (candleParamList[1].IsShow)
                    {
                        maIndex = dic_mavol_list[1].FindIndex(temp => temp.Time == lineDataSet.points[0].date_time);
                    }
                    else if (candleParamList[2].IsShow)
                    {
                        maIndex = dic_mavol_list[2].FindIndex(temp => temp.Time == lineDataSet.points[0].date_time);
                    }
                }
                else
                {
                    maIndex += 1;
                }

                var xValue = lineDataSet.points[i].date_time;
                // Every visible candle time must be in the cache with close, open and amount
                // fields.
                var dic = kLineData[xValue];
                var close = dic[QuoteFields.close].ValueAsDouble();
                var open = dic[QuoteFields.open].ValueAsDouble();
                var amount = dic[QuoteFields.transaction_amount].ValueAsDouble();
                // Rising candles get the rise border and stay hollow; falling ones are filled,
                // which GetTitleInfoDataSet later reads back as the fall color.
                var isRise = ChartHelpers.IsRise(i, close, open, lineDataSet, kLineData);
                var borderPen = isRise ? CandleConfig.NormalCandleLineBorderRisePen : CandleConfig.NormalCandleLineBorderFallPen;
                var candleAmountPoint = new ColumnPonit(xValue, 0, amount, borderPen, false);
                candleAmountPoint.isFill = !isRise;
                candleAmountPoint.fillBrush = isRise ? risebrush : falllbrush;
                column_series_data.points.Add(candleAmountPoint);
                amountDic[xValue] = amount;

                // Each shown line gets one point per candle and its value is kept for titles; a
                // negative position stores NaN and adds no point.
                if (candleParamList[0].IsShow)
                {
                    InitMaParam(maIndex, xValue, ma5_series_data, dic_mavol_list[0], ref maxMa, out var m5);
                    m5Dic[xValue] = m5;
                }
                if (candleParamList[1].IsShow)
                {
                    InitMaParam(maIndex, xValue, ma10_series_data, dic_mavol_list[1], ref maxMa, out var m10);
                    m10Dic[xValue] = m10;
                }
                if (candleParamList[2].IsShow)
                {
                    InitMaParam(maIndex, xValue, ma20_series_data, dic_mavol_list[2], ref maxMa, out var m20);
                    m20Dic[xValue] = m20;
                }
            }
            // E.g. highest column 900000000 and highest MA 950000000 give a range top of
            // 950000000.
            lowest = column_series_data.lowest;
            highest = Math.Max(column_series_data.highest, maxMa);

            // Only where IsSupportExtension holds is the estimated column built and the range
            // widened to include it.
            if (IsSupportExtension())
            {
                ReplotLastColumn(calSecurity);
                SetBaseYaRange();
            }
           
        }

        /// <summary>
        /// Binds the estimated column to its plotter and sets both Y ranges to the union of the
        /// estimated and the real ranges; lowest and highest must already be set by CalcPlotData.
        /// </summary>
        private void SetBaseYaRange()
        {
            virtualColumnPlotter.columnParameter = GetColumnLineParameter(virtual_column_series_data);
            var virtualLowest = virtual_column_series_data.lowest;
            var virtualHighest = virtual_column_series_data.highest;
            BaseYAxisHandler.SetYSingleRange(Math.Min(virtualLowest, lowest), Math.Max(virtualHighest, highest));
            BaseYAxisHandler.SetYaSingleRange(Math.Min(virtualLowest, lowest), Math.Max(virtualHighest, highest));
        }

        /// <summary>
        /// True only with a valid current security, day period, a market among those listed or
        /// Shanghai/Shenzhen A, and the fourth line entry shown.
        /// </summary>
        private bool IsSupportExtension()
        {
            var result = false;
            if (_candleDataHandler == null || Security.IsNullOrBad(this._candleDataHandler.curSecurity))
                return result;
            if (_candleDataHandler.curSecurity.Market.IsOneOfShanghaiShenzhenStockA())
            {
                if (_candleDataHandler.KlinePeriod.Key == Periods.day.Key)
                    result = true;
            }
            else
            {
                if (_candleDataHandler.curSecurity.Market.IsOneOf(Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex, Markets.JalsavanTreeIndustry))
                {
                    if (_candleDataHandler.KlinePeriod.Key == Periods.day.Key)
                        result = true;
                }
            }
            // Entry 3 of the line info list switches the estimated column, so that list needs at
            // least four entries.
            return result && Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.candle_amount_pack, _candleDataHandler.KlinePeriod)[3].IsShow;
        }

        /// <summary>
        /// Adds the MA entry at the given position to the line and reports its value; a negative
        /// position leaves ma as NaN, and a NaN value never raises max because comparisons with NaN
        /// are false.
        /// </summary>
        private void InitMaParam(int index, DateTime dateTime, PolyLineDataSet polyLineData, List<MaForAmountData> amountDatas, ref double max, out double ma)
        {
            ma = double.NaN;
            if (index >= 0)
            {
                MaForAmountData data = amountDatas[index];
                polyLineData.Points.Add(new PolyLinePoint(data.Amount, data.Time));
                ma = data.Amount;
                if (data.Amount > max)
                    max = data.Amount;
            }
        }

        /// <summary>
        /// 计算MA
        /// </summary>
        void CalcaMa()
        {
            dic_mavol_list[0].Clear();
            dic_mavol_list[1].Clear();
            dic_mavol_list[2].Clear();
            // The three MA periods; the largest, e.g. 20 for 5, 10 and 20, is passed to
            // GetPartialCacheData.
            var maList = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.candle_amount_pack, _candleDataHandler.KlinePeriod);
            int max = Math.Max(maList[0], maList[1]);
            max = Math.Max(max, maList[2]);
            var kLineData = _candleDataHandler.GetPartialCacheData(max);
            // Positions in volumeList match kLineData entries only while every entry carries the
            // amount field, since the second loop walks all entries.
            var volumeList = new List<double>();
            foreach (var item in kLineData)
            {
                if (item.Value.ContainsKey(QuoteFields.transaction_amount))
                {
                    var amount = item.Value[QuoteFields.transaction_amount].ValueAsDouble();
                    volumeList.Add(amount);
                }
            }
            var candleParamList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.candle_amount_pack, _candleDataHandler.KlinePeriod);
            var m5List = new List<double>();
            var m10List = new List<double>();
            var m20List = new List<double>();
            //计算MA
            if (candleParamList[0].IsShow)
                m5List = formulas.moving_average(volumeList, maList[0]);
            if (candleParamList[1].IsShow)
                m10List = formulas.moving_average(volumeList, maList[1]);
            if (candleParamList[2].IsShow)
                m20List = formulas.moving_average(volumeList, maList[2]);
            // Pairs each cache entry with the average at the same position; positions past the end
            // of the result get NaN.
            var indexnum = 0;
            foreach (var item in kLineData)
            {
                if (candleParamList[0].IsShow)
                    dic_mavol_list[0].Add(new MaForAmountData(item.Key, indexnum < m5List.Count ? m5List[indexnum] : double.NaN));
                if (candleParamList[1].IsShow)
                    dic_mavol_list[1].Add(new MaForAmountData(item.Key, indexnum < m10List.Count ? m10List[indexnum] : double.NaN));
                if (candleParamList[2].IsShow)
                    dic_mavol_list[2].Add(new MaForAmountData(item.Key, indexnum < m20List.Count ? m20List[indexnum] : double.NaN));
                indexnum++;
            }
        }

        #endregion

        #region 准备作图

        /// <summary>
        /// Empties the plotters' parameters; the datasets are rebuilt by CalcPlotData.
        /// </summary>
        public override void ClearData()
        {
            this.ma5poLyLinePlotter.listParameter.Clear();
            this.ma10poLyLinePlotter.listParameter.Clear();
            this.ma20poLyLinePlotter.listParameter.Clear();

            this.columnPlotter.columnParameter.series_data?.Clear();
            this.virtualColumnPlotter.columnParameter.series_data?.Clear();
            this._priceLimitsColumnPlotter?.columnParameter?.series_data?.Clear();
        }

        /// <summary>
        /// Finds the column offest steps from date on the X axis; the two end keys jump to the
        /// first or last column, a missing target falls back to the last column for positive steps
        /// or the first otherwise, and no columns returns (0,0) with the given date.
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            var offestDate = this.BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            ColumnPonit item = this.column_series_data.points.Find((p) => p.date_time == offestDate);
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                item = offest == CandleConfig.KeyRightEnd ? this.column_series_data.points.LastOrDefault() : this.column_series_data.points.FirstOrDefault();
            }
            if (item == null)
            {
                item = offest > 0 ? this.column_series_data.points.LastOrDefault() : this.column_series_data.points.FirstOrDefault();
                if (item == null)
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
            }
            var topLeft = this.plotAreaData.GetPlotArea().TopLeft;
            var index = this.BaseXAxisHandler.GetXAxis().value_to_index(item.date_time, false);
            var lineDataSet = this._candleDataHandler.GetCandleSeriesData();
            // Centers on the stick: e.g. index 3, stick width 7, interval 2, area left 10, margin
            // 4 gives 27 + 10 + 4 + 3 = 44.
            var x = index * ((double)(lineDataSet.stickWidth + lineDataSet.stickInterval)) + topLeft.X + lineDataSet.leftDefaultMargin + (lineDataSet.stickWidth - 1) / 2;
            // Y counts down from the top: e.g. height 200, value ratio 0.25 and top 50 give 200 ×
            // 0.75 + 50 = 200.
            var y = this.plotAreaData.PlotAreaHeight * (1 - this.BaseYAxisHandler.GetYAxis().ConvertValueToRatio(item.endValue, double.NaN)) + topLeft.Y;
            return new Tuple<Point, DateTime>(new Point(x, y), item.date_time);
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            // A date without a column yields a single empty gray title.
            if (amountDic.ContainsKey(dateTime) == false) return new List<MainTitleArgs> { new MainTitleArgs("", BrushKeys.Gray8, default, ChartHelpers.DefaultThickness) };
            var amount = amountDic[dateTime];
            var candleAmountParamList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.candle_amount_pack, _candleDataHandler.KlinePeriod);
            var m5 = double.NaN;
            var m10 = double.NaN;
            var m20 = double.NaN;
            // These lookups need CalcPlotData to have stored the date while the line was shown.
            if (candleAmountParamList[0].IsShow)
                m5 = m5Dic[dateTime];
            if (candleAmountParamList[1].IsShow)
                m10 = m10Dic[dateTime];
            if (candleAmountParamList[2].IsShow)
                m20 = m20Dic[dateTime];

            var lastDatetime = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            // A previous candle with no stored value counts as 0, so any positive amount then
            // shows as a rise.
            var lastVolume = amountDic.TryGetValue(lastDatetime, out var temp) ? temp : default;
            var lastm5 = m5Dic.TryGetValue(lastDatetime, out var temp2) ? temp2 : default;
            var lastm10 = m10Dic.TryGetValue(lastDatetime, out var temp3) ? temp3 : default;
            var lastm20 = m20Dic.TryGetValue(lastDatetime, out var temp4) ? temp4 : default;
            titleArgsList.Clear();
            string colorIndex = BrushKeys.Gray8;
            ColumnPonit columnKPoint = column_series_data.points.Find(x => x.date_time == dateTime);
            if (null != columnKPoint)
            {
                // isFill was set for falling candles, so filled columns take the fall color.
                colorIndex = columnKPoint.isFill ? BrushKeys.CandleFall : BrushKeys.CandleRise;
            }
            bool? isRed;
            // Null means unchanged from the previous candle; true means higher.
            isRed = amount == lastVolume ? default(bool?) : amount > lastVolume;
            var args = new MainTitleArgs("总金额:" + GetAmountStr(amount), colorIndex, isRed, ChartHelpers.DefaultZeroThickness);
            titleArgsList.Add(args);
            // Period numbers for the labels, e.g. "MA5:1.23亿".
            var paramet = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.candle_amount_pack, _candleDataHandler.KlinePeriod);
            if (candleAmountParamList[0].IsShow)
            {
                isRed = m5 == lastm5 ? default(bool?) : m5 > lastm5;
                string txt = String.Format("MA{0}:{1}", paramet[0], GetAmountStr(m5));
                var cIndex = candleAmountParamList[0].ColorIndex;
                // A NaN average would compare as false, so the flag is replaced with null for it.
                args = new MainTitleArgs(txt, cIndex, !double.IsNaN(m5) ? isRed : default(bool?), ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(args);
            }
            if (candleAmountParamList[1].IsShow)
            {
                isRed = m10 == lastm10 ? default(bool?) : m10 > lastm10;
                string txt = String.Format("MA{0}:{1}", paramet[1], GetAmountStr(m10));
                var cIndex = candleAmountParamList[1].ColorIndex;
                args = new MainTitleArgs(txt, cIndex, !double.IsNaN(m10) ? isRed : default(bool?), ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(args);
            }
            if (candleAmountParamList[2].IsShow)
            {
                isRed = m20 == lastm20 ? default(bool?) : m20 > lastm20;
                string txt = String.Format("MA{0}:{1}", paramet[2], GetAmountStr(m20));
                var cIndex = candleAmountParamList[2].ColorIndex;
                args = new MainTitleArgs(txt, cIndex, !double.IsNaN(m20) ? isRed : default(bool?), ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(args);
            }
            return titleArgsList;
        }

        /// <summary>
        /// Scales by Chinese units: e.g. 250000000 gives "2.50亿", 12345 gives "1.23万", 999 gives
        /// "999.00", NaN gives "--", and negative values fall to the last branch.
        /// </summary>
        string GetAmountStr(double volume)
        {
            string volstr = "";
            if (double.IsNaN(volume))
                volstr = "--";
            else if (volume >= 1000000000000)
                volstr = (volume / 1000000000000).ToString("F2") + "万亿";
            else if (100000000 <= volume && volume < 1000000000000)
                volstr = (volume / 100000000).ToString("F2") + "亿";
            else if (volume >= 10000 && volume < 100000000)
                volstr = (volume / 10000).ToString("F2") + "万";
            else
                volstr = volume.ToString("F2");
            return volstr;
        }

        /// <summary>
        /// Registers all six plotters with the chart as main visuals.
        /// </summary>
        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(columnPlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(virtualColumnPlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(_priceLimitsColumnPlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(ma5poLyLinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(ma10poLyLinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(ma20poLyLinePlotter, VisualType.MainVisual, CurdType.Add);
        }

        /// <summary>
        /// Rebuilds every plotter parameter from the datasets computed by CalcPlotData; hidden MA
        /// lines add no parameter.
        /// </summary>
        public override void InitVisualParameter()
        {
            this.ma5poLyLinePlotter.listParameter.Clear();
            this.ma10poLyLinePlotter.listParameter.Clear();
            this.ma20poLyLinePlotter.listParameter.Clear();
            columnPlotter.columnParameter = GetColumnLineParameter(column_series_data);

            CreatePolyLineParameter(0, this.ma5_series_data, this.ma5poLyLinePlotter.listParameter);
            CreatePolyLineParameter(1, this.ma10_series_data, this.ma10poLyLinePlotter.listParameter);
            CreatePolyLineParameter(2, this.ma20_series_data, this.ma20poLyLinePlotter.listParameter);

            if (IsSupportExtension())
            {
                SetBaseYaRange();
            }
            else
            {
                // Empties the estimated column so one built earlier is not drawn where the
                // estimate does not apply.
                this.virtualColumnPlotter.columnParameter.series_data?.Clear();
                BaseYAxisHandler.SetYSingleRange(lowest, highest);
                BaseYAxisHandler.SetYaSingleRange(lowest, highest);
            }
            InitPriceLimitsPlotParameter();
        }

        /// <summary>
        /// Takes the stick geometry from the candle series so columns line up with the candles.
        /// </summary>
        private CandleColumnLineParameter GetColumnLineParameter(ColumnDataSet series_data)
        {
            var par = new CandleColumnLineParameter()
            {
                plot_area = this.plotAreaData.GetPlotArea(),
                axis_x = this.BaseXAxisHandler.GetXAxis(),
                axis_y = this.BaseYAxisHandler.GetYAxis(),
                series_data = series_data,
                stickWidth = this._candleDataHandler.GetCandleSeriesData().stickWidth,
                stickInterval = this._candleDataHandler.GetCandleSeriesData().stickInterval,
                leftDefaultMargin = this._candleDataHandler.GetCandleSeriesData().leftDefaultMargin
            };
            par.LineWidth = par.stickWidth;//上面我们在画成交量柱形图时,只需要画一个竖线是成交量的高度就行了,所以柱形图的宽度设置为K线的宽度
            return par;
        }

        /// <summary>
        /// A hidden line adds nothing, leaving its list empty after the clear in
        /// InitVisualParameter.
        /// </summary>
        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            var par = new PolylineParameter() { isCandle = true };
            var candleAmountParamList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.candle_amount_pack, _candleDataHandler.KlinePeriod);
            if (!candleAmountParamList[index].IsShow)
                return;
            par.series_pen = candleAmountParamList[index].pen;
            par.plot_area = plotAreaData.GetPlotArea();
            par.series_data = series_data;
            par.axis_x = BaseXAxisHandler.GetXAxis();
            par.axis_y = BaseYAxisHandler.GetYAxis();
            par.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            par.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            par.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            visualParamList.Add(par);
        }

        #endregion

        #region 虚拟量
        /// <summary>
        /// 虚拟量
        /// </summary>
        /// <returns></returns>
        public double GetVirtualAmount()
        {
            try
            {
                // When GetTotalMinutes sets the flag no estimate is made; otherwise timeEncode is
                // the time value the formula uses.
                var result = false;
                var timeEncode = GetTotalMinutes(NewProtocol.DataCenter.ServerTimeV2, ref result);

                if (result)
                    return double.NaN;

                // Estimates only when the last cached candle falls on the server's current date.
                var kLineData = _candleDataHandler.GetPartialCacheData(0);
                if (kLineData.Last().Key.Date != NewProtocol.DataCenter.ServerTimeV2.Date)
                {
                    return double.NaN;
                }
                var realTimeData = _candleDataHandler.GetRealtimeCacheData();

                // Missing fields leave their default values; a missing security entry throws and
                // is turned into NaN by the catch.
                realTimeData[_candleDataHandler.curSecurity].TryGetValue(QuoteFields.upperlim, out var usp);
                realTimeData[_candleDataHandler.curSecurity].TryGetValue(QuoteFields.lowerlim, out var dsp);
                kLineData.Last().Value.TryGetValue(QuoteFields.close, out var clp);
                kLineData.Last().Value.TryGetValue(QuoteFields.prev_close, out var pclp);
                kLineData.Last().Value.TryGetValue(QuoteFields.high, out var hp);
                kLineData.Last().Value.TryGetValue(QuoteFields.low, out var lp);
                realTimeData[_candleDataHandler.curSecurity].TryGetValue(QuoteFields.LTSZ, out var ltszp); //获得流通市值
                var quote = DataPool.GetDoubleValue(_candleDataHandler.curSecurity, QuoteFields.prev_close);

                //计算虚拟量
                var k1 = _C * timeEncode / _M;
                // k2 starts at _C when timeEncode equals _M and reaches 1 at 241, matching k1,
                // which grows linearly to _C at _M.
                var k2 = _C + (1 - _C) * (timeEncode - _M) / (241.0 - _M);
                double[] amounts = column_series_data.points.Select(it => it.endValue).ToArray();
                // prevEma is the 5-period EMA up to the candle before the last; fewer than two
                // columns give NaN.
                var emaks = formulas.ema_series(amounts, 5);
                if (amounts.Length < 2)
                    return double.NaN;
                var prevEma = emaks[emaks.Length - 2];
                // Cubic in timeEncode; both blends divide the last amount by it before weighting
                // it against prevEma.
                var coefficient = Params1 * Math.Pow(timeEncode, 3) - Params2 * Math.Pow(timeEncode, 2) + Params3 * timeEncode + ParamConst;
                var am1 = ((1 - k1) * prevEma) + (k1 * amounts.Last() / coefficient);
                var am2 = ((1 - k2) * prevEma) + (k2 * amounts.Last() / coefficient);
                var am = (timeEncode <= 31) ? am1 : am2;
                // At or beyond a limit price the blend is replaced: e.g. timeEncode 121 gives 1 +
                // 0.3 × 120 / 241 ≈ 1.149, so 100000000 becomes about 114900000.
                am = ((hp.ValueAsDouble() >= usp.ValueAsDouble()) || (lp.ValueAsDouble() <= dsp.ValueAsDouble())) ? (amounts.Last() * (1 + 0.3 * (241 - timeEncode) / 241)) : am;
                // Caps the estimate at 0.6 of LTSZ when the last amount already exceeds that
                // share.
                am = (amounts.Last() / ltszp.ValueAsDouble() > 0.6) ? ltszp.ValueAsDouble() * 0.6 : am;
                // Last step, so it overrides the earlier ones: an estimate below the last amount
                // becomes the last amount times 1.1, e.g. 200000000 gives 220000000.
                am = (amounts.Last() > am) ? (amounts.Last() * 1.1) : am;

                return am;

            }
            catch (Exception ex)
            {
                // Any failure is reported and yields NaN, which ReplotLastColumn treats as no
                // estimated column.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(CandleAmountHandler),
                    Business = "GetVirtualAmount",
                }, ex);
                return double.NaN;
            }
        }

        #endregion

        #region 停板分时图线图绘制

        public void InitPriceLimitsPlotParameter()
        {
            _priceLimitsColumnPlotter.columnParameter = GetColumnLineParameter(_priceLimitsSeriesData);
        }

        /// <summary>
        /// Rebuilds the limit-state columns: for each state, every listed date present in both the
        /// candle series and the cache gets a column drawn with that state's pen, so a date listed
        /// under two states gets two columns.
        /// </summary>
        public void CalcPriceLimitsPlotData(Security security, PriceLimitsEventArgs args)
        {
            _priceLimitsSeriesData?.points?.Clear();
            var allCandleCacheData = _candleDataHandler.GetAllCandleCacheData();
            var lineDataSet = _candleDataHandler.GetCandleSeriesData();
            if (allCandleCacheData == null || !allCandleCacheData.Any())
                return;

            foreach (var item in args.DataDic)
            {
                var dataSource = item.Value;
                if (!dataSource.Any())
                {
                    continue;
                }
                var pen = ChartHelpers.GetCurrentLimitStatePen(item.Key, args);
                var brush = pen.Brush;
                // Some states fill with the F1 brush in place of the pen's brush.
                if (ChartHelpers.DrawWithKLineDefaultBrush(item.Key))
                {
                    brush = Theme.Brushes[BrushKeys.F1];
                }

                foreach (var date in dataSource)
                {
                    var index = lineDataSet.points.FindIndex(v => v.date_time == date);
                    if (index <= -1 || allCandleCacheData.TryGetValue(date, out var dic) == false)
                        continue;

                    var close = dic[QuoteFields.close].ValueAsDouble();
                    var open = dic[QuoteFields.open].ValueAsDouble();
                    var amount = dic[QuoteFields.transaction_amount].ValueAsDouble();
                    var isRise = ChartHelpers.IsRise(index, close, open, lineDataSet, allCandleCacheData);
                    // Skips rising candles for the up-first-sealed and down-uncover states and
                    // falling candles for the down-first-sealed and up-uncover states.
                    if ((isRise && (item.Key == Weldalio.Context.LimitState.UpLimitFirstSealed || item.Key == Weldalio.Context.LimitState.DownUnCover)) ||
                        (!isRise && (item.Key == Weldalio.Context.LimitState.DownLimitFirstSealed || item.Key == Weldalio.Context.LimitState.UpUnCover)))
                    {
                        continue;
                    }

                    var candleAmountPoint = new ColumnPonit(date, 0, amount, pen, false);
                    candleAmountPoint.isFill = !isRise;
                    candleAmountPoint.fillBrush = brush;
                    _priceLimitsSeriesData.points.Add(candleAmountPoint);
                }
            }
        }

        /// <summary>
        /// Draws only the limit-state columns, so the data and parameter must be set first.
        /// </summary>
        public void PriceLimitsPlot()
        {
            _priceLimitsColumnPlotter?.DoPlot();
        }

        #endregion
    }
}
