/*
 * Draws buy, sell and T trade markers, with hover popups, on top of a trend chart or a daily
 * candle chart. Host events reach OnNotifyCustomizedEvent, and most of them call RefreshPoints.
 * RefreshPoints bumps a shared generation counter, hides the canvas and queues an async dispatcher
 * callback; that callback stops whenever the generation, security, chart family or candle period
 * has changed since the refresh began. The trend path merges the trade date's points per display
 * minute before placing them. The candle path groups history points by candle and, on
 * rights-adjusted charts, loads unadjusted open prices into a semaphore-guarded cache. Marker
 * icons are rented from, and returned to, a static pool shared by all instances.
 */
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Trade;
using Weldalio.Sdk.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// Canvas layer that UpdateDisplayLayout inserts into the chart's element mask. Every marker is
    /// a child of this canvas, so clearing Children removes all of them at once.
    /// </summary>
    public class BTSpoints : Canvas, IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }
        /// <summary>
        /// Tag placed on candle marker icons. Its presence makes BTSIConCandleMouseEnter pick the
        /// fixed-offset popup, and ShowBTSPopup reads the points and candle time from it instead of
        /// from a bare list.
        /// </summary>
        private sealed class CandlePopupContext
        {
            public List<TradePoint> Points { get; init; }
            public DateTime CandleTime { get; init; }
            public bool IsIntradayPeriod { get; init; }
        }

        /// <summary>
        /// Trade points belonging to one candle. AxisTime is the grouping key and the X position;
        /// CandleTime is the key into the candle cache. Every branch of FindCandleGroupTime returns
        /// the same value for both.
        /// </summary>
        private sealed class CandleTradePointGroup
        {
            public DateTime AxisTime { get; init; }
            public DateTime CandleTime { get; init; }
            public List<TradePoint> Points { get; } = new();
        }

        /// <summary>
        /// Popup offsets for the offset overload of ShowBTSPopup; each trend render resets them to
        /// 20.
        /// </summary>
        private int Horizont { get; set; } = 20;
        private int Vertical { get; set; } = 20;

        // 图标对象池 (Key = Drawing_up + "|" + Drawing_down)
        private static readonly ConcurrentDictionary<string, ConcurrentBag<ChartCandleSeriesIcon>> IconPools = new();

        /// <summary>
        /// Empties every pool for all instances, since IconPools is static; the constructor hands
        /// this method to TradePointManager as its UI-cache clearing callback.
        /// </summary>
        internal static void ClearIconPools() => IconPools.Clear();

        public ComponentType componentType { get; } = ComponentType.BTS;
        /// <summary>
        /// Event types this component asks the host to deliver to OnNotifyCustomizedEvent.
        /// </summary>
        public List<Interface.EventType> NeededEvents { get; set; } = new List<Interface.EventType>{
            EventType.ChartCalendarDisplayChanged,
            EventType.ChartEdgeInsetsChanged,
            EventType.ReceiveTradePoint,
            EventType.ResetXAxisMinBarWidth,
            EventType.ReceiveQuotesUpdated,
            EventType.ReceiveTickDataFromServer,
            EventType.GetTradePoint,
            EventType.SecurityChanged,
            EventType.ReceiveDayKlineUpdated,
            EventType.RightChanged,
            EventType.ConvertChanged,
            EventType.UpdateDisplayLayout,
            EventType.ReceiveMinKlineMerged,
            EventType.KeyDown
        };

        /// <summary>
        /// Serializes GetOriginalOpenPricesAsync, so two overlapping candle refreshes cannot clear
        /// or fill originalOpenPrices at the same time across their awaits.
        /// </summary>
        private readonly SemaphoreSlim originalOpenPriceLoadGate = new(1, 1);
        /// <summary>
        /// Unadjusted open price per candle time for the context held in originalOpenPriceContext.
        /// Times missing from the unadjusted reply are stored as NaN, so they are not requested
        /// again.
        /// </summary>
        private readonly Dictionary<DateTime, double> originalOpenPrices = new();
        /// <summary>
        /// "security|periodKey" of the cached prices; a different key clears originalOpenPrices
        /// before use.
        /// </summary>
        private string originalOpenPriceContext = string.Empty;

        /// <summary>
        /// Replaced only by the ReceiveTradePoint event and BadSecurity until then; every refresh,
        /// popup and price request works against this value.
        /// </summary>
        private Security security = Security.BadSecurity;

        /// <summary>
        /// Assigning OnClearUiCaches replaces any earlier callback; every instance passes the same
        /// static ClearIconPools.
        /// </summary>
        public BTSpoints()
        {
            TradePointManager.instance.OnClearUiCaches = ClearIconPools;
            // Replot requests from the BTS period configuration arrive here whichever chart this
            // instance draws.
            AggregatorInstance.EventAggregator.Subscribe<BtsPonitReplotEvent>(BTSpointsConfigChanged);
        }

        /// <summary>
        /// Routes a period change to the chart it concerns. A "DAY" key refreshes candle charts;
        /// any other key, including the empty one from a bad period, refreshes trend charts. A
        /// trend chart given a non-empty key other than DAY still clears its markers, because the
        /// trend branch of RefreshPoints only draws when the key is null or empty.
        /// </summary>
        private void BTSpointsConfigChanged(BtsPonitReplotEvent argEvent)
        {
            string key = string.Empty;
            if (!argEvent.BTSPeriod.IsBad)
            {
                key = argEvent.BTSPeriod.Key;
            }

            bool isMutiDayLine = key == "DAY";
            if ((chartFamily == ChartFamily.TrendChart && !isMutiDayLine) || (chartFamily == ChartFamily.CandleChart && isMutiDayLine))
            {
                RefreshPoints(trader_instance.instance.is_loging, key);
            }
        }
        public ChartFamily chartFamily { get; set; }
        public bool IsNeedReverseNotify { get; set; }
        public IOuterDataProvider DataProvider { get; set; }
        public IGetContainer Containers { get; set; }

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        /// <summary>
        /// Dispatches host events. Most end in RefreshPoints with the trader's login flag, which
        /// decides whether anything is drawn. Some refresh only on candle charts, and
        /// ReceiveTradePoint resets the canvas and switches security instead of refreshing.
        /// </summary>
        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.GetTradePoint)
            {
                RefreshPoints(trader_instance.instance.is_loging);
            }
            else if (type == EventType.ReceiveTradePoint) // 脏数据清除
            {
                // Invalidates any queued or half-finished refresh: IsRefreshCurrent compares this
                // counter, so a callback started for the previous security stops at its next
                // check.
                Interlocked.Increment(ref _refreshGeneration);
                // Icons go back to the pool, with any open popup closed, before the rest is cleared.
                RecycleIcons(this, BTSIConCandleMouseEnter);
                Children.Clear();
                // e must be a SecurityChangedArgs. The new security also fails the security
                // comparison in IsRefreshCurrent for older refreshes. Nothing is redrawn here; the
                // next event that calls RefreshPoints draws for the new security.
                security = (e as SecurityChangedArgs).NewSecurity;
            }
            else if (type == EventType.UpdateDisplayLayout)
            {
                var host = Containers.GetElementMask().AsCanvas();
                // The Contains check keeps repeated layout updates from adding this canvas to the
                // mask a second time.
                if (!host.Children.Contains(this)) host.Children.Add(this);
            }
            else if (type == EventType.ReceiveMinKlineMerged ||
                     type == EventType.ReceiveDayKlineUpdated)
            {
                // Merged minute bars and daily bar updates matter only to candle markers; trend
                // charts ignore them.
                if (chartFamily == ChartFamily.CandleChart)
                {
                    RefreshPoints(trader_instance.instance.is_loging);
                }
            }
            else if (type == EventType.ResetXAxisMinBarWidth)
            {
                RefreshPoints(trader_instance.instance.is_loging);
            }
            else if (type == EventType.RightChanged)
            {
                RefreshPoints(trader_instance.instance.is_loging);
            }
            else if (type == EventType.ConvertChanged)
            {
                RefreshPoints(trader_instance.instance.is_loging);
            }
            else if (type == EventType.ChartCalendarDisplayChanged)
            {
                RefreshPoints(trader_instance.instance.is_loging);
            }
            else if (type == EventType.ChartEdgeInsetsChanged) // 布局变化
            {
                if (chartFamily == ChartFamily.CandleChart)
                {
                    RefreshPoints(trader_instance.instance.is_loging);
                }
            }
            else if (type == EventType.ReceiveQuotesUpdated || type == EventType.ReceiveTickDataFromServer)
            {
                RefreshPoints(trader_instance.instance.is_loging);
            }
            else if (type == EventType.KeyDown)
            {
                // Only the Up and Down arrow keys on a candle chart cause a redraw; other keys,
                // and any key on a trend chart, are ignored.
                if (e is KeyEventArgs evt && (evt.Key == Key.Down || evt.Key == Key.Up))
                {
                    if (chartFamily != ChartFamily.CandleChart) return;

                    RefreshPoints(trader_instance.instance.is_loging);
                }
            }

        }
        /// <summary>
        /// Last queued render. It can be aborted only while it is Pending. The async lambda returns
        /// to the dispatcher at its first await that does not complete at once, so the operation
        /// finishes early and the generation checks must stop the rest.
        /// </summary>
        private DispatcherOperation operation;
        /// <summary>
        /// Incremented through Interlocked by RefreshPoints and by ReceiveTradePoint; a refresh is
        /// current only while the counter still matches the value it took.
        /// </summary>
        private long _refreshGeneration;

        /// <summary>
        /// Unsubscribes itself first, so a marker opens at most one popup per rental; RentIcon
        /// subscribes it again on the next render. Candle icons, tagged with CandlePopupContext,
        /// use the overload with built-in 20/20 offsets. Trend icons, tagged with a TradePoint, go
        /// through the overload that takes Horizont and Vertical. sender must be a
        /// ChartCandleSeriesIcon.
        /// </summary>
        private void BTSIConCandleMouseEnter(object sender, MouseEventArgs e)
        {
            ChartCandleSeriesIcon icon = sender as ChartCandleSeriesIcon;
            icon.MouseEnter -= BTSIConCandleMouseEnter;

            if (icon?.Tag is CandlePopupContext)
            {
                ShowBTSPopup(chartFamily, icon, security);
            }
            else
            {
                ShowBTSPopup(chartFamily, icon, security, Horizont, Vertical);
            }

            return;
        }


        /// <summary>
        /// Reuses an idle icon from the bag for this drawing pair, or builds a new one. The pool
        /// key is drawingUp and drawingDown joined by "|" and is stored in Uid, so RecycleIcons can
        /// return the icon to the same bag. A pooled icon may still reference an open popup, so
        /// that popup is closed and detached before the icon is shown again.
        /// </summary>
        internal static ChartCandleSeriesIcon RentIcon(string drawingUp, string drawingDown,
            object tag, MouseEventHandler handler)
        {
            string poolKey = drawingUp + "|" + drawingDown;

            if (!IconPools.TryGetValue(poolKey, out ConcurrentBag<ChartCandleSeriesIcon> pool))
            {
                pool = new ConcurrentBag<ChartCandleSeriesIcon>();
                IconPools[poolKey] = pool;
            }

            if (!pool.TryTake(out ChartCandleSeriesIcon icon))
            {
                // 创建时就传对 Drawing_up / Drawing_down
                icon = new ChartCandleSeriesIcon(drawingUp, drawingDown);
                icon.Uid = poolKey;
            }

            icon.Tag = tag;
            if (icon.tooltip is WeldalioPopUp prevPopup && prevPopup.IsOpen) prevPopup.IsOpen = false;
            icon.tooltip = null;
            icon.Visibility = Visibility.Visible;
            icon.MouseEnter -= handler;
            // Removing before adding leaves exactly one subscription of this handler, even when
            // the icon still carries it from an earlier rental.
            icon.MouseEnter += handler;
            return icon;
        }

        /// <summary>
        /// Returns every marker icon on the canvas to its pool. The dots and dashed lines stay, so
        /// callers follow with Children.Clear(). Iterating a list snapshot lets icons be removed
        /// from Children during the loop.
        /// </summary>
        internal static void RecycleIcons(Canvas canvas, MouseEventHandler handler)
        {
            foreach (var icon in canvas.Children.OfType<ChartCandleSeriesIcon>().ToList())
            {
                // 先 Remove，再取消订阅，确保后续无法访问该实例
                canvas.Children.Remove(icon);
                icon.MouseEnter -= handler;

                if (icon.tooltip is WeldalioPopUp popup && popup.IsOpen) popup.IsOpen = false;
                icon.tooltip = null;

                icon.Tag = null;
                icon.Visibility = Visibility.Collapsed;

                // 按 Uid (Drawing_up + "|" + Drawing_down) 归还到对应的池
                string poolKey = string.IsNullOrWhiteSpace(icon.Uid) ? "default" : icon.Uid;
                IconPools.GetOrAdd(poolKey, static _ => new ConcurrentBag<ChartCandleSeriesIcon>()).Add(icon);
            }
        }

        /// <summary>
        /// 弹出 买卖点
        /// </summary>
        /// <param name="family"></param>
        /// <param name="icon"></param>
        /// <param name="security"></param>
        public static void ShowBTSPopup(ChartFamily family, ChartCandleSeriesIcon icon, Security security)
        {
            // Builds a fresh popup on every hover and always shows the candle card, placed with
            // offsets of 20 and 20 from the icon.
            WeldalioPopUp popup = new WeldalioPopUp
            {
                AllowsTransparency = true,
                Name = "买卖点"
            };

            // Each opening sends one tracking action through WeldalioBratenor for the quotation
            // page.
            popup.Opened += (sender, e) =>
            {
                WeldalioBratenor.Current.SendActionExactPage(24893, PageNames.QuotationPage, BratenorInputDevice.Mouse,
                    BratenorUserInput.SingleClick, BratenorBurying.Normal, "显示买卖点", "显示浮窗");
            };

            var tag = icon?.Tag;
            var candleContext = tag as CandlePopupContext;
            // The tag is either a CandlePopupContext, whose points are used, or a raw point list;
            // any other tag leaves the list null.
            List<TradePoint> list = candleContext?.Points ?? tag as List<TradePoint>;

            popup.Child = BTSCardCreater.CreateCandleCard(list, candleContext?.CandleTime, candleContext?.IsIntradayPeriod ?? false);
            BtsPopupPlacement.Attach(popup, icon, 20, 20);
            // Keeping the popup on the icon lets RentIcon and RecycleIcons close it when the icon
            // is reused.
            icon.tooltip = popup;
            popup.IsOpen = true;
        }

        /// <summary>
        /// 弹出BTS悬浮框
        /// </summary>
        /// <param name="family"></param>
        /// <param name="icon"></param>
        /// <param name="security"></param>
        /// <param name="horizont">水平偏移量</param>
        /// <param name="vertical">垂直偏移量</param>
        public static void ShowBTSPopup(ChartFamily family, ChartCandleSeriesIcon icon, Security security, double horizont, double vertical, bool isToday = true)
        {
            // Variant that takes the caller's offsets. A trend chart gets a single-point card with
            // the security name and two flags; any other family gets the same candle card as the
            // first overload.
            WeldalioPopUp popup = new WeldalioPopUp
            {
                AllowsTransparency = true,
                Name = "买卖点"
            };

            popup.Opened += (sender, e) =>
            {
                WeldalioBratenor.Current.SendActionExactPage(24893, PageNames.QuotationPage, BratenorInputDevice.Mouse,
                    BratenorUserInput.SingleClick, BratenorBurying.Normal, "显示买卖点", "显示浮窗");
            };

            var tag = icon?.Tag;
            var candleContext = tag as CandlePopupContext;
            List<TradePoint> list = candleContext?.Points ?? tag as List<TradePoint>;

            // On a trend chart the isToday argument is overridden: a point counts as a series
            // point only when its ID is among today's points. Merged trend markers keep the ID of
            // their first source point, so the check still matches after merging.
            bool isSeriesPoint = isToday;
            if (family == ChartFamily.TrendChart)
            {
                var trendPoint = icon?.Tag as TradePoint;
                isSeriesPoint = trendPoint != null && TradePointManager.instance
                    .GetTodayPoints(security)
                    .Any(p => p.ID == trendPoint.ID);
            }

            // Evaluated only for trend points that are not series points. It is true when the
            // point's time, formatted as yyyyMMdd, equals the market's trade date string; an empty
            // trade date gives false.
            bool isTodayPoint = false;
            if (family == ChartFamily.TrendChart && !isSeriesPoint)
            {
                var singlePoint = icon?.Tag as TradePoint;
                if (singlePoint != null)
                {
                    string tradeDateStr = time_zone_market_info_service.instance.GetTradeDate(security);
                    isTodayPoint = !string.IsNullOrWhiteSpace(tradeDateStr)
                        && singlePoint.time.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).Equals(tradeDateStr);
                }
            }

            popup.Child = family == ChartFamily.TrendChart ?
                     BTSCardCreater.CreateTrendCard(icon?.Tag as TradePoint, DataPool.GetValue(security, QuoteFields.security_name)?.ToString(), isSeriesPoint, isTodayPoint)
                     :
                     BTSCardCreater.CreateCandleCard(list, candleContext?.CandleTime, candleContext?.IsIntradayPeriod ?? false);

            BtsPopupPlacement.Attach(popup, icon, horizont, vertical);
            icon.tooltip = popup;
            popup.IsOpen = true;

        }

        /// <summary>
        /// Logs why trend candidates were dropped. In the trend loop every candidate lands in
        /// exactly one of the three skip counts or in rendered, so the four counts add up to
        /// candidate_count.
        /// </summary>
        internal static void LogTrendRenderSummary(string tag, Security security, int candidateCount, int skipDateCount, int skipXCount, int skipYCount, int renderedCount)
        {
            BsPointTraceLogHelper.Log(tag, BsPointTraceLogHelper.BuildFields(
                ("security", security?.ToString() ?? string.Empty),
                ("candidate_count", candidateCount.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                ("skip_date_count", skipDateCount.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                ("skip_x_count", skipXCount.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                ("skip_y_count", skipYCount.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                ("rendered_count", renderedCount.ToString(System.Globalization.CultureInfo.InvariantCulture))));
        }

        /// <summary>
        /// Logs the security and the dates joined by commas; a null date list logs an empty string.
        /// </summary>
        internal static void LogMuldayAxisNotReady(Security security, IEnumerable<string> multipleDates)
        {
            BsPointTraceLogHelper.Log("bs_mulday_axis_not_ready", BsPointTraceLogHelper.BuildFields(
                ("security", security?.ToString() ?? string.Empty),
                ("multiple_dates", string.Join(",", multipleDates ?? Enumerable.Empty<string>()))));
        }

        /// <summary>
        /// Collapses several fills of one security in the same minute into one marker. Points are
        /// grouped by market, code and clock minute with seconds dropped. A single point is cloned
        /// with that minute as its time; several are merged by BuildMergedDisplayPoint. For
        /// example, fills at 10:15:07 and 10:15:42 of one code become one point at 10:15:00 with
        /// their amounts summed. Null input gives an empty list.
        /// </summary>
        internal static List<TradePoint> MergeDisplayPoints(IEnumerable<TradePoint> points)
        {
            if (points == null)
            {
                return new List<TradePoint>();
            }

            var inputPoints = points.Where(point => point != null).ToList();
            BsPointTraceLogHelper.Log("bs_display_merge_begin", BsPointTraceLogHelper.BuildFields(
                ("input_count", inputPoints.Count.ToString(System.Globalization.CultureInfo.InvariantCulture))));
            var mergedPoints = inputPoints.Where(point => point != null)
                .GroupBy(point => new
                {
                    point.m_market,
                    point.m_cCode,
                    MinuteTime = new DateTime(point.time.Year, point.time.Month, point.time.Day, point.time.Hour, point.time.Minute, 0)
                })
                .Select(group =>
                {
                    // Deal numbers sort as strings, so "10" comes before "9"; the first item
                    // supplies the merged price, account and ID.
                    var items = group.OrderBy(point => point.m_dealNumber).ToList();
                    var displayTime = group.Key.MinuteTime;
                    return items.Count switch
                    {
                        0 => null,
                        1 => CloneDisplayPointForTime(items[0], displayTime),
                        _ => BuildMergedDisplayPoint(items, displayTime)
                    };
                })
                .Where(point => point != null)
                .ToList();

            // The string key repeats the grouping fields, so a point is dropped and logged only
            // when two groups produce the same key text.
            var displayKeys = new HashSet<string>(StringComparer.Ordinal);
            var deduplicatedPoints = new List<TradePoint>();
            foreach (var point in mergedPoints)
            {
                var displayKey = GetDisplayMinuteKey(point);
                if (displayKeys.Add(displayKey))
                {
                    deduplicatedPoints.Add(point);
                    continue;
                }

                BsPointTraceLogHelper.Log("bs_display_merge_dedup_drop", BsPointTraceLogHelper.BuildFields(
                    ("minute_key", displayKey),
                    ("time", point.time.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)),
                    ("market", point.m_market.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    ("code", point.m_cCode ?? string.Empty),
                    ("contract", point.m_contractNumber ?? string.Empty),
                    ("deal", point.m_dealNumber ?? string.Empty),
                    ("amount", point.m_lAmount.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    ("detail_count", point.details?.Count.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? "0")));
            }

            mergedPoints = deduplicatedPoints;

            BsPointTraceLogHelper.Log("bs_display_merge_end", BsPointTraceLogHelper.BuildFields(
                ("input_count", inputPoints.Count.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                ("output_count", mergedPoints.Count.ToString(System.Globalization.CultureInfo.InvariantCulture))));

            // Output is ordered by time, then contract number, matching the trend variant.
            return mergedPoints
                .OrderBy(point => point.time)
                .ThenBy(point => point.m_contractNumber)
                .ToList();
        }

        /// <summary>
        /// Key text is market, code and minute as yyyyMMddHHmmss, separated by "|".
        /// </summary>
        private static string GetDisplayMinuteKey(TradePoint point)
        {
            var minuteTime = new DateTime(point.time.Year, point.time.Month, point.time.Day, point.time.Hour, point.time.Minute, 0);
            return $"{point.m_market}|{point.m_cCode}|{minuteTime:yyyyMMddHHmmss}";
        }

        /// <summary>
        /// Zero, negative, NaN and infinite positions count as not ready, so a DateTimeToPointX
        /// result of 0 sends GetTrendAxisPointX to its GetMouseXByDatetime fallback.
        /// </summary>
        internal static bool IsTrendPointXReady(double pointX)
        {
            return !double.IsNaN(pointX)
                && !double.IsInfinity(pointX)
                && pointX > 0;
        }

        /// <summary>
        /// Both plot edges are inclusive. A NaN or infinite X fails, so markers without a mapped X
        /// are skipped.
        /// </summary>
        internal static bool IsPointRenteTiaPlotArea(double pointX, Rect plotArea)
        {
            return !double.IsNaN(pointX)
                && !double.IsInfinity(pointX)
                && pointX >= plotArea.Left
                && pointX <= plotArea.Right;
        }

        /// <summary>
        /// Same inclusive test for Y, against the top and bottom edges.
        /// </summary>
        internal static bool IsPointYInPlotArea(double pointY, Rect plotArea)
        {
            return !double.IsNaN(pointY)
                && !double.IsInfinity(pointY)
                && pointY >= plotArea.Top
                && pointY <= plotArea.Bottom;
        }

        /// <summary>
        /// A 5 by 5 dot at the traded price; the brush is looked up once from the theme, using the
        /// key Get_brush returns.
        /// </summary>
        internal static Ellipse CreateTradeMarkerPoint(string color)
        {
            return new Ellipse
            {
                Width = 5,
                Height = 5,
                Fill = Weldalio.UI.Theme.Brushes[color]
            };
        }

        /// <summary>
        /// Dashed connector, 2 units drawn and 4 blank. The stroke is a resource reference, so it
        /// follows theme changes, unlike the dot's once-assigned brush.
        /// </summary>
        internal static Line CreateTradeMarkerLine(string color)
        {
            var line = new Line
            {
                StrokeDashArray = new DoubleCollection { 2, 4 },
                StrokeThickness = 1
            };
            line.SetResourceReference(Shape.StrokeProperty, color);
            return line;
        }

        /// <summary>
        /// TradeMarkerLayoutCalculator decides where the dot, the icon and the line ends go, from
        /// the price Y, the plot's top and bottom and the preferred direction; this method only
        /// applies its result. The dot's left edge sits 2 left of pointX, the icon's 8 left, and
        /// the line is vertical at pointX.
        /// </summary>
        internal static void ApplyTradeMarkerLayout(Ellipse ellipse, Line line, ChartCandleSeriesIcon icon, double pointX, double pointY, bool preferDown, Rect plotArea)
        {
            var layout = TradeMarkerLayoutCalculator.Calculate(pointY, plotArea.Top, plotArea.Bottom, preferDown);
            Canvas.SetLeft(ellipse, pointX - 2);
            Canvas.SetTop(ellipse, layout.PointTop);
            Canvas.SetLeft(icon, pointX - 8);
            Canvas.SetTop(icon, layout.IconTop);
            line.X1 = pointX;
            line.X2 = pointX;
            line.Y1 = layout.LineStartY;
            line.Y2 = layout.LineEndY;
        }

        /// <summary>
        /// Trend counterpart of MergeDisplayPoints. The grouping minute comes from
        /// GetTrendDisplayTime, which first maps the trade time onto the chart's trading sessions,
        /// so this method needs the current axis and security and cannot be static.
        /// </summary>
        private List<TradePoint> MergeTrendDisplayPoints(IEnumerable<TradePoint> points)
        {
            if (points == null)
            {
                return new List<TradePoint>();
            }

            var inputPoints = points.Where(point => point != null).ToList();
            BsPointTraceLogHelper.Log("bs_trend_display_merge_begin", BsPointTraceLogHelper.BuildFields(
                ("input_count", inputPoints.Count.ToString(System.Globalization.CultureInfo.InvariantCulture))));
            var mergedPoints = inputPoints.Where(point => point != null)
                .GroupBy(point => new
                {
                    point.m_market,
                    point.m_cCode,
                    DisplayTime = GetTrendDisplayTime(point.time)
                })
                .Select(group =>
                {
                    var items = group.OrderBy(point => point.m_dealNumber).ToList();
                    return items.Count switch
                    {
                        0 => null,
                        1 => CloneDisplayPointForTime(items[0], group.Key.DisplayTime),
                        _ => BuildMergedDisplayPoint(items, group.Key.DisplayTime)
                    };
                })
                .Where(point => point != null)
                .ToList();

            var displayKeys = new HashSet<string>(StringComparer.Ordinal);
            var deduplicatedPoints = new List<TradePoint>();
            foreach (var point in mergedPoints)
            {
                var displayKey = GetTrendDisplayKey(point);
                if (displayKeys.Add(displayKey))
                {
                    deduplicatedPoints.Add(point);
                    continue;
                }

                BsPointTraceLogHelper.Log("bs_trend_display_merge_dedup_drop", BsPointTraceLogHelper.BuildFields(
                    ("display_key", displayKey),
                    ("time", point.time.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)),
                    ("market", point.m_market.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    ("code", point.m_cCode ?? string.Empty),
                    ("contract", point.m_contractNumber ?? string.Empty),
                    ("deal", point.m_dealNumber ?? string.Empty),
                    ("amount", point.m_lAmount.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    ("detail_count", point.details?.Count.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? "0")));
            }

            mergedPoints = deduplicatedPoints;

            BsPointTraceLogHelper.Log("bs_trend_display_merge_end", BsPointTraceLogHelper.BuildFields(
                ("input_count", inputPoints.Count.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                ("output_count", mergedPoints.Count.ToString(System.Globalization.CultureInfo.InvariantCulture))));

            return mergedPoints
                .OrderBy(point => point.time)
                .ThenBy(point => point.m_contractNumber)
                .ToList();
        }

        /// <summary>
        /// Repeats the grouping fields of MergeTrendDisplayPoints as text for the duplicate check.
        /// </summary>
        private string GetTrendDisplayKey(TradePoint point)
        {
            var displayTime = GetTrendDisplayTime(point.time);
            return $"{point.m_market}|{point.m_cCode}|{displayTime:yyyyMMddHHmmss}";
        }

        /// <summary>
        /// Collects what the session resolver needs from the current trend axis: its trading
        /// sessions, the closing auction window, the axis times outside auctions, and whether the
        /// market is a Hong Kong one. A missing axis passes null sessions and null times.
        /// </summary>
        private DateTime ResolveTradeSessionDisplayTime(DateTime tradeTime)
        {
            var xAxis = DataProvider?.trendDataCollection?.GetXAxis();
            var closeAuctionSession = GetCloseAuctionSession(xAxis, security);
            return ResolveTradeSessionDisplayTime(
                tradeTime,
                xAxis?.TradeTimeline?.Select(session => new TradeSessionDisplayTimeResolver.TradingSession(session.start, session.stop)),
                closeAuctionSession,
                GetNormalAxisTimes(xAxis),
                security?.Market?.IsOneOfHongkong() == true);
        }

        /// <summary>
        /// The closing auction window comes first from the axis's own close auction times, spanning
        /// the earliest to the latest. Without those, only Hong Kong securities get a window: from
        /// the market's closing auction start to the normal session end found for it. Other
        /// markets, a missing auction span or no matching session end give null.
        /// </summary>
        private static TradeSessionDisplayTimeResolver.TradingSession? GetCloseAuctionSession(DateTimeDiscreteAxis xAxis, Security currentSecurity)
        {
            var listCloseAuctionDateTime = (xAxis as TrendDiscreteDateTimeAxis)?.TrendDiscreteXAxisData?.ListCloseAuctionDateTime;
            if (listCloseAuctionDateTime != null && listCloseAuctionDateTime.Count > 0)
            {
                return new TradeSessionDisplayTimeResolver.TradingSession(
                    listCloseAuctionDateTime.Min(),
                    listCloseAuctionDateTime.Max());
            }

            if (currentSecurity?.Market?.IsOneOfHongkong() != true)
            {
                return null;
            }

            var closingAuctionSpan = time_zone_market_info_service.instance.GetAuctionTimeSpan(currentSecurity, isClose: true);
            if (closingAuctionSpan == null)
            {
                return null;
            }

            var closeAuctionStart = closingAuctionSpan.start;
            var normalSessionEnd = TradeSessionDisplayTimeResolver.FindNormalSessionEnd(
                xAxis?.TradeTimeline?.Select(session => new TradeSessionDisplayTimeResolver.TradingSession(session.start, session.stop)),
                closeAuctionStart);

            return normalSessionEnd == null
                ? null
                : new TradeSessionDisplayTimeResolver.TradingSession(closeAuctionStart, normalSessionEnd.Value);
        }

        /// <summary>
        /// Null unless the axis is a TrendDiscreteDateTimeAxis with data.
        /// </summary>
        private static IEnumerable<DateTime> GetNormalAxisTimes(DateTimeDiscreteAxis xAxis)
        {
            return (xAxis as TrendDiscreteDateTimeAxis)?.TrendDiscreteXAxisData?.ListTimeWithoutAuction;
        }

        /// <summary>
        /// Static forwarder, so every resolver input is passed explicitly.
        /// </summary>
        private static DateTime ResolveTradeSessionDisplayTime(
            DateTime tradeTime,
            IEnumerable<TradeSessionDisplayTimeResolver.TradingSession> sessions,
            TradeSessionDisplayTimeResolver.TradingSession? closeAuctionSession,
            IEnumerable<DateTime> normalAxisTimes,
            bool isHongKong)
        {
            return TradeSessionDisplayTimeResolver.Resolve(
                tradeTime,
                sessions,
                closeAuctionSession,
                normalAxisTimes,
                isHongKong);
        }

        /// <summary>
        /// Session-resolved time with seconds dropped; trend markers use it both for grouping and
        /// for X placement.
        /// </summary>
        private DateTime GetTrendDisplayTime(DateTime tradeTime) => ToMinuteTime(ResolveTradeSessionDisplayTime(tradeTime));

        /// <summary>
        /// 只有 X 轴返回有效像素时使用精确标记时间；否则回退到当前图表按时间换算的鼠标位置。
        /// </summary>
        private double GetTrendAxisPointX(DateTime displayTime)
        {
            // Without a trend data collection the result is NaN, which the plot-area check rejects
            // and counts as an X skip.
            var trendDataCollection = DataProvider?.trendDataCollection;
            if (trendDataCollection == null)
            {
                return double.NaN;
            }

            var pointX = trendDataCollection.GetXAxis()?.DateTimeToPointX(displayTime) ?? double.NaN;
            return IsTrendPointXReady(pointX)
                ? pointX
                : trendDataCollection.GetMouseXByDatetime(displayTime);
        }

        /// <summary>
        /// Copies the point into a new object, so setting its time to the display minute leaves the
        /// manager's stored point untouched. Details are copied one by one, with the owner's deal
        /// number filled in where missing, and a null detail list becomes an empty one.
        /// </summary>
        private static TradePoint CloneDisplayPointForTime(TradePoint point, DateTime displayTime)
        {
            if (point == null)
            {
                return null;
            }

            var clonedPoint = new TradePoint
            {
                m_market = point.m_market,
                m_lDate = point.m_lDate,
                m_dPrice = point.m_dPrice,
                m_lOperate = point.m_lOperate,
                m_cCode = point.m_cCode,
                m_lAmount = point.m_lAmount,
                m_lAccountID = point.m_lAccountID,
                m_cAccName = point.m_cAccName,
                m_lSurplus = point.m_lSurplus,
                m_dbCostPrice = point.m_dbCostPrice,
                m_contractNumber = point.m_contractNumber,
                m_dealNumber = point.m_dealNumber,
                ID = point.ID,
                period = point.period,
                time = displayTime,
                Title = point.Title,
                HasTradePushTitle = point.HasTradePushTitle,
                details = point.details?.Select(detail => CloneDetailWithOwnerDealNumber(detail, point.m_dealNumber)).ToList()
            };

            clonedPoint.details ??= new List<TradePointDetail>();
            return clonedPoint;
        }

        /// <summary>
        /// Builds one marker from several fills. Amounts are summed, distinct non-blank contract
        /// numbers and all non-blank deal numbers are comma-joined, and the price and other trade
        /// fields come from the first item rather than an average. For example, deals "101" and
        /// "102" with amounts 100 and 200 give deal number "101,102" and amount 300. The title
        /// comes from the first item with a pushed title, otherwise from the first item.
        /// </summary>
        private static TradePoint BuildMergedDisplayPoint(List<TradePoint> items, DateTime displayTime)
        {
            // Details from every source point are flattened, stamped with their owner's deal
            // number, and ordered by time, direction and traded volume.
            var mergedDetails = items
                .SelectMany(point => (point.details ?? new List<TradePointDetail>()).Select(detail => CloneDetailWithOwnerDealNumber(detail, point.m_dealNumber)))
                .OrderBy(detail => detail.Time)
                .ThenBy(detail => detail.buy_direction)
                .ThenBy(detail => detail.deal_volume)
                .ToList();

            var primaryPoint = items.FirstOrDefault(point => point != null && point.HasTradePushTitle) ?? items[0];
            return new TradePoint
            {
                m_market = items[0].m_market,
                m_lDate = items[0].m_lDate,
                m_dPrice = items[0].m_dPrice,
                m_lOperate = items[0].m_lOperate,
                m_cCode = items[0].m_cCode,
                m_lAmount = items.Sum(point => point.m_lAmount),
                m_lAccountID = items[0].m_lAccountID,
                m_cAccName = items[0].m_cAccName,
                m_lSurplus = items[0].m_lSurplus,
                m_dbCostPrice = items[0].m_dbCostPrice,
                m_contractNumber = string.Join(",", items.Select(point => point.m_contractNumber).Where(contract => !string.IsNullOrWhiteSpace(contract)).Distinct()),
                m_dealNumber = string.Join(",", items.Select(point => point.m_dealNumber).Where(deal => !string.IsNullOrWhiteSpace(deal))),
                ID = items[0].ID,
                period = items[0].period,
                time = displayTime,
                Title = primaryPoint.Title,
                HasTradePushTitle = primaryPoint.HasTradePushTitle,
                details = mergedDetails
            };
        }

        /// <summary>
        /// A null detail yields an empty detail rather than null, so copied detail lists never hold
        /// null entries.
        /// </summary>
        private static TradePointDetail CloneDetail(TradePointDetail detail)
        {
            if (detail == null)
            {
                return new TradePointDetail();
            }

            return new TradePointDetail
            {
                Time = detail.Time,
                buy_direction = detail.buy_direction,
                price = detail.price,
                volume = detail.volume,
                deal_price = detail.deal_price,
                deal_volume = detail.deal_volume,
                deal_number = detail.deal_number,
                contract_number = detail.contract_number,
                Status = detail.Status
            };
        }

        /// <summary>
        /// Fills a missing (zero) deal number from the owning point only when that point holds
        /// exactly one parseable number. For example, "12345" gives 12345, while a merged "12,13"
        /// leaves it at zero.
        /// </summary>
        private static TradePointDetail CloneDetailWithOwnerDealNumber(TradePointDetail detail, string ownerDealNumber)
        {
            var clonedDetail = CloneDetail(detail);
            if (clonedDetail.deal_number == 0
                && !string.IsNullOrWhiteSpace(ownerDealNumber)
                && ownerDealNumber.IndexOf(',') < 0
                && long.TryParse(ownerDealNumber.Trim(), out var ownerDealNumberValue))
            {
                clonedDetail.deal_number = ownerDealNumberValue;
            }

            return clonedDetail;
        }

        /// <summary>
        /// A refresh may draw only while nothing has changed since it started: the same generation,
        /// the same security, the same chart family, and the same candle period key compared
        /// ordinally, where two null keys also match.
        /// </summary>
        private bool IsRefreshCurrent(long refreshGeneration, Security refreshSecurity,
            ChartFamily refreshChartFamily, string refreshPeriod)
        {
            var currentPeriod = DataProvider?.candleDataCollection?.KlinePeriod?.Key;
            return refreshGeneration == Interlocked.Read(ref _refreshGeneration)
                && Equals(security, refreshSecurity)
                && chartFamily == refreshChartFamily
                && string.Equals(currentPeriod, refreshPeriod, StringComparison.Ordinal);
        }

        /// <summary>
        /// 新刷新会先清空 Children；待异步数据返回后再重新显示并绘制，
        /// 避免旧买卖点覆盖在新坐标系上。
        /// </summary>
        private void HideBeforeRefresh()
        {
            // Visibility is set again only after drawing, so every early return in a refresh
            // leaves the canvas hidden.
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Entry point for every redraw. It snapshots the generation, security, family and candle
        /// period, aborts a still-pending render, hides the canvas and queues the render at Input
        /// priority. Trend charts draw only when key is null or empty; candle charts draw only when
        /// key is null or "DAY" and the shown period is "DAY".
        /// </summary>
        public void RefreshPoints(bool isshow, string key = null)
        {
            long refreshGeneration = Interlocked.Increment(ref _refreshGeneration);
            var refreshSecurity = security;
            var refreshChartFamily = chartFamily;
            var refreshPeriod = DataProvider?.candleDataCollection?.KlinePeriod?.Key;

            // Only a render that has not started can be aborted; one already running is stopped by
            // its generation checks.
            if (operation != null && operation.Status == DispatcherOperationStatus.Pending)
                operation.Abort();

            HideBeforeRefresh();
            // Runs on the dispatcher, so Children and Visibility are touched on the UI thread.
            // Continuations after the candle awaits resume through the dispatcher's
            // synchronization context.
            operation = Dispatcher.BeginInvoke(new Action(async () =>
            {
                // A newer refresh or a security switch may have run before this callback got its
                // turn.
                if (!IsRefreshCurrent(refreshGeneration, refreshSecurity, refreshChartFamily, refreshPeriod))
                {
                    return;
                }

                // Icons are pooled first; Clear then removes the remaining dots and lines.
                RecycleIcons(this, BTSIConCandleMouseEnter);
                Children.Clear();            // 视觉上立即清空

                // Logged-out users, and securities without trade point support, get an empty,
                // hidden canvas.
                if (!isshow || !TradePointManager.instance.IsSupportBTSPoint(security))
                {
                    return;
                }

                // 分时图
                if (this.chartFamily == ChartFamily.TrendChart && TradeConfing.TrendBTSPoint.IsEnabled)
                {
                    Horizont = 20;
                    Vertical = 20;

                    //分时图不用请求，但异步线程将数据拷贝到属性中，可以获取
                    if (string.IsNullOrEmpty(key))
                    {
                        // When RealtimeTrendFallbackPolicy decides, from today's data and point
                        // counts, that today's points should not be used, the points stored by
                        // code are used instead.
                        bool hasTodayData = TradePointManager.instance.GetTodayDatas(security).Count > 0;
                        var trendPoints = TradePointManager.instance.GetTodayPoints(security);
                        if (RealtimeTrendFallbackPolicy.ShouldUseFallback(hasTodayData, trendPoints.Count))
                        {
                            trendPoints = TradePointManager.instance.GetTrendPointsByCode(security);
                        }

                        bool hasTradeDate = true;
                        // The market's trade date is preferred; when it is blank, the server date
                        // is used.
                        var tradeDateStr = time_zone_market_info_service.instance.GetTradeDate(security);
                        if (string.IsNullOrWhiteSpace(tradeDateStr))
                        {
                            tradeDateStr = NewProtocol.DataCenter.ServerTimeV2.Date.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                        }

                        DateTime tradeDateValue = DateTime.MinValue;
                        // An unparseable date is logged and turns off date filtering, so points of
                        // every date pass.
                        hasTradeDate = !string.IsNullOrWhiteSpace(tradeDateStr) && DateTime.TryParseExact(tradeDateStr, "yyyyMMdd",
                            System.Globalization.CultureInfo.InvariantCulture,
                            System.Globalization.DateTimeStyles.None,
                            out tradeDateValue);
                        if (!hasTradeDate)
                        {
                            BsPointTraceLogHelper.Log("bs_trend_trade_date_invalid", BsPointTraceLogHelper.BuildFields(
                                ("security", security?.ToString() ?? string.Empty),
                                ("trade_date", tradeDateStr ?? string.Empty)));
                        }

                        if (hasTradeDate)
                        {
                            // Keeps only points on the trade date, compared by calendar day.
                            trendPoints = trendPoints.Where(p => p.time.Date == tradeDateValue.Date).ToList();
                        }

                        // No points for the trade date, so the canvas stays hidden.
                        if (trendPoints.Count == 0)
                        {
                            Visibility = Visibility.Collapsed;
                            return;
                        }

                        // Merging replaces each point's time with its session-resolved display
                        // minute.
                        trendPoints = MergeTrendDisplayPoints(trendPoints);

                        int candidateCount = trendPoints.Count;
                        int skipDateCount = 0;
                        int skipXCount = 0;
                        int skipYCount = 0;
                        int renderedCount = 0;
                        // The plot area is read once and used for every bounds check in this pass.
                        var currentPlotArea = Containers.GetPlotAreaData().GetPlotArea();

                        foreach (var trendPoint in trendPoints)
                        {
                            // Merged times are display times, so this catches any point whose
                            // display time falls on another date.
                            if (hasTradeDate && trendPoint.time.Date != tradeDateValue.Date)
                            {
                                skipDateCount++;
                                continue;
                            }

                            var displayTime = GetTrendDisplayTime(trendPoint.time);
                            var pointX = GetTrendAxisPointX(displayTime);
                            if (!IsPointRenteTiaPlotArea(pointX, currentPlotArea))
                            {
                                skipXCount++;
                                continue;
                            }

                            // The resolver gets the trade price and a deferred lookup of the
                            // trend's price at the display minute.
                            var anchorPrice = TrendMarkerAnchorPriceResolver.Resolve(
                                trendPoint.m_dPrice,
                                () => DataProvider.trendDataCollection.GetPriceByIndex(displayTime));
                            // A price that cannot be mapped, or that falls outside the plot, is
                            // skipped.
                            bool isPointYReady = DataProvider.trendDataCollection.GetMouseYbyYValue(anchorPrice, out double pointY);
                            if (!isPointYReady || !IsPointYInPlotArea(pointY, currentPlotArea))
                            {
                                skipYCount++;
                                continue;
                            }

                            // The icon's tag is the merged point, which the popup turns into a
                            // trend card.
                            var icon = RentIcon(trendPoint.TradeDrawingInfo.Drawing_up, trendPoint.TradeDrawingInfo.Drawing_down,
                                trendPoint, BTSIConCandleMouseEnter);
                            // BTS-type points follow isShowUp; otherwise buy markers
                            // ("DrawingGroup.B") prefer the downward layout and all others the
                            // upward one.
                            bool chartDrawDown = trendPoint.TradeDrawingInfo.tradeOperateType == TradeOperateType.BTS
                                ? trendPoint.TradeDrawingInfo.isShowUp
                                : trendPoint.TradeDrawingInfo.Drawing_up == "DrawingGroup.B";

                            var brushKey = Get_brush(trendPoint.TradeDrawingInfo.Drawing_up);
                            var baseLine = CreateTradeMarkerPoint(brushKey);
                            var line = CreateTradeMarkerLine(brushKey);
                            ApplyTradeMarkerLayout(baseLine, line, icon, pointX, pointY, chartDrawDown, currentPlotArea);
                            // Dot, line and icon are added in that order, so the icon renders
                            // above the line at equal ZIndex.
                            Children.Add(baseLine);
                            Children.Add(line);
                            Children.Add(icon);
                            renderedCount++;
                        }

                        LogTrendRenderSummary("bs_trend_render_summary", security, candidateCount, skipDateCount, skipXCount, skipYCount, renderedCount);
                        // Visible only when at least one marker was drawn.
                        Visibility = Children.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
                else if (this.chartFamily == ChartFamily.CandleChart && TradeConfing.CandleBTSPoint.IsEnabled)
                {
                    // A non-DAY key from the replot event draws nothing on a candle chart, and
                    // only daily charts are drawn at all.
                    if (key != null && key != "DAY") return;
                    if (DataProvider.candleDataCollection.KlinePeriod.Key != "DAY") return;

                    // History is fetched for the snapshot security. The refresh may be stale after
                    // the await, so it is checked again.
                    List<TradePoint> Points = await TradePointManager.instance.GetNowHistoryPoints(refreshSecurity);
                    if (!IsRefreshCurrent(refreshGeneration, refreshSecurity, refreshChartFamily, refreshPeriod)) return;

                    var cacheData = DataProvider.candleDataCollection.GetAllCandleCacheData();
                    // Without cached candles there is nothing to anchor to, and the canvas stays
                    // hidden.
                    if (cacheData == null || cacheData.Count == 0) return;

                    BsPointTraceLogHelper.Log("bs_candle_bts_history_points", BsPointTraceLogHelper.BuildFields(
                        ("security", security?.ToString() ?? string.Empty),
                        ("history_count", Points.Count.ToString(System.Globalization.CultureInfo.InvariantCulture))));

                    // Points sharing market, code, trade date and deal number collapse to the
                    // first of them. Points without a deal number are keyed by the point itself
                    // and are kept apart by its own equality.
                    Points = Points
                        .GroupBy(point => GetCandleTradePointMergeKey(point))
                        .Select(group => group.First())
                        .ToList();

                    var groupedPoints = GroupTradePointsByCandle(Points, cacheData);

                    // When rights adjustment is active, unadjusted open prices are loaded so that
                    // CandleTradePriceAdjuster can bring trade prices onto the chart's scale;
                    // otherwise an empty map is used.
                    var rightArgs = DataProvider.candleDataCollection.GetRightArgs();
                    bool isRightAdjusted = rightArgs != null && rightArgs.Status != RightStatus.None;
                    var originalOpenPricesByTime = isRightAdjusted
                        ? await GetOriginalOpenPricesAsync(cacheData, rightArgs.Status)
                        : new Dictionary<DateTime, double>();
                    if (!IsRefreshCurrent(refreshGeneration, refreshSecurity, refreshChartFamily, refreshPeriod)) return;
                    // A null map means the security, period or adjustment changed during the
                    // request.
                    if (originalOpenPricesByTime == null) return;

                    int renderedCount = 0;
                    var currentPlotArea = Containers.GetPlotAreaData().GetPlotArea();
                    foreach (var pt in groupedPoints)
                    {
                        // Groups whose candle time has no cached candle are skipped.
                        cacheData.TryGetValue(pt.CandleTime, out var candle);
                        if (candle == null)
                        {
                            continue;
                        }

                        double fHigh = get_value(candle, QuoteFields.high);
                        double fLow = get_value(candle, QuoteFields.low);
                        double adjustedOpenPrice = get_value(candle, QuoteFields.open);
                        double close = get_value(candle, QuoteFields.close);
                        double preClose = get_value(candle, QuoteFields.prev_close);
                        // A missing high or low falls back to the close, so Y placement still has
                        // an anchor.
                        fHigh = double.IsNaN(fHigh) ? close : fHigh;
                        fLow = double.IsNaN(fLow) ? close : fLow;
                        // Relative change from the previous close, passed to GetKLineDrawingInfo;
                        // for example, a close of 10.5 on a previous close of 10 gives 0.05.
                        var up_rises = (close - preClose) / preClose;

                        var candleTradePoints = pt.Points;
                        var drawingInfo = TradePointManager.instance.GetKLineDrawingInfo(candleTradePoints, close, up_rises);
                        var brushKey = Get_brush(drawingInfo.Drawing_up);

                        // 过滤委托信息 K 线 Marker 只渲染实际成交过的点
                        var visiblePoints = candleTradePoints?.Where(t => t.m_lAmount > 0).ToList();
                        if (visiblePoints is not { Count: > 0 })
                        {
                            continue;
                        }

                        var pointX = GetCandleAxisPointX(pt.AxisTime);
                        // Candles outside the plot's horizontal range get no marker.
                        if (!IsPointRenteTiaPlotArea(pointX, currentPlotArea))
                        {
                            continue;
                        }

                        var baseLine = CreateTradeMarkerPoint(brushKey);
                        var line = CreateTradeMarkerLine(brushKey);

                        // A time absent from the map leaves originalOpenPrice at 0; times the
                        // unadjusted reply lacked hold NaN.
                        originalOpenPricesByTime.TryGetValue(pt.CandleTime, out var originalOpenPrice);
                        bool drawDown;
                        // Returns the price to anchor at and whether the marker should hang below
                        // it.
                        double pointPrice = GetCandleTradePointYValue(
                            visiblePoints,
                            drawingInfo,
                            fHigh,
                            fLow,
                            adjustedOpenPrice,
                            originalOpenPrice,
                            isRightAdjusted,
                            out drawDown);
                        bool isPointYReady = DataProvider.candleDataCollection.GetMouseYbyYValue(pointPrice, out double pointY);
                        if (!isPointYReady || !IsPointYInPlotArea(pointY, currentPlotArea))
                        {
                            continue;
                        }

                        // The rented icon first gets the point list as its tag; the context below
                        // replaces it so the popup also knows the candle time.
                        var icon = RentIcon(drawingInfo.Drawing_up, drawingInfo.Drawing_down, visiblePoints, BTSIConCandleMouseEnter);

                        ApplyTradeMarkerLayout(baseLine, line, icon, pointX, pointY, drawDown, currentPlotArea);

                        icon.Tag = new CandlePopupContext
                        {
                            Points = visiblePoints,
                            CandleTime = pt.AxisTime,
                            IsIntradayPeriod = IsIntradayCandlePeriod(DataProvider.candleDataCollection.KlinePeriod)
                        };

                        Children.Add(baseLine);
                        Children.Add(line);
                        Children.Add(icon);

                        renderedCount++;
                    }

                    BsPointTraceLogHelper.Log("bs_candle_bts_render_end", BsPointTraceLogHelper.BuildFields(
                        ("security", security?.ToString() ?? string.Empty),
                        ("rendered_count", renderedCount.ToString(System.Globalization.CultureInfo.InvariantCulture))));
                    // Visible only when at least one candle got a marker.
                    Visibility = Children.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                }

            }), DispatcherPriority.Input);
        }

        /// <summary>
        /// A trade with a deal number is identified by market, code, trade date and deal number, so
        /// repeated copies of one deal in the history merge. Without a deal number, the point
        /// itself is the key.
        /// </summary>
        private static object GetCandleTradePointMergeKey(TradePoint point)
        {
            if (!string.IsNullOrWhiteSpace(point.m_dealNumber))
            {
                return new
                {
                    point.m_market,
                    point.m_cCode,
                    TradeDate = point.time.Date,
                    point.m_dealNumber
                };
            }

            return point;
        }

        /// <summary>
        /// Returns unadjusted open prices by candle time for the current security and period,
        /// fetching only times not cached yet. It runs under originalOpenPriceLoadGate and resets
        /// the cache when the context key changes. Callers get a copy, so later fills do not change
        /// a map they hold. Returns null when the context or rights status changed during the
        /// request, and an empty map on failure or on an empty reply.
        /// </summary>
        private async Task<Dictionary<DateTime, double>> GetOriginalOpenPricesAsync(
            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> adjustedCacheData,
            RightStatus expectedRightStatus)
        {
            // Local snapshot of the field, compared after the await to detect a security switch.
            var security = this.security;
            var period = DataProvider.candleDataCollection.KlinePeriod;
            var contextKey = $"{security}|{period.Key}";

            // The gate is released in finally, so every return path, including the null one, frees
            // it.
            await originalOpenPriceLoadGate.WaitAsync();
            try
            {
                if (!string.Equals(originalOpenPriceContext, contextKey, StringComparison.Ordinal))
                {
                    originalOpenPrices.Clear();
                    originalOpenPriceContext = contextKey;
                }

                var missingTimes = adjustedCacheData.Keys
                    .Where(time => !originalOpenPrices.ContainsKey(time))
                    .ToList();
                // Everything is already cached, so no request is made.
                if (missingTimes.Count == 0)
                {
                    return new Dictionary<DateTime, double>(originalOpenPrices);
                }

                var quotes = new List<QuoteField>
                {
                    QuoteFields.date_time,
                    QuoteFields.open,
                    QuoteFields.close
                };

                // Status None asks for the series without rights adjustment.
                var rightArgs = new RightArgs
                {
                    Status = RightStatus.None,
                    IsVolumeExclude = false
                };

                // Requests as many candles as are cached, capped at 9999: 300 cached candles ask
                // for 300, and 12000 ask for 9999.
                var response = await NewProtocol.DataCenter.RequestCandleV2(security, period,
                    Math.Min(adjustedCacheData.Count, 9999), "0", quotes, rightArgs);
                // The chart may have switched security, period or adjustment while waiting; the
                // reply would then belong to a different context.
                if (this.security != security
                    || DataProvider.candleDataCollection.KlinePeriod != period
                    || DataProvider.candleDataCollection.GetRightArgs()?.Status != expectedRightStatus)
                {
                    return null;
                }

                var originalCacheData = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>();

                if (response != null)
                {
                    var convertArg = global::Weldalio.Sdk.Helpers.GetTimeConvertArg(security, false, security);
                    var candleData = new CandleReplyDataV2(response, period, convertArg);
                    if (candleData.data != null && candleData.data.Count > 0)
                    {
                        CommonHelpers.ParsingCandleData(
                            candleData,
                            security,
                            candleData.data.Count <= 2,
                            nameof(BTSpoints),
                            period,
                            originalCacheData);
                    }
                }

                // An empty reply caches nothing, so the missing times are requested again on the
                // next refresh.
                if (originalCacheData.Count == 0)
                {
                    return new Dictionary<DateTime, double>();
                }

                foreach (var time in missingTimes)
                {
                    var open = double.NaN;
                    if (originalCacheData.TryGetValue(time, out var candle)
                        && candle.TryGetValue(QuoteFields.open, out var openValue))
                    {
                        open = openValue.ValueAsDouble();
                    }

                    // Times absent from the reply are cached as NaN and are not requested again in
                    // this context.
                    originalOpenPrices[time] = open;
                }

                return new Dictionary<DateTime, double>(originalOpenPrices);
            }
            catch (Exception ex)
            {
                // Failures are logged and treated as having no unadjusted prices.
                BsPointTraceLogHelper.Log("bs_candle_original_open_request_failed", BsPointTraceLogHelper.BuildFields(
                    ("security", security?.ToString() ?? string.Empty),
                    ("period", period?.Key ?? string.Empty),
                    ("message", ex.Message)));
                return new Dictionary<DateTime, double>();
            }
            finally
            {
                originalOpenPriceLoadGate.Release();
            }
        }

        /// <summary>
        /// 买卖点按实际成交日期映射到缓存 K 线时间。
        /// </summary>
        private List<CandleTradePointGroup> GroupTradePointsByCandle(
            List<TradePoint> tradePoints,
            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> cacheData)
        {
            // Maps each filled trade to its candle and gathers the trades per candle; null or
            // empty inputs give an empty list. Trades with a zero or negative amount, and trades
            // that match no candle, are left out. Groups come back ordered by axis time.
            var groups = new Dictionary<DateTime, CandleTradePointGroup>();
            if (tradePoints == null || tradePoints.Count == 0 || cacheData == null || cacheData.Count == 0)
            {
                return groups.Values.ToList();
            }

            var cacheTimes = cacheData.Keys.ToList();
            foreach (var tradePoint in tradePoints.Where(point => point.m_lAmount > 0))
            {
                var candleGroupTime = FindCandleGroupTime(tradePoint.time, cacheTimes);
                if (candleGroupTime == null)
                {
                    continue;
                }

                if (!groups.TryGetValue(candleGroupTime.Value.AxisTime, out var group))
                {
                    group = new CandleTradePointGroup
                    {
                        AxisTime = candleGroupTime.Value.AxisTime,
                        CandleTime = candleGroupTime.Value.CandleTime
                    };
                    groups[candleGroupTime.Value.AxisTime] = group;
                }

                group.Points.Add(tradePoint);
            }

            return groups.Values.OrderBy(point => point.AxisTime).ToList();
        }

        /// <summary>
        /// Finds the candle a trade time belongs to. Intraday periods use CandleTradeTimeResolver
        /// with the axis sessions and the auction window. Other periods compare the trade date with
        /// the cache keys: an exact key wins, and daily charts otherwise give null. Remaining
        /// periods take the first later candle, so with keys on the 1st, 8th and 15th a trade on
        /// the 3rd goes to the 8th, and a trade after the last key gets null.
        /// </summary>
        private (DateTime AxisTime, DateTime CandleTime)? FindCandleGroupTime(DateTime tradeTime, List<DateTime> cacheTimes)
        {
            // DateTime.MinValue is treated as an unset time.
            if (cacheTimes == null || cacheTimes.Count == 0 || tradeTime == DateTime.MinValue)
            {
                return null;
            }

            if (IsIntradayCandlePeriod(DataProvider.candleDataCollection.KlinePeriod))
            {
                var minuteCandleTime = CandleTradeTimeResolver.ResolveMinuteCandleTime(
                    tradeTime,
                    cacheTimes,
                    DataProvider?.candleDataCollection?.GetXAxis()?.TradeTimeline?.Select(session =>
                        new TradeSessionDisplayTimeResolver.TradingSession(session.start, session.stop)),
                    GetCloseAuctionSession(DataProvider?.candleDataCollection?.GetXAxis(), security),
                    GetNormalAxisTimes(DataProvider?.candleDataCollection?.GetXAxis()),
                    security?.Market?.IsOneOfHongkong() == true);
                if (minuteCandleTime.HasValue)
                {
                    return (minuteCandleTime.Value, minuteCandleTime.Value);
                }

                return null;
            }

            var currentTime = NormalizeTradeTimeForPeriod(tradeTime);
            // cacheTimes come from a SortedDictionary, so they are ascending as BinarySearch
            // requires; a miss returns the complement of the insertion index.
            var index = cacheTimes.BinarySearch(currentTime);
            if (index >= 0)
            {
                return (cacheTimes[index], cacheTimes[index]);
            }

            var nextIndex = ~index;
            if (DataProvider.candleDataCollection.KlinePeriod.Equals(Periods.day))
            {
                return null;
            }

            if (nextIndex >= cacheTimes.Count)
            {
                return null;
            }

            var groupTime = cacheTimes[nextIndex];
            return (groupTime, groupTime);
        }

        /// <summary>
        /// For intraday periods the candle's axis index is used when it is found. Otherwise, and
        /// for all other periods, X comes from the time. A missing candle collection gives NaN.
        /// </summary>
        private double GetCandleAxisPointX(DateTime axisTime)
        {
            var candleDataCollection = DataProvider?.candleDataCollection;
            if (candleDataCollection == null)
            {
                return double.NaN;
            }

            if (IsIntradayCandlePeriod(candleDataCollection.KlinePeriod))
            {
                var intradayIndex = candleDataCollection.GetXAxis()?.value_to_index(axisTime, false) ?? -1;
                if (intradayIndex >= 0)
                {
                    return candleDataCollection.GetMouseXByIndex(intradayIndex);
                }
            }

            return candleDataCollection.GetMouseXByDatetime(axisTime, true);
        }

        /// <summary>
        /// Minute precision for intraday periods, calendar day otherwise.
        /// </summary>
        private DateTime NormalizeTradeTimeForPeriod(DateTime tradeTime)
        {
            if (IsIntradayCandlePeriod(DataProvider.candleDataCollection.KlinePeriod))
            {
                return ToMinuteTime(tradeTime);
            }

            return tradeTime.Date;
        }

        private static DateTime ToMinuteTime(DateTime tradeTime)
        {
            return new DateTime(tradeTime.Year, tradeTime.Month, tradeTime.Day, tradeTime.Hour, tradeTime.Minute, 0);
        }


        /// <summary>
        /// A null period counts as not intraday.
        /// </summary>
        private static bool IsIntradayCandlePeriod(Period period)
        {
            return period != null &&
                CandlePeriodDisplayModeResolver.ShouldShowIntradayTime(period.IsOverDay, period.IsMinute, period.IsSecond);
        }

        /// <summary>
        /// Chooses the price a candle marker points at and whether it hangs below. T markers anchor
        /// at the low when there is room below; otherwise they anchor at the high and hang below
        /// only if there is also no room above. B and S markers use the adjusted volume-weighted
        /// trade price: B hangs below when there is room or Y is unknown, and S hangs below only
        /// when there is no room above. Any other drawing follows isShowUp.
        /// </summary>
        private double GetCandleTradePointYValue(
            List<TradePoint> points,
            TradePointDrawingInfo drawingInfo,
            double high,
            double low,
            double adjustedOpenPrice,
            double originalOpenPrice,
            bool isRightAdjusted,
            out bool drawDown)
        {
            if (drawingInfo.Drawing_up == "DrawingGroup.T")
            {
                var anchorPrice = low.ValueAsDouble();
                DataProvider.candleDataCollection
                    .GetMouseYbyYValue(anchorPrice, out double anchorPointY);
                if (!double.IsNaN(anchorPointY) && HasCandleBottomSpace(anchorPointY))
                {
                    drawDown = true;
                    return anchorPrice;
                }

                // 最低价底部空间不足时，改用最高价向上回退。
                var fallbackAnchorPrice = high.ValueAsDouble();
                DataProvider.candleDataCollection
                    .GetMouseYbyYValue(fallbackAnchorPrice, out double fallbackPointY);
                drawDown = !double.IsNaN(fallbackPointY) && !HasCandleTopSpace(fallbackPointY);
                return fallbackAnchorPrice;
            }

            // A fallback price is the candle's own low or high, already on the chart's scale, so
            // only a real trade price goes through the adjuster.
            var rawPrice = GetTradePointYValue(points, drawingInfo, high, low, out var isFallbackPrice);
            var price = isFallbackPrice
                ? rawPrice
                : CandleTradePriceAdjuster.Adjust(rawPrice, adjustedOpenPrice, originalOpenPrice, isRightAdjusted);
            DataProvider.candleDataCollection
                .GetMouseYbyYValue(price, out double pointY);

            if (drawingInfo.Drawing_up == "DrawingGroup.B")
            {
                drawDown = double.IsNaN(pointY) || HasCandleBottomSpace(pointY);
                return price;
            }

            if (drawingInfo.Drawing_up == "DrawingGroup.S")
            {
                drawDown = !double.IsNaN(pointY) && !HasCandleTopSpace(pointY);
                return price;
            }

            drawDown = drawingInfo.isShowUp;
            return price;
        }

        /// <summary>
        /// Room below means the 16-unit marker and the 40-unit popup offset still fit above the
        /// plot bottom. With a bottom of 400, a Y of 340 passes (396) and a Y of 350 fails (406).
        /// </summary>
        private bool HasCandleBottomSpace(double pointY)
        {
            var plotArea = Containers.GetPlotAreaData().GetPlotArea();
            const double markerHeight = 16;
            const int popupOffset = 40;
            return pointY + popupOffset + markerHeight <= plotArea.Bottom;
        }

        /// <summary>
        /// Room above means Y minus 56 must be at least the larger of 24 and the plot top. With a
        /// top of 10 the limit is 24, so a Y of 80 passes and 79 fails.
        /// </summary>
        private bool HasCandleTopSpace(double pointY)
        {
            var plotArea = Containers.GetPlotAreaData().GetPlotArea();
            const double popupOffset = 40;
            const double reservedHeaderSpace = 24;
            return pointY - popupOffset - 16 >= Math.Max(reservedHeaderSpace, plotArea.Top);
        }

        /// <summary>
        /// Volume-weighted price of the fills that match the marker: operate 1 for B, operate 2
        /// otherwise, positive amounts only. For example, 100 at 10 and 300 at 12 give 11.5. With
        /// no such fill, B falls back to the low and the others to the high, flagged through
        /// isFallbackPrice.
        /// </summary>
        private static double GetTradePointYValue(List<TradePoint> points,
            TradePointDrawingInfo drawingInfo, double high, double low, out bool isFallbackPrice)
        {
            if (drawingInfo.Drawing_up == "DrawingGroup.T")
            {
                isFallbackPrice = true;
                return drawingInfo.isShowUp ? low.ValueAsDouble() : high.ValueAsDouble();
            }

            int operateType = drawingInfo.Drawing_up == "DrawingGroup.B" ? 1 : 2;
            var filtered = points.Where(t => t.m_lOperate == operateType && t.m_lAmount > 0).ToList();
            var totalAmount = filtered.Sum(t => t.m_lAmount);
            if (totalAmount > 0)
            {
                isFallbackPrice = false;
                return filtered.Sum(t => t.m_dPrice * t.m_lAmount) / totalAmount;
            }

            isFallbackPrice = true;
            return drawingInfo.Drawing_up == "DrawingGroup.B" ? low.ValueAsDouble() : high.ValueAsDouble();
        }


        /// <summary>
        /// Brush key per marker kind: gold for T, red for B, green for S; any other drawing gives
        /// null.
        /// </summary>
        public string Get_brush(string Drawing_up)
        {
            switch (Drawing_up)
            {
                case "DrawingGroup.T":
                    return Weldalio.UI.BrushKeys.Gold5;
                case "DrawingGroup.B":
                    return Weldalio.UI.BrushKeys.Red5;
                case "DrawingGroup.S":
                    return Weldalio.UI.BrushKeys.Green5;
            }

            return null;
        }
        /// <summary>
        /// A missing or bad field reads as NaN, so callers can test it with double.IsNaN.
        /// </summary>
        public double get_value(Dictionary<Field, FieldValue> dic, QuoteField field)
        {
            if (!dic.TryGetValue(field, out FieldValue fieldValue))
                return double.NaN;
            return fieldValue.IsBad ? double.NaN : fieldValue.ValueAsDouble();
        }

        public void RemoveComponent()
        {

        }
        /// <summary>
        /// No extra quote fields are requested; the markers read what the chart already caches.
        /// </summary>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void RegistComponent() { }
    }
}
