using System.Collections.Generic;
using Product.Voyager;
using Weldalio.Indicator;
using Xunit;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// Voyager's AI pattern lines (the indicator objects drawn on the candle chart): only points
    /// whose times parse make a line, so a pattern without any draws nothing.
    /// </summary>
    public class VoyagerPatternDrawTests
    {
        [Fact]
        public void ObjectsWithoutAParseableTimeDrawNothing()
        {
            var objects = new List<IndicatorObject>
            {
                new IndicatorObject { Type = "polyline", Points = new List<List<object>> { new List<object> { "no time", 12.5 }, new List<object> { "", 13 } } },
                new IndicatorObject { Type = "hline" },
                new IndicatorObject { Type = "circle", Value = 3 }
            };

            var result = DrawLineService.AddDrawLineByDataAsync(objects, "三角形", "20240101", "20240131").Result;

            Assert.NotNull(result);
            Assert.Equal(0, result.TotalCount);
        }
    }
}
