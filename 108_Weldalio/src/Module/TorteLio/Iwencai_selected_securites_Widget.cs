/*
 * Builds a stock-screening view with three parts: a left tab control with an indicator mode and a
 * question mode, a result grid in the middle and two charts on the right. The grid and charts are
 * created lazily on the first request or reset. Picking indicators or entering a question sets
 * request_msg, and request_securites sends it as an HTTP query whose JSON reply fills the result
 * grid. An empty or failed reply starts a 2-second retry timer that gives up after three retries,
 * and a 3-minute timer repeats the last request. The tip overlay shows each state, and
 * isResetStating keeps a reset from triggering requests.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Module.TorteLio
{
    public class Iwencai_selected_securites_Widget : Widget
    {
        /// <summary>
        /// Outer three-column layout. create_right_module declares a local grid with the same name
        /// and adds to this one through this.grid.
        /// </summary>
        private Grid grid = new Grid();
        /// <summary>
        /// Null until the first request_securites or reset_panel, which create it through
        /// init_result_grid.
        /// </summary>
        private selected_grid result_grid;

        /// <summary>
        /// Null until create_right_module runs. reset_panel and request_securites test only this
        /// field to decide whether both charts exist.
        /// </summary>
        private Widget trend_chart_group;
        private Widget candle_chart;

        private ask_module _ask;

        /// <summary>
        /// Overlay over the result and chart columns that shows the home, waiting and no-result
        /// states. It is collapsed once securities arrive.
        /// </summary>
        private tipmodule tip = new tipmodule();
        private DockPanel hot_panel;

        private indictor_select_module hot_module;
        private indictor_select_module tech_module;
        private indictor_select_module morphological_module;

        private WeldalioTabControl tabctrl = new WeldalioTabControl();

        /// <summary>
        /// Filled by the first fetch in request_indicator_datas, grouped by each entry's text
        /// field, and copied into the three selectors by updated_indicator_module.
        /// </summary>
        private List<string> hot_indicator = new List<string>();
        private List<string> tech_indicator = new List<string>();
        private List<string> morphological_indicator = new List<string>();

        /// <summary>
        /// Set once and never cleared, so request_indicator_datas fetches its two lists only on its
        /// first call.
        /// </summary>
        private bool is_request = false;

        private List<recommand_item> recommands = new List<recommand_item>();

        /// <summary>
        /// Holds the chosen indicators. Its changed event supplies request_msg in indicator mode.
        /// </summary>
        private exis_indictor_module exis_module = new exis_indictor_module();

        private DispatcherTimer retry_timer;
        private DispatcherTimer request_timer;
        /// <summary>
        /// Counts retry ticks since the last success, empty result or give-up.
        /// retry_request_securities gives up on the fourth tick.
        /// </summary>
        private ushort retry_timer_count = 0;

        public Iwencai_selected_securites_Widget(ViewableModule parent_module) : base(parent_module)
        {
            // After request_securites starts it, this timer repeats the current request every 3
            // minutes. Once reset_panel clears request_msg, each tick returns early inside
            // request_securites.
            request_timer = new DispatcherTimer()
            {
                Interval = new TimeSpan(0, 3, 0)
            };
            request_timer.Tick += (sender, e) =>
            {
                request_securites();
            };
            // Started after an empty body, a nonzero errorcode or a parse failure. Each 2-second
            // tick goes through retry_request_securities.
            retry_timer = new DispatcherTimer()
            {
                Interval = new TimeSpan(0, 0, 0, 2)
            };
            retry_timer.Tick += (sender, e) =>
            {
                retry_request_securities();
            };
        }

        public override WidgetLayout CreateDefaultLayout()
        {
            WidgetLayout widgetLayout = new WidgetLayout();
            // The content is built only when the layout raises Loaded. CreateWidgetContent
            // detaches itself after a successful build.
            widgetLayout.Loaded += CreateWidgetContent;
            return widgetLayout;
        }

        private void CreateWidgetContent(object sender, RoutedEventArgs e)
        {
            WidgetLayout widgetLayout = GetDefaultLayout();
            // A hidden layout returns without detaching the handler, so the build is tried again
            // on the next Loaded event.
            if (!widgetLayout.IsVisible)
            {
                return;
            }
            DockPanel panel = new DockPanel();
            var label = new Label
            {
                Content = "智能选股",
                Padding = new Thickness(6, 0, 0, 0),
                Height = 25,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            label.SetBackgroundKey(BrushKeys.Bar);
            DockPanel.SetDock(label, Dock.Top);

            DockPanel.SetDock(grid, Dock.Top);

            // Columns: 235 px for the mode tabs, the remaining width for the result grid, and 400
            // px for the charts.
            grid.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(235)
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(400)
            });
            grid.Children.Add(create_selected_module());
            panel.Children.Add(grid);

            // The tip sits in column 1 and spans both right columns. Its z-index of 999 keeps it
            // above the result grid and charts that are added to the same cells later.
            grid.Children.Add(tip);
            Grid.SetColumn(tip, 1);
            Panel.SetZIndex(tip, 999);
            Grid.SetColumnSpan(tip, 2);

            // If request_indicator_datas finished before this build, its own update calls returned
            // early on the null modules. These calls copy the stored lists in now.
            updated_indicator_module();
            updated_recommand_module();
            widgetLayout.Content = panel;
            // Detaching here makes later Loaded events leave the built content alone.
            widgetLayout.Loaded -= CreateWidgetContent;
        }
        /// <summary>
        /// Always reports true, and assignments are ignored.
        /// </summary>
        public override bool isLogicSealMember { get => true; set { } }

        private Border create_selected_module()
        {
            var border = new Border()
            {
                BorderThickness = new Thickness(0, 0, 1, 0),
            };
            border.SetBorderBrushKey(BrushKeys.Border);

            // The indicator tab is added first, so it is tab index 0, which the result handlers
            // test when choosing a tip.
            var hot_mode = new WeldalioTabItem() { Content = create_indicator_mode(), Header = "指标模式" }; ;
            tabctrl.Items.Add(hot_mode);

            var ask_mode_content = create_ask_mode();
            var ask_mode = new WeldalioTabItem() { Header = "问句模式" };
            // Switching to the question tab fills the input with
            // exis_module.get_indicator_params() when the input is empty or still holds the
            // placeholder text. Both branches report the tab click with its path through
            // WeldalioBratenor.Current.
            tabctrl.SelectionChanged += (sender, e) =>
            {
                if (ask_mode.IsSelected)
                {
                    if (string.IsNullOrEmpty(_ask.input_module.Text) || _ask.input_module.Text == "输入你的选股问句")
                    {
                        exis_module.get_indicator_params();
                        _ask.input_module.Text = exis_module.get_indicator_params();
                    }
                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.Free, new string[] { "首页", "问句模式" });
                }
                else
                {
                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.Free, new string[] { "首页", "指标模式" });
                }
            };
            ask_mode.Content = ask_mode_content;
            tabctrl.Items.Add(ask_mode);

            border.Child = tabctrl;

            return border;
        }

        /// <summary>
        /// Builds the two charts in column 2 of the outer grid, trend above candle, in two equal
        /// star rows.
        /// </summary>
        private void create_right_module()
        {
            Grid grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(50, GridUnitType.Star)
            });
            grid.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(50, GridUnitType.Star)
            });

            // The casts below expect the ChartGroup module's widget to implement
            // IChartFamilySettable, i_indictorKeys_settable and IChartGroupConfigurable, or the
            // member access throws a NullReferenceException.
            trend_chart_group = ModuleHost.GetViewableModule(InternalKeys.ChartGroup).CreateWidget();
            trend_chart_group.CastGroup = WidgetGroups.Number01;
            (trend_chart_group as IChartFamilySettable).family = chart_family.Trend;
            (trend_chart_group as i_indictorKeys_settable).indicatorKeys = new HashSet<string>() { indictorskeys.TrendAndMaPack, indictorskeys.VolumePack };
            (trend_chart_group as IChartGroupConfigurable).show_tag = false;
            (trend_chart_group as IChartGroupConfigurable).set_grid_or_axes_cout = 4;
            (trend_chart_group as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;
            (trend_chart_group as IChartGroupConfigurable).is_have_cross_line = true;
            candle_chart = ModuleHost.GetViewableModule(InternalKeys.ChartGroup).CreateWidget();
            candle_chart.CastGroup = WidgetGroups.Number01;
            (candle_chart as IChartFamilySettable).family = chart_family.Candle;
            (candle_chart as i_indictorKeys_settable).indicatorKeys = new HashSet<string>() { indictorskeys.CandlePack, indictorskeys.candle_volume_pack, indictorskeys.CandleMaPack };
            (candle_chart as IChartGroupConfigurable).show_tag = false;
            (candle_chart as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;
            (candle_chart as IChartGroupConfigurable).is_have_cross_line = true;
            (candle_chart as IChartGroupConfigurable).is_show_deputy_bar = false;

            Grid.SetRow(candle_chart, 1);
            grid.Children.Add(trend_chart_group);
            grid.Children.Add(candle_chart);

            // this.grid is the field. The bare grid in this method is the local two-row grid.
            this.grid.Children.Add(grid);
            Grid.SetColumn(grid, 2);
        }

        /// <summary>
        /// Indicator tab: exis_module is docked on top, followed by a scroll viewer that holds the
        /// hot, technical and form selectors in that order. The last two start with hide_indicator
        /// applied.
        /// </summary>
        private DockPanel create_indicator_mode()
        {
            var panel = new DockPanel();
            DockPanel.SetDock(exis_module, Dock.Top);
            var content = new DockPanel();
            var scroll = new ScrollViewer()
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto
            };
            scroll.Content = content;
            DockPanel.SetDock(scroll, Dock.Top);


            hot_module = new indictor_select_module("热门指标");
            DockPanel.SetDock(hot_module, Dock.Top);
            tech_module = new indictor_select_module("技术指标");
            tech_module.hide_indicator();
            DockPanel.SetDock(tech_module, Dock.Top);
            morphological_module = new indictor_select_module("形态指标");
            morphological_module.hide_indicator();
            DockPanel.SetDock(morphological_module, Dock.Top);

            // Must come after the three constructors above, because init_handler subscribes to
            // each selector.
            init_handler();
            panel.Children.Add(exis_module);
            panel.Children.Add(scroll);
            content.Children.Add(hot_module);
            content.Children.Add(tech_module);
            content.Children.Add(morphological_module);

            panel.LastChildFill = false;
            panel.SetBackgroundKey(BrushKeys.Module);
            return panel;
        }

        /// <summary>
        /// True while a reset runs. request_securites returns at once while it is set, so events
        /// raised while reset_panel unselects indicators or clears the input send no request.
        /// </summary>
        private bool isResetStating { get; set; } = false;
        private void init_handler()
        {
            // Removing an indicator in exis_module unselects it in all three selectors, because
            // any of them may hold it.
            exis_module.remove = (e) =>
            {
                hot_module.unsel_indicator(e);
                tech_module.unsel_indicator(e);
                morphological_module.unsel_indicator(e);

            };
            // Resets with requests suppressed. Exceptions are swallowed, so the flag is cleared
            // afterwards either way.
            exis_module.remove_all = () =>
            {
                isResetStating = true;
                try
                {
                    reset_panel(exis_module, null);
                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.Free, new string[] { "重置", "指标模式" });
                }
                catch (Exception)
                {
                }
                isResetStating = false;
            };
            // An empty indicator string clears the view instead of sending a request. Any other
            // string becomes the query.
            exis_module.changed += (e) =>
            {
                request_msg = e;
                if (string.IsNullOrEmpty(e))
                {
                    this.reset_panel(exis_module, null);
                }
                else
                {
                    request_securites();
                }
            };
            // Each selector's sel and unsel are mirrored into exis_module. A sel also reports the
            // indicator name and its group through WeldalioBratenor.Current.
            hot_module.sel += (e) =>
            {
                exis_module.add_indicator(e);
                WeldalioBratenor.Current.SendActionAnywhereKeyvalue(PageNames.IwencaiPage, BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.Free, new Dictionary<string, string>() { { "指标名称", e } }, new string[] { "热门指标", "指标名称", "指标模式" });
            };
            tech_module.sel += (e) =>
            {
                exis_module.add_indicator(e);
                WeldalioBratenor.Current.SendActionAnywhereKeyvalue(PageNames.IwencaiPage, BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.Free, new Dictionary<string, string>() { { "指标名称", e } }, new string[] { "技术指标", "指标名称", "指标模式" });
            };
            morphological_module.sel += (e) =>
            {
                exis_module.add_indicator(e);
                WeldalioBratenor.Current.SendActionAnywhereKeyvalue(PageNames.IwencaiPage, BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.Free, new Dictionary<string, string>() { { "指标名称", e } }, new string[] { "形态指标", "指标名称", "指标模式" });
            };
            hot_module.unsel += (e) =>
            {
                exis_module.del_indicator(e);
            };
            tech_module.unsel += (e) =>
            {
                exis_module.del_indicator(e);
            };
            morphological_module.unsel += (e) =>
            {
                exis_module.del_indicator(e);
            };

        }

        /// <summary>
        /// Returns the view to its starting state: selectors cleared, grid emptied, question input
        /// blanked, chart feeds stopped and the home tip shown.
        /// </summary>
        private void reset_panel(object o, RoutedEventArgs e)
        {
            this.hot_module.unsellall();
            this.tech_module.unsellall();
            this.morphological_module.unsellall();
            // If no request has created the grid and charts yet, they are created here so the
            // calls below never hit null.
            if (result_grid == null)
            {
                init_result_grid();
            }
            if (trend_chart_group == null)
            {
                create_right_module();
            }
            // Stopping the retries and clearing request_msg at the end turn any later retry tick
            // or 3-minute tick into a no-op in request_securites.
            retry_timer.Stop();
            retry_timer_count = 0;
            result_grid.set_securitiesAsync(null, string.Empty);
            _ask.input_module.Text = string.Empty;
            this.trend_chart_group.StopDataFeed();
            this.candle_chart.StopDataFeed();
            tip.show_home();
            request_msg = string.Empty;
        }


        /// <summary>
        /// Question tab: a caption, then the ask_module input and its buttons, then the
        /// recommendation panel that updated_recommand_module fills later.
        /// </summary>
        private DockPanel create_ask_mode()
        {
            var panel = new DockPanel();
            var label = new Label()
            {
                Padding = new Thickness(6),
                Content = "已输问句",
                VerticalContentAlignment = VerticalAlignment.Center
            };
            label.SetFontSizeKey(FontKeys.Smaller);
            panel.Children.Add(label);
            DockPanel.SetDock(label, Dock.Top);
            _ask = new ask_module();
            _ask.reset_button.Click += (sender, e) =>
            {
                // The finally block clears the flag even if reset_panel throws. In that case the
                // exception propagates and the tracking call below is skipped.
                isResetStating = true;
                try
                {
                    reset_panel(sender,e);
                }
                finally
                {
                    isResetStating = false;
                }
                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.Free, new string[] { "重置", "问句模式" });
            };
            _ask.request_button.Click += (sender, e) =>
            {
                // Empty input sends no request, but the click is reported with the current text
                // either way.
                if (!string.IsNullOrEmpty(_ask.input_module.Text))
                {
                    request_msg = _ask.input_module.Text;
                    this.request_securites();
                }
                WeldalioBratenor.Current.SendActionAnywhereKeyvalue(PageNames.IwencaiPage, BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.Free, new Dictionary<string, string>() { { "策略条件", _ask.input_module.Text } }, new string[] { "问句选股", "问句内容", "问句模式" });

            };
            panel.Children.Add(_ask);
            DockPanel.SetDock(_ask, Dock.Top);
            // updated_recommand_module can add labels only after hot_panel is assigned here.
            hot_panel = create_recommand();
            panel.Children.Add(hot_panel);
            DockPanel.SetDock(hot_panel, Dock.Top);

            panel.SetBackgroundKey(BrushKeys.Module);
            return panel;
        }

        private DockPanel create_recommand()
        {
            var panel = new DockPanel()
            {
                LastChildFill = false
            };
            var label = new Label()
            {
                Padding = new Thickness(6),
                Content = "猜你想输入",
                VerticalContentAlignment = VerticalAlignment.Center
            };
            label.SetFontSizeKey(FontKeys.Smaller);
            panel.Children.Add(label);
            DockPanel.SetDock(label, Dock.Top);
            return panel;
        }

        /// <summary>
        /// Fetches two JSON lists, each counted as successful only when errorcode is "0". The first
        /// holds indicator names, sorted into the hot, technical and form lists by each item's text
        /// field. The second holds the recommended questions.
        /// </summary>
        private async Task request_indicator_datas()
        {
            if (is_request)
            {
                return;
            }
            is_request = true;
            var hot_indicator_str = await Globals.HttpGetStringAsync("http://sp.10jqka.com.cn/ads/api/get/adinfo/143");
            try
            {
                // A missing key or a parse failure is swallowed. Any items added before the
                // failure stay in the lists.
                var obj = JObject.Parse(hot_indicator_str);
                var code = obj["errorcode"].ToString();
                if (code == "0")
                {
                    JToken data = null;
                    data = obj["result"]["143-1224"]["data"]["ad"];
                    if (data != null)
                    {
                        // Items whose text matches none of the three group names are dropped.
                        foreach (var item in data.Children())
                        {
                            var name = item["name"];
                            var text = item["text"];
                            if (text.ToString() == "热门指标")
                            {
                                hot_indicator.Add(name.ToString());
                            }
                            else if (text.ToString() == "技术指标")
                            {
                                tech_indicator.Add(name.ToString());
                            }
                            else if (text.ToString() == "形态指标")
                            {
                                morphological_indicator.Add(name.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            // Runs whether or not parsing succeeded. It does nothing if the indicator tab is not
            // built yet.
            updated_indicator_module();
            var info = await Globals.HttpGetStringAsync("http://sp.10jqka.com.cn/ads/api/get/adinfo/157");
            try
            {
                var obj = JObject.Parse(info);
                var code = obj["errorcode"].ToString();
                if (code == "0")
                {
                    JToken data = null;
                    data = obj["result"]["157-1279"]["data"]["ad"];
                    if (data != null)
                    {
                        foreach (var item in data.Children())
                        {
                            var name = item["name"];
                            var text = item["text"];
                            // Each recommendation keeps both the name and the text values. The
                            // label shows the name, and a click copies the item's query into the
                            // input.
                            recommands.Add(new recommand_item(name.ToString(), text.ToString()));
                        }
                    }
                }
                // This call sits inside the try, so a failed parse leaves the recommendation panel
                // unchanged.
                updated_recommand_module();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copies each stored name into the matching selector with add_indicator.
        /// </summary>
        private void updated_indicator_module()
        {
            if (hot_module == null)
            {
                return;
            }
            foreach (var item in hot_indicator)
            {
                hot_module.add_indicator(item);
            }
            foreach (var item in tech_indicator)
            {
                tech_module.add_indicator(item);
            }
            foreach (var item in morphological_indicator)
            {
                morphological_module.add_indicator(item);
            }
        }

        private void updated_recommand_module()
        {
            // Returns until create_ask_mode has built the panel.
            if (hot_panel == null)
            {
                return;
            }
            // Each label carries its recommand_item in Tag, and the click handler reads it back
            // from there.
            foreach (var item in recommands)
            {
                var label = create_hot_subitem(item);
                label.MouseDown += (sender, e) =>
                {
                    recommand_item i = (sender as Label).Tag as recommand_item;
                    this._ask.input_module.Text = i.query;
                    WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.Mouse, BratenorUserInput.Left, BratenorBurying.Free, new string[] { "问句推荐", "问句模式" });
                };
                hot_panel.Children.Add(label);
                DockPanel.SetDock(label, Dock.Top);
            }
        }

        private Label create_hot_subitem(recommand_item item)
        {
            var label = new Label()
            {
                Padding = new Thickness(6),
            };
            var panel = new DockPanel();
            // The item is drawn as a 6-px dot icon followed by the item's name.
            var dot = new WeldalioIcon("image.dot")
            {
                Width = 6
            };
            panel.Children.Add(dot);
            panel.Children.Add(new Label()
            {
                Content = item.name,
                Padding = new Thickness(6, 0, 0, 0),
            });
            label.Tag = item;
            label.Content = panel;
            return label;
        }

        /// <summary>
        /// Fetches only the indicator and recommendation lists. The 3-minute refresh starts again
        /// with the next request_securites.
        /// </summary>
        public override void StartDataFeed()
        {
            request_indicator_datas();
        }

        /// <summary>
        /// Also resets the retry count, so a later restart gets the full three retries.
        /// </summary>
        public override void StopDataFeed()
        {
            request_timer?.Stop();
            retry_timer?.Stop();
            retry_timer_count = 0;
        }

        /// <summary>
        /// The query is URI-escaped before it goes into the request URL. The reply string goes to
        /// HandleSecuritiesFromWencaiAsync.
        /// </summary>
        private async Task RequestHttpData(string request_msg)
        {
            var str = await Globals.HttpGetStringAsync(string.Format("http://zx.10jqka.com.cn/i/index/index/app/19/?num=600&query={0}&stock_suffix=number", Uri.EscapeDataString(request_msg)));
            HandleSecuritiesFromWencaiAsync(str);
        }
        /// <summary>
        /// The reply decides what the timers do. An empty body, a nonzero errorcode or any
        /// exception starts the retry timer, and the empty-body and exception paths also show the
        /// waiting tip. An errorcode of "0" ends retrying: an empty list clears the grid, and a
        /// nonempty one fills it.
        /// </summary>
        private async Task HandleSecuritiesFromWencaiAsync(string data)
        {
            retry_timer.Stop();
            //判断请求是否成功
            if (string.IsNullOrEmpty(data))
            {
                tip.show_deley_result();
                retry_timer.Start();
                return;
            }
            try
            {
                var obj = JObject.Parse(data);
                var result = obj["result"];
                // Calling ToString on a missing errorcode throws. That lands in the catch and
                // schedules a retry.
                var code = obj["errorcode"].ToString();
                if (code != "0")
                {
                    retry_timer.Start();
                    //数据获取失败,并且重试三次
                }
                else
                {
                    var list = result["data"];
                    var code_list = new List<Security>();
                    foreach (var item in list.Children())
                    {
                        //格式：002689.31
                        var cell = item.ToString().Split('.');
                        // For an entry of that form, cell[0] is "002689" and becomes the code, and
                        // cell[1] "31" goes to Market.ParseFromOldID. Entries without a dot are
                        // skipped.
                        if (cell.Length >= 2)
                        {
                            code_list.Add(new Security(Market.ParseFromOldID(cell[1]).ToString(), cell[0]));
                        }
                    }
                    // An error-free reply with no usable entries counts as a final answer, so
                    // retrying stops here.
                    if (code_list.Count <= 0)
                    {
                        await result_grid.set_securitiesAsync(null, request_msg);
                        //清空
                        //更改显示tip
                        if (this.tabctrl.SelectedIndex == 0)
                        {
                            tip.show_indicator_result();
                            retry_timer.Stop();
                            retry_timer_count = 0;
                        }
                        else
                        {
                            tip.show_ask_result();
                            retry_timer.Stop();
                            retry_timer_count = 0;
                        }
                    }
                    else
                    {
                        retry_timer_count = 0;
                        retry_timer.Stop();
                        //请求问财数据成功
                        //关闭tip
                        tip.Visibility = Visibility.Collapsed;
                        // The tip is collapsed before the grid is filled.
                        // DoReqplySubReqsecurityHandleAsync does these two steps in the opposite
                        // order.
                        await result_grid.set_securitiesAsync(code_list, request_msg);
                    }
                }
            }
            catch (Exception)
            {
                tip.show_deley_result();
                retry_timer.Start();
            }
        }

        /// <summary>
        /// Expects a SearchLikeSecurityReplyData and uses its securities directly, with the same
        /// empty and nonempty outcomes as HandleSecuritiesFromWencaiAsync.
        /// </summary>
        public async Task DoReqplySubReqsecurityHandleAsync(ReplyData listdata)
        {
            var reply = listdata as SearchLikeSecurityReplyData;
            if (reply.securities.Count <= 0)
            {
                await result_grid.set_securitiesAsync(null, request_msg);
                //清空
                //更改显示tip
                if (this.tabctrl.SelectedIndex == 0)
                {
                    tip.show_indicator_result();
                    retry_timer.Stop();
                    retry_timer_count = 0;
                    return;
                }
                else
                {
                    tip.show_ask_result();
                    retry_timer.Stop();
                    retry_timer_count = 0;
                    return;
                }
            }
            retry_timer_count = 0;
            retry_timer.Stop();
            //请求问财数据成功
            //关闭tip
            await result_grid.set_securitiesAsync(reply.securities, request_msg);
            tip.Visibility = Visibility.Collapsed;
        }

        private string request_msg = string.Empty;
        /// <summary>
        /// Single entry point for queries from both tabs and both timers. It does nothing during a
        /// reset or when there is no query, and it creates the grid and charts on first use. It
        /// then shows the waiting tip, starts the 3-minute timer and sends the request without
        /// awaiting it.
        /// </summary>
        private void request_securites()
        {
            if (isResetStating)
            {
                return;
            }
            if (string.IsNullOrEmpty(request_msg))
            {
                return;
            }
            if (result_grid == null)
            {
                init_result_grid();
            }
            if (trend_chart_group == null)
            {
                create_right_module();
            }
            tip.show_deley_result();
            request_timer.Start();
            this.RequestHttpData(request_msg);
        }

        /// <summary>
        /// 初始化选股结果的表格
        /// </summary>
        private void init_result_grid()
        {
            // Placed in column 1. The tip, with its higher z-index, stays drawn above it.
            result_grid = new selected_grid(ParentModule);
            grid.Children.Add(result_grid);
            Grid.SetColumn(result_grid, 1);
        }


        /// <summary>
        /// 重试请求数据
        /// </summary>
        private void retry_request_securities()
        {
            // Because of the pre-increment, ticks 1 to 3 each resend request_msg. Tick 4 raises
            // the count to 4, shows the no-result tip for the current tab, stops the timer and
            // resets the count.
            if (++retry_timer_count > 3)
            {
                if (this.tabctrl.SelectedIndex == 0)
                {
                    tip.show_indicator_result();
                }
                else
                {
                    tip.show_ask_result();
                }
                retry_timer.Stop();
                retry_timer_count = 0;
                return;
            }
            request_securites();
        }

        public override void MarketChanged(string market)
        {
            // These three market codes leave the feed as it is. Any other code restarts it through
            // RestartDataFeed.
            if (market == "FI" || market == "IF" || market == "RF")
            {
                return;
            }
            base.RestartDataFeed();
        }
    }
}
