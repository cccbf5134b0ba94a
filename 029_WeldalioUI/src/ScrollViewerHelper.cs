/*
 * Provides an attached boolean property for ScrollViewer that keeps the view pinned to the bottom
 * as content grows. Turning it on scrolls to the top and subscribes a handler to ScrollChanged.
 * The handler uses the viewer's Tag as a flag: it skips the first event and scrolls on later ones.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI
{
    /// <summary>
    /// Summary description for ScrollViewerHelp
    /// </summary>
    public class ScrollViewerHelper
    {
        private static bool _autoScroll;
        public static readonly DependencyProperty AlwaysScrollToEndProperty =
            DependencyProperty.RegisterAttached("AlwaysScrollToEnd",
            typeof(bool), typeof(ScrollViewerHelper),
            new PropertyMetadata(false, AlwaysScrollToEndChanged));

        private static void AlwaysScrollToEndChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is ScrollViewer scroll)
            {
                // A false value unsubscribes the handler.
                if (e.NewValue is bool value && value)
                {
                    scroll.ScrollToTop();
                    scroll.ScrollChanged += ScrollChanged;
                }
                else
                {
                    scroll.ScrollChanged -= ScrollChanged;
                }
            }
            else
            {
                // Setting the property on any other element throws when the value changes.
                throw new InvalidOperationException("The attached AlwaysScrollToEnd property can only be applied to ScrollViewer instances.");
            }
        }

        public static bool GetAlwaysScrollToEnd(ScrollViewer scroll)
        {
            if (scroll == null)
            {
                throw new ArgumentNullException("scroll");
            }

            return (bool)scroll.GetValue(AlwaysScrollToEndProperty);
        }

        public static void SetAlwaysScrollToEnd(ScrollViewer scroll, bool alwaysScrollToEnd)
        {
            if (scroll == null)
            {
                throw new ArgumentNullException("scroll");
            }

            scroll.SetValue(AlwaysScrollToEndProperty, alwaysScrollToEnd);
        }

        private static void ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (sender is ScrollViewer scroll)
            {
                if (scroll.Tag != null)
                {
                    // The view jumps only when the content height grows. Shrinking content or user
                    // scrolling leaves the position alone.
                    if (e.ExtentHeightChange > 0)
                    {
                        scroll.ScrollToVerticalOffset(scroll.ExtentHeight);
                    }
                }
                else
                {
                    // The viewer counts as initialised once Tag is non-null. A Tag set elsewhere
                    // therefore means the first event is not skipped.
                    scroll.Tag = "InitFinish";
                }
            }
        }
    }
}
