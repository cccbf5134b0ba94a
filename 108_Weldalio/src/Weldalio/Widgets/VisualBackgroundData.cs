/*
 * JSON shapes for chart background data: VisualBackgroundData holds a key, benchmark, total count,
 * an optimal min/max interval, line entries and a point list as arrays of float arrays.
 * VisualBackgroundOptional maps a separate set of min/max, left/right and step fields, all floats.
 */
using System.Text.Json.Serialization;

namespace Weldalio.Widgets
{
    public class VisualBackgroundData
    {
        [JsonPropertyName("key")]
        public string Key { get; set; }

        [JsonPropertyName("benchmark")]
        public string Benchmark { get; set; }

        [JsonPropertyName("total_number")]
        public int TotalNumber { get; set; }

        [JsonPropertyName("optimal_interval")]
        public VisualBackgroundOptimal OptimalInterval { get; set; }

        [JsonPropertyName("lines")]
        public VisualBackgroundLine[] Lines { get; set; }

        /// <summary>
        /// Jagged array: each inner array may have its own length, and a JSON null leaves the outer
        /// or an inner entry null.
        /// </summary>
        [JsonPropertyName("point_list")]
        public float[][] PointList { get; set; }
    }

    public class VisualBackgroundOptimal
    {
        [JsonPropertyName("min_value")]
        public float MinValue { get; set; }

        [JsonPropertyName("max_value")]
        public float MaxValue { get; set; }
    }
    /// <summary>
    /// Every field is a float, including the counts, so fractional JSON numbers deserialize without
    /// error.
    /// </summary>
    public class VisualBackgroundOptional
    {
        [JsonPropertyName("left_count")]
        public float LeftCount { get; set; }

        [JsonPropertyName("right_count")]
        public float RightCount { get; set; }

        [JsonPropertyName("min_value")]
        public float MinValue { get; set; }

        [JsonPropertyName("max_value")]
        public float MaxValue { get; set; }

        [JsonPropertyName("max_step_times")]
        public float MaxStepTimes { get; set; }

        [JsonPropertyName("min_step_times")]
        public float MinStepTimes { get; set; }

        [JsonPropertyName("left_point")]
        public float LeftPoint { get; set; }

        [JsonPropertyName("right_point")]
        public float RightPoint { get; set; }
    }
}
