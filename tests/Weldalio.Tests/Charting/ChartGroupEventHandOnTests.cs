using System;
using System.Collections.Generic;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Interface;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// A chart group's events reach the chart functions that asked for them: the candle, trend and tick groups' own
    /// names of a security or size change are the table's events, and an event outside the table reaches only the
    /// functions that listen for it (002's BaseChartGroup hands it on through ChartFunctionEvents).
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
            // The groups raise a security change as CHART_GROUP_SECURITY_CHANGED and the master chart's size as
            // CHART_GROUP_SIZE_CHANGED: the same table entries that the trade marks ask for.
            Assert.Equal(EventType.SecurityChanged, EventType.CHART_GROUP_SECURITY_CHANGED);
            Assert.Equal(EventType.MasterChartSizeChanged, EventType.CHART_GROUP_SIZE_CHANGED);
            // The candle group's x-axis dates change (CandleChartGroupXAxisSessionDataChanged) is the BTS marks' OnXAxisChanged.
            Assert.Equal(EventType.OnXAxisChanged, EventType.CandleChartGroupXAxisSessionDataChanged);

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
