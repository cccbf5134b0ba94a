using System.Windows.Controls;
using System.Windows;

namespace Weldalio.UI.Controls
{
    enum ValueDiff
    {
        Equal,
        Rise,
        Fall
    }

    public enum TagType
    {
        Default,
        Period,
        /// <summary>A tag shown as a tab (the period panel's period tags).</summary>
        Tab,
        /// <summary>A tag of a group of which one is chosen at a time (the quotation bar's tags).</summary>
        RadioTab,
        /// <summary>A chart's title tag (the chart grid's period title).</summary>
        ChartTitleTag,
        /// <summary>A tag that lights up under the mouse (the chart group's period buttons).</summary>
        Hover,
        /// <summary>The plain tag, one whose kind nobody set: the chart grid compares its unset tags with it.</summary>
        Normal = Default,
    }

    /// <summary>
    /// Members run from least to most severe, so comparisons rely on this order.
    /// </summary>
    public enum LogLevel
    {
        Ok,
        Prompt,
        Info,
        Warning,
        Error
    }
}
