/*
 * Plots a net large-order money line for the intraday trend chart, coloured point by point.
 * CalcPlotData clears the visual and dataset, then passes the filtered trend cache to ParseData.
 * For each entry, ParseData adds four buy amounts, subtracts four sell amounts and records the
 * result as a point. It also maps that entry's time to a red pen for zero or more and a green pen
 * otherwise. The pen map goes to the visual, and the dataset's Lowest and Highest set the Y range.
 * Title text and cursor navigation read back from the same dataset.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using System.Windows.Media;
using System.Linq;
using Weldalio.Sdk.Misc;

namespace Weldalio.DataVisualization
{
    public class TrendBigMoneyHandler : TrendIndicatorsBaseDataHandler
    {
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        private readonly Pen _risePen;
        private readonly Pen _fallPen;
        private readonly ColorfulPolyLineVisual BigMoneyPolyLineVisual = new ColorfulPolyLineVisual();
        private readonly PolyLineDataSet BigMoneyPolyLineVisualDataSet = new PolyLineDataSet();

        /// <summary>
        /// The eight buy and sell amount fields requested as realtime additions and summed in
        /// ParseData.
        /// </summary>
        private readonly HashSet<QuoteField> fields = new HashSet<QuoteField> {
            QuoteFields.BIGBUYMONEY1, QuoteFields.BIGBUYMONEY2, 
            QuoteFields.P_BIGBUYMONEY1, QuoteFields.P_BIGBUYMONEY2,
            QuoteFields.BIGSELLMONEY1, QuoteFields.BIGSELLMONEY2, 
            QuoteFields.P_BIGSELLMONEY1, QuoteFields.P_BIGSELLMONEY2
        };
        public TrendBigMoneyHandler(ITrendInnerDataProvider trendDataHandler) : base(trendDataHandler)
        {
            visualList.Add(BigMoneyPolyLineVisual);
            AdditionRealtimeFieldList.AddRange(fields);
            // Pens are built once here and shared by every point in the colour map.
            _risePen = Pens.MakePen(BrushKeys.Red6);
            _fallPen = Pens.MakePen(BrushKeys.Green6);
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            BigMoneyPolyLineVisual.listParameter.Clear();
            BigMoneyPolyLineVisualDataSet.Points.Clear();
            if (_trendDataHandler == null)
            {
                return;
            }

            var trend_replied = _trendDataHandler.GetFilterTrendCacheDic(true);
            if (trend_replied == null || trend_replied.data_ex == null || trend_replied.data_ex.Count <= 0) { return; }
            ParseData(trend_replied);
        }
        private void ParseData(TrendReplyData replydata)
        {
            // Returns before touching the dataset when the reply is null or reports itself bad.
            if (replydata == null || replydata.IsBad()) return;
            var histogramDic = new Dictionary<DateTime, Pen>();
            foreach (var item in replydata.data)
            {
                // Only the two BIGBUYMONEY fields are checked before all eight fields are read.
                if (item.field_values.ContainsKey(QuoteFields.BIGBUYMONEY1) && item.field_values.ContainsKey(QuoteFields.BIGBUYMONEY2))
                {
                    var v1 = item.field_values[QuoteFields.BIGBUYMONEY1].ValueAsDouble();
                    var v2 = item.field_values[QuoteFields.BIGBUYMONEY2].ValueAsDouble();
                    var v3 = item.field_values[QuoteFields.P_BIGBUYMONEY1].ValueAsDouble();
                    var v4 = item.field_values[QuoteFields.P_BIGBUYMONEY2].ValueAsDouble();
                    var v5 = item.field_values[QuoteFields.BIGSELLMONEY1].ValueAsDouble();
                    var v6 = item.field_values[QuoteFields.BIGSELLMONEY2].ValueAsDouble();
                    var v7 = item.field_values[QuoteFields.P_BIGSELLMONEY1].ValueAsDouble();
                    var v8 = item.field_values[QuoteFields.P_BIGSELLMONEY2].ValueAsDouble();
                    // Net amount: buys 5+3+2+1 and sells 4+2+1+1 give 11-8 = 3, which is drawn
                    // with the rise pen.
                    var plus = (v1 + v2 + v3 + v4 - v5 - v6 - v7 - v8);
                    BigMoneyPolyLineVisualDataSet.Points.Add(new PolyLinePoint(plus, item.date_time));
                    // A net amount of exactly 0 is coloured as a rise.
                    histogramDic[item.date_time] = plus >= 0 ? _risePen : _fallPen;
                }
            }
            // A new map is assigned on every parse, so colours for times no longer in the data are
            // dropped.
            BigMoneyPolyLineVisual.dateDrawPenDic = histogramDic;
            var lowest = BigMoneyPolyLineVisualDataSet.Lowest;
            var highest = BigMoneyPolyLineVisualDataSet.Highest;
            BaseYAxisHandler.SetYSingleRange(lowest, highest);
            BaseYAxisHandler.SetYaSingleRange(lowest, highest);
        }

        public override void ClearData()
        {
            // Clears both the drawn parameters and the points; the pen map on the visual is left
            // as it is.
            BigMoneyPolyLineVisual.listParameter.Clear();
            BigMoneyPolyLineVisualDataSet.Points.Clear();
        }

        public override Tuple<System.Windows.Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            var item = BigMoneyPolyLineVisualDataSet.Points.Find(p => p.DateTime == offestDate);
            // The left and right end keys override the date lookup and jump to the first or last
            // point.
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                item = offest == CandleConfig.KeyRightEnd ? BigMoneyPolyLineVisualDataSet.Points.LastOrDefault() : BigMoneyPolyLineVisualDataSet.Points.FirstOrDefault();
            }
            // Clamps to the last point for forward moves and the first otherwise; an empty dataset
            // returns the origin with the input date.
            if (item is null)
            {
                item = offest > 0 ? BigMoneyPolyLineVisualDataSet.Points.LastOrDefault() : BigMoneyPolyLineVisualDataSet.Points.FirstOrDefault();
                if (item is null) return new Tuple<System.Windows.Point, DateTime>(new System.Windows.Point(0, 0), date);
            }
            var areaRect = plotAreaData.GetPlotArea();
            double point_x = BaseXAxisHandler.GetXAxis().DateTimeToPointX(item.DateTime);
            // The flip is needed because screen Y grows downward. Height 100, top 0 and ratio 0.4
            // give point_y 60.
            var ratio = 1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(item.Value);
            double point_y = plotAreaData.PlotAreaHeight * ratio + areaRect.TopLeft.Y;
            return new Tuple<System.Windows.Point, DateTime>(new System.Windows.Point(point_x, point_y), item.DateTime);
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime date)
        {
            // The list is shared and rebuilt on each call. Unlike the other handlers,
            // DateTime.MinValue is not mapped to the latest point here.
            titleArgsList.Clear();

            if (BigMoneyPolyLineVisualDataSet.Points.Count == 0)
            {
                return titleArgsList;
            }
            try
            {
                // Linear search by exact time; an unmatched date returns an empty list.
                int index = BigMoneyPolyLineVisualDataSet.Points.FindIndex(it => it.DateTime == date);
                if (index < 0)
                {
                    return titleArgsList;
                }
                double cValue = BigMoneyPolyLineVisualDataSet.Points[index].Value;
                if (index >= 1)
                {
                    // Direction compares with the preceding point in the dataset, not the previous
                    // axis date; equal values count as up.
                    bool isUp = cValue >= BigMoneyPolyLineVisualDataSet.Points[index - 1].Value;
                    MainTitleArgs isUpMainTitleArgs = new MainTitleArgs(
                        "净额：" + MakeUnit(cValue),
                        cValue >= 0 ? BrushKeys.Red6 : BrushKeys.Green6,
                        isUp, Interface.ChartHelpers.DefaultZeroThickness);
                    titleArgsList.Add(isUpMainTitleArgs);
                }
                else
                {
                    // The first point has no predecessor, so no direction is passed.
                    MainTitleArgs isUpNullMainTitleArgs = new MainTitleArgs(
                        "净额：" + MakeUnit(cValue),
                        cValue >= 0 ? BrushKeys.Red6 : BrushKeys.Green6,
                        null, Interface.ChartHelpers.DefaultZeroThickness);
                    titleArgsList.Add(isUpNullMainTitleArgs);
                }
            }
            catch (Exception ee)
            {
                // Failures are reported to the APM center under this handler and method name, and
                // whatever was built so far is returned.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = "TrendBigMoneyHandler", Business = "GetTitleInfoDataSet" }, ee);
                return titleArgsList;
            }

            return titleArgsList;
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(BigMoneyPolyLineVisual, VisualType.MainVisual, CurdType.Add);
        }
        public override void InitVisualParameter()
        {
            BigMoneyPolyLineVisual.listParameter.Clear();
            CreatePolyLineParameter(0, BigMoneyPolyLineVisualDataSet, BigMoneyPolyLineVisual.listParameter);
        }
        /// <summary>
        /// The parameter is added whatever the line's IsShow setting; only its pen comes from line
        /// info index 0.
        /// </summary>
        private void CreatePolyLineParameter(int index, PolyLineDataSet polyLineDataSet, List<PolylineParameter> polylineParameterList)
        {
            var plineParam = new PolylineParameter();
            var lineInfoList = IndicatorParamterManager.GetInstance().GetLineInfoList(IndicatorKeys.TrendBigMoneyPack, Weldalio.Core.Periods.trend);
            plineParam.series_pen = lineInfoList[index].pen;
            plineParam.plot_area = plotAreaData.GetPlotArea();
            plineParam.series_data = polyLineDataSet;
            plineParam.axis_x = BaseXAxisHandler.GetXAxis();
            plineParam.axis_y = BaseYAxisHandler.GetYAxis();
            polylineParameterList.Add(plineParam);
        }
    }
}
