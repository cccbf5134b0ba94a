/*
 * Declares two attached properties, each with the static Set/Get pair it needs, so any
 * DependencyObject can carry an animation repeat setting and a loading flag for styles or
 * templates to read. Neither property is registered as inheriting, so a value holds only on the
 * element it was set on.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace Weldalio.UI.Attach
{
    public class WeldalioAnimationElement
    {
        /// <summary>
        /// Defaults to RepeatBehavior.Forever, so an element with nothing set reports endless
        /// repetition rather than a single run.
        /// </summary>
        public static readonly DependencyProperty RepeatBehaviorProperty =
            DependencyProperty.RegisterAttached(nameof(RepeatBehavior),
                typeof(RepeatBehavior),
                typeof(WeldalioAnimationElement),
                new PropertyMetadata(RepeatBehavior.Forever));
        public static void SetRepeatBehavior(DependencyObject element, RepeatBehavior value)
        {
            element.SetValue(RepeatBehaviorProperty, value);
        }
        public static RepeatBehavior GetRepeatBehavior(DependencyObject element)
        {
            return (RepeatBehavior)element.GetValue(RepeatBehaviorProperty);
        }

        public static readonly DependencyProperty IsLoadingProperty =
            DependencyProperty.RegisterAttached("IsLoading",
                typeof(bool),
                typeof(WeldalioAnimationElement),
                new PropertyMetadata(false));
        public static void SetIsLoading(DependencyObject element, bool value)
        {
            element.SetValue(IsLoadingProperty, value);
        }
        public static bool GetIsLoading(DependencyObject element)
        {
            return (bool)element.GetValue(IsLoadingProperty);
        }
    }
}
