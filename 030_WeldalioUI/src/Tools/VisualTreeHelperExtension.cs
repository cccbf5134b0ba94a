/*
 * Walks the WPF visual tree. One method lazily yields all descendants of a type in depth-first
 * order, and the other climbs parents recursively to the nearest ancestor of a type, returning
 * null if there is none.
 */
using System.Collections.Generic;
using System.Windows;

namespace Weldalio.UI.Tools;

public static class VisualTreeHelperExtension
{
  public static IEnumerable<T> find_visual_children<T>(DependencyObject root_object) where T : class
  {
    // A null root yields nothing.
    if (root_object != null)
    {
      int children_count = System.Windows.Media.VisualTreeHelper.GetChildrenCount(root_object);

      for (int i = 0; i < children_count; ++i)
      {
        DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(root_object, i);

        // A match is yielded and still searched, so nested matches come after their container
        // (pre-order).
        if (child is T)
          yield return child as T;

        foreach (T result in find_visual_children<T>(child))
          yield return result;
      }
    }
  }

  public static parent_type get_nearest_parent_with_type<parent_type>(DependencyObject child) where parent_type : class
  {
    DependencyObject parent;

    // GetParent throws InvalidOperationException for objects that are not visuals, and that case
    // is treated as having no parent.
    try
    {
      parent = System.Windows.Media.VisualTreeHelper.GetParent(child);
    }
    catch (System.InvalidOperationException)
    {
      return default(parent_type);
    }

    //we've reached the end of the tree
    if (parent == null)
      return default(parent_type);

    if (parent is parent_type)
      return parent as parent_type;

    // Recursion depth equals the distance to the root, and null comes back when no ancestor
    // matches.
    var result = get_nearest_parent_with_type<parent_type>(parent);

    if (result != null)
      return result;

    return default(parent_type);
  }
}
