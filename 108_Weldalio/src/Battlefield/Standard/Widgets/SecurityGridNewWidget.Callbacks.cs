/*
 * Refreshes a security grid's table rows from the current security list and handles the grid's
 * context-menu actions. UpdateAsync walks _securities in step with data_table rows, writing index
 * cells, warn-bell labels, row data and saved backgrounds. It then blanks leftover rows,
 * preselects a main contract once, and either feeds local data or subscribes for updates. Each
 * menu callback finds its grid through the ContextMenu's PlacementTarget, acts on the selected
 * securities, and reports an action code with a pair of labels. SecurityNameLabelsDic,
 * _securities, data_table and data_grid are the state these methods share.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;

namespace Battlefield.Standard.Widgets {
    public partial class SecurityGridNewWidget : Battlefield.Engine.NewWidget, Weldalio.Sdk.ModuleModel.ISecuritiesSettable, Weldalio.Sdk.ModuleModel.IFieldsSettable, Weldalio.Sdk.ModuleModel.ISecurityCastable, Weldalio.Sdk.ModuleModel.IBlockSettable, Weldalio.Nano.INewSecuritySettable, Weldalio.Sdk.ModuleModel.ISpecialTemp, Weldalio.Sdk.Controls.ISecurityGridConfigurable, Weldalio.Sdk.ModuleModel.IMarketSupportable, Weldalio.Sdk.ModuleModel.IFunctionSettable, Weldalio.Sdk.ModuleModel.ILocalSecuritiesSettable, Weldalio.Sdk.IFavoriteSchemeSettable, Weldalio.Sdk.IBoardTypeSettable, Weldalio.Sdk.IBoardTypeSettable2, Weldalio.Sdk.ModuleModel.IBelongsLocation, Weldalio.Sdk.ModuleModel.IConstituentStock, Weldalio.Sdk.ModuleModel.IGridConf, Weldalio.Sdk.ModuleModel.IMiniAppConfig, Weldalio.Sdk.ModuleModel.ISecondCastGroup, Weldalio.Sdk.ModuleModel.IIndexSettable, Weldalio.Sdk.ModuleModel.IScollToSpecifyIndex, Weldalio.Sdk.ModuleModel.IMainAndFollow, Weldalio.Sdk.ModuleModel.ISecuritySearchConfig, Weldalio.Sdk.ModuleModel.ISetStockPoolDataSettable, Weldalio.Sdk.ModuleModel.IShanghaiFuturesGettabe, Weldalio.Sdk.ModuleModel.IChangeCodeNotify, Weldalio.Sdk.ModuleModel.ILocalDataSettable, Weldalio.Sdk.ModuleModel.INotSupportSortFieldsSettable, Weldalio.Sdk.ModuleModel.IMarketChanged, System.Windows.IWeakEventListener, Battlefield.Engine.IPythonGroupEventHandleAble {
        /// <summary>
        /// Being async void, callers cannot await this method, so the work after each await
        /// finishes after the caller has already returned.
        /// </summary>
        private async void UpdateAsync() {
            // Each label captured by the previous refresh has its bell cleared before the
            // dictionary is emptied, so labels that no longer map to a row are reset rather than
            // merely dropped.
            foreach (var item in SecurityNameLabelsDic) {
                item.Value.bell.Clear();
            }
            SecurityNameLabelsDic.Clear();
            if (_securities != null) {
                // 过滤掉补充字段
                var fliedQueryFields = fields
                    .Where(item => (item is Weldalio.Core.QuoteField) && !item.IsLocal())
                    .ToList();

                // table_index advances only while a matching row exists, so securities beyond
                // data_table.Rows.Count are skipped rather than added as new rows.
                int table_index = 0;
                var WarnSeccurityList = Weldalio.Sdk.Warn.WarnSeccurityList;

                foreach (Security security in _securities) {
                    if (table_index < data_table.Rows.Count) {
                        var row = data_table.Rows[table_index];

                        row.BeginEdit();

                        if (is_has_index) {
                            // The row number is visible_begin + 1 + table_index, so with
                            // visible_begin 20 the third row (table_index 2) shows "23"; a new
                            // CellData is built only when text or brush differ from the current
                            // cell.
                            if (row[0] != null && row[0] is CellData && ((CellData)row[0]).IsValueNoChanged((visible_begin + 1 + table_index).ToString(), Weldalio.UI.BrushKeys.Text)) { }                                
                            else row[0] = new CellData((visible_begin + 1 + table_index).ToString(), Weldalio.UI.BrushKeys.Text);
                        }

                        // Only securities on the warn list get their name label looked up, and a
                        // cell or label that cannot be found is skipped, leaving that row out of
                        // the dictionary.
                        if (WarnSeccurityList.IndexOf(security) >= 0) {
                            var cell = Weldalio.Sdk.Warn.GetCell(data_grid, table_index, Bell_ColumIndex);

                            if (cell != null) {
                                var label = Weldalio.Sdk.Helpers.get_first_visual_child<Weldalio.Sdk.SecurityNameLabel>(cell);
                                if (label != null) {
                                    SecurityNameLabelsDic[table_index] = label;
                                    SecurityNameLabelsDic[table_index].security = security;
                                }
                            }
                        }

                        UpdateTableRow(security, row, data_table.fields, fliedQueryFields, false);

                        if (_backgroundDic.ContainsKey(security)) {
                            // ContainerFromIndex gives null for rows that have no generated
                            // container, so saved backgrounds are applied only to rows that
                            // already have one.
                            var dataGridRow = (DataGridRow)data_grid.ItemContainerGenerator.ContainerFromIndex(table_index);
                            if (dataGridRow != null) { dataGridRow.Background = Weldalio.UI.Factory.CreateFrozenSolidColorBrush(_backgroundDic[security]); }
                        }

                        table_index++;

                        row.EndEdit();
                    }
                }

                // 在合约月份板块中默认选中最后交易日的那手合约
                if (is_quamevik_for_option && !_isLocateQuamevikForOption) {
                    _isLocateQuamevikForOption = true;
                    if (_securities != null && _securities.Count > 0) {
                        var sec = (_securities as List<Weldalio.Core.Security>)[0];
                        // Option markets have no main-contract lookup, and the lookup is skipped
                        // for them.
                        if (!sec.Market.IsOneOf(Markets.SHANGFOption, Markets.SHENFOption, Markets.IndexOption)) {
                            var kind = GetTypestr(sec);
                            List<Weldalio.Core.Security> result = await Weldalio.Sdk.MainContractClass.Getinstance().GetCacheMainContractSecutiry();
                            // The lookup key is the first security's Symbol followed by "M" and
                            // the type string from GetTypestr, for example symbol "AB" with type
                            // "X" looks for "ABMX".
                            var mainCode = result.Find(x => x.Symbol == sec.Symbol + "M" + kind);
                            if (!mainCode.IsBad) {
                                var s2 = _securities.FirstOrDefault(x => x == mainCode);
                                // The main contract is selected only if it is also in the grid's
                                // current list.
                                if (s2 != null && !s2.IsBad) data_grid.SelectedIndex = find_security_index(s2);
                            }
                        }
                    }
                }

                requestOptionArg();

                //设置负值屏蔽
                if (IsStockPool && StockPoolData != null) NagativeStockReply(StockPoolData);

                // Rows from the security count up to the grid's item count are left over from a
                // longer earlier list; this relies on grid items and table rows sharing the same
                // index.
                table_index = _securities.Count;

                while (table_index < data_grid.Items.Count) {
                    var item = (DataRow)data_table.Rows[table_index];

                    for (int i = 0; i < data_table.Columns.Count; i++) {
                        var val = item[i] as CellData;
                        // Only non-empty cells are replaced, so rows that are already blank are
                        // not rewritten on every refresh.
                        if (val != null && !string.IsNullOrEmpty(val.ToString())) {
                            item[i] = new CellData(string.Empty, Weldalio.UI.BrushKeys.DataPlain);
                        }
                    }

                    table_index++;
                }


                // In exercise-price mode rows are filled from LocalData directly instead of
                // subscribing to live data.
                if (is_optionexeprice) {
                    foreach (var item in LocalData) {
                        update_single_security_data(item.Key, item.Value);
                    }
                }
                else {
                    await do_sub_subscribe();
                }

                // For a mini app the grid takes focus and MiniAppEvent is raised only when the
                // selected security has a non-empty name.
                if (IsMiniApp) {
                    data_grid.Focus();

                    var sec = get_selected_security();
                    var str = get_selected_security_name();
                    if (str != "") MiniAppEvent?.Invoke(MiniAppType.Stock, sec, str);
                }
            }
        }

        private async void add_self_stock_callback(object sender, RoutedEventArgs e)
        {
            // The widget comes from the menu's PlacementTarget rather than this instance, so the
            // action applies to the grid the menu was opened on.
            SecurityGridNewWidget widget = Weldalio.Sdk.Helpers.get_nearest_logical_parent_with_type<ContextMenu>(sender as MenuItem).PlacementTarget as SecurityGridNewWidget;
            List<Security> securities = widget.GetSelectedSecuritiesWithMuitlSelect();
            if (securities.Count > 0)
            {
                // The stored setting is compared with "true", and that result picks the second
                // argument passed to AddRange.
                if (personal_center.instance.GetValue("function_set/myfavourte/up") == "true")
                    NewProtocol.SelfStock.AddRange(securities, true);
                else NewProtocol.SelfStock.AddRange(securities, false);
            }
            // Selection reset, refresh and action report run even when nothing was selected.
            widget.set_defaut_selectItem();
            widget.request_securites();
            WeldalioBratenor.Current.SendActionInPage(24916, 0, 0, 0, new string[]
            {
                "加入自选股",
                "右键"
            });
        }

        private async void remove_self_stock_callback(object sender, RoutedEventArgs e)
        {
            SecurityGridNewWidget widget = Weldalio.Sdk.Helpers.get_nearest_logical_parent_with_type<ContextMenu>(sender as MenuItem).PlacementTarget as SecurityGridNewWidget;
            List<Security> securities = widget.GetSelectedSecuritiesWithMuitlSelect();
            if (securities.Count > 0)
            {
                // Unlike adding, the reset, refresh and report happen only when at least one
                // security was selected.
                NewProtocol.SelfStock.RemoveRange(securities);
                widget.set_defaut_selectItem();
                widget.request_securites();
                WeldalioBratenor.Current.SendActionInPage(25004, 0, 0, 0, new string[]
                {
                    "删除自选股",
                    "右键"
                });
            }
        }

        private async void belongs_blocks_callback(object sender, RoutedEventArgs e)
        {
            ContextMenu menu = Weldalio.Sdk.Helpers.get_nearest_logical_parent_with_type<ContextMenu>(sender as FrameworkElement);
            SecurityGridNewWidget widget = menu.PlacementTarget as SecurityGridNewWidget;
            Weldalio.UI.Controls.WeldalioWindow window = Weldalio.Sdk.Controls.BelongsWindow.Current.getWindow();
            window.Visibility = Visibility.Visible;
            // The header is filled at once, and the Loaded handler is removed before being added
            // so that repeated menu use leaves a single subscription.
            await widget.set_belongs_header(true);
            window.Loaded -= new RoutedEventHandler(widget.set_belongs_header);
            window.Loaded += new RoutedEventHandler(widget.set_belongs_header);
            WeldalioBratenor.Current.SendActionInPage(24986, 0, 0, 0, new string[]
            {
                "所属板块",
                "右键"
            });
        }

        private async void warn_callback(object sender, RoutedEventArgs e)
        {
            ContextMenu menu = Weldalio.Sdk.Helpers.get_nearest_logical_parent_with_type<ContextMenu>(sender as FrameworkElement);
            SecurityGridNewWidget widget = menu.PlacementTarget as SecurityGridNewWidget;
            WeldalioBratenor.Current.SendActionInPage(24980, 0, 0, 0, new string[]
            {
                "股票预警",
                "右键"
            });
            Security security = widget.get_selected_security();
            // Realtime values for every field in Warn.list_fields are requested for the selected
            // security and wrapped with those fields before the warn dialog opens.
            IEnumerable<DataResponseV2> response = await DataCenterExtension.RequestRealtimeV2(NewProtocol.DataCenter, security, 
                Warn.list_fields.Select((QuoteField item) => item)
            );
            RealtimeReplyData reply_data = new RealtimeReplyData(response, Warn.list_fields);
            response.Reset();
            StockWarn.GetInstance.AddWarnDialog(security, reply_data, true);
        }

        private async void blocks_share_callback(object sender, RoutedEventArgs e)
        {
            ContextMenu menu = Weldalio.Sdk.Helpers.get_nearest_logical_parent_with_type<ContextMenu>(sender as FrameworkElement);
            SecurityGridNewWidget widget = menu.PlacementTarget as SecurityGridNewWidget;
            Weldalio.Sdk.Controls.BlockShareWindow window = new Weldalio.Sdk.Controls.BlockShareWindow
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
                BorderThickness = new Thickness(1.0),
                block = widget._block
            };
            List<Security> list;
            // With more than one row selected, only the selection is shared; otherwise a list of
            // at most 50 securities is built.
            if (widget.data_grid.SelectedItems.Count > 1)
            {
                window.securities = widget.get_selected_securities();
            }
            else
            {
                list = new List<Security>();
                // The grid's own list is taken only when it holds fewer than 50 securities;
                // otherwise the list starts empty and is filled from the block instead.
                if (widget._securities != null && widget._securities.Count < 50)
                {
                    list.AddRange(widget._securities);
                }
                if (list.Count < 50)
                {
                    List<Security> securitys = null;
                    // The favourites block is read through its own helper; other blocks come from
                    // BlockStockManager with bad securities filtered out.
                    if (widget._block == Weldalio.Core.Blocks.my_favourite)
                    {
                        securitys = await Weldalio.Sdk.Helpers.GetFavoriteSecuritiesWhenQuoteFieldIsZero();
                    }
                    else
                    {
                        securitys = Weldalio.Sdk.BlockStockManager.current.GetBlockSecurities(widget._block.id);
                        securitys = securitys.Where((Security code) => !code.IsBad).ToList<Security>();
                    }
                    foreach (Security security in securitys)
                    {
                        // IndexOf keeps the list free of duplicates, so with 30 securities already
                        // in the grid at most 20 distinct block securities are added before the
                        // cap of 50 stops the loop.
                        if (list.IndexOf(security) < 0)
                        {
                            list.Add(security);
                            if (list.Count >= 50)
                            {
                                break;
                            }
                        }
                    }
                }
                window.securities = list;
            }
            WeldalioBratenor.Current.SendActionInPage(25006, 0, 0, 0, new string[]
            {
                "板块股分享",
                "右键"
            });
            // Escape is wired to close the window, and ShowDialog blocks this handler until the
            // dialog is closed.
            System.Windows.Extensions.EnableEscapeQuit(window);
            window.ShowDialog();
        }
    }
}
