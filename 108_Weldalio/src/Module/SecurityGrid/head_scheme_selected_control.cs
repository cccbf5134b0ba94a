/*
 * A scheme picker for grid header schemes: a combo-style button shows the selected scheme's name
 * and opens a context menu of the default scheme types. Types with no column definitions are
 * hidden. A "new" entry appears while fewer than five schemes are defined, and it offers a create
 * dialog for the first undefined type. Picking an entry or creating a scheme updates the stored
 * type and the button text, then calls the BoardChanged delegate. Rename reopens the dialog for
 * the current type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using Weldalio.UI;



namespace Module.SecurityGrid
    {
    /// <summary>
    /// Payload for BoardChanged. type is the newly selected scheme, isNew marks a scheme just
    /// created, and isPreChanging marks the notice sent before the create dialog, when type stays
    /// unknown.
    /// </summary>
    public class head_scheme_selected_change_EventArgs : EventArgs
        {
        public bool isNew;

        public bool isPreChanging;
        public board_type type = board_type.unknown;
        }

    class head_scheme_selected_control : UserControl
        {
        /// <summary>
        /// Currently selected scheme type; the button text and the menu's check mark follow it.
        /// </summary>
        private board_type m_board_type=board_type.unknown;
        private ContextMenu PopupMenu = null;
        /// <summary>
        /// A public delegate field called directly on each selection change, and before and after
        /// creating a scheme; a null value means no listener.
        /// </summary>
        public BoadTypeChangedHandler BoardChanged;
        public Border br = new Border();
        public Border br_other = new Border();
        public Weldalio.Sdk.Controls.ComboxButton button = new Weldalio.Sdk.Controls.ComboxButton();
        private Thickness ThiThickness_br_other = new Thickness(1, 1, 1, 1);
        private Thickness ThiThickness_br = new Thickness(0, 1, 0, 0);

        #region new
        MenuItem new_item = new WeldalioMenuItem() { Header = "新建方案" };
        Separator new_seperator = new Separator() { Height = 1, Margin = new Thickness(0, 2, 0, 2) };
        #endregion

        /// <summary>
        /// Nests the button in an inner border with only a top edge, inside an outer border with
        /// all four edges, each with its own theme brush. The button starts with the selected
        /// scheme's name.
        /// </summary>
        public head_scheme_selected_control(board_type selectedType)
            {
            m_board_type = selectedType;
            this.br_other.Child = br; ;
            this.br_other.BorderThickness = this.ThiThickness_br_other;
            br_other.BorderBrush = Weldalio.UI.Theme.ResourceBrush("Brush.WeldalioTag.OtherBorder");

            this.br.Child = button;
            this.br.BorderThickness = this.ThiThickness_br;
            br.BorderBrush = Weldalio.UI.Theme.ResourceBrush("Brush.WeldalioTag.HighLightBorder");
            button.BorderThickness = Weldalio.Sdk.ThickNessHelper.zero;
            button.Content = list_head_scheme_manager.instance.GetSchemeName(m_board_type);
            button.Click += new RoutedEventHandler(this.handle_button_click);
            this.BorderThickness = Weldalio.Sdk.ThickNessHelper.zero;
            this.Background = Brushes.Transparent;
            button.Padding = new Thickness(8, 0, 4, 0);
            this.Content = br_other;
            }

        /// <summary>
        /// Builds the menu on the first click only, then refreshes it on every click. Each scheme
        /// entry's header, visibility and check mark are re-read from the scheme manager before the
        /// menu opens.
        /// </summary>
        void handle_button_click(object sender, RoutedEventArgs e)
            {
            if (PopupMenu == null)
                {
                PopupMenu = new ContextMenu();
                // Each default scheme type gets one entry tagged with that type, which
                // type_menu_click reads back.
                foreach (board_type boardType in list_head_scheme_manager.instance.defaultSchemeList)
                    {
                    WeldalioMenuItem menuItem = new WeldalioMenuItem() { Tag = boardType };
                    menuItem.Click += new System.Windows.RoutedEventHandler(this.type_menu_click);
                    PopupMenu.Items.Add(menuItem);
                    }
                #region insert new
                Weldalio.Sdk.Controls.SeparatorExtension.SetBackgroundKey(new_seperator, BrushKeys.Border);
                PopupMenu.Items.Add(new_seperator);
                new_item.Click += new RoutedEventHandler(this.new_menu_click);
                PopupMenu.Items.Add(new_item);
                #endregion
                PopupMenu.PlacementTarget = this.button;
                PopupMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                }
            // IsChecked_Count counts visible, defined schemes, not checked entries.
            int IsChecked_Count = 0;
            foreach(var item in PopupMenu.Items)
                {
                if (item is MenuItem)
                    {
                    MenuItem menu = item as MenuItem;
                    if(menu!=null&&menu.Tag is board_type)
                        {
                        board_type schemeType = (board_type)menu.Tag;
                        List<Weldalio.Sdk.ModuleModel.RelatedQuotationDefinition> indexs = list_head_scheme_manager.instance.get_items_defs(schemeType);
                        // A type with no column definitions is treated as not yet created and is
                        // hidden from the list.
                        if (indexs==null||indexs.Count==0)
                            {
                            menu.Visibility = Visibility.Collapsed;
                            }
                        else
                            {
                            menu.Header = list_head_scheme_manager.instance.GetSchemeName(schemeType);
                            menu.Visibility = Visibility.Visible;
                            if (m_board_type == schemeType)
                                menu.IsChecked = true;
                            else
                                menu.IsChecked = false;
                            IsChecked_Count++;
                            }
                        }
                    }
                }
            #region new 
            // The new entry and its separator show only while fewer than five schemes are defined.
            // Example: four defined shows them; five hides them.
            new_item.Visibility = IsChecked_Count < 5 ? Visibility.Visible : Visibility.Collapsed;
            new_seperator.Visibility = new_item.Visibility;
            #endregion
            PopupMenu.IsOpen = true;
            }
        /// <summary>
        /// Does nothing when the type is unchanged, so no BoardChanged call is made. Otherwise it
        /// updates the button text and then notifies the listener.
        /// </summary>
        public void set_board_type(board_type type)
            {
            if (m_board_type != type)
                {
                m_board_type = type;
                button.Content = list_head_scheme_manager.instance.GetSchemeName(m_board_type);
                head_scheme_selected_change_EventArgs arg = new head_scheme_selected_change_EventArgs() { type = type };
                if (BoardChanged != null)
                    BoardChanged(arg);
                }
            }

        /// <summary>
        /// The Tag set when the menu was built gives the chosen type.
        /// </summary>
        private void type_menu_click(object obj, RoutedEventArgs e)
            {
            MenuItem menu = obj as MenuItem;
            if (menu != null)
                {
                board_type head_type = (board_type)menu.Tag;
                set_board_type(head_type);
                }
            }

        /// <summary>
        /// Opens the scheme dialog for the current type and name. On OK it re-reads the name into
        /// the button and returns true; on cancel it returns false.
        /// </summary>
        public bool Rename()
            {
            CreateNewSchemeCtrl createNewSchemeCtrl = new CreateNewSchemeCtrl(m_board_type, list_head_scheme_manager.instance.GetSchemeName(m_board_type));
            createNewSchemeCtrl.MessageTitle.Visibility = Visibility.Collapsed;
            createNewSchemeCtrl.RightButton.SetContentKey("Common.DialogCancel");
            WeldalioWindow newWindowInterface = createNewSchemeCtrl.MakeNotifyWindow(createNewSchemeCtrl, 318, 157, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "重命名方案");
            newWindowInterface.Owner = WeldalioWindow.GetParentWindow(this);
            newWindowInterface.ShowInTaskbar = false;
            if (newWindowInterface.ShowDialog() == true)
                {
                button.Content = list_head_scheme_manager.instance.GetSchemeName(m_board_type);
                return true;
                }
            return false;
            }

        #region new 
        /// <summary>
        /// Sends the pre-change notice first, then opens a create dialog for the first default type
        /// with no definitions. The loop stops after that type whether the dialog was confirmed or
        /// cancelled. If every type is defined, only the pre-change notice is sent.
        /// </summary>
        private void new_menu_click(object obj, RoutedEventArgs e)
            {
            head_scheme_selected_change_EventArgs arg = new head_scheme_selected_change_EventArgs() { isPreChanging = true };
            if (BoardChanged != null)
                BoardChanged(arg);
            foreach (board_type boardType in list_head_scheme_manager.instance.defaultSchemeList)
                {
                List<Weldalio.Sdk.ModuleModel.RelatedQuotationDefinition> indexs = list_head_scheme_manager.instance.get_items_defs(boardType);
                if (indexs == null || indexs.Count == 0)
                    {
                    CreateNewSchemeCtrl createNewSchemeCtrl = new CreateNewSchemeCtrl(boardType, list_head_scheme_manager.instance.GetSchemeName(boardType));
                    createNewSchemeCtrl.MessageTitle.Visibility = Visibility.Collapsed;
                    createNewSchemeCtrl.RightButton.SetContentKey("Common.DialogCancel");
                    WeldalioWindow newWindowInterface = createNewSchemeCtrl.MakeNotifyWindow(createNewSchemeCtrl, 318, 157, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "新建表头方案");
                    newWindowInterface.Owner = WeldalioWindow.GetParentWindow(this);
                    newWindowInterface.ShowInTaskbar = false;
                    if (newWindowInterface.ShowDialog() == true)
                        {
                        // On OK the new type becomes current and the listener is told with isNew
                        // set.
                        m_board_type = boardType;
                        button.Content = list_head_scheme_manager.instance.GetSchemeName(m_board_type);
                        arg = new head_scheme_selected_change_EventArgs() { type = boardType, isNew = true };
                        if (BoardChanged != null)
                            BoardChanged(arg);
                        }

                    break;
                    }
                }
            }
        #endregion
        }
    }
