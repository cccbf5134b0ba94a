/*
 * Hosts a two-tab page: the home tab is built at once, and the second tab gets its IwencaiPage
 * only when it is first selected. Changing the selection or becoming visible reports the selected
 * header to Bratenor as level 2 of the current path. The active_sub_page_tabitem command selects a
 * tab by its header.
 */
namespace Product.Voyager
{
    using System.Windows;
    using System.Windows.Controls;
    using Weldalio.Sdk;
    using Weldalio.Sdk.ModuleModel;
    using Product.Voyager;

    internal sealed class ModuleKeys
    {
        public ModuleKeys() { }
        public static readonly string TapeToolbar = "TapeToolbar";
        public static readonly string BidAskBoard = "BidAskBoard";
        public static readonly string StatusBoard = "StatusBoard";
    }

    class IwencaiTagPages : WidgetLayout
    {
        WidgetContainer main_tab = new WidgetContainer(true) { BorderThickness = new Thickness(0, 0, 0, 0), };
        TabItem tab_main, tab_wencai;
        public IwencaiTagPages()
        {
            tab_main = add_tag_and_item("首页", new IwencaiSelectedHomePage());
            tab_wencai = add_tag_and_item("i问财", null);
            main_tab.SelectionChanged += (sender, e) =>
            {
                // Creates the page once; later selections see non-null Content and reuse it.
                if (main_tab.SelectedItem == tab_wencai && tab_wencai.Content == null)
                {
                    tab_wencai.Content = new IwencaiPage();
                }

                // Selection events from controls nested inside the tabs also reach this handler.
                // Events whose source is not a WidgetContainer, or that arrive while the page has
                // no content, do not update the path.
                if (Content == null || !(e.Source is WidgetContainer))
                {
                    return;
                }

                var add = main_tab.SelectedItem as TabItem;
                if (add != null)
                {
                    Bratenor.Current.SetCurrentPath(2, add.Header.ToString());
                }
            };

            // 设置获取焦点的事件
            main_tab.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    var add = main_tab.SelectedItem as TabItem;
                    if (add != null)
                    {
                        Bratenor.Current.SetCurrentPath(2, add.Header.ToString());
                        main_tab.Focusable = true;
                        main_tab.Focus();
                    }
                }
            };

            // Ignores commands aimed at other page types. Otherwise it selects the first tab whose
            // header text equals primary_key, and leaves the selection unchanged if none matches.
            ConsoleCommands.active_sub_page_tabitem.command_binding.Executed += (sender, e) =>
            {
                var primary_key = e.Parameter as sub_page_path_args;
                if (PageNames.IwencaiPage != primary_key.target_type)
                {
                    return;
                }

                foreach (TabItem tab_item in main_tab.Items)
                {
                    if (tab_item.Header.ToString() == primary_key.primary_key)
                    {
                        tab_item.IsSelected = true;
                        return;
                    }
                }
            };

            Content = main_tab;
        }

        /// <summary>
        /// Width defaults to 82. A null tag_content leaves the tab empty so its content can be
        /// filled in later.
        /// </summary>
        private TabItem add_tag_and_item(string tag_name, object tag_content, double width = 82)
        {
            TabItem item = new TabItem() { Header = tag_name };
            if (tag_content != null)
            {
                item.Content = tag_content;
            }
            item.Width = width;
            main_tab.Items.Add(item);
            return item;
        }
    }
}
