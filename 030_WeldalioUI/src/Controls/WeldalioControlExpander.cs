/*
 * An Expander subclass that adds nothing beyond a default constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Common;

namespace Weldalio.UI.Controls
{
    public class WeldalioControlExpander : Expander
    {
        public WeldalioControlExpander()
        {
        }
    }
}
