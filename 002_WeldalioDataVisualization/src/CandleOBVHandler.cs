/*
 * Computes an On-Balance Volume line for a candle sub-chart and hands it to a polyline visual.
 * CalcPlotData first rebuilds a date-keyed dictionary from every cached candle, turning close and
 * volume into a running signed-volume sum scaled down by 10000. It then walks the candle series
 * points, looks each date up in that dictionary to fill the line series, and sets the Y range from
 * the values. GetTitleInfoDataSet reads the same dictionary to show the value and its direction
 * against the previous date, while GetMoveNextPoint maps a series point to screen coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;

namespace Weldalio.DataVisualization
{
    public class CandleOBVHandler : CandleIndicatorsBaseDataHandler
    {
        /// <summary>
        /// Rebuilt on each CalcPlotData; InitVisualParameter hands this same object to the plotter,
        /// so clearing or refilling it changes what gets drawn.
        /// </summary>
        public PolyLineDataSet _seriesData = new PolyLineDataSet();

        public IPolyLineVisual _linePlotter = new PolyLineVisual();

        /// <summary>
        /// Filled by InitPreData and read by CalcOBVData and GetTitleInfoDataSet; holds one entry
        /// per cached candle date.
        /// </summary>
        Dictionary<DateTime, index_item_data> _dataDic = new Dictionary<DateTime, index_item_data>();
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();

        protected YAxisHandler deputyChartNormalYAxisHandler = new DeputyChartNormalYAxisHandler();

        public CandleOBVHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            visualList.Add(_linePlotter);
        }

        public override YAxisHandler BaseYAxisHandler => deputyChartNormalYAxisHandler;

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            // Cleared first, otherwise each recalculation would append a second copy of every
            // point.
            _seriesData.Points.Clear();

            InitPreData();
            // Must run after InitPreData, because it looks up dates in _dataDic; on an empty cache
            // InitPreData returns before touching the dictionary.
            CalcOBVData();
        }
        private void InitPreData()
        {
            var cacheData = _candleDataHandler.GetAllCandleCacheData();
            if(cacheData == null || cacheData.Count == 0)
            {
                return;
            }


            // Both lists follow the cache's enumeration order, and the second loop below depends
            // on that same order to pair obvData[n] with each date.
            List<double> close = new List<double>();
            List<double> volume = new List<double>();
            foreach(var item in cacheData)
            {
                double c = item.Value[QuoteFields.close].ValueAsDouble();
                double v_v = item.Value[QuoteFields.transaction_volume].ValueAsDouble();
                close.Add(c);
                volume.Add(v_v);
            }

            List<double> obvData = new List<double>();
            gotOBVData(close,volume,obvData);
            int n = 0;
            _dataDic.Clear();
            foreach (var item in cacheData)
            {
                index_item_data data_item = new index_item_data
                {
                    value1 = obvData[n]
                };
                _dataDic[item.Key] = data_item;


                n++;
            }
        }

        private void CalcOBVData()
        {
            var candleDataSet = _candleDataHandler.GetCandleSeriesData();
            double maxD = double.MinValue;
            double minD = double.MaxValue; 
            foreach (var item in candleDataSet.points)
            {
                DateTime dt = item.date_time;
                // Every date in the candle series has to exist in the cache data, or this indexer
                // throws.
                var data_item = _dataDic[dt];
                _seriesData.Points.Add(new PolyLinePoint(data_item.value1, dt));
                // NaN values are still plotted but are left out of the range; with no non-NaN
                // values, MinValue and MaxValue reach ConvertMinMaxY unchanged.
                if (!double.IsNaN(data_item.value1))
                {
                    maxD = Math.Max(maxD, data_item.value1);
                    minD = Math.Min(minD, data_item.value1);
                }
                
            }
            ConvertMinMaxY(minD, maxD, out minD, out maxD);
            // The converted range is applied to both Y ranges of the sub-chart axis.
            BaseYAxisHandler.SetYSingleRange(minD, maxD);
            BaseYAxisHandler.SetYaSingleRange(minD, maxD);
        }
        private void gotOBVData(List<double> close,
                        List<double> vol,
                        List<double> obvData)
        {

            int i, len = close.Count;
            List<double> prev_close = new List<double>();
            List<double> obv = new List<double>();

            double cumulative = 0.0;

            for (i = 0; i < len; i++)
            {
                // The first bar is compared with its own close, so neither test holds and its
                // signed volume is 0.
                if (i - 1 < 0)
                    prev_close.Add(close[0]);
                else
                    prev_close.Add(close[i - 1]);

                // Example with previous close 10: close 11 and volume 5000 gives fallVolume 0,
                // then +5000; close 9 gives fallVolume -5000, which the second call keeps; close
                // 10 gives 0.
                double fallVolume = OBV_IF_Exception(prev_close[i], close[i],
                        -vol[i], 0);

                double signedVolume = OBV_IF_Exception(close[i], prev_close[i],
                        vol[i], fallVolume);

                // Scaled down, so a volume of 5000 moves the line by 0.5.
                cumulative = cumulative + signedVolume / 10000;
                obvData.Add(cumulative);
                obv.Add(signedVolume);
            }

        }

        private double OBV_IF_Exception(double x, double y,
                              double a, double b)
        {
            // Returns a when x is strictly greater than y, and b otherwise, including on equality
            // or NaN.
            if (!IsTrueOrFalse(x, y))
                return b;

            return a;
        }
        private bool IsTrueOrFalse(double x, double y)
        {
            if (x > y)
                return true;

            return false;
        }

        public override void ClearData()
        {
            // Only the drawing parameters are dropped; _seriesData and _dataDic keep their
            // contents.
            _linePlotter.listParameter.Clear();
        }

        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);

            // Needs an exact date match, otherwise ma is null.
            PolyLinePoint ma = _seriesData.Points.Find(p => p.DateTime == offestDate);

            // The end keys override the date lookup and jump to the last or first point.
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                ma = offest == CandleConfig.KeyRightEnd ? _seriesData.Points.LastOrDefault() : _seriesData.Points.FirstOrDefault();
            }

            if (ma == null)
            {
                // If nothing matches, a positive offset falls back to the last point and any other
                // offset to the first; on an empty series the result is (0,0) with the input date.
                ma = offest > 0 ? _seriesData.Points.LastOrDefault() : _seriesData.Points.FirstOrDefault();
                if (ma == null) return new Tuple<Point, DateTime>(new Point(0, 0), date);
            }

            var plot_area_topleft = plotAreaData.GetPlotArea().TopLeft;
            int curpos = ((DiscreteAxis<DateTime>)BaseXAxisHandler.GetXAxis()).value_to_index(ma.DateTime);
            var candleDataSet = _candleDataHandler.GetCandleSeriesData();

            // Centers x on the candle slot: with curpos 3, width 7, interval 2, margin 5 and left
            // edge 0, x = 27 + 0 + 5 + 3 = 35.
            double x = curpos * (candleDataSet.stickWidth + candleDataSet.stickInterval) + plot_area_topleft.X
                       + candleDataSet.leftDefaultMargin + (candleDataSet.stickWidth - 1) / 2;

            //当前日期的指标值在界面的y值
            double y = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(ma.Value)) + plot_area_topleft.Y;

            return new Tuple<Point, DateTime>(new Point(x, y), ma.DateTime);
        }

        public override List<Weldalio.DataVisualization.Interface.MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            index_item_data data_item = null;
            if (_dataDic.ContainsKey(dateTime))
            {
                data_item = _dataDic[dateTime];
            }
            else
            {
                return new List<Weldalio.DataVisualization.Interface.MainTitleArgs>();
            }
            
            // The previous date comes from the X axis, so it is the prior candle and not the prior
            // calendar day.
            var preDt = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            _dataDic.TryGetValue(preDt, out index_item_data preInfo);
            
            // The same list instance is reused and returned on each call.
            titleArgsList.Clear();
            bool? value = null;
            // value stays null when there is no previous entry or the value is unchanged; true
            // marks a rise and false a fall.
            if (preInfo != null && data_item.value1 != preInfo.value1)
            {
                value = data_item.value1 > preInfo.value1;
            }

            var defaultThickness = ChartHelpers.DefaultZeroThickness;
            MainTitleArgs titleArgs = new MainTitleArgs($"OBV:{data_item.value1.ToString("F2")}", BrushKeys.Yellow6, value, defaultThickness);
            titleArgsList.Add(titleArgs);

            return titleArgsList;
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(_linePlotter, VisualType.MainVisual);
  
        }

        public override void InitVisualParameter()
        {
            
            // Cleared so that repeated calls leave exactly one parameter on the plotter.
            _linePlotter.listParameter.Clear();
            PolylineParameter obvParameter = new PolylineParameter() { isCandle = true };

            obvParameter.series_pen = ChartHelpers.BollMidPen;
            obvParameter.plot_area = plotAreaData.GetPlotArea();
            obvParameter.series_data = _seriesData;
            obvParameter.axis_x = BaseXAxisHandler.GetXAxis();
            obvParameter.axis_y = BaseYAxisHandler.GetYAxis();
            // Stick geometry is read from the candle series at this call, so the line's x
            // positions match the candle layout as it is at that point.
            obvParameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            obvParameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            obvParameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            _linePlotter.listParameter.Add(obvParameter);


        }
    }
}
