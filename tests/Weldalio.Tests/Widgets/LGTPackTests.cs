using System;
using System.Linq;
using Weldalio.Core;
using Weldalio.DataVisualization;
using Weldalio.Widgets.SeriesPacks;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The Stock Connect money charts' pack (108 LGTPack): the holdings service's days with a net
    /// buying value (id 3) in date order, each day's value or the running total.
    /// </summary>
    public class LGTPackTests
    {
        [Fact]
        public void NetBuyingByDayAndItsRunningTotal()
        {
            var days = CandleLgtBaseHandler.ParseLgtReply("{\"errorcode\":0,\"result\":{"
                + "\"20240305\":{\"3\":\"-50\"},\"20240301\":{\"3\":\"100\"},\"20240304\":{\"1\":\"7\"},\"20240306\":{\"3\":\"20\"}}}");

            var money = LGTPack.ToPoints(days, LGTType.ZJLX);
            var cumulative = LGTPack.ToPoints(days, LGTType.ZJLJ);

            Assert.Equal(new[] { new DateTime(2024, 3, 1), new DateTime(2024, 3, 5), new DateTime(2024, 3, 6) }, money.Keys.ToArray());
            Assert.Equal(new[] { 100.0, -50, 20 }, money.Values.ToArray());
            Assert.Equal(new[] { 100.0, 50, 70 }, cumulative.Values.ToArray());
        }

        /// <summary>
        /// The northbound history chart's pack (108 NewLGTPack): the Stock Connect index's daily
        /// main-money net buying under lgt_money, days without a value left out.
        /// </summary>
        [Fact]
        public void NorthboundHistoryIsTheIndexsDailyNetBuying()
        {
            long Stamp(int day) => new DateTimeOffset(new DateTime(2024, 3, day, 12, 0, 0)).ToUnixTimeSeconds();
            var reply = "{\"status_code\":0,\"data\":{\"time_range\":[\"" + Stamp(1) + "\",\"" + Stamp(4) + "\",\"" + Stamp(5) + "\"],"
                + "\"data\":[{\"code\":\"48:883957\",\"data\":[{\"idx\":0,\"values\":[1.5,null,-2]}]}]}}";

            var points = NewLGTPack.ToPoints(reply);

            Assert.Equal(new[] { new DateTime(2024, 3, 1), new DateTime(2024, 3, 5) }, points.Keys.ToArray());
            Assert.Equal(new[] { 1.5, -2 }, points.Values.Select(it => it[QuoteFields.lgt_money]).ToArray());
            Assert.Empty(NewLGTPack.ToPoints("{\"status_code\":1}"));
        }

        /// <summary>
        /// The full-screen ratio chart's pack (108 LGTRatioPack): the holdings' share of the float
        /// (id 2, in percent) as a fraction, days without it left out.
        /// </summary>
        [Fact]
        public void ShareOfTheFloatAsAFraction()
        {
            var days = CandleLgtBaseHandler.ParseLgtReply("{\"errorcode\":0,\"result\":{"
                + "\"20240301\":{\"1\":\"900\",\"2\":\"2.5\"},\"20240304\":{\"1\":\"7\"}}}");

            var ratios = LGTRatioPack.ToRatios(days);

            Assert.Equal(new DateTime(2024, 3, 1), Assert.Single(ratios).Key);
            Assert.Equal(0.025, ratios[new DateTime(2024, 3, 1)], 10);
        }

        /// <summary>
        /// The today chart's net inflow (108 NewLGTPack, NetInflow): each minute's total of the links it holds.
        /// </summary>
        [Fact]
        public void EachMinutesInflowTotalSumsItsLinks()
        {
            var minutes = new System.Collections.Generic.Dictionary<DateTime, System.Collections.Generic.Dictionary<QuoteField, double>>
            {
                [new DateTime(2024, 3, 1, 9, 31, 0)] = new System.Collections.Generic.Dictionary<QuoteField, double> { [QuoteFields.hgt_money] = 3, [QuoteFields.sgt_money] = -1 },
                [new DateTime(2024, 3, 1, 9, 32, 0)] = new System.Collections.Generic.Dictionary<QuoteField, double> { [QuoteFields.sgt_money] = 2 },
            };

            NewLGTPack.AddTotal(minutes);

            Assert.Equal(new[] { 2.0, 2 }, minutes.Values.Select(it => it[QuoteFields.lgt_money]).ToArray());
        }
    }
}
