/*
 * Draws a CCI (Commodity Channel Index) sub-chart under a candle chart, with dashed guide lines at
 * -100 and +100. CalcPlotData runs first: InitPreData computes CCI over the cached bars into
 * kdj_dic, the visible candles' values are copied into cciSeriesData, the Y axis is widened to fit
 * them, and InitLineParam places the guide lines. InitVisualParameter then hands the series and
 * line parameters to the three visuals. GetTitleInfoDataSet and GetMoveNextPoint read kdj_dic and
 * cciSeriesData, so they reflect the last CalcPlotData call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using Weldalio.Util;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;

namespace Weldalio.DataVisualization
{
    public class CandleCciHandler : CandleIndicatorsBaseDataHandler
    {
        LineParameter downLineParam;
        LineParameter upLineParam;
        /// <summary>
        /// Points of the drawn CCI line, one per visible candle, rebuilt on every CalcPlotData
        /// call.
        /// </summary>
        PolyLineDataSet cciSeriesData = new PolyLineDataSet();
        IPolyLineVisual ccipoLyLineVisual = new PolyLineVisual();
        StraightLineVisual downLineVisual = new StraightLineVisual();
        StraightLineVisual upLineVisual = new StraightLineVisual();
        /// <summary>
        /// CCI value per bar date, including bars before the first visible candle; value1 holds the
        /// CCI.
        /// </summary>
        SortedDictionary<DateTime, index_item_data> kdj_dic = new SortedDictionary<DateTime, index_item_data>();
        /// <summary>
        /// Reused by every GetTitleInfoDataSet call, so a list returned earlier is cleared and
        /// refilled by the next call.
        /// </summary>
        readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        /// <summary>
        /// Guide-line levels, which also act as the minimum Y range so both lines stay on screen.
        /// </summary>
        double lowValue = -100.0;
        double upValue = 100.0;
        public CandleCciHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            // Registration order here is the order the visuals sit in the base visual list.
            visualList.Add(ccipoLyLineVisual);
            visualList.Add(downLineVisual);
            visualList.Add(upLineVisual);
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            // Both containers are cleared before the empty-data check, so an empty candle series
            // leaves an empty line rather than stale values.
            cciSeriesData.Points.Clear();
            kdj_dic.Clear();
            var ksds = _candleDataHandler.GetCandleSeriesData();
            if (ksds == null || ksds.points == null || ksds.points.Count == 0)
            {
                return;
            }
            InitPreData();
            // The range starts at [-100, 100] and only widens. For example, visible CCI values
            // from -80 to 250 give a Y range of -100 to 250.
            var lowCciTemp = lowValue;
            var upCciTemp = upValue;
            foreach (var csp in ksds.points)
            {
                var date = csp.date_time;
                // Indexes the dictionary directly, so it relies on InitPreData having stored every
                // visible candle date.
                var cci_csp = kdj_dic[date];
                cciSeriesData.Points.Add(new PolyLinePoint(cci_csp.value1, date));
                // NaN values are kept as points so the line stays aligned to the candles, but they
                // are left out of the range.
                if (!double.IsNaN(cci_csp.value1))
                {
                    upCciTemp = Math.Max(upCciTemp, cci_csp.value1);
                    lowCciTemp = Math.Min(lowCciTemp, cci_csp.value1);
                }
            }
            BaseYAxisHandler.SetYSingleRange(lowCciTemp, upCciTemp);
            BaseYAxisHandler.SetYaSingleRange(lowCciTemp, upCciTemp);
            // Must run after the Y range is set, because the guide-line pixel positions come from
            // the updated axis.
            InitLineParam();
        }
        // 初始化辅助线信息
        void InitLineParam()
        {
            Rect plotArea = plotAreaData.GetPlotArea();
            double plotAreaWidth = plotArea.Width;
            double plotAreaHeight = plotArea.Height;
            var axisy = BaseYAxisHandler.GetYAxis();
            // Dash pattern of 3 units on and 3 units off, shared by both guide lines.
            DashStyle ds = new DashStyle();
            ds.Offset = 0;
            ds.Dashes = new DoubleCollection();
            ds.Dashes.Add(3);
            ds.Dashes.Add(3);
            Pen pen = Theme.Pens.MakePen(BrushKeys.C1, 1, ds);
            downLineParam = new LineParameter();
            downLineParam.IsDash = true;
            downLineParam.LinePen = pen;
            double left = plotArea.Left;
            // Axis ratio 0 is the bottom and 1 is the top, so the pixel Y is flipped. With height
            // 200, top 10 and ratio 0.25, the line sits at 10 + 200 × 0.75 = 160.
            double topLow = plotAreaHeight * (1 - axisy.ConvertValueToRatio(lowValue, double.NaN)) + plotArea.Top;
            downLineParam.Point1 = new Point(left, topLow);
            downLineParam.Point2 = new Point(plotArea.Left + plotAreaWidth, topLow);

            upLineParam = new LineParameter();
            upLineParam.IsDash = true;
            upLineParam.LinePen = pen;
            double topUp = plotAreaHeight * (1 - axisy.ConvertValueToRatio(upValue, double.NaN)) + plotArea.Top;
            upLineParam.Point1 = new Point(left, topUp);
            upLineParam.Point2 = new Point(plotArea.Left + plotAreaWidth, topUp);
        }
        // 计算指标数据
        void InitPreData()
        {
            var ksds = _candleDataHandler.GetCandleSeriesData();
            if (ksds == null || ksds.points == null || ksds.points.Count == 0)
            {
                return;
            }
            var initDateTime = ksds.points[0].date_time;
            // paramList[0] is the CCI period. It is used both to request enough cached bars and as
            // the formula's period.
            var paramList = Singleton<Weldalio.Sdk.IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleCciPack, _candleDataHandler.KlinePeriod);

            // The cache may start before the first visible candle, which gives the formula earlier
            // bars to work from.
            var dic = _candleDataHandler.GetPartialCacheData(paramList[0]);
            List<double> closes = new List<double>();
            List<double> highs = new List<double>();
            List<double> lows = new List<double>();
            foreach (var dataItem in dic)
            {
                double close = dataItem.Value[QuoteFields.close].ValueAsDouble();
                double high = dataItem.Value[QuoteFields.high].ValueAsDouble();
                double low = dataItem.Value[QuoteFields.low].ValueAsDouble();
                closes.Add(close);
                highs.Add(high);
                lows.Add(low);
            }

            double[] cci_array = new double[closes.Count];

            // Fills cci_array in place, one value per cached bar, in the same order as the three
            // input arrays.
            formulas.get_cci_data(
                 closes.ToArray(),
                 highs.ToArray(),
                 lows.ToArray(),
                       cci_array,
                 paramList[0]
            );
            // retIndex follows the position in cci_array. It also advances for skipped bars, so
            // each stored value stays matched to its own date.
            int retIndex = 0;
            foreach (var dataItem in dic)
            {
                DateTime dataTime = dataItem.Key;
                if (dataTime < initDateTime)
                {
                    retIndex++;
                    continue;
                }
                index_item_data cci_dat = new index_item_data
                {
                    value1 = cci_array[retIndex],
                };
                kdj_dic[dataTime] = cci_dat;
                retIndex++;
            }
        }
        /// <summary>
        /// Clears only what the visuals draw; the computed CCI data stays until the next
        /// CalcPlotData call.
        /// </summary>
        public override void ClearData()
        {
            ccipoLyLineVisual.listParameter.Clear();
            downLineVisual.ListLineParameter.Clear();
            upLineVisual.ListLineParameter.Clear();
        }
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            // Finds the date that lies offest bars away from the current date on the X axis, then
            // looks up the CCI point at that date.
            var offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            var polyLinPoint = cciSeriesData.Points.Find(p => p.DateTime == offestDate);
            // The two end keys jump straight to the first or last point, whatever date was found.
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {//快捷键首尾控制
                polyLinPoint = offest == CandleConfig.KeyRightEnd ? cciSeriesData.Points.LastOrDefault() : cciSeriesData.Points.FirstOrDefault();
            }
            //取最接近的一个
            if (polyLinPoint == null)
            {
                // When the target date is off the series, clamps to the last point when moving
                // right and the first point when moving left. With no points at all, returns (0,
                // 0) and the original date.
                polyLinPoint = offest > 0 ? cciSeriesData.Points.LastOrDefault() : cciSeriesData.Points.FirstOrDefault();
                if (polyLinPoint == null) return new Tuple<Point, DateTime>(new Point(0, 0), date);

            }
            Point plotAreaTopLeft = plotAreaData.GetPlotArea().TopLeft;
            int index = BaseXAxisHandler.GetXAxis().value_to_index(polyLinPoint.DateTime);
            var candledata = _candleDataHandler.GetCandleSeriesData();
            // Centers the point on its candle. With index 3, stickWidth 7, stickInterval 2, plot
            // left 50 and margin 4: 3 × 9 + 50 + 4 + 3 = 84.
            double left = index * (candledata.stickWidth + candledata.stickInterval) + plotAreaTopLeft.X + candledata.leftDefaultMargin + (candledata.stickWidth - 1) / 2;
            double top = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(polyLinPoint.Value, double.NaN)) + plotAreaTopLeft.Y;
            return new Tuple<Point, DateTime>(new Point(left, top), polyLinPoint.DateTime);
        }
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data cci1_data = null;
            if (kdj_dic.ContainsKey(dateTime))
            {
                cci1_data = kdj_dic[dateTime];
            }
            else
            {
                return new List<MainTitleArgs>();
            }
            // The previous bar's value decides the up/down arrow on the title.
            var preDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            kdj_dic.TryGetValue(preDate, out index_item_data preData);
            string cci1_value = "--";
            if (cci1_data != null)
            {
                cci1_value = cci1_data.value1.ToString("F2");
            }
            var paramList = Singleton<Weldalio.Sdk.IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleCciPack, _candleDataHandler.KlinePeriod);
            titleArgsList.Clear();
            MainTitleArgs mtaFront = new MainTitleArgs($"({paramList[0]})", BrushKeys.Gray8, thickness: ChartHelpers.DefaultZeroThickness);
            titleArgsList.Add(mtaFront);
            var lineInfoList = Singleton<Weldalio.Sdk.IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleCciPack, _candleDataHandler.KlinePeriod);
            if (lineInfoList[0].IsShow)
            {
                bool? isUp = null;
                // isUp stays null when there is no previous bar or the value did not change.
                if (preData != null && cci1_data.value1 != preData.value1)
                {
                    isUp = cci1_data.value1 > preData.value1;
                }
                MainTitleArgs cciTitle = new MainTitleArgs($"{"CCI"}:{cci1_value}", lineInfoList[0].ColorIndex, isUp, thickness: ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(cciTitle);
            }
            return titleArgsList;
        }
        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(ccipoLyLineVisual);
            chart.AdjustVisuals(downLineVisual);
            chart.AdjustVisuals(upLineVisual);
        }

        /// <summary>
        /// Rebuilds all visual parameters from scratch, so it can be called again after each
        /// recalculation.
        /// </summary>
        public override void InitVisualParameter()
        {
            ccipoLyLineVisual.listParameter.Clear();
            downLineVisual.ListLineParameter.Clear();
            upLineVisual.ListLineParameter.Clear();
            PolylineParameter ccipolyLineParameter = new PolylineParameter()
            {
                isCandle = true,
            };
            var lineInfoList = Singleton<Weldalio.Sdk.IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleCciPack, _candleDataHandler.KlinePeriod);
            var paramList = Singleton<Weldalio.Sdk.IndicatorParamterManager>.GetInstance().GetParamList(IndicatorKeys.CandleCciPack, _candleDataHandler.KlinePeriod);
            // When the CCI line is hidden, nothing is added to its visual, but the guide lines are
            // still drawn.
            if (lineInfoList[0].IsShow)
            {
                ccipolyLineParameter.series_pen = lineInfoList[0].pen;
                ccipolyLineParameter.plot_area = plotAreaData.GetPlotArea();
                ccipolyLineParameter.series_data = cciSeriesData;
                ccipolyLineParameter.axis_x = BaseXAxisHandler.GetXAxis();
                ccipolyLineParameter.axis_y = BaseYAxisHandler.GetYAxis();
                ccipolyLineParameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
                ccipolyLineParameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
                ccipolyLineParameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
                ccipoLyLineVisual.listParameter.Add(ccipolyLineParameter);
            }
            // The guide-line parameters stay null until CalcPlotData has run InitLineParam with
            // data.
            if (downLineParam != null)
            {
                downLineVisual.ListLineParameter.Add(downLineParam);
            }
            if (upLineParam != null)
            {
                upLineVisual.ListLineParameter.Add(upLineParam);
            }

        }
    }
}
