using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Xunit;
using sort_order = Weldalio.Core.SortOrder;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The ranking widgets' sort request arguments (041's sort_args with the SDK's sort_order names,
    /// which SecurityRankWidget builds for each page of its ranking).
    /// </summary>
    public class RankSortArgsTests
    {
        private sealed class Verifyable : IVerifyable
        {
            public bool IsBad { get; set; }
        }

        [Fact]
        public void RankingOrdersAreSentAsTheirLetter()
        {
            Assert.Equal("D", sort_order_converter.to_string(sort_order.ds));
            Assert.Equal("A", sort_order_converter.to_string(sort_order.as_));
            // Any order but ascending is sent as descending.
            Assert.Equal("D", sort_order_converter.to_string(sort_order.none));
        }

        [Fact]
        public void ArgsTakeTheThirdValueAsCountAndAreBadOnNegativeRangesOrABadField()
        {
            var args = sort_args.make_sort_args(20, 10, sort_order.ds, new Verifyable());
            Assert.Equal(20, args.begin);
            Assert.Equal(10, args.count);
            Assert.False(args.IsBad);

            Assert.True(sort_args.make_sort_args(-1, 10, sort_order.ds, new Verifyable()).IsBad);
            Assert.True(sort_args.make_sort_args(0, -1, sort_order.ds, new Verifyable()).IsBad);
            Assert.True(sort_args.make_sort_args<Verifyable>(0, 10, sort_order.ds, null).IsBad);
            Assert.True(sort_args.make_sort_args(0, 10, sort_order.ds, new Verifyable { IsBad = true }).IsBad);
        }
    }
}
