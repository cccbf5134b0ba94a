using System.Linq;
using Weldalio.Widgets.NewWordCloudImage;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The stock pages' word cloud: a security's blocks from the block-names reply, the larger the
    /// more member stocks.
    /// </summary>
    public class WordCloudTagsTests
    {
        [Fact]
        public void The_blocks_of_a_reply_become_tags_heaviest_first_without_the_ones_the_cloud_cannot_size()
        {
            var tags = SecurityBlockTags.Parse("1,银行,URFI881155,42,1;0,,,0;;2, 沪股通 ,,900,0;3,新概念,,1,3;4,,,80,3;5,坏数,,x,3;6,银行,,40,1");

            Assert.Equal(new[] { "沪股通", "银行" }, tags.Select(t => t.Tag).ToArray());
            Assert.Equal(new[] { 900d, 42d }, tags.Select(t => t.Weight).ToArray());
            Assert.Empty(SecurityBlockTags.Parse(null));
        }
    }
}
