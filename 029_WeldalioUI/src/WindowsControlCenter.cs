/*
 * Process-wide singleton that tracks open WeldalioWindow instances and Popups so they can be
 * searched and notified together. Its constructor hooks the theme-changed event, which pushes
 * theme updates to visible handlers found in the tracked windows and popups, and application
 * deactivation, which closes every tracked popup. Callers keep the lists current through the Add
 * and Remove methods; the static finders walk visual or logical trees, skipping DataGrid subtrees
 * or the children of unloaded elements.
 */
using Weldalio.UI.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Weldalio.UI
{
    public partial class WindowsControlCenter
    {
        /// <summary>
        /// Registration lists; nothing is added automatically, so only windows and popups passed to
        /// the Add methods are notified, searched or closed.
        /// </summary>
        private List<WeldalioWindow> windows = new List<WeldalioWindow>();
        private List<Popup> Popups = new List<Popup>();

        /// <summary>
        /// Created at type initialization, so Application.Current must be non-null when the class
        /// is first used or the constructor's subscription fails.
        /// </summary>
        public static WindowsControlCenter Instance = new WindowsControlCenter();

        private WindowsControlCenter()
        {
            Theme.NewThemeColorChanged += theme_changed;
            Application.Current.Deactivated += ApplicationDeactived;
        }

        internal void ApplicationDeactived(object sender, EventArgs e)
        {
            // Iterates a copy so changes to Popups while they close don't invalidate the
            // enumeration.
            foreach(var pop in Popups.ToList())
            {
                pop.IsOpen = false;
            }
        }
        
        internal void theme_changed(object o,EventArgs e)
        {
            Debugger.Log(0, "", "YHB:INewThemeColorChangedInterface接口\r\n");
            // Handlers from all windows, then all popups, are gathered into one list before any of
            // them is invoked.
            List<INewThemeColorChangedInterface> lst = new List<INewThemeColorChangedInterface>();
            foreach(var window in windows)
            {
                GetAllInterfaces<INewThemeColorChangedInterface>(window, lst);
            }
            foreach (var pop in Popups)
            {
                GetAllInterfaces<INewThemeColorChangedInterface>(pop, lst);
            }
            Debugger.Log(0, "", "YHB:INewThemeColorChangedInterface接口结束\r\n");
            foreach (var itf in lst)
            {
                try
                {
                    var ele = itf as UIElement;
                    // DrawingVisual is not a UIElement, so it is admitted separately; hidden UI
                    // elements are skipped.
                    if( (ele != null && ele.IsVisible) || (itf is DrawingVisual)) // 可见的界面或者DrawingVisual 才会触发主题变化事件
                    {
                        itf.HandleThemeColorChanged();
                    }
                }
                catch (Exception ex)
                {
                    // A failing handler is logged and the loop continues with the next one.
                    Debugger.Log(0, "", ex.ToString() + "\r\n");
                }
            }
            Debugger.Log(0, "", "YHB:INewThemeColorChangedInterface接口调用结束\r\n");
        }

        public void AddWindow(WeldalioWindow window)
        {
            windows.Add(window);
        }

        public void RemoveWindow(WeldalioWindow window)
        {
            windows.Remove(window);
        }

        public void AddPopup( Popup popup)
        {
            // Ignores a popup already registered, so it appears once and a single RemovePopup call
            // fully unregisters it.
            if(Popups.IndexOf(popup) < 0)
            {
                Popups.Add(popup);
            }
        }

        public static IEnumerable<T> find_visual_Wiget_children<T>(DependencyObject root_object) where T : class
        {
            if (root_object != null)
            {
                var children_count = VisualTreeHelper.GetChildrenCount(root_object);
                for (var i = 0; i < children_count; i++)
                {
                    var child = VisualTreeHelper.GetChild(root_object, i);
                    // A DataGrid child is neither returned nor searched, cutting off its whole
                    // subtree.
                    if (child is DataGrid)
                        continue;
                    if (child != null && child is T)
                    {
                        yield return child as T;
                    }
                    foreach (var childOfChild in find_visual_Wiget_children<T>(child))
                        yield return childOfChild;
                }
            }
        }

        public IEnumerable<T> FindAllWidgetByWindows<T>() where T : class
        {
            var lst = new List<T>();
            foreach (var window in windows)
            {
                // Hidden windows contribute nothing; results are materialized into a list rather
                // than yielded lazily.
                if(window.IsVisible)
                    lst.AddRange(find_visual_Wiget_children<T>(window as DependencyObject));
            }
            return lst;
        }


        public void RemovePopup(Popup window)
        {
            Popups.Remove(window);
        }

        public WeldalioWindow GetWindow(string title_name)
        {
            // Exact title match; returns the first registered window with that title, or null.
            return windows.FirstOrDefault(w => w.Title == title_name);
        }

        /// <summary> 从逻辑树中查找visul children
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="root_object"></param>
        /// <returns></returns>
        public static IEnumerable<T> find_logic_children<T>(DependencyObject root_object) where T : class
        {
            if (root_object != null)
            {
                foreach(var lo in LogicalTreeHelper.GetChildren(root_object))
                {
                    if (lo is DependencyObject)
                    {
                        var child = (DependencyObject)lo;
                        if (child != null && child is T)
                        {
                            yield return child as T;
                        }
                        // An element that isn't loaded is still returned, but its logical children
                        // aren't searched.
                        if (child != null && child is FrameworkElement && !(child as FrameworkElement).IsLoaded)
                            continue;
                        foreach (var childOfChild in find_logic_children<T>(child))
                            yield return childOfChild;
                    }
                }
            }
        }

        /// <summary> 隐藏所有的popup,在切换页面时候，用这个隐藏页面残留popup框
        /// </summary>
        public void HideAllPopups()
        {
            // Same snapshot-then-close pattern as the deactivation handler.
            Popups.ToList().ForEach(pop => pop.IsOpen = false);
        }
    }
}
