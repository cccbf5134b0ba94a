/*
 * Shows or hides a TabControl's tab headers by setting the Visibility of every TabItem; a
 * collapsed TabItem hides its header while the TabControl keeps showing the selected content. Cast
 * throws if any item is not a TabItem, for example when Items holds plain data objects.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace QuaviRa
{
    public static class TabControlExtension
    {
        /// <summary>
        ///  隐藏TabControl的表头
        /// </summary>
        /// <param name="tab"></param>
        public static void HideHeader(this TabControl tab)
        {
            tab.Items.Cast<TabItem>().ToList().ForEach(t => t.Visibility = Visibility.Collapsed);
        }

        /// <summary>
        ///  显示TabControl的表头
        /// </summary>
        /// <param name="tab"></param>
        public static void ShowHeader(this TabControl tab)
        {
            tab.Items.Cast<TabItem>().ToList().ForEach(t => t.Visibility = Visibility.Visible);
        }
    }
}
