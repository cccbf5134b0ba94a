/*
 * Builds a 22-pixel title strip as a DockPanel, with an interval combo button and a label docked
 * left and a settings icon docked right. All three children start collapsed, so the strip shows
 * only its background until their Visibility is changed. The constructor fills two popup menus:
 * one lists 1 to 15 minute intervals and opens under the combo button when it is clicked. The
 * other lists six ranking choices and opens under the settings icon on a left mouse press.
 */
using Microsoft.Win32;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Media;

namespace Module.SecurityRank
{
    public class title_bar : DockPanel
    {
        /// <summary>
        /// The child controls and menus are public fields, so the strip's owner can reach them
        /// directly.
        /// </summary>
        public ComboxButton title_combox_btn = new ComboxButton { BorderThickness = new Thickness(0), Padding = new Thickness(5, 0, 0, 0) };
        public Label title_lab = new Label();
        public Label set_button = new Label();
        public ContextMenu set_menu = new ContextMenu();
        public ContextMenu minute_menu = new ContextMenu();
        public title_bar()
        {
            // With LastChildFill off, set_button, the last child added, keeps its 16-pixel size at
            // the right edge instead of stretching over the free space.
            LastChildFill = false;
            this.SetBackgroundKey("Brush.Control");
            Height = 22;
            title_combox_btn.Visibility = System.Windows.Visibility.Collapsed;
            title_lab.Visibility = System.Windows.Visibility.Collapsed;
            set_button.Visibility = System.Windows.Visibility.Collapsed;
            this.VerticalAlignment = VerticalAlignment.Center;
            // Both left-docked children stack in the order they are added, so the combo button
            // sits leftmost and the label follows it.
            DockPanel.SetDock(title_combox_btn, Dock.Left);
            DockPanel.SetDock(title_lab, Dock.Left);
            DockPanel.SetDock(set_button, Dock.Right);
            title_lab.SetFontSizeKey("FontSize.Smallest");
            title_combox_btn.SetFontSizeKey("FontSize.Smallest");
            title_combox_btn.Content = "";
            title_combox_btn.VerticalAlignment = VerticalAlignment.Center;
            title_lab.VerticalAlignment = VerticalAlignment.Center;
            this.Children.Add(title_combox_btn);
            this.Children.Add(title_lab);
            this.Children.Add(set_button);
            // Field initializers run before this body, so the button that init_minute_menu hooks
            // already exists.
            init_minute_menu();

            set_button.Width = 16;
            set_button.Height = 16;
            set_button.Background = Brushes.Transparent;
            set_button.BorderThickness = new Thickness(0);
            set_button.Margin = new Thickness(0, 0, 5, 0); // 向左移动
            this.Focusable = false;// 禁止该面板获得焦点
            set_button.Content = new Weldalio.UI.Controls.WeldalioIcon("DrawingGroup.Settings");
            // Each init method adds items and a handler on every call; calling one again would
            // duplicate both.
            init_set_menu();

        }
        public void init_minute_menu()
        {
            // 项1
            MenuItem one_minute_item = new MenuItem();
            one_minute_item.Header = "1分钟";
            minute_menu.Items.Add(one_minute_item);

            // 项2
            MenuItem three_minute_item = new MenuItem();
            three_minute_item.Header = "3分钟";
            minute_menu.Items.Add(three_minute_item);

            // 项3
            MenuItem five_minute_item = new MenuItem();
            five_minute_item.Header = "5分钟";
            minute_menu.Items.Add(five_minute_item);

            // 项4
            MenuItem ten_minute_item = new MenuItem();
            ten_minute_item.Header = "10分钟";
            minute_menu.Items.Add(ten_minute_item);

            MenuItem fifteen_minute_item = new MenuItem();
            fifteen_minute_item.Header = "15分钟";
            minute_menu.Items.Add(fifteen_minute_item);

            // A Click handler is needed because a ContextMenu does not open on its own from a left
            // click.
            title_combox_btn.Click += (sender, e) =>
            {
                // Target and placement are set on every click, so the menu always drops directly
                // below the button.
                minute_menu.PlacementTarget = this.title_combox_btn;
                minute_menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                minute_menu.IsOpen = true;
            };
        }
        public void init_set_menu()
        {
            // 项1
            MenuItem gainers_item = new MenuItem();
            gainers_item.Header = "涨幅排名";
            set_menu.Items.Add(gainers_item);

            // 项2
            MenuItem losers_item = new MenuItem();
            losers_item.Header = "跌幅排名";
            set_menu.Items.Add(losers_item);
            // 项3
            MenuItem risers_item = new MenuItem();
            risers_item.Header = "涨速排名";
            set_menu.Items.Add(risers_item);
            // 项4
            MenuItem fallers_item = new MenuItem();
            fallers_item.Header = "跌速排名";
            set_menu.Items.Add(fallers_item);
            MenuItem turnover_item = new MenuItem();
            turnover_item.Header = "成交额排名";
            set_menu.Items.Add(turnover_item);
            MenuItem volume_ratio_item = new MenuItem();
            volume_ratio_item.Header = "量比排名";
            set_menu.Items.Add(volume_ratio_item);
            // Label has no Click event, so the press is handled directly.
            set_button.MouseLeftButtonDown += (sender, e) =>
            {
                set_menu.PlacementTarget = this.set_button;
                set_menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                set_menu.IsOpen = true;
                // Marking the press handled stops it from bubbling on to this panel and its
                // parents.
                e.Handled = true;
            };
        }
    }
}
