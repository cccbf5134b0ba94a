/*
 * Builds and wires the indicator sub-charts of a chart group and opens the indicator manager
 * dialog. SetButtonPack creates one chart widget per pack key, gives it its own star-sized row in
 * chart_grid, links it to its toggle button, and attaches handlers: a dropdown menu swaps the
 * visible sub-chart with another pack's chart by exchanging grid rows and saving the layout
 * string, and a double click expands one sub-chart or restores the row heights. ShowFuncEditor and
 * ReloadListZhutuName turn list_all_main_toggle_btn and list_all_not_main_toggle_btn into PackInfo
 * lists, and custom Python packs whose files no longer exist are pruned before the dialog sees
 * them. The flags is_autoselect, is_aotu_checked and is_expanding_indicator are shared between
 * these handlers and the rest of the class.
 */
using Weldalio.DataModel.Business;
using Weldalio.CompositeControl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Interface;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Core.Protocols;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Interaction logic for chart_group_widget.xaml
    /// </summary>
    public partial class ChartGroupWidget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable,
        IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable,IChangeTrendCanldeSettable,IFunctionSettable,IDoubleClick, i_indictorKeys_settable, ITradeInterface
    , IHistroyCharting, IDateTimeConfigurable
    , IBTSDateReplyed, ICancelDrawWarnLine, INewThemeColorChangedInterface, ISmallWindowConfig, ISmallWindowIndicatorConfig,IUSATradingStateSettable,ITempChartGroupForMultiPeriod
    {
        #region 资金面板顶部指标数据不能自定义指标
        /// <summary>
        /// Adds one sub-chart row for the pack key: the chart is created, registered with the
        /// gather and the button map, placed in the next grid row and given its handlers. Call it
        /// in display order, because the first call gets the 8* row and later calls get 3* rows.
        /// </summary>
        private void SetButtonPack(string key,  GroupGather gather,  System.Windows.Controls.Primitives.ToggleButton btn, bool visible = true, bool need_tag = true, bool need_set_button = true)
        {
            // The widget comes from the module host, so every call makes a new ChartWidget, even
            // for a key that was added before.
            ChartWidget chart_navi = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
            //专业版再次打开主图指示器参数错误
            chart_navi.set_mask(grid_mask);

            // Binds the pack to the group's current family and group_id as an index-type chart, so
            // series_pack is usable from here on.
            chart_navi.set_series_pack(key, _family, false, group_id, BasicChartType.index);

            // Makes the pack recompute how many bars fit once it is laid out in its row.
            chart_navi.series_pack.IsNeedReSize = true;


            // A null btn still gets a chart, but it gets no entry in dic_Button_to_ChartNavi and
            // no delete button.
            if (btn != null)
            {
                dic_Button_to_ChartNavi[btn] = chart_navi;
                this.SetDeleteButton(chart_navi, btn as IconToggleButton);
            }

            // The security is set on both the pack and the widget so requests and title display
            // agree.
            chart_navi.series_pack.Security = _security;
            chart_navi.Security = _security;

            // Registers the pack with the gather so group-wide updates reach it.
            gather.all_other_serise.Add(chart_navi.series_pack);

            // Only the candle-volume pack gets the security-name colour on its top bar.
            if (key == "candle_volume_pack")
            {
                chart_navi.core_chart.top_bar.SetForegroundKey(BrushKeys.SecurityName);
            }

            // The widget is named after the pack so it can be located by name in the grid later.
            chart_navi.Name = chart_navi.series_pack.pack_name;
            chart_navi.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            DockPanel.SetDock(chart_navi, Dock.Bottom);

            this.SetTiitleBarStyle(chart_navi);



            // First double-click handler: in a quotation group of the candle family, and when the
            // group style is not 多股同列, a double click is passed to on_candle_double_click.
            chart_navi.MouseDown += (sender, e) =>
            {
                if (e.ClickCount >= 2 && chart_style_type != ChartGroupType.多股同列)
                {

                    if (family == chart_family.candle && is_quotation_chart_group)
                    {
                        this.on_candle_double_click(chart_navi, e);
                        return;
                    }
                }

            };

            // The new row index equals the current row count, so rows are appended in call order.
            int row = chart_grid.RowDefinitions.Count;
            System.Windows.Controls.RowDefinition rd_time = new System.Windows.Controls.RowDefinition();

            // Row 0 is weighted 8* and later rows 3*, so a main chart plus two visible sub-charts
            // share the height as 8:3:3, giving the main chart 8/14 of it.
            if (row == 0)
            {
                rd_time.Height = new GridLength(8, GridUnitType.Star);

            }
            else
            {
                rd_time.Height = new GridLength(3, GridUnitType.Star);
            }

            //添加时，如果不显示，则直接Auto
            if (!visible)
                rd_time.Height = GridLength.Auto;

            // The row is added before Grid.SetRow so the index already exists when the chart is
            // placed.
            chart_grid.RowDefinitions.Add(rd_time);
            Grid.SetRow(chart_navi, row);

            this.chart_grid.Children.Add(chart_navi);

            // Parameters are loaded only after the chart is in the visual tree.
            chart_navi.series_pack.load_param(true);

            // The settings, edit and dropdown buttons and the indicator menu are attached only
            // when need_set_button is true.
            if (need_set_button == true)
            {
                chart_navi.core_chart.set_button.Visibility = Visibility.Visible;
                chart_navi.core_chart.set_button.Content = new WeldalioIcon("DrawingGroup.Settings");
                DockPanel.SetDock(chart_navi.core_chart.set_button, Dock.Right);
                //设置面板
                chart_navi.series_pack.bind_setting_dialog();

                chart_navi.core_chart.edit_button.Content = new WeldalioIcon("DrawingGroup.EditWrite");
                DockPanel.SetDock(chart_navi.core_chart.edit_button, Dock.Right);
                // The edit button opens the indicator manager through ShowFuncEditor.
                chart_navi.core_chart.edit_button.MouseLeftButtonDown += ShowFuncEditor;

                chart_navi.core_chart.BottomIndexSetBtn.Content = new WeldalioIcon("DrawingGroup.DropDown");
                DockPanel.SetDock(chart_navi.core_chart.BottomIndexSetBtn, Dock.Left);

        
                #region 底部指标切换菜单
                // One menu per chart is kept alive by the two closures below; it is filled the
                // first time it opens and reused after that.
                ContextMenu Bottom_indexContextMenu = new ContextMenu();
                // Opens the menu under the dropdown button and marks the item whose header matches
                // this chart's display name.
                chart_navi.core_chart.BottomIndexSetBtn.MouseLeftButtonDown += (sender, e) =>
                 {

                     Bottom_indexContextMenu.PlacementTarget = chart_navi.core_chart.BottomIndexSetBtn;

                     Bottom_indexContextMenu.Placement = PlacementMode.Bottom;

                     Bottom_indexContextMenu.IsOpen = true;
                     #region 右键菜单显示与其对应的下方指示器选中一致
                     // The check-state sync runs only when the menu already holds items.
                     if (Bottom_indexContextMenu.Items.Count > 0)
                     {

                         foreach (MenuItem item in Bottom_indexContextMenu.Items)
                         {
                             if (item.IsVisible)
                             {
                                 // is_autoselect is raised while IsChecked is set so that the item
                                 // Click handler returns early during the sync.
                                 is_autoselect = true;
                                 item.IsChecked = item.Header.ToString().Equals(chart_navi.series_pack.display_name);
                                                                  
                                 is_autoselect = false;
                             }
                         }
                     }
                     #endregion
                     // Handled stops the press from reaching the chart's own MouseDown handlers.
                     e.Handled = true;         
                 };

                // 右键菜单打开时加载期转现菜单项显示状态
                Bottom_indexContextMenu.Opened += (sender, e) =>
                {
                    // Once the menu holds items, only the visibility of the 期转现 item is refreshed
                    // from its toggle button and the method returns, so items are never added
                    // twice.
                    if (Bottom_indexContextMenu.Items.Count > 0)
                    {
                        foreach (MenuItem item in Bottom_indexContextMenu.Items)
                        {
                            if (item.Header.Equals("期转现"))
                            {
                                var results = list_all_not_main_toggle_btn.Where(i => i.Content.ToString() == "期转现");

                                if (results.Count() > 0)
                                {
                                    item.Visibility = results.First().Visibility;

                                }
                                break;
                            }
                        }
                        return;
                    }
                    // First opening: one menu item per non-main toggle button.
                    foreach (var clicking_btn in list_all_not_main_toggle_btn)
                    {
                        // Volume-type packs (content 成交量, or tags BigVolumePack, TASVolumePack and
                        // CandleTASVolumePack) get no menu entry and cannot be swapped in from
                        // here.
                        if (!clicking_btn.Content.ToString().Equals("成交量")
                            && clicking_btn.Tag.ToString() != "BigVolumePack"
                            && clicking_btn.Tag.ToString() != "TASVolumePack" 
                            && clicking_btn.Tag.ToString() != indictorskeys.CandleTASVolumePack)
                        {
                            var m = AddMenuItemIndex(Bottom_indexContextMenu, clicking_btn.Content.ToString());

                            if (clicking_btn.Content.ToString().Equals("期转现"))
                            {
                                m.Visibility = clicking_btn.Visibility;
                            }

                            // Picking an item swaps this chart out for the chosen pack's chart in
                            // the same row, syncs the toggle buttons and saves the layout string.
                            m.Click += (sender1, e1) =>
                            {
                                if (is_autoselect)
                                {
                                    return;
                                }

                                // btn_content is the lookup key for find_chart, so W&R becomes WR
                                // and the localized 市场情绪 becomes SCQX; replce_content is the value
                                // written into the saved layout.
                                string btn_content = clicking_btn.Content.ToString();
                                string replce_content = btn_content;
                                replce_content = Weldalio.Sdk.personal_center.instance.resetvalue(replce_content);
                                if (btn_content == "W&R")
                                    btn_content = "WR";
                                else if (btn_content.Equals(Weldalio.UI.Theme.Languages.GetCurrentLanguageText("市场情绪")))
                                {
                                    btn_content = "SCQX";
                                }
                                // If the chosen chart already exists and is visible, nothing is
                                // swapped.
                                UIElement aim_block = find_chart(btn_content);
                                if (aim_block != null && aim_block.IsVisible)
                                    return;


                                // The saved candle_index layout string has the current chart's
                                // name replaced by the chosen one, so the change survives a
                                // reload.
                                var old_content = Weldalio.Sdk.personal_center.instance.GetLayoutValue(this.page_name, "candle_index");
                                var old_cur = TurnBtnContent(chart_navi.series_pack.display_name);

                                old_content = old_content.Replace(old_cur, replce_content);


                                // When the chart does not exist yet, checking its toggle button
                                // creates it; the second find_chart then picks it up, and if it
                                // still is missing the click ends without saving.
                                if (aim_block == null)
                                {
                                    clicking_btn.IsChecked = true;//主图指示器有些加载较慢，此处需要强制指示状态
                                }
                                aim_block = find_chart(btn_content);
                                if (aim_block == null)
                                {
                                    return;
                                }

                                // Rows are exchanged: for example, if this chart sits in row 2 and
                                // the target in row 4, the target moves to row 2 and becomes
                                // visible, while this chart moves to row 4, is collapsed, and row
                                // 4 becomes Auto.
                                int source_row = Grid.GetRow(chart_navi);

                                int destination_row = Grid.GetRow(aim_block);

                                Grid.SetRow(aim_block, (int)source_row);
                                Grid.SetRow(chart_navi, (int)destination_row);
                                chart_navi.Visibility = Visibility.Collapsed;
                                aim_block.Visibility = Visibility.Visible;
                                // destination_row now holds the hidden chart, so Auto makes that
                                // row take no height.
                                chart_grid.RowDefinitions[destination_row].Height = GridLength.Auto;

                                // Toggle buttons are brought in line with the swap: the outgoing
                                // chart's button is unchecked and the incoming chart's button is
                                // checked.
                                foreach (var temp_btn in this.list_all_not_main_toggle_btn)
                                {
                                    var temp_btn_content = temp_btn.Content.ToString();

                                    // Buttons labelled with the L2- prefix are compared without
                                    // it, because the chart display names lack the prefix.
                                    if (temp_btn_content == Weldalio.UI.Theme.Languages.GetCurrentLanguageText("L2-资金抄底"))
                                        temp_btn_content = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("资金抄底");

                                    if (temp_btn_content == Weldalio.UI.Theme.Languages.GetCurrentLanguageText("L2-资金仓位"))
                                        temp_btn_content = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("资金仓位");

                                    if (temp_btn_content.Equals(chart_navi.series_pack.display_name))
                                    {
                                        temp_btn.IsChecked = false;
                                    }



                                    // aim_block is known to be a ChartWidget here because the rows
                                    // and display names used come from ChartWidget members.
                                    if (temp_btn_content.Equals((aim_block as ChartWidget).series_pack.display_name))
                                    {
                                        if (temp_btn.IsChecked == false)
                                        {
                                            // is_aotu_checked is raised before the programmatic
                                            // check so handlers elsewhere in the class can tell it
                                            // apart from a user click.
                                            this.is_aotu_checked = true;
                                            temp_btn.IsChecked = true;
                                        }
                                    }
                                }

                                // For 主力 the candle pack requests its data again.
                                if (btn_content == Weldalio.UI.Theme.Languages.GetCurrentLanguageText("主力"))
                                {
                                    (this._candle_navi.series_pack as CandlePack).DoCandleRequest();
                                }

                                #region 解决设定不请求问题
                                // For the petri_sutra and tick_by_tick families the main pack is
                                // told a button changed, so it sends its request.
                                if (this.family == chart_family.petri_sutra)
                                {
                                    (this._trend_navi.series_pack as TrendAndMaPack).OnButtonCheck();
                                }
                                if (this.family == chart_family.tick_by_tick)
                                {
                                    (this._tick_navi.series_pack as TickPack).OnButtonCheck();
                                }
                                #endregion


                                // The layout is saved only after a swap has taken place; every
                                // early return above leaves it unchanged.
                                Weldalio.Sdk.personal_center.instance.SetValue(
                            "layout_set/layout_btn_state/" + this.page_name + "/candle_index", old_content, true);
                            };


                        }


                    }
                };
                #endregion

            }


            // The edit button is shown on hover only while the candle chart is visible and the
            // security is a Shanghai or Shenzhen A-share; leaving the chart hides it again.
            chart_navi.MouseEnter += (sender, e) =>
            {
                if (_candle_navi != null && _candle_navi.IsVisible)
                {
                    if (Security.Market.IsOneOfShanghaiShenzhenStockA())
                    {
                        chart_navi.core_chart.edit_button.Visibility = Visibility.Visible;
                    }
                }
            };
            chart_navi.MouseLeave += (sender, e) =>
            {
                chart_navi.core_chart.edit_button.Visibility = Visibility.Collapsed;
            };


            // Second double-click handler: switches between one expanded sub-chart and the normal
            // layout.
            chart_navi.MouseDown += (sender, e) =>
            {

                if (e.ClickCount < 2 || chart_navi.Visibility != Visibility.Visible)
                    return;
                // Main-chart packs (trend, candle and tick) and the 快速分析 group style never expand.
                if (chart_navi.series_pack is TrendAndMaPack || chart_navi.series_pack is CandlePack || chart_navi.series_pack is TickPack)
                    return;

                if (chart_style_type == ChartGroupType.快速分析)
                {
                    return;
                }

                // Each qualifying double click flips the state, so the first one expands and the
                // next one restores.
                this.is_expanding_indicator = !this.is_expanding_indicator;

                if (is_expanding_indicator)
                {
                    #region 首页/资金面板顶部指标数据展示
                    // The cast in the foreach assumes every child of chart_grid is a ChartWidget;
                    // all visible sub-charts other than this one are collapsed.
                    foreach (ChartWidget chart in this.chart_grid.Children)
                    {
                        if (chart != null)
                        {
                            chart.series_pack.IsNeedReSize = true;//重新计算展示K线根数
                            if (!(chart.series_pack is TrendAndMaPack)
                                && !(chart.series_pack is CandlePack)
                                && chart.Visibility == Visibility.Visible
                                && (chart != chart_navi))
                            {
                                chart.Visibility = Visibility.Collapsed;
                            }
                        }
                    }

                    // The expanded row is weighted by the number of checked sub-chart buttons, so
                    // it takes roughly the space those charts shared before.
                    int indictorChartsCount = 0;
                    foreach (IconToggleButton button in this.list_all_not_main_toggle_btn)
                    {
                        if (button.IsChecked.Value == true)
                        {
                            indictorChartsCount++;
                        }
                    }

                    // The loop starts at 1, so the main chart's row keeps its height; with three
                    // checked buttons this row becomes 9* next to row 0's 8*, and all other rows
                    // become Auto.
                    int indictorChartsRow = Grid.GetRow(chart_navi);
                    for (int i = 1; i < this.chart_grid.RowDefinitions.Count; i++)
                    {
                        if (indictorChartsRow == i)
                        {
                            chart_grid.RowDefinitions[i].Height = new GridLength(3 * indictorChartsCount, GridUnitType.Star);
                        }
                        else
                        {
                            chart_grid.RowDefinitions[i].Height = GridLength.Auto;
                        }
                    }
                }
                else
                {
                    // Collapsing again hands the row heights back to reset_indicator_row_height.
                    reset_indicator_row_height();
                }
                #endregion

                // The time-axis display is recalculated after every change to the layout.
                auto_set_the_time_axis_display();
            };

        }

        /// <summary>
        /// Refills both caller lists in place from the toggle buttons: main buttons are passed with
        /// true as the second PackInfo argument and the others with false.
        /// </summary>
        public void ReloadListZhutuName(ref List<PackInfo> list_zhutu_name, ref List<PackInfo> list_melvinex_name)
        {
            list_zhutu_name.Clear();
            list_melvinex_name.Clear();
            foreach (IconToggleButton item in this.list_all_main_toggle_btn)
            {
                string name = item.Tag.ToString();

                // is_default tells whether the name appears in list_system_packname_all;
                // is_Shingleselected is true when the name is absent from list_system_packname.
                bool is_default = system_variable_instance.instance.list_system_packname_all.Contains(name);
                bool is_Shingleselected = !system_variable_instance.instance.list_system_packname.Contains(name);
                PackInfo pack = new PackInfo(name, true, !is_default, is_Shingleselected);

                list_zhutu_name.Add(pack);
            }

            foreach (var item in this.list_all_not_main_toggle_btn)
            {
                string name = item.Tag.ToString();

                // Only under the 客户定制 setting are CandleFutureQZXPack (when the security is not a
                // QZX future) and CandleTASVolumePack (when isTAS is false) left out.
                if (Helpers.GetSpecialConfig(Functions.客户定制, false))
                {
                    if (name == "CandleFutureQZXPack")
                    {
                        if (Helpers.IsQzxFuture(this._security) == false)
                        {
                            continue;
                        }
                    }
                    else if (name == indictorskeys.CandleTASVolumePack)
                    {
                        if (isTAS==false)
                        {
                            continue;
                        }
                    }
                }

                bool is_default = system_variable_instance.instance.list_system_packname_all.Contains(name);
                //公式编辑器提示指标已被删除 （下方指标管理的已选list也要同时根据主图的已选更新
                bool is_Shingleselected = !system_variable_instance.instance.list_system_packname.Contains(name);
                // Unlike ShowFuncEditor, collapsed buttons are kept here and custom Python packs
                // are not pruned.
                PackInfo pack = new PackInfo(name, false, !is_default, is_Shingleselected);


                list_melvinex_name.Add(pack);
            }
        }

        /// <summary>
        /// 自定义指标被删除，那副图指标管理的副图指标已选列表也要同时根据上次保存的硬盘级配置更新
        /// </summary>
        private void DeleteTheDiyPythonIndicatorsHasRemoved(List<PackInfo> listPack)
        {
            // Removes from listPack every IsDiyPack entry whose PackName is missing from the
            // custom packs returned by GetPythonPathFilesByCreatedTime; entries that are not
            // custom are never touched.
            var list_pack_diy_compile_was_deleted = new List<PackInfo>();
            var temp_list_should_remove_from_list_pack = new List<PackInfo>();
            var dicName = Helpers.GetPythonPathFilesByCreatedTime();
            try
            {
                Logger.Info($"Helpers.GetPythonPathFilesByCreatedTime =>:" + JsonSerializer.Serialize(dicName), preciseTime: true);
            }
            catch
            {
            }

            var temp_list_diy_pack_new = dicName.Values.ToList();
            // Matches are collected first and removed afterwards, because removing from a List
            // while enumerating it throws.
            foreach (var item in listPack)
            {
                if (item.IsDiyPack == true)
                {
                    if (temp_list_diy_pack_new.Any(f => f.IsDiyPack == item.IsDiyPack
                        && f.PackName.Equals(item.PackName)) ==false)
                    {
                        temp_list_should_remove_from_list_pack.Add(item);
                    }
                }
            }

            Logger.Info($"ShowFuncEditor => list_melvinex_remove_name shouldRemoveList:" + JsonSerializer.Serialize(temp_list_should_remove_from_list_pack), preciseTime: true);

            // Remove takes out the first equal entry for each collected item.
            foreach (var item in temp_list_should_remove_from_list_pack)
            {
                listPack.Remove(item);
            }
        }

        /// <summary>
        /// 检查手动添加的自定义指标是否存在
        /// </summary>
        private bool CheckManulAddPythonIndicatorsExist(string packName)
        {
            // Null or empty names give false without any disk lookup.
            if (string.IsNullOrEmpty(packName))
            {
                return false;
            }

            var pack = new PackInfo(packName, false, true, true);

            var list_diy_packs = new List<PackInfo>();
            var dicName = Helpers.GetPythonPathFilesByCreatedTime();
            var temp_list_diy_pack_new_sysdirs = dicName.Values.ToList();
            var temp_list_diy_pack_new_userdirs = Helpers.GetFormulaPythonPathFiles(false);
            // A name counts as existing when it is among the packs from either the system
            // directories or the user directories (GetFormulaPythonPathFiles(false)).
            if (temp_list_diy_pack_new_sysdirs.Any(f => f.PackName.Equals(packName)) == true)
            {
                return true;
            }

            if (temp_list_diy_pack_new_userdirs.Any(f => f.PackName.Equals(packName)) == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 指标大全
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ShowFuncEditor(object sender, MouseButtonEventArgs e)
        {
            // A new window is created on every call and stored in module_window, replacing any
            // earlier reference.
            module_window = new WeldalioWindow(true, false);
            module_window.ResizeMode = ResizeMode.NoResize;

            var list_zhutu_name = new List<PackInfo>();

            // Only visible main buttons are offered, and custom packs whose Python files are gone
            // are dropped next.
            foreach (IconToggleButton item in this.list_all_main_toggle_btn)
            {
                if (item.Visibility == Visibility.Collapsed)
                    continue;
                string name = item.Tag.ToString();

                bool is_default = system_variable_instance.instance.list_system_packname_all.Contains(name);
                bool is_Shingleselected = !system_variable_instance.instance.list_system_packname.Contains(name);
                PackInfo pack = new PackInfo(name, true, !is_default, is_Shingleselected);

                list_zhutu_name.Add(pack);
            }

            // Pruning here keeps the dialog from listing custom indicators that were deleted from
            // disk.
            DeleteTheDiyPythonIndicatorsHasRemoved(list_zhutu_name);

            var list_melvinex_name = new List<PackInfo>();

            foreach (var item in this.list_all_not_main_toggle_btn)
            {
                if (item.Visibility == Visibility.Collapsed)
                    continue;
                string name = item.Tag.ToString();

                bool is_default = system_variable_instance.instance.list_system_packname_all.Contains(name);
                //公式编辑器提示指标已被删除 （下方指标管理的已选list也要同时根据主图的已选更新
                bool is_Shingleselected = !system_variable_instance.instance.list_system_packname.Contains(name);
                // The user's UserIndexConfig.xml under BaseDir/users/<current user> is read for
                // each button, and is_market records whether the pack name appears in it.
                List<string> list_PackName = IndexFileTools.MarketIndexCollection(System.IO.Path.Combine(IndexFileTools.BaseDir, "users", Helpers.GetCurUserName(), "UserIndexConfig.xml"));
                bool is_market = list_PackName.Contains(name);
                PackInfo pack = new PackInfo(name, false, !is_default, is_Shingleselected, is_market);

                list_melvinex_name.Add(pack);
            }

            try
            {
                Weldalio.Core.Protocols.Logger.Info("ShowFuncEditor => list_melvinex_name :" + JsonSerializer.Serialize(list_melvinex_name), preciseTime: true);
            }
            catch
            { }


            DeleteTheDiyPythonIndicatorsHasRemoved(list_melvinex_name);


            // The manager gets the window, the page name, both lists, this group and the current
            // security, so it can apply its choices back to this chart group.
            IndexManager panel_fm = new IndexManager(this.module_window, this.page_name, list_zhutu_name, list_melvinex_name, this, this.Security);

            module_window.Content = panel_fm;

            module_window.Width = 1040;
            module_window.Height = 656;

            module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;


            // The main window becomes the owner, so the dialog stays above it and is centred on
            // screen.
            module_window.Owner = System.Windows.Application.Current.MainWindow;
            this.module_window.EnableEscapeQuit();
            this.module_window.HideMaxAndMinBtn();

            //资金面板顶部指标编辑器UI优化
            module_window.Loaded += (sender2, e2) =>
            {

                module_window.SetTitleContentByKey("ChartGroupWidget.IndexMarket");
                this.module_window.BorderThickness = new Thickness(1);
                this.module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
            };

            module_window.Closing += (sender2, e2) =>
            {
                // Closing is cancelled until the unsaved changes have been checked; then the window
                // is hidden and allowed to close.
                e2.Cancel = true;
                if (module_window.IsVisible == false)
                    return;

                // When CheckHasUnSave returns false, Cancel stays true and the window remains
                // open.
                if (panel_fm.CheckHasUnSave() == false)
                    return;

                this.module_window.HideLayer();
                module_window.Hide();
                panel_fm.Parent_window_Closed();
                e2.Cancel = false;
            };

            // An input action with the two extra strings (指标管理, 显示) is reported before the window
            // is shown.
            WeldalioBratenor.Current.SendActionInPage(24968, BratenorInputDevice.LeftMouseBtn, bratenor_user_input: BratenorUserInput.Click, extra: new string[2]
            {
                    "指标管理",
                    "显示"
            });
            module_window.ShowDialogWithLayer();
        }
        #endregion
        #region 全量指示器需求单

        /// <summary>
        /// Public entry point that adds an indicator chart in the InLayout widget group and returns
        /// the toggle button that add_index_chart creates.
        /// </summary>
        public IconToggleButton AddIndexChart(string key, GroupGather gather, bool visible = true, bool need_tag = true, bool need_set_button = true)
        {     

            return this.add_index_chart(key, gather, Weldalio.Sdk.ModuleModel.WidgetGroups.InLayout, visible, need_tag, need_set_button);
        }
        #endregion

        /// <summary>
        /// Sizes a toggle button from the length of its label: longer labels get a wider button and
        /// a tooltip.
        /// </summary>
        private void SetToggleButtonWidth(IconToggleButton btn, string display_name)
        {
            int m_len = display_name.Length;

            // A label of 1 to 4 characters gets width 62 and no tooltip.
            if (m_len <= 4)
            {
                btn.Width = 62;
            }
            else if (m_len <= 6)
            {
                btn.Width = 74;
                btn.ToolTip = display_name;

                // Within this branch only a 6-character label is trimmed: length 5 gets width 74
                // and a tooltip, and length 6 also gets the word ellipsis.
                if (m_len >= 6)
                {
                    btn.TextBlockContent.TextTrimming = TextTrimming.WordEllipsis;
                    btn.ToolTip = display_name;
                }
            }
            else
            {
                // Labels longer than 6 characters get width 80, a tooltip and the word ellipsis.
                btn.Width = 80;
                btn.ToolTip = display_name;

                if (m_len >= 6)
                {
                    btn.TextBlockContent.TextTrimming = TextTrimming.WordEllipsis;
                    btn.ToolTip = display_name;
                }
            }
        }
    }
}
