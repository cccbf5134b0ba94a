using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The level-2 order queue's side (EntrustTypeExtension): the buy side has its own label,
    /// colour and request type; the sell side and the delegated orders take the sell ones.
    /// </summary>
    public class EntrustTypeTests
    {
        [Fact]
        public void Buy_has_its_own_label_colour_and_request_and_every_other_side_takes_the_sell_ones()
        {
            Assert.Equal(("Level2OneByTenWidget.WeiBuy", "Brush.Red6", 1),
                (EntrustType.Buy.GetNameKey(), EntrustType.Buy.GetForeColorKey(), EntrustType.Buy.GetRequestType()));
            foreach (var side in new[] { EntrustType.Sell, EntrustType.Delegate })
                Assert.Equal(("Level2OneByTenWidget.WeiSell", "Brush.Green6", 2),
                    (side.GetNameKey(), side.GetForeColorKey(), side.GetRequestType()));
        }
    }
}
