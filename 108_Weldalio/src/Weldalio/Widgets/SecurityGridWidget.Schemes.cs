/*
 * Manages the column-header schemes of the security grid and the grid's settings-menu actions. It
 * builds header captions, fills the header context menu with favourite schemes, and reads the
 * on-screen column layout back into an ordered IDDtos array. It saves that array through
 * list_head_scheme_manager when columns are reordered or resized. re_create_colums rebuilds every
 * column from an IDDtos array. The shared static _headerMenuTarge decides which grid the static
 * handlers and the scheme window act on, so it must be set before they run. Most menu actions also
 * send a tracking action through WeldalioBratenor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Common;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Microsoft.Scripting.Utils;
using Path = System.IO.Path;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Windows.Size;
using Control = System.Windows.Controls.Control;
using DataGridColumn = System.Windows.Controls.DataGridColumn;

using IFieldsSettable = Weldalio.Context.IFieldsSettable;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using IIndexSettable = Weldalio.Context.IIndexSettable;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using ISecuritiesSettable = Weldalio.Context.ISecuritiesSettable;

using BratenorBurying = Weldalio.Sdk.BratenorBurying;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using SelfStockManager = Weldalio.Sdk.SelfStockManager;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;

using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Widgets
{
    public partial class SecurityGridWidget :
        Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable,
        ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable,
        IFavoriteSchemeSettable, IBoardTypeSettable, IBoardTypeSettable2, IBelongsLocation, IConstituentStock,
        IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow,
        ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventLanguage, IChangeCodeNotify, ILocalDataSettable,
        INotSupportSortFieldsSettable, ISecuritiesChangedable, IGotoMainWindow, IFrozenColumnCountSettable,
        IResetColumnSettable, ISecurityGridConfig, ISetSecurityGridUI, ISecurityGridVScrollPositionChanged, IInjectMenus,
        ISmallWindowConfig, ILocalSecuritiesCallBackAble, INewThemeColorChangedInterface, IOverlapFunction,
        IStoreBlockSettable, ITimerCallBackSettable, ICellShowProvider, ICustomBusinessCast, IMcpGetDataInterface,
        ISealedContainerInterface, IClawContext
    {
        #region ISecurityGridConfig 接口方法实现

        /// <summary>
        /// 构建表头文本块
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        private TextBlock add_header_textblock(Field field)
        {
            // A field with ID 0 gets no caption unless IsHasCheckNameBlock is set; every other
            // field uses its name, which is then translated into the current language.
            string display_name =
                IsHasCheckNameBlock || field.FieldID != 0 ? GetFileldName(field) : string.Empty;
            display_name = Languages.GetCurrentLanguageText(display_name); //取表头名称
            // Field ID 900011 always ends up with an empty caption, even after translation.
            if (field.FieldID.Equals((uint) 900011)) display_name = string.Empty;
            // Side padding is Columnpadding minus 2, clamped at zero: a Columnpadding of 6 gives
            // 4, and a Columnpadding of 1 gives 0.
            var textBlock = new TextBlock()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Text = display_name,
                Padding = new Thickness(Math.Max(Columnpadding - 2, 0), 0, Math.Max(Columnpadding - 2, 0), 0)
            };

            // Looks up the header definition on a ToList snapshot of head_list. Fields with ID 0
            // match by trimmed FieldName against the display name; all other fields match by
            // RealID.
            var headDefine = field.FieldID == 0
                ? head_list.ToList().FirstOrDefault(o => o.FieldName.Trim() == field.GetFieldDisplayName())
                : head_list.ToList().FirstOrDefault(o => o.RealID == field.FieldID);
            // Font size falls back to Smaller when no definition is found or its FontSize is
            // empty. A non-empty FixedFontSizeKey below overrides both cases.
            if (headDefine == null)
            {
                textBlock.SetFontSizeKey(FontKeys.Smaller);
            }
            else if (!string.IsNullOrEmpty(headDefine.FontSize))
            {
                textBlock.SetFontSizeKey(headDefine.FontSize);
            }
            else
            {
                textBlock.SetFontSizeKey(FontKeys.Smaller);
            }

            if (!string.IsNullOrEmpty(FixedFontSizeKey))
            {
                textBlock.SetFontSizeKey(FixedFontSizeKey);
                // For FontSize28 the padding set above is replaced with full Columnpadding plus
                // vertical padding of 12, and the height is fixed at 60.
                if (FixedFontSizeKey == FontKeys.FontSize28)
                {
                    textBlock.Padding = new Thickness(Columnpadding, 12, Columnpadding, 12);
                    textBlock.Height = 60;
                }
            }

            // Without a HeaderBrushKey, the caption keeps the foreground it would otherwise
            // inherit.
            if (!string.IsNullOrEmpty(HeaderBrushKey))
            {
                textBlock.SetForegroundKey(HeaderBrushKey);
            }

            return textBlock;
        }

        /// <summary>
        /// 鼠标抬起恢复冻结
        /// </summary>
        private void on_mouse_up()
        {
            // Acts only when the frozen count has been zeroed. It restores the saved
            // frozencolumncount, marks the request list for recalculation and requests data again.
            if (data_grid.FrozenColumnCount <= 0)
            {
                data_grid.FrozenColumnCount = frozencolumncount;
                is_need_calc_request_list = true;
                request_securites();
            }
        }

        private void on_scheme_menu(object sender, ContextMenuEventArgs e)
        {
            // Records this grid as the target of the header menu, so the static handlers and
            // CheckScheme act on the grid whose menu was opened.
            _headerMenuTarge = this;

            // The submenus are rebuilt on every open, so they are cleared first to avoid duplicate
            // entries and handlers.
            _synCronousFavoriteHeader?.Items.Clear();
            _switchFavoriteHeader?.Items.Clear();

            foreach (var schemeInfo in list_head_scheme_manager.instance.favorite_schemes)
            {
                // The scheme key is kept in Tag, and both click handlers read the scheme ID back
                // from it.
                var menuItem = new MenuItem {Tag = schemeInfo.Key};
                menuItem.Header = schemeInfo.Value;

                if (_synCronousFavoriteHeader != null)
                {
                    var synItem = new MenuItem {Tag = schemeInfo.Key, Header = schemeInfo.Value};
                    _synCronousFavoriteHeader.Items.Add(synItem);
                    synItem.Click += OnSynChronousFavoriteScheme;
                }

                if (_switchFavoriteHeader != null)
                {
                    // Puts a check mark on the scheme that the current board is using.
                    if (schemeInfo.Key == CurrentGridBoardType.HeadGroupUniqueID) menuItem.IsChecked = true;
                    _switchFavoriteHeader.Items.Add(menuItem);
                    menuItem.Click += OnSwitchScheme;
                }
            }

            // The switch submenu is hidden for the my_recent block.
            if (_switchFavoriteHeader != null)
                _switchFavoriteHeader.Visibility = Block.Equals(Blocks.my_recent)
                    ? Visibility.Collapsed
                    : Visibility.Visible;
        }

        /// <summary>
        /// 获取当前列表头
        /// </summary>
        /// <returns></returns>
        public IDDtos[] get_real_array()
        {
            // The slot index is each column's DisplayIndex, so the result follows on-screen order
            // rather than Columns order.
            var real_array = new IDDtos[data_grid.Columns.Count];
            bool haveUnsavedColumn = false;
            foreach (DataGridColumn column in data_grid.Columns)
            {
                if (column.Header is DataGridColumnHeader)
                {
                    var field = (column.Header as DataGridColumnHeader).Tag as Field;
                    // A QuoteField with ID 0 and no display name is skipped and leaves a null
                    // slot. Columns whose header is not a DataGridColumnHeader also leave null
                    // slots.
                    if (field is QuoteField && field.FieldID == 0 && string.IsNullOrEmpty(field.GetFieldDisplayName()))
                    {
                        haveUnsavedColumn = true;
                        continue;
                    }

                    real_array[column.DisplayIndex] = m_conrol_columns_defs[field];
                }
            }

            // Nulls are removed only when a skipped field was found. For example, 5 columns with
            // the one at display index 2 skipped give 4 entries in display order.
            if (!haveUnsavedColumn) return real_array;
            return real_array.Where(item => item != null).ToArray();
        }


        /// <summary>
        /// Saves the current column order. Self-stock board types find their scheme by
        /// HeadGroupUniqueID; all other boards find theirs by the board type name.
        /// </summary>
        private void OnSchemeOrderChanegd()
        {
            SchemeDto scheme;
            if (list_head_scheme_manager.instance.IsSelfStockBoardType(CurrentGridBoardType?.HeadGroupUniqueID))
            {
                scheme = list_head_scheme_manager.instance.GetSchemeById(CurrentGridBoardType?.HeadGroupUniqueID);
                if (scheme != null)
                {
                    if (scheme.IsDefault)
                    {
                        // A default scheme is not edited in place. It is added through NewProtocol.GroupHeader
                        // as a new scheme, loses its default flag, and the board points at its ID.
                        // This runs off the UI thread.
                        var currentIds = get_real_array().ToList();
                        Task.Run(async () =>
                        {
                            scheme.IDDtos = currentIds;
                            var defaultSchemeId = list_head_scheme_manager.instance.favorite_type;
                            // Checked before the add. When it matches favorite_type, SetInUsed is
                            // called with false after the add.
                            var isNeedReset = defaultSchemeId == scheme.ID;
                            await NewProtocol.GroupHeader.AddScheme(scheme);
                            scheme.IsDefault = false;
                            // The board belongs to the UI thread, so its scheme ID is set through
                            // the Dispatcher.
                            Dispatcher.Invoke(() => CurrentGridBoardType.HeadGroupUniqueID = scheme.ID);
                            if (isNeedReset)
                            {
                                list_head_scheme_manager.instance.SetInUsed(scheme.ID, false);
                            }

                            list_head_scheme_manager.instance.save();
                        });
                    }
                    else
                    {
                        // A non-default scheme is sent with UpdateHeaderGroup and then saved
                        // locally.
                        var ids = get_real_array().ToList();
                        Task.Run(async () =>
                        {
                            scheme.IDDtos = ids;
                            await NewProtocol.GroupHeader.UpdateHeaderGroup(scheme).ConfigureAwait(false);
                            list_head_scheme_manager.instance.save();
                        });
                    }
                }
            }
            else
            {
                // A board that is not self-stock overwrites and saves the scheme stored under its
                // board type name.
                scheme = list_head_scheme_manager.instance.GetSchemeById(CurrentGridBoardType?.BoardType.ToString());
                if (scheme != null)
                {
                    scheme.IDDtos = get_real_array().ToList();
                    list_head_scheme_manager.instance.UpdateScheme(scheme);
                    list_head_scheme_manager.instance.save();
                }
                else
                {
                    // A new scheme is created only for a known board type other than New.
                    if (CurrentGridBoardType?.BoardType != null && CurrentGridBoardType.BoardType != GridBoardTypes.New)
                    {
                        var schemeDtos = SchemeDto.CreateNewSchemeDto(CurrentGridBoardType?.BoardType.ToString(),
                            string.Empty,
                            "-1", "user", get_real_array()
                                .ToList()); //这里用-1是为后边自动兼容最新版旧表头项添加新增字段做准备
                        list_head_scheme_manager.instance.AddScheme(schemeDtos,
                            CurrentGridBoardType.BoardType.Value);
                    }
                }
            }
        }

        /// <summary>
        /// 表头宽度更改鼠标抬起时触发更新
        /// </summary>
        private void OnHeaderSizeChangedMousUp()
        {
            // Width counterpart of the order-save path. It does the same lookups but only calls
            // UpdateScheme, with no save and no server call, and updates default schemes in place.
            if (list_head_scheme_manager.instance.IsSelfStockBoardType(CurrentGridBoardType?.HeadGroupUniqueID))
            {
                var targetScheme =
                    list_head_scheme_manager.instance.GetSchemeById(CurrentGridBoardType?.HeadGroupUniqueID);
                if (targetScheme != null)
                {
                    var ids = get_real_array().ToList();
                    targetScheme.IDDtos = ids;
                    list_head_scheme_manager.instance.UpdateScheme(targetScheme);
                }
            }
            else
            {
                var targetScheme =
                    list_head_scheme_manager.instance.GetSchemeById(CurrentGridBoardType?.BoardType.ToString());
                if (targetScheme != null)
                {
                    targetScheme.IDDtos = get_real_array().ToList();
                    list_head_scheme_manager.instance.UpdateScheme(targetScheme);
                }
                else
                {
                    // Unlike the order path, this also creates a scheme for the New board type,
                    // with empty third and fourth arguments.
                    if (CurrentGridBoardType?.BoardType != null)
                        list_head_scheme_manager.instance.AddScheme(SchemeDto.CreateNewSchemeDto(
                            CurrentGridBoardType?.BoardType.ToString(),
                            string.Empty,
                            string.Empty, string.Empty, get_real_array().ToList()),
                            CurrentGridBoardType.BoardType.Value);
                }
            }
        }

        /// <summary>
        /// Copies the column list of the chosen favourite scheme onto the current board.
        /// </summary>
        private void OnSynChronousFavoriteScheme(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem)
            {
                var schemeId = menuItem.Tag as string;
                var idDtos = list_head_scheme_manager.instance.GetItemsDefs(schemeId);
                // A scheme with no definitions or only one falls back to the system definitions,
                // found by parsing the scheme ID as a GridBoardTypes name.
                if (idDtos == null || idDtos.Count <= 1)
                {
                    var boardType = (GridBoardTypes) Enum.Parse(typeof(GridBoardTypes), schemeId);
                    idDtos = list_head_scheme_manager.instance.GetItemsSystemDefs(boardType);
                }

                var idArray = idDtos.ToArray();
                // A store_block board keeps a per-block column list. If the list equals the
                // block's defaults, the override is removed instead of stored, so the block
                // follows its defaults.
                if (CurrentGridBoardType.BoardType == GridBoardTypes.store_block)
                {
                    var block = SotreBlock;
                    if (block != null && !block.IsBad)
                    {
                        if (list_head_scheme_manager.instance.GetDefaultBlockItems(block.id)
                            .SequenceEqual(idDtos))
                        {
                            list_head_scheme_manager.instance.RemoveBlockItems(block.id);
                        }
                        else
                        {
                            list_head_scheme_manager.instance.SetBlockItems(block.id, idDtos);
                        }
                    }

                    ReloadedType(CurrentGridBoardType, idArray, "strategy");
                }
                else
                {
                    // Any other board gets a scheme keyed and named by its board type, which is
                    // added or updated before the reload.
                    var schemeDtos = SchemeDto.CreateNewSchemeDto(CurrentGridBoardType.BoardType.Value.ToString(),
                        CurrentGridBoardType.BoardType.Value.ToString(), string.Empty, string.Empty,
                        idArray.ToList());
                    list_head_scheme_manager.instance.AddOrUpdateScheme(schemeDtos,
                        CurrentGridBoardType.BoardType.Value);
                    ReloadedType(CurrentGridBoardType, idArray, "reset");
                }
            }
        }

        private void OnSwitchScheme(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem)
            {
                var schemeId = menuItem.Tag.ToString();
                // Choosing the scheme already in use does nothing.
                if (schemeId == CurrentGridBoardType.HeadGroupUniqueID) return;
                // The my_recent and my_favourite blocks switch through SetInUsedId, and the method
                // returns without waiting for that call to finish.
                if (_block.Equals(Blocks.my_recent) || _block.Equals(Blocks.my_favourite))
                {
                    NewProtocol.GroupHeader.SetInUsedId(schemeId).ConfigureAwait(false);
                    return;
                }

                // Self, strategy and HoldStock blocks store the scheme ID against the menu
                // target's block ID. Other blocks are not changed here.
                if (_block.IsSelfBlockOrStrategyBlock() || _block.Equals(Blocks.HoldStock))
                    list_head_scheme_manager.instance.SetBlockSchemeId(_headerMenuTarge._block.id, schemeId, true);
            }
        }


        /// <summary>
        /// 设置列表头
        /// </summary>
        /// <param name="type"></param>
        /// <param name="column_array"></param>
        public void re_create_colums(GridIdentity type, IDDtos[] column_array)
        {
            // The flag stays raised for the whole rebuild and is cleared in finally, even when the
            // rebuild fails.
            ColumnDisplayIndexChangedStop = true;
            try
            {
                // ItemsSource is detached first. The table is then refilled with the same number
                // of blank rows, so 30 rows become 30 empty rows for the new columns.
                data_grid.ItemsSource = null;
                var currentRowCount = data_table.Rows.Count;
                data_table.Clear();
                for (var i = 0; i < currentRowCount; i++)
                {
                    data_table.Rows.Add();
                }

                // Every column lookup is reset, including m_conrol_columns_defs, which
                // get_real_array indexes by field.
                data_grid.Columns.Clear();
                _column_index.Clear();
                _column_disply_index.Clear();
                m_conrol_columns_defs.Clear();
                is_need_calc_request_list = true;
                // Passing a null type keeps the current board.
                if (type != null)
                    CurrentGridBoardType = type;
                // The new array becomes head_list, which add_header_textblock and ShowDataWidth
                // read.
                head_list = column_array;
                var fields = new List<Field>();
                // Items for which ParseField returns null are dropped. Fields is assigned last,
                // after all lookups have been reset.
                foreach (var item in column_array)
                {
                    var field = list_head_scheme_manager.ParseField(item);
                    if (field != null)
                        fields.Add(field);
                }

                Fields = fields;
            }
            catch (Exception e)
            {
                // Errors are reported and logged but not rethrown.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo("SecurityGridWidget", "re_create_colums", "编辑表头项报错"), e);
                Logger.Error("re_create_colums：" + e.Message + " : " + e.StackTrace, true);
            }
            finally
            {
                ColumnDisplayIndexChangedStop = false;
            }
        }

        /// <summary>
        /// When the menu target uses a self-stock scheme and there are no user definitions,
        /// GetSystemItemsDefs is called, and its result is not used here.
        /// </summary>
        private static void CheckScheme()
        {
            if (_headerMenuTarge != null && _headerMenuTarge.CurrentGridBoardType != null)
            {
                if (list_head_scheme_manager.instance.IsSelfStockBoardType(_headerMenuTarge.CurrentGridBoardType
                    .HeadGroupUniqueID))
                {
                    if (list_head_scheme_manager.instance.GetUserItemsDefsCount() == 0)
                        list_head_scheme_manager.instance.GetSystemItemsDefs(_headerMenuTarge.CurrentGridBoardType
                            .BoardType.Value);
                }
            }
        }

        #endregion

        public double ShowDataWidth
        {
            get
            {
                // Width left for data columns. With an ActualWidth of 800, a scroll bar of 17 and
                // a first column of ID 0 that is 40 wide, the result is 743.
                var width = ActualWidth;
                width -= scroll_bar.ActualWidth;
                if (head_list != null && head_list.Any() && head_list[0].ID == 0)
                    width -= head_list[0].WeldalioWidth;
                return width;
            }
        }

        #region ISecurityGridConfigurable 实现

        /// <summary>
        /// 点击"编辑表头项"弹出设置窗口 
        /// </summary>
        public void ClickShowSchemeWindow()
        {
            // Sets this grid as the target so the scheme window edits its columns.
            _headerMenuTarge = this;
            ShowSchemeWindow();
            WeldalioBratenor.Current.SendActionInPage(
                24880,
                BratenorInputDevice.None,
                BratenorUserInput.None, BratenorBurying.None, "编辑", "表头项");
        }

        /// <summary>
        /// This static handler depends on _headerMenuTarge having already been set, for example
        /// when the header menu was opened.
        /// </summary>
        private static void on_modify_scheme(object sender, RoutedEventArgs e)
        {
            ShowSchemeWindow();
            WeldalioBratenor.Current.SendActionInPage(
                24880,
                BratenorInputDevice.None,
                BratenorUserInput.None, BratenorBurying.None, "编辑", "表头项");
        }

        private void on_modify_localstrategy_scheme(object sender, RoutedEventArgs e)
        {
            ShowSchemeWindow();
            WeldalioBratenor.Current.SendActionNew(28947,
                WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "自选", "策略板块", "本地策略", "表头项.右键编辑表头项");
        }

        private static MenuItem GetMenuItem(string Key)
        {
            // The header text uses a resource reference, so it follows later changes to that
            // resource.
            var menu_item = new MenuItem();
            var textblock = new TextBlock();
            textblock.SetResourceReference(TextBlock.TextProperty, Key);
            menu_item.Header = textblock;
            return menu_item;
        }

        /// <summary>
        /// 更改表列宽度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ColumnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The zero field is never saved.
            var field = (sender as DataGridColumnHeader).Tag as Field;
            if (field.Equals(QuoteFields.zero)) return;
            // The width is compared as a truncated int. An actual width of 120.7 against a stored
            // 120 makes no update.
            if (m_conrol_columns_defs[field].WeldalioWidth != (int) (sender as DataGridColumnHeader).ActualWidth)
            {
                // Widths on the ScreenBoard are never saved.
                if (CurrentGridBoardType.BoardType != GridBoardTypes.ScreenBoard)
                {
                    is_need_calc_request_list = true;

                    m_conrol_columns_defs[field].WeldalioWidth = (int) (sender as DataGridColumnHeader).ActualWidth;
                    _isColumnSizeChange = true;
                    // Saving happens at once only if the mouse is already released. During a drag,
                    // only the definition changes and _isColumnSizeChange is set.
                    if (Mouse.LeftButton == MouseButtonState.Released)
                    {
                        OnHeaderSizeChangedMousUp();
                    }
                }
            }
        }


        private void modify_scheme_by_setting(object obj, RoutedEventArgs e)
        {
            // Sets this grid as the target before the window opens. The tracking action differs
            // for LocalStrategy.
            _headerMenuTarge = this;
            ShowSchemeWindow();
            if (Block == Blocks.LocalStrategy)
            {
                WeldalioBratenor.Current.SendActionNew(
                    28941,
                    WeldalioBratenor.NoneKey,
                    WeldalioBratenor.LeftButtonDown, "自选", "策略板块", "本地策略", "齿轮设置.表头项");
            }
            else
            {
                WeldalioBratenor.Current.SendActionAnywhere(
                    24931,
                    PageNames.FavouritesPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "编辑", "齿轮设置", "表头项");
            }
        }

        private void add_stock_by_setting(object obj, RoutedEventArgs e)
        {
            // The nearest parent implementing IBlockStockChangeSetable is passed to the add-stock
            // window together with the current block.
            var parent = Helpers.get_nearest_parent_with_type<IBlockStockChangeSetable>(this);
            Helpers.ShowBlockStockAddSecuritesWindow("Common.AddStock", this.GetParentWindow(), parent, Block);
            if (Block == Blocks.LocalStrategy)
            {
                WeldalioBratenor.Current.SendActionNew(
                    28939,
                    WeldalioBratenor.NoneKey,
                    WeldalioBratenor.LeftButtonDown, "自选", "策略板块", "本地策略", "齿轮设置.添加股票");
            }
            else
            {
                WeldalioBratenor.Current.SendActionAnywhere(24894,
                    PageNames.FavouritesPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "添加股票", "齿轮设置");
            }
        }

        private void SortByNumberCheck(object obj, RoutedEventArgs e)
        {
            // The sort type is set on the shared SelfStockManager instance before CheckSort
            // requests data again.
            SelfStockManager.instance.sort_type = SelfStockSortType.sort_number;
            WeldalioBratenor.Current.SendActionNew(28940,
                WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "自选股", "齿轮设置", "数字标记排序");
            CheckSort();
        }

        private void SortByColorCheck(object obj, RoutedEventArgs e)
        {
            SelfStockManager.instance.sort_type = SelfStockSortType.sort_color;
            WeldalioBratenor.Current.SendActionNew(28940,
                WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "自选股", "齿轮设置", "颜色标记排序");
            CheckSort();
        }

        private void CheckSort()
        {
            // Shows the restore control and resets the sort column's caption to its plain display
            // name.
            restore_head.Visibility = Visibility.Visible;
            if (sort_column_header != null)
                (sort_column_header.Content as TextBlock).Text =
                    (sort_column_header.Tag as Field).GetFieldDisplayName();
            // Scrolls to the top, marks the next request as the first, clears the selection and
            // requests data again, so the new order is shown from the start.
            set_scrollbar_value(0, true);
            is_first_requset = true;
            data_grid.UnselectAll();
            request_securites();
            if (Block == Blocks.LocalStrategy)
            {
                WeldalioBratenor.Current.SendActionNew(
                    28940,
                    WeldalioBratenor.NoneKey,
                    WeldalioBratenor.LeftButtonDown, "自选", "策略板块", "本地策略", "齿轮设置.标记排序");
            }
            else
            {
                WeldalioBratenor.Current.SendActionAnywhere(24951,
                    PageNames.FavouritesPage, BratenorInputDevice.None, BratenorUserInput.None, BratenorBurying.None, "标记排序", "齿轮设置");
            }
        }

        #endregion
    }
}
