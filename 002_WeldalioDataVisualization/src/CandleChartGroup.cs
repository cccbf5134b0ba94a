/*
 * Drives a WPF candle chart group: a master chart, whose pack holds the candles and the main-chart
 * indicators, plus sub-charts, each mapped to its pack in ChartBussinessDic. Data flows from the
 * Security setter through StartDataFeed and DoRequestAndPlot, which requests candles, the
 * indicators' extra data and the overlaps, then runs the three passes. The passes always run in
 * the same order: CalcAllChart, then InitAllParameter, then ReplotAllChart. InitCandlePush then
 * opens one intraday subscription, and its rows are cached on the UI thread before the passes run
 * again. Mouse drags and the arrow keys shift the candles through the pack; at the cache's start,
 * older candles are requested first. The mouse handlers share the drag state (DragStartPoint,
 * _mouseButtonRecord, isInDraging) and the pinned-crosshair flag menu_is_show_cross_line.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Context;
using Weldalio.Context.Interface;
using Weldalio.Context.Interface.MCP;
using Weldalio.ContextImpl;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.DrawLineLib;
using Weldalio.EventAggragetor;
using Weldalio.Indicator;
using Weldalio.LayoutManager;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Util;
using Newtonsoft.Json;
using Weldalio.Sdk.ModuleModel;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;

namespace Weldalio.DataVisualization
{
    public partial class CandleChartGroup : BaseChartGroup, ICandleChartGroupGettable
        , IIndicatorManage, ICandleAxisSettable, ICandleBTSDateReplyed, IMcpGetDataInterface, IChartGroupDataInterface
    {
        /// <summary>
        /// 是否需要请求主图扩展数据
        /// </summary>
        private bool _isNeedRequestMainChartExtraData = false;

        // 是否已经打开过指标编辑页
        private bool _isIndexEditPageOpened = false;

        private bool IsSettingBtnState;
        private HashSet<string> showIndicatorKeys;
        /// <summary>
        /// The button of the latest press on the master chart. MouseUp and MouseLeave reset it to
        /// null, and ChartGroup_MouseMove drags the candles only while it is Left.
        /// </summary>
        private MouseButton? _mouseButtonRecord;
        private CancellationTokenSource _cts;
        /// <summary>
        /// Backing store of the MiniChartGroupBarTypes override. CreateCandleChart reads it to
        /// decide whether a mini chart still gets its refresh button.
        /// </summary>
        private ChartGroupBarTypes _MiniChartGroupBarTypes;
        private Point _startPoint;
        private Point _endPoint;
        private Point _measureDistancestartPlotPoint;
        private bool _lastRightButtonPressed;
        private bool _mouseDownInComponent;
        private bool _isMeasureDistanceState;
        private string _componentId;
        private bool _disposed;

        /// <summary>
        /// The setter copies the row into candlePack, so the group and its master pack agree on the
        /// y-axis row. The getter reads _yAxisRow, which starts at 1.
        /// </summary>
        public int YAxisRow
        {
            get { return _yAxisRow; }
            set
            {
                _yAxisRow = value;
                candlePack.YAxisRow = _yAxisRow;
            }
        }

        /// <summary>
        /// The master chart's business pack. Its DataHandler holds the candles, period, rights and
        /// stick widths, and currentMainIndicators lists the indicators drawn over the candles.
        /// Almost every path below reads the candles through it.
        /// </summary>
        public CandlePack candlePack = new CandlePack(IndicatorKeys.CandlePack);
        private readonly List<DataPushJob> CandlePushJobList = new List<DataPushJob>();
        private readonly Dictionary<Security, DataPushJob> OverlapPushJobDic = new Dictionary<Security, DataPushJob>();
        /// <summary>
        /// The rights used for the candle request and the push subscription. DoRequestAndPlot hands
        /// it to the handler, and InitCandlePush passes its Status.
        /// </summary>
        public RightArgs rightOpt = new RightArgs() { Status = default, IsVolumeExclude = false };
        /// <summary>
        /// The drag anchor, in ChartGrid coordinates. A negative X means no left press is in
        /// progress, and ChartGroup_MouseMove drags only while X is at least 0.
        /// </summary>
        private Point DragStartPoint = new Point(-1, -1);
        private int _yAxisRow = 1;
        private readonly int _maxOpenDeputyBtnCount = 10;

        private HashSet<string> SupportIndicators = new HashSet<string>()
        {
            IndicatorKeys.CandleKdjPack, IndicatorKeys.CandleMacdPack, IndicatorKeys.CandleRsiPack, IndicatorKeys.CandleBollMelviNexPack,
            IndicatorKeys.CandleBiasPack, IndicatorKeys.candle_volume_pack, IndicatorKeys.CandleKDPack, IndicatorKeys.CandleMTMPack,
            IndicatorKeys.CandlePSYPack, IndicatorKeys.CandleARBRPack, IndicatorKeys.CandleROCPack, IndicatorKeys.CandleADTMPack,
            IndicatorKeys.CandleATRPack, IndicatorKeys.CandleB3612Pack, IndicatorKeys.CandleCRPack, IndicatorKeys.CandleDBCDPack,
            IndicatorKeys.candle_amount_pack, IndicatorKeys.CandlePositionPack, IndicatorKeys.CandleBasisPack, IndicatorKeys.CandleAsiPack,
            IndicatorKeys.CandleWrPack, IndicatorKeys.CandleDDIPack, IndicatorKeys.CandleMIPack, IndicatorKeys.CandleMICDPack,
            IndicatorKeys.CandleQHLSRPack, IndicatorKeys.CandleRCPack, IndicatorKeys.CandleRCCDPack, IndicatorKeys.CandleSRDMPack,
            IndicatorKeys.CandleZDZBPack, IndicatorKeys.CandleLongLinePack, IndicatorKeys.CandleShortLinePack, IndicatorKeys.CandleVrPack,
            IndicatorKeys.CandleCciPack, IndicatorKeys.CandleDmiPack, IndicatorKeys.CandleFutureQZXPack, IndicatorKeys.CandleTASVolumePack,
            IndicatorKeys.CandleOBV_Pack, IndicatorKeys.CandleLgtPositionPack, IndicatorKeys.CandleCapitalWarehousePack,
            IndicatorKeys.CandleFundBarginHuntingPack, IndicatorKeys.CandleMainPack, IndicatorKeys.CandleSCQXPack,
            IndicatorKeys.CandleMainCapitalPack, IndicatorKeys.CandleMagicWavePack, IndicatorKeys.CandleLgtMoneyPack,
            IndicatorKeys.CandleAuctionDealPack, IndicatorKeys.CandleAuctionYdRatioPack
        };

        private readonly List<string> _detailsBtnIndicatorKeys = new List<string>()
        {
            IndicatorKeys.CandleMagicWavePack, IndicatorKeys.CandleMainCapitalPack
        };

        private readonly int _maxRequstCount = 3000;

        #region 初始化

        /// <summary>
        /// Wires this group to the indicator bar, the shared event aggregator, the console command
        /// bindings, the rights manager, the strategy context and the script manager. Most of these
        /// broadcasts reach every open group, so several handlers below return early when the group
        /// is hidden or has no usable security.
        /// </summary>
        public CandleChartGroup(ViewableModule parent_module = null) : base(parent_module)
        {
            // The group's only child is ContentGrid, which InitializeLayout later fills with two
            // rows.
            Child = ContentGrid;
            IsShowIndicatorManage = true;

            Loaded += CandleChartGroup_Loaded;
            // A left-button release anywhere over the charts or the mask ends a drag, even if it
            // happens off the master chart.
            ChartGridAndMaskParent.MouseLeftButtonUp += new MouseButtonEventHandler(CandleChartGroup_MouseLeftButtonUp);

            IndicatorControl.IndexManagerBtn.Visibility = Visibility.Visible;
            IndicatorControl.ShowPacksEventHandler += ShowPackList;
            IndicatorControl.OnUserActionHandler += UserActionHandler;
            // Opens the indicator manager with an empty type. When its window closes, the
            // combination panel is rebuilt so it shows the changes.
            IndicatorControl.IndexManagerBtn.Click += (object sender, RoutedEventArgs e) =>
            {
                if (IndicatorControl.IndexManagerBtn.IsVisible)
                {
                    ShowFuncEditor(null, "", () => { IndicatorControl.RefreshCombinationPanel(); });
                }
            };

            // Opens the right-hand quote page. The first press navigates to it; every later press
            // sends ShouldNavigate false, so the page opens without navigating again.
            IndicatorControl.IndexEditBtn.PreviewMouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                if (IndicatorControl.IndexEditBtn.IsVisible)
                {
                    OpenQuotePageRightEventArgs args = new OpenQuotePageRightEventArgs();
                    args.Operation = OpenQuotePageRightEventArgs.Action.OpenQuotePageRight;
                    if (_isIndexEditPageOpened)
                    {
                        args.ShouldNavigate = false;
                    }
                    // Executed with the main window as the command target, so the routing starts
                    // there and not at this group.
                    ConsoleCommands.OpenQuotePageRightPageCommand.command.Execute(args, System.Windows.Application.Current.MainWindow);
                    _isIndexEditPageOpened = true;
                }
            };

            (candlePack.DataHandler as CandleDataHandler).OnXAxisSessionDataChanged += CandleChartGroup_OnXAxisSessionDataChanged;


            // Candle parameter changes arrive through the aggregator as CandleReplotEvent and are
            // handled by CandleConfigChanged.
            AggregatorInstance.EventAggregator.Subscribe<CandleReplotEvent>(CandleConfigChanged);

            ConsoleCommands.IndicatorRenameCommand.command_binding.Executed += IndicatorRenameCommand_binding_Executed;
            // Mini charts skip this binding, so an indicator added or removed through the
            // operation command leaves their panes unchanged.
            if (!IsMiniChart)
            {
                ConsoleCommands.IndicatorOperationCommand.command_binding.Executed += IndicatorOperationCommand_binding_Executed;
            }

            // A rights change restarts the whole feed of a visible group, so the candles are
            // requested again with the new rights. Hidden groups ignore it.
            Weldalio.Sdk.RightManager.instance.notifyrightchanged += (object sender, Weldalio.Core.RightArgs right) =>
            {
                if (IsVisible)
                {
                    RestartDataFeed();
                    // The functions that ask their own adjusted candles or rescale their marks follow the new rights.
                    RaiseNotifyCustomizedEvent(EventType.RightStatusChanged, null);
                }
            };
            candlePack.PropertyChanged += OnPropertyChanged;

            // Only main-chart formula handlers hear about a strategy change; see
            // OnStrategyIdChanged.
            CurrentStrategyContext.StrategyIdChanged += OnStrategyIdChanged;
            Singleton<PineScriptManagerImpl>.GetInstance().ScriptChanged += OnScriptChanged;
        }

        private void OnScriptChanged(object sender, PineScriptChangedEventArgs e)
        {
            if (!IsVisible)
                return;
            if (e.PineScript == null)
                return;
            // Only an Updated change is acted on. Other change types, and a null script above,
            // leave every pane as it is.
            if (e.ChangeType == PineScriptChangeType.Updated)
            {
                //主图部分
                foreach (var item in candlePack.currentMainIndicators)
                {
                    if (item is CandleFormulaDataHandler indicatorDataHandler)
                    {
                        // A handler matches when its PackKey equals either the script's ID or its
                        // Name, so packs keyed either way are found.
                        if (indicatorDataHandler.PackKey == e.PineScript.ID ||
                            indicatorDataHandler.PackKey == e.PineScript.Name)
                        {
                            // The stored code is emptied for every match. A visible handler then
                            // rebuilds in order: clear, stop and restart its feed, then
                            // recalculate for the current security.
                            indicatorDataHandler.pythonCode = "";
                            if (indicatorDataHandler.IsVisible)
                            {
                                indicatorDataHandler.ClearData();
                                indicatorDataHandler.StopDataFeed();
                                indicatorDataHandler.StartDataFeed();
                                indicatorDataHandler.CalcPlotData(Security, false);
                            }
                        }

                    }
                }
                //副图
                foreach (IChart item in ChartGrid.Children)
                {
                    // Every ChartGrid child is cast to IChart and looked up in ChartBussinessDic,
                    // so each child must be registered there. A matching sub-chart pack is only
                    // cleared and recalculated; unlike the main-chart path, its feed is not
                    // restarted.
                    if (ChartBussinessDic[item] is CandlePineScriptPack pack)
                    {
                        if (pack.DataHandler is CandleFormulaDataHandler indicatorDataHandler)
                        {
                            if (indicatorDataHandler.PackKey == e.PineScript.ID ||
                            indicatorDataHandler.PackKey == e.PineScript.Name)
                            {
                                pack.pythonCode = "";
                                if (indicatorDataHandler.IsVisible)
                                {
                                    pack.ClearData();
                                    pack.CalcPlotData(Security, false);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Does nothing without a usable security. Otherwise only the CandleMainFormulaDataHandler
        /// entries among the main indicators are told; sub-chart packs are not.
        /// </summary>
        private void OnStrategyIdChanged(string newStrategyId)
        {
            if (Security.IsNullOrBad(Security))
                return;
            foreach (var item in candlePack.currentMainIndicators)
            {
                if (item is CandleMainFormulaDataHandler mainFormula)
                {
                    mainFormula.OnStrategyIdChanged();
                }
            }
        }

        private void IndicatorOperationCommand_binding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!IsVisible) return;

            IndicatorOperationArgs param = e.Parameter as IndicatorOperationArgs;
            if (param is null) { return; }

            // The helper updates the stored indicator list, using the script's name when a script
            // is given. The page's list is reloaded only when the result is Success.
            var addIndicatorResult = IndicatorUpdateHelper.UpdateIndicatorList(param.IndicatorId, param.PineScript?.Name,
                param.PineScript, param.IsAdd, param.PageName);
            if (addIndicatorResult == IndicatorUpdateHelper.UpdateResult.Success)
            {

                // The per-user settings path: base directory, users, the current user name,
                // index_setting, index_show.ini. If the file is missing, nothing is reloaded.
                string indicatorFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"users",
                    Helpers.GetCurUserName(), @"index_setting", @"index_show.ini");
                if (File.Exists(indicatorFilePath))
                {
                    // Reads the "Candle" entry for the page, using SHSZ when the argument gives
                    // none, with an empty default. The value is split on CommaSeparator with empty
                    // entries dropped, so a missing or empty value gives an empty list.
                    List<string> usingIndicatorList = ini_file.GetPrivateProfileString(
                            WeldalioHelper.ParseIniFile(indicatorFilePath,
                                WeldalioHelper.ParseIniFlag.FileName_WithoutPath |
                                WeldalioHelper.ParseIniFlag.FileName_WithoutExtention), param.PageName ?? QuotationLayoutKeys.SHSZ, $@"Candle",
                            string.Empty)
                        .Split(CommaSeparator, StringSplitOptions.RemoveEmptyEntries).ToList();
                    // With an empty list, ReStoreDefaultIndicators removes every main and
                    // sub-chart indicator of that page.
                    ReStoreDefaultIndicators(usingIndicatorList, param.PageName ?? QuotationLayoutKeys.SHSZ);
                }
            }
        }

        #endregion

        /// <summary>
        /// k线参数重新计算，重绘
        /// </summary>
        /// <param name="argEvent"></param>
        private void CandleConfigChanged(CandleReplotEvent argEvent)
        {
            if (this.IsVisible)
            {
                // The passes run in the same order as in every other caller in this class: compute
                // the plot data, set up the plot parameters, draw. The title is refreshed last,
                // after the data it shows.
                CalcAllChart(false);
                this.InitAllParameter(false);
                this.ReplotAllChart();
                UpdateTitleInfo();
            }
        }

        /// <summary>
        /// Handles two argument kinds. Visibility changes go straight to
        /// IndicatorVisibilityChanged; open-setting requests become setting args and are re-raised
        /// as CandleIndicatorBarReplotEvent. Any other kind is ignored.
        /// </summary>
        private void IndicatorReplot(IndictorEventArgs argEvent)
        {
            if (!IsVisible)
                return;
            IndicatorInfoCollectionArgs args;
            if (argEvent is IndicatorVisibilityArgs st)
            {
                IndicatorVisibilityChanged(argEvent.IndicatorKey, st);
                return;
            }
            else if (argEvent is IndicatorOpenSettingArgs op)
            {
                args = MakeMainIndicatorSettingArgs(argEvent.IndicatorKey);
            }
            else
            {
                return;
            }
            RaiseNotifyCustomizedEvent(EventType.CandleIndicatorBarReplotEvent, args);
        }

        /// <summary>
        /// The last visibility requested for each indicator key. It is written before the lookup
        /// below, so a key that is not on the chart is still recorded.
        /// </summary>
        private readonly Dictionary<string, bool> _indicatorVisibilityCache = new Dictionary<string, bool>();

        private void IndicatorVisibilityChanged(string indicatorKey, IndicatorVisibilityArgs args)
        {
            if (_indicatorVisibilityCache.ContainsKey(indicatorKey))
            {
                _indicatorVisibilityCache[indicatorKey] = args.IsVisible;
            }
            else
            {
                _indicatorVisibilityCache.Add(indicatorKey, args.IsVisible);
            }
            // If no button is stored under the key itself, the script found for the key is tried
            // by its ID. If neither matches, the call ends.
            var script = Singleton<PineScriptManagerImpl>.GetInstance().GetScriptByID(indicatorKey);
            CandleIndicatorsBaseDataHandler ihd;
            if (!MainIndicatorBtnDic.TryGetValue(indicatorKey, out var basehd))
            {
                if (script != null)
                {
                    if (!MainIndicatorBtnDic.TryGetValue(script.ID, out basehd))
                        return;
                }
                else
                {
                    return;
                }
            }
            // Acts only on a real change: hiding an indicator that is visible, or showing one that
            // is hidden. A request matching the current state does nothing.
            if (!args.IsVisible && basehd.IsVisible)
            {
                basehd.ClearData();
                ihd = basehd as CandleIndicatorsBaseDataHandler;
                // A main-chart formula handler removes its own visual from the master chart. Other
                // indicators hand each plotter back to MasterChart.AdjustVisuals as main visuals.
                // Only the master chart is replotted afterwards.
                if (ihd is CandleMainFormulaDataHandler mfd)
                {
                    mfd.RemoveVisual(MasterChart);
                }
                else
                {
                    ihd.visualList.ForEach(plotter => { MasterChart.AdjustVisuals(plotter, VisualType.MainVisual); });
                }
                ihd.IsVisible = args.IsVisible;
                MasterChart.Replot();
                UpdateTitleInfo();
                RaiseNotifyCustomizedEvent(EventType.MainChartClearData, null);
                // The MA check uses the key as given, not the script ID. Hiding MA also tells the
                // MA title and tags to hide.
                if (indicatorKey.Equals(IndicatorKeys.CandleMaPack))
                {
                    BoolArgs boolArgs = new BoolArgs(false);
                    RaiseNotifyCustomizedEvent(EventType.UpdateCandleMaTtitle, boolArgs);
                    RaiseNotifyCustomizedEvent(EventType.UpdateCandleMaTags, boolArgs);
                }
            }
            else if (args.IsVisible && !basehd.IsVisible)
            {
                // Each pack kind is checked against the script's ID when a script was found,
                // otherwise against the key. For example, a key naming a pine script whose ID is X
                // is classified by X.
                bool isPython = system_variable_instance.instance.IsPythonPack(script != null ? script.ID : indicatorKey);
                bool isWeldalioLanguage = system_variable_instance.instance.IsMyLanguagePack(script != null ? script.ID : indicatorKey);
                bool isPineScript = system_variable_instance.instance.IsPineScriptPack(script != null ? script.ID : indicatorKey);
                bool isStrategyScript = system_variable_instance.instance.IsStrategyScriptPack(script != null ? script.ID : indicatorKey);
                bool isPatternScript = system_variable_instance.instance.IsPatternScriptPack(script != null ? script.ID : indicatorKey);
                ShowMainChart(indicatorKey, isPython, isWeldalioLanguage, isPineScript, true, isStrategyScript, isPatternScript);
                // Data other than candles is requested only when a usable security is set.
                if (!Security.IsNullOrBad(Security))
                {
                    HandleAllIndicatorOtherRequest();
                }
            }
        }

        /// <summary>
        /// The chip column: 0 pixels while the chips are closed, 175 pixels while open.
        /// SetShowChipsWidget treats the 175 width itself as the open flag.
        /// </summary>
        private ColumnDefinition colunmRight = new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Pixel) };
        /// <summary>
        /// The border hosting the chip control in column 1, with a line on its left and bottom
        /// edges.
        /// </summary>
        private Border brColunmRight = new Border
        {
            BorderThickness = new Thickness(1, 0, 0, 1),
            BorderBrush = Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.F3],
        };

        /// <summary>
        /// Re-raises the candle handler's session change as the group's own event, so listeners
        /// subscribed to the group receive it.
        /// </summary>
        private void CandleChartGroup_OnXAxisSessionDataChanged(EventType type, EventArgs e)
        {
            this.RaiseNotifyCustomizedEvent(EventType.CandleChartGroupXAxisSessionDataChanged, null);
        }

        /// <summary>
        /// The group answers the BTS reply only by raising OnNeedBts; listeners of that event do
        /// the work.
        /// </summary>
        public void BTSCandleDateReply()
        {
            RaiseNotifyCustomizedEvent(EventType.OnNeedBts, null);
        }

        /// <summary>
        /// In ChartGridAndMaskParent, column 0 takes the remaining width for ChartGrid and, when
        /// the crosshair is enabled, its mask; column 1 is colunmRight. In ContentGrid, row 0 holds
        /// the charts and row 1 the 27-pixel indicator bar.
        /// </summary>
        public override void InitializeLayout()
        {
            ChartGridAndMaskParent.ColumnDefinitions.Add(new ColumnDefinition());
            ChartGridAndMaskParent.ColumnDefinitions.Add(colunmRight);

            ChartGridAndMaskParent.Children.Add(ChartGrid);
            // The mask is added after ChartGrid in the same cell, so it is drawn above the charts.
            if (is_have_cross_line == true)
            {
                ChartGridAndMaskParent.Children.Add(crossLineController.GetMask());
            }
            ContentGrid.Children.Add(ChartGridAndMaskParent);
            Grid.SetRow(ChartGridAndMaskParent, 0);
            ContentGrid.Children.Add(IndicatorControl);
            Grid.SetRow(IndicatorControl, 1);
            ContentGrid.RowDefinitions.Add(new RowDefinition());
            ContentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(27, GridUnitType.Pixel) });
            ChartGridAndMaskParent.Children.Add(brColunmRight);
            Grid.SetColumn(brColunmRight, 1);
        }

        /// <summary>
        /// Toggles the chip panel. On the first call, with a chip control available and the column
        /// at 0, it opens to 175 pixels; the next call sees 175 and closes it to 0.
        /// </summary>
        public override void SetShowChipsWidget()
        {
            // The border brush is re-bound to the theme resource on each call, replacing the brush
            // set in the field initializer, so theme changes reach the border.
            brColunmRight.SetResourceReference(Border.BorderBrushProperty, Weldalio.UI.BrushKeys.F3);
            // The chip control is created once, from the chart function registered for
            // StockChipDistributionChart, for the security shown at that moment. Later calls reuse
            // it.
            if (brColunmRight.Child == null)
            {
                var userControl = GetChartFunction(ComponentType.StockChipDistributionChart);
                if (userControl is IChipsInterface)
                {
                    UserControl isControlChip = (userControl as IChipsInterface).GetChipControl(Security);

                    if (isControlChip != null)
                    {
                        brColunmRight.Child = isControlChip;
                    }
                }
            }

            // Closing also covers the case with no chip control at all: the column stays at 0 and
            // ChipsParamManger is marked closed.
            if (brColunmRight.Child == null || colunmRight.Width == new GridLength(175, GridUnitType.Pixel))
            {
                ChipsParamManger.GetInstance().IsOpen = false;
                colunmRight.Width = new GridLength(0);
                if (brColunmRight.Child != null)
                {
                    brColunmRight.Child.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                ChipsParamManger.GetInstance().IsOpen = true;
                colunmRight.Width = new GridLength(175, GridUnitType.Pixel);
                if (brColunmRight.Child != null)
                {
                    brColunmRight.Child.Visibility = Visibility.Visible;
                }
            }
        }

        #region chart

        public string ComponentName { get; set; } = "K线分析图";
        /// <summary>
        /// Set only when a drag actually shifted the candles, so a plain click skips the
        /// older-candle check on release.
        /// </summary>
        private bool isInDraging = false;

        /// <summary>
        /// Links candlePack and MasterChart both ways and registers the pair in ChartBussinessDic,
        /// where every pass over the charts looks it up.
        /// </summary>
        private void CreateCandleChart()
        {
            candlePack.SetContainer(MasterChart);
            this.MasterChart.bussinessPack = candlePack;
            AddMasterChart(MasterChart);
            this.ChartBussinessDic.Add(MasterChart, candlePack);

            // Full charts get six buttons on the right of the top bar. Mini charts get only the
            // refresh button, and none when their bar type is None.
            if (IsMiniChart == false)
            {
                this.MasterChart.GetElementMask().AddTopControl(MakeSettingButton(candlePack), Dock.Right, false);
                this.MasterChart.GetElementMask().AddTopControl(MakeZoomInBtn(), Dock.Right, false);
                this.MasterChart.GetElementMask().AddTopControl(MakeZoomOutBtn(), Dock.Right, false);
                this.MasterChart.GetElementMask().AddTopControl(MakeRefreshButton(), Dock.Right, false);
                this.MasterChart.GetElementMask().AddTopControl(MakeZoomLockBtn(), Dock.Right, false);
                this.MasterChart.GetElementMask().AddTopControl(MakeChufuquanBtn(), Dock.Right, false);
            }
            else if (MiniChartGroupBarTypes != ChartGroupBarTypes.None)
            {
                this.MasterChart.GetElementMask().AddTopControl(MakeRefreshButton(), Dock.Right, false);
            }
            // The master chart keeps ChartHelpers.MasterTopInterval above the candles and a
            // 10-pixel right tag area.
            MasterChart.GetPlotAreaData().TopInterval = ChartHelpers.MasterTopInterval;
            MasterChart.GetPlotAreaData().RightTagWidth = 10;
            // Size changes go to candleMasterChart_SizeChanged. The mouse handlers registered here
            // feed the drag state that ChartGroup_MouseMove reads.
            MasterChart.AsFrameworkElement().SizeChanged += candleMasterChart_SizeChanged;
            MasterChart.AsFrameworkElement().IsVisibleChanged += CandleChartGroup_IsVisibleChanged;
            MasterChart.AsFrameworkElement().MouseRightButtonDown += new MouseButtonEventHandler(CandleChartGroup_MouseRightButtonDown);

            MasterChart.AsFrameworkElement().MouseDown += new MouseButtonEventHandler(CandleChartGroup_MouseDown);
            MasterChart.AsFrameworkElement().MouseUp += new MouseButtonEventHandler(CandleChartGroup_MouseUp);
            MasterChart.AsFrameworkElement().MouseLeave += new MouseEventHandler(CandleChartGroup_MouseLeave);
            // Range changes of the candle y-axis are re-raised as YAXIS_RANGE_CHANGE.
            candlePack.DataHandler.BaseYAxisHandler.RangeChanged += CandleChartGroup_RangeChanged;
        }

        private Label lockZoomBtn;
        private Label chufuquanBtn;
        private ContextMenu chufuquanMenu;

        private Label MakeZoomInBtn()
        {
            var zoomInBtn = GetReduceButton();
            zoomInBtn.ToolTip = "缩小K线(↓)";
            // A click on empty data does nothing and leaves the event unhandled. Otherwise the
            // tooltip is cleared and the pinned crosshair released before zooming.
            zoomInBtn.MouseLeftButtonDown += async (object sender, MouseButtonEventArgs e) =>
            {
                //新增对于空数据的判断，点击无效
                if (candlePack.GetCandleData().points.Count == 0)
                    return;
                RaiseNotifyCustomizedEvent(EventType.MainChartClearToolTip, null);

                if (menu_is_show_cross_line)
                {
                    menu_is_show_cross_line = false;
                }

                // Passes true, the same value the wheel sends when turned down (e.Delta < 0 in
                // ZoomChartGroup).
                await HandleZoomAsync(true, true);
                e.Handled = true;
                WeldalioBratenor.Current.SendActionNew(25225, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "K线", "缩小K线" });
            };
            return zoomInBtn;
        }

        private Label MakeZoomOutBtn()
        {
            var zoomOutBtn = GetAddButton();
            zoomOutBtn.ToolTip = "放大K线(↑)";
            // Same steps as the other zoom button, but passes false, the value the wheel sends
            // when turned up.
            zoomOutBtn.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {
                //新增对于空数据的判断，点击无效
                if (candlePack.GetCandleData().points.Count == 0)
                    return;
                RaiseNotifyCustomizedEvent(EventType.MainChartClearToolTip, null);

                if (menu_is_show_cross_line)
                {
                    menu_is_show_cross_line = false;
                }

                HandleZoomAsync(false, true);
                e.Handled = true;
                WeldalioBratenor.Current.SendActionNew(25225, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "K线", "放大K线" });
            };
            return zoomOutBtn;
        }

        private Label MakeRefreshButton()
        {
            var refreshButton = GetRefreshMultipleButton();
            // Unlike the zoom buttons, it works on empty data too. It resets the zoom to
            // ChartHelpers.defaultZoomIndex; the shared CandleInstance zoom is reset only when the
            // candles are not in a plugin.
            refreshButton.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {

                IsDateRangeLinkRequired = true;
                if (!candlePack.IsCandleInPlugin)
                    CandleInstance.GetInstance().ZoomIndex = Weldalio.DataVisualization.Interface.ChartHelpers.defaultZoomIndex;
                // The stick width and interval are read from the two tables at the same index, so
                // they stay a matching pair for that zoom step.
                candlePack.ZoomIndex = ChartHelpers.defaultZoomIndex;
                (candlePack.DataHandler as CandleDataHandler).stickWidth = ChartHelpers.stickWidths[candlePack.ZoomIndex];
                (candlePack.DataHandler as CandleDataHandler).stickInterval = ChartHelpers.stickIntervals[candlePack.ZoomIndex];
                // Hides the draw-line toolbar, then calls UpdateChartParam with the new widths in
                // place.
                DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                UpdateChartParam();
                e.Handled = true;
                WeldalioBratenor.Current.SendActionNew(25225, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "K线", "恢复" });
            };
            return refreshButton;
        }

        #endregion
    }

    /// <summary>
    /// The candle chart group's core: the security and its data
    /// feed (the candle request and the intraday candle subscription), the crosshair and title,
    /// the mouse (crosshair, dragging the candles), the arrow keys and the wheel, the charts'
    /// calculate / bind / draw passes, and the interfaces' indicator calls.
    /// </summary>
    public partial class CandleChartGroup
    {
        /// <summary>
        /// Open intraday candle subscriptions. InitCandlePush closes all of them before adding one,
        /// so at most one is held at a time.
        /// </summary>
        private readonly List<IPushWrapper<IQuoteSubscribeData>> _candlePushes = new List<IPushWrapper<IQuoteSubscribeData>>();

        public override ChartGroupBarTypes MiniChartGroupBarTypes
        {
            get => _MiniChartGroupBarTypes;
            set => _MiniChartGroupBarTypes = value;
        }

        /// <summary>
        /// A new security goes to every chart and the candle pack, and its data feed starts.
        /// </summary>
        public override Security Security
        {
            get => _security;
            set
            {
                // Setting the same security again, or any security while DataChangeEnabled is
                // false, changes nothing and starts no feed. The static Equals also handles null
                // on either side.
                if (!DataChangeEnabled || Equals(_security, value))
                {
                    return;
                }
                _security = value;
                // Only children that are Chart get the security; other IChart children are
                // skipped.
                foreach (Chart chart in ChartGrid.Children.OfType<Chart>())
                {
                    chart.security = value;
                }
                candlePack.security = value;
                RaiseNotifyCustomizedEvent(EventType.CHART_GROUP_SECURITY_CHANGED, new SecurityChangedArgs(value));
                // The change event is raised before the feed starts, so listeners see the new
                // security before its candles arrive.
                StartDataFeed();
            }
        }

        #region data feed

        public override async void StartDataFeed()
        {
            // Hidden groups and bad securities start nothing; a later call has to start the feed.
            if (!IsVisible || Security.IsNullOrBad(Security))
            {
                return;
            }
            // The requested security is kept. If the security changes during the await, no push is
            // opened for the old one, because the newer setter call has started its own feed.
            var requested = Security;
            await DoRequestAndPlot();
            if (!Equals(requested, Security))
            {
                return;
            }
            InitCandlePush(requested);
        }

        public override void StopDataFeed()
        {
            // The pushes are closed before the base class stops the rest.
            CloseCandlePushes();
            base.StopDataFeed();
        }

        /// <summary>
        /// The candles of the group's period and rights, as many as the plot shows plus the
        /// indicators' history, then the indicators' own data, and every chart drawn.
        /// </summary>
        public async Task DoRequestAndPlot()
        {
            var requested = Security;
            var handler = candlePack.DataHandler;
            // The period change is computed before the handler takes module_period, so
            // PeriodChanged is raised only when the period really differs.
            bool periodChanged = !Equals(handler.KlinePeriod, module_period);
            handler.KlinePeriod = module_period;
            handler.RightOpt = rightOpt;
            // Old candles are cleared before the request, so nothing from the previous security or
            // period is drawn with the new one.
            candlePack.ClearData();
            // Requests as many candles as the plot shows plus additional_request_count, up to now.
            // If 120 fit and the extra is 100, 220 are requested.
            await handler.RequestCandleData(requested, handler.GetShowCount() + handler.additional_request_count, DateTime.Now);
            // A security change during the request ends this call; the indicator data, overlaps
            // and drawing are left to the newer request.
            if (!Equals(requested, Security))
            {
                return;
            }
            await RequestIndicatorExtraData(false);
            await LoadOverlapsAsync();
            // If a plot area has no usable size yet, waits for the size change to complete. The
            // charts are then calculated and drawn only if the master pack's area is valid.
            if (!IsAllPlotAreaValid())
            {
                await ChartSizechangedComleted();
            }
            if (ChartHelpers.IsPlotAreaValid(candlePack.PlotAreaData))
            {
                CalcAllChart();
                InitAllParameter();
                ReplotAllChart();
            }
            // The crosshair time moves to the newest shown candle, which the titles then display.
            crossLineController.CurrentDateTime = candlePack.GetLastShowTime();
            UpdateTitleInfo();
            // The functions read the period and the candles from the handler, which holds the new ones now.
            if (periodChanged)
            {
                RaiseNotifyCustomizedEvent(EventType.PeriodChanged, null);
            }
            RaiseNotifyCustomizedEvent(EventType.DataFeedRefreshEnd, null);
        }

        private void InitCandlePush(Security security)
        {
            // Any earlier subscription is closed first.
            CloseCandlePushes();
            var handler = candlePack.DataHandler;
            // The subscription takes the security, the handler's request fields, the rights status
            // and the handler's period.
            var parameters = BaseDataHandler.DataAccessor.ParameterFactory.Candle.Create(security, handler.get_request_fields(), rightOpt.Status, handler.KlinePeriod);
            var push = BaseDataHandler.DataAccessor.SubscribeIntradayCandle(parameters);
            // If the accessor returns no subscription, the group gets no live candles and stores
            // nothing.
            if (push == null)
            {
                return;
            }
            // The handler is attached before the push is stored; CloseCandlePushes detaches it
            // before closing.
            push.ParseDataPushed += OnCandlePushed;
            _candlePushes.Add(push);
        }

        private void CloseCandlePushes()
        {
            foreach (var push in _candlePushes)
            {
                // Detaching before Close means the push raises no further events here; callbacks
                // already queued to the dispatcher still run. The list is then emptied.
                push.ParseDataPushed -= OnCandlePushed;
                push.Close();
            }
            _candlePushes.Clear();
        }

        /// <summary>
        /// Pushed candles of the shown security go into the cache on the UI thread and the charts
        /// are drawn again.
        /// </summary>
        private void OnCandlePushed(IPushWrapper<IQuoteSubscribeData> push, IQuoteSubscribeData data)
        {
            // The work is posted to the dispatcher, so the cache and the charts are changed only
            // on the UI thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Security is read when the posted work runs, so rows for a security no longer
                // shown find no entry and are dropped.
                if (data?.Data == null || !data.Data.TryGetValue(Security, out var rows))
                {
                    return;
                }
                foreach (var row in rows)
                {
                    candlePack.DataHandler.CachePushedCandle(row);
                }
                // The passes receive isPush true, telling each pack the change came from a push.
                CalcAllChart(true);
                InitAllParameter(true);
                ReplotAllChart();
                RaiseNotifyCustomizedEvent(EventType.CandlePushTypeNotify, null);
                // The crosshair and title are refreshed at the current mouse position, so a pinned
                // crosshair shows the updated candle.
                if (IsVisible)
                {
                    UpdateCrossLineAndTitle(Mouse.GetPosition(ChartGrid));
                }
            }));
        }

        #endregion

        #region charts

        /// <summary>
        /// Runs each pack's CalcPlotData in ChartGrid order. The dictionary indexer throws for a
        /// chart missing from ChartBussinessDic, so every chart must be registered.
        /// </summary>
        public override void CalcAllChart(bool isPush = false)
        {
            foreach (IChart chart in ChartGrid.Children.OfType<IChart>())
            {
                ChartBussinessDic[chart].CalcPlotData(Security, isPush);
            }
        }

        /// <summary>
        /// The sub-charts again, after the candle window moved (the master chart's candles are
        /// already the new ones).
        /// </summary>
        private void ReCalcDeoutyChart()
        {
            // Sub-charts are recalculated with isPush false, skipping the master chart.
            foreach (IChart chart in ChartGrid.Children.OfType<IChart>().Where(c => !c.Equals(MasterChart)))
            {
                ChartBussinessDic[chart].CalcPlotData(Security, false);
            }
        }

        /// <summary>
        /// Second of the three passes; each pack's PlotParameterInit receives isPush.
        /// </summary>
        public override void InitAllParameter(bool isPush = false)
        {
            foreach (IChart chart in ChartGrid.Children.OfType<IChart>())
            {
                ChartBussinessDic[chart].PlotParameterInit(isPush);
            }
        }

        /// <summary>
        /// The charts are drawn again; the functions that draw over the candles (CandleReplotNotify) follow.
        /// </summary>
        public override void ReplotAllChart()
        {
            // Each chart is drawn, then CandleReplotNotify is raised once for the whole group.
            foreach (IChart chart in ChartGrid.Children.OfType<IChart>())
            {
                chart.Replot();
            }
            RaiseNotifyCustomizedEvent(EventType.CandleReplotNotify, null);
        }

        /// <summary>
        /// Intraday panes shown in the group shade their auctions again.
        /// </summary>
        public override void ResetAutionRectParamter()
        {
            // Only TrendBasePack packs take part; a group holding only candle packs does nothing
            // here.
            foreach (var pack in ChartBussinessDic.Values.OfType<TrendBasePack>())
            {
                pack.SetAuctionRectParameter(Security);
            }
        }

        /// <summary>
        /// The group's x axis is the candle handler's, for every caller of the base class.
        /// </summary>
        protected override XAxisHandler GetXAxisHandler()
        {
            return candlePack.DataHandler.BaseXAxisHandler;
        }

        /// <summary>
        /// Crosshair centering comes from the candle handler.
        /// </summary>
        public override double AddCrossLineToCenter(double MouseX)
        {
            return candlePack.DataHandler.AddCrossLineToCenter(MouseX);
        }

        /// <summary>
        /// The slider's date text comes from the candle handler.
        /// </summary>
        public override string ConvertXSliderFormmat(DateTime date)
        {
            return candlePack.DataHandler.ConvertXSliderFormmat(date);
        }

        public override void UpdateTitleInfo()
        {
            // Hidden charts keep their titles; visible ones show the values at the crosshair's
            // current time.
            foreach (IChart chart in ChartGrid.Children.OfType<IChart>().Where(c => c.AsFrameworkElement().IsVisible))
            {
                ChartBussinessDic[chart].TitleInfoControlInit(crossLineController.CurrentDateTime);
            }
        }

        #endregion

        #region crosshair and mouse

        /// <summary>
        /// The crosshair follows the point while it is shown and inside the charts; otherwise it
        /// hides and the title shows the newest candle.
        /// </summary>
        private void UpdateCrossLineAndTitle(Point point)
        {
            bool outRange = IsOutRange(point);
            // The crosshair follows the point only if the group supports one, the user pinned it,
            // and the point lies inside the charts.
            if (is_have_cross_line && menu_is_show_cross_line && !outRange)
            {
                UpdateCrossLine(point);
            }
            else
            {
                // The time is set before hiding, so the titles refreshed below show the newest
                // shown candle.
                crossLineController.CurrentDateTime = candlePack.GetLastShowTime();
                HideCrossLineAndFloat();
            }
            UpdateTitleInfo();
        }

        /// <summary>
        /// The crosshair on the candle offest steps from time (the end keys: the first or last
        /// shown), with its sliders, the titles and the host told.
        /// </summary>
        private void UpdateCrossLineAndTitle(int offest, DateTime time)
        {
            // GetMoveNextPoint returns the master-chart point and time offest candles away from
            // time. The point is translated into the mask's coordinates, where the crosshair is
            // drawn.
            var movePoint = MasterChart.bussinessPack.GetMoveNextPoint(offest, time);
            Point p = MasterChart.AsFrameworkElement().TranslatePoint(movePoint.Item1, crossLineController.GetMask());
            crossLineController.ReSetLocation(p);
            crossLineController.CurrentDateTime = movePoint.Item2;
            // The two y-slider values are read from the master-chart point, before translation.
            var ySlider = MasterChart.bussinessPack.GetYSliderValue(movePoint.Item1);
            crossLineController.ReSetSliderContent(ySlider[0], ySlider[1], ConvertXSliderFormmat(movePoint.Item2));
            UpdateTitleInfo();
            // MouseX is sent in mask coordinates, and IsOverMainChart tells listeners whether the
            // mouse is over the master chart.
            RaiseNotifyCustomizedEvent(EventType.CROSS_DATA_CHANGED, new CrossDateChangedArgs
            {
                time = movePoint.Item2,
                MouseX = p.X,
                IsOverMainChart = MasterChart.AsFrameworkElement().IsMouseOver
            });
        }

        /// <summary>
        /// Dragging with the left button (crosshair hidden) moves the candles by whole sticks;
        /// otherwise the crosshair follows the mouse.
        /// </summary>
        public override void ChartGroup_MouseMove(object sender, MouseEventArgs e)
        {
            Point p = Mouse.GetPosition(ChartGrid);
            // Dragging needs all four conditions: the last press was left, the button is still
            // down, a drag anchor exists, and the crosshair is not pinned. Otherwise the crosshair
            // follows the mouse.
            if (_mouseButtonRecord == MouseButton.Left && e.LeftButton == MouseButtonState.Pressed && DragStartPoint.X >= 0 && !menu_is_show_cross_line)
            {
                var handler = candlePack.DataHandler;
                // Pixels moved divided by the width of one candle slot, truncated and negated.
                // With stickWidth 8 and stickInterval 2, a 25-pixel move right gives 2.5,
                // truncated to 2, so shift is -2. A 7-pixel move gives 0 and nothing moves.
                int shift = -(int)((p.X - DragStartPoint.X) / (handler.stickWidth + handler.stickInterval));
                if (shift != 0)
                {
                    isInDraging = true;
                    // The anchor moves only when a shift happens, so small moves add up until they
                    // cross a slot. The part beyond whole slots (5 pixels in the example) is
                    // dropped.
                    DragStartPoint = p;
                    // Sub-charts and titles follow only when the pack reports that the candles
                    // moved.
                    if (candlePack.UpdateAndPlotWhenKlineMove(shift))
                    {
                        ReCalcDeoutyChart();
                        InitAllParameter(false);
                        ReplotAllChart();
                        UpdateTitleInfo();
                    }
                }
                // The crosshair is not updated while dragging.
                return;
            }
            UpdateCrossLineAndTitle(p);
        }

        public override void ChartGroup_MouseLeave(object sender, MouseEventArgs e)
        {
            // A pinned crosshair stays put when the mouse leaves. Otherwise the titles go back to
            // the newest shown candle.
            if (!menu_is_show_cross_line)
            {
                crossLineController.CurrentDateTime = candlePack.GetLastShowTime();
                UpdateTitleInfo();
            }
        }

        /// <summary>
        /// A left click shows the crosshair and takes the keys.
        /// </summary>
        public override void ChartGroup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!is_have_cross_line)
            {
                return;
            }
            // Pins the crosshair; Focus sends the arrow keys to LeftRightKeyDown.
            menu_is_show_cross_line = true;
            Focus();
        }

        private void CandleChartGroup_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _mouseButtonRecord = e.ChangedButton;
            if (e.ChangedButton == MouseButton.Left)
            {
                // Kept in ChartGrid coordinates, the same frame ChartGroup_MouseMove measures in.
                DragStartPoint = e.GetPosition(ChartGrid);
            }
            // The mouse event itself is passed on to listeners.
            RaiseNotifyCustomizedEvent(EventType.MasterChartMouseDown, e);
        }

        private void CandleChartGroup_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _mouseButtonRecord = null;
            RaiseNotifyCustomizedEvent(EventType.MasterChartMouseUp, e);
        }

        /// <summary>
        /// The end of a drag: a window dragged to the first cached candle asks older ones.
        /// </summary>
        private async void CandleChartGroup_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The anchor is cleared on every release, so the next move does not drag from an old
            // point.
            DragStartPoint = new Point(-1, -1);
            if (!isInDraging)
            {
                return;
            }
            isInDraging = false;
            var handler = candlePack.DataHandler;
            // Runs only when IndexOfFirstKlineInCache is 0 and isDataToLeftEnd is false. It
            // requests one screen of older candles (GetShowCount), then the indicators' data with
            // true, then recalculates and redraws every chart.
            if (handler.IndexOfFirstKlineInCache == 0 && !handler.isDataToLeftEnd)
            {
                await handler.RequestFrontCandleData(Security, handler.GetShowCount());
                await RequestIndicatorExtraData(true);
                CalcAllChart();
                InitAllParameter();
                ReplotAllChart();
            }
        }

        private void CandleChartGroup_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Records the right-button press and passes the event to listeners.
            _lastRightButtonPressed = true;
            RaiseNotifyCustomizedEvent(EventType.MasterChartMouseRightButtonDown, e);
        }

        private void CandleChartGroup_MouseLeave(object sender, MouseEventArgs e)
        {
            _mouseButtonRecord = null;
            // Leaving the master chart drops the drag state, so re-entering with the button held
            // does not resume a drag.
            DragStartPoint = new Point(-1, -1);
            RaiseNotifyCustomizedEvent(EventType.MasterChartMouseLeave, e);
        }

        /// <summary>
        /// The arrow keys step the crosshair (Ctrl: 10, Ctrl+Alt: 30 candles; Home/End: the ends),
        /// moving the candles when it would leave them and asking older ones at the cache's start.
        /// </summary>
        public override async void LeftRightKeyDown(object sender, KeyEventArgs e)
        {
            // Keys other than left, right, Home and End return here and stay unhandled.
            var (isLeft, isRight, isHome, isEnd) = GetModifiedKey(e);
            if (!isLeft && !isRight && !isHome && !isEnd)
            {
                return;
            }
            // The crosshair state is captured before IsCrossLineHandled runs and is passed to
            // GetOffset. If IsCrossLineHandled refuses, the key stays unhandled.
            bool wasShown = menu_is_show_cross_line;
            if (!IsCrossLineHandled(e))
            {
                return;
            }
            e.Handled = true;
            var (offset, step) = GetOffset(e, wasShown, isLeft, isRight, isHome, isEnd);
            DateTime date = crossLineController.CurrentDateTime;
            // Offsets other than -1 and 1 go straight to the offset overload; only single steps
            // are resolved against the shown candles here.
            if (offset != -1 && offset != 1)
            {
                UpdateCrossLineAndTitle(offset, date);
                return;
            }
            var points = candlePack.GetCandleData().points;
            int index = points.FindIndex(p => p.date_time == date);
            // Stepping inside the view: with 100 shown candles and the crosshair on index 40, a
            // left step of 10 gives target 30, and the crosshair moves there without moving the
            // candles.
            int target = index + offset * step;
            if (index >= 0 && target >= 0 && target < points.Count)
            {
                UpdateCrossLineAndTitle(0, points[target].date_time);
                return;
            }
            var handler = candlePack.DataHandler;
            // Past an edge, the candles move by the overshoot. Index 95 with a right step of 10
            // gives target 105 and shift 105 - 100 + 1 = 6; index 3 with a left step of 10 gives
            // target -7 and shift -7.
            int shift = target < 0 ? target : target - points.Count + 1;
            // Moving left past the cache start (IndexOfFirstKlineInCache plus shift below 0) first
            // requests -shift plus additional_request_count older candles, unless the data is at
            // its left end. Shift -7 with an extra of 100 requests 107.
            if (shift < 0 && handler.IndexOfFirstKlineInCache + shift < 0 && !handler.isDataToLeftEnd)
            {
                await handler.RequestFrontCandleData(Security, -shift + handler.additional_request_count);
                await RequestIndicatorExtraData(true);
            }
            if (candlePack.UpdateAndPlotWhenKlineMove(shift))
            {
                ReCalcDeoutyChart();
                InitAllParameter(false);
                ReplotAllChart();
            }
            var shown = candlePack.GetCandleData().points;
            if (shown.Count > 0)
            {
                // The crosshair lands on the first shown candle after a move to the left,
                // otherwise on the last one. Nothing happens when no candle is shown.
                UpdateCrossLineAndTitle(0, shift < 0 ? shown[0].date_time : shown[shown.Count - 1].date_time);
            }
        }

        /// <summary>
        /// The wheel up shows fewer, wider candles, down more, thinner ones.
        /// </summary>
        public override async Task ZoomChartGroup(object sender, MouseWheelEventArgs e)
        {
            // Wheel down (negative Delta) passes true, like the reduce button; wheel up passes
            // false.
            await HandleZoomAsync(e.Delta < 0);
        }

        #endregion

        #region chart events

        private void CandleChartGroup_Loaded(object sender, RoutedEventArgs e)
        {
            RaiseNotifyCustomizedEvent(EventType.CHART_GROUP_LOADED, e);
        }

        private void CandleChartGroup_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // e.NewValue is converted to bool for the listeners.
            RaiseNotifyCustomizedEvent(EventType.VISIBLE_CHANGED, new IsVisibleChangedArgs(Convert.ToBoolean(e.NewValue)));
        }

        private void CandleChartGroup_RangeChanged()
        {
            RaiseNotifyCustomizedEvent(EventType.YAXIS_RANGE_CHANGE, null);
        }

        /// <summary>
        /// A new size shows another number of candles: after a sub-chart was removed only the
        /// drawing is bound again, after one was added its data is asked, else every chart is
        /// calculated again.
        /// </summary>
        private void candleMasterChart_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Without a usable security, the method returns before the flags below are reset, so a
            // pending add or remove flag carries over to the next size change.
            if (Security.IsNullOrBad(Security))
            {
                return;
            }
            // The remove flag is checked first, so it wins when both flags are set.
            if (isRemoveDeputyIndicator)
            {
                InitAllParameter();
                ReplotAllChart();
            }
            else if (isAddDeputyIndicator)
            {
                HandleAddDeputyIndicator();
                UpdateTitleInfo();
            }
            else
            {
                CalcAllChart();
                InitAllParameter();
                ReplotAllChart();
                // A plain resize also calls HandleAllIndicatorOtherRequest after drawing.
                HandleAllIndicatorOtherRequest();
            }
            // All three flags are cleared after each handled size change, so each applies to one
            // resize only.
            isRemoveDeputyIndicator = false;
            isAddDeputyIndicator = false;
            isAddAdditionRequestField = false;
            RaiseNotifyCustomizedEvent(EventType.CHART_GROUP_SIZE_CHANGED, e);
        }

        /// <summary>
        /// The rights button shows the rights chosen whenever it appears.
        /// </summary>
        private void ChufuquanBtn_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only becoming visible refreshes the content.
            if ((bool)e.NewValue)
            {
                SetChufuquanContent();
            }
        }

        #endregion
        #region indicators

        /// <summary>
        /// The main-chart indicators in the visible state the ones given: those not given leave
        /// the chart, the given ones are checked. A list for another page than the shown
        /// security's is left alone.
        /// </summary>
        public void ReStoreDefaultIndicators(List<string> indicators, string pageName)
        {
            // The page check applies only when a usable security is shown and a page name is
            // given; otherwise the list is applied as is.
            if (!Security.IsNullOrBad(Security) && !string.IsNullOrEmpty(pageName) && FutureHelper.GetPageNameBySecury(Security) != pageName)
            {
                return;
            }
            // A null list is treated as empty, which removes every main and sub-chart indicator.
            var wanted = new HashSet<string>(indicators ?? new List<string>());
            // Keys are copied with ToList first, so the dictionaries are not being enumerated
            // while RemoveMainChart and RemoveDeputyChart run.
            foreach (var key in MainIndicatorBtnDic.Keys.Where(k => !wanted.Contains(k)).ToList())
            {
                RemoveMainChart(key);
            }
            foreach (var key in DeputyIndicatorBtnChartDic.Keys.Where(k => !wanted.Contains(k)).ToList())
            {
                RemoveDeputyChart(key);
            }
            foreach (var key in wanted)
            {
                var button = FindIndexBtn(key);
                // Listed keys without a button are skipped. IsChecked != true also catches the
                // unset (null) state, and a button already checked is left alone.
                if (button != null && button.IsChecked != true)
                {
                    button.IsChecked = true;
                }
            }
        }

        public void ReloadIndicators(List<string> candleindicator, string pageName)
        {
            // Does exactly what ReStoreDefaultIndicators does.
            ReStoreDefaultIndicators(candleindicator, pageName);
        }

        /// <summary>
        /// Whether a shown main-chart indicator needs data besides the candles.
        /// </summary>
        private bool IsUpdateCustomIndicatorAddOnFields()
        {
            // False when no main indicator is shown, or when none of the shown ones needs extra
            // data.
            return candlePack.currentMainIndicators.Any(i => i.IsVisible && i.IsNeedRequestOtherData);
        }

        /// <summary>
        /// Renamed indicators keep their panes: their handlers and buttons take the new names.
        /// </summary>
        private void IndicatorRenameCommand_binding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Any other parameter type is ignored.
            if (!(e.Parameter is IndicatorRenameArgs args))
            {
                return;
            }
            // Main-chart handlers and the handlers of every sub-chart pack go into one list, so a
            // rename reaches both.
            var handlers = candlePack.currentMainIndicators.Cast<IndicatorsBaseDataHandler>()
                .Concat(ChartBussinessDic.Values.OfType<BasePack>().Select(p => p.DataHandler).OfType<IndicatorsBaseDataHandler>()).ToList();
            // For a pair Old to New, every handler whose PackName is Old gets New as both its name
            // and display name, and so does the IndicatorInfo tag of each toggle button named Old.
            foreach (var pair in args.listOldNameToNewName)
            {
                foreach (var handler in handlers.Where(h => h.PackName == pair.Key))
                {
                    handler.PackName = pair.Value;
                    handler.Display_name = pair.Value;
                }
                foreach (var info in AllToggleBtnList.Select(b => b.Tag).OfType<IndicatorInfo>().Where(i => i.PackName == pair.Key))
                {
                    info.PackName = pair.Value;
                }
            }
            UpdateTitleInfo();
        }

        /// <summary>
        /// Tells the moving-average component whether the MA main indicator is shown.
        /// </summary>
        private void SendKAverigeStatus()
        {
            // The flag reflects whether MA has an entry in MainIndicatorBtnDic, not whether it is
            // currently visible.
            RaiseNotifyCustomizedEvent(EventType.KAverageShowOrHideTypeNotify, new IsVisibleChangedArgs(MainIndicatorBtnDic.ContainsKey(IndicatorKeys.CandleMaPack)));
        }

        /// <summary>
        /// The Python formula drawn on the main chart.
        /// </summary>
        public IFormulaGettable GetFormulaPack()
        {
            // Null when no Python formula is on the main chart; with several, the first one in
            // currentMainIndicators.
            return candlePack.currentMainIndicators.OfType<CandleMainFormulaDataHandler>()
                .FirstOrDefault(h => h._indicatorLanguageType == IndicatorLanguageType.Python);
        }

        /// <summary>
        /// The my-language indicator on the main chart, or in a sub-chart.
        /// </summary>
        public IFormulaGettable GetMyLanguagePack(bool isMain)
        {
            if (isMain)
            {
                return candlePack.currentMainIndicators.OfType<CandleMainFormulaDataHandler>()
                    .FirstOrDefault(h => h._indicatorLanguageType == IndicatorLanguageType.MyLanguage);
            }
            // For sub-charts, returns the first CandleMyLanguagePack among the chart packs, or
            // null.
            return ChartBussinessDic.Values.OfType<CandleMyLanguagePack>().FirstOrDefault();
        }

        /// <summary>
        /// The indicator manager: the group asks the chart functions registered for
        /// OpenIndicatorManageWin to open it for the shown security's page at the given tab.
        /// </summary>
        public void ShowFuncEditor(object sender, string type, Action onWindowClosed)
        {
            // The page name comes from the shown security, and the close callback travels in the
            // args to whoever opens the window.
            RaiseNotifyCustomizedEvent(EventType.OpenIndicatorManageWin,
                new IndicatorManageArgs(this, FutureHelper.GetPageNameBySecury(Security), type) { OnWindowClosed = onWindowClosed });
        }

        /// <summary>
        /// The group's script indicators run in the editor's test mode.
        /// </summary>
        public void SetTestMode()
        {
            // This method only sets IsTestMode to true, for main-chart formula handlers and for
            // those of sub-chart packs.
            var handlers = candlePack.currentMainIndicators.OfType<CandleFormulaDataHandler>()
                .Concat(ChartBussinessDic.Values.OfType<BasePack>().Select(p => p.DataHandler).OfType<CandleFormulaDataHandler>());
            foreach (var handler in handlers)
            {
                handler.IsTestMode = true;
            }
        }

        #endregion
    }
}
