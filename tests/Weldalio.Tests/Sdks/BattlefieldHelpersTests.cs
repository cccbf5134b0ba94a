using Battlefield.Core;
using Xunit;

namespace Weldalio.Tests.Sdks
{
    /// <summary>
    /// The helpers that password hashing and the merging of realtime subscriptions rest on.
    /// </summary>
    public class BattlefieldHelpersTests
    {
        [Fact]
        public void Md5IsUpperCaseHexOfTheUtf8Text()
        {
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Helpers.GetMD5String("abc"));
        }

        [Fact]
        public void SubsetNeedsEveryItemInTheOtherSet()
        {
            Assert.True(new[] { 2, 1 }.IsSubset(new[] { 1, 2, 3 }));
            Assert.False(new[] { 1, 4 }.IsSubset(new[] { 1, 2, 3 }));
            Assert.True(new int[0].IsSubset(new[] { 1 }));
        }
    }
}
