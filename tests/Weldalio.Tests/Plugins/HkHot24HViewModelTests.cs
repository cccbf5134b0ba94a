using System.Linq;
using Weldalio.Plugins;
using Weldalio.Plugins.Plugins.HkHot24HMTPlugin;
using Xunit;

namespace Weldalio.Tests.Plugins
{
    /// <summary>The Hong Kong hot list: the replied places in order, their moves in the list, items without a code left out.</summary>
    public class HkHot24HViewModelTests
    {
        [Fact]
        public void RowsFollowThePlacesAndShowTheirMoves()
        {
            var vm = new HkHot24HViewModel();
            vm.Show(new[]
            {
                new AllRankInfoDataItem { Rank = 2, RankChange = -3, Market = "UHKM", Code = "00700" },
                new AllRankInfoDataItem { Rank = 1, RankChange = 4, Market = "UHKM", Code = "09988" },
                new AllRankInfoDataItem { Rank = 3, Market = "UHKM", Code = "" },
                new AllRankInfoDataItem { Rank = 4, Market = "UHKM", Code = "03690" },
            });

            Assert.Equal(new[] { (1, "09988", "↑4", 1), (2, "00700", "↓3", -1), (4, "03690", "-", 0) },
                vm.Rows.Select(row => (row.Rank, row.Security.Code.ToString(), row.ChangeText, row.Direction)));
        }
    }
}
