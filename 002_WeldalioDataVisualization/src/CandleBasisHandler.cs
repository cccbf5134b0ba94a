/*
 * Draws two basis lines under a candle chart: a futures contract price series and a spot discount
 * series. The values come from a per-security JSON download that is decoded as GBK and cached per
 * day. RequestOtherData must run before CalcPlotData so that the date-keyed map is filled.
 * CalcPlotData matches that map against the candle dates, fills both series and sets one shared Y
 * range. InitVisualParameter then turns each visible series into a polyline parameter. The title
 * and cursor methods read the same map and series to show values and locate points on screen.
 */
using Weldalio.Core;
using Weldalio.Core.Common.Extensions;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Windows;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// Indicator handler that feeds two PolyLineVisual plotters from the basis map, using the
    /// candle provider for dates and stick geometry.
    /// </summary>
    public class CandleBasisHandler : CandleIndicatorsBaseDataHandler
    { 
        /// <summary>
        /// Filled in candle order by CalcKdjData, and searched by date in GetMoveNextPoint for
        /// cursor positions.
        /// </summary>
        public PolyLineDataSet futuresSeriesData = new PolyLineDataSet();
        public PolyLineDataSet spotSeriesData = new PolyLineDataSet();
        /// <summary>
        /// Highest and lowest values across both series, recomputed on every CalcKdjData call.
        /// </summary>
        public double highest;
        public double lowest;

        /// <summary>
        /// Draws the spot series, which is line info index 0; dpoLyLinePlotter below draws the
        /// futures series, index 1.
        /// </summary>
        public IPolyLineVisual kpoLyLinePlotter = new PolyLineVisual();
        public IPolyLineVisual dpoLyLinePlotter = new PolyLineVisual();
        /// <summary>
        /// Reused on every title request, so the list returned by GetTitleInfoDataSet is cleared by
        /// the next call.
        /// </summary>
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        /// <summary>
        /// Keyed by parsed day with no time part, so only candles whose date_time equals a key
        /// exactly get a point.
        /// </summary>
        SortedDictionary<DateTime, BasisItemData> _basisItemDataList = new SortedDictionary<DateTime, BasisItemData>();

        public CandleBasisHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            visualList.Add(kpoLyLinePlotter);
            visualList.Add(dpoLyLinePlotter);
            _candleDataHandler = candleDataHandler;
            IsNeedRequestOtherData = true;
        }

        /// <summary>
        /// Both series are drawn against this one Y axis, which is why CalcKdjData sets a single
        /// range spanning them.
        /// </summary>
        protected YAxisHandler deputyChartNormalYAxisHandler = new DeputyChartNormalYAxisHandler();
        public override YAxisHandler BaseYAxisHandler => deputyChartNormalYAxisHandler;

        /// <summary>
        /// Fetch first, then take the parsed cache; the clear only empties the old map before it
        /// is replaced by a fresh instance.
        /// </summary>
        public override async System.Threading.Tasks.Task RequestOtherData()
        {
            var basisItemDataList = await BasisData.SetBasisData(_candleDataHandler.curSecurity);
            _basisItemDataList.Clear();
            _basisItemDataList = basisItemDataList;
        }

        public override void ClearData()
        {
            kpoLyLinePlotter.listParameter.Clear();
            dpoLyLinePlotter.listParameter.Clear();
        }

        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            // Cleared before the empty-candle check, so with no candles both series stay empty and
            // the previous Y range is left as it was.
            futuresSeriesData.Points.Clear();
            spotSeriesData.Points.Clear();
            var candleSeriesData = _candleDataHandler.GetCandleSeriesData();
            if (candleSeriesData == null || candleSeriesData.points == null || candleSeriesData.points.Count == 0)
            {
                return;
            }

            CalcKdjData(candleSeriesData);
        }

        public void CalcKdjData(CandleLineDataSet candleSeriesData)
        {
            // Walks the candles in order so both series follow the X axis order; candles with no
            // basis entry are skipped rather than gapped.
            foreach (var item in candleSeriesData.points)
            {
                DateTime curDate = item.date_time;

                if (_basisItemDataList.ContainsKey(curDate))
                {
                    var basisItemData = _basisItemDataList[curDate];
                    futuresSeriesData.Points.Add(new PolyLinePoint(Convert.ToDouble(basisItemData.contractprice), curDate));
                    spotSeriesData.Points.Add(new PolyLinePoint(Convert.ToDouble(basisItemData.spotdiscount), curDate));
                }
            }

            // Taking min and max across both series keeps the two lines comparable on the shared
            // axis.
            lowest = Math.Min(futuresSeriesData.Lowest, spotSeriesData.Lowest);
            highest = Math.Max(futuresSeriesData.Highest, spotSeriesData.Highest);

            BaseYAxisHandler.SetYSingleRange(lowest, highest);
            BaseYAxisHandler.SetYaSingleRange(lowest, highest);
        }

        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(kpoLyLinePlotter, VisualType.MainVisual);
            chart.AdjustVisuals(dpoLyLinePlotter, VisualType.MainVisual);
        }

        public override void InitVisualParameter()
        {
            kpoLyLinePlotter.listParameter.Clear();
            dpoLyLinePlotter.listParameter.Clear();
            // The 0 and 1 indexes select entries in the CandleBasisPack line info list;
            // GetTitleInfoDataSet uses the same mapping, 0 for spot and 1 for futures.
            CreatePolyLineParameter(0, spotSeriesData, kpoLyLinePlotter.listParameter);
            CreatePolyLineParameter(1, futuresSeriesData, dpoLyLinePlotter.listParameter);
        }

        private void CreatePolyLineParameter(int index, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            var lineVisualParam = new PolylineParameter();           
            lineVisualParam.isCandle = true;

            var lineInfoList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleBasisPack, _candleDataHandler.KlinePeriod);
            // A hidden line adds no parameter, so its plotter keeps an empty list and draws
            // nothing. The list needs at least two entries.
            if (!lineInfoList[index].IsShow)
            {
                return;
            }
            lineVisualParam.series_pen = lineInfoList[index].pen;
            lineVisualParam.plot_area = plotAreaData.GetPlotArea();
            lineVisualParam.series_data = series_data;
            lineVisualParam.axis_x = BaseXAxisHandler.GetXAxis();
            lineVisualParam.axis_y = BaseYAxisHandler.GetYAxis();
            // Copying the candle stick spacing makes the polyline vertices land on the centres of
            // the candles.
            lineVisualParam.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            lineVisualParam.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            lineVisualParam.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            visualParamList.Add(lineVisualParam);
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            // Looks up the bar before the hovered one so each value can be compared with the
            // previous bar.
            var lastDateTime = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);

            if (!_basisItemDataList.TryGetValue(dateTime, out var item))
            {
                item = new BasisItemData();
            }

            if (!_basisItemDataList.TryGetValue(lastDateTime, out var lastItem))
            {
                lastItem = new BasisItemData();
            }

            titleArgsList.Clear();
            var lineInfoList = Singleton<IndicatorParamterManager>.GetInstance().GetLineInfoList(IndicatorKeys.CandleBasisPack, _candleDataHandler.KlinePeriod);

            if (lineInfoList[1].IsShow)
            {
                bool? increase_compare = null;
                // String inequality compares by value. Equal text leaves the flag null
                // (unchanged); for example "3500" against "3480" gives true (up).
                if (item.contractprice != lastItem.contractprice)
                {
                    increase_compare = Convert.ToDouble(item.contractprice) > Convert.ToDouble(lastItem.contractprice);
                }
                MainTitleArgs sPriceTitleArgs = new MainTitleArgs("期货价:" + item.contractprice, lineInfoList[1].ColorIndex, increase_compare, ChartHelpers.DefaultZeroThickness);
                titleArgsList.Add(sPriceTitleArgs);
            }

            if (lineInfoList[0].IsShow)
            {
                bool? increase_compare = null;
                if (item.spotdiscount != lastItem.spotdiscount)
                {
                    increase_compare = Convert.ToDouble(item.spotdiscount) > Convert.ToDouble(lastItem.spotdiscount);
                }
                MainTitleArgs pPriceTitleArgs = new MainTitleArgs("现货折盘面价:" + item.spotdiscount, lineInfoList[0].ColorIndex, increase_compare, ChartHelpers.DefaultParamThickness);
                titleArgsList.Add(pPriceTitleArgs);
            }

            // The last two labels are added whether or not any line is shown, and they always
            // follow the futures and spot labels in this order.
            bool? increase_compare_ratio = null;
            if (item.increasepercent != lastItem.increasepercent)
            {
                increase_compare_ratio = Convert.ToDouble(item.increasepercent) > Convert.ToDouble(lastItem.increasepercent);
            }
            MainTitleArgs priceTitleArgs = new MainTitleArgs("升贴水幅:" + item.increasepercent, BrushKeys.DataUnchanged, increase_compare_ratio, ChartHelpers.DefaultParamThickness);
            titleArgsList.Add(priceTitleArgs);


            bool? increase_compare_range = (item.basis == lastItem.basis) ? null : (bool?)(Convert.ToDouble(item.basis) > Convert.ToDouble(lastItem.basis));
            MainTitleArgs rangeTitleArgs = new MainTitleArgs("基差:" + item.basis, BrushKeys.DataFieldValue, increase_compare_range, ChartHelpers.DefaultParamThickness);
            titleArgsList.Add(rangeTitleArgs);

            return titleArgsList;
        }

        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            var offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            // Matches the futures series only; when futures has no point on that date the spot
            // value is not looked up.
            var priceEvery = futuresSeriesData.Points.Find(p => p.DateTime == offestDate);

            // The end keys jump to the last or first futures point instead of the offset date.
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                priceEvery = offest == CandleConfig.KeyRightEnd ? futuresSeriesData.Points.LastOrDefault() : futuresSeriesData.Points.FirstOrDefault();
            }

            if (priceEvery == null)
            {
                // A NaN value still carries the target date, so the returned X is valid while Y
                // follows NaN.
                priceEvery = new PolyLinePoint(double.NaN, offestDate);
            }

            var point = plotAreaData.GetPlotArea().TopLeft;
            var itemIndex = BaseXAxisHandler.GetXAxis().value_to_index(priceEvery.DateTime);
            var params_ = _candleDataHandler.GetCandleSeriesData();

            // Puts X at the stick centre. With index 3, width 7, interval 2, plot left 10 and
            // margin 5, this gives 3*9 + 10 + 5 + 3 = 45.
            var everyX = itemIndex * (params_.stickWidth + params_.stickInterval) + point.X + params_.leftDefaultMargin + (params_.stickWidth - 1) / 2;
            // Inverts the ratio because screen Y grows downward. A ratio of 0.25 with height 200
            // and top 20 gives 200*0.75 + 20 = 170.
            var everyY = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(priceEvery.Value, double.NaN)) + point.Y;
            return new Tuple<Point, DateTime>(new Point(everyX, everyY), priceEvery.DateTime);
        }

        /// <summary>
        /// Static caches keyed by Security, shared by every handler instance; the raw text and the
        /// day it was fetched are stored apart.
        /// </summary>
        internal class BasisData
        {
            static readonly string QueryUrl = @"http://futures-api.example/ljapi/futures/basisalgorithm/indexpc/?contractCode";
            /// <summary>
            /// One shared client whose 3-second timeout bounds each download; a timeout lands in
            /// SetBasisData's catch.
            /// </summary>
            static HttpClient HttpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };
            static Dictionary<Security, string> _basisDictionary = new Dictionary<Security, string>();
            static Dictionary<Security, DateTime> _basisFetchDay = new Dictionary<Security, DateTime>();
            
            private static SortedDictionary<DateTime, BasisItemData> GetBasisResponse(Security security)
            {                
                try
                {
                    // Parses whatever text is cached for the security, so parse failures of any
                    // kind end in the catch and an empty map.
                    var basisResponse = JsonSerializer.Deserialize<BasisResponse>(GetBasisJsonData(security));

                    // A null result makes the comparison false and yields an empty map; a null
                    // data list throws and is caught below.
                    if (basisResponse.result?.data.Count > 0)
                    {
                        return ComposeDatetimeToBasisDataMap(basisResponse.result.data);
                    }

                    return new SortedDictionary<DateTime, BasisItemData>();
                }
                catch (Exception ex)
                {
                    Debugger.Log(0, nameof(BasisData), "基差数据解析失败！" + ex);
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                    {
                        WidgetName = nameof(BasisData),
                        Business = "GetBasisResponse",
                        Message = "基差数据解析失败"
                    }, ex);
                    return new SortedDictionary<DateTime, BasisItemData>();
                }            
            }


            private static SortedDictionary<DateTime, BasisItemData> ComposeDatetimeToBasisDataMap(IList<BasisItemData> basisItemList)
            {
                var result = new SortedDictionary<DateTime, BasisItemData>();
                foreach (var item in basisItemList)
                {
                    // The return value is ignored, so a date that fails the yyyy-MM-dd pattern
                    // becomes default(DateTime). TryAdd keeps only the first item per key, which
                    // collapses duplicates and all unparsable dates to one entry each.
                    DateTime.TryParseExact(item.date, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime keyDate);
                    result.TryAdd(keyDate, item);
                }

                return result;
            }

            private static string GetBasisJsonData(Security security)
            {
                if (!_basisDictionary.ContainsKey(security))
                {
                    return "";
                }
                return _basisDictionary[security];
            }

            /// <summary>
            /// Returns the parsed cached text. Parses without fetching when this security already
            /// has cached text fetched today that held basis data; a failed download leaves the
            /// old text to be parsed.
            /// </summary>
            public static async System.Threading.Tasks.Task<SortedDictionary<DateTime, BasisItemData>> SetBasisData(Security security)
            {
                // The day check only passes after a download that produced data, because the fetch
                // day is recorded only then.
                if (_basisFetchDay.TryGetValue(security, out var fetchDay) && fetchDay == DateTime.Today)
                {
                    return GetBasisResponse(security);
                }

                // Appends "=" and the security code to complete the query parameter.
                var url = QueryUrl + "=" + security.Code;

                try
                {
                    using (var response = await HttpClient.GetAsyncWithLog(url))
                    {
                        // A non-OK status skips the cache update and falls through to parse the
                        // older text, if any.
                        if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            var data = await response.Content.ReadAsByteArrayAsync();
                            var str = WeldalioHelper.GbkEncoding.GetString(data);
                            _basisDictionary[security] = str;
                            var basisItemData = GetBasisResponse(security);
                            if (basisItemData.Count > 0)
                            {
                                // An empty parse leaves the fetch day unset, so the next call
                                // downloads again.
                                _basisFetchDay[security] = DateTime.Today;
                            }

                            return basisItemData;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debugger.Log(0, "基差", "获取基差数据失败。");
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                    {
                        WidgetName = nameof(BasisData),
                        Business = "SetBasisData",
                        Message = "获取基差数据失败"
                    }, ex);
                }

                return GetBasisResponse(security);
            }
        }

        #region 基差相关结构
        /// <summary>
        /// Property names are lower case to match the JSON keys exactly, since the serializer is
        /// used with default case-sensitive options.
        /// </summary>
        internal class BasisResponse
        {
            public int errorcode { get; set; }
            public string errormsg { get; set; }
            public BasisResponseResult result { get; set; }
        }

        internal class BasisResponseResult
        {
            public IList<BasisItemData> data { get; set; }
            public double minchangeprice { get; set; }
        }

        public class BasisItemData
        {
            public string date { get; set; }
            public string spotprice { get; set; }
            public string contractprice { get; set; }
            public string spotdiscount { get; set; }
            public string basis { get; set; }
            public string increasepercent { get; set; }
            public string datumplace { get; set; }
        }
        #endregion
    }
}
