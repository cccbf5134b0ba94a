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
        Period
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
