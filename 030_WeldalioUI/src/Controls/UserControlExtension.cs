/*
 * Gives UserControl an extension that takes its Background from a resource key, resolved
 * dynamically so changes to that resource show up.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public static class UserControlExtension
    {
        public static void SetBackgroundKey(this UserControl user_control, string background_key)
        {
            user_control.SetResourceReference(UserControl.BackgroundProperty, background_key);
        }
    }
}
