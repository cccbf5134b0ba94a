using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Weldalio.Sdk.Util;
using Weldalio.UI;

namespace Weldalio.Sdk
{
    /// <summary>Visual and logical tree searches, under the names the SDK's callers use.</summary>
    public static partial class Helpers
    {
        /// <summary>The closest visual ancestor of the type, the element itself excluded; null when none.</summary>
        public static T get_nearest_parent_with_type<T>(DependencyObject child) where T : class
            => child?.get_nearest_parent_with_type<T>();

        public static T GetNearestParentWithType<T>(this DependencyObject child) where T : class
            => get_nearest_parent_with_type<T>(child);

        public static T FindVisualParent<T>(DependencyObject child) where T : class
            => get_nearest_parent_with_type<T>(child);

        /// <summary>The farthest visual ancestor of the type; null when none.</summary>
        public static T get_topmost_parent_with_type<T>(DependencyObject child) where T : class
        {
            T topmost = null;
            for (var parent = get_nearest_parent_with_type<T>(child); parent != null; parent = get_nearest_parent_with_type<T>(parent as DependencyObject))
                topmost = parent;
            return topmost;
        }

        public static IEnumerable<T> FindVisualParents<T>(this DependencyObject obj) where T : class
            => VirtualTreeHelpers.FindVisualParents<T>(obj);

        /// <summary>The logical ancestors of the type, nearest first, the element itself excluded.</summary>
        public static IEnumerable<T> FindLogivalParents<T>(this DependencyObject obj) where T : class
        {
            for (var parent = obj == null ? null : LogicalTreeHelper.GetParent(obj); parent != null; parent = LogicalTreeHelper.GetParent(parent))
            {
                if (parent is T found)
                    yield return found;
            }
        }

        /// <summary>The closest logical ancestor of the type (a menu item finds its ContextMenu); null when none.</summary>
        public static T get_nearest_logical_parent_with_type<T>(DependencyObject child) where T : class
        {
            for (var parent = child == null ? null : LogicalTreeHelper.GetParent(child); parent != null; parent = LogicalTreeHelper.GetParent(parent))
            {
                if (parent is T found)
                    return found;
            }
            return null;
        }

        public static T GetNearestLogicalParentWithType<T>(this DependencyObject child) where T : class
            => get_nearest_logical_parent_with_type<T>(child);

        public static IEnumerable<T> find_visual_children<T>(DependencyObject root) where T : class
            => VisualTreeHelperExtension.find_visual_children<T>(root);

        public static List<T> FindVisualChildren<T>(DependencyObject root) where T : class
            => VirtualTreeHelpers.FindVisualChildren<T>(root).ToList();

        /// <summary>Visual descendants of the type, not looking inside DataGrids.</summary>
        public static IEnumerable<T> find_visual_Wiget_children<T>(DependencyObject root) where T : class
            => WindowsControlCenter.find_visual_Wiget_children<T>(root);

        public static T get_first_visual_child<T>(DependencyObject root) where T : class
            => VirtualTreeHelpers.GetFirstVisualChild<T>(root);

        public static T GetFirstVisualChild<T>(this DependencyObject root) where T : class
            => VirtualTreeHelpers.GetFirstVisualChild<T>(root);

        public static IEnumerable<T> find_logic_children<T>(DependencyObject root) where T : class
            => WindowsControlCenter.find_logic_children<T>(root);

        public static IEnumerable<T> FindLogicChildren<T>(this DependencyObject root) where T : class
            => LogicTreeHelpers.FindLogicChildren<T>(root);

        /// <summary>Logical descendants of the type, not looking inside DataGrids.</summary>
        public static IEnumerable<T> find_logic_Wiget__children<T>(DependencyObject root) where T : class
            => LogicTreeHelpers.FindLogicWigetChildren<T>(root);

        /// <summary>The extension form of <see cref="find_logic_Wiget__children{T}"/>.</summary>
        public static IEnumerable<T> FindLogicWigetChildren<T>(this DependencyObject root) where T : class
            => LogicTreeHelpers.FindLogicWigetChildren<T>(root);

        /// <summary>Adds every visual descendant of the type to the list, depth first; the list is created when null
        /// (016's chart settings panel hands in its unset lists), as VirtualTreeHelpers.FindChildControl does.</summary>
        public static void FindChildControl<T>(this DependencyObject parent, ref List<T> list) where T : DependencyObject
            => (list = list ?? new List<T>()).AddRange(VirtualTreeHelpers.FindVisualChildren<T>(parent));

        /// <summary>The element under the mouse, or its closest visual ancestor of the type; null when none.</summary>
        public static T GetElementUnderMouse<T>() where T : class
        {
            var element = Mouse.DirectlyOver as DependencyObject;
            return element as T ?? get_nearest_parent_with_type<T>(element);
        }

        public static Window get_window(DependencyObject element) => element == null ? null : Window.GetWindow(element);
    }
}
