using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The indicator combination card marks a sub-chart indicator as paid when only the Level-2 list of
    /// sub-chart indicators holds it (the two drawn from the paid Level-2 data).
    /// </summary>
    public class IndicatorChargeTests
    {
        [Fact]
        public void OnlyTheLevel2OnlyIndicatorsArePaid()
        {
            var instance = system_variable_instance.instance;

            Assert.True(instance.IsCharge(IndicatorKeys.CandleFundBarginHuntingPack));
            Assert.True(instance.IsCharge(IndicatorKeys.CandleCapitalWarehousePack));
            // In both lists, only in the Level-1 list, or in neither: free.
            Assert.False(instance.IsCharge(IndicatorKeys.CandleMacdPack));
            Assert.False(instance.IsCharge(IndicatorKeys.candle_volume_pack));
            Assert.False(instance.IsCharge("UserPack"));
        }
    }
}
