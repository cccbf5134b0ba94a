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
        /// <summary>A tag shown as a tab (the period panel's period tags; the next free number).</summary>
        Tab,
        /// <summary>A tag of a group of which one is chosen at a time (the quotation bar's tags; the next free number).</summary>
        RadioTab,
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
