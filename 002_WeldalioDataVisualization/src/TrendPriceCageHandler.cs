/*
 * Computes and draws a price band around the intraday trend line for Shanghai and Shenzhen A
 * shares. CalcPlotData turns each trend point's latest price into an upper point at 102% and a
 * lower point at 98%, with bid and ask used at the final point, a minimum width of ten ticks
 * outside the 科创板 and clamping to the limit prices. It then widens the owning trend handler's max,
 * min and limit values so the band fits the chart. InitVisualParameter has to run after
 * CalcPlotData, because it builds the two polylines and their end labels from the filled series.
 * InitVisual and RemoveVisual add the three visuals to the chart container and remove them again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using static Weldalio.UI.Theme;

namespace Weldalio.DataVisualization
{
    public class TrendPriceCageHandler : TrendIndicatorsBaseDataHandler
    {
        /// <summary>
        /// Holds the price labels drawn at the end of each band; InitDrawTextData fills them.
        /// </summary>
        private IFormattedTextVisual textVisual = new FormattedTextVisual();
        /// <summary>
        /// Upper band points, one per processed trend point, with values rounded to the security's
        /// price decimals.
        /// </summary>
        private PolyLineDataSet uprSeries { get; } = new PolyLineDataSet();
        private PolyLineDataSet dwnSeries { get; } = new PolyLineDataSet();
        private IPolyLineVisual uprLinePlotter { get; } = new PolyLineVisual{ PolyLineTagName = "TrendPriceCageUp" };
        private IPolyLineVisual dwnLinePlotter { get; } = new PolyLineVisual{ PolyLineTagName = "TrendPriceCageDown" };
        private FormattedTextDataSet textDataSet = new FormattedTextDataSet();
        /// <summary>
        /// Stays true until IsInTrading runs from CalcPlotData, so labels can be drawn before any
        /// data has been computed.
        /// </summary>
        private bool IsTrading = true;

        public TrendPriceCageHandler(ITrendInnerDataProvider trendDataHandler) : base(trendDataHandler)
        {
            visualList.Add(textVisual);

            //针对上证非科创板
            AdditionRealtimeFieldListNo207.Add(QuoteFields.upperlim);
            AdditionRealtimeFieldListNo207.Add(QuoteFields.lowerlim);
            AdditionRealtimeFieldListNo207.Add(QuoteFields.stop_brand);

            //针对科创板、深圳
            AdditionRealtimeFieldListWith207.Add(QuoteFields.bid_price_1);
            AdditionRealtimeFieldListWith207.Add(QuoteFields.ask_price_1);
        }

        /// <summary>
        /// 计算显示数据
        /// </summary>
        /// <param name="calSecurity"></param>
        /// <param name="isPush">是否为推送计算</param>
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            textDataSet.points.Clear();
            uprSeries.Points.Clear();
            dwnSeries.Points.Clear();

            // Series are already cleared here, so an early return leaves the band empty rather
            // than stale.
            if (_trendDataHandler == null || Security.IsNullOrBad(calSecurity) || !calSecurity.Market.IsOneOfShanghaiShenzhenStockA() || calSecurity.Market.IsOneOfStockB()) return;

            var trendReplied = _trendDataHandler.GetFilterTrendCacheDic(false);
            if (trendReplied == null || trendReplied.data_ex == null || trendReplied.data.Count == 0) return;
            // Must run before the loop, because InitDrawTextData later reads IsTrading to decide
            // whether labels are shown.
            IsInTrading(trendReplied);

            // Any limit or previous close missing from data_ex stays NaN, and each later check
            // then skips it.
            double upperlim = double.NaN, lowerlim = double.NaN, prevClose = double.NaN;
            FieldValue upperValue;
            if (trendReplied.data_ex.TryGetValue(QuoteFields.upperlim, out upperValue))
                upperlim = upperValue.ValueAsDouble();
            FieldValue lowerValue;
            if (trendReplied.data_ex.TryGetValue(QuoteFields.lowerlim, out lowerValue))
                lowerlim = lowerValue.ValueAsDouble();
            FieldValue closeValue;
            if (trendReplied.data_ex.TryGetValue(QuoteFields.prev_close, out closeValue))
                prevClose = closeValue.ValueAsDouble();

            bool isStar = SecurityToBlock.instance.IsKCBSecurity(_trendDataHandler.security);//是否为科创版

            var uprList = new List<double>();
            var dwnList = new List<double>();
            var latestList = new List<double>();
            var lastLatestValue = double.NaN;
            var ignoreCount = 0;
            var latestRGet = false;
            var EmptyGet = false;
            DateTime trendDate = default;
            if (trendReplied.data.Count > 0)
            {
                trendDate = trendReplied.data.Last().date_time;
            }
            // Price decimals of the security; with 2 the tick (step) is 0.01.
            var codeDecimal = _trendDataHandler.security.GetCodeDecimal();
            var count = trendReplied.data.Count;
            foreach (var item in trendReplied.data)
            {
                double latestValue;
                var latestResult =
                    TryGetFieldValueAsDouble(item.field_values, QuoteFields.latest, out latestValue);
                // A latest value of double.MinValue is treated the same as a missing field.
                if (latestValue == double.MinValue)
                {
                    latestResult = false;
                    latestValue = double.NaN;
                }
                latestList.Add(latestValue);
                if (!latestResult)
                {
                    if (count == 1)
                        return;//数据丢失，不计算初始化值（缓存数据过时）
                    // Gaps before the first real price are filled with the previous close, and
                    // gaps after it with the last real price; EmptyGet turns true once a real
                    // price is seen. With neither available, the point is skipped and no band
                    // point is added for it.
                    if (!EmptyGet && !double.IsNaN(prevClose))
                    {
                        latestValue = prevClose;
                    }
                    else if (!double.IsNaN(lastLatestValue))
                    {
                        latestValue = lastLatestValue;
                    }
                    else
                    {
                        ignoreCount++;
                        continue;
                    }
                }

                // When IsPushNoUpdate is true, the last real price is reused if there is one.
                if (latestValue.IsPushNoUpdate())
                {
                    if (double.IsNaN(lastLatestValue) == false)
                        latestValue = lastLatestValue;
                }

                var yVal = latestValue;
                var negVal = latestValue;
                if (!double.IsNaN(latestValue))
                {
                    EmptyGet = true;
                    lastLatestValue = latestValue;
                }
                var step = Math.Pow(10, -codeDecimal);

                // Base band is ±2% of the price: 10.00 gives 10.20 and 9.80.
                var highMax = latestValue * 1.02;
                var lowMin = latestValue * 0.98;
                // ignoreCount grows by one for each skipped item and for each processed item, so
                // it equals the current index; the test is true only for the last item.
                if (ignoreCount == trendReplied.data.Count - 1)
                {
                    var bpLast = 0.0;
                    var apLast = 0.0;
                    if (TryGetFieldValueAsDouble(item.field_values, QuoteFields.bid_price_1, out var bp))
                    {
                        bpLast = bp.ValueAsDouble();
                    }
                    if (TryGetFieldValueAsDouble(item.field_values, QuoteFields.ask_price_1, out var ap))
                    {
                        apLast = ap.ValueAsDouble();
                    }

                    // The lower edge prefers bid 1 and falls back to ask 1. The upper edge below
                    // prefers ask 1 and falls back to bid 1. latestRGet records that a preferred
                    // side was found, which keeps the band from being discarded after the loop.
                    if (!double.IsNaN(bpLast) && bpLast != 0)
                    {
                        lowMin = bpLast * 0.98;
                        negVal = bpLast;
                        latestRGet = true;
                    }
                    else if (!double.IsNaN(apLast) && apLast != 0)
                    {
                        lowMin = apLast * 0.98;
                        negVal = apLast;
                    }

                    if (!double.IsNaN(apLast) && apLast != 0)
                    {
                        highMax = apLast * 1.02;
                        yVal = apLast;
                        latestRGet = true;
                    }
                    else if (!double.IsNaN(bpLast) && bpLast != 0)
                    {
                        highMax = bpLast * 1.02;
                        yVal = bpLast;
                    }
                }

                // Outside the 科创板 the band is at least ten ticks from the price. For 3.00 with
                // step 0.01, the 2% edges 3.06 and 2.94 widen to 3.10 and 2.90. For 10.00, the
                // 10.20 and 9.80 edges already exceed 10.10 and 9.90, so they stay.
                if (!isStar)
                {
                    highMax = highMax > (yVal + 10 * step) ? highMax : yVal + 10 * step;
                    lowMin = lowMin > (negVal - 10 * step) ? (negVal - 10 * step) : lowMin;
                }

                // Clamping to the limit prices applies only to points whose day of month matches
                // the last point's.
                if (trendDate.Day == item.date_time.Day)
                {
                    if (!double.IsNaN(upperlim) && !double.IsNaN(highMax) && highMax > upperlim) highMax = upperlim;
                    if (!double.IsNaN(lowerlim) && !double.IsNaN(lowMin) && lowMin < lowerlim) lowMin = lowerlim;
                }

                // The drawn points are rounded to the price decimals, while uprList and dwnList
                // keep the unrounded values for the range update.
                var pointUp = new PolyLinePoint(Math.Round(highMax, (int)codeDecimal), item.date_time);
                uprSeries.Points.Add(pointUp);

                var pointDwn = new PolyLinePoint(Math.Round(lowMin, (int)codeDecimal), item.date_time);
                dwnSeries.Points.Add(pointDwn);

                uprList.Add(highMax);
                dwnList.Add(lowMin);
                ignoreCount++;
            }

            // If no bid or ask was used and every latest value is 0 or NaN, the band is emptied
            // and the trend range is left untouched.
            if (latestRGet == false)
                if (latestList.All(c => c == 0 || double.IsNaN(c)))
                {
                    latestList.Clear();
                    textDataSet.points.Clear();
                    uprSeries.Points.Clear();
                    dwnSeries.Points.Clear();
                    return;
                }

            var enumerable1 = uprList.Where(it => !double.IsNaN(it));
            var enumerable2 = dwnList.Where(it => !double.IsNaN(it));

            // With no valid value, max and min fall back to 0 before being merged into the trend
            // range.
            double valueMax = 0;
            double valueMin = 0;
            if (enumerable1.Any())
                valueMax = enumerable1.Max();
            if (enumerable2.Any())
                valueMin = enumerable2.Min();
            valueMin = double.IsNaN(valueMin) ? 0 : valueMin;
            valueMax = double.IsNaN(valueMax) ? 0 : valueMax;

            // Only widens the trend's range, so a band that lies outside the price line stays
            // visible on the Y axis.
            _trendDataHandler._trendMaxValue = Math.Max(_trendDataHandler._trendMaxValue, valueMax);
            _trendDataHandler._trendMinValue = Math.Min(_trendDataHandler._trendMinValue, valueMin);

            //集合竞价数据
            ((ITrendLimitDataProvider)(_trendDataHandler as TrendDataHandler))._trendLimitUpValue = Math.Max(_trendDataHandler._trendMaxValue, ((ITrendLimitDataProvider)(_trendDataHandler as TrendDataHandler))._trendLimitUpValue);
            ((ITrendLimitDataProvider)(_trendDataHandler as TrendDataHandler))._trendLimitDownValue = Math.Min(_trendDataHandler._trendMinValue, ((ITrendLimitDataProvider)(_trendDataHandler as TrendDataHandler))._trendLimitDownValue);
        }

        /// <summary>
        /// 个股是否为开盘状态
        /// </summary>
        private void IsInTrading(TrendReplyData trendReplied)
        {
            // The stop flag comes from the reply's data_ex first, and from DataPool when it is
            // missing or empty there.
            bool isTrade = false;
            var stopBrand = "";
            var bAdditionGet = trendReplied.data_ex.TryGetValue(QuoteFields.stop_brand, out var stopBrandValue);
            if (bAdditionGet)
            {
                stopBrand = stopBrandValue.ValueAsString();
            }

            if (bAdditionGet == false || String.IsNullOrEmpty(stopBrand))
            {
                var stopValue = DataPool.GetValue(_trendDataHandler.security, QuoteFields.stop_brand);
                if (stopValue != null)
                {
                    var stopv = stopValue.ValueAsString();
                    if (!String.IsNullOrEmpty(stopv))
                    {
                        stopBrand = stopv;
                    }
                }
            }

            if (!String.IsNullOrEmpty(stopBrand))
            {
                isTrade = Helpers.IsSecurityTrading(_trendDataHandler.security, stopBrand);//交易被中止标记
                // Trading is reported only when IsSecurityTrading returns false and the flag
                // starts with "T"; an empty flag always gives false.
                IsTrading = !isTrade && stopBrand?.Length >= 1 && stopBrand.Substring(0, 1) == "T";
            }
            else
            {
                IsTrading = false;
            }
        }

        /// <summary>
        /// 清除数据
        /// </summary>
        public override void ClearData()
        {
            // Clears only the drawing parameters; the series and labels are rebuilt on the next
            // CalcPlotData.
            textVisual.DataParameter.Clear();
            uprLinePlotter.listParameter.Clear();
            dwnLinePlotter.listParameter.Clear();
        }

        /// <summary>
        /// The cursor steps along the upper band, whose points share the trend's times.
        /// </summary>
        public override Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            return GetMoveNextPointSeriesData(this.uprSeries, offest, date);
        }

        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime date)
        {
            // The band adds no entries to the chart title.
            return new List<MainTitleArgs>();
        }

        /// <summary>
        /// 初始化窗体
        /// </summary>
        public override void InitVisual(IGetContainer chart)
        {
            // All three visuals share the top Z index, so the band and its labels draw over the
            // trend line.
            CanvasLayered.SetZIndex(textVisual.AsDrawingVisual(), TrendCandleZIndexValue.TopIndex);
            CanvasLayered.SetZIndex(uprLinePlotter.AsDrawingVisual(), TrendCandleZIndexValue.TopIndex);
            CanvasLayered.SetZIndex(dwnLinePlotter.AsDrawingVisual(), TrendCandleZIndexValue.TopIndex);

            chart.AdjustVisuals(textVisual, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(uprLinePlotter, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(dwnLinePlotter, VisualType.MainVisual, CurdType.Add);
        }

        /// <summary>
        /// 移除可视化对象
        /// </summary>
        public override void RemoveVisual(IGetContainer chart)
        {
            // Removes the same three visuals that InitVisual added.
            chart.AdjustVisuals(textVisual, VisualType.MainVisual, CurdType.Remove);
            chart.AdjustVisuals(uprLinePlotter, VisualType.MainVisual, CurdType.Remove);
            chart.AdjustVisuals(dwnLinePlotter, VisualType.MainVisual, CurdType.Remove);
        }

        /// <summary>
        /// 初始化绘制对象数据
        /// </summary>
        public override void InitVisualParameter()
        {
            if (Security.IsNullOrBad(_trendDataHandler.security)) return;

            // Copies the trend's first Y range into both single-range settings; with no ranges,
            // the previous settings remain.
            if (_trendDataHandler.GetYAxis().ranges.Count > 0)
            {
                BaseYAxisHandler.SetYSingleRange(_trendDataHandler.GetYAxis()
                        .ranges[0].min,
                    _trendDataHandler.GetYAxis().ranges[0].max);

                BaseYAxisHandler.SetYaSingleRange(_trendDataHandler.GetYAxis()
                        .ranges[0].min,
                    _trendDataHandler.GetYAxis().ranges[0].max);
            }

            InitDrawTextData();
            textVisual.DataParameter = textDataSet;
            BaseYAxisHandler.YRightAxisType = YAxisValueType.TrendPriceCageLimitValue;
            // Parameter lists are cleared first so that repeated calls don't stack duplicate
            // polylines.
            uprLinePlotter.listParameter.Clear();
            dwnLinePlotter.listParameter.Clear();
            CreatePolyLineParameter(PriceCagePenType.UpperPen, uprSeries, uprLinePlotter.listParameter);
            CreatePolyLineParameter(PriceCagePenType.LowerPen, dwnSeries, dwnLinePlotter.listParameter);
        }

        /// <summary>
        /// 初始化Text数据
        /// </summary>
        private void InitDrawTextData()
        {
            // Labels are shown only while IsTrading is set; otherwise any old labels are removed.
            if (!IsTrading)
            {
                textDataSet.points.Clear();
                return;
            }

            var codeDeci = _trendDataHandler.security.GetCodeDecimal();
            var step = Math.Pow(10, -codeDeci);
            // Scales to one decimal more than the price precision before truncating. With 2
            // decimals, value is 1000, so 3.1 becomes 3100/1000 = 3.1, and format F2 shows "3.10".
            var value = 10 / step;
            var gap = 7;
            if (uprSeries.Points.Count > 0)
            {
                var last = uprSeries.Points.Last();
                var boydValue = (int)(last.Value * value) / value;
                var x = _trendDataHandler.GetMouseXByDatetime(last.DateTime);
                _trendDataHandler.GetMouseYbyYValue(last.Value, out var ypos);
                var plotTop = plotAreaData.GetPlotArea().TopLeft.Y;
                // The label sits 4 pixels right of the last point and 7 pixels above it. For the
                // upper band only, a point above the plot area is pinned just above the plot top.
                var topLeft = new Point(x + 4, ypos < plotTop ? plotTop - gap : ypos - gap);
                var text = boydValue.ToString(string.Format("F{0}", codeDeci));
                var formattedText = ChartHelpers.GetFormattedText(text, TradeConfing.PriceCageUpperPen.Brush, Fonts.Smallest);
                textDataSet.points.Add(new FormattedTextPoint(topLeft, formattedText));
            }

            if (dwnSeries.Points.Count > 0)
            {
                var last = dwnSeries.Points.Last();
                var boydValue = (int)(last.Value * value) / value;
                var x = _trendDataHandler.GetMouseXByDatetime(last.DateTime);
                _trendDataHandler.GetMouseYbyYValue(last.Value, out var ypos);
                var topLeft = new Point(x + 4, ypos - gap);
                var text = boydValue.ToString(string.Format("F{0}", codeDeci));
                var formattedText = ChartHelpers.GetFormattedText(text, TradeConfing.PriceCageLowerPen.Brush, Fonts.Smallest);
                textDataSet.points.Add(new FormattedTextPoint(topLeft, formattedText));
            }
        }

        /// <summary>
        /// Builds one polyline description from a series, with the pen chosen by band type. If
        /// plotAreaData is null, nothing is added and that band is not drawn.
        /// </summary>
        private void CreatePolyLineParameter(PriceCagePenType priceCagePenType, PolyLineDataSet series_data, List<PolylineParameter> visualParamList)
        {
            var polylineParameter = new PolylineParameter();
            if (priceCagePenType == PriceCagePenType.UpperPen)
            {
                polylineParameter.series_pen = TradeConfing.PriceCageUpperPen;
            }
            else if (priceCagePenType == PriceCagePenType.LowerPen)
            {
                polylineParameter.series_pen = TradeConfing.PriceCageLowerPen;
            }
            if (plotAreaData == null) return;
            polylineParameter.plot_area = plotAreaData.GetPlotArea();
            polylineParameter.series_data = series_data;

            // Uses the shared X and Y axes so the band lines up with the trend line it surrounds.
            polylineParameter.axis_x = BaseXAxisHandler.GetXAxis();
            polylineParameter.axis_y = BaseYAxisHandler.GetYAxis();
            visualParamList.Add(polylineParameter);
        }
    }
}
