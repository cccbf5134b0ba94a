using System;
using Weldalio.DataVisualization;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The Stock Connect holdings service's reply read by day for the candle chart's holdings and
    /// net-buying panes (CandleLgtBaseHandler.ParseLgtReply).
    /// </summary>
    public class StockConnectHoldingsReplyTests
    {
        [Fact]
        public void DaysAreReadByIdAndEmptyOrUnreadableEntriesAreLeftOut()
        {
            var days = CandleLgtBaseHandler.ParseLgtReply(
                "{\"errorcode\":0,\"result\":{\"20240305\":{\"1\":\"1200000\",\"2\":\"3.25\"}," +
                "\"20240304\":{\"1\":\"1100000\",\"2\":\"\"},\"20240306\":{\"1\":\"\"},\"2024-03-07\":{\"1\":\"5\"}}}");

            Assert.Equal(new[] { new DateTime(2024, 3, 4), new DateTime(2024, 3, 5) }, days.Keys);
            Assert.Equal(1100000, days[new DateTime(2024, 3, 4)]["1"]);
            Assert.False(days[new DateTime(2024, 3, 4)].ContainsKey("2"));
            Assert.Equal(3.25, days[new DateTime(2024, 3, 5)]["2"]);

            Assert.Empty(CandleLgtBaseHandler.ParseLgtReply("not json"));
            Assert.Empty(CandleLgtBaseHandler.ParseLgtReply("{\"errorcode\":1}"));
        }
    }
}
