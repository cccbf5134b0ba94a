/*
 * Attached property that keeps a ScrollViewer pinned to its bottom as content grows. Setting it to
 * true scrolls to the top and subscribes to ScrollChanged, and setting it to false unsubscribes.
 * The handler uses the viewer's Tag as a first-event marker. The first ScrollChanged only sets
 * Tag, and each later event whose extent height grew jumps to the end.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Tools;

public class ScrollViewerHelper
{
  public static readonly DependencyProperty AlwaysScrollToEndProperty =
        DependencyProperty.RegisterAttached("AlwaysScrollToEnd", typeof(bool), typeof(ScrollViewerHelper),
        new PropertyMetadata(false, AlwaysScrollToEndChanged));

  private static void AlwaysScrollToEndChanged(object sender, DependencyPropertyChangedEventArgs e)
  {
    var scr = sender as ScrollViewer;

    if (scr != null)
    {
      // The callback runs only when the value actually changes, so a repeated true does not
      // subscribe the handler twice.
      if (e.NewValue != null && (bool)e.NewValue)
      {
        scr.ScrollToTop();
        scr.ScrollChanged += ScrollChanged;
      }
      else
      {
        scr.ScrollChanged -= ScrollChanged;
      }
    }
    else
    {
      // Attaching the property to any other element throws as soon as its value changes.
      throw new InvalidOperationException
          ("The attached AlwaysScrollToEnd property can only be applied to ScrollViewer instances.");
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

  /// <summary>
  /// Sets AlwaysScrollToEnd
  /// </summary>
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
    var scr = sender as ScrollViewer;

    if (scr != null)
    {
      // Only null is checked, so a Tag that was already set elsewhere makes even the first event
      // scroll.
      if (scr.Tag == null)
      {
        scr.Tag = "InitFinish";
      }
      else
      {
        if (e.ExtentHeightChange > 0)
        {
          // Passing the full extent height as the offset moves the view to the last page.
          scr.ScrollToVerticalOffset(scr.ExtentHeight);
        }
      }
    }
  }
}
