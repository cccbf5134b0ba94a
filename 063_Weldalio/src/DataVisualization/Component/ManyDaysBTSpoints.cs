/*
 * Draws trade-point markers for one security on a multi-day intraday trend chart, as a Canvas that
 * sits on the container's mask canvas. Host events arrive through OnNotifyCustomizedEvent and
 * replot events arrive through an aggregator subscription; both lead to RefreshPoints.
 * RefreshPoints hides the canvas at once and queues the real work on the UI dispatcher. That work
 * keeps only points whose calendar day is on the chart axis, maps each point to plot coordinates
 * and drops those outside the plot area. It then adds a dot, a line and a rented icon for each
 * remaining point. TradeMarkerLayoutCalculator works out whether an icon goes below or above its
 * point and keeps it inside given bounds.
 */
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.UI;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// Acts only when chartFamily is Window; in most handlers it redraws when the trend data
    /// reports multi-day status and otherwise clears the markers.
    /// </summary>
    public class ManyDaysBTSpoints : Canvas, IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        /// <summary>
        /// Serializes returning icons, clearing Children and rebuilding markers, so a clear and a
        /// rebuild never interleave on this canvas.
        /// </summary>
        private readonly object _sync = new();

        /// <summary>
        /// Offsets passed to the popup on mouse enter; every redraw that shows markers resets them
        /// to 20.
        /// </summary>
        private int Horizont { get; set; } = 20;
        private int Vertical { get; set; } = 20;
        public ComponentType componentType { get; } = ComponentType.KLineBuySellPoint;
        public List<EventType> NeededEvents { get; set; } = new List<EventType>
        {
            EventType.SecurityChanged,
            EventType.KLineCrossHairLineShow,
            EventType.VisibilityChanged,
            EventType.KLineBuySellPoints,
            EventType.ContainerMaskVisibilityChanged,
            EventType.NormalPointUp,
            EventType.ChartDeleted,
            EventType.Repaint,
            EventType.ContainerBorderDraged
        };
        /// <summary>
        /// Starts as the BadSecurity placeholder until a SecurityChanged event supplies the real
        /// security, which is then used for point lookup, popups and logging.
        /// </summary>
        private Security security = Security.BadSecurity;

        /// <summary>
        /// Points from the latest redraw; SendShow reads its count to decide whether to report
        /// anything.
        /// </summary>
        private List<TradePoint> mulDayTradePoints = new List<TradePoint>();

        public ManyDaysBTSpoints()
        {
            // Replot events carry a period key; a non-empty key goes into RefreshPoints, which
            // then clears the markers and leaves the canvas hidden.
            AggregatorInstance.EventAggregator.Subscribe<BtsPonitReplotEvent>(BTSpointsConfigChanged);
        }

        private void BTSpointsConfigChanged(BtsPonitReplotEvent argEvent)
        {
            this.RefreshPoints(trader_instance.instance.is_loging, argEvent.BTSPeriod.Key);
        }

        //窗口, 容器, 组件
        public ChartFamily chartFamily { get; set; }
        public bool IsNeedReverseNotify { get; set; } = false;

        public IOuterDataProvider DataProvider { get; set; }
        public IGetContainer Containers { get; set; }
        public event ChartNotifyHostEventHandler NotifyHostEvent;
        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.SecurityChanged)
            {
                // A plain `as` cast, so the event args must be SecurityChangedArgs.
                security = (e as SecurityChangedArgs).NewSecurity; //更新下标识
            }
            else if (type == EventType.Repaint)
            {
                if (chartFamily == ChartFamily.Window)
                {
                    // Outside multi-day status there is nothing to draw, so the points and
                    // children are cleared on the dispatcher thread rather than redrawn.
                    if (DataProvider.trendDataCollection.IsMultiStatus())
                    {
                        RefreshPoints(trader_instance.instance.is_loging);
                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            mulDayTradePoints.Clear();
                            this.Children.Clear();
                        }));
                    }
                }
            }
            else if (type == EventType.ContainerMaskVisibilityChanged)
            {
                // Re-adds this canvas to the mask canvas only if it is missing, so it is never
                // added twice.
                if (chartFamily == ChartFamily.Window && !Containers.GetElementMask().AsCanvas().Children.Contains(this))
                    Containers.GetElementMask().AsCanvas().Children.Add(this);//如果已经移除 则恢复加入上去
            }
            else if (type == EventType.KLineCrossHairLineShow)
            {
                if (chartFamily == ChartFamily.Window)
                {
                    if (DataProvider.trendDataCollection.IsMultiStatus())
                    {
                        RefreshPoints(trader_instance.instance.is_loging);
                        // Queued after the BeginInvoke inside RefreshPoints at the same priority,
                        // so it runs after the rebuild and sees the new point count.
                        this.Dispatcher.BeginInvoke(new System.Action(SendShow));
                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            mulDayTradePoints.Clear();
                            this.Children.Clear();
                        }));
                    }
                }
            }
            else if (type == EventType.VisibilityChanged)
            {
                if (e is KeyEventArgs key)
                {
                    // Only Up and Down keys on a Window chart trigger a redraw; other keys and
                    // other args types are ignored.
                    if ((key.Key == Key.Down || key.Key == Key.Up) && chartFamily == ChartFamily.Window)
                    {
                        if (DataProvider.trendDataCollection.IsMultiStatus())
                        {
                            RefreshPoints(trader_instance.instance.is_loging);
                        }
                        else
                            this.Dispatcher.BeginInvoke(new System.Action(() =>
                            {
                                mulDayTradePoints.Clear();
                                this.Children.Clear();
                            }));
                        return;
                    }
                }
            }
            else if (type == EventType.KLineBuySellPoints)
            {
                if (chartFamily == ChartFamily.Window)
                {
                    if (DataProvider.trendDataCollection.IsMultiStatus())
                    {
                        RefreshPoints(trader_instance.instance.is_loging);
                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            mulDayTradePoints.Clear();
                            this.Children.Clear();
                        }));
                    }
                }
            }
            else if (type == EventType.NormalPointUp)
            {
                // A normal-point release always clears the markers, whether or not the trend is in
                // multi-day status.
                if (chartFamily == ChartFamily.Window)
                {
                    this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        mulDayTradePoints.Clear();
                        this.Children.Clear();
                    }));
                }
            }
            else if (type == EventType.ChartDeleted)
            {
                if (chartFamily == ChartFamily.Window)
                {
                    // Runs without the multi-day check because RefreshPoints checks it again
                    // itself and clears the canvas when it does not hold.
                    RefreshPoints(trader_instance.instance.is_loging);
                }
            }
            else if (type == EventType.ContainerBorderDraged)
            {
                if (chartFamily == ChartFamily.Window)
                {
                    if (DataProvider.trendDataCollection.IsMultiStatus())
                    {
                        RefreshPoints(trader_instance.instance.is_loging);
                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            mulDayTradePoints.Clear();
                            this.Children.Clear();
                        }));
                    }
                }
            }
        }
        /// <summary>
        /// Reports one show event per crosshair show, but only when the last redraw loaded at least
        /// one point.
        /// </summary>
        private void SendShow()
        {
            // Sends the show report only when points are loaded.
            if (mulDayTradePoints.Count > 0)
            {
                WeldalioBratenor.Current.SendShow(25261, new string[] { "个股", "图表", "分时", "多日分时", "分时买卖点" });
            }
        }

        private void BTSIConCandleMouseEnter(object sender, MouseEventArgs e)
        {
            ChartCandleSeriesIcon chartCandleSeriesIcon = sender as ChartCandleSeriesIcon;
            // The handler detaches itself before showing the popup, so further mouse entries on
            // the same icon do not reopen it unless the handler is attached again.
            chartCandleSeriesIcon.MouseEnter -= BTSIConCandleMouseEnter;
            BTSpoints.ShowBTSPopup(chartFamily, chartCandleSeriesIcon, security, Horizont, Vertical);
        }

        /// <summary>
        /// Repaint 最先执行，为了避免Autohide时执行Repaint 的时候，BTSPoints还未注销事件，导致IToolTip弹窗卡死在Graphics窗口最上层。
        /// </summary>
        private void HideBeforeRefresh()
        {
            this.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// isshow is the trader login flag; key, when non-empty, comes from a replot event and
        /// makes the redraw clear the markers without adding new ones.
        /// </summary>
        public void RefreshPoints(bool isshow, string key = null)
        {
            // Collapses the canvas synchronously, before the queued work runs, so stale markers
            // are hidden in the meantime.
            HideBeforeRefresh();
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                // Checked again inside the callback because the trend status can change between
                // queuing and running.
                if (chartFamily == ChartFamily.Window && DataProvider.trendDataCollection.IsMultiStatus() == false)
                {
                    lock (_sync)
                    {
                        BTSpoints.RecycleIcons(this, BTSIConCandleMouseEnter);
                        mulDayTradePoints.Clear();
                        this.Children.Clear();
                        this.Visibility = Visibility.Collapsed;
                    }
                    return;
                }

                List<TradePoint> pointList = null;
                if (isshow && chartFamily == ChartFamily.Window && TradeConfing.TrendBTSPoint.IsEnabled)
                {
                    // The point list is built only when no key is given; with a key, pointList
                    // stays null.
                    if (string.IsNullOrEmpty(key))
                    {
                        List<TradePoint> realtimeMultiDayPoints = TradePointManager.instance.GetTrendPointsByCode(security);
                        // Collects the distinct calendar days on the chart axis as invariant
                        // yyyyMMdd strings, for example two cached times on the same day give one
                        // entry.
                        var validAxisTimes = this.DataProvider.trendDataCollection.GetAllTrendCacheData()
                            .Select(time => time.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture))
                            .Distinct()
                            .ToList();
                        // With no axis days yet, the callback logs and returns before the lock, so
                        // old children stay in place but the canvas remains collapsed from
                        // HideBeforeRefresh.
                        if (validAxisTimes.Count == 0)
                        {
                            BTSpoints.LogMuldayAxisNotReady(security, TradePointManager.instance._multipleDateList);
                            return;
                        }

                        var validDateSet = new HashSet<string>(validAxisTimes, StringComparer.Ordinal);
                        // Filters points to axis days before merging and filters again afterward,
                        // so merged output can never hold a point for a day that is not on the
                        // axis.
                        pointList = BTSpoints.MergeDisplayPoints(
                            realtimeMultiDayPoints
                                .Where(point => validDateSet.Contains(point.time.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture)))
                                .ToList()
                        ).Where(point => validDateSet.Contains(point.time.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture)))
                        .ToList();
                    }
                }


                lock (_sync)
                {
                    // Returns the previously rented icons and detaches their mouse handler before
                    // Children is cleared.
                    BTSpoints.RecycleIcons(this, BTSIConCandleMouseEnter);
                    this.Children.Clear();

                    if (isshow && chartFamily == ChartFamily.Window && TradeConfing.TrendBTSPoint.IsEnabled)
                {
                    Horizont = 20;
                    Vertical = 20;
                    // With a key, Children is already empty and mulDayTradePoints keeps its old
                    // contents, so the canvas stays collapsed.
                    if (!string.IsNullOrEmpty(key))
                    {
                        return;
                    }

                    // A null list, which the key path never reaches here, becomes an empty list so
                    // the loop and the count are safe.
                    mulDayTradePoints = pointList ?? new List<TradePoint>();
                    var sourcePoints = mulDayTradePoints.Count;
                    var skippedInvalid = 0;
                    var skippedOutsideX = 0;
                    var skippedOutsideY = 0;
                    var rendered = 0;
                    var plotArea = this.Containers.GetPlotAreaData().GetPlotArea();

                    foreach (var point in mulDayTradePoints)
                    {
                        // Truncates to the minute to match the trend axis, for example
                        // 10:31:45.500 becomes 10:31:00.
                        DateTime quantizedTime = new DateTime(point.time.Year, point.time.Month, point.time.Day, point.time.Hour, point.time.Minute, 0);
                        double dOrgX = DataProvider.trendDataCollection.GetMouseXByDatetime(quantizedTime);
                        // Points whose minute maps to an X outside the plot area are counted as
                        // skipped and not drawn.
                        if (!BTSpoints.IsPointRenteTiaPlotArea(dOrgX, plotArea))
                        {
                            skippedOutsideX++;
                            continue;
                        }

                        // Anchors the marker at the point's own price, with the trend price at
                        // that minute passed as a delegate, so it is only computed if the resolver
                        // asks for it.
                        var anchorYValue = TrendMarkerAnchorPriceResolver.Resolve(
                            point.m_dPrice,
                            () => DataProvider.trendDataCollection.GetPriceByIndex(quantizedTime)
                        );

                        // Skipped when the price cannot be mapped to a Y position or the Y lies
                        // outside the plot area.
                        if (!DataProvider.trendDataCollection.GetMouseYbyYValue(anchorYValue, out var dOrgY) || !BTSpoints.IsPointYInPlotArea(dOrgY, plotArea))
                        {
                            skippedOutsideY++;
                            continue;
                        }

                        var spectialIcon = BTSpoints.RentIcon(
                            point.TradeDrawingInfo.Drawing_up,
                            point.TradeDrawingInfo.Drawing_down,
                            point,
                            BTSIConCandleMouseEnter);
                        // For CLOSE operations the point's isShowUp flag picks the direction;
                        // otherwise only the "DrawingGroup.B" group draws downward.
                        var drawDown = point.TradeDrawingInfo.tradeOperateType == TradeOperateType.CLOSE
                            ? point.TradeDrawingInfo.isShowUp
                            : point.TradeDrawingInfo.Drawing_up == "DrawingGroup.B";
                        var brushKey = Get_brush(point.TradeDrawingInfo.Drawing_up);
                        var pointMaker = BTSpoints.CreateTradeMarkerPoint(brushKey);
                        var tradeLine = BTSpoints.CreateTradeMarkerLine(brushKey);

                        BTSpoints.ApplyTradeMarkerLayout(pointMaker, tradeLine, spectialIcon, dOrgX, dOrgY, drawDown, plotArea);

                        // Added in the order dot, line, icon, so at equal ZIndex the icon is drawn
                        // on top of the line and the dot.
                        this.Children.Add(pointMaker);
                        this.Children.Add(tradeLine);
                        this.Children.Add(spectialIcon);
                        rendered++;
                    }

                    BTSpoints.LogTrendRenderSummary("bs_mulday_render_summary", security, sourcePoints, skippedInvalid, skippedOutsideX, skippedOutsideY, rendered);
                    // The canvas becomes visible only if at least one point was rendered.
                    this.Visibility = this.Children.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                }
                }
            }));
        }

        /// <summary>
        /// Maps the three drawing groups to brush keys: T to gold, B to red and S to green; any
        /// other value, including null, returns null.
        /// </summary>
        public string Get_brush(string Drawing_up)
        {
            switch (Drawing_up)
            {
                case "DrawingGroup.T":
                    return BrushKeys.Gold5;
                case "DrawingGroup.B":
                    return BrushKeys.Red5;
                case "DrawingGroup.S":
                    return BrushKeys.Green5;
            }

            return null;

        }
        /// <summary>
        /// Returns NaN when the field is missing or its value is marked bad, so callers can test
        /// with double.IsNaN instead of catching exceptions.
        /// </summary>
        public double get_value(Dictionary<Field, FieldValue> dic, QuoteField field)
        {
            if (!dic.TryGetValue(field, out var fieldValue))
            {
                return double.NaN;
            }

            if (!fieldValue.IsBad)
            {
                return fieldValue.ValueAsDouble();
            }
            return double.NaN;
        }




        public void RemoveComponent()
        {
            //DO Nothing
        }


        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void RegistComponent()
        {
            //DO Nothing
        }
    }

    internal static class RealtimeTrendFallbackPolicy
    {
        /// <summary>
        /// True only when there is no realtime source and it has zero points; a source with zero
        /// points, or points without a source, both give false.
        /// </summary>
        public static bool ShouldUseFallback(bool hasRealtimeSource, int realtimePointCount) =>
            !hasRealtimeSource && realtimePointCount == 0;
    }

    /// <summary>
    /// Immutable result of the layout calculation: the direction, plus the vertical positions of
    /// the dot, both ends of the line and the icon.
    /// </summary>
    internal readonly struct TradeMarkerLayout
    {
        public TradeMarkerLayout(bool drawDown, double pointTop, double lineStartY, double lineEndY, double iconTop)
        {
            DrawDown = drawDown;
            PointTop = pointTop;
            LineStartY = lineStartY;
            LineEndY = lineEndY;
            IconTop = iconTop;
        }

        public bool DrawDown { get; }
        public double PointTop { get; }
        public double LineStartY { get; }
        public double LineEndY { get; }
        public double IconTop { get; }
    }

    internal static class TradeMarkerLayoutCalculator
    {
        internal const double PointRadiusOffset = 2;
        internal const double IconLowerOffset = 40;
        internal const double IconUpperOffset = 56;
        internal const double IconEstimatedHeight = 16;
        internal const double TopSafeMargin = 24;
        internal const double LineNearOffset = 4;
        internal const double LineFarOffset = 44;

        public static TradeMarkerLayout Calculate(double pointY, double plotTop, double plotBottom, bool preferDown)
        {
            // The top bound is never less than 24, even when the plot starts higher on the canvas.
            var safeTop = Math.Max(TopSafeMargin, plotTop);
            var iconTopMax = plotBottom - IconEstimatedHeight;
            var canDown = pointY + IconLowerOffset + IconEstimatedHeight <= plotBottom;
            var canUp = pointY - IconUpperOffset >= safeTop;
            // When neither direction fits, preferDown true still draws down while preferDown false
            // draws up; every end is clamped below.
            var drawDown = preferDown ? canDown || !canUp : !canUp && canDown;

            if (drawDown)
            {
                return new TradeMarkerLayout(
                    true,
                    pointY - PointRadiusOffset,
                    Math.Min(plotBottom, pointY + LineNearOffset),
                    Math.Min(plotBottom, pointY + IconLowerOffset),
                    Clamp(pointY + IconLowerOffset, safeTop, iconTopMax)
                );
            }

            return new TradeMarkerLayout(
                false,
                pointY - PointRadiusOffset,
                Math.Max(safeTop, pointY - LineNearOffset),
                Math.Max(safeTop, pointY - LineFarOffset),
                Clamp(pointY - IconUpperOffset, safeTop, iconTopMax)
            );
        }

        /// <summary>
        /// When the range is inverted the minimum wins; for example plotBottom 30 gives iconTopMax
        /// 14, which is below safeTop 24, so the icon top becomes 24.
        /// </summary>
        private static double Clamp(double value, double minimum, double maximum)
        {
            if (maximum < minimum)
            {
                return minimum;
            }

            return Math.Max(minimum, Math.Min(maximum, value));
        }
    }
}
