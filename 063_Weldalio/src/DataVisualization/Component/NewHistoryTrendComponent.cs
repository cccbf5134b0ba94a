using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// 历史分时 from the day candle chart: a double click on a day's candle shows that day's trend in the
    /// history trend window (NewHistoryTrendManager), which can step through the chart's days; the window
    /// goes when the chart's security changes.
    /// </summary>
    public class NewHistoryTrendComponent : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public ComponentType componentType => ComponentType.HistoryTrend;

        public IOuterDataProvider DataProvider { get; set; }

        public IGetContainer Containers { get; set; }

        public bool IsNeedReverseNotify { get; set; }

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public List<EventType> NeededEvents { get; set; } = new List<EventType>() { EventType.MouseDoubleClick, EventType.SecurityChanged };

        private Security security = Security.BadSecurity;

        /// <summary>
        /// This chart showed the (shared) history trend window last.
        /// </summary>
        private bool hasShown;

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            if (type == EventType.SecurityChanged)
            {
                if (e is SecurityChangedArgs args)
                {
                    security = args.NewSecurity;
                }
                HideShownWindow();
            }
            else if (type == EventType.MouseDoubleClick)
            {
                var mouse = (e as ChartEventArgs)?.RealEventArgs as MouseEventArgs ?? e as MouseEventArgs;
                if (mouse != null)
                {
                    ShowDay(mouse);
                }
            }
        }

        private void ShowDay(MouseEventArgs mouse)
        {
            var candleData = DataProvider?.candleDataCollection;
            if (candleData == null || Security.IsNullOrBad(security) || !Periods.day.Equals(candleData.KlinePeriod))
            {
                return;
            }
            var point = mouse.GetPosition(Containers.GetElementMask().AsCanvas());
            var plotArea = Containers.GetPlotAreaData().GetPlotArea();
            if (!plotArea.Contains(point))
            {
                return;
            }
            var days = candleData.GetAllCandleCacheData().Keys.ToList();
            var day = candleData.GetDatetimeByMouseX(point.X);
            if (!days.Contains(day))
            {
                return;
            }
            NewHistoryTrendManager.Instance.ShowHistoryTrendWindow(security, day, days);
            hasShown = true;
        }

        private void HideShownWindow()
        {
            if (hasShown)
            {
                NewHistoryTrendManager.Instance.HideHistoryWindow();
                hasShown = false;
            }
        }

        public void RegistComponent()
        {
            HideShownWindow();
        }

        public void RemoveComponent()
        {
            HideShownWindow();
        }
    }
}
