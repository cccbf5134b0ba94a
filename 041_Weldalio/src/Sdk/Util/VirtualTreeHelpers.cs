/*
 * Searches the WPF visual tree around an element with VisualTreeHelper. The downward searches go
 * depth first: they check a child before recursing into it and finish that subtree before the next
 * sibling, so the first match is the first in that pre-order. FindVisualParents instead climbs
 * from an element through its parents. Some methods return the first match and others stream or
 * collect every match, and the private constructor keeps the class from being instantiated.
 */
using Weldalio.Sdk.Apm;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.Sdk.Util
{
    public class VirtualTreeHelpers
    {
        private VirtualTreeHelpers() { }
        public static T GetFirstVisualChild<T>(DependencyObject root_object)
         where T : class
        {
            if (root_object != null)
            {
                int child_count = VisualTreeHelper.GetChildrenCount(root_object);

                for (int i = 0; i < child_count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(root_object, i);

                    if (child != null && child is T)
                    {
                        return (child as T);
                    }

                    // Recurses into the child; a non-null result already has type T, so it is
                    // returned before later siblings are looked at.
                    child = GetFirstVisualChild<T>(child) as DependencyObject;
                    if (child != null && child is T)
                    {
                        return (child as T);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same pre-order search as GetFirstVisualChild but typed on Visual: each child is cast to
        /// Visual, and default(T), which is null, comes back when nothing matches.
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
        /// Lazily yields every descendant of type T in pre-order; nothing is walked until the
        /// result is enumerated, and a null root yields nothing.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject root_object)
         where T : class
        {

            if (root_object == null)
            {
                yield break;
            }

            int child_count = VisualTreeHelper.GetChildrenCount(root_object);
            for (int i = 0; i < child_count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(root_object, i);

                if (child != null && child is T)
                {
                    yield return (child as T);
                }

                foreach (T desc in FindVisualChildren<T>(child))
                {
                    yield return desc;
                }
            }
        }

        /// <summary>
        /// Returns true only when some descendant of type T currently has keyboard focus
        /// (IsFocused); an unfocused T does not count, and the search stops at the first hit.
        /// </summary>
        public static bool IsChildExisted<T>(DependencyObject root_object) where T : FrameworkElement
        {
            if (root_object != null)
            {
                bool ischildexisted = false;
                int child_count = VisualTreeHelper.GetChildrenCount(root_object);
                for (int i = 0; i < child_count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(root_object, i);

                    if (child != null && child is T && ((child as FrameworkElement).IsFocused))
                    {
                        return true;
                    }

                    ischildexisted = ischildexisted || IsChildExisted<T>(child);
                    if (ischildexisted)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first descendant in pre-order whose Focusable is true, or null when there is
        /// none or the root is null; a null child is handed to the recursion, which returns null
        /// for it.
        /// </summary>
        public static UIElement FindFocusableControl(DependencyObject root_object)
        {
            if (root_object != null)
            {
                int child_count = VisualTreeHelper.GetChildrenCount(root_object);
                for (int i = 0; i < child_count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(root_object, i);
                    if (child != null)
                    {
                        var uiElement = child as UIElement;
                        if (uiElement != null && uiElement.Focusable)
                        {
                            return child as UIElement;
                        }
                    }
                    var uiChildElement = FindFocusableControl(child);
                    if (uiChildElement != null)
                    {
                        return uiChildElement;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Like FindVisualChildren, but direct children of the root that are DataGrids are skipped
        /// together with their subtrees. Deeper levels are searched with FindVisualChildren, which
        /// does not skip DataGrids, so a DataGrid below a direct child is still entered.
        /// </summary>
        public static IEnumerable<T> FindVisualWigetChildren<T>(DependencyObject root_object) where T : class
        {
            if (root_object == null)
            {
                yield break;
            }

            int child_count = VisualTreeHelper.GetChildrenCount(root_object);
            for (int i = 0; i < child_count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(root_object, i);
                if (child == null || !(child is DataGrid))
                {
                    if (child != null && child is T)
                    {
                        yield return (child as T);
                    }

                    foreach (T desc in FindVisualChildren<T>(child))
                    {
                        yield return desc;
                    }
                }
            }
        }

        /// <summary>
        /// Collects every ancestor of type T, nearest first, by recursing from each parent up to
        /// the root, where GetParent returns null and the list ends.
        /// </summary>
        public static IEnumerable<T> FindVisualParents<T>(DependencyObject obj) where T : class
        {
            try
            {
                List<T> list = new List<T>();
                DependencyObject parent = VisualTreeHelper.GetParent(obj);
                if (parent != null && parent is T)
                {
                    list.Add(parent as T);
                    IEnumerable<T> moreObject = FindVisualParents<T>(parent);
                    if (moreObject != null)
                    {
                        list.AddRange(moreObject);
                    }
                }
                else if (parent != null)
                {
                    IEnumerable<T> moreObject = FindVisualParents<T>(parent);
                    if (moreObject != null)
                    {
                        list.AddRange(moreObject);
                    }

                }
                return list;
            }
            catch(Exception)
            {
                // Any exception during the climb, for example from GetParent, makes this level
                // return null, and the level above then adds nothing from it.
                return null;
            }
        }

        /// <summary>
        /// Appends to list every T found below dependencyObject and creates the list first if it is
        /// null. Descent stops at a match, so a T inside another T is not collected. Example: in
        /// Grid &gt; Button &gt; Border with T = Button, only the Button is added.
        /// </summary>
        public static void FindChildControl<T>(DependencyObject dependencyObject, ref List<T> list) where T : DependencyObject
        {
            if (list == null)
            {
                list = new List<T>();
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(dependencyObject); i++)
            {
                var ui = VisualTreeHelper.GetChild(dependencyObject, i);
                if (ui is T)
                {
                    list.Add(ui as T);
                }
                else
                {
                    FindChildControl(ui, ref list);
                }
            }
        }
    }
}
