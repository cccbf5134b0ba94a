/*
 * Extension methods that show or hide the two parts of a TabControl: the strip of item headers and
 * the content area. Hiding headers collapses each TabItem and, for WeldalioTabControl only, its
 * header border. Hiding or showing content reaches the template part named contentPanel through
 * the protected GetTemplateChild method by reflection, and toggles that Border. Every reflection
 * path swallows exceptions. A missing template part or an unapplied template therefore makes these
 * calls do nothing, and makes IsTagContentVisible report false.
 */
using System;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Linq;
using Weldalio.UI.Controls;


namespace Weldalio.Sdk
{
    public static class TabControlExtension
    {
        /// <summary>
        /// 将TabItems的顶部标签隐藏，设置为(Collapsed)
        /// </summary>
        /// <param name="tab">tabcontrol控件</param>
        public static void HideHeader(this TabControl tab)
        {

             // Cast requires every item to be a TabItem and throws InvalidCastException otherwise,
             // for example when Items holds bound data objects.
             tab.Items.Cast<TabItem>().ToList().ForEach(t => t.Visibility = Visibility.Collapsed);
             tab.SetTabPanelVisible(Visibility.Collapsed);
        }
        /// <summary>
        /// 将TabItems的顶部标签显示
        /// </summary>
        /// <param name="tab">tabcontrol控件</param>
        public static void ShowHeader(this TabControl tab)
        {
                tab.Items.Cast<TabItem>().ToList().ForEach(t => t.Visibility = Visibility.Visible);
                tab.SetTabPanelVisible(Visibility.Visible);
        }

        public static void SetTabPanelVisible(this TabControl tab,Visibility vis)
        {
            // Only WeldalioTabControl has a header border that can be toggled; other TabControls
            // are left unchanged.
            if (tab is WeldalioTabControl weldalio_tab)
            {
                if (weldalio_tab._headerBorder != null)
                    weldalio_tab._headerBorder.Visibility = vis;
            }
        }
            /// <summary>
            /// 显示主体内容
            /// </summary>
            /// <param name="tab"></param>
            public static void ShowTagContent(this TabControl tab)
        {
                try
                {
                    // GetTemplateChild returns null before the template is applied or when the
                    // template has no part by that name. The as-cast also gives null for a part
                    // that is not a Border, and in each case nothing changes.
                    var tagPanel = typeof(TabControl).GetMethod("GetTemplateChild", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tab, new object[] { "contentPanel" }) as Border;
                    if (tagPanel != null)
                    {
                        tagPanel.Visibility = Visibility.Visible;
                    }
                }
                catch (Exception)
                {
                }
        }
        /// <summary>
        /// 隐藏主体内容
        /// </summary>
        /// <param name="tab"></param>
        public static void HideTagContent(this TabControl tab)
        {
            try
            {
                // 先获得tab的控件模板中的名字为：contentPanel的Border
                var tagPanel = typeof(TabControl).GetMethod("GetTemplateChild", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tab, new object[] { "contentPanel" }) as Border;
                if (tagPanel != null)
                {
                    // 修改它的Visibility为Collapsed
                    tagPanel.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception)
            {
                // Ignore 
            }
        }
        /// <summary>
        /// 返回当前主体是否可见
        /// </summary>
        /// <param name="tab"></param>
        /// <returns></returns>
        public static bool IsTagContentVisible(this TabControl tab)
        {
                try
                {
                    var tagPanelObject = typeof(TabControl).GetMethod("GetTemplateChild", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tab, new object[] { "contentPanel" });
                    if (tagPanelObject != null)
                    {
                        var tagPanel = tagPanelObject as Border;
                        // IsVisible is also false when the tab itself or any ancestor is hidden or
                        // not yet displayed, so this reports what is on screen, not just the
                        // Border's own Visibility. A part that is not a Border makes tagPanel
                        // null; the resulting exception is caught and reported as false.
                        return tagPanel.IsVisible;
                    }
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
    }
}
