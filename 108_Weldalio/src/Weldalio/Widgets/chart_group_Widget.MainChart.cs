/*
 * Builds and manages the chart group's toolbar of indicator toggle buttons and sets up the group's
 * charts according to the chart family it is given. add_to_main_chart creates a candle overlay
 * pack from a fixed set of names, and AddToTrendChart adds the single trend-chart "分时九转" switch.
 * Both register their buttons in list_all_main_toggle_btn and toggle_panel. The shared
 * is_setting_btn_state flag lets a Checked handler uncheck the other buttons without their own
 * handlers reacting. Button states are saved under "layout_set/layout_btn_state/<page_name>/..."
 * through personal_center, but only after is_first_init is false. The family setter assigns a
 * group id or builds a dedicated trend ChartWidget, and on the first candle setup it subscribes to
 * rights, resize and self-stock events.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
namespace Weldalio.Widgets
{
    public partial class chart_group_Widget : Widget, IChartGroup, ISecuritySettable, IChartGroupConfigurable, IChartFamilySettable, IRelativeSecurityType
        , IPeriodSettable, i_zoominable, i_can_selecteable, IStatisticConfigurable, i_set_dock_grid, i_jeton_control_setable, IChangeTrendCanldeSettable
        , IFunctionSettable, IDoubleClick, i_indictorKeys_settable, ITradeInterface, IHistroyCharting, IDateTimeConfigurable, IProductTypeSettable, IWeekEventListenerNode
    {
        /// <summary>
        /// 添加一个主图指标,同时返回对应的切换按钮
        /// </summary>
        public IconToggleButton add_to_main_chart(string series_pack_name, ChartWidget main_navi, chart_family family, bool is_check, bool is_show, bool is_main_series_in_group = false, int group_manager_id = -1, bool is_in_quotation = false)
        {
            // The left margin of 3 spaces this button away from the previous one in the docked
            // toolbar.
            IconToggleButton toggle_button = new IconToggleButton { Margin = new Thickness(3, 0, 0, 0) };
            CandleBasePack series_pack = null;
            // series_pack_name must be one of the seven names below. Any other name leaves
            // series_pack null, and the dereference after the switch then throws a
            // NullReferenceException.
            switch (series_pack_name)
            {
                case "CandleBollPack": 
                    series_pack = new CandleBollPack(main_navi, is_main_series_in_group, group_manager_id);
                    break;
                case "CandleEnePack":
                    series_pack = new CandleEnePack(main_navi, is_main_series_in_group, group_manager_id);
                    break;
                case "CandleExpmaPack":
                    series_pack = new CandleExpmaPack(main_navi, is_main_series_in_group, group_manager_id);
                    break;
                case "CandleMaPack":
                    // CandleMaPack is the only pack that also receives is_in_quotation.
                    series_pack = new CandleMaPack(main_navi, is_main_series_in_group, group_manager_id,is_in_quotation);
                    break;
                case "Candle9ZhuanPack":
                    series_pack = new Candle9ZhuanPack(main_navi, is_main_series_in_group, group_manager_id);
                    break;
                case "CandleDkxPack":
                    series_pack = new CandleDkxPack(main_navi, is_main_series_in_group, group_manager_id);
                    break;
                case "CandleBbiPack":
                    series_pack = new CandleBbiPack(main_navi, is_main_series_in_group, group_manager_id);
                    break;
            }
            // The key the caller passed in maps to the pack's own pack_name in both global
            // dictionaries, so a later call with the same key overwrites the earlier entry.
            series_pack.family = family;
            system_variable_instance.instance.DicKeyToMainPackName[series_pack_name] = series_pack.pack_name;
            system_variable_instance.instance.DicKeyToPackName[series_pack_name] = series_pack.pack_name;
            ((CandlePack)main_navi.series_pack).AllMainSerise.Add(series_pack);
            // When is_show is true the new pack becomes the one displayed, replacing any earlier
            // pack. The pack is added to AllMainSerise whether it is shown or not.
            if (is_show)
            {
                ((CandlePack)main_navi.series_pack).cur_show_pack = series_pack;
            }
            // Name and Text both hold the display name, which remove_chart matches against. Tag
            // keeps the original series_pack_name key.
            toggle_button.Text = series_pack.display_name;
            toggle_button.Name = series_pack.display_name;
            toggle_button.Tag = series_pack_name;
            // In quotation mode only the nine-turn and DKX buttons get the new-feature adorner. It
            // is evaluated each time the button becomes visible and removed each time it is
            // hidden.
            if (is_in_quotation )
            {
                if((series_pack_name == "Candle9ZhuanPack" || series_pack_name == "CandleDkxPack") )
                {
                    toggle_button.IsVisibleChanged += new DependencyPropertyChangedEventHandler((s1, e1) =>
                    {
                        if ((bool)e1.NewValue)
                        {
                            set_adorner(series_pack_name, toggle_button);
                        }
                        else
                        {
                            set_has_adorner(toggle_button, false);
                        }
                    });
                }
            }
            // IsChecked is assigned before the Checked and Unchecked handlers are attached.
            // Because of this, the initial state neither changes cur_show_pack nor writes the
            // layout setting.
            list_all_main_toggle_btn.Add(toggle_button);
            DockPanel.SetDock(toggle_button, Dock.Left);
            toggle_panel.Children.Add(toggle_button);
            bingdingComboBox(toggle_button);
            toggle_button.IsChecked = is_check;

            // The handler runs on the preview stage, so setting Handled stops the click before the
            // toggle button processes it. A guest on a non-B2B product therefore can never check
            // the nine-turn or BBI indicator.
            toggle_button.PreviewMouseLeftButtonDown += new MouseButtonEventHandler((sender, e) =>
            {
                if (series_pack_name == "Candle9ZhuanPack" || series_pack_name == "CandleBbiPack")
                {
                    if (!ProductInfo.Current.IsB2BProduct() && NewProtocol.CurrentToken.IsGuest)
                    {
                        Helpers.ShowGuestUserMessageBox(new List<string>() { "尊敬的用户：", "    您好，云帆小秘提醒您正式注册登录之后可获得更多看盘特权，提升看盘体验\r\n", "用户特权：","1.毫秒级的行情数据传输速度", "2.云帆深一度特色指标牛熊线、神奇九转等","3.新增核心功能抢先体验。", "......" }, 518, 516);
                        e.Handled = true;
                        return;
                    }
                }
            });
            toggle_button.Checked += new RoutedEventHandler((sender, e) =>
            {
                // The guard ignores the Checked events raised while this handler is re-setting
                // every button itself.
                if (is_setting_btn_state)
                    return;
                // Telemetry is sent only when the pointer is over the button. A check set from
                // code while the pointer is elsewhere is not reported.
                if (toggle_button.IsMouseOver)
                {
                    WeldalioBratenor.Current.SendActionInPage(24874, BratenorInputDevice.user_input, BratenorUserInput.mouse_left_click, BratenorBurying.CountClick | BratenorBurying.TimingClick, new string[] { (sender as ToggleButton).Name, "指标" });
                }
                // The choice is persisted only for candle charts, outside first initialisation,
                // and not in single_stock layout. For example, page "p1" showing "BOLL" writes key
                // "layout_set/layout_btn_state/p1/candle_index", field "BOLL", value "true".
                if (family == chart_family.candle && !is_first_init && this.chart_style_type != ChartGroupType.single_stock)
                {
                    personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/candle_index", series_pack.display_name, "true");
                }
                CandlePack pack = (CandlePack)main_navi.series_pack;
                if (pack != null)
                {
                    // The overlay takes the main pack's current candle period so that it is
                    // computed on the same period as the candles underneath it.
                    series_pack.candle_period = pack.candle_period;
                }
                ((CandlePack)main_navi.series_pack).cur_show_pack = series_pack;
                // While the flag is true, unchecking every button (this one included) raises
                // Unchecked events that return at once. Without the flag, each of those handlers
                // would set cur_show_pack back to null and save "false". Afterwards this button is
                // re-checked, so only one main indicator stays checked.
                is_setting_btn_state = true;
                foreach (IconToggleButton btn in list_all_main_toggle_btn)
                {
                    btn.IsChecked = false;
                }
                // Checking any main indicator also turns off the menu's MA-line option.
                menu_is_show_ma_line = false;
                toggle_button.IsChecked = true;
                is_setting_btn_state = false;
            });
            toggle_button.Unchecked += new RoutedEventHandler((sender, e) =>
            {
                if (is_setting_btn_state)
                    return;
                // The nine-turn overlay draws into a separate NineControl, so its marks are
                // cleared explicitly when that pack is the one being hidden.
                if (((CandlePack)main_navi.series_pack).cur_show_pack is Candle9ZhuanPack)
                {
                    NineControl control = main_navi.core_chart.FindNineControl() as NineControl;
                    if (control != null)
                    {
                        control.Clear();
                    }
                }
                // Uses the same conditions and key path as the Checked handler, but writes
                // "false".
                if (family == chart_family.candle && !is_first_init && this.chart_style_type != ChartGroupType.single_stock)
                {
                    personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/candle_index", series_pack.display_name, "false");
                }
                ((CandlePack)main_navi.series_pack).cur_show_pack = null;
            });
            return toggle_button;
        }

        /// <summary>
        /// 添加到 分时上的操作
        /// </summary>
        public IconToggleButton AddToTrendChart(ChartWidget main_navi, bool is_check, bool is_show, bool is_main_series_in_group = false, int group_manager_id = -1, bool is_in_quotation = false)
        {
            // Unlike add_to_main_chart, this creates no series pack. It only switches the
            // nine-turn flag on the TrendAndMaPack that main_navi already holds.
            IconToggleButton toggle_button = new IconToggleButton { Margin = new Thickness(3, 0, 0, 0) };
            toggle_button.Text = "分时九转";
            toggle_button.Name = "分时九转";
            list_all_main_toggle_btn.Add(toggle_button);
            DockPanel.SetDock(toggle_button, Dock.Left);
            toggle_panel.Children.Add(toggle_button);
            bingdingComboBox(toggle_button);
            // As in add_to_main_chart, the initial IsChecked is set before the handlers exist, so
            // it triggers no guest check and no layout write.
            toggle_button.IsChecked = is_check;
            // is_show writes the backing field _is_show_9zhuan directly, while the handlers below
            // go through the is_show_9zhuan member.
            if (is_show)
            {
                ((TrendAndMaPack)main_navi.series_pack)._is_show_9zhuan = true;
            }

            toggle_button.Checked += new RoutedEventHandler((sender, e) =>
            {
                if (is_setting_btn_state)
                    return;
                // For a guest on a non-B2B product the check is reverted. Setting IsChecked to
                // false raises this button's Unchecked handler, which clears is_show_9zhuan and,
                // after first init, saves "false".
                if (!ProductInfo.Current.IsB2BProduct() && NewProtocol.CurrentToken.IsGuest)
                {
                    toggle_button.IsChecked = false;
                    Helpers.ShowGuestUserMessageBox(new List<string>() { "尊敬的用户：", "    您好，云帆小秘提醒您正式注册登录之后可获得更多看盘特权，提升看盘体验\r\n", "用户特权：","1.毫秒级的行情数据传输速度", "2.云帆深一度特色指标牛熊线、神奇九转等","3.新增核心功能抢先体验。", "......" }, 518, 516);
                    return;
                }
                ((TrendAndMaPack)main_navi.series_pack).is_show_9zhuan = true;
                if (!is_first_init)
                {
                    // Trend state is stored under "trend_index", separate from the candle
                    // "candle_index" key, with the fixed field "分时九转".
                    personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/trend_index", "分时九转", "true");
                }
                toggle_button.IsChecked = true;
                is_setting_btn_state = false;
            });
            toggle_button.Unchecked += new RoutedEventHandler((sender, e) =>
            {
                if (is_setting_btn_state)
                    return;
                //9转 刷新时无法清掉，只能手动清
                ((TrendAndMaPack)main_navi.series_pack).is_show_9zhuan = false;
                if (!is_first_init)
                {
                    personal_center.instance.SetLayoutValue("layout_set/layout_btn_state/" + page_name + "/trend_index", "分时九转", "false");
                }
            });
            // In quotation mode the adorner follows visibility, as for the candle nine-turn
            // button, using "分时九转" as its tip key.
            if (is_in_quotation)
            {
                toggle_button.IsVisibleChanged += new DependencyPropertyChangedEventHandler((s1, e1) =>
                {
                    if ((bool)e1.NewValue)
                    {
                        set_adorner("分时九转", toggle_button);
                    }
                    else
                    {
                        set_has_adorner(toggle_button, false);
                    }
                });
            }
            return toggle_button;
        }


  

        /// <summary>
        /// HasAdorner and IsShowAdorner are always set together to the same value.
        /// </summary>
        private void set_has_adorner(DependencyObject obj, bool is_has)
        {

            AdornerHelper.SetHasAdorner(obj, is_has);
            AdornerHelper.SetIsShowAdorner(obj, is_has);
        }
        /// <summary>
        /// The persisted value "new_func_tip/&lt;name&gt;" decides whether the new-function marker
        /// is shown. Until that value is "1", the marker appears, and the first click stores "1"
        /// and hides it. After that the marker stays hidden on every later visibility change.
        /// </summary>
        private void set_adorner(string series_pack_name, IconToggleButton toggle_button)
        {
            if (personal_center.instance.GetValue("new_func_tip/" + series_pack_name.ToString()) != "1")
            {
                set_has_adorner(toggle_button, true);
                toggle_button.Click += new RoutedEventHandler((s2, e2) =>
                {
                    personal_center.instance.SetValue("new_func_tip/" + series_pack_name.ToString(), "1", true);
                    set_has_adorner(toggle_button, false);
                });
            }
            else
            {
                set_has_adorner(toggle_button, false);
            }
        }
        /// <summary>
        /// 显示提示
        /// </summary>
        /// <param name="text"></param>
        private void show_tip(string text)
        {
            // The popup and its content are created lazily, once, and then reused. Later calls
            // only replace the text and reopen the popup.
            if (m_tip_popup == null)
            {
                m_tip_popup = new Popup();
                m_tip_popup.Focusable = true;
                // A NaN width lets the popup size itself to its content. The height is fixed at
                // 42, just above the 40-pixel label inside it.
                m_tip_popup.Width = double.NaN;
                m_tip_popup.Height = 42;
                m_tip_popup.AllowsTransparency = true;
            }

            if (m_tip_text_block == null)
            {
                m_tip_text_block = new TextBlock();
                var border = new Label();
                border.SetBackgroundKey(BrushKeys.Notify);
                border.SetBorderBrushKey(BrushKeys.NotifyText);
                border.BorderThickness = new Thickness(1);
                border.Content = m_tip_text_block;
                m_tip_popup.Child = border;
                border.Width = double.NaN;
                // Long texts are capped at 450 pixels wide, while the label's width still follows
                // its content.
                border.MaxWidth = 450;
                border.Height = 40;
                m_tip_text_block.SetForegroundKey(BrushKeys.DataWhite);
                m_tip_text_block.SetFontSizeKey(Weldalio.Sdk.FontKeys.Biggest);
                border.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                border.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            }
            m_tip_text_block.Text = text;
            // The popup is centred on the parent window. With StaysOpen false, a click outside it
            // closes the popup.
            m_tip_popup.Placement = PlacementMode.Center;
            m_tip_popup.StaysOpen = false;
            m_tip_popup.PlacementTarget = ParentWindow;
            m_tip_popup.IsOpen = true;
            // Stopping the timer before changing the interval and starting it again makes the
            // two-second interval count from this call, even if an earlier tip is still open.
            m_tip_timer.Stop();
            m_tip_timer.Interval = new TimeSpan(0, 0, 2);
            m_tip_timer.Start();
        }
        
        /// <summary>
        /// Counts only the checked non-main buttons in list_all_not_main_toggle_btn; main indicator
        /// buttons are not included. IsChecked.Value requires each button to have a non-null
        /// IsChecked state.
        /// </summary>
        private int get_cur_open_toggle_button_count()
        {
            int count = 0;
            foreach (IconToggleButton btn in list_all_not_main_toggle_btn)
            {
                if (btn.IsChecked.Value)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Returns the first child of chart_grid whose ChartWidget name matches, or null if none
        /// matches. Every child is expected to be a ChartWidget.
        /// </summary>
        public UIElement find_chart(string name)
        {
            // The two "L2-" names are reduced to their plain names before the search. For example,
            // "L2-资金仓位" looks for a chart named "资金仓位".
            if (name == "L2-资金仓位")
            {
                name = "资金仓位";
            }
            if (name == "L2-资金抄底")
            {
                name = "资金抄底";
            }
            foreach (UIElement element in chart_grid.Children)
            {
                if ((element as ChartWidget).Name == name)
                {
                    return element;
                }
                //兼容主站的 L指标
                else
                {
                    // Two names also accept an alias chart name. "持仓量" matches a chart named
                    // "position", and "涨跌家数" matches one named "ZDJS".
                    if (name.Equals("持仓量"))
                    {
                        if ((element as ChartWidget).Name.Equals(name) || (element as ChartWidget).Name.Equals("position"))    //position 是用于主站显示省三线用的
                            return element;
                    }
                    if (name.Equals("涨跌家数"))
                    {
                        if ((element as ChartWidget).Name.Equals(name) || (element as ChartWidget).Name.Equals("ZDJS"))    //ZDJS 是用于主站显示省三线用的
                            return element;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike find_chart, this does no name mapping and no alias matching. It returns null
        /// unless the group is a quotation chart group.
        /// </summary>
        public UIElement find_chart_nogrid(string name)
        {
            foreach (UIElement element in chart_grid.Children)
            {
                if (is_quotation_chart_group && (element as ChartWidget).Name == name)
                {
                    return element;
                }
            }
            return null;
        }

        public void remove_chart(string name)
        {
            // The chart is located through find_chart, so the "L2-" mapping and the aliases apply
            // to it. Toggle buttons, however, are removed only when their Name equals the given
            // name exactly.
            chart_grid.Children.Remove(find_chart(name));
            // The children are copied into a list first, because removing items from
            // toggle_panel.Children while enumerating it directly would throw.
            foreach (UIElement element in toggle_panel.Children.Cast<UIElement>().ToList())
            {
                if ((element as IconToggleButton)?.Name == name)
                {
                    toggle_panel.Children.Remove(element);
                }
            }
        }
        public override void StartDataFeed()
        {
            // Code-name data is requested only for a valid security. A bad security starts
            // nothing.
            if (!_security.IsBad)
            {
                request_code_name();
            }
        }
        public override void MarketChanged(string market)
        {
            // The feed restarts only for a two-character market code found starting at the second
            // character of the security's market string. For example, with a market string "xAB…",
            // the argument "AB" gives IndexOf 1 and a restart, while "xA" gives -1.
            if (market.Length == 2)
            {
                if (!_security.IsBad)
                {
                    if (_security.Market.ToString().IndexOf(market) == 1)
                    {
                        RestartDataFeed();
                    }
                }
            }
        }
        public override void StopDataFeed()
        {
            // Only the trend chart's limit-up and limit-down tags are stopped here. Without a
            // trend chart the method does nothing.
            if (_trend_navi == null)
            {
                return;
            }
            if (_trend_navi.core_chart.LimitUpTag != null)
            {
                // Each tag is given this widget's ParentModule before StopDataFeed is called on
                // it.
                _trend_navi.core_chart.LimitUpTag.ParentModule = this.ParentModule;
                _trend_navi.core_chart.LimitUpTag.StopDataFeed();
            }
            if (_trend_navi.core_chart.LimitLowTag != null)
            {
                _trend_navi.core_chart.LimitLowTag.ParentModule = this.ParentModule;
                _trend_navi.core_chart.LimitLowTag.StopDataFeed();
            }
        }
        private void ChangeSecurityNameColor()
        {
            // A single brush key, chosen by whether the security is a self-selected stock,
            // recolours both the candle title and the trend title.
            string brush_color_key = Helpers.GetSelfStockBrushColorKey(this.security);
            // The candle top bar and the name label are recoloured only while the candle chart is
            // visible.
            if (_candle_navi != null && _candle_navi.IsVisible)
            {
                _candle_navi.core_chart.top_bar.SetForegroundKey(brush_color_key);
                security_name_lab.SetForegroundKey(brush_color_key);
            }
            // The notification carries only the colour key for the name and code fields. Their
            // values are null and the text parts are empty.
            TitleBarDataNotifyEventArgs args = new TitleBarDataNotifyEventArgs();
            args.FieldDataDic.Add(QuoteFields.security_name, new FieldValue(new summary_value(null, brush_color_key, SeriesMark.None, string.Empty, string.Empty, false)));
            args.FieldDataDic.Add(QuoteFields.full_code, new FieldValue(new summary_value(null, brush_color_key, SeriesMark.None, string.Empty, string.Empty, false)));
            // Blade layouts skip the trend title update, as does a trend chart that is hidden or
            // has no titleConfig.
            if (chart_style_type != ChartGroupType.blade)
            {
                if (_trend_navi != null && _trend_navi.IsVisible && ((core_chart_widget)_trend_navi.core_chart).titleConfig != null)
                {
                    ((core_chart_widget)_trend_navi.core_chart).titleConfig.ApplyData(null, args);
                }

            }
        }

        public chart_family family
        {
            set
            {
                // Each branch sets up the group for its family. The trend, candle and individual
                // branches draw a new group id from ChartGroupManager. The other listed branches
                // build a dedicated trend ChartWidget instead, and a family matching no branch
                // only updates the time axis.
                _family = value;
                if (_family == chart_family.trend)
                {
                    group_id = ChartGroupManager.get_instance().get_new_group_id();
                    //对于 A 股关键面板，才显示弹幕
                    if (_chart_style_type == ChartGroupType.normal && !ProductInfo.Current.IsB2BProduct())
                    {
                        add_danmaku_button();
                    }
                }
                else if (_family == chart_family.candle)
                {
                    group_id = ChartGroupManager.get_instance().get_new_group_id();
                    toggle_panel.list_toggle_btn = list_toggle;
                    if (is_first_init_family)
                    {
                        // These subscriptions are added only while is_first_init_family is true.
                        // The flag is cleared at the end of every call to the setter, so they are
                        // added only if candle is the first family ever set, and setting candle
                        // again does not add them twice.
                        RightManager.instance.notifyrightchanged += new RightManager.RightHandler((sender, e) =>
                            {
                                change_chu_quan_state_ex(e);
                            });
                        //自动刷新使用
                        this.SizeChanged += new SizeChangedEventHandler((sender, e) =>
                        {
                            if (!_is_sizechanged_request)
                                return;
                            // Resizes are ignored while _is_sizechanged_request is false, when
                            // either dimension is 0, or when the combined change is at most 4
                            // pixels. For example, 800×600 to 802×601 gives 2+1=3 and is ignored,
                            // while 800×600 to 810×600 gives 10 and restarts the feed of every
                            // visible ChartWidget.
                            if (e.NewSize.Width == 0 || e.NewSize.Height == 0 || Math.Abs(e.NewSize.Width - e.PreviousSize.Width) + Math.Abs(e.NewSize.Height - e.PreviousSize.Height) <= 4)
                                return;
                            foreach (var n in Helpers.find_visual_children<ChartWidget>(chart_grid).Where(item => item.IsVisible))
                            {
                                n.RestartDataFeed();
                            }
                        });
                        NewProtocol.SelfStock.SelfStockChanged += (sender, e) =>
                        {
                            this.ChangeSecurityNameColor();
                        };
                    }
                }
                else if (_family == chart_family.individual)
                {
                    group_id = ChartGroupManager.get_instance().get_new_group_id();
                }
                else if (_family == chart_family.total_money)
                {
                    // Each of these families replaces _trend_navi with a new charting widget tied
                    // to grid_mask. After configuring it, each calls add_main_chart with it and
                    // then points grid_mask.main_grid_plot_canvas at its canvas.
                    _trend_navi = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
                    _trend_navi.set_mask(grid_mask);
                    _trend_navi.set_series_pack("money_effect_pack", chart_family.trend, false);
                    _trend_navi.core_chart.top_bar.Visibility = System.Windows.Visibility.Collapsed;
                    _trend_navi.core_chart.top_panel.Visibility = System.Windows.Visibility.Collapsed;

                    if (_family == chart_family.total_money)
                    {
                        // The cross line follows the money-effect layout. Each special family sets
                        // its own crossline_type, except cur_per_per, which leaves the existing
                        // value in place.
                        grid_mask.crossline_type = cross_line_type.money_effect;

                    }
                    grid_mask.Visibility = System.Windows.Visibility.Visible;
                    _trend_navi.is_summary_reporter = false;
                    _trend_navi.core_chart.canvas.MinWidth = 200;
                    _trend_navi.core_chart.canvas.plot_margin_x = 35;
                    _trend_navi.core_chart.canvas.plot_margin_y = 0;
                    // Here the secondary Y axis is placed on the left. cur_per_per and
                    // offshore_funds hide that axis instead.
                    _trend_navi.core_chart.canvas.axis_ya_area_type = AxisAreaLayoutType.axis_ya_on_left;
                    _trend_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
                    _trend_navi.core_chart.canvas.axis_ya.set_lable_mode = LabelMode.normal;
                    _trend_navi.core_chart.canvas.axis_y.show_type = (AxisYType)5;
                    _trend_navi.core_chart.canvas.axis_ya.show_type = (AxisYType)5;
                    add_main_chart("TrendAndMaPack", _trend_navi, WidgetGroups.Number04, true, false);//增加图表

                    grid_mask.main_grid_plot_canvas = _trend_navi.core_chart.canvas;
                }
                else if (_family == chart_family.cur_per_per)
                {
                    _trend_navi = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
                    _trend_navi.set_mask(grid_mask);
                    _trend_navi.set_series_pack("BigTradePack", chart_family.trend, false);
                    _trend_navi.core_chart.top_bar.Visibility = System.Windows.Visibility.Collapsed;
                    _trend_navi.core_chart.top_panel.Visibility = System.Windows.Visibility.Collapsed;
                    grid_mask.Visibility = System.Windows.Visibility.Visible;
                    _trend_navi.is_summary_reporter = false;
                    _trend_navi.core_chart.canvas.MinWidth = 200;
                    // This family uses a wider 55-pixel horizontal plot margin than the 35 used by
                    // total_money and offshore_funds.
                    _trend_navi.core_chart.canvas.plot_margin_x = 55;
                    _trend_navi.core_chart.canvas.plot_margin_y = 0;
                    _trend_navi.is_summary_reporter = false;
                    _trend_navi.core_chart.canvas.axis_ya_area_type = AxisAreaLayoutType.hide_axis_ya;
                    _trend_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
                    _trend_navi.core_chart.canvas.axis_ya.set_lable_mode = LabelMode.normal;
                    add_main_chart("TrendAndMaPack", _trend_navi, WidgetGroups.Number04, true, false);//增加图表
                    grid_mask.main_grid_plot_canvas = _trend_navi.core_chart.canvas;
                }
                else if (_family == chart_family.offshore_funds)
                {
                    _trend_navi = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
                    _trend_navi.set_mask(grid_mask);
                    _trend_navi.set_series_pack("offshore_funds_pack", chart_family.trend, false);
                    _trend_navi.core_chart.top_bar.Visibility = System.Windows.Visibility.Collapsed;
                    _trend_navi.core_chart.top_panel.Visibility = System.Windows.Visibility.Collapsed;

                    grid_mask.crossline_type = cross_line_type.offshore_funds;
                    grid_mask.Visibility = System.Windows.Visibility.Visible;
                    _trend_navi.is_summary_reporter = false;
                    _trend_navi.core_chart.canvas.MinWidth = 200;
                    _trend_navi.core_chart.canvas.plot_margin_x = 35;
                    _trend_navi.core_chart.canvas.plot_margin_y = 0;
                    _trend_navi.core_chart.canvas.axis_ya_area_type = AxisAreaLayoutType.hide_axis_ya;
                    _trend_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
                    _trend_navi.core_chart.canvas.axis_ya.set_lable_mode = LabelMode.normal;
                    add_main_chart("TrendAndMaPack", _trend_navi, WidgetGroups.Number04, true, false);//增加图表

                    grid_mask.main_grid_plot_canvas = _trend_navi.core_chart.canvas;
                }
                else if (_family == chart_family.strength)
                {
                    _trend_navi = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
                    _trend_navi.set_mask(grid_mask);
                    // strength, invest and zdjs pass the current family to set_series_pack,
                    // whereas the three families above pass chart_family.trend.
                    _trend_navi.set_series_pack("StrengthPack", _family, false);
                    _trend_navi.core_chart.top_bar.Visibility = System.Windows.Visibility.Collapsed;
                    _trend_navi.core_chart.top_panel.Visibility = System.Windows.Visibility.Collapsed;

                    grid_mask.crossline_type = cross_line_type.strength;
                    grid_mask.Visibility = System.Windows.Visibility.Visible;
                    _trend_navi.core_chart.canvas.plot_margin_y = 0;
                    _trend_navi.is_summary_reporter = false;
                    _trend_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
                    add_main_chart("TrendAndMaPack", _trend_navi, WidgetGroups.Number04, true, false);//增加图表

                    grid_mask.main_grid_plot_canvas = _trend_navi.core_chart.canvas;
                }
                else if (_family == chart_family.invest)
                {
                    _trend_navi = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
                    _trend_navi.set_mask(grid_mask);
                    _trend_navi.set_series_pack("InvestPack", _family, false);
                    _trend_navi.core_chart.top_bar.Visibility = System.Windows.Visibility.Collapsed;
                    _trend_navi.core_chart.top_panel.Visibility = System.Windows.Visibility.Collapsed;

                    grid_mask.crossline_type = cross_line_type.invest;
                    grid_mask.Visibility = System.Windows.Visibility.Visible;
                    _trend_navi.core_chart.canvas.plot_margin_y = 0;
                    _trend_navi.is_summary_reporter = false;
                    _trend_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
                    _trend_navi.core_chart.canvas.axis_ya.set_lable_mode = LabelMode.normal;
                    add_main_chart("TrendAndMaPack", _trend_navi, WidgetGroups.Number04, true, false);//增加图表

                    grid_mask.main_grid_plot_canvas = _trend_navi.core_chart.canvas;
                }
                else if (_family == chart_family.zdjs)
                {
                    _trend_navi = ModuleHost.CreateWidget(WidgetKeys.Charting) as ChartWidget;
                    _trend_navi.set_mask(grid_mask);
                    _trend_navi.set_series_pack("ZDJSPack", _family, false);
                    _trend_navi.core_chart.top_bar.Visibility = System.Windows.Visibility.Collapsed;
                    _trend_navi.core_chart.top_panel.Visibility = System.Windows.Visibility.Collapsed;

                    grid_mask.crossline_type = cross_line_type.normal;
                    grid_mask.Visibility = System.Windows.Visibility.Visible;
                    _trend_navi.core_chart.canvas.plot_margin_y = 0;
                    _trend_navi.is_summary_reporter = false;
                    _trend_navi.core_chart.canvas.axis_y.set_lable_mode = LabelMode.normal;
                    _trend_navi.core_chart.canvas.axis_ya.set_lable_mode = LabelMode.normal;
                    add_main_chart("TrendAndMaPack", _trend_navi, WidgetGroups.Number04, true, false);//增加图表

                    grid_mask.main_grid_plot_canvas = _trend_navi.core_chart.canvas;
                }
                // The time-axis display is recalculated for every family value, including families
                // that match no branch.
                auto_set_the_time_axis_display();

                // Clearing the flag here, for any family, is what limits the candle event
                // subscriptions to the first call of the setter.
                is_first_init_family = false;
            }
            get
            {
                return _family;
            }
        }
    }
}
