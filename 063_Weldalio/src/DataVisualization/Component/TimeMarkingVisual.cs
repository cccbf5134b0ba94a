using System;
using System.Collections.Generic;
using System.Windows;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.UI;
using static Weldalio.UI.Theme;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 时间标注: during trend playback a vertical line across the trend chart at the playback time
    /// (the TrendPlaybackTimeEventArgs' DisplayTime), so the played part of the day is marked off.
    /// </summary>
    public class TimeMarkingVisual : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public ComponentType componentType => ComponentType.NormalComponentType_TimeMarking;

        public IOuterDataProvider DataProvider { get; set; }

        public IGetContainer Containers { get; set; }

        public bool IsNeedReverseNotify { get; set; }

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public List<EventType> NeededEvents { get; set; } = new List<EventType>()
        {
            EventType.SecurityChanged,
            EventType.TrendPlaybackTimeChanged,
            EventType.MasterChartSizeChanged,
            EventType.TrendReplotNotify,
        };

        private readonly StraightLineVisual lineVisual = new StraightLineVisual();

        private readonly LineParameter lineParam = new LineParameter();

        private DateTime markTime = DateTime.MinValue;

        private bool isInit;

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.SecurityChanged)
            {
                // A new security starts with no playback time.
                markTime = DateTime.MinValue;
            }
            else if (type == EventType.TrendPlaybackTimeChanged && e is TrendPlaybackTimeEventArgs args)
            {
                markTime = args.DisplayTime;
            }
            Replot();
        }

        private void Replot()
        {
            if (Containers?.MasterChart == null || DataProvider?.trendDataCollection == null)
            {
                return;
            }
            if (!isInit)
            {
                isInit = true;
                Containers.MasterChart.AdjustVisuals(lineVisual, VisualType.RELATE_YAXIS, VisualLevelType.LEVEL_16, CurdType.CURD_ADD);
                lineVisual.ListLineParameter.Add(lineParam);
            }
            lineParam.Lines.Clear();
            if (markTime != DateTime.MinValue)
            {
                Rect plot = Containers.MasterChart.GetPlotAreaData().GetPlotArea();
                double mouseX = DataProvider.trendDataCollection.GetMouseXByDatetime(markTime);
                if (!double.IsNaN(mouseX) && mouseX >= plot.Left && mouseX <= plot.Right)
                {
                    lineParam.LinePen = Pens.MakePen(SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Gray8, 1), 1, ChartConfigManager.GetDashStyle(1));
                    lineParam.Lines.Add(new LinePoint(new Point(mouseX, plot.Top), new Point(mouseX, plot.Bottom)));
                }
            }
            lineVisual.DoPlot();
        }

        public void RegistComponent()
        {
            RemoveComponent();
        }

        public void RemoveComponent()
        {
            if (isInit)
            {
                Containers.MasterChart.AdjustVisuals(lineVisual, VisualType.RELATE_YAXIS, VisualLevelType.LEVEL_16, CurdType.CURD_DELETE);
                lineVisual.ListLineParameter.Remove(lineParam);
                isInit = false;
            }
        }
    }
}
