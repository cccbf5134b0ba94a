/*
 * Gives Separator an extension that ties its Background to a resource key through a dynamic
 * reference that tracks resource changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public static class SeparatorExtension
    {
        public static void SetBackgroundKey(this Separator separator, string background_key)
        {
            separator.SetResourceReference(Separator.BackgroundProperty, background_key);
        }
    }
}
