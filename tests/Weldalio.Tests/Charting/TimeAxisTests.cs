using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The time-share chart's x axis (DateTimeDiscreteAxis, as XAxisHandler fills it from the
    /// trade sessions): one slot a minute, and a time between slots found at the earlier slot.
    /// </summary>
    public class TimeAxisTests
    {
        [Fact]
        public void TradeSessionsGiveMinuteSlotsAndTimesFindTheirSlot()
        {
            var day = new DateTime(2026, 12, 11);
            var axis = new DateTimeDiscreteAxis();
            axis.SetTradeSessionCollection(new TradeTimeSpanCollection
            {
                new TradeTimeSpan(day.AddHours(9.5), day.AddHours(11.5)),
                new TradeTimeSpan(day.AddHours(13), day.AddHours(15)),
            });

            // Both ends of each session are slots: 121 + 121.
            Assert.Equal(242, axis.get_count());
            Assert.Equal(day.AddHours(15), axis.get_last_DateTime());
            Assert.Equal(121, axis.value_to_index(day.AddHours(13)));

            // The lunch break is no slot; nearby lookup gives the session's last minute.
            Assert.Equal(-1, axis.value_to_index(day.AddHours(12)));
            Assert.Equal(120, axis.value_to_index(day.AddHours(12), true));
            Assert.Equal(0, axis.value_to_index(day.AddHours(9), true));

            // The first slot after a time, or at it when equal counts.
            Assert.Equal(121, axis.GetFirstBigerTimeIndex(day.AddHours(12), false));
            Assert.Equal(1, axis.GetFirstBigerTimeIndex(day.AddHours(9.5), false));
            Assert.Equal(0, axis.GetFirstBigerTimeIndex(day.AddHours(9.5), true));
            Assert.Equal(-1, axis.GetFirstBigerTimeIndex(day.AddHours(9), true));

            Assert.Equal(new DateTime(), new DateTimeDiscreteAxis().get_last_DateTime());
        }

        [Fact]
        public void PreAndAfterHoursVolumeKeepsTheLastReplyOfEachMinuteUpToTheNewest()
        {
            // USABeforeAndAfterVolumHandler puts one reply a minute on the axis, the minute's last.
            var minute = new DateTime(2026, 12, 11, 9, 30, 0);
            var replies = new[] { 10, 50, 65, 100 }
                .Select(s => new TrendReplyDataItem(minute.AddSeconds(s), new Dictionary<QuoteField, FieldValue>())).ToList();
            var handler = FormatterServices.GetUninitializedObject(typeof(Weldalio.DataVisualization.USABeforeAndAfterVolumHandler));
            var kept = (List<TrendReplyDataItem>)typeof(Weldalio.DataVisualization.USABeforeAndAfterVolumHandler)
                .GetMethod("DataClean", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(handler, new object[] { replies });

            Assert.Equal(new[] { minute, minute.AddMinutes(1) }, kept.Select(r => r.date_time));
            Assert.Same(replies[3], kept[1]);
        }

        [Fact]
        public void CandleTimeBeltFindsTheDateNearestThePointer()
        {
            // The candle chart's time belt (CandleTimeBeltXAxisHandler): 11 days spread over 500 pixels, one each 50.
            var handler = new Weldalio.DataVisualization.Component.CandleTimeBeltXAxisHandler { PlotAreaData = new System.Windows.Rect(0, 0, 500, 40) };
            var first = new DateTime(2026, 12, 1);
            handler.SetScales(Enumerable.Range(0, 11).Select(i => first.AddDays(i)).ToList());

            Assert.Equal(first.AddDays(9), handler.GetDatetimeByMouseX(460));
            Assert.Equal(first.AddDays(10), handler.GetDatetimeByMouseX(490));

            // A date's own x leads back to that date.
            handler.PlotAreaData = new System.Windows.Rect(0, 0, 737, 40);
            handler.SetScales(Enumerable.Range(0, 1234).Select(i => first.AddDays(i)).ToList());
            Assert.All(Enumerable.Range(0, 1234), i => Assert.Equal(i, handler.GetIndexByMouseX(handler.GetMouseXByIndex(i))));
        }
    }
}
