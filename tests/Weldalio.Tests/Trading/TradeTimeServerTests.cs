using System;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Trading
{
    public class TradeTimeServerTests
    {
        static long Pack(DateTime t) => ((long)(t.Year - 1900) << 20) | ((long)t.Month << 16) | ((long)t.Day << 11) | ((long)t.Hour << 6) | (long)t.Minute;

        [Fact]
        public async Task A_contracts_trading_hours_come_from_its_held_time_info_without_asking_again()
        {
            var future = new Security(Markets.DaLianFutures, "m2409tt");
            var open = new DateTime(2024, 7, 1, 9, 0, 0);
            var close = new DateTime(2024, 7, 1, 10, 15, 0);
            time_zone_market_info_service.instance.SaveData(future, "timeindex=" + Pack(open) + "," + Pack(close));

            var sessions = await TradeTimeServer.GetTradeTimeFromQuote(future);

            var session = Assert.Single(sessions);
            Assert.Equal(TimeSpan.FromMinutes(75), session.stop - session.start);
            Assert.Empty(await TradeTimeServer.GetTradeTimeFromQuote(Security.BadSecurity));
        }
    }
}
