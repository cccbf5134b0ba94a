using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Config;
using Weldalio.DataModel.Business;
using Weldalio.Table;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using BratenorKeyInput = Weldalio.Sdk.BratenorKeyInput;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// The intraday (分时) chart group; the chart-group agent makes it for the trend family, the
    /// main chart page and the mini charts show it. It works as the candle group's core and the
    /// super-trade group do: the trend pane (<see cref="TrendPack"/>) with the volume pane under it, the day's trend and
    /// quote requests and their pushes, the auctions, the earlier days of a multi-day view (the
    /// add / reduce / restore buttons and the up and down keys), the crosshair and the titles.
    /// </summary>
    public class TrendChartGroup : BaseChartGroup, ICreateTrendDataHandler, ITrendChartGroupSettable, IHistoryTrendOverlap
    {
        private readonly AsyncLock _multipleAsyncLock = new AsyncLock();
        private readonly List<IPushWrapper<IQuoteSubscribeData>> _trendPushes = new List<IPushWrapper<IQuoteSubscribeData>>();
        private readonly List<IPushWrapper<IRealtimeSubScribeData>> _realtimePushes = new List<IPushWrapper<IRealtimeSubScribeData>>();
        private readonly List<DataPushJob> _auctionPushJobs = new List<DataPushJob>();
        private readonly TrendPack trendPack;
        private HashSet<string> showIndicatorKeys = new HashSet<string>();
        private Label _refreshLabel;
        private Visibility _refreshLabelVisibility = Visibility.Visible;
        private Point preMovePoint;
        private bool _IsShrink = true;

        public TrendChartGroup(ViewableModule parent_module)
            : base(parent_module)
        {
            Child = ContentGrid;
            module_period = Periods.trend;
            trendPack = new TrendPack(IndicatorKeys.TrendAndMaPack);
            trendPack.SetContainer(MasterChart);
            trendPack.XAxisVisiblity = false;
            trendPack.SetAuctionState(TrendConfig.BeforeAuctionType);
            MasterChart.bussinessPack = trendPack;
            AddMasterChart(MasterChart);
            ChartBussinessDic.Add(MasterChart, trendPack);
            MasterChart.GetPlotAreaData().TopInterval = ChartHelpers.MasterTopInterval;
            trendPack.DataHandler.BaseYAxisHandler.RangeChanged += TrendChartGroup_RangeChanged;
            SizeChanged += TrendChartGroup_SizeChanged;
        }

        public override bool isLogicSealMember { get; set; }

        /// <summary>
        /// The main pane's handler made by the given factory (the mini chart group's playback mode: a TrendDetailsDataHandler).
        /// </summary>
        public CreateDataHandlerDelegate CreateTrendDataHandler
        {
            set
            {
                trendPack.DataHandler.BaseYAxisHandler.RangeChanged -= TrendChartGroup_RangeChanged;
                trendPack.SetDataHandler((TrendDataHandler)value());
                trendPack.DataHandler.BaseYAxisHandler.RangeChanged += TrendChartGroup_RangeChanged;
            }
        }

        public override ChartGroupBarTypes MiniChartGroupBarTypes { get; set; }

        /// <summary>
        /// Told each indicator the user adds or removes (the main chart page logs them).
        /// </summary>
        public Action<string> OnUserActionHandler { get; set; }

        #region indicators

        public override HashSet<string> AllIndicatorKeys
        {
            set => AddIndicatorKeys(value);
        }

        /// <summary>
        /// One deputy button a key; checking it shows the key's pane, unchecking hides it.
        /// </summary>
        protected override void AddIndicatorKeys(HashSet<string> keys)
        {
            foreach (var key in keys ?? new HashSet<string>())
            {
                if (key == IndicatorKeys.TrendAndMaPack || DeputyIndicatorBtnChartDic.ContainsKey(key))
                {
                    continue;
                }
                var btn = CreateIndicatorBtn(new IndicatorInfo { PackKey = key, PackName = GetTurnBtnContent(key) });
                btn.Checked += DeputyBtn_Checked;
                btn.Unchecked += DeputyBtn_Unchecked;
                DeputyIndicatorBtnChartDic.Add(key, null);
                AllDeputyToggleBtnList.Add(btn);
                AllToggleBtnList.Add(btn);
            }
        }

        public override HashSet<string> ShowIndicatorKeys
        {
            get => showIndicatorKeys;
            set
            {
                showIndicatorKeys = value ?? new HashSet<string>();
                foreach (var key in showIndicatorKeys.ToList())
                {
                    SetBtnChecked(ChartHelpers.RecoverValue(key), true, false);
                }
                firstShowIndicators = false;
            }
        }

        private void DeputyBtn_Checked(object sender, RoutedEventArgs e)
        {
            var info = (sender as ToggleButton)?.Tag as IndicatorInfo;
            if (info == null)
            {
                return;
            }
            ShowChart(info.PackKey, info.PackName, false);
            OnUserActionHandler?.Invoke($"{module_period} 添加副图指标 {info.PackName}");
        }

        private void DeputyBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            var info = (sender as ToggleButton)?.Tag as IndicatorInfo;
            if (info == null)
            {
                return;
            }
            RemoveChart(info.PackKey, info.PackName, false);
            OnUserActionHandler?.Invoke($"{module_period} 移除副图指标 {info.PackName}");
        }

        /// <summary>
        /// The deputy pane of a key, made on first show: the volume pane on the trend pane's data.
        /// </summary>
        public override void ShowChart(string packKey, string packName, bool isMain)
        {
            if (isMain)
            {
                return;
            }
            DeputyIndicatorBtnChartDic.TryGetValue(packKey, out var chart);
            if (chart == null)
            {
                var pack = new TrendVolumePack(packKey, packName);
                if (packKey != IndicatorKeys.VolumePack || !pack.CreateDataHandler(trendPack.DataHandler))
                {
                    return;
                }
                chart = new Chart();
                chart.GetPlotAreaData().TitleBarHeight = ChartHelpers.NoneTitleBarHeight;
                pack.SetContainer(chart);
                pack.security = Security;
                chart.security = Security;
                chart.bussinessPack = pack;
                ChartBussinessDic.Add(chart, pack);
                DeputyIndicatorBtnChartDic[packKey] = chart;
            }
            if (!ChartGrid.Children.Contains(chart.AsFrameworkElement()))
            {
                AddDeputyChart(chart);
            }
            chart.AsFrameworkElement().Visibility = Visibility.Visible;
            ResetXAxisVisiblity();
            HandleAddDeputyIndicator();
        }

        public override void RemoveChart(string packKey, string packName, bool isMain)
        {
            if (!isMain)
            {
                RemoveDeputyChart(packKey);
            }
        }

        internal override void RemoveDeputyChart(string btn)
        {
            if (!DeputyIndicatorBtnChartDic.TryGetValue(btn, out var chart) || chart == null)
            {
                return;
            }
            var element = chart.AsFrameworkElement();
            if (!ChartGrid.Children.Contains(element))
            {
                return;
            }
            var row = Grid.GetRow(element);
            ChartGrid.Children.Remove(element);
            ChartGrid.RowDefinitions.RemoveAt(row);
            ResetGridIndex();
            ResetXAxisVisiblity();
            isRemoveDeputyIndicator = true;
        }

        #endregion

        #region layout

        public override void InitializeLayout()
        {
            ChartGridAndMaskParent.Children.Add(ChartGrid);
            if (is_have_cross_line)
            {
                ChartGridAndMaskParent.Children.Add(crossLineController.GetMask());
            }
            ContentGrid.Children.Add(ChartGridAndMaskParent);
            Grid.SetRow(ChartGridAndMaskParent, 0);
            ContentGrid.RowDefinitions.Add(new RowDefinition());
            ContentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(27, GridUnitType.Pixel) });
            ContentGrid.Children.Add(IndicatorControl);
            Grid.SetRow(IndicatorControl, 1);

            var reduce = GetReduceButton();
            reduce.PreviewMouseDown += ReduceLabel_PreviewMouseDown;
            MasterChart.GetElementMask().AddTopControl(reduce, Dock.Right, false);
            var add = GetAddButton();
            add.PreviewMouseDown += AddLabel_PreviewMouseDown;
            MasterChart.GetElementMask().AddTopControl(add, Dock.Right, false);
            _refreshLabel = GetRefreshMultipleButton();
            _refreshLabel.Visibility = _refreshLabelVisibility;
            _refreshLabel.PreviewMouseDown += RefreshLabel_PreviewMouseDown;
            MasterChart.GetElementMask().AddTopControl(_refreshLabel, Dock.Right, false);
        }

        /// <summary>
        /// Shows or hides the restore button (the mini chart view hides it).
        /// </summary>
        public void SetRefreshLabelVisable(Visibility visibility)
        {
            _refreshLabelVisibility = visibility;
            if (_refreshLabel != null)
            {
                _refreshLabel.Visibility = visibility;
            }
        }

        private void TrendChartGroup_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            foreach (IChart chart in ChartGrid.Children.OfType<IChart>())
            {
                chart.GetPlotAreaData().SetParentSize(new Size(chart.AsFrameworkElement().ActualWidth, chart.AsFrameworkElement().ActualHeight));
                chart.bussinessPack.PlotAreaData = chart.GetPlotAreaData();
            }
            if (Security.IsNullOrBad(Security))
            {
                return;
            }
            trendPack.SetXAxisSessionData(Security);
            RedrawAll(false);
            RaiseNotifyCustomizedEvent(EventType.SizeChanged, e);
        }

        private void TrendChartGroup_RangeChanged()
        {
            ReplotAllChart();
            RaiseNotifyCustomizedEvent(EventType.MainChartRangeChanged, null);
        }

        #endregion

        #region multi-day

        /// <summary>
        /// Whether days can be added to the trend (the multi-day trend); a one-day pop-up turns it off.
        /// </summary>
        public bool IsSupportMultipleTrend { get; set; } = true;

        /// <summary>
        /// One earlier day more (the down key comes here with no mouse args); the charts are drawn
        /// again with it. Changes run one at a time.
        /// </summary>
        public async void AddLabel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsSupportMultipleTrend || Security.IsNullOrBad(Security))
            {
                return;
            }
            using (await _multipleAsyncLock.LockAsync())
            {
                WeldalioBratenor.Current.SendActionNew(25221, e != null ? WeldalioBratenor.NoneKey : new BratenorKeyInput { Key_value = Key.Down }, e == null ? WeldalioBratenor.NoneMouse : WeldalioBratenor.LeftButtonDown, "个股", "图表", "分时", "增加多日");
                if (await trendPack.ResolveMultipleTrendAsync(sender, MultipleOperationType.ADD_MULTIPLE))
                {
                    await trendPack.TrendHandler.RequestTenDayDataAsync(Security);
                    trendPack.SetXAxisSessionData(Security);
                    RedrawAll(false);
                }
                OnUserActionHandler?.Invoke($"{module_period} 增加多日");
            }
            if (e != null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// One earlier day less (the up key comes here with no mouse args).
        /// </summary>
        public async void ReduceLabel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Security.IsNullOrBad(Security))
            {
                return;
            }
            using (await _multipleAsyncLock.LockAsync())
            {
                WeldalioBratenor.Current.SendActionNew(25221, e != null ? WeldalioBratenor.NoneKey : new BratenorKeyInput { Key_value = Key.Up }, e == null ? WeldalioBratenor.NoneMouse : WeldalioBratenor.LeftButtonDown, "个股", "图表", "分时", "减少多日");
                if (await trendPack.ResolveMultipleTrendAsync(sender, MultipleOperationType.REDUCE_MULTIPLE))
                {
                    trendPack.SetXAxisSessionData(Security);
                    RedrawAll(false);
                }
                OnUserActionHandler?.Invoke($"{module_period} 减少多日");
            }
            if (e != null)
            {
                e.Handled = true;
            }
        }

        private async void RefreshLabel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            using (await _multipleAsyncLock.LockAsync())
            {
                if (await trendPack.ResolveMultipleTrendAsync(sender, MultipleOperationType.RESET_MULTIPLE))
                {
                    StartDataFeed();
                }
            }
        }

        public override void ResetMultiTrendStatus()
        {
            trendPack.ResolveMultipleTrendAsync(this, MultipleOperationType.RESET_MULTIPLE);
        }

        #endregion

        #region data feed

        /// <summary>
        /// A new security goes to every chart and the trend pack, and its data feed starts.
        /// </summary>
        public override Security Security
        {
            get => _security;
            set
            {
                if (!DataChangeEnabled || Equals(_security, value))
                {
                    return;
                }
                _security = value;
                trendPack.SetEllpsesDrawAuctionLine(!value.Market.CanSupportLeadIndex());
                foreach (IChart chart in ChartGrid.Children.OfType<IChart>())
                {
                    chart.security = value;
                    (chart.bussinessPack as BasePack).security = value;
                }
                trendPack.security = value;
                menu_is_show_cross_line = false;
                RaiseNotifyCustomizedEvent(EventType.CHART_GROUP_SECURITY_CHANGED, new SecurityChangedArgs(value));
                StartDataFeed();
            }
        }

        /// <summary>
        /// The last security's data go; its trend, quote and auctions are asked, drawn, and their
        /// pushes subscribed. A reply for a security no longer shown is dropped.
        /// </summary>
        public override async void StartDataFeed()
        {
            if (!IsVisible || Security.IsNullOrBad(Security))
            {
                return;
            }
            var requested = Security;
            ClosePushes();
            trendPack.ClearData();
            if (!await trendPack.RequestTrendDataAsync(requested) || !Equals(requested, Security))
            {
                return;
            }
            trendPack.SetXAxisSessionData(requested);
            if (!IsAllPlotAreaValid())
            {
                await ChartSizechangedComleted();
            }
            RedrawAll(false);
            if (crossLineController != null)
            {
                crossLineController.CurrentDateTime = trendPack.GetLastShowTime();
            }
            await HandleAllIndicatorOtherRequest();
            // A past day's trend is complete: it takes no pushes of today's trend.
            if (!IsHistoryTrend)
            {
                InitPushes(requested);
            }
            RaiseNotifyCustomizedEvent(EventType.StartDataflow, null);
            RaiseNotifyCustomizedEvent(EventType.DataFeedRefreshEnd, null);
        }

        /// <summary>
        /// A past day (args.IsHistoryTrend, args.HistoryDate) or back to today: the trend handler asks
        /// that day's trend at the next data feed, which the caller restarts.
        /// </summary>
        public void OnHistoryStatusChanged(HistoryTrendEventArgs args)
        {
            IsHistoryTrend = args.IsHistoryTrend;
            HistoryTrendDate = args.HistoryDate;
            NotShowAuction = args.NotShowAuction;
            trendPack.TrendHandler.SetHistoryTrendState(args.IsHistoryTrend, args.HistoryDate, args.YesterdayStr ?? string.Empty,
                args.YesterdayPreClose, args.IsLatestDay);
        }

        public void RaiseOverlapEvent(EventType type, EventArgs e)
        {
            RaiseNotifyCustomizedEvent(type, e);
        }

        public override void StopDataFeed()
        {
            ClosePushes();
            base.StopDataFeed();
        }

        private void InitPushes(Security security)
        {
            var handler = trendPack.TrendHandler;
            var trendPush = handler.GetTrendRequestPushJob(security);
            if (trendPush != null)
            {
                trendPush.ParseDataPushed += OnTrendPushed;
                _trendPushes.Add(trendPush);
            }
            var realtimePush = handler.GetTrendRealtimePushJob(security);
            if (realtimePush != null)
            {
                realtimePush.ParseDataPushed += OnRealtimePushed;
                _realtimePushes.Add(realtimePush);
            }
            if (trendPack.IsShowAuction())
            {
                var auctionJob = handler.GetAuctionPushJob(security);
                if (auctionJob != null)
                {
                    auctionJob.Pushed += OnAuctionPushed;
                    _auctionPushJobs.Add(auctionJob);
                }
            }
        }

        private void ClosePushes()
        {
            foreach (var push in _trendPushes)
            {
                push.ParseDataPushed -= OnTrendPushed;
                push.Close();
            }
            _trendPushes.Clear();
            foreach (var push in _realtimePushes)
            {
                push.ParseDataPushed -= OnRealtimePushed;
                push.Close();
            }
            _realtimePushes.Clear();
            foreach (var job in _auctionPushJobs)
            {
                job.Pushed -= OnAuctionPushed;
            }
            _auctionPushJobs.Stop();
            _auctionPushJobs.Clear();
        }

        private void OnTrendPushed(IPushWrapper<IQuoteSubscribeData> push, IQuoteSubscribeData data)
        {
            var security = Security;
            if (data?.Data == null || !data.Data.TryGetValue(security, out var rows))
            {
                return;
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                trendPack.TrendHandler.CalculateTrendPushedData(security, rows);
                RedrawPushed();
            }));
        }

        private void OnRealtimePushed(IPushWrapper<IRealtimeSubScribeData> push, IRealtimeSubScribeData data)
        {
            if (data?.Data == null)
            {
                return;
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                trendPack.TrendHandler.CalculateRealtimePushedData(data.Data);
                RedrawPushed();
                RaiseNotifyCustomizedEvent(EventType.RealTimeQuoteChanged, null);
            }));
        }

        private void OnAuctionPushed(DataPushJob pushJob, DataResponse response)
        {
            if (trendPack.TrendHandler.CalculateAuctionPushedData(response))
            {
                Dispatcher.BeginInvoke(new Action(RedrawPushed));
            }
        }

        /// <summary>
        /// A push is drawn unless an earlier-day change holds the lock.
        /// </summary>
        private void RedrawPushed()
        {
            if (_multipleAsyncLock.CurrentCount == 0 || Security.IsNullOrBad(Security))
            {
                return;
            }
            CalcAllChart(true);
            InitAllParameter(true);
            ReplotAllChart();
            UpdateTitleInfo();
            RaiseNotifyCustomizedEvent(EventType.TrendData, null);
            RaiseNotifyCustomizedEvent(EventType.TrendPushTypeNotify, null);
        }

        private void RedrawAll(bool isPush)
        {
            CalcAllChart(isPush);
            InitAllParameter(isPush);
            ReplotAllChart();
            UpdateTitleInfo();
            ResetPlotArea();
        }

        #endregion

        #region charts

        public override void CalcAllChart(bool isPush = false)
        {
            foreach (IChart chart in ChartGrid.Children.OfType<IChart>())
            {
                ChartBussinessDic[chart].CalcPlotData(Security, isPush);
            }
        }

        public override void InitAllParameter(bool isPush = false)
        {
            foreach (IChart chart in ChartGrid.Children.OfType<IChart>())
            {
                ChartBussinessDic[chart].PlotParameterInit(isPush);
            }
        }

        public override void ReplotAllChart()
        {
            foreach (IChart chart in ChartGrid.Children.OfType<IChart>())
            {
                chart.GetPlotAreaData().LeftAxisWidth = LeftAxisWidth;
                chart.GetPlotAreaData().RightAxisWidth = RightAxisWidth;
                chart.Replot();
            }
            RaiseNotifyCustomizedEvent(EventType.TrendReplotNotify, null);
        }

        public override void ResetAutionRectParamter()
        {
            foreach (var pack in ChartBussinessDic.Values.OfType<TrendBasePack>())
            {
                pack.SetAuctionRectParameter(Security);
            }
        }

        /// <summary>
        /// Only shown charts take the title of the crosshair's minute (the last minute without one).
        /// </summary>
        public override void UpdateTitleInfo()
        {
            var time = crossLineController?.CurrentDateTime ?? trendPack.GetLastShowTime();
            foreach (IChart chart in ChartGrid.Children.OfType<IChart>())
            {
                if (chart.AsFrameworkElement().IsVisible)
                {
                    ChartBussinessDic[chart].TitleInfoControlInit(time);
                }
            }
        }

        protected override XAxisHandler GetXAxisHandler()
        {
            return trendPack.DataHandler.BaseXAxisHandler;
        }

        public override void RegisterFunction(IChartFunction value)
        {
            ListFunc.Add(value);
            foreach (EventType type in value.NeededEvents)
            {
                if (EventChartNotifyEventHandlerDic.ContainsKey(type))
                {
                    EventChartNotifyEventHandlerDic[type] += value.OnNotifyCustomizedEvent;
                }
            }
            if (value.IsNeedReverseNotify)
            {
                value.NotifyHostEvent += OnNotifyHostEvent;
            }
            value.Containers = MasterChart;
            value.Containers.CrossLineController = crossLineController;
            value.DataProvider = new OuterDataProvider { trendDataCollection = trendPack.DataHandler as ITrendOuterDataProvider };
            if (value is IFloatWindow floatWindow && crossLineController != null)
            {
                floatWindow.CrossLineMaskCanvas = crossLineController.GetMask() as Canvas;
            }
        }

        /// <summary>
        /// The auction switch shows or hides the auction areas and asks the day again.
        /// </summary>
        public override void OnNotifyHostEvent(EventType type, object sender, EventArgs e)
        {
            if ((type == EventType.TrendAuctionChanged || type == EventType.HelpBuyAndSellClickEvent) && e is AuctionSetArgs args)
            {
                trendPack.SetAuctionState(args.BeforeAuctionType);
                if (type == EventType.TrendAuctionChanged && !Security.IsNullOrBad(Security))
                {
                    ResetPlotArea();
                    ResetXAxisVisiblity();
                    StartDataFeed();
                }
                RaiseNotifyCustomizedEvent(EventType.TrendData, args);
                return;
            }
            base.OnNotifyHostEvent(type, sender, e);
        }

        #endregion

        #region mouse and keys

        public override double AddCrossLineToCenter(double MouseX)
        {
            return trendPack.AddCrossLineToCenter(MouseX);
        }

        public override string ConvertXSliderFormmat(DateTime date)
        {
            return trendPack.IsMultipleTrend() ? date.ToString("MM/dd HH:mm") : date.ToString("HH:mm");
        }

        public override bool IsOutOfMainChartAutionRange(Point point)
        {
            return trendPack.IsOutOfMainChartAutionRange(point) && trendPack.IsOutOfMainChartAuctionCloseRange(point);
        }

        public override bool IsOutOfMainChartAuctionCloseRange(Point point)
        {
            return trendPack.IsOutOfMainChartAuctionCloseRange(point);
        }

        /// <summary>
        /// The trend has no zoom: the wheel does nothing.
        /// </summary>
        public override Task ZoomChartGroup(object sender, MouseWheelEventArgs e)
        {
            return Task.CompletedTask;
        }

        public override void ChartGroup_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!menu_is_show_cross_line)
            {
                HideCrossLineAndFloat();
            }
        }

        /// <summary>
        /// A double click on the auction area widens or narrows it; another double click goes to
        /// the listeners; a click toggles the crosshair.
        /// </summary>
        public override void ChartGroup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var point = e.GetPosition(ChartGrid);
            Focus();
            if (e.ClickCount == 2)
            {
                if (!IsOutOfMainChartAutionRange(point) && trendPack.IsShowAuction())
                {
                    _IsShrink = !_IsShrink;
                    trendPack.TrendHandler.IsShrink = _IsShrink;
                    trendPack.SetXAxisSessionData(Security);
                    RedrawAll(false);
                    RaiseNotifyCustomizedEvent(EventType.UpdateMaLineAfterDoubleClick, null);
                    e.Handled = true;
                    return;
                }
                var args = new ChartEventArgs { RealEventArgs = e };
                RaiseNotifyCustomizedEvent(EventType.TrendChartDoubleClick, args);
                if (args.IsDone)
                {
                    e.Handled = true;
                }
                return;
            }
            if (is_have_cross_line && !IsOutRange(point) && (ChartGridAndMaskParent.Cursor == null || ChartGridAndMaskParent.Cursor == Cursors.Arrow))
            {
                var shown = menu_is_show_cross_line;
                menu_is_show_cross_line = !TrendConfig.MouseLeftControlCrosshairsShowOrHide || !shown;
                UpdateTitleInfo();
            }
        }

        /// <summary>
        /// Inside the plot with the crosshair on, the lines follow the mouse; else they hide and
        /// the titles show the last minute.
        /// </summary>
        public override void ChartGroup_MouseMove(object sender, MouseEventArgs e)
        {
            var point = e.GetPosition(ChartGrid);
            if (preMovePoint == point)
            {
                return;
            }
            preMovePoint = point;
            RaiseNotifyCustomizedEvent(EventType.TrendChartMouseMove, new ChartEventArgs { RealEventArgs = e });
            if (crossLineController == null)
            {
                return;
            }
            if (is_have_cross_line && menu_is_show_cross_line && !IsOutRange(point))
            {
                UpdateCrossLine(point);
            }
            else
            {
                HideCrossLineAndFloat();
                crossLineController.CurrentDateTime = trendPack.GetLastShowTime();
            }
            UpdateTitleInfo();
        }

        /// <summary>
        /// The first left or right key shows the crosshair at an end; later ones move it a minute.
        /// </summary>
        public override void LeftRightKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key != Key.Left && e.Key != Key.Right) || crossLineController == null)
            {
                return;
            }
            e.Handled = true;
            if (!is_have_cross_line)
            {
                return;
            }
            var shown = menu_is_show_cross_line;
            menu_is_show_cross_line = true;
            var move = shown ? (e.Key == Key.Left ? -1 : 1) : (e.Key == Key.Left ? CandleConfig.KeyRightEnd : CandleConfig.KeyLeftEnd);
            var next = trendPack.GetMoveNextPoint(move, crossLineController.CurrentDateTime);
            if (next.Item2.Year <= 1999)
            {
                return;
            }
            var point = MasterChart.AsFrameworkElement().TranslatePoint(next.Item1, crossLineController.GetMask());
            crossLineController.ReSetLocation(point);
            crossLineController.CurrentDateTime = next.Item2;
            var values = trendPack.GetYSliderValue(next.Item1);
            crossLineController.ReSetSliderContent(values[0], values[1], ConvertXSliderFormmat(next.Item2));
            UpdateTitleInfo();
        }

        #endregion
    }
}
