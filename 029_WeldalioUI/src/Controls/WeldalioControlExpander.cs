/*
 * Adds no members, so it behaves as a plain Expander.
 */
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public class WeldalioControlExpander : Expander
    {
    }
}
