using System.Linq;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The guest prompt that DanmakuController (and the other guest-only features) shows: its
    /// message is cut into plain and highlighted pieces, the longer word winning where two start
    /// at one place, and a message without highlights stays one plain piece.
    /// </summary>
    public class GuestPromptTests
    {
        [Fact]
        public void MessagePiecesMarkTheHighlightedWords()
        {
            var pieces = Helpers.SplitHighlights("L2云端版在您注册登录后方可购买使用L2哦", new[] { "L2", "L2云端版" });
            Assert.Equal(new[] { "L2云端版", "在您注册登录后方可购买使用", "L2", "哦" }, pieces.Select(p => p.text).ToArray());
            Assert.Equal(new[] { true, false, true, false }, pieces.Select(p => p.highlighted).ToArray());

            var plain = Helpers.SplitHighlights("您好", null);
            Assert.Equal(("您好", false), plain.Single());
            Assert.Empty(Helpers.SplitHighlights(null, new[] { "x" }));
        }
    }
}
