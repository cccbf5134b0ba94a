using Weldalio.Api.Quotes;
using Weldalio.CompositeControl;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The chart settings panel's rise/fall mode (016 ChartSettingControl): its combo box stores the
    /// mode and raises RiseAndFallMode; the panel's RiseAndFallModeConfig, subscribed under the
    /// panel's other name of that setting, hands the mode to the quotes' RiseType.
    /// </summary>
    [Collection("SignedInUser")]
    public class ChartSettingRiseAndFallModeTests
    {
        [Fact]
        public void TheChosenModeReachesTheQuotesRiseType()
        {
            var before = RiseType.ShowRiseType;
            var config = new ChartShowConfig();
            ChartConfigManager.ChartShowConfig = config;
            try
            {
                new RiseAndFallModeConfig();
                config.RiseAndFallMode = (int)RiseType.RiseFallModeType.OpenPrice;
                ChartConfigManager.ExecuteEvent(ChartConfigEunm.RiseAndFallMode);
                Assert.Equal(RiseType.RiseFallModeType.OpenPrice, RiseType.ShowRiseType);

                config.RiseAndFallMode = (int)RiseType.RiseFallModeType.ClosingPrice;
                ChartConfigManager.ExecuteEvent(ChartConfigEunm.RiseAndFallMode);
                Assert.Equal(RiseType.RiseFallModeType.ClosingPrice, RiseType.ShowRiseType);
            }
            finally
            {
                ChartConfigManager.ChartShowConfig = null;
                RiseType.ShowRiseType = before;
            }
        }
    }
}
