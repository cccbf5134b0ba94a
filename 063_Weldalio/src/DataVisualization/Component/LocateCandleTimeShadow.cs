/*
 * Shades the candle range between a located start time and end time on the master chart with a
 * semi-transparent gray rectangle, and removes the shade on other chart events. RegistComponent
 * adds one RectVisual to the chart. OnNotifyCustomizedEvent stores the times from a
 * LocateCandleTimeArgs and calls DrawVisual, which maps both times to candle indexes and turns
 * them into pixel edges. ClearPlot empties the rectangle, forgets the times and tells
 * ChartLinkageManager that the shade is gone. It runs on every event in NeededEvents except the
 * locate and draw events.
 */
using Weldalio.BusinessModule;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Weldalio.DataVisualization.Component
{
    public class LocateCandleTimeShadow : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public ComponentType componentType { get; } = ComponentType.LocateCandleTimeShadow;
        public bool IsNeedReverseNotify { get; set; }
        public IOuterDataProvider DataProvider { get; set; }
        public List<EventType> NeededEvents { get; set; } = new List<EventType>() { EventType.GlobalEvent_LocateProduceTimeChanged, EventType.MasterChartMouseMove, EventType.ReqQuotes, EventType.DataSourceChanged, EventType.ComponentContainerSizeChanged, EventType.ComponentContainerVisibleChanged, EventType.DrawFunctionComponents };
        public IGetContainer Containers { get; set; }
        public event ChartNotifyHostEventHandler NotifyHostEvent;

        /// <summary>
        /// No quote fields are requested, because the shade only reads candle data that
        /// DataProvider already holds.
        /// </summary>
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.GlobalEvent_LocateProduceTimeChanged)
            {
                // A locate event whose argument is of another type, or null, removes the current
                // shade instead of drawing one.
                if (!(e is LocateCandleTimeArgs candleTimeArgs))
                {
                    ClearPlot();
                    return;
                }

                _starTime = candleTimeArgs.StartDateTime;
                _endTime = candleTimeArgs.EndDateTime;

                DrawVisual();
            }
            else if (type == EventType.DrawFunctionComponents)
            {
                // Redraws from the stored times, so the shade is placed again whenever function
                // components are drawn.
                DrawVisual();
            }
            else
            {
                // Mouse moves, quote requests, data source changes and container size or
                // visibility changes all land here, so each of them removes the shade.
                ClearPlot();
            }
        }

        public void RegistComponent()
        {
            RemoveComponent();
            InitVisual();
        }


        public void RemoveComponent()
        {
            Containers.MasterChart.AdjustVisuals(rectVisual, VisualType.Rectangle, VisualLevelType.FunctionComponentsMiddleRectangle, CurdType.Remove);
            isInit = false;
        }

        private void InitVisual()
        {
            // The visual is added to the chart only once per registration. The flag is reset when the
            // visual is removed, so a later RegistComponent adds it back.
            if (!isInit)
            {
                isInit = true;
                Containers.MasterChart.AdjustVisuals(rectVisual, VisualType.Rectangle, VisualLevelType.FunctionComponentsMiddleRectangle, CurdType.Add);
            }
        }

        /// <summary>
        /// 局部定位，只适用于k线图
        /// </summary>
        private void DrawVisual()
        {
            // Without a start time nothing can be located. ClearPlot then acts only if a rectangle
            // is still held.
            if (!_starTime.HasValue)
            {
                ClearPlot();
                return;
            }

            // The rectangle is added before the data checks below. Each early exit then finds a
            // held rectangle in ClearPlot, which clears the times and sends the linkage
            // notification.
            rectVisual.rectParamter.Clear();
            var rectangle = new RectParameter();
            rectVisual.rectParamter.Add(rectangle);

            //因为要画矩形需要知道Rect的坐标
            //只有k线数据有Index
            var candleData = DataProvider.candleDataCollection;
            var lineData = candleData.GetCandleSeriesData();
            if(lineData.points.Count == 0)
            {
                ClearPlot();
                return;
            }

            var startTime = _starTime.Value;
            // A missing end time shades only the single candle at the start time.
            var endTime = _endTime ?? startTime;
            var startIndex = candleData.GetIndexByDatetime(startTime);
            var endIndex = candleData.GetIndexByDatetime(endTime);
            if (startIndex < 0)
            {
                ClearPlot();
                return;
            }
            // An end time with no matching candle shades through the last candle instead, while an
            // unmatched start time above removes the shade.
            if (endIndex < 0)
            {
                endIndex = lineData.points.Count - 1;
            }

            var plotArea = Containers.MasterChart.GetPlotAreaData().GetPlotArea();
            // Each candle occupies stickWidth + stickInterval pixels. For example, with plot left
            // 10, margin 5, width 6, interval 2, start index 3 and end index 4: left = 10 + 5 +
            // 3·8 = 39 and right = 10 + 5 + 4·8 + 6 = 53, which spans from the left edge of candle
            // 3 to the right edge of candle 4.
            var left = plotArea.Left + candleData.LeftDefaultMargin + startIndex * (candleData.stickWidth + candleData.stickInterval);
            var right = plotArea.Left + candleData.LeftDefaultMargin + endIndex * (candleData.stickWidth + candleData.stickInterval) + candleData.stickWidth;
            var pt1 = new Point(left, plotArea.Top);
            var pt2 = new Point(right, plotArea.Bottom);
            rectangle.rect = new Rect(pt1, pt2);
            // Gray4 at 0.6 opacity keeps the shaded candles visible beneath the rectangle.
            rectangle.brush = SolidColorBrushes.MakeOpacityBrush(BrushKeys.Gray4, 0.6);

            rectVisual.DoPlot();
        }

        private void ClearPlot()
        {
            // Does nothing when no rectangle is held, so the times and the linkage notification
            // change only after a draw has started.
            if (rectVisual.rectParamter.Count > 0)
            {
                _starTime = null;
                _endTime = null;
                rectVisual.rectParamter.Clear();
                rectVisual.DoPlot();
                ChartLinkageManager.GetInstance().NotifyClearLocateCandleTimeShadow();
            }
        }

        /// <summary>
        /// Holds at most one RectParameter, the current shade. An empty list means no shade is
        /// shown.
        /// </summary>
        private RectVisual rectVisual = new RectVisual();

        // 摘要:
        //     开始时间
        private DateTime? _starTime;

        // 摘要:
        //     结束时间
        private DateTime? _endTime;
        /// <summary>
        /// True while rectVisual is among the chart's visuals. InitVisual sets it and
        /// RemoveComponent clears it.
        /// </summary>
        private bool isInit;
    }
}
