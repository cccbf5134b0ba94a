/*
 * Describes a menu entry as content, an optional click handler and optional child nodes, and turns
 * the tree into WPF menu items by recursing through the children.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Product.Voyager.TitleBar
{
    public class MenuNode
    {
        private object Content;
        private RoutedEventHandler ClickHandler;
        private List<MenuNode> Children;

        public MenuNode(object content, List<MenuNode> children = null, RoutedEventHandler click_handler = null)
        {
            Content = content;
            Children = children;
            ClickHandler = click_handler;
        }

        public object ToMenuItem()
        {
            // Separator content is returned as is, so it shows as a divider and any children or
            // handler given with it are ignored.
            if (Content is Separator)
            {
                return Content;
            }
            var menu = new MenuItem() { Header = Content };
            if (ClickHandler != null)
            {
                menu.Click += ClickHandler;
            }
            if (Children != null && Children.Count > 0)
            {
                foreach (var child in Children)
                {
                    menu.Items.Add(child.ToMenuItem());
                }
            }
            return menu;
        }
    }
}
