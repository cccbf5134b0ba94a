using System.Linq;
using PrefabComponent.Business;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Xunit;

namespace Weldalio.Tests.Plugins
{
    /// <summary>
    /// The limit-up intensity plug-in's cards (LimitUpIntensityViewModel): a limit-up statistics reply shown as
    /// today's and yesterday's counts and sealing rates, "--" where the reply has no figure.
    /// </summary>
    public class LimitUpIntensityViewModelTests
    {
        private sealed class Day : ILimitInfo
        {
            public double FaledLimitCount { get; set; } = double.NaN;
            public double ToLimitPriceCount { get; set; } = double.NaN;
            public double HistoryLimitPriceCount { get; set; } = double.NaN;
            public double lockingRate { get; set; } = double.NaN;
        }

        private sealed class TwoDays : ILimitTwoDayInfo
        {
            public ILimitInfo Today { get; set; }
            public ILimitInfo Yesterday { get; set; }
        }

        private sealed class Statistics : ILimitUpAndLimitDownStatistics
        {
            public ILimitTwoDayInfo LimitUpInfo { get; set; }
            public ILimitTwoDayInfo LimitDownInfo { get; set; }
        }

        [Fact]
        public void ReplyFillsTodayAndYesterdayOfEachCard()
        {
            var vm = new LimitUpIntensityViewModel();
            int changed = 0;
            vm.CardsChanged += (sender, e) => changed++;

            vm.Show(new Statistics
            {
                LimitUpInfo = new TwoDays { Today = new Day { ToLimitPriceCount = 52, FaledLimitCount = 7, lockingRate = 0.734 }, Yesterday = new Day { ToLimitPriceCount = 40 } },
                LimitDownInfo = new TwoDays { Today = new Day { ToLimitPriceCount = 3, lockingRate = 0.5 } },
            });

            Assert.Equal(new[] { "52", "73%", "7", "3", "50%", "--" }, vm.Cards.Select(card => card.CurrentData));
            Assert.Equal(new[] { "40", "--", "--", "--", "--", "--" }, vm.Cards.Select(card => card.YesterdayData));
            Assert.Equal(1, changed);
        }
    }
}
