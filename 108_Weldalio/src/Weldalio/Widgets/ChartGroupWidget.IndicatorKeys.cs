/*
 * Manages a chart group's indicator charts and their toggle buttons, context menus and combo box
 * entries. The indicatorKeys setter builds packs for a key set and stores a GroupGather in
 * ChartGroupManager under group_id. AddIndicatorKeys and RemoveIndicatorKeys read that gather, so
 * they only do their pack work after the setter has run for this group. Both
 * ReStoreDefaultIndicators overloads remove every toggle in list_toggle, rebuild from a key list,
 * restore checked states by Tag and run one delayed panel resize. The state they share is
 * list_toggle, list_all_main_toggle_btn, list_all_not_main_toggle_btn, IndexSetCombox and the rows
 * of chart_grid.
 */
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.CompositeControl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Input;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.DataVisualization.Component;
using Weldalio.Sdk;
using System.Web;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Interface;
using System.Xml.Serialization;
using Weldalio.DataVisualization;
using System.Net.Http;

namespace Weldalio.Widgets
{
    public partial class ChartGroupWidget : Weldalio.Sdk.ModuleModel.Widget, Weldalio.Sdk.ModuleModel.IChartGroup,Weldalio.Sdk.IChartGroupConfigurable, Weldalio.Sdk.ModuleModel.ISecuritySettable,Weldalio.Sdk.ModuleModel.IRelativeSecurityType,Weldalio.Sdk.IChartFamilySettable,Weldalio.Sdk.ModuleModel.IPeriodSettable
     , Weldalio.Sdk.ModuleModel.i_zoominable, Weldalio.Sdk.ModuleModel.i_can_selecteable, Weldalio.Sdk.ModuleModel.IStatisticConfigurable,Weldalio.Sdk.ModuleModel.i_set_dock_grid,
    Weldalio.Sdk.i_jeton_control_setable, Weldalio.Sdk.ModuleModel.IChangeTrendCanldeSettable, Weldalio.Sdk.ModuleModel.IFunctionSettable, Weldalio.Sdk.ModuleModel.IDoubleClick,
    Weldalio.Sdk.i_indictorKeys_settable,Weldalio.Sdk.ITradeInterface,Weldalio.Sdk.ModuleModel.IHistroyCharting,Weldalio.Sdk.ModuleModel.IDateTimeConfigurable,
    Weldalio.Sdk.IBTSDateReplyed,Weldalio.Sdk.ICancelDrawWarnLine,INewThemeColorChangedInterface ,ISmallWindowConfig,ISmallWindowIndicatorConfig, IUSATradingStateSettable,ITempChartGroupForMultiPeriod
    {
        /// <summary>
        /// Write-only property: assigning a key set rebuilds the group's packs, and the combo box
        /// is emptied first so that AddPackByKey refills it in the order of the keys.
        /// </summary>
        public HashSet<string> indicatorKeys
        {
            ///原则：每次更改包格式应该把以前的包先清空，然后重新做包。 所有的地方set和get的要一致, int和string解析比较浪费性能，不能每次解析，应该维护一张字典
            ///第一步：Set的时候通过group_id维护一份聚簇包：解包写在这里
            ///第二步：此方法 IndexSetCombox顺序不变，需要判断package的主图主题包改变需要改变主图,根据group_id获取Navi，重新赋series_pack
            ///IndexSetCobox顺序不变将导致，成交量本身的数据依赖关系不变不需要重新绑定。改变了成交量的类别
            set
            {
                // Clearing first keeps combo entries from a previous key set from staying next to
                // the new ones.
                IndexSetCombox.Items.Clear();
                // Only the min_tick chart style counts as tick level, and this flag is passed to
                // every AddPackByKey call in the loop below.
                bool is_tick_level = _chart_style_type == Weldalio.Sdk.ChartGroupType.min_tick ? true : false;
                // The new gather is filled by AddPackByKey and only published in ChartGroupManager
                // at the end of the setter.
                GroupGather dic_gather = new GroupGather();
                foreach (string key in value)
                {
                    //如果是 9转主图, 就不绘制
                    if (key.Equals(Weldalio.Sdk.indictorskeys.Trend9ZhuanPack)) 
                    {
                        continue;
                    }
                    AddPackByKey(key, dic_gather, is_tick_level, false);
                }
                // The first child of chart_grid is taken as the main chart, and its canvas becomes
                // the mask's main plot canvas; if that child is not a ChartWidget, the mask keeps
                // its previous canvas.
                if (chart_grid.Children.Count > 0 && chart_grid.Children[0] != null  && (chart_grid.Children[0] is ChartWidget) ==true)
                {
                    grid_mask.main_grid_plot_canvas = (chart_grid.Children[0] as ChartWidget).core_chart.canvas;
                }
                if (family == Weldalio.Sdk.chart_family.quote_view) //如果是量价图
                {
                    
                    // bflag is true when the special config set for the tsghestockpot function
                    // does not contain fenshi9zhuan.
                    bool bflag = (!(Weldalio.Sdk.Helpers.GetSpecialConfigSet(Functions.tsghestockpot).Contains(Weldalio.Sdk.indictorskeys.fenshi9zhuan)));//不包含在这里边(是不是高送转特殊指标)
                    // bType holds for every chart style up to three_min, going by the enum's
                    // ordering, and for the arbitrage spread style.
                    bool bType = _chart_style_type <= Weldalio.Sdk.ChartGroupType.three_min || _chart_style_type == Weldalio.Sdk.ChartGroupType.time_share_arbitrage_spread;
                    // The trend chart is added and its toggle tracked only when both conditions
                    // hold, so the chart is skipped when the special config lists fenshi9zhuan.
                    if (bflag && bType)
                    {
                        var temp = AddToTrendChart(_trend_navi,false, false, false, -1, true);
                        list_toggle.Add(temp);
                    }
                    // The simple F10 panel is shown only when the style is not three_min,
                    // arbitrage spread or min_tick, F10 is not banned and this is not a history
                    // trend.
                    if (_chart_style_type != Weldalio.Sdk.ChartGroupType.three_min && _chart_style_type != Weldalio.Sdk.ChartGroupType.time_share_arbitrage_spread && _chart_style_type != Weldalio.Sdk.ChartGroupType.min_tick && !_is_ban_simpleF10 && !is_history_trend)
                    {
                        this._trend_navi.core_chart.simple_F10.Visibility = System.Windows.Visibility.Visible;
                        F10_show = true;
                    }
                }
                // Child charts that have no usable security inherit the group's security, and
                // charts that already have a valid one keep it.
                if (!Weldalio.Core.Security.IsNullOrBad(_security))
                {
                    foreach (ChartWidget wg in this.chart_grid.Children)
                    {
                        if (wg != null && Weldalio.Core.Security.IsNullOrBad(wg.Security))
                        {
                            wg.Security = _security;
                        }
                    }
                }

                // Publishing the gather under group_id is what lets AddIndicatorKeys and
                // RemoveIndicatorKeys find this group's series later; a later set replaces the
                // entry for the same id.
                ChartGroupManager.get_instance().m_dic_group_id_to_series_pack[group_id] = dic_gather;
            }
        }
        //检查是否重复的key添加
        private bool CheckKeyName(string name)
        {
            try
            {
                foreach (var toggle in list_toggle)
                {
                    if (toggle != null && toggle.Name == name)
                    { return false; }
                }
                // Setting FrameworkElement.Name throws for a string that is not a valid element
                // name, and the catch below turns that into false, so the throwaway control serves
                // only as a name check.
                UserControl uc = new UserControl();
                uc.Name = name;
                return true;
            }
            catch (Exception e)
            {
            }
            return false;
        }

        /// <summary>
        /// Turns a chart widget into a formula indicator chart: it gets a new CandleFormulaPack
        /// named after series_pack_name, with that name passed for both name arguments, plus the
        /// group's security, an edit button and the bottom indicator menu.
        /// </summary>
        public void SetFunctionSeriesPack(ChartWidget chart_navi, string series_pack_name, chart_family family, bool is_System,bool is_mainpack, bool is_main_series_in_group = false, int group_manager_id = -1,BasicChartType type=BasicChartType.index)//不同图表节点类型创造进入指标方式不同待修改
        {
            chart_navi.core_chart.canvas.ClipToBounds = true;
            // The chart type is set before the pack is created, which the existing note says must
            // not be left out.
            chart_navi.core_chart._BasicChartType = type;//不可省略
            chart_navi.series_pack = new CandleFormulaPack(chart_navi, series_pack_name, series_pack_name, is_System,is_mainpack,is_main_series_in_group,group_manager_id);
            chart_navi.series_pack.family = family;
            chart_navi.Security = _security;
            chart_navi.core_chart.edit_button.Width = 16;
            chart_navi.core_chart.edit_button.Height = 16;
            chart_navi.core_chart.edit_button.Content = new WeldalioIcon("DrawingGroup.EditWrite");
            System.Windows.Controls.DockPanel.SetDock(chart_navi.core_chart.set_button, System.Windows.Controls.Dock.Right);
            // Each call adds new handlers to the chart, so the method is meant to run once for
            // each chart widget.
            chart_navi.core_chart.edit_button.MouseLeftButtonDown += new MouseButtonEventHandler(ShowFuncEditor);//第一设定编辑button 监听方式
            // The edit button is visible only while the mouse is over the chart, and leaving the
            // chart collapses it again.
            chart_navi.MouseEnter += (object sender, MouseEventArgs e) =>
            {
                chart_navi.core_chart.edit_button.Visibility = Visibility.Visible;
            };
            chart_navi.MouseLeave += (object sender, MouseEventArgs e) =>
            {
                chart_navi.core_chart.edit_button.Visibility = Visibility.Collapsed;
            };
            //底部指标画布的右键指标菜单
                MakeIndexContextMenu(chart_navi);
        }
        /// <summary>
        /// Builds the drop-down menu on the bottom indicator chart's button. The items are created
        /// the first time the menu opens, and each item swaps this chart with the chart it names.
        /// </summary>
        private void MakeIndexContextMenu(ChartWidget chart_navi)
        {
            chart_navi.core_chart.BottomIndexSetBtn.Content = new WeldalioIcon("DrawingGroup.DropDown");
            DockPanel.SetDock(chart_navi.core_chart.BottomIndexSetBtn, Dock.Left);
            ContextMenu Bottom_indexContextMenu = new ContextMenu();
            // The click opens the menu under the button, then ticks the item whose header equals
            // this chart's display name; e.Handled stops the click from reaching the chart below.
            chart_navi.core_chart.BottomIndexSetBtn.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                Bottom_indexContextMenu.PlacementTarget = chart_navi.core_chart.BottomIndexSetBtn;
                Bottom_indexContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                Bottom_indexContextMenu.IsOpen = true;

                if (Bottom_indexContextMenu.Items.Count > 0)
                {
                    foreach (System.Windows.Controls.MenuItem item in Bottom_indexContextMenu.Items)
                    {
                        if (item.IsVisible)
                        {
                            // is_autoselect is raised while IsChecked is set, and the item Click
                            // handlers return early while it is true.
                            is_autoselect = true;
                            item.IsChecked = item.Header.ToString().Equals(chart_navi.series_pack.display_name);
                            is_autoselect = false;
                        }
                    }
                }
                e.Handled = true;
            };
            // When the menu already has items, only the 期转现 item is synced to its toggle button's
            // visibility. When the menu is empty, the items are built here.
            Bottom_indexContextMenu.Opened += (object sender, RoutedEventArgs e) =>
            {
                if (Bottom_indexContextMenu.Items.Count > 0)
                {
                    foreach (System.Windows.Controls.MenuItem item in Bottom_indexContextMenu.Items)
                    {
                        if (item.Header.Equals("期转现"))
                        {
                            // If no toggle has the 期转现 content, the item keeps its current
                            // visibility and the loop stops at the first 期转现 item.
                            var list = list_all_not_main_toggle_btn
                                .Where(i => i.Content.ToString() == "期转现");
                            if (list.Count() <=0)
                            { 
                                break; 
                            }
                            var clicking_btn = list.First();
                            item.Visibility = clicking_btn.Visibility;
                            break;
                        }
                    }
                }
                else
                //如果是空的，就重新生成右键菜单
                {
                    // One item is made for each auxiliary toggle except 成交量, so volume is never
                    // offered as a swap target.
                    foreach (var clicking_btn in list_all_not_main_toggle_btn)
                    {
                        if (!clicking_btn.Content.ToString().Equals("成交量"))
                        {
                            MenuItem item = AddMenuItemIndex(Bottom_indexContextMenu, clicking_btn.Content.ToString());
                            if (clicking_btn.Content.ToString().Equals("期转现"))
                            {
                                item.Visibility = clicking_btn.Visibility;
                            }

                            // Picking an item swaps this chart out of its row for the chart named
                            // by the item.
                            item.Click += (object sender1, RoutedEventArgs e1) =>
                            {
                                if (is_autoselect)
                                {
                                    return;
                                }
                                var str = clicking_btn.Content.ToString();
                                // The button text W&R is looked up as WR, which is the name
                                // find_chart is given.
                                if (str == "W&R") str = "WR";
                                UIElement ctl = find_chart(str);
                                // Nothing happens when the target chart already exists and is
                                // visible.
                                if (ctl != null && ctl.IsVisible) return;

                                // When the chart does not exist yet, checking its toggle is relied
                                // on to create it; find_chart is called again, and the handler
                                // stops if it is still missing.
                                if (ctl == null)
                                {
                                    clicking_btn.IsChecked = true;
                                }
                                ctl = find_chart(str);

                                if (ctl == null) return;
                                // The two charts exchange grid rows. For example, if this chart is
                                // in row 2 and the target in row 4, the target moves to row 2 and
                                // is shown, while this chart moves to row 4 and is collapsed.
                                int clicking_row = Grid.GetRow(chart_navi);
                                int n = Grid.GetRow(ctl);
                                Grid.SetRow(ctl, clicking_row);
                                Grid.SetRow(chart_navi, n);

                                chart_navi.Visibility = System.Windows.Visibility.Collapsed;
                                ctl.Visibility = System.Windows.Visibility.Visible;
                                // Row n now holds the collapsed chart, so an Auto height lets that
                                // row shrink to nothing instead of keeping space for it.
                                this.chart_grid.RowDefinitions[n].Height = new System.Windows.GridLength(1, GridUnitType.Auto);

                                // The toggle states are changed to match the swap: the outgoing
                                // chart's button is unchecked, and the incoming one is checked if
                                // it was not already.
                                foreach (IconToggleButton btn in this.list_all_not_main_toggle_btn)
                                {
                                    var name = btn.Content.ToString();
                                    // L2- names are mapped to their plain form so they compare
                                    // equal to the display names the packs use, the same mapping
                                    // AddMenuItemIndex applies to headers.
                                    if (name == Weldalio.UI.Theme.Languages.GetCurrentLanguageText("L2-资金抄底", false))
                                    {
                                        name = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("资金抄底", false);
                                    }
                                    if (name == Weldalio.UI.Theme.Languages.GetCurrentLanguageText("L2-资金仓位", false))
                                    {
                                        name = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("资金仓位", false);
                                    }
                                    if (name.Equals(chart_navi.series_pack.display_name))//这里查找被转换出去的属性，应该异化为Content
                                    {
                                        btn.IsChecked = false;
                                    }
                                    if (name.Equals((ctl as ChartWidget).series_pack.display_name))
                                    {
                                        if (btn.IsChecked == false)
                                        {
                                            // is_aotu_checked is raised before the check so that
                                            // code reading the flag can tell this check came from
                                            // the menu swap.
                                            is_aotu_checked = true;
                                            btn.IsChecked = true;
                                        }
                                    }
                                }

                                // When the new chart is 融资融券 or 主力, the candle pack re-requests
                                // its data, passing false.
                                if (str == Weldalio.UI.Theme.Languages.GetCurrentLanguageText("融资融券", false) || str == Weldalio.UI.Theme.Languages.GetCurrentLanguageText("主力", false))
                                {
                                    (_candle_navi.series_pack as CandlePack).DoCandleRequest(false);
                                }


                            };
                        }
                    }
                }
            };

        }
        /// <summary>
        /// Adds one indicator to this group. Known system packs and keys with the MAIN_, UMAIN_ or
        /// UFUTU_ prefixes go through AddPackByKey. Any other key becomes a new formula chart with
        /// its own toggle. The method does nothing when the group has no gather yet, which happens
        /// until indicatorKeys has been set.
        /// </summary>
        public void AddIndicatorKeys(string key, bool isSystem)
        {
            GroupGather gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(group_id, out gather))
            {
                string Display_name = "";
                // IndexOf(...) == 0 is a prefix test, so for example a key starting with UFUTU_
                // takes the AddPackByKey path, here with tick level off.
                if(Weldalio.Sdk.system_variable_instance.instance.list_system_packname_all.Contains(key) || key.IndexOf("MAIN_") == 0 || key.IndexOf("UMAIN_") == 0 || key.IndexOf("UFUTU_") == 0)
                {
                    AddPackByKey(key, gather, false, true);
                }
                else
                {
                    // Assigning the key as a Label name throws for a key that is not a valid
                    // element name, and such keys are dropped silently.
                    try
                    {
                        Label lab = new Label();
                        lab.Name = key;
                        Display_name = key;
                    }
                    catch (Exception e)
                    {
                        return;
                    }

                    // The new chart shares the group's mask and group_id, and its pack joins the
                    // gather's other (non-main) series.
                    ChartWidget child = Weldalio.Sdk.ModuleModel.ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
                    child.set_mask(grid_mask);
                    SetFunctionSeriesPack(child, key, _family, isSystem, false, false, group_id, BasicChartType.index);
                    gather.all_other_serise.Add(child.series_pack);
                    child.core_chart.top_bar.SetForegroundKey(BrushKeys.SecurityName);
                    //实例化IconToggleButton
                    var tempToggleButton = AddFuncChart(key, child, null, false, true, true, false);
                     list_toggle.Add(tempToggleButton);

                    // Formula packs load their Python code right after their toggle is created.
                    if (child.series_pack is CandleFormulaPack)
                    {
                        (child.series_pack as CandleFormulaPack).LoadPythonCode();
                    }
                }
                //只将自定义指标存入xml文件,'系统包(X_...)modle系统包(UMAIN_TOP_...,UMAIN_MID_...,UMAIN_COORDINATE....)'和"UFUTU_..."附图指标都不存储,(X_...)系统包会定时刷新kline，如果存储每次打开附图会重现所有画面
                if (!isSystem) 
                {
                    // Only non-system indicators are saved as enabled in the page's layout;
                    // Display_name is filled only in the custom-formula branch above.
                    Weldalio.Sdk.personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/candle_index", Display_name, "true");
                }
            }
        }
        /// <summary>
        /// Replaces every current indicator with the keys in candleindicator, mapping Python pack
        /// names first. Toggles that were checked before are checked again when a rebuilt toggle
        /// has the same Tag.
        /// </summary>
        public void ReStoreDefaultIndicators(List<string> candleindicator, string page_name, bool SaveToXml)
        {
            // A copy is looped over because RemoveIndicatorKeys removes entries from list_toggle.
            List<IconToggleButton> list_copy = new List<IconToggleButton>();
            this.list_toggle.ForEach((i) =>
            {
                list_copy.Add(i);
            });
            List<string> list_tags = new List<string>();
            foreach (IconToggleButton btn in list_copy)
            {
                if (btn.IsChecked.Value)
                {
                    // Checked states are remembered by Tag, because the toggles themselves are
                    // removed and created again.
                    list_tags.Add(btn.Tag.ToString());
                }
                if (btn.IsSystemButton)
                {
                    // System toggles are removed with remove_all true, so they skip the per-call
                    // panel resize.
                    RemoveIndicatorKeys((string)btn.Name, true, true, SaveToXml);
                }
                else if (btn.Name.IndexOf("MAIN_") == 0)
                {
                    // The MAIN_ prefix is five characters long, so a toggle named MAIN_KDJ is
                    // removed under the key KDJ.
                    string key = btn.Name.Substring(5);
                    RemoveIndicatorKeys((string)key, false, false, SaveToXml);
                }
                else
                {
                    // Non-system toggles here pass remove_all false, so each of them resizes the
                    // toggle panel as it goes.
                    RemoveIndicatorKeys((string)btn.Name, false, false, SaveToXml);
                }
            }
            // The candle pack's main series list is emptied so that the rebuilt main indicators
            // start from nothing.
            if ((_candle_navi != null))
            {
                (_candle_navi.series_pack as CandlePack).AllMainSerise.Clear();
                (_candle_navi.series_pack as CandlePack).is_uncheck_button = false; 
            }
                

            foreach (var key in candleindicator)
            {
                string str = key;
                // A key listed in PythonPackNameDic is mapped to its pack name only to find its
                // display name, and AddIndicatorKeys still receives the original key.
                if (system_variable_instance.instance.PythonPackNameDic.ContainsKey(key))
                {
                    str = system_variable_instance.instance.PythonPackNameDic[key];
                }
                string Display_name = "";
                // A key with a known display name is added unless it maps to CandlePack, and keys
                // with no known display name are always added.
                if(Weldalio.Sdk.system_variable_instance.instance.key_to_display_name.TryGetValue(str, out Display_name))
                {
                    if (Display_name == "W&R") Display_name = "WR";
                    if (str != "CandlePack")
                        AddIndicatorKeys(key, true);
                }
                else
                {
                    AddIndicatorKeys(key, true);
                }

                
            }

            // Restores the checked states remembered earlier on the rebuilt main toggles.
            foreach (var btn in list_all_main_toggle_btn) //根据当前存储的值设置button状态
            {
                var tag = btn.Tag.ToString();
                if (list_tags.Contains(tag))
                {
                    // On the MultiPeriodStock page, unchecking first makes the following
                    // assignment a real change even when the button is already checked, so its
                    // Checked handling runs again.
                    if (page_name == "MultiPeriodStock")
                    {
                        btn.IsChecked = false;
                    }
                    btn.IsChecked = true;
                }
            }
            foreach (var btn in list_all_not_main_toggle_btn) //根据当前存储的值设置button状态
            {
                var tag = btn.Tag.ToString();
                if (list_tags.Contains(tag))
                {
                    btn.IsChecked = true;
                }
            }
            List<String> keys = new List<string>();
            keys.Add(Weldalio.Sdk.indictorskeys.CandlePack);
            keys.Add(Weldalio.Sdk.indictorskeys.CandleCFQSet);
            keys.AddRange(candleindicator);
            // The 期转现 hide state is refreshed once the buttons are in place.
            set_qzx_hide_state();
            // The timer is created once and then reused. Each tick stops the timer, resizes the
            // toggle panel and refreshes the candle series for the current security.
            if (m_resize_timer == null)
            {
                m_resize_timer = new DispatcherTimer();
                m_resize_timer.Interval = new TimeSpan(0, 0, 0, 0, 150);
                m_resize_timer.Tick += (object sender1, EventArgs e1) =>
                {
                    m_resize_timer.Stop();
                    toggle_panel.resizePanel();
                    if ((_candle_navi != null))
                    {
                        (_candle_navi.series_pack as CandlePack).update_series_data(false, _security);
                    }
    
                };

            }
            // Stop followed by Start restarts the 150 ms countdown, so several restores in quick
            // succession lead to a single resize and refresh.
            m_resize_timer.Stop();
            m_resize_timer.Start();
        }

        /// <summary>
        /// Removes at most one toggle, matched by name, tag or display name and by its system flag,
        /// together with its auxiliary chart and combo entries. It can also save the indicator as
        /// off in the layout.
        /// </summary>
        public void RemoveIndicatorKeys(string key, bool is_system, bool remove_all, bool save_to_xml)
            {
            List<IconToggleButton> toggles_to_remove = new List<IconToggleButton>();
            string Display_name = "";
            // When the key is not known, Display_name comes back null; the W&R check still works,
            // and the empty check further down falls back to the key.
            system_variable_instance.instance.key_to_display_name.TryGetValue(key, out Display_name);
            if (Display_name == "W&R") Display_name = "WR";
            foreach (var toggle in this.list_toggle)
            {
                if (toggle != null)
                {
                    if (toggle.Name == key || toggle.Tag.ToString() == key || toggle.Name == Display_name)
                    {
                        // System toggles are removed only by system calls and other toggles only
                        // by non-system calls; the break keeps the first match only.
                        if ((is_system && toggle.IsSystemButton) || (!is_system && !toggle.IsSystemButton))
                        {
                            toggles_to_remove.Add(toggle);
                            break;
                        }
                    }
                }
            }
            GroupGather gather = null;
            // The gather's main and other series are cleared for the whole group, not just for
            // this key, even when no toggle matched.
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(group_id, out gather))
            {
                //非撤删除时先全部清除
                gather.all_main_serise.Clear();
                gather.all_other_serise.Clear();
            }
            foreach (var toggle in toggles_to_remove) //移除指标中被选中的拷贝
            {
                toggle.IsChecked = false;
                // Only auxiliary toggles have their own chart in chart_grid, and that chart is
                // looked up by the toggle's name and removed.
                if (this.list_all_not_main_toggle_btn.IndexOf(toggle) >= 0)
                {
                    UIElement child = find_chart(toggle.Name);
                    this.chart_grid.Children.Remove(child);
                }
                if (this.list_all_main_toggle_btn.IndexOf(toggle) >= 0)
                {
                    toggle.IsChecked = false;
                }
                // The toggle is taken out of all three lists, since List.Remove simply returns
                // false for a list that does not hold it.
                list_all_not_main_toggle_btn.Remove(toggle);
                list_toggle.Remove(toggle);
                list_all_main_toggle_btn.Remove(toggle);
            }
            if (string.IsNullOrEmpty(Display_name))
            {
                Display_name = key;
            }
            // Matching items are collected first because Items cannot be changed while it is being
            // enumerated; every item whose content equals the display name is removed.
            List<ComboBoxItem> list = new List<ComboBoxItem>();
            foreach (ComboBoxItem item in this.IndexSetCombox.Items)
            {
                if (item.Content.ToString().Equals(Display_name))
                {
                    list.Add(item);
                }
            }
            foreach (ComboBoxItem item in list)
            {
                this.IndexSetCombox.Items.Remove(item);
            }
            if (save_to_xml == true)
            {
                // The layout records the display name as off, which pairs with the true written by
                // AddIndicatorKeys for custom indicators.
                Weldalio.Sdk.personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/candle_index", Display_name, "false");
            }
            // Callers that remove many toggles pass remove_all true and resize once afterwards.
            if (!remove_all) 
            {
                toggle_panel.resizePanel();
            }
        }
        //融资融券是function get，会去重复调用该函数，为防止其闪烁，不能用此函数 2017-11-21，非常耗性能
        public void ReStoreDefaultIndicators(HashSet<string> candleindicator, string page_name, bool save_to_xml)
        {
            // The new indicator set is pushed to the nearest parent chart set (the ChartGridWidget,
            // through its IQuotationChartSet) before the charts are rebuilt.
            IQuotationChartSet parentGrid = Weldalio.Sdk.Helpers.get_nearest_parent_with_type<IQuotationChartSet>(this._candle_navi); //保存改变到grid中
            if (parentGrid != null)
            {
                parentGrid.CandleIndicator = candleindicator;
            }


            List<IconToggleButton> list_copy = new List<IconToggleButton>();
            this.list_toggle.ForEach((i) => //必须分离出此list，不然会报错，因为foreach中不能改变集合的值
            {
                list_copy.Add(i);
            });
            List<string> list_tags = new List<string>();
            foreach (IconToggleButton btn in list_copy)
            {
                if (btn.IsChecked.Value)
                {
                    list_tags.Add(btn.Tag.ToString());
                }
                // Every removal here passes remove_all true, so no resize happens per toggle, and
                // the delayed timer at the end does the one panel resize.
                if (btn.IsSystemButton)
                {
                    RemoveIndicatorKeys((string)btn.Name, true, true, save_to_xml);
                }
                else if (btn.Name.IndexOf("MAIN_") == 0)
                {
                    // The first five characters, the MAIN_ prefix, are stripped to get the
                    // indicator key.
                    string key = btn.Name.Substring(5);
                    RemoveIndicatorKeys((string)key, false, true, save_to_xml);
                }
                else
                {
                    RemoveIndicatorKeys((string)btn.Name, false, true, save_to_xml);
                }
            }
            if ((_candle_navi != null))
            {
                (_candle_navi.series_pack as CandlePack).AllMainSerise.Clear();
                (_candle_navi.series_pack as CandlePack).is_uncheck_button = false;
            }
            // Unlike the list overload, keys are used as given without Python name mapping, and
            // every key except CandlePack is added.
            foreach (var key in candleindicator)//重新创建指标
            {
                string Display_name = "";
                system_variable_instance.instance.key_to_display_name.TryGetValue(key, out Display_name);
                if (Display_name == "W&R") Display_name = "WR";
                if (key != "CandlePack")
                    AddIndicatorKeys(key, true);
            }
            // Checked states are restored by Tag, and MultiPeriodStock unchecks first so that
            // checking becomes a real change even when the button is already checked.
            foreach (var btn in list_all_main_toggle_btn) //根据当前存储的值设置button状态
            {
                var tag = btn.Tag.ToString();
                if (list_tags.Contains(tag))
                {
                    if (page_name == "MultiPeriodStock")
                    {
                        btn.IsChecked = false;
                    }
                    btn.IsChecked = true;
                }
            }
            foreach (var btn in list_all_not_main_toggle_btn) //根据当前存储的值设置button状态
            {
                var tag = btn.Tag.ToString();
                if (list_tags.Contains(tag))
                {
                    btn.IsChecked = true;
                }
            }
            List<String> keys = new List<string>();
            keys.Add(Weldalio.Sdk.indictorskeys.CandlePack);
            keys.Add(Weldalio.Sdk.indictorskeys.CandleCFQSet);
            keys.AddRange(candleindicator);

            // This shares the one resize timer with the other overload, so restores from either of
            // them within 150 ms collapse into a single tick.
            if (m_resize_timer == null)
            {
                m_resize_timer = new DispatcherTimer();
                m_resize_timer.Interval = new TimeSpan(0, 0, 0, 0, 150);
                m_resize_timer.Tick += (object sender1, EventArgs e1) =>
                {
                    m_resize_timer.Stop();
                    toggle_panel.resizePanel();
                    if ((_candle_navi != null))
                    {
                        (_candle_navi.series_pack as CandlePack).update_series_data(false, _security);
                    }
                };
            }
            m_resize_timer.Stop();
            m_resize_timer.Start();
        }
        //add trend_widget title bar
        private void AddTrendChartTitleBar(ChartWidget trend_navi)
        {
            title_trend_config = new TitleBarConfig();
            title_trend_config.FieldConfigList = TitleConfigStyle.normal_trend;
            trend_navi.core_chart.top_bar.Content = title_trend_config;
            trend_navi.core_chart.titleConfig = title_trend_config;
        }
        //美股盘前盘后
        private void AddUSABeforeAndAfterTitleBar(ChartWidget trend_navi)
        {
            // Starts from null so that any other trading state leaves the trend chart with no
            // title configuration.
            title_trend_config = null;
            // After-hours trading uses the after-trend fields, while pre-market and non-trading
            // time both use the before-trend fields.
            if (usa_trading_state == USATradingState.UnderwayAfter)
            {
                title_trend_config = new TitleBarConfig();
                title_trend_config.FieldConfigList = TitleConfigStyle.USAfterTrend;
            }
            else if (usa_trading_state == USATradingState.UnderwayBefore || usa_trading_state == USATradingState.NonTradingTime )
            {
                title_trend_config = new TitleBarConfig();
                title_trend_config.FieldConfigList = TitleConfigStyle.USBeforeTrend;
            }
            trend_navi.core_chart.top_bar.Content = title_trend_config;
            trend_navi.core_chart.titleConfig = title_trend_config;
        }
        /// <summary>
        /// Builds the indicator combo box: 12 px left margin, vertically centred, smaller font and
        /// not focusable.
        /// </summary>
        private System.Windows.Controls.ComboBox MakeCombox()
        {
            System.Windows.Controls.ComboBox combox = new System.Windows.Controls.ComboBox();
            combox.Margin = new System.Windows.Thickness(12, 0, 0, 0);
            combox.VerticalAlignment = VerticalAlignment.Center;
            combox.VerticalContentAlignment = VerticalAlignment.Center;
            combox.SetFontSizeKey(FontKeys.Smaller);
            combox.SetForegroundKey(BrushKeys.SecurityName);
            // A selection change sets foucs_return_to_chart_group, which the name ties to sending
            // focus back to the chart group.
            combox.SelectionChanged += (object sender, SelectionChangedEventArgs e) =>
            {
                foucs_return_to_chart_group = true;
            };
            combox.IsVisibleChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
            {
            };
            combox.Focusable = false;
            return combox;

        }
        //在组合框加入一项
        private void AddComboxItemTop(System.Windows.Controls.ComboBox IndexSetCombox, string str)
        {
            // Each item carries its text as content at the smaller theme font.
            ComboBoxItem item = new ComboBoxItem()
            {
                Content = str,
                FontSize = Weldalio.UI.Theme.Fonts.Smaller,
                VerticalContentAlignment = VerticalAlignment.Center//左右字体间距
            };
            // The preview mouse-down sends a tracking action for the quotation page with the text
            // of the combo box's SelectedItem, which the preview event reads before this click
            // changes the selection.
            item.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                WeldalioBratenor.Current.SendActionExactPage(25085, PageNames.QuotationPage, BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.Common,
                   (IndexSetCombox.SelectedItem as ComboBoxItem).Content.ToString(), "主图", "指标");
            };
            item.SetForegroundKey(BrushKeys.C2);
            IndexSetCombox.Items.Add(item);
            // An item whose text is the localized 指标 is still added but hidden from the list.
            if (str == Weldalio.UI.Theme.Languages.GetCurrentLanguageText("指标", false))
            {
                item.Visibility = Visibility.Collapsed;
            }
            
        }

        //在组合框加入一项
        private MenuItem AddMenuItemIndex(System.Windows.Controls.ContextMenu IndexSetCombox, string str)
        {
            if (str == Weldalio.UI.Theme.Languages.GetCurrentLanguageText("L2-资金抄底", false))
            {
                str = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("资金抄底", false);
            }
            if (str == Weldalio.UI.Theme.Languages.GetCurrentLanguageText("L2-资金仓位", false))
            {
                str = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("资金仓位", false);
            }
            MenuItem item = new MenuItem()
            {
                Header = str,
                VerticalContentAlignment = VerticalAlignment.Center,//左右字体间距
            };
            // The header text set here is what the menu's open handler compares with the chart's
            // display name when it ticks items.
            IndexSetCombox.Items.Add(item);
            return item;

        }
    }
}
