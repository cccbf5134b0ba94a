using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Authentication;
using System.Threading;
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
        private MouseButton? _mouseButtonRecord;
        private CancellationTokenSource _cts;
        private ChartGroupBarTypes _MiniChartGroupBarTypes;
        private Point _startPoint;
        private Point _endPoint;
        private Point _measureDistancestartPlotPoint;
        private bool _lastRightButtonPressed;
        private bool _mouseDownInComponent;
        private bool _isMeasureDistanceState;
        private string _componentId;
        private bool _disposed;

        public int YAxisRow
        {
            get { return _yAxisRow; }
            set
            {
                _yAxisRow = value;
                candlePack.YAxisRow = _yAxisRow;
            }
        }

        public CandlePack candlePack = new CandlePack(IndicatorKeys.CandlePack);
        private readonly List<DataPushJob> CandlePushJobList = new List<DataPushJob>();
        private readonly Dictionary<Security, DataPushJob> OverlapPushJobDic = new Dictionary<Security, DataPushJob>();
        public RightArgs rightOpt = new RightArgs() { Status = default, IsVolumeExclude = false };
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

        public CandleChartGroup(ViewableModule parent_module = null) : base(parent_module)
        {
            Child = ContentGrid;
            IsShowIndicatorManage = true;

            Loaded += CandleChartGroup_Loaded;
            ChartGridAndMaskParent.MouseLeftButtonUp += new MouseButtonEventHandler(CandleChartGroup_MouseLeftButtonUp);

            IndicatorControl.IndexManagerBtn.Visibility = Visibility.Visible;
            IndicatorControl.ShowPacksEventHandler += ShowPackList;
            IndicatorControl.OnUserActionHandler += UserActionHandler;
            IndicatorControl.IndexManagerBtn.Click += (object sender, RoutedEventArgs e) =>
            {
                if (IndicatorControl.IndexManagerBtn.IsVisible)
                {
                    ShowFuncEditor(null, "", () => { IndicatorControl.RefreshCombinationPanel(); });
                }
            };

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
                    ConsoleCommands.OpenQuotePageRightPageCommand.command.Execute(args, System.Windows.Application.Current.MainWindow);
                    _isIndexEditPageOpened = true;
                }
            };

            (candlePack.DataHandler as CandleDataHandler).OnXAxisSessionDataChanged += CandleChartGroup_OnXAxisSessionDataChanged;


            AggregatorInstance.EventAggregator.Subscribe<CandleReplotEvent>(CandleConfigChanged);

            ConsoleCommands.IndicatorRenameCommand.command_binding.Executed += IndicatorRenameCommand_binding_Executed;
            if (!IsMiniChart)
            {
                ConsoleCommands.IndicatorOperationCommand.command_binding.Executed += IndicatorOperationCommand_binding_Executed;
            }

            Weldalio.Sdk.RightManager.instance.notifyrightchanged += (object sender, Weldalio.Core.RightArgs right) =>
            {
                if (IsVisible)
                    RestartDataFeed();
            };
            candlePack.PropertyChanged += OnPropertyChanged;

            CurrentStrategyContext.StrategyIdChanged += OnStrategyIdChanged;
            Singleton<PineScriptManagerImpl>.GetInstance().ScriptChanged += OnScriptChanged;
        }

        private void OnScriptChanged(object sender, PineScriptChangedEventArgs e)
        {
            // Charts that are not visible ignore script changes, so a hidden chart can keep
            // results from the previous script.
            if (!IsVisible)
                return;
            if (e.PineScript == null)
                return;
            if (e.ChangeType == PineScriptChangeType.Updated)
            {
                //主图部分
                foreach (var item in candlePack.currentMainIndicators)
                {
                    if (item is CandleFormulaDataHandler indicatorDataHandler)
                    {
                        if (indicatorDataHandler.PackKey == e.PineScript.ID ||
                            indicatorDataHandler.PackKey == e.PineScript.Name)
                        {
                            // Emptying the cached code makes the handler reload the changed script
                            // before it recalculates; hidden handlers are only reset here and
                            // recalculate when shown again.
                            indicatorDataHandler.pythonCode = "";
                            if (indicatorDataHandler.IsVisible)
                            {
                                indicatorDataHandler.ClearData();
                                // The feed is stopped and started again so the recalculation runs
                                // on a fresh subscription rather than on data gathered under the
                                // old script.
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
                    // ChartBussinessDic must hold an entry for every child of ChartGrid, otherwise
                    // this lookup throws KeyNotFoundException.
                    if (ChartBussinessDic[item] is CandlePineScriptPack pack)
                    {
                        if (pack.DataHandler is CandleFormulaDataHandler indicatorDataHandler)
                        {
                            if (indicatorDataHandler.PackKey == e.PineScript.ID ||
                            indicatorDataHandler.PackKey == e.PineScript.Name)
                            {
                                // On the secondary charts the code is reset on the pack itself,
                                // and the pack clears and recalculates its own data.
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
        private void OnStrategyIdChanged(string newStrategyId)
        {
            // Nothing is recalculated until a valid security is loaded.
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

            // The ini file is read back only when the helper reports an add or a remove; any other
            // result leaves the chart unchanged.
            var addIndicatorResult = IndicatorUpdateHelper.UpdateIndicatorList(param.IndicatorId, param.PineScript?.Name,
                param.PineScript, param.IsAdd, param.PageName);
            if (addIndicatorResult == IndicatorUpdateHelper.UpdateResult.AddSuccess ||
                addIndicatorResult == IndicatorUpdateHelper.UpdateResult.RemoveSuccess)
            {

                // The layout is stored per user under users/<user>/index_setting/index_show.ini,
                // relative to the application folder.
                string indicatorFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"users",
                    Helpers.GetCurUserName(), @"index_setting", @"index_show.ini");
                if (File.Exists(indicatorFilePath))
                {
                    // The "Candle" key of the page section holds the comma-separated indicator
                    // list; when no page name is given the SHSZ section is used. Empty entries are
                    // dropped, so ",," adds nothing to the list.
                    List<string> usingIndicatorList = ini_file.GetPrivateProfileString(
                            WeldalioHelper.ParseIniFile(indicatorFilePath,
                                WeldalioHelper.ParseIniFlag.FileName_WithoutPath |
                                WeldalioHelper.ParseIniFlag.FileName_WithoutExtention), param.PageName ?? QuotationLayoutKeys.SHSZ, $@"Candle",
                            string.Empty)
                        .Split(CommaSeparator, StringSplitOptions.RemoveEmptyEntries).ToList();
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
                CalcAllChart(false);
                this.InitAllParameter(false);
                this.ReplotAllChart();
                UpdateTitleInfo();
            }
        }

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

        private readonly Dictionary<string, bool> _indicatorVisibilityCache = new Dictionary<string, bool>();

        private void IndicatorVisibilityChanged(string indicatorKey, IndicatorVisibilityArgs args)
        {
            // The requested state is recorded even when no matching button is found below, so the
            // cache can hold keys that are not on the chart.
            if (_indicatorVisibilityCache.ContainsKey(indicatorKey))
            {
                _indicatorVisibilityCache[indicatorKey] = args.IsVisible;
            }
            else
            {
                _indicatorVisibilityCache.Add(indicatorKey, args.IsVisible);
            }
            var script = Singleton<PineScriptManagerImpl>.GetInstance().GetScriptByID(indicatorKey);
            CandleIndicatorsBaseDataHandler ihd;
            // The key is tried first as given and then as the ID of a script, so a call made with
            // a script name still finds the button keyed by that script's ID.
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
            // Work is done only when the state really changes; hiding a hidden indicator or
            // showing a visible one does nothing.
            if (!args.IsVisible && basehd.IsVisible)
            {
                basehd.ClearData();
                ihd = basehd as CandleIndicatorsBaseDataHandler;
                // Formula handlers remove their own visuals; other handlers move each plotter to
                // the foreground layer instead.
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
                // The MA indicator also drives the MA title and tags, so those are told to hide
                // together with it.
                if (indicatorKey.Equals(IndicatorKeys.CandleMaPack))
                {
                    BoolArgs boolArgs = new BoolArgs(false);
                    RaiseNotifyCustomizedEvent(EventType.UpdateCandleMaTtitle, boolArgs);
                    RaiseNotifyCustomizedEvent(EventType.UpdateCandleMaTags, boolArgs);
                }
            }
            else if (args.IsVisible && !basehd.IsVisible)
            {
                // The script type is looked up by script ID when a script exists, otherwise by the
                // key that was passed in.
                bool isPython = system_variable_instance.instance.IsPythonPack(script != null ? script.ID : indicatorKey);
                bool isWeldalioLanguage = system_variable_instance.instance.IsMyLanguagePack(script != null ? script.ID : indicatorKey);
                bool isPineScript = system_variable_instance.instance.IsPineScriptPack(script != null ? script.ID : indicatorKey);
                bool isStrategyScript = system_variable_instance.instance.IsStrategyScriptPack(script != null ? script.ID : indicatorKey);
                bool isPatternScript = system_variable_instance.instance.IsPatternScriptPack(script != null ? script.ID : indicatorKey);
                ShowMainChart(indicatorKey, isPython, isWeldalioLanguage, isPineScript, true, isStrategyScript, isPatternScript);
                // Extra indicator data is requested only when a valid security is loaded.
                if (!Security.IsNullOrBad(Security))
                {
                    HandleAllIndicatorOtherRequest();
                }
            }
        }

        /// <summary>
        /// The right column starts at zero width and holds the chip-distribution panel;
        /// SetShowChipsWidget switches it between 0 and 175 pixels.
        /// </summary>
        private ColumnDefinition colunmRight = new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Pixel) };
        private Border brColunmRight = new Border
        {
            BorderThickness = new Thickness(1, 0, 0, 1),
            BorderBrush = Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.F3],
        };

        private void CandleChartGroup_OnXAxisSessionDataChanged(EventType type, EventArgs e)
        {
            this.RaiseNotifyCustomizedEvent(EventType.CandleChartGroupXAxisSessionDataChanged, null);
        }

        public void BTSCandleDateReply()
        {
            RaiseNotifyCustomizedEvent(EventType.OnNeedBts, null);
        }

        public override void InitializeLayout()
        {
            ChartGridAndMaskParent.ColumnDefinitions.Add(new ColumnDefinition());
            ChartGridAndMaskParent.ColumnDefinitions.Add(colunmRight);

            ChartGridAndMaskParent.Children.Add(ChartGrid);
            // The cross-line mask is added after ChartGrid, so it is drawn on top of the charts.
            if (is_have_cross_line == true)
            {
                ChartGridAndMaskParent.Children.Add(crossLineController.GetMask());
            }
            ContentGrid.Children.Add(ChartGridAndMaskParent);
            Grid.SetRow(ChartGridAndMaskParent, 0);
            ContentGrid.Children.Add(IndicatorControl);
            Grid.SetRow(IndicatorControl, 1);
            ContentGrid.RowDefinitions.Add(new RowDefinition());
            // Row 0 holds the charts and fills the remaining height; row 1 is the indicator bar,
            // fixed at 27 pixels.
            ContentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(27, GridUnitType.Pixel) });
            ChartGridAndMaskParent.Children.Add(brColunmRight);
            Grid.SetColumn(brColunmRight, 1);
        }

        /// <summary>
        /// Each call toggles the chip panel. The panel is built the first time it is needed. A
        /// width of exactly 175 pixels counts as open and closes it; anything else opens it.
        /// </summary>
        public override void SetShowChipsWidget()
        {
            brColunmRight.SetResourceReference(Border.BorderBrushProperty, Weldalio.UI.BrushKeys.F3);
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

            // If no chip control could be created, the panel stays closed and the shared open flag
            // is set to false.
            if (brColunmRight.Child == null || colunmRight.Width == new GridLength(175, GridUnitType.Pixel))
            {
                // ChipsParamManger's open flag is kept in step with the column width so other code
                // can tell whether the panel is showing.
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
        private bool isInDraging = false;

        private void CreateCandleChart()
        {
            candlePack.SetContainer(MasterChart);
            this.MasterChart.bussinessPack = candlePack;
            AddMasterChart(MasterChart);
            this.ChartBussinessDic.Add(MasterChart, candlePack);

            // Full charts get the whole toolbar; mini charts get only the refresh button, and only
            // when a bar type is set. Buttons are docked right in the order they are added.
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
            // The top interval leaves room above the candles for the top controls.
            MasterChart.GetPlotAreaData().TopInterval = ChartHelpers.MasterTopInterval;
            MasterChart.GetPlotAreaData().RightTagWidth = 10;
            MasterChart.AsFrameworkElement().SizeChanged += candleMasterChart_SizeChanged;
            MasterChart.AsFrameworkElement().IsVisibleChanged += CandleChartGroup_IsVisibleChanged;
            MasterChart.AsFrameworkElement().MouseRightButtonDown += new MouseButtonEventHandler(CandleChartGroup_MouseRightButtonDown);

            MasterChart.AsFrameworkElement().MouseDown += new MouseButtonEventHandler(CandleChartGroup_MouseDown);
            MasterChart.AsFrameworkElement().MouseUp += new MouseButtonEventHandler(CandleChartGroup_MouseUp);
            MasterChart.AsFrameworkElement().MouseLeave += new MouseEventHandler(CandleChartGroup_MouseLeave);
            candlePack.DataHandler.BaseYAxisHandler.RangeChanged += CandleChartGroup_RangeChanged;
        }

        private Label lockZoomBtn;
        private Label chufuquanBtn;
        private ContextMenu chufuquanMenu;

        private Label MakeZoomInBtn()
        {
            var zoomInBtn = GetReduceButton();
            zoomInBtn.ToolTip = "缩小K线(↓)";
            zoomInBtn.MouseLeftButtonDown += async (object sender, MouseButtonEventArgs e) =>
            {
                //新增对于空数据的判断，点击无效
                if (candlePack.GetCandleData().points.Count == 0)
                    return;
                RaiseNotifyCustomizedEvent(EventType.MainChartClearToolTip, null);

                // Zooming turns off the cross line that was opened from the menu.
                if (menu_is_show_cross_line)
                {
                    menu_is_show_cross_line = false;
                }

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

                // This call is not awaited, so Handled is set and the action is reported before
                // the zoom completes, unlike the zoom-out button.
                HandleZoomAsync(false, true);
                e.Handled = true;
                WeldalioBratenor.Current.SendActionNew(25225, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "K线", "放大K线" });
            };
            return zoomOutBtn;
        }

        private Label MakeRefreshButton()
        {
            var refreshButton = GetRefreshMultipleButton();
            refreshButton.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
            {

                // Reset puts the zoom back to its default index and takes stick width and spacing
                // from the same index, so width and spacing always stay in step.
                IsDateRangeLinkRequired = true;
                // The shared zoom level is reset only when the candle chart is not inside a
                // plugin; a plugin chart changes only its own zoom.
                if (!candlePack.IsCandleInPlugin)
                    CandleInstance.GetInstance().ZoomIndex = Weldalio.DataVisualization.Interface.ChartHelpers.defaultZoomIndex;
                candlePack.ZoomIndex = ChartHelpers.defaultZoomIndex;
                (candlePack.DataHandler as CandleDataHandler).stickWidth = ChartHelpers.stickWidths[candlePack.ZoomIndex];
                (candlePack.DataHandler as CandleDataHandler).stickInterval = ChartHelpers.stickIntervals[candlePack.ZoomIndex];
                // Any open drawing-line toolbar is hidden, since its position no longer matches
                // the rescaled chart.
                DrawlineHoverToolBarWindow.GetInstance().HideToolBar();
                UpdateChartParam();
                e.Handled = true;
                WeldalioBratenor.Current.SendActionNew(25225, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "K线", "恢复" });
            };
            return refreshButton;
        }

        #endregion
    }
}
