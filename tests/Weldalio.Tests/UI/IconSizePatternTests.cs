using System;
using System.Linq;
using Weldalio.UI.Controls;
using Xunit;

namespace Weldalio.Tests.UI
{
    public class IconSizePatternTests
    {
        private static double SideOf(string name) =>
            IconSizePatterns.Sides[(IconSizePattern)Enum.Parse(typeof(IconSizePattern), name)];

        [Fact]
        public void AnIconSizeIsLookedUpByItsPatternName()
        {
            Assert.Equal(12, SideOf("Small"));
            Assert.Equal(32, SideOf("DialogPrompt"));
            Assert.Equal(24, SideOf("Size24"));
            // the icon then takes its drawing's own size
            Assert.True(double.IsNaN(SideOf("Adaptive")));
            // the icons index the table when a pattern is set: every pattern is in it
            Assert.Empty(Enum.GetValues(typeof(IconSizePattern)).Cast<IconSizePattern>().Except(IconSizePatterns.Sides.Keys));
        }
    }
}
