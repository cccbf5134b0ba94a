/*
 * Builds and manages the stacked charts of a chart group: each chart gets its own row in
 * chart_grid and, optionally, a toggle button in toggle_panel that shows or hides it.
 * add_main_chart places a ChartWidget directly, while add_index_chart only creates the button and
 * defers building the pack through SetButtonPack until the button is first checked. The toggle
 * handlers share row heights, the is_expanding_indicator flag and the open-button limit, and save
 * each button's state to personal_center under the page name. Double-clicks either expand one
 * indicator row, resize the jihe areas of every chart, or raise WeldalioDoubleClick.
 * ShowFuncEditor opens a single reusable formula editor window built from the registered buttons.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using Weldalio.UI.Controls;
using Weldalio.UI;

namespace Weldalio.Widgets {
    public partial class chart_group_Widget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IProductTypeSettable, IWeekEventListenerNode {

        /// <summary>
        /// Opens the formula editor window. The window and its handlers are created once; later
        /// calls only show the cached module_window again, so the pack lists below reflect the
        /// buttons that existed when the window was first built.
        /// </summary>
        public void ShowFuncEditor(object sender, MouseButtonEventArgs e) {
            if (module_window != null) {
                module_window.ShowDialogWithLayer();
                return;
            }
            module_window = new WeldalioWindow(true, false);
            // Each button's Tag holds the key passed to the add methods. A pack counts as System
            // when its name is in list_system_packname and as User otherwise; this list is built
            // from list_all_main_toggle_btn and the next from list_all_not_main_toggle_btn.
            List<PackInfo> wanghangList = new List<PackInfo>();
            foreach (IconToggleButton toggle_button in list_all_main_toggle_btn) {
                string pack_name = toggle_button.Tag.ToString();
                wanghangList.Add(new PackInfo(pack_name, list_system_packname.Contains(pack_name) ? WeldalioExpanderItemType.System : WeldalioExpanderItemType.User));
            }
            List<PackInfo> mainAndTrendIndexList = new List<PackInfo>();
            foreach (IconToggleButton toggle_button in list_all_not_main_toggle_btn) {
                string pack_name = toggle_button.Tag.ToString();
                mainAndTrendIndexList.Add(new PackInfo(pack_name, list_system_packname.Contains(pack_name) ? WeldalioExpanderItemType.System : WeldalioExpanderItemType.User));
            }
            // The editor is cached apart from the window and keeps its state across openings.
            if (_funcEditor == null) {

                _funcEditor = new FuncEditor(page_name, wanghangList, mainAndTrendIndexList, this);
            }

            module_window.Content = _funcEditor;
            module_window.Width = 900;
            module_window.Height = 720;
            module_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            module_window.Owner = Application.Current.MainWindow;
            module_window.Loaded += (object sender2, RoutedEventArgs e2) => {
                module_window.ResizeMode = ResizeMode.CanResize;
                module_window.Title = "远航公式编辑器";
                module_window.SetTitleContent("远航公式编辑器");
                module_window.BorderThickness = new Thickness(1);
                module_window.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
                module_window.MinimizeButton.Visibility = Visibility.Collapsed;
            };
            // Keeps the window at 900 x 720 or larger: a resize below either bound is pushed back
            // to that bound, e.g. a drag to 700 wide resets Width to 900.
            module_window.SizeChanged += (object s1, SizeChangedEventArgs e1) => {
                if (e1.NewSize.Width < 900) module_window.Width = 900;
                if (e1.NewSize.Height < 720) module_window.Height = 720;
            };
            // Closing is always cancelled so the window can be reused. It is only hidden when
            // CheckHasUnSave returns true; otherwise it stays open.
            module_window.Closing += (object sender2, System.ComponentModel.CancelEventArgs e2) => {
                e2.Cancel = true;
                if (!_funcEditor.CheckHasUnSave()) return;
                module_window.HideLayer();
                module_window.Hide();
            };

            WeldalioBratenor.Current.SendActionInPage(24968, BratenorInputDevice.Mouse, BratenorUserInput.Single
             , BratenorBurying.Expose, new string[] { "指标管理", "显示" });
            module_window.ShowDialogWithLayer();

        }

        /// <summary>
        /// Public entry for add_index_chart, always using WidgetGroups.InLayout.
        /// </summary>
        public IconToggleButton AddIndexChart(string key, GroupGather gather, bool visible = true, bool need_tag = true, bool need_set_button = true) {
            return add_index_chart(key, gather, WidgetGroups.InLayout, visible, need_tag, need_set_button);
        }

        /// <summary>
        /// Registers an indicator by key. With need_tag the method returns a new toggle button
        /// whose chart is built lazily on the first Checked event; without it SetButtonPack runs at
        /// once with no button and the method returns null.
        /// </summary>
        public IconToggleButton add_index_chart(string key, GroupGather gather, WidgetGroup group, bool visible = true, bool need_tag = true, bool need_set_button = true) {
            if (need_tag) {
                var toggle_button = new IconToggleButton() { Margin = new Thickness(2, 0, 0, 0) };
                string localName = "";
                // TryGetValue sets localName to null when the key is missing, and the indexer
                // assignment below then writes that result back under key, adding the key if it
                // was absent.
                if (system_variable_instance.instance.DicKeyToPackName.TryGetValue(key, out localName)) {
                    toggle_button.Name = localName;
                }

                string display_name = "";
                if (system_variable_instance.instance.key_to_display_name.TryGetValue(key, out display_name)) {
                    toggle_button.Text = display_name;
                }
                toggle_button.Tag = key;
                system_variable_instance.instance.DicKeyToPackName[key] = localName;
                toggle_button.SetFontSizeKey(FontKeys.Smallest);
                DockPanel.SetDock(toggle_button, Dock.Left);
                // Captured per button so that SetButtonPack runs only on the first Checked event
                // of this button, not on every check.
                bool has_set_pack = false;
                // IsChecked is assigned before the handlers are attached, so this initial value
                // raises no Checked event and builds no pack.
                toggle_button.IsChecked = visible;
                toggle_button.Checked += (object sender, RoutedEventArgs e) => {
                    // is_aotu_checked suppresses exactly one Checked event: the flag is consumed
                    // and the handler does nothing else.
                    if (is_aotu_checked) {
                        is_aotu_checked = false;
                        return;
                    }
                    if (has_set_pack == false) {
                        SetButtonPack(key, gather, sender as ToggleButton, visible, need_tag, need_set_button);
                        has_set_pack = true;
                    }
                    // An expanded indicator view is undone first, so the row layout below starts
                    // from the normal heights.
                    if (is_expanding_indicator) {
                        reset_indicator_row_height();
                        is_expanding_indicator = false;
                    }
                    // Over the limit the check is undone, which also runs the Unchecked handler
                    // and collapses the chart again. The tip only appears when the user caused the
                    // check, by pointer or menu button.
                    if (get_cur_open_toggle_button_count() > max_open_toggle_button_count) {
                        toggle_button.IsChecked = false;
                        if (toggle_button.IsMouseOver || toggle_button.is_menu_button_clicked)
                            show_tip("指标叠加已达上限!");
                        return;
                    }
                    if (toggle_button.IsMouseOver) {
                        WeldalioBratenor.Current.SendActionInPage(24874, BratenorInputDevice.Mouse, BratenorUserInput.Single, BratenorBurying.Expose, new string[] { (sender as ToggleButton).Name, "指标" });
                    }
                    // Moves the checked chart to the last row so newly opened indicators appear at
                    // the bottom. Example with rows 0 to 3 and the chart at row 1: after removal,
                    // row 2 becomes 1 and row 3 becomes 2, then the chart is placed at row 3.
                    var content = find_chart((sender as ToggleButton).Name);
                    int row_index = Grid.GetRow(content);
                    chart_grid.Children.Remove(content);
                    foreach (UIElement con in chart_grid.Children) {
                        int row = Grid.GetRow(con);
                        if (row_index < row)
                            Grid.SetRow(con, row - 1);
                        else
                            Grid.SetRow(con, row);
                    }
                    // maxRow is the last row definition, which the children shifted up above have
                    // just vacated.
                    int maxRow = chart_grid.RowDefinitions.Count - 1;
                    Grid.SetRow(content, maxRow);
                    chart_grid.Children.Add(content);
                    chart_grid.RowDefinitions[maxRow].Height = new GridLength(3, GridUnitType.Star);
                    content.Visibility = Visibility.Visible;
                    // Row 0 is skipped so the first chart keeps the 8* height given in
                    // add_main_chart; every other row is 3* when its chart is visible and Auto
                    // when collapsed.
                    foreach (UIElement con in chart_grid.Children) {

                        int row = Grid.GetRow(con);
                        if (row != 0) {
                            chart_grid.RowDefinitions[row].Height = (con.Visibility == Visibility.Visible) ? new GridLength(3, GridUnitType.Star) : GridLength.Auto;
                        }

                    }

                    auto_set_the_time_axis_display();

                    ChartWidget navi;
                    // Button state is saved under trend_index or candle_index by display name, but
                    // not during the first initialisation or for the K线专用 group type, and only for
                    // Trend and Candle packs.
                    if (!is_first_init && chart_style_type != ChartGroupType.K线专用) {
                        if (dic_Button_to_ChartNavi.TryGetValue(sender as ToggleButton, out navi)) {
                            if (navi.series_pack.family == chart_family.Trend) {
                                personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/trend_index", navi.series_pack.display_name, "true");
                            } else if (navi.series_pack.family == chart_family.Candle) {
                                personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/candle_index", navi.series_pack.display_name, "true");
                            }
                        }
                    }
                };
                // Hiding collapses the chart and sizes its row to Auto so the remaining star rows
                // share the space.
                toggle_button.Unchecked += (object sender, RoutedEventArgs e) => {
                    if (is_expanding_indicator) {
                        reset_indicator_row_height();
                        is_expanding_indicator = false;
                    }
                    var content = find_chart((sender as ToggleButton).Name);
                    if (content == null) return;
                    content.Visibility = Visibility.Collapsed;
                    int row = Grid.GetRow(content);
                    chart_grid.RowDefinitions[row].Height = GridLength.Auto;
                    auto_set_the_time_axis_display();
                    // Name here is this group widget's own Name; when it is empty the flagging of
                    // the candle pack and the state saving below are skipped.
                    if (string.IsNullOrEmpty(Name)) {
                        return;
                    }
                    if (_candle_navi != null) {
                        (_candle_navi.series_pack as CandlePack).is_uncheck_button = true;
                    }
                    ChartWidget navi;
                    if (!is_first_init && chart_style_type != ChartGroupType.K线专用) {
                        if (dic_Button_to_ChartNavi.TryGetValue(sender as ToggleButton, out navi)) {
                            if (navi.series_pack.family == chart_family.Trend) {
                                personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/trend_index", navi.series_pack.display_name, "false");
                            } else if (navi.series_pack.family == chart_family.Candle) {
                                personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/candle_index", navi.series_pack.display_name, "false");
                            }
                        }
                    }
                };

                // In quotation mode, three pack names get an adorner while their button is
                // visible, and the adorner flag is cleared when the button is hidden.
                if (is_in_quotation) {
                    if (localName == "成交对比") {
                        toggle_button.IsVisibleChanged += (object s1, DependencyPropertyChangedEventArgs e1) => {
                            if ((bool)e1.NewValue) {
                                set_adorner("成交对比", toggle_button);
                            } else {
                                set_has_adorner(toggle_button, false);
                            }
                        };

                    } else if (localName == "资金抄底") {
                        toggle_button.IsVisibleChanged += (object s1, DependencyPropertyChangedEventArgs e1) => {
                            if ((bool)e1.NewValue) {
                                set_adorner("资金抄底", toggle_button);
                            } else {
                                set_has_adorner(toggle_button, false);
                            }
                        };
                    } else if (localName == "资金仓位") {
                        toggle_button.IsVisibleChanged += (object s1, DependencyPropertyChangedEventArgs e1) => {
                            if ((bool)e1.NewValue) {
                                set_adorner("资金仓位", toggle_button);
                            } else {
                                set_has_adorner(toggle_button, false);
                            }
                        };
                    }
                }
                // The button is shown in the toggle strip and counted among the non-main buttons,
                // which the open count, the expand view and the editor lists use.
                toggle_panel.Children.Add(toggle_button);
                list_all_not_main_toggle_btn.Add(toggle_button);
                return toggle_button;
            } else {
                SetButtonPack(key, gather, null, visible, need_tag, need_set_button);
            }

            return null;
        }

        /// <summary>
        /// Public entry for add_main_chart, always using WidgetGroups.InLayout.
        /// </summary>
        public IconToggleButton AddMainChart(string key, ChartWidget chart_navi, bool visible = true, bool need_tag = true, bool need_set_button = true) {
            return add_main_chart(key, chart_navi, WidgetGroups.InLayout, visible, need_tag, need_set_button);
        }

        /// <summary>
        /// need_tag must stay true: add_main_chart returns null otherwise, and the assignment below
        /// dereferences the result.
        /// </summary>
        public IconToggleButton AddFuncChart(string key, ChartWidget chart_navi, bool is_system, bool visible = true, bool need_tag = true, bool need_set_button = true) {
            var icon= add_main_chart(key, chart_navi, WidgetGroups.InLayout, visible, need_tag, need_set_button);
            icon.is_system_button = is_system;
            return icon;
        }

        /// <summary>
        /// Places an already built ChartWidget in a new grid row and, with need_tag, returns a
        /// toggle button for it. The chart is named after its pack_name, the same Name the button
        /// gets, which the handlers pass to find_chart.
        /// </summary>
        public IconToggleButton add_main_chart(string key, ChartWidget chart_navi, WidgetGroup group, bool visible = true, bool need_tag = true, bool need_set_button = true) {
            chart_navi.Name = chart_navi.series_pack.pack_name;
            //是否隐藏
            chart_navi.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            DockPanel.SetDock(chart_navi, Dock.Bottom);
            SetTiitleBarStyle(chart_navi);

            // Group-level double-click. It does nothing for the 清算表格 type, passes candle charts in
            // quotation groups to on_candle_double_click, and for trend groups with a
            // WeldalioDoubleClick subscriber either resizes a jihe area or raises "Enter".
            chart_navi.MouseDoubleClick += (object sender, MouseButtonEventArgs e) => {
                if (chart_style_type == ChartGroupType.清算表格) {
                    return;
                }

                if (family == chart_family.Candle && is_quotation_chart_group) {
                    on_candle_double_click(chart_navi, e);
                }

                if (family == chart_family.Trend) {
                    if (WeldalioDoubleClick != null) {
                        System.Windows.Point p = e.GetPosition((IInputElement)chart_navi);
                        // Clicks in the top 24 pixels are ignored unless the chart shows a
                        // VolumePack.
                        if (p.Y < 24 && !(chart_navi.series_pack is VolumePack)) {
                            return;
                        }
                        // A click whose X lies within the horizontal extent of jihe_area toggles
                        // that area's width on every chart and marks the event handled, so "Enter"
                        // is not raised.
                        if (p.X <= chart_navi.series_pack.parent_canvas.jihe_area.Right && p.X >= chart_navi.series_pack.parent_canvas.jihe_area.Left) {
                            OnJiheAreaClick(chart_navi);
                            e.Handled = true;
                            return;
                        }
                        if (p.X <= chart_navi.series_pack.parent_canvas.KCB_jihe_area.Right && p.X >= chart_navi.series_pack.parent_canvas.KCB_jihe_area.Left) {
                            OnKcbJiheAreaClick(chart_navi);
                            e.Handled = true;
                            return;
                        }
                        WeldalioDoubleClick(this, "Enter");
                        e.Handled = true;
                    }

                }
            };

            // The new row index equals the current row count. The first row gets 8* and later rows
            // 3*, so a main chart with two visible indicators gets 8/(8+3+3) of the height; a
            // hidden chart gets an Auto row.
            int row = chart_grid.RowDefinitions.Count;
            RowDefinition rd = new RowDefinition();
            if (row == 0) {
                rd.Height = new GridLength(8, GridUnitType.Star);
            } else {
                rd.Height = new GridLength(3, GridUnitType.Star);
            }
            if (!visible) {
                rd.Height = GridLength.Auto;
            }
            chart_grid.RowDefinitions.Add(rd);
            Grid.SetRow(chart_navi, row);
            chart_grid.Children.Add(chart_navi);
            // Loads the pack parameters once the chart is in the grid.
            chart_navi.series_pack.load_param(true, false);

            // With need_set_button, the settings button gets its icon and dialog, and the edit
            // button opens ShowFuncEditor.
            if (need_set_button) {
                chart_navi.core_chart.set_button.Visibility = Visibility.Visible;
                chart_navi.core_chart.set_button.Content = new WeldalioIcon("DrawingGroup.Settings");
                DockPanel.SetDock(chart_navi.core_chart.set_button, Dock.Right);
                chart_navi.series_pack.bind_setting_dialog();
                chart_navi.core_chart.edit_button.Width = 16;
                chart_navi.core_chart.edit_button.Height = 16;
                chart_navi.core_chart.edit_button.Content = new WeldalioIcon("DrawingGroup.EditWrite");
                DockPanel.SetDock(chart_navi.core_chart.edit_button, Dock.Right);
                chart_navi.core_chart.edit_button.MouseLeftButtonDown += ShowFuncEditor;
                // When this group's family is Candle and the key is not "CandlePack", the edit
                // button is only visible while the pointer is over the chart.
                if (family == chart_family.Candle) {
                    if (key != "CandlePack") {
                        chart_navi.MouseEnter += (object sender, MouseEventArgs e) => {
                            chart_navi.core_chart.edit_button.Visibility = Visibility.Visible;
                        };
                        chart_navi.MouseLeave += (object sender, MouseEventArgs e) => {
                            chart_navi.core_chart.edit_button.Visibility = Visibility.Collapsed;
                        };
                    }

                }
            }

            // Without a tag the chart stays in the grid but has no button, so only code can show
            // or hide it.
            if (need_tag == false) {
                return null;
            }

            var toggle_button = new IconToggleButton() { Name = chart_navi.series_pack.pack_name, IsChecked = visible, Margin = new Thickness(3, 0, 0, 0) };
            toggle_button.Text = chart_navi.series_pack.display_name;
            toggle_button.Tag = key;
            toggle_button.SetFontSizeKey(FontKeys.Smallest);
            DockPanel.SetDock(toggle_button, Dock.Left);
            toggle_button.IsChecked = visible;
            // Unlike the index buttons, checking here leaves the chart in its own row and only
            // restores that row to 3*.
            toggle_button.Checked += (object sender, RoutedEventArgs e) => {

                if (is_expanding_indicator) {
                    reset_indicator_row_height();
                    is_expanding_indicator = false;
                }
                // The limit is checked after the button is already checked; undoing it raises
                // Unchecked, which collapses the chart again.
                if (get_cur_open_toggle_button_count() > max_open_toggle_button_count) {
                    toggle_button.IsChecked = false;
                    show_tip("指标叠加已达上限!");
                    return;
                }
                if (toggle_button.IsMouseOver) {
                    WeldalioBratenor.Current.SendActionInPage(24874, BratenorInputDevice.Mouse, BratenorUserInput.Single, BratenorBurying.Expose, new string[] { (sender as ToggleButton).Name, "指标" });
                }
                var content = find_chart((sender as ToggleButton).Name);
                int row_index = Grid.GetRow(content);
                chart_grid.RowDefinitions[row_index].Height = new GridLength(3, GridUnitType.Star);
                content.Visibility = Visibility.Visible;
                auto_set_the_time_axis_display();
                // Saved with the same rules as the index buttons, using this chart's own pack
                // family and display name.
                if (!is_first_init && chart_style_type != ChartGroupType.K线专用) {
                    if (chart_navi.series_pack.family == chart_family.Trend) {
                        personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/trend_index", chart_navi.series_pack.display_name, "true");
                    } else if (chart_navi.series_pack.family == chart_family.Candle) {
                        personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/candle_index", chart_navi.series_pack.display_name, "true");
                    }
                }
            };
            // Mirrors the index Unchecked handler: the chart collapses, its row becomes Auto, and
            // the state is saved as "false".
            toggle_button.Unchecked += (object sender, RoutedEventArgs e) => {
                if (is_expanding_indicator) {
                    reset_indicator_row_height();
                    is_expanding_indicator = false;
                }
                var content = find_chart((sender as ToggleButton).Name);
                if (content == null) return;
                content.Visibility = Visibility.Collapsed;
                int row_index = Grid.GetRow(content);
                chart_grid.RowDefinitions[row_index].Height = GridLength.Auto;

                auto_set_the_time_axis_display();
                if (string.IsNullOrEmpty(Name)) {
                    return;
                }
                if (_candle_navi != null) {
                    (_candle_navi.series_pack as CandlePack).is_uncheck_button = true;
                }

                if (!is_first_init && chart_style_type != ChartGroupType.K线专用) {
                    if (chart_navi.series_pack.family == chart_family.Trend) {
                        personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/trend_index", chart_navi.series_pack.display_name, "false");
                    } else if (chart_navi.series_pack.family == chart_family.Candle) {
                        personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/candle_index", chart_navi.series_pack.display_name, "false");
                    }
                }
            };

            // Indicator double-click toggles between an expanded view of this chart and the normal
            // layout; main trend and candle charts are excluded.
            chart_navi.MouseDoubleClick += (object sender, MouseButtonEventArgs e) => {
                if (chart_navi.series_pack is TrendAndMaPack || chart_navi.series_pack is CandlePack)
                    return;
                is_expanding_indicator = !is_expanding_indicator;
                if (is_expanding_indicator) {
                    // The loop casts every grid child to ChartWidget, so the grid must hold only
                    // ChartWidget children. All other visible indicators are collapsed while main
                    // charts stay visible.
                    foreach (ChartWidget item in chart_grid.Children) {
                        if (!(item.series_pack is TrendAndMaPack) && !(item.series_pack is CandlePack) && item.Visibility == Visibility.Visible && item != chart_navi) {
                            item.Visibility = Visibility.Collapsed;
                        }
                    }
                    // n is the number of checked non-main buttons. Giving this row 3*n keeps the
                    // total indicator height unchanged: with three checked it gets 9*, the sum of
                    // three 3* rows.
                    int n = 0;
                    foreach (IconToggleButton vv in list_all_not_main_toggle_btn) {
                        if (vv.IsChecked.Value) n++;
                    }
                    int row_index = Grid.GetRow(chart_navi);
                    // Starts at 1 so row 0 keeps its height; all other rows go to Auto.
                    for (int i = 1; i < chart_grid.RowDefinitions.Count; i++) {
                        if (row_index == i) {
                            chart_grid.RowDefinitions[i].Height = new GridLength(3 * n, GridUnitType.Star);
                        } else {
                            chart_grid.RowDefinitions[i].Height = GridLength.Auto;
                        }
                    }
                } else {
                    reset_indicator_row_height();
                }
                auto_set_the_time_axis_display();
            };

            // Same adorner wiring as in add_index_chart, matched on the chart's pack_name.
            if (is_in_quotation) {
                if (chart_navi.series_pack.pack_name == "成交对比") {
                    toggle_button.IsVisibleChanged += (object s1, DependencyPropertyChangedEventArgs e1) => {
                        if ((bool)e1.NewValue) {
                            set_adorner("成交对比", toggle_button);
                        } else {
                            set_has_adorner(toggle_button, false);
                        }
                    };

                } else if (chart_navi.series_pack.pack_name == "资金抄底") {
                    toggle_button.IsVisibleChanged += (object s1, DependencyPropertyChangedEventArgs e1) => {
                        if ((bool)e1.NewValue) {
                            set_adorner("资金抄底", toggle_button);
                        } else {
                            set_has_adorner(toggle_button, false);
                        }
                    };
                } else if (chart_navi.series_pack.pack_name == "资金仓位") {
                    toggle_button.IsVisibleChanged += (object s1, DependencyPropertyChangedEventArgs e1) => {
                        if ((bool)e1.NewValue) {
                            set_adorner("资金仓位", toggle_button);
                        } else {
                            set_has_adorner(toggle_button, false);
                        }
                    };
                }
            }
            toggle_panel.Children.Add(toggle_button);
            list_all_not_main_toggle_btn.Add(toggle_button);
            SetDeleteButton(chart_navi, toggle_button);
            return toggle_button;
        }

        /// <summary>
        /// Toggles the jihe area width shared by all charts: a width below 100 grows to 250, any
        /// other width shrinks to 50, e.g. 50 becomes 250 and 250 becomes 50. With reset the width
        /// is forced to 50.
        /// </summary>
        private void OnJiheAreaClick(ChartWidget chart_navi, bool reset = false) {
            double temp_width = chart_navi.series_pack.parent_canvas.jihe_area.Width;
            if (temp_width < 100) {
                temp_width = 250;
            } else {
                temp_width = 50;
            }
            if (reset) temp_width = 50;
            // Every chart gets the same Rect so the area lines up across rows. Trend packs restart
            // their data feed so they pick up the new width.
            foreach (ChartWidget chart_navi1 in chart_grid.Children) {
                chart_navi1.series_pack.parent_canvas.jihe_area = new Rect(0, 0, temp_width, 0);
                if (chart_navi1.series_pack is TrendAndMaPack) {
                    (chart_navi1.series_pack as TrendAndMaPack).StartDataFeed();
                }
            }
        }

        /// <summary>
        /// Same toggle for the KCB jihe area, with 100 as the small width. The test uses &lt;= so
        /// that a width of exactly 100 grows to 250; reset forces 100.
        /// </summary>
        private void OnKcbJiheAreaClick(ChartWidget chart_navi, bool reset = false) {
            double temp_width = chart_navi.series_pack.parent_canvas.KCB_jihe_area.Width;
            if (temp_width <= 100) {
                temp_width = 250;
            } else {
                temp_width = 100;
            }
            if (reset) temp_width = 100;
            foreach (ChartWidget chart_navi1 in chart_grid.Children) {
                chart_navi1.series_pack.parent_canvas.KCB_jihe_area = new Rect(0, 0, temp_width, 0);
                if (chart_navi1.series_pack is TrendAndMaPack) {
                    (chart_navi1.series_pack as TrendAndMaPack).StartDataFeed();
                }
            }
        }

        /// <summary>
        /// Restores the normal layout after an expanded view. Each non-main chart is visible with a
        /// 3* row when its button is checked, and collapsed with an Auto row otherwise; buttons
        /// whose chart is not found are skipped.
        /// </summary>
        private void reset_indicator_row_height() {
            foreach (IconToggleButton vv in list_all_not_main_toggle_btn) {
                var content = find_chart(vv.Name);
                if (content == null) continue;
                int row_index = Grid.GetRow(content);
                if (vv.IsChecked.Value) {
                    content.Visibility = Visibility.Visible;
                    if (content is ChartWidget) {
                        (content as ChartWidget).series_pack.UpdateSeriseFromMainSeries(false, true);
                    }
                    chart_grid.RowDefinitions[row_index].Height = new GridLength(3, GridUnitType.Star);
                } else {
                    content.Visibility = Visibility.Collapsed;
                    chart_grid.RowDefinitions[row_index].Height = GridLength.Auto;
                }
            }
        }
        /// <summary>
        /// Restarts every checked CandleFormulaPack indicator, clearing is_loaded_python first so
        /// the formula pack loads again. Unchecked buttons and other pack types are left alone.
        /// </summary>
        public void UpdateMelvinexIndex() {
            foreach (IconToggleButton vv in list_all_not_main_toggle_btn) {
                var content = find_chart(vv.Name);
                if (content == null) continue;
                if (vv.IsChecked.Value) {
                    if (content is ChartWidget) {
                        SecuritySeriesPack pack = (content as ChartWidget).series_pack;
                        if (pack is CandleFormulaPack) {
                            (pack as CandleFormulaPack).is_loaded_python = false;
                            (pack as CandleFormulaPack).RestartCandlePack();
                        }
                    }


                }
            }
        }

        /// <summary>
        /// Binds the button's IsChecked two-way to IsSelected of the first IndexSetCombox item
        /// whose content text equals the button's content text. Every item is cast to ComboBoxItem;
        /// without a match no binding is set.
        /// </summary>
        private void bingdingComboBox(IconToggleButton toggle_button) {
            string content_str = toggle_button.Content.ToString();
            foreach (ComboBoxItem temp in IndexSetCombox.Items) {
                if (temp.Content.ToString().Equals(content_str)) {
                    var binding = new System.Windows.Data.Binding {
                        Source = temp,
                        Path = new PropertyPath("IsSelected"),
                        Mode = System.Windows.Data.BindingMode.TwoWay
                    };
                    System.Windows.Data.BindingOperations.SetBinding(toggle_button, ToggleButton.IsCheckedProperty, binding);
                    return;
                }
            }
        }
    }
}
