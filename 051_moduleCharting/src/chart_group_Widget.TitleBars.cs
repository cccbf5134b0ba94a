/*
 * Fills and restyles the title bars, indicator toggle buttons and context menu of a chart group
 * whose charts are the ChartWidget children of chart_grid. Most methods walk chart_grid, identify
 * each chart by the runtime type of its series_pack, find the matching toggle in toggle_panel by
 * name, and then show, hide, check or uncheck it according to the market of _security. Title text
 * arrives as summary_value lists. For candle charts it is written into title_ma_panel, and for
 * other charts it is wrapped in a TitleBarDataNotifyEventArgs and handed to the chart's
 * titleConfig. The y-axis menu keeps its choice in the static ChangeAxisType.change_axis_type
 * string and saves it through personal_center.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using ICSharpCode.AvalonEdit.Document;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using Weldalio.Core;

namespace Module.Charting
{
#region Widgets
    public partial class chart_group_Widget : Widget,
                                          IChartGroup,
                                        ISecuritySettable,
                                        IChartGroupConfigurable,
                                          IChartFamilySettable,
                                          IRelativeSecurityType,
                                          IPeriodSettable,
                                          i_zoominable,
                                          i_can_selecteable,
                                          IStatisticConfigurable,
                                          i_set_dock_grid,
                                          i_jeton_control_setable,
                                          IChangeTrendCanldeSettable,
                                          IFunctionSettable,
                                          IDoubleClick,
                                          i_indictorKeys_settable,
                                          ITradeInterface,
                                          IHistroyCharting,
                                          IDateTimeConfigurable,
                                          IWeekEventListenerNode
    {
        /// <summary>
        /// Puts root_grid back as the content of the default layout and resets is_nofity_lb_show.
        /// Nothing happens to the content when GetDefaultLayout returns null, but the flag is reset
        /// either way.
        /// </summary>
        public void recover_popup_content()
        {
            WidgetLayout layout = GetDefaultLayout();

            if (layout != null)
            {
                // Content is cleared before root_grid is assigned, so the assignment is a real
                // change even when Content already held root_grid.
                layout.Content = null;
                layout.Content = root_grid;
            }

            is_nofity_lb_show = false;
        }

        /// <summary>
        /// Shows the danmaku overlay only for Shanghai and Shenzhen A shares, their indices and
        /// ShanghaiRisk, and hides it for every other market. Nothing changes while m_danmaku_view
        /// is null. The market test reads the _security field, while value is the security passed
        /// on to danmaku_widget.
        /// </summary>
        private void set_danmuku_state(Security value)
        {
            if (m_danmaku_view != null)
            {
                // Before the overlay is shown, its target element is pointed at the chart of the
                // current family: the trend chart for trend, the candle chart for k. Other
                // families leave the target as it was.
                if (_security.market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.ShanghaiRisk))
                {
                    if (this.family == chart_family.trend)
                    {
                        if (_trend_navi != null)
                        {
                            DanmakuInstance.instance.target_element = _trend_navi;
                        }
                    }
                    else if (this.family == chart_family.k)
                    {
                        if (_candle_navi != null)
                        {
                            DanmakuInstance.instance.target_element = _candle_navi;
                        }
                    }
                    ((danmaku_widget as ISecuritySettable).security) = value;
                    this.is_show_danmaku = true;
                }
                else
                {
                    this.is_show_danmaku = false;
                }
            }
        }

        /// <summary>
        /// Shows the combo box named right_combo only when the market is not in the list below.
        /// Index, index-future, foreign-exchange, gold, futures and bond markets collapse it, so it
        /// takes no layout space.
        /// </summary>
        private void set_right_state()
        {
            bool is_not_index = _security.market.IsNotOneOf(Markets.IndexFuture, Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.HongkongIndex, Markets.UsaIndex, Markets.JalsavanIndex, Markets.BasicForeignExchange, Markets.CrossForeignExchange,
                                                             Markets.ReverseForeignExchange, Markets.ShangHaiGold, Markets.ShangHaiFutures, Markets.DaLianFutures, Markets.ZhengZhouFutures, Markets.ForeignFutures, Markets.ShanghaiBond, Markets.ShenzhenBond);

            if (toggle_panel != null)
            {
                // Every child of toggle_panel is scanned, and the combo box is identified by its
                // Name rather than by its position in the panel.
                foreach (var obj in toggle_panel.Children)
                {
                    if (obj is ComboBox && ((obj as ComboBox).Name) == "right_combo")
                    {
                        (obj as ComboBox).Visibility = is_not_index ? Visibility.Visible : System.Windows.Visibility.Collapsed;
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the visibility and checked state of each chart's toggle for the current
        /// market. A toggle is made visible first, so a button hidden for an earlier security comes
        /// back. The pack-specific rules below may then hide it again. When a rule hides a toggle
        /// it also unchecks it, so a hidden indicator is never left switched on.
        /// </summary>
        private void set_index_display_state()
        {
            foreach (ChartWidget chart_navi in chart_grid.Children)
            {
                IconToggleButton ititl = get_togglebutton(chart_navi);
                if (ititl != null)
                {
                    ititl.Visibility = Visibility.Visible;
                }
                if (ititl != null)
                {
                    // Position packs only make sense for futures or spot markets. For a stock,
                    // might_show is false, so the toggle is unchecked and collapsed.
                    bool might_show = _security.market.IsFutureOrSpot;
                    if (chart_navi.series_pack is PositionPack || chart_navi.series_pack is CandlePositionPack)
                    {
                        if (!might_show)
                        {
                            ititl.IsChecked = false;
                        }
                        ititl.Visibility = might_show ? System.Windows.Visibility.Visible : Visibility.Collapsed;
                    }

                    // The yesterday-volume overlay is kept for A and B shares, the Shanghai,
                    // Shenzhen and JalsavanIndex indices, and ShanghaiRisk. All other markets lose
                    // it.
                    bool option_by_market = _security.market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockB, Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex, Markets.ShanghaiRisk);
                    if (chart_navi.series_pack is YestodayVolumePack)
                    {
                        if (!option_by_market)
                        {
                            ititl.IsChecked = false;
                        }
                        ititl.Visibility = option_by_market ? System.Windows.Visibility.Visible : Visibility.Collapsed;
                    }
                    
                    // For the three foreign-exchange markets, the BeatPack toggle is forced on
                    // rather than left at the user's choice. On any other market it is forced off.
                    bool show_beat = _security.market.IsOneOf(Markets.BasicForeignExchange, Markets.CrossForeignExchange, Markets.ReverseForeignExchange);
                    if (chart_navi.series_pack is BeatPack)
                    {
                        if (!show_beat)
                        {
                            ititl.IsChecked = false;
                        }
                        else
                        {
                            ititl.IsChecked = true;
                        }

                        ititl.Visibility = show_beat ? System.Windows.Visibility.Visible : Visibility.Collapsed;
                        //历史数据特殊处理
                        if (chart_navi.series_pack.is_history_trend)
                        {
                            ititl.IsChecked = false;
                            // On a history trend chart the beat toggle is unchecked even for
                            // foreign exchange. It is Hidden rather than Collapsed, so it keeps
                            // its slot and the other buttons do not shift.
                            ititl.Visibility = System.Windows.Visibility.Hidden;
                        }
                    }

                    // The main-force indicator is limited to Shanghai and Shenzhen A and B shares
                    // and their two indices.
                    bool show_power_indictors = _security.market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiIndex, Markets.ShenzhenStockA, Markets.ShenzhenIndex, Markets.ShenzhenStockB, Markets.ShanghaiStockB);



                    if (chart_navi.series_pack is CandleMainPack)
                    {
                        if (!show_power_indictors)
                        {
                            ititl.IsChecked = false;
                        }
                        ititl.Visibility = show_power_indictors ? System.Windows.Visibility.Visible : Visibility.Collapsed;
                    }
                    else if (chart_navi.series_pack is CandlePack)
                    {
                        // For a plain candle chart, it is the chart's own unusual_action_button
                        // that is hidden, not its toggle. The toggle stays visible from the reset
                        // above.
                        chart_navi.core_chart.unusual_action_button.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// Hides indicators that do not suit the market, or restores volume for ordinary markets.
        /// Fund markets lose MACD, KDJ and RSI. Foreign exchange loses every volume-based and
        /// oscillator pack listed below. Each hidden toggle is unchecked and set to Hidden.
        /// </summary>
        private void set_index_hide_state()
        {
            if (_security.market.IsOneOf(Markets.ShanghaiFund, Markets.ShenzhenFund))
            {
                foreach (ChartWidget chart_navi in chart_grid.Children)
                {
                    if (chart_navi.series_pack is MacdPack || chart_navi.series_pack is KdjPack || chart_navi.series_pack is RsiPack)
                    {
                        IconToggleButton ititl = get_togglebutton(chart_navi);
                        if (ititl != null)
                        {
                            ititl.IsChecked = false;
                            ititl.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
            else if (_security.market.IsOneOf(Markets.BasicForeignExchange, Markets.ReverseForeignExchange, Markets.CrossForeignExchange))
            {

                //重置，否则会出现之前显示的指标消失了，新得指标却没有被勾选上的情况
                foreach (ChartWidget chart_navi in chart_grid.Children)
                {
                    if (chart_navi.series_pack is VolumePack || chart_navi.series_pack is candle_volume_pack ||
                        chart_navi.series_pack is candle_amount_pack || chart_navi.series_pack is CandleOBV_Pack ||
                        chart_navi.series_pack is CandleFundBarginHuntingPack || chart_navi.series_pack is CandleCapitalWarehousePack ||
                        chart_navi.series_pack is KdjPack || chart_navi.series_pack is RsiPack || chart_navi.series_pack is CandleVrPack ||
                        chart_navi.series_pack is CandleWrPack || chart_navi.series_pack is CandleBiasPack || chart_navi.series_pack is CandleAsiPack)
                    {
                        IconToggleButton ititl = get_togglebutton(chart_navi);
                        if (ititl != null)
                        {
                            ititl.IsChecked = false;
                            ititl.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
            else 
            {
                // In the fallback branch, a quotation chart group leaves its volume toggles alone
                // unless it is a multi-stock chart, and a multi-period chart always leaves them
                // alone.
                if (_is_quotation_chart_group && _chart_style_type != ChartGroupType.MultiStockChart)
                {
                    return;
                }

                if(_chart_style_type == ChartGroupType.MutilPeriodChart)
                {
                    return;
                }

                // Only the checked state is restored here; making the toggle visible again is left
                // to set_index_display_state. For example, a switch from a fund back to a stock
                // re-checks Volume here, while the MACD button hidden for the fund becomes visible
                // only through that other method.
                foreach (ChartWidget chart_navi in chart_grid.Children)
                {
                    if (chart_navi.series_pack is VolumePack || chart_navi.series_pack is candle_volume_pack)
                    {
                        IconToggleButton ititl = get_togglebutton(chart_navi);
                        if (ititl != null)
                        {
                            ititl.IsChecked = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first IconToggleButton in toggle_panel whose Name equals the chart pack's
        /// display_name or pack_name, or null when none matches. Unlike set_right_state, it does
        /// not test toggle_panel for null.
        /// </summary>
        private IconToggleButton get_togglebutton(ChartWidget chart_navi)
        {
            foreach (object obj in toggle_panel.Children)
            {
                if (obj is IconToggleButton)
                {
                    if ((obj as IconToggleButton).Name == chart_navi.series_pack.display_name ||
                        (obj as IconToggleButton).Name == chart_navi.series_pack.pack_name)
                    {
                        return obj as IconToggleButton;
                    }  
                    else if ((obj as IconToggleButton).Name == "WR" && chart_navi.series_pack.display_name == "W&R")
                    {
                        // The W&R indicator's button is named WR, so this pair is matched by hand;
                        // the general name comparison would never find it.
                        return obj as IconToggleButton;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Replaces a main-force chart's title with two fixed entries: the label in the
        /// security-name brush, and a blue note that the statistic works only on the daily period.
        /// FillTitleBarContent uses it whenever the chart is not on the day period.
        /// </summary>
        private void set_main_title_bar_content(ChartWidget chart_navi)
        {
            List<summary_value> summary_value_list = new List<summary_value>();
            summary_value_list.Add(new summary_value("主力  ", "Brush.SecurityName"));
            summary_value_list.Add(new summary_value("统计 : 该指标只在日线周期下有效。", "brushes.blue"));

            TitleBarDataNotifyEventArgs data = new TitleBarDataNotifyEventArgs();
            foreach (var m in summary_value_list)
            {
                // Each entry is wrapped as a FieldValue under an empty key in the list that
                // ApplyData renders. The title is left untouched when the chart has no
                // titleConfig.
                data.NoIndexListDataDic.Add(new KeyValuePair<string, FieldValue>("", new FieldValue(m)));
            }
            if (chart_navi.core_chart.titleConfig != null)
                chart_navi.core_chart.titleConfig.ApplyData(null, data);
        }

        /// <summary>
        /// Builds the title for the two Lu Gu Tong packs. is_position picks holdings or money flow
        /// as the label. The note depends on the period: off the daily period it says the indicator
        /// is daily-only. On the daily period with show_title it says the stock is not a Lu Gu Tong
        /// target. On the daily period without show_title it is an empty string.
        /// </summary>
        private void set_lgt_title_bar_content(ChartWidget chart_navi, bool is_position, bool is_day, bool show_title)
        {
            String title = "陆股通持股量";
            if (!is_position)
                title = "陆股通资金流";

            String title_content = "";
            if (!is_day)
            {
                title_content = "该指标只在日线周期下有效。";
            }
            else if (show_title)
            {
                title_content = "该个股非陆股通标的";
            }

            List<summary_value> summary_value_list = new List<summary_value>();
            summary_value_list.Add(new summary_value(title, "Brush.SecurityName"));
            summary_value_list.Add(new summary_value(title_content, "brushes.blue"));

            TitleBarDataNotifyEventArgs data = new TitleBarDataNotifyEventArgs();
            foreach (var m in summary_value_list)
            {
                data.NoIndexListDataDic.Add(new KeyValuePair<string, FieldValue>("", new FieldValue(m)));
            }
            if (chart_navi.core_chart.titleConfig != null)
                chart_navi.core_chart.titleConfig.ApplyData(null, data);
        }

        /// <summary>
        /// Writes a placeholder title for a formula pack that has nothing to show. The pack's name
        /// is drawn in the security-name brush, followed by a highlighted no-data-for-this-stock
        /// note.
        /// </summary>
        private void set_Formula_title_bar_content(ChartWidget chart_navi, String packname)
        {
            String title_content = "暂无该个股相关数据。";

            List<summary_value> summary_value_list = new List<summary_value>();
            summary_value_list.Add(new summary_value(packname, "Brush.SecurityName"));
            summary_value_list.Add(new summary_value(title_content, "Brush.TextHighlight"));

            TitleBarDataNotifyEventArgs data = new TitleBarDataNotifyEventArgs();
            foreach (var m in summary_value_list)
            {
                data.NoIndexListDataDic.Add(new KeyValuePair<string, FieldValue>("", new FieldValue(m)));
            }
            if (chart_navi.core_chart.titleConfig != null)
                chart_navi.core_chart.titleConfig.ApplyData(null, data);
        }
        /// <summary>
        /// Renders the candle chart's title row: the period label, the security name in its rise or
        /// fall colour, and one TextBlock in title_ma_panel per summary entry. TextBlocks are
        /// reused between calls and only added when the panel is short of them.
        /// </summary>
        private void FillCandleBarContent(List<summary_value> summary_value_list)
        {
            var candle_period = this.module_period;
            var cn_period = candle_period.ToString();
            r_k_name_lab.Content = cn_period;

            var foreground_resource_key = Helpers.GetSelfStockBrushColorKey(this.security);
            security_name_lab.Content = security_name.Trim();
            Weldalio.Sdk.Controls.ContentControlExtension.SetForegroundKey(security_name_lab, foreground_resource_key);

            foreach (var summary_value_item in summary_value_list)
            {
                // The loop adds at most one block per entry until the panel holds as many blocks
                // as there are entries. For example, with 2 blocks and 5 entries, the first three
                // passes each add a block and the last two add none, leaving 5.
                if (title_ma_panel.Children.Count < summary_value_list.Count)
                {
                    var color_tb = new System.Windows.Controls.TextBlock();
                    Weldalio.Sdk.Controls.TextBlockExtension.SetFontSizeKey(color_tb, "FontSize.Smallest");
                    title_ma_panel.Children.Add(color_tb);
                    color_tb.Margin = new System.Windows.Thickness(0, 0, 12, 0);
                }
            }

            var index = 0;
            foreach (var text_item in summary_value_list)
            {
                var color_tb = title_ma_panel.Children[index] as System.Windows.Controls.TextBlock;
                (title_ma_panel.Children[index] as System.Windows.Controls.TextBlock).Margin = new System.Windows.Thickness(0, 0, 12, 0);
                // Setting Text to an empty string clears the inlines left from the previous call,
                // so the runs added below replace the old text instead of being appended to it.
                color_tb.Text = "";

                // An entry with no custom colour takes its colour from the theme resource key. An
                // entry with a custom colour string is painted with a brush parsed by con, unless
                // the block's current foreground already prints as that same string. In that case
                // the run just inherits the block's foreground.
                if (text_item.diy_color_str.Length == 0)
                {
                    var run = new Run(text_item.string_value);
                    Weldalio.Sdk.Controls.RunExtension.SetForegroundKey(run, text_item.foreground_resource_key);

                    color_tb.Inlines.Add(run);
                } 
                else
                {
                    if (!color_tb.Foreground.ToString().Equals(text_item.diy_color_str))
                    {
                        Brush foreground_brush = (Brush)con.ConvertFromString(text_item.diy_color_str);
                        Run run = new Run(text_item.string_value) { Foreground = foreground_brush };

                        color_tb.Inlines.Add(run);
                    }
                    else 
                    {
                        Run run = new Run(text_item.string_value);
                        color_tb.Inlines.Add(run);
                    }
                   
                }
                

                // An up or down mark appends a 6×10 arrow path after the text. Trimming is turned
                // off so the text and arrow are not cut down to an ellipsis.
                if (text_item.show_mark == SeriesMark.up)
                {
                    var mark_path = Theme.MakePath("DrawingGroup.TitleBarUpArrowRise", "Brush.Rise");
                    mark_path.Height = 10;
                    mark_path.Width = 6;
                    mark_path.Margin = new System.Windows.Thickness(2, 0, 0, 0);
                    color_tb.Inlines.Add(mark_path);
                    color_tb.TextTrimming = TextTrimming.None;
                }
                else if (text_item.show_mark == SeriesMark.down)
                {
                    var mark_path = Theme.MakePath("DrawingGroup.TitleBarDownArrowGreen", "Brush.Fall");
                    mark_path.Height = 10;
                    mark_path.Width = 6;
                    mark_path.Margin = new System.Windows.Thickness(2, 0, 0, 0);
                    color_tb.Inlines.Add(mark_path);
                    color_tb.TextTrimming = TextTrimming.None;
                }

                index++;
            }

            // Blocks beyond the entries used are blanked and their margin set to zero rather than
            // removed, so they take no width but stay available for a longer list later. With 5
            // blocks and 3 entries, blocks 3 and 4 are blanked.
            for (int i = index; i < title_ma_panel.Children.Count; i++)
            {
                (title_ma_panel.Children[i] as System.Windows.Controls.TextBlock).Text = string.Empty;
                (title_ma_panel.Children[i] as System.Windows.Controls.TextBlock).Margin = new System.Windows.Thickness(0);
            }
        }

        /// <summary>
        /// Routes new title data to the first chart whose pack matches series_type, and stops at
        /// that chart. Candle charts also match on their currently shown sub-pack. They are filled
        /// through FillCandleBarContent, or blanked when the list is null. Trend charts take
        /// notify_args as they are.
        /// </summary>
        public void FillTitleBarContent(List<summary_value> summary_value_list, Type series_type, TitleBarDataNotifyEventArgs notify_args = null)
        {
            foreach (ChartWidget chart_navi in chart_grid.Children)
            {
                var pack = chart_navi.series_pack;
                if (pack is CandlePack)
                {
                    if (pack.GetType() == series_type || ((pack as CandlePack).cur_show_pack != null && (pack as CandlePack).cur_show_pack.GetType() == series_type))
                    {
                        if (summary_value_list != null)
                        {
                            FillCandleBarContent(summary_value_list);
                            break;
                        }
                        else
                        {
                            foreach (var tb in title_ma_panel.Children)
                            {
                                (tb as System.Windows.Controls.TextBlock).Text = string.Empty;
                                (tb as System.Windows.Controls.TextBlock).Margin = new System.Windows.Thickness(0);
                            }
                            break;
                        }
                    }
                }
                else if (pack is TrendAndMaPack)
                {
                    if (pack.GetType() == series_type)
                    {
                        if (chart_navi.core_chart.titleConfig != null)
                            chart_navi.core_chart.titleConfig.ApplyData(null, notify_args);
                        break;
                    }
                }
                else if (pack is TradeTrendAndMaPack)
                {
                    if (pack.GetType() == series_type)
                    {
                        if (chart_navi.core_chart.titleConfig != null)
                            chart_navi.core_chart.titleConfig.ApplyData(null, notify_args);
                        break;
                    }
                }
                else if (pack is CandleMainPack)
                {
                    // A main-force chart off the day period gets the fixed daily-only title. On
                    // the day period it falls through to the generic fill at the end of the loop
                    // body.
                    if (pack.GetType() == series_type)
                    {
                        if (pack.candle_period != Periods.day)
                        {
                            set_main_title_bar_content(chart_navi);
                            break;
                        }
                    }
                }
                else if (pack is CandleLgtPositionPack || pack is CandleLgtMoneyPack)
                {
                    if (pack.GetType() == series_type)
                    {
                        bool is_position = pack is CandleLgtPositionPack;
                        // A Lu Gu Tong chart off the day period shows the daily-only note. On the
                        // day period, notify_args.index == 1 shows the not-a-target note. Any
                        // other index falls through to the generic fill with the real summary
                        // values.
                        if (pack.candle_period != Periods.day)
                        {
                            set_lgt_title_bar_content(chart_navi, is_position, false, false);
                            break;
                        }
                        else
                        {
                            if (notify_args != null && notify_args.index == 1)
                            {
                                set_lgt_title_bar_content(chart_navi, is_position, true, true);
                                break;
                            }
                        }
                    }
                }

                // This is the generic case for every other pack type and for the fall-throughs
                // above. The summary list is applied only when it is not null. A matching chart
                // with a null list is skipped, and the search goes on to the next chart.
                if (pack.GetType() == series_type && summary_value_list != null)
                {
                    TitleBarDataNotifyEventArgs data = new TitleBarDataNotifyEventArgs();
                    foreach (var m in summary_value_list)
                    {
                        data.NoIndexListDataDic.Add(new KeyValuePair<string, FieldValue>("", new FieldValue(m)));
                    }
                    if (chart_navi.core_chart.titleConfig != null)
                        chart_navi.core_chart.titleConfig.ApplyData(null, data);
                    break;
                }
            }
        }

        /// <summary>
        /// Like the generic title fill, but a chart must also have a pack_name equal to packname,
        /// so several formula charts of the same pack type can be told apart. The search stops at
        /// the first chart that matches. An index of 1 in notify_args swaps the values for the
        /// no-data placeholder titled with the pack's display name.
        /// </summary>
        public void FillFormulaTitleBarContent(String packname, List<summary_value> summary_value_list, Type series_type, TitleBarDataNotifyEventArgs notify_args = null)
        {
            foreach (ChartWidget chart_navi in chart_grid.Children)
            {
                var pack = chart_navi.series_pack;
                if (pack.GetType() == series_type && summary_value_list != null && packname == pack.pack_name)
                {
                    TitleBarDataNotifyEventArgs data = new TitleBarDataNotifyEventArgs();
                    if (notify_args != null && notify_args.index == 1)
                    {
                        set_Formula_title_bar_content(chart_navi, pack.display_name);
                    }
                    else
                    {
                        foreach (var m in summary_value_list)
                        {
                            data.NoIndexListDataDic.Add(new KeyValuePair<string, FieldValue>("", new FieldValue(m)));
                        }
                        if (chart_navi.core_chart.titleConfig != null)
                            chart_navi.core_chart.titleConfig.ApplyData(null, data);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Forwards overlap data to every candle and trend chart, without stopping at the first
        /// one. Both the group's own _security and the overlaid sec are passed, along with index,
        /// so titleConfig can label the overlay against the main security.
        /// </summary>
        public void FillOverLapTitleBarContent(List<summary_value> summary_value_list, TitleBarDataNotifyEventArgs notify_args, Int32 index, Security sec)
        {
            foreach (ChartWidget chart_navi in chart_grid.Children)
            {
                var pack = chart_navi.series_pack;
                if (pack is CandlePack || pack is TrendAndMaPack)
                {
                    if (chart_navi.core_chart.titleConfig != null)
                        chart_navi.core_chart.titleConfig.ApplyOverLapData(null, notify_args, _security, index, sec);
                }
            }
        }

        /// <summary>
        /// Builds the widget's visual tree and returns a new layout with root_grid as its content.
        /// The three children are docked to the bottom of root_panel in the order added, so the
        /// stack rises from toggle_panel at the bottom, through the danmaku strip, to the chart
        /// area.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout()
        {
            var layout = new WidgetLayout();

            DockPanel.SetDock(toggle_panel, Dock.Bottom);
            root_panel.Children.Add(toggle_panel);

            //弹幕内容
            DockPanel.SetDock(danmaku_panel, Dock.Bottom);
            root_panel.Children.Add(danmaku_panel);

            DockPanel.SetDock(parent_chart_grid, Dock.Bottom);
            
            root_panel.Children.Add(parent_chart_grid);
            // chart_grid and grid_mask share one cell of parent_chart_grid. The mask is added
            // second, so it is drawn over the charts.
            parent_chart_grid.Children.Add(chart_grid);
            parent_chart_grid.Children.Add(this.grid_mask);

            root_grid.Children.Add(root_panel);
            // summary_box is a second child of root_grid, so it overlays the whole docked panel
            // rather than taking space in it.
            root_grid.Children.Add(summary_box);

            // The handler runs on every visibility change, whether the widget is being shown or
            // hidden. Whenever the widget can float and move, the summary box is hidden.
            IsVisibleChanged += delegate (object sender, DependencyPropertyChangedEventArgs e)
            {
                if (this._is_can_move_float)
                {
                    summary_box.Visibility = System.Windows.Visibility.Hidden;
                }

            };

            layout.Content = root_grid;
            return layout;
        }

        /// <summary>
        /// Appends an item to the widget's context menu unless the group type rules it out.
        /// Multi-period groups need IsShowInMutilPeriod, multi-stock groups need
        /// IsShowInMultiStockType, and all other groups always accept the item. A MenuItem is made
        /// visible before it is added.
        /// </summary>
        private void AddMenuItemToContextMenu(object item, bool IsShowInMutilPeriod, bool IsShowInMultiStockType)
        {
            //判断周期和种类是否符合显示条件
            if ((chart_style_type == ChartGroupType.MutilPeriodChart && !IsShowInMutilPeriod)
                || (chart_style_type == ChartGroupType.MultiStockChart && !IsShowInMultiStockType))
            {
                return;
            }

            if (item is MenuItem)
            {
                (item as MenuItem).Visibility = Visibility.Visible;
            }
            this.ContextMenu.Items.Add(item);
        }

        /// <summary>
        /// Adds the axis submenu with normal, percent and log choices. It passes false for both
        /// flags, so multi-period and multi-stock groups never get it. The Header is set after the
        /// item is added; the menu already holds that same object, so the header still appears.
        /// </summary>
        private void AddChangeAxisToMenu()
        {
            //坐标切换
            MenuItem axis_switch_item = new MenuItem();
            AddMenuItemToContextMenu(axis_switch_item, false, false);
            axis_switch_item.Header = "坐标切换";

            MenuItem axis_y_price = new MenuItem
            {
                Header = "普通坐标"
            };

            MenuItem axis_y_percent = new MenuItem
            {
                Header = "百分比坐标"
            };

            MenuItem axis_y_log = new MenuItem
            {
                Header = "对数坐标"
            };


            axis_switch_item.Items.Add(axis_y_price);
            axis_switch_item.Items.Add(axis_y_percent);
            axis_switch_item.Items.Add(axis_y_log);

            // Each time the price item's visibility changes, which happens as the submenu opens,
            // the check marks are resynced from the shared ChangeAxisType value. Any value other
            // than percent or log, including one never set, checks the normal item.
            axis_y_price.IsVisibleChanged += delegate (object sender, DependencyPropertyChangedEventArgs e)
            {
                if (family != chart_family.trend && this._candle_navi != null && _candle_navi.series_pack is CandlePack)//对于趋势和自定义主图无切换坐标
                {
                    if (ChangeAxisType.change_axis_type == axis_type.percent.ToString())
                    {
                        axis_y_percent.IsChecked = true;
                        axis_y_price.IsChecked = false;
                        axis_y_log.IsChecked = false;
                    }
                    else if (ChangeAxisType.change_axis_type == axis_type.log.ToString())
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

            axis_y_price.Click += delegate (object sender, RoutedEventArgs e)
            {
                // Clicking the choice already in effect does nothing, which avoids re-applying the
                // axis and reloading the drawn lines for no change.
                if (axis_y_price.IsChecked)
                {
                    return;
                }

                axis_y_price.IsChecked = true;
                axis_y_percent.IsChecked = false;
                axis_y_log.IsChecked = false;

                // The choice is stored three ways: in the static value that the visibility handler
                // reads, under the function_set/axis_type key in personal_center, and on the axis
                // through set_ya.
                ChangeAxisType.change_axis_type = axis_type.normal.ToString();

                personal_center.instance.SetValue("function_set/axis_type/change_axis_type", axis_type.normal.ToString());

                set_ya(axis_type.normal);

                // 画线重载
                ConsoleCommands.app_reload_drawline_command.command.Execute(null, Application.Current.MainWindow);
                //bratenor
                WeldalioBratenor.Current.SendActionExtraPage(PageNames.QuotationPage, BratenorInputDevice.mouse, BratenorUserInput.left_click, BratenorBurying.static_action_burying, new string[] { "普通坐标", "右键" });

            };

            // Same sequence as the normal item: uncheck the other two items, store and save the
            // percent value, apply it with set_ya, reload the drawn lines, and send an action
            // event tagged with the item's label and a right-click marker.
            axis_y_percent.Click += delegate (object sender, RoutedEventArgs e)
            {
                if (axis_y_percent.IsChecked)
                {
                    return;
                }

                axis_y_percent.IsChecked = true;
                axis_y_price.IsChecked = false;
                axis_y_log.IsChecked = false;

                ChangeAxisType.change_axis_type = axis_type.percent.ToString();
                personal_center.instance.SetValue("function_set/axis_type/change_axis_type", axis_type.percent.ToString());
                set_ya(axis_type.percent);

                // 画线重载
                ConsoleCommands.app_reload_drawline_command.command.Execute(null, Application.Current.MainWindow);
                //bratenor
                WeldalioBratenor.Current.SendActionExtraPage(PageNames.QuotationPage, BratenorInputDevice.mouse, BratenorUserInput.left_click, BratenorBurying.static_action_burying, new string[] { "百分比坐标", "右键" });

            };

            // Same sequence for the log axis. The checked flags are assigned in a different order
            // here, but they end in the same exclusive state.
            axis_y_log.Click += delegate (object sender, RoutedEventArgs e)
            {
                if (axis_y_log.IsChecked)
                {
                    return;
                }
                axis_y_price.IsChecked = false;
                axis_y_log.IsChecked = true;
                axis_y_percent.IsChecked = false;

                ChangeAxisType.change_axis_type = axis_type.log.ToString();
                personal_center.instance.SetValue("function_set/axis_type/change_axis_type", axis_type.log.ToString());
                set_ya(axis_type.log);

                // 画线重载
                ConsoleCommands.app_reload_drawline_command.command.Execute(null, Application.Current.MainWindow);
                //bratenor
                WeldalioBratenor.Current.SendActionExtraPage(PageNames.QuotationPage, BratenorInputDevice.mouse, BratenorUserInput.left_click, BratenorBurying.static_action_burying, new string[] { "对数坐标", "右键" });
            };
        }
    }
    #endregion
}
