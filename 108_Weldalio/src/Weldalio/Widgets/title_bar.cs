/*
 * Builds a 22-pixel themed title strip with a label docked left and a drop-down button and a
 * settings icon docked right, all three collapsed until a caller shows them. The constructor also
 * creates two context menus. One holds period choices and is anchored below the drop-down button.
 * The other holds seven ranking choices and opens below the settings icon when that icon is
 * clicked. InitMinuteItems and InitSetMenu both run from the constructor after the children have
 * been added.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets 
{
    public class title_bar : DockPanel
    {
        
        public WeldalioSvgSecondaryBorderButton TitleComboxBtn;
        public Label title_lab;
        public Label set_button;
        public ContextMenu MinuteMenu;
        public ContextMenu set_menu;
        List<string> _listPeriods = new List<string>() { "1分钟", "3分钟", "5分钟", "10分钟", "15分钟"};
        public title_bar() 
        {
            this.TitleComboxBtn = new WeldalioSvgSecondaryBorderButton {
                GeometryKey = "Icon.Down",
                BorderThickness = new Thickness(1),
                Padding = new Thickness(5, 0, 0, 0)
            };
            this.title_lab = new Label { Margin = new Thickness(8, 0, 0, 0), Padding = new Thickness(0) };
            this.set_button = new Label{ VerticalAlignment = VerticalAlignment.Center };
            MinuteMenu = new ContextMenu
            {
                ItemsPanel = new System.Windows.Controls.ItemsPanelTemplate(new FrameworkElementFactory(typeof(System.Windows.Controls.VirtualizingStackPanel)))
            };
            this.set_menu = new ContextMenu();
            // Without this, the last child, set_button, would stretch across the leftover width
            // instead of keeping its own size beside the drop-down button.
            this.LastChildFill = false;
            this.SetBackgroundKey(BrushKeys.F3);
            this.Height = 22;
            // Collapsed elements take no space, so the strip shows only its background until a
            // caller sets these to Visible.
            this.TitleComboxBtn.Visibility = Visibility.Collapsed;
            this.title_lab.Visibility = Visibility.Collapsed;
            this.set_button.Visibility = Visibility.Collapsed;
            this.VerticalAlignment = VerticalAlignment.Center;
            // Right-docked children stack inward from the right edge in the order they are added,
            // so TitleComboxBtn sits at the far right and set_button sits just to its left.
            DockPanel.SetDock(TitleComboxBtn, Dock.Right);
            DockPanel.SetDock(title_lab, Dock.Left);
            DockPanel.SetDock(set_button, Dock.Right);
            title_lab.SetFontSizeKey("FontSize.Smaller");
            this.TitleComboxBtn.SetFontSizeKey("FontSize.Smaller");
            this.title_lab.VerticalAlignment = VerticalAlignment.Center;
            this.title_lab.VerticalContentAlignment = VerticalAlignment.Center;
            this.Children.Add(this.title_lab);
            this.Children.Add(this.TitleComboxBtn);
            this.Children.Add(this.set_button);
            InitMinuteItems();
            TitleComboxBtn.SetCurrentValue(ScrollViewer.CanContentScrollProperty, false);
            set_button.Background = Brushes.Transparent;
            set_button.BorderThickness = ThickNessHelper.zero;
            set_button.Margin = new Thickness(0, 0, 5, 0);
            this.Focusable = false;
            this.set_button.Content = new WeldalioIcon("DrawingGroup.Settings");
            InitSetMenu();
        }

        /// <summary>
        /// Each call appends one more item per period label, so calling it again after the
        /// constructor duplicates the whole list.
        /// </summary>
        public void InitMinuteItems()
        {
            foreach (var item in _listPeriods)
            {
                // Header shows the current-language text, while Tag keeps the untranslated label
                // from the list for identifying the chosen period.
                var menuitem = new MenuItem { Header = UI.Theme.Languages.GetCurrentLanguageText(item, false, false) };
                menuitem.Tag = item;
                this.MinuteMenu.Items.Add(menuitem);
            }
            this.MinuteMenu.PlacementTarget = this.TitleComboxBtn;
            this.MinuteMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
        }

        private void SetMouseLeftButtonDown()
        {
            // Every call attaches one more handler, and InitSetMenu calls this once. Marking the
            // event handled stops it from bubbling up to the title bar and its parents.
            set_button.MouseLeftButtonDown += (sender, e) =>
            {
                set_menu.PlacementTarget = set_button;
                set_menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                this.set_menu.IsOpen = true;
                e.Handled = true;
            };
        }        

        private void InitSetMenu()
        {
            // These headers are fixed strings and do not go through the language lookup used for
            // the period items.
            var menuitem1 = new MenuItem { Header = "涨幅排名" };
            this.set_menu.Items.Add(menuitem1);
            var menuitem2 = new MenuItem { Header = "跌幅排名" };
            this.set_menu.Items.Add(menuitem2);
            var menuitem3 = new MenuItem { Header = "涨速排名" };
            this.set_menu.Items.Add(menuitem3);
            var menuitem4 = new MenuItem { Header = "跌速排名" };
            this.set_menu.Items.Add(menuitem4);
            var menuitem5 = new MenuItem { Header = "成交额排名" };
            this.set_menu.Items.Add(menuitem5);
            var menuitem6 = new MenuItem { Header = "量比排名" };
            this.set_menu.Items.Add(menuitem6);
            var menuitem7 = new MenuItem { Header = "日增仓排名" };
            this.set_menu.Items.Add(menuitem7);
            SetMouseLeftButtonDown();
        }

    }
}
