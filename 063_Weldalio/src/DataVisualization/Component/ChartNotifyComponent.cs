/*
 * Acts as a chart component that draws nothing, supplies no quotes and reacts to no chart events.
 * Its only real behavior is relaying notifications: NotifyInvoke raises NotifyHostEvent with the
 * caller's type, sender and arguments. When no handler is attached, the call does nothing. The
 * explicit interface properties read and write through DataProvider, so DataProvider must be
 * assigned before any of them is used.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.DataVisualization.Interface;
using System;
using System.Collections.Generic;

namespace Weldalio.DataVisualization.Component
{
    public class ChartNotifyComponent : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public ComponentType componentType => ComponentType.ChartNotify;

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public void NotifyInvoke(EventType type, object sender, EventArgs e)
        {
            // The null-conditional call makes NotifyInvoke a no-op before anything subscribes.
            NotifyHostEvent?.Invoke(type, sender, e);
        }

        public IOuterDataProvider DataProvider { get; set; }

        public IGetContainer Containers { get; set; }

        /// <summary>
        /// Starts empty, and OnNotifyCustomizedEvent ignores every type anyway.
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType>() { };
        public bool IsNeedReverseNotify { get; set; } = true;

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            return new List<QuoteField>();
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
        }

        public void RegistComponent()
        {
        }

        public void RemoveComponent()
        {
        }
    }
}
