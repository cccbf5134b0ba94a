using System.Collections.Generic;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// The boss key's text, as the setting box builds it from the held modifiers and the settings
    /// accept it: one or more modifiers, each once, then a single letter or digit.
    /// </summary>
    public class BossKeyTests
    {
        [Fact]
        public void KeyTextIsBuiltFromHeldModifiersAndCheckedBeforeItIsKept()
        {
            var held = new Dictionary<string, bool> { { "SHIFT", false }, { "CTRL", true }, { "ALT", true } };
            Assert.Equal("CTRL + ALT + ", RegisterHotKey.Current.SetHotKey(held));

            Assert.True(RegisterHotKey.Current.BossKeyValid("ALT + Z"));
            Assert.True(RegisterHotKey.Current.BossKeyValid("CTRL + ALT + 9"));
            Assert.False(RegisterHotKey.Current.BossKeyValid("ALT + "));
            Assert.False(RegisterHotKey.Current.BossKeyValid("Z"));
            Assert.False(RegisterHotKey.Current.BossKeyValid("ALT + ALT + Z"));
            Assert.False(RegisterHotKey.Current.BossKeyValid("ALT + F1"));
            Assert.False(RegisterHotKey.Current.BossKeyValid("无"));
        }
    }
}
