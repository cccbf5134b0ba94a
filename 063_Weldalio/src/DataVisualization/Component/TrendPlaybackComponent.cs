/*
 * A chart function that relays trend playback time updates to its host. On construction it
 * subscribes to the Executed event of a shared, static playback command binding. Each execution
 * whose parameter is a TrendPlaybackTimeEventArgs is forwarded through NotifyHostEvent as
 * TrendLiveDataPlaybackUpdateTime. RemoveComponent unsubscribes, and it must be called to detach
 * the instance from that shared binding. The remaining interface members are empty or return
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Component
{
    public class TrendPlaybackComponent : IChartFunction
    {
        public ChartFamily ChartFamily
        { 
            get; 
            set;
        }
       
        public ITrendOuterDataProvider trendDataCollection
        {
            get; 
            set;
        }

        public ICandleOuterDataProvider candleDataCollection
        {
            get; 
            set;
        }
        public ITickOuterDataProvider tickDataCollection 
        {
            get; 
            set;
        }
        public IGetContainer Containers 
        { 
            get; 
            set;
        }
        public IOuterDataProvider DataProvider
        { 
            get; 
            set; 
        }
        public List<EventType> NeededEvents 
        { 
            get; 
            set; 
        } = new List<EventType>();
        public bool IsNeedReverseNotify
        {
            get;
            set;
        } = true;

        /// <summary>
        /// Fixed identity of this component as trend live-data playback.
        /// </summary>
        public ComponentType componentType { get; } = ComponentType.TrendLiveDataPlayback;

        public TrendPlaybackComponent()
        {
            Sdk.ConsoleCommands.TrendPlaybackUpdateCommand.command_binding.Executed += Command_binding_Executed;
        }

        private void Command_binding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Other parameter types are ignored. The host receives null as the second argument and
            // the time arguments as the third.
            if(e.Parameter is TrendPlaybackTimeEventArgs rg)
            {
                NotifyHostEvent?.Invoke(EventType.TrendLiveDataPlaybackUpdateTime, null, rg);
            }
        }

        public void OnNotifyCustomizedEvent(EventType type, EventArgs e)
        {
           
        }

        public void RemoveComponent()
        {
            Sdk.ConsoleCommands.TrendPlaybackUpdateCommand.command_binding.Executed -= Command_binding_Executed;
        }
        public event ChartNotifyHostEventHandler NotifyHostEvent;

        public List<QuoteField> GetQuotes(bool isOnlySubQuotes)
        {
            // A new empty list on each call, so no quote fields are requested.
            return new List<QuoteField>();
        }

        public void RegistComponent()
        {
        }
    }
}
