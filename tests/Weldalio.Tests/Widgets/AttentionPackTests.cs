using System;
using System.Linq;
using Weldalio.Widgets.SeriesPacks;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The attention chart's reply (108 AttentionPack): the days of the block's (or the market's)
    /// key in date order, in 万, a day without a value counting as 0.
    /// </summary>
    public class AttentionPackTests
    {
        [Fact]
        public void DaysAreReadUnderTheKeyInTenThousands()
        {
            const string json = "{\"20240304\":{\"market\":30000,\"885001\":12345},"
                + "\"20240301\":{\"market\":20000,\"885001\":\"\"}}";

            var block = AttentionPack.Parse(json, "885001");
            var market = AttentionPack.Parse(json, "market");

            Assert.Equal(new[] { new DateTime(2024, 3, 1), new DateTime(2024, 3, 4) }, block.Keys.ToArray());
            Assert.Equal(new[] { 0, 1.2345 }, block.Values.ToArray());
            Assert.Equal(new[] { 2.0, 3.0 }, market.Values.ToArray());
            Assert.Throws<FormatException>(() => AttentionPack.Parse("{\"day\":{}}", "market"));
        }
    }
}
