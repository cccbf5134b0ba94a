using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// The expander the watch-assist scope lists use (a check box as header, the items below);
    /// like WeldalioControlExpander, a type of its own that styles can target.
    /// </summary>
    public class ExpanderEx : Expander
    {
    }
}
