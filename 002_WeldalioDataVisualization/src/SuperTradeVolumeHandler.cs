/*
 * Builds the volume sub-chart for call-auction and after-hours trading. CalcPlotData resets every
 * cache, turns opening and closing call-auction snapshots into bar records, turns after-trading
 * trades into series points, and then sets the Y ranges. InitVisualParameter must run after it,
 * because it reads those cached records and turns them into vertical segments for volumePlotter:
 * after-trading bars are coloured by price change, and auction bars are drawn either up from the
 * zero baseline or mirrored against it. _volumeSeriesData holds each plotted value divided by the
 * market's ShareCountPerUnit, and GetMoveNextPoint also uses it for cursor movement. _auctionMax
 * is shared by both auction passes and bounds the primary Y axis while an opening auction is
 * shown.
 */
using TradeHistoryReplyData = Weldalio.Core.TradeHistoryReplyData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Protocols;
using Weldalio.Context.Misc;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.DataVisualization;
using Weldalio.Sdk.Apm;


namespace Weldalio.DataVisualization
{
    public class SuperTradeVolumeHandler : TrendIndicatorsBaseDataHandler
    {
        /// <summary>
        /// Running maximum of auction bar height, (volume + imbalance) × 1.2 in lot units;
        /// CalcPlotData resets it to 0 and CalculateAuctionData only ever raises it.
        /// </summary>
        private double _auctionMax = 0;
        readonly List<LineParameter> lineParameterList = new List<LineParameter>();
        private readonly IStraightLineVisual volumePlotter = new StraightLineVisual();
        private readonly PolyLineDataSet _volumeSeriesData = new PolyLineDataSet();
        /// <summary>
        /// Keyed by trade time: value2 keeps the first volume seen for that time and value1 the
        /// last; CalcVolumeData rebuilds it.
        /// </summary>
        private SortedDictionary<DateTime, index_item_data> _sortedDic = new SortedDictionary<DateTime, index_item_data>();
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        public override XAxisHandler BaseXAxisHandler { get; } = new SuperTradeXAxisHandler();

        public override YAxisHandler BaseYAxisHandler { get; } = new DeputyChartNormalYAxisHandler();

        /// <summary>
        /// Auction volume records with raw volume, not yet divided by ShareCountPerUnit, plus the
        /// pen chosen in CalculateAuctionData; InitVisualParameter draws them upward from the zero
        /// baseline.
        /// </summary>
        private List<PointInfo> _listVolumePointsInfo = new List<PointInfo>();

        /// <summary>
        /// Auction imbalance records, also raw, added only when an offset field or a bid/ask count
        /// gave the entry a colour basis; InitVisualParameter draws them mirrored.
        /// </summary>
        private List<PointInfo> _listBidPointsInfo = new List<PointInfo>();

        public SuperTradeVolumeHandler(ITrendInnerDataProvider trendDataHandler) : base(trendDataHandler)
        {
            var tempAxisHandler = new TrendVolumeYAxisHandler();
            // BaseYAxisHandler is a getter-only override that always returns the instance from its
            // initializer, and the range and pixel calculations in this class go through it.
            this.SetYAxisHandler(tempAxisHandler);
        }

        /// <summary>
        /// 清除绘图数据
        /// </summary>
        public override void ClearData()
        {
            // Only the plotter's segment list is emptied; the auction records and series points
            // stay until the next CalcPlotData.
            volumePlotter.ListLineParameter.Clear();
        }

        /// <param name="calSecurity">计算的data_id</param>
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            if (_trendDataHandler == null)
            {
                return;
            }
            // Every cache is reset first, so repeated calls rebuild from scratch instead of
            // appending.
            _sortedDic.Clear();
            lineParameterList.Clear();
            _volumeSeriesData.Points.Clear();
            _listVolumePointsInfo.Clear();
            _listBidPointsInfo.Clear();
            _auctionMax = 0;
            ICallAuctionReplyData openCallAuction = _trendDataHandler.GetAuctionCacheData(); //开盘集合竞价数据
            if (openCallAuction != null && _trendDataHandler.GetAuctionState()) //开盘
            {
                CalculateAuctionData(openCallAuction, calSecurity);
            }

            // The opening-auction peak is kept so that the closing pass can only raise it; the
            // result is the larger of the two auction peaks.
            var openAuctionMax = _auctionMax;
            ICallAuctionReplyData closeCallAuction = _trendDataHandler.GetCloseAuctionCacheData(); //收盘集合竞价数据
            if (closeCallAuction != null && _trendDataHandler.GetAuctionState()) //收盘
            {
                CalculateAuctionData(closeCallAuction, calSecurity);
                _auctionMax = Math.Max(openAuctionMax, _auctionMax);
            }

            // After-trading trades feed only _volumeSeriesData and _sortedDic, not the auction
            // lists.
            TradeHistoryReplyData trend_replied = _trendDataHandler.GetAfterTradingCache(); //盘后交易
            if (trend_replied != null && trend_replied.data != null && trend_replied.data.Count > 0)
            {
                CalcVolumeData(trend_replied, calSecurity);
            }
            //设置y的值
            if (openCallAuction != null && _trendDataHandler.GetAuctionState())
            {
                // Only the opening auction is checked here: when it is present, the primary axis
                // spans 0.._auctionMax for auction bars and the secondary axis spans the series'
                // Highest.
                BaseYAxisHandler.SetYSingleRange(0.0, _auctionMax);
                BaseYAxisHandler.SetYaSingleRange(0.0, _volumeSeriesData.Highest);
            }
            else
            {
                // With no opening auction shown, including when only a closing auction was
                // processed, both axes use the series' Highest.
                BaseYAxisHandler.SetYSingleRange(0, _volumeSeriesData.Highest);
                BaseYAxisHandler.SetYaSingleRange(0, _volumeSeriesData.Highest);
            }
            // F0 formats axis labels as whole numbers.
            BaseYAxisHandler.SetDigit("F0");
        }

        /// <summary>
        /// Adds one bar record per auction snapshot that has a timestamp and a usable value, picks
        /// its pen from an offset field or the bid/ask imbalance, and raises _auctionMax.
        /// </summary>
        private void CalculateAuctionData(ICallAuctionReplyData replyData, Security calSecurity)
        {
            // An empty reply returns without touching _auctionMax or the lists.
            if (replyData == null || replyData.ListDictionary.Count <= 0)
            {
                return;
            }
            // For Hong Kong markets only level-1 bid/ask counts are read below.
            var isHkConnect = calSecurity.Market.IsOneOfHongkong();
            //指数没有卖盘数据
            var indexProduct = calSecurity.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex, Markets.JalsavanTreeIndustry, Markets.CommodityIndex, Markets.HongkongIndex);

            var allDictionary = replyData.ListDictionary.ToList();
            var latestTemp = 0.0;
            var risePen = CandleConfig.NormalCandleLineBorderRisePen;
            var fallPen = CandleConfig.NormalCandleLineBorderFallPen;

            var flatPen = ChartHelpers.DataWhitePen;
            // Counts every timestamped entry, including ones skipped for having no value; the
            // index-product colouring uses it to leave the very first entry flat.
            var traversalCount = 0;
            foreach (var item in allDictionary)
            {
                if (item.TryGetValue(QuoteFields.date_time, out var valuetemp))
                {
                    var dateTime = WeldalioHelper.UnixTimeStampToDateTime(valuetemp.ValueAsInt64());
                    // TryGetValueFromDictionary looks through the listed fields; a result of
                    // double.MinValue means none gave a value, and the entry then only advances
                    // the count.
                    var (firstValue, depetingFields) = TryGetValueFromDictionary(item, new List<QuoteField>()
                    {
                        QuoteFields.QZXCJL,
                        QuoteFields.ask_count_1,
                        QuoteFields.bid_count_1,
                        QuoteFields.latest_transaction_volume
                    });
                    //xc_count 默认数据为void 所以为空
                    if (firstValue == double.MinValue)
                    {
                        traversalCount++;
                    }
                    else
                    {
                        var pen = flatPen;
                        var bidVolume = 0.0;
                        var askVolume = 0.0;
                        var isoffValue = false;
                        var offValue = 0.0;
                        // Offset fields take precedence over bid/ask counts: ZPWPPL is tried
                        // first, then UsaAfterPrice, and the signed value found drives both colour
                        // and imbalance.
                        if (item.TryGetValue(QuoteFields.ZPWPPL, out var askCount) && TryGetDoubleValue(askCount,out offValue))
                        {
                            //沪股通/深股通用此字段
                            isoffValue = true;
                        }
                        else if (item.TryGetValue(QuoteFields.UsaAfterPrice, out var usCount) && TryGetDoubleValue(usCount, out offValue))
                        {
                            isoffValue = true;
                        }
                        else
                        {
                            if (!isHkConnect)
                            {
                                // When either level-2 key exists, GetValidCount reads both level-2
                                // counts and level 1 is ignored.
                                if (item.ContainsKey(QuoteFields.bid_count_2) || item.ContainsKey(QuoteFields.ask_count_2))
                                {
                                    bidVolume = TrendDataHandler.GetValidCount(QuoteFields.bid_count_2, item);
                                    askVolume = TrendDataHandler.GetValidCount(QuoteFields.ask_count_2, item);
                                }
                                else
                                {
                                    bidVolume = TrendDataHandler.GetValidCount(QuoteFields.bid_count_1, item);
                                    askVolume = TrendDataHandler.GetValidCount(QuoteFields.ask_count_1, item);
                                }
                            }
                            else
                            {
                                bidVolume = TrendDataHandler.GetValidCount(QuoteFields.bid_count_1, item);
                                askVolume = TrendDataHandler.GetValidCount(QuoteFields.ask_count_1, item);
                            }
                        }

                        var isNormal = false;
                        if (isoffValue)
                        {
                            // A NaN offset counts as zero, which gives a zero imbalance and keeps
                            // the flat pen.
                            if (double.IsNaN(offValue))
                            {
                                offValue = 0;
                            }
                            // Example: offValue -400 gives askVolume 400 with fallPen; +400 gives
                            // askVolume 400 with risePen.
                            askVolume = Math.Abs(offValue);
                            if (offValue > 0)
                            {
                                pen = risePen;
                            }
                            else if (offValue < 0)
                            {
                                pen = fallPen;

                            }
                            isNormal = true;
                        }
                        else
                        {
                            if (bidVolume != 0 || askVolume != 0)
                            {
                                // Example: bid 300, ask 800 gives offv 500, shoutv -300, fallPen,
                                // askVolume 500, firstValue 300. Bid 800, ask 300 gives offv -500,
                                // shoutv 300, risePen. firstValue becomes the smaller side
                                // whenever that side is non-zero, and askVolume becomes the
                                // unmatched difference.
                                var offv = askVolume - bidVolume;
                                var shoutv = offv >= 0 ? -bidVolume : askVolume;
                                if (offv < 0)
                                {
                                    pen = risePen;
                                }
                                else if (offv > 0)
                                {
                                    pen = fallPen;
                                }
                                askVolume = Math.Abs(offv);
                                if (shoutv != 0)
                                {
                                    firstValue = Math.Abs(shoutv);
                                }
                                isNormal = true;
                            }
                            else
                            {
                                //昨收/指数的集合竞价中 OV_UPDOWN 有部分nan/无数据问题导致的后续计算错误，特意处理一下
                                if (indexProduct)
                                {
                                    // Index products have no bid/ask data, so colour compares this
                                    // value with the previous one seen in this branch; latestTemp
                                    // starts at 0, and the first timestamped entry stays flat.
                                    if (traversalCount != 0 && latestTemp > firstValue)
                                    {
                                        pen = fallPen;
                                    }
                                    else if (traversalCount != 0 && latestTemp < firstValue)
                                    {
                                        pen = risePen;
                                    }
                                    latestTemp = firstValue;
                                }
                            }
                        }
                        traversalCount++;
                        // A NaN value is not plotted but still counts as 0 in the maximum below.
                        if (!double.IsNaN(firstValue))
                        {
                            // The series point is in lots, while the record keeps the raw value;
                            // InitVisualParameter divides it when drawing.
                            _volumeSeriesData.Points.Add(new PolyLinePoint(firstValue / _trendDataHandler.security.Market.Info.ShareCountPerUnit,
                                dateTime));
                            _listVolumePointsInfo.Add(new PointInfo(dateTime, firstValue, pen));
                        }
                        // Example: firstValue 300, askVolume 500, ShareCountPerUnit 100 gives (800
                        // × 1.2) / 100 = 9.6, so the range stays 20% above the summed bar height.
                        _auctionMax = Math.Max(((double.IsNaN(firstValue) ? 0 : firstValue) + askVolume) * 1.2 / _trendDataHandler.security.Market.Info.ShareCountPerUnit, _auctionMax);
                        if (isNormal)
                        {
                            // Only entries with an offset or bid/ask basis get a mirrored
                            // imbalance bar.
                            _listBidPointsInfo.Add(new PointInfo(dateTime, askVolume, pen));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 计算量坐标数据
        /// </summary>
        private void CalcVolumeData(TradeHistoryReplyData trend_replied, Security sec)
        {
            var volumeMax = double.MinValue;
            var volumeMin = double.MaxValue;
            foreach (var volume_item in trend_replied.data)
            {
                // Entries with no volume field, or with a volume of double.MinValue or NaN, add
                // nothing.
                if (!volume_item.values.ContainsKey(QuoteFields.latest_transaction_volume))
                {
                    continue;
                }
                var volume_value = volume_item.values[QuoteFields.latest_transaction_volume].ValueAsDouble();
                if (volume_value == double.MinValue || double.IsNaN(volume_value))
                {
                    continue;
                }
                if (volumeMax < volume_value)
                {
                    volumeMax = volume_value;
                }
                if (volumeMin > volume_value)
                {
                    volumeMin = volume_value;
                }
                _volumeSeriesData.Points.Add(new PolyLinePoint(volume_value / sec.Market.Info.ShareCountPerUnit,
                        volume_item.date_time));
                // Example: two trades sharing one timestamp with volumes 200 then 500 leave value2
                // at 200 and value1 at 500 for that key.
                _sortedDic.TryGetValue(volume_item.date_time, out var item);
                if (item == null)
                {
                    item = new index_item_data();
                    item.value2 = volume_value;
                    _sortedDic.Add(volume_item.date_time, item);
                }
                item.value1 = volume_value;
            }
        }
        /// <summary>
        /// 加载图形容器
        /// </summary>
        public override void InitVisual(IGetContainer chart)
        {
            chart.AdjustVisuals(volumePlotter, VisualType.MainVisual);
        }

        /// <summary>
        /// 初始化图形参数
        /// </summary>
        public override void InitVisualParameter()
        {
            try
            {
                // Segments and series points are rebuilt from scratch; the auction lists are read
                // here but not recomputed, so CalcPlotData must have filled them first.
                lineParameterList.Clear();
                _volumeSeriesData.Points.Clear();
                var trend_replied = _trendDataHandler.GetAfterTradingCache();
                if (trend_replied != null && trend_replied.data != null && trend_replied.data.Count > 0)
                {
                    // preLatest is seeded with the first trade's price, so the first bar compares
                    // with itself and gets the white pen.
                    var preLatest = 0.0;
                    if (trend_replied.data.Count > 0)
                    {
                        preLatest =
                        trend_replied.data[0].values[QuoteFields.latest]
                            .ValueAsDouble();
                    }
                    foreach (var volume_item in trend_replied.data)
                    {
                        var latest =
                    volume_item.values[QuoteFields.latest]
                        .ValueAsDouble();
                        var latestVolume = double.NaN;
                        if (volume_item.values.TryGetValue(QuoteFields.latest_transaction_volume, out var latestVolumeValue))
                        {
                            latestVolume = latestVolumeValue.ValueAsDouble();
                        }
                        var volumetemp = latestVolume;
                        if (!double.IsNaN(latestVolume) && double.IsNaN(volumetemp))
                        {
                            volumetemp = latestVolume;
                        }
                        _volumeSeriesData.Points.Add(new PolyLinePoint(volumetemp / _trendDataHandler.security.Market.Info.ShareCountPerUnit,
                                     volume_item.date_time));
                        var pen = ChartHelpers.DataWhitePen;
                        // A change under 0.000001 keeps white, a rise uses RisePen and a fall
                        // CandleFallPen; if either price is NaN the bar stays white.
                        if (!double.IsNaN(latest) && !double.IsNaN(preLatest))
                        {
                            if (Math.Abs(latest - preLatest) < 0.000001)
                            {
                                pen = ChartHelpers.DataWhitePen;
                            }
                            else if (latest > preLatest)
                            {
                                pen = ChartHelpers.RisePen;
                            }
                            else
                            {
                                pen = ChartHelpers.CandleFallPen;
                            }
                        }
                        // preLatest takes the current price even when it is NaN, so the bar after
                        // a NaN price is white.
                        preLatest = latest;
                        var show = IsAuctionShow();
                        var point =
                            TrendVolumeHandler.GetLinePoint(volume_item.date_time, 0,
                                volumetemp / _trendDataHandler.security.Market.Info.ShareCountPerUnit, show,
                                plotAreaData, BaseXAxisHandler, BaseYAxisHandler);
                        // Only a two-point result from GetLinePoint becomes a segment.
                        if (point != null && point.Length == 2)
                        {
                            lineParameterList.Add(new LineParameter(pen, point[0], point[1]));
                        }
                    }
                }

                //集合竞价
                this.volumePlotter.ListLineParameter = lineParameterList;

                var rect = this.plotAreaData.GetPlotArea();

                Point topLeft = rect.TopLeft;
                // p1Y is the pixel row of value 0 on the primary Y axis, and p1YAsk is its mirror,
                // which simplifies to height × ratio(0) + top. Example: height 100, top 10 and
                // ratio(0) 0 give p1Y 110 at the bottom and p1YAsk 10 at the top, so volume bars
                // rise from the bottom and imbalance bars hang from the top.
                var p1YAsk = this.plotAreaData.PlotAreaHeight - (this.plotAreaData.PlotAreaHeight * (1 - this.BaseYAxisHandler.GetYAxis().ConvertValueToRatio(0)) - topLeft.Y);
                var p1Y = this.plotAreaData.PlotAreaHeight * (1 - this.BaseYAxisHandler.GetYAxis().ConvertValueToRatio(0)) + topLeft.Y;
                foreach (var item in _listVolumePointsInfo)
                {
                    // Auction bars use the primary axis, which is ranged to _auctionMax in auction
                    // mode, and are also added to the series so GetMoveNextPoint can land on them.
                    var line = GetAuctionPoint(item.DateTime, item.value / _trendDataHandler.security.Market.Info.ShareCountPerUnit, false, topLeft.Y, p1YAsk, p1Y);

                    this.lineParameterList.Add(new LineParameter(item.pen, line[0], line[1]));
                    _volumeSeriesData.Points.Add(new PolyLinePoint(item.value / _trendDataHandler.security.Market.Info.ShareCountPerUnit, item.DateTime));
                }
                foreach (var item in this._listBidPointsInfo)
                {
                    // Imbalance values are converted to lots as well and then drawn mirrored from
                    // p1YAsk.
                    var result = this.GetAuctionPoint(item.DateTime, item.value / _trendDataHandler.security.Market.Info.ShareCountPerUnit, true, topLeft.Y, p1YAsk, p1Y);

                    this.lineParameterList.Add(new LineParameter(item.pen, result[0], result[1]));
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported to the APM center rather than propagated;
                // segments added before the failure remain in lineParameterList.
                Logger.Error("SuperTradeVolumeHandler ->InitVisualParameter ->" + ex.Message);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo() { WidgetName = nameof(SuperTradeVolumeHandler), Business = "InitVisualParameter" },
                    ex);
            }
        }

        /// <summary>
        /// Returns a vertical segment from the zero baseline to the volume, mirrored when isAsk.
        /// Requires the provider to be a TrendDataHandler, otherwise it throws.
        /// </summary>
        private Point[] GetAuctionPoint(DateTime date, double volumeCount, bool isAsk, double offsetY, double p1YAsk, double p1Y)
        {
            //集合竞价
            var p1X = (_trendDataHandler as TrendDataHandler).GetXAxis().DateTimeToPointX(date);
            //成交量始点，从0点开始
            var point1 = new Point(p1X, isAsk ? p1YAsk : p1Y);
            // Example: with height 100, top 10 and ratio(volumeCount) 0.3, the normal end is 100 ×
            // 0.7 + 10 = 80 and the mirrored end is 100 − (70 − 10) = 40, each 30 pixels from its
            // baseline.
            var point2 = new Point()
            {
                X = point1.X,
                Y = isAsk ? this.plotAreaData.PlotAreaHeight - (this.plotAreaData.PlotAreaHeight * (1 - this.BaseYAxisHandler.GetYAxis().ConvertValueToRatio(volumeCount)) - offsetY) : this.plotAreaData.PlotAreaHeight * (1 - this.BaseYAxisHandler.GetYAxis().ConvertValueToRatio(volumeCount)) + offsetY
            };
            return new Point[] { point1, point2 };
        }
        /// <summary>
        /// Returns the same titleArgsList instance on every call; dateTime is not consulted.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            return titleArgsList;
        }

        /// <summary>
        /// Finds the series point the given number of steps from date and returns its pixel
        /// position together with its time, for cursor movement.
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            //先获取当前点
            var offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            // Find returns the first point with exactly that time, so a time held by several
            // points resolves to the earliest-added one.
            var targetPoint = _volumeSeriesData.Points.Find(p => p.DateTime == offestDate);
            // The end keys jump straight to the last or first series point and ignore the computed
            // date.
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                targetPoint = offest == CandleConfig.KeyRightEnd ? _volumeSeriesData.Points.LastOrDefault() : _volumeSeriesData.Points.FirstOrDefault();
            }
            if (targetPoint == null) //若当前时间日期无数据点，就通过箭头移动点 加 当前显示数据点
            {
                // With no exact match, a positive offset falls back to the last point and any
                // other offset to the first; an empty series returns (0,0) with the date
                // unchanged.
                targetPoint = offest > 0 ? _volumeSeriesData.Points.LastOrDefault() : _volumeSeriesData.Points.FirstOrDefault();
                if (targetPoint == null)
                {
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
                }
            }

            var rect = plotAreaData.GetPlotArea();
            // Example: width 400, index 30, 241 scales and left edge 20 give 400 × 30 / 240 + 20 =
            // 70.
            var pointX = plotAreaData.PlotAreaWidth *
                         BaseXAxisHandler.GetXAxis().value_to_index(targetPoint.DateTime) /
                         (BaseXAxisHandler.GetScalesCount() - 1) + rect.TopLeft.X;
            double pointY;
            // In auction mode the secondary Ya axis is used; CalcPlotData ranges it to the series'
            // Highest, which is in the same lot units as targetPoint.Value.
            if (_trendDataHandler.GetAuctionCacheData() != null && _trendDataHandler.GetAuctionState())
            {
                pointY = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYaAxis().ConvertValueToRatio(targetPoint.Value)) + rect.TopLeft.Y;
            }
            else
            {
                pointY = plotAreaData.PlotAreaHeight * (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(targetPoint.Value)) + rect.TopLeft.Y;
            }
            return new Tuple<Point, DateTime>(new Point(pointX, pointY), targetPoint.DateTime);
        }
    }
}
