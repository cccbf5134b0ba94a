using System.Collections.Generic;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Core;
using Xunit;

namespace Weldalio.Tests.Controls
{
    /// <summary>The option watch board's range filters (OptionWatchBoardCtl reads the bounds its view model keeps).</summary>
    public class OptionWatchFilterTests
    {
        [Fact]
        public void ABoundPastTheOtherIsRefusedAndAnEmptyOneOpensTheRange()
        {
            var model = new OptionWatchViewModel { MaxLeftDaysStr = "30" };
            Assert.Equal(30, model.MaxLeftDays);

            model.MinLeftDaysStr = "40";
            Assert.Equal(("0", 0d, "最小值不能大于最大值！"), (model.MinLeftDaysStr, model.MinLeftDays, model.ErrorMessage));

            model.MinLeftDaysStr = "";
            Assert.Equal(double.MinValue, model.MinLeftDays);
        }

        [Fact]
        public void ThePriceDiffStepIsTheSmallestGapBetweenNumericNeighbours()
        {
            var target = new Security("ZFTS", "STEPTEST");
            OptionCommon.TargetSecurityExePriceListDic[target] = new List<string> { "9", "10", "12" };
            Assert.Equal(1, OptionCommon.GetOptionMinPriceStep(target));
        }
    }
}
