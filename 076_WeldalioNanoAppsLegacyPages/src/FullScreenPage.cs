/*
 * Builds a full-screen presentation page that stacks several layers in one PresentationControl:
 * quote grids per board type, a data-analysis panel and an index chart. A looping background video
 * plays behind them. A navigation bar raises BarNotifyChanged, which stops any refresh timer,
 * shows the matching layer and waits for half the switch animation before reconfiguring it. Grid
 * layers are then refilled by a 60-second timer through StartTimer. CurGridWidget, timer and types
 * are shared state between the handlers: CurGridWidget is the grid that timer callbacks write
 * into, and a callback only applies its result while its own timer is still the current one.
 */
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using GalvoLin.Abstractions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Weldalio.DataModel.Business;

namespace Weldalio.NanoApps.LegacyPages
{
    public class FullScreenPage : UserControl
    {
        /// <summary>
        /// Sets the switch-animation length in seconds, from 0 to 2; Slider_ValueChanged turns each
        /// value into AnimationTimeSpan.
        /// </summary>
        Slider Slider;
        MediaElement image1;
        DropShadowEffect shadow_effect;
        /// <summary>
        /// Also decides how long BarNotifyChanged waits after switching layers before it
        /// reconfigures the new layer.
        /// </summary>
        public TimeSpan AnimationTimeSpan { get; set; }
        public PresentationControl pControl;
        Timer timer;
        /// <summary>
        /// Grid widgets keyed by board type, so each board type gets one layer that is reused on
        /// later visits; CreateNewGridWidget fills it.
        /// </summary>
        private Dictionary<board_type, Widget> DiffTableHeaderCache;
        /// <summary>
        /// The grid that timer results and block settings go to; BarNotifyChanged repoints it
        /// whenever a grid layer is shown.
        /// </summary>
        private Widget CurGridWidget;

        public FullScreenPage()
        {
            this.Slider = new Slider()
            {
                VerticalAlignment = VerticalAlignment.Center,
                Width = 50,
                Minimum = 0,
                Maximum = 2,
                AutoToolTipPlacement = AutoToolTipPlacement.TopLeft,
                AutoToolTipPrecision = 1
            };
            this.shadow_effect = new DropShadowEffect()
            {
                Opacity = 1,
                Direction = 0,
                ShadowDepth = 0,
                BlurRadius = 40
            };
            this.pControl = new PresentationControl();
            this.DiffTableHeaderCache = new Dictionary<board_type, Widget>();
            InitLayout();
        }

        public void StopTimer()
        {
            if (this.timer != null)
            {
                this.timer.Stop();
                this.timer = null;
            }
        }

        /// <summary>
        /// The data-analysis layer, kept so the bar handler and the double-click zoom can reach its
        /// SubChild.
        /// </summary>
        PresentationItem dataAnlaysis;

        public PresentationItem CreateNewGridWidget(board_type type)
        {
            // Seeds the new grid with a locally loaded index list so it has rows before any
            // request finishes, and makes it the current grid.
            CurGridWidget = CreateSecurityGrid(type, Blocks.MarketView_ZTGG);
            (CurGridWidget as ILocalSecuritiesSettable).OnlySetSecurities(BarInformation.FromXmlLoadSecurities("重要指数_沪深指数"));
            // The "{type}_Grid" key is the one BarNotifyChanged looks up to decide whether a layer
            // for that board already exists.
            PresentationItem item = new PresentationItem(CurGridWidget, $"{type}_Grid");
            var grid = new GridPositionControl(CurGridWidget);
            CurGridWidget.Height = 546;
            item.BottomBar.AddChild(grid, Dock.Left);
            item.BottomBar.Visibility = Visibility.Visible;

            item.bar.SetCustom(new FullHSHead());
            pControl.AddLayer(item);
            // Caching by type lets BarNotifyChanged recover the widget later from the board type
            // alone; calling this again for the same type replaces the cached entry.
            DiffTableHeaderCache[type] = CurGridWidget;
            return item;
        }

        private SwitchAnimation sa;
        List<Security> sec_list = new List<Security>() { new Security("USZA300640"), new Security("USHA600658"), new Security("USHA600246") };

        private void InitLayout()
        {
            this.Slider.ValueChanged += Slider_ValueChanged;
            // The background is the first file in res/ProductRes whose name starts with
            // "fullscreen"; if none exists, image1 stays null and every later use goes through
            // null checks.
            DirectoryInfo di = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory + "res/ProductRes");
            var fi = di.GetFiles().FirstOrDefault(fi => fi.Name.StartsWith("fullscreen"));
            if (fi != null)
                this.image1 = new MediaElement() { Source = new Uri(fi.FullName) };

            if (image1 != null)
            {
                // Manual unload behaviour keeps the media alive when it leaves the tree, and
                // resetting to the captured start position on MediaEnded makes the video loop.
                this.image1.UnloadedBehavior = MediaState.Manual;
                var defaultpisition = this.image1.Position;
                this.image1.MediaEnded += (sender, e) =>
                {
                    image1.Position = defaultpisition;
                    image1.Play();
                };
                this.image1.Stretch = Stretch.Fill;
                this.image1.Pause();
            }

            // Animation stays off until the slider moves above zero, and the background video is
            // paused during each transition and resumed afterwards.
            sa = new SwitchAnimation(AnimationType.Transform, this.pControl);
            sa.Enabled = false;
            sa.BeforeAnimation += new SwitchAnimationHandler(PControl_BeforeSwitch);
            sa.AfterAnimation += new SwitchAnimationHandler(PControl_AfterSwitch);
            // Both re-showing the same item and changing to another item run the transition.
            this.pControl.SelectionUnChangedShow += (item1, item2) =>
            {

                sa.Play(item1, item2);

            };
            this.pControl.SelectionChanging += (item1, item2) =>
            {
                sa.Play(item1, item2);
            };

            #region 创建个股报价列表
            const board_type type = board_type.am_board;
            // Creates the am_board grid up front, so the first layer exists before any navigation
            // event.
            if (!DiffTableHeaderCache.TryGetValue(type, out CurGridWidget))
            {
                CreateNewGridWidget(type);
            }
            #endregion

            dataAnlaysis = new PresentationItem(CreateDataAnalysis(), "DataAnalysis");
            this.pControl.AddLayer(dataAnlaysis);
            dataAnlaysis.bar.SetCustom(FullScreenHelper.MakeTitle("盘面分析"));

            #region 添加个股图表
            var charting = CreateChartGrid();
            var chartitem = new PresentationItem(charting, ChartingString);
            charting.Height = 546;
            // The chart layer's secondary bar shows a brief for the HS300 index, the same security
            // CreateChartGrid loads.
            var briefwidget = FullScreenHelper.MakeBrief(releated_securites.hs300_index);
            briefwidget.Margin = new Thickness(0, 0, 9, 0);
            chartitem.bar.AddSecondBar(briefwidget);
            chartitem.bar.BorderThickness = new Thickness(0);
            var fullhschart= ModuleHost.CreateWidget(WidgetKeys.ChartingHeader);
            chartitem.bar.SetCustom(fullhschart);
            fullhschart.Height = 91;
            fullhschart.Width = 800;
            this.pControl.AddLayer(chartitem);
            #endregion

            this.pControl.BackgroundElement = this.image1;
            this.pControl.PresentationArea.Opacity = 1;

            var bar = new FullScreenNavigationBar();

            var grid = new WrapPanel()
            {
                Orientation = Orientation.Vertical,
                HorizontalAlignment = HorizontalAlignment.Right,
                MaxWidth = 600,
                ItemHeight = 40,
            };

            #region 设置

            // The settings tab holds only the animation slider, labelled on the left.
            DockPanel dp = new DockPanel() { LastChildFill = false };
            var label = new TextBlock() { Text = "动画", VerticalAlignment = VerticalAlignment.Center };
            dp.AddChild(label, Dock.Left);
            dp.AddChild(this.Slider, Dock.Right);
            grid.Children.Add(dp);
            #endregion

            bar.AddTag("设置", grid);

            bar.BarNotifyChanged += async (object sender, NotifyBaseArgs e) =>
            {
                BarInformation info = e.info;
                string header = e.header;
                // A new selection cancels the previous refresh timer first, so results from the
                // old board cannot land in the newly shown grid.
                StopTimer();       
                switch (info.ScreenStyle)
                {
                    case FullScreenStyle.DataAnalysis:
                        {
                            var item = this.pControl.GetItemByKey("DataAnalysis");
                            this.pControl.ShowItem(item);//切换页面

                            // Waits half the animation plus 1 ms before reconfiguring, so the
                            // content changes mid-transition; for a 1.5 s animation that is 751
                            // ms, and with the animation off there is no wait.
                            if (this.AnimationTimeSpan.TotalMilliseconds > 0)
                                await Task.Delay((int)(this.AnimationTimeSpan.TotalMilliseconds / 2 + 1));

                            // Clearing types returns the double-click zoom to its grid state, so
                            // the newly set analysis types are treated as the full 2x2 set.
                            UnRegisterDataAnalysisFocusEvent(this.dataAnlaysis.SubChild);
                            this.types = null;
                            (this.dataAnlaysis.SubChild as IDataAnalysisConfigurable).DataAnalysisTypes = info.dataAnalysis;
                            RegisterDataAnalysisFocusEvent(this.dataAnlaysis.SubChild);
                            (this.dataAnlaysis.SubChild as IDataAnalysisConfigurable).Resize(2, 2);

                            this.dataAnlaysis.bar.SetCustom(FullScreenHelper.MakeTitle(header));
                        }
                        break;
                    case FullScreenStyle.SecurityGrid:
                        {
                            // A board type seen for the first time gets its grid layer built on
                            // demand.
                            var item = this.pControl.GetItemByKey($"{info.board_Type}_Grid");
                            if (item == null)
                            {
                                item = this.CreateNewGridWidget(info.board_Type);
                            }
                            this.pControl.ShowItem(item);

                            if (this.AnimationTimeSpan.TotalMilliseconds > 0)
                                await Task.Delay((int)(this.AnimationTimeSpan.TotalMilliseconds / 2 + 1));

                            // Repoints CurGridWidget at this board's grid before the block is set
                            // and the request starts, because timer callbacks write to whatever
                            // CurGridWidget holds.
                            this.DiffTableHeaderCache.TryGetValue(info.board_Type, out this.CurGridWidget);
                            // The three count headers get no title here; SetCustom gives them a
                            // title with the row count once data arrives. Every other header gets
                            // a plain title.
                            if (header == "沪深指数")
                            {
                                item.bar.SetCustom(new FullHSHead());
                            }       
                            else if (!header.Equals("涨停个股") && !header.Equals("炸板个股") && !header.Equals("连板个股"))
                            {
                                item.bar.SetCustom(FullScreenHelper.MakeTitle(header));
                            }
                            (CurGridWidget as IBlockSettable).block = info.block_id;

                            // Each request mode picks the fetch delegate and its argument for
                            // StartTimer. The handler does not wait for StartTimer, so the first
                            // fetch runs on while the handler returns.
                            switch (info.requestmode)
                            {
                                case RequestMode.V3:
                                    this.StartTimer(SecuritiesRequestMethod.V3MethodAsync, info.block_id, item, header);
                                    break;
                                case RequestMode.HttpIwencai:
                                    this.StartTimer(SecuritiesRequestMethod.HttpRequestAsync, info.Query, item, header);
                                    break;
                                case RequestMode.Index:
                                    StartTimer(SecuritiesRequestMethod.IndexMethod, info.indexcode, item);
                                    break;
                                case RequestMode.MultiV2:
                                    StartTimer(SecuritiesRequestMethod.NormalMethod, info.block_list.ToArray(), item);
                                    break;
                                // Local mode fills the grid directly from the bar's own list, with
                                // no timer.
                                case RequestMode.Local:
                                    (CurGridWidget as ILocalSecuritiesSettable).OnlySetSecurities(info.ParamsList);
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                    default:
                        break;
                }
            };

            var dock = new DockPanel();
            dock.AddChild(pControl, Dock.Top);

            this.pControl.PresentationBackGround.Children.Add(bar);
            this.Content = dock;
            this.SetBackgroundKey(BrushKeys.F1);

            this.ContextMenu = new ContextMenu();

            // Builds 11 opacity choices from 0 to 1 in steps of 0.1; Item_Click reads the double
            // in each Tag.
            for (int i = 0; i < 11; i++)
            {
                double v = i * 0.1;
                var it = new MenuItem() { Header = v.ToString(), Tag = v };
                it.Click += Item_Click;
                this.ContextMenu.Items.Add(it);
            }
            // Any left click on the page closes the navigation bar's second-level menu.
            this.MouseLeftButtonDown += (sender, e) =>
            {
                bar.HideSecondaryNavigation();
            };
        }

        /// <summary>
        /// Zero turns the switch animation off, and any other value turns it on with that length;
        /// for example 0.8 gives 800 ms.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double seconds = e.NewValue;
            this.AnimationTimeSpan = TimeSpan.FromSeconds(seconds);
            if (this.sa != null)
            {
                if (seconds == 0)
                    this.sa.Enabled = false;
                else
                    this.sa.Enabled = true;
                this.sa.TimeSpan = this.AnimationTimeSpan;
            }
        }

        public void GotoPrePage()
        {
            pControl.GoPrePage();
        }

        /// <summary>
        /// Forwards market changes only to the visible widgets inside the selected layer; hidden
        /// layers are not updated until they are shown.
        /// </summary>
        private void HandleMarketChanged(object sender, MarketChangedEventArgs e)
        {
            if (pControl.SelectedItem == null)
                return;
            var widgets = Helpers.find_visual_children<Widget>(pControl.SelectedItem.Content);
            foreach (var wi in widgets)
            {
                if (wi.IsVisible)
                    wi.MarketChanged(e.market);
            }
        }
        public void AddMarketChangedNotify()
        {
            DataService.MarketChanged += this.HandleMarketChanged;
        }

        public void RemoveMarketChangedNotify()
        {
            DataService.MarketChanged -= this.HandleMarketChanged;
        }



        /// <summary>
        /// Unhooks the market event and closes the background media; image1 may be null when no
        /// background file was found.
        /// </summary>
        public void ReleaseResources()
        {
            this.RemoveMarketChangedNotify();
            this.image1?.Close();
        }


        /// <summary>
        /// Acts only while the chart layer is selected, and then tells its chart widget to change
        /// page with the "F5" key.
        /// </summary>
        public void SwitchCharting()
        {
            if (pControl.SelectedItem.Key == ChartingString)
            {
                if (this.pControl.SelectedItem.SubChild is Widget wiget)
                {
                    var charting = wiget as IQuotationChartSet;
                    charting.change_page("F5");
                }
            }
        }

        const string ChartingString = "Chart";
        /// <summary>
        /// Moves the chart to the next period in the sorted display list, and only while candles
        /// are shown.
        /// </summary>
        public void SwichPeriod()
        {
            if (pControl.SelectedItem.Key != ChartingString)
                return;
            var charting = pControl.SelectedItem.SubChild as IQuotationChartSet;
            if (!charting.CandleVisibility)
                return;
            var periodset = charting.period_settable;
            if (periodset == null)
                return;
            // flag means "take the next period". It starts true when the current period is day, so
            // day wraps to the first listed period. In a list A, B, day, C: B goes to day, day
            // goes to A, and C, being last, falls back to day. When the chosen next period is
            // candle_financial, day is used instead.
            bool flag = false;
            Period newperiod = Periods.day;
            if (periodset.module_period.Equals(Periods.day))
                flag = true;
            foreach (var p in Helpers.sort_list_period(Helpers.GetShowPeriods(false)))
            {
                if (flag)
                {
                    if (p != Periods.candle_financial)
                        newperiod = p;
                    flag = false;
                    break;
                }
                if (periodset.module_period == p)
                    flag = true;
            }
            charting.change_period_and_button(newperiod, "");
        }

        /// <summary>
        /// Stops any earlier timer, then makes a 60 s timer and captures it as current. Callbacks
        /// compare this.timer with current, so results from a timer that StopTimer or a later
        /// StartTimer has replaced are dropped.
        /// </summary>
        private async Task StartTimer<T>(Func<T, Task<List<Security>>> v3MethodAsync, T tt, PresentationItem securityGrid, string header = null)
        {
            if (this.timer != null)
            {
                this.timer.Stop();
                this.timer = null;
            }
            this.timer = new Timer(60000);
            var current = this.timer;
            // Each tick fetches off the UI thread, then applies the result through the Dispatcher.
            // Exceptions are logged, and the timer keeps running.
            this.timer.Elapsed += async (object sender, ElapsedEventArgs e) =>
            {
                try
                {
                    List<Security> list1 = await v3MethodAsync(tt);
                    this.Dispatcher.Invoke(() =>
                    {
                        // Checked on the UI thread, so a tick that finishes after the user
                        // switched boards does not overwrite the new grid.
                        if (this.timer != current)
                            return;
                        (this.CurGridWidget as ILocalSecuritiesSettable).OnlySetSecurities(list1);
                        this.SetCustom(header, securityGrid, list1.Count);
                    });
                }
                catch (Exception ex)
                {
                    Weldalio.Core.Protocols.Logger.Error("FullScreenPage.StartTimer:" + ex.Message, true);
                }
            };
            // The first fetch runs right away, so the grid fills without waiting 60 s. If it
            // fails, list stays null and the grid keeps its contents, but the timer still starts.
            List<Security> list = null;
            try
            {
                list = await v3MethodAsync(tt);
            }
            catch (Exception ex)
            {
                Weldalio.Core.Protocols.Logger.Error("FullScreenPage.StartTimer:" + ex.Message, true);
            }
            // If another selection replaced the timer during the await, this one is never started.
            if (this.timer != current)
                return;
            if (list != null)
            {
                (this.CurGridWidget as ILocalSecuritiesSettable).OnlySetSecurities(list);
                this.SetCustom(header, securityGrid, list.Count);
            }
            current.Start();
        }

        /// <summary>
        /// Only the three count headers are rewritten; for example 12 rows gives "涨停个股（数量：12）", and
        /// zero rows gives "--" in place of the number.
        /// </summary>
        private void SetCustom(string header, PresentationItem securityGrid, int num)
        {
            if (string.IsNullOrEmpty(header))
                return;
            if (header.Equals("涨停个股") || header.Equals("炸板个股") || header.Equals("连板个股"))
            {
                header = num <= 0 ? header + "（数量：--）" : header + $"（数量：{num}）";
                securityGrid.bar.SetCustom(FullScreenHelper.MakeTitle(header));
            }
        }

        private void Item_Click(object sender, RoutedEventArgs e)
        {
            var t = (sender as MenuItem).Tag;
            if (t is double)
            {
                double op = (double)t;
                this.pControl.PresentationArea.Opacity = op;
            }
        }

        private void PControl_AfterSwitch()
        {
            this.image1?.Play();
        }

        private void PControl_BeforeSwitch()
        {
            this.image1?.Pause();
        }

        /// <summary>
        /// A negative wheel delta (scrolling down) goes to the next layer; zero or positive goes
        /// ahead.
        /// </summary>
        private void FullScreenPage_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            var k = e.Delta < 0 ? System.Windows.Input.Key.PageDown : System.Windows.Input.Key.PageUp;

            switch (k)
            {
                case System.Windows.Input.Key.PageUp:
                    this.pControl.GoAhead();
                    break;
                case System.Windows.Input.Key.PageDown:
                    this.pControl.GoNext();
                    break;
                default:
                    break;
            }
        }


        #region 简易模式，图表模块初始化（）
        public Widget CreateChartGrid()
        {
            // Sets up a brief chart widget with trend and candle indicator sets and the waterfall
            // effect, and points it and every logical child that takes a security at the HS300
            // index.
            var widget = ModuleHost.CreateWidget(WidgetKeys.ChartGrid);
            (widget as IQuotationChartSet).TrendIndicator = new HashSet<string> {
                indictorskeys.TrendAndMaPack, indictorskeys.VolumePack, indictorskeys.YestodayVolumePack,indictorskeys.MacdPack,indictorskeys.KdjPack,indictorskeys.RsiPack
            };
            (widget as IQuotationChartSet).CandleIndicator = new HashSet<string>{
                indictorskeys.CandlePack,
                indictorskeys.CandleCFQSet,
                indictorskeys.candle_volume_pack, indictorskeys.candle_amount_pack,
               indictorskeys.CandleMaPack,
                indictorskeys.CandleMacdPack,
                indictorskeys.CandleKdjPack,
                indictorskeys.CandleBollPack,
                indictorskeys.Candle9ZhuanPack,
                indictorskeys.CandleWuXianPu,
                indictorskeys.CandleBbiPack,
                indictorskeys.CandleDkxPack,
                indictorskeys.CandleLgtMoneyPack,
                indictorskeys.CandleLgtPositionPack,
                indictorskeys.CandleMainPack,
                indictorskeys.CandleRsiPack,
                indictorskeys.CandleBollMelviNexPack,
                indictorskeys.CandleBiasPack,
                indictorskeys.CandleExpmaPack,
                indictorskeys.CandleWrPack,
                indictorskeys.CandleAsiPack,
                indictorskeys.CandleVrPack,
                indictorskeys.CandleCciPack,
                indictorskeys.CandleEnePack,
                indictorskeys.CandleDmiPack,
                "DMA",
                "SAR",
                "融资融券",
                "ARBR",
                "BBI",
                "DPO",
                "MTM",
                "TRIX",
                "新DMA",
                indictorskeys.CandleOBV_Pack,
            };
            (widget as IQuotationChartSet).IsBriefVersion = true;
            (widget as IQuotationChartSet).set_column_row(2, 1, true);
            (widget as IGroupable).CastGroup = WidgetGroups.InLayout;
            (widget as ISecuritySettable).Security = releated_securites.hs300_index;
            (widget as IQuotationChartSet).ShowWaterFallEffect = true;
            foreach (ISecuritySettable w in Helpers.find_logic_children<ISecuritySettable>(widget))
            {
                w.Security = releated_securites.hs300_index;
            }
            return widget;
        }
        #endregion



        public Widget CreateSecurityGrid(board_type board_Type, Block block = null)
        { 
            var widget = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);

            // Makes the grid transparent with alternating row backgrounds, a dark red header, and
            // a fixed six rows of height 80 at font size 28. It keeps the grid from opening the
            // main window.
            widget.SetBackgroundKey(BrushKeys.Transparent);

            (widget as ISetSecurityGridUI).SetDataGridBackGround(BrushKeys.Transparent);
            (widget as ISetSecurityGridUI).SetAlternativeBackGround(BrushKeys.F1, BrushKeys.FullInterval1);
            (widget as ISetSecurityGridUI).SetHeaderBackGround(BrushKeys.C1, new SolidColorBrush(Color.FromRgb(157, 11, 11)));
            (widget as ISetSecurityGridUI).SetColumnPadding(20);
            (widget as IGotoMainWindow).IsgotoMainWindow = false;
            widget.CastGroup = WidgetGroups.InLayout;

            (widget as IBoardTypeSettable).SetBoardType(board_Type);

            // Without a block, the grid keeps whatever block the widget starts with until
            // BarNotifyChanged sets one.
            if (block != null)
                (widget as IBlockSettable).block = block;


            (widget as ISecurityGridConfig).SetAlternativeCount(2);
            (widget as ISecurityGridConfig).DisableResizeColumns();
            (widget as ISecurityGridConfig).HideScrollBar();
            (widget as ISecurityGridConfig).FixedRowCount = 6;
            (widget as ISecurityGridConfig).FixedFontSizeKey = FontKeys.FontSize28;
            (widget as ISecurityGridConfig).FixedRowHeight = 80;

            (widget as ISecurityGridConfig).RegistorGotoSecuriyChartingHandler((sender, e) =>
            {
                // When a row asks to open charting, bad or null codes are ignored. Otherwise every
                // logical child of the chart layer that takes a security gets the code, and then
                // the chart layer is shown.
                var code = e as GotoSecuriyChartingArgs;
                if (code != null)
                {
                    if (Security.IsNullOrBad(code.code))
                        return;

                    var item = this.pControl.GetItemByKey(ChartingString);
                    if (item != null)
                    {
                        var n = item.Content as FrameworkElement;
                        if (n != null)
                        {
                            foreach (ISecuritySettable w in Helpers.find_logic_children<ISecuritySettable>(n))
                            {
                                w.Security = code.code;
                            }
                        }
                        this.pControl.ShowItem(item);
                    }
                }

            });
            return widget;
        }

        /// <summary>
        /// Hooks each chart's PreviewMouseDown to the zoom handler; this has to run again after
        /// each change to DataAnalysisTypes, because that change can replace the Charts collection.
        /// </summary>
        private void RegisterDataAnalysisFocusEvent(FrameworkElement widget)
        {
            var analysis = widget as IDataAnalysisConfigurable;
            foreach (var c in analysis.Charts)
            {
                c.PreviewMouseDown += FullScreenPage_MouseDoubleClick;
            }
        }

        private void UnRegisterDataAnalysisFocusEvent(FrameworkElement widget)
        {
            var analysis = widget as IDataAnalysisConfigurable;
            foreach (Chart c in analysis.Charts)
            {
            }
        }

        public Widget CreateDataAnalysis()
        {
            // The default panel shows four analysis types in a 2x2 layout.
            var analysis = ModuleHost.CreateWidget(WidgetKeys.DataAnalysis);
            (analysis as IDataAnalysisConfigurable).DataAnalysisTypes = new DataAnalysis[]{
                     Weldalio.Sdk.DataAnalysis.Bar_amid,
                     Weldalio.Sdk.DataAnalysis.Money_Delta,
                     Weldalio.Sdk.DataAnalysis.GeneralPlates,
                     Weldalio.Sdk.DataAnalysis.Bar_am_board
            
                };

            (analysis as IDataAnalysisConfigurable).Resize(2, 2);

            foreach (Chart chart in (analysis as IDataAnalysisConfigurable).Charts)
            {
            }
            return analysis;
        }
        /// <summary>
        /// Holds the full set of analysis types while one chart is zoomed in; null means the grid
        /// is showing.
        /// </summary>
        Weldalio.Sdk.DataAnalysis[] types;
        /// <summary>
        /// Double-clicking a chart toggles the zoom. From the grid, the clicked chart's type is
        /// shown alone at 1x1 in Live20 size; for example, the third of four charts has index 2, so
        /// the grid shows only DataAnalysisTypes[2]. A second double-click restores the saved set
        /// at 2x2 in BigSize.
        /// </summary>
        private void FullScreenPage_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

            // Single presses reach this handler through PreviewMouseDown and are ignored.
            if (e.ClickCount < 2)
                return;

            if (dataAnlaysis == null || dataAnlaysis.SubChild == null)
                return;

            var analysis = this.dataAnlaysis.SubChild as IDataAnalysisConfigurable;

            if (analysis != null)
            {
                if (!(sender is Chart c))
                    return;
                if (types == null)
                { 
                    // The index comes from the chart's position in Charts, which is taken to match
                    // the order of DataAnalysisTypes.
                    int index = analysis.Charts.IndexOf(c);
                    var t = analysis.DataAnalysisTypes[index];

                    types = analysis.DataAnalysisTypes;
                    UnRegisterDataAnalysisFocusEvent(this.dataAnlaysis.SubChild);
                    analysis.DataAnalysisTypes = new DataAnalysis[]{
                 t
                    };


                    analysis.Resize(1, 1);
                    foreach (var ci in analysis.Charts)
                    {
                        // Live20 size is set on each chart that supports sizing; charts that do
                        // not implement IChartConfiguarable are skipped.
                        if (ci is IChartConfiguarable ct)

                            ct.ChartSize = ChartSize.Live20;
                    }
                    RegisterDataAnalysisFocusEvent(this.dataAnlaysis.SubChild);
                }
                else
                {
                    UnRegisterDataAnalysisFocusEvent(this.dataAnlaysis.SubChild);
                    analysis.DataAnalysisTypes = types;

                    analysis.Resize(2, 2);
                    foreach (var ci in analysis.Charts)
                    {
                        if (ci is IChartConfiguarable ct)

                            ct.ChartSize = ChartSize.BigSize;
                    }
                    RegisterDataAnalysisFocusEvent(this.dataAnlaysis.SubChild);
                    // Clearing the saved set means the next double-click zooms in again.
                    types = null;
                }



                return;
            }
        }

        private void Widget_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
           
        }
    }
}
