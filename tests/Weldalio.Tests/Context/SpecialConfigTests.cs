using Weldalio.Context.Misc;
using Xunit;
using static Weldalio.Tests.Context.ContextTestSupport;
using SdkFunctions = Weldalio.Sdk.Functions;
using SdkHelpers = Weldalio.Sdk.Helpers;

namespace Weldalio.Tests.Context
{
    /// <summary>
    /// The context's ISpecialConfig reads the product's feature switches, which the SDK keeps
    /// under its own Functions enum.
    /// </summary>
    public class SpecialConfigTests
    {
        [Fact]
        public void ContextSwitchReadsTheProductsSetting()
        {
            var config = Instance<ISpecialConfig>("Weldalio.Context.Misc.SpecialConfig");
            SdkHelpers.SpecialConfigMap[SdkFunctions.Bratenor_Data_Mark] = "True";
            SdkHelpers.SpecialConfigMap[SdkFunctions.Tick] = "500";

            Assert.True(config.GetSpecialConfig(Functions.Bratenor_Data_Mark, false));
            Assert.Equal("500", config.GetSpecialConfig(Functions.Tick, "0"));
            Assert.True(config.GetSpecialConfig(Functions.Notification_Center, true));
        }
    }
}
