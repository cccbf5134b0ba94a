/*
 * Outcome level of a message tip: success, warning or error.
 */
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.CompositeControl
{
    public enum MessageTipType
    {
        Success,
        Warn,
        Error,
    }
}
