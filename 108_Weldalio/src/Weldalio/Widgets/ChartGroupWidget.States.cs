/*
 * Keeps a chart group's UI in step with its current security and its indicator values. The
 * Security setter maps a chosen security to a related one, stores it, passes it to each non-null
 * child chart and then runs a chain of toolbar and button state updates. Those updates read the
 * stored _security, so they must run after the assignment. Other methods put indicator values into
 * the title bar and the remaining values into the summary box, reusing TextBlocks across updates.
 * Toolbar toggles a market does not support are unchecked and collapsed, and flags remember a
 * forced uncheck so the toggle is checked again when a supporting security returns.
 */
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms.VisualStyles;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Xps;
using CefSharp.DevTools.CSS;
using System.Windows.Input;
using System.Windows.Interop;
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Trade;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Field = Weldalio.Core.Field;
using Rectangle = System.Drawing.Rectangle;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Interface;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Weldalio.Sdk.Service;
using static Weldalio.UI.Theme;
using System.Web;
using System.Windows.Media.Effects;

namespace Weldalio.Widgets
{
    public partial class ChartGroupWidget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, 
        IChartFamilySettable, IRelativeSecurityType, IPeriodSettable, i_zoominable, i_can_selecteable, 
        IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable,
        IFunctionSettable,IDoubleClick,i_indictorKeys_settable, ITradeInterface,IHistroyCharting,IDateTimeConfigurable
        ,IBTSDateReplyed,ICancelDrawWarnLine,INewThemeColorChangedInterface,ISmallWindowConfig
        ,ISmallWindowIndicatorConfig,IUSATradingStateSettable, ITempChartGroupForMultiPeriod
    {
        #region Methods

        /// <summary>
        /// Moves entries flagged show_in_title into TextBlocks of title_ma_panel and returns the
        /// other entries in their input order, ready for the summary box. An empty input returns a
        /// new empty list without touching the panel.
        /// </summary>
        public List<KeyValuePair<String, summary_value>> remove_ma_value(List<KeyValuePair<string, summary_value>> dic, CandlePack pack)
        {
            if (dic.Count == 0)
            {
                return new List<KeyValuePair<string, summary_value>>();
            }

            //显示在标题栏的指标值放入标题栏，其余的加入返回的列表中
            List<KeyValuePair<string, summary_value>> rvalue = new List<KeyValuePair<string, summary_value>>();
            // i counts title entries seen so far. A new TextBlock is added only when the panel has
            // fewer than i + 1 children, so the panel grows to the largest title count ever needed
            // and never shrinks here.
            int i = 0;
            foreach (KeyValuePair<String, summary_value> item in dic)
            {
                if (item.Value.show_in_title)//指标候选移动到标题栏的
                {
                    if (title_ma_panel.Children.Count < i + 1)
                    {
                        TextBlock temp = new TextBlock();
                        temp.SetFontSizeKey(FontKeys.Smaller);
                        title_ma_panel.Children.Add(temp);
                        // The 12-unit right margin depends on the whole dictionary's count, not on
                        // how many entries go to the title, so a single title entry among several
                        // others still gets the spacing.
                        if (dic.Count > 1)
                        {
                            temp.Margin = new Thickness(0, 0, 12, 0);
                        }

                    }
                    ++i;
                }
                else
                {
                    rvalue.Add(new KeyValuePair<String, summary_value>(item.Key, item.Value));
                }
            }

            // Second pass: the j-th title entry fills the j-th TextBlock, matching the order the
            // first pass used when it created the blocks.
            int j = 0;
            foreach (KeyValuePair<String, summary_value> item in dic)
            {
                if (item.Value.show_in_title)
                {
                    TextBlock temp_tb = title_ma_panel.Children[j] as TextBlock;
                    // Assigning Text replaces the block's existing inlines, so runs and arrows
                    // from the previous update are not appended a second time.
                    temp_tb.Text = "";
                    if (dic.Count > 1)
                    {
                        temp_tb.Margin = new Thickness(0, 0, 12, 0);
                    }
                    var value = item.Value;
                    // Colour choice: with no custom colour string the run takes its foreground
                    // from the theme resource key. If the block's current foreground already
                    // prints as the custom string, the run inherits it. Otherwise con converts the
                    // string into a new Brush for this run only.
                    if (value.diy_color_str.Length == 0)
                    {
                        Run temp_run = new Run(item.Key + item.Value.string_value);
                        //根据颜色资源Key从主题parser中获取颜色
                        temp_run.SetForegroundKey(value.foreground_resource_key);
                        temp_tb.Inlines.Add(temp_run);
                    }
                    else if (temp_tb.Foreground.ToString().Equals(value.diy_color_str))
                    {
                        temp_tb.Inlines.Add(new Run(item.Key + item.Value.string_value));
                    }
                    else
                    {
                        Brush color = (Brush)con.ConvertFromString(value.diy_color_str);
                        temp_tb.Inlines.Add(new Run(item.Key + item.Value.string_value) { Foreground = color });
                    }

                    // Rise and Fall marks add a small 6x10 arrow path after the value. Trimming is
                    // turned off so the arrow is not cut off by an ellipsis.
                    if (item.Value.show_mark == SeriesMark.Rise)
                    {
                        var arrow = Pathes.MakePath("DrawingGroup.TitleBarUpArrowRise", BrushKeys.DataRise);
                        arrow.Height = 10;
                        arrow.Width = 6;
                        arrow.Margin = new Thickness(2, 0, 0, 0);
                        temp_tb.Inlines.Add(arrow);
                        temp_tb.TextTrimming = TextTrimming.None;
                    }
                    else if (item.Value.show_mark == SeriesMark.Fall)
                    {
                        var arrow = Pathes.MakePath("DrawingGroup.TitleBarDownArrowGreen", BrushKeys.DataFall);
                        arrow.Height = 10;
                        arrow.Width = 6;
                        arrow.Margin = new Thickness(2, 0, 0, 0);
                        temp_tb.Inlines.Add(arrow);
                        temp_tb.TextTrimming = TextTrimming.None;
                    }

                    ++j;
                }
            }

            // Blanks blocks left over from an earlier, longer update. For example, with 5 blocks
            // and 3 title entries now, blocks 3 and 4 are cleared while blocks 0 to 2 hold the new
            // values.
            for (int k = j; k < title_ma_panel.Children.Count; k++)
            {
                (title_ma_panel.Children[k] as TextBlock).Text = String.Empty;
            }


            return rvalue;
        }

        /// <summary>
        /// 更新摘要框的显示内容
        /// </summary>
        private void update_summary_box_UI()
        {
            // Because && binds before ||, this returns when floating is allowed and the dictionary
            // is empty, or for any HF chart style, whatever the dictionary holds.
            if (is_can_move_float && summary_dictionary.Count <= 0 || _chart_style_type == ChartGroupType.HF)
            {
                return;
            }
            // Resizes the rows to match summary_dictionary. With 2 rows and 5 entries, old_count
            // is 2 and the loop adds 3 rows. Extra rows are removed from the end until the counts
            // match.
            if (summary_box.ItemsPanel.Children.Count < summary_dictionary.Count)
            {
                int old_count = summary_box.ItemsPanel.Children.Count;
                for (int i = 0; i < summary_dictionary.Count - old_count; ++i)
                {
                    // Each row is a DockPanel with the key at a fixed 48 width on the left and the
                    // value at a fixed 85 width, right-aligned. The value fill further down
                    // depends on this child order.
                    DockPanel big_panel = new DockPanel() { LastChildFill = true };
                    TextBlock t1 = new TextBlock() { TextAlignment = TextAlignment.Left, Width = 48, Margin = new Thickness(1)};
                    t1.SetFontSizeKey(FontKeys.Smaller);
                    DockPanel.SetDock(t1, Dock.Left);
                    TextBlock t2 = new TextBlock() { TextAlignment = TextAlignment.Right, Width = 85, Margin = new Thickness(1) };
                    t2.SetFontSizeKey(FontKeys.Smaller);
                    DockPanel.SetDock(t2, Dock.Right);
                    big_panel.Children.Add(t1);
                    big_panel.Children.Add(t2);

                    summary_box.ItemsPanel.Children.Add(big_panel);
                }
            }
            else if (summary_box.ItemsPanel.Children.Count > summary_dictionary.Count)
            {
                while (summary_box.ItemsPanel.Children.Count > 0 && summary_box.ItemsPanel.Children.Count > summary_dictionary.Count)
                {
                    summary_box.ItemsPanel.Children.RemoveAt(summary_box.ItemsPanel.Children.Count - 1);
                }
            }

            // When there are no rows and floating is not allowed, the box is hidden. Nothing in
            // this method makes it visible again.
            if (summary_box.ItemsPanel.Children.Count == 0 && !is_can_move_float)
            {
                summary_box.Visibility = Visibility.Hidden;
            }

            // Rows and dictionary entries are paired by position. The resize above ensures every
            // index has a row.
            int index = 0;
            foreach (KeyValuePair<string, summary_value> item in summary_dictionary)
            {
                UIElement temp = summary_box.ItemsPanel.Children[index];

                (((temp as DockPanel).Children[0]) as TextBlock).Text = item.Key;
                (((temp as DockPanel).Children[1]) as TextBlock).Text = item.Value.string_value;
                ((((temp as DockPanel).Children[1]) as TextBlock)).SetForegroundKey(item.Value.foreground_resource_key);

                ++index;
            }
            summary_box.Focusable = false;
        }

        //设置图组内K线的各种按钮状态
        private void set_mulity_trend_button_state()
        {
            // Only quotation chart groups carry these add, reduce and refresh buttons. Charts
            // whose series pack is not TrendAndMaPack are skipped.
            if (!_is_quotation_chart_group)
            {
                return;
            }
            foreach (ChartWidget item in chart_grid.Children)
            {
                if (item == null || (!(item.series_pack is TrendAndMaPack)))
                {
                    continue;
                }
                // With the RiseFallTrendColor config on, the buttons are hidden only for New Third
                // Board or Beijing, foreign exchange and spot markets. With it off, they are
                // hidden for futures or spot, options and New Third Board or Beijing. Every other
                // case shows all three.
                bool breal = Helpers.GetSpecialConfig(Functions.RiseFallTrendColor);
                if (breal)
                {
                    if (Security.Market.IsOneOfNewThreeOrBeiJing() ||
                        Security.Market.IsForeignExchange() || Security.Market.IsSpot())
                    {
                        item.core_chart.add_button.Visibility = Visibility.Collapsed;
                        item.core_chart.reduce_button.Visibility = Visibility.Collapsed;
                        item.core_chart.refresh_button.Visibility = Visibility.Collapsed;
                        continue;
                    }
                    item.core_chart.add_button.Visibility = Visibility.Visible;
                    item.core_chart.refresh_button.Visibility = Visibility.Visible;
                    item.core_chart.reduce_button.Visibility = Visibility.Visible;
                }
                else if (Security.Market.IsFutureOrSpot() || Security.Market.IsOption() || Security.Market.IsOneOfNewThreeOrBeiJing())
                {
                    item.core_chart.add_button.Visibility = Visibility.Collapsed;
                    item.core_chart.reduce_button.Visibility = Visibility.Collapsed;
                    item.core_chart.refresh_button.Visibility = Visibility.Collapsed;
                }
                else
                {
                    item.core_chart.add_button.Visibility = Visibility.Visible;
                    item.core_chart.refresh_button.Visibility = Visibility.Visible;
                    item.core_chart.reduce_button.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// The group's current security. The setter maps the incoming value and then drives the
        /// full refresh chain. The getter returns the stored field unchanged.
        /// </summary>
        public Security Security
        {
            get
            {
                return _security;
            }
            set
            {
                // Maps the incoming security first: checkbox-related groups use the Hong Kong
                // counterpart, and any other related type asks releted_security_manager. No
                // mapping happens for no_related or for null or bad values.
                if (releted_type == security_releted_type.checkbox_related && !Security.IsNullOrBad(value))
                {
                    value = china_hongkong_compare_data.instance.get_hk_security(value);
                }
                else if (releted_type != security_releted_type.no_related && !Security.IsNullOrBad(value))
                {
                    value = releted_security_manager.get_releated_security(value);
                }

                // These two calls also run when the same security is set again.
                set_danmuku_state(value);
                // Setting the same security again only refreshes the rights button text and
                // visibility, skipping the costly reload below.
                if (_security == value)
                {
                    if (_security != null)
                    {
                        set_right_state();
                    }
                    return;
                }

                // The box hiding and StopPositionAndResting run before the null and SPECIAL check,
                // so they also run for a value that is then rejected.
                HidePositionRestingBox(); //每次切换合约的时候隐藏掉“持仓盈亏”和“动态估值”框

                StopPositionAndResting(value);

                // A null value or a SPECIAL market returns without storing it, so _security keeps
                // the previous security.
                if (value == null || value.Market.ToString() == "SPECIAL")
                {
                    return;
                }

                // The state methods below read _security or Security, so this assignment must come
                // before them.
                _security = value;
                set_right_state();
                set_mulity_trend_button_state();

                ShowAuctionArea();

                foreach (ChartWidget candle_chart in chart_grid.Children)
                {
                    if (candle_chart == null)
                    {
                        continue;
                    }

                    candle_chart.Security = _security;
                }
                // 判断当前证券是否是TAS证券
                if (Helpers.GetSpecialConfig(Functions.TASCode))
                {
                    IsSecurityTas();
                }

                set_index_display_state();
                set_index_hide_state();
                set_qzx_hide_state();
                SetManualPythonIndicatorsState();
                set_index_manager_state();
                SetMultiPeriodCombobox();

                SetBigVolumnState();
                // After the first assignment, a group that is not visible stops here and skips the
                // cross-line, context-menu, name request and history-window work. The first
                // assignment always continues, because first_init is cleared only past this check.
                if (!first_init && !this.IsVisible)
                {
                    return;
                }
                first_init = false;

                reset_cross_line();
                reset_jetoncontrol();

                if (_is_show_context_menu)
                {
                    init_context_menu();
                }
                request_code_name();

                if (_history_window != null && _history_window.IsVisible)
                {
                    _history_window.Hide();
                }

                // Any stored zoom selection date with a year above 1000 is reset to 1 January of
                // year 1, so the group's candle info keeps no zoom date from the previous
                // security.
                var info = candle_instance.get_instance().get_candle_info(group_id);
                if (info.m_zoom_in_out_sel_date.Year > 1000)
                {
                    info.m_zoom_in_out_sel_date = new System.DateTime(1, 1, 1);
                }

                return;
            }
        }

        /// <summary>
        /// Clears isTAS first, then requests the TASCode field for the security. It sets isTAS to
        /// true only when the reply holds a non-null value whose upper-case text contains "TAS".
        /// </summary>
        private async void IsSecurityTas() 
        {
            isTAS = false;
            List<QuoteField> tasListFields = new List<QuoteField>() 
            {
                            QuoteFields.TASCode
            };
            var r = await NewProtocol.DataCenter.RequestRealtimeV2(Security, tasListFields);
            // The reply is read into RealtimeReplyData before r.Reset() is called, so the parsed
            // data is built from the reply as it was received.
            var data = new RealtimeReplyData(r, tasListFields);
            r.Reset();

            if (data.data.ContainsKey(_security))
            {
                Dictionary<Field, object> dic_field_value = data.data[_security];
                if (dic_field_value[QuoteFields.TASCode] != null && dic_field_value[QuoteFields.TASCode].ToString().ToUpper().Contains("TAS"))
                {
                    isTAS = true;
                }
            }
        }

        /// <summary>
        /// 判断证券是否支持竞价
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        private bool IfSupportAuction(Security security)
        {
            // Shanghai and Shenzhen A and B, ShanghaiRisk and ShanghaiCDR markets support auction.
            // Otherwise Beijing A securities and members of the security index list also qualify.
            // Everything else returns false.
            bool ifSupport = false;
            if (security.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShanghaiRisk
                        , Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiCDR))
            {
                ifSupport = true;
            }
            if (!ifSupport)
            {
                if (Sdk.SecurityToBlock.instance.IsBeiJingA(security) || SecurityExtension.GetSecurityIndexList().Contains(security))
                {
                    ifSupport = true;
                }
            }
            return ifSupport;
        }

        /// <summary>
        /// 设置手工添加的Python指标显示状态
        /// </summary>
        private void SetManualPythonIndicatorsState()
        {
            // 获取手工Python指标
            foreach (var child in toggle_panel.Children)
            {
                // Only non-system icon toggles are checked. A toggle whose name no longer matches
                // a manually added Python indicator is unchecked and collapsed. Toggles that still
                // match are left as they are and are not made visible here.
                if (child != null)
                {
                    Weldalio.CompositeControl.IconToggleButton button = child as Weldalio.CompositeControl.IconToggleButton;
                    if (button != null)
                    {
                        if (button != null)
                        {
                            if (!button.IsSystemButton)
                            {
                                if (!CheckManulAddPythonIndicatorsExist(button.Name))
                                {
                                    // 如果工具栏按钮当前是选中状态，则将其改为非选中状态
                                    if ((child as ToggleButton).IsChecked == true)
                                    {
                                        (child as ToggleButton).IsChecked = false;
                                    }

                                    // 手工python指标不显示
                                    (child as ToggleButton).Visibility = Visibility.Collapsed;
                                }
                            }

                        }

                    }
                }
            }
        }




        /// <summary>
        /// 期转现按钮显示状态设置
        /// </summary>
        private void set_qzx_hide_state()
        {
            // The toggle named 期转现 is shown only for securities where IsQzxFuture is true. When it
            // is hidden while checked, is_qzx_muauly_close records this.
            if (!_security.IsQzxFuture())
            {
                foreach (var child in toggle_panel.Children)
                {
                    if (child != null && child is ToggleButton && child is ToggleButton)
                    {

                        // 期转现按钮记忆状态
                        if (((child as ToggleButton)).Name == "期转现")
                        {
                            // 如果工具栏按钮当前是选中状态，则将其改为非选中状态
                            if ((child as ToggleButton).IsChecked == true)
                            {
                                (child as ToggleButton).IsChecked = false;
                                // Remembers the forced uncheck so the toggle can be checked again
                                // when a supporting security returns.
                                is_qzx_muauly_close = true; // 当前是手动关闭
                            }

                            // 期转现按钮隐藏
                            (child as ToggleButton).Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            else if (_security.IsQzxFuture())
            {
                foreach (var child in toggle_panel.Children)
                {
                    if (child != null && child is ToggleButton && child is ToggleButton)
                    {
                        if (((child as ToggleButton)).Name == "期转现")
                        {

                            // Restores the check taken away when the toggle was hidden. For
                            // example, a user with it on switches to a stock and then back to such
                            // a future, and the toggle is on again. The flag is cleared so this
                            // happens only once.
                            if (is_qzx_muauly_close == true)
                            {
                                (child as ToggleButton).IsChecked = true;
                                is_qzx_muauly_close = false;
                            }
                            (child as ToggleButton).Visibility = Visibility.Visible;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 上证归属按钮展示设置
        /// </summary>
        private void SetBigVolumnState()
        {
            // 从指标个数中查找BigVolumePack
            if (Security.Market.IsChinaFutures()
                    || Security.Market.IsOption())
            {
                // For China futures and options, the toggle tagged BigVolumePack is shown and its
                // earlier forced uncheck is restored. The loop stops at the first toggle with that
                // tag.
                foreach (var child in toggle_panel.Children)
                {
                    if (child != null && child is ToggleButton && child is ToggleButton)
                    {
                        if ((child as ToggleButton).Tag != null && (((child as ToggleButton)).Tag).ToString() == "BigVolumePack")
                        {

                            if (is_bigVolumn_muauly_close == true)
                            {
                                (child as ToggleButton).IsChecked = true;
                                is_bigVolumn_muauly_close = false;
                            }
                            (child as ToggleButton).Visibility = Visibility.Visible;
                            break;
                        }
                    }
                }
            }
            else
            {
                // For all other markets the toggle is collapsed. If it was checked, it is
                // unchecked and is_bigVolumn_muauly_close is set so the later show branch can
                // re-check it.
                foreach (var child in toggle_panel.Children)
                {
                    if (child != null && child is ToggleButton && child is ToggleButton)
                    {
                        if ((child as ToggleButton).Tag != null && (((child as ToggleButton)).Tag).ToString() == "BigVolumePack")
                        {
                            // 如果工具栏按钮当前是选中状态，则将其改为非选中状态
                            if ((child as ToggleButton).IsChecked == true)
                            {
                                (child as ToggleButton).IsChecked = false;
                                is_bigVolumn_muauly_close = true; // 当前是手动关闭
                            }

                            // 上证归属按钮隐藏
                            (child as ToggleButton).Visibility = Visibility.Collapsed;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Click handler form. It opens BelongsWindow content for the current security name and
        /// security without setting IsExposed.
        /// </summary>
        private async void set_belongs_header(object sender, RoutedEventArgs e)
        {
            await BelongsWindow.Current.setContent(new BelongsConfiguare() { securityName = this.security_name, security = this.Security });
        }

        /// <summary>
        /// Awaitable form of the same call that also passes the IsExposed flag.
        /// </summary>
        private async Task set_belongs_header(bool isexposed)
        {
            await BelongsWindow.Current.setContent(new BelongsConfiguare()
            {
                securityName = this.security_name,
                security = this.Security,
                IsExposed = isexposed
            });
        }

        /// <summary>
        /// Replaces the content of the child UserControl with a centred no-history-data label and
        /// sets is_nofity_lb_show.
        /// </summary>
        public void reset_popup_content()
        {
            // The label panel is built once and reused on later calls.
            if (this.nofity_dp == null)
            {
                this.nofity_dp = new DockPanel();
                Label lb = new Label()
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center
                };

                #region

                lb.set_ui_text("HistoryTrend.NoHistoryData");

                #endregion

                this.nofity_dp.Children.Add(lb);
            }

            is_nofity_lb_show = true;

            UserControl panel = this.Child as UserControl;
            if (panel != null)
                panel.Content = nofity_dp;
        }

        /// <summary>
        /// Puts root_grid back as the child UserControl's content, clearing the content first, and
        /// clears the notice flag. If the child is not a UserControl, only the flag changes.
        /// </summary>
        public void recover_popup_content()
        {
            UserControl panel = this.Child as UserControl;
            if (panel != null)
            {
                panel.Content = null;
                panel.Content = root_grid;
            }
            is_nofity_lb_show = false;
        }

        private void set_danmuku_state(Security value)
        {

        }

        /// <summary>
        /// 设置复权按钮的显示状态和文字
        /// </summary>
        private void set_right_state()
        {
            //根据市场判断复权按钮是否显示
            bool bLegalMarket = _security.Market.IsNotOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex,
                                                            Markets.HongkongIndex, Markets.UsaIndex,
                                                            Markets.JalsavanIndex, Markets.JalsavanTreeIndustry,
                                                            Markets.BasicForeignExchange,
                                                            Markets.CrossForeignExchange,
                                                            Markets.ReverseForeignExchange,
                                                            Markets.ShanghaiBond, Markets.ShenzhenBond,
                                                            Markets.USTD,
                                                            Markets.UZZI, Markets.USKI, Markets.UZKI) &&
                                !_security.Market.IsFutureOrSpot() &&
                                !_security.Market.Equals(Markets.PreciousMetal) && !_security.Market.IsOption() &&
                                !_security.Market.IsNeedReveal();
            // Requires a non-null _security, which the setter guarantees before calling this.
            // Visibility follows the market only in quotation groups, but the button text is
            // updated in any group that has the button.
            if (_candle_navi != null && _candle_navi.core_chart.chufuquan_button != null)
            {
                if (this._is_quotation_chart_group)
                {
                    _candle_navi.core_chart.chufuquan_button.Visibility = bLegalMarket
                        ? Visibility.Visible
                        : Visibility.Collapsed;
                }

                // The text follows the shared fuquan_state right status: backward, exclude or
                // forward. Any other status leaves the current text unchanged.
                string key = RightManager.instance.get_key_value("fuquan_state");
                switch (RightManager.instance.GetRight(key).Status)
                {
                    case RightStatus.Backward://后复权
                        {
                            _candle_navi.core_chart.chufuquan_button.set_ui_text("Charting.Rights.Backward");

                            break;
                        }
                    case RightStatus.Exclude://不复权
                        {

                            _candle_navi.core_chart.chufuquan_button.set_ui_text("Charting.Rights.Exclude");
                            break;
                        }
                    case RightStatus.Forward://前复权
                        {

                            _candle_navi.core_chart.chufuquan_button.set_ui_text("Charting.Rights.Forward");
                            break;
                        }
                }
            }
        }
        #endregion
    }
}
