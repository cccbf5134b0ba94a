using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Documents;
using WPFToolTip = System.Windows.Controls.ToolTip;
using Weldalio.Sdk;

using Constants = Weldalio.Sdk.Constants;
using Weldalio.UI;
using System.Text.RegularExpressions;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.UI.Controls;
using Weldalio.Sdk.Controls;
using System.IO;
using Battlefield.Engine;
using Battlefield.Standard;
using Battlefield.Standard.Controls;
using Weldalio.Widgets;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using Battlefield.Standard.MainPage;
using Weldalio.Nano;
using CefSharp;

using Weldalio.Sdk.ModuleModel;
using Path = System.IO.Path;
using File = System.IO.File;
using TextBlock = System.Windows.Controls.TextBlock;
using Microsoft.Expression.Shapes;
using Font = System.Drawing.Font;
using QIH.Utility;
using SamplesChart.Constants;

namespace Battlefield.Standard.Widgets
{
    /// <summary>
    /// Interaction logic for SecurityGridNewWidget.xaml
    /// 报价表（全新重构链式编码版本）
    /// </summary>
    public partial class SecurityGridNewWidget : Battlefield.Engine.NewWidget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable,
        INewSecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable,
        IBoardTypeSettable, IBoardTypeSettable2, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex,
        IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable, IMarketChanged, IWeakEventListener, Battlefield.Engine.IPythonGroupEventHandleAble
    {
        // 创建列事件
        private void HandleAutoGeneratingColumn(object obj, DataGridAutoGeneratingColumnEventArgs e)
        {
            // The special-case branches below replace e.Column with a column they build. The
            // generic path styles this cast object instead, setting its width, header, element
            // style and cell style.
            var column = e.Column as DataGridTextColumn;

            // Each stored value is compared by reference, so only the exact column object held in
            // DisableColums is skipped.
            foreach (var kv in DisableColums)
            {
                // A column parked for a disabled field is not added again.
                if (kv.Value == column)     // 禁用股票列表中的某列
                {
                    return;
                }
            }
            // In the city_carop board, columns listed in DisableWencaiColumnList leave the handler
            // here, before any head_list or _fields_array slot is read.
            if (m_board_type == board_type.city_carop && DisableWencaiColumnList.IndexOf(column) >= 0)
            {
                return;
            }
            // The number of columns already in the grid is the position of the column being
            // generated. head_list and _fields_array are read in parallel at that position. With
            // three columns present, the fourth uses head_list[3] and _fields_array[3].
            int index = ((DataGrid)this.data_grid).Columns.Count;

            var header = head_list[index];     //获取头部
            var field = _fields_array[index];  //获取字段表

            //为了支持联想词汇市场的获取能支持个股的详细显示，需要将一些显示屏蔽掉
            if (list_head_scheme_manager.UnSurportIds.IndexOf(field.FieldID) >= 0)
            {
                column.Visibility = Visibility.Collapsed;
            }
            else
            {
                column.Width = header.width;
            }

            // Columns before frozencolumncount are capped at 160 wide. Branches that swap in a new
            // column object must set this cap again.
            if (index < frozencolumncount)
            {
                column.MaxWidth = 160;
            }

            //列表的Cell样式(新主题)
            var cell_style = Theme.MakeCellStyleCopy();

            // The sequence column is recognised by both its header name and id 0. is_has_index
            // records that the layout has one, and the column is pinned so users cannot drag it.
            if (header.name == "排序" && header.id == 0)        //序列号列比较特殊
            {
                is_has_index = true;                                       //记录当前版面中是否有序列
                e.Column.CanUserReorder = false;                          //不能拖动位置
            }
            // The name column is matched by the system field ID as well as the name, and its
            // position is kept in Bell_ColumIndex.
            if (header.name == "名称" && header.id == QuoteFields.security_name.FieldID) // 因为是别名匹配，这里必须使用系统的代码进行匹配
            {
                Bell_ColumIndex = index;
            }
            // Each special branch below registers its column in both _column_index and
            // _column_disply_index and then returns. Such columns never reach
            // m_conrol_columns_defs or the generic styling further down.
            if (header.id == QuoteFields.JLR_NEW.FieldID)
            {
                e.Column = add_JLR_New_column(header, header.width);
                _column_index[index] = e.Column;
                _column_disply_index[index] = e.Column;
                return;
            }
            else if (header.id == QuoteFields.AISimiliartyIsOverlap.FieldID && _block == Blocks.ai_similiarty_type)
            {
                e.Column = add_ai_similarty_column(header, header.width);
                e.Column.CanUserReorder = false;
                _column_index[index] = e.Column;
                _column_disply_index[index] = e.Column;
                e.Column.MaxWidth = 30;
                return;
            }
            else if (index > 0 && field.Equals(QuoteFields.zero))
            {
                _column_index[index] = e.Column;
                _column_disply_index[index] = e.Column;
                return;

            }
            else if (header.id == QuoteFields.security_name.FieldID && _block != Blocks.ai_similarty_belong_block_type && _block != Blocks.ai_similiarty_type)
            {
                e.Column = add_security_column(header);

                if (index < frozencolumncount)
                {
                    e.Column.MaxWidth = 160;
                }
                _column_index[index] = e.Column;
                _column_disply_index[index] = e.Column;
                return;
            }
            else if (field is IwencaiField)
            {
                e.Column = add_iwencai_column(header, header.width);
                _column_index[index] = e.Column;
                _column_disply_index[index] = e.Column;
                return;
            }

            // A copy of the header is kept per field, only for columns that take the generic path.
            m_conrol_columns_defs[field] = header.Copy();
            //处理买一价，卖一价字段
            if (header.id == QuoteFields.latest.FieldID || is_calloption || is_putoption)
            {
                // The binding path is the header name, so the row source must expose a column
                // under that same name for the converter to receive a value.
                Binding bind = new Binding(header.name);
                background_color_converter bcc = new background_color_converter();
                bind.Converter = bcc;

                cell_style.Setters.Add(new Setter(Control.BackgroundProperty, bind));
            }
            //加入前景色配置
            cell_style.Setters.Add(this.get_forground_setter(header));




            //注册列的位置
            _column_index[index] = column;
            _column_disply_index[index] = column;

            //获取列头部的元素（新主题）
            column.Header = add_header(field);

            //Cell风格
            var ccstyle = new Style(typeof(TextBlock));

            ccstyle.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));
            ccstyle.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(6, 0, 6, 0)));
            if (field.Equals(QuoteFields.security_name) || field.Equals(QuoteFields.security_selection))
            {
                ccstyle.Setters.Add(new Setter(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis));
            }
            if (field.Equals(QuoteFields.full_code) || field.Equals(QuoteFields.security_name) || field.Equals(QuoteFields.LKYY) || field.Equals(QuoteFields.industry))
            {
                ccstyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
            }
            else
            {
                ccstyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
            }
            column.ElementStyle = ccstyle;
            column.CellStyle = cell_style;
        }

        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Showing the grid turns on the self-stock and block-stock change handlers, and hiding
            // it turns them off.
            var is_visible = (bool)(e.NewValue);

            EnableBindSelfStockChangedHandle = is_visible;
            EnableBindBlockStockChangedHandle = is_visible;

            if (is_visible)
            {
                // This subscription pairs with the removal in the hidden branch, so the handler
                // stays attached only while the grid is visible.
                Warn.ResultTriggered += Do_ResultTriggered;
                // Notifications that arrived while the grid was hidden are applied now and then
                // discarded.
                handle_nofify_messages();

                // followcode is cast again only when it is valid and the grid is not
                // new-three-self. On a multi-grid futures page only the main grid casts, so a
                // security is not cast once per grid.
                if (!followcode.IsBad && !is_new_three_self)
                {
                    if (is_futures_mutiples_page)
                    {
                        if (is_futures_main)
                        {
                            check_cast_security(followcode);
                        }
                    }
                    else
                    {
                        check_cast_security(followcode);
                    }
                }
                // When a search list exists, hot page-down binding is switched on.
                if (lb_search != null)
                {
                    IsBindHotPageDown = true;
                }
            }
            else
            {
                // This range test depends on the board_type ordering. Every screen-board type from
                // type_screenBoardMain to type_screenBoardAISim, both ends included, hides the
                // companion window named by list_head_key.
                if (m_board_type >= board_type.type_screenBoardMain && m_board_type <= board_type.type_screenBoardAISim)
                {
                    InstanceWindow instanceWindow = Helpers.get_nearest_logical_parent_with_type<InstanceWindow>(this);
                    if (instanceWindow != null)
                    {
                        WeldalioWindow bankuaiwindow = instanceWindow.FindWindow(list_head_key);
                        if (bankuaiwindow != null && bankuaiwindow.IsVisible)
                        {
                            bankuaiwindow.Hide();
                        }
                    }
                }

                // Popups are closed and the cached security data is dropped while the grid is
                // hidden.
                HideAllPopups();

                cache.Clear();

                Warn.ResultTriggered -= Do_ResultTriggered;
            }
            // Both branches end by updating the main and secondary focus flags.
            set_grid_focus();
        }

        private void handle_nofify_messages()
        {
            // Only language_changed triggers work here. Every other code is dropped by the Clear
            // that follows, and a repeated language_changed relabels the headers once per entry.
            foreach (var nmc in nofity_messages)
            {
                if (nmc == NotifyMessageCode.language_changed)
                {
                    handle_language_evnet();
                }
            }
            nofity_messages.Clear();
        }

        private void handle_language_evnet()
        {
            // Only visible header TextBlocks are rewritten. The header's Tag carries the Field
            // whose display name becomes the new text.
            foreach (var column in data_grid.Columns)
            {
                if (column.Header is DataGridColumnHeader)
                {
                    var column_header = column.Header as DataGridColumnHeader;
                    if (column_header != null && column_header.Content != null && column_header.Content is TextBlock)
                    {
                        var content = column_header.Content as TextBlock;

                        if (content.IsVisible)
                        {
                            var field = column_header.Tag as Field;
                            // For the zh_tw language the display name is passed through
                            // Helpers.SC2TC. In both languages, headers whose name contains the
                            // classification-marker text keep their current text.
                            if (Theme.CurrentLanguageID == "zh_tw")
                            {
                                if (field.GetFieldDisplayName().Contains("股票分类标记"))
                                {
                                    continue;
                                }
                                content.Text = Helpers.SC2TC(field.GetFieldDisplayName());
                            }
                            else
                            {
                                if (field.GetFieldDisplayName().Contains("股票分类标记"))
                                {
                                    continue;
                                }
                                content.Text = field.GetFieldDisplayName().Contains("股票分类标记") ? " " : field.GetFieldDisplayName();
                            }

                            // The sort arrow is added again after relabelling, but only to a
                            // non-empty header of the current sort field. A descending sort on
                            // price shows the price name followed by ↓.
                            if (!string.IsNullOrEmpty(content.Text) && field.Equals(sort_field))
                            {
                                content.Text += sort_order_type == SortOrder.DescendingOrder ? "↓" : "↑";
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 处理请求返回
        /// </summary>
        public async void CacheReply()
        {
            // Module screen boards return here, without subscribing or sending a request.
            if (m_board_type == board_type.type_screenBoardModule)
            {
                return;
            }

            // A followcode that belongs to a block yields a Block. The reply counts as
            // new-three-self when that block is new-three or favourite, which later changes how
            // scrolling starts.
            bool is_new_three_self_reply = false;
            var blockid = followcode.together_block_id;
            Block block = null;
            if (blockid != null)
            {
                block = new Block((int)blockid, "");
                is_new_three_self_reply = block.isNewThree || block.isFavorite;
            }
            // A followcode whose id equals left_zero_padding("0", 6) stops the method when it has
            // no block. Any other valid followcode awaits subscribe_dragon_type before the block
            // checks below.
            if (followcode.Code.id == security_name.left_zero_padding("0", 6) && !is_new_three_self_reply && block == null)
            {
                return;
            }
            else if (!followcode.IsBad)
            {
                await subscribe_dragon_type();
            }

            if (BoardType == board_type.ShapeSchemeBoard)
            {
                return;
            }

            // With no block, or a two_bank block, there is nothing to request.
            if (_block == null || Blocks.two_bank.IndexOf(_block) >= 0)
            {
                return;
            }

            // A CallbackErrorResult becomes a null response, and the whole reply step is then
            // skipped without error. Other exceptions are not caught here.
            if (rqid != null)
            {
                ProtocolResponse response;

                try
                {
                    response = await (await DataCenter.TryConnect()).SendAsync(rqid);
                }
                catch (CallbackErrorResult)
                {
                    response = null;
                }

                if (response != null)
                {
                    // can_request is cleared and ReceiveState reads processing while the reply is
                    // applied. ReceiveState is set to done once the data has been applied.
                    can_request = false;
                    ReceiveState = WeldalioTaskState.processing;

                    RealtimeReplyData reply = new RealtimeReplyData(response);

                    // Outside GZQH_cffex the reply is applied only when its status is OK and it
                    // carries data. The GZQH_cffex path does not check status and returns on empty
                    // data.
                    if (m_board_type != board_type.GZQH_cffex)
                    {
                        if (reply.result.Status == ResultStatus.OK)
                        {
                            if (reply.data.Count != 0)
                            {
                                realtime_reply(reply);
                            }
                        }
                    }
                    else
                    {
                        if (reply.data.Count == 0)
                        {
                            return;
                        }

                        // On the first fill, when no securities are loaded yet, an empty reply
                        // first goes through realtime_reply so the grid is drawn. After that
                        // NagativeStockReply writes each security.
                        if (securities.Count == 0)
                        {
                            realtime_reply(new RealtimeReplyData());		// 避免第一次的时候不显示
                            param_reload = false;
                        }

                        NagativeStockReply(reply);
                    }

                    ReceiveState = WeldalioTaskState.done;
                    frozen_width = 0.0;

                    // On the first reply only, the first two columns, or three, get a maximum
                    // width equal to their current displayed width and a fixed minimum. A first
                    // column shown 52 wide can then be resized between 40 and 52.
                    if (first_reqest)
                    {
                        if (data_grid.Columns.Count > 0)
                        {
                            data_grid.Columns[0].MaxWidth = data_grid.Columns[0].Width.DisplayValue;
                            data_grid.Columns[0].MinWidth = 40;

                            data_grid.Columns[1].MaxWidth = data_grid.Columns[1].Width.DisplayValue;
                            data_grid.Columns[1].MinWidth = 100;
                            // New-three-self and ceciliang grids leave the third column
                            // unconstrained.
                            if (!is_new_three_self && !is_ceciliang)
                            {
                                data_grid.Columns[2].MaxWidth = data_grid.Columns[2].Width.DisplayValue;
                                data_grid.Columns[2].MinWidth = 100;
                            }

                        }
                        // New-three-self and favourite replies reset the selection index and
                        // scroll to the top. Otherwise the grid scrolls to init_selectIndex when
                        // it is positive and the block is not company_associates, and to the top
                        // in all other cases.
                        if (is_new_three_self_reply && first_reqest)
                        {
                            init_security_selected_index();
                            set__scrollbar_value(0);
                        }
                        else
                        {
                            if (init_selectIndex > 0 && (block == null || block.Xml_Id != company_associates))
                            {
                                set__scrollbar_value(init_selectIndex);
                            }
                            else
                            {
                                set__scrollbar_value(0);
                            }

                        }

                        ((DataGrid)this.data_grid).IsReadOnly = true;
                        ((DataGrid)this.data_grid).SelectionMode = DataGridSelectionMode.Extended;
                        ((DataGrid)this.data_grid).SelectionUnit = ((m_board_type == board_type.type_screenBoardChg || m_board_type == board_type.type_screenBoardDadan || m_board_type == board_type.type_hot_hot_top) && RetainPointxt == "0") ? ((DataGrid)this.data_grid).SelectionUnit = DataGridSelectionUnit.Cell : ((DataGrid)this.data_grid).SelectionUnit = DataGridSelectionUnit.FullRow;
                        ((DataGrid)this.data_grid).CanUserAddRows = false;
                        ((DataGrid)this.data_grid).CanUserResizeRows = false;
                        ((DataGrid)this.data_grid).SelectionChanged += new SelectionChangedEventHandler(DataGridSelectionChanged);

                        // When first_column_color is false, the first column gets the theme
                        // background and a gray foreground.
                        if (!first_column_color)
                        {
                            var re_color = new Style(typeof(TextBlock));
                            re_color.Setters.Add(new Setter(Control.BackgroundProperty, WeldalioTheme.background));
                            var element_fore_color = new Setter(Control.ForegroundProperty, Theme.gray);
                            re_color.Setters.Add(element_fore_color);
                            data_grid.Columns[0].CellStyle = re_color;
                        }
                    }
                    if (
                        m_board_type == board_type.type_c151 ||
                        m_board_type == board_type.type_screenBoardCompany ||
                        m_board_type == board_type.type_c156 ||
                        m_board_type == board_type.type_c157)
                    {
                        // Company boards one to four use the followcode of the first child in the
                        // parent GroupControl, the sibling grid at position 0, rather than their
                        // own.
                        get_company_research_count(followcode);
                    }
                    if (m_board_type == board_type.type_screenBoardCompanyOne || m_board_type == board_type.type_screenBoardCompanyTwo || m_board_type == board_type.type_screenBoardCompanyThree || m_board_type == board_type.type_screenBoardCompanyFour)
                    {
                        get_company_research_count((Security)((SecurityGridNewWidget)((GroupControl)this.data_grid.Parent).Children[0]).followcode);
                    }
                    //这里一定要把followcode的型号保存下来
                    //否则在data_feed_push_event中，如果发生2种情况会导致crash：
                    //1）followcode!=null&&code.LocalCode==null
                    //2）followcode == null
                    followcode = followcode;
                    // This board selects row 0 only when the grid lacks keyboard focus and sibling
                    // grid 0 follows the same security. If row 0 has no container yet, the return
                    // ends the whole method, and every later step is skipped, including clearing
                    // first_reqest.
                    if (m_board_type == board_type.type_screenBoardAnlySamStock && !((DataGrid)this.data_grid).IsKeyboardFocusWithin)
                    {
                        if (((SecurityGridNewWidget)((GroupControl)data_grid.Parent).Children[0]).followcode == followcode)
                        {
                            data_grid.UpdateLayout();
                            data_grid.UpdateDefaultStyle();
                            var row = data_grid.ItemContainerGenerator.ContainerFromIndex(0) as DataGridRow;
                            if (row == null) return;
                            // A row with zero height has not been laid out yet. A one-shot 100 ms
                            // timer turns itself off on its first tick and then sets the selection
                            // through InvokeUI.
                            if (row.ActualHeight == 0)
                            {
                                var t = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100), IsEnabled = true };
                                t.Tick += delegate
                                {
                                    t.IsEnabled = false;
                                    InvokeUI(() => ((DataGrid)data_grid).SelectedIndex = 0);
                                };
                            }
                            else
                            {
                                (data_grid).SelectedIndex = 0;
                            }
                            (data_grid).Focus();
                        }
                    }
                    else if ((m_board_type == board_type.type_screenBoardMosaicList || m_board_type == board_type.type_screenBoardMosaicListBiu || m_board_type == board_type.type_screenBoardMosaicNum) && !((DataGrid)this.data_grid).IsKeyboardFocusWithin)
                    {
                        if (((SecurityGridNewWidget)((GroupControl)data_grid.Parent).Children[0]).followcode == followcode)
                        {
                            data_grid1.UpdateLayout();
                            data_grid1.UpdateDefaultStyle();
                            var row = data_grid1.ItemContainerGenerator.ContainerFromIndex(0) as DataGridRow;
                            if (row == null) return;
                            if (row.ActualHeight == 0)
                            {
                                var t = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100), IsEnabled = true };
                                t.Tick += delegate
                                {
                                    t.IsEnabled = false;
                                    InvokeUI(() => data_grid1.SelectedIndex = 0);
                                };
                            }
                            else
                            {
                                data_grid1.SelectedIndex = 0;
                            }
                            data_grid1.Focus();
                        }
                    }
                    else if (new_item_index != -1 && !((DataGrid)this.data_grid).IsKeyboardFocusWithin)
                    {
                        data_grid.UpdateLayout();
                        data_grid.UpdateDefaultStyle();
                        var row = this.data_grid.ItemContainerGenerator.ContainerFromIndex(new_item_index) as DataGridRow;
                        var item_index = new_item_index;
                        if (row == null) return;
                        if (row.ActualHeight == 0)
                        {
                            var t = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100), IsEnabled = true };
                            t.Tick += delegate
                            {
                                t.IsEnabled = false;
                                InvokeUI(() => ((DataGrid)data_grid).SelectedIndex = item_index);
                            };
                        }
                        else
                        {
                            ((DataGrid)this.data_grid).SelectedIndex = new_item_index;
                        }
                        ((DataGrid)this.data_grid).Focus();

                        is_iaaddself = true;
                        new_item_index = -1;

                        if (lb_search != null)
                        {
                            // UnNeedSelectedChanged makes DataGridSelectionChanged return early
                            // while the popup list is rebuilt, so the rebuild does not cast a
                            // security again.
                            UnNeedSelectedChanged = true;
                            UpdataPopupList();
                            UnNeedSelectedChanged = false;

                            // This indexes securities by the newly added item's index.
                            var index = find_security_index_in_lb(securities[item_index]);

                            lb_search.SelectedIndex = index;

                            data_grid.selected_code = followcode;
                            // FixItFlag is set after the search list is lined up with the new row.
                            // Futures-linked grids also send the selected security's block id.
                            FixItFlag = true;
                            if (is_futures_stock_link)
                            {
                                SetBlockIDToGrid("");
                            }
                        }
                    }
                    else if (lb_search != null)
                    {
                        //需要考虑大于5只股票的情况
                        if (followcode == null || securities.Count == 0)
                        {
                            return;
                        }
                        var index = find_security_index_in_lb(followcode);

                        if (index != -1)
                        {
                            lb_search.SelectedIndex = index;
                        }
                        UpdataPopupList();
                    }

                    //跳过一次自选选股移动的时候
                    if (m_board_type == board_type.type_screenBoardThreeSelf)
                    {
                        if (IsRemove)
                        {
                            data_grid.Focus();
                            if (followcode != null)
                            {
                                for (int i = 0; i < securities.Count; i++)
                                {
                                    if (securities[i].Code == followcode.Code)
                                    {
                                        data_grid.SelectedIndex = i;
                                        data_grid.selected_code = followcode;
                                        break;
                                    }
                                }
                                // If followcode has no live market registration, its row is
                                // rebuilt from the cache. BARS holds an int array, so only its
                                // first element goes into the row and the array is put back
                                // afterwards. With bars {5, 3}, the row gets 5 and the cache still
                                // holds {5, 3}.
                                if (!this._securityMarketHandle.IsRegistered(followcode))
                                {
                                    Dict<Field, object> fields = new Dict<Field, object>();
                                    ChangedSecurity c_security = cache[followcode];

                                    fields = c_security.data;

                                    var bars = (int[])fields[QuoteFields.BARS];
                                    fields[QuoteFields.BARS] = bars[0];

                                    //获取到表格的一行
                                    var row = ((System.Data.DataView)((DataGrid)this.data_grid).ItemsSource)[data_grid.SelectedIndex].Row as DataRow;
                                    UpdateTableRow(followcode, row, TwoBankSpecialFields, new_label_fields, false);
                                    fields[QuoteFields.BARS] = bars;
                                }
                                // After re-subscribing, the listed boards cast followcode again
                                // when it is valid.
                                ReSubscribeRequest();
                                if (
                                    m_board_type == board_type.GZQH_cffex ||
                                    m_board_type == board_type.type_screenBoardCompanyOne ||
                                    m_board_type == board_type.type_screenBoardCompanyTwo ||
                                    m_board_type == board_type.type_screenBoardCompanyThree ||
                                    m_board_type == board_type.type_screenBoardCompanyFour ||
                                    m_board_type == board_type.type_screenBoardChg ||
                                    m_board_type == board_type.type_screenBoardTransYitem)
                                {
                                    if (!followcode.IsBad)
                                    {
                                        cast_security(followcode);
                                    }
                                }
                            }
                        }
                    }

                    // The result count is read only while result_str is still null. An empty
                    // string returns at once, and "9999" hides both count displays before
                    // returning.
                    if (result_str == null)
                    {
                        result_str = reply._result_str;

                        if (result_str == "")
                        {
                            return;
                        }

                        if (result_str.Equals("9999"))
                        {
                            _replacecount.Visibility = Visibility.Collapsed;
                            multi_replacecount.Visibility = Visibility.Collapsed;
                            return;
                        }
                        // The company search board formats the count through replacecounttext.
                        // Every other board writes it directly into both count elements.
                        if (m_board_type != board_type.type_screenBoardCompanySearch)
                        {
                            ((TextBlock)((Label)_replacecount.Child).Content).Text = result_str;
                            multi_replacecount.Text = result_str;
                        }
                        else
                        {
                            replacecounttext(result_str);
                        }

                        // SelectedSecuPoolCountChanged is raised with the count only when
                        // IsLightSecuPoolNum is set.
                        if (IsLightSecuPoolNum)
                        {
                            if (SelectedSecuPoolCountChanged != null)
                            {
                                SelectedSecuPoolCountChanged(this, result_str);
                            }
                        }

                        if (has_replacecount)
                        {
                            _replacecount.Visibility = Visibility.Visible;
                            multi_replacecount.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            _replacecount.Visibility = Visibility.Collapsed;
                            multi_replacecount.Visibility = Visibility.Collapsed;
                        }
                    }
                    if (BoardType == board_type.ShapeSchemeBoard)
                    {
                        this.last_request_count = int.Parse(result_str);
                    }
                    // The refresh timer starts for the current block only for grids with a Header.
                    // GZQH_cffex and the company boards one to four are excluded, a range that
                    // relies on the board_type ordering.
                    if (Header != null && m_board_type != board_type.GZQH_cffex && (m_board_type < board_type.type_screenBoardCompanyOne || m_board_type > board_type.type_screenBoardCompanyFour))
                    {
                        start_dispatcher_timer(new List<Block> { _block });
                    }

                    if (m_board_type == board_type.type_hot_hot_top)
                    {
                        check_cast_security_init();
                    }

                    if (securities.Count == 0)
                    {
                        update_total(0);
                    }
                    //传了reply还去走request的方法时 做相应的容错处理
                    else
                    {
                        request();
                    }

                    // The keyboard-search details are fetched only on the first reply after a code
                    // was typed, and the request flag is then cleared.
                    if (first_reqest && IsKeyDownStockCode)
                    {
                        get_keyboard_elf_special_information(followcode);

                        IsKeyDownStockCode = false;
                    }

                    // Clearing this flag makes the column limits, grid settings and handler
                    // attachment above run for the first reply only.
                    first_reqest = false;

                    //行情个股窗口联动处理
                    if (has_Link)
                    {
                        // The closing price is read only when the selection is a valid index.
                        var selectedindex = ((DataGrid)this.data_grid).SelectedIndex;
                        var historyclosingprice = (selectedindex >= 0 && selectedindex < securities.Count) ? securities[selectedindex].HistoryClosingPrice : default;
                        var parentwindow = Weldalio.Sdk.Helpers.get_nearest_logical_parent_with_type<Window>(this);
                        if (parentwindow is InstanceWindow)
                        {
                            // The link goes ahead only when securities is non-empty. The selected
                            // index picks between the branch that sends followcode to linked
                            // windows and the branch that resets the condition window.
                            var stockindex = data_grid.SelectedIndex;
                            if (securities.Count > 0)
                            {
                                var is_block_stock_link = false;
                                if (stockindex != -1 && securities.Count > stockindex)
                                {
                                    int market;
                                    var identificationsign = StockType(followcode, out market);

                                    // Link标志 selects the target: 0 is the quotation window's grid,
                                    // 1 the vague security window, 2 the detail window, and any
                                    // other value the block link.
                                    var 个股窗口 = Link标志;
                                    if (个股窗口 == 0)
                                    {
                                        var quotationwindow = ((InstanceWindow)parentwindow).FindWindow(RelatedWindows.quotation_hq);
                                        if (quotationwindow != null)
                                        {
                                            var containWidgets = ((Weldalio.UI.Controls.WeldalioWindow)(quotationwindow)).Content as List<object>;
                                            if (containWidgets != null)
                                            {
                                                // Grids skipped by the continue statements are
                                                // passed over. The first grid that is not skipped is
                                                // handled, and the loop then breaks.
                                                foreach (var w in containWidgets)
                                                {
                                                    if (w is SecurityGridNewWidget)
                                                    {
                                                        SecurityGridNewWidget otargid = w as SecurityGridNewWidget;
                                                        // With UnLinkAll set, quotation, details and futures
                                                        // grids at hq_index 0 are skipped, and so are all
                                                        // threeA grids. Otherwise only "new2"-feed grids of
                                                        // those types that have no link of their own are
                                                        // skipped.
                                                        if (UnLinkAll)
                                                        {
                                                            if ((otargid.m_board_type == board_type.quotations && otargid.hq_index == 0) ||
                                                                (otargid.m_board_type == board_type.type_quotationsDetails && otargid.hq_index == 0) ||
                                                                (otargid.m_board_type == board_type.ThreeFuturesBoard && otargid.hq_index == 0) ||
                                                                (otargid.m_board_type == board_type.type_threeA))
                                                            {
                                                                continue;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (otargid.data_feed_name == "new2" &&
                                                              (otargid.m_board_type == board_type.quotations ||
                                                              otargid.m_board_type == board_type.type_quotationsDetails ||
                                                              otargid.m_board_type == board_type.ThreeFuturesBoard ||
                                                              otargid.m_board_type == board_type.type_threeA))
                                                            {
                                                                if (!otargid.has_Link)
                                                                {
                                                                    continue;
                                                                }
                                                            }
                                                        }
                                                        // Only grids whose board type lies between
                                                        // quotations and ThreeFuturesBoard in the enum order
                                                        // are reloaded. The target gets a fixed market value
                                                        // for funds, futures or other securities, and a
                                                        // matching reload method.
                                                        if ((int)otargid.m_board_type >= (int)board_type.quotations && (int)otargid.m_board_type <= (int)board_type.ThreeFuturesBoard)
                                                        {
                                                            if (followcode != null)
                                                            {
                                                                if (followcode.IsFund)
                                                                {
                                                                    otargid.m_market = 1070;
                                                                    otargid.followcode = followcode;
                                                                    otargid.FundReLoad();
                                                                }
                                                                else if (followcode.IsFutures)
                                                                {
                                                                    otargid.m_market = 1050;

                                                                    // The futures block id comes from the related market
                                                                    // of the raw code for ZHL futures, and from
                                                                    // HQMarketID for all others. The target follows the
                                                                    // first security in that block with the same code,
                                                                    // or null if none matches.
                                                                    var blockIdString = "";
                                                                    if (followcode.IsFuturesZHL)
                                                                    {
                                                                        var tempmarket = Security.GetRelatedMarket(followcode.Code.SecurityRawCode, out _);
                                                                        blockIdString = tempmarket.ToString();
                                                                    }
                                                                    else
                                                                    {
                                                                        blockIdString = ((int)followcode.HQMarketID).ToString();
                                                                    }


                                                                    var block_securities = await InitTransXml.GetSecurity(Blocks.bad, blockIdString, RequestType.BlockSecurities);
                                                                    Security __security = null;
                                                                    foreach (var security in block_securities)
                                                                    {
                                                                        if (security.Code == followcode.Code)
                                                                        {
                                                                            __security = security;
                                                                            break;
                                                                        }
                                                                    }
                                                                    otargid.followcode = __security;
                                                                    otargid.FuturesReload();
                                                                }
                                                                else
                                                                {
                                                                    // The ShangHai, JuChao and SongFeng markets share
                                                                    // one market value, and every other non-fund,
                                                                    // non-futures security gets the other.
                                                                    if (followcode.HQMarketID == (int)Exchanges.ExchangeRegionMarket.ShangHai ||
                                                                        followcode.HQMarketID == (int)Exchanges.ExchangeRegionMarket.JuChao ||
                                                                        followcode.HQMarketID == (int)Exchanges.ExchangeRegionMarket.SongFeng)
                                                                    {
                                                                        otargid.m_market = 1003;
                                                                    }
                                                                    else
                                                                    {
                                                                        otargid.m_market = 1004;
                                                                    }
                                                                    otargid.followcode = followcode;
                                                                    otargid.QuotationReLoad();
                                                                }
                                                            }
                                                            else
                                                            {
                                                                otargid.followcode = followcode;
                                                                otargid.QuotationEmptyReLoad();
                                                            }
                                                            // The target grid copies this grid's link flag.
                                                            otargid.has_Link = has_Link;
                                                        }
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (个股窗口 == 1)
                                    {
                                        // The vague and detail windows are updated only when they
                                        // exist. Clearing No_MatchSecurity before setting
                                        // Follow_Code lets them accept the new security.
                                        if (SecurityWindowVaguemanager.FindSecurityWindow() != null)
                                        {
                                            SecurityWindowVaguemanager.No_MatchSecurity = false;
                                            SecurityWindowVaguemanager.Follow_Code = followcode;
                                        }
                                    }
                                    else if (个股窗口 == 2)
                                    {
                                        var xml = SecurityWindowDetailmanager.FindSecurityDetailWindow();
                                        if (xml != null)
                                        {
                                            SecurityWindowDetailmanager.No_MatchSecurity = false;
                                            SecurityWindowDetailmanager.Follow_Code = followcode;
                                        }
                                    }
                                    else
                                    {
                                        is_block_stock_link = true;
                                    }
                                    if (is_block_stock_link)
                                    {
                                        //板块联动,更新板块服务器来源
                                        if (identificationsign == HqType.Fun_Future_Stock)
                                        {
                                            securityId = followcode.Code.id;
                                            if (historyclosingprice == 0)
                                            {
                                                blockId = market;
                                                var link_block = InitTransXml.GetBlock(blockId.ToString());
                                                if (link_block != null)
                                                {
                                                    SecurityWindowBlockmanager.Block = link_block;
                                                }
                                            }
                                            else
                                            {
                                                SecurityWindowBlockmanager.HeaderBlock_Name = code_name_converts.get_future_main_block(securityId + "");
                                            }

                                            if (block != null && SecurityWindowConditionsmanager.FindSecurityWindowConditions() != null)
                                            {
                                                // This reads block, so it runs only when followcode
                                                // had a together_block_id.
                                                SecurityWindowConditionsmanager.DicConditionOrigin[Conditions.Id] = block.Id + "";
                                                SecurityWindowConditionsmanager.DicConditionOrigin[Conditions.Name] = block.Name;
                                                SecurityWindowConditionsmanager.DicConditionOrigin[Conditions.Code] = block.Code;
                                                SecurityWindowConditionsmanager.DicConditionOrigin[Conditions.Follow_Code] = followcode;
                                                SecurityWindowConditionsmanager.DicConditionOrigin[Conditions.DataSource] = ExchangeFutures.stock_futures;
                                                // NumPosition is one-based, so selected row 0 is
                                                // stored as 1.
                                                SecurityWindowConditionsmanager.DicConditionOrigin[Conditions.NumPosition] = stockindex + 1;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // When the selected index is -1 or past the list, the
                                    // condition window is reset to empty fields and BadSecurity.
                                    if (SecurityWindowConditionsmanager.FindSecurityWindowConditions() != null)
                                    {
                                        SecurityWindowConditionsmanager.DicConditionOrigin[Conditions.Id] = "";
                                        SecurityWindowConditionsmanager.DicConditionOrigin[Conditions.Name] = "";
                                        SecurityWindowConditionsmanager.DicConditionOrigin[Conditions.Code] = "";
                                        SecurityWindowConditionsmanager.DicConditionOrigin[Conditions.Follow_Code] = Security.BadSecurity;
                                    }
                                }
                            }
                        }
                    }

                    //是否为查找显示窗口
                    if (is_find_connect && securities.Count > 0)
                    {
                        SecurityWindowDetailmanager.Issearch = true;
                        SecurityWindowDetailmanager.Follow_Code = followcode;
                    }
                }
            }
        }

        public string GetTypestr(Security code)
        {
            // Every digit is removed from the code's text and the rest is trimmed, so a code text
            // "ab123" gives "ab".
            string reg_value = code.Code.ToString();
            reg_value = Regex.Replace(reg_value, "[0-9]", "", RegexOptions.IgnoreCase).Trim();
            return reg_value;
        }

        /// <summary>
        /// 更新表格的某一行
        /// </summary>
        /// <param name="code"></param>  要更新的股票
        /// <param name="TargetRow"></param>  要更新的行
        /// <param name="TargetFields"></param> 表格当前允许显示字段
        /// <param name="ShowFields"></param>  指定显示的字段
        private void UpdateTableRow(Security code, DataRow TargetRow, ICollection<Field> TargetFields, ICollection<Field> ShowFields, Boolean updateOptionArg = false)
        {
            // Option grids drop the option-argument fields unless updateOptionArg is set. The
            // filter builds a new list, so the caller's collection is not changed.
            if ((is_calloption || is_putoption) && !updateOptionArg)
            {
                ShowFields = ShowFields.Where(x => !optionArgFields.Contains(x)).ToList();
            }
            // The cache writes the values into the row, limited to the allowed TargetFields and
            // the ShowFields left after filtering.
            cache.UpdateTableRow(code, TargetRow, TargetFields, ShowFields);
        }

        public void NagativeStockReply(RealtimeReplyData reply)
        {
            //计算数据的红涨绿跌
            InitRadioEvent();
            foreach (var d in reply.data)
            {
                update_single_security_data(d.Key, d.Value);
            }

            // In the AI similarity block all radios are shown, and then radios from position 4
            // down are hidden while their position exceeds the data count minus one. With 2
            // entries, radios 4, 3 and 2 are hidden and radios 0 and 1 stay visible. With 5 or
            // more entries none are hidden.
            if (_block == Blocks.ai_similiarty_type && list_radio.Count > 0)
            {
                foreach (var radio in list_radio)
                {
                    radio.Visibility = Visibility.Visible;
                }
                for (int i = 4; reply.data.Count - 1 < i; i--)
                {
                    if (i < list_radio.Count)
                    {
                        list_radio[i].Visibility = Visibility.Collapsed;
                    }

                }
            }
        }

        private void IwencaiHeadUpdate(List<IwencaiField> changed_field)
        {
            // The non-short-circuit |= updates every field even after an earlier one reports a
            // change. The header scheme is saved once, and only if something changed.
            bool changed = false;
            foreach (IwencaiField iwencai in changed_field)
            {
                changed |= update_Iwencai_header(iwencai);
            }
            if (changed)
            {
                list_head_scheme_manager.instance.save();
            }
        }
        private void IwencaiTypeUpdate(List<IwencaiField> changed_field)
        {
            // The same single save applies to type updates: every field is processed, and a save
            // happens only when at least one reports a change.
            bool changed = false;
            foreach (IwencaiField iwencai in changed_field)
            {
                changed |= update_Iwencai_type(iwencai);
            }
            if (changed)
            {
                list_head_scheme_manager.instance.save();
            }
        }
        private void HandleReplyDelayed()
        {
            // A delayed reply is logged, and the request is retried only while the grid is
            // visible.
            Logger.Error("Delay timeout Response", true);


            if (IsVisible)
            {
                Logger.Info("retry request", true);
                DoRequestAgain();
            }
        }

        private void CacheSecuritiesFieldsReply(NotifyFieldsReplyArgs args)
        {
            //对数据和显示字段的缓存
            List<Field> fields = args.fields;
            // Rows are matched to _securities by position. An empty field list or a null list does
            // nothing.
            if (fields.Count == 0)
            {
                return;
            }

            int i = 0;

            if (_securities == null)
            {
                return;
            }

            foreach (Security security in _securities)
            {
                // Writing stops when rows run out or at the first security missing from
                // args.codes. If codes hold the first two of three securities, rows 0 and 1 are
                // updated and the loop ends there.
                if (i >= data_table.Rows.Count)
                {
                    return;
                }
                if (!args.codes.Contains(security))
                {
                    return;
                }
                DataRow row = data_table.Rows[i];

                UpdateTableRow(security, row, data_table.fields, fields, false);

                i++;
            }
        }

        private void CacheIwencaiReply()
        {
            //对数据和显示字段的缓存
            List<Field> fields = this.fields.Where(item => !(item is QuoteField)).ToList();
            if (fields.Count == 0)
            {
                return;
            }

            int i = 0;

            if (_securities == null)
            {
                return;
            }

            foreach (Security security in _securities)
            {
                if (i >= data_table.Rows.Count)
                {
                    return;
                }
                DataRow row = data_table.Rows[i];
                // BeginEdit and EndEdit enclose the write, so the row's field changes are
                // committed together.
                row.BeginEdit();
                UpdateTableRow(security, row, data_table.fields, fields, false);

                i++;
                row.EndEdit();
            }
        }

        /// <summary>
        /// 是否可以定位
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private bool can_locate(KeyboardElfResultCastArgs args)
        {
            // Only results that come from the remarked popup can be located.
            return args.from_type == where_from_type.remarkedpopup;
        }
        public void handle_dealLocation(KeyboardElfResultCastArgs ke_args, SortedCollectionReplyData data)
        {
            // The data feed stops before the grid is redrawn from the sorted collection. A result
            // from search then closes the search popup if it is open.
            StopDataFeed();
            var sequrities = data.securities;
            locate_by_sercurities(sequrities, ke_args, false);
            if (ke_args.from_type == where_from_type.search && popup_search != null && popup_search.IsOpen)
            {
                popup_search.IsOpen = false;
            }
        }
        /// <summary>
        /// 定位个股
        /// </summary>
        /// <param name="e"></param>
        public async void DealLocation(KeyboardElfResultCastArgs e)
        {
            // The arguments are kept in tempArgs before the checks. A null argument, a missing
            // security or a bad security returns without changing the block.
            tempArgs = e;
            if (tempArgs == null)
            {
                return;
            }
            var ke_args = tempArgs;
            if (ke_args == null || ke_args.new_security == null)
            {
                return;
            }
            if (ke_args.new_security.IsBad)
            {
                return;
            }
            // The grid takes the result's block as its own and takes keyboard focus before any
            // data is fetched.
            _block = ke_args.block;
            is_first_requset = false;
            this.Focus();

            // For this block, search and simple results are located through a sorted collection
            // request that uses the current sort field and order.
            if (ke_args.block == Blocks.jalsavan_hs_bk)
            {
                if (ke_args.from_type == where_from_type.search || ke_args.from_type == where_from_type.simple)
                {
                    StopDataFeed();
                    var args = new SortArgs(0, 0, sort_order_type, sort_field);
                    var sortdata = new SortedCollectionReplyData(await NewProtocol.DataCenter.RequestSortedCollectionV2(ke_args.block.id, args), args);
                    this.handle_dealLocation(ke_args, sortdata);
                    return;
                }
            }

            if (ke_args.block != Blocks.my_favourite)
            {
                StopDataFeed();
                // Market blocks fetch the market's security list in the current sort. For
                // ShanghaiEngery and shang_futures that list is requested again with unusual_type,
                // unless that field is marked as not sortable.
                if (ke_args.block.isMarketBlock)
                {
                    Market market;
                    get_block_market(ke_args.block, out market);
                    MarketListReplyData data = new MarketListReplyData(await NewProtocol.DataCenter.RequestMarketSecurityListV2(market, 0, 0, sort_field, sort_order_type));
                    if (ke_args.block == Blocks.ShanghaiEngery || ke_args.block == Blocks.shang_futures)
                    {
                        if (!NotSupportSortFields.Contains(QuoteFields.unusual_type))
                        {
                            data = new MarketListReplyData((await NewProtocol.DataCenter.RequestRealtimeV2(data.securities, new List<QuoteField> { QuoteFields.unusual_type })).FirstOrDefault(), Security.GetExchangeIdByBlock(ke_args.block), 0, 1024);
                        }
                    }
                    StopDataFeed();
                    locate_by_sercurities(data.securities, ke_args, false); // 定位
                }
                else
                {
                    // Other non-favourite blocks load their members through InitTransXml and are
                    // located without a sorted request.
                    var securities_list = await InitTransXml.GetSecurity(Blocks.bad, ke_args.block.id.ToString(), RequestType.BlockSecurities);
                    locate_by_sercurities(securities_list.ToList(), ke_args, false); // 定位
                }
            }
            else
            {
                // Favourites are located within the self-stock list of the current show type. The
                // matching row is then selected and a data request follows.
                locate_by_sercurities(await GetSelfSecurities(_currentSelfStockShowType), ke_args, true); // 定位
                ((DataGrid)data_grid).SelectedIndex = find_security_index(followcode);
                request_securites();
            }
        }

        private void locate_by_sercurities(List<Security> q, KeyboardElfResultCastArgs args, Boolean isfavorite)
        {

            // A null or empty list leaves the grid unchanged. Otherwise the security is cast even
            // when it is not found in the list.
            if (q == null || q.Count == 0)
            {
                return;
            }

            this.cast_security_logic(args.new_security);

            if (q.Any(it => it.Code.Equals(args.new_security.Code)))
            {
                int num = q.FindIndex(it => it.Code.Equals(args.new_security.Code));
                //排序处理要在滚动条最大值和值改变之前否则会导致排序之后
                //序号暂时不可见
                if (!isfavorite && args.block != Blocks.jalsavan_hs_bk)
                {
                    this.update_header(QuoteFields.full_code, SortOrder.AscendingOrder);
                    sort_order_type = SortOrder.AscendingOrder;
                    sort_field = QuoteFields.full_code;
                }

                // portview_size gives the number of visible rows. A search result already loaded
                // in the grid is only selected, with no redraw.
                short num2 = (short)this.manager.portview_size;
                this.followcode = args.new_security;
                if (securities != null && args.from_type == where_from_type.search && this.securities.Any(it => it.Code.Equals(args.new_security.Code)))
                {
                    ((DataGrid)this.data_grid).SelectedIndex = find_security_index(followcode);
                    return;
                }
                else if (q.Count <= num2)
                {
                    this.set__scrollbar_value_unselected(0);
                    this.done_realy_data(q.GetRange(0, Math.Max(0, Math.Min(q.Count - this.visible_begin, (int)num2))));
                }
                else if (q.Count - num < num2)
                {
                    this.visible_begin = (int)num2 - (q.Count - num);

                    this.set__scrollbar_value_unselected((double)q.Count - num2);
                    this.done_realy_data(q.GetRange(this.visible_begin, (int)num2));
                }
                else
                {
                    // In all other cases the scrollbar is set to the target's position and up to
                    // one screen of items is drawn.
                    this.set__scrollbar_value_unselected((double)num);
                    this.done_realy_data(q.GetRange(this.visible_begin, Math.Min(q.Count - this.visible_begin, (int)num2)));
                }
                // The scrollbar maximum is set to the full list length after the visible slice is
                // drawn.
                this.set__scrollbar_maxvalue((double)q.Count);
            }
        }
        #region 联动处理


        /// <summary>
        /// 相关
        /// </summary>
        /// <param name="relatedIndex"></param>
        private void BelongsSelected(int relatedIndex)
        {
        }
        #endregion
        void on_applied()
        {
            // When the one-screen setting is "true", one scroll step covers all current rows.
            // Otherwise the system step count is used.
            string val = personal_center.instance.GetValue("basic_set/scroll/one_screem");
            if (val == "true")
            {
                step_count = data_table.Rows.Count;
            }
            else
                step_count = system_step_count;
        }
        #region 基础接口

        /// <summary>
        /// 自己布局的时候要用父窗口
        /// </summary>
        public UserControl ParentLayout
        {
            get
            {
                // The nearest UserControl ancestor serves as the layout parent.
                return Helpers.get_nearest_parent_with_type<UserControl>(this);
            }
        }
        /// <summary>
        /// 弹出框要用父窗口
        /// </summary>
        public DependencyObject ParentModuleGroupObject
        {
            get
            {
                        // The nearest IModuleGroup ancestor is returned when it is a
                        // DependencyObject, and null otherwise.
                        var pwindow = Helpers.get_nearest_parent_with_type<IModuleGroup>(this);
                if (pwindow != null)
                {
                    return pwindow as DependencyObject;
                }

                return null;
            }
        }

        #endregion

        private void RevertColumns()
        {
            // Column display-index handling is paused. Stopping the timer before starting it
            // restarts the wait, so repeated calls inside one interval lead to a single tick.
            ColumnDisplayIndexChangedStop = true;
            RevertColumnTimer.Stop();
            RevertColumnTimer.Start();
        }

        private Label DrageColumnLabel { get; set; }

        /// <summary>
        /// 在切换板块的时候还要取得当前选择股票的类型
        /// 并把它的板块ID加入到COMMAND发送到GRID的区域
        /// 存在这样一个问题 更新必须在ENTER事件之前完成 否则 取不到正确的值
        /// </summary>
        /// <param name="first_name"></param>
        private void SetBlockIDToGrid(string first_name)
        {
            #region 取得当前选择股票的股票类型 得到板块ID
            string securitiesname = "";

            // Only an empty list returns here. A null list makes the lifted comparison false, and
            // the method goes on.
            if (this.securities?.Count <= 0)
            {
                return;
            }

            // An empty first_name uses the selected security's name, and the method returns when
            // that name is empty too.
            if (first_name == "")
            {
                securitiesname = this.get_selected_security_name();
                if (securitiesname == "")
                    return;
            }
            else
            {
                securitiesname = first_name;
            }

            #region 外汇板块在没有历史序列时不做后面的处理
            if (securitiesname == "" && _block == Blocks.dp_fx_bk)
                return;
            #endregion

            #region 期货联动板块在没有历史序列时给0分栏
            if (securitiesname == "" && is_futures_stock_link)
            {
                replacecounttext("0");
                return;
            }
            #endregion

            // The name is mapped to a block id, and a Block built from the id and name is cast.
            int blockid = InitTransXml.GetBlockIdByBlockName(securitiesname);
            Block block = new Block(blockid, securitiesname);

            cast_block_id(block);
            #endregion
        }

        public void app_set_focus_cast_command()
        {

            // Each call adds another handler to the shared command binding. The handler focuses
            // the grid only for "search_function" while the grid is visible, and marks the command
            // handled.
            ConsoleCommands.app_set_foucs_command.command_binding.Executed += (sender, e) =>
            {
                if (e.Parameter.ToString() == "search_function")
                {
                    if (this.IsVisible)
                    {
                        // 基础的设置条件
                        this.Focusable = true;
                        this.Focus();
                        e.Handled = true;
                    }
                }
            };
        }

        /// <summary>
        /// 因为交互方式的问题 移动到最上和拖动到最上的交互方式有差别  主要考虑在表头的排序和移动上
        /// </summary>
        private void ShowColumnChangeTip()
        {
            // isMessageBoxControlShow stays true while the modal tip is open and is cleared when
            // it closes.
            isMessageBoxControlShow = true;
            var message_box_control = new MessageBoxControl("当前列不可排在序号之前", message_box_button_type.yes);
            var module_window = new WeldalioWindow(false, false)
            {
                Content = message_box_control,
                Width = 310,
                Height = 170,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };

            module_window.Focus();
            // The caption title and buttons are changed only after the window has loaded.
            module_window.Loaded += (sender1, e1) =>
            {
                module_window.SetTitleContent("提示");
                module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                module_window.MaximizeButton.Visibility = Visibility.Collapsed;
                module_window.MinimizeButton.Visibility = Visibility.Collapsed;
            };
            // save_scheme is queued at Send priority before ShowDialog. It is dispatched while the
            // modal loop runs, not after the tip is closed.
            base.Dispatcher.BeginInvoke(new Action(() =>
            {
                save_scheme(true);       //调整列顺序要保存方案

            }), DispatcherPriority.Send);
            module_window.ShowDialog();
            isMessageBoxControlShow = false;
        }

        private FrameworkElementFactory add_label(FrameworkElementFactory child, HorizontalAlignment type)
        {
            var f = new FrameworkElementFactory(typeof(Label));

            f.AppendChild(child);
            f.SetValue(Label.VerticalContentAlignmentProperty, VerticalAlignment.Center);
            f.SetValue(Label.HorizontalContentAlignmentProperty, type);
            // Padding of 6 goes on the aligned side: left for Left, right for Right, none for
            // Center. Stretch sets no padding.
            switch (type)
            {
                case HorizontalAlignment.Left:
                    f.SetValue(Label.PaddingProperty, new Thickness(6, 0, 0, 0));
                    break;
                case HorizontalAlignment.Center:
                    f.SetValue(Label.PaddingProperty, ThickNessHelper.zero);
                    break;
                case HorizontalAlignment.Right:
                    f.SetValue(Label.PaddingProperty, new Thickness(0, 0, 6, 0));
                    break;
            }
            return f;
        }
        private void set_grid_focus()
        {
            // The main focus flag ends up true only when the secondary focus flag is not set.
            is_set_main_focus_control = true;
            if (is_set_secondary_focus_control)
            {
                is_set_main_focus_control = false;
            }
        }

        /// <summary>
        /// 处理数据网格选择改变
        /// </summary>
        private async void DataGridSelectionChanged(object obj, SelectionChangedEventArgs e)
        {
            // The quotation page, the AI similarity blocks and the new main-futures board mark the
            // event handled so it stops here, but the processing below still runs.
            if (this.is_in_quotation_page)
            {
                e.Handled = true;
            }
            //涉及相关性，暂停现阶段个股联动
            if (_block == Blocks.ai_similiarty_type || _block == Blocks.ai_similarty_belong_block_type)
            {
                e.Handled = true;
            }
            if (m_board_type == board_type.type_cnfuture_main_new)
            {
                e.Handled = true;
            }

            // Multi-selection is cleared unless left Shift or left Ctrl is held. The right-hand
            // keys are not checked.
            if (Keyboard.IsKeyUp(Key.LeftShift) && Keyboard.IsKeyUp(Key.LeftCtrl))
            {
                MultiSelectSecurities.Clear();
            }

            if (BelongsWindow.Current.CanEidt() && is_releted_page_linkage)
            {
                await set_belongs_header(false);
            }


            // CacheReply sets UnNeedSelectedChanged while it rebuilds the popup list, so selection
            // changes made during that rebuild end here.
            if (UnNeedSelectedChanged)
            {
                return;
            }

            var code = get_selected_security();

            // A valid selection is cast. Before that it is sent to the process message handler
            // when the keyboard-search config or the option mode is on.
            if (!code.IsBad)
            {
                if (Helpers.GetSpecialConfig(Functions.keybordelf, false) || is_quamevik_for_option)
                {
                    SendProcessMessage?.Invoke(code, null);
                }
                cast_security(code);
            }

            // Mini apps report the selection with its name, and only when the name is non-empty.
            // Otherwise futures-linked grids send the selected security's block id.
            if (IsMiniApp)
            {
                var securityName = get_selected_security_name();
                if (securityName != "")
                {
                    MiniAppEvent?.Invoke(MiniAppType.SelectedChanged, code, securityName);
                }
            }
            else
            {
                if (is_futures_stock_link)
                {
                    SetBlockIDToGrid("");
                }
            }
        }
    }
}
