/*
 * A user control that shows a "主题" label next to a button. Clicking the button opens a context
 * menu below it. The menu has one entry per theme returned by Theme.GetThemesFromThisAssembly, and
 * each entry holds a sub-item for every scheme in Theme.ColorSchemes. Clicking a sub-item sets
 * that theme's current scheme and applies the scheme to the application's resources.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Weldalio.UI.Theming
{
    /// <summary>
    /// 颜色配置选择器
    /// </summary>
    class ThemeSelector : UserControl
    {
        public ThemeSelector()
        {
            Button theme_menu_button = new Button() { Content = "选择主题", ContextMenu = MakeThemesMenu() };
            theme_menu_button.Click += (sender, e) =>
            {
                // Placement and target are set on each click, so the menu opens directly under the
                // button.
                theme_menu_button.ContextMenu.Placement = PlacementMode.Bottom;
                theme_menu_button.ContextMenu.PlacementTarget = theme_menu_button;
                theme_menu_button.ContextMenu.IsOpen = true;
            };
            StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal, Children = { new TextBlock() { Text = ("主题"), Margin = new Thickness(4) }, theme_menu_button } };
           this.Content = panel;
        }

        private ContextMenu MakeThemesMenu()
        {
            IEnumerable<Theme> themes = Theme.GetThemesFromThisAssembly();
            ContextMenu menu = new ContextMenu();
            foreach (Theme theme in themes)
            {
                MenuItem item = new MenuItem() { Header = theme.Name.Zh_Cn, Tag = theme };
                menu.Items.Add(item);
                // Theme.ColorSchemes is static, so every theme entry lists the same set of
                // schemes.
                foreach (var color_scheme in Theme.ColorSchemes)
                {
                    MenuItem sub_item = new MenuItem() { Header = color_scheme.UniqueName, Tag = color_scheme };
                    sub_item.Click += (sender, e) =>
                    {
                        // The handler captures this iteration's theme and color_scheme, so each
                        // sub-item applies its own pair.
                        theme.CurrentColorScheme = color_scheme;
                        // The scheme goes into Application.Current.Resources, so every lookup of
                        // those resources across the app sees it.
                        Theme.ApplyColorScheme(Application.Current.Resources, color_scheme);
                    };
                    item.Items.Add(sub_item);
                }
            }
            return menu;
        }
    }
}
