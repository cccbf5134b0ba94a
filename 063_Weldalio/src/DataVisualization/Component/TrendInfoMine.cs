/*
 * Draws small diamond markers along the top of a trend chart, one for each minute that has an
 * info-mine item for the current security, and opens a web window with the item's URL when a
 * marker is clicked. Chart events reach OnNotifyCustomizedEvent, which calls StartDataFeed.
 * StartDataFeed removes the old markers, awaits RequestTrendInfoMaineData, then adds one rectangle
 * per item whose time maps to a chart index. The first click after each load fetches detail data
 * once and merges its URLs into the same item objects through FillTrendDetailData. HasChecked and
 * feedVersion decide whether an awaited load may still draw, and TrendListInfos and RectangleList
 * are always cleared together.
 */
using Weldalio.Context.Interface;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Common;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Weldalio.DataVisualization.Component
{
    public class TrendInfoMine : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        /// <summary>
        /// Whether markers are shown at all. The constructor sets it from the user setting and the
        /// console command changes it; while false, StartDataFeed returns at once.
        /// </summary>
        private bool HasChecked = true;



        public List<EventType> NeededEvents { get; set; } = new List<EventType>() { EventType.DataFeedRefreshEnd, EventType.SecurityChanged, EventType.PeriodChanged ,EventType.VisibleBarCountChanged, EventType.RealTimeQuoteChanged, EventType.AssistantValueChanged};

        public ComponentType componentType { get; } = ComponentType.TrendInfoMine;

        public IOuterDataProvider DataProvider { get; set; }

        public IGetContainer Containers { get; set; }

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public bool IsNeedReverseNotify { get; set; } = false;

        /// <summary>
        /// Stays BadSecurity until a SecurityChanged event arrives; both requests use whatever
        /// value is held when they start.
        /// </summary>
        private Security security { get; set; } = Security.BadSecurity;

        /// <summary>
        /// Items from the last completed load. Each marker's Tag refers to one of these same
        /// objects, so a URL replaced by FillTrendDetailData is the one the click handler opens.
        /// </summary>
        private List<infoMineItem> TrendListInfos = new List<infoMineItem>();

        /// <summary>
        /// Markers currently on the mask canvas, each with the click handler attached; removal must
        /// both detach the handler and take the marker off the canvas.
        /// </summary>
        private List<Rectangle> RectangleList = new List<Rectangle>();

        /// <summary>
        /// Set to true by every StartDataFeed and to false only after a successful detail request,
        /// so details are fetched at most once per load and a failed fetch is retried on the next
        /// click.
        /// </summary>
        private bool IsNeedReqDetialData = true;

        /// <summary>
        /// Incremented by StartDataFeed and RemoveComponent; a load compares the value it captured
        /// before awaiting to decide whether its result is still current.
        /// </summary>
        private int feedVersion;

        public TrendInfoMine()
        {
            // Any stored value other than exactly "true" leaves markers off.
            HasChecked = personal_center.instance.GetValue("function_set/information/show_informine_trend") == "true";
            // The command binding holds this handler until RemoveComponent detaches it.
            ConsoleCommands.InfoMineCommand.command_binding.Executed += Command_binding_Executed;
        }

        private void Command_binding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The command parameter is unboxed as a bool: true turns markers on and reloads, false
            // clears them.
            if ((bool)e.Parameter)
            {
                HasChecked = true;
                // Not awaited; the load finishes in the background.
                StartDataFeed();
            }
            else
            {
                // feedVersion is not changed here, but a load still in flight is stopped by the
                // HasChecked test after its await.
                var parentCanvas = Containers.GetElementMask();
                foreach (var item in RectangleList)
                {
                    if (parentCanvas.AsCanvas().Children.Contains(item))
                    {
                        parentCanvas.AsCanvas().Children.Remove(item);
                    }
                    item.PreviewMouseLeftButtonDown -= Rect_PreviewMouseLeftButtonDownAsync;
                }
                TrendListInfos.Clear();
                RectangleList.Clear();
                HasChecked = false;
            }
        }

        public async Task StartDataFeed()
        {
            if (!HasChecked)
            {
                return;
            }
            // Reset so the first click on the new markers fetches details that match the new
            // items.
            IsNeedReqDetialData = true;
            // Captured before any await; a later StartDataFeed or RemoveComponent makes this value
            // stale.
            var version = ++feedVersion;
            var parentCanvas = Containers.GetElementMask();
            // Without a canvas or trend data, nothing is cleared or drawn, but the version has
            // already moved on, so an earlier pending load will also discard its result.
            if (parentCanvas != null && DataProvider.trendDataCollection != null)
            {
                // Old markers are removed before the request, so none are shown while it is
                // pending.
                foreach (var item in RectangleList)
                {
                    if (parentCanvas.AsCanvas().Children.Contains(item))
                    {
                        parentCanvas.AsCanvas().Children.Remove(item);
                    }
                    item.PreviewMouseLeftButtonDown -= Rect_PreviewMouseLeftButtonDownAsync;
                }
                TrendListInfos.Clear();
                RectangleList.Clear();

                var infos = await RequestTrendInfoMaineData();
                // A load replaced by a newer one, or finishing after markers were switched off,
                // draws nothing.
                if (version != feedVersion || !HasChecked)
                {
                    return;
                }
                // Replaces the list instead of appending to it, which matches the cleared
                // RectangleList.
                TrendListInfos = infos;
                foreach (var item in TrendListInfos)
                {
                    // Items whose time gives a negative index get no marker but stay in
                    // TrendListInfos, where FillTrendDetailData still updates them.
                    var index = DataProvider.trendDataCollection.GetIndexByDatetime(item.time, true);
                    if (index >= 0)
                    {
                        // A 7×7 square rotated 45° about its center appears as a diamond.
                        var rect = new Rectangle
                        {
                            Height = 7,
                            Width = 7,
                            Tag = item,
                            RenderTransformOrigin = new System.Windows.Point(0.5, 0.5),

                            RenderTransform = new RotateTransform { Angle = 45 }
                        };
                        rect.PreviewMouseLeftButtonDown += Rect_PreviewMouseLeftButtonDownAsync;
                        // A resource reference, so the fill follows theme brush changes.
                        rect.SetResourceReference(Rectangle.FillProperty, BrushKeys.Cyan6);
                        parentCanvas.AsCanvas().Children.Add(rect);

                        // x = index × plot width ÷ x-axis count + left axis width. For example,
                        // index 60 with width 480, count 240 and axis width 50 gives 60×480/240+50
                        // = 170. This value is the marker's left edge, not its center.
                        var left = index * Containers.GetPlotAreaData().PlotAreaWidth / DataProvider.trendDataCollection.GetXAxisCount() + Containers.GetPlotAreaData().LeftAxisWidth;
                        Canvas.SetLeft(rect, left);
                        // Every marker uses the same top offset, 2 units below the title bar, so
                        // all markers sit in one row.
                        Canvas.SetTop(rect, Containers.GetPlotAreaData().TitleBarHeight + 2);
                        RectangleList.Add(rect);
                    }
                }
            }
        }


        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            // Reloads on four event types; the returned Task is not awaited.
            if (type.Equals(EventType.DataFeedRefreshEnd) || type.Equals(EventType.PeriodChanged) || type.Equals(EventType.VisibleBarCountChanged) || type.Equals(EventType.AssistantValueChanged))
            {
                StartDataFeed();
            }
            else if (type.Equals(EventType.SecurityChanged))
            {
                // Only records the security; markers for it are drawn when one of the reload
                // events follows. The arguments must be SecurityChangedArgs.
                security = (e as SecurityChangedArgs).NewSecurity;
            }
            else if (type.Equals(EventType.RealTimeQuoteChanged))
            {
                // Reloads only when the arguments are a KeyEventArgs for the Up or Down arrow; any
                // other quote change is ignored.
                KeyEventArgs keyEventArgs = e as KeyEventArgs;
                if (keyEventArgs != null)
                {
                    if (keyEventArgs.Key == Key.Down || keyEventArgs.Key == Key.Up)
                    {
                        StartDataFeed();
                    }
                }
            }
        }

        private async void Rect_PreviewMouseLeftButtonDownAsync(object sender, MouseButtonEventArgs e)
        {
            // Marked handled so this preview mouse-down does not continue routing to elements
            // underneath.
            e.Handled = true;
            // The detail fetch is awaited before Tag is read, so on the first click the window may
            // open with a detail URL that replaced the summary one.
            if (TrendListInfos.Count > 0 && IsNeedReqDetialData)
            {
                await RequestDetialTrendInfoMaineData();
            }

            var rect = sender as Rectangle;
            var item = rect.Tag as infoMineItem;
            if (item != null)
            {
                // Opens a 900×620 window over the mask canvas; when no detail matched this item,
                // the summary URL is used.
                web_windows_show.trend_informine_instance.show_window(Containers.GetElementMask().AsCanvas(), item.url, 900, 620);
            }
        }


        public async Task<List<infoMineItem>> RequestTrendInfoMaineData()
        {
            List<infoMineItem> infoMineItem = new List<infoMineItem>();
            DataResponseV2 infoMines = await NewProtocol.DataCenter.RequestRealtimeInfoMinesV2(security);
            // On failure an empty list comes back, so StartDataFeed draws no markers.
            if (infoMines.IsBad)
            {
                return infoMineItem;
            }
            var infoMiteData = new InfoMineReplyData(infoMines).data;
            foreach (var item in infoMiteData)
            {
                Weldalio.DataVisualization.Component.infoMineItem info = new DataVisualization.Component.infoMineItem()
                {
                    url = item.url,
                    time = new DateTime(item.time.Year, item.time.Month, item.time.Day, item.time.Hour, item.time.Minute, 0),
                };
                infoMineItem.Add(info);
            }
            return infoMineItem;
        }
        public async Task RequestDetialTrendInfoMaineData()
        {
            DataResponseV2 infoMines = await NewProtocol.DataCenter.RequestRealtimeInfoMinesDetailsV2(security);
            if (infoMines.IsBad)
            {
                // On failure IsNeedReqDetialData stays true, so the next click retries.
                return;
            }
            var infoMiteData = new InfoMineReplyData(infoMines).data;
            foreach (var item in infoMiteData)
            {
                // Uses the same truncation to the minute as the summary items, which the
                // exact-match branch below relies on.
                FillTrendDetailData(new DateTime(item.time.Year, item.time.Month, item.time.Day, item.time.Hour, item.time.Minute, 0), item.url);
            }
            IsNeedReqDetialData = false;
        }
        /// <summary>
        /// Copies a detail URL into every item whose full time equals t. Three boundary items also
        /// absorb details that fall outside their own minute, comparing only hour and minute: 9:30
        /// takes details before 9:30, 11:30 takes 11:30 to 12:59, and 15:00 takes anything after
        /// 15:00. For example, a detail at 12:15 lands on the 11:30 item. When several details
        /// match one item, the last one processed wins.
        /// </summary>
        private void FillTrendDetailData(DateTime t, string url)
        {
            foreach (var item in TrendListInfos)
            {
                if (t == item.time)
                {
                    item.url = url;
                }
                else if (item.time.Hour == 9 && item.time.Minute == 30)
                {
                    if (t.Hour < item.time.Hour || (t.Hour == item.time.Hour && t.Minute < item.time.Minute))
                    {
                        item.url = url;
                    }
                }
                else if (item.time.Hour == 11 && item.time.Minute == 30)
                {
                    if ((t.Hour == 11 && t.Minute >= 30 && t.Minute <= 59) || (t.Hour == 12 && t.Minute >= 0 && t.Minute <= 59))
                    {
                        item.url = url;
                    }
                }
                else if (item.time.Hour == 15 && item.time.Minute == 0)
                {
                    // True for any hour after 15, or for hour 15 with minute above 0.
                    if (t.Hour > item.time.Hour || (t.Hour == item.time.Hour && t.Minute > item.time.Minute))
                    {
                        item.url = url;
                    }
                }
            }
        }

        public void RemoveComponent()
        {
            ConsoleCommands.InfoMineCommand.command_binding.Executed -= Command_binding_Executed;
            // Invalidates any pending load so it draws nothing after removal.
            feedVersion++;
            // Containers may be null here; handlers are still detached from every marker even when
            // no canvas is available.
            var parentCanvas = Containers?.GetElementMask();
            foreach (var item in RectangleList)
            {
                if (parentCanvas != null && parentCanvas.AsCanvas().Children.Contains(item))
                {
                    parentCanvas.AsCanvas().Children.Remove(item);
                }
                item.PreviewMouseLeftButtonDown -= Rect_PreviewMouseLeftButtonDownAsync;
            }
            TrendListInfos.Clear();
            RectangleList.Clear();
        }

        /// <summary>
        /// Contributes no quote fields; returns a new empty list on each call.
        /// </summary>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void RegistComponent()
        {
        }
    }
    /// <summary>
    /// Mutable pair: time is truncated to the minute when created, and url may be replaced in place
    /// by detail data.
    /// </summary>
    public class infoMineItem
    {
        public string url;
        public DateTime time;
    }
}
