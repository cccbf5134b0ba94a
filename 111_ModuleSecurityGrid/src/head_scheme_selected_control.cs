/*
 * Provides the button that shows the current header scheme for a board_type and lets the user
 * switch, create or rename schemes. Clicking the button opens a context menu that is built once
 * from the manager's defaultSchemeList and refreshed on each open. Choosing an entry goes through
 * set_board_type, which updates the label and raises BoardChanged. Creating a scheme raises
 * BoardChanged twice, once with isPreChanging before its dialog and once with isNew after a
 * confirmed dialog. Scheme names and definitions are always read from
 * list_head_scheme_manager.instance.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;

namespace Module.SecurityGrid
{
    internal class head_scheme_selected_control : UserControl
    {
        /// <summary>
        /// br_other draws a 1-pixel frame on all sides around br, which adds only a highlighted top
        /// edge around the button.
        /// </summary>
        public Border br = new Border();
        public Border br_other = new Border();
        public ComboxButton button = new ComboxButton();

        Thickness ThiThickness_br_other = new Thickness(1, 1, 1, 1);
        Thickness ThiThickness_br = new Thickness(0, 1, 0, 0);

        board_type m_board_type;
        /// <summary>
        /// Stays null until the first click builds the menu.
        /// </summary>
        ContextMenu PopupMenu;

        private MenuItem new_item = new MenuItem() { Header = "新建方案" };
        private Separator new_seperator = new Separator() { Height = 1, Margin = new Thickness(0, 2, 0, 2) };
        public head_scheme_selected_control(board_type selectedType)
        {
            m_board_type = selectedType;

            br_other.Child = br;
            br_other.BorderThickness = ThiThickness_br_other;
            br_other.BorderBrush = Theme.ResourceBrush("Brush.WeldalioTag.OtherBorder");
            br.Child = button;
            br.BorderThickness = ThiThickness_br;
            br.BorderBrush = Theme.ResourceBrush("Brush.WeldalioTag.HighLightBorder");

            button.BorderThickness = new Thickness(0);
            button.Content = list_head_scheme_manager.instance.GetSchemeName(m_board_type);
            button.Click += handle_button_click;

            this.BorderThickness = new Thickness(0);
            this.Background = Brushes.Transparent;

            button.Padding = new Thickness(8, 0, 4, 0);
            this.Content = br_other;
        }

        private void handle_button_click(object sender, RoutedEventArgs e)
        {
            //GENERATE on first time
            if (PopupMenu == null)
            {
                // The scheme entries are fixed when the menu is first built; later opens only
                // refresh each entry's header, visibility and check mark.
                PopupMenu = new ContextMenu();
                foreach (board_type board in list_head_scheme_manager.instance.defaultSchemeList)
                {
                    MenuItem temp_item = new MenuItem() { Tag = board };
                    temp_item.Click += type_menu_click;
                    PopupMenu.Items.Add(temp_item);
                }

                new_seperator.SetBackgroundKey("Brush.Border");
                PopupMenu.Items.Add(new_seperator);
                new_item.Click += new_menu_click;
                PopupMenu.Items.Add(new_item);

                PopupMenu.PlacementTarget = button;
                PopupMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            }


            // Counts the scheme entries that end up visible; that count decides whether creating a
            // new scheme is offered.
            int count = 0;
            foreach (var temp_item in PopupMenu.Items)
            {
                if (temp_item is MenuItem)
                {
                    MenuItem menu_item = temp_item as MenuItem;

                    if (menu_item != null && menu_item.Tag is board_type)
                    {
                        board_type type = (board_type)menu_item.Tag;
                        List<Weldalio.Sdk.ModuleModel.RelatedQuotationDefinition> rel = list_head_scheme_manager.instance.get_items_defs(type);
                        // A scheme with no item definitions is hidden. new_menu_click treats such
                        // a scheme as free to create.
                        if (rel == null || rel.Count == 0)
                        {
                            menu_item.Visibility = System.Windows.Visibility.Collapsed;
                            continue;
                        }
                        

                        menu_item.Header = list_head_scheme_manager.instance.GetSchemeName(type);
                        menu_item.Visibility = System.Windows.Visibility.Visible;


                        if (m_board_type == type)
                        {
                            menu_item.IsChecked = true;
                        }
                        else
                        {
                            menu_item.IsChecked = false;
                        }

                        count++;
                    }
                }
            }

            // Creating a scheme is offered only while fewer than five schemes are visible; e.g. 4
            // visible shows it, 5 hides it.
            new_item.Visibility = count < 5 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            new_seperator.Visibility = new_item.Visibility;

            PopupMenu.IsOpen = true;
        }

        /// <summary>
        /// Raises BoardChanged only when the type really changes, so picking the already current
        /// scheme does nothing.
        /// </summary>
        public void set_board_type(board_type type)
        {
            if (m_board_type != type)
            {
                m_board_type = type;
                button.Content = list_head_scheme_manager.instance.GetSchemeName(m_board_type);

                head_scheme_selected_change_EventArgs _eventArgs = new head_scheme_selected_change_EventArgs()
                {
                    type = type
                };

                // The handler is copied to a local before the null check and the call.
                BoadTypeChangedHandler boardChangedHandler = BoardChanged;
                if (boardChangedHandler != null)
                {
                    boardChangedHandler(_eventArgs);
                }

            }
        }

        private void type_menu_click(object obj, RoutedEventArgs e)
        {
            MenuItem item = obj as MenuItem;
            if (item != null)
            {
                // Each scheme entry's Tag holds its board_type, set when the menu is built.
                board_type type = (board_type)item.Tag;
                set_board_type(type);
            }
        }

        /// <summary>
        /// Opens a modal rename dialog for the current scheme. On confirm it reloads the label from
        /// the manager and returns true; it does not raise BoardChanged.
        /// </summary>
        public bool Rename()
        {
            CreateNewSchemeCtrl control = new CreateNewSchemeCtrl(m_board_type, list_head_scheme_manager.instance.GetSchemeName(m_board_type));
            control.MessageTitle.Visibility = System.Windows.Visibility.Collapsed;
            control.RightButton.SetContentKey("Common.DialogCancel");
            WeldalioWindow window = control.MakeNotifyWindow(control, 318, 157, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "重命名方案");
            window.Owner = Helpers.get_nearest_parent_with_type<WeldalioWindow>(this);
            window.ShowInTaskbar = false;
            bool? result = window.ShowDialog();

            if (result.HasValue && result.Value)
            {
                button.Content = list_head_scheme_manager.instance.GetSchemeName(m_board_type);
                return true;
            }
            else
            {
                return false;
            }
        }

        private void new_menu_click(object obj, RoutedEventArgs e)
        {
            // Subscribers are told a change is about to happen before the dialog opens; this event
            // carries no type.
            head_scheme_selected_change_EventArgs _eventArgs = new head_scheme_selected_change_EventArgs()
            {
                isPreChanging = true
            };
            BoardChanged?.Invoke(_eventArgs);

            // Only the first scheme with no definitions is offered for creation. The loop stops
            // after that dialog whether it was confirmed or not, and if no empty scheme exists
            // only the pre-change event is raised.
            foreach (board_type board in list_head_scheme_manager.instance.defaultSchemeList)
            {
                List<Weldalio.Sdk.ModuleModel.RelatedQuotationDefinition> rel = list_head_scheme_manager.instance.get_items_defs(board);
                if ((rel == null || rel.Count == 0))
                {
                    CreateNewSchemeCtrl control = new CreateNewSchemeCtrl(board, list_head_scheme_manager.instance.GetSchemeName(board));
                    control.MessageTitle.Visibility = System.Windows.Visibility.Collapsed;
                    control.RightButton.SetContentKey("Common.DialogCancel");
                    
                    WeldalioWindow window = control.MakeNotifyWindow(control, 318, 157, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "新建表头方案");
                    window.Owner = Helpers.get_nearest_parent_with_type<WeldalioWindow>(this);
                    window.ShowInTaskbar = false;
                    bool? result = window.ShowDialog();

                    if (result.HasValue && result.Value)
                    {
                        // The type is set directly rather than through set_board_type, so the
                        // event raised is the isNew one below and not a plain type change.
                        m_board_type = board;
                        button.Content = list_head_scheme_manager.instance.GetSchemeName(m_board_type);

                        _eventArgs = new head_scheme_selected_change_EventArgs()
                        {
                            type = board,
                            isNew = true
                        };
                        BoardChanged?.Invoke(_eventArgs);
                    }
                    break;
                }
            }

        }

       
        /// <summary>
        /// A public delegate field, read by set_board_type and new_menu_click; its arguments carry
        /// type, isPreChanging and isNew.
        /// </summary>
        public BoadTypeChangedHandler BoardChanged;
    }
}
