/*
 * A ToggleButton subtype with no added behavior or state.
 */
using System.Windows.Controls.Primitives;

namespace Weldalio.UI.Controls
{
    public class ToggleButtonCustom : ToggleButton
    {
        public ToggleButtonCustom() : base() { }
    }
}
