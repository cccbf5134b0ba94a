using Weldalio.Core;
using System.Windows;

namespace Weldalio.Sdk.LineUp
{
    /// <summary>
    /// Display settings for a column shown as text, histogram or heat map.
    /// </summary>
    public interface IVisualData
    {
        /// <summary>
        /// The field whose value is displayed.
        /// </summary>
        Field field { get; set; }

        VisualMenuType VisualType { get; set; }

        /// <summary>
        /// Whether the histogram grows one way or both ways.
        /// </summary>
        HistogramType SupportHistogramType { get; set; }

        HorizontalAlignment HorizontalLayout { get; set; }

        string FillBrushKey { get; set; }

        /// <summary>
        /// Whether the visual is turned on.
        /// </summary>
        bool bEnable { get; set; }

        bool ShowText { get; set; }

        string ForeBrushKey { get; set; }

        /// <summary>
        /// Bar width as a fraction of the available width.
        /// </summary>
        double WidthRatio { get; set; }

        /// <summary>
        /// Split ratio used by the two-way histogram.
        /// </summary>
        double TwoWayRatio { get; set; }

        /// <summary>
        /// Value is drawn relative to the range from MinValue to MaxValue.
        /// </summary>
        double Value { get; set; }

        /// <summary>
        /// MaxValue and MinValue set the scale of the bar.
        /// </summary>
        double MaxValue { get; set; }

        /// <summary>
        /// A range of zero width, where both bounds are equal, gives no usable scale.
        /// </summary>
        double MinValue { get; set; }
    }
}
