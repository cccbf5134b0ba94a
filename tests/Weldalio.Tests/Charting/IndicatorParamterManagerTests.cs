using System.Collections.Generic;
using Weldalio.Sdk;
using Weldalio.Util;
using Xunit;

namespace Weldalio.Tests.Charting
{
    public class IndicatorParamterManagerTests
    {
        [Fact]
        public void ParametersAreCheckedAgainstTheIndicatorsRanges()
        {
            var manager = IndicatorParamterManager.GetInstance();
            Assert.Equal(new List<int> { 12, 26, 9 }, manager.GetDefaultParam(IndicatorKeys.MacdPack));
            Assert.True(manager.IsParamCorrect(IndicatorKeys.MacdPack, new List<int> { 12, 26, 9 }));
            Assert.False(manager.IsParamCorrect(IndicatorKeys.MacdPack, new List<int> { 12, 26 }));
            Assert.False(manager.IsParamCorrect(IndicatorKeys.MacdPack, new List<int> { 4, 26, 9 }));
            Assert.False(manager.IsParamCorrect("no such pack", new List<int> { 1 }));
        }

        [Fact]
        public void A_pack_with_no_settings_file_name_gives_its_default_parameters()
        {
            var manager = IndicatorParamterManager.GetInstance();

            Assert.Equal(new List<int> { 12, 26, 9 }, manager.GetParamList(IndicatorKeys.MacdPack, Weldalio.Core.Periods.week));
        }
    }
}
