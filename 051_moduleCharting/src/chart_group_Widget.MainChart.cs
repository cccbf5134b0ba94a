/*
 * Builds and manages the stacked chart panes of a chart group, together with the toggle buttons in
 * toggle_panel that show or hide them. add_chart puts a ChartWidget into a new row of chart_grid
 * and gives it a toggle. That toggle changes the row's height and visibility, limits how many
 * panes are open, and saves the state under layout_set in personal_center. add_to_main_chart and
 * AddToTrendChart add overlay toggles for the main chart. Those toggles use the shared
 * is_setting_btn_state flag, so that checking one clears the rest without starting the handlers
 * again. The rest of the file covers chart lookup and removal, the new-feature adorner, a short
 * tip popup, and starting and stopping the data feed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk;
using Weldalio.Core;
using Module.Quotation;
using System.ComponentModel.Composition;
using System.Windows.Threading;


namespace Module.Charting
{
    public partial class chart_group_Widget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IWeekEventListenerNode
    {
        /// <summary>
        /// Appends chart_navi as the next row of chart_grid and wires its double-click behaviour.
        /// When need_tag is true it also creates the toggle button that shows or hides the pane.
        /// Returns null when need_tag is false, so that pane gets no toggle and is not added to
        /// list_all_not_main_toggle_btn. The toggle's IsChecked is set before its handlers are
        /// attached, so the initial state does not run them.
        /// </summary>
        public IconToggleButton add_chart(ChartWidget chart_navi, Weldalio.Sdk.ModuleModel.WidgetGroup group, bool visible = true, bool need_tag = true, bool need_set_button = true)
        {
            // The chart's Name is the pack name. find_chart later matches the toggle's Name
            // against this value, so both must stay identical.
            chart_navi.Name = chart_navi.series_pack.pack_name;
            chart_navi.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            DockPanel.SetDock(chart_navi, Dock.Bottom);
            SetTiitleBarStyle(chart_navi);
            // First of two double-click handlers on this pane. This one handles zoom and
            // reporting. The second one, attached further down, expands or restores indicator
            // rows.
            chart_navi.MouseDoubleClick += new MouseButtonEventHandler((sender, e) =>
           {
               //健康财富页面的图形区不响应双击放大事件
               if (chart_style_type == ChartGroupType.HealthyWalth)
                   return;

               // In a quotation group, candle charts forward the click to on_candle_double_click
               // and report it through Bratenor. Any other family is only reported, under a
               // different action key.
               if (family == chart_family.candle)
               {
                   if (is_quotation_chart_group)
                   {
                       on_candle_double_click(chart_navi, e);

                       Bratenor.Current.SendAction(_security.market.ToString(), _security.code.ToString(), "K线图.content",
                           Bratenor.input_mode_type.left_btn_dbClk);
                   }

               }
               else
               {
                   Bratenor.Current.SendAction(_security.market.ToString(), _security.code.ToString(), "分时图.content",
                       Bratenor.input_mode_type.left_btn_dbClk);
               }

               // Only trend charts continue, and only when WeldalioDoubleClick has a subscriber.
               if (family == chart_family.trend && WeldalioDoubleClick != null)
               {
                   var pos = e.GetPosition(chart_navi);
                   // Double-clicks in the top 24 device-independent pixels of the pane are
                   // ignored, unless the pane holds a VolumePack.
                   if (pos.Y < 24 && !(chart_navi.series_pack is VolumePack))
                   {
                       return;
                   }

                   // A double-click inside the horizontal span of jihe_area goes to
                   // OnJiheAreaClick. Anywhere else it raises "Enter" on WeldalioDoubleClick.
                   if (pos.X <= chart_navi.series_pack.parent_canvas.jihe_area.Right && pos.X >= chart_navi.series_pack.parent_canvas.jihe_area.Left)
                   {
                       OnJiheAreaClick(chart_navi, false);
                       e.Handled = true;
                   }
                   else
                   {
                       WeldalioDoubleClick(this, "Enter");
                       e.Handled = true;
                   }
               }
           });
            // The first row gets weight 8 and each later row weight 3. For example, a main chart
            // with two visible indicators splits the height 8:3:3, so the main chart gets 8/14 of
            // it.
            var rd = new RowDefinition();
            int row_cnt = chart_grid.RowDefinitions.Count;

            if (row_cnt == 0)
            {
                rd.Height = new GridLength(8, GridUnitType.Star);
            }
            else
            {
                rd.Height = new GridLength(3, GridUnitType.Star);
            }

            // A hidden pane gets an Auto row, which collapses to nothing because its only child is
            // collapsed.
            if (visible == false)
            {
                rd.Height = GridLength.Auto;
            }

            chart_grid.RowDefinitions.Add(rd);
            // The row index is the number of rows before the add, so the new pane lands in the row
            // just created.
            Grid.SetRow(chart_navi, row_cnt);
            chart_grid.Children.Add(chart_navi);

            //初始设置 区分周期的参数
            chart_navi.series_pack.load_param(true,false);
            // Shows a 16×16 settings icon docked on the right and hooks the pack's settings dialog
            // to it.
            if (need_set_button)
            {
                chart_navi.core_chart.set_button.Visibility = System.Windows.Visibility.Visible;
                chart_navi.core_chart.set_button.Width = 16;
                chart_navi.core_chart.set_button.Height = 16;
                chart_navi.core_chart.set_button.Content = new Weldalio.Sdk.Controls.WeldalioIcon("DrawingGroup.Settings");
                DockPanel.SetDock(chart_navi.core_chart.set_button, Dock.Right);
                chart_navi.series_pack.bind_setting_dialog();
            }

            if (!need_tag)
            {
                return null;
            }

            // The toggle shares the pack name with the chart. The Checked and Unchecked handlers
            // use this Name to find the pane again.
            IconToggleButton toggle_button = new IconToggleButton();
            toggle_button.Name = chart_navi.series_pack.pack_name;
            toggle_button.IsChecked = visible;
            toggle_button.Text = chart_navi.series_pack.display_name;
            toggle_button.Margin = new Thickness(3, 0, 0, 0);
            toggle_button.SetFontSizeKey("FontSize.Smallest");
            DockPanel.SetDock(toggle_button, Dock.Left);

            #region indicator actions
            // Showing an indicator: restore rows from any expanded state, enforce the open limit,
            // then give the pane a 3-star row and make it visible.
            toggle_button.Checked += new RoutedEventHandler((sender, e) =>
            {

                // Bratenor actions are reported only for real mouse clicks. Checks set from code
                // leave IsMouseOver false and are not reported.
                if (toggle_button.IsMouseOver)
                {
                    //add to bratenor
                    Bratenor.Current.SendAction("", "", "指标条.open",
                        Bratenor.input_mode_type.left_btn_click, (sender as IconToggleButton).Name);
                }

                // If one indicator was expanded to fill the area, rows are rebuilt from the
                // checked toggles first, so that the new pane joins a normal layout.
                if (is_expanding_indicator)
                {
                    reset_indicator_row_height();
                    is_expanding_indicator = false;
                }

                // The count already includes this button, because IsChecked is true when Checked
                // fires. Unchecking it runs the Unchecked handler, which collapses the row again
                // before the tip appears.
                if (get_cur_open_toggle_button_count() > max_open_toggle_button_count)
                {
                    toggle_button.IsChecked = false;
                    show_tip("指标叠加已达上限!");
                    return;
                }

                if (toggle_button.IsMouseOver)
                {
                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.mouse, BratenorUserInput.left_btn_clk, BratenorBurying.burying_point, (sender as IconToggleButton).Name, "指标");
                }

                // The pane's row already exists, so only its height and visibility change. The row
                // index never moves.
                var new_chart = find_chart((sender as IconToggleButton).Name);
                int r = Grid.GetRow(new_chart);
                chart_grid.RowDefinitions[r].Height = new GridLength(3, GridUnitType.Star);
                new_chart.Visibility = Visibility.Visible;
                // Called after every visibility change so the time axis can be placed for the new
                // set of visible panes.
                auto_set_the_time_axis_display();

                // The open state is saved per page under trend_index or candle_index, keyed by
                // display name. Nothing is saved during first initialisation or for far-month
                // contract groups.
                if (!is_first_init && chart_style_type != ChartGroupType.far_month_contract)
                {
                    if (chart_navi.series_pack.family == chart_family.trend)
                    {
                        personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/trend_index", chart_navi.series_pack.display_name, "true");
                    }
                    else if (chart_navi.series_pack.family == chart_family.candle)
                    {
                        personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/candle_index", chart_navi.series_pack.display_name, "true");
                    }
                }
            });

            // Hiding an indicator collapses the pane and shrinks its row to Auto, so the other
            // star rows share the freed height.
            toggle_button.Unchecked += new RoutedEventHandler((sender, e) =>
            {

                // Leaves the expanded mode first, so the remaining checked indicators get their
                // 3-star rows back.
                if (is_expanding_indicator)
                {
                    reset_indicator_row_height();
                    is_expanding_indicator = false;
                }
                var close_chart = find_chart((sender as IconToggleButton).Name);
                close_chart.Visibility = Visibility.Collapsed;
                int r = Grid.GetRow(close_chart);

                chart_grid.RowDefinitions[r].Height = GridLength.Auto;

                auto_set_the_time_axis_display();

                // When this group widget has no Name, the layout change is not saved.
                if (string.IsNullOrEmpty(Name))
                {
                    return;
                }

                if (!is_first_init && chart_style_type != ChartGroupType.far_month_contract)
                {
                    if (chart_navi.series_pack.family == chart_family.trend)
                    {
                        personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/trend_index", chart_navi.series_pack.display_name, "false");
                    }
                    else if (chart_navi.series_pack.family == chart_family.candle)
                    {
                        personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/candle_index", chart_navi.series_pack.display_name, "false");
                    }
                }

            });
            #endregion

            // Second double-click handler, which toggles expanded mode for indicator panes.
            // Double-clicks on the main trend or candle pane do nothing here.
            chart_navi.MouseDoubleClick += new MouseButtonEventHandler((sender, e) =>
                                     {
                                         if ((chart_navi.series_pack is TrendAndMaPack) || (chart_navi.series_pack is CandlePack))
                                         {
                                             return;
                                         }
                                         is_expanding_indicator = !is_expanding_indicator;
                                         //趋势指标双击 ： 其他指标隐藏（主指标不隐藏），双击指标自身占满所有副图区域
                                         if (is_expanding_indicator)
                                         {
                                             // In expanded mode every other visible indicator pane
                                             // is collapsed. TrendAndMaPack and CandlePack panes
                                             // are skipped, so the main chart stays visible.
                                             foreach (ChartWidget pc in chart_grid.Children)
                                             {
                                                 if (pc.series_pack is TrendAndMaPack ||
                                                     pc.series_pack is CandlePack)
                                                     continue;

                                                 if (pc.Visibility == Visibility.Visible)
                                                 {
                                                     if (pc != chart_navi)
                                                     {
                                                         pc.Visibility = Visibility.Collapsed;
                                                     }
                                                 }
                                             }

                                             // Counts the open indicator toggles so the expanded
                                             // pane can take the combined weight they had.
                                             int open_count = 0;
                                             foreach (var toggle in list_all_not_main_toggle_btn)
                                             {
                                                 if (toggle.IsChecked.Value)
                                                 {
                                                     open_count++;
                                                 }
                                             }

                                             var show_chart_row = Grid.GetRow(chart_navi);
                                             // Starts at 1, so row 0 (the main chart) keeps its
                                             // height. For example, with 3 open indicators the
                                             // double-clicked row gets 9 star and every other
                                             // indicator row becomes Auto.
                                             for (int i = 1; i < chart_grid.RowDefinitions.Count; ++i)
                                             {
                                                 if (show_chart_row == i)
                                                 {
                                                     chart_grid.RowDefinitions[i].Height = new GridLength(3 * open_count, GridUnitType.Star);
                                                 }
                                                 else
                                                 {
                                                     chart_grid.RowDefinitions[i].Height = GridLength.Auto;
                                                 }
                                             }
                                         }
                                         else
                                         {
                                             // A second double-click rebuilds rows from the toggle
                                             // states and shows every checked pane again.
                                             reset_indicator_row_height();
                                         }
                                         auto_set_the_time_axis_display();
                                     });

            //new_func_tip
            if (is_in_quotation)
            {
                // Only these three pack names, and only in the quotation view, get the new-feature
                // adorner. It is re-evaluated each time the toggle becomes visible and cleared
                // when it is hidden.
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

            // Registers the toggle in the panel and in the list used by reset_indicator_row_height
            // and by the expand logic.
            toggle_panel.Children.Add(toggle_button);

            list_all_not_main_toggle_btn.Add(toggle_button);
            SetDeleteButton(chart_navi, toggle_button);

            return toggle_button;
        }

        /// <summary>
        /// 重设指标图形行高
        /// </summary>
        private void reset_indicator_row_height()
        {
            // Rebuilds every indicator row from its toggle. A checked toggle gives a visible pane
            // with a 3-star row, after its data is refreshed from the main series. An unchecked
            // toggle gives a collapsed pane with an Auto row. Toggles with no matching chart are
            // skipped.
            foreach (IconToggleButton toggle_btn in list_all_not_main_toggle_btn)
            {
                var chart_navi = find_chart(toggle_btn.Name);
                if (chart_navi != null)
                {
                    int cnt_row = Grid.GetRow(chart_navi);
                    if (toggle_btn.IsChecked.Value)
                    {
                        chart_navi.Visibility = Visibility.Visible;
                        //绑数
                        if (chart_navi is ChartWidget)
                        {
                            (chart_navi as ChartWidget).series_pack.UpdateSeriseFromMainSeries(false, true);
                        }

                        chart_grid.RowDefinitions[cnt_row].Height = new GridLength(3, GridUnitType.Star);
                    }
                    else
                    {
                        chart_navi.Visibility = Visibility.Collapsed;
                        chart_grid.RowDefinitions[cnt_row].Height = GridLength.Auto;
                    }
                }
            }

        }

        /// <summary>
        /// Binds the toggle's IsChecked two-way to IsSelected of the first IndexSetCombox item
        /// whose content text equals the toggle's content text, so the list and the button follow
        /// each other. Nothing is bound when no item matches.
        /// </summary>
        private void bingdingComboBox(IconToggleButton toggle_button)
        {
            string toggle_buttonContent = ((System.Windows.Controls.ContentControl)toggle_button).Content.ToString();
            //绑定指标下拉列表
            foreach (System.Windows.Controls.ComboBoxItem item in IndexSetCombox.Items)
            {
                if (item.Content.ToString().Equals(toggle_buttonContent))
                {
                    var bind_check = new Binding();
                    bind_check.Source = item;
                    bind_check.Path = new PropertyPath("IsSelected");
                    bind_check.Mode = BindingMode.TwoWay;
                    BindingOperations.SetBinding(toggle_button, ToggleButton.IsCheckedProperty, bind_check);
                    break;
                }
            }
        }
        /// <summary>
        /// Creates the overlay pack named by series_pack_name on the main candle chart and adds it
        /// to AllMainSerise. It becomes cur_show_pack when is_show is true. It also adds a toggle,
        /// named by the pack's display name, that works like a radio button among
        /// list_all_main_toggle_btn.
        /// </summary>
        public IconToggleButton add_to_main_chart(string series_pack_name, ChartWidget main_navi, chart_family family, bool is_check,
            bool is_show, bool is_main_series_in_group = false, int group_manager_id = -1, bool is_in_quotation = false)
        {
            IconToggleButton toggle_button = new IconToggleButton();
            toggle_button.Margin = new Thickness(3, 0, 0, 0);

            CandleBasePack new_pack = null;
            switch (series_pack_name)
            {
                case ("CandleBollPack"):
                    new_pack = new CandleBollPack(main_navi, is_main_series_in_group, group_manager_id);
                    break;
                case ("CandleEnePack"):
                    new_pack = new CandleEnePack(main_navi, is_main_series_in_group, group_manager_id);
                    break;
                case ("CandleExpmaPack"):
                    new_pack = new CandleExpmaPack(main_navi, is_main_series_in_group, group_manager_id);
                    break;
                case ("CandleMaPack"):
                    new_pack = new CandleMaPack(main_navi, is_main_series_in_group, group_manager_id,is_in_quotation);
                    break;
                case ("Candle9ZhuanPack"):
                    new_pack = new Candle9ZhuanPack(main_navi, is_main_series_in_group, group_manager_id);
                    break;
                case ("CandleDkxPack"):
                    new_pack = new CandleDkxPack(main_navi, is_main_series_in_group, group_manager_id);
                    break;
                case ("CandleBbiPack"):
                    new_pack = new CandleBbiPack(main_navi, is_main_series_in_group, group_manager_id);
                    break;
            }

            // The main chart's series_pack is expected to be a CandlePack here, since it is cast
            // to one to reach AllMainSerise and cur_show_pack.
            new_pack.family = family;
            (main_navi.series_pack as CandlePack).AllMainSerise.Add(new_pack);
            if (is_show)
            {
                (main_navi.series_pack as CandlePack).cur_show_pack = new_pack;
            }

            toggle_button.Text = new_pack.display_name;
            toggle_button.Name = new_pack.display_name;
            // The new-feature adorner is attached only for the 9Zhuan and DKX packs, and only in
            // the quotation view.
            if (is_in_quotation)
            {
                if (series_pack_name == "Candle9ZhuanPack" || series_pack_name == "CandleDkxPack")
                {
                    toggle_button.IsVisibleChanged += (s1, e1) =>
                    {
                        if ((bool)e1.NewValue)
                        {
                            set_adorner(series_pack_name, toggle_button);
                        }
                        else
                        {
                            set_has_adorner(toggle_button, false);
                        }
                    };
                }
            }
            list_all_main_toggle_btn.Add(toggle_button);
            DockPanel.SetDock(toggle_button, Dock.Left);

            toggle_panel.Children.Add(toggle_button);

            bingdingComboBox(toggle_button);
            // Set after bingdingComboBox, so the initial value also reaches the bound combo item.
            // No Checked handler exists yet at this point, so nothing is reported or saved.
            toggle_button.IsChecked = is_check;



            //ucvip:牛熊线  九转, 仅普通用户点击报错,而不是点击后报错
            toggle_button.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(
                (sender, e) =>
                {
                    // For the 9Zhuan and BBI toggles, a guest user gets the registration message
                    // box. Marking the preview event handled stops the press before the toggle can
                    // change. Users who are null or is_bad pass through.
                    var cur_user = UserManagement.CurrentUser;
                    if (cur_user != null && !cur_user.is_bad())
                    {
                        if ((series_pack_name == "Candle9ZhuanPack") || (series_pack_name == "CandleBbiPack"))
                        {
                            if (cur_user.is_guest())
                            {
                                Helpers.ShowGuestUserMessageBox(new List<string> { "尊敬的用户：",
                                          "    您好，星云小秘提醒您正式注册登录之后可获得更多看盘特权，提升看盘体验\r\n",
                                           "用户特权：",
                                           "1.毫秒级的行情数据传输速度",
                                           "2.星云深一度特色指标牛熊线、神奇九转等",
                                           "3.新增核心功能抢先体验。",
                                           "......"}, 518, 516);  

                                e.Handled = true;
                            }
                        }
                    }
                });

            toggle_button.Checked += new RoutedEventHandler(
                (sender, e) =>
                {
                    // is_setting_btn_state is true while this handler itself unchecks and rechecks
                    // buttons. The guard keeps those programmatic changes from running Checked and
                    // Unchecked again.
                    if (is_setting_btn_state)
                    {
                        return;
                    }

                    Bratenor.Current.SendAction("", "", "指标条.open",
                        Bratenor.input_mode_type.left_btn_click, (sender as IconToggleButton).Name);

                    if (toggle_button.IsMouseOver)
                    {
                        WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.mouse, BratenorUserInput.left_btn_clk, BratenorBurying.burying_point, (sender as IconToggleButton).Name, "指标");
                    }

                    if (family == chart_family.candle)
                    {
                        if (!is_first_init && chart_style_type != ChartGroupType.far_month_contract)
                        {
                            personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/candle_index", new_pack.display_name, "true");
                        }
                    }

                    // The overlay takes the main chart's candle period, so both use the same bars.
                    CandlePack main_series_pack = main_navi.series_pack as CandlePack;
                    if (main_series_pack != null)
                    {
                        new_pack.candle_period = main_series_pack.candle_period;
                    }

                    (main_navi.series_pack as CandlePack).cur_show_pack = new_pack;

                    // Radio behaviour: every main toggle is unchecked, this one included, and then
                    // this one is checked again. The Unchecked handler returns early while the
                    // flag is set, so cur_show_pack, set just above, is not cleared.
                    is_setting_btn_state = true;
                    foreach (IconToggleButton toggle in list_all_main_toggle_btn)
                    {
                        toggle.IsChecked = false;
                    }

                    menu_is_show_ma_line = false;

                    toggle_button.IsChecked = true;

                    is_setting_btn_state = false;
                });

            // Unchecking by the user clears cur_show_pack, so no overlay is drawn. A 9Zhuan
            // overlay also clears its NineControl marks.
            toggle_button.Unchecked += new RoutedEventHandler(
                (sender, e) =>
                {
                    if (is_setting_btn_state)
                    {
                        return;
                    }

                    Bratenor.Current.SendAction("", "", "指标条.close",
                        Bratenor.input_mode_type.left_btn_click, (sender as IconToggleButton).Name);
                    // Reads cur_show_pack before it is reset to null at the end of this handler,
                    // so the 9Zhuan check sees the pack that was showing.
                    var cur_pack = (main_navi.series_pack as CandlePack).cur_show_pack;
                    if (cur_pack is Candle9ZhuanPack)
                    {
                        var nine_ctrl = main_navi.core_chart.FindNineControl() as NineControl;
                        if (nine_ctrl != null)
                        {
                            nine_ctrl.Clear();
                        }
                    }

                    if (family == chart_family.candle)
                    {
                        if (!is_first_init && chart_style_type != ChartGroupType.far_month_contract)
                        {
                            personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/candle_index", new_pack.display_name, "false");
                        }
                    }

                    (main_navi.series_pack as CandlePack).cur_show_pack = null;
                });

            return toggle_button;
        }

        /// <summary>
        /// Adds the single 分时九转 toggle for the trend chart. Its handlers switch is_show_9zhuan on
        /// the main TrendAndMaPack and save the state under trend_index.
        /// </summary>
        public IconToggleButton AddToTrendChart(ChartWidget main_navi, bool is_check, bool is_show, bool is_main_series_in_group = false, int group_manager_id = -1, bool is_in_quotation = false)
        {
            IconToggleButton toggle_button = new IconToggleButton();
            toggle_button.Margin = new Thickness(3, 0, 0, 0);

            toggle_button.Text = "分时九转";
            toggle_button.Name = "分时九转";

            // Joins list_all_main_toggle_btn, so a main candle toggle being checked will also
            // uncheck this one.
            list_all_main_toggle_btn.Add(toggle_button);
            DockPanel.SetDock(toggle_button, Dock.Left);

            toggle_panel.Children.Add(toggle_button);

            bingdingComboBox(toggle_button);
            toggle_button.IsChecked = is_check;

            // At setup the backing field _is_show_9zhuan is written directly. The handlers below
            // go through the is_show_9zhuan property.
            if (is_show)
            {
                ((main_navi.series_pack as TrendAndMaPack)._is_show_9zhuan) = true;
            }

            //分时九转的checked事件
            toggle_button.Checked += new RoutedEventHandler(
                (sender, e) =>
                {
                    if (is_setting_btn_state)
                    {
                        return;
                    }

                    // Guests are refused after the check has already happened, so the button is
                    // unchecked again and the message box is shown. Users who are null or is_bad
                    // are not refused.
                    var cur_user = UserManagement.CurrentUser;
                    if (cur_user != null && !cur_user.is_bad())
                    {
                        if (cur_user.is_guest())
                        {
                            toggle_button.IsChecked = false;
                            Helpers.ShowGuestUserMessageBox(new List<string> { "尊敬的用户：",
                                          "    您好，星云小秘提醒您正式注册登录之后可获得更多看盘特权，提升看盘体验\r\n",
                                           "用户特权：",
                                           "1.毫秒级的行情数据传输速度",
                                           "2.星云深一度特色指标牛熊线、神奇九转等",
                                           "3.新增核心功能抢先体验。",
                                           "......"}, 518, 516);
                            return;
                        }
                    }


                    (main_navi.series_pack as TrendAndMaPack).is_show_9zhuan = true;

                    Bratenor.Current.SendAction("", "", "指标条.open",
                        Bratenor.input_mode_type.left_btn_click, (sender as IconToggleButton).Name);

                    // The state is saved only after first initialisation. Unlike the candle
                    // toggles, far-month contract groups are not excluded here.
                    if (!is_first_init)
                    {
                        personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/trend_index", "分时九转", "true");
                    }

                    toggle_button.IsChecked = true;


                    is_setting_btn_state = false;

                });


            //分时九转的unchecked事件
            toggle_button.Unchecked += new RoutedEventHandler(
                (sender, e) =>
                {
                    // Ignores unchecks made while another main toggle is clearing the set under
                    // the is_setting_btn_state guard.
                    if (is_setting_btn_state)
                    {
                        return;
                    }
                    (main_navi.series_pack as TrendAndMaPack).is_show_9zhuan = false;
                    Bratenor.Current.SendAction("", "", "指标条.close",
                        Bratenor.input_mode_type.left_btn_click, (sender as IconToggleButton).Name);

                    if (!is_first_init)
                    {
                        personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/trend_index", "分时九转", "false");
                    }


                });


            //new_func_tip
            if (is_in_quotation)
            {
                // In the quotation view the new-feature adorner follows this toggle's visibility.
                toggle_button.IsVisibleChanged += (s1, e1) =>
                {
                    if ((bool)e1.NewValue)
                    {
                        set_adorner("分时九转", toggle_button);
                    }
                    else
                    {
                        set_has_adorner(toggle_button, false);
                    }
                };
            }

            return toggle_button;
        }

        /// <summary>
        /// Sets both adorner flags together, so the marker is present and shown, or absent and
        /// hidden.
        /// </summary>
        private void set_has_adorner(DependencyObject obj, bool is_has)
        {
            AdornerHelper.SetHasAdorner(obj, is_has);
            AdornerHelper.SetIsShowAdorner(obj, is_has);
        }
        /// <summary>
        /// Shows the new-feature marker until personal_center holds "1" for new_func_tip plus the
        /// pack name. The first click stores "1" and removes the marker, so it does not return on
        /// later visibility changes.
        /// </summary>
        private void set_adorner(string series_pack_name, IconToggleButton toggle_button)
        {
            if (personal_center.instance.GetValue("new_func_tip/" + series_pack_name.ToString()) != "1")
            {
                set_has_adorner(toggle_button, true);
                toggle_button.Click += (s2, e2) =>
                {
                    personal_center.instance.SetValue("new_func_tip/" + series_pack_name.ToString(), "1", true);
                    set_has_adorner(toggle_button, false);
                };
            }
            else
            {
                set_has_adorner(toggle_button, false);
            }
        }


        /// <summary>
        /// Shows text in a popup centred on ParentWindow. The popup and its Label and TextBlock are
        /// built on the first call and reused afterwards. StaysOpen false lets a click outside
        /// close it.
        /// </summary>
        void show_tip(string text)
        {
            if (m_tip_popup == null)
            {
                m_tip_popup = new System.Windows.Controls.Primitives.Popup
                {
                    Focusable = true,
                    Width = double.NaN,
                    Height = 42,
                    AllowsTransparency = true
                };
            }
            if (m_tip_text_block == null)
            {
                m_tip_text_block = new TextBlock();
                var border = new Label();
                border.SetBackgroundKey("Brush.Notify");
                border.SetBorderBrushKey("Brush.NotifyText");
                border.BorderThickness = new Thickness(1);
                border.Content = m_tip_text_block;
                m_tip_popup.Child = border;
                border.Width = double.NaN;
                border.MaxWidth = 450;
                border.Height = 40;
                m_tip_text_block.SetForegroundKey("Brush.TextHighlight");
                m_tip_text_block.SetFontSizeKey("FontSize.Biggest");
                border.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                border.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            }
            m_tip_text_block.Text = text;
            m_tip_popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Center;
            m_tip_popup.StaysOpen = false;
            m_tip_popup.PlacementTarget = ParentWindow;
            m_tip_popup.IsOpen = true;

            // Stopping before Start makes every call restart the 2-second interval, so a new tip
            // gets its full time.
            m_tip_timer.Stop();
            m_tip_timer.Interval = new TimeSpan(0, 0, 2);
            m_tip_timer.Start();
        }

        /// <summary>
        /// Counts the checked toggles in list_toggle. This count is compared with
        /// max_open_toggle_button_count when an indicator is shown.
        /// </summary>
        int get_cur_open_toggle_button_count()
        {
            int cur_open_count = 0;

            foreach (var toggle in list_toggle)
            {
                if (toggle.IsChecked.Value)
                {
                    cur_open_count++;
                }
            }

            return cur_open_count;
        }
        /// <summary>
        /// Returns the chart_grid child whose Name equals name, which add_chart takes from the pack
        /// name, or null when none matches.
        /// </summary>
        public UIElement find_chart(string name)
        {
            foreach (UIElement item in chart_grid.Children)
            {
                if ((item as ChartWidget).Name == name)
                {
                    UIElement new_chart = item;
                    return new_chart;
                }

            }
            return null;
        }

        /// <summary>
        /// Same lookup as find_chart, but it only matches when this is a quotation chart group. In
        /// any other group it returns null.
        /// </summary>
        public UIElement find_chart_nogrid(string name)
        {
            foreach (UIElement item in chart_grid.Children)
            {
                if (is_quotation_chart_group && (item as ChartWidget).Name == name)
                {
                    UIElement new_chart = item;
                    return new_chart;
                }

            }
            return null;
        }

        /// <summary>
        /// Removes the named chart from chart_grid and the first toggle of the same name from
        /// toggle_panel. Panel children that are not IconToggleButton are skipped through the
        /// null-conditional.
        /// </summary>
        public void remove_chart(string name)
        {
            var chart_element = find_chart(name);
            chart_grid.Children.Remove(chart_element);

            foreach (UIElement toggle in toggle_panel.Children)
            {
                if ((toggle as IconToggleButton)?.Name == name)
                {
                    UIElement del_toggle = toggle;
                    toggle_panel.Children.Remove(del_toggle);
                    break;
                }
            }

        }

        /// <summary>
        /// Requests the code name only when the current security is valid.
        /// </summary>
        public override void StartDataFeed()
        {
            if (_security.IsBad)
            {

                return;
            }
            request_code_name();
        }

        /// <summary>
        /// Reacts only to a two-character market code, and only when that code appears starting at
        /// index 1 of the security's market text. A match at any other index does not restart the
        /// feed.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length != 2)
                return;
            if (_security.IsBad)
                return;
            //市场两位，匹配截取后一位做匹配0601===>1
            if (_security.market.ToString().IndexOf(market) == 1)
            {
                RestartDataFeed();
            }
        }

        /// <summary>
        /// Cancels any pending code-name request first. The limit-up and limit-down tags on the
        /// trend chart are then stopped, after being given this widget's ParentModule. Without a
        /// trend chart only the cancel happens.
        /// </summary>
        public override void StopDataFeed()
        {
            if (_code_name_requestor != null)
            {
                _code_name_requestor.Cancel();
            }

            if (_trend_navi == null)
                return;

            if (_trend_navi.core_chart.LimitUpTag != null)
            {
                _trend_navi.core_chart.LimitUpTag.ParentModule = ParentModule;
                _trend_navi.core_chart.LimitUpTag.StopDataFeed();
            }
            if (_trend_navi.core_chart.LimitLowTag != null)
            {
                _trend_navi.core_chart.LimitLowTag.ParentModule = ParentModule;
                _trend_navi.core_chart.LimitLowTag.StopDataFeed();
            }
        }
    }
}
