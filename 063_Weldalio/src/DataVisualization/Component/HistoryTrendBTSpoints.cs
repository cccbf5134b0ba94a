/*
 * Canvas overlay that draws trade markers on the historical intraday trend shown with a K-line
 * chart. Chart events arriving through OnNotifyCustomizedEvent and two aggregator events
 * subscribed in the constructor lead to RefreshPoints. RefreshPoints hides the canvas and then, on
 * the dispatcher, recycles the old icons and fetches the trade points. It keeps the points of the
 * selected day, up to DisplayTime when that is set, maps each to plot coordinates and adds a dot,
 * a connector line and a hover icon. Hovering an icon opens the shared popup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.TradeProtocol;
using Weldalio.UI;
using Weldalio.Util;
using Weldalio.Indicator;
using TradePoint = Weldalio.Sdk.TradePoint;

namespace Weldalio.DataVisualization.Component
{
    public class HistoryTrendBTSpoints : Canvas, IChartFunction
    {
        /// <summary>
        /// Points drawn by the last refresh; SendShow reads it to decide whether to report.
        /// </summary>
        private List<TradePoint> points = new List<TradePoint>();


        public ComponentType componentType => ComponentType.HistoryTrendBTSpoints;
        public List<EventType> NeededEvents { get; set; } = new List<EventType>
        {
            EventType.ReversedConfirm,
            EventType.ChangeSecurity,
            EventType.UpdateLineType,
            EventType.HistoryTrendPrepairOK,
            EventType.RefreshSecurity,
            EventType.RefreshTrendPoint,
            EventType.ReInitTrendPoint,
            EventType.Clean
        };
        public HistoryTrendBTSpoints()
        {
            Weldalio.Sdk.AggregatorInstance.EventAggregator.Subscribe<BtsPonitReplotEvent>(BTSpointsConfigChanged);
            Weldalio.Sdk.AggregatorInstance.EventAggregator.Subscribe<HistoryTrendBtsPonitReplotEvent>(HistoryBTSpointsConfigChanged);
        }

        /// <summary>
        /// Refreshes visible BTS markers from the persisted setting event.
        /// </summary>
        /// <param name="argEvent">BTS period setting change event.</param>
        private void BTSpointsConfigChanged(BtsPonitReplotEvent argEvent)
        {
            RefreshPoints(trader_instance.instance.is_loging, argEvent.BTSPeriod.Key);
        }

        /// <summary>
        /// Refreshes trend historical markers for a changed display timestamp.
        /// </summary>
        /// <param name="argEvent">Historical trend replot event.</param>
        private void HistoryBTSpointsConfigChanged(HistoryTrendBtsPonitReplotEvent argEvent)
        {
            // An unchanged display time is ignored, so repeated events for the same moment do not
            // redraw.
            if (DisplayTime == argEvent.DisplayTime)
            {
                return;
            }
            DisplayTime = argEvent.DisplayTime;
            // Keep the string date aligned with the matched DateTime.
            Date = DisplayTime.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            RefreshPoints(trader_instance.instance.is_loging);
        }
        public ChartFamily chartFamily { get; set; }
        public string Date { get; set; }
        private DateTime DisplayTime { get; set; }
        public event ChartNotifyHostEventHandler NotifyHostEvent;
        public bool IsNeedReverseNotify { get; set; }
        Security security = Security.BadSecurity;
        public ITrendOuterDataProvider trendDataCollection { get; set; }
        public ICandleOuterDataProvider candleDataCollection { get; set; }
        public ITickOuterDataProvider tickDataCollection { get; set; }
        public IGetContainer Containers { get; set; }
        public IOuterDataProvider DataProvider { get; set; }
        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.ReversedConfirm)//切换复权
            {
                RefreshPoints(trader_instance.instance.is_loging);
                // Queued after the redraw that RefreshPoints has just queued, so SendShow sees the
                // rebuilt points list.
                Dispatcher.BeginInvoke(new Action(SendShow));
            }
            else if (type == EventType.ChangeSecurity)
            {
                // Only stores the new security; markers change on a later refresh event.
                security = (e as SecurityChangedArgs).NewSecurity;
            }
            else if (type == EventType.UpdateLineType)
            {
                // Attaches this canvas to the chart's element mask; the Contains check keeps it
                // from being added twice.
                if (!Containers.GetElementMask().AsCanvas().Children.Contains(this))
                {
                    Containers.GetElementMask().AsCanvas().Children.Add(this);
                }
            }
            else if (type == EventType.RefreshSecurity ||
                     type == EventType.RefreshTrendPoint ||
                     type == EventType.ReInitTrendPoint)
            {
                RefreshPoints(trader_instance.instance.is_loging);
            }
            else if (type == EventType.HistoryTrendPrepairOK)
            {
                RefreshPoints(trader_instance.instance.is_loging);
            }
            else if (type == EventType.Clean)
            {
                // Sends a trend notify request for the current security and Date instead of
                // clearing markers here.
                Singleton<TradeProtocolFactory>.GetInstance().ShowTrendDate.CreateNotifyTrendProtocol(security, Date, "get_history_bst");
            }
        }

        private void SendShow()
        {
            // Nothing is reported when the refresh drew no points.
            if (points.Count == 0)
            {
                return;
            }

            WeldalioBratenor.Current.SendShow(25262, new string[] { "个股", "图表", "k线", "历史分时", "K线买卖点" });
        }

        public void RemoveComponent()
        {
        }
        void BTSIConCandleMouseEnter(object sender, MouseEventArgs e)
        {
            var icon = sender as ChartCandleSeriesIcon;
            // Detaching first means later hovers over the same icon do not open the popup again
            // through this handler; 20 DIPs are the fallback offsets from the mouse.
            icon.MouseEnter -= BTSIConCandleMouseEnter;
            BTSpoints.ShowBTSPopup(
                chartFamily,
                icon,
                security,
                20d,
                20d,
                false);
        }

        private void HideBeforeRefresh()
        {
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 刷新走势图历史买卖点。
        /// </summary>
        /// <param name="isshow"><c>true</c> 表示按当前展示配置刷新标记，<c>false</c> 表示清空已展示标记。</param>
        /// <param name="key">可选的配置键。</param>
        public void RefreshPoints(bool isshow, string key = null)
        {
            // Hiding happens now while the rebuild is deferred, so stale markers are not shown in
            // between; the canvas stays collapsed unless the rebuild adds children.
            HideBeforeRefresh();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                BTSpoints.RecycleIcons(this, BTSIConCandleMouseEnter);
                this.Children.Clear();
                points.Clear();
                // Drawing needs the show flag, a K-line chart and the enabled setting; otherwise
                // the canvas stays empty and collapsed.
                if (isshow && chartFamily == ChartFamily.k_line && TradeConfing.CandleBTSPoint.IsEnabled)
                {
                    string targetDate = GetTargetDate();
                    // Live points are fetched only for the security's latest trading day; an empty
                    // or unparsable date counts as not latest.
                    bool isTargetToday = IsTargetLastTradeDate(targetDate);
                    bool hasTodayData = isTargetToday &&
                                        TradePointManager.instance.GetTodayDatas(security).Count > 0;
                    var realtimeTrendPoints = isTargetToday
                        ? TradePointManager.instance.GetTodayPoints(security)
                        : new List<TradePoint>();
                    // When the policy says so, per-code trend points replace the live list.
                    if (RealtimeTrendFallbackPolicy.ShouldUseFallback(hasTodayData, realtimeTrendPoints.Count))
                    {
                        realtimeTrendPoints = TradePointManager.instance.GetTrendPointsByCode(security);
                    }

                    if (DateTime.MinValue != DisplayTime)
                    {
                        // Only points of the display day up to the display time.
                        points = realtimeTrendPoints
                            .Where(p => p.time.Date == DisplayTime.Date && p.time <= DisplayTime)
                            .ToList();
                    }
                    else
                    {
                        // Uses current-culture formatting, as HistoryTrendManagement does when it
                        // sets Date.
                        points = realtimeTrendPoints.Where(p => p.time.ToString("yyyyMMdd").Equals(Date))
                        .ToList();
                    }
                    points = BTSpoints.MergeDisplayPoints(points);
                    Rect plotArea = Containers.GetPlotAreaData().GetPlotArea();
                    foreach (var p in points)
                    {
                        // The same day and time filter is applied again to the merged list before
                        // each point is drawn.
                        if (DateTime.MinValue != DisplayTime)
                        {
                            if (p.time.Date != DisplayTime.Date)
                            {
                                continue;
                            }
                            if (p.time > DisplayTime)
                            {
                                continue;
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(Date) && p.time.ToString("yyyyMMdd") != Date)
                        {
                            continue;
                        }
                        // Seconds are dropped to match the minute axis; e.g. 10:31:45 becomes
                        // 10:31:00, which is also used for the price lookup.
                        DateTime pointTime = new DateTime(p.time.Year, p.time.Month, p.time.Day, p.time.Hour, p.time.Minute, 0);
                        double x = DataProvider.trendDataCollection.GetMouseXByDatetime(pointTime);
                        // Points off the plot area in x, with an unmappable y or with y off the
                        // plot area are skipped before any icon is rented.
                        if (!BTSpoints.IsPointRenteTiaPlotArea(x, plotArea))
                        {
                            continue;
                        }
                        // The trend price at that minute is passed as a delegate, so it is read
                        // only if the resolver calls it.
                        double anchorPrice = TrendMarkerAnchorPriceResolver.Resolve(
                            p.m_dPrice,
                            () => DataProvider.trendDataCollection.GetPriceByIndex(pointTime));
                        if (!DataProvider.trendDataCollection.GetMouseYbyYValue(anchorPrice, out double y))
                        {
                            continue;
                        }
                        if (!BTSpoints.IsPointYInPlotArea(y, plotArea))
                        {
                            continue;
                        }

                        var icon = BTSpoints.RentIcon(
                            p.TradeDrawingInfo.Drawing_up,
                            p.TradeDrawingInfo.Drawing_down,
                            p,
                            BTSIConCandleMouseEnter);

                        // Normal trend points use the fixed DrawingGroup convention.
                        var isShowUp = p.TradeDrawingInfo.tradeOperateType == TradeOperateType.Other
                            ? p.TradeDrawingInfo.isShowUp
                            : p.TradeDrawingInfo.Drawing_up == "DrawingGroup.B";

                        // Marker point and connecting line
                        string pt = Get_brush(p.TradeDrawingInfo.Drawing_up);
                        // The brush key depends only on Drawing_up, and dot, line and icon are
                        // laid out together around (x, y) in the chosen direction.
                        var point = BTSpoints.CreateTradeMarkerPoint(pt);
                        var line = BTSpoints.CreateTradeMarkerLine(pt);
                        BTSpoints.ApplyTradeMarkerLayout(point, line, icon, x, y, isShowUp, plotArea);

                        // Each drawn point adds three children in this order.
                        this.Children.Add(point);
                        this.Children.Add(line);
                        this.Children.Add(icon);
                    }

                    Visibility = Children.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                }
            }));
        }
        public string Get_brush(string Drawing_up)
        {
            // Any other key, including null, gives null, which is then passed to the marker
            // factories.
            switch (Drawing_up)
            {
                case "DrawingGroup.T":
                    return BrushKeys.Gold5;
                case "DrawingGroup.B":
                    return BrushKeys.Red5;
                case "DrawingGroup.S":
                    return BrushKeys.Green5;
                default:
                    return null;
            }
        }

        /// <summary>
        /// 获取当前走势图历史买卖点对应的日期。
        /// </summary>
        private string GetTargetDate()
        {
            // DisplayTime takes precedence and is formatted with the invariant culture; with
            // neither value set the result is empty.
            if (DateTime.MinValue != DisplayTime)
            {
                return DisplayTime.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            }

            return Date ?? string.Empty;
        }

        /// <summary>
        /// 判断目标日期是否为品种最近的交易日。
        /// </summary>
        /// <param name="targetDate">走势图当前日期。</param>
        /// <returns>目标日期为品种最近的交易日时返回 <see langword="true"/>。</returns>
        private bool IsTargetLastTradeDate(string targetDate)
        {
            if (!DateTime.TryParseExact(targetDate, "yyyyMMdd", CultureInfo.InvariantCulture,
                DateTimeStyles.None, out var date))
            {
                return false;
            }
            return time_zone_market_info_service.instance.IsLastTradeDate(security, date);
        }
        public double get_value(Dictionary<Field, FieldValue> dic, QuoteField field)
        {
            FieldValue r;
            // NaN marks a missing or bad field.
            if (dic.TryGetValue((Field)field, out r) && !r.IsBad)
            {
                return r.ValueAsDouble();
            }
            return double.NaN;
        }

        /// <summary>
        /// This component requests no quote fields.
        /// </summary>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes) => null;
        public void RegistComponent()
        {
        }
    }
}
