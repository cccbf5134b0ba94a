/*
 * Plots each candle's position value as a line against the primary Y axis, and its traded volume
 * as rise- or fall-coloured columns against the secondary axis. The pane uses its own Y-axis
 * handler. CalcPlotData walks the partial cached candle data once, filling the line points, the
 * column points and a date-to-position lookup, then sets both axis ranges. InitVisualParameter
 * binds those data sets and the current axes to the plotters, and InitVisual adds the plotters to
 * the chart. Title text and cursor moves read the data left by the last calculation.
 */
using Weldalio.DataModel.Business;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
namespace Weldalio.DataVisualization
{
    public class CandlePositionHandle : CandleIndicatorsBaseDataHandler
    {
        /// <summary>
        /// Position values per candle; the line parameter references this object, so refilling it
        /// changes what is drawn.
        /// </summary>
        private PolyLineDataSet positionData = new PolyLineDataSet();
        private IPolyLineVisual positionPlotter = new PolyLineVisual();
        /// <summary>
        /// Volume columns, one per candle, each carrying the rise or fall pen chosen during
        /// calculation.
        /// </summary>
        private ColumnDataSet column_series_data = new ColumnDataSet();
        private IColumnVisual columnPlotter = new CandleColumnVisual();
        //技术指标显示在 标题上的数据
        private Dictionary<DateTime, double> positionDic = new Dictionary<DateTime, double>();
        private readonly List<MainTitleArgs> titleArgsList = new();
        /// <summary>
        /// Replaces the base Y-axis handler, so every range and digit setting in this class applies
        /// to this pane's own axes.
        /// </summary>
        protected YAxisHandler deputyChartNormalYAxisHandler = new DeputyChartNormalYAxisHandler();
        public override YAxisHandler BaseYAxisHandler => deputyChartNormalYAxisHandler;
        public CandlePositionHandle(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            visualList.Add(positionPlotter);
            visualList.Add(columnPlotter);
        }
        public override void CalcPlotData(Core.Security calSecurity, bool isPush = false)
        {
            // Everything is cleared before the empty-data check, so with no data the pane shows
            // nothing.
            positionDic.Clear();
            positionData.Points.Clear();
            column_series_data.points.Clear();
            var data = _candleDataHandler.GetPartialCacheData();
            if (data == null || data.Count == 0)
            {
                return;
            }
            // The accumulators start at opposite extremes so that the first candle sets them.
            double ymin = double.MaxValue, ymax = double.MinValue, yaMin = double.MaxValue, yaMax = double.MinValue;
            double lastClose = double.NaN;
            double preClose = _candleDataHandler.GetCandleSeriesData().pre_close;
            foreach (var item in data)
            {
                var key = item.Key;
                // A candle without a position field is plotted at 0.
                double value = 0;
                if (item.Value.ContainsKey(QuoteFields.position))
                    value = item.Value[QuoteFields.position].ValueAsDouble();

                positionData.Points.Add(new PolyLinePoint(value, key));
                positionDic[key] = value;
                // close, open and transaction_volume are read without a presence check, so every
                // cached candle must carry all three.
                double close = item.Value[QuoteFields.close].ValueAsDouble();
                double open = item.Value[QuoteFields.open].ValueAsDouble();
                double volume = item.Value[QuoteFields.transaction_volume].ValueAsDouble();
                bool isRose = close > open;

                
                // For a flat candle the colour follows the gap from the previous close: an open of
                // 10.5 after a close of 10.2 counts as rising. The first candle has no previous
                // close, so it compares its close with the series pre-close instead.
                if (close == open && !double.IsNaN(lastClose))
                {
                    isRose = lastClose < open;
                }
                else if (close == open && double.IsNaN(lastClose))
                {
                    isRose = close > preClose;
                }
                Pen pen = isRose ? ChartHelpers.RisePen : ChartHelpers.CandleFallPen;


                var point = new ColumnPonit(key, 0, volume, pen);
                // Falling candles get filled columns; GetTitleInfoDataSet relies on isFill to pick
                // the volume colour.
                point.isFill = !isRose;
                column_series_data.points.Add(point);

                ymin = Math.Min(ymin, value);
                ymax = Math.Max(ymax, value);
                yaMin = Math.Min(0, volume);
                yaMax = Math.Max(yaMax, volume);
                // Remembered for the next candle's flat-candle check.
                lastClose = close;
            }

            // Both ranges pass through ConvertMinMaxY before they are applied to the axes.
            ConvertMinMaxY(ymin, ymax, out ymin, out ymax);
            ConvertMinMaxY(yaMin, yaMax, out yaMin, out yaMax);
            //就算YMax == ymin, YAMax == yaMin， yhandler 那边也会处理的
            BaseYAxisHandler.SetYSingleRange(ymin, ymax);
            BaseYAxisHandler.SetYaSingleRange(yaMin, yaMax);
        }

        //0.可能是没有参数 1.加载数据时无数据
        public override void ClearData()
        {
            positionPlotter.listParameter.Clear();
            columnPlotter.columnParameter.series_data?.Clear();
        }

        /// <summary>
        /// Moves a cursor along the position line. It clamps to the line's ends, and with no points
        /// it returns (0,0) and the original date. X is the centre of the candle slot and Y is
        /// flipped from the axis ratio.
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            //这个要特殊处理
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            var destPoint = positionData.Points.Find(p => p.DateTime == offestDate);
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                //1.偏移的最后一位为空时的处理  2.找不到时的处理
                destPoint = offest == CandleConfig.KeyRightEnd ? positionData.Points.LastOrDefault() : positionData.Points.FirstOrDefault();
            }
            if (destPoint == null)
            {
                destPoint = offest > 0 ? positionData.Points.LastOrDefault() : positionData.Points.FirstOrDefault();
                if (destPoint == null)
                {
                    //没有数据啊
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
                }
            }
            //平常算X轴， Y轴一样
            var reactArea = plotAreaData.GetPlotArea();
            var valueX = BaseXAxisHandler.GetXAxis().value_to_index(destPoint.DateTime);
            var klineSeriesData = _candleDataHandler.GetCandleSeriesData();
            var pointX = valueX * (klineSeriesData.stickWidth + klineSeriesData.stickInterval) + reactArea.TopLeft.X
                    + klineSeriesData.leftDefaultMargin + (klineSeriesData.stickWidth - 1) / 2;

            double valueY = BaseYAxisHandler.GetYAxis().ConvertValueToRatio(destPoint.Value, double.NaN, false);
            var pointY = plotAreaData.PlotAreaHeight * (1 - valueY) + reactArea.TopLeft.Y;

            return new Tuple<Point, DateTime>(new Point(pointX, pointY), destPoint.DateTime);
        }
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime date)
        {
            // A missing date leaves value at 0.
            positionDic.TryGetValue(date, out double value);

            titleArgsList.Clear();
            DateTime preDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, -1);
            // A missing previous date leaves preValue at 0, so the first candle's arrow compares
            // against 0.
            positionDic.TryGetValue(preDate, out double preValue);

            var point = column_series_data.points.Find(x => x.date_time == date);
            var prePoint = column_series_data.points.Find(x => x.date_time == preDate);
            // Returns a fresh empty list when there is no volume column for the date.
            if (point == null)
            {
                //没数据就回去?
                return new List<MainTitleArgs>();
            }

            // The flag is null when the value is unchanged, true for a rise and false for a fall.
            bool? upOrDown = value == preValue ? null : value > preValue;
            MainTitleArgs positionArg = new MainTitleArgs("持仓量:" + MakeUnit(value), BrushKeys.Yellow6, upOrDown, ChartHelpers.DefaultZeroThickness);
            titleArgsList.Add(positionArg);

            // The volume arrow is null when there is no previous column or when the two volumes
            // are equal.
            upOrDown = point != null && prePoint != null && point.endValue != prePoint.endValue ? point.endValue > prePoint.endValue : null;
            // Filled columns mark falling candles, so the volume title colour matches its column.
            var str = point.isFill ? BrushKeys.CandleFall : BrushKeys.CandleRise;
            MainTitleArgs volumeArg = new MainTitleArgs("成交量:" + MakeVolumeUnit(point.endValue), str, upOrDown, ChartHelpers.DefaultParamThickness);
            titleArgsList.Add(volumeArg);

            // The shared list is returned, and the next call clears and refills it.
            return titleArgsList;
        }



        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(columnPlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(positionPlotter, VisualType.MainVisual, CurdType.Add);
        }

        public override void InitVisualParameter()
        {
            positionPlotter.listParameter.Clear();
            // Axis labels show whole numbers.
            BaseYAxisHandler.SetDigit("F0");
            positionPlotter.listParameter.Add(GetPolyLineParameter());
            // Rebuilt on each call and bound to the current plot area, axes and candle geometry.
            columnPlotter.columnParameter = GetColumnLineParameter();
        }

        PolylineParameter GetPolyLineParameter()
        {
            //画线
            PolylineParameter visualParam = new PolylineParameter
            {
                isCandle = true,
                series_pen = ChartHelpers.BollMidPen,
                plot_area = plotAreaData.GetPlotArea(),//图的Rect区域
                series_data = positionData,//传入的数据
                axis_x = BaseXAxisHandler.GetXAxis(),//x轴
                axis_y = BaseYAxisHandler.GetYAxis(),//y轴
                stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval,//间隔
                stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth,//宽度
                leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin
            };
            return visualParam;
        }
        //对应成交量 长条杆子的阐述
        CandleColumnLineParameter GetColumnLineParameter()
        {
            CandleColumnLineParameter visualParam = new CandleColumnLineParameter
            {
                plot_area = plotAreaData.GetPlotArea(),
                series_data = column_series_data,
                axis_x = BaseXAxisHandler.GetXAxis(),
                axis_y = BaseYAxisHandler.GetYaAxis(),
                stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth,
                stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval,
                leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin,
            };
            // Columns are drawn as wide as the candle sticks.
            visualParam.LineWidth = visualParam.stickWidth;
            return visualParam;
        }

    }
}
