/*
 * Keeps the shown security and the quotation tab bar in step with the chart groups held in
 * candle_list, trend_list and tick_list. Setting Security pushes the value into the multi-period
 * page, the draw-line tool, the trend chart and the K-chart group, then refreshes tab visibility
 * and the F10 caption. change_page dispatches shortcut codes: a code selects a tab, sets a
 * drawing-tool mode, deletes a drawing, or falls through to a period switch by key. Period and
 * indicator switches go through is_changing_period as a reentrancy guard and branch on whether
 * more than one quotation bar exists. Most members index candle_list[0] and tab_list[0] directly,
 * so both lists must be non-empty first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using Weldalio.Core;
using DrawLineTools_instance = Weldalio.Common.DrawLineTools_instance;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using QuotationBar = Weldalio.CompositeControl.QuotationBar;
using QuotationBarCommand = Weldalio.CompositeControl.QuotationBarCommand;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    public partial class ChartGridWidget : Widget, ISecuritySettable, IQuotationEvent, i_jeton_control_setable, IQuotationChartSet, Sdk.ModuleModel.ISecuritiesSettable, IWeekEventLanguage, INewThemeColorChangedInterface, IChangeCodeNotify, IGetFocusedSecurity
    {
        /// <summary>
        /// The getter returns the backing field; the setter fans the new value out to every
        /// dependent view, in an order where later steps read state set by earlier ones.
        /// </summary>
        public Security Security
        {
            get
            {
                return _security; 
            }
            set 
            { 
                // The field is assigned first because every helper below reads this._security or
                // the Security getter.
                _security = value;
                // The multi-period page may not exist yet; when it does, it gets the value through
                // its field, not a property setter.
                if(m_mutil_period_page != null)
                {
                    m_mutil_period_page._security = value;
                }
                /*非期货单只显示分时
                 * ||
                 * 期货单只显示K线与分时*/
                bool temp = Security.IsNullOrBad(this._security) || (!Security.IsNullOrBad(this._security) && !Weldalio.DataModel.Business.MarketTypeExtension.IsChinaFutures(this._security.Market));
                // temp is true when the security is null or bad, or its market is not a China
                // futures market. A stock therefore passes true, and a futures contract passes
                // false.
                this.ChangedTickToTrend(temp);
                temp = Security.IsNullOrBad(this._security) || (!Security.IsNullOrBad(this._security) && !Weldalio.DataModel.Business.MarketTypeExtension.IsHasSecondPeriodChinaFutures(this._security.Market));
                // Same rule, but the test is whether the market has second-level futures periods.
                this.ChangedSecondToTrend(temp);
                // Clears the key-raised flag of the shared candle zoom lock, so zoom state does
                // not carry over to the new security.
                candle_instance.get_instance().lock_candle_zoom_info.is_key_raised = false;  
                //设置画线工具的证券对象
                if (DrawLineTools_instance.instance.draw_line_Widget != null)
                    (DrawLineTools_instance.instance.draw_line_Widget as Weldalio.Sdk.ModuleModel.ISecuritySettable).Security = value;
                
                // The first trend chart gets the security here only when the tab bar exists,
                // exactly one trend chart exists and the bar has no tabs yet.
                if (security_chart_tab_bar != null && trend_list.Count == 1 &&
                    security_chart_tab_bar.list_tab_control.Count <= 0)
                    (trend_list[0] as ISecuritySettable).Security = value;
                // Independently of the case above, a trend chart whose security is still null or
                // bad is always given the new value.
                if (trend_list.Count > 0 && Core.Security.IsNullOrBad((trend_list[0] as ISecuritySettable).Security))
                {
                    (trend_list[0] as ISecuritySettable).Security = value;
                }
                // These calls run only after the chart groups hold the new security.
                // update_security_chart_tag reads it back through the getter to choose the F10
                // caption.
                this.ResetKChartGroupSecrity(this._security);
                reset_canvas_state();
                update_security_chart_tag();
                ClearStock_B(_security);
                ClearHongKongStock(_security);
                ClearUKStock(_security);
                // The overlap control of the shared drawing tools also follows the current
                // security.
                DrawLineTools_instance.instance.m_overlap_control.cur_security = value;

                // The auction state is refreshed only when the personal setting show_action is
                // exactly "auto". Any other value leaves it as it was.
                if (personal_center.instance.GetValue("function_set/information/show_action") == "auto")
                    update_acution_state(false);
                // F10 tag visibility is set last, after the captions and market-specific tabs have
                // been adjusted.
                SetF10TagVisibility();

            }
        }

        /// <summary>
        /// Hides the diagnosis tab (caption containing "诊股") for the UKQBYG market and leaves it
        /// alone for others; the tab is found by its caption text, so renaming the caption breaks
        /// this. Security.Market is read without a null check, so the security must not be null
        /// here.
        /// </summary>
        void ClearUKStock(Security security)
        {
            // Only the first quotation bar is scanned. This method only ever collapses the tab, so
            // switching to another market does not make it visible again here.
            foreach (var tag in tab_list[0].list_tab_control)
            {
                if(tag.Content != null && tag.Content.ToString().Contains("诊股"))
                {
                    if(security.Market.IsOneOf(Markets.UKQBYG))
                    {
                        tag.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
        }
        /// <summary>
        /// Forwards to the first candle chart through i_jeton_control_setable, so candle_list must
        /// hold at least one chart.
        /// </summary>
        public jeton_control get_jeton_control
        {
            get { return (candle_list[0] as i_jeton_control_setable).get_jeton_control; }
            set { (candle_list[0] as i_jeton_control_setable).get_jeton_control = value; }
        }

        /// <summary>
        /// The getter always reads the first candle chart. The setter chooses its target by
        /// visibility, so the two can address different charts.
        /// </summary>
        public bool foucs_return_to_chart_group
        {
            get { return (candle_list[0] as ChartGroupWidget).foucs_return_to_chart_group; }
            set 
            {
                // With exactly one candle chart and one trend chart, the flag goes to the first
                // visible chart, checked in this order: candle, trend, tick. If none is visible,
                // nothing is set. In every other layout, it goes to the candle chart.
                if (candle_list.Count==1 && trend_list.Count==1)
                {
                    if (candle_list[0].IsVisible)
                    {
                        (candle_list[0] as ChartGroupWidget).foucs_return_to_chart_group = value;
                        return;
                    }
                    if (trend_list[0].IsVisible)
                    {
                        (trend_list[0] as ChartGroupWidget).foucs_return_to_chart_group = value;
                        return;
                    }
                    if (tick_list.Count == 1 && tick_list[0].IsVisible)
                    {
                        (tick_list[0] as ChartGroupWidget).foucs_return_to_chart_group = value;
                        return;
                    }
                }
                else
                {
                    (candle_list[0] as ChartGroupWidget).foucs_return_to_chart_group = value;
                }
            }
        }

        /// <summary>
        /// Only F10Tag is acted on. Its caption follows the first matching rule: REITs, then
        /// Shenzhen or Shanghai fund markets or an OTC fund, then the listed futures markets, then
        /// JalsavanIndex, otherwise stock. A REIT traded on a fund market therefore gets the REITs
        /// caption, because that test comes first.
        /// </summary>
        private void update_security_chart_tag()
        {
            foreach (var tag in tab_list[0].list_tab_control)
            {
                // Tags without content are skipped, so calling ToString on them cannot fail.
                if (tag.Content == null) continue;
                var content_str = tag.Content.ToString();
                if (tag == F10Tag && Security != null)
                {
                    if (SecurityToBlock.instance.IsREITs(Security))
                    {
                        F10Tag.set_ui_text("Common.REITsProfile");
                    }
                    else if (Security.Market.IsOneOf(Markets.ShenzhenFund, Markets.ShanghaiFund) || Security.IsOtcFund())
                    {
                        F10Tag.set_ui_text("Common.FundProfile");
                    }
                    else if(Security.Market.IsOneOf(Markets.ShangHaiFutures, Markets.DaLianFutures,Markets.ZhengZhouFutures ,Markets.IndexFuture))
                    {
                        F10Tag.set_ui_text("Common.FuturesProfile");
                    }
                    else if (Security.Market.IsOneOf(Markets.JalsavanIndex))
                    {
                        F10Tag.set_ui_text("Common.IndexProfile");
                    }
                    else
                    {
                        F10Tag.set_ui_text("Common.StockProfile");
                    }
                }
            }
        }


        #region 分时
        /// <summary>
        /// 生成涨跌幅计算方式的菜单项：以收盘价除以昨日结算价、以收盘价除以昨日收盘价
        /// </summary>
        /// <param name="display_menu"></param>
        private void MakeShowRiseMenu(ref ContextMenu display_menu)
        {
            // The submenu offers two ways to compute the rise ratio. Each choice is stored as
            // "pre_settle" or "pre_close".
            var item_show_risetype = new MenuItem();
            display_menu.Items.Add(item_show_risetype);
            item_show_risetype.Header = "涨跌幅计算方式";
            var show_presettle_cap = new MenuItem() { Header = "以收盘价除以昨日结算价" };
            var show_preclose_cap = new MenuItem() { Header = "以收盘价除以昨日收盘价" };

            item_show_risetype.Items.Add(show_presettle_cap);
            item_show_risetype.Items.Add(show_preclose_cap);

            // A click stores the choice under function_set/information/risetype and applies it to
            // the first candle chart at once. ToLower leaves these all-lowercase literals
            // unchanged.
            show_presettle_cap.Click += (sender, e) =>
            {
                var text = "pre_settle";
                personal_center.instance.SetValue("function_set/information/risetype", text.ToLower(), true);
                (candle_list[0] as IChartGroupConfigurable).show_rise_type = text;
            };
            show_preclose_cap.Click += (sender, e) =>
            {
                var text = "pre_close";
                personal_center.instance.SetValue("function_set/information/risetype", text.ToLower(), true);
                (candle_list[0] as IChartGroupConfigurable).show_rise_type = text;
            };
            // Checkmarks are rebuilt each time the first option is shown or hidden. All items are
            // unchecked, then the one matching the chart's current value is checked. Any other
            // value leaves none checked.
            show_presettle_cap.IsVisibleChanged += (sender, e) =>
            {
                foreach (MenuItem item in item_show_risetype.Items)
                {
                    item.IsChecked = false;
                }
                var text = (candle_list[0] as IChartGroupConfigurable).show_rise_type;
                if (text == "pre_settle")
                {
                    show_presettle_cap.IsChecked = true;
                }
                else if (text == "pre_close")
                {
                    show_preclose_cap.IsChecked = true;
                }
            };
        }
        /// <summary>
        /// 生成设置缺口展示个数的菜单项
        /// </summary>
        /// <param name="display_menu"></param>
        private void MakeShowCapMenu(ref ContextMenu display_menu)
        {
            // The submenu sets how many gaps the candle chart marks, from one to five, or hides
            // them.
            var item_display_gap = new MenuItem();
            display_menu.Items.Add(item_display_gap);
            item_display_gap.Header = "显示缺口";
            var show_one_cap = new MenuItem() { Header = "显示1个缺口" };
            var show_two_cap = new MenuItem() { Header = "显示2个缺口" };
            var show_three_cap = new MenuItem() { Header = "显示3个缺口" };
            var show_four_cap = new MenuItem() { Header = "显示4个缺口" };
            var show_five_cap = new MenuItem() { Header = "显示5个缺口" };
            var show_hide_cap = new MenuItem() { Header = "隐藏缺口" };

            item_display_gap.Items.Add(show_one_cap);
            item_display_gap.Items.Add(show_two_cap);
            item_display_gap.Items.Add(show_three_cap);
            item_display_gap.Items.Add(show_four_cap);
            item_display_gap.Items.Add(show_five_cap);
            item_display_gap.Items.Add(show_hide_cap);
            // One gap is stored as "true" and hiding as "false", while two to five use named
            // strings. The checkmark handler below matches these same strings, so a new option
            // must be added in both places.
            show_one_cap.Click += (sender, e) =>
            {
                // A click does anything only while the candle chart is visible. Otherwise the
                // choice is neither stored nor applied.
                if (candle_list[0] != null && candle_list[0].IsVisible)
                {
                    var text = "true";
                    personal_center.instance.SetValue("function_set/information/show_gap", text.ToLower(), true);
                    (candle_list[0] as IChartGroupConfigurable).is_show_cap = text;
                }
            };
            show_two_cap.Click += (sender, e) =>
            {
                if (candle_list[0] != null && candle_list[0].IsVisible)
                {
                    var text = "two_cap";
                    personal_center.instance.SetValue("function_set/information/show_gap", text.ToLower(), true);
                    (candle_list[0] as IChartGroupConfigurable).is_show_cap = text;
                }
            };
            show_three_cap.Click += (sender, e) =>
            {
                if (candle_list[0] != null && candle_list[0].IsVisible)
                {
                    var text = "three_cap";
                    personal_center.instance.SetValue("function_set/information/show_gap", text.ToLower(), true);
                    (candle_list[0] as IChartGroupConfigurable).is_show_cap = text;
                }
            };
            show_four_cap.Click += (sender, e) =>
            {
                if (candle_list[0] != null && candle_list[0].IsVisible)
                {
                    var text = "four_cap";
                    personal_center.instance.SetValue("function_set/information/show_gap", text.ToLower(), true);
                    (candle_list[0] as IChartGroupConfigurable).is_show_cap = text;
                }
            };
            show_five_cap.Click += (sender, e) =>
            {
                if (candle_list[0] != null && candle_list[0].IsVisible)
                {
                    var text = "five_cap";
                    personal_center.instance.SetValue("function_set/information/show_gap", text.ToLower(), true);
                    (candle_list[0] as IChartGroupConfigurable).is_show_cap = text;
                }
            };
            show_hide_cap.Click += (sender, e) =>
            {
                if (candle_list[0] != null && candle_list[0].IsVisible)
                {
                    var text = "false";
                    personal_center.instance.SetValue("function_set/information/show_gap", text.ToLower(), true);
                    (candle_list[0] as IChartGroupConfigurable).is_show_cap = text;
                }
            };
            // Same refresh pattern as the rise menu: uncheck all, then check the option whose
            // stored string equals the chart's is_show_cap. The first match returns.
            show_one_cap.IsVisibleChanged += (sender, e) =>
            {
                foreach (MenuItem item in item_display_gap.Items)
                {
                    item.IsChecked = false;
                }
                var text = (candle_list[0] as IChartGroupConfigurable).is_show_cap;
                if (text == "true")
                {
                    show_one_cap.IsChecked = true;
                    return;
                }
                if (text == "two_cap")
                {
                    show_two_cap.IsChecked = true;
                    return;
                }
                if (text == "three_cap")
                {
                    show_three_cap.IsChecked = true;
                    return;
                }
                if (text == "four_cap")
                {
                    show_four_cap.IsChecked = true;
                    return;
                }
                if (text == "five_cap")
                {
                    show_five_cap.IsChecked = true;
                    return;
                }
                if (text == "false")
                {
                    show_hide_cap.IsChecked = true;
                    return;
                }
            };
        }
        #endregion

        #region take it to ModuleModel
        /// <summary>
        /// 只有在分时或者K线时才允许切换大周期平均线
        /// </summary>
        private void change_ma_show()
        {
            // The trend chart takes priority when it is visible; otherwise the candle chart is
            // used. The flag is inverted in place. If neither chart is visible, the call does
            // nothing.
            if (trend_list.Count > 0 && trend_list[0].IsVisible)
            {
                var pre0 = (trend_list[0] as IChartGroupConfigurable).menu_is_show_ma_line;
                (trend_list[0] as IChartGroupConfigurable).menu_is_show_ma_line = !pre0;
            }
            else if (candle_list.Count > 0 && candle_list[0].IsVisible)
            {
                var pre0 = (candle_list[0] as IChartGroupConfigurable).menu_is_show_ma_line;
                (candle_list[0] as IChartGroupConfigurable).menu_is_show_ma_line = !pre0;
            }
        }
        /// <summary>
        /// The explicit interface member forwards to the private toggle, so both entry points
        /// behave the same.
        /// </summary>
        void IQuotationChartSet.change_ma_show()
        {
            change_ma_show();
        }

        /// <summary>
        /// 获取当前里面使用的K线周期设置器
        /// </summary>
        /// <returns></returns>
        public IPeriodSettable get_period_settable()
        {
            // Returns null when the first candle chart does not implement IPeriodSettable.
            return candle_list[0] as IPeriodSettable;

        }

        /// <summary>
        /// Trend visibility comes from the selected tab command, while candle visibility comes from
        /// the chart's own IsVisible.
        /// </summary>
        public bool TrendVisibility
        {
            get
            {
                return tab_list[0].GetSelItemCommandName() == QuotationBarCommand.Trend;
            }
        }
        public bool CandleVisibility
        {
            get
            {
                return candle_list[0].IsVisible;
            }
        }

        /// <summary>
        /// Unlike the candle check, this one is guarded for an empty tick list.
        /// </summary>
        public bool TickVisibility
        {
            get
            {
                return this.tick_list.Count > 0 && this.tick_list[0].IsVisible;
            }
        }

        /// <summary>
        /// Codes are tested in sequence, so order matters. A code accepted by is_contans_period
        /// never reaches the literal tests below it, and anything unmatched is treated as a period
        /// key. "05" selects Candle when Trend is selected, and otherwise selects Trend, even from
        /// F10.
        /// </summary>
        public bool change_page(QuotationBar tab, string code)
        {
            
            if (code == "05")
            {
				if (tab.GetSelItemCommandName() == QuotationBarCommand.Trend)
					tab.SetSelItemByCommand(QuotationBarCommand.Candle);
				else
					tab.SetSelItemByCommand(QuotationBarCommand.Trend);
			}
            else if (code == "10")
            {
                tab.SetSelItemByCommand(QuotationBarCommand.F10);
            }
            else if (Helpers.is_contans_period(code))
            {
                change_selectindex_of_tab(tab, code);
            }
            else if (code == "CANDLE")
            {
                tab.SetSelItemByCommand(QuotationBarCommand.Candle);
            }
            else if (code == "TREND")
            {
                tab.SetSelItemByCommand(QuotationBarCommand.Trend);
            }
            else if (code == "70"
                    || code == "CYFX"
                    || code == "YLFX" || code == "ZCFX")
            {
                // With no draw-line widget, the code counts as handled and nothing changes.
                // Otherwise line mode is armed only when this widget is visible with the Candle
                // tab selected; any other state resets the mode to none.
                if (DrawLineTools_instance.instance.draw_line_Widget == null) return  true;

                if (this.IsVisible && DrawLineTools_instance.instance.draw_line_Widget != null && tab.GetSelItemCommandName() == QuotationBarCommand.Candle)
                {
                    (DrawLineTools_instance.instance.draw_line_Widget as IDrawlingConfigurable).add_drawline = DrawLine.DrawLineType.line;
                }
                else
                    (DrawLineTools_instance.instance.draw_line_Widget as IDrawlingConfigurable).add_drawline = DrawLine.DrawLineType.none;
            }
            else if (code == "71"
                    || code == "HJFX"
                    || code == "HJFG"
                    || code == "HJFGX"
                    )
            {
                // Same rule as the line-tool codes, but arming the cut mode.
                if (DrawLineTools_instance.instance.draw_line_Widget == null) return true;
                if (this.IsVisible && DrawLineTools_instance.instance.draw_line_Widget != null && tab.GetSelItemCommandName() == QuotationBarCommand.Candle)
                {
                    (DrawLineTools_instance.instance.draw_line_Widget as IDrawlingConfigurable).add_drawline = DrawLine.DrawLineType.cut;
                }
                else
                    (DrawLineTools_instance.instance.draw_line_Widget as IDrawlingConfigurable).add_drawline = DrawLine.DrawLineType.none;
            }
            else if (code == "F10")
            {
                tab.SetSelItemByCommand(QuotationBarCommand.F10);
            }
            else if (code == "Delete")
            {
                // The trend canvas is tried first if visible, otherwise the candle canvas. The
                // result is true when there is no trend canvas or a Delete call succeeds, and
                // false otherwise.
                if (drawline_instance.get_instance().get_cur_page_trend_DrawingCanvas() == null)
                    return true;
                if (drawline_instance.get_instance().get_cur_page_trend_DrawingCanvas().IsVisible)
                {
                    if (drawline_instance.get_instance().get_cur_page_trend_DrawingCanvas().Delete(null))
                        return true;
                }
                else if (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
                {
                    if (drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().Delete(null))
                        return true;
                }
                return false;
            }
            else if (code == "F5"
                     || code == "Enter" || code == "DoubleClick")
            {
                // From Trend, the candle page is selected only if its tag is visible. Keyboard
                // focus is then routed back to the candle chart.
                if (tab.GetSelItemCommandName() == QuotationBarCommand.Trend)
                {
                    if (CandleTag.Visibility == System.Windows.Visibility.Visible)
                        tab.SetSelItemByCommand(QuotationBarCommand.Candle);
                    if (candle_list[0] is IChartGroupConfigurable)
                        (candle_list[0] as IChartGroupConfigurable).foucs_return_to_chart_group = true;
                }
                else
                {
                    // A double-click on a single bar with the crosshair shown is left unhandled,
                    // so it does not leave the candle page.
                    if (tab_list.Count == 1 && code == "DoubleClick" && candle_list[0] is IChartGroupConfigurable && (candle_list[0] as IChartGroupConfigurable).menu_is_show_cross_line)
                    {
                        return false;
                    }
                    // Tags are made non-focusable around the switch and restored afterwards, so
                    // selecting Trend happens while no tag can take focus.
                    foreach (WeldalioTag tag in tab.list_tab_control)
                    {
                        tag.Focusable = false;
                    }
                    tab.SetSelItemByCommand(QuotationBarCommand.Trend);
                    foreach (WeldalioTag tag in tab.list_tab_control)
                    {
                        tag.Focusable = true;
                    }
                    if (trend_list[0] is IChartGroupConfigurable)
                        (trend_list[0] as IChartGroupConfigurable).foucs_return_to_chart_group = true;
                }
            }
            else
            {
                // Unmatched codes go to the key-based period switch, which returns false.
                return change_page_by_period(tab, code);
            }
            return false;
        }
        public bool IsArroundContainerSupport
        {
            get
            {
                // Surrounding containers are supported unless the F10 or diagnostic tag is
                // selected. No selection counts as supported.
                var select = tab_list[0];
                if (select.SelectedItem == null)
                {
                    return true;
                }
                else if (select.SelectedItem == F10Tag ||
                        select.SelectedItem == DiagnosticTag)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public bool change_page_by_period(QuotationBar tab, Period code)
        {
            // The period is matched by Id among all periods. An unknown period changes nothing and
            // returns false.
            foreach (var period in Helpers.GetAllPeiods(true, true))
            {
                if (period.Id() == code.Id())
                {
                    // The period-to-tag map is built on demand the first time it is needed empty.
                    if (dic_period_to_tab_index.Count == 0)
                    {
                        update_security_tab_by_list_box(true, is_show_period_combobox(false), false);
                    }
                    WeldalioTag target_tag = null;
                    // A period with its own visible tag is checked directly. Otherwise the first
                    // tag hosting a ComboBox is checked, its item whose Period compares equal is
                    // selected, and the bar switches period.
                    if (dic_period_to_tab_index.TryGetValue(period, out target_tag))
                    {
                        if (target_tag.IsVisible)
                            target_tag.IsChecked = true;
                        else
                        {
                            foreach (WeldalioTag hevotag in tab.list_tab_control)
                            {
                                if (hevotag.Content is ComboBox)
                                {
                                    ComboBox cb = (hevotag.Content as ComboBox);
                                    hevotag.IsChecked = true;
                                    foreach (var item in cb.Items)
                                    {
                                        if (item is ComboBoxItem)
                                        {
                                            object tag = (item as ComboBoxItem).Tag;
                                            if (tag != null && tag is Period && period.CompareTo(tag as Period) == 0)
                                            {
                                                cb.SelectedItem = item as ComboBoxItem;
                                            }
                                        }
                                    }
                                    break;
                                }
                            }
                            tab.ChangePeriod(period);
                        }

                    }
                    else
                    {
                        // A period with no mapped tag just falls back to the Candle page.
                        tab.SetSelItemByCommand(QuotationBarCommand.Candle);
                    }
                    (candle_list[0] as IPeriodSettable).module_period = period;
                    break;
                }
            }

            // The result is false on every path.
            return false;
        }
        /// <summary>
        /// Same flow as the Period overload, but the match is by the period's Key string. For
        /// example, a key that matches no period leaves the loop untouched and returns false.
        /// </summary>
        public bool change_page_by_period(QuotationBar tab, string key)
        {
            foreach (var period in Helpers.GetAllPeiods(true, true))
            {
                if (period.Key == key)
                {
                    if (dic_period_to_tab_index.Count == 0)
                    {
                        update_security_tab_by_list_box(true, is_show_period_combobox(false), false);
                    }
                    WeldalioTag target_tag = null;
                    if (dic_period_to_tab_index.TryGetValue(period, out target_tag))
                    {
                        if (target_tag.IsVisible)
                            target_tag.IsChecked = true;
                        else
                        {
                            foreach (WeldalioTag hevotag in tab.list_tab_control)
                            {
                                if (hevotag.Content is ComboBox)
                                {
                                    ComboBox cb = (hevotag.Content as ComboBox);
                                    hevotag.IsChecked = true;
                                    foreach (var item in cb.Items)
                                    {
                                        if (item is ComboBoxItem)
                                        {
                                            object tag = (item as ComboBoxItem).Tag;
                                            if (tag != null && tag is Period && period.CompareTo(tag as Period) == 0)
                                            {
                                                cb.SelectedItem = item as ComboBoxItem;
                                            }
                                        }
                                    }
                                    break;
                                }
                            }
                            tab.ChangePeriod(period);
                        }

                    }
                    else
                    {
                        tab.SetSelItemByCommand(QuotationBarCommand.Candle);
                    }
                    (candle_list[0] as IPeriodSettable).module_period = period;
                    break;
                }
            }

            return false;
        }

        public void SetCandleDate(DateTime datetime)
        {
            // Runs only when the first candle chart implements IChangeTrendCanldeSettable. It then
            // positions that chart's datetime axis at the given time.
            if (candle_list[0] is IChangeTrendCanldeSettable)
            {
                (candle_list[0] as ChartGroupWidget).datetime_axis_unloaded_location(datetime);
            }
        }

        void change_selectindex_of_tab(QuotationBar tab, string code)
        {
            bool found = false;
            // Only visible tags are compared. A Label's inner content or the tag content's text
            // must equal the code exactly, and the first match is checked.
            foreach (WeldalioTag htag in tab.list_tab_control)
            {
                if (htag.Visibility == System.Windows.Visibility.Visible)
                {
                    WeldalioTag target_tag = (WeldalioTag)htag;
                    string temp = "";
                    if (target_tag.Content is Label)
                    {
                        temp = (target_tag.Content as Label).Content.ToString();
                    }
                    else
                        temp = target_tag.Content.ToString();
                    if (code == temp)
                    {
                        (htag as WeldalioTag).IsChecked = true;
                        found = true;
                        break;
                    }
                }
            }
            if (!found)
            {
                // When no tag matches, the mini period combo box is searched by Period.name.
                foreach (ComboBoxItem item in MiniPeriodComboBox.Items)
                {
                    if ((item.Tag as Period).name == code)
                    {
                        // Clearing the selection first lets re-picking the current item still
                        // raise WPF's SelectionChanged.
                        MiniPeriodComboBox.SelectedItem = null;
                        MiniPeriodComboBox.SelectedItem = item;
                        break;
                    }
                }
            }
            // Focus is returned to the candle chart unless focus state marks a form list as
            // active.
            if (!FocusState.is_form_list)
                (candle_list[0] as IChartGroupConfigurable).foucs_return_to_chart_group = true;
        }

        //用于快捷键
        public bool change_page(string code)
        {
            // Every shortcut overload targets the first quotation bar. The sender argument is
            // ignored.
            QuotationBar select = tab_list[0];
            return change_page(select, code);
        }
        //用于快捷键
        public bool change_page(object sender, string code)
        {
            QuotationBar select = tab_list[0];
            return change_page(select, code);
        }

        //用于快捷键
        public bool change_page(Period period)
        {
            QuotationBar select = tab_list[0];
            return change_page_by_period(select, period);
        }


        #endregion 

        /// <summary>
        /// Returns the left or right dock panel of the chart tab bar's header.
        /// </summary>
        public System.Windows.Controls.DockPanel GetPanelFromHeader(bool is_Left)
        {
            if (is_Left)
            {
                return security_chart_tab_bar.left_panel;
            }
            else
            {
                return security_chart_tab_bar.right_panel;
            }
            
        }

        public IChartGroupConfigurable get_chart_group_configurable()
        {
            // Returns null when there is no candle chart.
            if (candle_list.Count > 0)
            {
                return candle_list[0] as IChartGroupConfigurable;
            }
            return null;
        }

        /// <summary>
        /// 全盘用，切换Period时候调用
        /// </summary>
        /// <param name="period"></param>
        /// <param name="pack_name"></param>
        public void change_period_and_button(Period period, string pack_name)
        {
            // is_changing_period blocks reentrant period changes for the length of the switch.
            if (is_changing_period)
                return;
            is_changing_period = true;
            // With several bars, every bar changes period. The guard is cleared before
            // MultiNameChanged runs, so the name change is not blocked. A single bar shows the
            // cursor and switches by Period.
            if (tab_list.Count > 1)
            {
                MultiPeriodChanged(period);
                is_changing_period = false;
                if (!string.IsNullOrEmpty(pack_name))
                    MultiNameChanged(pack_name);
            }
            else
            {
                System.Windows.Forms.Cursor.Show();
                change_page(period);
                is_changing_period = false;
            }
        }
        /// <summary>
        /// 全盘用，切换附图指标时候调用
        /// </summary>
        public void ChangeAttachedViceIndicator(Period period, string packName)
        {
            // Uses the same guard as change_period_and_button.
            if (is_changing_period)
                return;
            is_changing_period = true;
            if (tab_list.Count > 1)
            {
                // With several bars, the period changes and then every candle chart gets the pack
                // name, if one is given.
                MultiPeriodChanged(period);
                is_changing_period = false;
                if (!string.IsNullOrEmpty(packName))
                    MultipleAttachedFigureChanged(packName);
            }
            else
            {
                // With a single bar, packName is not used. The period name is translated to the
                // current language and passed to change_page(string), which matches it against
                // visible tag captions or the mini period list.
                var quotation_bar = tab_list[0];
                System.Windows.Forms.Cursor.Show();
                var code = period.name;
                code = UI.Theme.Languages.GetCurrentLanguageText(code, false);
                change_page(code);
                is_changing_period = false;
            }
        }
        private void MultipleAttachedFigureChanged(string packName)
        {
            // Applies the pack name to every candle chart, not only the first.
            foreach (var chart in candle_list)
            {
                (chart as IChartGroupConfigurable).CurrentAttachedViceIndicator = packName;
            }
        }
        public string AttachedViceIndicator
        {
            get
            {
                // Returns the first candle chart's indicator. The fixed literal is returned only
                // when candle_list is empty.
                foreach (var chart in candle_list)
                {
                    return (chart as IChartGroupConfigurable).CurrentAttachedViceIndicator;
                }
                return "成交量";
            }
        }

        /// <summary>
        /// Exposes _securities directly in both directions.
        /// </summary>
        public System.Collections.Generic.ICollection<Core.Security> securities 
        {
            get {
                return _securities;
            }
            set
            {
                _securities = value;
            }
        }
    }

}
