/*
 * Keeps a quote grid's requested field list and its security and block state in step with what the
 * user sees and with linked widgets. get_request_list works out which columns are visible from the
 * horizontal scroll offset and widths, and the Fields getter returns that list. The scroll and
 * size handlers mark the list stale and restart DelayRequestTimer, so the list is rebuilt only
 * when next read. The cast methods push the selected security to other ISecuritySettable widgets
 * in the same or a listed cast group, with followcode as the shared dedupe state. The Block and
 * Security setters reset selection and scrolling, rebind change notifications and call
 * request_securites.
 */
using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.EventAggragetor;
using Weldalio.LayoutManager;
using Weldalio.Resource.Cursors;
using Weldalio.Sdk;
using Weldalio.Sdk.Common;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Sdk.StockWarn;
using Weldalio.Sdk.Util;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Enumeration;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Control = System.Windows.Controls.Control;
using Cursor = System.Windows.Input.Cursor;
using DataGrid = System.Windows.Controls.DataGrid;
using Image = System.Windows.Controls.Image;
using ToolTip = System.Windows.Controls.ToolTip;
using WindowState = System.Windows.WindowState;

using IFieldsSettable = Weldalio.Context.IFieldsSettable;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using IIndexSettable = Weldalio.Context.IIndexSettable;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using ISecuritiesSettable = Weldalio.Context.ISecuritiesSettable;

using ReplyData = Weldalio.Sdk.ReplyData;

using FieldValueFormat = Weldalio.Table.BaseModel.FieldValueFormat;

namespace Weldalio.Widgets {
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBoardTypeSettable2, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventLanguage, IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable, ISecuritiesChangedable, IGotoMainWindow, IFrozenColumnCountSettable, IResetColumnSettable, ISecurityGridConfig, ISetSecurityGridUI, ISecurityGridVScrollPositionChanged, IInjectMenus, ISmallWindowConfig, ILocalSecuritiesCallBackAble, INewThemeColorChangedInterface, IOverlapFunction, IStoreBlockSettable, ITimerCallBackSettable, ICellShowProvider, ICustomBusinessCast, IMcpGetDataInterface, ISealedContainerInterface, IClawContext {
        /// <summary>
        /// 获取请求列表
        /// 有两种情况需要截取请求字段，下滚动栏时和窗口改变时
        /// </summary>
        /// <returns></returns>
        private List<Field> get_request_list() {
            // Starts as the whole widget width; after the frozen pass it becomes the width left
            // over for the scrollable columns.
            double total_width = this.ActualWidth;
            // Handlers are attached only once, when the named scrollbar is first found; if the
            // template has no such scrollbar yet, the search is repeated on the next call.
            if (horizontal_bar == null) {
                horizontal_bar = GetScrollbar(this.data_grid, "PART_HorizontalScrollBar");
                if (horizontal_bar != null) {
                    horizontal_bar.SizeChanged += async (sender, e) =>
                    {
                        // In ranged_quote mode, when MainAndFollow.Item2 is false and
                        // visible_begin has reached or passed total_count, the grid is scrolled
                        // back to visible_begin instead of recomputing fields.
                        if (this.MainAndFollow != null && !this.MainAndFollow.Item2 && this.weldalio_func == weldalio_function.ranged_quote
                            && (this.visible_begin >= this.total_count)) {
                            await SetScrollToSpecifyIndex(this.visible_begin, -1, GetSortArgs);
                            e.Handled = true;
                            return;
                        }
                        // The first size change of the scrollbar is ignored unless futures stock
                        // linking is on; is_first_change is cleared so later changes go through.
                        if (is_first_change && !is_futures_stock_link) {
                            is_first_change = false;
                            return;
                        }
                        // Stopping and then starting the timer debounces bursts of events into one
                        // recalculation; the flag makes the next read rebuild the list.
                        this.DelayRequestTimer.Stop();
                        this.is_need_calc_request_list = true;
                        this.DelayRequestTimer.Start();
                    };
                    this.SizeChanged += async (sender, e) => {
                        if (this.MainAndFollow != null && !this.MainAndFollow.Item2 && this.weldalio_func == weldalio_function.ranged_quote
                            && (this.visible_begin >= this.total_count)) {
                            await SetScrollToSpecifyIndex(this.visible_begin, -1, GetSortArgs);
                            e.Handled = true;
                            return;
                        }
                        // Zero or negative widths and height-only changes leave the cached field
                        // list untouched.
                        if (e.NewSize.Width <= 0) {
                            return;
                        }
                        if (e.NewSize.Width != e.PreviousSize.Width) {
                            this.DelayRequestTimer.Stop();
                            this.is_need_calc_request_list = true;
                            this.DelayRequestTimer.Start();
                        }
                    };
                    // Every horizontal scroll changes which columns are visible, so it always
                    // marks the list stale unless the ranged_quote re-scroll case applies.
                    horizontal_bar.ValueChanged += async (sender, e) => {
                        if (this.MainAndFollow != null && !this.MainAndFollow.Item2 && this.weldalio_func == weldalio_function.ranged_quote
                            && (this.visible_begin >= this.total_count)) {
                            await SetScrollToSpecifyIndex(visible_begin, -1, GetSortArgs);
                            e.Handled = true;
                            return;
                        }
                        this.DelayRequestTimer.Stop();
                        this.is_need_calc_request_list = true;
                        this.DelayRequestTimer.Start();
                    };
                }
            }
            // 第一次还是防止没有监听
            if (horizontal_bar == null || !is_need_calc_request_list) {
                // Returns the cached list, which is null until a first recalculation succeeds.
                return _request_list;
            }

            // The flag is cleared before rebuilding, so reads until the next scroll or resize
            // reuse this new list.
            this.is_need_calc_request_list = false;
            _request_list = new List<Field>();
            var horizontalOffSet = horizontal_bar.Value;

            double frozen_width = 0;
            // Walks the frozen columns in display order; only non-collapsed columns add to
            // frozen_width, which is the running right edge.
            for (int i = 0; i < this.data_grid.FrozenColumnCount; i++) {
                var column = _column_disply_index[i];
                var header = column.Header;
                if (column.Visibility != Visibility.Collapsed) {
                    frozen_width += column.ActualWidth;
                    if (header != null && header is DataGridColumnHeader) {
                        DataGridColumnHeader data_grid_header = header as DataGridColumnHeader;
                        // 如果列开始位置能看得到，或者能看到列的一部分
                        if (frozen_width >= total_width && (frozen_width - column.ActualWidth > total_width)) {
                            continue;
                        }
                        // Only fields with a positive FieldID are requested; a linked extra field
                        // is put before its column's field and added only once.
                        Field field = data_grid_header.Tag as Field;
                        if (field.FieldID > 0) {
                            Field extra_field = GetExtraField(field);
                            if (!extra_field.Equals(QuoteFields.zero) && _request_list.IndexOf(extra_field) < 0) {
                                _request_list.Add(extra_field);
                            }
                            _request_list.Add(field);
                        }
                    }
                }

            }
            // 还剩下能看到的宽度
            total_width -= frozen_width;
            // Reused as the running right edge of the scrollable columns, measured from the start
            // of the scrollable area.
            frozen_width = 0;
            for (int i = this.data_grid.FrozenColumnCount; i < _column_disply_index.Count; i++) {
                var column = _column_disply_index[i];
                if (column == null || column.Visibility == Visibility.Collapsed)
                    continue;
                var header = column.Header;
                frozen_width += column.ActualWidth;
                if (header != null && header is DataGridColumnHeader) {
                    DataGridColumnHeader data_grid_header = header as DataGridColumnHeader;
                    // Headers with no content, or with a nested header as content, are not data
                    // columns and are skipped.
                    if (data_grid_header.Content == null || data_grid_header.Content is DataGridColumnHeader) {
                        continue;
                    }

                    // A column whose right edge is left of the scroll offset has been scrolled out
                    // of view entirely.
                    if (frozen_width < horizontalOffSet) {
                        continue;
                    }
                    // 如果列开始位置能看得到，或者能看到列的一部分
                    if (frozen_width - horizontalOffSet >= total_width && (frozen_width - horizontalOffSet - column.ActualWidth > total_width)) {
                        continue;
                    }
                    Field field = data_grid_header.Tag as Field;
                    if (field.FieldID > 0) {
                        Field extra_field = GetExtraField(field);
                        if (!extra_field.Equals(QuoteFields.zero) && _request_list.IndexOf(extra_field) < 0) {
                            _request_list.Add(extra_field);
                        }
                        _request_list.Add(field);
                    }
                }
            }

            // The previous close is added whenever any field was collected and is not checked for
            // duplicates.
            if (_request_list.Count > 0) {
                _request_list.Add(QuoteFields.prev_close);

            }

            // Pre-settlement is added when any loaded security's market computes rise percentage
            // from it, even if no columns were collected.
            if (_securities != null) {
                if (_securities.Any(Security => { return Security.Market.IsCalRisePercentByPreSettle(); }))
                    if (!_request_list.Contains(QuoteFields.pre_settlement))
                        _request_list.Add(QuoteFields.pre_settlement);
            }

            return _request_list;


        }

        #region 监听滚动条

        /// <summary>
        /// Removes itself from the scrollbar's PreviewMouseUp, so it runs at most once for each
        /// time it is attached.
        /// </summary>
        private void OnHandleMouseUp(object obj, EventArgs e) {
            (obj as ScrollBar).PreviewMouseUp -= this.OnHandleMouseUp;
        }

        #endregion

        /// <summary>
        /// 依附列来获取对应的扩展列
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        private Field GetExtraField(Field field) {
            // Only the rise percentage and latest columns can have an extra field; every other
            // field gets the QuoteFields.zero sentinel, which callers filter out.
            if (field.Equals(QuoteFields.rise_percentage) || field.Equals(QuoteFields.latest)) {
                if (head_list != null) {
                    var ret = head_list.FirstOrDefault(o => {
                        // Matches the header entry by comparing its trimmed name with the field's
                        // display name; the first match wins.
                        return o.FieldName.Trim() == field.GetFieldDisplayName();
                    });
                    // A header entry formatted as Stop makes the column need the stop_brand field
                    // as well.
                    if (ret != null && ret.Format == FieldValueFormat.Stop) {
                        //是停复牌列,需要取名称与最新
                        return QuoteFields.stop_brand;
                    }
                }

            }
            return QuoteFields.zero;
        }

        /// <summary>
        /// Depth-first search of the visual tree that returns the first ScrollBar with the given
        /// name; ScrollBars with other names are searched into, and null is returned when nothing
        /// matches.
        /// </summary>
        private ScrollBar GetScrollbar(DependencyObject dep, string name) {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(dep); i++) {
                DependencyObject child = VisualTreeHelper.GetChild(dep, i);
                if (child != null && child is ScrollBar && (child as ScrollBar).Name == name) {
                    return child as ScrollBar;

                }
                else {
                    ScrollBar sub_scrollbar = GetScrollbar(child, name);
                    if (sub_scrollbar != null) {
                        return sub_scrollbar;
                    }
                }

            }
            return null;
        }
        /// <summary>
        /// 订阅字段更新后更换数据列，如果这里用row_color_list滚动有问题，下滚动栏更新了数据会列不对，转到函数get_request_list比较
        /// </summary>
        public ICollection<Field> Fields {
            // Returns the visible subset of columns from get_request_list, not the collection last
            // assigned.
            get {
                return get_request_list();
            }
            set {
                // PushStop runs before the column set changes; the disabled-column lists are
                // cleared because they belong to the old set.
                PushStop();

                DisableColums.Clear();
                DisableWencaiColumnList.Clear();
                // The same collection goes to the array copy, the cache and the data table, so all
                // three hold the same field set.
                _fields_array = value.ToArray();
                cache.fields = value;
                data_table.Fields = value;
                //ReSet items control source

                data_grid.ItemsSource = null;
                // Clearing ItemsSource first forces the grid to rebind to the table view with the
                // new columns.
                data_grid.ItemsSource = data_table.DefaultView;

            }
        }

        public void done_realy_data(List<Security> securities) {
            this.Securities = securities;
        }

        public void check_cast_security(
            Security security) {
            // Private widgets and widgets without a cast group never push their security to
            // others.
            if (this.CastGroupType == WidgetGroupType.Private)
                return;

            if (this.CastGroup == WidgetGroups.NoGroup)
                return;

            // Each same-group widget other than this one, and each SecurityGridWidget in a listed
            // cast group, is set only when its current security differs, which avoids redundant
            // updates.
            foreach (var widget in this.ParentModuleGroupObject.FindLogicChildren<ISecuritySettable>()) {
                if (widget is IGroupable) {
                    IGroupable groupable = widget as IGroupable;
                    if (groupable.CastGroup == this.CastGroup &&
                        groupable != this) {
                        if (widget.Security == null || !widget.Security.Equals(security)) {
                            widget.Security = security;
                        }
                    }
                    if (this.CastGroups != null && this.CastGroups.IndexOf(groupable.CastGroup) >= 0 && widget is SecurityGridWidget) {

                        if (widget.Security == null || !widget.Security.Equals(security)) {
                            widget.Security = security;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true for every Hotnametext so the caller skips its normal assignment; the
        /// security is set on it only in index or futures linking mode or for the listed index
        /// blocks, and only when its SecondCastGroup matches this one.
        /// </summary>
        private bool castHotPageText(ISecuritySettable security_settable, Security security) {
            if (security_settable is Hotnametext) {
                if (isCastIndexStock || is_futures_stock_link || _block == Blocks.jalsavan_hs_bk || _block == Blocks.dp_fx_bk || _block == Blocks.hy_index_bk || _block == Blocks.gn_index_bk || _block == Blocks.dy_index_bk) {
                    if ((security_settable as ISecondCastGroup).SecondCastGroup == this.SecondCastGroup) {
                        security_settable.Security = security;
                    }
                    return true;
                }
                else {
                    return true;
                }
            }
            return false;
        }

        private int _checked_num = 0;

        ///主页订阅组与当前订阅组的联动
        public void cast_security_logic(
            Security param_security) {

            // Outside ranged_quote mode a repeat of the current followcode is ignored; followcode
            // is updated before the private-group check, so private widgets still record it.
            if (this.weldalio_func != weldalio_function.ranged_quote) {
                if (param_security.Equals(followcode))
                    return;
            }
            this.followcode = param_security;
            if (this.CastGroupType == WidgetGroupType.Private)
                return;

            // Custom business mode only updates Helpers._Security and raises
            // CustomBusinessSecurityChanged; other widgets are not touched.
            if (IsCustomBusiness) {
                Helpers._Security = param_security;
                this.CustomBusinessSecurityChanged?.Invoke(this, param_security);
                return;
            }

            // Searches the logical tree under the parent module group, then records the cast
            // security on WarnController.
            var settables =
                Weldalio.Sdk.Util.LogicTreeHelpers.FindLogicWigetChildren<ISecuritySettable>(ParentModuleGroupObject);
            cast_sercurity_internal(settables, param_security);
            WarnController.Instance.Security = this.followcode;
        }

        /// <summary>
        /// 切换code的时候，如果widght为table，两种code不一致就会触发取消选中， 主页订阅面板，当前widget选中code，一致切换导致多选
        /// 其他的是单选，类似效果
        /// </summary>
        /// <param name="securitysettables"></param>
        /// <param name="s"></param>
        public void cast_sercurity_internal(IEnumerable<ISecuritySettable> securitysettables, Security s) {
            // The NoGroup check sits inside the loop, so when there is no cast group the method
            // returns before changing any widget.
            foreach (var widget in securitysettables) {

                if (this.CastGroup == WidgetGroups.NoGroup)
                    return;
                if (widget is IGroupable) {
                    // Widgets whose CastGroupType is Correspondingability are never set from here.
                    if (widget is Widget && (widget as Widget).CastGroupType == WidgetGroupType.Correspondingability) {
                        continue;
                    }
                    IGroupable groupable = widget as IGroupable;
                    if (groupable.CastGroup == this.CastGroup &&
                        groupable != this) {
                        if (castHotPageText(widget, s)) {
                            continue;
                        }
                        else {
                            // Helpers._Security is set from followcode, which callers assign
                            // before this method runs.
                            widget.Security = s;
                            Helpers._Security = followcode;
                        }

                    }
                    // Widgets in a listed cast group are set only if they are a SecurityGridWidget
                    // or a ThirdIndustryControlWidget; with the ai_similarty_belong_block_type
                    // block, a lookup of shared blocks then starts.
                    if (this.CastGroups != null && this.CastGroups.IndexOf(groupable.CastGroup) >= 0) {

                        if (widget is SecurityGridWidget || widget is ThirdIndustryControlWidget) {
                            widget.Security = s;
                            if ((widget as IBlockSettable).Block == Blocks.ai_similarty_belong_block_type) {
                                GetSmaeBlock(s, widget);
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// 单个订阅组相关联动
        /// </summary>
        /// <param name="param_security"></param>
        public void cast_security(Security param_security) {
            // is_support_reselect_security lets the same security be cast again even outside
            // ranged_quote mode.
            if (this.weldalio_func != weldalio_function.ranged_quote && !is_support_reselect_security) {
                if (param_security.Equals(followcode))
                    return;
            }

            this.followcode = param_security;
            // Mini app widgets, like private ones, record followcode but cast nothing.
            if (this.CastGroupType == WidgetGroupType.Private || this.IsMiniApp)
                return;

            if (IsCustomBusiness) {
                Helpers._Security = param_security;
                this.CustomBusinessSecurityChanged?.Invoke(this, param_security);
                return;
            }

            // Uses the same logical-tree search as cast_security_logic, called as an extension
            // method.
            var settables = this.ParentModuleGroupObject.FindLogicWigetChildren<ISecuritySettable>();
            cast_sercurity_internal(settables, param_security);
            WarnController.Instance.Security = this.followcode;
        }

        /// <summary>
        /// Requests the block list of the cast security and passes it on; a bad reply ends the
        /// whole lookup and the target widget keeps its old list.
        /// </summary>
        private async void GetSmaeBlock(Security current_se, ISecuritySettable securitySettable) {

            var protocol = await Weldalio.Core.DataCenterExtension.RequestSecurityBlockNamesV2(Weldalio.Sdk.NewProtocol.DataCenter, current_se);
            if (protocol.IsBad) {
                return;
            }
            string response = protocol.AsString();
            requestCurrentBlock(securitySettable, response);

        }
        private async void requestCurrentBlock(ISecuritySettable securitySettable, string reply_string) {

            // reqList_current is cleared before parsing so it holds only the cast security's index
            // securities, which GetSelectBlock compares against.
            reqList_current.Clear();

            // The reply is parsed as semicolon-separated entries of block id, name, index code and
            // count; empty entries, "0,,,0" entries and entries with an empty name are dropped.
            string[] blocks_data = reply_string.Split(';');
            List<BlockTable> block_tables = new List<BlockTable>();
            for (int i = 0; i < blocks_data.Length; i++) {
                if (blocks_data[i] == "0,,,0" || string.IsNullOrEmpty(blocks_data[i])) {
                    continue;
                }

                string[] arr = blocks_data[i].Split(',');
                BlockTable tmp_table = new BlockTable();
                if (!string.IsNullOrEmpty(arr[1])) {
                    tmp_table.BlockId = arr[0];
                    tmp_table.name = arr[1].Trim();
                    tmp_table.IndexCode = arr[2];
                    tmp_table.num = int.Parse(arr[3]);
                    block_tables.Add(tmp_table);
                }

            }

            foreach (BlockTable bt in block_tables) {
                string indexCode = bt.IndexCode;
                // Only index codes containing "URFI" are kept; the first four characters become
                // the market and the trimmed rest becomes the code.
                if (indexCode.Contains("URFI")) {
                    string market = indexCode.Substring(0, 4);
                    string code = indexCode.Substring(4).Trim();
                    reqList_current.Add(new Security(market, new Code(code)));
                }
            }

            // The second request is for this widget's own security, and it runs only after
            // reqList_current is filled.
            var sercurity_block_names = await Weldalio.Core.DataCenterExtension.RequestSecurityBlockNamesV2(Weldalio.Sdk.NewProtocol.DataCenter, _security);

            if (sercurity_block_names.IsBad) {
                return;
            }
            GetSelectBlock(securitySettable, sercurity_block_names.AsString());


        }
        private void GetSelectBlock(ISecuritySettable securitySettable, string block_names_ini) {


            // Parses the reply the same way as requestCurrentBlock, but into reqList_main.
            reqList_main.Clear();

            string[] blocks_data = block_names_ini.Split(';');
            List<BlockTable> block_tables = new List<BlockTable>();
            for (int i = 0; i < blocks_data.Length; i++) {
                if (blocks_data[i] == "0,,,0" || string.IsNullOrEmpty(blocks_data[i])) {
                    continue;
                }
                string[] arr = blocks_data[i].Split(',');
                BlockTable tmp_table = new BlockTable();
                if (!string.IsNullOrEmpty(arr[1])) {
                    tmp_table.BlockId = arr[0];
                    tmp_table.name = arr[1].Trim();
                    tmp_table.IndexCode = arr[2];
                    tmp_table.num = int.Parse(arr[3]);
                    block_tables.Add(tmp_table);
                }

            }

            foreach (BlockTable bt in block_tables) {
                string indexCode = bt.IndexCode;
                if (indexCode.Contains("URFI")) {
                    string market = indexCode.Substring(0, 4);
                    string code = indexCode.Substring(4).Trim();
                    reqList_main.Add(new Security(market, new Code(code)));
                }
            }

            // reqList_same is the intersection of the two lists, kept in reqList_current's order
            // and compared with Security equality.
            reqList_same.Clear();
            foreach (Security se in reqList_current) {
                if (reqList_main.Contains(se)) {
                    reqList_same.Add(se);
                }
            }
            // When any shared block exists, AiSimilartyCollapsedEvent gets 0 and the target widget
            // receives a copy of the shared list; otherwise the event gets 1 and the target's list
            // is not changed.
            if (reqList_same.Count > 0) {

                AiSimilartyCollapsedEvent?.Invoke(0);
                ((securitySettable as ILocalSecuritiesSettable)).local_securities = reqList_same.ToList();
            }
            if (reqList_same.Count == 0) {
                AiSimilartyCollapsedEvent?.Invoke(1);
            }


        }

        public void cast_block_id(Block block_id) {


            // Searches the visual tree under ParentLayout and sets the block on every other
            // groupable IBlockSettable, whatever its cast group.
            foreach (var widget in Weldalio.Sdk.Util.VirtualTreeHelpers.FindVisualWigetChildren<IBlockSettable>(this.ParentLayout)) {
                if (widget is IGroupable && widget as IGroupable != this) {
                    widget.Block = block_id;
                }
            }

        }


        public Security Security {
            get {
                return _security;
            }
            set {
                // The value is always stored; the reload below runs only while visible, and only
                // for the industry_type block or in option-second mode.
                _security = value;
                if (!IsVisible) {
                    return;
                }
                if (_block == Blocks.industry_type || is_option_second) {
                    // When support_markets is set, securities from other markets are stored but do
                    // not trigger a reload.
                    if (support_markets != null && support_markets.IndexOf(value.Market) < 0)
                        return;
                    // Clears followcode, selection and scroll position before request_securites,
                    // so the new list opens at the top with no stale selection.
                    is_first_requset = true;
                    this.followcode = Security.BadSecurity;
                    this.data_grid.UnselectAll();
                    this.set_scrollbar_value(0, true);
                    this.request_securites();
                }
            }
        }

        /// <summary>
        /// 是否订阅自选股变化事件
        /// </summary>
        private bool _EnableBindSelfStockChangedHandle = false;
        public bool EnableBindSelfStockChangedHandle {
            get {
                return _EnableBindSelfStockChangedHandle;
            }

            set {
                // The handler is added or removed only when the value actually changes, which
                // keeps it from being subscribed twice.
                if (_EnableBindSelfStockChangedHandle != value) {
                    _EnableBindSelfStockChangedHandle = value;
                    if (_EnableBindSelfStockChangedHandle)
                        Weldalio.Sdk.NewProtocol.SelfStock.SelfStockChanged += new SelfStockChangedEventHandler(this.SelfStockChangeds);
                    else
                        Weldalio.Sdk.NewProtocol.SelfStock.SelfStockChanged -= new SelfStockChangedEventHandler(this.SelfStockChangeds);
                }
            }
        }

        /// <summary>
        /// 是否预定板块变化事件
        /// </summary>
        private bool _EnableBindBlockStockChangedHandle = false;
        public bool EnableBindBlockStockChangedHandle {
            get {
                return _EnableBindBlockStockChangedHandle;
            }

            set {
                // The assignment is ignored, and the flag keeps its old value, unless the current
                // block is a self or strategy block that is in BlockStockManager's block list.
                if (_EnableBindBlockStockChangedHandle != value && this.Block.IsSelfBlockOrStrategyBlock()) {
                    if (BlockStockManager.current.GetBlockList().FirstOrDefault(a => a.id.Equals(this.Block.id)) == null)
                        return;
                    _EnableBindBlockStockChangedHandle = value;
                    if (_EnableBindBlockStockChangedHandle)
                        BlockStockManager.current.RegistorBlockSecurities(this.BloclStockChangeds);
                    else
                        BlockStockManager.current.UnregistorBlockSecurities(this.BloclStockChangeds);
                }
            }
        }

        /// <summary>
        /// 自选股的所有股票发生变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void SelfStockChangeds(object sender, SelfStockChangedEventArgs args) {
            // A mini app whose self-stock list becomes empty raises MiniAppEvent to switch to a
            // fixed index security.
            if (this.IsMiniApp) {
                if (Weldalio.Sdk.NewProtocol.SelfStock.SelfSecuities.Count == 0)
                    this.MiniAppEvent?.Invoke(MiniAppType.ChangeStock, new Security("USHI", new Code("1A0001")), "上证指数");
            }
            // The list is reloaded while visible, or for the my_favourite block even when hidden,
            // except in call or put option mode; IsHasCheckTable is reset first.
            if (IsVisible || Block.Equals(Weldalio.DataModel.Business.Blocks.my_favourite)) {
                if (!is_calloption && !is_putoption) {
                    this.IsHasCheckTable = false;
                    this.request_securites();
                }
            }
        }

        /// <summary>
        /// 预定板块股票变化
        /// </summary>
        /// <param name="e"></param>
        private void BloclStockChangeds(ReplyData e) {
            // Only BlockSecuritiesChangedReplyData for this widget's block id reloads the list;
            // other replies are ignored.
            var r = e as BlockSecuritiesChangedReplyData;
            if (r != null) {
                if (this.Block.id.Equals(r.blockid)) {
                    this.IsHasCheckTable = false;
                    this.request_securites();
                }
            }
        }

        /// <summary>
        /// 是否支持设置右键
        /// </summary>
        /// <param name="block"></param>
        /// <returns></returns>
        private bool IsSupportContextMenu(Block block) {
            // Every block except UnlistedStockPool gets a context menu.
            return !block.Equals(Blocks.UnlistedStockPool);
        }

        public bool is_sort_default_header { get; set; } = false;
        public Block Block {
            get {
                return _block;
            }
            set {
                // PushStop runs first; a changed block, or any assignment in the limit-up pool,
                // clears the securities, selection, followcode and scroll position.
                this.PushStop();
                if (!_block.Equals(value) || IsLimitUpPool) {
                    if (_securities != null)
                        _securities.Clear();
                    data_grid.SelectedIndex = 0;
                    this.followcode = Security.BadSecurity;
                    this.set_scrollbar_value(0, true);
                }
                if (!_block.Equals(value)) {
                    this.followcode = Security.BadSecurity;
                    this.IsHasCheckTable = false;
                }
                if (IsVisible) {
                    // Runs before _block is replaced, so the block-change handler is unregistered
                    // against the old block.
                    EnableBindBlockStockChangedHandle = false;
                }
                _block = value;
                // The header list is built only the first time, from the first valid block.
                if ((head_list == null) && !value.IsBad) {
                    set_list_head(value);
                }
                // Self-stock and block-change handlers are rebound for the new block only while
                // visible.
                if (IsHasCheckNameBlock && this.IsVisible)
                    this.EnableBindSelfStockChangedHandle = true;
                if (this.Block.IsSelfBlockOrStrategyBlock() && this.IsVisible)
                    this.EnableBindBlockStockChangedHandle = true;
                // The restore header is shown for my_favourite and for self blocks that are not
                // strategy blocks; its text becomes "恢复" only while a sort field is active.
                if (this.weldalio_func == weldalio_function.ranged_quote && this.name_restore_head_text != null) {
                    if (_block.Equals(Weldalio.DataModel.Business.Blocks.my_favourite) || (_block.IsSelfBlockOrStrategyBlock() && !BlockStockManager.current.GetStragyBlockList().Any(q => q.id == _block.id))) {
                        if (this.sort_field != QuoteFields.zero)
                            this.name_restore_head_text.Text = "恢复";
                        this.name_restore_head_text.Visibility = Visibility.Visible;
                    }
                    else {
                        this.name_restore_head_text.Visibility = Visibility.Collapsed;
                    }
                }

                if (IsSupportContextMenu(value)) {
                    init_context_menu();
                }
                if (IsHasCheckNameBlock)
                    cache.IsHasCheckNameBlock = true;
                if (this.Dragbehavor != null) {
                    // Dragging rows is allowed only for my_favourite and self-defined blocks.
                    this.Dragbehavor.IsEnableDrag = value.Equals(Blocks.my_favourite) || value.IsSelfDefineBlock();
                }
                // When hidden, the scroll bars are hidden and no request is sent; the block is
                // still stored.
                if (!IsVisible) {
                    set_scroll_bar_visibility(false);
                    return;
                }
                // The default sort is a one-shot request: for the three A-share blocks it sorts by
                // rise percentage descending, and the flag is cleared for any block.
                if (is_sort_default_header) {
                    if (_block == Blocks.sh_sz_a || _block == Blocks.sh_a || _block == Blocks.sz_a)
                        update_header(QuoteFields.rise_percentage, SortOrder.Descending);
                    is_sort_default_header = false;
                }
                this.request_securites();
            }
        }
        private Block _sotreBlock;
        public Block SotreBlock {
            get {
                return _sotreBlock;
            }

            set {
                _sotreBlock = value;
                // The cached id is 0 when no store block is set.
                this._curStoreblockid = _sotreBlock != null ? _sotreBlock.id : 0;
            }
        }

        public bool is_special_grid { get; set; } = false;

        public bool IsMiniApp { get; set; }

        public bool IsFuturesSmallWindow { get; set; }

        public bool IsgotoMainWindow { get; set; }

        public bool IsHasCheckNameBlock {
            get {
                bool flag = false;
                // True for favourite, self or strategy, recent, holdings and local strategy blocks
                // unless the board type is customstock or sharstock; a block in the strategy list
                // still returns false.
                if ((this._block == Weldalio.DataModel.Business.Blocks.my_favourite
                    || this._block.IsSelfBlockOrStrategyBlock() || this._block == Weldalio.DataModel.Business.Blocks.my_recent
                   || this._block == Weldalio.DataModel.Business.Blocks.HoldStock || this._block == Weldalio.DataModel.Business.Blocks.LocalStrategy)
                   && this.CurrentGridBoardType.BoardType != GridBoardTypes.BoardType_customstock && this.CurrentGridBoardType.BoardType != GridBoardTypes.BoardType_sharstock) {
                    return !Weldalio.Sdk.BlockStockManager.current.GetStragyBlockList().Any(q => q.id.Equals(this.Block.id));
                }
                return flag;
            }
        }
    }
}
