/*
 * Adds no members, so it behaves as a plain ToggleButton.
 */
using System.Windows.Controls.Primitives;

namespace Weldalio.UI.Controls
{
    public class ToggleButtonCustom : ToggleButton
    {
    }
}
