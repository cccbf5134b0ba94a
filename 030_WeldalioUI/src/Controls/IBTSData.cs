/*
 * Exposes a value's foreground brush, settable only during object initialization.
 */
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    public interface IBTSData
    {
        SolidColorBrush ValueForeground { get; init; }
    }
}
