using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.DrawLineLib;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.Sdk;
using ToolType = Weldalio.DrawLineLib.ConfigModels.ToolType;

namespace Product.Voyager
{
    /// <summary>
    /// Draws the lines of AI-recognised patterns on the main candle chart, each line through
    /// <see cref="DrawLineService.AddDrawLineAsync"/>, and gathers their results.
    /// </summary>
    public class ParseDrawLine
    {
        /// <summary>
        /// One drawing per pattern line whose points have times that parse: "polyline" a broken
        /// line through its points, "label" a text, any other ("line", "hline") a segment; a line
        /// the chart does not take adds no result.
        /// </summary>
        public async Task<DrawLineResult> DrawLines(List<JsonAiPattern> patterns, string startDate, string endDate)
        {
            var result = new DrawLineResult();
            LoggerAi.Info($"DrawLines 形态数={patterns?.Count ?? 0}, startDate={startDate}, endDate={endDate}");
            foreach (var pattern in patterns ?? new List<JsonAiPattern>())
            {
                foreach (var line in pattern.Lines)
                {
                    var points = new List<LinePointItem>();
                    foreach (var point in line.Points ?? new List<JsonAiPoint>())
                    {
                        var time = ParseDrawLineHelper.ParseDateTime(point.Timestamp);
                        if (time != DateTime.MinValue)
                        {
                            points.Add(new LinePointItem(time, point.Value, line.Color, line.Size, point.Text ?? ""));
                        }
                    }
                    if (points.Count == 0)
                    {
                        continue;
                    }
                    var drawn = await DrawLineService.AddDrawLineAsync(GetToolType(line.Name), points, line.Size, 0);
                    if (drawn?.Results != null)
                    {
                        result.Results.AddRange(drawn.Results);
                    }
                }
            }
            return result;
        }

        private static ToolType GetToolType(string lineName)
        {
            switch ((lineName ?? string.Empty).ToLowerInvariant())
            {
                case "polyline": return ToolType.BrokenLine;
                case "label": return ToolType.Text;
                default: return ToolType.Line;
            }
        }
    }
}
