/*
 * Builds and manages the security grid's column headers: header text and font size, which columns
 * take clicks, the header context menu for choosing, copying and editing column schemes, and the
 * gear drop-down used for sorting. A column layout is an array of RelatedQuotationDefinition that
 * list_head_scheme_manager keeps per board_type. re_create_colums turns such an array into fields,
 * get_real_array reads the grid's current column order back into an array, and save_scheme writes
 * it to the manager. The static menu handlers work on the shared static Header_menu_targe, which
 * on_scheme_menu and modify_scheme_by_setting set to the widget whose menu was used, so one of
 * those must run before the handlers fire. The file also opens popup windows for a web page and
 * for trade notes.
 */
using Battlefield.Engine;
using Weldalio.Core;
using Weldalio.Nano;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Battlefield.Standard.Widgets
{
    public partial class SecurityGridNewWidget : NewWidget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, INewSecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBoardTypeSettable2, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable, IMarketChanged, IWeakEventListener, IPythonGroupEventHandleAble
    {
        /// <summary>
        /// Decides whether a header click on a field's column is handled. A fixed set of five quote
        /// fields never takes clicks, and neither does the security name in mini-app mode. An
        /// IwencaiField takes clicks unless the block is one of the two AI-similarity blocks, but
        /// only when is_convert_to_bad returns false for the listed blocks. Any other field takes
        /// clicks.
        /// </summary>
        private bool is_can_click_column(Field field_id)
        {
            bool flag;
            if (field_id.Equals(QuoteFields.industry) || field_id.Equals(QuoteFields.RiseLimitState) || field_id.Equals(QuoteFields.RiseLimitType) || field_id.Equals(QuoteFields.AGGLZT) || field_id.Equals(QuoteFields.AISimiliartyIsOverlap))
            {
                flag = false;
            }
            else if (_is_mini_app && field_id.Equals(QuoteFields.security_name))
            {
                flag = false;
            }
            else if (field_id is IwencaiField)
            {
                // This test runs before the block test, so when it returns true the column takes
                // clicks even on the AI-similarity blocks.
                if (this.is_convert_to_bad(new Block[] { Blocks.today_focus_block, Blocks.recent_focus_block, Blocks.jgc, Blocks.local_securities }))
                {
                    flag = true;
                }
                else if (this._block.Equals(Blocks.ai_similiarty_type) || this._block.Equals(Blocks.ai_similarty_belong_block_type))
                {
                    flag = false;
                }
                else
                {
                    flag = true;
                }
            }
            else
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Returns the header text from the field's DisplayName. Any exception raised by the
        /// QuoteField test is swallowed, and the field's own DisplayName is returned after it.
        /// </summary>
        public string GetFileldName(Field field)
        {
            try
            {
                if (field is QuoteField && string.IsNullOrEmpty(field.DisplayName))
                {
                    return (field as QuoteField).DisplayName;
                }
            }
            catch (Exception)
            {
            }
            return field.DisplayName;
        }

        /// <summary>
        /// Builds a header TextBlock with 6-unit side padding. The text is empty when FieldID is 0
        /// and IsHasCheckNameBlock is false, when the name contains the fixed marker text, or when
        /// FieldID is 900011. Conversion to Traditional Chinese for the zh_tw language runs before
        /// the 900011 check.
        /// </summary>
        private TextBlock add_header_textblock(Field field)
        {
            string text;
            if (this.IsHasCheckNameBlock || field.FieldID != 0u)
            {
                text = field.DisplayName.Contains("股票分类标记") ? string.Empty : this.GetFileldName(field);
            }
            else
            {
                text = string.Empty;
            }
            if (Theme.CurrentLanguageID == "zh_tw")
            {
                text = Helpers.SC2TC(text);
            }
            if (field.FieldID.Equals(900011u))
            {
                text = string.Empty;
            }
            var textBlock = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Text = text,
                Padding = new Thickness(6.0, 0.0, 6.0, 0.0)
            };
            RelatedQuotationDefinition relatedQuotationDefinition;
            // A field with ID 0 has no numeric key into head_list, so it is matched by the trimmed
            // definition name against its display name; every other field is matched on id.
            // FirstOrDefault takes the first match, and later duplicates are ignored.
            if (field.FieldID == 0u)
            {
                relatedQuotationDefinition = (from o in this.head_list.ToList<RelatedQuotationDefinition>()
                                              where o.name.Trim() == FieldEx.GetFieldDisplayName(field) || o.name.Trim() == FieldEx.GetFieldDisplayName(field)
                                              select o).FirstOrDefault<RelatedQuotationDefinition>();
            }
            else
            {
                relatedQuotationDefinition = (from o in this.head_list.ToList<RelatedQuotationDefinition>()
                                              where o.id == field.FieldID
                                              select o).FirstOrDefault<RelatedQuotationDefinition>();
            }
            // The font size key comes from the matched definition's fontsize. It falls back to
            // FontKeys.Smaller both when nothing matches and when fontsize is null or empty.
            if (relatedQuotationDefinition == null)
            {
                textBlock.SetFontSizeKey(FontKeys.Smaller);
            }
            else if (!string.IsNullOrEmpty(relatedQuotationDefinition.fontsize))
            {
                textBlock.SetFontSizeKey(relatedQuotationDefinition.fontsize);
            }
            else
            {
                textBlock.SetFontSizeKey(FontKeys.Smaller);
            }
            return textBlock;
        }

        /// <summary>
        /// Acts only when the grid has no frozen columns. It then restores frozencolumncount, flags
        /// the request list for recalculation and requests securities again for the restored
        /// layout. When FrozenColumnCount is already positive, nothing happens.
        /// </summary>
        private void on_mouse_up()
        {
            if (this.data_grid.FrozenColumnCount <= 0)
            {
                this.data_grid.FrozenColumnCount = this.frozencolumncount;
                this.is_need_calc_request_list = true;
                this.request_securites();
            }
        }

        /// <summary>
        /// Runs as a column header's context menu opens. It records this widget in
        /// Header_menu_targe for the static click handlers, then sets each item's visibility and
        /// text. Items tagged with a board_type show only when the manager holds a non-empty
        /// definition list for that type, and their header is the scheme name converted for the
        /// current language.
        /// </summary>
        private void on_scheme_menu(object sender, ContextMenuEventArgs e)
        {
            Header_menu_targe = this;
            if (!Header_menu_targe._block.Equals(Blocks.my_favourite) && !Header_menu_targe._block.Equals(Blocks.my_recent))
            {
                list_head_scheme_manager.instance.get_block_type(Header_menu_targe._block.id);
            }
            foreach (MenuItem menuItem in (sender as DataGridColumnHeader).ContextMenu.Items)
            {
                if (menuItem == SynCronousFavoriteHeader)
                {
                    // The sync-from-favorites item and its sub-items appear only on the zj_zx and
                    // zj_zx_private boards.
                    SynCronousFavoriteHeader.Visibility = ((m_board_type == board_type.zj_zx || m_board_type == board_type.zj_zx_private) ? Visibility.Visible : Visibility.Collapsed);
                    if (SynCronousFavoriteHeader.Visibility == Visibility.Visible)
                    {
                        foreach (MenuItem menuItem2 in SynCronousFavoriteHeader.Items)
                        {
                            if (menuItem2.Tag is board_type)
                            {
                                board_type board_type2 = (board_type)menuItem2.Tag;
                                List<RelatedQuotationDefinition> items_defs = list_head_scheme_manager.instance.get_items_defs(board_type2);
                                menuItem2.Header = list_head_scheme_manager.instance.GetSchemeName(board_type2).GetCNString2LanguageString();
                                menuItem2.Visibility = ((items_defs == null || items_defs.Count == 0) ? Visibility.Collapsed : Visibility.Visible);
                            }
                        }
                    }
                }
                else if (menuItem != modifySchemeItem)
                {
                    // Scheme choices are hidden for any block that is neither my_favourite nor a
                    // block-stock id, and also for the stock_pool function. modifySchemeItem is
                    // excluded by the else-if, so its visibility stays as it is.
                    if ((this._block != Blocks.my_favourite && !this._block.isBlockStockId) || this.weldalio_func == weldalio_function.stock_pool)
                    {
                        menuItem.Visibility = Visibility.Collapsed;
                    }
                    else if (menuItem.Tag is board_type)
                    {
                        board_type board_type3 = (board_type)menuItem.Tag;
                        List<RelatedQuotationDefinition> items_defs2 = list_head_scheme_manager.instance.get_items_defs(board_type3);
                        menuItem.Header = list_head_scheme_manager.instance.GetSchemeName(board_type3).GetCNString2LanguageString();
                        menuItem.Visibility = ((items_defs2 == null || items_defs2.Count == 0) ? Visibility.Collapsed : Visibility.Visible);
                        // A check mark goes on the choice whose board_type equals the target
                        // widget's current board.
                        menuItem.IsChecked = board_type3 == Header_menu_targe.m_board_type;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the grid's layout back as definitions ordered by DisplayIndex, so a grid whose
        /// columns were dragged yields them in on-screen order. A quote field with ID 0 and an
        /// empty or placeholder display name gets no slot; seeing one sets flag, and then the null
        /// slots are dropped. Example: four columns with such a field shown at index 1 give a
        /// three-element array.
        /// </summary>
        public RelatedQuotationDefinition[] get_real_array()
        {
            var array = new RelatedQuotationDefinition[this.data_grid.Columns.Count];
            var flag = false;
            foreach (var dataGridColumn in this.data_grid.Columns)
            {
                if (dataGridColumn.Header is DataGridColumnHeader)
                {
                    var field = (dataGridColumn.Header as DataGridColumnHeader).Tag as Field;
                    if (field is QuoteField && (string.IsNullOrEmpty(field.DisplayName) || FieldEx.GetFieldDisplayName(field) == "无效字段") && field.FieldID == 0u)
                    {
                        flag = true;
                    }
                    else
                    {
                        // Assumes every other field has an entry in m_conrol_columns_defs, the map
                        // filled as columns are created.
                        array[dataGridColumn.DisplayIndex] = this.m_conrol_columns_defs[field];
                    }
                }
            }
            RelatedQuotationDefinition[] result;
            if (flag)
            {
                var array2 = (from item in array
                              where item != null
                              select item).ToArray<RelatedQuotationDefinition>();
                result = array2;
            }
            else
            {
                result = array;
            }
            return result;
        }

        /// <summary>
        /// Writes the current layout to the manager under m_board_type. save_scheme(false) clears
        /// is_head_modifed first, so it never writes and only discards the pending change.
        /// save_scheme(true) always writes. Either way is_head_modifed ends false.
        /// </summary>
        private void save_scheme(bool bSave)
        {
            if (!bSave)
            {
                this.is_head_modifed = false;
            }
            if (this.is_head_modifed || bSave)
            {
                list_head_scheme_manager.instance.insert_data(this.m_board_type, this.get_real_array(), true);
                this.is_head_modifed = false;
            }
        }

        /// <summary>
        /// Copies the scheme of the board type in the clicked item's Tag onto the target widget's
        /// board. If the saved list is null or has one entry or none, the system default
        /// definitions for that type are used instead. The target board is marked modified and the
        /// copy is stored. The target widget then rebuilds through ReloadedType with the "reset"
        /// reason.
        /// </summary>
        private static void OnSynChronousFavoriteScheme(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                var board_type = (board_type)(sender as MenuItem).Tag;
                var scheme = list_head_scheme_manager.instance.get_items_defs(board_type);
                if (scheme == null || scheme.Count <= 1)
                {
                    scheme = list_head_scheme_manager.instance.get_system_items_defs(board_type);
                }
                var array = scheme.ToArray();
                list_head_scheme_manager.instance.SetModifySchemeModify(Header_menu_targe.m_board_type);
                list_head_scheme_manager.instance.insert_data(Header_menu_targe.m_board_type, array, true);
                Header_menu_targe.ReloadedType(Header_menu_targe.m_board_type, array, "reset");
            }
        }

        /// <summary>
        /// Choosing the board already in use returns at once. For my_recent and my_favourite the
        /// choice is stored as the favorite type; for a block-stock id it is stored against that
        /// block's id; any other block stores nothing. This handler does not rebuild the columns
        /// itself.
        /// </summary>
        private static void on_choose_scheme(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                var board_type = (board_type)(sender as MenuItem).Tag;
                if (board_type == Header_menu_targe.m_board_type)
                {
                    return;
                }
                if (Header_menu_targe._block.Equals(Blocks.my_recent) || Header_menu_targe._block.Equals(Blocks.my_favourite))
                {
                    list_head_scheme_manager.instance.set_favorite_type(board_type, true);
                }
                else if (Header_menu_targe._block.isBlockStockId)
                {
                    list_head_scheme_manager.instance.set_block_type(Header_menu_targe._block.id, board_type);
                }
            }
        }

        /// <summary>
        /// Rebuilds the grid for a new scheme. ItemsSource is detached before the table changes.
        /// The table keeps its row count but its rows are replaced by empty ones, so 30 rows become
        /// 30 blank rows waiting for fresh data. Every column map is cleared and the request list
        /// flagged. m_board_type and head_list are updated before fields is assigned at the end.
        /// </summary>
        public void re_create_colums(board_type type, RelatedQuotationDefinition[] column_array)
        {
            this.data_grid.ItemsSource = null;
            var num = this.data_table.Rows.Count;
            this.data_table.Clear();
            for (var i = 0; i < num; i++)
            {
                this.data_table.Rows.Add(new object[0]);
            }
            this.data_grid.Columns.Clear();
            this._column_index.Clear();
            this._column_disply_index.Clear();
            this.m_conrol_columns_defs.Clear();
            this.is_need_calc_request_list = true;
            this.m_board_type = type;
            this.head_list = column_array;
            var list = new List<Field>();
            // Each definition becomes a field. Without itext it becomes a decimal QuoteField keyed
            // by id and name. An IwencaiField already held in related_obj is reused. Otherwise one
            // is built from name and itext.
            foreach (var relatedQuotationDefinition in column_array)
            {
                if (string.IsNullOrEmpty(relatedQuotationDefinition.itext))
                {
                    list.Add(new QuoteField((uint)relatedQuotationDefinition.id, relatedQuotationDefinition.name, FieldDataType.Decimal));
                }
                else if (relatedQuotationDefinition.related_obj != null && relatedQuotationDefinition.related_obj is IwencaiField)
                {
                    list.Add(relatedQuotationDefinition.related_obj as IwencaiField);
                }
                else
                {
                    list.Add(IwencaiField.from_ui_text(relatedQuotationDefinition.name, relatedQuotationDefinition.itext));
                }
            }
            this.fields = list;
        }

        /// <summary>
        /// Opens the scheme editor and reports a page action. It differs from on_modify_scheme2
        /// only in the action code and the labels it sends.
        /// </summary>
        private static void on_modify_scheme(object sender, RoutedEventArgs e)
        {
            show_scheme_window2();
            WeldalioBratenor.Current.SendActionInPage(24880, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), new[] { "编辑", "表头项" });
        }

        private static void on_modify_scheme2(object sender, RoutedEventArgs e)
        {
            show_scheme_window2();
            WeldalioBratenor.Current.SendActionInPage(24882, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), new[] { "编辑", "表头项(web)" });
        }

        /// <summary>
        /// Opens a new, non-resizable 600 by 800 window, centered on the screen, that shows a
        /// TrasactionNoteBoard. ResizeMode is set again and the title content applied once the
        /// window raises Loaded. Each call creates another window.
        /// </summary>
        private void ShowTradeNode()
        {
            var weldalioWindow = new WeldalioWindow(false, false)
            {
                Name = ModifySchemeStr,
                Title = ModifySchemeStr,
                ResizeMode = ResizeMode.NoResize,
                Width = 600.0,
                Height = 800.0,
                Content = new TrasactionNoteBoard(null),
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            weldalioWindow.Loaded += delegate (object sender1, RoutedEventArgs e1)
            {
                (sender1 as WeldalioWindow).ResizeMode = ResizeMode.NoResize;
                (sender1 as WeldalioWindow).SetTitleContent("成交档案");
            };
            weldalioWindow.ShowInTaskbar = true;
            weldalioWindow.Show();
        }

        private void popup_news_window(string url)
        {
            // The parent window of any earlier browser or notice image is closed before a new
            // window opens. The parent is looked up again on each call and cached in this.window.
            // The notice image is taken out of its old window so the new window can show it.
            if (this.m_browser != null)
            {
                this.window = WeldalioWindow.GetParentWindow(this.m_browser);
                if (this.window != null && this.window.IsVisible)
                {
                    this.window.Close();
                }
            }
            if (this.ie6_image != null)
            {
                this.window = WeldalioWindow.GetParentWindow(this.ie6_image);
                if (this.window != null && this.window.IsVisible)
                {
                    this.window.Close();
                }
                if (this.window != null)
                {
                    this.window.Content = null;
                }
            }
            var weldalioWindow = new WeldalioWindow(false, false) { Title = "问财选股" };
            // When is_ie6 reports true, a notice image is shown in place of a browser. The image
            // is created once, sized 329 by 218, and reused on later calls. If creating it throws,
            // a Label with a text notice is shown instead.
            if (WebControlInstance.instance.is_ie6())
            {
                try
                {
                    if (this.ie6_image == null)
                    {
                        this.ie6_image = new Image();
                        var source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "res/ie6_tip.png"));
                        this.ie6_image.Height = 218.0;
                        this.ie6_image.Width = 329.0;
                        this.ie6_image.Source = source;
                        this.ie6_image.Stretch = Stretch.None;
                    }
                    weldalioWindow.Content = this.ie6_image;
                }
                catch (Exception)
                {
                    weldalioWindow.Content = new Label
                    {
                        Content = "您的IE版本过低，无法打开该页面。\r\n请升级至IE8及以上",
                        VerticalContentAlignment = VerticalAlignment.Center,
                        HorizontalContentAlignment = HorizontalAlignment.Center
                    };
                }
            }
            else
            {
                // Each call creates a new browser and stores it in m_browser, which the next call
                // uses to find and close this window. Navigation to url starts only when the
                // browser raises Loaded.
                this.m_browser = new System.Windows.Controls.WebBrowser();
                weldalioWindow.Content = this.m_browser;
                this.m_browser.Loaded += delegate (object sender1, RoutedEventArgs e1)
                {
                    this.m_browser.Navigate(url);
                };
            }
            weldalioWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Title content and the hidden maximize button are applied in Loaded, because they use
            // the window's own title-bar parts.
            weldalioWindow.Loaded += delegate (object sender1, RoutedEventArgs e1)
            {
                var WeldalioWindow2 = sender1 as WeldalioWindow;
                if (WeldalioWindow2 != null)
                {
                    WeldalioWindow2.SetTitleContent("问财选股");
                    WeldalioWindow2.MaximizeButton.Visibility = Visibility.Collapsed;
                }
            };
            weldalioWindow.Show();
        }

        /// <summary>
        /// Runs when the scheme editor window closes. If its content is a
        /// custom_list_head_set_module with unsaved changes, a modal prompt owned by the target
        /// widget's window asks about them, and the module saves only when ShowDialog returns true.
        /// The module's control is then released and the target widget's window activated again.
        /// </summary>
        private static void on_close_scheme(object sender, EventArgs e)
        {
            var custom_list_head_set_module = (sender as WeldalioWindow).Content as custom_list_head_set_module;
            if (custom_list_head_set_module != null && custom_list_head_set_module.is_scheme_modify())
            {
                var weldalioWindow = new WeldalioWindow(false, false)
                {
                    Title = "提示",
                    Owner = Window.GetWindow(Header_menu_targe),
                    Width = 370.0,
                    Height = 170.0,
                    BorderBrush = Brushes.Black
                };
                var schemeTipQuestion = new SchemeTipQuestion();
                weldalioWindow.Content = schemeTipQuestion;
                weldalioWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                weldalioWindow.Focus();
                weldalioWindow.ResizeMode = ResizeMode.NoResize;
                weldalioWindow.Loaded += delegate (object sender1, RoutedEventArgs e1)
                {
                    (sender1 as WeldalioWindow).SetTitleContent("提示");
                    var WeldalioWindow2 = sender1 as WeldalioWindow;
                    WeldalioWindow2.MaximizeButton.Visibility = Visibility.Collapsed;
                    WeldalioWindow2.MinimizeButton.Visibility = Visibility.Collapsed;
                };
                if (weldalioWindow.ShowDialog().Value)
                {
                    custom_list_head_set_module.save_scheme();
                }
            }
            custom_list_head_set_module.ReleaseControl();
            var window = Window.GetWindow(Header_menu_targe);
            if (window != null)
            {
                window.Activate();
            }
        }

        /// <summary>
        /// Builds a menu item whose header text is bound with SetResourceReference to the given
        /// resource key, so the text follows later changes to that resource.
        /// </summary>
        private static MenuItem GetMenuItem(string Key)
        {
            var menuItem = new MenuItem();
            var textBlock = new TextBlock();
            textBlock.SetResourceReference(TextBlock.TextProperty, Key);
            menuItem.Header = textBlock;
            return menuItem;
        }

        /// <summary>
        /// Keeps the stored width of a column in step with its header's rendered width, truncated
        /// to an int. The zero placeholder field is ignored. Only a change in the integer width
        /// counts: 80.4 and 80.9 both give 80 and save nothing. On a change the request list is
        /// flagged and the scheme saved through Dispatcher.Invoke at Send priority.
        /// </summary>
        private void ColumnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var field = (sender as DataGridColumnHeader).Tag as Field;
            if (field.Equals(QuoteFields.zero))
            {
                return;
            }
            if ((int)(sender as DataGridColumnHeader).ActualWidth != this.m_conrol_columns_defs[field].width)
            {
                this.is_need_calc_request_list = true;
                this.m_conrol_columns_defs[field].width = (int)(sender as DataGridColumnHeader).ActualWidth;
                this.Dispatcher.Invoke(delegate
                {
                    this.save_scheme(true);
                }, System.Windows.Threading.DispatcherPriority.Send);
            }
        }

        /// <summary>
        /// Sets Header_menu_targe to this widget before opening the editor, because on_close_scheme
        /// and the other static handlers read it.
        /// </summary>
        private void modify_scheme_by_setting(object obj, RoutedEventArgs e)
        {
            Header_menu_targe = this;
            show_scheme_window2();
            WeldalioBratenor.Current.SendActionAnywhere(24931, PageNames.FavouritesPage, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), new[] { "编辑", "齿轮设置", "表头项" });
        }

        /// <summary>
        /// Finds the nearest ancestor that implements IBlockStockChangeSetable and opens the
        /// add-securities window for this block, with that ancestor passed as its parent.
        /// </summary>
        private void add_stock_by_setting(object obj, RoutedEventArgs e)
        {
            var parent = Helpers.get_nearest_parent_with_type<IBlockStockChangeSetable>(this);
            Helpers.ShowBlockStockAddSecuritesWindow("添加股票", WeldalioWindow.GetParentWindow(this), parent, this.block);
            WeldalioBratenor.Current.SendActionAnywhere(24894, PageNames.FavouritesPage, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), new[] { "添加股票", "齿轮设置" });
        }

        /// <summary>
        /// Switches to custom order. It clears sort_field to zero, shows the restore text in place
        /// of the gear and sets the shared sort type to custom. It resets the previous sort
        /// header's text to the field's plain display name. Then it scrolls to the top, marks the
        /// next request as the first, clears the selection and requests securities again.
        /// </summary>
        private void check_sort_by_setting(object obj, RoutedEventArgs e)
        {
            this.sort_field = QuoteFields.zero;
            this.restore_combo.Visibility = Visibility.Collapsed;
            this.restore_head_text.Visibility = Visibility.Visible;
            SelfStockManager.instance.sort_type = SelfStockSortType.custom;
            if (this.sort_column_header != null)
            {
                (this.sort_column_header.Content as TextBlock).Text = FieldEx.GetFieldDisplayName(this.sort_column_header.Tag as Field);
            }
            this.set_scrollbar_value(0);
            this.is_first_requset = true;
            this.data_grid.UnselectAll();
            this.request_securites();
            WeldalioBratenor.Current.SendActionAnywhere(24951, PageNames.FavouritesPage, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), new[] { "标记排序", "齿轮设置" });
        }

        /// <summary>
        /// Replaces a header's content with a DockPanel that holds a hidden restore text and a gear
        /// label, each wired to its mouse handlers. restore_head_text, sort_setting and
        /// restore_combo are overwritten on each call, so they always point at the controls of the
        /// last header passed in.
        /// </summary>
        private void add_sort_settting(DataGridColumnHeader column_header, Field field)
        {
            var dockPanel = new DockPanel
            {
                LastChildFill = false
            };
            this.restore_head_text = new TextBlock
            {
                Text = "恢复",
                Visibility = Visibility.Collapsed
            };
            this.restore_head_text.SetFontSizeKey(FontKeys.Smaller);
            column_header.ToolTip = "还原成默认排序";
            DockPanel.SetDock(this.restore_head_text, Dock.Left);
            dockPanel.Children.Add(this.restore_head_text);
            this.sort_setting = new WeldalioIcon("DrawingGroup.Settings");
            this.restore_combo = new Label
            {
                Content = this.sort_setting,
                BorderThickness = ThickNessHelper.zero,
                Background = Brushes.Transparent,
                Margin = new Thickness(-3.0, 0.0, 5.0, 0.0),
                Padding = new Thickness(5.0, 0.0, 0.0, 0.0)
            };
            dockPanel.Children.Add(this.restore_combo);
            DockPanel.SetDock(this.restore_combo, Dock.Left);
            this.restore_combo.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(on_restore_combo_mouse_down);
            this.restore_combo.MouseEnter += new System.Windows.Input.MouseEventHandler(on_restore_combo_mouse_enter);
            this.restore_head_text.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(on_restore_head_text_mouse_down);
            column_header.Content = dockPanel;
        }

        /// <summary>
        /// Builds the gear drop-down once and caches it in DropContextMenu. Later calls only point
        /// PlacementTarget at the current restore_combo, which add_sort_settting may have replaced.
        /// The edit-header item is added only if is_support_head_setting is true when the menu is
        /// first built. The click handlers are attached only on that first build.
        /// </summary>
        internal ContextMenu GetDropContextMenu()
        {
            if (DropContextMenu != null)
            {
                DropContextMenu.PlacementTarget = this.restore_combo;
                return this.DropContextMenu;
            }
            this.DropContextMenu = new ContextMenu();
            this.add_stock_menu_item = GetMenuItem("SecurityGrid.AddStock");
            this.check_item = GetMenuItem("SecurityGrid.LabelOrdering");
            this.modify_scheme_menu_item = GetMenuItem("SecurityGrid.EditHeader");
            if (DropContextMenu.Items.Count < 2)
            {
                DropContextMenu.Items.Add(this.add_stock_menu_item);
                DropContextMenu.Items.Add(this.check_item);
                if (this.is_support_head_setting)
                {
                    DropContextMenu.Items.Add(this.modify_scheme_menu_item);
                }
                DropContextMenu.Placement = PlacementMode.Bottom;
                modify_scheme_menu_item.Click += new RoutedEventHandler(modify_scheme_by_setting);
                add_stock_menu_item.Click += new RoutedEventHandler(add_stock_by_setting);
                check_item.Click += new RoutedEventHandler(check_sort_by_setting);
            }
            DropContextMenu.PlacementTarget = this.restore_combo;
            return DropContextMenu;
        }
    }
}
