/*
 * Manages how a chart group shows price adjustment for rights events, plus a few related
 * chart-group menus and layout steps. A rights choice becomes a ChuQuanOpt and is written to
 * series_pack.right_opt on every ChartWidget in chart_grid. Visible CandlePacks then re-request
 * adjusted data. The choice is stored through RightManager under the key fuquan_state and
 * announced with notify_changed. The context submenu, the on-chart button menu and the stored
 * state all meet in change_chu_quan_state and chuquan_button_click_event. The same partial class
 * also toggles the trend chart's limit-up axis, fills the add-to-block menu, routes overlay
 * requests by chart family and sets per-chart margins, title bars and delete buttons.
 */
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.DataModel.Business;
using Weldalio.CompositeControl;
using CefSharp;
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.DataVisualization;

using Weldalio.Sdk;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Button = System.Windows.Controls.Button;
using ChuQuanOpt = Weldalio.Core.RightArgs;
using Control = System.Windows.Controls.Control;
using Cursors = System.Windows.Input.Cursors;
using Image = System.Windows.Controls.Image;
using UserControl = System.Windows.Controls.UserControl;

namespace Weldalio.Widgets
{
    public partial class ChartGroupWidget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType,
        IPeriodSettable, i_zoominable, i_can_selecteable,
        IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable, IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IBTSDateReplyed, ICancelDrawWarnLine,
        INewThemeColorChangedInterface, ISmallWindowConfig, ISmallWindowIndicatorConfig, IUSATradingStateSettable, ITempChartGroupForMultiPeriod
    {
        /// <summary>
        /// Switches the trend pack's y axis between LOG and LIMIT_UP. Any other current axis type
        /// leaves everything unchanged. Before the axis changes, the static ChangeAxisType.limit_up
        /// flag and the personal_center setting are both set to the same "true"/"false" string.
        /// </summary>
        private void ChangeLimitUpAxisType() //设置涨停坐标系
        {
            if (_trend_navi != null)
            {
                SecuritySeriesPack pack = _trend_navi.series_pack;
                if (pack is TrendAndMaPack)
                {

                    // For example, a LOG axis becomes LIMIT_UP and stores "true". A second call
                    // finds LIMIT_UP and goes back to LOG, storing "false".
                    if (pack.parent_canvas.axis_ya.show_type == AxisYType.LOG)  //切换涨停坐标系
                    {
                        ChangeAxisType.limit_up = "true";
                        personal_center.instance.SetValue("function_set/axis_type/limit_up_type", "true", true);
                        (pack as TrendAndMaPack).ChangeAxisTypeToLimitUp(AxisYType.LIMIT_UP);
                    }
                    else if (pack.parent_canvas.axis_ya.show_type == AxisYType.LIMIT_UP)
                    {
                        ChangeAxisType.limit_up = "false";
                        personal_center.instance.SetValue("function_set/axis_type/limit_up_type", "false", true);
                        (pack as TrendAndMaPack).ChangeAxisTypeToLimitUp(AxisYType.LOG);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the fixed slots that InitSockBlockItems created with the current block list. It
        /// relies on StockBlockMenu.Items starting with exactly MaxCount MenuItems, followed by a
        /// separator and the create-new item.
        /// </summary>
        private void ResetStockBlockItems(object sender, RoutedEventArgs e)
        {
            int i = 0;
            foreach (BlockStockSubItem item in BlockStockManager.current.GetBlockList())
            {
                // Only MaxCount slots exist, so any blocks beyond that number are not listed.
                if (i >= BlockStockManager.current.MaxCount)
                {
                    break;
                }
                MenuItem menuItem = StockBlockMenu.Items[i] as MenuItem;
                menuItem.Visibility = Visibility.Visible;
                menuItem.Header = item.name;
                // The Tag carries the block so the shared click handler from InitSockBlockItems
                // knows which block to add the security to.
                menuItem.Tag = item;
                i++;
            }
            // Count - 2 is the separator, because the create-new item is always the last entry.
            Separator sep = StockBlockMenu.Items[(StockBlockMenu.Items as CollectionView).Count - 2] as Separator;
            if (sep != null)
            {
                // With no blocks listed, the separator is hidden so the menu does not open with a
                // bare divider above the create item.
                if (i == 0)
                    sep.Visibility = Visibility.Collapsed;
                else
                    sep.Visibility = Visibility.Visible;
            }

            // Leftover slots are collapsed. For example, with MaxCount 10 and 3 blocks, slots 0–2
            // are shown and slots 3–9 are hidden.
            for (; i < BlockStockManager.current.MaxCount; i++)
            {
                (StockBlockMenu.Items[i] as MenuItem).Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Builds the menu skeleton once: MaxCount empty slots, a separator, then the create-new
        /// item. This must run before ResetStockBlockItems, which indexes into these entries by
        /// position.
        /// </summary>
        private void InitSockBlockItems()
        {
            for (int i = 0; i < BlockStockManager.current.MaxCount; i++)
            {
                MenuItem menuItem = new MenuItem();
                StockBlockMenu.Items.Add(menuItem);
                menuItem.Click += delegate (object sender, RoutedEventArgs e)
                {
                    // The block comes from the Tag written by ResetStockBlockItems. A slot only
                    // becomes visible after that method has filled it.
                    BlockStockSubItem item = (sender as MenuItem).Tag as BlockStockSubItem;
                    // Adds the chart group's current Security to the chosen block, then calls
                    // NotifyUpdate so other views reload the block list.
                    BlockStockManager.current.AddSecurityToBlock(item.id, new List<Security>() { Security });
                    BlockStockManager.current.NotifyUpdate();
                    // Records the menu action with the page and labels given.
                    WeldalioBratenor.Current.SendActionExactPage(24998,
                                   PageNames.QuotationPage,
                                   Sdk.BratenorInputDevice.Nonsense,
                                   Sdk.BratenorUserInput.Nonsense,
                                   Sdk.BratenorBurying.Click,
                                   "加入板块股",
                                   "右键");
                };
            }
            Separator sep = new Separator();
            StockBlockMenu.Items.Add(sep);
            MenuItem createNewItem = new MenuItem();
            createNewItem.SetResourceReference(MenuItem.HeaderProperty, "Charting.CreateNewBlock");
            createNewItem.Click += delegate(object sender, RoutedEventArgs e)
            {
                // The limit is checked against the count of all blocks, not just the listed ones.
                // At the limit, a tip is shown instead of the create dialog.
                if (BlockStockManager.current.GetAllBlockListCount() >= BlockStockManager.current.MaxCount)
                {
                    Helpers.ShowMaxBlockTip(WeldalioWindow.GetParentWindow(this));
                    return;
                }
                
                Block newBlock = Helpers.ShowCreateNewBlockWindow(WeldalioWindow.GetParentWindow(this));
                // Only a block not marked IsBad is registered. It is then given the current
                // security, and listeners are notified.
                if (!newBlock.IsBad)
                {
                    BlockStockManager.current.AddBlock(newBlock.name, newBlock.id);
                    List<Security> list = new List<Security>();
                    list.Add(Security);
                    BlockStockManager.current.AddSecurityToBlock(newBlock.id, list);
                    BlockStockManager.current.NotifyUpdate();
                    WeldalioBratenor.Current.SendActionInPage(25017,
                                  Sdk.BratenorInputDevice.Nonsense,
                                  Sdk.BratenorUserInput.Nonsense,
                                  Sdk.BratenorBurying.Click,
                                  "新建板块", "右键"
                                 );
                }
            };
            StockBlockMenu.Items.Add(createNewItem);
        }

        private void reset_cross_line()
        {
            menu_is_show_cross_line = false;
        }

        private void reset_jetoncontrol()
        {
            if (get_jeton_control != null)
                get_jeton_control.is_first = true;
        }

        /// <summary>
        /// Applies a y-axis type to the candle pack, but not for the trend family. The series data
        /// is refreshed before change_axis_y_type runs with the new type.
        /// </summary>
        public void set_ya(AxisYType type)
        {
            if ((family != chart_family.trend) && _candle_navi != null)
            {
                SecuritySeriesPack pack = _candle_navi.series_pack;
                if (pack is CandlePack)
                {
                    (pack as CandlePack).update_series_data(false, pack.Security);
                    CandlePack temppack = pack as CandlePack;
                    temppack.change_axis_y_type(type, null, pack.Security);
                }
            }
        }

        /// <summary>
        /// Routes an overlay request by chart family. The name "change_axis_type" is handled as a
        /// command, not as an overlay, and reload=true reloads the whole pack instead of adding the
        /// given security.
        /// </summary>
        public void add_over_lap(Security security, string name, bool reload = false)
        {
            if (family == chart_family.trend)
            {
                if (_trend_navi != null)
                {

                    SecuritySeriesPack pack = _trend_navi.series_pack;
                    if (pack is TrendAndMaPack)
                    {
                        // For trend charts, this command is ignored.
                        if (name == "change_axis_type")
                        {
                            return;
                        }
                        // A trend reload sets both first-load flags and replays the update path.
                        // Futures and spot markets use the multi-update path, and the reload uses
                        // the group's own _security, not the security argument.
                        if (reload)
                        {
                            (pack as TrendAndMaPack).is_first_load = true;
                            (pack as TrendAndMaPack).is_first_load_cur_pack = true;
                            if (_security.Market.IsFutureOrSpot())
                            {
                                (pack as TrendAndMaPack).on_mulity_update_replied(false);
                            }
                            else
                            {
                                (pack as TrendAndMaPack).update_replied(_security, false);
                            }
                            return;
                        }
                        (pack as TrendAndMaPack).add_over_lap(security, name);
                    }
                }
            }
            else if (family == chart_family.candle)
            {
                if (_candle_navi != null)
                {

                    SecuritySeriesPack pack = _candle_navi.series_pack;

                    // For candle charts, this command returns the pack to its default axis.
                    if (name == "change_axis_type")
                    {
                        (pack as CandlePack).ToDefaultAxis();
                        return;
                    }
                    // A candle reload issues a fresh candle request; otherwise the security is
                    // added as an overlay.
                    if (reload)
                    {
                        (pack as CandlePack).DoCandleRequest(true);
                    }
                    else
                    {
                        (pack as CandlePack).add_over_lap(security, name);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the rights submenu under the given context-menu item, but only attaches it for
        /// the candle family. The order is forward, backward, exclude, a separator, then the volume
        /// toggle. Event handlers are wired in every case.
        /// </summary>
        void add_chu_quan_item(MenuItem item_chu_quan_item)
        {
            var chu_quan = new MenuItem() { VerticalContentAlignment = VerticalAlignment.Center };
            chu_quan.set_header_text("Charting.Rights.Exclude");
            var item_qian_chu_quan = new MenuItem() { VerticalContentAlignment = VerticalAlignment.Center };
            item_qian_chu_quan.set_header_text("Charting.Rights.Forward");
            var item_hou_chu_quan = new MenuItem() { VerticalContentAlignment = VerticalAlignment.Center };
            item_hou_chu_quan.set_header_text("Charting.Rights.Backward");
            var item_volume_chu_quan = new MenuItem() { VerticalContentAlignment = VerticalAlignment.Center };
            item_volume_chu_quan.set_header_text("Charting.Rights.Volume");


            if (family == chart_family.candle)
            {
                ContextMenu.Items.Add(item_chu_quan_item);
                item_chu_quan_item.Items.Add(item_qian_chu_quan);
                item_chu_quan_item.Items.Add(item_hou_chu_quan);
                item_chu_quan_item.Items.Add(chu_quan);
                Separator sep = new Separator();
                item_chu_quan_item.Items.Add(sep);
                item_chu_quan_item.Items.Add(item_volume_chu_quan);

            }

            // Each time an item's visibility changes, an unchecked item is set back to normal font
            // weight.
            chu_quan.IsVisibleChanged += delegate
            {
                if (!chu_quan.IsChecked)
                    chu_quan.FontWeight = FontWeights.Normal;
            };
            item_qian_chu_quan.IsVisibleChanged += delegate
            {
                if (!item_qian_chu_quan.IsChecked)
                    item_qian_chu_quan.FontWeight = FontWeights.Normal;
            };
            item_hou_chu_quan.IsVisibleChanged += delegate
            {
                if (!item_hou_chu_quan.IsChecked)
                    item_hou_chu_quan.FontWeight = FontWeights.Normal;
            };
            item_volume_chu_quan.IsVisibleChanged += delegate
            {
                if (!item_volume_chu_quan.IsChecked)
                    item_volume_chu_quan.FontWeight = FontWeights.Normal;
            };
            // Click indexes 0, 1 and 2 map to NONE, PRE and BACK in change_chu_quan_state. The
            // volume flag is passed as false, so picking a price mode here also turns off volume
            // adjustment.
            chu_quan.Click += async (sender, e) =>
            {
                await change_chu_quan_state(0, false);
                WeldalioBratenor.Current.SendActionExactPage(24998, PageNames.QuotationPage, Sdk.BratenorInputDevice.Nonsense, Sdk.BratenorUserInput.Nonsense, Sdk.BratenorBurying.Click, "不复权");

            };
            item_qian_chu_quan.Click += async (sender, e) =>
            {
                await change_chu_quan_state(1, false);
                WeldalioBratenor.Current.SendActionExactPage(24998, PageNames.QuotationPage, Sdk.BratenorInputDevice.Nonsense, Sdk.BratenorUserInput.Nonsense, Sdk.BratenorBurying.Click, "前复权");

            };
            item_hou_chu_quan.Click += async (sender, e) =>
            {
                await change_chu_quan_state(2, false);
                WeldalioBratenor.Current.SendActionExactPage(24998, PageNames.QuotationPage, Sdk.BratenorInputDevice.Nonsense, Sdk.BratenorUserInput.Nonsense, Sdk.BratenorBurying.Click, "后复权");

            };
            item_volume_chu_quan.Click += async (sender, e) =>
            {
                // The volume item flips its own check mark. The stored price mode is then applied
                // again with the new volume flag.
                item_volume_chu_quan.IsChecked = !item_volume_chu_quan.IsChecked;
                var storedFuquanState = RightManager.instance.get_key_value("fuquan_state");
                var storedRight = RightManager.instance.GetRight(storedFuquanState);
                // The recorded label follows the stored price mode, not the volume toggle.
                string k = (storedRight.Status == RightStatus.NONE ? "不复权" : (storedRight.Status == RightStatus.PRE ? "前复权" : "后复权"));

                // The status is passed as its integer value. change_chu_quan_state maps 1 to PRE,
                // 2 to BACK and any other value to NONE.
                await change_chu_quan_state((int)storedRight.Status, item_volume_chu_quan.IsChecked);
                WeldalioBratenor.Current.SendActionExactPage(24998, PageNames.QuotationPage, Sdk.BratenorInputDevice.Nonsense, Sdk.BratenorUserInput.Nonsense, Sdk.BratenorBurying.Click, k);

            };
        }

        /// <summary>
        /// Applies a rights option to every chart without requesting new data. Volume charts get a
        /// title field showing that volume is adjusted, but only when volume adjustment is on and
        /// the status is not NONE.
        /// </summary>
        public void change_chu_quan_state_ex(ChuQuanOpt right_Opt)
        {
            foreach (ChartWidget item in this.chart_grid.Children)
            {
                if (item != null)
                {
                    if (item.series_pack is candle_volume_pack && item.core_chart.titleConfig != null && right_Opt.IsVolumeExclude && right_Opt.Status != RightStatus.NONE)
                    {
                        // The field is added only if no field named is_volume_fuquan exists yet,
                        // so repeated calls do not stack duplicates.
                        bool isadd = true;
                        foreach (var item1 in item.core_chart.titleConfig.FieldConfigList)
                        {
                            if (item1.FieldName == "is_volume_fuquan")
                                isadd = false;
                        }
                        if (isadd)
                            item.core_chart.titleConfig.FieldConfigList.Add(new FieldConfig("is_volume_fuquan", "成交量已复权", "", true));
                    }
                    item.series_pack.right_opt = right_Opt;
                }
                
            }
        }

        /// <summary>
        /// Turns a menu index and volume flag into a ChuQuanOpt and pushes it to all charts.
        /// Visible candle packs reload their data, and the choice is stored and broadcast.
        /// </summary>
        private async Task change_chu_quan_state(int click_index, bool is_v_fuquan)
        {
            RightStatus type = RightStatus.NONE;

            if (click_index == 1)
            {
                type = RightStatus.PRE;
            }

            if (click_index == 2)
            {
                type = RightStatus.BACK;
            }

            // One option instance is shared by every chart in the loop below.
            var newopt = new ChuQuanOpt() { IsVolumeExclude = is_v_fuquan, Status = type };

            foreach (ChartWidget item in this.chart_grid.Children)
            {

                if (item != null)
                {
                    // Every chart gets the option, but only visible CandlePacks await a new
                    // adjusted-data request.
                    item.series_pack.right_opt = newopt;
                    if (item.IsVisible && item.series_pack is CandlePack)
                    {
                        await (item.series_pack as CandlePack).request_fuquan_data();
                        // Once the data is back and the jeton control is showing, its timer is
                        // stamped and UpdateUiInfo redraws at the current mouse position, measured
                        // in grid_mask coordinates.
                        if (get_jeton_control != null && get_jeton_control.related_control.IsVisible)
                        {
                            Point pos = Mouse.GetPosition(this.grid_mask);
                            if (is_quotation_chart_group || chart_style_type == ChartGroupType.arithmetic)
                            {
                                get_jeton_control.timer = DateTime.Now;
                                UpdateUiInfo(pos, pos);
                            }
                        }
                    }
                }

            }
            // SetRight turns the option into a string. It is stored under fuquan_state, the same
            // key that add_chuquan_button and reset_chufuquan read back through GetRight.
            string str = RightManager.instance.SetRight(newopt);
            RightManager.instance.write_key_value("fuquan_state", str);
            // Also updates the on-chart rights button text through chuquan_button_click_event.
            chuquan_button_click_event(newopt);
            RightManager.instance.notify_changed(null, newopt);
        }

        /// <summary>
        /// Gives every visible chart a small plot margin of 8. The chart in the highest grid row
        /// gets default_plot_margin_y instead. With the &gt;= test, a tie goes to the chart found
        /// later in chart_grid.
        /// </summary>
        private void auto_set_the_time_axis_display()
        {
            List<ChartWidget> lt = new List<ChartWidget>();
            for (int i = 0; i < this.chart_grid.Children.Count; i++)
            {
                ChartWidget tempwidget = this.chart_grid.Children[i] as ChartWidget;
                if (tempwidget != null && tempwidget.Visibility == System.Windows.Visibility.Visible)
                    lt.Add(tempwidget);
            }

            int temp_row_index = 0;
            ChartWidget last_widget = null;
            for (int j = 0; j < lt.Count; j++)
            {
                var temp_char = lt[j].core_chart;
                int index = Grid.GetRow(lt[j]);
                // For example, visible charts in rows 0, 1 and 2 give row 2 the default margin and
                // rows 0 and 1 a margin of 8.
                if (index >= temp_row_index)
                {
                    temp_row_index = index;
                    last_widget = lt[j];
                }
                temp_char.canvas.plot_margin_y = 8;
            }
            if (last_widget != null)
                last_widget.core_chart.canvas.plot_margin_y = ChartCanvas.default_plot_margin_y;

            if (_trend_navi == null)
                return;

            F10_box last_F10 = _trend_navi.core_chart.simple_F10;

            if (last_F10 == null)
                return;
            // The trend chart's F10 box gets a bottom margin of 21 when only one chart is visible,
            // and 8 otherwise.
            if (lt.Count == 1)
            {
                last_F10.Margin = new Thickness(0, 10, 0, 21);
            }
            else
            {
                last_F10.Margin = new Thickness(0, 10, 0, 8);
            }
        }

        public void add_danmaku_button()
        {
        }
        private void ShowDanmuContent()
        {
            this.danmmaku_button.IsChecked = true;
        }

        /// <summary>
        /// Handles a rights choice from the on-chart button. It does nothing unless the group is
        /// visible, is a quotation chart group, and has a candle chart with a core_chart. The empty
        /// catch means any exception ends the method quietly, without updating the button text.
        /// </summary>
        public async Task chuquan_button_click_event(ChuQuanOpt rightArgs)
        {
            try
            {
                if (!IsVisible)
                    return;
                if (_candle_navi == null || !_is_quotation_chart_group || _candle_navi.core_chart == null)//inner_only
                    return;
                foreach (ChartWidget item in this.chart_grid.Children)
                {
                    if (item != null)
                    {
                        // Each chart gets the option, and visible candle packs re-request adjusted
                        // data, as in change_chu_quan_state.
                        item.series_pack.right_opt = rightArgs;

                        if (item.IsVisible && item.series_pack is CandlePack)
                        {

                            await (item.series_pack as CandlePack).request_fuquan_data();
                            if (get_jeton_control != null && get_jeton_control.related_control.IsVisible)
                            {
                                Point pos = Mouse.GetPosition(this.grid_mask);
                                {
                                    if (is_quotation_chart_group || chart_style_type == ChartGroupType.arithmetic)
                                    {
                                        get_jeton_control.timer = DateTime.Now;
                                        UpdateUiInfo(pos, pos);
                                    }
                                }
                            }
                        }

                        // The stored state is written once per chart. Every pass writes the same
                        // string for the same option.
                        string str = RightManager.instance.SetRight(rightArgs);
                        RightManager.instance.write_key_value("fuquan_state", str);
                    }
                }

                RightManager.instance.notify_changed(null, rightArgs);

                // The button caption follows the new status, using the same resource keys as the
                // menu items.
                switch (rightArgs.Status)
                {
                    case RightStatus.BACK:
                        _candle_navi.core_chart.chufuquan_button.set_ui_text("Charting.Rights.Backward");
                        break;
                    case RightStatus.NONE:
                        _candle_navi.core_chart.chufuquan_button.set_ui_text("Charting.Rights.Exclude");
                        break;
                    case RightStatus.PRE:
                        _candle_navi.core_chart.chufuquan_button.set_ui_text("Charting.Rights.Forward");
                        break;
                }
                // Sets the focus flag once the update has gone through.
                foucs_return_to_chart_group = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets up the rights button on the candle chart, except for arithmetic-style groups. The
        /// initial caption comes from the state stored under fuquan_state.
        /// </summary>
        public void add_chuquan_button()
        {
            if (_chart_style_type == ChartGroupType.arithmetic)
                return;
            _candle_navi.core_chart.chufuquan_button.Name = "right_combo";

            var str = RightManager.instance.get_key_value("fuquan_state");
            var right = RightManager.instance.GetRight(str);

            switch (right.Status)
            {
                case RightStatus.BACK:
                    _candle_navi.core_chart.chufuquan_button.set_ui_text("Charting.Rights.Backward");
                    break;
                case RightStatus.NONE:
                    _candle_navi.core_chart.chufuquan_button.set_ui_text("Charting.Rights.Exclude");
                    break;
                case RightStatus.PRE:
                    _candle_navi.core_chart.chufuquan_button.set_ui_text("Charting.Rights.Forward");
                    break;
            }

            // The popup menu is built on the first press and kept in Right_contextMenu for reuse,
            // so handlers are attached only once.
            _candle_navi.core_chart.chufuquan_button.PreviewMouseLeftButtonDown += delegate (object sender1, MouseButtonEventArgs e1)
            {
                if (Right_contextMenu == null)
                {
                    Right_contextMenu = new ContextMenu();
                    var chu_quan = new MenuItem() { VerticalContentAlignment = VerticalAlignment.Center };
                    chu_quan.set_header_text("Charting.Rights.Exclude");

                    var item_qian_chu_quan = new MenuItem() { VerticalContentAlignment = VerticalAlignment.Center };
                    item_qian_chu_quan.set_header_text("Charting.Rights.Forward");

                    var item_hou_chu_quan = new MenuItem() { VerticalContentAlignment = VerticalAlignment.Center };
                    item_hou_chu_quan.set_header_text("Charting.Rights.Backward");

                    Right_contextMenu.Items.Add(chu_quan);
                    Right_contextMenu.Items.Add(item_qian_chu_quan);
                    Right_contextMenu.Items.Add(item_hou_chu_quan);
                    Right_contextMenu.SetFontSizeKey("FontSize.Smaller");

                    // These choices set only Status, so IsVolumeExclude keeps the ChuQuanOpt
                    // default.
                    chu_quan.Click += delegate
                    {
                        ChuQuanOpt opt = new ChuQuanOpt()
                        {
                            Status = RightStatus.NONE
                        };

                        chuquan_button_click_event(opt);
                    };
                    item_qian_chu_quan.Click += delegate
                    {
                        ChuQuanOpt opt = new ChuQuanOpt()
                        {
                            Status = RightStatus.PRE
                        };
                        chuquan_button_click_event(opt);
                    };

                    item_hou_chu_quan.Click += delegate
                    {
                        ChuQuanOpt opt = new ChuQuanOpt()
                        {
                            Status = RightStatus.BACK
                        };

                        chuquan_button_click_event(opt);
                    };


                    chu_quan.IsVisibleChanged += delegate
                    {
                        if (!chu_quan.IsChecked)
                            chu_quan.FontWeight = FontWeights.Normal;
                    };
                    item_qian_chu_quan.IsVisibleChanged += delegate
                    {
                        if (!item_qian_chu_quan.IsChecked)
                            item_qian_chu_quan.FontWeight = FontWeights.Normal;
                    };
                    item_hou_chu_quan.IsVisibleChanged += delegate
                    {
                        if (!item_hou_chu_quan.IsChecked)
                            item_hou_chu_quan.FontWeight = FontWeights.Normal;
                    };
                }

                // The menu opens above the button. Marking the press handled stops the button from
                // processing the same mouse-down.
                Right_contextMenu.PlacementTarget = this._candle_navi.core_chart.chufuquan_button;
                Right_contextMenu.Placement = PlacementMode.Top;
                Right_contextMenu.IsOpen = true;
                e1.Handled = true;
            };

            // With Focusable off, clicking the button does not take keyboard focus away from the
            // chart group.
            _candle_navi.core_chart.chufuquan_button.Focusable = false;
        }

        /// <summary>
        /// Each call adds another subscription to OnVisibleResetChufuquan.
        /// </summary>
        public void addChufuquanHandle()
        {
            this.IsVisibleChanged += OnVisibleResetChufuquan;
        }
        /// <summary>
        /// 为股票切换时重置权息
        /// </summary>
        public void reset_chufuquan()
        {
            // Reapplies the stored rights option to every chart's series pack and volume title. It
            // issues no data request.
            var storedFuquanState = RightManager.instance.get_key_value("fuquan_state");
            var storedRight = RightManager.instance.GetRight(storedFuquanState);
            change_chu_quan_state_ex(storedRight);
        }

        /// <summary>
        /// Any chart whose pack is not one of the four listed types gets an index-style title bar.
        /// That config becomes both the top bar's content and the chart's titleConfig.
        /// </summary>
        private void SetTiitleBarStyle(ChartWidget chart_navi)
        {
            if (!(chart_navi.series_pack is TrendAndMaPack) && !(chart_navi.series_pack is VolumePack) && !(chart_navi.series_pack is CandlePack) && !(chart_navi.series_pack is TickPack))
            {
                var titleConfig = new TitleBarConfig
                {
                    FieldConfigList = TitleConfigStyle.index
                };
                chart_navi.core_chart.top_bar.Content = titleConfig;
                chart_navi.core_chart.titleConfig = titleConfig;
                var style = this._family;
            }
        }

        /// <summary>
        /// Sets up a chart's delete button in one of three ways. It is hidden when the main-chart
        /// config is on for arithmetic groups. For index groups, both the delete and settings
        /// buttons are hidden. Otherwise it is sized to 16 and wired to the toggle button.
        /// </summary>
        private void SetDeleteButton(ChartWidget chart_navi, IconToggleButton toggle_button)
        {
            if (chart_navi.core_chart.del_button != null)
            {
                if (Helpers.GetSpecialConfig(Functions.Weldalio_Show_Main_Chart) && this._chart_style_type == ChartGroupType.arithmetic)
                {
                    chart_navi.core_chart.del_button.Visibility = Visibility.Collapsed;
                    return;
                }
                else if (this._chart_style_type == ChartGroupType.index_group)
                {
                    chart_navi.core_chart.del_button.Visibility = Visibility.Collapsed;
                    chart_navi.core_chart.set_button.Visibility = Visibility.Collapsed;
                    return;
                }
                else
                {
                    // Volume charts in this case also lose their top panel.
                    if (chart_navi.series_pack is VolumePack)
                        chart_navi.core_chart.top_panel.Visibility = Visibility.Collapsed;
                    chart_navi.core_chart.del_button.Width = 16;
                    chart_navi.core_chart.del_button.Height = 16;
                    // Pressing delete unchecks the toggle button linked to this chart.
                    chart_navi.core_chart.del_button.MouseDown += (sender, e) => { toggle_button.IsChecked = false; };

                }
            }

        }
    }
}
