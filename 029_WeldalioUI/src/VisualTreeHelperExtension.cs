/*
 * Visual-tree helpers: a lazy, recursive downward search for descendants of a type, and an upward
 * walk that returns the nearest ancestor of a type or null.
 */
using Weldalio.UI;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Weldalio.UI
{
    public static class VisualTreeHelperExtension
    {
        public static IEnumerable<T> find_visual_children<T>(DependencyObject root_object) where T:class
        {
            if (root_object != null)
            {
                var children_count = VisualTreeHelper.GetChildrenCount(root_object);
                // Depth-first pre-order: each matching child is yielded before its own
                // descendants, and nested iterators are built level by level as the caller
                // enumerates.
                for (var i = 0; i < children_count; i ++)
                {
                    var child = VisualTreeHelper.GetChild(root_object,i);
                    if(child !=null&& child is T)
                    {
                        yield return child as T;
                    }
                    foreach (var childOfChild in find_visual_children<T>(child))
                        yield return childOfChild;
                }
            }
        }

        public static parent_type get_nearest_parent_with_type<parent_type>(this DependencyObject child)where parent_type:class
        {
            DependencyObject parent = null;
            try
            {
                // GetParent throws InvalidOperationException for objects that are not visuals,
                // such as content elements; that case ends the search with null.
                parent = VisualTreeHelper.GetParent(child);
            }
            catch (System.InvalidOperationException)
            {
                return default(parent_type);
            }
           
            if (parent ==null)
            {
                return default(parent_type);
            }
            if(parent is parent_type)
            {
                return parent as parent_type;
            }
            // Recurses one level up; the result, match or null, is returned either way.
            var ret = get_nearest_parent_with_type<parent_type>(parent);
            if (ret != null)
                return ret;

            return default(parent_type);
        }
    }
}
