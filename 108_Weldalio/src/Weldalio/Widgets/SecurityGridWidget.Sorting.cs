/*
 * Handles column-header sorting for the security grid: it builds header content, reacts to header
 * clicks, and puts the grid back to its default order. add_header builds each column header and
 * stores the Field in its Tag. Click handling goes to HandleClickColumnSorting, or to a LineUp
 * header's own click. GridHeaderSorting records sort_field and sort_order_type, updates
 * sort_column_header and calls TarggerSortingAsync, which pages in main-and-follow mode and
 * otherwise scrolls to the top and calls request_securites again. The restore handlers set
 * sort_field back to QuoteFields.zero, restore the old header text and request again. The settings
 * drop-down menu is built on first use and cached in DropContextMenu.
 */
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Common;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using IFieldsSettable = Weldalio.Context.IFieldsSettable;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using IIndexSettable = Weldalio.Context.IIndexSettable;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using ISecuritiesSettable = Weldalio.Context.ISecuritiesSettable;
using SelfStockManager = Weldalio.Sdk.SelfStockManager;
using SortArgs = Weldalio.Core.SortArgs;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;

using PageNames = Weldalio.Context.Misc.PageNames;
using TelsatixField = Weldalio.Sdk.Datas.Telsatix.TelsatixField;
using Weldalio.Sdk.Datas.Telsatix;

namespace Weldalio.Widgets
{
    public partial class SecurityGridWidget : Weldalio.Sdk.ModuleModel.Widget, ISecuritiesSettable, IFieldsSettable,
        ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable,
        ILocalSecuritiesSettable,
        IFavoriteSchemeSettable, IBoardTypeSettable, IBoardTypeSettable2, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig,
        ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISetStockPoolDataSettable, IShanghaiFuturesGettabe,
        IWeekEventLanguage, IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable, ISecuritiesChangedable, IGotoMainWindow,
        IFrozenColumnCountSettable, IResetColumnSettable, ISecurityGridConfig, ISetSecurityGridUI, ISecurityGridVScrollPositionChanged, IInjectMenus,
        ISmallWindowConfig, ILocalSecuritiesCallBackAble, INewThemeColorChangedInterface, IOverlapFunction, IStoreBlockSettable, ITimerCallBackSettable,
        ICellShowProvider, ICustomBusinessCast, IMcpGetDataInterface, ISealedContainerInterface, IClawContext

    {
        /// <summary>
        /// 设置组件 恢复Block 表头增加恢复标记
        /// </summary>
        /// <param name="column_header"></param>
        private void add_sort_settting(DataGridColumnHeader column_header, Field field)
        {
            // Creates new restore_combo and restore_head labels on every call and keeps them in
            // fields, so that GetDropContextMenu, ResetRestoreHeadVisibility and the restore
            // handlers work on the labels of the header built most recently.
            var panel = new DockPanel();
            sort_setting = new WeldalioIcon("DrawingGroup.Settings");
            this.restore_combo = new Label
            {
                Content = sort_setting,
                BorderThickness = ThickNessHelper.zero,
                Background = Brushes.Transparent,
                Margin = new Thickness(0, 0, 2, 0),
                ToolTip = "设置"
            };
            // The menu is built or reused through GetDropContextMenu, and item state is refreshed
            // against the current Block each time it opens. The number and colour label sort items
            // are enabled only if the mark manager reports at least one stock with a number mark
            // or a colour mark; a null MarkManager makes both checks false.
            this.restore_combo.PreviewMouseDown += (sender, e) => {
                var cm = GetDropContextMenu();
                bool flag = WeldalioContextHelper.MarkManager?.GetStockWithNumberMark().Any() == true
                        || WeldalioContextHelper.MarkManager?.GetStockWithColorMark().Any() == true;
                check_number_item.IsEnabled = flag;
                check_color_item.IsEnabled = flag;
                if (add_stock_menu_item != null)
                {// 自选股ETF等从table剥离,此处适配
                    // Adding a stock is hidden for the local securities, recent and held-stock
                    // blocks and shown for every other block.
                    add_stock_menu_item.Visibility = Block.Equals(Blocks.local_securities) ||
                        Block.Equals(Blocks.my_recent) || Block.Equals(Blocks.HoldStock) ?
                        Visibility.Collapsed : Visibility.Visible;
                }

                if (check_number_item != null)
                {
                    // Sorting by number label is hidden for the local securities and held-stock
                    // blocks.
                    check_number_item.Visibility = Block.Equals(Blocks.local_securities) || Block.Equals(Blocks.HoldStock) ?
                        Visibility.Collapsed : Visibility.Visible;
                }

                if (check_color_item != null)
                {
                    // Sorting by colour label uses the same rule as sorting by number label: it is
                    // hidden for the local securities and held-stock blocks.
                    check_color_item.Visibility = Block.Equals(Blocks.local_securities) || Block.Equals(Blocks.HoldStock) ?
                        Visibility.Collapsed : Visibility.Visible;
                }

                // SyncWatchlistNowMenu exists only when the frozen_screen special config was on
                // when the menu was built, and it is shown only for the my_favourite block.
                if (SyncWatchlistNowMenu != null)
                {
                    SyncWatchlistNowMenu.Visibility = Block.Equals(Blocks.my_favourite) ? Visibility.Visible : Visibility.Collapsed;
                }

                // Opens the menu below the settings icon. Marking the press handled stops it from
                // routing on, so the column header underneath does not also take it as a sort
                // click.
                cm.PlacementTarget = restore_combo;
                cm.Placement = PlacementMode.Bottom;
                cm.IsOpen = true;
                e.Handled = true;
            };
            // Sets the background back to transparent whenever the pointer enters, so hover
            // styling does not show on the settings icon.
            this.restore_combo.MouseEnter += (sender, e) => {
                this.restore_combo.Background = Brushes.Transparent;
            };
            // Starts collapsed; ResetRestoreHeadVisibility, called by add_header right after this
            // method, and the restore handler decide when it is shown.
            this.restore_head = new Label()
            {
                Margin = new Thickness(2, 0, 2, 0),
                BorderThickness = ThickNessHelper.zero,
                Background = Theme.Brushes[BrushKeys.Transparent],
                Content = new WeldalioIcon("DrawingGroup.Recover")
                {
                },
                VerticalAlignment = VerticalAlignment.Center,
                ToolTip = "还原成默认排序",
                Visibility = Visibility.Collapsed
            };
            panel.AddChild(restore_combo, Dock.Right);
            panel.AddChild(restore_head, Dock.Right);
            this.restore_head.PreviewMouseDown += Restore_head_text_PreviewMouseDown;
            column_header.Content = panel;
        }

        /// <summary>
        /// Restores the default order from the restore icon. QuoteFields.zero as sort_field means
        /// "no sort column", and add_header uses the same value to mark the first column. The
        /// shared SelfStockManager sort type is cleared only for the my_favourite block.
        /// </summary>
        private void Restore_head_text_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.sort_field = Weldalio.Core.QuoteFields.zero;
            if (this._block.Equals(Blocks.my_favourite))
            {
                SelfStockManager.instance.sort_type = SelfStockSortType.None;
            }
            this.restore_head.Visibility = Visibility.Collapsed;
            // Only a header whose content is a TextBlock gets its label back. The
            // stock-classification-mark column gets a single space instead of its display name.
            if (this.sort_column_header != null && (this.sort_column_header.Content as TextBlock) != null)
            {
                var text = this.sort_column_header.Tag as Field;
                (this.sort_column_header.Content as TextBlock).Text = text.GetFieldDisplayName().Contains("股票分类标记") ? " " : text.GetFieldDisplayName();
                this.sort_column_header = null;
            }
            // Scrolls to the top, flags the next request as the first one and drops the selection
            // before asking for data again, so the data comes back in default order from row zero.
            this.set_scrollbar_value(0);
            this.is_first_requset = true;
            this.data_grid.UnselectAll();
            this.request_securites();
            // Reports the restore action to WeldalioBratenor with the property tags 排序 and 恢复.
            WeldalioBratenor.Current.SendActionInPage(24929, property: new string[] { "排序", "恢复" });
        }

        /// <summary>
        /// Builds the menu only once; later calls return the cached instance. The item fields are
        /// assigned here, so the PreviewMouseDown handler must call this method before it touches
        /// them.
        /// </summary>
        internal ContextMenu GetDropContextMenu()
        {
            if (DropContextMenu != null)
            {
                return DropContextMenu;
            }
            DropContextMenu = new ContextMenu();
            add_stock_menu_item = GetMenuItem("SecurityGrid.AddStock");
            check_number_item = GetMenuItem("SecurityGrid.NumberLabelOrdering");
            check_color_item = GetMenuItem("SecurityGrid.ColorLabelOrdering");
            modify_scheme_menu_item = GetMenuItem("SecurityGrid.EditHeader");
            // A menu created just above has no items, so on its first build this branch always
            // runs and each item and click handler is added exactly once.
            if (DropContextMenu.Items.Count < 2)
            {
                DropContextMenu.Items.Add(add_stock_menu_item);
                DropContextMenu.Items.Add(check_number_item);
                DropContextMenu.Items.Add(check_color_item);
                // The watchlist sync item is created only under the frozen_screen special config;
                // otherwise SyncWatchlistNowMenu stays null and the open handler skips it.
                if (Helpers.GetSpecialConfig(Functions.frozen_screen, false))
                {
                    SyncWatchlistNowMenu = GetMenuItem("SecurityGrid.SyncWatchlist");
                    SyncWatchlistNowMenu.Click += new RoutedEventHandler((object s, RoutedEventArgs e) =>
                    {
                        Weldalio.Sdk.NewProtocol.SelfStock.SyncNow(SelfStockOptions.Sync);
                    });
                    DropContextMenu.Items.Add(SyncWatchlistNowMenu);
                }
                //头设置
                if (is_support_head_setting || is_support_local_strategy_head_setting)
                {
                    // The edit-header item joins the menu only when header editing or local
                    // strategy header editing is supported, but its Click handler below is
                    // attached in every case.
                    DropContextMenu.Items.Add(modify_scheme_menu_item);
                }
                DropContextMenu.Placement = PlacementMode.Bottom;
                modify_scheme_menu_item.Click += new RoutedEventHandler(modify_scheme_by_setting);
                add_stock_menu_item.Click += new RoutedEventHandler(add_stock_by_setting);
                check_number_item?.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(SortByNumberCheck));
                check_color_item?.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(SortByColorCheck));
            }
            // The target is set again on every call because add_sort_settting swaps in a new
            // restore_combo label each time a settings header is built.
            DropContextMenu.PlacementTarget = restore_combo;
            return DropContextMenu;
        }

        /// <summary>
        /// Restore handler for the name column header in the mini app or the futures small window.
        /// Unlike the restore-icon handler, it clears the SelfStockManager sort type for every
        /// block, leaves restore_head alone, shows the classification-mark name unchanged and
        /// reports no action.
        /// </summary>
        private void HandleNameHeadRestore(object obj, EventArgs e)
        {
            this.sort_field = Weldalio.Core.QuoteFields.zero;
            SelfStockManager.instance.sort_type = SelfStockSortType.None;
            if (this.sort_column_header != null && (this.sort_column_header.Content as TextBlock) != null)
            {
                (this.sort_column_header.Content as TextBlock).Text = (this.sort_column_header.Tag as Field).GetFieldDisplayName();
                this.sort_column_header = null;
            }
            this.set_scrollbar_value(0);
            this.is_first_requset = true;
            this.data_grid.UnselectAll();
            this.request_securites();
        }

        /// <summary>
        /// When a header changes size, the rows are laid out again.
        /// </summary>
        private void Column_header_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdateLayoutRows(true);
        }

        public void ClearSecuritesGrid()
        {
            // The work is posted to the application dispatcher without waiting, so the method
            // returns before the cache and grid are cleared, and it may be called from any thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.cache.Clear();
                this.empty_security_grid();
            }));
        }

        public void RequestSecurites()
        {
            // Posts the request to the UI dispatcher; the caller does not wait for the request or
            // see its result.
            Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                await this.request_securites();
            }));
        }


        /// <summary>
        /// Returns the cached cell value as a number, or 0 when the cached value is bad. Text is
        /// cut at the first "%": for example "3.25%" becomes "3.25" and then 3.25. Double.Parse
        /// uses the current culture and throws FormatException on text that is not numeric.
        /// </summary>
        public double GetCellValue(Security security, Field field)
        {
            Double result = 0;
            var value = this.cache.GetData(security, field);
            if (!value.IsBad())
            {
                var value_string = value.ToString();
                if (value_string.IndexOf("%") > -1)
                {
                    value_string = value_string.Substring(0, value_string.IndexOf("%"));
                    result = Double.Parse(value_string);
                }
                else
                {
                    result = Double.Parse(value_string);
                }
            }
            return result;

        }

        /// <summary>
        /// sort_order_type is stored before any check, so it changes even when the click is
        /// rejected below. The sort is rejected if the field is in NotSupportSortFields, if the
        /// grid does not allow user sorting, or if it is a Telsatix field outside my_favourite and
        /// self or strategy blocks.
        /// </summary>
        private void GridHeaderSorting(DataGridColumnHeader clicked_column_header, SortOrder sortOrder)
        {
            this.sort_order_type = sortOrder;
            TextBlock clicked_control = clicked_column_header.Content as TextBlock;
            var text = clicked_column_header.Tag as Field;
            if (this.NotSupportSortFields.Contains(text))
            {
                return;
            }
            if (!this.data_grid.CanUserSortColumns)
            {
                return;
            }
            if (text.IsBelongsToTelsaTix() && !(this._block == Blocks.my_favourite) && !this._block.IsSelfBlockOrStrategyBlock())
            {// 表格板块未授权
                return;
            }
            // In the my_favourite block of the mini app, sorting by rise percentage or by latest
            // price is reported as a separate action.
            if (IsMiniApp && Block.Equals(Blocks.my_favourite))
            {
                if (text.Equals(QuoteFields.rise_percentage))
                {
                    WeldalioBratenor.Current.SendActionAnywhere(24946, PageNames.GlobalPage, args: new string[] { "自选股", "涨幅排序", "小窗" });
                }
                else if (text.Equals(QuoteFields.latest))
                {
                    WeldalioBratenor.Current.SendActionAnywhere(24962, PageNames.GlobalPage, args: new string[] { "自选股", "现价排序", "小窗" });
                }
            }
            // A click on the header that is already sorted keeps sort_column_header and only
            // applies the order passed in. JLR_NEW is sorted through zxjlr.
            if (clicked_column_header == this.sort_column_header)
            {
                // The header text only runs through the language lookup here; no arrow is added to
                // it.
                clicked_control.Text = Theme.Languages.GetCurrentLanguageText(clicked_control.Text);
                this.bratenor_header_sorting(text, sort_order_type, text.GetFieldDisplayName());
                this.sort_field = text;
                if (this.sort_field.Equals(Weldalio.Core.QuoteFields.JLR_NEW))
                {
                    this.sort_field = Weldalio.Core.QuoteFields.zxjlr;
                }
                TarggerSortingAsync();
            }
            else
            {
                // For a different header, JLR_NEW is first mapped to zxjlr, and the field must
                // have a positive FieldID and pass is_can_click_column before any state changes.
                Field sort_ext_field = text;
                if (sort_ext_field.Equals(Weldalio.Core.QuoteFields.JLR_NEW))
                {
                    sort_ext_field = Weldalio.Core.QuoteFields.zxjlr;
                }
                if (sort_ext_field.FieldID > 0 && is_can_click_column(sort_ext_field))
                {
                    if (this.sort_column_header != null)
                    {
                        // The previous header gets its plain, localized display name back, or a
                        // single space for the stock-classification-mark column.
                        var previous_text_block = this.sort_column_header.Content as TextBlock;
                        if (previous_text_block != null)
                        {
                            //原组件从此去的名字，去掉了箭头 ，现在头让UI他们做
                            previous_text_block.Text = (this.sort_column_header.Tag as Field).GetFieldDisplayName().Contains("股票分类标记") ?
                                " " : (this.sort_column_header.Tag as Field).GetFieldDisplayName();

                            previous_text_block.Text = Theme.Languages.GetCurrentLanguageText(previous_text_block.Text);
                        }
                    }
                    // The reported action uses the clicked field (text), while sort_field holds
                    // the mapped field.
                    this.sort_column_header = clicked_column_header;
                    clicked_control.Text = Theme.Languages.GetCurrentLanguageText(clicked_control.Text);
                    this.sort_field = sort_ext_field;
                    bratenor_header_sorting(text, sort_order_type, text.GetFieldDisplayName());
                    TarggerSortingAsync();
                }
            }
        }

        /// <summary>
        /// Declared async void, so callers go on without waiting for the reload. In main-and-follow
        /// mode it only pages and never goes back to the top. It does nothing at all when the first
        /// MainAndFollow flag is false.
        /// </summary>
        private async void TarggerSortingAsync()
        {
            // Takes the page size from manager.portview_size, cast to short.
            short visible_row_count = (short)(this.manager.portview_size);
            if (this.MainAndFollow != null && this.weldalio_func == weldalio_function.mainfollow)
            {
                if (this.MainAndFollow.Item1 && !this.MainAndFollow.Item2)
                {
                    // With the first flag on and the second off, it sorts from visible_begin and
                    // then moves back one page. For example, with visible_begin 40 and 20 visible
                    // rows, the scroll index becomes 20.
                    await SetScrollToSpecifyIndex(this.visible_begin, visible_row_count, new SortArgs(visible_begin - 1, 0, this.sort_order_type, this.sort_field));
                    this.SetScrollIndexByValue(this.visible_begin - visible_row_count);
                    return;
                }
                else if (this.MainAndFollow.Item1 && this.MainAndFollow.Item2)
                {
                    // With both flags set, the method steps forward one page. It then returns
                    // without scrolling to the top or making a new request.
                    await SetScrollToSpecifyIndex(this.visible_begin, visible_row_count, new SortArgs(visible_begin - 1, 0, this.sort_order_type, this.sort_field));
                    this.SetScrollIndexByValue(this.visible_begin + visible_row_count);
                    return;
                }
                else
                {
                    return;
                }
            }
            // Outside main-and-follow mode the grid goes back to the top, flags the next request
            // as the first one, clears the selection and reloads.
            this.set_scrollbar_value(0);
            this.is_first_requset = true;
            this.data_grid.UnselectAll();
            await this.request_securites();
        }

        /// <summary>
        /// Uses the LineUp header manager's custom header when one is present, and a plain
        /// DataGridColumnHeader otherwise. Tag holds the Field, and every sort and restore handler
        /// reads the field back from it.
        /// </summary>
        protected DataGridColumnHeader add_header(Field field, ColumnAlignment alignment)
        {
            DataGridColumnHeader column_header = LineUpHeaderManager?.CreateCustomGridHeader(field, alignment) ?? new DataGridColumnHeader();
            column_header.Tag = field;
            column_header.Cursor = Cursors.Hand;
            // A LineUp header sorts through its own click (HeaderManager), once.
            if (!(column_header is LineUp.CustomGridHeader))
            column_header.Click += new RoutedEventHandler(delegate (object sender, RoutedEventArgs args)
            {
                // Plain headers send clicks to HandleClickColumnSorting; LineUp headers are
                // skipped above so that a click sorts only once.
                var header = sender as DataGridColumnHeader;
                HandleClickColumnSorting(header);
            });
            if (this.HeaderBackGroundBrush != null)
            {
                column_header.Background = this.HeaderBackGroundBrush;
            }
            // Fields whose ID is listed in UnSurportIds get no resize or mouse-up handlers.
            if (!list_head_scheme_manager.UnSurportIds.Contains(field.FieldID))
            {
                column_header.SizeChanged += this.ColumnSizeChanged;
                column_header.MouseUp += new MouseButtonEventHandler(this.MouseLeftButtonUpHandle);
            }
            // DropMenu

            if ((this.IsHasCheckNameBlock || this.is_support_sort_settting)
                && field.Equals(Weldalio.Core.QuoteFields.zero) && !is_new_three_self && !is_new_three_add && !is_new_three_new)
            {//只有表头第一列的恢复控件才需要添加设置
                // The settings and restore panel goes only on the QuoteFields.zero column, and
                // only when name checking or sort settings are supported and none of the three
                // is_new_three flags is set.
                this.add_sort_settting(column_header, field);
                // Runs after add_sort_settting has created a new, collapsed restore_head, so the
                // new label's visibility matches the current sort.
                ResetRestoreHeadVisibility();
            }
            else if (IsMiniApp && field.Equals(QuoteFields.security_name) && (this._block.Equals(Blocks.my_favourite) || this._block.IsSelfBlockOrStrategyBlock())
                    || IsFuturesSmallWindow && field.Equals(QuoteFields.security_name) &&
                    (this._block.Equals(Blocks.my_favourite) || this._block.IsSelfBlockOrStrategyBlock() || this._block.Equals(Blocks.my_recent)))
            {
                // && binds tighter than ||, so this branch runs for the name column either in the
                // mini app for my_favourite and self or strategy blocks, or in the futures small
                // window for those blocks plus my_recent. In either case a press on the header
                // restores the default order.
                name_restore_head_text = add_header_textblock(field);
                name_restore_head_text.PreviewMouseDown += HandleNameHeadRestore;
                column_header.Content = name_restore_head_text;
            }
            else if ((this.weldalio_func == weldalio_function.mainfollow || this.weldalio_func == weldalio_function.mm_stk_intro ||
                    this.weldalio_func == weldalio_function.toplist_beb) && field.Equals(QuoteFields.zero))
            {
                //序号组件做
                name_restore_head_text = add_header_textblock(field);
                if (name_restore_head_text != null)
                {
                    // By precedence this means my_favourite, or a self or strategy block whose id
                    // is not in the strategy block list; any other block hides the text.
                    if (_block.Equals(Blocks.my_favourite) || _block.IsSelfBlockOrStrategyBlock()
                        && !BlockStockManager.current.GetStragyBlockList().Any(q => q.id == _block.id))
                    {
                        name_restore_head_text.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        name_restore_head_text.Visibility = Visibility.Collapsed;
                    }
                }
                // The text reads 恢复 while a sort is active and 序号 otherwise, so the same label is
                // either the restore button or the row number heading.
                this.name_restore_head_text.Text = this.sort_field != Weldalio.Core.QuoteFields.zero ? "恢复" : "序号";
                this.name_restore_head_text.PreviewMouseDown += Name_restore_head_text_PreviewMouseDown;
                column_header.Content = name_restore_head_text;
            }
            else
            {
                TextBlock text_block = this.add_header_textblock(field);
                // When headers are rebuilt while this field is the sort field, it gets ↓ for
                // DESCEND and ↑ otherwise, and it becomes sort_column_header again, so the sort
                // state survives the rebuild.
                if (field.Equals(this.sort_field) && !field.Equals(Weldalio.Core.QuoteFields.zero))
                {
                    text_block.Text = (field.GetFieldDisplayName().Contains("股票分类标记") ? String.Empty : field.GetFieldDisplayName())
                                        + (this.sort_order_type == SortOrder.DESCEND ? "↓" : "↑");
                    this.sort_column_header = column_header;
                }
                // Iwencai fields with a timestamp are kept by field in Iwencai_update_headers so
                // their header text can be updated later. Fields with a null type are collected in
                // Iwencai_update_type_headers.
                if (field is IwencaiField)
                {
                    var telsatix = field as IwencaiField;
                    if (!String.IsNullOrEmpty(telsatix.timestamp))
                    {
                        this.Iwencai_update_headers[field] = text_block;
                    }
                    if (telsatix.type == null)
                    {
                        this.Iwencai_update_type_headers.Add(telsatix);
                    }
                }

                // Telsatix fields with a timestamp are added to the same header map as the Iwencai
                // fields.
                var telsatix_field = field as TelsatixField;
                if (telsatix_field != null && !string.IsNullOrEmpty(telsatix_field.Timestamp))
                {
                    this.Iwencai_update_headers[field] = text_block;
                }
                column_header.Content = text_block;
                if (is_support_head_setting || is_support_local_strategy_head_setting)
                {

                    var display_name = field.GetCommonDisplayName();
                    // Names of 7 or more characters are shown in full as the tooltip; shorter
                    // names get the hint that a right-click edits the header.
                    column_header.ToolTip = display_name.Length >= 7 ? display_name : "右键可以编辑表头项";
                }
                //web字段这些一定要放最后
                if (field.IsBelongsToTelsaTix())
                {
                    column_header.ToolTip = this.MakeWebFieldTips(field);
                }
                if (this.is_support_head_setting)
                {

                    // The header menu is rebuilt on each right-click, but only for fields that
                    // have an entry in m_conrol_columns_defs; other fields keep whatever
                    // ContextMenu they already had.
                    column_header.PreviewMouseRightButtonDown += new MouseButtonEventHandler((s, e) =>
                    {
                        var header_field = (s as DataGridColumnHeader).Tag as Field;
                        IDDtos dto;
                        if (this.m_conrol_columns_defs.TryGetValue(header_field, out dto))
                        {
                            column_header.ContextMenu = this.CreateHeaderMenu(header_field);
                        }
                    });
                    column_header.ContextMenuOpening += on_scheme_menu;
                }
                if (this.is_support_local_strategy_head_setting)
                {
                    // A single local-strategy menu is created once and shared by every header. It
                    // replaces any ContextMenu set above when both settings are on.
                    if (LocalStrategyHeader_menu == null)
                    {
                        LocalStrategyHeader_menu = new ContextMenu();
                        var menuitem = GetMenuItem("SecurityGrid.EditHeader");
                        LocalStrategyHeader_menu.Items.Add(menuitem);
                        menuitem.Click += this.on_modify_localstrategy_scheme;
                    }
                    column_header.ContextMenu = LocalStrategyHeader_menu;
                }
            }
            // Double clicks are marked handled at the header, so they go no further.
            column_header.PreviewMouseDoubleClick += new MouseButtonEventHandler((sender, e) =>
            {
                e.Handled = true;
            });
            this.SetColumnHeaderTextAlignment(alignment, field, column_header);
            return column_header;
        }

        /// <summary>
        /// Declared async void only so it can serve as an event handler; it waits for the restore
        /// to finish.
        /// </summary>
        private async void Name_restore_head_text_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            await this.OnRestoreHeaderSortingAsync();
        }

        /// <summary>
        /// Unlike the other restore handlers, all work after the reset depends on a TextBlock sort
        /// header existing. Without one, only sort_field and the SelfStockManager sort type are
        /// cleared, and no request is sent.
        /// </summary>
        private async Task OnRestoreHeaderSortingAsync()
        {
            this.sort_field = Weldalio.Core.QuoteFields.zero;
            SelfStockManager.instance.sort_type = SelfStockSortType.None;
            if (this.sort_column_header != null && (this.sort_column_header.Content as TextBlock) != null)
            {
                var text = this.sort_column_header.Tag as Field;
                (this.sort_column_header.Content as TextBlock).Text = text.GetFieldDisplayName().Contains("股票分类标记") ? String.Empty : text.GetFieldDisplayName();
                this.sort_column_header = null;
                // Main-and-follow mode pages the same way as TarggerSortingAsync and then returns
                // without scrolling to the top; with the first flag false it does nothing more.
                if (this.MainAndFollow != null && this.weldalio_func == weldalio_function.mainfollow)
                {
                    short visible_row_count = (short)(this.manager.portview_size);
                    if (this.MainAndFollow.Item1 && !this.MainAndFollow.Item2)
                    {
                        await this.SetScrollToSpecifyIndex(this.visible_begin, visible_row_count, new SortArgs(visible_begin - 1, 0, this.sort_order_type, this.sort_field));
                        this.SetScrollIndexByValue(this.visible_begin - visible_row_count);
                    }
                    else if (this.MainAndFollow.Item1 && this.MainAndFollow.Item2)
                    {
                        await this.SetScrollToSpecifyIndex(this.visible_begin, visible_row_count, new SortArgs(visible_begin - 1, 0, this.sort_order_type, this.sort_field));
                        this.SetScrollIndexByValue(this.visible_begin + visible_row_count);
                    }
                    return;
                }
                // In every other mode the grid goes back to the top, flags the next request as the
                // first one, clears the selection and reloads in default order.
                this.set_scrollbar_value(0);
                this.is_first_requset = true;
                this.data_grid.UnselectAll();
                this.request_securites();
            }
        }
    }
}
