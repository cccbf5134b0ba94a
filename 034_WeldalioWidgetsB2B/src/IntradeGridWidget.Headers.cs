/*
 * Builds and manages the column headers of the securities grid. Each Field becomes a
 * DataGridColumnHeader whose content is a styled TextBlock, or a settings and restore panel for
 * the zero field when the name-check block is on. Header clicks go to HandleClickColumn, width
 * changes update the stored column definition and flag the request list for recalculation, and
 * sort restores reset sort_field, scroll position and selection before calling request_securites
 * again. re_create_colums rebuilds the column definitions from RelatedQuotationDefinition entries,
 * and get_real_array reads them back in on-screen order. The file also opens a trade record window
 * and a web screening window, and keeps one lazily built drop-down menu that all headers share.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.Api.Quotes;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using TextBlock = System.Windows.Controls.TextBlock;

namespace Weldalio.Widgets.B2B
{
    public partial class IntradeGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IIntradeBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventLanguage, IIntradeLocalDataSettable, ISecuritiesChangedable, IGotoMainWindow, IFrozenColumnCountSettable, ILocalDataChanged, IIntradeQueryCountSettable, ISecurityGridVScrollPositionChanged, IIntradeGridMenuItems, IIntradeRequestFields, ISecurityGridConfig, ISetSecurityGridUI, IIntradeGridMouseEvents
    {
        private TextBlock add_header_textblock(Field field)
        {
            // The text is empty when the name-check block is off and the field ID is 0, or when
            // the display name contains the marker text; otherwise it comes from GetFileldName.
            var header = !IsHasCheckNameBlock && field.FieldID == 0 ? string.Empty : field.DisplayName.Contains("股票分类标记") ? string.Empty : GetFileldName(field);
            // Localization runs after that choice, so an empty header is also passed through
            // GetCurrentLanguageText.
            header = Languages.GetCurrentLanguageText(header);

            if (field.FieldID.Equals(900011))
            {
                header = string.Empty;
            }
            // Horizontal padding is Columnpadding minus 2, clamped at zero. For example,
            // Columnpadding 6 gives 4 and Columnpadding 1 gives 0.
            TextBlock head_textblock = new TextBlock { VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Stretch, Text = header, Padding = new Thickness(Math.Max(Columnpadding - 2, 0), 0, Math.Max(Columnpadding - 2, 0), 0) };
            RelatedQuotationDefinition t;
            // A field with ID 0 has no numeric identity to match on, so its definition is looked
            // up by trimmed name against the field's display name.
            if (field.FieldID == 0)
            {
                t = head_list.ToList().FirstOrDefault(o => o.name.Trim() == field.GetFieldDisplayName() || o.name.Trim() == field.GetFieldDisplayName());
            }
            else
            {
                t = head_list.ToList().FirstOrDefault(o => o.id == field.FieldID);
            }
            // A missing definition and a definition with an empty fontsize both fall back to the
            // smaller header font key.
            if (t == null)
            {
                head_textblock.SetFontSizeKey(FontKeys.Smaller);//表头字体
            }
            else
            {
                if (!string.IsNullOrEmpty(t.fontsize))
                {
                    head_textblock.SetFontSizeKey(t.fontsize);
                }
                else
                {
                    head_textblock.SetFontSizeKey(FontKeys.Smaller);
                }
            }
            // FixedFontSizeKey is applied after the per-column key, so it overrides that key. The
            // 28 size also gets 12 units of vertical padding and a fixed height of 60.
            if (!string.IsNullOrEmpty(FixedFontSizeKey))
            {
                head_textblock.SetFontSizeKey(FixedFontSizeKey);
                if (FixedFontSizeKey == FontKeys.FontSize28)
                {
                    head_textblock.Padding = new Thickness(Columnpadding, 12, Columnpadding, 12);
                    head_textblock.Height = 60;
                }

            }
            if (!string.IsNullOrEmpty(HeaderBrushKey))
                head_textblock.SetForegroundKey(HeaderBrushKey);

            return head_textblock;
        }
        /// <summary>
        /// Frozen columns are restored only when the count has dropped to zero or below. The
        /// request list is flagged for recalculation before requesting, because freezing changes
        /// which columns are visible.
        /// </summary>
        private void on_mouse_up()
        {
            if (data_grid.FrozenColumnCount <= 0)
            {
                data_grid.FrozenColumnCount = frozencolumncount;
                is_need_calc_request_list = true;
                request_securites();
            }
        }

        #region Public method


        /// <summary>
        /// Each definition is placed at its column's DisplayIndex, so the result follows the
        /// on-screen order rather than the order of the Columns collection.
        /// </summary>
        public RelatedQuotationDefinition[] get_real_array()
        {
            RelatedQuotationDefinition[] head_list_temp = new RelatedQuotationDefinition[data_grid.Columns.Count];
            bool is_special_uncompare_item = false;
            foreach (var item in data_grid.Columns)
            {

                if (item.Header is DataGridColumnHeader)
                {

                    Field field = (item.Header as DataGridColumnHeader).Tag as Field;
                    // A quote field with an empty display name and ID 0 has no definition to
                    // record, so its slot is left null.
                    if (field is QuoteField && string.IsNullOrEmpty(field.DisplayName) && field.FieldID == 0)
                    {
                        is_special_uncompare_item = true;
                        continue;

                    }
                    head_list_temp[item.DisplayIndex] = m_conrol_columns_defs[field];
                }
            }
            // Nulls are stripped only when such a column was skipped. For example, five columns
            // with one skipped give four entries; otherwise the array keeps exactly Columns.Count
            // slots.
            if (is_special_uncompare_item)
            {
                return head_list_temp.Where(item => item != null).ToArray();
            }
            return head_list_temp;
        }

        public void re_create_colums(intrade_board_type type, RelatedQuotationDefinition[] column_array)
        {
            // ItemsSource is detached first. The table is then cleared and refilled with the same
            // number of empty rows, so the row count survives while the old cell values are
            // dropped.
            data_grid.ItemsSource = null;
            int count = data_table.Rows.Count;
            data_table.Clear();
            for (int i = 0; i < count; i++)
            {
                data_table.Rows.Add();

            }

            // The columns and every index map keyed by them are cleared together, so no stale
            // field or position remains for the new column set.
            data_grid.Columns.Clear();
            _column_index.Clear();
            _column_disply_index.Clear();
            m_conrol_columns_defs.Clear();
            is_need_calc_request_list = true;
            m_b2b_board_type = type;


            head_list = column_array;
            List<Field> fields1 = new List<Field>();
            // An entry without itext becomes a plain quote field with the entry's id and name,
            // data type Six and decreasing sort. An entry with itext reuses its attached
            // IwencaiField, or builds one from its name and itext.
            foreach (RelatedQuotationDefinition t in column_array)
            {
                if (string.IsNullOrEmpty(t.itext))
                {
                    fields1.Add(new QuoteField((uint)t.id, t.name, FieldDataType.Six, SortOrder.Decreasing));
                }
                else
                {

                    if (t.related_obj != null && t.related_obj is IwencaiField)
                    {
                        fields1.Add(t.related_obj as IwencaiField);
                    }
                    else
                    {
                        fields1.Add(IwencaiField.from_ui_text(t.name, t.itext));
                    }
                }
            }

            // head_list already holds column_array at this point, so the font lookups in
            // add_header_textblock and the new fields describe the same columns.
            fields = fields1;
        }
        /// <summary>
        /// Each call opens a new non-resizable 600 by 800 window, centred on screen, that hosts a
        /// TrasactionNoteBoard for the parent module. The Loaded handler sets the resize mode again
        /// and sets the title content once the window exists.
        /// </summary>
        void ShowTradeNode()
        {
            WeldalioWindow window = new WeldalioWindow(false)
            {
                Name = ModifySchemeStr,
                Title = ModifySchemeStr,
                ResizeMode = ResizeMode.NoResize,
                Width = 600,
                Height = 800,
                Content = new TrasactionNoteBoard(ParentModule),
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };

            window.Loaded += (sender1, e1) =>
            {
                (sender1 as WeldalioWindow).ResizeMode = ResizeMode.NoResize;
                (sender1 as WeldalioWindow).SetTitleContent("成交档案");
            };
            window.ShowInTaskbar = true;
            window.Show();
        }
        void popup_news_window(string url)
        {
            // Any window left open from an earlier call is closed before a new one is created, so
            // only one screening window shows at a time.
            if (m_browser != null)
            {
                // The browser's host window is closed only if it is visible. The browser itself is
                // always disposed, because a new one is created below.
                window = WeldalioWindow.GetParentWindow(m_browser);
                if (window != null)
                    if (window.IsVisible)
                    {
                        window.Close();

                    }
                m_browser.Dispose();
            }
            // The image is not disposed, because it is kept and reused across calls; only the
            // window that currently hosts it is closed.
            if (ie6_image != null)
            {
                window = WeldalioWindow.GetParentWindow(ie6_image);
                if (window != null)
                    if (window.IsVisible)
                    {
                        window.Close();

                    }
            }
            WeldalioWindow window1 = new WeldalioWindow(false)
            {
                Title = "问财选股"
            };
            // When is_ie6 reports true, the window shows the tip image or a text label, and url is
            // never loaded.
            if (WebControlInstance.instance.is_ie6())
            {
                try
                {
                    if (ie6_image == null)
                    {
                        ie6_image = new Image();
                        // The image path is resolved against the application base directory. If
                        // building the image throws, the catch shows a text label instead.
                        BitmapImage bitmap_image = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "res/ie6_tip.png"));
                        ie6_image.Height = 218;
                        ie6_image.Width = 329;
                        ie6_image.Source = bitmap_image;
                        ie6_image.Stretch = Stretch.None;
                    }
                    // A WPF element can have only one logical parent, so the reused image is
                    // detached from its previous ContentControl before it is placed in the new
                    // window.
                    var ie6_parent = ie6_image.Parent as ContentControl;
                    if (ie6_parent != null)
                        ie6_parent.Content = null;
                    window1.Content = ie6_image;
                }
                catch (Exception)
                {

                    window1.Content = new Label
                    {
                        Content = "您的IE版本过低，无法打开该页面。\r\n" + "请升级至IE8及以上",
                        VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center
                    };
                }

            }
            else
            {
                m_browser = new WebBrowser();
                window1.Content = m_browser;
                // Navigation waits for Loaded, so the browser is already part of the shown window
                // when it starts loading the url.
                m_browser.Loaded += (sender1, e1) =>
                {
                    m_browser.Navigate(url);
                };
            }
            window1.HideMaxBtn();

            window1.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window1.Loaded += (sender1, e1) =>
            {
                var hw = sender1 as WeldalioWindow;
                if (hw != null)
                    hw.SetTitleContent("问财选股");
            };
            window1.Show();


        }

        #endregion
        /// <summary>
        /// The header binds its text to the resource named by Key through SetResourceReference, so
        /// the text updates when that resource is replaced.
        /// </summary>
        private static MenuItem GetMenuItem(string Key)
        {

            MenuItem add_stock_menu_item_temp = new MenuItem();
            TextBlock name_textblock_temp = new TextBlock();
            name_textblock_temp.SetResourceReference(TextBlock.TextProperty, Key);
            add_stock_menu_item_temp.Header = name_textblock_temp;
            return add_stock_menu_item_temp;
        }
        //在表格列宽变化的时候计算一下可见的请求列表
        private void ColumnSizeChanged(object sender, SizeChangedEventArgs e)
        {

            // The zero field's header is skipped, so its width never touches the definitions map.
            Field field = (sender as DataGridColumnHeader).Tag as Field;
            if (field.Equals(QuoteFields.zero))
                return;

            // Widths are compared as truncated integers. For example, an ActualWidth of 80.7 is
            // stored as 80, and only a change in whole units flags the request list for
            // recalculation.
            if (m_conrol_columns_defs[field].width != (int)(sender as DataGridColumnHeader).ActualWidth)
            {
                is_need_calc_request_list = true;
                m_conrol_columns_defs[field].width = (int)(sender as DataGridColumnHeader).ActualWidth;
            }



        }

        private void add_stock_by_setting(object obj, RoutedEventArgs e)
        {

            // The nearest ancestor that implements IBlockStockChangeSetable receives the change.
            // The add window opens over this widget's parent window for the current block, and
            // then a click action is sent for the favourites page.
            IBlockStockChangeSetable IBlockStockChangeSetable = Helpers.get_nearest_parent_with_type<IBlockStockChangeSetable>(this);
            Helpers.ShowBlockStockAddSecuritesWindow("Common.AddStock", WeldalioWindow.GetParentWindow(this), IBlockStockChangeSetable, block);
            WeldalioBratenor.Current.SendActionAnywhere(WeldalioBratenor.GetPageActionId(PageNames.FavouritesPage, "AddSecurities"), PageNames.FavouritesPage, BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.Common, new string[] { "添加股票", "齿轮设置" });
        }
        private void add_sort_settting(DataGridColumnHeader column_header, Field field)
        {

            // These elements are stored in fields, so each call replaces them, and the handlers
            // below always use the latest instances.
            DockPanel sort_setting_panel = new DockPanel();
            sort_setting_panel.LastChildFill = false;
            restore_head_text = new TextBlock { Text = "恢复" };
            restore_head_text.Visibility = System.Windows.Visibility.Collapsed;
            restore_head_text.SetFontSizeKey(FontKeys.Smaller);
            column_header.ToolTip = "还原成默认排序";
            DockPanel.SetDock(restore_head_text, Dock.Left);
            sort_setting_panel.Children.Add(restore_head_text);
            sort_setting = new WeldalioIcon("DrawingGroup.Settings");
            restore_combo = new Label
            {
                Content = sort_setting,
                BorderThickness = ThickNessHelper.zero,
                Background = Brushes.Transparent,
                Margin = new Thickness(-3, 0, 5, 0),
                Padding = new Thickness(5, 0, 0, 0)
            };
            sort_setting_panel.Children.Add(restore_combo);
            DockPanel.SetDock(restore_combo, Dock.Left);
            // Pressing the settings icon opens the shared menu below it. Marking the press handled
            // keeps it from routing on to the column header.
            restore_combo.PreviewMouseDown += new MouseButtonEventHandler((sender, e) =>
            {
                var menu = GetDropContextMenu();
                if (add_stock_menu_item != null)
                {
                    // The add-stock item is hidden for the recent block and shown for every other
                    // block.
                    add_stock_menu_item.Visibility = block.Equals(Blocks.my_recent) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                }
                menu.PlacementTarget = restore_combo;
                menu.Placement = PlacementMode.Bottom;
                menu.IsOpen = true;
                e.Handled = true;

            });
            // Resets the label background to transparent on hover, so entering the icon leaves no
            // visible highlight.
            restore_combo.MouseEnter += new MouseEventHandler((sender, e) =>
            {
                restore_combo.Background = Brushes.Transparent;

            });
            restore_head_text.PreviewMouseDown += new MouseButtonEventHandler((sender, e) =>
            {
                // The restore branch runs only while the settings label is missing or hidden, that
                // is, while the restore text is the visible part. Otherwise a press on the text
                // opens the same menu as the icon.
                if (restore_combo == null || !restore_combo.IsVisible)
                {
                    sort_field = QuoteFields.zero;

                    // Only the favourites block also resets the shared stock manager's sort type
                    // to default.
                    if (_block.Equals(Blocks.my_favourite))
                    {
                        SelfStockManager.instance.sort_type = SelfStockSortType.Default;
                    }
                    restore_combo.Visibility = Visibility.Visible;
                    restore_head_text.Visibility = Visibility.Collapsed;
                    // The previously sorted header gets its plain name back without the arrow. A
                    // name containing the marker text becomes a single space, and
                    // sort_column_header is then cleared so no other restore touches it.
                    if (sort_column_header != null && (sort_column_header.Content is TextBlock))
                    {
                        (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Field).GetFieldDisplayName().Contains("股票分类标记") ? " " : (sort_column_header.Tag as Field).GetFieldDisplayName();
                        sort_column_header = null;
                    }

                    // The order is to scroll to the top, mark the next request as the first, drop
                    // the selection, then request securities, so the reloaded list starts from the
                    // top with nothing selected.
                    set_scrollbar_value(0, true);
                    is_first_requset = true;


                    data_grid.UnselectAll();
                    request_securites();
                    WeldalioBratenor.Current.SendActionInPage(24929, BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.Common, new string[] { "排序", "恢复" });

                }
                else
                {
                    var menu = GetDropContextMenu();
                    if (add_stock_menu_item != null)
                    {
                        add_stock_menu_item.Visibility = block.Equals(Blocks.my_recent) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                    }
                    menu.PlacementTarget = restore_combo;
                    menu.Placement = PlacementMode.Bottom;
                    menu.IsOpen = true;
                    e.Handled = true;
                }


            });
            column_header.Content = sort_setting_panel;
        }
        internal ContextMenu GetDropContextMenu()
        {
            // The menu is built once and then reused. Later calls return it as it is, and the
            // callers set PlacementTarget themselves before opening it.
            if (DropContextMenu != null)
                return DropContextMenu;
            DropContextMenu = new ContextMenu();
            add_stock_menu_item = GetMenuItem("SecurityGrid.AddStock");
            if (DropContextMenu.Items.Count < 2)
            {
                DropContextMenu.Items.Add(add_stock_menu_item);
                DropContextMenu.Placement = PlacementMode.Bottom;
                add_stock_menu_item.Click += new RoutedEventHandler(add_stock_by_setting);
            }
            DropContextMenu.PlacementTarget = restore_combo;
            return DropContextMenu;
        }

        /// <summary>
        /// Performs the same sort reset as the restore text, but it always resets the stock
        /// manager's sort type, whatever the block, and restores the header name without the
        /// marker-text check.
        /// </summary>
        private void HandleNameHeadRestore(object obj, EventArgs e)
        {

            sort_field = QuoteFields.zero;
            SelfStockManager.instance.sort_type = SelfStockSortType.Default;
            if (sort_column_header != null && (sort_column_header.Content is TextBlock))
            {
                (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Field).GetFieldDisplayName();
                sort_column_header = null;
            }

            set_scrollbar_value(0, true);
            is_first_requset = true;


            data_grid.UnselectAll();
            request_securites();
        }

        private DataGridColumnHeader add_header(Field field, ColumnAlignment alignment)
        {

            DataGridColumnHeader header_column_header = new DataGridColumnHeader()
            {
                Tag = field,
                Cursor = Cursors.Hand
            };
            if (HeaderBackGroundBrush != null)
            {
                header_column_header.Background = HeaderBackGroundBrush;
            }
            // Every header reports its size changes, so width changes reach ColumnSizeChanged and
            // the stored definition.
            header_column_header.SizeChanged += new SizeChangedEventHandler(ColumnSizeChanged);


            // The settings panel replaces the text only for the zero field, only when the
            // name-check block is on, and only when none of the three is_new_three flags are set.
            if (IsHasCheckNameBlock && field.Equals(QuoteFields.zero) && !is_new_three_self && !is_new_three_add && !is_new_three_new)
            {
                add_sort_settting(header_column_header, field);

            }
            else
            {
                var head_text = add_header_textblock(field);

                // The current sort field gets an arrow: down for decreasing, up for any other
                // order. Its header is remembered in sort_column_header so a restore can remove
                // the arrow later.
                if (field.Equals(sort_field) && !field.Equals(QuoteFields.zero))
                {
                    head_text.Text = (field.GetFieldDisplayName().Contains("股票分类标记") ? string.Empty : field.GetFieldDisplayName()) + (sort_order_type == SortOrder.Decreasing ? "↓" : "↑");
                    sort_column_header = header_column_header;

                }
                // An Iwencai field with a timestamp has its text block registered under that
                // field. A field with a null type is also added to Iwencai_update_type_headers.
                if (field is IwencaiField)
                {

                    var iwencai_field = field as IwencaiField;
                    if (!string.IsNullOrEmpty(iwencai_field.timestamp))
                    {
                        Iwencai_update_headers[iwencai_field] = head_text;
                    }
                    if (iwencai_field.type == null)
                    {
                        Iwencai_update_type_headers.Add(iwencai_field);
                    }

                }

                header_column_header.Content = head_text;
                // The xiaogongmu_bonds block gets no click or double-click handling on its
                // headers, so its columns cannot be sorted from the header.
                if (!block.Equals(Blocks.xiaogongmu_bonds))
                {
                    header_column_header.Click += new RoutedEventHandler((sender, e) =>
                    {

                        DataGridColumnHeader temp_header = sender as DataGridColumnHeader;
                        HandleClickColumn(temp_header, head_text, temp_header.Tag as Field);
                    });
                    // A double-click runs the same handling as a click and is then marked handled.
                    header_column_header.PreviewMouseDoubleClick += new MouseButtonEventHandler((sender, e) =>
                    {
                        DataGridColumnHeader temp_header = sender as DataGridColumnHeader;
                        HandleClickColumn(temp_header, head_text, temp_header.Tag as Field);
                        e.Handled = true;
                    });
                }

            }
            // This handler is added to every header after any sorting handlers, so for every
            // header the double-click is swallowed once those handlers have run.
            header_column_header.PreviewMouseDoubleClick += new MouseButtonEventHandler((sender, e) =>
            {

                e.Handled = true;
            });
            // Moving the pointer over any header closes every open cell popup and stops its timer.
            header_column_header.PreviewMouseMove += new MouseEventHandler((sender, e) =>
            {

                HideAllPopups();
            });
            SetColumnHeaderTextAlignment(alignment, field, header_column_header);
            return header_column_header;
        }

        private void SetColumnHeaderTextAlignment(ColumnAlignment alignment, Field field, DataGridColumnHeader column_header)
        {
            // In Auto mode, an Iwencai field is left-aligned when its type is STR in any letter
            // case, and right-aligned otherwise, including a null type. The code, name, LKYY and
            // industry fields are left-aligned, and every other field is right-aligned.
            if (alignment == ColumnAlignment.Auto)
            {
                var item = field as IwencaiField;
                if (item != null)
                {
                    if (item.type != null && item.type.ToUpper() == "STR")
                        column_header.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
                    else
                    {
                        column_header.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);
                    }
                }
                else if (field.Equals(QuoteFields.full_code) ||
                   field.Equals(QuoteFields.security_name) ||
                   field.Equals(QuoteFields.LKYY) ||
                    field.Equals(QuoteFields.industry))
                    column_header.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
                else
                    column_header.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);
            }
            else if (alignment == ColumnAlignment.Center)
            {
                column_header.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
            }
            else
            {
                // Left gives left alignment; any other non-Auto, non-Center value gives right
                // alignment.
                column_header.SetValue(Control.HorizontalContentAlignmentProperty, alignment == ColumnAlignment.Left ? HorizontalAlignment.Left : HorizontalAlignment.Right);
            }
        }

        private void HideAllPopups()
        {
            // Each timer is stopped only when its popup was open. Only mini_trend_pop is
            // null-checked; the other two popups are used directly.
            if (source_popup.IsOpen)
            {
                source_popup.IsOpen = false;
                SourcePopupTimer.Stop();
            }
            if (extrend_cell_popup.IsOpen)
            {
                extrend_cell_popup.IsOpen = false;
                ExtrendPopupTimer.Stop();
            }
            if (mini_trend_pop != null && mini_trend_pop.IsOpen)
            {
                mini_trend_pop.IsOpen = false;
                MiniTrendPopupTimer.Stop();
            }
        }



        DoubleAnimation hide_search_animation { get; set; }

        /// <summary>
        /// The handler removes itself, so it runs once for each time it is subscribed.
        /// </summary>
        private void expand_complete(object sender, EventArgs e)
        {
            ShowSearchAnimation.Completed -= expand_complete;
        }
        /// <summary>
        /// Closes the search popup only after the hide animation has finished, and removes itself
        /// so the handler runs once per subscription.
        /// </summary>
        private void hide_complete(object sender, EventArgs e)
        {
            hide_search_animation.Completed -= hide_complete;
            popup_search.IsOpen = false;
        }

        /// <summary>
        /// Wraps root_layout_panel in a new UserControl with the default font configuration
        /// applied.
        /// </summary>
        public UserControl CreateDefaultLayout()
        {
            UserControl userControl = new UserControl();
            userControl.SetDefaultFontConfig();
            userControl.Content = root_layout_panel;
            return userControl;
        }
    }
}
