/*
 * Builds the volume panel of an intraday trend chart. CalcPlotData reads the cached trend reply
 * and the opening and closing call-auction replies. It turns auction records into volume bars and
 * bid-side bars, and turns cumulative transaction volume into per-bar volume; it then sets the Y
 * ranges. InitVisualParameter relies on CalcPlotData having run first, because it turns the stored
 * points and PointInfo lists into vertical segments for the plotter. State is shared through
 * fields: _volumeSeriesData feeds the axis range and keyboard movement, and _sortedDic feeds the
 * title text.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk.Apm;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization
{
    public class TrendVolumeHandler : TrendIndicatorsBaseDataHandler
    {
        /// <summary>
        /// Gives two vertical scales. When auctions are shown, Y is scaled to the auction bars and
        /// Ya to all volume points. Otherwise Y is set by CalcPlotData and Ya by CalcVolumeData,
        /// both from the highest volume.
        /// </summary>
        public override YAxisHandler BaseYAxisHandler { get; } = new DeputyChartNormalYAxisHandler();
        /// <summary>
        /// Auction range top in share units, including the bid-side height and a 1.2 factor. It
        /// only grows inside CalculateAuctionData and is reset to 0 at the start of CalcPlotData.
        /// </summary>
        private double _auctionMax;
        /// <summary>
        /// Segments for the plotter, rebuilt by InitVisualParameter in this order:
        /// continuous-session bars, then auction volume bars, then auction bid-side bars.
        /// </summary>
        private List<LineParameter> lineParameterList = new List<LineParameter>();
        private IStraightLineVisual volumePlotter = new StraightLineVisual();
        /// <summary>
        /// Volume points in share units, meaning raw volume divided by ShareCountPerUnit. Its
        /// Highest sets the axis range, and its points are the stops used by GetMoveNextPoint.
        /// </summary>
        private PolyLineDataSet _volumeSeriesData = new PolyLineDataSet();
        /// <summary>
        /// Per-time volume in raw shares for the title. value2 keeps the first bar volume written
        /// for that time and value1 the latest.
        /// </summary>
        private SortedDictionary<DateTime, index_item_data> _sortedDic = new SortedDictionary<DateTime, index_item_data>();
        /// <summary>
        /// Returned by GetTitleInfoDataSet as the same instance each time; only the volume entry's
        /// text and colour change.
        /// </summary>
        private List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        private MainTitleArgs nameTitleArgs = new MainTitleArgs("成交量", BrushKeys.Gray8, null, ChartHelpers.DefaultThickness);
        private MainTitleArgs volumeTitleArgs = new MainTitleArgs("成交量：", BrushKeys.Yellow6, null, ChartHelpers.DefaultParamThickness);
        /// <summary>
        /// Auction volume bars in raw units with their pen, filled by CalculateAuctionData and
        /// drawn by InitVisualParameter from the zero line of the Y axis.
        /// </summary>
        private List<PointInfo> _listVolumePointsInfo = new List<PointInfo>();
        /// <summary>
        /// Auction bid-side bars (imbalance or count difference) in raw units, drawn from the
        /// mirrored start point computed in InitVisualParameter.
        /// </summary>
        private List<PointInfo> _listBidPointsInfo = new List<PointInfo>();

        public TrendVolumeHandler(ITrendInnerDataProvider trendDataHandler) : base(trendDataHandler)
        {
            // The order is fixed: the name entry first, then the volume entry whose text
            // GetTitleInfoDataSet rewrites.
            titleArgsList.Add(nameTitleArgs);
            titleArgsList.Add(volumeTitleArgs);
            var yAxisHandler = new TrendVolumeYAxisHandler();
            SetYAxisHandler(yAxisHandler);
        }

        /// <summary>
        /// Removes only the drawn segments. Points, title data and auction lists stay until the
        /// next CalcPlotData.
        /// </summary>
        public override void ClearData()
        {
            volumePlotter.ListLineParameter.Clear();
        }

        /// <summary>
        /// Returns without resetting anything when the provider or trend data is missing, so
        /// earlier results stay. Auction records are processed before continuous volume, so their
        /// points are already in _volumeSeriesData when CalcVolumeData reads its Highest.
        /// </summary>
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            if (_trendDataHandler == null)
            {
                return;
            }
            TrendReplyData trend_replied = _trendDataHandler.GetTrendDataCacheDic();
            // 如果数据数据为空直接返回
            if (trend_replied == null || trend_replied.data_ex == null || trend_replied.data_ex.Count <= 0)
            {
                return;
            }
            // Every cache is cleared together so the title lookup, axis ranges and auction lists
            // all describe the same reply.
            _sortedDic.Clear();
            lineParameterList.Clear();
            _volumeSeriesData.Points.Clear();
            _listVolumePointsInfo.Clear();
            _listBidPointsInfo.Clear();
            _auctionMax = 0;
            ICallAuctionReplyData auctionReplyData = _trendDataHandler.GetAuctionCacheData();
            // Auction data is used only when a reply exists and the provider's auction state is
            // not false.
            if (auctionReplyData != null && _trendDataHandler.GetAuctionState() != false)
            {
                CalculateAuctionData(auctionReplyData, calSecurity);
            }
            // CalculateAuctionData only raises _auctionMax through Math.Max, so after the closing
            // auction it holds the larger of the two auction maxima.
            double auctionMaxTemp = _auctionMax;
            ICallAuctionReplyData closeAuctionReplyData = _trendDataHandler.GetCloseAuctionCacheData();
            if (closeAuctionReplyData != null && _trendDataHandler.GetAuctionState() != false)
            {
                CalculateAuctionData(closeAuctionReplyData, calSecurity);
                if (auctionMaxTemp > _auctionMax)
                {
                    _auctionMax = auctionMaxTemp;
                }
            }
            CalcVolumeData(trend_replied, calSecurity);
            // With opening-auction data, two scales are set. For example, an auction max of 12 and
            // a highest volume of 300 give Y 0..12 and Ya 0..300. Without it, Y gets 0..300.
            if (auctionReplyData != null && _trendDataHandler.GetAuctionState() != false)
            {
                BaseYAxisHandler.SetYSingleRange(0, _auctionMax);
                BaseYAxisHandler.SetYaSingleRange(0, _volumeSeriesData.Highest);
            }
            else
            {
                BaseYAxisHandler.SetYSingleRange(0, _volumeSeriesData.Highest);
            }
            // Axis labels show whole numbers.
            BaseYAxisHandler.SetDigit("F0");
        }

        /// <summary>
        /// Each record with a volume gives one volume bar. A record gives a bid-side bar when it
        /// has an imbalance value or nonzero order counts. The shared pen comes from the imbalance
        /// sign, from the count difference, or, for index markets, from the change against the
        /// previous record's volume.
        /// </summary>
        private void CalculateAuctionData(ICallAuctionReplyData replyData, Security calSecurity)
        {
            if (replyData == null || replyData.ListDictionary.Count <= 0)
            {
                return;
            }
            var isHongkong = calSecurity.Market.IsOneOfHongkong();
            var isOnexMarketIndex = calSecurity.Market.IsOneOf(
            Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex,
                Markets.JalsavanTreeIndustry, Markets.CommodityIndex, Markets.HongkongIndex);

            var auctionData = replyData.ListDictionary.ToList();

            // Used only in the index-market branch to compare each record with the one before.
            double prevSGJJYVolumeData = 0;
            var priceupPen = CandleConfig.NormalCandleLineBorderRisePen;
            var pricedownPen = CandleConfig.NormalCandleLineBorderFallPen;
            var grayPen = ChartHelpers.DataWhitePen;

            // Counts skipped records too, so the no-comparison case for the first record applies
            // only when the very first record has a volume.
            int firstIndex = 0;
            foreach (var info in auctionData)
            {
                Dictionary<Field, object> infoDic = info;
                if (infoDic.TryGetValue(QuoteFields.date_time, out var t))
                {
                    // The timestamp may arrive as a FieldValue or as another boxed value; either
                    // way it is read as a Unix timestamp.
                    DateTime dateTime = (t as FieldValue?)?.ValueAsInt64().UnixTimeStampToDateTime() ?? t.ValueAsInt64().UnixTimeStampToDateTime();
                    // SGJJYVolume
                    var qzxcjlT = BaseDataHandler.TryGetValueFromDictionary(infoDic, new List<QuoteField>{
                            QuoteFields.QZXCJL,
                            QuoteFields.ask_count_1,
                            QuoteFields.bid_count_1,
                            QuoteFields.latest_transaction_volume});
                    // double.MinValue marks that no volume was found among the listed fields. The
                    // record is then skipped but still counted in firstIndex.
                    double sgjjyVolumeT = qzxcjlT.Item1;
                    if (sgjjyVolumeT == double.MinValue)
                    {
                        firstIndex++;
                        continue;
                    }

                    // Stays gray unless a sign or change below picks the rise or fall pen.
                    var bothSidePenTemp = grayPen;
                    // ZPWPPL
                    double bolAbsT = 0;
                    double bolCountBuyT = 0;
                    double bolCountSellT = 0;
                    double zpwppl = 0;
                    bool hasAuctionData = false;
                    // Source priority for the bid side: ZPWPPL, then UsaAfterPrice, then the
                    // second bid/ask count fields (not for Hong Kong), then the first count
                    // fields.
                    if (infoDic.TryGetValue(QuoteFields.ZPWPPL, out var ZPWPPLT) && BaseDataHandler.TryGetDoubleValue(ZPWPPLT, out zpwppl))
                    {
                        hasAuctionData = true;
                    }
                    else if (infoDic.TryGetValue(QuoteFields.UsaAfterPrice, out var usaAfterPriceValue) && BaseDataHandler.TryGetDoubleValue(usaAfterPriceValue, out zpwppl))
                    {
                        hasAuctionData = true;
                    }
                    else if (!isHongkong && (infoDic.ContainsKey(QuoteFields.bid_count_2) || infoDic.ContainsKey(QuoteFields.ask_count_2)))
                    {
                        bolCountBuyT = TrendDataHandler.GetValidCount(QuoteFields.bid_count_2, infoDic);
                        bolCountSellT = TrendDataHandler.GetValidCount(QuoteFields.ask_count_2, infoDic);
                    }
                    else
                    {
                        bolCountBuyT = TrendDataHandler.GetValidCount(QuoteFields.bid_count_1, infoDic);
                        bolCountSellT = TrendDataHandler.GetValidCount(QuoteFields.ask_count_1, infoDic);
                    }

                    var bidSideValid = false;
                    if (hasAuctionData)
                    {
                        // A NaN imbalance becomes 0. That gives a gray pen and a zero-height bid
                        // bar, but the bar is still recorded.
                        if (double.IsNaN(zpwppl))
                        {
                            zpwppl = 0;
                        }
                        bolAbsT = Math.Abs(zpwppl);
                        if (zpwppl > 0)
                        {
                            bothSidePenTemp = priceupPen;
                        }
                        else if (zpwppl < 0)
                        {
                            bothSidePenTemp = pricedownPen;
                        }
                        bidSideValid = true;
                    }
                    else if (bolCountBuyT != 0 || bolCountSellT != 0)
                    {
                        // Example: buy 500 and sell 300 give countT -200, the rise pen, a bid bar
                        // of 200, and a volume of 300, the smaller side. Buy 300 and sell 500 give
                        // countT 200, the fall pen, a bid bar of 200, and a volume of 300. Equal
                        // counts give gray, a bid bar of 0, and the buy count as volume.
                        var countT = (bolCountSellT - bolCountBuyT);
                        var bolCountSellTemp = countT >= 0 ? -bolCountBuyT : bolCountSellT;
                        if (countT < 0)
                        {
                            bothSidePenTemp = priceupPen;
                        }
                        else if (countT > 0)
                        {
                            bothSidePenTemp = pricedownPen;
                        }
                        bolAbsT = Math.Abs(countT);
                        // When the smaller side is zero, the volume found from the fields is kept.
                        if (bolCountSellTemp != 0)
                        {
                            sgjjyVolumeT = Math.Abs(bolCountSellTemp);
                        }
                        bidSideValid = true;
                    }
                    else if (isOnexMarketIndex)
                    {
                        // Falling volume gets the fall pen, rising volume the rise pen, and equal
                        // volume stays gray.
                        if (firstIndex != 0)
                        {
                            if (prevSGJJYVolumeData > sgjjyVolumeT)
                            {
                                bothSidePenTemp = pricedownPen; // 集合成交量 向下为绿色
                            }
                            else if (prevSGJJYVolumeData < sgjjyVolumeT)
                            {
                                bothSidePenTemp = priceupPen; // 集合成交量 向上为红色
                            }
                        }

                        prevSGJJYVolumeData = sgjjyVolumeT;
                    }
                    // ZPWPPL

                    firstIndex++;

                    // A NaN volume adds no volume bar and leaves _auctionMax unchanged, but a
                    // valid bid-side value is still recorded below.
                    if (!double.IsNaN(sgjjyVolumeT))
                    {
                        _volumeSeriesData.Points.Add(new PolyLinePoint(
                            sgjjyVolumeT / _trendDataHandler.security.Market.Info.ShareCountPerUnit,
                            dateTime));
                        _listVolumePointsInfo.Add(new PointInfo(dateTime, sgjjyVolumeT, bothSidePenTemp));

                        // Example: volume 800, bid value 200 and ShareCountPerUnit 100 give (800 +
                        // 200) × 1.2 / 100 = 12. The range top then sits above the two bars
                        // stacked.
                        _auctionMax = Math.Max((sgjjyVolumeT + bolAbsT) * 1.2 / _trendDataHandler.security.Market.Info.ShareCountPerUnit, _auctionMax);
                    }

                    if (bidSideValid)
                    {
                        _listBidPointsInfo.Add(new PointInfo(dateTime, bolAbsT, bothSidePenTemp));
                    }
                }
            }
        }

        /// <summary>
        /// transaction_volume is cumulative, so each bar is the difference from the previous total;
        /// a drop restarts the count. Totals 100, 250, 40 give bars 100, 150, 40. Records without
        /// the field, or holding double.MinValue, are skipped and leave the previous total
        /// unchanged.
        /// </summary>
        private void CalcVolumeData(TrendReplyData trend_replied, Security sec)
        {
            double prevTransactionVolume = 0.0;
            var max = double.MinValue;
            var min = double.MaxValue;
            if (trend_replied.data == null)
            {
                return;
            }
            foreach (var item in trend_replied.data)
            {
                if (item.field_values.ContainsKey(QuoteFields.transaction_volume) == true)
                {
                    double currentTransactionVolume = item.field_values[QuoteFields.transaction_volume].ValueAsDouble();
                    double curTransactionVol = currentTransactionVolume - prevTransactionVolume;
                    if (currentTransactionVolume != double.MinValue)
                    {
                        if (curTransactionVol < 0)
                        {
                            prevTransactionVolume = 0.0;
                            curTransactionVol = currentTransactionVolume;
                        }
                        prevTransactionVolume = currentTransactionVolume;


                        // A NaN previous total makes the difference NaN. The bar then uses the
                        // current total, which was just stored as the previous one.
                        if (!double.IsNaN(currentTransactionVolume) && double.IsNaN(curTransactionVol))
                        {
                            curTransactionVol = prevTransactionVolume;
                        }

                        if (max < curTransactionVol)
                            max = curTransactionVol;

                        if (min > curTransactionVol)
                            min = curTransactionVol;

                        _volumeSeriesData.Points.Add(new PolyLinePoint(
                            curTransactionVol / sec.Market.Info.ShareCountPerUnit,
                            item.date_time));
                        // 存储单个成交量数据
                        index_item_data index = null;
                        // For a repeated time, value2 keeps the first bar volume and value1 is
                        // overwritten with the latest.
                        _sortedDic.TryGetValue(item.date_time, out index);
                        if (index == null)
                        {
                            index = new index_item_data();
                            index.value2 = curTransactionVol;
                            _sortedDic.Add(item.date_time, index);
                        }
                        index.value1 = curTransactionVol;
                    }
                }
            }
            // Highest includes the auction points added earlier in CalcPlotData, which may then
            // set the ranges again.
            BaseYAxisHandler.SetYaSingleRange(0, _volumeSeriesData.Highest);
        }

        /// <summary>
        /// Returns two points at the same X, one for value1 and one for value2. Y = PlotAreaHeight
        /// × (1 − ratio) + top; for example, height 200, top 10 and ratio 0.25 give 160. Ya is used
        /// when isAuctionShow is set, Y otherwise.
        /// </summary>
        public static System.Windows.Point[] GetLinePoint(DateTime date, double value1, double value2, bool isAuctionShow, IPlotArea plotAreaData, XAxisHandler baseXAxisHandler, YAxisHandler baseYAxisHandler)
        {
            System.Windows.Point topLeft = plotAreaData.GetPlotArea().TopLeft;

            System.Windows.Point point_1 = new System.Windows.Point();
            point_1.X = baseXAxisHandler.GetXAxis().DateTimeToPointX(date);
            if (!isAuctionShow)
            {
                point_1.Y = plotAreaData.PlotAreaHeight * (1.0 - baseYAxisHandler.GetYAxis().ConvertValueToRatio(value1, double.NaN)) + topLeft.Y;
            }
            else
            {
                point_1.Y = plotAreaData.PlotAreaHeight * (1.0 - baseYAxisHandler.GetYaAxis().ConvertValueToRatio(value1, double.NaN)) + topLeft.Y;
            }

            System.Windows.Point point_2 = new System.Windows.Point();
            point_2.X = point_1.X;
            if (!isAuctionShow)
            {
                point_2.Y = plotAreaData.PlotAreaHeight * (1.0 - baseYAxisHandler.GetYAxis().ConvertValueToRatio(value2, double.NaN)) + topLeft.Y;
            }
            else
            {
                point_2.Y = plotAreaData.PlotAreaHeight * (1.0 - baseYAxisHandler.GetYaAxis().ConvertValueToRatio(value2, double.NaN)) + topLeft.Y;
            }

            return new System.Windows.Point[] { point_1, point_2 };
        }

        /// <summary>
        /// Starts at p1YAsk or p1Y and always uses the Y axis. The end Y is H × (1 − r) + offsetY
        /// for volume bars and H − (H × (1 − r) − offsetY) for bid bars. With H 100, r 0.3 and
        /// offset 10, these give 80 and 40. X comes from the provider, which must be a
        /// TrendDataHandler.
        /// </summary>
        private System.Windows.Point[] GetAuctionPoint(DateTime date, double volumeCount, bool isAsk, double offsetY, double p1YAsk, double p1Y)
        {
            var XX = (_trendDataHandler as TrendDataHandler).GetXAxis().DateTimeToPointX(date);
            Point point_1 = new Point(XX, isAsk ? p1YAsk : p1Y);
            Point point_2 = new Point();
            point_2.X = point_1.X;
            point_2.Y = isAsk ? plotAreaData.PlotAreaHeight - (plotAreaData.PlotAreaHeight * (1.0 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(volumeCount, double.NaN)) - offsetY) : plotAreaData.PlotAreaHeight * (1.0 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(volumeCount, double.NaN)) + offsetY;
            return new Point[] { point_1, point_2 };
        }

        public override void InitVisual(IGetContainer chart)
        {
            // Registers the plotter once as a main visual; InitVisualParameter later replaces its
            // segments.
            chart.AdjustVisuals(volumePlotter, VisualType.MainVisual, CurdType.Add);
        }

        private bool IsMultipleTrend()
        {
            // Returns false when the X handler is not a TrendXAxisHandler.
            var handler = BaseXAxisHandler as TrendXAxisHandler;
            if (handler == null)
            {
                return false;
            }
            return handler.IsMultipleTrend;
        }

        /// <summary>
        /// Rebuilds continuous-session bars from the cached reply rather than from _sortedDic. It
        /// also re-adds auction points from the PointInfo lists left by CalcPlotData. Any exception
        /// is logged and reported to the APM statistics centre, and segments built before the
        /// failure stay in the list.
        /// </summary>
        public override void InitVisualParameter()
        {
            try
            {
                lineParameterList.Clear();
                _volumeSeriesData.Points.Clear();
                TrendReplyData trend_replied = _trendDataHandler.GetTrendDataCacheDic();
                // 如果数据数据为空直接返回
                if (trend_replied == null || trend_replied.data_ex == null || trend_replied.data_ex.Count <= 0)
                {
                    Logger.Info("trend_replied is bad", true);
                    return;
                }
                // Seeded from the first record's latest price, so the first bar compares with
                // itself and gets the white pen.
                double prevOpenPrice = 0;
                if (trend_replied.data.Count > 0)
                {
                    if (trend_replied.data[0].field_values.TryGetValue(QuoteFields.latest, out var prevOpenDate))
                        prevOpenPrice = prevOpenDate.ValueAsDouble();
                }

                // Chooses the Ya axis for these bars while auctions are shown.
                var auction = IsAuctionShow();
                var prevTransactionVolume = 0.0;
                foreach (var item in trend_replied.data)
                {
                    // Missing values become NaN; unlike CalcVolumeData, no record is skipped here.
                    if (!TryGetFieldValueAsDouble(item.field_values, QuoteFields.latest, out var handicapPrice))
                        handicapPrice = double.NaN;

                    if (!TryGetFieldValueAsDouble(item.field_values, QuoteFields.transaction_volume, out var currentTransactionVolume))
                        currentTransactionVolume = double.NaN;

                    // Like CalcVolumeData, this resets when the cumulative total goes down, so
                    // such a bar uses the current total.
                    var curTransactionVol = currentTransactionVolume - prevTransactionVolume;
                    if (curTransactionVol < 0)
                        curTransactionVol = currentTransactionVolume;
                    prevTransactionVolume = currentTransactionVolume;

                    if (!double.IsNaN(currentTransactionVolume) && double.IsNaN(curTransactionVol))
                        curTransactionVol = prevTransactionVolume;

                    _volumeSeriesData.Points.Add(new PolyLinePoint(
                      curTransactionVol / _trendDataHandler.security.Market.Info.ShareCountPerUnit,
                        item.date_time));

                    Pen pen = ChartHelpers.DataWhitePen;

                    // Equal prices within 0.000001 stay white, higher gets the rise pen and lower
                    // the fall pen. A NaN price keeps white and becomes the next comparison value,
                    // so the following bar is white too.
                    if (!double.IsNaN(handicapPrice) && !double.IsNaN(prevOpenPrice))
                    {
                        if (Math.Abs(handicapPrice - prevOpenPrice) < 0.000001)
                        {
                            pen = ChartHelpers.DataWhitePen;
                        }
                        else if (handicapPrice > prevOpenPrice)
                        {
                            pen = CandleConfig.NormalCandleLineBorderRisePen;
                        }
                        else
                        {
                            pen = CandleConfig.NormalCandleLineBorderFallPen;
                        }
                    }
                    prevOpenPrice = handicapPrice;
                    // Each bar runs from 0 up to the bar volume in share units.
                    System.Windows.Point[] linePoint = GetLinePoint(item.date_time, 0, curTransactionVol / _trendDataHandler.security.Market.Info.ShareCountPerUnit, auction, plotAreaData, BaseXAxisHandler, BaseYAxisHandler);
                    lineParameterList.Add(new LineParameter(pen, linePoint[0], linePoint[1], false));
                }
                // The plotter receives this list before the auction segments are appended to it.
                volumePlotter.ListLineParameter = lineParameterList;
                {
                    // Start Y for auction bars, from value 0 on the Y axis. p1Y measures from the
                    // top like other bars, and p1YAsk is its mirror, at top plus H × ratio.
                    var tempRect = plotAreaData.GetPlotArea();
                    System.Windows.Point topLeft = tempRect.TopLeft;
                    var p1YAsk = plotAreaData.PlotAreaHeight - (plotAreaData.PlotAreaHeight * (1.0 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(0, double.NaN)) - topLeft.Y);
                    var p1Y = plotAreaData.PlotAreaHeight * (1.0 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(0, double.NaN)) + topLeft.Y;

                    // _volumeSeriesData was cleared above, so auction volumes are added back to
                    // keep them as stops for GetMoveNextPoint.
                    foreach (PointInfo info in _listVolumePointsInfo)
                    {
                        Point[] linePoint = GetAuctionPoint(info.DateTime, info.value / _trendDataHandler.security.Market.Info.ShareCountPerUnit, false, topLeft.Y, p1YAsk, p1Y);
                        lineParameterList.Add(new LineParameter(info.pen, linePoint[0], linePoint[1], false));
                        // 集合竞价记录成交量
                        _volumeSeriesData.Points.Add(new PolyLinePoint(info.value / _trendDataHandler.security.Market.Info.ShareCountPerUnit, info.DateTime));
                    }

                    // Bid-side bars start at the mirrored point and grow the other way.
                    foreach (PointInfo info in _listBidPointsInfo)
                    {
                        Point[] bidPoint = GetAuctionPoint(info.DateTime, info.value / _trendDataHandler.security.Market.Info.ShareCountPerUnit, true, topLeft.Y, p1YAsk, p1Y);
                        lineParameterList.Add(new LineParameter(info.pen, bidPoint[0], bidPoint[1], false));
                    }
                }
            }
            catch (Exception e)
            {
                Weldalio.Core.Protocols.Logger.Error("TrendVolumeHandler ->InitVisualParameter ->" + e.Message, true);
                WidgetStatisticInfo info = new WidgetStatisticInfo();
                info.WidgetName = "TrendVolumeHandler";
                info.Business = "InitVisualParameter";
                Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(info, e);
            }
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime dateTime)
        {
            // DateTime.MinValue means no hover time, so the latest stored time is shown. A time
            // not in _sortedDic returns an empty list.
            if (dateTime == DateTime.MinValue && _sortedDic.Count > 0)
            {
                dateTime = _sortedDic.LastOrDefault().Key;
            }
            index_item_data index = null;
            if (_sortedDic.ContainsKey(dateTime))
            {
                index = _sortedDic[dateTime];
            }
            else
            {
                return new List<MainTitleArgs>();
            }

            // Looks up the previous slot one axis step back. The colour stays null when that slot
            // is missing or has the same volume.
            var pretendDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(dateTime, -1);
            _sortedDic.TryGetValue(pretendDate, out var prevIndex);
            var volumetext = "--";

            if (index != null)
            {
                // Sentinel values become 0, and the cleaned value is written back into the stored
                // entry.
                index.value1 = double.IsNaN(index.value1) || index.value1 == double.MaxValue || index.value1 == double.MinValue ? 0 : index.value1;
                volumetext = (index.value1 / _trendDataHandler.security.Market.Info.ShareCountPerUnit).ToString("F0");
            }

            bool? colorZone = null;
            if (prevIndex != null && index.value1 != prevIndex.value1)
            {
                colorZone = index.value1 > prevIndex.value1;
            }

            volumeTitleArgs.TitleMsg = "成交量：" + volumetext;
            volumeTitleArgs.IsRise = colorZone;
            return titleArgsList;
        }

        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            // Targets the time offest steps away on the axis and searches the time-sorted point
            // list for the nearest index.
            DateTime pretendDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            var pointList = _volumeSeriesData.Points.OrderBy(item => item.DateTime).Distinct().ToList();
            List<DateTime> dates = pointList.Select(item => item.DateTime).ToList();
            var result = TrendDiscreteDateTimeAxis.FindNearestTimeIndex(dates, pretendDate);
            // When moving right by one and Item2 is false, the result steps one index right,
            // limited to the last point.
            if (offest == 1 && !result.Item2)
            {
                result = new Tuple<int, bool>(Math.Min(result.Item1 + 1, dates.Count - 1), false);
            }
            PolyLinePoint point = null;
            if (result.Item1 >= 0)
            {
                point = pointList[result.Item1];
            }

            // The end keys jump to the first or last point in time order, using the sort above.
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                point = offest == CandleConfig.KeyRightEnd ? pointList.LastOrDefault() : pointList.FirstOrDefault();
            }

            // Without a result, this falls back to the last or first point in stored order. With
            // no points at all, it returns the origin and the requested date.
            if (point == null)
            {
                point = offest > 0 ? _volumeSeriesData.Points.LastOrDefault() : _volumeSeriesData.Points.FirstOrDefault();
                if (point == null)
                    return new Tuple<Point, DateTime>(new Point(0, 0), date);
            }
            System.Windows.Point area3TopLeftPoint = plotAreaData.GetPlotArea().TopLeft;
            var screenX = BaseXAxisHandler.GetXAxis().DateTimeToPointX(point.DateTime);
            double screenY;
            // Inside the auction range, with auction data shown, points map through the Y axis;
            // otherwise they use Ya, matching the scales set in CalcPlotData.
            if (_trendDataHandler.GetAuctionCacheData() != null &&
                _trendDataHandler.GetAuctionState() != false &&
                (_trendDataHandler as TrendDataHandler).IsOutOfAuctionRange(point.DateTime, 0) != true)
            {
                screenY = plotAreaData.PlotAreaHeight * (1.0 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(point.Value, double.NaN)) + area3TopLeftPoint.Y;
            }
            else
            {
                screenY = plotAreaData.PlotAreaHeight * (1.0 - BaseYAxisHandler.GetYaAxis().ConvertValueToRatio(point.Value, double.NaN)) + area3TopLeftPoint.Y;
            }

            return new Tuple<Point, DateTime>(new Point(screenX, screenY), point.DateTime);
        }
    }

    /// <summary>
    /// One auction bar: its time, raw unscaled value and pen. Values are divided by
    /// ShareCountPerUnit only when drawn.
    /// </summary>
    internal class PointInfo
    {
        public DateTime DateTime;
        public double value;
        public Pen pen;

        public PointInfo(DateTime dateTime, double value, Pen pen)
        {
            DateTime = dateTime;
            this.value = value;
            this.pen = pen;
        }
    }
}
