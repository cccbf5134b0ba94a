/*
 * Builds and refreshes the title bars shown above a chart group's charts, lays out the group's
 * visual tree, and adds the axis-type entries to its context menu. The main title bar is a stack
 * of bordered horizontal rows, one per inner list of summary values. Each row ends in a collapsed
 * label that acts as a fold toggle. Each row's fold state and toggle label live in
 * dic_panel_to_bool and dic_panel_to_btn, which both the fill code and the row click handlers read
 * and write. Formula and overlap title bars are not drawn here; they are handed to the titleConfig
 * of matching child charts in chart_grid. The chosen axis type is kept in
 * ChangeAxisType.change_axis_type, persisted through personal_center and applied with set_ya,
 * followed by a redraw command.
 */
using PageNames = Weldalio.Context.Misc.PageNames;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.DataVisualization;
using Weldalio.Sdk;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Common;
using Size = System.Windows.Size;
using Point = System.Windows.Point;

namespace Weldalio.Widgets
{
    public partial class ChartGroupWidget : Widget,
                                    IChartGroup,
                                    i_jeton_control_setable,
                                    i_set_dock_grid,
                                    i_indictorKeys_settable,
                                    i_zoominable,
                                    i_can_selecteable,
                                    IChangeTrendCanldeSettable,
                                    IStatisticConfigurable,
                                    IDateTimeConfigurable,
                                    IHistroyCharting,
                                    IRelativeSecurityType,
                                    ISecuritySettable,
                                    IDoubleClick,
                                    IPeriodSettable,
                                    IChartFamilySettable,
                                    IFunctionSettable,
                                    ITradeInterface,
                                    IChartGroupConfigurable,
                                    IBTSDateReplyed,
                                    ICancelDrawWarnLine,
                                    INewThemeColorChangedInterface,
                                    ISmallWindowConfig,
                                    ISmallWindowIndicatorConfig,
                                    ITempChartGroupForMultiPeriod,
                                    IUSATradingStateSettable
    {
        #region IChartGroup 成员

        /// <summary>
        /// 根据dictionary的信息设置主图的标题栏。
        /// 如果主图标题栏没有创建好，就进行创建操作，同时设置每个指标的内容
        /// 如果主图指标数量变少了，就删掉多余的指标
        /// 如果已经创建好，就逐个修改单个指标的内容
        /// </summary>
        private void FillMainCandleBarContent(List<List<summary_value>> dic)
        {
            // With no rows to show, every existing row is removed and nothing else runs.
            if (dic.Count == 0)
            {
                title_maintitle_panel.Children.Clear();
                return;
            }

            // Rows are never removed one at a time. If the new list is shorter, every row and both
            // per-row dictionaries are dropped and rebuilt below. Example: 3 existing rows and 2
            // new lists clear everything, then the loop below adds 2 fresh rows.
            if (title_maintitle_panel.Children.Count >
                dic.Count)
            {
                title_maintitle_panel.Children.Clear();

                dic_panel_to_bool.Clear();
                dic_panel_to_btn.Clear();
            }

            // Appends rows only while the panel has fewer than needed, so afterwards panel row i
            // matches inner list i. Each row is a one-pixel Border, transparent until hovered,
            // wrapping a horizontal StackPanel that holds the cells.
            for (int i = 0; i < dic.Count; i++)
            {
                if (title_maintitle_panel.Children.Count < i + 1)
                {
                    Border row_border = new Border { BorderThickness = new Thickness(1) };
                    BorderExtension.SetBorderBrushKey(row_border, BrushKeys.Transparent);

                    // 同一条标题栏是用StackPanel
                    StackPanel row_panel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(5, 0, 5, 0) };
                    PanelExtension.SetBackgroundKey(row_panel, BrushKeys.Transparent);

                    row_border.Child = row_panel;

                    title_maintitle_panel.Children.Add(row_border);
                }
            }

            // num_row is the index of the panel row that matches the current inner list.
            int num_row = 0;
            foreach (List<summary_value> dic_item in dic)
            {
                Border br = title_maintitle_panel.Children[num_row] as Border;
                StackPanel panel = br.Child as StackPanel;
                // A row holds one TextBlock per value plus the trailing toggle label, hence Count
                // + 1. Example: a list of 3 values needs 4 children. Any mismatch, or the first
                // load, clears the row's cells, recreates them and wires its handlers.
                if (panel.Children.Count != dic_item.Count + 1 || is_first_load_main_title_bar)
                {
                    panel.Children.Clear();

                    for (int i = 0; i < dic_item.Count; i++)
                    {
                        TextBlock tb = new TextBlock();

                        TextBlockExtension.SetFontSizeKey(tb, FontKeys.Smaller);
                        tb.Margin = new Thickness(0, 0, 12, 0);

                        panel.Children.Add(tb);

                        // The second cell is clipped to 26 pixels and faded towards its right edge
                        // by the opacity mask, so a new row starts out looking folded before any
                        // fold state is applied.
                        if (i == 1)
                        {
                            tb.MaxWidth = 26;
                            tb.OpacityMask = new LinearGradientBrush
                            {
                                StartPoint = new Point(0, 0.5),
                                EndPoint = new Point(1, 0.5),
                                GradientStops = new GradientStopCollection
                                {
                                    new GradientStop
                                    {
                                        Offset = 0.6,
                                        Color = Theme.SolidColorBrushes[BrushKeys.DataUnchanged].Color
                                    },
                                    new GradientStop
                                    {
                                        Offset = 1.0,
                                        Color = Theme.SolidColorBrushes[BrushKeys.Transparent].Color
                                    }
                                }
                            };
                        }
                    }

                    // The last child is the fold toggle. It is stored per panel so the click
                    // handler and the fill loop can find it and set its Content to icon_left_main
                    // or icon_right_main.
                    Label lb_btn = new Label
                    {
                        FontSize = 16,
                        Visibility = Visibility.Collapsed
                    };
                    panel.Children.Add(lb_btn);
                    dic_panel_to_btn[panel] = lb_btn;

                    // The toggle appears on hover only when the row has more than one value, since
                    // a single value has nothing to fold. The border shows the L2 brush while the
                    // pointer is over the row.
                    br.MouseEnter += (sender, e) =>
                    {
                        if (dic_item.Count > 1)
                        {
                            lb_btn.Visibility = Visibility.Visible;
                        }

                        BorderExtension.SetBorderBrushKey(br, BrushKeys.L2);
                    };

                    // Leaving the row hides the toggle and restores the transparent border,
                    // undoing what MouseEnter set.
                    br.MouseLeave += (sender, e) =>
                    {
                        lb_btn.Visibility = Visibility.Collapsed;

                        BorderExtension.SetBorderBrushKey(br, BrushKeys.Transparent);
                    };

                    // A click anywhere in the row flips its fold state. A row with no dictionary
                    // entry counts as folded, so its first click unfolds it.
                    br.PreviewMouseLeftButtonDown += (sender, e) =>
                    {
                        if (dic_panel_to_bool.TryGetValue(panel, out bool is_row_unfold) && is_row_unfold)
                        {
                            // Indexes 1 to Count - 2 are the value cells after the first. Cell 0
                            // always stays as it is, and the last child is the toggle label, so
                            // both are skipped. Folding clips cell 1 to 26 pixels with a fade and
                            // collapses every later cell.
                            for (int i = 1; i < panel.Children.Count - 1; i++)
                            {
                                if (i == 1)
                                {
                                    (panel.Children[i] as TextBlock).MaxWidth = 26;
                                    panel.Children[i].OpacityMask = new LinearGradientBrush
                                    {
                                        StartPoint = new Point(0, 0.5),
                                        EndPoint = new Point(1, 0.5),
                                        GradientStops = new GradientStopCollection
                                        {
                                            new GradientStop
                                            {
                                                Offset = 0,
                                                Color = Theme.SolidColorBrushes[BrushKeys.DataUnchanged].Color
                                            },
                                            new GradientStop
                                            {
                                                Offset = 0.5,
                                                Color = Theme.SolidColorBrushes[BrushKeys.Transparent].Color
                                            }
                                        }
                                    };
                                }
                                else if (panel.Children[i] is TextBlock)
                                {
                                    panel.Children[i].Visibility = Visibility.Collapsed;
                                }
                            }

                            // The toggle shows icon_right_main while folded and icon_left_main
                            // while unfolded; the fill loop below uses the same pairing.
                            dic_panel_to_btn.TryGetValue((sender as Border).Child as StackPanel, out var btn);
                            btn.Content = icon_right_main();

                            dic_panel_to_bool[panel] = false;
                        }
                        else
                        {
                            // Unfolding removes the mask on cell 1, where a MaxWidth of 10000
                            // serves as no practical limit, and makes every value cell visible
                            // again.
                            for (int i = 1; i < panel.Children.Count - 1; i++)
                            {
                                if (panel.Children[i] is TextBlock)
                                {
                                    if (i == 1)
                                    {
                                        panel.Children[i].OpacityMask = null;
                                        (panel.Children[i] as TextBlock).MaxWidth = 10000;
                                    }
                                    panel.Children[i].Visibility = Visibility.Visible;
                                }
                            }

                            dic_panel_to_btn.TryGetValue((sender as Border).Child as StackPanel, out var btn);
                            btn.Content = icon_left_main();

                            dic_panel_to_bool[panel] = true;
                        }
                        // Marking the preview event handled stops the mouse-down from reaching
                        // later handlers that do not ask for handled events.
                        e.Handled = true;
                    };
                }

                // num_col counts only the values shown in the title, so it is always the index of
                // the next cell to fill. Cells left over by values with show_in_title false are
                // blanked by the loop after this one.
                int num_col = 0;
                foreach (summary_value item in dic_item)
                {
                    if (item.show_in_title)
                    {
                        Border br1 = title_maintitle_panel.Children[num_row] as Border;
                        TextBlock tb = (((StackPanel)br1.Child)).Children[num_col] as TextBlock;
                        bool is_unfold = false;
                        // On the first load, the starting fold state comes from br_title_ma: if it
                        // is visible the row starts folded, otherwise it starts unfolded. Later
                        // calls read the stored state, and a row with no entry reads as folded.
                        if (is_first_load_main_title_bar)
                        {
                            if (br_title_ma.Visibility == Visibility.Visible)
                            {
                                is_unfold = false;
                                dic_panel_to_bool[panel] = false;
                            }
                            else
                            {
                                is_unfold = true;
                                dic_panel_to_bool[panel] = true;
                            }
                        }
                        else
                        {
                            dic_panel_to_bool.TryGetValue(br1.Child as StackPanel,out is_unfold);
                        }
                        // The fold layout touches only cells after the first; cell 0 is always
                        // shown in full. This repeats, cell by cell, what the click handler does
                        // for the whole row, so a refresh keeps the state the user last chose.
                        if (num_col > 0)
                        {
                            if (is_unfold)
                            {
                                tb.Visibility = Visibility.Visible;
                                tb.OpacityMask = null;
                                tb.MaxWidth = 10000;
                                dic_panel_to_btn.TryGetValue(br1.Child as StackPanel, out var btn);
                                btn.Content = icon_left_main();
                                dic_panel_to_bool[panel] = true;
                            }
                            else
                            {
                                // While folded, cell 1 stays as a clipped, faded preview and every
                                // later cell is collapsed.
                                if (num_col == 1)
                                {
                                    tb.MaxWidth = 26;
                                    tb.OpacityMask = new LinearGradientBrush
                                    {
                                        StartPoint = new Point(0, 0.5),
                                        EndPoint = new Point(1, 0.5),
                                        GradientStops = new GradientStopCollection
                                        {
                                            new GradientStop
                                            {
                                                Offset = 0,
                                                Color = Theme.SolidColorBrushes[BrushKeys.DataUnchanged].Color
                                            },
                                            new GradientStop
                                            {
                                                Offset = 0.5,
                                                Color = Theme.SolidColorBrushes[BrushKeys.Transparent].Color
                                            }
                                        }
                                    };
                                }
                                else
                                {
                                    tb.Visibility = Visibility.Collapsed;
                                }
                                
                                dic_panel_to_btn.TryGetValue(br1.Child as StackPanel, out var btn);
                                btn.Content = icon_right_main();
                                dic_panel_to_bool[panel] = false;
                            }
                        }
                        // Setting Text clears the inlines left by the previous refresh before the
                        // new run is added.
                        tb.Text = "";
                        summary_value summary = item;
                        // Colour rule: with no custom colour, the run takes its brush from the
                        // value's resource key. If the custom colour string equals the text form
                        // of the cell's current foreground, the run simply inherits it. Otherwise
                        // the string is turned into a Brush through con and set on the run.
                        if (summary.diy_color_str.Length == 0)
                        {
                            Run r = new Run(item.displayname + item.string_value);
                            RunExtension.SetForegroundKey(r, summary.foreground_resource_key);
                            tb.Inlines.Add(r);
                        }
                        else if (tb.Foreground.ToString().Equals(summary.diy_color_str))
                        {
                            tb.Inlines.Add(new Run(item.displayname + item.string_value));
                        }
                        else
                        {
                            Brush font_color = con.ConvertFromString(summary.diy_color_str) as Brush; // 通过字符串颜色选择器
                            tb.Inlines.Add(new Run(item.displayname + item.string_value) { Foreground = font_color });
                        }
                        // A bullish or bearish mark appends a 6 by 10 arrow path after the text as
                        // an inline element. TextTrimming.None makes overflowing text clip instead
                        // of ending in an ellipsis.
                        if (item.show_mark == SeriesMark.BullishLineFilled)
                        {
                            Path path_up = Theme.Pathes.MakePath("DrawingGroup.TitleBarUpArrowRise", BrushKeys.DataRise);
                            path_up.Height = 10;
                            path_up.Width = 6;
                            path_up.Margin = new Thickness(2, 0, 0, 0);
                            tb.Inlines.Add(path_up);
                            tb.TextTrimming = TextTrimming.None;
                        }
                        else if (item.show_mark == SeriesMark.BearishLineFilled)
                        {
                            Path path_down = Theme.Pathes.MakePath("DrawingGroup.TitleBarDownArrowGreen", BrushKeys.DataFall);
                            path_down.Height = 10;
                            path_down.Width = 6;
                            path_down.Margin = new Thickness(2, 0, 0, 0);
                            tb.Inlines.Add(path_down);
                            tb.TextTrimming = TextTrimming.None;
                        }
                        num_col++;
                    }
                }
                // The first-load flag is cleared as soon as the first row is done. Only that row
                // is force-rebuilt and takes its fold state from br_title_ma; later rows in the
                // same call use their stored state.
                if (is_first_load_main_title_bar)
                {
                    is_first_load_main_title_bar = false;
                }
                // Cells from num_col onward got no value this time, for example when a value has
                // show_in_title set to false, so their old text is blanked. The toggle label fails
                // the TextBlock cast and is left alone.
                for (int i = num_col; i < panel.Children.Count; i++)
                {
                    Border br1 = title_maintitle_panel.Children[num_row] as Border;
                    if (i < ((StackPanel)br1.Child).Children.Count)
                    {
                        TextBlock tb = ((StackPanel)br1.Child).Children[i] as TextBlock;
                        if (tb != null)
                        {
                            tb.Text = string.Empty;
                        }
                    }
                }
                num_row++;
            }
        }

        /// <summary>
        /// Entry point for the main chart's title bar; FillMainCandleBarContent does all the work.
        /// </summary>
        public void FillMainFormulaTitleBarContent(List<List<summary_value>> summary_value_list)
        {
            FillMainCandleBarContent(summary_value_list);

        }

        /// <summary>
        /// 设置公式指标的标题栏内容
        /// </summary>
        public void FillFormulaTitleBarContent(string packname, List<summary_value> summary_value_list, Type series_type, TitleBarDataNotifyEventArgs notify_args = null)
        {
            // Only the first child chart whose pack is a CandleFormulaPack with the given pack
            // name is updated, because every branch that reaches it ends the loop with break. A
            // null list updates no chart.
            foreach (ChartWidget item in chart_grid.Children)
            {
                if (item != null)
                {
                    SecuritySeriesPack series_pack = item.series_pack;
                    if (series_pack is CandleFormulaPack)
                    {
                        if (summary_value_list != null && packname == series_pack.pack_name)
                        {
                            TitleBarDataNotifyEventArgs target_args= new TitleBarDataNotifyEventArgs();
                            // The notice cases write one line of text through
                            // set_Formula_title_bar_content and bypass titleConfig. Case 1 shows
                            // the first value's string, or a fixed no-data notice when the list is
                            // empty. Case 2 shows a fixed notice that the indicator is valid only
                            // on the daily period.
                            if (notify_args !=null && notify_args.index== 1)// 数据集为空的原因是没有匹配的行
                            {
                                if (summary_value_list.Count > 0)
                                {
                                    set_Formula_title_bar_content(item, series_pack.display_name, summary_value_list[0].string_value);// 标题栏的内容是summary_value设置的信号出来的内容
                                    break;
                                }
                                else
                                {
                                    set_Formula_title_bar_content(item, series_pack.display_name, "暂无该个股相关数据。");
                                    break;
                                }
                            }
                            else if (notify_args != null && notify_args.index == 2)// 数据集为空的原因是不支持该周期
                            {
                                set_Formula_title_bar_content(item, series_pack.display_name, "提示：该指标只在日线周期下有效。");
                                break;
                            }
                            // Otherwise each value is wrapped in a FieldValue under an empty key
                            // and handed to the chart's titleConfig, if the chart has one.
                            foreach (summary_value item2 in summary_value_list)
                            {
                                target_args.NoIndexListDataDic.Add(new KeyValuePair<string, FieldValue>("", new FieldValue(item2)));
                            }
                            if (item.core_chart.titleConfig != null)
                            {
                                item.core_chart.titleConfig.ApplyData(null,target_args);
                            }
                            break;
                        }
                    }
                }
            }
        }

        public void FillOverLapTitleBarContent(List<summary_value> summary_value_list, TitleBarDataNotifyEventArgs notify_args, int index, Security sec)
        {
            // Unlike the formula case, there is no break, so every child chart carrying a
            // CandlePack or TrendAndMaPack is updated. The widget's own _security is passed along
            // with the index and the overlaid security sec.
            foreach (ChartWidget item in chart_grid.Children)
            {
                if (item != null)
                {
                    SecuritySeriesPack series_pack = item.series_pack;
                    if (series_pack is CandlePack || series_pack is TrendAndMaPack)
                    {
                        if (item.core_chart.titleConfig != null)
                        {
                            item.core_chart.titleConfig.ApplyOverLapData(null, notify_args, _security, index, sec);
                        }
                    }
                }
            }
        }

        #endregion


        #region ChartWidget 成员

        #region CreateDefaultLayout(创建默认布局) 成员

        /// <summary>
        /// 创建控件默认布局
        /// </summary>
        /// <returns></returns>
        public UserControl CreateDefaultLayout()
        {
            // A new UserControl is created on each call, but the panels placed in it are the
            // widget's own fields, and root_grid becomes its content.
            UserControl ctl = new UserControl();

            ctl.SetDefaultFontConfig();

            // All three children are docked to the bottom. In a DockPanel, each later
            // bottom-docked child sits above the earlier ones, so the toggle panel ends up lowest,
            // the danmaku panel above it and the chart grid above that.
            root_panel.AddChild(toggle_panel, Dock.Bottom);

            DockPanel.SetDock(danmaku_panel, Dock.Bottom);
            root_panel.Children.Add(danmaku_panel);
            DockPanel.SetDock(parent_chart_grid, Dock.Bottom);
            root_panel.Children.Add(parent_chart_grid);

            // Children added later to the same grid cell draw on top, so the link canvas and then
            // grid_mask overlay chart_grid.
            parent_chart_grid.Children.Add(chart_grid);
            parent_chart_grid.Children.Add(grid_mask.link_canvas);
            parent_chart_grid.Children.Add(grid_mask);

            root_grid.Children.Add(root_panel);



            // summary_box is added after root_panel, so it draws over the whole layout.
            root_grid.Children.Add(summary_box);
            // The position mask and the long/short boxes exist only when this special config is
            // on. quamevikPosMask stays unset otherwise.
            if (Helpers.GetSpecialConfig(Functions.FuncRightFloatInfo))
            {
                quamevikPosMask = new ChartQuamevikPosMask(this);
                parent_chart_grid.Children.Add(quamevikPosMask);
                root_grid.Children.Add(longPositionBox);
                root_grid.Children.Add(shortPositionBox);

                // A ZIndex of 80 keeps both position boxes above root_grid siblings with a lower
                // ZIndex. Both boxes report size changes to ShowBox_SizeChanged.
                Panel.SetZIndex(longPositionBox, 80);
                Panel.SetZIndex(shortPositionBox, 80);

                longPositionBox.SizeChanged += ShowBox_SizeChanged;
                shortPositionBox.SizeChanged += ShowBox_SizeChanged;
            }

            // While _is_can_move_float is set, any change in this widget's visibility, in either
            // direction, hides summary_box. Hidden keeps its layout space, unlike Collapsed.
            this.IsVisibleChanged += (sender, e) =>
            {
                if (_is_can_move_float)
                {
                    summary_box.Visibility = System.Windows.Visibility.Hidden;
                }
            };

            ctl.Content = root_grid;

            return ctl;
        }

        #endregion



        #endregion


        #region ChartWidget 控件中的方法

        /// <summary>
        /// 添加右键菜单和点击事件
        /// </summary>
        /// <param name="item"></param>
        private void AddMenuItemToContextMenu(object item, bool IsShowInMutilPeriod, bool IsShowInMultiStockType, bool IsShowInLightWidget = false)
        {
            // For the three overlap group types, an item is dropped unless the matching flag
            // allows it; every other group type always gets the item. IsShowInLightWidget defaults
            // to false, so light widgets leave an item out unless the caller opts in. Example: an
            // OverLapMulitPeriodChart with IsShowInMutilPeriod false adds nothing.
            if ((chart_style_type == ChartGroupType.OverLapMulitPeriodChart && !IsShowInMutilPeriod)
                || (chart_style_type == ChartGroupType.OverLapMulitForTypeChart && !IsShowInMultiStockType)
             || (chart_style_type == ChartGroupType.OverLapLightWidget && !IsShowInLightWidget))
            {
                return;
            }

            // A MenuItem is forced visible before it is added; other kinds of item are added
            // unchanged.
            if (item is MenuItem)
            {
                (item as MenuItem).Visibility = System.Windows.Visibility.Visible;
            }
            base.ContextMenu.Items.Add(item);
        }

        private void AddChangeAxisToMenu()
        {
            // The parent entry is passed with both flags false, so the axis menu is left out of
            // every overlap group type. Its header and its children's headers are set from text
            // keys through set_header_text.
            MenuItem axis_type = new MenuItem();
            AddMenuItemToContextMenu(axis_type, false, false);
            axis_type.set_header_text("Charting.ChangeAxis");
            MenuItem axis_y_price = new MenuItem();
            MenuItem axis_y_percent = new MenuItem();
            MenuItem axis_y_log = new MenuItem();
            axis_y_price.set_header_text("Charting.ChangeAxis.Price");
            axis_y_percent.set_header_text("Charting.ChangeAxis.Percent");
            axis_y_log.set_header_text("Charting.ChangeAxis.Log");
            axis_type.Items.Add(axis_y_price);
            axis_type.Items.Add(axis_y_percent);
            axis_type.Items.Add(axis_y_log);
            // The check marks are refreshed from the shared ChangeAxisType.change_axis_type
            // whenever the price item's visibility changes. This happens only for a non-analysis
            // family whose _candle_navi holds a CandlePack. ArithMetic checks the log item; any
            // other value, including one matching no case, checks the price item.
            axis_y_price.IsVisibleChanged += (sender, e) =>
            {
                if (this.family != chart_family.f_analysis_chart && _candle_navi != null && _candle_navi.series_pack is CandlePack)
                {
                    if (ChangeAxisType.change_axis_type == AxisYType.Percentage.ToString())
                    {
                        axis_y_percent.IsChecked = true;
                        axis_y_price.IsChecked = false;
                        axis_y_log.IsChecked = false;
                    }
                    else if (ChangeAxisType.change_axis_type == AxisYType.ArithMetic.ToString())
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
            };
            // IsCheckable is not set, so WPF does not toggle IsChecked on click and the check
            // marks change only in this code. An already checked item therefore means its axis is
            // active, and the click returns early. Each handler then checks the three items as a
            // radio group, stores the choice globally, persists it under the function_set path,
            // applies it with set_ya, reloads drawn lines on the main window, and reports the
            // action.
            axis_y_price.Click += (sender, e) =>
            {
                if (axis_y_price.IsChecked)
                {
                    return;
                }
                axis_y_price.IsChecked = true;
                axis_y_percent.IsChecked = false;
                axis_y_log.IsChecked = false;
                ChangeAxisType.change_axis_type = AxisYType.Default.ToString();
                personal_center.instance.SetValue("function_set/axis_type/change_axis_type", AxisYType.Default.ToString(), true);
                this.set_ya(AxisYType.Default);
                ConsoleCommands.app_reload_drawline_command.command.Execute(null, System.Windows.Application.Current.MainWindow);
                WeldalioBratenor.Current.SendActionExactPage(25008, PageNames.QuotationPage, BratenorInputDevice.CID_COM_INPUT, BratenorUserInput.CID_COM_INPUT_SET, BratenorBurying.CID_COM_BURYING_CLICK, "普通坐标", "右键");
            };
            // The percentage item runs the same sequence with AxisYType.Percentage.
            axis_y_percent.Click += (sender, e) =>
            {
                if (axis_y_percent.IsChecked)
                {
                    return;
                }
                axis_y_percent.IsChecked = true;
                axis_y_price.IsChecked = false;
                axis_y_log.IsChecked = false;
                ChangeAxisType.change_axis_type = AxisYType.Percentage.ToString();
                personal_center.instance.SetValue("function_set/axis_type/change_axis_type", AxisYType.Percentage.ToString(), true);
                this.set_ya(AxisYType.Percentage);
                ConsoleCommands.app_reload_drawline_command.command.Execute(null, System.Windows.Application.Current.MainWindow);
                WeldalioBratenor.Current.SendActionExactPage(25022, PageNames.QuotationPage, BratenorInputDevice.CID_COM_INPUT, BratenorUserInput.CID_COM_INPUT_SET, BratenorBurying.CID_COM_BURYING_CLICK, "百分比坐标", "右键");
            };
            // The log item stores and applies AxisYType.ArithMetic, the same value that the
            // visibility handler maps back to this item.
            axis_y_log.Click += (sender, e) =>
            {
                if (axis_y_log.IsChecked)
                {
                    return;
                }
                axis_y_price.IsChecked = false;
                axis_y_log.IsChecked = true;
                axis_y_percent.IsChecked = false;
                ChangeAxisType.change_axis_type = AxisYType.ArithMetic.ToString();
                personal_center.instance.SetValue("function_set/axis_type/change_axis_type", AxisYType.ArithMetic.ToString(), true);
                this.set_ya(AxisYType.ArithMetic);
                ConsoleCommands.app_reload_drawline_command.command.Execute(null, System.Windows.Application.Current.MainWindow);
                WeldalioBratenor.Current.SendActionExactPage(24993, PageNames.QuotationPage, BratenorInputDevice.CID_COM_INPUT, BratenorUserInput.CID_COM_INPUT_SET, BratenorBurying.CID_COM_BURYING_CLICK, "对数坐标", "右键");
            };
        }

    
        #endregion
    }
}
