/*
 * Builds the indicator sub-charts of a chart group and the toggle buttons that show and hide them.
 * add_chart either creates a toggle button whose first check calls SetButtonPack, or calls
 * SetButtonPack at once when no button is wanted. SetButtonPack creates a ChartWidget, loads its
 * series pack, gives it a new star-sized row in chart_grid and wires its settings, edit, delete
 * and double-click behaviour. The button handlers, the double-click expansion and
 * reset_indicator_row_height all share the chart_grid row heights, dic_Button_to_ChartNavi,
 * list_all_not_main_toggle_btn and is_expanding_indicator. ShowFuncEditor opens the formula
 * editor, and OnJiheAreaClick switches the jihe area width on every chart in the grid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Service;
using Weldalio.Sdk.Controls;
using Weldalio.Core;
using System.Windows.Controls.Primitives;
using Module.Charting;
using Newtonsoft.Json.Linq;
using System;
using System.Drawing;
using System.Windows.Media;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using Microsoft.Win32;
using Weldalio.UI.Controls;

namespace Module.Charting
{
    public partial class chart_group_Widget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable,
        IChartFamilySettable, IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable
        , IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable
        ,IWeekEventListenerNode
    {
        /// <summary>
        /// Gives only indicator packs the index-style title bar; trend, volume and candle packs
        /// keep the title bar they already have.
        /// </summary>
        private void SetTiitleBarStyle(ChartWidget chart_navi)
        {
            if (!(chart_navi.series_pack is TrendAndMaPack) && !(chart_navi.series_pack is VolumePack) && !(chart_navi.series_pack is CandlePack))
            {
                // The same TitleBarConfig instance is both shown in the top bar and stored as
                // titleConfig, so both refer to one object.
                TitleBarConfig type = new TitleBarConfig();
                type.FieldConfigList = TitleConfigStyle.index;
                chart_navi.core_chart.top_bar.Content = type;
                chart_navi.core_chart.titleConfig = type;
            }
        }
        private ComboBox MakeIndexCombox()
        {
            // Builds a focus-less combo box listing the fixed indicator names in display order,
            // with font and brush set through resource keys.
            System.Windows.Controls.ComboBox IndexSetComboxBottom = new System.Windows.Controls.ComboBox { VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center };
            IndexSetComboxBottom.SetFontSizeKey("FontSize.Smallest");
            IndexSetComboxBottom.SetForegroundKey("Brush.IndexSetCombox");
            AddComboxItem(IndexSetComboxBottom, "成交量"); AddComboxItem(IndexSetComboxBottom, "MACD"); AddComboxItem(IndexSetComboxBottom, "KDJ");
            AddComboxItem(IndexSetComboxBottom, "主力"); AddComboxItem(IndexSetComboxBottom, "RSI"); AddComboxItem(IndexSetComboxBottom, "BIAS");
            AddComboxItem(IndexSetComboxBottom, "W&R"); AddComboxItem(IndexSetComboxBottom, "ASI"); AddComboxItem(IndexSetComboxBottom, "VR");
            AddComboxItem(IndexSetComboxBottom, "CCI"); AddComboxItem(IndexSetComboxBottom, "DMI");

            IndexSetComboxBottom.IsVisibleChanged += new DependencyPropertyChangedEventHandler((sender, e) =>
           {

           });
            // Taking the combo box out of focus keeps keyboard input with the chart.
            IndexSetComboxBottom.Focusable = false;
            return IndexSetComboxBottom;
        }

        /// <summary>
        /// Makes a chart's delete button act as an uncheck of its toggle button, so removal goes
        /// through the same Unchecked handler that hides the row.
        /// </summary>
        private void SetDeleteButton(ChartWidget chart_navi, IconToggleButton toggle_button)
        {
            if (chart_navi.core_chart.del_button != null)
            {
                if (chart_navi.series_pack is VolumePack)
                {
                    // The top panel of a volume chart is hidden but keeps its space in the layout,
                    // since Hidden does not collapse it.
                    chart_navi.core_chart.top_panel.Visibility = System.Windows.Visibility.Hidden;
                }
                chart_navi.core_chart.del_button.Width = 16;
                chart_navi.core_chart.del_button.Height = 16;

                chart_navi.core_chart.del_button.MouseDown += (sender, e) =>
                {
                    // IsChecked is a nullable bool, so only a true state is turned off; a null or
                    // false state is left alone.
                    if (toggle_button.IsChecked == true)
                    {
                        toggle_button.IsChecked = false;

                    }
                };
            }
        }

        /// <summary>
        /// Creates one indicator chart and appends it as the next row of chart_grid. It must run
        /// once per chart: each call adds a grid row and a child.
        /// </summary>
        private void SetButtonPack(string key, GroupGather gather, ToggleButton btn, bool visible = true, bool need_tag = true, bool need_set_button = true)
        {
            //显示部分
            ChartWidget chart_navi = ModuleHost.GetViewableModule(InternalKeys.Charting).CreateWidget() as ChartWidget;
            //在这里设置上需要用的Mask
            chart_navi.set_mask(grid_mask);
            // The chart gets the group's current family and group_id; the security is assigned to
            // the pack just below, before the pack is added to the gather and loaded.
            chart_navi.set_series_pack(key, _family, false, group_id, BasicChartType.index);

            if (btn != null)
            {
                // The map lets the toggle handlers find this chart later when they save its on/off
                // state.
                dic_Button_to_ChartNavi[btn] = chart_navi;
                SetDeleteButton(chart_navi, btn as IconToggleButton);
            }

            chart_navi.series_pack.security = _security;
            // Registers the pack with the gather so it is handled together with the group's other
            // series.
            gather.all_other_serise.Add(chart_navi.series_pack);

            if (key == "candle_volume_pack")
            {
                chart_navi.core_chart.top_bar.SetForegroundKey("Brush.SecurityName");
            }

            // The widget's Name is taken from the pack name; find_chart in the toggle handlers is
            // given the button's Name, which add_chart took from key_to_pack_name.
            chart_navi.Name = chart_navi.series_pack.pack_name;
            chart_navi.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            // The dock value applies only when the widget sits in a DockPanel; inside chart_grid
            // its place comes from Grid.SetRow.
            chart_navi.SetValue(DockPanel.DockProperty, Dock.Bottom);

            SetTiitleBarStyle(chart_navi);

            // First double-click handler: does nothing in the four-chart layout, otherwise sends a
            // K-line or time-share action depending on the group's family.
            chart_navi.MouseDoubleClick += new MouseButtonEventHandler((sender, e) =>
            {
                if (chart_style_type == ChartGroupType.four_chart)
                {
                    return;
                }
                if (family == chart_family.candle)
                {
                    // For candle charts the double-click action runs only in a quotation chart
                    // group; time-share charts send their action in any group.
                    if (is_quotation_chart_group)
                    {
                        on_candle_double_click(chart_navi, e);
                        Bratenor.Current.SendAction(_security.market.ToString(), _security.code.ToString(), "K线图.content", Bratenor.input_mode_type.按钮操作, "");
                    }
                }
                else
                {
                    Bratenor.Current.SendAction(_security.market.ToString(), _security.code.ToString(), "分时图.content", Bratenor.input_mode_type.按钮操作, "");
                }
            });

            // The row count before adding equals the index the new row will get, so it doubles as
            // the row number for Grid.SetRow below.
            int children_count = chart_grid.RowDefinitions.Count;

            //创建一个新的行
            RowDefinition row_def_navi_2 = new RowDefinition();

            // The first row (the main chart) gets 8* and each later row 3*. For example, a main
            // chart and two visible indicators share the space 8:3:3, so the main chart gets 8/14
            // of it.
            if (children_count == 0)
            {
                row_def_navi_2.Height = new GridLength(8, GridUnitType.Star);
            }
            else
            {
                row_def_navi_2.Height = new GridLength(3, GridUnitType.Star);
            }

            // A chart created hidden gets an Auto row, which takes up no space while the chart is
            // hidden.
            if (!visible)
            {
                row_def_navi_2.Height = GridLength.Auto;
            }

            chart_grid.RowDefinitions.Add(row_def_navi_2);

            //设置了这里之后才知道当前的chartNavi在第几行
            Grid.SetRow(chart_navi, children_count);
            chart_grid.Children.Add(chart_navi);

            // Parameters are loaded only after the chart is in the grid and its row is set.
            chart_navi.series_pack.load_param(true);

            // Settings and edit buttons are styled and wired only when asked; the mouse enter and
            // leave handlers below still show and hide edit_button either way.
            if (need_set_button)
            {
                chart_navi.core_chart.set_button.Visibility = Visibility.Visible;
                chart_navi.core_chart.set_button.Width = 16;
                chart_navi.core_chart.set_button.Height = 16;
                chart_navi.core_chart.set_button.Content = new WeldalioIcon("DrawingGroup.Settings");
                chart_navi.core_chart.set_button.SetValue(DockPanel.DockProperty, Dock.Right);

                // Connects the pack's settings dialog to the settings button that was just made
                // visible.
                chart_navi.series_pack.bind_setting_dialog();
                //设置hevoicon
                chart_navi.core_chart.edit_button.Width = 16;
                chart_navi.core_chart.edit_button.Height = 16;
                chart_navi.core_chart.edit_button.Content = new WeldalioIcon("DrawingGroup.EditWrite");
                chart_navi.core_chart.edit_button.SetValue(DockPanel.DockProperty, Dock.Right);
                // Pressing the edit button opens the modal formula editor through ShowFuncEditor.
                chart_navi.core_chart.edit_button.MouseLeftButtonDown += ShowFuncEditor;
            }
            //编辑按钮 
            chart_navi.MouseEnter += new MouseEventHandler((sender, e) =>
            {
                chart_navi.core_chart.edit_button.Visibility = Visibility.Visible;
            });
            chart_navi.MouseLeave += new MouseEventHandler((sender, e) =>
            {
                chart_navi.core_chart.edit_button.Visibility = Visibility.Hidden;
            });
            //双击事件
            chart_navi.MouseDoubleClick += new MouseButtonEventHandler((sender, e) =>
            {
                //走势图与k线不放大
                if (chart_navi.series_pack is TrendAndMaPack || chart_navi.series_pack is CandlePack)
                {
                    return;
                }

                // The flag is shared by all indicators, so double-clicking any indicator while one
                // is enlarged restores the normal layout rather than enlarging the second one.
                is_expanding_indicator = !is_expanding_indicator;
                if (is_expanding_indicator)
                {
                    //如果是放大，其它的chartnavi需要隐藏
                    foreach (ChartWidget child_chart_navi in chart_grid.Children)
                    {
                        if (!(child_chart_navi.series_pack is TrendAndMaPack) && !(child_chart_navi.series_pack is CandlePack))
                        {
                            // Only visible indicator charts are hidden; main charts stay visible,
                            // and charts that are already hidden stay hidden.
                            if (child_chart_navi.Visibility == Visibility.Visible
                                && child_chart_navi != chart_navi)
                                child_chart_navi.Visibility = Visibility.Hidden;
                        }
                    }
                    //先记录需要放大的行的位置，然后把其它行高设为自动,放大行的高度*3
                    int cur_open_toggle_button_count = 0;
                    // Counts checked indicator buttons to size the enlarged row. For example, with
                    // three checked the enlarged row becomes 9* while every other indicator row
                    // becomes Auto.
                    foreach (IconToggleButton child_toggle_btn in list_all_not_main_toggle_btn)
                    {
                        if (child_toggle_btn.IsChecked.Value)
                        {
                            cur_open_toggle_button_count++;
                        }
                    }
                    int indicator_row_index = Grid.GetRow(chart_navi);
                    // The loop starts at row 1, so row 0 (the main chart) keeps its 8* height and
                    // shares the space with the enlarged row.
                    for (int i = 1; i < chart_grid.RowDefinitions.Count; i++)
                    {
                        if (indicator_row_index == i)
                        {
                            chart_grid.RowDefinitions[i].Height = new GridLength(3 * cur_open_toggle_button_count, GridUnitType.Star);
                        }
                        else
                        {
                            chart_grid.RowDefinitions[i].Height = GridLength.Auto;
                        }
                    }
                }
                else
                {
                    reset_indicator_row_height();
                }
                // Runs after every change to the rows so the time axis display follows the new set
                // of visible charts.
                auto_set_the_time_axis_display();
            });
        }
        //公式编辑器
        public void ShowFuncEditor(object sender, MouseButtonEventArgs e)
        {
            // Opens the formula editor in a fixed 900 by 800 window centred on screen, owned by
            // the main window and kept off the taskbar.
            WeldalioWindow module_window = new WeldalioWindow(true, false);
            FuncEditor func_editor = new FuncEditor();
            module_window.Content = func_editor;
            module_window.Width = 900;
            module_window.Height = 800;
            module_window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            module_window.Owner = System.Windows.Application.Current.MainWindow;
            module_window.ShowInTaskbar = false;
            // Title, border and resize mode are set in Loaded, after the window's template,
            // including CaptionBar, has been built.
            module_window.Loaded += (sender2, e2) =>
            {
                module_window.ResizeMode = System.Windows.ResizeMode.CanResize;
                module_window.title = "远航公式编辑器";
                module_window.SetTitleContent("远航公式编辑器");
                module_window.BorderThickness = new Thickness(1);
                module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
            };
            module_window.ShowDialogWithLayer();
            // Runs after ShowDialogWithLayer returns and passes the editor's added and removed
            // indicator keys to AddIndicatorKeys.
            AddIndicatorKeys(func_editor.IndicatorKeys, func_editor.RemoveIndicatorKeys);
        }



        public IconToggleButton add_chart(string key, GroupGather gather, bool visible = true, bool need_tag = true, bool need_set_button = true)
        {
            // Uses the InLayout widget group when the caller gives none.
            return add_chart(key, gather, WidgetGroups.InLayout, visible, need_tag, need_set_button);
        }

        /// <summary>
        /// Returns the new toggle button, or null when need_tag is false. In that case the chart is
        /// built at once with no button attached.
        /// </summary>
        public IconToggleButton add_chart(string key, GroupGather gather, WidgetGroup group, bool visible = true, bool need_tag = true, bool need_set_button = true)
        {
            if (need_tag)
            {

                // The button starts checked when the chart is meant to be visible; the chart
                // itself is built only when Checked fires.
                IconToggleButton toggle_button = new IconToggleButton
                {
                    IsChecked = visible,
                    Margin = new Thickness(3, 0, 0, 0)
                };

                //用于初始化的时候切换指标使用
                string tag;
                // Keys missing from key_to_pack_name leave the button unnamed and tag null, so
                // find_chart later gets an empty name and none of the adorner cases below match.
                if (key_to_pack_name.TryGetValue(key, out tag))
                {
                    toggle_button.Name = tag;
                }
                //用于界面显示
                string show_tag;
                if (key_to_display_name.TryGetValue(key, out show_tag))
                {
                    toggle_button.Text = show_tag;
                }

                toggle_button.SetFontSizeKey("FontSize.Smallest");
                toggle_button.SetValue(DockPanel.DockProperty, Dock.Left);

                // Captured by this button's handlers only, so each button builds its chart on its
                // first check and reuses it after that.
                bool has_set_pack = false;
                //绑定事件
                toggle_button.Checked += (s, e) =>
                 {
                     if (!has_set_pack)
                     {
                         // On later checks the chart already exists and is only shown again
                         // through find_chart.
                         SetButtonPack(key,gather, s as ToggleButton, visible, need_tag, need_set_button);
                         has_set_pack = true;
                     }

                     // Actions are sent only when the mouse is over the button, so a check made in
                     // code, for example during layout restore, sends nothing.
                     if (toggle_button.IsMouseOver)
                     {
                         Bratenor.Current.SendAction("", "", "指标条.open", Bratenor.input_mode_type.成功,
                             (s as ToggleButton).Name);
                     }
                     // Any enlarged indicator is first returned to normal heights so the new row
                     // sizes against an ordinary layout.
                     if (is_expanding_indicator)
                     {
                         reset_indicator_row_height();
                         is_expanding_indicator = false;
                     }

                     //加个限制，如果是超过上限应该不让它加，并且应该把按钮变回去
                     if (get_cur_open_toggle_button_count() > max_open_toggle_button_count)
                     {
                         toggle_button.IsChecked = false;
                         show_tip("指标叠加已达上限!");
                         return;
                     }

                     //记录指标叠加功能点
                     if (toggle_button.IsMouseOver)
                         WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.IndexUnknown, BratenorUserInput.IndexUnknown, BratenorBurying.IndexUnknown, new string[] { (s as ToggleButton).Name, "指标" });

                     UIElement jihe_chart = find_chart((s as ToggleButton).Name);
                     int row_of_jihe = Grid.GetRow(jihe_chart);
                     // A shown indicator always gets 3*, the same share a new indicator row gets
                     // in SetButtonPack.
                     chart_grid.RowDefinitions[row_of_jihe].Height = new GridLength(3, GridUnitType.Star);
                     jihe_chart.Visibility = Visibility.Visible;

                     auto_set_the_time_axis_display();
                     // On/off state is saved only after the first initialisation and not in the
                     // three-chart layout, so restoring a layout does not write back what it
                     // reads.
                     if (!is_first_init && chart_style_type != ChartGroupType.tri_chart)
                     {
                         ChartWidget chart_widget;
                         if (dic_Button_to_ChartNavi.TryGetValue((s as ToggleButton), out chart_widget))
                         {
                             if (chart_widget.series_pack.family == chart_family.time_shearing)
                             {
                                 // The state is stored under this page's trend_index or
                                 // candle_index path and keyed by the pack's display name; packs
                                 // of other families are not saved.
                                 personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/trend_index", chart_widget.series_pack.display_name, "true");
                             }
                             else if (chart_widget.series_pack.family == chart_family.candle)
                             {
                                 personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/candle_index", chart_widget.series_pack.display_name, "true");
                             }
                         }
                     }
                 };
                toggle_button.Unchecked += (s, e) =>
                {
                    // Unchecking also ends any enlargement first, so the remaining rows are
                    // recomputed from normal heights.
                    if (is_expanding_indicator)
                    {
                        reset_indicator_row_height();
                        is_expanding_indicator = false;
                    }
                    UIElement jihe_chart = find_chart((s as ToggleButton).Name);

                    jihe_chart.Visibility = Visibility.Hidden;
                    int row_of_jihe = Grid.GetRow(jihe_chart);
                    // Hidden charts get Auto rows and take up no space, matching the row a chart
                    // receives when it is created invisible.
                    chart_grid.RowDefinitions[row_of_jihe].Height = GridLength.Auto;

                    auto_set_the_time_axis_display();

                    // Name here is this group widget's own Name; without one, the unchecked state
                    // is not saved.
                    if (String.IsNullOrEmpty(Name)) return;

                    if (!is_first_init && chart_style_type != ChartGroupType.tri_chart)
                    {
                        ChartWidget chart_widget;
                        if (dic_Button_to_ChartNavi.TryGetValue((s as ToggleButton), out chart_widget))
                        {
                            if (chart_widget.series_pack.family == chart_family.time_shearing)
                            {
                                personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/trend_index", chart_widget.series_pack.display_name, "false");
                            }
                            else if (chart_widget.series_pack.family == chart_family.candle)
                            {
                                personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/candle_index", chart_widget.series_pack.display_name, "false");
                            }
                        }
                    }

                };

                // In quotation mode three specific indicator buttons get an adorner while they are
                // visible, and it is removed again when they are hidden.
                if (is_in_quotation == true)
                {
                    if (tag == "成交对比")
                    {
                        toggle_button.IsVisibleChanged += (s1, e1) =>
                        {
                            if ((bool)e1.NewValue == true)
                                set_adorner("成交对比", toggle_button);
                            else
                                set_has_adorner(toggle_button, false);
                        };

                    }
                    if (tag == "资金抄底")
                    {
                        toggle_button.IsVisibleChanged += (s1, e1) =>
                        {
                            if ((bool)e1.NewValue == true)
                                set_adorner("资金抄底", toggle_button);
                            else
                                set_has_adorner(toggle_button, false);
                        };
                    }
                    if (tag == "资金仓位")
                    {
                        toggle_button.IsVisibleChanged += (s1, e1) =>
                        {
                            if ((bool)e1.NewValue == true)
                                set_adorner("资金仓位", toggle_button);
                            else
                                set_has_adorner(toggle_button, false);
                        };
                    }
                }

                // The button goes into toggle_panel and into the list that the limit check and the
                // enlargement count read.
                toggle_panel.Children.Add(toggle_button);
                list_all_not_main_toggle_btn.Add(toggle_button);

                return toggle_button;
            }
            else
            {
                // Without a button the chart is built right away with a null button, so it has no
                // delete wiring and no map entry, and its state is never saved.
                SetButtonPack(key,gather, null, visible, need_tag, need_set_button);
                return null;
            }
        }

        /// <summary>
        /// 这点根据屏蔽快捷键的要求，在某些情况下不需要生成ToggleButton,将这部分放到外围，这个函数主要给键盘调用
        /// 如果真正生成roodleButton使用add_chart(string,bool,bool,bool)
        /// </summary>
        public IconToggleButton add_chart(ChartWidget chart_navi, bool visible = true, bool need_tag = true, bool need_set_button = true)
        {
            // Uses the InLayout widget group, as the string-key overload does.
            return add_chart(chart_navi, WidgetGroups.InLayout, visible, need_tag, need_set_button);
        }

        /// <summary>
        /// 在宽、窄两种几何区域宽度之间切换，并应用到所有图
        /// </summary>
        /// <param name="chart_navi"></param>
        private void OnJiheAreaClick(ChartWidget chart_navi,bool reset=false)
        {
            //记录下大小
            double origin = chart_navi.series_pack.parent_canvas.jihe_area.Width;
            // Widths under 100 switch to 250, and anything else switches to 50. For example 50
            // becomes 250 and 250 becomes 50; reset always forces 50.
            double temp = origin;
            if (temp < 100)
            {
                temp = 250;
            }
            else
            {
                temp = 50;
            }

            if (reset)
            {
                temp = 50;
            }

            // Every chart in the grid gets the same width, so all charts line up; like the
            // double-click handler, this cast requires every child to be a ChartWidget.
            foreach (ChartWidget navi in chart_grid.Children)
            {
                navi.series_pack.parent_canvas.jihe_area = new System.Windows.Rect(0, 0, temp, 0);

                // Trend charts restart their data feed after the width change so their data is
                // loaded again.
                if (navi.series_pack is TrendAndMaPack)
                {
                    //重载数据
                    (navi.series_pack as TrendAndMaPack).StartDataFeed();
                }
            }
        }
    }
}
