using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Newtonsoft.Json.Linq;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Util;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// Base of the candle-chart indicators: the indicator shares the candle provider's x axis, so
    /// its points line up with the candles, and reads the candles through the provider.
    /// </summary>
    public abstract class CandleIndicatorsBaseDataHandler : IndicatorsBaseDataHandler
    {
        /// <summary>
        /// Bars read before the first visible candle, on top of an indicator's longest period, so
        /// averages and counts have warmed up by the first visible bar.
        /// </summary>
        protected const int additionCount = 100;

        /// <summary>
        /// Bars a script indicator needs before the first one it draws (its parser's MaxPeriodCount);
        /// the candle chart group asks for at least this many more candles.
        /// </summary>
        public int ExtraRequestCount { get; set; }

        protected XAxisHandler candleXAxisHandler = new CandleXAxisHandler();
        protected YAxisHandler candleYAxisHandler = new DeputyChartYAxisHandler();

        protected CandleIndicatorsBaseDataHandler(ICandleInnerDataProvider candleDataHandler)
        {
            _candleDataHandler = candleDataHandler;
            BaseXAxisHandler.SetAxis(candleDataHandler.GetXAxis());
        }

        protected ICandleInnerDataProvider _candleDataHandler { get; set; }

        /// <summary>
        /// The candle provider under its public name.
        /// </summary>
        public ICandleInnerDataProvider CandleDataHandler
        {
            get => _candleDataHandler;
            set => _candleDataHandler = value;
        }

        public override XAxisHandler BaseXAxisHandler => candleXAxisHandler;

        public override YAxisHandler BaseYAxisHandler => candleYAxisHandler;

        public override void SetYAxisHandler(YAxisHandler yAxisHandler)
        {
            candleYAxisHandler = yAxisHandler;
        }

        /// <summary>
        /// Steps the cursor offest candles from date (the end keys jump to the first or last
        /// candle) and places it on that candle's close; indicators drawn in their own pane step
        /// along their own line instead.
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            var candles = _candleDataHandler.GetCandleSeriesData();
            DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            var candle = candles.points.Find(p => p.date_time == offestDate);
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                candle = offest == CandleConfig.KeyRightEnd ? candles.points.LastOrDefault() : candles.points.FirstOrDefault();
            }
            if (candle == null)
            {
                candle = offest > 0 ? candles.points.LastOrDefault() : candles.points.FirstOrDefault();
                if (candle == null)
                {
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
                }
            }
            Point plotTopLeft = plotAreaData.GetPlotArea().TopLeft;
            var index = BaseXAxisHandler.GetXAxis().value_to_index(candle.date_time);
            double x = index * (candles.stickWidth + candles.stickInterval) + plotTopLeft.X + candles.leftDefaultMargin + (candles.stickWidth - 1) / 2;
            double y = plotAreaData.PlotAreaHeight * (1 - _candleDataHandler.GetYAxis().ConvertValueToRatio(candle.close)) + plotTopLeft.Y;
            return new Tuple<Point, DateTime>(new Point(x, y), candle.date_time);
        }

        /// <summary>
        /// The data an indicator with no period parameters works on: the visible candles it is
        /// plotted against and, in date order, the cached bars it is calculated on (the visible ones
        /// and additionCount bars before them). False while no candle is shown.
        /// </summary>
        protected bool IsDataLegal(out SortedDictionary<DateTime, Dictionary<Field, FieldValue>> calData, out CandleLineDataSet plotData)
        {
            return IsDataLegal(additionCount, out calData, out plotData);
        }

        /// <summary>
        /// As IsDataLegal, for an indicator whose parameters (periods) the parameter manager holds
        /// for the pack key and the chart's K-line period: the history reaches back the longest of
        /// them plus additionCount bars. False when the pack has no parameters.
        /// </summary>
        protected bool IsDataLegalWithParamsList(string packKey, out SortedDictionary<DateTime, Dictionary<Field, FieldValue>> calData,
            out CandleLineDataSet plotData, out List<int> paramList)
        {
            paramList = Singleton<IndicatorParamterManager>.GetInstance().GetParamList(packKey, _candleDataHandler.KlinePeriod);
            if (paramList == null || paramList.Count == 0)
            {
                calData = null;
                plotData = null;
                return false;
            }
            return IsDataLegal(paramList.Max() + additionCount, out calData, out plotData);
        }

        private bool IsDataLegal(int moreCount, out SortedDictionary<DateTime, Dictionary<Field, FieldValue>> calData, out CandleLineDataSet plotData)
        {
            calData = null;
            plotData = _candleDataHandler.GetCandleSeriesData();
            if (plotData == null || plotData.is_empty)
            {
                return false;
            }
            var cache = _candleDataHandler.GetPartialCacheData(moreCount);
            if (cache == null || cache.Count == 0)
            {
                return false;
            }
            calData = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>(cache);
            return true;
        }

        /// <summary>
        /// The virtual volume and amount estimates' model: the share of a day's trade done by
        /// minute t is the cubic Params1 t^3 - Params2 t^2 + Params3 t + ParamConst, and today's
        /// extrapolated trade weighs _C at minute _M (the minute both estimates switch weights at).
        /// The share is the time passed (t / 241) and _C is that share at _M, which makes both weights
        /// t / 241 too.
        /// </summary>
        protected const double _M = 31;
        protected const double _C = _M / 241;
        protected const double Params1 = 0, Params2 = 0, Params3 = 1.0 / 241, ParamConst = 0;

        /// <summary>
        /// The minute of the 241-minute trading day (9:30 to 11:30 and 13:00 to 15:00, 9:30 being
        /// minute 1) that the time falls in, as the virtual volume and amount estimates count it;
        /// the lunch break stays at minute 121. A time before 9:30 or after 15:00 is over the range.
        /// </summary>
        protected int GetTotalMinutes(DateTime time, ref bool isTimeOverRange)
        {
            return Weldalio.Sdk.Misc.OS.TradeMinute(time, ref isTimeOverRange);
        }

        /// <summary>
        /// The indicator's values as JSON for export; indicators without an export give an empty
        /// array.
        /// </summary>
        public virtual JArray GetPackJsonData()
        {
            return new JArray();
        }

        /// <summary>
        /// The number by which the data services know a K-line period (its period id).
        /// </summary>
        public static int GetPeriodType(Period period)
        {
            return period.Id();
        }
    }
}
