using System;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The AI pattern reply that the main formula handler and the draw-line service draw: its patterns
    /// filtered by type, each line's style, and its points' times (seconds or milliseconds in Beijing
    /// time, or a date), unreadable times as DateTime.MinValue.
    /// </summary>
    public class AiPatternLinesTests
    {
        private const string Reply = @"{""output"":[
            {""info"":{""pattern_type"":""triangle"",""tendency"":""up"",""start_date"":""20240102"",""end_date"":""20240110""},
             ""lines"":[{""name"":""upper"",""template"":{""styles"":{""line"":{""color"":""#FF0000"",""size"":3}},
                        ""points"":[{""value"":10.5,""timestamp"":""1700000000""},{""value"":11,""timestamp"":""1700000000000""}]}},
                       {""name"":""lower"",""template"":{""points"":[]}}]},
            {""info"":{""pattern_type"":""flag""},""lines"":[]}]}";

        [Fact]
        public void PatternsAndTheirLinesAreReadFromTheReply()
        {
            var all = ParseDrawLineHelper.LoadPatterns(Reply, "all_patterns");
            Assert.Equal(2, all.Count);
            var triangle = Assert.Single(ParseDrawLineHelper.LoadPatterns(Reply, "triangle"));
            Assert.Equal("up", triangle.Tendency);
            Assert.Equal("#FF0000", triangle.Lines[0].Color);
            Assert.Equal(3, triangle.Lines[0].Size);
            Assert.Null(triangle.Lines[1].Color);
            Assert.Equal(2, triangle.Lines[1].Size);
            Assert.Empty(ParseDrawLineHelper.LoadPatterns("not json"));

            var beijing = new DateTime(2023, 11, 15, 6, 13, 20);
            Assert.Equal(beijing, ParseDrawLineHelper.ParseDateTime(triangle.Lines[0].Points[0].Timestamp));
            Assert.Equal(beijing, ParseDrawLineHelper.ParseDateTime(triangle.Lines[0].Points[1].Timestamp));
            Assert.Equal(new DateTime(2024, 1, 2), ParseDrawLineHelper.ParseDateTime(triangle.StartDate));
            Assert.Equal(DateTime.MinValue, ParseDrawLineHelper.ParseDateTime("yesterday-ish"));
            Assert.Equal(DateTime.MinValue, ParseDrawLineHelper.ParseDateTime(""));
        }
    }
}
