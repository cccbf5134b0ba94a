/*
 * An empty user control that adds nothing to UserControl.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace Weldalio.Widgets
{
    public class SystemAppControl : UserControl
    {
    }
}
