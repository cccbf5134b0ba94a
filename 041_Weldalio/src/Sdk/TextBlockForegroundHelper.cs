/*
 * Provides an attached property that ties a TextBlock's Foreground to a resource key. A changed
 * key calls SetResourceReference, so the brush is looked up as a dynamic resource and follows
 * later changes to that resource. Elements that are not TextBlocks are ignored, as is a null key,
 * which leaves the earlier reference in place.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk
{
    public static class TextBlockForegroundHelper
    {
        /// <summary>
        /// The empty-string default does not raise the change callback, so Foreground is untouched
        /// until a key is set.
        /// </summary>
        public static readonly DependencyProperty
        SourceResourceKeyProperty = DependencyProperty.RegisterAttached(
        "SourceResourceKey", typeof(object), typeof(TextBlockForegroundHelper),
        new PropertyMetadata(string.Empty, SourceResourceKeyChanged));

        // 颜色资源Key改变后
        private static void SourceResourceKeyChanged(System.Windows.DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            TextBlock source = d as TextBlock;
            if (source != null && e.NewValue != null)
            {
                source.SetResourceReference(TextBlock.ForegroundProperty, e.NewValue);
            }
        }

        public static void SetSourceResourceKey(TextBlock element, object value)
        {
            element.SetValue(SourceResourceKeyProperty, value);
        }

        public static object GetSourceResourceKey(TextBlock element)
        {
            return element.GetValue(SourceResourceKeyProperty);
        }

    }
}
