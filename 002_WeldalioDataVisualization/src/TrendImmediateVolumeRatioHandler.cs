/*
 * Computes the immediate volume ratio for each trend minute and draws it as one polyline whose
 * colour switches between rise and fall. CalcPlotData clears old results, reads the provider's
 * filtered trend cache and passes it to CalcIndexData. CalcIndexData gathers per-minute volumes
 * and gets the ratios from formulas.get_volumn_ratio_data. It stores them in volumn_series for
 * drawing and data_dic for titles, and puts a date-to-pen map on the visual. InitVisualParameter
 * wires volumn_series and the axes into the visual's single polyline parameter, and
 * GetTitleInfoDataSet and GetMoveNextPoint read the stored values back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// 趋势-即时量比
    /// </summary>
    public class TrendImmediateVolumeRatioHandler : TrendIndicatorsBaseDataHandler
    {
        /// <summary>
        /// The drawn line. Its points are added with value 0 and receive the ratios once they are
        /// computed.
        /// </summary>
        PolyLineDataSet volumn_series { get; } = new PolyLineDataSet();
        ColorfulPolyLineVisual volumnLinePlotter { get; } = new ColorfulPolyLineVisual();
        List<MainTitleArgs> titleArgsList { get; } = new List<MainTitleArgs>();
        /// <summary>
        /// Ratio by minute, sorted by time so the last key is the latest minute.
        /// </summary>
        SortedDictionary<DateTime, index_item_data> data_dic { get; } = new SortedDictionary<DateTime, index_item_data>();

        /// <summary>
        /// Overrides the base property with its own handler. The base SetYAxisHandler replaces only
        /// the base field, so it does not change the axis this class uses.
        /// </summary>
        public override YAxisHandler BaseYAxisHandler { get; } = new DeputyChartNormalYAxisHandler();

        public TrendImmediateVolumeRatioHandler(ITrendInnerDataProvider trendDataHandler) : base(trendDataHandler)
        {
            visualList.Add(volumnLinePlotter);
            // Adds to the base's field list rather than replacing it, keeping any fields already
            // requested.
            AdditionFieldList.Add(QuoteFields.transaction_volume);
            _trendDataHandler = trendDataHandler;
        }

        public override void ClearData()
        {
            data_dic.Clear();
            volumnLinePlotter.listParameter.Clear();
        }
        public override void CalcPlotData(Core.Security calSecurity, bool isPush = false)
        {
            // Cleared before the guards, so a missing provider or an empty cache leaves no stale
            // values.
            data_dic.Clear();
            volumn_series.Points.Clear();
            if (_trendDataHandler == null)
            {
                return;
            }
            Core.TrendReplyData trend_replied = _trendDataHandler.GetFilterTrendCacheDic(true);
            if (trend_replied == null || trend_replied.data_ex == null || trend_replied.data_ex.Count <= 0)
            {
                return;
            }
            CalcIndexData(trend_replied);
        }

        public void CalcIndexData(Core.TrendReplyData trend_replied)
        {
            List<double> volumns = new List<double>();
            List<DateTime> times = new List<DateTime>();
            double preVolumn = 0;
            foreach (var item in trend_replied.data)
            {
                if (TryGetFieldValueAsDouble(item.field_values, QuoteFields.transaction_volume, out double volumn))
                {
                    // A push row that carries no update repeats the previous minute's volume.
                    if (volumn.IsPushNoUpdate())
                    {
                        volumn = preVolumn;
                    }
                    volumn_series.Points.Add(new PolyLinePoint(0, item.date_time));
                    times.Add(item.date_time);
                    volumns.Add(volumn);
                    preVolumn = volumn;
                }
            }
            // All returns true on an empty list as well. A series of only zero or NaN volumes is
            // dropped, so resultArray is empty and nothing is drawn; the loop below runs over
            // volumns.Count, not times.
            if (volumns.All(c => c == 0 || double.IsNaN(c)))//全为0
            {
                volumns.Clear();
                volumn_series.Points.Clear();
            }
            var volumnArray = volumns.ToArray();
            var timeArray = times.ToArray();
            var resultArray = new double[volumns.Count];
            // resultArray is sized to the volume count and is read below as one ratio per minute,
            // in the same order as volumnArray and timeArray.
            formulas.get_volumn_ratio_data(volumnArray, timeArray, resultArray);

            var riseBrush = ChartHelpers.RisePen;
            var fallBrush = ChartHelpers.FallPen;
            var brushDic = new Dictionary<DateTime, System.Windows.Media.Pen>();
            //解决0.97有时候成为淡色问题
            bool? lastIsDown = null;
            // Pens are recorded only where the colour changes, keyed by the minute that starts
            // that segment and chosen from the next minute's ratio. lastIsDown becomes true after
            // a rise pen and false after a fall pen. For example, ratios 0.9, 1.2, 1.3, 0.97 give
            // rise at the first minute, nothing at the second, fall at the third, and nothing for
            // the last, which has no next value.
            for (int i = 0; i < volumns.Count; i++)
            {
                volumn_series.Points[i].Value = resultArray[i];//存储该即时量比值
                var dt = timeArray[i];
                var nextInd = i + 1;
                if (nextInd < resultArray.Length)
                {
                    // A ratio of exactly 1.0 counts as fall.
                    if (resultArray[nextInd] > 1.0 && lastIsDown != true)
                    {
                        brushDic[dt] = riseBrush;
                        lastIsDown = true;
                    }
                    else if (resultArray[nextInd] <= 1.0 && lastIsDown != false)
                    {
                        brushDic[dt] = fallBrush;
                        lastIsDown = false;
                    }
                }
                index_item_data item = new index_item_data();
                item.value1 = resultArray[i];
                data_dic[volumn_series.Points[i].DateTime] = item;
            }

            volumnLinePlotter.dateDrawPenDic = brushDic;

            double minValue = 0;
            double maxValue = 0;
            if (resultArray.Any())
            {
                // Enumerable.Min returns NaN if any ratio is NaN, and such a bound becomes 0
                // below. Empty results keep both bounds at 0.
                minValue = resultArray.Min();
                maxValue = resultArray.Max();
            }

            minValue = double.IsNaN(minValue) ? 0 : minValue;
            maxValue = double.IsNaN(maxValue) ? 0 : maxValue;

            BaseYAxisHandler.SetYSingleRange(minValue, maxValue);
            BaseYAxisHandler.SetYaSingleRange(minValue, maxValue);
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(volumnLinePlotter, VisualType.MainVisual, CurdType.Add);
        }

        public override void InitVisualParameter()
        {
            BaseYAxisHandler.YRightAxisType = YAxisValueType.DoubleLine;
            // Cleared first so that repeated calls keep exactly one polyline parameter.
            volumnLinePlotter.listParameter.Clear();
            CreatePolyLineParameter(volumn_series, volumnLinePlotter.listParameter);
        }
        private void CreatePolyLineParameter(PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            // The line is built with the white pen; the per-date pens from CalcIndexData are held
            // separately in dateDrawPenDic.
            PolylineParameter kline_poly = new PolylineParameter();
            System.Windows.Media.Pen polyline_pen = ChartHelpers.DataWhitePen;
            kline_poly.series_pen = polyline_pen;
            kline_poly.plot_area = plotAreaData.GetPlotArea();
            kline_poly.series_data = series_data;
            kline_poly.axis_x = BaseXAxisHandler.GetXAxis();
            kline_poly.axis_y = BaseYAxisHandler.GetYAxis();

            visualParamList.Add(kline_poly);
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime date)
        {
            // DateTime.MinValue asks for the latest minute, taken as the last key of the sorted
            // dictionary.
            if (date == DateTime.MinValue && data_dic.Count > 0)
            {
                date = data_dic.LastOrDefault().Key;
            }

            index_item_data dataValue = null;
            if (data_dic.ContainsKey(date))
            {
                dataValue = data_dic[date];
            }
            // Each call builds a new title list: the label first, then the value entry only when
            // that minute has a ratio.
            titleArgsList.Clear();
            var titleArg = new MainTitleArgs("即时量比", BrushKeys.Gray8, null, ChartHelpers.DefaultThickness);
            titleArgsList.Add(titleArg);
            if (dataValue == null)
            {
                return titleArgsList;
            }

            // The rise/fall marker compares with the x-axis neighbour one step back, when that
            // minute has a ratio.
            DateTime preTime = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, -1);
            index_item_data preDataValue = null;
            data_dic.TryGetValue(preTime, out preDataValue);
            bool? isRise = null;
            if (preDataValue != null)
            {
                isRise = IsRise(dataValue.value1, preDataValue.value1);
            }

            var value = "--";
            var fgColor = BrushKeys.DataUnchanged;
            // NaN shows as "--" in the unchanged colour. Otherwise the value shows with two
            // decimals, coloured by whether it is above or below 1; for example, 1.234 shows
            // "1.23" in the rise colour, and exactly 1 stays unchanged.
            if (!double.IsNaN(dataValue.value1))
            {
                value = dataValue.value1.ToString("F2");
                if (dataValue.value1 > 1)
                {
                    fgColor = BrushKeys.DataRise;
                }
                else if (dataValue.value1 < 1)
                {
                    fgColor = BrushKeys.DataFall;
                }
            }
            var ratioTitle = new MainTitleArgs(value ?? "", fgColor, isRise, ChartHelpers.DefaultParamThickness);
            titleArgsList.Add(ratioTitle);
            return titleArgsList;
        }

        public override System.Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            // Follows the same steps as the base GetMoveNextPointSeriesData, except that Y always
            // maps through GetYAxis, whatever the auction state.
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            var item = volumn_series.Points.Find(p => p.DateTime == offestDate);
            // The Home/End offsets jump straight to the first or last point.
            if ((offest == CandleConfig.KeyLeftEnd) || (offest == CandleConfig.KeyRightEnd))
            { //home和end键被按下
                item = offest == CandleConfig.KeyRightEnd ? volumn_series.Points.LastOrDefault() : volumn_series.Points.FirstOrDefault();
            }
            // When the target minute has no point, the cursor clamps to the last point when moving
            // right and to the first otherwise. An empty series returns (0, 0) with the unchanged
            // date.
            if (item == null)
            {
                //当前所在的date是不在item.Candle里的
                item = offest > 0 ? volumn_series.Points.LastOrDefault() : volumn_series.Points.FirstOrDefault();
                if (item == null)
                {
                    return new System.Tuple<Point, DateTime>(new Point(0, 0), date);
                }
            }
            Point plotTopLeft = plotAreaData.GetPlotArea().TopLeft;
            double pointX = BaseXAxisHandler.GetXAxis().DateTimeToPointX(item.DateTime);
            // Converts the value's axis ratio to a screen Y with 0 at the bottom. For example,
            // height 200, top 10 and ratio 0.25 give 200 × 0.75 + 10 = 160.
            double pointY = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(item.Value)) + plotTopLeft.Y;//准星的y值
            return new Tuple<Point, DateTime>(new Point(pointX, pointY), item.DateTime);
        }
    }
}
