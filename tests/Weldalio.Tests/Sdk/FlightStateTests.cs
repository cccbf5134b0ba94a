using Jalsavan.Sdk;
using Weldalio.Sdk.FuturePro;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>The order program's reports as the chart's trade lines see them.</summary>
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
    }
}
