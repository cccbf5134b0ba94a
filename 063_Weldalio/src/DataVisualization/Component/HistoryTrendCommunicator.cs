/*
 * Connects a chart's history-trend events to the host and to listeners of an empty-data flag. The
 * three explicit IChartFunction properties read and write straight through DataProvider, so
 * DataProvider must be set before they are used. On LoadHistroyTrend it checks the cached trend
 * reply and raises EmptyLabelHandler with the result. InitHistroyDateState goes the other way and
 * sends PushHistroyTrendState to the host through NotifyHostEvent.
 */
using Weldalio.Interface;
using Weldalio.DataVisualization.Interface;
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Component
{
    internal class HistoryTrendCommunicator : IChartFunction
    {
        // IChartFunction's default members (read and write through DataProvider); net48 has no default interface members.
        ITrendOuterDataProvider IChartFunction.trendDataCollection { get => DataProvider.trendDataCollection; set => DataProvider.trendDataCollection = value; }
        ICandleOuterDataProvider IChartFunction.candleDataCollection { get => DataProvider.candleDataCollection; set => DataProvider.candleDataCollection = value; }
        ITickOuterDataProvider IChartFunction.tickDataCollection { get => DataProvider.tickDataCollection; set => DataProvider.tickDataCollection = value; }

        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public IOuterDataProvider DataProvider { get; set; }
       
        public IGetContainer Containers { get; set; }

        public bool IsNeedReverseNotify { get; set; } = true;

        public ComponentType componentType { get; } = ComponentType.ExternalSource;

        /// <summary>
        /// These are the two events the component is registered for. OnNotifyCustomizedEvent acts
        /// only on LoadHistroyTrend, and PushHistroyTrendState is only raised outward.
        /// </summary>
        public List<EventType> NeededEvents { get; set; } = new List<EventType> { EventType.PushHistroyTrendState, EventType.LoadHistroyTrend };
        public event Action<bool> EmptyLabelHandler;
        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            var quoteFields = new List<QuoteField>();
            return quoteFields;
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
            // Nothing is raised when DataProvider or its trend collection is null, so listeners
            // keep whatever label state they had before.
            if (EventType.LoadHistroyTrend == type && this.DataProvider != null && this.DataProvider.trendDataCollection != null)
            {
                // The ?. makes a null cached reply count as empty. EmptyLabelHandler then gets
                // true for a null list or zero items, and false for one or more items.
                List<TrendReplyDataItem> cacheData = this.DataProvider.trendDataCollection.GetCachedTrendRepliedData()?.data;
                if (cacheData == null || cacheData.Count == 0)
                {
                    this.EmptyLabelHandler?.Invoke(true);
                }
                else
                {
                    this.EmptyLabelHandler?.Invoke(false);
                }
            }
        }

        public void RegistComponent()
        {
            
        }

        public void RemoveComponent()
        {
            
        }

        // 初始化数据状态
        public void InitHistroyDateState(HistoryTrendEventArgs args)
        {
            // The middle argument is passed as null, and the state for the host travels in args.
            NotifyHostEvent?.Invoke(EventType.PushHistroyTrendState, null, args);
        }
    }
}
