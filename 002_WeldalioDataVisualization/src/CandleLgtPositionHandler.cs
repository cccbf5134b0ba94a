using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.UI;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// 陆股通持股: the Stock Connect holdings of the shown stock by day (held shares, and their
    /// share of the free float), from the holdings service that 108's CandleLgtPositionPack reads
    /// (ids 1 and 2, WeldalioHttpUrl.ShareinfoUrl2), drawn as a line under the candles.
    /// </summary>
    public class CandleLgtPositionHandler : CandleIndicatorsBaseDataHandler
    {
        private readonly PolyLineDataSet holdData = new PolyLineDataSet();
        private readonly IPolyLineVisual holdPlotter = new PolyLineVisual();
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        private SortedDictionary<DateTime, Dictionary<string, double>> lgtData = new SortedDictionary<DateTime, Dictionary<string, double>>();
        private readonly YAxisHandler deputyChartNormalYAxisHandler = new DeputyChartNormalYAxisHandler();

        public override YAxisHandler BaseYAxisHandler => deputyChartNormalYAxisHandler;

        public CandleLgtPositionHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            visualList.Add(holdPlotter);
            IsNeedRequestOtherData = true;
        }

        /// <summary>
        /// The last twelve months of the stock's Stock Connect data by day, from the service address
        /// given (WeldalioHttpUrl's holdings addresses: stock code, first and last day).
        /// </summary>
        internal static async Task<SortedDictionary<DateTime, Dictionary<string, double>>> RequestLgtDataAsync(Security security, string urlFormat)
        {
            if (Security.IsNullOrBad(security))
            {
                return new SortedDictionary<DateTime, Dictionary<string, double>>();
            }
            var now = DateTime.Now;
            var reply = await Globals.HttpGetStringAsync(string.Format(urlFormat, security.Code,
                now.AddMonths(-12).ToString("yyyyMMdd"), now.ToString("yyyyMMdd")), false);
            return ParseLgtReply(reply);
        }

        /// <summary>
        /// The reply's "result": an object keyed by day (yyyyMMdd), each an object of values keyed
        /// by id. Empty or unreadable values and days are left out; an unreadable reply gives none.
        /// </summary>
        public static SortedDictionary<DateTime, Dictionary<string, double>> ParseLgtReply(string reply)
        {
            var result = new SortedDictionary<DateTime, Dictionary<string, double>>();
            JObject days;
            try
            {
                days = JObject.Parse(reply ?? "")["result"] as JObject;
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return result;
            }
            foreach (var day in days?.Properties() ?? Enumerable.Empty<JProperty>())
            {
                if (!DateTime.TryParseExact(day.Name, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) || !(day.Value is JObject values))
                {
                    continue;
                }
                var dayValues = new Dictionary<string, double>();
                foreach (var value in values.Properties())
                {
                    if (double.TryParse(value.Value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                    {
                        dayValues[value.Name] = number;
                    }
                }
                if (dayValues.Count > 0)
                {
                    result[date] = dayValues;
                }
            }
            return result;
        }

        public override async Task RequestOtherData()
        {
            lgtData = await RequestLgtDataAsync(_candleDataHandler.curSecurity, WeldalioHttpUrl.ShareinfoUrl2);
        }

        public override void ClearData()
        {
            holdPlotter.listParameter.Clear();
        }

        /// <summary>
        /// One point per shown candle that has held shares that day.
        /// </summary>
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            holdData.Points.Clear();
            var candles = _candleDataHandler.GetCandleSeriesData();
            if (candles?.points == null)
            {
                return;
            }
            foreach (var candle in candles.points)
            {
                if (lgtData.TryGetValue(candle.date_time, out var values) && values.TryGetValue("1", out var held))
                {
                    holdData.Points.Add(new PolyLinePoint(held, candle.date_time));
                }
            }
            double min = holdData.Points.Count > 0 ? holdData.Points.Min(p => p.Value) : 0;
            double max = holdData.Points.Count > 0 ? holdData.Points.Max(p => p.Value) : 0;
            BaseYAxisHandler.SetYSingleRange(min, max);
            BaseYAxisHandler.SetYaSingleRange(min, max);
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(holdPlotter, VisualType.MainVisual, CurdType.Add);
        }

        public override void InitVisualParameter()
        {
            var candles = _candleDataHandler.GetCandleSeriesData();
            holdPlotter.listParameter.Clear();
            holdPlotter.listParameter.Add(new PolylineParameter
            {
                isCandle = true,
                series_pen = ChartHelpers.BollMidPen,
                plot_area = plotAreaData.GetPlotArea(),
                series_data = holdData,
                axis_x = BaseXAxisHandler.GetXAxis(),
                axis_y = BaseYAxisHandler.GetYAxis(),
                stickInterval = candles.stickInterval,
                stickWidth = candles.stickWidth,
                leftDefaultMargin = candles.leftDefaultMargin
            });
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            titleArgsList.Clear();
            if (!lgtData.TryGetValue(dateTime, out var values) || !values.TryGetValue("1", out var held))
            {
                titleArgsList.Add(new MainTitleArgs("陆股通持股:--", BrushKeys.Gray8, null, ChartHelpers.DefaultZeroThickness));
                return titleArgsList;
            }
            titleArgsList.Add(new MainTitleArgs("陆股通持股:" + MakeUnit(held), BrushKeys.Yellow6, null, ChartHelpers.DefaultZeroThickness));
            if (values.TryGetValue("2", out var share))
            {
                titleArgsList.Add(new MainTitleArgs("占流通股:" + share.ToString("F2") + "%", BrushKeys.Gray8, null, ChartHelpers.DefaultParamThickness));
            }
            return titleArgsList;
        }
    }
}
