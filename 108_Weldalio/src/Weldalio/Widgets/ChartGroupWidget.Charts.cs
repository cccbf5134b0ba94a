/*
 * Manages the indicator and main-chart rows of a chart group. Each chart gets an IconToggleButton
 * in toggle_panel. The button's Checked and Unchecked handlers show or collapse the matching chart
 * in chart_grid, adjust its row height, refresh the shared time-axis display, notify the trend and
 * tick packs, and, once initialisation is over, store the button state under a layout path keyed
 * by page_name. add_index_chart builds only the button and sets up the series pack lazily through
 * SetButtonPack. add_main_chart also adds a grid row, a ChartWidget and double-click behaviour,
 * and AddMainChart and AddFuncChart forward to it. The handlers share is_aotu_checked,
 * is_expanding_indicator and list_all_not_main_toggle_btn, and OnJiheAreaClick resizes the auction
 * areas on every chart in the grid.
 */
using Weldalio.CompositeControl;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using Newtonsoft.Json;
using Weldalio.UI.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.Tip;
using IronPython.Runtime;
using Microsoft.Scripting.Utils;
using Weldalio.UI;
using System.Windows.Controls.Primitives;
using Weldalio.DataVisualization;
using CefSharp;
using System.Text.Encodings.Web;


namespace Weldalio.Widgets
{
    public partial class ChartGroupWidget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IBTSDateReplyed, ICancelDrawWarnLine,INewThemeColorChangedInterface,ISmallWindowConfig,ISmallWindowIndicatorConfig,IUSATradingStateSettable,ITempChartGroupForMultiPeriod
    {
        /// <summary>
        /// 添加一个副图指标
        /// </summary>
        /// <param name="key">
        /// 副图指标的通用唯一标识符
        /// </param>
        public IconToggleButton add_index_chart(string key, GroupGather gather, WidgetGroup group, bool visible = true, bool need_tag = true, bool need_set_button = true)
        {            
            // With need_tag false no button is built at all; the else branch hands the pack to
            // SetButtonPack straight away and the caller gets null.
            if (need_tag)
            {
                IconToggleButton toggle_button = new IconToggleButton();
      
                // The empty initialiser does not survive a miss: TryGetValue writes null into
                // package_name when the key is absent, and the Name is only assigned on a hit.
                string package_name = "";
               
                if (system_variable_instance.instance.DicKeyToPackName.TryGetValue(key, out package_name))
                {
                    toggle_button.Name = package_name;
                }

                // On a miss display_name also becomes null, and that null is what
                // SetToggleButtonWidth receives.
                string display_name = "";
                if (system_variable_instance.instance.key_to_display_name.TryGetValue(key, out display_name))
                {
                    toggle_button.Text = display_name;
                }

                // Tag keeps the original key while Name keeps the package name; the handlers below
                // look the chart up by Name.
                toggle_button.Tag = key;
                SetToggleButtonWidth(toggle_button, display_name);

                // Writes the resolved package name back under the key, so after this call the
                // dictionary always contains the key, holding null if the lookup failed.
                system_variable_instance.instance.DicKeyToPackName[key] = package_name;
                DockPanel.SetDock(toggle_button, Dock.Left);

                // Captured by the Checked closure, so each button has its own flag and
                // SetButtonPack runs at most once per button.
                bool has_set_pack = false;
                // This is assigned before the handlers are attached, so the initial state raises
                // no Checked or Unchecked logic; only later changes do.
                toggle_button.IsChecked = visible;
                
                toggle_button.Checked += (sender, e) =>
                {
                    //当指标按钮是自动去除选中的，不能执行去除选中后续操作，因为此状态一定是已经超过最大指标数量，是不可选中的状态
                    if (is_aotu_checked)
                    {
                        // The flag is consumed here, so only the one automatic check it was set
                        // for is swallowed and the next check runs normally.
                        is_aotu_checked = false;
                        return;
                    }


                    // The pack is created on the first real check, before the limit test, so it
                    // exists even if this check is then rejected.
                    if (!has_set_pack)
                    {
                        SetButtonPack(key, gather, (sender as ToggleButton), visible, need_tag, need_set_button);
                        has_set_pack = true;
                    }

                    if (is_expanding_indicator)
                    {
                        // Any single-indicator expansion is undone first, so the row heights set
                        // below start from the normal layout.
                        reset_indicator_row_height();
                        is_expanding_indicator = false;
                    }


                    // Over the limit, the check is reverted; setting IsChecked to false raises
                    // this button's Unchecked handler, which collapses the chart again.
                    if (get_cur_open_toggle_button_count() > this.max_open_toggle_button_count)
                    {
                        toggle_button.IsChecked = false;

                        // The tip appears only for a user action, a hover or a menu click, so
                        // checks made by code are rejected silently.
                        if (toggle_button.IsMouseOver || toggle_button.IsMenuButtonClicked)
                        {
                            TippBox.Show("Common.TipBox.ReachMaxIndexNum", this, PlacementMode.Center, 1);
                        }
                       
                        return;
                    }



                    // The click event is sent only when the pointer is over the button; tick
                    // groups prefix the button name with "Tick" to keep their events apart.
                    if (toggle_button.IsMouseOver)
                    {
                        if (this.family == chart_family.tick)
                        {
                            WeldalioBratenor.Current.SendActionInPage(24874, BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.Chart
                             , "Tick" + (sender as ToggleButton).Name, "指标");
                        }
                        else
                        {
                            WeldalioBratenor.Current.SendActionInPage(24874, BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.Chart
                            , (sender as ToggleButton).Name, "指标");
                        }
                    }

                    // If no chart matches the button name, the handler stops here and the layout
                    // is not touched.
                    UIElement target_series_pack = find_chart((sender as ToggleButton).Name);

                    if (target_series_pack == null) { return; }

                    // This block moves the chart to the bottom row. Say rows 0 to 3 exist and the
                    // target sits in row 1: it is removed, rows 2 and 3 shift up to 1 and 2, and
                    // the target is re-added in row 3.
                    int cur_target_pack_index = Grid.GetRow(target_series_pack);
                    chart_grid.Children.Remove(target_series_pack);
                    foreach (UIElement a_series_pack in chart_grid.Children)
                    {
                        int cur_row = Grid.GetRow(a_series_pack);
                        // Only rows below the removed chart shift up; the else branch writes back
                        // the same row and changes nothing.
                        if (cur_target_pack_index < cur_row)
                        {
                            Grid.SetRow(a_series_pack, cur_row - 1);
                                
                        }
                        else
                        {
                            Grid.SetRow(a_series_pack, cur_row);
                        }
                    }

                    // This needs at least one RowDefinition; the bottom row is the one just
                    // vacated by the shift.
                    int last_row = chart_grid.RowDefinitions.Count-1;
                    Grid.SetRow(target_series_pack, last_row);
                    chart_grid.Children.Add(target_series_pack);
                    chart_grid.RowDefinitions[last_row].Height = new GridLength(3, GridUnitType.Star);  

                    target_series_pack.Visibility = Visibility.Visible;

                   

                    // Row 0 is skipped so the main chart keeps the 8-star height from
                    // add_main_chart; every other row is 3 stars if its chart is visible and Auto
                    // if collapsed. With two visible indicators the result is 8:3:3.
                    foreach (UIElement a_series_pack in chart_grid.Children)
                    {
                        int cur_row = Grid.GetRow(a_series_pack);
                        if (cur_row != 0)
                        {
                            chart_grid.RowDefinitions[cur_row].Height = a_series_pack.Visibility == Visibility.Visible ? new GridLength(3, GridUnitType.Star) : GridLength.Auto;
                        }
                    }


                    //统一设置x坐标显示
                    auto_set_the_time_axis_display();

                    // The trend notification depends on the clicked chart's family, while the tick
                    // notification depends on the whole group's family.
                    ChartWidget chart_navi;
                    if (dic_Button_to_ChartNavi.TryGetValue(sender as ToggleButton, out chart_navi))
                    {
                        // The trend pack is told about every trend-family check, whichever trend
                        // chart was toggled.
                        if (chart_navi.series_pack.family == chart_family.trend)
                        {
                            (_trend_navi.series_pack as TrendAndMaPack).OnButtonCheck();
                        }

                        if (this.family == chart_family.tick)
                        {
                            (_tick_navi.series_pack as TickPack).OnButtonCheck(true);
                        }

                    }

                    ////////记录布局
                    if (!is_first_init && IsTypeCanSetLayout(this.chart_style_type))
                    {
                        // Saved only after first initialisation and for style types that allow it,
                        // so building the group does not overwrite the stored layout. The value
                        // "true" is filed under a trend, candle or tick path by the chart's
                        // family, with display_name as the entry.
                        ChartWidget a_chart_navi;
                        if (dic_Button_to_ChartNavi.TryGetValue(sender as ToggleButton, out a_chart_navi))
                        {
                            if (a_chart_navi.series_pack.family == chart_family.trend)
                            {
                                personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/trend_index", a_chart_navi.series_pack.display_name, "true");
                            }
                            else if (a_chart_navi.series_pack.family == chart_family.candle)
                            {
                                personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/candle_index", a_chart_navi.series_pack.display_name, "true");
                            }
                            else if (a_chart_navi.series_pack.family == chart_family.tick)
                            {
                                personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/tick_index", a_chart_navi.series_pack.display_name, "true");
                            }
                        }
                    }
                };
                // Unchecking only collapses the chart and shrinks its row to Auto; it keeps its
                // grid row, so a later check moves it to the bottom.
                toggle_button.Unchecked += (sender, e) =>
                {
                    if (is_expanding_indicator)
                    {
                        reset_indicator_row_height();
                        is_expanding_indicator = false;
                    }

                    UIElement target_series_pack = find_chart((sender as ToggleButton).Name);

                    if (target_series_pack == null) { return; }
                    // A collapsed chart in an Auto row takes no height, which leaves the star rows
                    // to share the space.
                    target_series_pack.Visibility = Visibility.Collapsed;

                    var cur_row = Grid.GetRow(target_series_pack);
                    chart_grid.RowDefinitions[cur_row].Height = GridLength.Auto;

                    //统一设置x坐标显示
                    auto_set_the_time_axis_display();

                    // A group without a Name stops here, so it skips the candle flag, the trend
                    // and tick notifications, and layout saving.
                    if (string.IsNullOrEmpty(this.Name)) { return; }

                    //主图k线切时不取消默认选中k线
                    if (_candle_navi != null)
                    {
                        (_candle_navi.series_pack as CandlePack).is_uncheck_button = true;
                    }

                    // Same notification split as in the Checked handler, with OnButtonCheck(false)
                    // telling the tick pack the button went off.
                    ChartWidget chart_navi;
                    if (dic_Button_to_ChartNavi.TryGetValue(sender as ToggleButton, out chart_navi))
                    {
                        if (chart_navi.series_pack.family == chart_family.trend)
                        {
                            (_trend_navi.series_pack as TrendAndMaPack).OnButtonCheck();
                        }

                        if (this.family == chart_family.tick)
                        {
                            (_tick_navi.series_pack as TickPack).OnButtonCheck(false);
                        }
                    }

                    ////////记录布局
                    if (!is_first_init && IsTypeCanSetLayout(this.chart_style_type))
                    {
                        // Stores "false" under the same layout path the Checked handler uses for
                        // "true".
                        ChartWidget a_chart_navi;
                        if (dic_Button_to_ChartNavi.TryGetValue(sender as ToggleButton, out a_chart_navi))
                        {
                            if (a_chart_navi.series_pack.family == chart_family.trend)
                            {
                                personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/trend_index", a_chart_navi.series_pack.display_name, "false");
                            }
                            else if (a_chart_navi.series_pack.family == chart_family.candle)
                            {
                                personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/candle_index", a_chart_navi.series_pack.display_name, "false");
                            }
                            else if (a_chart_navi.series_pack.family == chart_family.tick)
                            {
                                personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/tick_index", a_chart_navi.series_pack.display_name, "false");
                            }
                        }
                    }
                };
                // Only in quotation views do the three named packages get an adorner that is added
                // when the button becomes visible and removed when it is hidden.
                if (is_in_quotation)
                {
                    if (package_name == "成交对比")
                    {
                        toggle_button.IsVisibleChanged += (s1, e1) =>
                        {
                            if ((bool)e1.NewValue)
                            {
                                set_adorner("成交对比", toggle_button);
                            }
                            else
                            {
                                set_has_adorner(toggle_button, false);
                            }
                        };
                    }
                    if (package_name == "资金抄底")
                    {
                        toggle_button.IsVisibleChanged += (s1, e1) =>
                        {
                            if ((bool)e1.NewValue)
                            {
                                set_adorner("资金抄底", toggle_button);
                            }
                            else
                            {
                                set_has_adorner(toggle_button, false);
                            }
                        };
                    }
                    if (package_name == "资金仓位")
                    {
                        toggle_button.IsVisibleChanged += (s1, e1) =>
                        {
                            if ((bool)e1.NewValue)
                            {
                                set_adorner("资金仓位",toggle_button);
                            }
                            else
                            {
                                set_has_adorner(toggle_button, false);
                            } 
                        };
                    }

                }


                // Every button built here joins list_all_not_main_toggle_btn; the double-click
                // expansion in add_main_chart counts the checked buttons in that list.
                toggle_panel.Children.Add(toggle_button);
                list_all_not_main_toggle_btn.Add(toggle_button);

                return toggle_button;
            }
            else
            {
                // The null button tells SetButtonPack that no toggle exists for this pack.
                SetButtonPack(key, gather, null, visible, need_tag, need_set_button);
                return null;

            }
         

        }

        /// <summary>
        /// 添加一个主图指标
        /// </summary>
        public IconToggleButton AddMainChart(string key, ChartWidget chart_navi, bool visible = true, bool need_tag = true, bool need_set_button = true)
        {
            // A convenience overload that places the chart in WidgetGroups.InLayout with no
            // gather, so the Checked handler never records the pack anywhere.
            return add_main_chart(key, chart_navi, WidgetGroups.InLayout, null, visible, need_tag, need_set_button);
        }

        // 添加一个主图的功能指标
        public IconToggleButton AddFuncChart(string key, ChartWidget chart_navi, GroupGather gather, bool is_system, bool visible = true, bool need_tag = true, bool need_set_button = true)
        {
            // The returned button is only non-null when need_tag is true; it is then marked as a
            // system button when is_system is set.
            IconToggleButton button = add_main_chart(key, chart_navi, WidgetGroups.InLayout, gather, visible, need_tag, need_set_button);
            button.IsSystemButton = is_system;
            return button;
        }

        /// <summary>
        /// 添加一个主图
        /// </summary>
        public IconToggleButton add_main_chart(string key, ChartWidget chart_navi, WidgetGroup group, GroupGather gather, bool visible = true, bool need_tag = true, bool need_set_button = true)
        {
          
            // The widget's Name becomes the pack name, which is also the toggle button's Name, so
            // find_chart in the handlers can pair button and chart. Lines below still read
            // series_pack without a check.
            if (chart_navi.series_pack == null)
            {
                chart_navi.Name = string.Empty;
            }
            else
            {
                chart_navi.Name = chart_navi.series_pack.pack_name;
            }
            // The widget's visibility matches the initial IsChecked state given to the button.
            chart_navi.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            DockPanel.SetDock(chart_navi, Dock.Bottom);
            SetTiitleBarStyle(chart_navi);

            // Double-click handling for the chart body. It ignores single clicks, adjacent groups
            // and tick groups. Candle charts in a quotation group go to on_candle_double_click;
            // trend charts are split by click region.
            chart_navi.MouseDown += (sender, e) =>
            {
                if (e.ClickCount != 2) return;
                if (chart_style_type == ChartGroupType.adjacent) return;
                if (this.family == chart_family.tick) return;
                if (this.family == chart_family.candle && this.is_quotation_chart_group)
                {
                    on_candle_double_click(chart_navi, e);
                }
                if (this.family == chart_family.trend)
                {
                    // Nothing in the trend branch runs unless someone is subscribed to
                    // WeldalioDoubleClick, including the auction-area toggles.
                    if (WeldalioDoubleClick != null)
                    {
                        var point = e.GetPosition(chart_navi);

                        // Clicks in the top 24 pixels are ignored, likely the title bar, except on
                        // a VolumePack chart.
                        if (point.Y < 24 && !(chart_navi.series_pack is VolumePack))
                            return;

                        // Checked in order: the opening auction area, then the closing auction
                        // area shifted by GetAuctionCloseOffset, then the KCB auction area; any
                        // other point raises WeldalioDoubleClick with "Enter".
                        if (point.X <= chart_navi.series_pack.parent_canvas.jihe_area.Right &&
                            point.X >= chart_navi.series_pack.parent_canvas.jihe_area.Left)
                        {
                            OnJiheAreaClick(chart_navi);
                            e.Handled = true;
                        }
                        else if(point.X <= chart_navi.series_pack.parent_canvas.AuctionCloseArea.Right + chart_navi.series_pack.parent_canvas.grid_lines.GetAuctionCloseOffset() &&
                            point.X >= chart_navi.series_pack.parent_canvas.AuctionCloseArea.Left + chart_navi.series_pack.parent_canvas.grid_lines.GetAuctionCloseOffset())
                        {
                            // isClose true makes OnJiheAreaClick toggle the closing-area width
                            // instead of the opening one.
                            OnJiheAreaClick(chart_navi,false,true);
                            e.Handled = true;
                        }
                        else if (point.X <= chart_navi.series_pack.parent_canvas.KCB_jihe_area.Right &&
                           point.X >= chart_navi.series_pack.parent_canvas.KCB_jihe_area.Left)
                        {
                            OnKcbJiheAreaClick(chart_navi, false);
                            e.Handled = true;
                        }
                        else
                        {
                            WeldalioDoubleClick.Invoke(this, "Enter");
                            e.Handled = true;
                        }
                    }
                }
               
            };
            //设置行高
            int cur_row_count = chart_grid.RowDefinitions.Count;
            // The first row added gets 8 stars and later rows get 3, so with a main chart and two
            // indicators the main chart takes 8/14 of the height. A hidden chart starts with an
            // Auto row instead.
            RowDefinition rowd = new RowDefinition();
            if (cur_row_count == 0)
            {       
                rowd.Height = new GridLength(8, GridUnitType.Star);
            }
            else
            { 
                rowd.Height = new GridLength(3, GridUnitType.Star);
            }
            //设置行高，如果隐藏则行高为Auto
            if (!visible)
            {
                rowd.Height = GridLength.Auto;
            }

            chart_grid.RowDefinitions.Add(rowd);
            // The new chart always goes into a newly appended last row, so rows follow the order
            // of the calls.
            Grid.SetRow(chart_navi, cur_row_count);
            chart_grid.Children.Add(chart_navi);

            // Parameters are loaded as soon as the chart is in the grid, whether or not a button
            // is created afterwards.
            chart_navi.series_pack.load_param(true, false, false);

            // Adds the settings and edit buttons to the chart's title bar. On candle charts other
            // than the CandlePack itself, the edit button shows only while the mouse is over the
            // chart.
            if (need_set_button)
            {
                ////////////设置按钮///////////
                chart_navi.core_chart.set_button.Visibility = Visibility.Visible;
                chart_navi.core_chart.set_button.Content = new WeldalioIcon("DrawingGroup.Settings");
                DockPanel.SetDock(chart_navi.core_chart.set_button, Dock.Right);
                chart_navi.series_pack.bind_setting_dialog();

                //设置编辑按钮
                chart_navi.core_chart.edit_button.Content = new WeldalioIcon("DrawingGroup.EditWrite");
                DockPanel.SetDock(chart_navi.core_chart.edit_button, Dock.Right);
                chart_navi.core_chart.edit_button.MouseLeftButtonDown += ShowFuncEditor;
                if (this.family == chart_family.candle && key != "CandlePack")
                {
                    chart_navi.MouseEnter += (sender, e) => { chart_navi.core_chart.edit_button.Visibility = Visibility.Visible; };
                    chart_navi.MouseLeave += (sender, e) => { chart_navi.core_chart.edit_button.Visibility = Visibility.Collapsed; };
                }
            }


            // Without a tag the chart stays in the grid but has no button, no
            // expand-on-double-click handler, no adorner and no delete button.
            if (!need_tag)
                return null;

            // The Name matches the chart widget's Name set above, and Tag keeps the key, as in
            // add_index_chart.
            IconToggleButton toggle_button = new IconToggleButton
            {
                Name = chart_navi.series_pack.pack_name,
                IsChecked = visible,
                Text = chart_navi.series_pack.display_name,
                Tag = key,
            };

            SetToggleButtonWidth(toggle_button, chart_navi.series_pack.display_name);
            DockPanel.SetDock(toggle_button, Dock.Left);

            bool has_set_pack = false;
            toggle_button.IsChecked = visible;
       
            // Unlike add_index_chart, this handler clears is_aotu_checked without returning early,
            // shows the limit tip even for checks made by code, and leaves the chart in its own
            // row instead of moving it to the bottom.
            toggle_button.Checked += (sender, e) =>
            {
                is_aotu_checked = false;
                if (is_expanding_indicator)
                {
                    reset_indicator_row_height();
                    is_expanding_indicator = false;
                }

                if (get_cur_open_toggle_button_count() > this.max_open_toggle_button_count)
                {
                    // Reverting the check raises Unchecked, which collapses the chart again.
                    toggle_button.IsChecked = false;
                    TippBox.Show("Common.TipBox.ReachMaxIndexNum", this, PlacementMode.Center, 1);
                    return;
                }



                if (toggle_button.IsMouseOver)
                {
                    if (this.family == chart_family.tick)
                    {
                        WeldalioBratenor.Current.SendActionInPage(24874, BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.Chart
                            , "Tick" + (sender as ToggleButton).Name, "指标");
                    }
                    else
                    {
                        WeldalioBratenor.Current.SendActionInPage(24874, BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.Chart
                         , (sender as ToggleButton).Name, "指标");
                    }

                }

                UIElement target_series_pack = find_chart((sender as ToggleButton).Name);

                if (target_series_pack == null) { return; }

                int cur_target_pack_index = Grid.GetRow(target_series_pack);
                // The chart keeps its row and only grows back to the standard 3-star height.
                chart_grid.RowDefinitions[cur_target_pack_index].Height = new GridLength(3, GridUnitType.Star);
                target_series_pack.Visibility = Visibility.Visible;

                //统一设置x坐标显示
                auto_set_the_time_axis_display();

                // The pack is added to the gather's list only once, and only when a gather was
                // supplied; with a null gather the flag stays false and the step does nothing on
                // every check.
                if (!has_set_pack)
                {
                    if (gather != null)
                    {
                        gather.all_other_serise.Add(chart_navi.series_pack);
                        has_set_pack = true;
                    }

                }
                
                if (chart_navi.series_pack.family == chart_family.trend)
                {
                    (_trend_navi.series_pack as TrendAndMaPack).OnButtonCheck();
                }
                if (this.family == chart_family.tick)
                {
                    (_tick_navi.series_pack as TickPack).OnButtonCheck(true);
                }

                //////////记录布局 
                if (!is_first_init && IsTypeCanSetLayout(this.chart_style_type))
                {          
                    if (chart_navi.series_pack.family == chart_family.trend)
                    {
                        personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/trend_index", chart_navi.series_pack.display_name, "true");
                    }
                    else if (chart_navi.series_pack.family == chart_family.candle)
                    {
                        personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/candle_index", chart_navi.series_pack.display_name, "true");
                    }
                    else if (chart_navi.series_pack.family == chart_family.tick)
                    {
                        personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/tick_index", chart_navi.series_pack.display_name, "true");
                    }
                }
            };
            // Mirrors the index-chart Unchecked handler. The only extra step is that a button with
            // this one fixed name also clears IsAutoHideRZRQ.
            toggle_button.Unchecked += (sender, e) =>
            {
                if (is_expanding_indicator)
                {
                    reset_indicator_row_height();
                    is_expanding_indicator = false;
                }
                UIElement target_series_pack = find_chart((sender as ToggleButton).Name);

                if (target_series_pack == null) { return; }
                if ((sender as ToggleButton).Name == "融资融券")
                {
                    // This runs before the chart is collapsed and before the unnamed-group return,
                    // so the flag is cleared for every group.
                    IsAutoHideRZRQ = false;
                }

                target_series_pack.Visibility = Visibility.Collapsed;

                var cur_row = Grid.GetRow(target_series_pack);
                chart_grid.RowDefinitions[cur_row].Height = GridLength.Auto;

                //统一设置x坐标显示
                auto_set_the_time_axis_display();

                // Groups without a Name skip the notifications and layout saving, as in
                // add_index_chart.
                if (string.IsNullOrEmpty(this.Name)) { return; }

                //主图k线切时不取消默认选中k线
                if (_candle_navi != null)
                {
                    (_candle_navi.series_pack as CandlePack).is_uncheck_button = true;
                }

                if (chart_navi.series_pack.family == chart_family.trend)
                {
                    (_trend_navi.series_pack as TrendAndMaPack).OnButtonCheck();
                }

                if (this.family == chart_family.tick)
                {
                    (_tick_navi.series_pack as TickPack).OnButtonCheck(false);
                }

                //////////记录布局
                if (!is_first_init && IsTypeCanSetLayout(this.chart_style_type))
                {
                    if (chart_navi.series_pack.family == chart_family.trend)
                    {
                        personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/trend_index", chart_navi.series_pack.display_name, "false");
                    }
                    else if (chart_navi.series_pack.family == chart_family.candle)
                    {
                        personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/candle_index", chart_navi.series_pack.display_name, "false");
                    }
                    else if (chart_navi.series_pack.family == chart_family.tick)
                    {
                        personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/tick_index", chart_navi.series_pack.display_name, "false");
                    }

                }
            };

            //双击副图区域，放大其所占行数，且放大副图占用行数的同时，其它副图全隐藏
            chart_navi.MouseDown += (sender, e) =>
            {
                // This needs a ClickCount of at least 2, while the first MouseDown handler needs
                // exactly 2, so triple clicks reach only this one.
                if (e.ClickCount < 2) return;
                //双击主图区域，不执行放大操作
                if (chart_navi.series_pack is TrendAndMaPack) return;
                if (chart_navi.series_pack is CandlePack) return;
                if (chart_navi.series_pack is TickPack) return;
                if (chart_navi.series_pack is TradeVolumePack) return;
                // Main-chart packs and the trade volume pack cannot be expanded, and
                // adjacent-style groups never expand.
                if (_chart_style_type == ChartGroupType.adjacent) return;

                // Each double-click flips between expanded and normal. The Checked and Unchecked
                // handlers also leave expansion, through reset_indicator_row_height, before
                // changing anything.
                is_expanding_indicator = !is_expanding_indicator;
                if (is_expanding_indicator)
                {
                    foreach (var item in this.chart_grid.Children)
                    {
                        ChartWidget cur_chart_navi = item as ChartWidget;
                        if (cur_chart_navi != null)
                        {
                            // Every chart is flagged for a resize. Only non-main charts other than
                            // the clicked one are collapsed, and only if they are visible now;
                            // their buttons stay checked.
                            cur_chart_navi.series_pack.IsNeedReSize = true;
                            //除非主图要一直显示，否则都隐藏
                            if (!(cur_chart_navi.series_pack is TrendAndMaPack) && !(cur_chart_navi.series_pack is CandlePack) && !(cur_chart_navi.series_pack is TickPack))
                            {
                                if (cur_chart_navi.Visibility == Visibility.Visible && cur_chart_navi != chart_navi && _chart_style_type != ChartGroupType.adjacent)
                                {
                                    cur_chart_navi.Visibility = Visibility.Collapsed;
                                }
                            }

                        }
                    }
                    // Counts the checked buttons in the list, which includes main-chart buttons
                    // added by add_main_chart, not only indicators.
                    int visible_count = 0;
                    foreach (var item in list_all_not_main_toggle_btn)
                    {
                        if (item.IsChecked == true)
                            visible_count++;
                    }
                    int chart_grid_row_index = Grid.GetRow(chart_navi);
                    // Row 0 is left alone, and every other row goes to Auto except the clicked
                    // chart's row. That row gets 3 stars per checked button: with 3 checked it
                    // becomes 9 stars next to the main chart's 8.
                    for (int i = 1; i < chart_grid.RowDefinitions.Count; i++)
                    {
                        if (chart_grid_row_index == i)
                        {
                            chart_grid.RowDefinitions[i].Height = new GridLength(3 * visible_count, GridUnitType.Star);
                        }
                        else
                        {
                            chart_grid.RowDefinitions[i].Height = GridLength.Auto;
                        }
                    }

                }
                else
                {
                    // A second double-click restores the normal row heights; collapsed charts are
                    // left to reset_indicator_row_height.
                    reset_indicator_row_height();
                }

                //统一设置x坐标显示
                auto_set_the_time_axis_display();

            };
            

            if (is_in_quotation)
            {
                if (chart_navi.series_pack.pack_name == "成交对比")
                {
                    toggle_button.IsVisibleChanged += (s1, e1) =>
                    {
                        if ((bool)e1.NewValue)
                        {
                            set_adorner("成交对比", toggle_button);
                        }
                        else
                        {
                            set_has_adorner(toggle_button, false);
                        }
                    };
                }
                if (chart_navi.series_pack.pack_name == "资金抄底")
                {
                    toggle_button.IsVisibleChanged += (s1, e1) =>
                    {
                        if ((bool)e1.NewValue)
                        {
                            set_adorner("资金抄底", toggle_button);
                        }
                        else
                        {
                            set_has_adorner(toggle_button, false);
                        }
                    };
                }
                if (chart_navi.series_pack.pack_name == "资金仓位")
                {
                    toggle_button.IsVisibleChanged += (s1, e1) =>
                    {
                        if ((bool)e1.NewValue)
                        {
                            set_adorner("资金仓位", toggle_button);
                        }
                        else
                        {
                            set_has_adorner(toggle_button, false);
                        }
                    };
                }
            }

            // As in add_index_chart, the button goes into toggle_panel and into the list that the
            // open-count and expansion logic read.
            toggle_panel.Children.Add(toggle_button);
            list_all_not_main_toggle_btn.Add(toggle_button);

            // The delete button is wired only after the toggle exists, since it receives both the
            // chart and its button.
            SetDeleteButton(chart_navi, toggle_button);

            return toggle_button;
        }

        /// <summary>
        /// Toggles the width of the opening auction area, or of the closing one when isClose is
        /// true, and applies the result to every chart in the grid. reset forces both back to their
        /// small sizes.
        /// </summary>
        private void OnJiheAreaClick(ChartWidget chart_navi, bool reset = false,bool isClose = false)
        {

            // Both widths are read from the clicked chart. The one not being toggled is written
            // back unchanged, which brings the other charts into line with the clicked chart.
            double jihe_width = chart_navi.series_pack.parent_canvas.jihe_area.Width;
            double auction_close_width = chart_navi.series_pack.parent_canvas.AuctionCloseArea.Width;

            if (!isClose)
            {
                // Opening-area toggle: a width under 100 grows to 250 and anything else shrinks to
                // 50, so widths alternate 50, 250, 50 over repeated double-clicks. Each direction
                // sends its own click event.
                if (jihe_width < 100) //默认要小于100
                {
                    jihe_width = 250;
                    WeldalioBratenor.Current.SendActionInPage(25119, BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.Chart, "个股.早盘集合竞价_放大");
                }
                else
                {
                    jihe_width = 50;
                    WeldalioBratenor.Current.SendActionInPage(25120, BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.Chart, "个股.早盘集合竞价_缩小");
                }
            }
            else
            {
                // Closing-area toggle: a width under 50 grows to 125 and anything else shrinks to
                // 25. No click event is sent for this one.
                if (auction_close_width < 50)
                {
                    auction_close_width = 125;
                }
                else
                {
                    auction_close_width = 25;
                }
            }

            // reset wins over the toggle and sets both areas to their small widths, 50 and 25.
            if (reset)
            {
                jihe_width = 50;
                auction_close_width = 25;
            }

            // Every ChartWidget in the grid gets the same widths so their time axes stay aligned,
            // and trend packs restart their data feed so the redraw uses the new widths.
            foreach (var item in this.chart_grid.Children)
            {
                ChartWidget cur_chart_navi = item as ChartWidget;
                if (cur_chart_navi != null)
                {
                    cur_chart_navi.series_pack.parent_canvas.AuctionAreaWidth = jihe_width;
                    cur_chart_navi.series_pack.parent_canvas.AuctionCloseAreaWidth = auction_close_width;
                    if (cur_chart_navi.series_pack is TrendAndMaPack)
                    {
                        (cur_chart_navi.series_pack as TrendAndMaPack).StartDataFeed();
                    }
                }
            }
        }

     
  
    }
}
