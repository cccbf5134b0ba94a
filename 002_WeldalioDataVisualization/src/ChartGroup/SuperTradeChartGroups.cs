/*
 * Drives a WPF intraday chart group made of a master chart and a volume sub-chart, both fed by one
 * SuperTradePack. The pack is built when AllIndicatorKeys is set, and most members use trendPack
 * without a null check, so that setter has to run before them. StartDataFeed sends a request; the
 * OnMultiDataRelyChanged and OnDataRelyPushed callbacks and auction push jobs store the data.
 * Redraws follow a fixed order: SetXAxisSessionData, CalcAllChart, InitAllParameter, a replot,
 * UpdateTitleInfo and ResetTrendState. Mouse, keyboard and CurTime input move the shared
 * crossLineController and raise MouseMoveToGMQTAvg and TimePeriodMask events. Shared state
 * includes _CurTime, the selected DateTime, IsLatest, SubScribeId and tempSecurity.
 */
using TradeHistoryReplyData = Weldalio.Core.TradeHistoryReplyData;
using Weldalio.Table;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Context.Misc;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Weldalio.DataVisualization.ChartGroup
{
    /// <summary>
    /// The ITradeInterface side is the CurTime property, which sibling widgets set through
    /// SetTradeHelper so their cross lines stay on the same time.
    /// </summary>
    public class SuperTradeChartGroups : BaseChartGroup, IHistorySuperTrader, ITradeInterface, IChartNotify
    {
        /// <summary>
        /// Add and reduce handlers take this lock, so multi-day changes run one at a time, and
        /// OnBidPushUI checks its CurrentCount to skip auction redraws while a change is in
        /// progress.
        /// </summary>
        private readonly AsyncLock _multipleAsyncLock = new AsyncLock();

        /// <summary>
        /// Last pointer position handled by ChartGroup_MouseMove, so repeated move events at the
        /// same point are dropped.
        /// </summary>
        private Point preMovePoint;
        private SuperTradePack trendPack;
        /// <summary>
        /// Auction-area zoom state, flipped by each double-click in the auction area and copied
        /// into TrendDataHandler.IsShrink; it starts as true.
        /// </summary>
        bool _IsShrink = true;

        /// <summary>
        /// Security at the moment StartDataFeed sent its request; OnMultiDataRelyChanged compares
        /// it with Security to skip drawing replies for a security that has since been replaced.
        /// </summary>
        Security tempSecurity = Security.BadSecurity;

        /// <summary>
        /// Handle returned by TrendDetailsDataCache.SubData; it is cancelled before each new
        /// request and in StopDataFeed.
        /// </summary>
        private Guid SubScribeId { get; set; }

        /// <summary>
        /// "No data" panel, built on first use in reset_popup_content and reused after that.
        /// </summary>
        private DockPanel nofity_dp;

        /// <summary>
        /// Trading date chosen through ChangeDate. The property name matches its type, so
        /// DateTime.MinValue and similar expressions still resolve to static members of
        /// System.DateTime.
        /// </summary>
        private DateTime DateTime { get; set; }
        
        /// <summary>
        /// True for the live day: the request is then followed by a push subscription; false sends
        /// a single request for DateTime formatted as yyyyMMdd.
        /// </summary>
        private bool IsLatest { get; set; } = true;

        /// <summary>
        /// Time the cross line currently points at; CurTime reads and writes it, and mouse and key
        /// handlers also set it directly.
        /// </summary>
        private DateTime _CurTime;

        /// <summary>
        /// Only sets the period, the cross-line flag and resize handling; trendPack and the charts
        /// come later from the AllIndicatorKeys setter.
        /// </summary>
        public SuperTradeChartGroups(ViewableModule parent_module)
            : base(parent_module)
        {
            Child = ContentGrid;
            module_period = Periods.trend;
            is_have_cross_line = true;
            this.SizeChanged += SuperTradeChartGroups_SizeChanged;

        }

        /// <summary>
        /// Passes the new size into each chart's plot-area data, then rebuilds everything in
        /// dependency order: the x axis and data first, drawing parameters from the data, then the
        /// render.
        /// </summary>
        private void SuperTradeChartGroups_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            
            foreach (IChart chart in ChartGrid.Children)
            {
                // Each chart's plot area gets the chart's actual size and this group's axis
                // widths, and its pack gets the chart's current plot-area data.
                chart.GetPlotAreaData().SetParentSize(new Size(chart.AsFrameworkElement().ActualWidth, chart.AsFrameworkElement().ActualHeight));
                chart.bussinessPack.PlotAreaData = chart.GetPlotAreaData();
                chart.GetPlotAreaData().LeftAxisWidth = LeftAxisWidth;
                chart.GetPlotAreaData().RightAxisWidth = RightAxisWidth;
            }

            //data base on x axis
            CalcAllChart(false);


            //parameters base on data
            InitAllParameter(false);

            //render
            ReplotAllChart();

            // Runs after the replot so titles use the recalculated data; registered functions are
            // then told about the resize.
            UpdateTitleInfo();
            ResetTrendState();
            RaiseNotifyCustomizedEvent(EventType.SizeChanged, e);
        }

        public override bool isLogicSealMember { get; set; }


        /// <summary>
        /// Snaps a mouse X to a plotted time position; UpdateCrossLine uses it outside the auction
        /// area.
        /// </summary>
        public override double AddCrossLineToCenter(double MouseX)
        {
            return this.trendPack.AddCrossLineToCenter(MouseX);
        }

        #region 迷你切换
        public override ChartGroupBarTypes MiniChartGroupBarTypes { get; set; }
        #endregion

        /// <summary>
        /// Goes through the Security setter, so assigning the current security again has no effect.
        /// </summary>
        public void ChangeSecurity(Security security)
        {
            Security = security;
        }

        /// <summary>
        /// DateTime and IsLatest are read later by RequestTrendDataAsync and by the refresh button;
        /// only the pack is told about the new date here.
        /// </summary>
        public void ChangeDate(DateTime time, bool islatest)
        {
            DateTime = time;
            IsLatest = islatest;
            trendPack.ChangeDate(DateTime);
        }

        /// <summary>
        /// Incoming events go through this group's OnNotifyHostEvent, which acts only on
        /// PlotBottomMask, TrendAuctionChanged and HelpBuyAndSellClickEvent.
        /// </summary>
        public void EventNotify(EventType type, object sender, EventArgs e)
        {
            OnNotifyHostEvent(type, sender, e);
        }

        /// <summary>
        /// Looks up each grid child in ChartBussinessDic, so every chart placed in ChartGrid must
        /// also be registered there.
        /// </summary>
        public override void CalcAllChart(bool isPush = false)
        {
            foreach (IChart chart in ChartGrid.Children)
            {
                ChartBussinessDic[chart].CalcPlotData(Security, isPush);
            }
        }


        public override void ChartGroup_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Order matters: animations are cleared first, titles refresh for clicks inside the plot,
        /// focus is taken, double-clicks are handled, and the crosshair is toggled last.
        /// </summary>
        public override void ChartGroup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //先取消动画
            ClearAnimationMouseDown();

            Point mousePoint = e.GetPosition(this.ChartGrid);
            if (!IsOutRange(mousePoint))
            {
                UpdateTitleInfo();
            }

            this.Focus();
            if (e.ClickCount == 2)
            {
                //集合竞价区双击
                if (!IsOutOfMainChartAutionRange(mousePoint) && trendPack.IsShowAuction())
                {
                    // A double-click inside the shown auction area switches between the shrunk and
                    // widened auction layouts and returns early, so TrendChartDoubleClick is not
                    // raised and the crosshair toggle below is skipped.
                    _IsShrink = !_IsShrink;
                    HandleZoomAution(new BoolArgs(_IsShrink));
                    // Replays the move and the crosshair toggle so the cross line follows the new
                    // layout under the same pointer.
                    ChartGroup_MouseMove(sender, e);
                    ChangeCrossLineStatus(e);
                    e.Handled = true;
                    return;
                }

                //通知分时
                var arg = new ChartEventArgs()
                {
                    RealEventArgs = e
                };
                // Any other double-click goes to listeners, and a listener that sets IsDone marks
                // the mouse event handled.
                this.RaiseNotifyCustomizedEvent(EventType.TrendChartDoubleClick, arg);


                if (arg.IsDone) e.Handled = true;
            }

            ChangeCrossLineStatus(e);

        }

        /// <summary>
        /// Requires the pack's DataHandler to be a TrendDataHandler. The x-axis sessions are
        /// rebuilt because the shrink state changes the auction width, then the data is
        /// recalculated and redrawn.
        /// </summary>
        private void HandleZoomAution(BoolArgs boolArgs)
        {
            (trendPack.DataHandler as TrendDataHandler).IsShrink = boolArgs.IsTrue;         
            trendPack.SetXAxisSessionData(Security);
            trendPack.SetAutionSatatus();
            // 数据计算
            CalcAllChart(isPush: false);
            // 数据渲染相关参数计算
            InitAllParameter(false);
            // 数据渲染
            ReplotTodayPlotter();
            MasterChart.Replot();
            RaiseNotifyCustomizedEvent(EventType.UpdateMaLineAfterDoubleClick, null);

            //when replot,must notify latest value
            RaiseNotifyCustomizedEvent(EventType.TrendData, null);
        }

        /// <summary>
        /// 只重绘当天数据和图表
        /// </summary>
        private void ReplotTodayPlotter()
        {
            // The master chart gets a full replot only when main indicators exist; otherwise only
            // the pack's current-day plotter is redrawn. Every other chart is always replotted in
            // full.
            foreach (IChart chart in ChartGrid.Children)
            {
                if (chart == MasterChart)
                {
                    if (trendPack.currentMainIndicators.Count > 0)
                    {
                        MasterChart.Replot();
                    }
                    trendPack.ReplotTodayPlotter();
                }
                else
                {
                    chart.Replot();
                }
            }

            RaiseNotifyCustomizedEvent(EventType.ReplotCandleIncoming, null);

        }

        /// <summary>
        /// Only a ValueHelpBuyAndSell function that implements ITrendBigTrade has its click
        /// animation cleared; any other kind is left alone.
        /// </summary>
        private void ClearAnimationMouseDown()
        {
            IChartFunction chartFunction = this.GetChartFunction(ComponentType.ValueHelpBuyAndSell);
            if (chartFunction is ITrendBigTrade)
            {
                (chartFunction as ITrendBigTrade).ClearAnimationMouseDown();
            }
        }

        /// <summary>
        /// Acts only for a left click inside the plot while the cursor is unset or the arrow. The
        /// crosshair ends up shown unless MouseLeftControlCrosshairsShowOrHide is true and it was
        /// already shown: with that setting true, each click toggles it; with it false, a click
        /// always shows it.
        /// </summary>
        private void ChangeCrossLineStatus(MouseButtonEventArgs e)
        {
            bool isMouseDown = true;
            Point mousePoint = e.GetPosition(this.ChartGrid);
            var isOutRange = IsOutRange(mousePoint);
            if (e.ChangedButton == MouseButton.Left &&
                isMouseDown &&
                !isOutRange)
            {
                if (this.ChartGridAndMaskParent.Cursor == null ||
                    this.ChartGridAndMaskParent.Cursor == Cursors.Arrow)
                {
                    var old_show = this.menu_is_show_cross_line;
                    menu_is_show_cross_line = (TrendConfig.MouseLeftControlCrosshairsShowOrHide == false || old_show == false) ? true : false;
                    if (old_show != this.menu_is_show_cross_line)
                    {
                        UpdateTitleInfo();
                    }

                }
            }
        }

        /// <summary>
        /// The TrendChartMouseMove event is raised before the cross-line work below, for every new
        /// position.
        /// </summary>
        public override void ChartGroup_MouseMove(object sender, MouseEventArgs e)
        {
            Point point = e.GetPosition(this.ChartGrid);
            if (preMovePoint == point)
            {
                return;
            }
            preMovePoint = point;

            var arg = new ChartEventArgs()
            {
                RealEventArgs = e
            };
            this.RaiseNotifyCustomizedEvent(EventType.TrendChartMouseMove, arg);



            bool isOutRange = IsOutRange(point);
            // Crosshair enabled, switched on and pointer in range: the line follows the pointer
            // and the time mask covers the pointer's minute.
            if (is_have_cross_line && menu_is_show_cross_line && !isOutRange)
            {
                crossLineController.ShowMask();
                crossLineController.ShowLines();

                UpdateCrossLine(point);
                SetTradeHelper(this.crossLineController.CurrentDateTime, isenableCross: true);
                _CurTime = crossLineController.CurrentDateTime;
                UpdateTitleInfo();

            }


            // The exact opposite of the condition above. The line is hidden, the cross time falls
            // back to the last shown time, and listeners get an empty position (DateTime.MinValue
            // and NaN X).
            if ((!is_have_cross_line || !menu_is_show_cross_line) || isOutRange)
            {
                HideCrossLineAndFloat();
                crossLineController.CurrentDateTime = trendPack.GetLastShowTime();
                _CurTime = crossLineController.CurrentDateTime;
                //set empty mouse position to gmqt
                bool isOverAuction = IsOutOfMainChartAutionRange(point);
                this.RaiseNotifyCustomizedEvent(EventType.MouseMoveToGMQTAvg, new TrendCrossDateArgs()
                {
                    time = DateTime.MinValue,
                    MouseX = double.NaN,
                    YAxisValue = string.Empty,
                    Source = IsMutilPeriod ? this : null,
                    IsOutAutionArea = isOverAuction,
                    NeedUpdateVisibility = false
                });
                UpdateTitleInfo();
            }
        }

        /// <summary>
        /// Times before 1970, such as a default DateTime, are ignored. The span sent in
        /// TimePeriodMask covers every x-axis scale in the same minute as Tradetime around the
        /// matching index. Example: scales 09:31:00, 09:31:20, 09:31:40, 09:32:00 and Tradetime
        /// 09:31:20 give index 1, next 09:31:40 and last 09:31:00.
        /// </summary>
        public void SetTradeHelper(DateTime Tradetime, bool IsBreak = false, bool isenableCross = true)
        {
            if (Tradetime.Year < 1970)
                return;
            var dates = trendPack.DataHandler.BaseXAxisHandler.GetScales();
            // Gives the last index equal to Tradetime, or -1. With -1 the forward walk starts at
            // index 0 and moves next only if the first scales share Tradetime's minute.
            int searchResult = TimeIndexSearch(dates, 0, dates.Count - 1, Tradetime);
            DateTime last = Tradetime;
            DateTime next = Tradetime;
            // Stops at the first scale outside Tradetime's minute, so next is the latest
            // consecutive scale in that minute, or Tradetime itself.
            for (var index = searchResult + 1; index < dates.Count; index++)
            {
                var date = dates[index];
                if (date.Year != Tradetime.Year || date.Month != Tradetime.Month || date.Day != Tradetime.Day ||
                    date.Hour != Tradetime.Hour || date.Minute != Tradetime.Minute)
                {
                    break;
                }
                else
                {
                    next = date;
                }
            }
            // Walks backward under the same minute rule, down to and including index 0.
            for (var index = searchResult - 1; index >= 0; index--)
            {
                var date = dates[index];
                if (date.Year != Tradetime.Year || date.Month != Tradetime.Month || date.Day != Tradetime.Day ||
                    date.Hour != Tradetime.Hour || date.Minute != Tradetime.Minute)
                {
                    break;
                }
                else
                {
                    last = date;
                }
            }

            var arg = new TimeAreaShadowArgs(last, next, Periods.trend, Tradetime, true, true, false);
            arg.IsResetCrossTime = false;
            this.RaiseNotifyCustomizedEvent(EventType.TimePeriodMask, arg);

            // Used by the keyboard and CurTime paths: the line is placed at CurTime's X with Y
            // fixed at -2, because no pointer position exists there.
            if (isenableCross == false)
            {
                Point pt = new Point(this.trendPack.GetMouseXByDatetime(this.CurTime), -2);
                this.crossLineController.ReSetLocation(pt);

                this.crossLineController.CurrentDateTime = CurTime;
                UpdateTitleInfo();
            }

            // Sends the time to sibling widgets under the nearest ITradeCollection, leaving this
            // instance out. This class's CurTime setter calls back with IsBreak true, which keeps
            // the update from bouncing between groups.
            if (IsBreak == false)
            {
                var tradeCollection = this.get_nearest_parent_with_type<ITradeCollection>();
                if (tradeCollection != null)
                {
                    foreach (ITradeInterface i in tradeCollection.TradeInterfaces)
                    {
                        if (i is Widget && i != this) i.CurTime = Tradetime;
                    }
                }
            }
        }
        /// <summary>
        /// 分时查找
        /// </summary>
        /// <param name="data"></param>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static int TimeIndexSearch(List<DateTime> data, int startIndex, int endIndex, DateTime key)
        {
            if (startIndex > endIndex) { return -1; }
            int sIndex = startIndex;
            int eIndex = endIndex;
            int oIndex = 0;
            while (sIndex <= eIndex)
            {
                oIndex = (sIndex + eIndex) / 2;
                if (key < data[oIndex]) { eIndex = oIndex - 1; }
                else if (key > data[oIndex]) { sIndex = oIndex + 1; }
                else
                {
                    int result = oIndex;
                    // Moves past duplicates of the key until the next entry differs or the list
                    // ends.
                    for (; result < data.Count - 1; ++result)
                    {
                        int itrNext = result + 1;
                        if (itrNext > data.Count - 1 || data[itrNext] != key)
                        {
                            break;
                        }
                    }
                    return result;
                }
            }
            return -1;
        }

        public override string ConvertXSliderFormmat(DateTime date)
        {
            // 24-hour hour:minute label for the X slider.
            return date.ToString("HH:mm");

        }

        /// <summary>
        /// Multi-day settings are copied to the sub-charts before parameter setup, so their x axes
        /// are laid out like the master's.
        /// </summary>
        public override void InitAllParameter(bool isPush = false)
        {
            SetViceIndicatorMultipleState();
            foreach (IChart chart in ChartGrid.Children)
            {
                ChartBussinessDic[chart].PlotParameterInit(isPush);
            }
        }

        /// <summary>
        /// Keys other than Left and Right pass through. When the crosshair was hidden, the first
        /// press shows it and jumps by the CandleConfig end offsets; later presses step one point.
        /// A chart must be under the mouse for any movement.
        /// </summary>
        public override void LeftRightKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Left && e.Key != Key.Right)
            {
                return;
            }
            if (!is_have_cross_line)
            {
                e.Handled = true;
                return;
            }
            var oldmenu = this.menu_is_show_cross_line;
            if (this.menu_is_show_cross_line == false)
                this.menu_is_show_cross_line = true;
            int moveNum = 0;
            if (oldmenu)
            {
                moveNum = e.Key == Key.Left ? (-1) : 1;
            }
            else
            {
                moveNum = e.Key == Key.Left ? CandleConfig.KeyRightEnd : CandleConfig.KeyLeftEnd;
            }

            var overChart = ChartGrid.Children.Cast<IChart>().FirstOrDefault(chart => chart.AsFrameworkElement().IsMouseOver);
            if (overChart == null)
            {
                e.Handled = true;
                return;
            }
            var tempTime = crossLineController.CurrentDateTime;
            var currentCanvasPoint = overChart.bussinessPack.GetMoveNextPoint(moveNum, tempTime);
            // A step that lands on year 1999 or earlier counts as no valid point, and the key is
            // left unhandled.
            if (currentCanvasPoint.Item2.Date.Year <= 1999)
                return;


            // The step point is in the chart's own coordinates, so it is translated into the mask
            // canvas where the cross line is drawn.
            var pt = overChart.AsFrameworkElement().TranslatePoint(currentCanvasPoint.Item1, this.crossLineController.GetMask());
            this.crossLineController.ReSetLocation(pt);

            this.crossLineController.CurrentDateTime = currentCanvasPoint.Item2;
            _CurTime = crossLineController.CurrentDateTime;
            var valueList = overChart.bussinessPack.GetYSliderValue(currentCanvasPoint.Item1);
            this.crossLineController.ReSetSliderContent(valueList[0], valueList[1], ConvertXSliderFormmat(this.crossLineController.CurrentDateTime));
            SetTradeHelper(this.crossLineController.CurrentDateTime, isenableCross: false);
            UpdateTitleInfo();

            this.RaiseNotifyCustomizedEvent(EventType.MouseMoveToGMQTAvg, new TrendCrossDateArgs()
            {
                time = crossLineController.CurrentDateTime,
                MouseX = pt.X,
                IsOverMainChart = MasterChart.AsFrameworkElement().IsMouseOver,
                IsOutAutionArea = trendPack.IsShowAuction() == false ? true : IsOutOfMainChartAutionRange(crossLineController.CurrentDateTime)
            });
            e.Handled = true;
        }

        public override void PlotIndicatorISArea(double left, double right, bool masterNeed)
        {
            base.PlotIndicatorISArea(left, right, masterNeed);
        }

        /// <summary>
        /// The function's handler is attached only for event types already keyed in
        /// EventChartNotifyEventHandlerDic; other needed events are ignored. Every function shares
        /// the master chart (marked mini) and this group's cross-line controller. Its data provider
        /// reads the master pack's DataHandler cast with as, so a handler that is not an
        /// ITrendOuterDataProvider leaves it null.
        /// </summary>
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
            value.Containers.IsMini = true;

            value.Containers.CrossLineController = this.crossLineController;

            OuterDataProvider dataProvider = new OuterDataProvider();
            value.DataProvider = dataProvider;
            value.DataProvider.trendDataCollection = (MasterChart.bussinessPack as BasePack).DataHandler as ITrendOuterDataProvider;

            if (value is IFloatWindow)
            {
                (value as IFloatWindow).CrossLineMaskCanvas = crossLineController.GetMask() as Canvas;
            }
        }

        public override void OnNotifyHostEvent(EventType type, object sender, EventArgs e)
        {
            // Bottom-mask requests are ignored while the group is hidden; NaN for both edges
            // removes the highlighted area instead of drawing one.
            if (type == EventType.PlotBottomMask)
            {
                if (!IsVisible)
                {
                    return;
                }
                var arg = e as IntervalMaskArgs;
                if (arg != null)
                {
                    if (double.IsNaN(arg.Left) && double.IsNaN(arg.Right))
                    {
                        RemoveIndicatorISArea();
                        return;
                    }
                    PlotIndicatorISArea(arg.Left, arg.Right, arg.MasterNeed);
                }
            }
            else if(type.Equals(EventType.TrendAuctionChanged) || type.Equals(EventType.HelpBuyAndSellClickEvent))
            {
                // Both auction events must carry AuctionSetArgs. Only TrendAuctionChanged clears
                // the plot area and reloads data, and only when a security is set. Both kinds then
                // raise TrendData.
                AuctionSetArgs args = e as AuctionSetArgs;
                trendPack.SetAuctionState(args.BeforeAuctionType);
                if (type == EventType.TrendAuctionChanged)
                {
                    if(Security == null)
                    {
                        return;
                    }
                    ResetPlotArea();
                    ResetXAxisVisiblity();
                    StartDataFeed();
                }
                RaiseNotifyCustomizedEvent(EventType.TrendData, args);
            }
        }

        public override void RemoveChart(string pakeKey, string packName, bool isMain)
        {
            /***********very important!!!************/
            //indicator should not invoked
            //it not a (key,value) pair
        }

        /// <summary>
        /// Each chart's axis widths are reset to the ChartHelpers values before it replots,
        /// replacing the widths set by the resize handler.
        /// </summary>
        public override void ReplotAllChart()
        {
            foreach (IChart chart in ChartGrid.Children)
            {
                chart.GetPlotAreaData().LeftAxisWidth = ChartHelpers.LeftAxisWidth;
                chart.GetPlotAreaData().RightAxisWidth = ChartHelpers.RightAxisWidth;
                chart.Replot();
            }
        }

        /// <summary>
        /// Builds a volume sub-chart whose data handler comes from the trend pack's handler; if
        /// that fails, nothing is added. The chart is registered in both dictionaries, so the same
        /// key cannot be added twice.
        /// </summary>
        internal void AddIndicatorWithoutBtnMelvinex(string key, string name)
        {
            Chart chart = new Chart();
            chart.GetPlotAreaData().TitleBarHeight = ChartHelpers.NoneTitleBarHeight;
            TrendBasePack TBPack;
            var VolumnTemp = new TrendVolumePack(key, name);
            if (!VolumnTemp.CreateDataHandler(trendPack.DataHandler))
            {
                return;
            }
            TBPack = VolumnTemp;
            TBPack.SetContainer(chart);
            chart.GetElementMask().HideTopTitleBar(false);
            TBPack.XAxisVisiblity = true;
            chart.bussinessPack = TBPack;
            DeputyIndicatorBtnChartDic.Add(TBPack.PackKey, chart);
            ChartBussinessDic.Add(chart, TBPack);

            ChartGrid.Children.Add(chart.AsFrameworkElement());
            // Appends a volume row, puts the new chart in row 1 and moves every chart listed in
            // RowDefinitions down one row.
            ChartGrid.RowDefinitions.Add(RowDefinitionVolume); //add row scale for volume
            Grid.SetRow(chart.AsFrameworkElement(), 1);//substitute volume
            foreach (var v in RowDefinitions.Keys)//others add a row
            {
                Grid.SetRow(v.AsFrameworkElement(), Grid.GetRow(v.AsFrameworkElement()) + 1);
            }
        }

        /// <summary>
        /// Every request builds a TrendVolumePack with the given key and name, whatever isMain
        /// says.
        /// </summary>
        public override void ShowChart(string pakeKey, string packName, bool isMain)
        {
            AddIndicatorWithoutBtnMelvinex(pakeKey, packName);
        }

        /// <summary>
        /// Hidden charts are skipped; visible ones take their titles from the cross line's current
        /// time.
        /// </summary>
        public override void UpdateTitleInfo()
        {
            foreach (IChart chart in ChartGrid.Children)
            {
                if (chart.AsFrameworkElement().IsVisible)
                {
                    ChartBussinessDic[chart].TitleInfoControlInit(crossLineController.CurrentDateTime);
                }
            }
        }

        public override HashSet<string> AllIndicatorKeys
        {
            // Each assignment builds the master trend chart before the keys are added, so this
            // setter is what creates trendPack.
            set
            {
                CreateTrendChart();
                AddIndicatorKeys(value);
            }
        }

        /// <summary>
        /// The cross-line mask is added after ChartGrid in the same parent, so it is drawn above
        /// the charts. Reduce, add and refresh buttons are then docked to the right of the master
        /// chart's top bar, in that order.
        /// </summary>
        public override void InitializeLayout()
        {
            //框架
            ChartGridAndMaskParent.Children.Add(ChartGrid);
            ContentGrid.Children.Add(ChartGridAndMaskParent);
            Grid.SetRow(ChartGrid, 2);

            if (is_have_cross_line)
            {
                ChartGridAndMaskParent.Children.Add(this.crossLineController.GetMask());
            }

            Label labelReduce = GetReduceButton();
            labelReduce.PreviewMouseDown += ReduceLabel_PreviewMouseDown;
            this.MasterChart.GetElementMask().AddTopControl(labelReduce, Dock.Right, false);

            Label labelAdd = GetAddButton();
            labelAdd.PreviewMouseDown += AddLabel_PreviewMouseDown;
            this.MasterChart.GetElementMask().AddTopControl(labelAdd, Dock.Right, false);
            Label labelRefresh = GetRefreshMultipleButton();
            labelRefresh.PreviewMouseDown += RefreshLabel_PreviewMouseDown;
            MasterChart.GetElementMask().AddTopControl(labelRefresh, Dock.Right, false);
        }

        /// <summary>
        /// Resets the multi-day state. StartDataFeed runs when the reset returns true, and also
        /// whenever IsLatest is true.
        /// </summary>
        private async void RefreshLabel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var res = await trendPack.ResolveMultipleTrendAsync(sender, MultipleOperationType.RESET_MULTIPLE, true);
            if (res)
            {
                StartDataFeed();
            }
            if (IsLatest)
                StartDataFeed();

            e.Handled = true;
        }

        /// <summary>
        /// A null event marks the keyboard path. The action is recorded, the added day is resolved
        /// and requested, and a synthetic Down key is raised as HistoryClicked. A group not
        /// attached to a presentation source does nothing.
        /// </summary>
        public async void AddLabel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            using (await _multipleAsyncLock.LockAsync())
            {
                PresentationSource source = PresentationSource.FromVisual(this);
                if (source == null)
                {
                    return;
                }
                
                // With a mouse event the mouse part of the record is a left button press; with no
                // event the key part is Down.
                WeldalioBratenor.Current.SendActionNew(25221, e != null ? WeldalioBratenor.NoneKey : new BratenorKeyInput() { Key_value = Key.Down }, e == null ? WeldalioBratenor.NoneMouse : WeldalioBratenor.LeftButtonDown, "个股", "图表", "超级盘口", "增加多日");

                await HandleMultipleTrendAsync(sender, MultipleOperationType.ADD_MULTIPLE);
                RaiseNotifyCustomizedEvent(EventType.HistoryClicked, new KeyEventArgs(Keyboard.PrimaryDevice, source, 0, Key.Down));
            }
        }

        /// <summary>
        /// Multi-day data is requested only when the pack accepts the change; that request is
        /// started here and not awaited.
        /// </summary>
        private async Task HandleMultipleTrendAsync(object sender, MultipleOperationType type)
        {
            var res = await trendPack.ResolveMultipleTrendAsync(sender, type, IsLatest);
            if (res)
            {
                trendPack.RequestMultiTrendDataAsync(Security, "");
            }
        }

        /// <summary>
        /// Same flow as adding a day, but this one recalculates and redraws at once and raises a
        /// synthetic Up key.
        /// </summary>
        public async void ReduceLabel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            using (await _multipleAsyncLock.LockAsync())
            {
                PresentationSource source = PresentationSource.FromVisual(this);
                if (source == null)
                {
                    return;
                }

                WeldalioBratenor.Current.SendActionNew(25221, e != null ? WeldalioBratenor.NoneKey : new BratenorKeyInput() { Key_value = Key.Up }, e == null ? WeldalioBratenor.NoneMouse : WeldalioBratenor.LeftButtonDown, "个股", "图表", "分时", "减少多日");


                await HandleMultipleTrendAsync(sender, MultipleOperationType.REDUCE_MULTIPLE);
                CalcAllChart(false);
                InitAllParameter(false);
                ReplotAllChart();
                UpdateTitleInfo();
                ResetTrendState();
                RaiseNotifyCustomizedEvent(EventType.HistoryClicked, new KeyEventArgs(Keyboard.PrimaryDevice, source, 0, Key.Up));
            }
        }


        #region Internal Data Procedure
        /// <summary>
        /// The master chart's data handler comes from this pack. Changes to the y-axis range
        /// trigger a full replot. The volume sub-chart is always added, using the display name
        /// registered for VolumePack, which stays null when no name exists.
        /// </summary>
        private void CreateTrendChart()
        {
            trendPack = new SuperTradePack(IndicatorKeys.TrendAndMaPack);
            trendPack.OnMultiDataRelyChanged = OnMultiDataRelyChanged;
            trendPack.SetContainer(MasterChart);
            trendPack.XAxisVisiblity = false;
            MasterChart.bussinessPack = trendPack;

            AddMasterChart(MasterChart);
            ChartBussinessDic.Add(MasterChart, trendPack);
            MasterChart.GetPlotAreaData().TopInterval = ChartHelpers.MasterTopInterval;
            trendPack.DataHandler.BaseYAxisHandler.RangeChanged += TrendChartGroup_RangeChanged;

            //委卖委买一定要显示
            string volume_name;
            system_variable_instance.instance.key_to_display_name.TryGetValue(IndicatorKeys.VolumePack, out volume_name);
            ShowChart(IndicatorKeys.SuperTradeVolume, volume_name, false);
        }

        /// <summary>
        /// Range changes need only a replot, since the data itself has not changed.
        /// </summary>
        private void TrendChartGroup_RangeChanged()
        {
            ReplotAllChart();
            RaiseNotifyCustomizedEvent(EventType.MainChartRangeChanged, null);
        }

        /// <summary>
        /// Any auction subscription and push subscription from an earlier request are dropped
        /// first. The live day is requested with an empty date and then subscribed for pushes, and
        /// auction pushes start only for a single-day chart that shows the auction. A past day gets
        /// one request for its date and no subscription.
        /// </summary>
        private async Task RequestTrendDataAsync()
        {
            StopAuctionSub();
            TrendDetailsDataCache.instance.CancelSubData(this.SubScribeId);

            if (IsLatest)//最新数据，需求一直订阅
            {
                await trendPack.RequestTrendDataAsync(Security, "", IsLatest);
                TrendDetailsDataCache.instance.CancelSubData(this.SubScribeId);
                SubScribeId = TrendDetailsDataCache.instance.SubData(Security, DateTime, OnDataRelyPushed);

                if (trendPack.IsShowAuction()&& trendPack.IsMultipleTrend() == false)
                {
                    StartAuctionSub(IsLatest);
                }
            }
            else//非最新数据请求一次数据即可
            {
                await trendPack.RequestTrendDataAsync(Security, DateTime.ToString("yyyyMMdd"), IsLatest);
            }
        }

        /// <summary>
        /// Only clears the plot area through ResetPlotArea.
        /// </summary>
        private void ResetTrendState()
        {
            ResetPlotArea();
        }

        /// <summary>
        /// Does nothing unless the master x-axis handler is a SuperTradeXAxisHandler. Charts whose
        /// pack is a TrendPack are skipped; every other pack must be a BasePack, and its multi-day
        /// flag, day count and futures time index are copied when its handler has the same type.
        /// </summary>
        private void SetViceIndicatorMultipleState()
        {
            var BaseXAxisHandler = trendPack.DataHandler.BaseXAxisHandler as SuperTradeXAxisHandler;
            if (BaseXAxisHandler != null)
            {
                foreach (IChart item in ChartGrid.Children)
                {
                    if (ChartBussinessDic[item] is TrendPack)
                    {
                        continue;
                    }
                    else
                    {
                        var handler = (ChartBussinessDic[item] as BasePack).DataHandler.BaseXAxisHandler as SuperTradeXAxisHandler;
                        if (handler != null)
                        {
                            handler.IsMultipleTrend = BaseXAxisHandler.IsMultipleTrend;
                            handler.MultipleTrendCount = BaseXAxisHandler.MultipleTrendCount;
                            handler.FuturesMultipleTrendTimeIndex = BaseXAxisHandler.FuturesMultipleTrendTimeIndex;
                        }
                    }
                }
            }
        }

        #endregion

        #region Controller
        //主要任务在在Data pump上
        public override void StartDataFeed()
        {
            // Runs the multi-day reset without waiting for it. Nothing more happens while the
            // group is not visible or the security is null or bad. Otherwise Security is saved in
            // tempSecurity for OnMultiDataRelyChanged, old data is cleared and the request is
            // started without being awaited.
            Child = null;
            this.Child = ContentGrid;//2015-10-25重载数据的时候 保证之前的错误信息界面会被取消。
            trendPack.ResolveMultipleTrendAsync(null, MultipleOperationType.RESET_MULTIPLE, true);
            if (Visibility != Visibility.Visible || Security.IsNullOrBad(Security))
            {
                return;
            }
            tempSecurity = Security;
            trendPack.ClearData();
            RequestTrendDataAsync();
            this.RaiseNotifyCustomizedEvent(EventType.StartDataflow, null);
        }
        /// <summary>
        /// Shows the "no data" panel in place of the chart content.
        /// </summary>
        public void reset_popup_content()
        {
            if (this.nofity_dp == null)
            {
                this.nofity_dp = new DockPanel();
                Label lblDes = new Label() { Content = "暂无该天分时数据" };
                lblDes.HorizontalAlignment = HorizontalAlignment.Center;
                lblDes.VerticalAlignment = VerticalAlignment.Center;
                nofity_dp.Children.Add(lblDes);
            }
            this.Child = nofity_dp;
        }

        /// <summary>
        /// A single-day reply that is null or has one point or fewer shows the no-data panel.
        /// Otherwise the chart content returns and the reply is stored even if the security has
        /// changed, but it is drawn only when Security still equals tempSecurity.
        /// </summary>
        public void OnMultiDataRelyChanged(Security code, string Date, TradeHistoryReplyData data)
        {
            if (trendPack.IsMultipleTrend() == false)
            {
                if (data == null || data.data == null || data.data.Count <= 1)
                {
                    reset_popup_content();
                    return;
                }
            }
            Child = null;
            this.Child = ContentGrid;//2015-10-26 收到数据的时候 去掉等待/无数据/错误界面  
            trendPack.CachedMultiData(code, Date, data);

            if (trendPack.IsMultipleTrend() == false)//多日的话 handle里面有保留最后一次操作的时间  这里面保留
            {
                // Only on the single-day path, where at least two points are known to exist: the
                // time mask moves to the last point's time.
                SetTradeHelper(data.data.Last().date_time);
            }
            if (tempSecurity != Security)
                return;

            trendPack.SetXAxisSessionData(Security);
            // 数据计算
            CalcAllChart(false);
            // 数据渲染相关参数计算
            InitAllParameter(false);
            // 数据渲染
            ReplotAllChart();

            UpdateTitleInfo();
            this.ResetTrendState();
        }
        /// <summary>
        /// Pushes for another security are ignored. Data is stored on the calling thread, and the
        /// redraw is queued on the UI dispatcher without waiting.
        /// </summary>
        public void OnDataRelyPushed(Security code, Weldalio.Context.Misc.TradeHistoryReplyData dt)
        {
            if (Security != code)
            {
                return;
            }
            trendPack.CachedRealTimeData(dt);
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // 数据处理
                trendPack.SetXAxisSessionData(Security);
                // 数据计算
                CalcAllChart(isPush: false);
                // 数据渲染相关参数计算
                InitAllParameter(false);
                // 数据渲染
                ReplotAllChart();
                UpdateTitleInfo();
                ResetTrendState();
                RaiseNotifyCustomizedEvent(EventType.TrendData, null);
            }));
        }

        /// <summary>
        /// Undoes RequestTrendDataAsync: stops auction pushes, cancels the cache subscription and
        /// clears the pack's data.
        /// </summary>
        public override void StopDataFeed()
        {
            StopAuctionSub();
            TrendDetailsDataCache.instance.CancelSubData(SubScribeId);
            trendPack.ClearData();
        }

        public override void ResetAutionRectParamter()
        {
        }

        public override Task ZoomChartGroup(object sender, MouseWheelEventArgs e)
        {
            return null;
        }

        protected override XAxisHandler GetXAxisHandler()
        {
            // The master pack's x-axis handler serves as the x axis for the whole group.
            return trendPack.DataHandler.BaseXAxisHandler;
        }

        public override Security Security
        {
            get
            {
                return _security;
            }
            // Assigning the current security again returns at once. Markets that support a lead
            // index do not draw the auction ellipse line. The security goes to each chart and to
            // the pack, the crosshair is switched off and SecurityChanged is raised. No data is
            // requested here.
            set
            {
                if (_security == value)
                {
                    return;
                }
                _security = value;
                if (_security.Market.CanSupportLeadIndex())
                {
                    trendPack.SetEllpsesDrawAuctionLine(false);
                }
                else
                {
                    trendPack.SetEllpsesDrawAuctionLine(true); //超级盘口与分时保持一致
                }

                // The foreach variable is typed Chart, so every grid child is cast to Chart.
                foreach (Chart chart in ChartGrid.Children)
                {
                    chart.security = value;
                }
                trendPack.security = value;
                menu_is_show_cross_line = false;
                RaiseNotifyCustomizedEvent(EventType.SecurityChanged, new SecurityChangedArgs(value));
            }
        }

        public Boolean IsDataFromSuperTradeCache { get; set; }

        #region ITradeInterface
        public DateTime CurTime
        {
            get
            {
                return _CurTime;
            }
            // An unchanged time is ignored. Otherwise the line is drawn at the time with Y 30, and
            // SetTradeHelper runs with IsBreak true (no broadcast to siblings) and isenableCross
            // false (the line is placed by time).
            set
            {
                if (_CurTime == value)
                {
                    return;
                }
                _CurTime = value;
                UpdateCrossLine(value, 30);
                SetTradeHelper(this._CurTime, true, false);
            }
        }
        #endregion

        /// <summary>
        /// Works only when a chart is under the mouse. In mini mode any time mask is first cleared
        /// with default times.
        /// </summary>
        public override void UpdateCrossLine(Point point)
        {
            var overChart = ChartGrid.Children.Cast<IChart>().FirstOrDefault(chart => chart.AsFrameworkElement().IsMouseOver);
            if (overChart == null) return;

            if (this.IsMiniChart)
            {
                this.RaiseNotifyCustomizedEvent(EventType.TimePeriodMask, new TimeAreaShadowArgs(new DateTime(), new DateTime(), Periods.trend, new DateTime(), false, false, true) { IsResetCrossTime = false });
            }

            crossLineController.ShowMask();
            crossLineController.ShowLines();

            var mousePoint = Mouse.GetPosition(overChart.AsFrameworkElement());
            // Pointer positions inside the title bar plus the master's top interval hide the
            // lines; in multi-period mode, so do positions above the hovered chart's own title
            // bar.
            if (point.Y < overChart.GetPlotAreaData().TitleBarHeight + MasterChart.GetPlotAreaData().TopInterval ||
                    (IsMutilPeriod && mousePoint.Y < overChart.GetPlotAreaData().TitleBarHeight))

            {
                this.crossLineController.HideLines();
                return;
            }

            // True means the point is outside both the opening and closing auction ranges, so X
            // snaps to a normal time position. Inside an auction range, GetAuctionPoint gives the
            // snapped point and time. If it returns null, normal snapping is used and the point
            // counts as outside the auction.
            bool isOverAuction = IsOutOfMainChartAutionRange(point);
            DateTime curTime;
            if (isOverAuction)
            {
                point.X = AddCrossLineToCenter(point.X);
                curTime = overChart.bussinessPack.GetDateTimeByMouseX(point);
            }
            else
            {
                var GetAuctionPoint = this.GetAuctionPoint(mousePoint);
                if (GetAuctionPoint != null)
                {
                    point.X = GetAuctionPoint.Item1.X;
                    curTime = GetAuctionPoint.Item2;
                }
                else
                {
                    point.X = AddCrossLineToCenter(mousePoint.X);
                    curTime = overChart.bussinessPack.GetDateTimeByMouseX(point);
                    isOverAuction = true;
                }


            }

            // Y slider values are read in the hovered chart's coordinates; the code uses the first
            // two entries, so the list must have at least two.
            var crossPoint = ChartGrid.TranslatePoint(point, overChart as Chart);

            List<string> valueList = overChart.bussinessPack.GetYSliderValue(crossPoint);

            this.crossLineController.ReSetLocation(point);

            this.crossLineController.CurrentDateTime = curTime;
            this.crossLineController.ReSetSliderContent(valueList[0], valueList[1], ConvertXSliderFormmat(this.crossLineController.CurrentDateTime));


            double priceValue = double.NaN;
            // A price is parsed only in multi-period mode over a TrendPack; otherwise, or when
            // parsing fails, NaN is sent.
            if (IsMutilPeriod && overChart.bussinessPack is TrendPack && !double.TryParse(valueList[0], out priceValue))
            {
                priceValue = double.NaN;
            }

            this.RaiseNotifyCustomizedEvent(EventType.MouseMoveToGMQTAvg, new TrendCrossDateArgs()
            {
                time = this.crossLineController.CurrentDateTime,
                PriceValue = priceValue,
                MouseX = mousePoint.X,
                YAxisValue = valueList[0],
                IsOutAutionArea = isOverAuction
            });
        }

        /// <summary>
        /// Places the line by time on the first grid chart. An X at or left of 0, or a Y inside
        /// that chart's title bar, hides the lines and collapses the mask. Otherwise the crosshair
        /// is switched on and Y is moved up by the title bar height plus 2.
        /// </summary>
        public override void UpdateCrossLine(DateTime dateTime, double pointY)
        {
            var waitingChart = ChartGrid.Children.Cast<IChart>().FirstOrDefault();
            double pointX = waitingChart.bussinessPack.GetMouseXByDatetime(dateTime);

            if (pointX <= 0 || pointY <= waitingChart.GetPlotAreaData().TitleBarHeight)
            {
                this.crossLineController.HideLines();
                this.crossLineController.CollapsedMask();
                UpdateTitleInfo();
                return;
            }

            this.crossLineController.ShowLines();
            this.crossLineController.ShowMask();

            var pt = new Point(ChartHelpers.fix_delta_value(pointX), pointY - ChartHelpers.TitleBarHeight - 2);
            menu_is_show_cross_line = true;

            this.crossLineController.ReSetLocation(pt);

            this.crossLineController.CurrentDateTime = dateTime;
            var validPoin = ChartGrid.TranslatePoint(pt, waitingChart as Chart);
            List<string> valueList = waitingChart.bussinessPack.GetYSliderValue(validPoin);
            this.crossLineController.ReSetSliderContent(valueList[0], valueList[1], ConvertXSliderFormmat(this.crossLineController.CurrentDateTime));

            this.RaiseNotifyCustomizedEvent(EventType.MouseMoveToGMQTAvg, new TrendCrossDateArgs()
            {
                time = this.crossLineController.CurrentDateTime,
                MouseX = pt.X,
                YAxisValue = valueList[0],
                IsOverMainChart = MasterChart.AsFrameworkElement().IsMouseOver,
                IsOutAutionArea = trendPack.IsShowAuction() == false ? true : IsOutOfMainChartAutionRange(crossLineController.CurrentDateTime)
            });
            UpdateTitleInfo();
        }

        public override bool IsOutOfMainChartAutionRange(Point point)
        {
            // A point counts as outside only when it is outside both the opening and closing
            // auction ranges.
            return trendPack.IsOutOfMainChartAutionRange(point) && trendPack.IsOutOfMainChartAuctionCloseRange(point);
        }

        public bool IsOutOfMainChartAutionRange(DateTime dateTime)
        {
            return trendPack.IsOutOfMainChartAutionRange(dateTime);
        }

        public override bool IsOutOfMainChartAuctionCloseRange(Point point)
        {
            return trendPack.IsOutOfMainChartAuctionCloseRange(point);
        }

        private Tuple<Point, DateTime> GetAuctionPoint(Point point)
        {
            return trendPack.GetAuctionPoint(point);
        }

        #endregion



        #region 竞价行情相关

        internal bool CalculateAuctionPushedData(DataResponse response)
        {
            return trendPack.CalculateAuctionPushedData(response);
        }

        internal DataPushJob GetAuctionPushJob(Security sec)
        {
            return trendPack.GetAuctionPushJob(sec);
        }


        /// <summary>
        /// Holds at most one job, because StartAuctionSub adds one only when the list is empty.
        /// </summary>
        private readonly List<DataPushJob> _AuctionPushJobs = new List<DataPushJob>();

        /// <summary>
        /// Does nothing for past days. Repeated calls do not subscribe twice, and a null job from
        /// the pack leaves the list empty.
        /// </summary>
        private void StartAuctionSub(bool isLasted = true)
        {
            if (!isLasted)
            {
                return;
            }

            if (_AuctionPushJobs == null || _AuctionPushJobs.Count == 0)
            {
                var pushJob1 = GetAuctionPushJob(Security);
                if (pushJob1 != null)
                {
                    _AuctionPushJobs.Add(pushJob1);
                    pushJob1.Pushed += OnAuctionPushJob_Pushed;
                }

            }
        }

        /// <summary>
        /// Stops the jobs in the list and empties it, so a later StartAuctionSub creates a new one.
        /// </summary>
        private void StopAuctionSub()
        {
            if (_AuctionPushJobs == null)
            {
                return;
            }
            _AuctionPushJobs.Stop();
            _AuctionPushJobs?.Clear();
        }

        private void OnAuctionPushJob_Pushed(DataPushJob pushJob, DataResponse data_response)
        {

            // Only pushes that the pack reports as changing its auction data lead to a redraw,
            // which goes through RefreshWithoutLagging with the argument 900.
            if (trendPack.CalculateAuctionPushedData(data_response))
            {
                RefreshWithoutLagging.ExecuteCurrent(OnBidPushUI, 900, false);
            }
        }

        #region 界面 主线程 收到数据后刷新图表
        /// <summary>
        /// Runs on the UI dispatcher. It skips the redraw while _multipleAsyncLock reports
        /// CurrentCount 0, and otherwise recalculates in push mode and replots only the current-day
        /// plotter.
        /// </summary>
        private void OnBidPushUI()
        {

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_multipleAsyncLock.CurrentCount == 0)
                {
                    return;
                }

                // 数据计算
                CalcAllChart(isPush: true);
                // 数据渲染相关参数计算
                InitAllParameter(true);

                ReplotTodayPlotter();

            }));

        }
        #endregion

        #endregion
    }
}
