/*
 * Declares an internal Button subclass whose constructor adds nothing to the base.
 */
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    class WeldalioLinkButton : Button
    {
        public WeldalioLinkButton()
        {
        }
    }
}
