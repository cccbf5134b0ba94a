using System;
using System.Collections.Generic;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Interface;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// A chart group's events reach only the chart functions that asked for them (002's BaseChartGroup hands them
    /// on through ChartFunctionEvents).
    /// </summary>
    public class ChartGroupEventHandOnTests
    {
        private sealed class Listener : IChartFunction
        {
            public readonly List<EventType> Heard = new List<EventType>();
            public ComponentType componentType => default(ComponentType);
            public event ChartNotifyHostEventHandler NotifyHostEvent { add { } remove { } }
            public bool IsNeedReverseNotify { get; set; }
            public IOuterDataProvider DataProvider { get; set; }
            public ITrendOuterDataProvider trendDataCollection { get; set; }
            public ICandleOuterDataProvider candleDataCollection { get; set; }
            public ITickOuterDataProvider tickDataCollection { get; set; }
            public IGetContainer Containers { get; set; }
            public List<EventType> NeededEvents { get; set; }
            public void OnNotifyCustomizedEvent(EventType type, EventArgs e) => Heard.Add(type);
            public List<Weldalio.Core.QuoteField> GetQuotes(bool isOnlySubQuotes) => new List<Weldalio.Core.QuoteField>();
            public void RegistComponent() { Heard.Clear(); }
            public void RemoveComponent() { Heard.Clear(); }
        }

        [Fact]
        public void AnEventReachesOnlyTheFunctionsThatAskedForIt()
        {
            var marks = new Listener { NeededEvents = new List<EventType> { EventType.SecurityChanged, EventType.MainChartRangeChanged } };
            var box = new Listener { NeededEvents = new List<EventType> { EventType.TrendData } };
            var bare = new Listener();

            ChartFunctionEvents.HandOnToListeners(new IChartFunction[] { marks, box, bare }, EventType.MainChartRangeChanged, null);
            ChartFunctionEvents.HandOnToListeners(new IChartFunction[] { marks, box, bare }, EventType.TrendData, null);

            Assert.Equal(new[] { EventType.MainChartRangeChanged }, marks.Heard.ToArray());
            Assert.Equal(new[] { EventType.TrendData }, box.Heard.ToArray());
            Assert.Empty(bare.Heard);
        }
    }
}
