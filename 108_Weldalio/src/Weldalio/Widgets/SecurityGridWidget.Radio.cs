/*
 * Scrolls the security grid to a requested first row and loads only the visible window of rows.
 * The method picks a data source by block: favourites and self or strategy blocks in natural order
 * are sliced locally, local securities with exercise prices are sorted locally, and everything
 * else asks the data center for a sorted page. Sorted replies pass through handle_scroll_request,
 * which either renders them with done_realy_data or resets the sort header when nothing came back.
 * The overlay region wires one checkbox per visible row so that clicking it adds or removes that
 * security as an intraday overlay. A shared flag, is_mouse_click_checked, lets the code uncheck a
 * box itself without the Unchecked handler removing an overlay.
 */
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.LayoutManager;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Microsoft.Xaml.Behaviors;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Color = System.Windows.Media.Color;
using DataTable = System.Data.DataTable;
using DateTime = System.DateTime;
using Button = System.Windows.Controls.Button;
using Grid = System.Windows.Controls.Grid;
using Image = System.Windows.Controls.Image;
using ListView = System.Windows.Controls.ListView;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using TextBlock = System.Windows.Controls.TextBlock;
using TextBox = System.Windows.Controls.TextBox;
using ToolTip = System.Windows.Controls.ToolTip;
using Window = System.Windows.Window;
using Math = System.Math;
using SystemColors = System.Windows.SystemColors;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Automation;
using Microsoft.Scripting.Utils;
using Weldalio.Sdk.Plugin;
using System.Windows.Documents;
using Weldalio.Widgets;
using System.Dynamic;
using System.Text.Encodings.Web;
using System.Threading.Channels;
using Newtonsoft.Json.Linq;

using IFieldsSettable = Weldalio.Context.IFieldsSettable;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using IIndexSettable = Weldalio.Context.IIndexSettable;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using ISecuritiesSettable = Weldalio.Context.ISecuritiesSettable;

using SortArgs = Weldalio.Core.SortArgs;

using SelfStockManager = Weldalio.Sdk.SelfStockManager;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;

namespace Weldalio.Widgets
{
    public partial class SecurityGridWidget : Widget, ISecurityCastable, IFieldsSettable, ICustomBusinessCast, IMarketSupportable, ISecuritiesSettable, IFunctionSettable, IBlockSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, ISecuritySettable, IBoardTypeSettable2, IBelongsLocation, ISpecialTemp, IConstituentStock, IGridConf, ISecurityGridConfigurable, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventLanguage, IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable, ISecuritiesChangedable, IGotoMainWindow, IFrozenColumnCountSettable, IResetColumnSettable, ISecurityGridConfig, ISetSecurityGridUI, ISecurityGridVScrollPositionChanged, IInjectMenus, ISmallWindowConfig, ILocalSecuritiesCallBackAble, INewThemeColorChangedInterface, IOverlapFunction, IStoreBlockSettable, ITimerCallBackSettable, ICellShowProvider, IMcpGetDataInterface, ISealedContainerInterface, IClawContext
    {
        #region 滚动列表跳转
        /// <summary>
        /// 滚动到指定位置
        /// </summary>
        public async Task SetScrollToSpecifyIndex(int value, int visible_row_count, SortArgs sort_Args)
        {
            // Everything below runs inside a try with an empty catch, so any exception thrown by a
            // request or a grid update ends the scroll quietly and the returned task still
            // completes normally.
            try
            {
                // A count of -1 asks the method to use the manager's current viewport size
                // instead, truncated to an int.
                if (visible_row_count == -1)
                {
                    visible_row_count = (int)manager.portview_size;
                }

                // A negative start returns before any state changes, so the scroll position and
                // the sort stay exactly as they were.
                if (value < 0)
                    return;

                set_defaut_selectItem();

                this.followcode = Security.BadSecurity;

                // The new start is stored in both visible_begin and manager.scroll_value before
                // the loaded and visibility checks below, so a call that returns early still
                // leaves the position recorded for the next request.
                visible_begin = value;
                manager.scroll_value = value;

                // The header update receives the previous sort field, and only afterwards are
                // sort_field and sort_order_type overwritten; reversing these steps would pass the
                // new field in both places.
                if (sort_Args.sort_by != null)
                {
                    var sort_fieldTemp = this.sort_field;
                    update_headerByLinkTable(sort_Args.sort_by, sort_Args.order, sort_fieldTemp);

                    this.sort_field = sort_Args.sort_by;
                    this.sort_order_type = sort_Args.order;
                }

                // Stopping the delay timer keeps a pending delayed request from firing on top of
                // this explicit jump.
                DelayRequestTimer.Stop();

                // 窗口未加载  退出
                if (!this.IsLoaded || !this.IsVisible || this.ActualWidth <= 0)
                    return;
                // With several rows selected the jump is skipped, which leaves the multi-selection
                // untouched.
                if (data_grid.SelectedItems.Count > 1)
                    return;

                if (this._block.IsBad)
                {
                    set_scroll_bar_visibility(false);
                    return;
                }

                //窗口太小，不能带入值
                if (visible_row_count <= 0)
                {
                    set_scroll_bar_visibility(false);
                    return;
                }

                // 超出有效范围 || 没有请求快照
                if (value >= this.total_count)
                {
                    // A start at or past total_count empties the grid instead of sending a
                    // request; for example, total_count 50 and value 50 stop the feed and clear
                    // the securities.
                    StopDataFeed();

                    this.Securities = new List<Weldalio.Core.Security>();
                    empty_security_grid();

                    return;
                }

                // 返回数据时部分数据可能取消订阅导致长度变少。
                if ((visible_begin + (short)(visible_row_count)) > this.total_count)
                {
                    // This clamps the window to the remaining rows: total_count 100, visible_begin
                    // 95 and a count of 20 give 115 > 100, so the count becomes 5. The short casts
                    // keep only the 16-bit part of these values.
                    visible_row_count = (short)(this.total_count - visible_begin) != 0 ? (short)(this.total_count - visible_begin) : 1;
                }

                // These arguments describe the clamped window together with the current order and
                // field, and every branch that asks the data center for sorted data uses them.
                var grid_sort_args = new SortArgs(this.visible_begin, (int)(short)visible_row_count, this.sort_order_type, this.sort_field);

                // Favourites in natural order, shown by the zero field, are fetched locally and
                // sliced, with no server-side sorting.
                if (_block == Weldalio.DataModel.Business.Blocks.my_favourite && sort_field == Weldalio.Core.QuoteFields.zero)
                {
                    var total = await GetSelfSecurities(_currentSelfStockShowType);

                    // 自选股出现负值时界面异常
                    if (total.Count - visible_begin <= 0)
                    {
                        Securities = new List<Security>();

                        empty_security_grid();

                        return;
                    }

                    // The slice length is Min(remaining, visible), floored at 0; for example, 30
                    // items, begin 25 and 10 visible give Min(5, 10) = 5, which covers items 25 to
                    // 29.
                    done_realy_data(total.GetRange(visible_begin, Math.Max(0, Math.Min(total.Count - visible_begin, visible_row_count))));
                }
                else if (_block.IsSelfBlockOrStrategyBlock())
                {
                    // Self and strategy blocks read their members from BlockStockManager, and null
                    // or bad codes are dropped before any other step.
                    var securitiys = Weldalio.Sdk.BlockStockManager.current.GetBlockSecurities(_block.id);
                    securitiys = securitiys.Where<Security>(code => !Security.IsNullOrBad(code)).ToList();

                    if (securitiys == null || securitiys.Count <= 0)
                    {
                        PushStop();
                        Securities = securitiys;
                        set_scroll_bar_visibility(false);

                        // The handler runs only when it has subscribers, and it receives a fixed
                        // value for the empty-block case.
                        if (UpdateAvgHandle != null && UpdateAvgHandle.GetInvocationList().Length > 0)
                        {
                            UpdateAvgHandle(-99999);
                        }

                        return;
                    }
                    else
                    {
                        // The filtered list is kept in _local_securities so that paging and later
                        // reorders work on the same list.
                        _local_securities = securitiys;

                        // In natural order the list may first be reordered by
                        // SelfStockManager.CheckSort, for the securityType or BlockManage sort
                        // types only. The scrollbar maximum is then set to the full count and the
                        // rise ratio is recomputed for that function. Finally the window is sliced
                        // locally in the same way as for favourites.
                        if (sort_field.Equals(Weldalio.Core.QuoteFields.zero))
                        {
                            if (SelfStockManager.instance.sort_type == SelfStockSortType.securityType ||
                                SelfStockManager.instance.sort_type == SelfStockSortType.BlockManage)
                            {
                                this._local_securities = SelfStockManager.instance.CheckSort(this._local_securities);
                            }

                            SetScrollbarMaxvalue(this._local_securities.Count);

                            if (this.weldalio_func == weldalio_function.business_type_rise_ratio)
                            {
                                GetRisePercentage(true);
                            }

                            done_realy_data(this._local_securities.GetRange(visible_begin, Math.Max(0, Math.Min(this._local_securities.Count - visible_begin, visible_row_count))));

                            return;
                        }

                        // Any real sort field sends the whole filtered list to the data center,
                        // which sorts and pages it. The reply is wrapped with the same arguments
                        // so that handle_scroll_request sees the window it asked for.
                        var securities_data = await Weldalio.Core.DataCenterExtension.RequestSortedSecuritiesV2(Weldalio.Sdk.NewProtocol.DataCenter, securitiys, grid_sort_args);

                        var result = new Weldalio.Core.SortedCollectionReplyData(
                            securities_data,
                            grid_sort_args);

                        handle_scroll_request(result);
                    }
                }
                else if (_block == Weldalio.DataModel.Business.Blocks.my_favourite)
                {
                    // Favourites sorted by a real field are still fetched locally in full, but
                    // ordering and paging are left to the data center.
                    var total = await GetSelfSecurities(_currentSelfStockShowType);

                    // 板块回调要设置一个默认值
                    if (total.Count <= 0)
                    {
                        StopDataFeed();
                        this.Securities = new List<Weldalio.Core.Security>();

                        empty_security_grid();
                        return;
                    }

                    var SelfSecurityData = await Weldalio.Core.DataCenterExtension.RequestSortedSecuritiesV2(Weldalio.Sdk.NewProtocol.DataCenter, total, grid_sort_args);

                    var result = new Weldalio.Core.SortedCollectionReplyData(
                        SelfSecurityData,
                        grid_sort_args);

                    handle_scroll_request(result);
                }
                else if (_block == Weldalio.DataModel.Business.Blocks.local_securities)
                {
                    // Local securities come from the list stored earlier in _local_securities; an
                    // empty list only stops the push feed, and the grid keeps its current rows.
                    var locals = this._local_securities;

                    if (locals == null || locals.Count <= 0)
                    {
                        this.PushStop();
                    }
                    else
                    {
                        // Rows whose exercise price displays "--" are dropped, and the rest are
                        // ordered by the numeric exercise price. Any order other than DESC
                        // produces a descending list, while DESC produces an ascending one. The
                        // result replaces _local_securities, so the filtered subset stays in use
                        // for later scrolls.
                        if (this.is_optionexeprice)
                        {
                            var data = LocalData.Where(q => q.Value[QuoteFields.exerciseprice].ValueAsString() != "--")?.ToDictionary(q => q.Key, o => o.Value);

                            if (grid_sort_args.order != SortOrder.DESC)
                                this._local_securities = data.OrderByDescending(q => q.Value[QuoteFields.exerciseprice].ValueAsDouble())?.ToDictionary(q => q.Key, o => o.Value).Keys.ToList();
                            else
                                this._local_securities = data.OrderBy(q => q.Value[QuoteFields.exerciseprice].ValueAsDouble())?.ToDictionary(q => q.Key, o => o.Value).Keys.ToList();


                            // The window is sliced from the reordered list, and the scrollbar
                            // maximum follows the filtered count rather than the original one.
                            done_realy_data(this._local_securities.GetRange(visible_begin, Math.Max(0, Math.Min(this._local_securities.Count - visible_begin, visible_row_count))));

                            SetScrollbarMaxvalue(this._local_securities.Count);
                        }
                        else if (is_option_second)
                        {
                            StockLinkClass.instance.GetStockLink("");
                        }
                        else
                        {
                            var securities_data = await Weldalio.Core.DataCenterExtension.RequestSortedSecuritiesV2(Weldalio.Sdk.NewProtocol.DataCenter, locals, grid_sort_args);

                            // A timed-out reply calls DoRequestAgain and returns without touching
                            // the grid, so the previous rows stay visible until the retry answers.
                            if (securities_data.IsTimeOutResponse())
                            {
                                DoRequestAgain();

                                return;
                            }

                            var result = new Weldalio.Core.SortedCollectionReplyData(
                                 securities_data,
                                 grid_sort_args);

                            handle_scroll_request(result);
                        }
                    }
                }
                else
                {
                    // For every other block, bad sort arguments end the call without a request.
                    if (grid_sort_args.IsBad)
                        return;

                    // The block is requested by id, so the server decides both which securities
                    // belong to it and their order.
                    var args = new Weldalio.Core.SortArgs(this.visible_begin, (int)(short)visible_row_count, sort_order_type, this.sort_field);

                    var reply_data = new Weldalio.Core.SortedCollectionReplyData(
                             await Weldalio.Core.DataCenterExtension.RequestSortedCollectionV2(Weldalio.Sdk.NewProtocol.DataCenter, _block.id, args), args);

                    handle_scroll_request(reply_data);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// The reply is cast to SortedCollectionReplyData, and every call shown here passes that
        /// type. Rows are rendered unless the total is not positive and the list is also empty.
        /// </summary>
        private void handle_scroll_request(Weldalio.Core.ReplyData data)
        {
            var value = data as Weldalio.Core.SortedCollectionReplyData;

            // An empty reply resets the sort. The header that showed the sort gets back the
            // field's display name, or a blank for one marker field, and the header reference is
            // cleared. Favourites then fall back to the zero field, while other blocks fall back
            // to rise_percentage ascending.
            if (value.total <= 0)
            {
                if ((value.securities?.Count ?? 0) <= 0)
                {
                    // Favourites go back to their natural order (zero field). Other blocks fall back
                    // to rise_percentage.
                    if (_block.Equals(Blocks.my_favourite))
                    {
                        if (sort_column_header != null && sort_column_header.Content is TextBlock)
                        {
                            (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Field).GetFieldDisplayName().Contains("股票分类标记") ? " " : (sort_column_header.Tag as Field).GetFieldDisplayName();
                            sort_column_header = null;
                        }

                        update_header(QuoteFields.zero, SortOrder.ASC);
                    }
                    else
                    {
                        if (sort_column_header != null && sort_column_header.Content is TextBlock)
                        {
                            (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Field).GetFieldDisplayName().Contains("股票分类标记") ? " " : (sort_column_header.Tag as Field).GetFieldDisplayName();
                            sort_column_header = null;
                        }

                        update_header(QuoteFields.rise_percentage, SortOrder.ASC);
                    }

                    // Only the sz_t block also clears its list and grid on an empty reply; other
                    // blocks keep their previous rows.
                    if (_block.Equals(Blocks.sz_t))
                    {
                        this.Securities = new List<Security>();
                        empty_security_grid();
                    }
                    return;
                }
            }

            // A reply with no positive total but with securities present still reaches this line
            // and is rendered.
            done_realy_data(value.securities);
        }

        #endregion

        #region 叠加相关

        /// <summary>
        /// Nothing is wired unless NeedListRadio is set and RadioList has entries.
        /// </summary>
        private void InitRadioEvent()
        {
            if (!this.NeedListRadio || this.RadioList == null || this.RadioList.Count == 0)
                return;

            // Each handler is removed before it is added, so repeated calls never stack duplicate
            // subscriptions on the command or on any checkbox.
            command_delegate_class.OverlapActionEnd -= set_ratio_list_check_status;

            command_delegate_class.OverlapActionEnd += set_ratio_list_check_status;


            foreach (var radio in this.RadioList)
            {
                radio.ToolTip = "点击可以叠加该股票的分时";

                radio.PreviewMouseLeftButtonDown -= Raido_PreviewMouseLeftButtonDown;
                radio.Checked -= Raido_Checked;
                radio.Unchecked -= Raido_Unchecked;

                radio.PreviewMouseLeftButtonDown += Raido_PreviewMouseLeftButtonDown;
                radio.Checked += Raido_Checked;
                radio.Unchecked += Raido_Unchecked;
            }
        }

        /// <summary>
        /// The flag works as a one-shot skip: when it is false, this event only sets it back to
        /// true and does nothing else. Raido_Checked clears the flag just before unchecking a box
        /// itself, so that uncheck does not delete an overlay.
        /// </summary>
        private void Raido_Unchecked(object sender, RoutedEventArgs e)
        {
            var ratio = sender as CheckBox;
            if (!this.is_mouse_click_checked)
            {
                this.is_mouse_click_checked = true;
                return;
            }
            // A checkbox's position in RadioList is used as the row index into Securities, and an
            // index past the end of the list returns.
            int index = RadioList.IndexOf(ratio);
            if (this.Securities == null || this.Securities.Count <= index)
                return;

            Security code = this.Securities.ToList()[index];

            //清掉AI相似个股的叠加图标
            if (this.StockPoolData != null)
            {
                // In the stock pool data, the overlay flag of the first entry that matches the
                // security is turned off.
                foreach (var data in (Dictionary<Security, Dictionary<Field, object>>)StockPoolData.data)
                {
                    if (data.Key.Equals(code))
                    {
                        data.Value[QuoteFields.AISimiliartyIsOverlap] = false;
                        break;
                    }
                }
            }

            // The delete command is sent only in the trend view and only if the security is
            // actually among the overlapped securities.
            bool isTrendLine = Weldalio.Sdk.Helpers.IsTrend;
            if (isTrendLine && OverlapHandler.OverlappedSecurities.Any(o => o.Security == code))
            {
                VarityOverlappingEventArgs eventArgs = new VarityOverlappingEventArgs(isTrendLine, new List<Security>() { code },
                new Dictionary<Security, OverlapDetail>() { {
                    code, new OverlapDetail() { } } },
                Security.BadSecurity);
                ConsoleCommands.DeleteOverlapCommand.command.Execute(eventArgs, Application.Current.MainWindow);
            }
        }

        private void Raido_Checked(object sender, RoutedEventArgs e)
        {
            var ratio = sender as CheckBox;
            if (!this.is_mouse_click_checked)
            {
                this.is_mouse_click_checked = true;
                return;
            }
            int index = RadioList.IndexOf(ratio);
            if (this.Securities == null || this.Securities.Count <= index)
                return;

            Security code = this.Securities.ToList()[index];

            // At the overlay limit a tip is shown, and the flag is cleared before the box is
            // unchecked, so the Unchecked event this raises is swallowed instead of removing an
            // overlay.
            if (OverlapHandler.OverlappedSecurities.Count >= OverlapHandler.MaxCount)
            {
                this.SecurityGridTip = TipControlExtension.ShowDefaultTipByText(this,
                    DirectionType.Right, TipIconType.Bad, "已达叠加上限");
                this.is_mouse_click_checked = false;
                ratio.IsChecked = false;
                return;
            }

            // The block type chooses a suffix for the reported action label; blocks not listed
            // here report an empty suffix.
            string Block_Type = string.Empty;
            if (this._block == Blocks.ai_similiarty_type || this._block == Blocks.ai_similarty_belong_block_type)
            {
                Block_Type = "AI相似个股";
            }
            else if (this._block == Blocks.industry_type)
            {
                Block_Type = "关联报价";
            }
            // The action is reported before the trend and duplicate checks, so it is sent even
            // when no overlay is added.
            WeldalioBratenor.Current.SendActionNew(25215,
                WeldalioBratenor.NoneKey,
                WeldalioBratenor.LeftButtonDown, "个股", "图表", "分时", "底部", "叠加" + Block_Type);

            //更新AI相似个股的列表的叠加状态
            if (this.StockPoolData != null)
            {
                foreach (var data in (Dictionary<Security, Dictionary<Field, object>>)StockPoolData.data)
                {
                    if (data.Key.Equals(code))
                    {
                        data.Value[QuoteFields.AISimiliartyIsOverlap] = true;
                        break;
                    }
                }
            }

            // The stock pool flag above is set in every case, but the overlay itself is added only
            // in the trend view and only when the security is not already overlapped.
            bool isTrendLine = Weldalio.Sdk.Helpers.IsTrend;
            if (!isTrendLine || OverlapHandler.OverlappedSecurities.Any(o => o.Security == code))
            {
                return;
            }
            // The title comes from the data_table row at the same index: the first CellData whose
            // field is security_name. If there is none, the title stays empty. It becomes the
            // first entry of TitleMsg.
            var data_row = this.data_table.Rows[index];

            if (data_row.ItemArray == null)
                return;
            var name = string.Empty;
            for (int i = 0; i < data_row.ItemArray.Length; i++)
            {
                if (data_row.ItemArray[i] is Weldalio.Sdk.CellData && data_row.ItemArray[i] is Weldalio.Sdk.CellData cell && cell.field != null && cell.field.Equals(QuoteFields.security_name))
                {
                    name = data_row.ItemArray[i].ToString();
                    break;
                }
            }
            VarityOverlappingEventArgs eventArgs = new VarityOverlappingEventArgs(isTrendLine, new List<Security>() { code },
                new Dictionary<Security, OverlapDetail>() { {
                    code, new OverlapDetail() { TitleMsg = new List<string>(){name,""} } } },
                Security.BadSecurity);

            ConsoleCommands.AddOverlapCommand.command.Execute(eventArgs, Application.Current.MainWindow);
        }

        /// <summary>
        /// The left click is intercepted in every case. Outside the trend view the event is handled
        /// after a tip is shown, so the box never toggles. In the trend view the box is toggled
        /// here by code, and that raises Checked or Unchecked with the flag normally set to true.
        /// </summary>
        private void Raido_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var ratio = sender as CheckBox;
            // 非趋势图不能支持叠加
            if (!Weldalio.Sdk.Helpers.IsTrend)
            {
                this.SecurityGridTip = TipControlExtension.ShowDefaultTip(this,
                        DirectionType.Right, TipIconType.Right, "Common.TipBox.DontSupportKLineOverlap");
                e.Handled = true;
                return;
            }
            ratio.IsChecked = !ratio.IsChecked;
            e.Handled = true;
        }

        /// <summary>
        /// Both arguments are ignored; whenever an overlay action ends, the check state of every
        /// row's box is refreshed from the current overlay state.
        /// </summary>
        public void set_ratio_list_check_status(Security se, string se_name)
        {
            this.UpdateRadioCheckStatus();
        }
        #endregion
    }
}
