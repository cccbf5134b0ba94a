using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Blocks = Weldalio.DataModel.Business.Blocks;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// The block menu's drop-down: the star-sky widget puts it
    /// in a submenu of its source button ("行业", "概念", "区域") and listens to its two choices.
    /// </summary>
    public partial class BlockMenu
    {
        /// <summary>A block of the kind is picked (the menu's third level).</summary>
        public event Action<Block> ItemChecked;

        /// <summary>The whole kind is picked through its index block (the menu's second level).</summary>
        public event Action<Block> SecondItemChecked;

        /// <summary>
        /// Builds the menu for one kind of block, <paramref name="width"/> wide and PopHeight high:
        /// a heading button for the kind's index block, then the kind's blocks grouped under the
        /// first letter of their pinyin initials, in letter order.
        /// </summary>
        public UserControl make_region_menu(double width, BlockMenuType menuType, Widget starsSkyWidget)
        {
            type = menuType;
            StarsSkyWidget = starsSkyWidget;
            init_region_stocks_grid();

            var panel = new StackPanel { Margin = new Thickness(4.0) };
            Block kindBlock = menuType == BlockMenuType.Region ? Blocks.dy_index_bk
                : menuType == BlockMenuType.Industry ? Blocks.hy_index_bk : Blocks.gn_index_bk;
            var heading = new Button { Content = kindBlock.name, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(2.0) };
            heading.Click += (sender, e) => SecondItemChecked?.Invoke(kindBlock);
            panel.Children.Add(heading);

            foreach (var group in dic_region_stocks_gird.Keys
                .GroupBy(name => dic_region_stocks_pinyin.TryGetValue(name, out var initials) && !string.IsNullOrEmpty(initials)
                    ? initials.Substring(0, 1).ToUpperInvariant() : "#")
                .OrderBy(g => g.Key, StringComparer.Ordinal))
            {
                var row = new DockPanel { Margin = new Thickness(0.0, 2.0, 0.0, 2.0) };
                var letter = new TextBlock { Text = group.Key, Width = 20.0, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(2.0, 4.0, 0.0, 0.0) };
                DockPanel.SetDock(letter, Dock.Left);
                row.Children.Add(letter);
                var names = new WrapPanel();
                foreach (string name in group)
                {
                    Block block = dic_region_stocks_gird[name];
                    var item = new Button { Content = name, Margin = new Thickness(2.0) };
                    item.Click += (sender, e) => ItemChecked?.Invoke(block);
                    names.Children.Add(item);
                }
                row.Children.Add(names);
                panel.Children.Add(row);
            }

            Width = width;
            Height = PopHeight;
            Content = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = panel };
            return this;
        }
    }
}
