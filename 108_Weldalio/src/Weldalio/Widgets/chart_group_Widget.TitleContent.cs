/*
 * Fills the title bars of the charts in this group and builds the group's default layout and part
 * of its right-click menu. FillTitleBarContent, FillFormulaTitleBarContent and
 * FillOverLapTitleBarContent each walk the ChartWidget children of chart_grid and pick charts by
 * their series pack. For the main candle pack, the data goes to FillCandleBarContent, which writes
 * the period, the security name and one TextBlock per summary value into title_ma_panel. Other
 * packs pass their data to the chart's titleConfig or to the set_*_title_bar_content helpers. The
 * menu builders save each choice through personal_center and keep it in shared fields
 * (ChangeAxisType.change_axis_type, is_show_cap), which the IsVisibleChanged handlers read back to
 * restore the check marks.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    /*
    * CandlestickGroup的一个包含完整倍数的K线的容器类
    */

    public partial class chart_group_Widget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType, IPeriodSettable,
                                                     i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable,
                                                     IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable,
                                                     ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IProductTypeSettable, IWeekEventListenerNode
    {
        /// <summary>
        /// Reuses a pool of TextBlocks in title_ma_panel that only grows. Blocks are added until
        /// the pool covers the list, each block is refilled from its summary value, and blocks past
        /// the list are blanked with zero margin. For example, if 5 blocks are left from a previous
        /// fill and 3 values arrive, no block is added, blocks 0–2 are filled, and blocks 3–4 are
        /// emptied.
        /// </summary>
        void FillCandleBarContent(List<summary_value> summary_value_list)
        {
            //周期
            var period = module_period;
            var period_str = period.ToString();
            // The period label shows module_period's ToString text as it is.
            r_k_name_lab.Content = period_str;

            // The brush key is chosen from the security and set after the name, so the name
            // label's colour follows the current security.
            string color = Helpers.GetSelfStockBrushColorKey(security);
            security_name_lab.Content = Helpers.GetCNString2LanguageString(security_name.Trim());
            security_name_lab.SetForegroundKey(color);

            foreach (var item in summary_value_list)
            {
                // This compares the live child count against the list count on every pass, so the
                // loop adds exactly the missing blocks. With 2 existing blocks and 5 values it
                // adds 3, and with 5 or more existing blocks it adds none.
                if (title_ma_panel.Children.Count < summary_value_list.Count)
                {
                    TextBlock block = new TextBlock();
                    block.SetFontSizeKey(FontKeys.Smallest);
                    title_ma_panel.Children.Add(block);
                    block.Margin = new Thickness(0, 0, 12, 0);
                }
            }
            int index = 0;
            foreach (var item in summary_value_list)
            {
                // Every child of title_ma_panel is expected to be a TextBlock. By this point the
                // panel has at least as many children as the list has entries, so index stays in
                // range.
                TextBlock text_block = title_ma_panel.Children[index] as TextBlock;

                (title_ma_panel.Children[index] as TextBlock).Margin = new Thickness(0, 0, 12, 0);

                // Setting Text clears the block's Inlines in WPF, so runs and arrows from the
                // previous fill do not pile up before the new ones are appended.
                text_block.Text = "";
                // An empty custom colour means the run takes its colour from a theme resource key,
                // so it follows theme switches.
                if (item.diy_color_str.Length == 0) // 取主题色
                {
                    Run run = new Run(item.string_value);
                    run.SetForegroundKey(item.foreground_resource_key);
                    text_block.Inlines.Add(run);
                }
                else if (!text_block.Foreground.ToString().Equals(item.diy_color_str))    //如果不是当前颜色类型
                {
                    // The converted value is cast to Brush, so the custom colour string must
                    // convert to a brush.
                    var brush = (Brush)(con.ConvertFromString(item.diy_color_str));
                    text_block.Inlines.Add(new Run(item.string_value) { Foreground = brush });
                }
                else //如果相同
                    text_block.Inlines.Add(new Run(item.string_value));

                // AddPower and MinusPower append a 10×6 arrow after the text, with a 2-pixel left
                // gap. TextTrimming is turned off so an ellipsis cannot hide the arrow. Any other
                // mark adds nothing.
                if (item.show_mark == SeriesMark.AddPower)
                {
                    Path path = Theme.MakePath("DrawingGroup.TitleBarUpArrowRise", BrushKeys.DataRise);
                    path.Height = 10;
                    path.Width = 6;
                    path.Margin = new Thickness(2, 0, 0, 0);
                    text_block.Inlines.Add(path);
                    text_block.TextTrimming = TextTrimming.None;
                }
                else if (item.show_mark == SeriesMark.MinusPower)
                {
                    Path path = Theme.MakePath("DrawingGroup.TitleBarDownArrowGreen", BrushKeys.DataFall);
                    path.Height = 10;
                    path.Width = 6;
                    path.Margin = new Thickness(2, 0, 0, 0);
                    text_block.Inlines.Add(path);
                    text_block.TextTrimming = TextTrimming.None;
                }
                // After the loop, index equals the list count, which is where the blanking pass
                // below starts.
                index++;

            }
            //清除掉多余的
            for (int i = index; i < title_ma_panel.Children.Count; i++)
            {
                (title_ma_panel.Children[i] as TextBlock).Text = string.Empty;
                (title_ma_panel.Children[i] as TextBlock).Margin = ThickNessHelper.zero;
            }
        }

        /// <summary>
        /// 填充主K线的名称栏
        /// </summary>
        public void FillTitleBarContent(List<summary_value> summary_value_list, Type series_type, TitleBarDataNotifyEventArgs notify_args = null)
        {
            //主K和副K
            foreach (ChartWidget chart in chart_grid.Children)
            {
                // Debug.Assert only runs in debug builds. Release builds go on to read series_pack
                // without this check.
                Debug.Assert(chart.series_pack is SecuritySeriesPack);
                var pack = chart.series_pack;
                #region K线包
                // A candle pack matches either when its own type equals series_type or when its
                // cur_show_pack has that type. Because && binds before ||, the cur_show_pack test
                // only applies when the null check passes.
                if (pack is CandlePack)
                {
                    //lv K线输入读秒之后，在外层判断技术指标
                    if (pack.GetType() == series_type || (pack as CandlePack).cur_show_pack != null && (pack as CandlePack).cur_show_pack.GetType() == series_type)
                    {
                        // A null list blanks every title block instead of filling them, which
                        // clears the candle title.
                        if (summary_value_list != null)
                            FillCandleBarContent(summary_value_list);
                        else
                        {
                            foreach (var item1 in title_ma_panel.Children)
                            {
                                (item1 as TextBlock).Text = string.Empty;
                                (item1 as TextBlock).Margin = ThickNessHelper.zero;
                            }
                        }
                        // This return ends the whole walk, so at most one chart is updated per
                        // call: the first chart whose pack matches a case.
                        return;
                    }
                }
                #endregion

                #region 走势线和均线包
                // Trend packs pass notify_args through unchanged to titleConfig, and
                // summary_value_list is not read here. A match returns even when titleConfig is
                // null.
                if (pack is TrendAndMaPack && pack.GetType() == series_type)
                {
                    if (chart.core_chart.titleConfig != null)
                    {
                        chart.core_chart.titleConfig.ApplyData(null, notify_args);
                    }
                    return;
                }
                #endregion

                #region 交易走势线包
                // Trade trend packs are handled the same way as the trend pack above.
                if (pack is TradeTrendAndMaPack && pack.GetType() == series_type)
                {
                    if (chart.core_chart.titleConfig != null)
                    {
                        chart.core_chart.titleConfig.ApplyData(null, notify_args);
                    }
                    return;
                }
                #endregion

                #region 龙虎榜       
                //主力资金流入
                if (pack is CandleMainPack && pack.GetType() == series_type)
                {
                    // Only non-day periods are handled here. On the day period, a matching
                    // CandleMainPack falls through to the indicator branch below, which needs a
                    // non-null list.
                    if (pack.candle_period != Core.Periods.day) //日线周期下的主力返回值不是历史数据，有集合大小是8的要求
                    {
                        set_main_title_bar_content(chart);
                        return;
                    }
                }
                //龙虎榜的 累计持仓、累计资金
                else if (pack is CandleLgtPositionPack || pack is CandleLgtMoneyPack)
                {
                    if (pack.GetType() == series_type)
                    {
                        // is_pos separates the accumulated position pack from the accumulated
                        // money pack for the shared helper.
                        var is_pos = pack is CandleLgtPositionPack;
                        if (!(pack.candle_period == Core.Periods.day))
                        {
                            // Outside the day period, the helper gets false, false. On the day
                            // period, only a second-tick reply with index 1 is handled here, with
                            // true, true. Any other index falls through to the indicator branch.
                            set_lgt_title_bar_content(chart, is_pos, false, false);
                            return;
                        }
                        else
                        {
                            //说明是读秒返回数据
                            if (notify_args != null && notify_args.index == 1 /*相关个股*/)
                            {
                                set_lgt_title_bar_content(chart, is_pos, true, true);
                                return;
                            }
                        }
                    }
                }
                #endregion

                #region 指标相关
                // This is the generic indicator case. Each summary value is wrapped in a
                // FieldValue under an empty key, in list order, inside a fresh args object. The
                // caller's notify_args is not passed on in this case.
                if (pack.GetType() == series_type && summary_value_list != null)
                {
                    //技术指标的所有包
                    TitleBarDataNotifyEventArgs args = new TitleBarDataNotifyEventArgs();
                    foreach (var item1 in summary_value_list)
                    {
                        args.NoIndexListDataDic.Add(new KeyValuePair<string, Core.FieldValue>("", new Core.FieldValue(item1)));
                    }
                    if (chart.core_chart.titleConfig != null)
                    {
                        chart.core_chart.titleConfig.ApplyData(null, args);
                    }
                    return;
                }
                #endregion
            }
        }

        /// <summary>
        /// Picks a chart only when both the pack type and pack_name match, so several charts using
        /// the same formula pack type are told apart by name. The list must be non-null even for
        /// the message-only cases, otherwise nothing is drawn.
        /// </summary>
        public void FillFormulaTitleBarContent(string packname, List<summary_value> summary_value_list, Type series_type, TitleBarDataNotifyEventArgs notify_args = null)
        {
            foreach (ChartWidget chart in chart_grid.Children)
            {
                Debug.Assert(chart.series_pack is SecuritySeriesPack);
                var pack = chart.series_pack;

                if (pack.GetType() == series_type && summary_value_list != null)
                {
                    if (packname == pack.pack_name)
                    {
                        TitleBarDataNotifyEventArgs args = new TitleBarDataNotifyEventArgs();

                        // Index 1 marks a reply with related data, and the title shows the first
                        // value's string. An empty list shows a fixed "no data for this stock"
                        // message instead.
                        if (notify_args != null && notify_args.index == 1/*表示是相关数据返回*/)
                        {
                            if (summary_value_list.Count >= 1)
                                set_Formula_title_bar_content(chart, pack.display_name, summary_value_list[0].string_value);
                            else
                                set_Formula_title_bar_content(chart, pack.display_name, "暂无该个股相关数据。");
                        }
                        else if (notify_args != null && notify_args.index == 2)
                        {
                            // Index 2 replaces the title with a fixed note that the indicator only
                            // works on the daily period. The list contents are ignored in this
                            // case.
                            set_Formula_title_bar_content(chart, pack.display_name, "提示：该指标只在日线周期下有效。");
                        }

                        else
                        {
                            // Any other notify_args, or a null one, goes through the generic path:
                            // each value is wrapped under an empty key and passed to titleConfig.
                            foreach (var item1 in summary_value_list)
                            {
                                args.NoIndexListDataDic.Add(new KeyValuePair<string, Core.FieldValue>("", new Core.FieldValue(item1)));
                            }
                            if (chart.core_chart.titleConfig != null)
                            {
                                chart.core_chart.titleConfig.ApplyData(null, args);
                            }
                        }
                        // The return follows the first chart matching both type and name, so later
                        // charts with the same name are not updated.
                        return;
                    }
                }


            }

        }

        /// <summary>
        /// Unlike the other fill methods, this one has no early return. Every candle or trend chart
        /// in the grid receives the overlay data.
        /// </summary>
        public void FillOverLapTitleBarContent(List<summary_value> summary_value_list, TitleBarDataNotifyEventArgs notify_args, int index, Core.Security sec)
        {
            foreach (ChartWidget chart in chart_grid.Children)
            {
                Debug.Assert(chart.series_pack is SecuritySeriesPack);
                var pack = chart.series_pack;

                #region 标题栏叠加股票

                if (pack is CandlePack || pack is TrendAndMaPack)
                {
                    if (chart.core_chart.titleConfig != null)
                    {
                        // Passes the group's own _security together with the overlaid security sec
                        // and its index, so titleConfig sees both the base stock and the overlay.
                        chart.core_chart.titleConfig.ApplyOverLapData(null, notify_args, _security, index, sec);
                    }
                }
                #endregion
            }
        }


        /// <summary>
        /// Assembles the group's visual tree from fields and wraps root_grid in a new UserControl.
        /// The SetDock calls take effect because the panels are placed in root_panel, and earlier
        /// bottom-docked children sit lower.
        /// </summary>
        public UserControl CreateDefaultLayout()
        {
            var uc = new UserControl();
            DockPanel.SetDock(toggle_panel, Dock.Bottom);
            root_panel.Children.Add(toggle_panel);
            DockPanel.SetDock(danmaku_panel, Dock.Bottom);
            // B2B products leave out danmaku_panel. Without it, parent_chart_grid sits directly
            // above toggle_panel.
            if (!ProductInfo.Current.IsB2BProduct())
                root_panel.Children.Add(danmaku_panel);

            DockPanel.SetDock(parent_chart_grid, Dock.Bottom);
            root_panel.Children.Add(parent_chart_grid);
            parent_chart_grid.Children.Add(chart_grid);
            // Grid children stack in the order they are added. The link canvas, grid_mask and
            // quamevikPosMask are therefore drawn above chart_grid, in that order.
            parent_chart_grid.Children.Add(grid_mask.link_canvas);
            parent_chart_grid.Children.Add(grid_mask);
            parent_chart_grid.Children.Add(quamevikPosMask);
            root_grid.Children.Add(root_panel);
            // summary_box and the two position boxes are added after root_panel in the same
            // root_grid cell, so they float above the charts.
            root_grid.Children.Add(summary_box);
            // 添加持有机构和持有游资数量两个气泡
            root_grid.Children.Add(longPositionBox);
            root_grid.Children.Add(shortPositionBox);
            // The handler runs when the widget becomes visible and when it becomes hidden. It
            // hides summary_box only while _is_can_move_float is set.
            this.IsVisibleChanged += (sender, e) =>
           {
               if (_is_can_move_float)
               {
                   summary_box.Visibility = Visibility.Hidden;
               }
           };
            uc.Content = root_grid;
            return uc;
        }

        /// <summary>
        /// Skips an item only in the multi-period or multi-stock-type group when the matching flag
        /// is false. For example, AddChangeAxisToMenu passes false, false, so its menu is absent
        /// from both of those groups. Items that pass are made visible before being added.
        /// </summary>
        private void AddMenuItemToContextMenu(object item, bool IsShowInMutilPeriod, bool IsShowInMultiStockType)
        {
            if (chart_style_type == ChartGroupType.ChartGroup_5_Multi_Period && !IsShowInMutilPeriod ||
                chart_style_type == ChartGroupType.ChartGroup_6_Multi_StockType && !IsShowInMultiStockType)
                return;

            if (item is MenuItem)
                (item as MenuItem).Visibility = Visibility.Visible;
            ContextMenu.Items.Add(item);
        }

        /// <summary>
        /// Builds a three-way axis submenu: price, percentage and log. The current choice is kept
        /// as an AxisYType name in ChangeAxisType.change_axis_type, which is shared beyond this
        /// widget.
        /// </summary>
        private void AddChangeAxisToMenu()
        {
            //坐标切换
            MenuItem change_axis = new WeldalioMenuItem();
            AddMenuItemToContextMenu(change_axis, false, false);
            change_axis.Header = "坐标切换";
            MenuItem axis_y_price = new WeldalioMenuItem { Header = "普通坐标" };
            MenuItem axis_y_percent = new WeldalioMenuItem { Header = "百分比坐标" };
            MenuItem axis_y_log = new WeldalioMenuItem { Header = "对数坐标" };
            change_axis.Items.Add(axis_y_price);
            change_axis.Items.Add(axis_y_percent);
            change_axis.Items.Add(axis_y_log);
            // The check marks are re-synced from the shared axis string whenever the price item's
            // visibility changes. This only happens when the family is not hq_chart_spacific and
            // the navigation chart shows a CandlePack. Any string other than Percentage or Log,
            // including an empty one, checks the price item.
            axis_y_price.IsVisibleChanged += (sender, e) =>
            {
                if (family != chart_family.hq_chart_spacific)
                {
                    if (_candle_navi != null && _candle_navi.series_pack is CandlePack)
                    {
                        var v_axis_type = ChangeAxisType.change_axis_type;
                        if (v_axis_type == Core.AxisYType.Percentage.ToString())
                        {
                            axis_y_percent.IsChecked = true;
                            axis_y_price.IsChecked = false;
                            axis_y_log.IsChecked = false;
                        }
                        else if (v_axis_type == Core.AxisYType.Log.ToString())
                        {
                            axis_y_price.IsChecked = false;
                            axis_y_percent.IsChecked = false;
                            axis_y_log.IsChecked = true;
                        }
                        else
                        {
                            axis_y_price.IsChecked = true;
                            axis_y_percent.IsChecked = false;
                            axis_y_log.IsChecked = false;
                        }
                    }
                }
            };
            // Clicking an already-checked item does nothing. Otherwise the other two items are
            // unchecked, and the shared value is updated and saved before set_ya applies it. Then
            // the drawing-line reload command runs against the main window, and a tracking action
            // is sent.
            axis_y_price.Click += (sender, e) =>
            {
                if (axis_y_price.IsChecked)
                    return;
                else
                    axis_y_price.IsChecked = true;

                axis_y_percent.IsChecked = false;
                axis_y_log.IsChecked = false;
                ChangeAxisType.change_axis_type = Core.AxisYType.Price.ToString();
                personal_center.instance.SetValue("function_set/axis_type/change_axis_type", Core.AxisYType.Price.ToString(), true);
                set_ya(Core.AxisYType.Price);
                ConsoleCommands.app_reload_drawline_command.command.Execute(null, Application.Current.MainWindow);
                WeldalioBratenor.Current.SendActionExactPage(25008, PageNames.QuotationPage, BratenorInputDevice.Mouse, BratenorUserInput.Events, BratenorBurying.Burying, new string[] { "普通坐标", "右键" });

            };
            // Same sequence as the price item, with the Percentage axis.
            axis_y_percent.Click += (sender, e) =>
            {
                if (axis_y_percent.IsChecked)
                    return;
                else
                    axis_y_percent.IsChecked = true;

                axis_y_price.IsChecked = false;
                axis_y_log.IsChecked = false;
                ChangeAxisType.change_axis_type = Core.AxisYType.Percentage.ToString();
                personal_center.instance.SetValue("function_set/axis_type/change_axis_type", Core.AxisYType.Percentage.ToString(), true);
                set_ya(Core.AxisYType.Percentage);
                ConsoleCommands.app_reload_drawline_command.command.Execute(null, Application.Current.MainWindow);
                WeldalioBratenor.Current.SendActionExactPage(25022, PageNames.QuotationPage, BratenorInputDevice.Mouse, BratenorUserInput.Events, BratenorBurying.Burying, new string[] { "百分比坐标", "右键" });

            };
            // Same sequence with the Log axis. The item is checked on the line below instead of in
            // an else branch, which has the same effect.
            axis_y_log.Click += (sender, e) =>
            {
                if (axis_y_log.IsChecked)
                    return;

                axis_y_price.IsChecked = false;
                axis_y_log.IsChecked = true;
                axis_y_percent.IsChecked = false;
                ChangeAxisType.change_axis_type = Core.AxisYType.Log.ToString();
                personal_center.instance.SetValue("function_set/axis_type/change_axis_type", Core.AxisYType.Log.ToString(), true);
                set_ya(Core.AxisYType.Log);
                ConsoleCommands.app_reload_drawline_command.command.Execute(null, Application.Current.MainWindow);

                WeldalioBratenor.Current.SendActionExactPage(24993, PageNames.QuotationPage, BratenorInputDevice.Mouse, BratenorUserInput.Events, BratenorBurying.Burying, new string[] { "对数坐标", "右键" });

            };
        }

        /// <summary>
        /// Builds the gap submenu only for the hq_chart_k family. For any other family,
        /// item_show_cap is neither filled nor added to the menu.
        /// </summary>
        private void CreateShowCapMenu(MenuItem item_show_cap)
        {
            if (family == chart_family.hq_chart_k)
            {
                item_show_cap.Header = "显示缺口";
                AddMenuItemToContextMenu(item_show_cap, false, false);

                MenuItem show_one_cap = new WeldalioMenuItem { Header = "显示1个缺口" };
                MenuItem show_two_cap = new WeldalioMenuItem { Header = "显示2个缺口" };
                MenuItem show_three_cap = new WeldalioMenuItem { Header = "显示3个缺口" };
                MenuItem show_four_cap = new WeldalioMenuItem { Header = "显示4个缺口" };
                MenuItem show_five_cap = new WeldalioMenuItem { Header = "显示5个缺口" };
                MenuItem show_hide_cap = new WeldalioMenuItem { Header = "隐藏缺口" };

                item_show_cap.Items.Add(show_one_cap);
                item_show_cap.Items.Add(show_two_cap);
                item_show_cap.Items.Add(show_three_cap);
                item_show_cap.Items.Add(show_four_cap);
                item_show_cap.Items.Add(show_five_cap);
                item_show_cap.Items.Add(show_hide_cap);

                show_one_cap.Click += (sender, e) =>
                {
                    // Each choice writes a fixed token to the show_gap setting and to is_show_cap.
                    // The tokens are "true" for one gap, "two_cap" through "five_cap" for two to
                    // five gaps, and "false" for hiding gaps. ToLower does not change these
                    // lowercase literals.
                    string value = "true";
                    personal_center.instance.SetValue("function_set/information/show_gap", value.ToLower(), true);
                    is_show_cap = value;
                    WeldalioBratenor.Current.SendActionExactPage(25023, PageNames.QuotationPage, BratenorInputDevice.Mouse, BratenorUserInput.Events, BratenorBurying.Burying, new string[] { "显示缺口1", "右键" });
                };
                show_two_cap.Click += (sender, e) =>
                {
                    string value = "two_cap";
                    personal_center.instance.SetValue("function_set/information/show_gap", value.ToString().ToLower(), true);
                    is_show_cap = value;
                    WeldalioBratenor.Current.SendActionExactPage(24889, PageNames.QuotationPage, BratenorInputDevice.Mouse, BratenorUserInput.Events, BratenorBurying.Burying, new string[] { "显示缺口2", "右键" });
                };
                show_three_cap.Click += (sender, e) =>
                {
                    string value = "three_cap";
                    personal_center.instance.SetValue("function_set/information/show_gap", value.ToString().ToLower(), true);
                    is_show_cap = value;
                    WeldalioBratenor.Current.SendActionExactPage(25027, PageNames.QuotationPage, BratenorInputDevice.Mouse, BratenorUserInput.Events, BratenorBurying.Burying, new string[] { "显示缺口3", "右键" });
                };
                show_four_cap.Click += (sender, e) =>
                {
                    string value = "four_cap";
                    personal_center.instance.SetValue("function_set/information/show_gap", value.ToString().ToLower(), true);
                    is_show_cap = value;
                    WeldalioBratenor.Current.SendActionExactPage(25000, PageNames.QuotationPage, BratenorInputDevice.Mouse, BratenorUserInput.Events, BratenorBurying.Burying, new string[] { "显示缺口4", "右键" });
                };
                show_five_cap.Click += (sender, e) =>
                {
                    string value = "five_cap";
                    personal_center.instance.SetValue("function_set/information/show_gap", value.ToString().ToLower(), true);
                    is_show_cap = value;
                    WeldalioBratenor.Current.SendActionExactPage(24965, PageNames.QuotationPage, BratenorInputDevice.Mouse, BratenorUserInput.Events, BratenorBurying.Burying, new string[] { "显示缺口5", "右键" });
                };
                show_hide_cap.Click += (sender, e) =>
                {
                    string value = "false";
                    personal_center.instance.SetValue("function_set/information/show_gap", value.ToString().ToLower(), true);
                    is_show_cap = value;
                    WeldalioBratenor.Current.SendActionExactPage(24881, PageNames.QuotationPage, BratenorInputDevice.Mouse, BratenorUserInput.Events, BratenorBurying.Burying, new string[] { "隐藏缺口", "右键" });
                };
                // When the submenu appears, all items are unchecked and then the one matching
                // is_show_cap is checked. An unrecognised token leaves every item unchecked.
                show_one_cap.IsVisibleChanged += (sender, e) =>
                {
                    // Every entry in item_show_cap is cast to MenuItem, so only MenuItems can be
                    // placed in that submenu.
                    foreach (MenuItem item in item_show_cap.Items)
                        item.IsChecked = false;
                    if (is_show_cap == "true")//显示1个缺口
                        show_one_cap.IsChecked = true;
                    else if (is_show_cap == "two_cap")//显示2个缺口
                        show_two_cap.IsChecked = true;
                    else if (is_show_cap == "three_cap")//显示3个缺口
                        show_three_cap.IsChecked = true;
                    else if (is_show_cap == "four_cap")//显示4个缺口
                        show_four_cap.IsChecked = true;
                    else if (is_show_cap == "five_cap")//显示5个缺口
                        show_five_cap.IsChecked = true;
                    else if (is_show_cap == "false")//隐藏缺口
                        show_hide_cap.IsChecked = true;
                };
            }
        }
    }
}
