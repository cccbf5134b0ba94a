using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.Widgets.StarSkyChart;
using Weldalio.Widgets.StarSkyChart.Dto;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The star-sky chart's legend bands and bubble sizes (ColorBarManager, the logic under
    /// StarsSkyPictureWidget).
    /// </summary>
    public class StarSkyColorBarTests
    {
        private static double[] Edges(List<ColorBarItem> bands) => bands.Select(b => b.Max).ToArray();

        [Fact]
        public void PositiveRangeGivesFiveRedBandsEndingAtTheMaximum()
        {
            var bands = ColorBarManager.GetColorBarItems(StarSkyMenuType.RisePercentage, 10, 0);

            Assert.Equal(new[] { 2d, 4, 6, 8, 10 }, Edges(bands));
            Assert.Equal(new[] { BrushKeys.Red10, BrushKeys.Red9, BrushKeys.Red8, BrushKeys.Red7, BrushKeys.Red6 },
                bands.Select(b => b.ColorKey));
        }

        [Fact]
        public void NegativeRangeIsGreenAndSizeTypesAreBlue()
        {
            Assert.All(ColorBarManager.GetColorBarItems(StarSkyMenuType.NetProfit, -1, -6),
                b => Assert.StartsWith("Brush.Green", b.ColorKey));
            var blue = ColorBarManager.GetColorBarItems(StarSkyMenuType.MarketValue, 7, 2);
            Assert.Equal(new[] { 3d, 4, 5, 6, 7 }, Edges(blue));
            Assert.All(blue, b => Assert.StartsWith("Brush.Blue", b.ColorKey));
        }

        [Theory]
        // Spans of similar size: 3 green and 4 red bands, or 4 and 3, with an edge at zero.
        [InlineData(6, -3, 3, 4)]
        [InlineData(3, -6, 4, 3)]
        // The positive side three times wider or more: 2 green, 5 red.
        [InlineData(9, -3, 2, 5)]
        // The negative side three times wider or more: 5 green, 2 red.
        [InlineData(1, -4, 5, 2)]
        public void MixedSignsSplitTheBandsAtZeroByTheSpansRatio(double max, double min, int green, int red)
        {
            var bands = ColorBarManager.GetColorBarItems(StarSkyMenuType.PERatio, max, min);

            Assert.Equal(green, bands.Count(b => b.ColorKey.StartsWith("Brush.Green")));
            Assert.Equal(red, bands.Count(b => b.ColorKey.StartsWith("Brush.Red")));
            Assert.Equal(0d, bands[green - 1].Max);
            Assert.Equal(max, bands.Last().Max);
        }

        [Fact]
        public void BinaryWileFindsTheFirstEdgeAtOrAboveTheValue()
        {
            var edges = new List<double> { 2, 4, 6, 8, 10 };

            Assert.Equal(2, ColorBarManager.BinaryWile(edges, 0, 4, 5));
            Assert.Equal(4, ColorBarManager.BinaryWile(edges, 0, 4, 99));
            Assert.Equal(3, ColorBarManager.BinaryWile(new List<double> { 1, 1, 1, 1 }, 0, 3, 1));
            Assert.Equal(1, ColorBarManager.BinaryWile(new List<double> { 2, 4, 4, 4, 10 }, 0, 4, 4));
        }

        [Fact]
        public void BubbleSizeGrowsOnlyForTurnoverAndMarketValue()
        {
            var field = new QuoteField(3475914);

            Assert.Equal(10, ColorBarManager.GetSecuritySize((StarSkyMenuType.MarketValue, null), 15, 1, 8));
            Assert.Equal(10, ColorBarManager.GetSecuritySize((StarSkyMenuType.PERatio, field), 15, 1, 8));
            Assert.Equal(10, ColorBarManager.GetSecuritySize((StarSkyMenuType.MarketValue, field), 15, 1, -1));
            // A wide spread maps linearly onto 10..80.
            Assert.Equal(45, ColorBarManager.GetSecuritySize((StarSkyMenuType.MarketValue, field), 15, 1, 8));
            Assert.Equal(80, ColorBarManager.GetSecuritySize((StarSkyMenuType.MarketValue, field), 15, 1, 15));
            // A narrow spread grows by tens of whole multiples of the minimum, capped at 80.
            Assert.Equal(20, ColorBarManager.GetSecuritySize((StarSkyMenuType.ChangeHands, field), 8, 1, 2.7));
            Assert.Equal(10, ColorBarManager.GetSecuritySize((StarSkyMenuType.ChangeHands, field), 8, 1, 1));
        }
    }
}
