using Weldalio.Core;
using Weldalio.Sdk.Misc;
using Xunit;

namespace Weldalio.Tests.Modules
{
    /// <summary>
    /// The old SDK's sort_order (Weldalio.Core's SortOrder under the names the rank and list widgets
    /// use) and its sort arguments (041 Misc/sort_order.cs).
    /// </summary>
    public class SortOrderTests
    {
        [Fact]
        public void RankOrdersAreSentAsAscendingOrDescending()
        {
            Assert.Equal("D", sort_order_converter.to_string(SortOrder.ds));
            Assert.Equal("A", sort_order_converter.to_string(SortOrder.as_));
            Assert.Equal("D", sort_order_converter.to_string(SortOrder.none));
        }

        [Fact]
        public void SortArgsAreBadForNegativeRangesOrNoField()
        {
            Assert.False(sort_args.make_sort_args(0, 20, SortOrder.descending, "rise").IsBad);
            Assert.True(sort_args.make_sort_args(-1, 20, SortOrder.descending, "rise").IsBad);
            Assert.True(sort_args.make_sort_args(0, -1, SortOrder.descending, "rise").IsBad);
            Assert.True(sort_args.make_sort_args<string>(0, 20, SortOrder.descending, null).IsBad);
        }
    }
}
