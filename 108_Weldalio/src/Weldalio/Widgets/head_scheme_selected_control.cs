/*
 * Shows the current header scheme's name on a bordered drop-down button. Clicking it opens a menu
 * of the default scheme types that have item definitions, with the current type checked, plus a
 * "new scheme" entry while fewer than five are listed. Picking a type or creating a scheme updates
 * m_board_type and the button text, then reports through BoardChanged with a
 * head_scheme_selected_change_EventArgs. Rename opens a dialog and re-reads the name. All names
 * and definitions come from list_head_scheme_manager.instance.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    /// <summary>
    /// isPreChanging is sent before the new-scheme dialog, isNew after a scheme is created, and
    /// type names the scheme chosen.
    /// </summary>
    public class head_scheme_selected_change_EventArgs : EventArgs
    {
        public bool isNew = false;
        public bool isPreChanging = false;
        public board_type type = board_type.DefaultHeadData;
    }
    internal class head_scheme_selected_control : UserControl
    {
        //边框
        public Border br = new Border();
        public Border br_other = new Border();
        public DropDownButton button = new DropDownButton();

        /// <summary>
        /// The outer border draws all four sides and the inner one only its top, with br nested
        /// inside br_other around the button.
        /// </summary>
        readonly private Thickness ThiThickness_br_other = new Thickness(1, 1, 1, 1);
        readonly private Thickness ThiThickness_br = new Thickness(0, 1, 0, 0);
        
        private board_type m_board_type;
        //弹出选项菜单
        private ContextMenu PopupMenu;
        //菜单：新建方案
        private MenuItem new_item = new MenuItem() { Header = "新建方案" };
        //菜单：新建方案：分割线
        private Separator new_seperator = new Separator() { Height = 1, Margin = new Thickness(0, 2, 0, 2) };

        /// <summary>
        /// This is a public delegate field rather than an event, so any holder can replace it
        /// outright.
        /// </summary>
        public BoadTypeChangedHandler BoardChanged;

        public head_scheme_selected_control(board_type selectedType)
        {
            m_board_type = selectedType;
            br_other.Child = br;
            br_other.BorderThickness = ThiThickness_br_other;
            br_other.BorderBrush = Theme.Brushes[BrushKeys.L2];
            br.Child = button;
            br.BorderThickness = ThiThickness_br;
            br.BorderBrush = Theme.Brushes[BrushKeys.L4];
            button.Content = list_head_scheme_manager.instance.GetSchemeName(m_board_type);
            button.Click += handle_button_click;
            BorderThickness = ThickNessHelper.zero;
            Background = Brushes.Transparent;
            button.Padding = new Thickness(8, 0, 4, 0);
            Content = br_other;
        }
        private void handle_button_click(object sender, RoutedEventArgs e)
        {
            int itemCount = 0;
            // The menu is built once, so the click handlers and the trailing separator and new
            // entry are attached only once; each type item carries its board_type in Tag.
            if (PopupMenu == null)
            {
                PopupMenu = new ContextMenu();
                foreach (board_type type in list_head_scheme_manager.instance.defaultSchemeList)
                {
                    MenuItem item = new MenuItem()
                    {
                        Tag = type,
                    };
                    item.Click += type_menu_click;
                    PopupMenu.Items.Add(item);
                }
                new_seperator.SetBackgroundKey(BrushKeys.L2);
                PopupMenu.Items.Add(new_seperator);
                new_item.Click += new_menu_click;
                PopupMenu.Items.Add(new_item);
                PopupMenu.PlacementTarget = button;
                PopupMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            }
            // Each time the menu opens, every type item is refreshed: types with no definitions
            // are collapsed, and the others get their current name and check state and are
            // counted.
            foreach (Object obj in PopupMenu.Items)
            {
                if (obj is MenuItem)
                {
                    MenuItem mitem = obj as MenuItem;
                    if (mitem != null && mitem.Tag is board_type)
                    {
                        board_type type = (board_type)mitem.Tag;
                        var defs = list_head_scheme_manager.instance.get_items_defs(type);
                        if (defs == null || defs.Count == 0)
                        {
                            mitem.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            mitem.Header = list_head_scheme_manager.instance.GetSchemeName(type);
                            mitem.Visibility = Visibility.Visible;
                            if (m_board_type == type)
                            {
                                mitem.IsChecked = true;
                            }
                            else
                            {
                                mitem.IsChecked = false;
                            }
                            itemCount++;
                        }
                    }
                }
            }
            // For example, five listed types hide both the new entry and its separator, while
            // three show them.
            new_item.Visibility = itemCount < 5 ? Visibility.Visible : Visibility.Collapsed;
            new_seperator.Visibility = new_item.Visibility;
            PopupMenu.IsOpen = true;
        }
        public void set_board_type(board_type type)
        {
            // Reselecting the current type changes nothing and raises no event.
            if (m_board_type != type)
            {
                m_board_type = type;
                button.Content = list_head_scheme_manager.instance.GetSchemeName(m_board_type);
                var args = new head_scheme_selected_change_EventArgs() { type = type };
                this.BoardChanged?.Invoke(args);
            }
        }

        private void type_menu_click(Object obj, RoutedEventArgs e)
        {
            MenuItem mitem = obj as MenuItem;
            if (mitem != null)
            {
                // Tag always holds a board_type here, because only the type items are wired to
                // this handler.
                board_type type = (board_type)mitem.Tag;
                set_board_type(type);
            }
        }
        /// <summary>
        /// Returns true only when the dialog closes with a true result; the button text is then
        /// re-read from the manager.
        /// </summary>
        public bool Rename()
        {
            var RetractCtrl = new CreateNewSchemeCtrl(this.m_board_type, list_head_scheme_manager.instance.GetSchemeName(m_board_type));
            RetractCtrl.MessageTitle.Visibility = Visibility.Collapsed;
            RetractCtrl.RightButton.SetContentKey("Common.DialogCancel");
            var win = RetractCtrl.MakeNotifyWindow(RetractCtrl, 318, 157, WindowStartupLocation.CenterOwner,
                            System.Windows.Application.Current.MainWindow, "重命名方案");
            win.Owner = WeldalioWindow.GetParentWindow(this);
            win.ShowInTaskbar = false;
            var r = win.ShowDialog();
            if (r.HasValue && r.Value == true)
            {
                button.Content = list_head_scheme_manager.instance.GetSchemeName(m_board_type);
                return true;
            }
            return false;
        }

        private void new_menu_click(Object obj, RoutedEventArgs e)
        {
            // The pre-change notice goes out before any dialog, even when every type already has
            // definitions and nothing follows.
            var args = new head_scheme_selected_change_EventArgs() { isPreChanging = true };
            this.BoardChanged?.Invoke(args);
            // The first default type without definitions becomes the slot for the new scheme. The
            // loop breaks after that one type whether the dialog was confirmed or cancelled, so a
            // click opens at most one dialog.
            foreach (board_type type in list_head_scheme_manager.instance.defaultSchemeList)
            {
                var defs = list_head_scheme_manager.instance.get_items_defs(type);
                if (defs == null || defs.Count == 0)
                {
                    var RetractCtrl = new CreateNewSchemeCtrl(type, list_head_scheme_manager.instance.GetSchemeName(type));
                    RetractCtrl.MessageTitle.Visibility = Visibility.Collapsed;
                    RetractCtrl.RightButton.SetContentKey("Common.DialogCancel");
                    var win = RetractCtrl.MakeNotifyWindow(RetractCtrl, 318, 157, WindowStartupLocation.CenterOwner,
                                    System.Windows.Application.Current.MainWindow, "新建表头方案");
                    win.Owner = WeldalioWindow.GetParentWindow(this);
                    win.ShowInTaskbar = false;
                    var r = win.ShowDialog();
                    if (r.HasValue && r.Value == true)
                    {
                        // The field is set directly instead of calling set_board_type, so only the
                        // isNew notice is raised, not a separate change notice.
                        m_board_type = type;
                        button.Content = list_head_scheme_manager.instance.GetSchemeName(m_board_type);
                        args = new head_scheme_selected_change_EventArgs() { type = type, isNew = true };
                        this.BoardChanged?.Invoke(args);
                    }
                    break;
                }
            }
        }
    }
}
