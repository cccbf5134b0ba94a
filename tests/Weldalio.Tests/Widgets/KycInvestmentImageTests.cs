using System.Collections.Generic;
using Weldalio.Widgets;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The KYC investment-image editor's label for the multi-choice finance experience: the last
    /// checked option of the group names the level; "none bought" (outside the group) is the newcomer.
    /// </summary>
    public class KycInvestmentImageTests
    {
        [Fact]
        public void FinanceExperienceLabelFollowsTheLastCheckedOption()
        {
            var name = ImageData.MultiKycMapping[LabelType.FinacialExperience];

            Assert.Equal(string.Empty, name(new List<string>()));
            Assert.Equal("理财新人", name(new List<string> { "都没买过" }));
            Assert.Equal("投资新秀", name(new List<string> { "买过基金" }));
            Assert.Equal("理财行家", name(new List<string> { "买过基金", "炒过股票" }));
            Assert.Equal("资深投资", name(new List<string> { "炒过股票", "其他投资" }));
        }
    }
}
