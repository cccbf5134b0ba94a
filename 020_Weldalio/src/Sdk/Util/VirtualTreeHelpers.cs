/*
 * Static helpers that search a WPF visual tree through VisualTreeHelper. They search downward from
 * a root for descendants of a type, a focused element or a focusable element, or upward for
 * ancestors of a type. The downward searches walk children depth-first in index order and test
 * each child before descending into it, so the first hit is the earliest match in tree order.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System;

namespace Weldalio.Sdk.Util
{
    /// <summary>
    /// 可视化树帮助类
    /// </summary>
    public class VirtualTreeHelpers
    {
        private VirtualTreeHelpers() { }

        /// <summary>
        /// Returns the first descendant that is a T, or null when root_object is null or nothing
        /// matches. For example, in a Grid holding a Border that wraps a TextBox, followed by a
        /// second TextBox, the search returns the TextBox inside the Border.
        /// </summary>
        public static T GetFirstVisualChild<T>(DependencyObject root_object) where T : class
        {
            if (root_object != null)
            {
                int children_count = VisualTreeHelper.GetChildrenCount(root_object);

                for (int i = 0; i < children_count; i++)
                {
                    DependencyObject child_item = VisualTreeHelper.GetChild(root_object, i);
                    if (child_item != null && child_item is T)
                    {
                        return child_item as T;
                    }
                    else
                    {
                        child_item = GetFirstVisualChild<T>(child_item) as DependencyObject;
                        if (child_item != null && child_item is T)
                        {
                            return child_item as T;
                        }
                    }
                }
            }

            return default(T);
        }

        /// <summary>
        /// Uses the same depth-first search, but for Visual types only, and stops at the first
        /// non-null result. Unlike GetFirstVisualChild, there is no null check on parent.
        /// </summary>
        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        /// <summary>
        /// Lazily yields every descendant that is a T in pre-order, including matches nested inside
        /// other matches; a null root yields nothing. The tree is read only as the caller
        /// enumerates.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject root_object) where T : class
        {
            if (root_object != null)
            {
                int children_count = VisualTreeHelper.GetChildrenCount(root_object);
                for (int i = 0; i < children_count; i++)
                {
                    DependencyObject child_item = VisualTreeHelper.GetChild(root_object, i);
                    if (child_item != null && child_item is T)
                    {
                        yield return child_item as T;
                    }
                    foreach (T childOfChild in FindVisualChildren<T>(child_item))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when some descendant of type T has IsFocused set; an unfocused T does
        /// not count, and a null root gives false.
        /// </summary>
        public static bool IsChildExisted<T>(DependencyObject root_object)
            where T : FrameworkElement
        {
            if (root_object != null)
            {
                bool result = false;
                int children_count = VisualTreeHelper.GetChildrenCount(root_object);
                for (int i = 0; i < children_count; i++)
                {
                    DependencyObject child_item = VisualTreeHelper.GetChild(root_object, i);
                    if (child_item != null && child_item is T && (child_item as T).IsFocused)
                    {
                        return true;
                    }
                    result = result || IsChildExisted<T>(child_item);
                    if (result == true)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first descendant UIElement whose Focusable is true, or null. Only Focusable
        /// is checked, so the element found may be disabled or hidden.
        /// </summary>
        public static UIElement FindFocusableControl(DependencyObject root_object)
        {
            if (root_object != null)
            {
                int children_count = VisualTreeHelper.GetChildrenCount(root_object);
                for (int i = 0; i < children_count; i++)
                {
                    DependencyObject child_item = VisualTreeHelper.GetChild(root_object, i);
                    if (child_item != null)
                    {
                        if (child_item is UIElement)
                        {
                            if ((child_item as UIElement).Focusable == true)
                            {
                                return child_item as UIElement;
                            }
                        }
                    }
                    UIElement ret = FindFocusableControl(child_item);
                    if (ret != null)
                    {
                        return ret;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Like FindVisualChildren, except that DataGrid children of root_object are skipped along
        /// with their subtrees, even when T matches DataGrid. This skip applies only at the first
        /// level: deeper levels go through FindVisualChildren, which descends into any DataGrid
        /// lower down.
        /// </summary>
        public static IEnumerable<T> FindVisualWigetChildren<T>(DependencyObject root_object) where T : class
        {
            if (root_object != null)
            {
                int children_count = VisualTreeHelper.GetChildrenCount(root_object);
                for (int i = 0; i < children_count; i++)
                {
                    DependencyObject child_item = VisualTreeHelper.GetChild(root_object, i);
                    if(child_item != null && child_item is DataGrid)
                    {
                        // 避免死循环
                        // 暂时没有情况需要查找DataGrid的子Widget
                        continue;
                    }
                    if (child_item != null && child_item is T)
                    {
                        yield return child_item as T;
                    }
                    foreach (T childOfChild in FindVisualChildren<T>(child_item))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Collects each ancestor of obj that is a T, ordered from the nearest parent up to the
        /// root, by recursing on GetParent until it returns null. An obj with no parent gives an
        /// empty list.
        /// </summary>
        public static IEnumerable<T> FindVisualParents<T>(DependencyObject obj) where T : class
        {
            try
            {
                List<T> parents = new List<T>();

                var frist_parent = VisualTreeHelper.GetParent(obj);

                if (frist_parent != null && frist_parent is T)
                {
                    parents.Add(frist_parent as T);

                    IEnumerable<T> temp = FindVisualParents<T>(frist_parent);

                    if (temp != null)
                    {
                        parents.AddRange(temp);
                    }
                }
                else if (frist_parent != null)
                {
                    IEnumerable<T> temp = FindVisualParents<T>(frist_parent);
                    if (temp != null)
                    {
                        parents.AddRange(temp);
                    }
                }

                return parents;

            }
            catch (Exception)
            {
                // An exception at this level returns null. A failing recursive call returns null
                // to its caller, which skips the AddRange and keeps what it already collected, so
                // the result can be partial.
                return null;
            }

        }
    }

}
