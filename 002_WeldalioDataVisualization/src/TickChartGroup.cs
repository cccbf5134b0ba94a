/*
 * Draws a tick (per-trade) chart group: one master chart driven by a TickPack, with optional
 * deputy indicator charts stacked in ChartGrid, each chart mapped to its business pack in
 * ChartBussinessDic. Setting AllIndicatorKeys builds the master chart and the indicator buttons,
 * and tickPack must exist before Security is set. Setting Security passes it to every chart, then
 * StartDataFeed requests history through tickPack, recalculates and redraws, and subscribes a push
 * job whose updates are moved to the UI thread and redrawn. Mouse, arrow keys, wheel zoom and
 * shortcut keys share menu_is_show_cross_line, and the add/remove-deputy flags tell the next
 * master-chart SizeChanged how much work to redo. Redraws always run CalcAllChart, then
 * InitAllParameter, then ReplotAllChart.
 */
using Weldalio.Table;
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace Weldalio.DataVisualization
{
    /// <summary>
    ///  分时
    /// </summary>
    /// 
    public class TickChartGroup : BaseChartGroup
    {
        #region TickChartGroup 请求推送列表
        /// <summary>
        /// Holds the active tick push jobs; InitTickPush and StopDataFeed stop and empty it, so at
        /// most one job from this class is subscribed at a time.
        /// </summary>
        readonly List<DataPushJob> TickPushJobList = new List<DataPushJob>();
        #endregion

        #region TickChart Tick数据包
        /// <summary>
        /// Business pack of the master chart; it is assigned only in CreateTickChart, and deputy
        /// data handlers, request fields, zooming and cross-line times all go through it.
        /// </summary>
        TickPack tickPack;
        #endregion

        public override bool isLogicSealMember { get; set; }

        /// <summary>
        /// Backing set for ShowIndicatorKeys; the setter replaces it wholesale and marks the
        /// matching buttons as checked.
        /// </summary>
        HashSet<string> showIndicatorKeys;
        public override HashSet<string> AllIndicatorKeys
        {
            set
            {
                // Each set builds a fresh master chart and TickPack before the buttons are added,
                // so this setter must run before Security or any data feed uses tickPack.
                CreateTickChart();
                AddIndicatorKeys(value);
            }
        }
        protected override void AddIndicatorKeys(HashSet<string> IndicatorKeys)
        {
            // For every key except the master TickPack key, a button is created only when no
            // button with the same content exists yet, so repeated keys are ignored.
            foreach (var indicatorKey in IndicatorKeys)
            {
                //主图指标也做为副图指标，这样在资讯快捷切换时才可以用
                if (indicatorKey.Equals(Sdk.IndicatorKeys.TickPack))
                {
                    // The master pack's own key gets no deputy button.
                    continue;
                }
                string btnContent = GetTurnBtnContent(indicatorKey);
                if (FindIndexBtn(btnContent) == null)
                {
                    var data = new IndicatorInfo
                    {
                        PackKey = indicatorKey,
                        PackName = btnContent
                    };
                    //创建按钮
                    var indexButton = CreateIndicatorBtn(data);
                    //创建列表
                    DeputyIndicatorBtnChartDic.Add(indicatorKey, null);
                    // The null value marks the indicator as known but not yet shown;
                    // RemoveDeputyChart treats a null entry as nothing to remove, and the chart
                    // itself comes later from CreateChartAndDataHandler.
                    AllDeputyToggleBtnList.Add(indexButton);
                    //设置界面头部副图指标按钮
                    AllToggleBtnList.Add(indexButton);
                }
            }
        }

        public override HashSet<string> ShowIndicatorKeys
        {
            get
            {
                return showIndicatorKeys;
            }
            set
            {
                showIndicatorKeys = value;
                // Iterates over a copy, so the loop is not disturbed if the set changes while
                // buttons are being checked.
                foreach (var item in showIndicatorKeys.ToList())
                {
                    // The stored value is turned back into button content before lookup; keys with
                    // no matching button are skipped silently.
                    string key = ChartHelpers.RecoverValue(item);
                    ToggleButton button = FindIndexBtn(key);
                    if (button != null)
                    {
                        button.IsChecked = true;
                    }
                }
                // Cleared once the saved indicator selection has been applied.
                firstShowIndicators = false;
            }
        }

        public override Security Security
        {
            get { return _security; }
            set
            {
                // Changes are ignored entirely while DataChangeEnabled is false, and assigning the
                // same security does nothing, so no duplicate data feed is started.
                if (!DataChangeEnabled)
                {
                    return;
                }
                if (_security == value) { return; }
                Debugger.Log(0, "", String.Format("chartgroup security set {0}", value.Code));
                // The previous security is kept only to decide below whether a DIY page must
                // reload its indicators.
                Security preSecurity = _security;
                this._security = value;
                //通知所有的chart
                foreach (Chart chart in ChartGrid.Children)
                {
                    chart.security = value;
                }
                // tickPack is assigned only in CreateTickChart, so this line depends on
                // AllIndicatorKeys having been set earlier.
                tickPack.security = value;
                // On a DIY group with a valid new security, indicators are reloaded only when the
                // previous security was missing or bad, or when the page name derived from it
                // differs; switching between securities of the same page keeps the current
                // indicators.
                if (this.ChartGroupType == ChartGroupBusType.DIY && !Security.IsNullOrBad(Security))
                {
                    // Cleared first; DiyReloadIndicator may set it again so the next SizeChanged
                    // is skipped.
                    _isDiyReloadIndicator = false;
                    string pageName = FutureHelper.GetPageNameBySecury(Security);
                    if (Security.IsNullOrBad(preSecurity) || FutureHelper.GetPageNameBySecury(preSecurity) != pageName)
                    {
                        DiyReloadIndicator();
                    }
                }
                RaiseNotifyCustomizedEvent(EventType.CHART_GROUP_SECURITY_CHANGED, new SecurityChangedArgs(value));
                // Listeners hear about the change before the new data request starts.
                StartDataFeed();

            }

        }

        public override ChartGroupBarTypes MiniChartGroupBarTypes { get; set; }

        /// <summary>
        /// 构造函数，任何情况只需要传入父控件，不可以  为NULL
        /// </summary>
        /// <param name="parent_module">父控件</param>
        public TickChartGroup(Weldalio.Sdk.ModuleModel.ViewableModule parent_module)
            : base(parent_module)
        {
            // The content grid becomes the single child; InitializeLayout later fills it with the
            // chart area and the indicator bar.
            this.Child = this.ContentGrid;
            // Besides wiring Loaded, the constructor fixes module_period to the tick period.
            this.Loaded += TickChartGroup_Loaded;
            //设置TickChart周期
            this.module_period = Core.Periods.tick;

        }
        /// <summary>
        /// 负责整个VK的布局和初始化
        /// </summary>
        public override void InitializeLayout()
        {
            // The cross-line mask is added after ChartGrid in the same parent, so it is drawn on
            // top of the charts.
            this.ChartGridAndMaskParent.Children.Add(this.ChartGrid);
            if (is_have_cross_line)
            {
                this.ChartGridAndMaskParent.Children.Add(crossLineController.GetMask());
            }
            this.ContentGrid.Children.Add(this.ChartGridAndMaskParent);
            Grid.SetRow(this.ChartGrid, 0);
            this.ContentGrid.Children.Add(this.IndicatorControl);
            Grid.SetRow(this.IndicatorControl, 1);
            this.ContentGrid.RowDefinitions.Add(new RowDefinition());
            // Row 0 takes all remaining height for the charts; row 1 is a fixed 27-pixel strip for
            // the indicator buttons.
            this.ContentGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(27, GridUnitType.Pixel) });

        }

        /// <summary>
        ///  创建tick主图
        /// </summary>
        private void CreateTickChart()
        {
            // Only the master chart is built here; deputy charts are built on demand by
            // CreateChartAndDataHandler and share this pack's data handler.
            MasterChart = new Chart();
            //主图指标
            tickPack = new TickPack(IndicatorKeys.TickPack);
            tickPack.SetContainer(MasterChart);
            MasterChart.bussinessPack = tickPack;
            AddMasterChart(MasterChart);
            // Every chart in ChartGrid needs an entry here, because the Calc, Init and title loops
            // index this dictionary by chart.
            ChartBussinessDic.Add(MasterChart, tickPack);
            //添加缩小按钮
            MasterChart.GetElementMask().AddTopControl(MakeZoomInBtn(), Dock.Right, false);
            //添加放大按钮
            MasterChart.GetElementMask().AddTopControl(MakeZoomOutBtn(), Dock.Right, false);
            //添加刷新按钮
            MasterChart.GetElementMask().AddTopControl(MakeRefreshButton(), Dock.Right, false);

            // Sets the master plot area's top padding and right tag width before the first size
            // change computes the layout.
            MasterChart.GetPlotAreaData().TopInterval = ChartHelpers.MasterTopInterval;
            MasterChart.GetPlotAreaData().RightTagWidth = 10;

            MasterChart.AsFrameworkElement().SizeChanged += TickMasterChart_SizeChanged;
            MasterChart.AsFrameworkElement().IsVisibleChanged += TickChartGroup_IsVisibleChanged;

            // Y-axis range changes of the master chart are forwarded as YAXIS_RANGE_CHANGE events.
            tickPack.DataHandler.BaseYAxisHandler.RangeChanged += TickChartGroup_RangeChanged;
        }

        private Label MakeRefreshButton()
        {
            Label labelBtn = GetRefreshMultipleButton();
            labelBtn.MouseLeftButtonDown += (sender, e) =>
            {
                // Marks the click handled so the chart below does not also react to it.
                RestartDataFeed();
                e.Handled = true;
            };
            return labelBtn;
        }

        /// <summary>
        /// 创建缩小按钮
        /// </summary>
        /// <returns></returns>
        private Label MakeZoomInBtn()
        {
            Label label = GetReduceButton();
            label.ToolTip = "缩小Tick(↓)";
            // Labelled as shrinking, this calls tickPack.ZoomIn, which is awaited and reports
            // whether anything changed; the charts are redrawn only when it returns true.
            label.MouseLeftButtonDown += async (sender, e) =>
            {
                // Without any tick points there is nothing to zoom, so the click is ignored and no
                // usage event is sent.
                if (this.tickPack.GetTickPoints().Points.Count == 0) return;
                //只要是放大和缩小，十字线都不显示
                if (menu_is_show_cross_line)
                {
                    menu_is_show_cross_line = false;
                }
                // Zooming is anchored at the last shown tick time and its X position, so the
                // newest visible tick keeps its place.
                DateTime date = this.tickPack.GetLastShowTime();
                double mouseX = this.tickPack.GetMouseXByDatetime(date);
                e.Handled = true;
                // e.Handled is set before the await, because the routed event has finished by the
                // time the awaited zoom resumes.
                if (await this.tickPack.ZoomIn(date, mouseX))
                {
                    this.CalcAllChart();
                    this.InitAllParameter();
                    this.ReplotAllChart();
                }

                // Sends a usage-tracking action once for this button.
                WeldalioBratenor.Current.SendActionOnce(24994, "candle_button_small", PageNames.QuotationPage, BratenorInputDevice.Unknown, BratenorUserInput.Unknown, BratenorBurying.Unknown, new string[] { "K线缩小" });
            };
            return label;
        }

        /// <summary>
        /// 创建放大按钮
        /// </summary>
        /// <returns></returns>
        private Label MakeZoomOutBtn()
        {
            Label label = GetAddButton();
            label.ToolTip = "放大Tick(↑)";
            // Labelled as enlarging, this calls tickPack.ZoomOut synchronously and always redraws
            // afterwards, unlike the shrink button, which depends on a result.
            label.MouseLeftButtonDown += (sender, e) =>
            {
                if (this.tickPack.GetTickPoints().Points.Count == 0) return;
                //只要是放大和缩小，十字线都不显示
                if (menu_is_show_cross_line)
                {
                    menu_is_show_cross_line = false;
                }
                DateTime date = this.tickPack.GetLastShowTime();
                double mouseX = this.tickPack.GetMouseXByDatetime(date);
                this.tickPack.ZoomOut(date, mouseX);
                this.ReCalcAllChart();
                this.InitAllParameter();
                this.ReplotAllChart();
                e.Handled = true;

                WeldalioBratenor.Current.SendActionOnce(24959, "candle_button_big", PageNames.QuotationPage, BratenorInputDevice.Unknown, BratenorUserInput.Unknown, BratenorBurying.Unknown, new string[] { "K线放大" });
            };
            return label;
        }

        /// <summary>
        /// tick主图加载使用的方法
        /// </summary>
        private void TickChartGroup_Loaded(object sender, RoutedEventArgs e)
        {
            RaiseNotifyCustomizedEvent(EventType.CHART_GROUP_LOADED, e);

        }
        /// <summary>
        ///  Tick SizeChanged 方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TickMasterChart_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // One resize is swallowed after a DIY indicator reload; the flag is cleared here so
            // the following resize is handled normally.
            if (_isDiyReloadIndicator)
            {
                _isDiyReloadIndicator = false;
                Logger.Info("自定义页面Tick切换指标SizeChanged不执行");
                return;
            }
            // With no valid security the method returns before the flags are cleared, so a pending
            // add or remove is still applied on the next valid resize.
            if (Security.IsNullOrBad(Security))
            {
                return;
            }
            // After RemoveDeputyChart the data is unchanged, so only parameters and drawing are
            // redone, without recalculation.
            if (isRemoveDeputyIndicator)
            {
                isRemoveDeputyIndicator = false;
                this.InitAllParameter();
                this.ReplotAllChart();
            }
            else if (isAddDeputyIndicator)
            {
                // A newly added deputy chart is handled by its own path and only the titles are
                // refreshed.
                this.HandleAddDeputyIndicator();
                this.UpdateTitleInfo();
            }
            else
            {
                // A plain resize recalculates every chart for the new size and reissues the extra
                // indicator requests.
                this.CalcAllChart();
                this.InitAllParameter();
                this.ReplotAllChart();
                this.HandleAllIndicatorOtherRequest();
            }
            // All three flags are reset, so each add or remove affects only one resize.
            isRemoveDeputyIndicator = false;
            isAddDeputyIndicator = false;
            isAddAdditionRequestField = false;
            this.RaiseNotifyCustomizedEvent(EventType.CHART_GROUP_SIZE_CHANGED, e);

        }

        /// <summary>
        ///  MasterChart 可见性改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TickChartGroup_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // The new visibility value is passed on as a bool in a VISIBLE_CHANGED event.
            IsVisibleChangedArgs args = new IsVisibleChangedArgs(Convert.ToBoolean(e.NewValue));
            RaiseNotifyCustomizedEvent(EventType.VISIBLE_CHANGED, args);
        }

        /// <summary>
        /// Range值改变事件
        /// </summary>
        private void TickChartGroup_RangeChanged()
        {
            RaiseNotifyCustomizedEvent(EventType.YAXIS_RANGE_CHANGE, null);
        }


        //工具方法
        /// <summary>
        /// 外部调用LeftMouseDown事件方法
        /// </summary>
        public override void ChartGroup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A left click only turns the cross line on, and only in groups that have one; focus
            // is taken so the arrow-key handlers receive input.
            if (!is_have_cross_line) return;
            menu_is_show_cross_line = true;
            this.Focus();
        }

        /// <summary>
        /// 隐藏一个副图表
        /// </summary>
        /// <param name="btn">副图按钮的content</param>
        internal override void RemoveDeputyChart(string btn)
        {
            // Unknown keys, and indicators that have no chart yet, are ignored.
            if (!DeputyIndicatorBtnChartDic.ContainsKey(btn)||DeputyIndicatorBtnChartDic[btn] == null) return;
            FrameworkElement element = DeputyIndicatorBtnChartDic[btn].AsFrameworkElement();
            element.Visibility = Visibility.Collapsed;
            // The chart's own row is removed from the grid, and ResetGridIndex then renumbers the
            // remaining charts.
            int index = Grid.GetRow(element);
            ChartGrid.Children.Remove(element);
            ChartGrid.RowDefinitions.Remove(ChartGrid.RowDefinitions[index]);
            ResetGridIndex();
            ResetXAxisVisiblity();
            //重构默认请求字段列表
            this.tickPack.DataHandler.AdditionFieldList.Clear();
            foreach (var item in ChartGrid.Children)
            {
                if (!item.Equals(MasterChart))
                {
                    List<QuoteField> list = ((IChart)item).bussinessPack.AdditionFieldList;
                    tickPack.DataHandler.AdditionFieldList.TryAddWithoutDuplicates(list);
                }
            }
            // The removal changes the layout; this flag makes the next master-chart SizeChanged
            // redraw without recalculating.
            isRemoveDeputyIndicator = true;
        }

        /// <summary>
        /// 鼠标离开
        /// </summary>
        public override void ChartGroup_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// 鼠标移动
        /// </summary>
        public override void ChartGroup_MouseMove(object sender, MouseEventArgs e)
        {
            // The mouse position is read relative to ChartGrid, the same frame the point overload
            // of UpdateCrossLineAndTitle uses.
            Point p = Mouse.GetPosition(ChartGrid);
            UpdateCrossLineAndTitle(p);
        }

        /// <summary>
        /// 左右键
        /// </summary>
        public override async void LeftRightKeyDown(object sender, KeyEventArgs e)
        {
            // Only the Left and Right keys are handled; other keys pass through untouched.
            if (e.Key != Key.Left && e.Key!= Key.Right)
            {
                return;
            }
            if (!is_have_cross_line)
            {
                e.Handled = true;
                return;
            }
            int offest = 0;
            bool crossLineState = menu_is_show_cross_line;
            // The earlier state is saved first, because the step size depends on whether the cross
            // line was already visible.
            if (!menu_is_show_cross_line)
            {
                menu_is_show_cross_line = true;
            }
            
            if (crossLineState)
            {
                // With the cross line already visible, each key moves it one tick (Left -1, Right
                // +1).
                offest = e.Key == Key.Left? -1 : 1;
            }
            else 
            {
                // When the cross line is just being turned on, the offset is 100 for Left and -100
                // for Right; the pack interprets these values.
                offest = e.Key == Key.Left? 100: -100;
            }

            // The cross line is moved only on the chart under the mouse; if the mouse is over no
            // chart, the key is consumed and nothing moves.
            IChart mouseOveredChart = ChartGrid.Children.Cast<IChart>().FirstOrDefault(chart => (chart.AsFrameworkElement().IsMouseOver));
            if (mouseOveredChart==null)
            {
                e.Handled = true;
                return;
            }
            e.Handled = true;
            // The pack decides whether the move leaves the visible window; only then are the
            // charts recalculated and redrawn before the cross line is placed.
            if (await this.tickPack.IsNeedReplotWhenTickMoved(offest, crossLineController.CurrentDateTime))
            {
                this.CalcAllChart();
                this.InitAllParameter();
                this.ReplotAllChart();
            }
            
            UpdateCrossLineAndTitle(mouseOveredChart, offest,  crossLineController.CurrentDateTime );
        }

        /// <summary>
        ///  CreateChartAndDataHandler Method
        /// </summary>
        /// <param name="btn">副图指标按钮</param>
        /// <returns>副图指标实例</returns>
        public IChart CreateChartAndDataHandler(Weldalio.CompositeControl.IconToggleButton btn)
        {
            try
            {
                IChart chart = null;
                // The button's Tag holds the indicator key and its Name the display name; the new
                // pack reads its data through the master pack's data handler.
                string key = btn.Tag.ToString();
                chart = new Chart();
                TickIndicatorsPack indicatorsPack = new TickIndicatorsPack(key, btn.Name);
                // When the data handler cannot be created, null is returned and nothing is added
                // to ChartBussinessDic.
                if (!indicatorsPack.CreateDataHandler(tickPack.DataHandler as ITickInnerDataProvider))
                {
                    return null;
                }
                // The tick volume chart is drawn without a title bar, and its title height is set
                // to zero so the plot uses that space.
                if (key.Equals(IndicatorKeys.TickVolumePack))
                {
                    chart.GetPlotAreaData().TitleBarHeight = 0;
                    chart.GetElementMask().HideTopTitleBar();
                }
                indicatorsPack.SetContainer(chart);
                chart.GetPlotAreaData().RightTagWidth = 10;
                chart.bussinessPack = indicatorsPack;
                // Registering the chart here lets the Calc, Init and title loops find its pack
                // once the chart is placed in ChartGrid.
                ChartBussinessDic.Add(chart, indicatorsPack);
                //添加设置按钮
                chart.GetElementMask().AddTopControl(MakeSettingButton(indicatorsPack), Dock.Right, false);
                //添加删除按钮
                chart.GetElementMask().AddTopControl(MakeDelButton(key), Dock.Right, false);
                return chart;
            }
            catch (Exception error)
            {

                // Any failure is logged and reported to the APM center, and callers receive null,
                // so they must check for it.
                Logger.Error(error.ToString());
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo() { WidgetName = "TickChartGroup", Business = "CreateChartAndDataHandler" }, error);
                return null;
            }
        }

        /// <summary>
        ///  获取请求字段
        /// </summary>
        /// <returns></returns>
        public List<QuoteField> get_request_fields()
        {
            // Date-time, latest price, volume class, latest trade volume and position increase are
            // always requested; fields needed by the indicators are appended without duplicates.
            var request_fields = new List<QuoteField>()
            {
                QuoteFields.date_time
                , QuoteFields.latest
                , QuoteFields.volclass
                , QuoteFields.latest_transaction_volume
                , QuoteFields.position_increase
            };
            //请求主图和所有副图额外指标
            request_fields.TryAddWithoutDuplicates(tickPack.DataHandler.AdditionFieldList);
            return request_fields;
        }
        #region Tick Datafeed

        /// <summary>
        /// 停止DataFeed
        /// </summary>
        public override void StopDataFeed()
        {
            // Stops and clears every push job and then notifies listeners that the tick feed has
            // stopped.
            TickPushJobList?.Stop();
            TickPushJobList?.Clear();
            RaiseNotifyCustomizedEvent(EventType.TICK_DATA_FEED_STOP, null);
        }

        /// <summary>
        /// 更新DataFeed
        /// </summary>
        public async override void StartDataFeed()
        {
            //可见 MSP的Tick报价页面并不可见
            if (!this.IsVisible)
            {
                // An invisible group neither resets nor requests data, so hidden tick pages do not
                // load anything.
                return;
            }
            ResetPlotArea();
            ResetXAxisVisiblity();

            if (Core.Security.IsNullOrBad(Security))
            {
                return;
            }
            // The security is captured before the await; if it changes while the request runs,
            // this call returns without starting a push for the outdated security.
            var tempSecurity = this.Security;
            await RequestTickDataAsync();
            if(tempSecurity != this.Security)
            {
                return;
            }
            RaiseNotifyCustomizedEvent(EventType.TICK_DATA_FEED_START, null);
            InitTickPush(this.Security);
        }


        public async System.Threading.Tasks.Task RequestTickDataAsync()
        {
            await tickPack.RequestDataAsync(this.Security, get_request_fields());
            // If any plot area has no valid size yet, the method waits for the charts' size change
            // to finish before it draws.
            if (!IsAllPlotAreaValid())
            {
                Logger.Info("Tick切换指标等待PlotAreaData等待初始化");
                await ChartSizechangedComleted();
            }
            // The charts are drawn only when the master plot area is valid; otherwise the data
            // stays loaded and a later resize draws it.
            if (ChartHelpers.IsPlotAreaValid(tickPack.PlotAreaData))
            {
                this.CalcAllChart();
                this.InitAllParameter();
                this.ReplotAllChart();
            }
            // The cross-line time is moved to the last shown tick, so the titles show the newest
            // values.
            crossLineController.CurrentDateTime = this.tickPack.GetLastShowTime();
            UpdateTitleInfo();
        }

        /// <summary>
        /// 初始化Tick推送
        /// </summary>
        private void InitTickPush(Security sec)
        {
            // Earlier jobs are stopped first, so a new security never keeps the previous
            // security's push running.
            TickPushJobList?.Stop();
            TickPushJobList?.Clear();

            DataPushJob job = tickPack.GetPushJob(sec, get_request_fields());
            // When the pack gives no job, the chart shows the requested history without live
            // updates.
            if (job == null)
            {
                return;
            }
            TickPushJobList.Add(job);
            job.Pushed += TickPushed;
        }

        /// <summary>
        /// TickChart数据包推送
        /// </summary>
        /// <param name="pushJob"></param>
        /// <param name="data_response"></param>
        private void TickPushed(DataPushJob pushJob, DataResponse data_response)
        {
            // The response is converted on the callback's thread, and the UI work is queued to the
            // application dispatcher without waiting for it.
            TradeHistoryReplyData reply = new TradeHistoryReplyData(data_response as DataResponseV2);
            Application.Current.Dispatcher.BeginInvoke(new Action<TradeHistoryReplyData>(on_pushed_done_ui), reply);
        }

        public void on_pushed_done_ui(TradeHistoryReplyData reply)
        {
            // The pushed ticks are merged into the pack first; every chart is then recalculated,
            // because the deputy packs read the same data handler.
            this.tickPack.HandleTickPush(reply);
            this.CalcAllChart();
            this.InitAllParameter();
            this.ReplotAllChart();
            // Listeners receive a DATA_PUSH event only when the pack has push data to hand on.
            if (this.tickPack.GetPushData(out var data))
            {
                //将Tick推送数据传递到PlotArea上
                var args = new FieldsPushDataArgs(data);
                this.RaiseNotifyCustomizedEvent(EventType.DATA_PUSH, args);
            }
            // The charts are still updated while hidden, but the cross line and titles are only
            // refreshed when visible.
            if (!this.IsVisible)
            {

                return;
            }
            Point p = Mouse.GetPosition(ChartGrid);
            UpdateCrossLineAndTitle(p);
        }
        #endregion

        /// <summary>
        /// 计算所有图表的数据
        /// </summary>
        public override void CalcAllChart(bool isPush=false)
        {
            // Every child of ChartGrid must be an IChart with an entry in ChartBussinessDic;
            // otherwise the cast or the lookup throws.
            foreach (IChart interfaceChart in ChartGrid.Children)
            {
                this.ChartBussinessDic[interfaceChart].CalcPlotData(Security, false);
            }
        }

        /// <summary>
        /// 重新计算所有图表的数据
        /// </summary>
        public void ReCalcAllChart()
        {
            foreach (IChart interfaceChart in ChartGrid.Children)
            {
                this.ChartBussinessDic[interfaceChart].CalcPlotData(Security, false);
            }
        }

        public void ReCalcDeoutyChart()
        {
            // Recalculates only the deputy charts; the master chart is skipped.
            foreach (IChart interfaceChart in ChartGrid.Children)
            {
                if (!interfaceChart.Equals(MasterChart))
                {
                    this.ChartBussinessDic[interfaceChart].CalcPlotData(Security, false);
                }
            }
        }

        /// <summary>
        /// 包里额外的初始化
        /// </summary>
        public override void InitAllParameter(bool isPush=false)
        {
            // Runs after the calculation step, so each pack sets up its drawing parameters from
            // fresh data.
            foreach (IChart interfaceChart in ChartGrid.Children)
            {
                this.ChartBussinessDic[interfaceChart].PlotParameterInit();

            }
        }

        /// <summary>
        /// 通知所有图表MouseInfo 重绘
        /// </summary>
        public override void ReplotAllChart()
        {
            // The last of the three steps; it draws with the parameters InitAllParameter prepared.
            foreach (var item in ChartGrid.Children)
            {
                ((IChart)item).Replot();
            }
        }
        /// <summary>
        /// Tick类型这个方法无用
        /// </summary>
        public override void ResetAutionRectParamter()
        { }

        public override double AddCrossLineToCenter(double MouseX)
        {
            // The tick pack computes the centred position.
            return tickPack.AddCrossLineToCenter(MouseX);
        }

        public override string ConvertXSliderFormmat(DateTime date)
        {
            // The X slider shows a 24-hour time with seconds, for example 14:05:09.
            return date.ToString("HH:mm:ss");
        }
        /// <summary>
        /// 由一个存在的Chart控件来获取十字线和信息浮窗，显示在当前的Chart上，左右方向箭头使用
        /// </summary>
        /// <param name="chart"></param>
        private void UpdateCrossLineAndTitle(IChart chart, int offest, DateTime time)
        {
            // The pack returns the point after moving offest ticks from time, together with that
            // point's time.
            var movePoint = chart.bussinessPack.GetMoveNextPoint(offest, time);

            // The point is converted from the chart's coordinates to the mask's, because the cross
            // line is drawn on the shared mask.
            Point p = chart.AsFrameworkElement().TranslatePoint(movePoint.Item1, crossLineController.GetMask());
            //十字线改变

            crossLineController.ReSetLocation(p);
            crossLineController.CurrentDateTime = movePoint.Item2;
            //浮窗改变
            List<string> YSliderList = chart.bussinessPack.GetYSliderValue(movePoint.Item1);
            crossLineController.ReSetSliderContent(YSliderList[0], YSliderList[1], ConvertXSliderFormmat(crossLineController.CurrentDateTime));


            // Host listeners get the new time, the X position on the mask, and whether the mouse
            // is over the master chart.
            UpdateTitleInfo();
            //向Host发送一个十字线改变的事件
            RaiseNotifyCustomizedEvent(EventType.CROSS_DATA_CHANGED, new CrossDateChangedArgs()
            {
                time = crossLineController.CurrentDateTime,
                MouseX = p.X,
                IsOverMainChart = MasterChart.AsFrameworkElement().IsMouseOver
            });
        }

        protected void UpdateCrossLineAndTitle(Point point)
        {
            // The two conditions below are exact opposites, so each call either moves the cross
            // line or hides it.
            bool IsOutRange1 = IsOutRange(point);
            if (is_have_cross_line && menu_is_show_cross_line && !IsOutRange1)
            {
                UpdateCrossLine(point);
            }
            if ((!is_have_cross_line || !menu_is_show_cross_line) || IsOutRange1)
            {
                // When the cross line is hidden, its time falls back to the last shown tick, so
                // the titles show the latest values.
                this.crossLineController.CurrentDateTime = this.tickPack.GetLastShowTime();
                this.HideCrossLineAndFloat();
            }

            UpdateTitleInfo();
        }

        public override void RegisterFunction(IChartFunction value)
        {
            // Handlers are attached only for events that already have an entry in
            // EventChartNotifyEventHandlerDic; other requested events are ignored.
            ListFunc.Add(value);
            foreach (EventType item in value.NeededEvents)
            {
                if (EventChartNotifyEventHandlerDic.ContainsKey(item))
                    EventChartNotifyEventHandlerDic[item] += new ChartNotifyEventHandler(value.OnNotifyCustomizedEvent);
            }
            if (value.IsNeedReverseNotify)
                value.NotifyHostEvent += new ChartNotifyHostEventHandler(OnNotifyHostEvent);
            // MasterChart must exist, so functions can only be registered after CreateTickChart
            // has run.
            value.Containers = (IGetContainer)MasterChart;
            // The master pack's data handler is passed as ITickOuterDataProvider; if the cast
            // fails, the function receives null.
            value.tickDataCollection = (((MasterChart.bussinessPack as BasePack).DataHandler)) as ITickOuterDataProvider;
            // Float windows draw on the cross-line mask, which is passed only if it is a Canvas.
            if (value is IFloatWindow)
            {
                (value as IFloatWindow).CrossLineMaskCanvas = crossLineController.GetMask() as Canvas;
            }
        }

        public override void UpdateTitleInfo()
        {
            // Only visible charts refresh their titles, all for the cross line's current time.
            foreach (IChart chart in ChartGrid.Children)
            {
                if (chart.AsFrameworkElement().IsVisible)
                {
                    ChartBussinessDic[chart].TitleInfoControlInit(crossLineController.CurrentDateTime);
                }
            }
        }

        /// <summary>
        /// 处理快捷键的命令（外部调用）
        /// </summary>
        /// <param name="shortCut">快捷键类型：告知TickChart要处理的快捷键</param>
        /// <param name="paramter">快捷键处理的一个首次，其实应该也是一个参数，只是在不同的快捷键类型情况下具有不同的含义</param>
        public override void ShortCutNotify(QuamevikShortCutType shortCut, object paramter = null)
        {
            // The base class always receives null as the parameter, whatever was passed in.
            base.ShortCutNotify(shortCut, null);
            switch (shortCut)
            {
                case QuamevikShortCutType.DELETE_STOCK:
                    DeleteSelfStock();
                    break;
                case QuamevikShortCutType.TIMEMODE_ESCKEY:
                    {
                        // The value is converted to an int, and 0 means first; for example 0 calls
                        // HandleTickEscKey with first true, and 1 with first false. A null value
                        // stops processing.
                        if (paramter == null) return;
                        int isFirst = Convert.ToInt32(paramter);
                        HandleTickEscKey(null, isFirst == 0);
                        break;
                    }
                case QuamevikShortCutType.TIMEMODE_BACKKEY:
                    {
                        if (paramter == null) return;
                        int isFirst = Convert.ToInt32(paramter);
                        HandleTickBackKey(null, isFirst == 0);
                        break;
                    }
                default:
                    break;
            }
        }

        public void HandleTickEscKey(KeyResultArgs resultArgs, bool first = true)
        {
            //在这种快捷键中ESC被当做返回使用
            if (resultArgs == null && first)
            {
                ConsoleCommands.esc_return_command.command.Execute(0, this.ParentWindow);
                return;
            }

            // On a later press an open cross line is closed first; only when none is shown does
            // the return command run with 1. A non-null resultArgs does nothing.
            if (resultArgs == null && (!first))
            {
                if (menu_is_show_cross_line)
                {
                    menu_is_show_cross_line = false;
                    return;
                }
                ConsoleCommands.esc_return_command.command.Execute(1, this.ParentWindow);
                return;
            }
        }

        public void HandleTickBackKey(KeyResultArgs resultArgs, bool first = true)
        {
            //resultArgs != null 说明是 回车---双击十字线回车执行 --直接隐藏十字线并显示浮窗
            //辅图按钮按下（无论是否有十字线）--直接隐藏十字线并显示浮窗
            if (resultArgs == null && first)
            {
                if (menu_is_show_cross_line)
                {
                    menu_is_show_cross_line = false;
                    return;
                }
                ConsoleCommands.esc_return_command.command.Execute(1, this.ParentWindow);
            }

        }

        public async override System.Threading.Tasks.Task ZoomChartGroup(object sender, MouseWheelEventArgs e)
        {
            //tick周期缩放，只有在十字线显示的时候才缩放
            if (!menu_is_show_cross_line) return;
            DateTime currentTime = crossLineController.CurrentDateTime;
            bool isOk = true;
            // A positive wheel delta calls ZoomOut, which always counts as successful; a negative
            // delta awaits ZoomIn, and the charts are redrawn only if it returns true.
            if (e.Delta > 0)
            {
                tickPack.ZoomOut(crossLineController.CurrentDateTime, crossLineController.CrossLineMouseX);
            }
            else
            {
                isOk = await tickPack.ZoomIn(crossLineController.CurrentDateTime, crossLineController.CrossLineMouseX);
            }
            if (isOk)
            {
                this.CalcAllChart();
                this.InitAllParameter();
                this.ReplotAllChart();
            }

            // Offset 0 puts the cross line back on the saved tick at its new position after the
            // zoom.
            UpdateCrossLineAndTitle(MasterChart, 0, currentTime);
        }

        /// <summary>
        /// 显示一个副图表,实际上在这个不需要实现
        /// </summary>
        /// <param name="pakeKey">pakeKey</param>
        /// <param name="packName">packName</param>
        /// <param name="isMain">是否为主图</param>
        public override void ShowChart(string pakeKey, string packName, bool isMain)
        {

        }

        /// <summary>
        /// 隐藏一个副图表，实际上在这个不需要实现
        /// </summary>
        /// <param name="pakeKey">pakeKey</param>
        /// <param name="packName">packName</param>
        /// <param name="isMain">是否为主图</param>
        public override void RemoveChart(string pakeKey, string packName, bool isMain)
        {

        }

        protected override XAxisHandler GetXAxisHandler()
        {
            // The shared X axis comes from the master pack's data handler.
            return tickPack.DataHandler.BaseXAxisHandler;
        }

    }
}
