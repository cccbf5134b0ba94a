using System;
using System.Collections.Generic;
using Jalsavan.Sdk;
using Weldalio.Sdk;
using Weldalio.Sdk.FuturePro;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>The order program's reports as the chart's trade lines see them.</summary>
    [Collection("OrderProgramReports")]
    public class FlightStateTests
    {
        [Fact]
        public void TradeLinesFollowTheOrderProgramsSignIn()
        {
            FlightCache.OnFlightMsg(MsgType.TradeConnected, "");
            Assert.Equal(Flight.Base.FlightState.Enable, FlightCacheHelper.FuturesLoginState);
            Assert.True(FlightCacheHelper.EnableStop && FlightCacheHelper.EnableOption && FlightCache.EnableCondition);

            FlightCache.OnFlightMsg(MsgType.ChangeFlightState, "7");
            Assert.True(FlightCacheHelper.EnableStop);

            FlightCache.OnFlightMsg(MsgType.ChangeFlightState, ((int)FlightState.NotLogin).ToString());
            Assert.Equal(Flight.Base.FlightState.Disable, FlightCacheHelper.StockOptionLoginState);
            Assert.False(FlightCacheHelper.EnableStop || FlightCache.EnableCondition);

            FlightCache.OnFlightMsg(MsgType.TradeConnected, "");
            FlightCache.OnFlightMsg(MsgType.TradeDisConnected, "");
            Assert.False(FlightCacheHelper.EnableOption);
            FlightCache.flightState = FlightState.NotStart;
        }

        [Fact]
        public void PositionReportsReachTheListenersOnlyWhileSignedIn()
        {
            var reports = new List<List<FuturePosition>>();
            Action<List<FuturePosition>> keep = reports.Add;
            FutureOrderHelper.PositionNotify += keep;
            try
            {
                FlightCache.OnFlightMsg(MsgType.LinePositionRecive, "IF2401|2|L|3500|120;");
                Assert.Empty(reports);

                FlightCache.OnFlightMsg(MsgType.TradeConnected, "");
                FlightCache.OnFlightMsg(MsgType.LinePositionRecive, "IF2401|2|L|3500|120;");
                Assert.Equal("IF2401", Assert.Single(Assert.Single(reports)).Code);
            }
            finally
            {
                FutureOrderHelper.PositionNotify -= keep;
                FlightCache.flightState = FlightState.NotStart;
            }
        }
    }
}
