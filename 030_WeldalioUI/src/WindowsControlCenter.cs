/*
 * Keeps the application's registered windows and popups so that theme colour changes and
 * application deactivation reach them. The single Instance is built on first use of the type, and
 * its constructor subscribes to Theme.NewThemeColorChanged and Application.Current.Deactivated, so
 * an Application must exist by then. On a theme colour change it gathers every
 * INewThemeColorChangedInterface in the logical and visual trees of each registered window and
 * popup, once each. It then calls HandleThemeColorChanged on those that are visible elements or
 * drawing visuals. Deactivation closes every registered popup.
 */
using Weldalio.UI.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldalio.UI
{
    /// <summary>
    /// 记录系统中非自由控件
    /// </summary>
    public partial class WindowsControlCenter
    {

        /// <summary>
        /// 窗体队列
        /// </summary>
        private List<WeldalioWindow> windows = new List<WeldalioWindow>();
        /// <summary>
        /// 弹出窗体
        /// </summary>
        private List<System.Windows.Controls.Primitives.Popup> Popups = new List<System.Windows.Controls.Primitives.Popup>();

        /// <summary>
        /// 报表控件中心
        /// </summary>
        private WindowsControlCenter()
        {
            Theme.NewThemeColorChanged += theme_changed;

            Application.Current.Deactivated += ApplicationDeactived;

        }

        internal void ApplicationDeactived(object sender, System.EventArgs e)
        {
            // Iterates a copy, so closing a popup may change the list without breaking the loop.
            foreach (var item in Popups.ToList())
            {
                item.IsOpen = false;
            }
        }
        /// <summary>
        /// 刷新控件颜色
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        internal void theme_changed(object o, System.EventArgs e)
        {
            // Debugger.Log writes only when a debugger is attached.
            System.Diagnostics.Debugger.Log(0, "", "UIDBG:INewThemeColorChangedInterface接口\r\n");
            List<INewThemeColorChangedInterface> widgets = new List<INewThemeColorChangedInterface>();
            //同时查找逻辑子控件和视觉控件
            foreach (var win in windows)
            {
                GetAllInterfaces(win, widgets);
            }


            foreach (var popup in Popups)
            {
                GetAllInterfaces(popup, widgets);
            }
            System.Diagnostics.Debugger.Log(0, "", "UIDBG:INewThemeColorChangedInterface接口结束\r\n");
            //全部执行
            foreach (var item in widgets)
            {

                // A failing widget is ignored so the rest still get the change; its exception is
                // discarded.
                try
                {
                    var uie = item as UIElement;
                    // Hidden elements, and implementers that are neither UIElement nor
                    // DrawingVisual, are skipped and keep their old colours.
                    if ((uie != null && uie.IsVisible) || item is System.Windows.Media.DrawingVisual)
                    {
                        item.HandleThemeColorChanged();
                    }
                }
                catch (System.Exception)
                {
                }
            }
            
            System.Diagnostics.Debugger.Log(0, "", "UIDBG:INewThemeColorChangedInterface接口调用结束\r\n");
        }

        /// <summary>
        /// Adds to the list every T under the root, in its logical and its visual tree, each once.
        /// </summary>
        private static void GetAllInterfaces<T>(DependencyObject root, List<T> list) where T : class
        {
            // An element often appears in both trees. Contains is a linear scan, so the
            // de-duplication cost grows with the square of the element count.
            foreach (var item in find_logic_children<T>(root).Concat(find_visual_Wiget_children<T>(root)))
            {
                if (!list.Contains(item))
                {
                    list.Add(item);
                }
            }
        }

        public void AddWindow(WeldalioWindow window)
        {
            // Unlike AddPopup, there is no duplicate check here; RemoveWindow removes only the
            // first occurrence.
            windows.Add(window);
        }
        public void RemoveWindow(WeldalioWindow window)
        {
            windows.Remove(window);
        }

        public void AddPopup(System.Windows.Controls.Primitives.Popup popup)
        {
            // Each popup is registered at most once.
            if (this.Popups.IndexOf(popup) < 0)
            {
                Popups.Add(popup);
            }
        }

        /// <summary>
        /// 从可视化父容器获取窗口上的控件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="root_object"></param>
        /// <returns></returns>
        public static IEnumerable<T> find_visual_Wiget_children<T>(DependencyObject root_object) where T : class
        {
            if (root_object != null)
            {
                int children_count = System.Windows.Media.VisualTreeHelper.GetChildrenCount(root_object);
                for (int i = 0; i < children_count; i++)
                {
                    DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(root_object, i);
                    // A DataGrid and its whole subtree are skipped: neither yielded nor searched.
                    if (child is System.Windows.Controls.DataGrid) continue;

                    // The search is depth-first, so a match is yielded before anything below it.
                    var obj = child as T;
                    if (obj != null)
                    {
                        yield return obj;
                    }
                    foreach (var item in find_visual_Wiget_children<T>(child))
                    {
                        yield return item;
                    }
                }
            }
        }

        /// <summary>
        /// 从视图中找打所有某种类型元素
        /// </summary>
        public IEnumerable<T> FindAllWidgetByWindows<T>() where T : class
        {
            // Searches only visible windows and only their visual trees; popups are not searched
            // and duplicates are not removed.
            List<T> widgets = new List<T>();
            foreach (var win in windows)
            {
                if (win.IsVisible)
                {
                    widgets.AddRange(find_visual_Wiget_children<T>(win));
                }
            }
            return widgets;
        }



        public void RemovePopup(System.Windows.Controls.Primitives.Popup window)
        {
            Popups.Remove(window);
        }

        public WeldalioWindow GetWindow(string title_name)
        {
            // Returns the first window whose title matches exactly, or null when none does.
            return windows.FirstOrDefault(w => w.Title == title_name);
        }



        /// <summary>
        /// 从逻辑父容器获取窗口上的控件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="root_object"></param>
        /// <returns></returns>
        public static IEnumerable<T> find_logic_children<T>(DependencyObject root_object) where T : class
        {
            if (root_object != null)
            {

                System.Collections.IEnumerator children = LogicalTreeHelper.GetChildren(root_object).GetEnumerator();
                while (children.MoveNext())
                {
                    // The logical tree can hold plain objects such as strings; they are skipped.
                    var child = children.Current as System.Windows.DependencyObject;
                    if (child != null)
                    {
                        var obj = child as T;
                        if (obj != null)
                        {
                            yield return obj;
                        }

                        var val = child as FrameworkElement;
                        // Children of an unloaded FrameworkElement are not searched, though the
                        // element itself may already have been yielded. Other dependency objects
                        // are always descended into.
                        if (val == null || val.IsLoaded)
                        {
                            foreach (var item in find_logic_children<T>(child))
                            {
                                yield return item;
                            }
                        }
                    }
                }
            }
        }

        public void HideAllPopups()
        {
            // The list is copied first so it may change while popups close.
            Popups.ToList().ForEach(pop => pop.IsOpen = false);
        }


        /// <summary>
        /// Created on first use of the type, which runs the constructor's subscriptions.
        /// </summary>
        public static WindowsControlCenter Instance = new WindowsControlCenter();
    }
}
