/*
 * Keeps the RightArgs on every chart in chart_grid in line with the string persisted under
 * "fuquan_state" through RightManager, and builds the danmaku toggle, the right-status button with
 * its menu, and each indicator chart added by SetButtonPack. A status change from the menu or from
 * change_chu_quan_state goes through chuquan_button_click_event, which sets right_opt on each
 * child, makes visible CandlePack charts request data, persists the string, notifies RightManager
 * listeners and updates the button caption. SetButtonPack creates a chart, appends a grid row and
 * places the chart in it, then wires a drop-down menu that swaps grid rows between indicators, a
 * hover-only edit button and double-click expansion. Shared state includes chart_grid's rows,
 * list_all_not_main_toggle_btn and the is_autoselect, is_aotu_checked and is_expanding_indicator
 * flags. Each child of chart_grid is treated as a ChartWidget throughout.
 */
using Weldalio.UI;
namespace Weldalio.Widgets
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Weldalio.Core;
    using Weldalio.Sdk;
    using Weldalio.Sdk.Controls;
    using Weldalio.Sdk.ModuleModel;

    public partial class chart_group_Widget :
        Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable,
        IChartFamilySettable, IRelativeSecurityType, IPeriodSettable,
        i_zoominable, i_can_selecteable, IStatisticConfigurable, 
        i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable,
        IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, 
        IHistroyCharting, IDateTimeConfigurable, IProductTypeSettable, IWeekEventListenerNode
    {
        /// <summary>
        /// Maps click_index to a status: 1 gives QianFuQuan_Right, 2 gives HouFuQuan_Right, and any
        /// other value, including 0 or a negative, keeps UnFuquan_Right; is_v_fuquan becomes
        /// IsVolumeExclude.
        /// </summary>
        void change_chu_quan_state(int click_index, bool is_v_fuquan)
        {
            RightStatus status = RightStatus.UnFuquan_Right;
            if (click_index == 1) {
                status = RightStatus.QianFuQuan_Right;
            }
            if (click_index == 2) {
                status = RightStatus.HouFuQuan_Right;
            }
            var rightArgs = new RightArgs() { IsVolumeExclude = is_v_fuquan, Status = status };
            // The persist and chuquan_button_click_event steps sit inside this loop, so with three
            // charts they run three times, each time with the same rightArgs, and that method
            // loops over all children again.
            foreach (ChartWidget item in chart_grid.Children) {
                item.series_pack.right_opt = rightArgs;
                // Only visible CandlePack charts request data here; hidden charts just hold the
                // new args.
                if (item.IsVisible && item.series_pack is CandlePack) {
                    (item.series_pack as CandlePack).request_fuquan_data();
                }

                // SetRight yields the string form stored under "fuquan_state", the key that
                // add_chuquan_button, addChufuquanHandle, reset_chufuquan and the menu items read
                // back through GetRight.
                string right_str = RightManager.instance.SetRight(rightArgs);
                RightManager.instance.write_key_value("fuquan_state", right_str);
                this.chuquan_button_click_event(rightArgs);
            }

            // Listeners are notified once, with a null sender, after all children have been
            // updated.
            RightManager.instance.notify_changed(null, rightArgs);
        }

        /// <summary>
        /// Gives the last visible chart in Children order the default plot margin and every other
        /// visible chart 8. With candle, volume and MACD visible in that order, candle and volume
        /// get 8 and MACD gets ChartCanvas.default_plot_margin_y. Children order matches grid rows
        /// as SetButtonPack adds them, but the menu's row swap changes rows without reordering
        /// Children.
        /// </summary>
        void auto_set_the_time_axis_display()
        {
            var visible_charts = new List<ChartWidget>();
            for (int i = 0; i < chart_grid.Children.Count; i++) {
                // The cast relies on every child being a ChartWidget; the Visibility read on the
                // next line uses the result directly.
                var chart = chart_grid.Children[i] as ChartWidget;
                if (chart.Visibility == Visibility.Visible) {
                    visible_charts.Add(chart);
                }
            }

            for (int i = 0; i < visible_charts.Count; i++) {
                var core = visible_charts[i].core_chart;
                if (i == visible_charts.Count - 1) {
                    core.canvas.plot_margin_y = ChartCanvas.default_plot_margin_y;
                } else {
                    core.canvas.plot_margin_y = 8;
                }
            }
        }

        #region DanmmakuBarrage
        /// <summary>
        /// Wires the Checked, Unchecked and IsVisibleChanged handlers, docks the button right in
        /// toggle_panel and collapses it, then restores the persisted choice. Because the button is
        /// collapsed and has no rendered size, the Checked handler returns early during this
        /// restore, so the restore sets is_danmaku_open itself.
        /// </summary>
        public void add_danmaku_button()
        {            
            danmmaku_button.SetFontSizeKey(FontKeys.Smallest);

            danmmaku_button.Checked += (sender, e) =>
            {
                // While only_set_danmaku_button is set, other code can change IsChecked without
                // showing, persisting or reporting anything.
                if(only_set_danmaku_button) {
                    return;
                }

                // A button that is collapsed or not yet laid out has zero actual size, so checking
                // it programmatically in that state does not open danmaku.
                if (!(danmmaku_button.ActualWidth > 0 && danmmaku_button.ActualHeight > 0)) {
                    return;
                }

                DanmakuInstance.instance.is_danmaku_open = true;
                DanmakuInstance.instance.show_danmaku(true);

                // danmaku_widget may be null; when present it is shown at height 40 here and
                // shrunk to 0 in the Unchecked handler.
                if(danmaku_widget != null) {
                    danmaku_widget.Visibility = System.Windows.Visibility.Visible;
                    danmaku_widget.Height = 40;
                }
                // 记录弹幕是否打开了
                Weldalio.Sdk.personal_center.instance.SetValue("danmaku/is_open", "TRUE");

                // Reports the open action through WeldalioBratenor; the Unchecked handler reports
                // the close action with its own id.
                WeldalioBratenor.Current.SendActionInPage(24872, BratenorInputDevice.Unkonw, BratenorUserInput.Unknow,BratenorBurying.Unknown, "弹幕", "打开");
            };

            // Unlike Checked, this handler has no size check, so unchecking closes danmaku even
            // while the button is hidden.
            danmmaku_button.Unchecked += (sender, e) =>
            {
                if(only_set_danmaku_button) {
                    return;
                }

                if(danmaku_widget != null) {
                    danmaku_widget.Visibility = System.Windows.Visibility.Collapsed;
                }

                DanmakuInstance.instance.is_danmaku_open = false;
                DanmakuInstance.instance.hide_danmaku(true);
                if(danmaku_widget != null) {
                    danmaku_widget.Height = 0;
                }

                // 记录弹幕是否打开了
                Weldalio.Sdk.personal_center.instance.SetValue("danmaku/is_open", "FALSE");

                WeldalioBratenor.Current.SendActionInPage(24919, BratenorInputDevice.Unkonw, BratenorUserInput.Unknow,BratenorBurying.Unknown, "弹幕", "关闭");
            };

            danmmaku_button.IsVisibleChanged += (sender, e) =>
            {
                // On becoming visible, danmaku is reopened only when is_user_open_danmaku is set.
                // An already-checked button shows it directly; for an unchecked button,
                // ShowDanmuContent raises Checked, which then runs under its own guards.
                if ((bool)e.NewValue) {
                    if (DanmakuInstance.instance.is_user_open_danmaku)
                    {
                        if (danmmaku_button.IsChecked == true) {
                            DanmakuInstance.instance.show_danmaku(true);
                            if (danmaku_widget != null) {
                                danmaku_widget.Visibility = System.Windows.Visibility.Visible;
                                danmaku_widget.Height = 40;
                            }
                        }
                        ShowDanmuContent();
                        DanmakuInstance.instance.is_danmaku_open = true;
                    }
                    // m_danmaku_view follows the button's visibility whether or not danmaku is
                    // open.
                    m_danmaku_view.Visibility = System.Windows.Visibility.Visible;
                } else {
                    m_danmaku_view.Visibility = System.Windows.Visibility.Collapsed;
                }
            };

            toggle_panel.Children.Add(danmmaku_button);
            DockPanel.SetDock(danmmaku_button, Dock.Right);
            danmmaku_button.Visibility = Visibility.Collapsed;

            // 已经打开过了，则默认之前的选择
            if (personal_center.instance.GetValue("danmaku/is_open").ToLower() == "true")
            {
                if (this.CurProductType ==  ProductTypes.OutFlow)
                {
                    danmmaku_button.IsChecked = false;
                    DanmakuInstance.instance.is_danmaku_open = false;
                }
                else
                {
                    danmmaku_button.IsChecked = true;
                    DanmakuInstance.instance.is_danmaku_open = true;
                }
            }
        }

        /// <summary>
        /// danmu button ShowContent()
        /// </summary>
        void ShowDanmuContent()
        {
            // Only checks the button; the Checked handler does the showing, persisting and
            // reporting.
            danmmaku_button.IsChecked = true;
        }
        #endregion

        #region 除权除息
        /// <summary>
        /// Returns without changes when the group is hidden, has no candle chart or core chart, or
        /// is not a quotation group. Otherwise it applies the args to each chart, persists them,
        /// notifies listeners and sets the caption. An exception at any step ends the method
        /// silently, leaving the children handled before it updated.
        /// </summary>
        public void chuquan_button_click_event(Weldalio.Core.RightArgs rightArgs)
        {
            try {
                if (this.IsVisible == false || _candle_navi == null || _is_quotation_chart_group == false || _candle_navi.core_chart == null) {
                    return;
                }

                foreach (ChartWidget item in chart_grid.Children) {
                    // As in change_chu_quan_state, every child stores the args, but only visible
                    // CandlePack charts request data.
                    item.series_pack.right_opt = rightArgs;
                    if (item.IsVisible && item.series_pack is CandlePack) {
                        (item.series_pack as CandlePack).request_fuquan_data();
                    }
                    
                    string right_str = RightManager.instance.SetRight(rightArgs);
                    RightManager.instance.write_key_value("fuquan_state", right_str); //保存除权除息状态
                }

                RightManager.instance.notify_changed(null, rightArgs);

                // A status outside these three cases leaves the caption as it was.
                switch (rightArgs.Status) {

                    case RightStatus.HouFuQuan_Right:
                        _candle_navi.core_chart.chufuquan_button.Content = "后复权";
                        break;
                    case RightStatus.UnFuquan_Right:
                        _candle_navi.core_chart.chufuquan_button.Content = "除权";
                        break;
                    case RightStatus.QianFuQuan_Right:
                        _candle_navi.core_chart.chufuquan_button.Content = "前复权";
                        break;
                }

                // Reached only when every step above completed without an exception.
                foucs_return_to_chart_group = true;
            } catch {
            }
        }

        /// <summary>
        /// Skipped for TimeChart_not_CollectionLog groups. Otherwise it sets the caption from the
        /// persisted state and attaches a press handler that builds the status menu on first use.
        /// </summary>
        public void add_chuquan_button()
        {
            if (_chart_style_type == ChartGroupType.TimeChart_not_CollectionLog) {
                return;
            }
            _candle_navi.core_chart.chufuquan_button.Name = "right_combo";
            string right_str = RightManager.instance.get_key_value("fuquan_state"); //读除权除息状态

            //除权状态
            RightArgs Rightargs = RightManager.instance.GetRight(right_str);
            RightStatus status = Rightargs.Status;
            #region 设置按钮初始值
            // Uses the same status-to-caption mapping as chuquan_button_click_event, so the
            // caption at startup matches the one set after a later change.
            switch (status) {

                case RightStatus.HouFuQuan_Right:
                    _candle_navi.core_chart.chufuquan_button.Content = "后复权";
                    break;
                case RightStatus.UnFuquan_Right:
                    _candle_navi.core_chart.chufuquan_button.Content = "除权";
                    break;
                case RightStatus.QianFuQuan_Right:
                    _candle_navi.core_chart.chufuquan_button.Content = "前复权";
                    break;
            }
            #endregion

            #region 除权ContextMenu
            // The menu is built only on the first press and cached in Right_contextMenu, so its
            // handlers are attached once. Later presses just reposition and open it. Marking the
            // press handled keeps it from reaching the button itself.
            _candle_navi.core_chart.chufuquan_button.PreviewMouseLeftButtonDown += (sender1, e1) =>
            {
                if (Right_contextMenu == null) {
                    Right_contextMenu = new ContextMenu();
                    MenuItem chu_quan = new WeldalioMenuItem() { Header = "除权", VerticalContentAlignment = VerticalAlignment.Center };
                    MenuItem item_qian_chu_quan = new WeldalioMenuItem() { Header = "前复权", VerticalContentAlignment = VerticalAlignment.Center };
                    MenuItem item_hou_chu_quan = new WeldalioMenuItem() { Header = "后复权", VerticalContentAlignment = VerticalAlignment.Center };
                    Right_contextMenu.Items.Add(chu_quan);
                    Right_contextMenu.Items.Add(item_qian_chu_quan);
                    Right_contextMenu.Items.Add(item_hou_chu_quan);
                    Right_contextMenu.SetFontSizeKey("FontSize.Smallest");

                    chu_quan.Click += (sender, e) =>
                    {
                        // Menu choices leave IsVolumeExclude at its default false, whereas
                        // change_chu_quan_state passes it in.
                        var args =
                            new RightArgs() { Status = RightStatus.UnFuquan_Right };
                        
                        this.chuquan_button_click_event(args);
                    };
                    item_qian_chu_quan.Click += (sender, e) =>
                    {
                        var args =
                            new RightArgs() { Status = RightStatus.QianFuQuan_Right };
                        this.chuquan_button_click_event(args);

                    };
                    item_hou_chu_quan.Click += (sender, e) =>
                    {
                        var args =
                            new RightArgs() { Status = RightStatus.HouFuQuan_Right };
                        this.chuquan_button_click_event(args);

                    };
                    // Each item's check mark is recomputed from the persisted state when its
                    // visibility changes, as it does when the menu opens, so the mark follows
                    // changes made from any path, not only this menu.
                    chu_quan.IsVisibleChanged += (sender, e) =>
                    {
                        string fuquan_state = RightManager.instance.get_key_value("fuquan_state");
                        RightArgs current_args = RightManager.instance.GetRight(fuquan_state);
                        chu_quan.IsChecked = current_args.Status == RightStatus.UnFuquan_Right;
                    };
                    item_qian_chu_quan.IsVisibleChanged += (sender, e) =>
                    {
                        string fuquan_state = RightManager.instance.get_key_value("fuquan_state");
                        RightArgs current_args = RightManager.instance.GetRight(fuquan_state);
                        item_qian_chu_quan.IsChecked = current_args.Status == RightStatus.QianFuQuan_Right;
                    };
                    item_hou_chu_quan.IsVisibleChanged += (sender, e) =>
                    {
                        string fuquan_state = RightManager.instance.get_key_value("fuquan_state");
                        RightArgs current_args = RightManager.instance.GetRight(fuquan_state);
                        item_hou_chu_quan.IsChecked = current_args.Status == RightStatus.HouFuQuan_Right;
                    };
                }
                Right_contextMenu.PlacementTarget = _candle_navi.core_chart.chufuquan_button;
                Right_contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                Right_contextMenu.IsOpen = true;
                e1.Handled = true;
            };
            #endregion

            // Keeps clicks on the button from taking keyboard focus.
            _candle_navi.core_chart.chufuquan_button.Focusable = false;
        }
        /// <summary>
        /// When the group becomes visible, the persisted args are reapplied to every child, and
        /// only visible candle charts whose stored args differed request data. For example, a
        /// candle chart holding QianFuQuan_Right while HouFuQuan_Right is persisted refetches; if
        /// both match, it only takes the assignment.
        /// </summary>
        public void addChufuquanHandle()
        {
            this.IsVisibleChanged += (sender, e) =>
                {
                    if ((bool)e.NewValue) {
                        string fuquan_state = RightManager.instance.get_key_value("fuquan_state");
                        RightArgs rightArgs = RightManager.instance.GetRight(fuquan_state);
                        foreach (ChartWidget item in chart_grid.Children) {
                            // The comparison has to run before the assignment on the next line,
                            // after which the two would always match. It reads right_opt, so each
                            // child's pack must already hold args.
                            bool bEqual = item.series_pack.right_opt.Status == rightArgs.Status && item.series_pack.right_opt.IsVolumeExclude == rightArgs.IsVolumeExclude;
                            item.series_pack.right_opt = rightArgs;
                            if (item.IsVisible && item.series_pack is CandlePack) {
                                // Visible candle charts request new data only when their stored
                                // args differ from the persisted ones.
                                if (!bEqual)                          
                                    (item.series_pack as CandlePack).request_fuquan_data();
                            }
                        }
                    }
                };
        }

        /// <summary>
        /// Reapplies the persisted args to each child without requesting any data.
        /// </summary>
        public void reset_chufuquan()
        {
            string fuquan_state = RightManager.instance.get_key_value("fuquan_state");
            RightArgs rightArgs = RightManager.instance.GetRight(fuquan_state);
            foreach (ChartWidget item in chart_grid.Children) {
                item.series_pack.right_opt = rightArgs;
            }
        }
        #endregion

        #region set_title_bar
        void SetTiitleBarStyle(ChartWidget chart_navi)
        {
            var series_pack = chart_navi.series_pack;
            // Only packs other than TrendAndMaPack, VolumePack and CandlePack get the index title
            // layout; the same config instance is set as the bar content and as titleConfig.
            if (series_pack is TrendAndMaPack == false && series_pack is VolumePack == false && series_pack is CandlePack == false) {
                var config = new TitleBarConfig() { FieldConfigList = TitleConfigStyle.index };
                chart_navi.core_chart.top_bar.Content = config;
                chart_navi.core_chart.titleConfig = config;
            }
        }
        #endregion

        #region 分时图指标下拉框
        /// <summary>
        /// Builds a combo box with eleven fixed entries, in this order. Hiding it clears the
        /// selection to -1, so when it is shown again, picking the previously chosen entry still
        /// counts as a selection change.
        /// </summary>
        ComboBox MakeIndexCombox()
        {
            var IndexSetComboxBottom = new ComboBox() { VerticalAlignment = VerticalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center };
            IndexSetComboxBottom.SetFontSizeKey(FontKeys.Smallest);
            IndexSetComboxBottom.SetForegroundKey("Brush.IndexSetCombox");
            AddComboxItem(IndexSetComboxBottom, "成交量");
            AddComboxItem(IndexSetComboxBottom, "MACD");
            AddComboxItem(IndexSetComboxBottom, "KDJ");
            AddComboxItem(IndexSetComboxBottom, "主力");
            AddComboxItem(IndexSetComboxBottom, "RSI");
            AddComboxItem(IndexSetComboxBottom, "BIAS");
            AddComboxItem(IndexSetComboxBottom, "W&R");
            AddComboxItem(IndexSetComboxBottom, "ASI");
            AddComboxItem(IndexSetComboxBottom, "VR");
            AddComboxItem(IndexSetComboxBottom, "CCI");
            AddComboxItem(IndexSetComboxBottom, "DMI");

            IndexSetComboxBottom.IsVisibleChanged += (sender, e) =>
            {
                if (!(bool)e.NewValue) {
                    IndexSetComboxBottom.SelectedIndex = -1;
                }
            };
            IndexSetComboxBottom.Focusable = false;

            return IndexSetComboxBottom;
        }
        #endregion

        #region Finally

        /// <summary>
        /// Does nothing when the chart has no delete button. Pressing the button unchecks the
        /// linked toggle, so removal follows whatever that toggle's unchecked state drives. The
        /// toggle comes from btn cast to IconToggleButton.
        /// </summary>
        void SetDeleteButton(ChartWidget chart_navi, IconToggleButton toggle_button)
        {
            if(chart_navi.core_chart.del_button != null) {
                if(chart_navi.series_pack is VolumePack) {
                    // Volume charts have their top panel collapsed.
                    chart_navi.core_chart.top_panel.Visibility = System.Windows.Visibility.Collapsed;
                }
                chart_navi.core_chart.del_button.Width = 16;
                chart_navi.core_chart.del_button.Height = 16;
                chart_navi.core_chart.del_button.MouseDown += (sender, e) =>
                {
                    toggle_button.IsChecked = false;
                };
            }
        }
        #endregion

        #region 界面缓存
        /// <summary>
        /// Creates the chart through ModuleHost, gives it the series pack for key with this group's
        /// family and group_id, maps btn to the chart, and registers the pack in gather. It then
        /// appends a grid row and the chart as child at that row index, loads the pack's
        /// parameters, and, when need_set_button is true, adds the setting, edit and drop-down
        /// buttons. The mask and pack must be set before the security is assigned, because the
        /// security goes onto the pack the call creates.
        /// </summary>
        void SetButtonPack(string key, GroupGather gather, System.Windows.Controls.Primitives.ToggleButton btn, bool visible = true, bool need_tag = true, bool need_set_button = true)
        {
            ChartWidget chart_navi = ModuleHost.CreateWidget(Weldalio.Sdk.ModuleModel.WidgetKeys.Charting) as ChartWidget;
            chart_navi.set_mask(this.grid_mask);
            chart_navi.set_series_pack(key, _family, false, group_id, BasicChartType.index);

            if (btn != null)
            {
                dic_Button_to_ChartNavi[btn] = chart_navi;
                SetDeleteButton(chart_navi, btn as IconToggleButton);
            }
            chart_navi.series_pack.security = this._security;
            gather.all_other_serise.Add(chart_navi.series_pack);

            if (key == "candle_volume_pack")
                chart_navi.core_chart.top_bar.SetForegroundKey(BrushKeys.SecurityName);

           
            chart_navi.Name = chart_navi.series_pack.pack_name;

            chart_navi.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;

            DockPanel.SetDock(chart_navi, Dock.Bottom);
            SetTiitleBarStyle(chart_navi);

            // This handler and the later double-click handler both run on every double click, in
            // the order they were subscribed.
            chart_navi.MouseDoubleClick += (sender, e) =>
            {
                if (this.chart_style_type == ChartGroupType.TimeChart_not_CollectionLog){
                    return;
                }
                if (this.family == Weldalio.Sdk.chart_family.Candle && this.is_quotation_chart_group) {
                    on_candle_double_click(chart_navi, e);
                }
            };

            // The first row gets 8* and later rows 3*, while hidden charts get Auto. With the
            // candle row and two visible indicators, the candle takes 8/14 of the star space and
            // each indicator 3/14.
            int row_count = chart_grid.RowDefinitions.Count;
            var row_def = new System.Windows.Controls.RowDefinition();

            if (row_count == 0)
                row_def.Height = new GridLength(8, GridUnitType.Star);
            else
                row_def.Height = new GridLength(3, GridUnitType.Star);      // default height.
            if(visible == false) {
                row_def.Height = GridLength.Auto;
            }

            chart_grid.RowDefinitions.Add(row_def);
            // The row was counted before it was added, so row_count is the new row's index.
            Grid.SetRow(chart_navi, row_count);

            chart_grid.Children.Add(chart_navi);
          
            // Runs after the chart is in the grid, with its pack already holding the security.
            chart_navi.series_pack.load_param(true, false);  //显示主指标、副指标切换按钮的状态

            if (need_set_button != false)
            {
                chart_navi.core_chart.set_button.Visibility = Visibility.Visible;
                chart_navi.core_chart.set_button.Content = new Weldalio.Sdk.Controls.WeldalioIcon("DrawingGroup.Settings");
                DockPanel.SetDock(chart_navi.core_chart.set_button, Dock.Right);

                chart_navi.series_pack.bind_setting_dialog();

                //指标修改公式
                chart_navi.core_chart.edit_button.Width = 16;
                chart_navi.core_chart.edit_button.Height = 16;
                chart_navi.core_chart.edit_button.Content = new Weldalio.Sdk.Controls.WeldalioIcon("DrawingGroup.EditWrite");
                DockPanel.SetDock(chart_navi.core_chart.edit_button, Dock.Right);
                chart_navi.core_chart.edit_button.MouseLeftButtonDown += ShowFuncEditor;

                //下拉框
                chart_navi.core_chart.BottomIndexSetBtn.Width = 20;
                chart_navi.core_chart.BottomIndexSetBtn.Height = 20;
                chart_navi.core_chart.BottomIndexSetBtn.Content = new Weldalio.Sdk.Controls.WeldalioIcon("DrawingGroup.DropDown");
                DockPanel.SetDock(chart_navi.core_chart.BottomIndexSetBtn, Dock.Left);
                // Each chart gets its own menu, empty until its first Opened event fills it.
                ContextMenu Bottom_indexContextMenu = new ContextMenu();
                // Opens the menu, then checks the visible item whose header equals this chart's
                // display_name. is_autoselect is raised around each check so the items' Click
                // handlers, which return while it is set, treat it as automatic.
                chart_navi.core_chart.BottomIndexSetBtn.MouseLeftButtonDown += (sender, e) =>
                {
                    Bottom_indexContextMenu.PlacementTarget = chart_navi.core_chart.BottomIndexSetBtn;
                    Bottom_indexContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                    Bottom_indexContextMenu.IsOpen = true;
                    if (Bottom_indexContextMenu.Items.Count > 0) {
                        foreach (MenuItem item in Bottom_indexContextMenu.Items) {
                            if (item.IsVisible) {
                                is_autoselect = true;
                                item.IsChecked = item.Header.ToString().Equals(chart_navi.series_pack.display_name);
                                is_autoselect = false;
                            }
                        }
                    }
                    e.Handled = true;
                };
                //修改菜单Title状态 Opened
                Bottom_indexContextMenu.Opened += (sender, e) =>
                {
                    if (Bottom_indexContextMenu.Items.Count > 0) {
                        foreach (MenuItem item in Bottom_indexContextMenu.Items) {
                            if (item.Header.Equals("期转现")) {
                                var items = from i in list_all_not_main_toggle_btn
                                            where i.Content.ToString() == "期转现"
                                            select i;
                                if (items.Count() > 0)
                                    item.Visibility = items.First().Visibility;
                                break;
                            }
                        }
                        return;
                    }
                    foreach (var clicking_btn in list_all_not_main_toggle_btn) {
                        if (!clicking_btn.Content.ToString().Equals("成交量")) {
                            MenuItem item = AddMenuItemIndex(Bottom_indexContextMenu, clicking_btn.Content.ToString());
                            if (clicking_btn.Content.ToString().Equals("期转现")) {
                                item.Visibility = clicking_btn.Visibility;
                            }
                            // Switches this row to the chosen indicator. find_chart uses "RZRQ"
                            // and "WR" for the two renamed entries, while to_content keeps
                            // personal_center's resetvalue form for the layout string. If the
                            // target is already visible, nothing happens. If it does not exist,
                            // its toggle is checked and the lookup retried, and the method returns
                            // with nothing saved if the lookup still fails.
                            item.Click += (sender1, e1) =>
                                {
                                    if (is_autoselect) {
                                        return;
                                    }
                                    #region set_name and code
                                    string item_content = clicking_btn.Content.ToString(); //副图名字
                                    string to_content = item_content;
                                    to_content = personal_center.instance.resetvalue(to_content);
                                    if (item_content == "融资融券") {
                                        item_content = "RZRQ";
                                    }
                                    if (item_content == "W&R") {
                                        item_content = "WR";
                                    }
                                    #endregion                                    
                                    var findchart = find_chart(item_content);  //正在显示的指标
                                    if (findchart != null && findchart.IsVisible) {
                                        return;
                                    }
                                    string strvalue = personal_center.instance.GetLayoutValue(page_name, "candle_index");
                                    var charttype = TurnBtnContent(chart_navi.series_pack.display_name);
                                    // In the persisted index list, the current chart's name is
                                    // replaced by the chosen one.
                                    strvalue = strvalue.Replace(charttype, to_content);
                                    if (findchart == null) {
                                        clicking_btn.IsChecked = true;
                                    }
                                    findchart = find_chart(item_content);  //找到此次点击的chart
                                    if (findchart == null) {
                                        return;
                                    }
                                    // Swaps grid rows. With chart_navi at row 2 and the target at
                                    // row 4, the target moves to row 2 and keeps its star height,
                                    // while chart_navi moves to row 4, is collapsed, and row 4
                                    // becomes Auto.
                                    int my_current_row = Grid.GetRow(chart_navi);  //此chart占据的位置
                                    int item_row = Grid.GetRow(findchart);
                                    Grid.SetRow(findchart, my_current_row);
                                    Grid.SetRow(chart_navi, item_row);
                                    chart_navi.Visibility = Visibility.Collapsed;
                                    findchart.Visibility = Visibility.Visible;
                                    this.chart_grid.RowDefinitions[item_row].Height = GridLength.Auto;

                                    // Syncs the toggle buttons after mapping the two "L2-" names
                                    // to display names. The old chart's button is unchecked and
                                    // the new one's is checked, with is_aotu_checked raised first.
                                    foreach (var click_all_btn in list_all_not_main_toggle_btn) {
                                        var button_name = click_all_btn.Content.ToString();
                                        if (button_name == "L2-资金抄底") {
                                            button_name = "资金抄底";
                                        }
                                        if (button_name == "L2-资金仓位") {
                                            button_name = "资金仓位";
                                        }
                                        if (button_name.Equals(chart_navi.series_pack.display_name)) {
                                            click_all_btn.IsChecked = false;
                                        }
                                        if (button_name.Equals((findchart as ChartWidget).series_pack.display_name)) {
                                            if (click_all_btn.IsChecked == false) {
                                                is_aotu_checked = true;
                                                click_all_btn.IsChecked = true;
                                            }
                                        }
                                    }
                                    // These two indicators make the candle chart request its data
                                    // again.
                                    if (item_content == "RZRQ" || item_content == "主力") {
                                        (_candle_navi.series_pack as CandlePack).DoCandleRequest(true, false, false);
                                    }
                                    // Saved under the same page_name and candle_index pair that
                                    // GetLayoutValue read above.
                                    personal_center.instance.SetValue("layout_set/layout_btn_state/" + page_name + "/candle_index", strvalue);
                                };
                        }
                    }
                };
            }

            // The edit button shows on hover only while the candle chart is visible and the
            // security's market is a Shanghai or Shenzhen A-share one; leaving always hides it.
            chart_navi.MouseEnter += (sender, e) =>
                {
                    if (_candle_navi != null && _candle_navi.IsVisible) {
                        var market = security.Market;
                        if (market.IsOneOfShanghaiShenzhenStockA)
                            chart_navi.core_chart.edit_button.Visibility = Visibility.Visible;
                    }
                };

            chart_navi.MouseLeave += (sender, e) =>
                {
                    chart_navi.core_chart.edit_button.Visibility = Visibility.Collapsed;
                };
           
            // Candle and trend charts ignore this. is_expanding_indicator is shared by all charts
            // in the group, so a double click on a second indicator while one is expanded takes
            // the restore path.
            chart_navi.MouseDoubleClick += (sender, e) =>
                {
                    if (chart_navi.series_pack is TrendAndMaPack || chart_navi.series_pack is CandlePack)
                    {
                        return;
                    }

                    is_expanding_indicator = !is_expanding_indicator;

                    // Expanding collapses the other visible indicators and gives this row 3 times
                    // the number of checked toggles in star height, while rows from 1 upward
                    // become Auto. With three checked toggles and the chart at row 2, row 2 gets
                    // 9*, rows 1 and 3 Auto, and row 0 keeps its height.
                    if (is_expanding_indicator)
                    {
                        foreach (ChartWidget item in this.chart_grid.Children)
                        {
                            //副图帖帖 分时图指标
                            if (!(item.series_pack is TrendAndMaPack || item.series_pack is CandlePack))
                            {
                                if (item.Visibility == Visibility.Visible && item != chart_navi)
                                {
                                    item.Visibility = Visibility.Collapsed;
                                }
                            }
                        }

                        int btnVisibleCount = 0;

                        foreach (var isShow in list_all_not_main_toggle_btn)
                        {
                            if (isShow.IsChecked.Value)
                                btnVisibleCount++;
                        }
                        int row = Grid.GetRow(chart_navi);
                        for (int i = 1; i < chart_grid.RowDefinitions.Count; i++)
                        {
                            if (row == i)
                                chart_grid.RowDefinitions[i].Height = new GridLength(3 * btnVisibleCount, GridUnitType.Star);
                            else
                                chart_grid.RowDefinitions[i].Height = GridLength.Auto;
                        }
                    }
                    else
                    {
                        this.reset_indicator_row_height();
                    }

                    // Margins are recomputed so the last chart still visible after expanding or
                    // restoring carries the default margin.
                    this.auto_set_the_time_axis_display();
                };
        }
        #endregion
    }
}
