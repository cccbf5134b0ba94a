/*
 * Runs a stack of charts, with the master chart in row 0 of ChartGrid and the deputy indicator
 * charts in the rows below it, together with a set of chart functions kept in ListFunc. Events
 * travel through EventChartNotifyEventHandlerDic. RaiseNotifyCustomizedEvent invokes the delegate
 * stored for an event type and falls back to NotifyCostomizedEvent, which the constructor wires to
 * ChartFunctionEvents.HandOnToListeners over ListFunc. Functions report back through
 * OnNotifyHostEvent. Shared state covers the cross line (crossLineController plus the
 * menu_is_show_cross_line flag), the indicator toggle buttons and combo boxes whose visibility
 * follows the security's market, and the grid's row weights. Derived groups supply layout, zoom,
 * input handlers and the calculate, initialize and replot steps that the shared paths here call in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Context;
using Weldalio.ContextImpl;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Common;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using Weldalio.Util;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using WeldalioBratenor = Weldalio.Sdk.WeldalioBratenor;
using BratenorKeyInput = Weldalio.Sdk.BratenorKeyInput;
using BratenorInputDevice = Weldalio.Sdk.BratenorInputDevice;
using BratenorUserInput = Weldalio.Sdk.BratenorUserInput;
using BratenorBurying = Weldalio.Sdk.BratenorBurying;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// Subclasses must supply chart showing and removal, the x-axis handler, zooming, the mouse and
    /// left/right key handlers, function registration and the three steps CalcAllChart,
    /// InitAllParameter and ReplotAllChart. HandleAddDeputyIndicator, HandleThemeColorChanged and
    /// ResizeIndicatorsPanel call these in a fixed order. KeyUpEvent, KeyDownEvent and
    /// HandleBackKey also test for the concrete TrendChartGroup, CandleChartGroup,
    /// SuperTradeChartGroups and TickChartGroup types.
    /// </summary>
    public abstract class BaseChartGroup : Widget, IRefactoryChartGroup, IindictorKeysSettable, IChartRegisterable,
        ISecuritySettable, IChartGroupShortCut, INewThemeColorChangedInterface, IDisposable
    {
        protected const double DISTINCT_POINT_DISTANECE = 2.0;

        /// <summary>
        /// AddIndicators skips these keys, so they never appear as items in a pane's indicator
        /// combo box. That holds even when the skipped key is the pane's own pack, in which case
        /// the combo box ends up with no selected item.
        /// </summary>
        private static List<string> IndicatorComboBoxUnSupportedPackKeys { get; } = new List<string>
        {
            IndicatorKeys.candle_volume_pack,
            IndicatorKeys.BigVolumePack,
            IndicatorKeys.TASVolumePack,
            IndicatorKeys.CandleTASVolumePack,
            IndicatorKeys.VolumePack,
            IndicatorKeys.Trend9ZhuanPack,
            IndicatorKeys.TrendAiTopBottom
        };

        /// <summary>
        /// Each pack key here gets a red dot on its toggle button in CreateIndicatorBtn. The value
        /// is the personal_center setting key that holds the last adorner version saved for that
        /// button, and it is compared with the current OperationSwitches version to decide whether
        /// the dot shows.
        /// </summary>
        private static Dictionary<string, string> _redAdornerPackToKey = new Dictionary<string, string>
        {
            {
                IndicatorKeys.TrendAiTopBottom,
                "function_set/information/ai_top_bottom_no_show_version"
            },
            {
                IndicatorKeys.CandleMainCapitalPack,
                "function_set/information/main_capital_first_show_version"
            },
            {
                IndicatorKeys.CandleMagicWavePack,
                "function_set/information/magic_wave_first_show_version"
            }
        };

        public int ChartId;
        protected IChart VolumeChart;
        /// <summary>
        /// Backing field of ParentGrid. Assigning this public field directly skips the property
        /// setter, so the float-window functions are not handed the new grid.
        /// </summary>
        public Grid parentGrid;
        /// <summary>
        /// Created lazily by ResizeIndicatorsPanel and reused afterwards as a 150 ms debounce timer
        /// for ReplotAllChart.
        /// </summary>
        public DispatcherTimer m_resize_timer;
        /// <summary>
        /// Stays null until is_have_cross_line is first set to true. The menu_is_show_cross_line
        /// setter and IsShowCrossLine check it for null. The UpdateCrossLine overloads,
        /// GetCrossLineDate and HideCrossLineAndFloat dereference it directly, so they need that
        /// setter to have run first.
        /// </summary>
        protected ICrossLineController crossLineController;
        protected Security _security;
        /// <summary>
        /// These flags record that HandleIndicatorBtnVisibility or SetVolumeState unchecked a
        /// button only because the current security's market does not offer it. When a security
        /// whose market does offer it comes later, the button is checked again once and the flag is
        /// cleared.
        /// </summary>
        private bool isQzxAutoClose;
        private bool isTasAutoClose;
        private bool isVolumeAutoClose;
        /// <summary>
        /// Plays the same part for the big-volume button in SetBigVolumeState. It is set when
        /// leaving a China-futures or option market unchecks a checked button, and consumed when
        /// such a market returns.
        /// </summary>
        private bool _isTasMuaulyClose;
        private bool _is_have_cross_line;
        private bool _menu_is_show_cross_line;

        /// <summary>
        /// Starts as a plain Chart, and derived groups may replace it. PlotIndicatorISArea,
        /// DeputyChart_MouseDoubleClick and RusumeDeputyHeght tell the master apart by comparing
        /// references with this field, so it must be the same instance that sits in ChartGrid.
        /// </summary>
        protected IChart MasterChart = new Chart();
        /// <summary>
        /// When IndicatorControl.IsIndexSelected is true, IsPackSelected and AddIndicators read the
        /// selection state from these infos. Otherwise they ask IndicatorControl for the selected
        /// pack keys.
        /// </summary>
        protected List<IndicatorInfo> AllIndicatorInfos = new List<IndicatorInfo>();

        /// <summary>
        /// The steps run in this order because event dispatch depends on the dictionary being
        /// filled, and later code expects the shortcut bindings and mouse wiring to be in place
        /// once construction returns.
        /// </summary>
        protected BaseChartGroup(ViewableModule parent_module) : base(parent_module)
        {
            // ChartHelpers' shared pens and brushes are reloaded before anything is built.
            // HandleThemeColorChanged repeats the same reload when the theme changes.
            ChartHelpers.ReloadPenAndBrush();

            // This must come before anything raises an event. RaiseNotifyCustomizedEvent sends any
            // type that is not yet a dictionary key to NotifyCostomizedEvent instead.
            InitializeEventDic();
            // Every event type with no dictionary entry falls through to this handler, which gives
            // it to ChartFunctionEvents.HandOnToListeners together with ListFunc. Examples are
            // ThemeChanged, MouseEnter, PreviewMouseLeftButtonDown, ReticleLineLink and the
            // ComponentContainer events.
            NotifyCostomizedEvent += (type, e) => ChartFunctionEvents.HandOnToListeners(ListFunc, type, e);
            InitializeShortcutKeys();
            // These abstract handlers, like the lambdas below, are attached to the
            // ChartGridAndMaskParent instance that exists during construction. If another grid is
            // assigned through its public setter later, it gets none of this wiring.
            ChartGridAndMaskParent.MouseLeftButtonDown += new MouseButtonEventHandler(ChartGroup_MouseLeftButtonDown);
            ChartGridAndMaskParent.MouseMove += new MouseEventHandler(ChartGroup_MouseMove);
            ChartGridAndMaskParent.MouseLeave += new MouseEventHandler(ChartGroup_MouseLeave);
            // The charts' mouse reaches the functions as the wheel does (MouseWheel below): the trade lines, the quick-trade
            // icon, the range statistics and the float window take these (MouseEventArgs, positions on their own canvas).
            ChartGridAndMaskParent.MouseDown += (sender, e) => RaiseNotifyCustomizedEvent(EventType.MouseDown, e);
            ChartGridAndMaskParent.MouseUp += (sender, e) => RaiseNotifyCustomizedEvent(EventType.MouseUp, e);
            ChartGridAndMaskParent.MouseMove += (sender, e) => RaiseNotifyCustomizedEvent(EventType.MouseMove, e);
            ChartGridAndMaskParent.MouseEnter += (sender, e) => RaiseNotifyCustomizedEvent(EventType.MouseEnter, e);
            ChartGridAndMaskParent.MouseLeave += (sender, e) => RaiseNotifyCustomizedEvent(EventType.MouseLeave, e);
            ChartGridAndMaskParent.PreviewMouseLeftButtonDown += (sender, e) => RaiseNotifyCustomizedEvent(EventType.PreviewMouseLeftButtonDown, e);
            ChartGridAndMaskParent.PreviewMouseLeftButtonUp += (sender, e) => RaiseNotifyCustomizedEvent(EventType.PreviewMouseLeftButtonUp, e);
            // SelfStockChanged is a static event. The handler only refreshes the title, and only
            // when this group's own security was added or removed.
            Weldalio.Sdk.NewProtocol.SelfStock.SelfStockChanged += SelfStock_SelfStockChanged;
            // The group must be focusable so that the keyboard handler and command bindings added
            // in InitializeShortcutKeys can receive key input.
            Focusable = true;
            // The indicator control is created last and keeps a reference to this group. The
            // property is get-only, so this is the one instance for the group's lifetime.
            this.IndicatorControl = new IndicatorScalableControl(this) { Margin = new Thickness(3.0) };
        }

        /// <summary>
        /// SetBtnChecked calls this when IndicatorControl has no button for the pack key and the
        /// pack is being turned on.
        /// </summary>
        public abstract void ShowChart(string packKey, string packName, bool isMain);

        public abstract void RemoveChart(string packKey, string packName, bool isMain);

        public abstract ChartGroupBarTypes MiniChartGroupBarTypes { get; set; }

        /// <summary>
        /// UpdateCrossLine(Point) passes the mouse X inside the hovered chart and uses the returned
        /// value as the cross line's X in place of the caller's.
        /// </summary>
        public abstract double AddCrossLineToCenter(double MouseX);

        public abstract void UpdateTitleInfo();

        /// <summary>
        /// GetPreCrossDatetime reads the x axis through this handler to find the date one step
        /// before a given time.
        /// </summary>
        protected abstract XAxisHandler GetXAxisHandler();

        /// <summary>
        /// The setter hands the grid to every function currently in ListFunc that is an
        /// IFloatWindow. Functions registered after the assignment do not receive it from here.
        /// </summary>
        public Grid ParentGrid
        {
            get => parentGrid;
            set
            {
                parentGrid = value;
                foreach (IChartFunction function in ListFunc)
                {
                    if (function is IFloatWindow floatWindow)
                    {
                        floatWindow.ParentGrid = parentGrid;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first registered function whose componentType matches, or null if none does.
        /// </summary>
        public IChartFunction GetChartFunction(ComponentType type)
        {
            return ListFunc.Find(item => item.componentType == type);
        }

        public bool IsContainsFunction(ComponentType type)
        {
            return ListFunc.Any(item => item.componentType == type);
        }

        public IndicatorScalableControl IndicatorControl { get; }

        public string IndicatorGroupName { get; set; }

        /// <summary>
        /// This setter is write-only and empty in the base class. Assigning it has an effect only
        /// when a derived group overrides it.
        /// </summary>
        public virtual HashSet<string> indicatorKeys
        {
            set { }
        }

        public virtual Period module_period { get; set; }

        /// <summary>
        /// OpenedIndicatorKeys reads and writes through this property, so an override here changes
        /// both.
        /// </summary>
        public virtual HashSet<string> ShowIndicatorKeys { get; set; }

        public virtual HashSet<string> AllIndicatorKeys
        {
            set { }
        }

        public ChartGroupBusType ChartGroupType { get; set; }

        /// <summary>
        /// The base class reads and writes _security directly in several places, including
        /// MarketChanged, the visibility helpers and UpdateTitleInfo triggers. An override of this
        /// getter is therefore bypassed in those places.
        /// </summary>
        public virtual Security Security
        {
            get => _security;
            set => _security = value;
        }

        /// <summary>
        /// With no cross line configured, the key is marked handled and false is returned, so the
        /// caller drops it. Otherwise, if the cross line is hidden, it is switched on, which
        /// through the setter places it at the mouse and raises ShowCrossLine. Then true is
        /// returned.
        /// </summary>
        protected bool IsCrossLineHandled(KeyEventArgs e)
        {
            if (!this.is_have_cross_line)
            {
                e.Handled = true;
                return false;
            }

            if (!this.menu_is_show_cross_line)
            {
                this.menu_is_show_cross_line = true;
                // In a multi-period group the menu_is_show_cross_line getter also requires this
                // static flag. Setting it here makes the flag read true right after it was set,
                // and it does so for every group in the process.
                BaseChartGroup.ClinkShowCrossLine = true;
            }

            return true;
        }

        /// <summary>
        /// 获取按下对应的键值
        /// </summary>
        protected (bool isLeft, bool isRight, bool isHome, bool isEnd) GetModifiedKey(KeyEventArgs e)
        {
            // Key arguments created in code can carry no KeyboardDevice. In that case the
            // process-wide Keyboard.Modifiers is read instead.
            var mods = e.KeyboardDevice == null ? Keyboard.Modifiers : e.KeyboardDevice.Modifiers;
            // While Alt is held WPF reports Key.System and puts the actual key in SystemKey.
            // Without this line, Alt+Left would not count as Left.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            bool isLeft = key == Key.Left;
            bool isRight = key == Key.Right;
            // Home and End count only with no modifier held. Left and Right count with any
            // modifiers, because GetOffset reads Ctrl and Alt for them.
            bool isHome = key == Key.Home && mods == ModifierKeys.None;
            bool isEnd = key == Key.End && mods == ModifierKeys.None;
            return (isLeft, isRight, isHome, isEnd);
        }

        /// <summary>
        /// // 获取步长
        /// </summary>
        protected (int offSetIndex, int step) GetOffset(KeyEventArgs e, bool old_menu_is_show_cross_line, bool isLeft,
            bool isRight, bool isHome, bool isEnd)
        {
            // Works out how far a key moves. The step is 1, or 10 with Ctrl, or 30 with Ctrl+Alt;
            // Alt without Ctrl leaves it at 1. For example, Ctrl+Alt+Left while the cross line is
            // shown gives (-1, 30). Plain Left while it is hidden gives (CandleConfig.KeyRightEnd,
            // 1). Ctrl+Right while it is hidden gives (1, 10).
            var mods = e.KeyboardDevice == null ? Keyboard.Modifiers : e.KeyboardDevice.Modifiers;
            bool isCtrl = (mods & ModifierKeys.Control) != 0;
            int temp_keyCount = (mods & ModifierKeys.Alt) != 0 ? 30 : 10;

            int step = isCtrl ? temp_keyCount : 1;
            // The starting value -1 is replaced in every branch below.
            int offSetIndex = -1;
            if (isHome) offSetIndex = CandleConfig.KeyLeftEnd;
            else if (isEnd) offSetIndex = CandleConfig.KeyRightEnd;
            else if (!old_menu_is_show_cross_line && !isCtrl)
            {
                // With the cross line hidden and Ctrl up, Left maps to KeyRightEnd and any other
                // key, Right included, maps to KeyLeftEnd. The mapping runs in that crossed
                // direction.
                offSetIndex = isLeft ? CandleConfig.KeyRightEnd : CandleConfig.KeyLeftEnd;
            }
            else
            {
                offSetIndex = isLeft ? -1 : 1;
            }

            return (offSetIndex, step);
        }

        /// <summary>
        /// This and UpdateChartParam are empty hooks that derived groups override.
        /// </summary>
        public virtual void InitializeLayout() { }

        /// <summary>
        /// Empty in the base class. HandleAddDeputyIndicator still calls it when extra request
        /// fields are pending, so any feed logic lives in the override.
        /// </summary>
        public override void StartDataFeed() {}

        public void InitFloatMask()
        {
            MasterChart.IninFloatMask();
        }

        public virtual void UpdateChartParam()
        {
        }

        /// <summary>
        /// The up and down commands are routed to KeyUpEvent and KeyDownEvent. LeftRightKeyDown is
        /// added without handledEventsToo, so key presses already marked handled lower down never
        /// reach it. The constructor calls this once, and calling it again would bind everything
        /// twice.
        /// </summary>
        public void InitializeShortcutKeys()
        {
            CommandBindings.Add(new CommandBinding(ChartCommands.KeyUpCommand, KeyUpEvent));
            CommandBindings.Add(new CommandBinding(ChartCommands.KeyDownCommand, KeyDownEvent));
            AddHandler(Keyboard.KeyDownEvent, new KeyEventHandler(this.LeftRightKeyDown));
            // The tunnelling preview event lets the group see the wheel before any child chart
            // does.
            PreviewMouseWheel += this.OnMouseWheelInvoke;
        }

        /// <summary>
        /// The chart functions see the wheel first. After that the group may open the chart setting
        /// window once, or zoom, depending on the wheel setting and the Ctrl key.
        /// </summary>
        private void OnMouseWheelInvoke(object sender, MouseWheelEventArgs e)
        {
            RaiseNotifyCustomizedEvent(EventType.MouseWheel, e);

            // When a function has taken the wheel, or a deputy indicator combo box has its list
            // open, Handled is reset to false. This lets the event keep routing to the element
            // under the mouse, such as the open list, instead of ending here.
            if (e.Handled || this.DeputyIndicatorComboBoxDic?.Any(it => it.Value.IsDropDownOpen) == true)
            {
                e.Handled = false;
                return;
            }
                

            // This is a one-shot flag. The first wheel turn after it is set opens the setting
            // window, clears the flag and consumes the turn.
            if (TrendConfig.MouseWheelShowSettingWindow)
            {
                TrendConfig.MouseWheelShowSettingWindow = false;
                Application.Current.Dispatcher.BeginInvoke(new Action(ChartOperationSettingControl.ShowUserChartWindow));
                //这里不能直接调用ChartOperationSettingControl.ShowUserChartWindow();
                //如果用这样方式调用，鼠标滚动会带动设置界面中表格滚动
                //使用Application.Current.Dispatcher.BeginInvoke能正常滚动
                e.Handled = true;
                return;
            }

            // Ctrl+wheel zooms only under AltWheelForZoom, and a plain wheel zooms only under
            // PureWheelForZoom. For example, with PureWheelForZoom set and Ctrl held, neither
            // branch zooms and the event goes on unhandled. ZoomChartGroup returns a Task that is
            // not awaited, so Handled is set before the zoom finishes.
            Func<MouseWheelEventArgs, bool> switchCandleKlineAndDeputyIndictors = (ev) =>
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    // 是按Ctrl加滚轮就缩放副图
                    if (TrendConfig.ZoomTrendAndCandle == ChartMouseWheelType.AltWheelForZoom)
                    {
                        ZoomChartGroup(sender, e);
                        ev.Handled = true;
                        return true;
                    }
                }
                else
                {
                    // 是滚轮直接缩放副图
                    if (TrendConfig.ZoomTrendAndCandle == ChartMouseWheelType.PureWheelForZoom)
                    {
                        ZoomChartGroup(sender, e);
                        ev.Handled = true;
                        return true;
                    }
                }
                return false;
            };

            switchCandleKlineAndDeputyIndictors(e);
        }

        /// <summary>
        /// Binds each event type to a delegate slot in the dictionary. Registering a function adds
        /// its OnNotifyCustomizedEvent to the entries of its NeededEvents, and UnRegisterFunction
        /// subtracts it again. A duplicate Add would throw ArgumentException, so each type may
        /// appear only once.
        /// </summary>
        private void InitializeEventDic()
        {
            EventChartNotifyEventHandlerDic.Add(EventType.MasterChartSizeChanged, MasterChartSizeChangedNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.StartDataFeed, StartDataFeedNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.StopDataFeed, StopDataFeedNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.SecurityChanged, SecurityChangedNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.Loaded, LoadedNotifyEvent);
            EventChartNotifyEventHandlerDic.Add(EventType.IsVisibleChanged, IsVisibleChangedNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.YRangeChanged, YRangeChangedNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.TradeNoticeHistoryPoint, TradeNoticeHistoryPointNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.TradeNotice, TradeNoticeNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.CrossTimeChanged, CrossTimeChangedNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.TimeAreaShadowed, TimeAreaShadowed);
            EventChartNotifyEventHandlerDic.Add(EventType.OpenIndicatorManageWin, OpenIndicatorManageWinNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.OpenIndicatorSettingWin, OpenIndicatorSettingWinNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.OpenIndicatorDetailWin, OpenIndicatorDetailWinNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.HideCrossLine, HideCrossLineNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.ShowCrossLine, ShowCrossLineNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.MouseDoubleClick, MouseDoubleClickNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.DataHandlerReset, DataHandlerReSetNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.MouseRightButtonDown, MouseRightButtonDownNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.MouseDown, MouseDownNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.MouseUp, MouseUpNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.MouseMove, MouseMoveNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.MouseWheel, MouseWheelNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.MouseLeave, MouseLeaveNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.LimitUpAnalysisNoticeSet, LimitUpAnalysisNoticeSetNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.VarityOverlappingOpen, VarityOverlappingOpenNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.OverlapReset, OverlapResetNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.NormalOverlapDeleted, OverlapDeletedNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.NormalOverlapHided, OverlapHidedNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.NormalOverlapShowed, OverlapShowedNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.HistoryTrendOverlapNotify, HistoryTrendOverlapNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.OverlapTitle, OverlapTitleNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.ChangeAxisYType, ChangeAxisYTypeNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.DragKLineType, DragKLineTypeNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.OverIndicatorTitleNotify, OverIndicatorTitleNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.OverIndicatorAdd, OverIndicatorAddNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.OverIndicatorDeleted, OverIndicatorDeletedNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.OverIndicatorHided, OverIndicatorHidedNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.OverIndicatorShowed, OverIndicatorShowedNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.OverIndicatorTypeChange, OverIndicatorTypeChangeNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.TrendPushTypeNotify, TrendPushTypeNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.CandlePushTypeNotify, CandlePushTypeNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.TickPushTypeNotify, TickPushTypeNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.KAverageShowOrHideTypeNotify, KAverigeShowOrHideTypeNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.KAverageLineSettingTypeNotify, KAverageLineSettingTypeNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.AllowFloatWinIinDragSetNotify, AllowFloatWinDragTypeNotify);
            // Two types start from the same event field here. Because delegates are values, each
            // key then holds its own delegate, so a handler added under one type is not called for
            // the other. The same applies to OnKxydChanged under both OnKxydChanged and
            // KxydChangeEvent.
            EventChartNotifyEventHandlerDic.Add(EventType.AllowFloatWinDragSetNotify, AllowFloatWinDragTypeNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.ShortcutNotify, EscDrawLineTypeNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.IntervalStatisticNotify, IntervalStatisticNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.OnXAxisChanged, OnXAxisChanged);
            EventChartNotifyEventHandlerDic.Add(EventType.TrendReplotNotify, TrendReplotNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.TrendReplotMainNotify, TrendReplotMainNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.CandleReplotNotify, CandleReplotNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.CandleReplotMainNotify, CandleReplotMainNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.ClearIntervalStatisticNotify, ClearIntervalStatisticNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.CloseTrendWindowNotify, CloseTrendWindowNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.OpenHistoryTrendNotify, OpenHistoryTrendNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.KeyDownEventNotify, KeyDownEventNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.ShowCourierWindow, CourierNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.MeasureDistanceEvent, MeasureDistanceNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.OnKxydChanged, OnKxydChanged);
            EventChartNotifyEventHandlerDic.Add(EventType.IndicatorTitleEvent, IndicatorTitleNotify);

            EventChartNotifyEventHandlerDic.Add(EventType.KxydChangeEvent, OnKxydChanged);
            EventChartNotifyEventHandlerDic.Add(EventType.DeputyChartIsVisibleChanged,
                DeputyChartIsVisibleChangedNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.DeputyChartMouseDoubleClick,
                DeputyChartMouseDoubleClickNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.DeputyChartMouseDown, DeputyChartMouseDownNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.DeputyChartMouseUp, DeputyChartMouseUpNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.DeputyChartSizeChanged, DeputyChartSizeChangedNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.TrendDataPushNotify, TrendDataPushNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.ChartGridEventNotify, ChartGridEventNotify);
            EventChartNotifyEventHandlerDic.Add(EventType.PeriodChanged, PeriodChangedNotify);
        }

        /// <summary>
        /// Add stores the event fields' current delegate value, which is null during construction.
        /// From then on += and -= on an entry change only the dictionary's value. Subscribers
        /// therefore go through this dictionary, and the event fields below keep their own,
        /// separate invocation lists.
        /// </summary>
        public readonly Dictionary<EventType, ChartNotifyEventHandler> EventChartNotifyEventHandlerDic =
            new Dictionary<EventType, ChartNotifyEventHandler>();

        #region Implement INotifyCoordetand

        private event ChartNotifyEventHandler MasterChartSizeChangedNotify;
        private event ChartNotifyEventHandler StartDataFeedNotify;
        private event ChartNotifyEventHandler StopDataFeedNotify;
        private event ChartNotifyEventHandler SecurityChangedNotify;
        private event ChartNotifyEventHandler LoadedNotifyEvent;
        private event ChartNotifyEventHandler IsVisibleChangedNotify;
        private event ChartNotifyEventHandler YRangeChangedNotify;
        private event ChartNotifyEventHandler TradeNoticeNotify;
        private event ChartNotifyEventHandler TradeNoticeHistoryPointNotify;
        /// <summary>
        /// A public event that outside code can subscribe to. RaiseNotifyCustomizedEvent invokes
        /// this field explicitly for CrossTimeChanged, after the dictionary entry.
        /// HideCrossLineNotify and TimeAreaShadowed get the same treatment; ShowCrossLineNotify is
        /// not invoked that way.
        /// </summary>
        public event ChartNotifyEventHandler CrossTimeChangedNotify;
        private event ChartNotifyEventHandler OpenIndicatorManageWinNotify;
        private event ChartNotifyEventHandler OpenIndicatorSettingWinNotify;
        private event ChartNotifyEventHandler OpenIndicatorDetailWinNotify;
        public event ChartNotifyEventHandler HideCrossLineNotify;
        public event ChartNotifyEventHandler ShowCrossLineNotify;
        private event ChartNotifyEventHandler MouseDoubleClickNotify;
        private event ChartNotifyEventHandler DataHandlerReSetNotify;
        private event ChartNotifyEventHandler MouseRightButtonDownNotify;
        private event ChartNotifyEventHandler MouseDownNotify;
        private event ChartNotifyEventHandler MouseUpNotify;
        private event ChartNotifyEventHandler MouseMoveNotify;
        private event ChartNotifyEventHandler MouseWheelNotify;
        private event ChartNotifyEventHandler MouseLeaveNotify;
        private event ChartNotifyEventHandler LimitUpAnalysisNoticeSetNotify;
        private event ChartNotifyEventHandler VarityOverlappingOpenNotify;
        private event ChartNotifyEventHandler OverlapResetNotify;
        private event ChartNotifyEventHandler OverlapDeletedNotify;
        private event ChartNotifyEventHandler OverlapHidedNotify;
        private event ChartNotifyEventHandler OverlapShowedNotify;
        private event ChartNotifyEventHandler OverlapTitleNotify;
        private event ChartNotifyEventHandler OverIndicatorTitleNotify;
        private event ChartNotifyEventHandler HistoryTrendOverlapNotify;
        private event ChartNotifyEventHandler ChangeAxisYTypeNotify;
        private event ChartNotifyEventHandler DragKLineTypeNotify;
        private event ChartNotifyEventHandler OverIndicatorAddNotify;
        private event ChartNotifyEventHandler OverIndicatorDeletedNotify;
        private event ChartNotifyEventHandler OverIndicatorHidedNotify;
        private event ChartNotifyEventHandler OverIndicatorShowedNotify;
        private event ChartNotifyEventHandler OverIndicatorTypeChangeNotify;
        private event ChartNotifyEventHandler TrendPushTypeNotify;
        private event ChartNotifyEventHandler CandlePushTypeNotify;
        private event ChartNotifyEventHandler TickPushTypeNotify;
        private event ChartNotifyEventHandler KAverigeShowOrHideTypeNotify;
        private event ChartNotifyEventHandler KAverageLineSettingTypeNotify;
        private event ChartNotifyEventHandler AllowFloatWinDragTypeNotify;
        private event ChartNotifyEventHandler EscDrawLineTypeNotify;
        private event ChartNotifyEventHandler IntervalStatisticNotify;
        private event ChartNotifyEventHandler TrendReplotNotify;
        private event ChartNotifyEventHandler TrendReplotMainNotify;
        private event ChartNotifyEventHandler CandleReplotNotify;
        private event ChartNotifyEventHandler CandleReplotMainNotify;
        private event ChartNotifyEventHandler ClearIntervalStatisticNotify;
        private event ChartNotifyEventHandler CloseTrendWindowNotify;
        private event ChartNotifyEventHandler OpenHistoryTrendNotify;
        private event ChartNotifyEventHandler KeyDownEventNotify;
        private event ChartNotifyEventHandler OnXAxisChanged;
        /// <summary>
        /// This field is not in the dictionary. It receives every event type without an entry, and
        /// StopDataFeed also invokes it directly.
        /// </summary>
        private event ChartNotifyEventHandler NotifyCostomizedEvent;


        private event ChartNotifyEventHandler CourierNotify;
        private event ChartNotifyEventHandler MeasureDistanceNotify;
        private event ChartNotifyEventHandler OnKxydChanged;
        public event ChartNotifyEventHandler TimeAreaShadowed;
        private event ChartNotifyEventHandler IndicatorTitleNotify;

        private event ChartNotifyEventHandler ChartGridEventNotify;

        private event ChartNotifyEventHandler DeputyChartIsVisibleChangedNotify;
        private event ChartNotifyEventHandler DeputyChartMouseDoubleClickNotify;
        private event ChartNotifyEventHandler DeputyChartMouseDownNotify;
        private event ChartNotifyEventHandler DeputyChartMouseUpNotify;
        private event ChartNotifyEventHandler DeputyChartSizeChangedNotify;
        //画线交易界面下，周期变化事件
        private event ChartNotifyEventHandler PeriodChangedNotify;
        private event ChartNotifyEventHandler TrendDataPushNotify;

        #endregion

        /// <summary>
        /// Subtracts the function's handler from the entry of every needed type that is a
        /// dictionary key. Types without an entry were reached through the fallback, so there is
        /// nothing to subtract for them. The method then detaches the host callback, lets the
        /// function remove its component and drops it from ListFunc. value must not be null,
        /// because NeededEvents is read first. Dispose calls this over a copy of ListFunc, since
        /// the list is modified here.
        /// </summary>
        public void UnRegisterFunction(IChartFunction value)
        {
            foreach (EventType eventType in value.NeededEvents)
            {
                if (EventChartNotifyEventHandlerDic.ContainsKey(eventType))
                    EventChartNotifyEventHandlerDic[eventType] -= value.OnNotifyCustomizedEvent;
            }

            value.NotifyHostEvent -= OnNotifyHostEvent;
            value?.RemoveComponent();
            ListFunc.Remove(value);
        }

        /// <summary>
        /// Functions send requests to the group through this method. Types not matched by a branch
        /// are ignored.
        /// </summary>
        public virtual void OnNotifyHostEvent(EventType type, object sender, EventArgs e)
        {
            // sender must be the function itself. For any other sender chartFunction is null, and
            // the unregister and cancel branches then throw.
            IChartFunction chartFunction = sender as IChartFunction;
            if (type.Equals(EventType.UnRegisterFunction))
            {
                // Does the same as UnRegisterFunction except that RemoveComponent is not called,
                // because the function asked to leave on its own.
                ListFunc.Remove(chartFunction);

                foreach (EventType eventType in chartFunction.NeededEvents)
                {
                    if (EventChartNotifyEventHandlerDic.ContainsKey(eventType))
                        EventChartNotifyEventHandlerDic[eventType] -= chartFunction.OnNotifyCustomizedEvent;
                }

                chartFunction.NotifyHostEvent -= OnNotifyHostEvent;
            }
            else if (type.Equals(EventType.CancleEventSubscribe))
            {
                CancleEventSubscribeArgs eventSubscribeArg = e as CancleEventSubscribeArgs;
                // The dictionary is indexed directly here, so the cancelled type must be a key, or
                // KeyNotFoundException is thrown. Only this one type is unsubscribed; the function
                // stays registered for the rest.
                EventChartNotifyEventHandlerDic[eventSubscribeArg.cancleSubscribeEventType] -=
                    chartFunction.OnNotifyCustomizedEvent;
            }
            else if (type.Equals(EventType.ShowCrossLineChanged))
            {
                ShowCrossLineArgs showCrossLineArgs = e as ShowCrossLineArgs;
                // Goes through the menu_is_show_cross_line setter, so the lines, mask and
                // ShowCrossLine/HideCrossLine events follow the function's request.
                this.menu_is_show_cross_line = showCrossLineArgs.IsVisible;
            }
            else if (type.Equals(EventType.AllowFloatWinIinDragSetNotify))
            {
                // The request is rebroadcast to every subscriber of that type, including the
                // function that sent it.
                RaiseNotifyCustomizedEvent(type, e);
            }
            else if (type.Equals(EventType.ChartCursor))
            {
                CursorArgs cursorArgs = e as CursorArgs;
                this.ChartGridAndMaskParent.Cursor = cursorArgs.ChartCursor;
            }
            else if (type.Equals(EventType.ShowCourierWindow))
            {
                ShowCourierWindowEventArgs showCourierWindowArgs = e as ShowCourierWindowEventArgs;
                this.ShowCourierWindow = showCourierWindowArgs.IsVisible;
            }
            else if (type.Equals(EventType.ChartGridEventNotify))
            {
                ChartGridEventArgs ChartEventArgs = e as ChartGridEventArgs;
                // The group fills in its ChartGrid before the arguments are passed on to every
                // listener of this type.
                ChartEventArgs.ChartGird = this.ChartGrid;
                RaiseNotifyCustomizedEvent(type, ChartEventArgs);
            }
        }

        /// <summary>
        /// A type that is a dictionary key goes to that entry only, even when the entry is null,
        /// and never reaches the fallback. Other types go to NotifyCostomizedEvent. Afterwards
        /// three types are also raised on their public events. For example, raising
        /// CrossTimeChanged calls the dictionary subscribers first and then
        /// CrossTimeChangedNotify's subscribers.
        /// </summary>
        public void RaiseNotifyCustomizedEvent(EventType type, EventArgs e = null)
        {
            if (EventChartNotifyEventHandlerDic.ContainsKey(type))
                EventChartNotifyEventHandlerDic[type]?.Invoke(type, e);
            else
                NotifyCostomizedEvent?.Invoke(type, e);
            if (type == EventType.CrossTimeChanged)
                CrossTimeChangedNotify?.Invoke(type, e);
            if (type == EventType.TimeAreaShadowed)
                TimeAreaShadowed?.Invoke(type, e);
            if (type == EventType.HideCrossLine)
                HideCrossLineNotify?.Invoke(type, e);

            // ReticleLineLink has no dictionary entry, so it has already reached the functions
            // through the fallback. Here it is also passed to TimeLinkageNotify, but only when the
            // arguments are DateLinkEventArgs.
            if ( type == EventType.ReticleLineLink)
            {
                //处理十字光标
                DateLinkEventArgs args = e as DateLinkEventArgs;
                if (args != null)
                {
                    TimeLinkageNotify?.Invoke(args);
                }
            }
                
        }
        #region 指标并排的优化

        /// <summary>
        /// 加载完layout之后才能处理，所以这里不做处理，而是在适当地方调用这个方法进行处理
        /// </summary>
        public void DiyReloadFunction()
        {
        }
        #endregion
        /// <summary>
        /// Appends a row with the master weight (8 stars by default) and places the chart in the
        /// new last row. Must be called before any AddDeputyChart, because ChartGridLayoutSetting
        /// and the deputy expand code treat row 0 as the master. For example, with weights 8 and 3
        /// and two deputies, the master gets 8/14 of the height.
        /// </summary>
        protected void AddMasterChart(IChart chart)
        {
            ChartGrid.Children.Add(chart.AsFrameworkElement());
            RowDefinition rowDefinition = new RowDefinition { Height = new GridLength(MasterRowWeight, GridUnitType.Star) };
            ChartGrid.RowDefinitions.Add(rowDefinition);
            Grid.SetRow(chart.AsFrameworkElement(), ChartGrid.RowDefinitions.Count - 1);
            // The master chart's element mask holds the functions' own controls (GetComponentsContainer): they hear when it
            // is shown or hidden, and put themselves on it then; and when its size changes.
            chart.GetElementMask().AsCanvas().IsVisibleChanged += (sender, e) =>
                RaiseNotifyCustomizedEvent(EventType.ComponentContainerVisibleChanged, new IsVisibleChangedArgs((bool)e.NewValue));
            chart.GetElementMask().AsCanvas().SizeChanged += (sender, e) => RaiseNotifyCustomizedEvent(EventType.ComponentContainerSizeChanged, e);
        }

        /// <summary>
        /// Appends a row with the deputy weight (3 stars by default) and puts the chart in it.
        /// Charts therefore stack in call order, from top to bottom.
        /// </summary>
        protected void AddDeputyChart(IChart chart)
        {
            ChartGrid.Children.Add(chart.AsFrameworkElement());
            RowDefinition rowDefinition = new RowDefinition { Height = new GridLength(DeputyRowWeight, GridUnitType.Star) };
            ChartGrid.RowDefinitions.Add(rowDefinition);
            Grid.SetRow(chart.AsFrameworkElement(), ChartGrid.RowDefinitions.Count - 1);
        }

        protected RowDefinition RowDefinitionVolume = new RowDefinition { Height = new GridLength(3, GridUnitType.Star) };
        protected Dictionary<IChart, RowDefinition> RowDefinitions = new Dictionary<IChart, RowDefinition>();

        #region 上下移动指标图

        /// <summary>
        /// Each of these factory methods returns a bare label with an icon and layout. Click
        /// handling is attached by the caller.
        /// </summary>
        internal Label GetAddButton()
        {
            Label label = new Label();
            label.Margin = new Thickness(2, 0, 2, 0);
            label.VerticalAlignment = VerticalAlignment.Center;
            label.Content = new WeldalioIcon("DrawingGroup.WhiteCircleAdd");
            label.ToolTip = "增加多日分时(↓)";
            return label;
        }

        internal Label GetReduceButton()
        {
            Label label = new Label();
            label.Margin = new Thickness(2, 0, 2, 0);
            label.VerticalAlignment = VerticalAlignment.Center;
            label.Content = new WeldalioIcon("DrawingGroup.WhiteCircleMinus");
            label.ToolTip = "减少多日分时(↑)";
            return label;
        }

        internal Label GetRefreshMultipleButton()
        {
            Label label = new Label();
            // A mini chart leaves a wider right margin beside this button.
            label.Margin = this.IsMiniChart ? new Thickness(2, 0, 8, 0) : new Thickness(2, 0, 2, 0);
            label.BorderThickness = ThickNessHelper.zero;
            label.Background = Theme.Brushes[BrushKeys.Transparent];
            label.Content = new WeldalioIcon("DrawingGroup.Recover");
            label.VerticalAlignment = VerticalAlignment.Center;
            label.ToolTip = "恢复";
            return label;
        }

        /// <summary>
        /// The icon is also returned through the out parameter, so the caller can change it later
        /// without digging into the label's content.
        /// </summary>
        internal Label GetCourierButton(out WeldalioIcon courierIcon)
        {
            courierIcon = new WeldalioIcon("DrawingGroup.TopCourier") { IconStretch = Stretch.None };
            Label label = new Label();
            label.Margin = new Thickness(2, 0, 2, 0);
            label.BorderThickness = ThickNessHelper.zero;
            label.Background = Theme.Brushes[BrushKeys.Transparent];
            label.Content = courierIcon;
            label.VerticalAlignment = VerticalAlignment.Center;
            return label;
        }

        #endregion

        /// <summary>
        /// Every child of ChartGrid is cast to IChart, so any other child would throw
        /// InvalidCastException. The bounds are always passed in ascending order. For example, left
        /// 120 and right 40 become (40, 120). The master chart gets the area only when masterNeed
        /// is true.
        /// </summary>
        public virtual void PlotIndicatorISArea(double left, double right, bool masterNeed)
        {
            foreach (IChart chart in ChartGrid.Children)
            {
                if (chart == this.MasterChart)
                {
                    if (masterNeed)
                        chart.PlotIndicatorISArea(Math.Min(left, right), Math.Max(left, right)); /*竞价带*/
                }
                else
                {
                    chart.PlotIndicatorISArea(Math.Min(left, right), Math.Max(left, right)); /*竞价指标*/
                }
            }
        }

        /// <summary>
        /// Clears the area on every chart, the master included, whatever masterNeed was when it was
        /// drawn.
        /// </summary>
        public virtual void RemoveIndicatorISArea()
        {
            foreach (var item in ChartGrid.Children)
            {
                ((IChart)item).RemoveIndicatorISArea();
            }
        }

        /// <summary>
        /// For example, with ChartGrid 800 wide, LeftAxisWidth 60 and RightTagWidth 40, any X below
        /// 60 or above 700 is out. LeftAxisWidth is subtracted on the right side too. The
        /// comparisons are strict, so points exactly on a bound count as inside, unlike
        /// IsOutOfMainChartRange.
        /// </summary>
        public bool IsOutRange(Point point)
        {
            if (point.X < this.LeftAxisWidth ||
                point.X > ChartGrid.ActualWidth - this.LeftAxisWidth -
                MasterChart.GetPlotAreaData().RightTagWidth)
            {
                return true;
            }

            if (point.Y < MasterChart.GetPlotAreaData().TitleBarHeight +
                MasterChart.GetPlotAreaData().TopInterval ||
                point.Y > ChartGrid.ActualHeight - ChartHelpers.XAxisHeight)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// ResetPlotArea copies these two widths into every chart's plot area, so a change takes
        /// effect on the next reset.
        /// </summary>
        internal double LeftAxisWidth { set; get; } = ChartHelpers.LeftAxisWidth;
        internal double RightAxisWidth { set; get; } = ChartHelpers.RightAxisWidth;
        public virtual bool IsStockflag { get; set; }

        public virtual DateTime time { get; set; }

        /// <summary>
        /// 停止计算数据，设置成true之后就不再接收数据和计算数据了
        /// 避免快速切换面板的时候数据错乱
        /// </summary>
        public bool DataChangeEnabled { get; set; } = true;
        public List<IChartFunction> ListFunc { get; set; } = new List<IChartFunction>();

        /// <summary>
        /// Every child is expected to be an IChart, because several loops cast without checking.
        /// Row 0 holds the master chart.
        /// </summary>
        public Grid ChartGrid { get; } = new Grid();
        /// <summary>
        /// ShowIndicatorPanel removes IndicatorControl and its row from this grid when the panel is
        /// hidden.
        /// </summary>
        public Grid ContentGrid { get; } = new Grid();

        public Grid ChartGridAndMaskParent { get; set; } = new Grid();

        /// <summary>
        /// Setting this to true creates the controller the first time. Setting it to false keeps
        /// the existing controller, so the cross line can still be shown through
        /// menu_is_show_cross_line.
        /// </summary>
        public virtual bool is_have_cross_line
        {
            get => _is_have_cross_line;
            set
            {
                _is_have_cross_line = value;
                if (_is_have_cross_line && crossLineController == null)
                {
                    crossLineController = new CrossLineController();
                }
            }
        }

        public bool menu_is_show_cross_line
        {
            // In a multi-period group the flag reads true only while the static ClinkShowCrossLine
            // is also true, and that static flag is shared by every group.
            get => this.IsMutilPeriod ? this._menu_is_show_cross_line && ClinkShowCrossLine : this._menu_is_show_cross_line;
            // Without a controller only the flag is stored. Turning the flag on calls
            // UpdateCrossLine at the current mouse position. That call can set the flag back to
            // false when the mouse is over a chart's title bar, so the value can read false right
            // after true was assigned.
            set
            {
                _menu_is_show_cross_line = value;
                if (crossLineController != null)
                {
                    if (_menu_is_show_cross_line)
                    {
                        // If the mouse is over no chart, UpdateCrossLine returns without changing
                        // anything, and ShowCrossLine is still raised.
                        UpdateCrossLine(Mouse.GetPosition(ChartGrid));
                        RaiseNotifyCustomizedEvent(EventType.ShowCrossLine, null);
                    }
                    else
                    {
                        crossLineController.CollapsedMask();
                        crossLineController.HideLines();
                        RaiseNotifyCustomizedEvent(EventType.HideCrossLine, null);
                        // Turning the cross line off also clears the highlighted areas that
                        // PlotIndicatorISArea draws.
                        RemoveIndicatorISArea();
                    }
                }
            }
        }

        public bool IsShowCrossLine()
        {
            // A multi-period group reports whether the date line is shown rather than the full
            // cross line. Both cases report false when no controller exists.
            return IsMutilPeriod ? this.crossLineController?.IsShowDateLine() ?? false: this.crossLineController?.IsShowCrossLine() ?? false;
        }

        /// <summary>
        /// Casts the controller, so this throws when is_have_cross_line has never been set to true.
        /// </summary>
        public bool IsCrossLineVisible => (crossLineController as CrossLineController).IsCrossLineVisible;
        public bool ShowCourierWindow { set; get; }

        public bool IsHistoryTrend { set; get; }
        public bool NotShowAuction { set; get; }
        public bool IsTrendPlayback { set; get; }

        public DateTime HistoryTrendDate { set; get; }

        public virtual bool IsMiniChart { set; get; }

        public virtual DateTime GetPreCrossDatetime(DateTime CurTime)
        {
            // Asks the x axis for the date one step before CurTime, using an offset of -1.
            return GetXAxisHandler().GetXAxis().GetPerNextDate(CurTime, -1);
        }

        protected void SelfStock_SelfStockChanged(Object sender, SelfStockChangedEventArgs args)
        {
            // A hidden group, or one without a security, does not update its title on list
            // changes.
            if (this.IsVisible && this._security != null && args != null)
            {
                if (args?.Added?.Contains(this._security) == true ||
                    args?.Removed?.Contains(this._security) == true)
                {
                    this.UpdateTitleInfo();
                }
            }
        }

        public abstract Task ZoomChartGroup(object sender, MouseWheelEventArgs e);

        public abstract void LeftRightKeyDown(object sender, KeyEventArgs e);

        public abstract void ChartGroup_MouseMove(object sender, MouseEventArgs e);

        public abstract void ChartGroup_MouseLeave(object sender, MouseEventArgs e);

        public abstract void ChartGroup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e);

        
        /// <summary>
        /// Sets the flag first, which runs the setter's side effects at the mouse position. It then
        /// shades the span from preDateTime to dateTime. The CrossTimeChanged that follows carries
        /// the controller's CurrentDateTime rather than dateTime, and reports MouseX 0 with an
        /// empty Y value.
        /// </summary>
        public virtual void UpdateCrossLine(System.DateTime dateTime, System.DateTime preDateTime,
            Period OriginPeriod, bool isShowCrossLine, double priceValue)
        {
            this.menu_is_show_cross_line = isShowCrossLine;
            RaiseNotifyCustomizedEvent(EventType.TimeAreaShadowed, new TimeAreaShadowArgs(preDateTime, dateTime, OriginPeriod, dateTime, false, false, true) { PriceValue = priceValue });
            RaiseNotifyCustomizedEvent(EventType.CrossTimeChanged,
                    new CrossDateChangedArgs
                    {
                        time = crossLineController.CurrentDateTime,
                        MouseX = 0,
                        YAxisValue = "",
                        IsOverMainChart = MasterChart.AsFrameworkElement().IsMouseOver,
                        PriceValue = priceValue
                    });
        }

        /// <summary>
        /// Only the Y of point is used. The X is replaced by AddCrossLineToCenter's result for the
        /// mouse X inside the hovered chart.
        /// </summary>
        public virtual void UpdateCrossLine(Point point)
        {
            // The chart under the mouse is found through IsMouseOver. With none found, the cross
            // line keeps its current state.
            var chart = ChartGrid.Children.Cast<IChart>().FirstOrDefault(chart => chart.AsFrameworkElement().IsMouseOver);
            if (chart == null)
                return;

            crossLineController.ShowMask();
            crossLineController.ShowLines();

            var Mousepoint = Mouse.GetPosition(chart.AsFrameworkElement());
            // The title bar is not part of the cross line's area. The lines shown just above are
            // hidden again through the setter, and the method stops.
            if (Mousepoint.Y < chart.GetPlotAreaData().TitleBarHeight)
            {
                this.menu_is_show_cross_line = false;
                return;
            }
            
            //竞价指标的特殊处理
            point.X = this.AddCrossLineToCenter(Mousepoint.X);

            crossLineController.ReSetLocation(point);

            crossLineController.CurrentDateTime =
                chart.bussinessPack.GetDateTimeByMouseX(point);

            // The point is in ChartGrid coordinates and is translated into the chart's own
            // coordinates, because the pack reads the Y value there.
            var sliderPoint = ChartGrid.TranslatePoint(point, chart as Chart);
            // At least two values are required, because indexes 0 and 1 both go to the sliders.
            List<string> yAxisValues = chart.bussinessPack.GetYSliderValue(sliderPoint);

            crossLineController.ReSetSliderContent(yAxisValues[0], yAxisValues[1],
                ConvertXSliderFormmat(crossLineController.CurrentDateTime));

            RaiseNotifyCustomizedEvent(EventType.CrossTimeChanged,
                new CrossDateChangedArgs
                {
                    time = crossLineController.CurrentDateTime,
                    MouseX = Mousepoint.X,
                    YAxisValue = yAxisValues[0],
                    IsOverMainChart = MasterChart.AsFrameworkElement().IsMouseOver
                });

            UpdateTitleInfo();
        }


        /// <summary>
        /// Places the cross line from a date instead of the mouse, using the first chart in
        /// ChartGrid, so the grid must hold at least one chart. A non-positive X or a Y within the
        /// title bar hides the lines and mask and only refreshes the title.
        /// </summary>
        public virtual void UpdateCrossLine(DateTime dateTime, double pointY)
        {
            var chart = ChartGrid.Children.Cast<IChart>().FirstOrDefault();
            var x = chart.bussinessPack.GetMouseXByDatetime(dateTime);
            if (x <= 0 || pointY <= chart.GetPlotAreaData().TitleBarHeight)
            {
                crossLineController.HideLines();
                crossLineController.CollapsedMask();
                UpdateTitleInfo();
                return;
            }

            crossLineController.ShowLines();
            crossLineController.ShowMask();

            // The Y is shifted up by the title bar height plus 2. For example, pointY 100 with a
            // title bar height of 20 gives 78.
            var point = new Point(ChartHelpers.fix_delta_value(x),
                pointY - ChartHelpers.TitleBarHeight - 2);
            // Setting the flag runs UpdateCrossLine at the mouse first. ReSetLocation on the next
            // line then overrides that position with the date's point, so this order matters.
            this.menu_is_show_cross_line = true;

            crossLineController.ReSetLocation(point);

            crossLineController.CurrentDateTime = dateTime;

            var sliderPoint = ChartGrid.TranslatePoint(point, chart as Chart);
            List<string> yAxisValues = chart.bussinessPack.GetYSliderValue(sliderPoint);
            crossLineController.ReSetSliderContent(yAxisValues[0], yAxisValues[1],
                ConvertXSliderFormmat(crossLineController.CurrentDateTime));

            RaiseNotifyCustomizedEvent(EventType.CrossTimeChanged,
                new CrossDateChangedArgs
                {
                    time = crossLineController.CurrentDateTime,
                    MouseX = point.X,
                    YAxisValue = yAxisValues[0],
                    IsOverMainChart = MasterChart.AsFrameworkElement().IsMouseOver
                });

            UpdateTitleInfo();
        }

        public abstract string ConvertXSliderFormmat(DateTime date);

        /// <summary>
        /// Handles the down-arrow command according to the concrete group type. The command binding
        /// passes ExecutedRoutedEventArgs, which is not a MouseButtonEventArgs, so the label
        /// handlers receive null arguments. Any other group type ignores the command.
        /// </summary>
        public void KeyUpEvent(object sender, EventArgs e)
        {
            var trendChartGroup = this as TrendChartGroup;
            if (trendChartGroup != null)
            {
                trendChartGroup.ReduceLabel_PreviewMouseDown(sender, e as MouseButtonEventArgs);
                return;
            }

            var candleChartGroup = this as CandleChartGroup;
            if (candleChartGroup != null)
            {
                WeldalioBratenor.Current.SendActionNew(WeldalioBratenorEvent.KEYUP, new BratenorKeyInput { Key_value = Key.Down },
                    WeldalioBratenor.NoneMouse, new string[] {"个股", "图表", "K线", "缩小K线"});
                // The zoom task is started without being awaited, so the method returns before the
                // candles change.
                candleChartGroup.HandleZoomAsync(false);
                return;
            }

            var stradeChartGroup = this as Weldalio.DataVisualization.ChartGroup.SuperTradeChartGroups;
            if (stradeChartGroup != null)
            {
                stradeChartGroup.ReduceLabel_PreviewMouseDown(sender, e as MouseButtonEventArgs);
                return;
            }
        }

        /// <summary>
        /// Mirrors KeyUpEvent for the up-arrow command: a trend or trade group adds a day and a
        /// candle group zooms in. The recorded action uses KEYUP with Key.Up.
        /// </summary>
        public void KeyDownEvent(object sender, EventArgs e)
        {
            var trendChartGroup = this as TrendChartGroup;

            if (trendChartGroup != null)
            {
                trendChartGroup.AddLabel_PreviewMouseDown(sender, e as MouseButtonEventArgs);
                return;
            }

            var candleChartGroup = this as CandleChartGroup;
            if (candleChartGroup != null)
            {
                WeldalioBratenor.Current.SendActionNew(WeldalioBratenorEvent.KEYUP, new BratenorKeyInput { Key_value = Key.Up },
                    WeldalioBratenor.NoneMouse, new string[] { "个股", "图表", "K线", "放大K线" });
                candleChartGroup.HandleZoomAsync(true);
                return;
            }

            var stradeChartGroup = this as Weldalio.DataVisualization.ChartGroup.SuperTradeChartGroups;
            if (stradeChartGroup != null)
            {
                stradeChartGroup.AddLabel_PreviewMouseDown(sender, e as MouseButtonEventArgs);
                return;
            }
        }

        public override void StopDataFeed()
        {
            // Invokes the fallback event directly, so the stop reaches the functions through
            // HandOnToListeners. Delegates subscribed under the StopDataFeed dictionary entry are
            // not called.
            NotifyCostomizedEvent?.Invoke(EventType.StopDataFeed, null);
        }

        public override void MarketChanged(string market)
        {
            // The feed restarts only for a two-character market text whose first occurrence in the
            // security's market text starts at the second character, and only when the security is
            // valid. A null market throws at Length.
            if (market.Length == 2 && !Security.IsNullOrBad(_security) &&
                _security.Market.ToString().IndexOf(market) == 1)
                RestartDataFeed();
        }

        public async Task ChartSizechangedComleted()
        {
            // Callers run on the UI thread, which the check needs. Polls every 50 ms without
            // blocking the UI thread and gives up after 5 tries, so the wait is at most about
            // 250 ms. The task completes the same way whether or not the plot areas became valid.
            for (int i = 0; i < 5 && !IsAllPlotAreaValid(); i++)
            {
                await Task.Delay(50);
            }
        }

        public bool IsAllPlotAreaValid()
        {
            // The dictionary is copied so that a change during the loop cannot break the
            // enumeration. Hidden charts are ignored, and an empty dictionary counts as valid.
            // Every key must be a FrameworkElement.
            foreach (var item in new Dictionary<IChart, IPack>(this.ChartBussinessDic))
            {
                if (((item.Key as FrameworkElement).Visibility == Visibility.Visible) &&
                !ChartHelpers.IsPlotAreaValid(item.Value.PlotAreaData))
                    return false;
            }

            return true;
        }

        public abstract void RegisterFunction(IChartFunction value);
        /// <summary>
        /// indicator_SizeChanged and HandleIndicatorOtherRequest index this dictionary directly, so
        /// every chart in ChartGrid needs an entry.
        /// </summary>
        public Dictionary<IChart, IPack> ChartBussinessDic { get; } = new Dictionary<IChart, IPack>();
        public Dictionary<string, IndicatorsBaseDataHandler> MainIndicatorBtnDic { get; } = new Dictionary<string, IndicatorsBaseDataHandler>();
        public Dictionary<string, IChart> DeputyIndicatorBtnChartDic { get; } = new Dictionary<string, IChart>();
        public List<ToggleButton> AllToggleBtnList { set; get; } = new List<ToggleButton>();
        public List<ToggleButton> AllMainToggleBtnList { get; } = new List<ToggleButton>();
        public List<ToggleButton> AllDeputyToggleBtnList { get; } = new List<ToggleButton>();
        /// <summary>
        /// Keyed by the pack key the combo box was made for. A second box made for the same key
        /// replaces the entry. OnMouseWheelInvoke checks these boxes for an open list.
        /// </summary>
        public Dictionary<string, NoBorderComboBox> DeputyIndicatorComboBoxDic { get; } = new Dictionary<string, NoBorderComboBox>();
        /// <summary>
        /// HandleThemeColorChanged updates this after handling a theme change, even when that
        /// handling failed.
        /// </summary>
        public string color_profile_name { set; get; } = Theme.LastThemeName;

        public abstract void CalcAllChart(bool isPush = false);
        public abstract void InitAllParameter(bool isPush = false);
        public abstract void ReplotAllChart();
        public abstract void ResetAutionRectParamter();
        public bool firstShowIndicators = true;

        /// <summary>
        /// BAR_CHART and VOL do nothing in the base class; a derived group can override this method
        /// to act on them.
        /// </summary>
        public virtual void ShortCutNotify(QuamevikShortCutType shortCut, object paramter = null)
        {
            switch (shortCut)
            {
                case QuamevikShortCutType.SWITCH_MAIN_INDEX: this.SwitchMainIndicator(isPositive: true); break;
                case QuamevikShortCutType.SWITCH_MAIN_INDEX_REVERSE: this.SwitchMainIndicator(isPositive: false); break;
                case QuamevikShortCutType.SWITCH_DEPUTY_INDEX: this.SwitchDeputyIndicator(isPositive: true); break;
                case QuamevikShortCutType.SWITCH_DEPUTY_INDEX_REVERSE: this.SwitchDeputyIndicator(isPositive: false); break;
                case QuamevikShortCutType.HIDE_MAIN_INDEX: this.HideMainIndicator(); break;
                case QuamevikShortCutType.HIDE_DEPUTY_INDEX: this.HideDeputyIndicator(); break;
                case QuamevikShortCutType.ADD_SELF_GROUP: Weldalio.Sdk.SelfStockExtention.SelfStockHelper.AddSecurity(Security); break;
                case QuamevikShortCutType.BAR_CHART:break; // 柱状图
                case QuamevikShortCutType.VOL:break; // vol
                default:
                    break;
            }
        }

        public async Task OpenConditionLineSetTool()
        {
            // IsForbidQuamevikOrder also fills orderSecurity, and the order code below is looked
            // up for that security. Nothing happens when the order is forbidden.
            Security orderSecurity = null;
            // IsForbidQuamevikOrder also fills orderSecurity, the security whose order code is looked
            // up below.
            if (!FutureHelper.IsForbidQuamevikOrder(this.Security, out orderSecurity))
            {
                WeldalioBratenor.Current.SendActionInPage(WeldalioBratenorEvent.OPEN_PRICE_CONDITION, BratenorInputDevice.NONE, BratenorUserInput.NONE,
                    BratenorBurying.NONE, "画线下单");
                FutureHelperCommandArg arg = new FutureHelperCommandArg();
                arg.CommandType = FutureCommandType.ConditionOrder;
                arg.MessageType = CommandMessageType.PriceOrder;
                // The command runs in the continuation after the code arrives, with the main
                // window as its target.
                string code = await FutureHelper.GetQuamevikOrderCode(orderSecurity);
                arg.MessageArg = new object[] { code };
                ConsoleCommands.future_helper_command.command.Execute(arg, System.Windows.Application.Current.MainWindow);
            }
        }

        public void OpenOverLap()
        {
            // Without a valid security no overlay is opened.
            if (Security.IsNullOrBad(this.Security))
                return;
            this.RaiseNotifyCustomizedEvent(EventType.VarityOverlappingOpen, null);
        }

        /// <summary>
        /// In index mode this cycles through the main index panel, otherwise through the
        /// combination panel. isPositive chooses the direction.
        /// </summary>
        private void SwitchMainIndicator(bool isPositive)
        {
            if (IndicatorControl.IsIndexSelected)
            {
                IndicatorControl.SwitchIndicator(IndicatorControl.MainIndexPanel, isPositive);
            }
            else
            {
                IndicatorControl.SwitchIndicator(IndicatorControl.CombinationPanel, isPositive);
            }
        }

        private void SwitchDeputyIndicator(bool isPositive = true)
        {
            if (IndicatorControl.IsIndexSelected)
            {
                IndicatorControl.SwitchIndicator(IndicatorControl.DeputyIndexPanel, isPositive);
            }
            else
            {
                IndicatorControl.SwitchIndicator(IndicatorControl.CombinationPanel, isPositive);
            }
        }

        /// <summary>
        /// Does nothing in combination mode. HideDeputyIndicator, by contrast, hides the
        /// combination panel in that mode.
        /// </summary>
        private void HideMainIndicator()
        {
            if (IndicatorControl.IsIndexSelected)
            {
                IndicatorControl.HideIndicator(IndicatorControl.MainIndexPanel);
            }
        }

        private void HideDeputyIndicator()
        {
            if (IndicatorControl.IsIndexSelected)
            {
                IndicatorControl.HideIndicator(IndicatorControl.DeputyIndexPanel);
            }
            else
            {
                IndicatorControl.HideIndicator(IndicatorControl.CombinationPanel);
            }
        }

        public void DeleteSelfStock()
        {
            // The removal raises SelfStockChanged, and the group's own handler then refreshes the
            // title.
            NewProtocol.SelfStock.Remove(this.Security);
        }

        /// <summary>
        /// With no result the current security is removed from the self-stock list. An unfinished
        /// range selection (Result false) instead sends DrawLine drag permission to the functions.
        /// Other components are ignored.
        /// </summary>
        public void HandleDeleteKey(KeyResultArgs resultArgs)
        {
            if (resultArgs == null)
            {
                this.DeleteSelfStock();
                return;
            }

            switch (resultArgs.ComponentType)
            {
                case ComponentType.RangeSelect:
                {
                    if (resultArgs.Result)
                    {
                        return;
                    }

                    this.RaiseNotifyCustomizedEvent(EventType.AllowFloatWinDragSetNotify,
                        new KeyResultArgs(ComponentType.DrawLine, true));
                }
                    break;
            }
        }

        /// <summary>
        /// Subscribers signal that they consumed the key by setting IsDone on this same args
        /// object.
        /// </summary>
        private bool HandleShortCutKey(KeyResultArgs args, EventType type)
        {
            this.RaiseNotifyCustomizedEvent(type, args);
            if (args.IsDone)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Works in two passes. On the first pass, with no result, any open selection or drawing is
        /// cancelled, or the return command runs with 0. On the second pass the method closes, in
        /// order, the interval statistic, the trend line, the draw cursor, then the courier window
        /// or the cross line, and otherwise runs the return command with 1. A non-null result from
        /// a function either stops (Result true) or falls back to the return command.
        /// </summary>
        public void HandleEscKey(KeyResultArgs resultArgs, bool first = true)
        {
            if (resultArgs == null && first)
            {
                if (this.IsContainsFunction(ComponentType.RangeSelect) ||
                    this.IsContainsFunction(ComponentType.DrawLine) ||
                    this.IsContainsFunction(ComponentType.DrawLineCursor))
                {
                    // A single args object is sent three times and changed between sends. A
                    // handler that keeps the reference sees its final state, which is
                    // DrawLineCursor with Result true.
                    KeyResultArgs esckeyArgs = new KeyResultArgs(ComponentType.RangeSelect, false);
                    this.RaiseNotifyCustomizedEvent(EventType.ShortcutNotify, esckeyArgs);

                    esckeyArgs.ComponentType = ComponentType.DrawLine;
                    this.RaiseNotifyCustomizedEvent(EventType.ShortcutNotify, esckeyArgs);

                    esckeyArgs.ComponentType = ComponentType.DrawLineCursor;
                    esckeyArgs.Result = true;
                    this.RaiseNotifyCustomizedEvent(EventType.ShortcutNotify, esckeyArgs);
                }
                else
                {
                    ConsoleCommands.esc_return_command.command.Execute(0, this.ParentWindow);
                }

                return;
            }

            if (resultArgs == null && !first)
            {
                if (this.IsContainsFunction(ComponentType.IntervalStatistic))
                    this.RaiseNotifyCustomizedEvent(EventType.ShortcutNotify,
                        new KeyResultArgs(ComponentType.IntervalStatistic, true));
                var esckeyArgs = new KeyResultArgs(ComponentType.TrendLine, false);
                // Stops here when a trend line function consumed the Escape.
                if (this.HandleShortCutKey(esckeyArgs, EventType.ShortcutNotify))
                {
                    return;
                }

                if (this.IsContainsFunction(ComponentType.DrawLineCursor))
                {
                    var drawLineArg = new KeyResultArgs(ComponentType.DrawLineCursor, false);
                    drawLineArg.ComponentType = ComponentType.DrawLineCursor;
                    this.RaiseNotifyCustomizedEvent(EventType.ShortcutNotify, drawLineArg);
                }

                // The courier window closes before the cross line does, so one Escape press
                // handles only one of them.
                if (ShowCourierWindow)
                {
                    this.RaiseNotifyCustomizedEvent(EventType.ShowCourierWindow, new CourierEventArgs(CourierEventType.CloseCourierWindow));
                }
                else if (menu_is_show_cross_line)
                {
                    this.RaiseNotifyCustomizedEvent(EventType.ShortcutNotify,
                        new KeyResultArgs(ComponentType.DrawLineCursor, true));
                    this.UpdateCrossLine(new Point(this.ChartGrid.ActualWidth, 21));
                    menu_is_show_cross_line = false;
                    UpdateTitleInfo();
                }
                else
                {
                    ConsoleCommands.esc_return_command.command.Execute(1, this.ParentWindow);
                }

                return;
            }

            if (resultArgs != null)
            {
                if (resultArgs.Result)
                {
                    return;
                }

                if (resultArgs.ComponentType == ComponentType.IntervalStatistic)
                {
                    if (this.menu_is_show_cross_line)
                    {
                        this.menu_is_show_cross_line = false;
                        return;
                    }
                    else
                    {
                        ConsoleCommands.esc_return_command.command.Execute(1, this.ParentWindow);
                    }
                }
                else
                {
                    ConsoleCommands.esc_return_command.command.Execute(0, this.ParentWindow);
                }

                return;
            }
        }

        /// <summary>
        /// The candle group hands the first back press to the interval statistic. Any other group
        /// hides the cross line, or runs the return command with 1 when the cross line is already
        /// hidden. A non-null result counts only for IntervalStatistic; results from other
        /// components are ignored.
        /// </summary>
        public void HandleBackKey(KeyResultArgs resultArgs, bool first = true)
        {
            if (resultArgs == null && first)
            {
                if (this is CandleChartGroup)
                {
                    this.RaiseNotifyCustomizedEvent(EventType.ShortcutNotify,
                        new KeyResultArgs(ComponentType.IntervalStatistic, true));
                }
                else
                {
                    if (menu_is_show_cross_line)
                    {
                        menu_is_show_cross_line = false;
                        return;
                    }
                    else
                    {
                        ConsoleCommands.esc_return_command.command.Execute(1, this.ParentWindow);
                    }
                }

                return;
            }

            if (resultArgs != null && resultArgs.ComponentType == ComponentType.IntervalStatistic)
            {
                if (resultArgs.Result)
                {
                    return;
                }

                if (menu_is_show_cross_line)
                {
                    menu_is_show_cross_line = false;
                    return;
                }
                else
                {
                    ConsoleCommands.esc_return_command.command.Execute(1, this.ParentWindow);
                }

                return;
            }
        }

        /// <summary>
        /// Swaps the two points so that start lies left of end, and the Y values move with their
        /// points. For example, (50,10) and (20,30) become (20,30) and (50,10). Points with equal X
        /// are left as they are.
        /// </summary>
        public void AdjustStartEndPoint(ref Point start, ref Point end)
        {
            var temp = start;
            if (start.X > end.X)
            {
                start = end;
                end = temp;
            }
        }

        public void IntervalStatisticContextMenu_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.RaiseNotifyCustomizedEvent(EventType.ShortcutNotify,
                    new KeyResultArgs(ComponentType.DrawLineCursor, true));
            }
        }

        #region 指数点击指标方法修改
        /// <summary>
        /// An empty hook in the base class, called after main formula data arrives. The argument
        /// asks for deputy charts only.
        /// </summary>
        public virtual void CalIndicatorAllCachedData(bool isOnlyCalDeputy)//是否之计算副图;
        {
        }
        #endregion

        #region 添加到底部的button处理

        /// <summary>
        /// Matches the deputy toggle buttons to the current security. The two QZX buttons show only
        /// for QZX futures. The TAS buttons are hidden and unchecked for any security. The position
        /// buttons show only for futures, spot or options. _security must not be null, and every
        /// deputy button's Tag must be an IndicatorInfo.
        /// </summary>
        protected void HandleIndicatorBtnVisibility()
        {
            if (!Helpers.IsQzxFuture(Security))
            {
                foreach (var item in AllDeputyToggleBtnList)
                {
                    if ((item.Tag as IndicatorInfo).PackKey == IndicatorKeys.FutureQZXVolumePack ||
                        (item.Tag as IndicatorInfo).PackKey == IndicatorKeys.CandleFutureQZXPack)
                    {
                        if (item.IsChecked == true)
                        {
                            item.IsChecked = false;
                            // One flag covers both QZX keys. On restore, only the first QZX button
                            // in list order is checked again and the flag is cleared.
                            isQzxAutoClose = true;
                        }

                        item.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else
            {
                foreach (var item in AllDeputyToggleBtnList)
                {
                    if ((item.Tag as IndicatorInfo).PackKey == IndicatorKeys.FutureQZXVolumePack ||
                        (item.Tag as IndicatorInfo).PackKey == IndicatorKeys.CandleFutureQZXPack)
                    {
                        if (isQzxAutoClose)
                        {
                            item.IsChecked = true;
                            isQzxAutoClose = false;
                        }

                        item.Visibility = Visibility.Visible;
                    }
                }
            }

            foreach (var item in AllDeputyToggleBtnList)
            {
                if ((item.Tag as IndicatorInfo).PackKey == IndicatorKeys.TASVolumePack ||
                    (item.Tag as IndicatorInfo).PackKey == IndicatorKeys.CandleTASVolumePack)
                {
                    if (item.IsChecked == true)
                    {
                        item.IsChecked = false;
                        isTasAutoClose = true;
                    }

                    item.Visibility = Visibility.Collapsed;
                }
                else if ((item.Tag as IndicatorInfo).PackKey == IndicatorKeys.PositionPack ||
                         (item.Tag as IndicatorInfo).PackKey == IndicatorKeys.CandlePositionPack)
                {
                    // Position buttons that become hidden are unchecked with nothing remembered,
                    // so they are not checked again when a supporting market returns.
                    var result = _security.Market.IsFutureOrSpot() || _security.Market.IsOption();
                    if (!result)
                    {
                        item.IsChecked = false;
                    }

                    item.Visibility = result ? Visibility.Visible : Visibility.Collapsed;
                }
            }

            this.SetBigVolumeState();

            SetVolumeState();
        }

        /// <summary>
        /// The big-volume button shows for China futures and options. In other markets it is
        /// unchecked, with _isTasMuaulyClose remembering that it was checked, and then hidden.
        /// </summary>
        private void SetBigVolumeState()
        {
            if (Security.Market.IsChinaFutures() || Security.Market.IsOption())
            {
                foreach (var item in AllDeputyToggleBtnList)
                {
                    if ((item.Tag as IndicatorInfo).PackKey == IndicatorKeys.BigVolumePack)
                    {
                        if (_isTasMuaulyClose)
                        {
                            item.IsChecked = true;
                            _isTasMuaulyClose = false;
                        }

                        item.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                foreach (var item in AllDeputyToggleBtnList)
                {
                    if ((item.Tag as IndicatorInfo).PackKey == IndicatorKeys.BigVolumePack)
                    {
                        if (item.IsChecked == true)
                        {
                            item.IsChecked = false;
                            _isTasMuaulyClose = true;
                        }

                        item.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// The volume buttons are hidden and unchecked for the listed foreign-exchange and
        /// precious-metal markets. They are checked again once when another market comes, if they
        /// were unchecked here.
        /// </summary>
        private void SetVolumeState()
        {
            if (_security.Market.IsOneOf(Markets.BasicForeignExchange, Markets.RegularForeignExChange,
                Markets.ReverseForeignExchange, Markets.CrossForeignExchange, Markets.PreciousMetal))
            {
                foreach (var item in AllDeputyToggleBtnList)
                {
                    if ((item.Tag as IndicatorInfo).PackKey == IndicatorKeys.VolumePack ||
                        (item.Tag as IndicatorInfo).PackKey == IndicatorKeys.candle_volume_pack)
                    {
                        if (item.IsChecked == true)
                        {
                            item.IsChecked = false;
                            isVolumeAutoClose = true;
                        }

                        item.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else
            {
                foreach (var item in AllDeputyToggleBtnList)
                {
                    if ((item.Tag as IndicatorInfo).PackKey == IndicatorKeys.VolumePack ||
                        (item.Tag as IndicatorInfo).PackKey == IndicatorKeys.candle_volume_pack)
                    {
                        if (isVolumeAutoClose)
                        {
                            item.IsChecked = true;
                            isVolumeAutoClose = false;
                        }

                        item.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// The checks run in order: manager turned off, no parent window, or a tick group each hide
        /// only the manager button. Otherwise A-share and B-share securities show both the manager
        /// and edit buttons, and other markets hide both.
        /// </summary>
        protected void SetIndicatorManagerVisibility()
        {
            if (!this.IsShowIndicatorManage)
            {
                this.IndicatorControl.IndexManagerBtn.Visibility = Visibility.Collapsed;
                return;
            }
            if (this.ParentWindow == null || this is TickChartGroup)
            {
                this.IndicatorControl.IndexManagerBtn.Visibility = Visibility.Collapsed;
                return;
            }
            if (Security.Market.IsOneOfShanghaiShenzhenStockA() || Security.Market.IsOneOfStockB())
            {
                this.IndicatorControl.IndexManagerBtn.Visibility = Visibility.Visible;
                this.IndicatorControl.IndexEditBtn.Visibility = Visibility.Visible;
            }
            else
            {
                this.IndicatorControl.IndexManagerBtn.Visibility = Visibility.Collapsed;
                this.IndicatorControl.IndexEditBtn.Visibility = Visibility.Collapsed;
            }
        }

        #region 副图的处理

        public void DeputyChart_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only single clicks are reported. The second click of a double click has ClickCount 2
            // and is left to DeputyChart_MouseDoubleClick.
            if (e.ClickCount == 1)
                RaiseNotifyCustomizedEvent(EventType.DeputyChartMouseDown, e);
        }

        public void DeputyChart_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            IsVisibleChangedArgs isVisibleChangedArgs = new IsVisibleChangedArgs((bool)e.NewValue);
            RaiseNotifyCustomizedEvent(EventType.DeputyChartIsVisibleChanged, isVisibleChangedArgs);
        }

        public void Deputychart_MouseUp(object sender, MouseButtonEventArgs e)
        {
            RaiseNotifyCustomizedEvent(EventType.DeputyChartMouseUp, e);
        }

        /// <summary>
        /// Toggles between one expanded deputy and all deputies. sender must be a Chart, and row 0
        /// is left to the master. Expanding gives the clicked row DeputyRowWeight times the number
        /// of non-master charts and sets every other deputy row to Auto. For example, three
        /// deputies at weight 3 give the clicked row 9 stars beside the master's 8.
        /// </summary>
        public void DeputyChart_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var currentchart = sender as Chart;
            ChartEventArgs chartArgs = new ChartEventArgs { RealEventArgs = e };
            RaiseNotifyCustomizedEvent(EventType.DeputyChartMouseDoubleClick, chartArgs);
            is_expanding_indicator = !(is_expanding_indicator);
            if (is_expanding_indicator)
            {
                int count = 0;

                foreach (var item in ChartGrid.Children)
                {
                    if (item != null)
                    {
                        var chart = item as Chart;
                        // The count includes deputies that were already hidden, so the expanded
                        // row gets the combined weight of all of them.
                        if (chart != MasterChart) count++;
                        if (chart.Visibility == Visibility.Visible && chart != currentchart && chart != MasterChart)
                            chart.Visibility = Visibility.Collapsed;
                    }
                }

                // This handler removes itself on its first call. That call comes after the new
                // layout, so the chart's plot area is resized and the data recalculated.
                currentchart.AsFrameworkElement().SizeChanged += this.indicator_SizeChanged;
                int curentRow = Grid.GetRow(currentchart);
                for (int i = 1; i < ChartGrid.RowDefinitions.Count; i++)
                {
                    if (curentRow == i)
                    {
                        ChartGrid.RowDefinitions[i].Height = new GridLength(DeputyRowWeight * count, GridUnitType.Star);
                    }
                    else
                    {
                        ChartGrid.RowDefinitions[i].Height = GridLength.Auto;
                    }
                }
            }
            else
            {
                RusumeDeputyHeght();
            }

            // After either branch, the last visible chart in row order is the one that shows the x
            // axis.
            ResetXAxisVisiblity();
        }

        /// <summary>
        /// Shows every deputy chart and resets rows 1 and below to the deputy weight. Removing the
        /// size handler before adding it keeps it attached exactly once for each chart.
        /// </summary>
        public void RusumeDeputyHeght()
        {
            is_expanding_indicator = false;
            foreach (var item in ChartGrid.Children)
            {
                if (item != null)
                {
                    var chart = item as Chart;
                    if (chart != MasterChart)
                    {
                        chart.Visibility = Visibility.Visible;
                        chart.AsFrameworkElement().SizeChanged -= this.indicator_SizeChanged;
                        chart.AsFrameworkElement().SizeChanged += this.indicator_SizeChanged;
                    }
                }
            }

            for (int i = 1; i < ChartGrid.RowDefinitions.Count; i++)
            {
                ChartGrid.RowDefinitions[i].Height = new GridLength(DeputyRowWeight, GridUnitType.Star);
            }
        }

        /// <summary>
        /// A one-shot handler. It gives the chart's plot area the new size, stores that area in the
        /// chart's pack, then recalculates everything, refreshes the title when a valid security
        /// exists, and raises DeputyChartSizeChanged.
        /// </summary>
        public void indicator_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            IChart target = sender as IChart;
            target.AsFrameworkElement().SizeChanged -= this.indicator_SizeChanged;
            target.GetPlotAreaData()
                .SetParentSize(new Size(target.AsFrameworkElement().ActualWidth,
                    target.AsFrameworkElement().ActualHeight));
            ChartBussinessDic[target].PlotAreaData = target.GetPlotAreaData();

            HandleAddDeputyIndicator();

            if (!Security.IsNullOrBad(this.Security))
            {
                UpdateTitleInfo();
            }

            RaiseNotifyCustomizedEvent(EventType.DeputyChartSizeChanged,
                new ChartEventArgs { RealEventArgs = e });
        }

        /// <summary>
        /// Pending extra request fields take precedence: the flag is cleared and the feed is
        /// restarted instead of recalculating. Otherwise the three derived steps run in order, but
        /// only with a valid security and all visible plot areas valid. The extra requests then
        /// start without being awaited, so this method returns at their first await.
        /// </summary>
        public void HandleAddDeputyIndicator()
        {
            isAddDeputyIndicator = false;
            if (isAddAdditionRequestField)
            {
                isAddAdditionRequestField = false;
                this.StartDataFeed();
                return;
            }

            if (Security.IsNullOrBad(Security) || !IsAllPlotAreaValid())
            {
                return;
            }

            CalcAllChart();
            InitAllParameter();
            ReplotAllChart();
            HandleAllIndicatorOtherRequest();
        }

        /// <summary>
        /// Charts are handled one after another. An exception is logged and skips the charts that
        /// remain, but the title refresh and NotifyReticleLink still run afterwards.
        /// </summary>
        public virtual async Task HandleAllIndicatorOtherRequest()
        {
            try
            {
                foreach (IChart chart in ChartGrid.Children)
                    await HandleIndicatorOtherRequest(chart);
            }
            catch (Exception e)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo
                    {
                        WidgetName = nameof(BaseChartGroup),
                        Business = nameof(HandleAllIndicatorOtherRequest),
                        Message = "处理指标额外请求（内部包含了重新计算和初始化，不放在外部计算和初始化是为了避免其他指标以及主图的延迟刷新）"
                    }, e);
            }

            UpdateTitleInfo();
            NotifyReticleLink();
        }

        /// <summary>
        /// An empty hook in the base class, called after every chart's extra data has been handled.
        /// </summary>
        protected virtual void NotifyReticleLink()
        {
            
        }

        /// <summary>
        /// For a candle pack, the visible main indicators that need extra data are requested. For
        /// other packs, every entry of MainIndicatorBtnDic and the pack itself are requested. When
        /// requests were started, or a MyLanguage formula or pack is involved, the method waits for
        /// all of them, recomputes cached data where needed, then recalculates, initializes and
        /// replots this chart and raises YRangeChanged. With none of these, the chart is left as it
        /// is.
        /// </summary>
        public async Task HandleIndicatorOtherRequest(IChart chart)
        {
            List<Task> tasks = new List<Task>();
            var hasMainIndicator = false;
            if (this.ChartBussinessDic[chart] is CandlePack pack)
            {
                foreach (var item in pack.currentMainIndicators)
                {
                    if (item is CandleFormulaDataHandler handler &&
                        handler._indicatorLanguageType == IndicatorLanguageType.MyLanguage)
                    {
                        hasMainIndicator = true;
                    }

                    if (item.IsNeedRequestOtherData && item.IsVisible)
                    {
                        tasks.Add(item.RequestOtherData());
                    }
                }
            }
            else
            {
                if (MainIndicatorBtnDic != null)
                    foreach (var item in MainIndicatorBtnDic)
                    {
                        if (item.Value.IsNeedRequestOtherData && item.Value.IsVisible)
                        {
                            tasks.Add(item.Value.RequestOtherData());
                        }
                    }

                if (ChartBussinessDic[chart].IsNeedRequestOtherData)
                {
                    tasks.Add(ChartBussinessDic[chart].RequestOtherData());
                }
            }

            if (ChartBussinessDic[chart] is CandleMyLanguagePack || hasMainIndicator || tasks.Count > 0)
            {
                await Task.WhenAll(tasks);
                if (ChartBussinessDic[chart] is CandleMyLanguagePack || hasMainIndicator)
                {
                    this.CalIndicatorAllCachedData(false);
                }

                ChartBussinessDic[chart].CalcPlotData(Security);
                ChartBussinessDic[chart].PlotParameterInit();
                chart.Replot();
                RaiseNotifyCustomizedEvent(EventType.YRangeChanged, null);
            }
        }

        #endregion

        protected virtual void AddIndicatorKeys(HashSet<string> IndicatorKeys)
        {
        }

        internal virtual void RemoveMainChart(string btn)
        {
        }

        internal virtual void RemoveDeputyChart(string btn)
        {
        }

        /// <summary>
        /// isRemoveDeputyIndicator is true while a combo box replaces one deputy with another.
        /// isAddAdditionRequestField makes the next HandleAddDeputyIndicator restart the feed.
        /// is_expanding_indicator tracks the double-click expansion.
        /// </summary>
        protected bool isRemoveDeputyIndicator = false;
        protected bool isAddDeputyIndicator = false;
        protected bool isAddAdditionRequestField = false;

        protected bool is_expanding_indicator = false;

        #region 添加，修改，删除指标有关

        /// <summary>
        /// 指标并排
        /// </summary>
        protected bool _isDiyReloadIndicator = false;

        protected void DiyReloadIndicator()
        {
        }
        #endregion

        /// <summary>
        /// Each call restarts a 150 ms timer, so ReplotAllChart runs once after the calls stop. For
        /// example, calls at 0, 100 and 200 ms give a single replot at about 350 ms.
        /// </summary>
        protected void ResizeIndicatorsPanel()
        {
            if (m_resize_timer == null)
            {
                m_resize_timer = new DispatcherTimer();
                m_resize_timer.Interval = new TimeSpan(0, 0, 0, 0, 150);
                m_resize_timer.Tick += (sender1, e1) =>
                {
                    m_resize_timer.Stop();
                    ReplotAllChart();
                };
            }

            m_resize_timer.Stop();
            m_resize_timer.Start();
        }

        /// <summary>
        /// Walks the rows from 0 to the child count minus one and turns the x axis off for every
        /// chart found. It then turns it on for the last visible chart, or for MasterChart when
        /// none is visible. Rows numbered at or beyond the child count are not visited, so rows
        /// need to be contiguous, which ResetGridIndex ensures.
        /// </summary>
        public void ResetXAxisVisiblity()
        {
            IChart lastVisibleChart = MasterChart;
            for (int i = 0; i < ChartGrid.Children.Count; i++)
            {
                int row = i;
                var chart = ChartGrid.Children.Cast<UIElement>().FirstOrDefault(it => Grid.GetRow(it) == row) as IChart;
                if (chart != null)
                {
                    if ((chart as Chart).Visibility == Visibility.Visible)
                    {
                        lastVisibleChart = chart;
                    }

                    if (ChartBussinessDic.TryGetValue(chart, out var pack))
                    {
                        pack.XAxisVisiblity = false;
                    }
                }
            }

            if (ChartBussinessDic.TryGetValue(lastVisibleChart, out var lastPack))
            {
                lastPack.XAxisVisiblity = true;
            }
        }

        /// <summary>
        /// Renumbers the rows in their current order with no gaps. For example, rows 0, 2 and 5
        /// become 0, 1 and 2. When two children share a row, the later one overwrites the earlier
        /// in the sorted map, so the earlier keeps its old row.
        /// </summary>
        public void ResetGridIndex()
        {
            var rowElements = new SortedDictionary<int, UIElement>();
            foreach (object child in ChartGrid.Children)
            {
                int row = Grid.GetRow(child as UIElement);
                rowElements[row] = child as UIElement;
            }

            int index = 0;
            foreach (var pair in rowElements)
            {
                pair.Value.SetValue(Grid.RowProperty, index++);
            }
        }

        /// <summary>
        /// Gives each pack its chart's current plot area. The parent size is updated only once the
        /// chart has been laid out with a positive width and height. The group's axis widths are
        /// copied in either way.
        /// </summary>
        public void ResetPlotArea()
        {
            foreach (IChart chart in ChartGrid.Children)
            {
                var plotArea = chart.GetPlotAreaData();
                var pack = chart.bussinessPack;
                if (plotArea != null && pack != null)
                {
                    pack.PlotAreaData = plotArea;
                    double width = chart.AsFrameworkElement().ActualWidth;
                    double height = chart.AsFrameworkElement().ActualHeight;
                    if (width > 0 && height > 0)
                    {
                        plotArea.SetParentSize(new Size(width, height));
                    }

                    plotArea.LeftAxisWidth = LeftAxisWidth;
                    plotArea.RightAxisWidth = RightAxisWidth;
                }
            }
        }

        #region 添加, 修改, 删除, 显示指标图

        protected bool IsReplaceIndicator { set; get; } = false;

        /// <summary>
        /// Replaces the deputy shown in btn's pane with the chosen pack. The new chart takes the
        /// old chart's row, and the old one is turned off before everything is recalculated. In
        /// index mode the stored layout string and a usage record are updated. In combination mode
        /// the indicator control swaps the keys.
        /// </summary>
        private void ComboBoxItemSelected(NoBorderComboBox btn, object sender)
        {
            string btnPackKey = btn.Tag as string;
            IChart curentChart;
            // The current pack must have a chart in DeputyIndicatorBtnChartDic. Otherwise
            // curentChart stays null and Grid.GetRow throws further down.
            DeputyIndicatorBtnChartDic.TryGetValue(btnPackKey, out curentChart);
            string selectPackKey = ((ComboBoxItem)sender).Tag as string;
            if (btnPackKey == selectPackKey)
            {
                return;
            }

            if (is_expanding_indicator)
            {
                RusumeDeputyHeght();
            }

            var selectPackContent = GetTurnBtnContent(selectPackKey);
            // These three cases map a display name to the name that the layout string stores.
            if (selectPackContent == "W&R")
            {
                selectPackContent = "WR";
            }
            else if (selectPackContent.Equals(Theme.Languages.GetCurrentLanguageText("市场情绪", false, false)))
            {
                selectPackContent = "SCQX";
            }
            else if (selectPackKey.Equals(Weldalio.Sdk.IndicatorKeys.CandleBollMelviNexPack))
            {
                selectPackContent = Weldalio.Sdk.IndicatorKeys.CandleBollMelviNexPack;
            }

            var strValue =
                personal_center.instance.GetLayoutValue(IndicatorGroupName,
                    (this is TrendChartGroup) ? "trend_index" : "candle_index");
            var btnPackContent = btnPackKey == Weldalio.Sdk.IndicatorKeys.CandleBollMelviNexPack
                ? Weldalio.Sdk.IndicatorKeys.CandleBollMelviNexPack
                : GetTurnBtnContent(btnPackKey);
            // string.Replace changes every occurrence of the old pack's text in the layout string.
            strValue = strValue.Replace(personal_center.instance.resetvalue(btnPackContent),
                personal_center.instance.resetvalue(selectPackContent));
            int curentRow = Grid.GetRow(curentChart as Chart);
            isRemoveDeputyIndicator = true;
            IsReplaceIndicator = true;
            // Checking the new pack must create its chart and register it in
            // DeputyIndicatorBtnChartDic, because the next lookup reads it from there.
            SetBtnChecked(selectPackKey, true, false);
            IsReplaceIndicator = false;
            IChart selectPackChart;
            DeputyIndicatorBtnChartDic.TryGetValue(selectPackKey, out selectPackChart);
            Grid.SetRow(selectPackChart.AsFrameworkElement(), curentRow);
            SetBtnChecked(btnPackKey, false, false);
            HandleAddDeputyIndicator();
            isRemoveDeputyIndicator = false;
            if (IndicatorControl.IsIndexSelected)
            {
                personal_center.instance.SetValue(
                    "layout_set/layout_btn_state/" + IndicatorGroupName + "/" +
                    ((this is TrendChartGroup) ? "trend_index" : "candle_index"), strValue, true);
                WeldalioBratenor.Current.SendActionNew(WeldalioBratenorEvent.REFRESH, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[]
                {
                    "个股",
                    "图表",
                    (this is TrendChartGroup) ? "分时" : "K线",
                    "指标",
                    selectPackContent,
                    "切换"
                });
            }
            else
            {
                IndicatorControl.ReplaceCombinationIndicator(btnPackKey, selectPackKey);
            }
        }

        /// <summary>
        /// In index mode the answer comes from AllIndicatorInfos, matching both key and main/deputy
        /// kind. Otherwise the indicator control's selected keys are used.
        /// </summary>
        protected bool IsPackSelected(string packKey, bool isMain)
        {
            if (IndicatorControl.IsIndexSelected)
            {
                return AllIndicatorInfos.FirstOrDefault(it => it.PackKey == packKey && it.IsMainPack == isMain)?.IsSelected == true;
            }
            return IndicatorControl.GetSelectedPackKeys(isMain).Contains(packKey);
        }

        /// <summary>
        /// When the indicator control has a button for the key, that button handles the change.
        /// Otherwise checking shows the chart under its display name. Unchecking goes to
        /// RemoveDeputyChart whatever isMain is.
        /// </summary>
        protected void SetBtnChecked(string packKey, bool isChecked, bool isMain)
        {
            if (!IndicatorControl.SetBtnChecked(packKey, isChecked))
            {
                if (isChecked)
                {
                    var packName = this.GetTurnBtnContent(packKey);
                    this.ShowChart(packKey, packName, isMain);
                    return;
                }
                RemoveDeputyChart(packKey);
            }
        }

        /// <summary>
        /// The list is rebuilt each time it opens, so it reflects the packs in use right now.
        /// Turning off content scrolling makes the list scroll by pixels.
        /// </summary>
        private void NoBorderComboBox_DropDownOpened(object sender, EventArgs e)
        {
            var btn = sender as NoBorderComboBox;
            btn?.SetCurrentValue(ScrollViewer.CanContentScrollProperty, false);
            AddIndicators(btn, btn.Tag as string);
        }

        /// <summary>
        /// The box is disabled on mini charts and hidden when IsShowIndicatorListBtn is false at
        /// creation. It is registered under its pack key before its items are added.
        /// </summary>
        protected NoBorderComboBox MakeIndicatorListButton(string packKey)
        {
            var btn = new NoBorderComboBox()
            {
                Margin = new Thickness() { Left = 4 },
                IsEnabled = !this.IsMiniChart,
                Visibility = this.IsShowIndicatorListBtn ? Visibility.Visible : Visibility.Collapsed
            };

            btn.FontSize = Theme.Fonts.Smaller;
            btn.Tag = packKey;
            DeputyIndicatorComboBoxDic[packKey] = btn;
            this.AddIndicators(btn, packKey);

            btn.DropDownOpened += NoBorderComboBox_DropDownOpened;
            return btn;
        }

        /// <summary>
        /// The list holds the box's own pack plus every deputy pack not already in use, minus the
        /// unsupported keys. For example, with deputies A, B and C in use as A and B, the box for A
        /// lists A and C with A selected. Each rebuild makes fresh items with their own Selected
        /// handlers. Removing before adding keeps a single visibility handler.
        /// </summary>
        public void AddIndicators(NoBorderComboBox btn, string btnPackKey)
        {
            btn.Tag = btnPackKey;
            btn.Items.Clear();
            btn.IsVisibleChanged -= Btn_IsVisibleChanged;
            btn.IsVisibleChanged += Btn_IsVisibleChanged;
            var departIndexPackKeys = IndicatorControl.GetDeputyAllIndexPackKeys();

            List<string> usedPackKeys;
            if (IndicatorControl.IsIndexSelected)
            {
                usedPackKeys = this.AllIndicatorInfos.Where(it => !it.IsMainPack && it.IsSelected == true).Select(it => it.PackKey).ToList();
            }
            else
            {
                usedPackKeys = IndicatorControl.GetSelectedPackKeys(false);
            }

            foreach (var key in departIndexPackKeys)
            {
                if (IndicatorComboBoxUnSupportedPackKeys.Contains(key))
                {
                    continue;
                }

                if (btnPackKey == key || usedPackKeys == null || !usedPackKeys.Contains(key))
                {
                    var comboBoxItem = AddComboBoxItem(key);
                    btn.Items.Add(comboBoxItem);
                    if (btnPackKey == key)
                    {
                        // The own item is selected before its Selected handler is attached, so
                        // this does not start a replacement.
                        btn.SelectedItem = comboBoxItem;
                    }

                    comboBoxItem.Selected += (sender1, e1) => { this.ComboBoxItemSelected(btn, sender1); };
                }
            }
        }

        /// <summary>
        /// When the box becomes visible again, the item matching the box's Tag is selected again.
        /// </summary>
        void Btn_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var newValue = (bool)e.NewValue;
            // 如果被隐藏了就直接返回,当Combobox打开的时候，View层会做相应的操作
            if (newValue == false) return;
            var comboBox = sender as NoBorderComboBox;
            if (comboBox != null)
            {
                var packKey = comboBox.Tag as String;
                if (packKey != null)
                {

                    foreach (ComboBoxItem item in comboBox.Items)
                    {
                        var key = item.Tag as String;
                        if (key != null)
                        {
                            if (key == packKey)
                            {
                                comboBox.SelectedItem = item;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the pack's display name and shortens the two L2 names. For script keys it uses the
        /// part of the key after the prefix, so "PineScript_abc" shows "abc" whatever the script is
        /// named. The result is then passed through DisplayUtils.
        /// </summary>
        private ComboBoxItem AddComboBoxItem(string packKey)
        {
            string content = GetTurnBtnContent(packKey);
            if (content == Theme.Languages.GetCurrentLanguageText("L2-资金抄底", false, false))
                content = Theme.Languages.GetCurrentLanguageText("资金抄底", false, false);
            if (content == Theme.Languages.GetCurrentLanguageText("L2-资金仓位", false, false))
                content = Theme.Languages.GetCurrentLanguageText("资金仓位", false, false);
            if (packKey.StartsWith("PineScriptMain_"))
                content = packKey.Substring("PineScriptMain_".Length);
            else if (packKey.StartsWith("PineScript_"))
                content = packKey.Substring("PineScript_".Length);

            content = DisplayUtils.ProcessIndexNameForDisplay(content);

            var comboBoxItem = new ComboBoxItem
            {
                Content = content,
                Tag = packKey,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            return comboBoxItem;
        }

        #endregion

        /// <summary>
        /// The lookup tries the display-name table first, then a script with this ID, and falls
        /// back to the key itself.
        /// </summary>
        public string GetTurnBtnContent(string keyStr)
        {
            string content;
            if (!system_variable_instance.instance.key_to_display_name.TryGetValue(keyStr, out content))
            {
                var script = Singleton<PineScriptManagerImpl>.GetInstance().GetScriptByID(keyStr);
                content = script?.Name ?? keyStr;
            }

            return content;
        }

        /// <summary>
        /// Main buttons match on PackName only, deputy buttons on PackName or PackKey. Returns null
        /// when nothing matches.
        /// </summary>
        public ToggleButton FindIndexBtn(string name)
        {
            ToggleButton btn = null;
            foreach (ToggleButton item in AllMainToggleBtnList)
            {
                if ((item.Tag as IndicatorInfo).PackName.Equals(name))
                {
                    btn = item;
                    break;
                }
            }

            if (btn == null)
            {
                foreach (ToggleButton item in AllDeputyToggleBtnList)
                {
                    IndicatorInfo indicatorInfo = item.Tag as IndicatorInfo;
                    if (indicatorInfo.PackName.Equals(name) ||
                        indicatorInfo.PackKey.Equals(name))
                    {
                        btn = item;
                        break;
                    }
                }
            }

            return btn;
        }

        protected Label MakeDelButton(string key)
        {
            var label = new Label();
            label.Margin = new Thickness() { Left = 2, Right = 2 };
            label.VerticalAlignment = VerticalAlignment.Center;
            label.Tag = key;
            label.Content = new WeldalioIcon("DrawingGroup.Deleted");
            // An empty key does nothing. Otherwise the pack is unchecked, the expanded view is
            // undone, and the pack is removed from the combination.
            label.MouseDown += (sender, e) =>
            {
                string packKey = (sender as Label).Tag as string;
                if (!string.IsNullOrEmpty(packKey))
                {
                    SetBtnChecked(packKey, false, false);
                    if (is_expanding_indicator)
                        RusumeDeputyHeght();
                    IndicatorControl.RemoveCombinationIndicator(packKey);
                }
            };
            return label;
        }

        protected Label MakeEditButton(string key)
        {
            var label = new Label();
            label.Margin = new Thickness() { Left = 2, Right = 2 };
            label.VerticalAlignment = VerticalAlignment.Center;
            label.Tag = key;
            label.Content = new WeldalioIcon("DrawingGroup.Tool.Edit") { IconStretch = Stretch.None };
            // Opens the right-hand page to add an indicator identified by the pack key. The name
            // is filled in only when a script with that key exists.
            label.MouseDown += (sender, e) =>
            {
                var packKey = (sender as Label).Tag as string;
                OpenQuotePageRightEventArgs openQuotePageRightEventArgs = new OpenQuotePageRightEventArgs();
                openQuotePageRightEventArgs.UniqueId = packKey;
                var script = Singleton<PineScriptManagerImpl>.GetInstance().GetScriptByID(packKey);
                if (script != null)
                {
                    openQuotePageRightEventArgs.IndicatorName = script.Name;
                }

                openQuotePageRightEventArgs.Operation = OpenQuotePageRightEventArgs.Action.ADD_INDICATOR;
                ConsoleCommands.OpenQuotePageRightPageCommand.command.Execute(openQuotePageRightEventArgs,
                    System.Windows.Application.Current.MainWindow);
            };
            return label;
        }

        #region 指标管理界面

        /// <summary>
        /// Hiding removes the control and its row from ContentGrid. Grid.GetRow returns 0 for an
        /// element with no row set, so the check does not stop the removal. Showing again only
        /// changes Visibility and does not put the control back into the grid.
        /// </summary>
        public bool ShowIndicatorPanel
        {
            get => _ShowIndicatorPanel;
            set
            {
                _ShowIndicatorPanel = value;
                this.IndicatorControl.Visibility = !value ? Visibility.Collapsed : Visibility.Visible;

                if (!value)
                {
                    var row = Grid.GetRow(this.IndicatorControl);
                    if (row >= 0)
                    {
                        this.ContentGrid.Children.Remove(this.IndicatorControl);
                        this.ContentGrid.RowDefinitions.Remove(this.ContentGrid.RowDefinitions[row]);
                    }
                }
            }
        }

        public bool IsShowIndicatorManage { set; get; }
        /// <summary>
        /// Writing this public field directly skips the property's visibility and row handling.
        /// </summary>
        public bool _ShowIndicatorPanel = true;

        /// <summary>
        /// Whether the title shows the main-chart switch (candle, trend, tick). The built chart groups place no such
        /// switch, so the flag is only kept for the pages that turn it off.
        /// </summary>
        public bool IsShowMainChartBtn { get; set; } = true;

        private ChartGridLayoutParams _chartGridLayoutSetting;
        private bool _isEnableIndicatorTitlePanel = true;

        /// <summary>
        /// Defaults to 8 stars for the master and 3 for each deputy until a layout setting is
        /// assigned.
        /// </summary>
        private double MasterRowWeight => _chartGridLayoutSetting?.MasterWeight ?? 8;

        private double DeputyRowWeight => _chartGridLayoutSetting?.DeputyWeight ?? 3;

        /// <summary>
        /// The row weights of the master chart (row 0) and the deputies; setting it reweighs the rows there are and
        /// those added later.
        /// </summary>
        public ChartGridLayoutParams ChartGridLayoutSetting
        {
            get => _chartGridLayoutSetting;
            set
            {
                _chartGridLayoutSetting = value;
                for (int i = 0; i < ChartGrid.RowDefinitions.Count; i++)
                {
                    // Only star rows are reweighed. Rows set to Auto by an expanded deputy keep
                    // their size until RusumeDeputyHeght runs.
                    if (ChartGrid.RowDefinitions[i].Height.IsStar)
                        ChartGrid.RowDefinitions[i].Height = new GridLength(i == 0 ? MasterRowWeight : DeputyRowWeight, GridUnitType.Star);
                }
            }
        }

        /// <summary>Shows or hides the top title bar of every chart the group holds.</summary>
        public bool IsEnableIndicatorTitlePanel
        {
            get => _isEnableIndicatorTitlePanel;
            set
            {
                _isEnableIndicatorTitlePanel = value;
                foreach (var chart in ChartGrid.Children.OfType<IChart>())
                    chart.GetElementMask().HideTopTitleBar(value);
            }
        }

        /// <summary>
        /// Whether the panes' indicator lists (the combo boxes at the left of a pane's title) are shown; read when a
        /// pane's title is made, so it is set before InitializeLayout.
        /// </summary>
        public bool IsShowIndicatorListBtn { get; set; } = true;

        /// <summary>
        /// Whether the panes' indicator setting buttons are shown; read when a pane's title is made.
        /// </summary>
        public bool IsShowIndicatorSetBtn { get; set; } = true;

        /// <summary>
        /// The indicators opened in the panes: the shown keys under the name the pop-ups set them by.
        /// </summary>
        public HashSet<string> OpenedIndicatorKeys
        {
            get => this.ShowIndicatorKeys;
            set => this.ShowIndicatorKeys = value;
        }

        /// <summary>
        /// Shows or hides the indicator panel from outside, and with it the indicator manager button. Hiding takes
        /// the panel's row out, so it is done only when the panel is shown.
        /// </summary>
        public void OuterSetIndicatorPanelVisible(bool isVisible, bool isShowManageBtn)
        {
            // The manager button is only hidden here, never shown. SetIndicatorManagerVisibility
            // reads IsShowIndicatorManage to show it again.
            this.IsShowIndicatorManage = isShowManageBtn;
            if (!isShowManageBtn)
            {
                this.IndicatorControl.IndexManagerBtn.Visibility = Visibility.Collapsed;
            }
            if (this.ShowIndicatorPanel != isVisible)
            {
                this.ShowIndicatorPanel = isVisible;
            }
        }

        /// <summary>
        /// The pack travels in Tag for SetButton_MouseDown. Visibility is read from
        /// IsShowIndicatorSetBtn only at creation.
        /// </summary>
        protected Label MakeSettingButton(BasePack pack)
        {
            var Setlabel = new Label();
            Setlabel.Margin = new Thickness { Left = 2, Right = 2 };
            Setlabel.Tag = pack;
            Setlabel.VerticalAlignment = VerticalAlignment.Center;
            Setlabel.Content = new WeldalioIcon("DrawingGroup.Settings");
            Setlabel.MouseDown += SetButton_MouseDown;
            Setlabel.Visibility = this.IsShowIndicatorSetBtn ? Visibility.Visible : Visibility.Collapsed;

            return Setlabel;
        }

        protected WeldalioSecondaryBorderButton MakeDetailButton(BasePack pack)
        {
            WeldalioSecondaryBorderButton btn = new WeldalioSecondaryBorderButton();
            btn.Margin = new Thickness() { Right = 8 };
            btn.Tag = pack;
            ContentControlExtension.SetContentKey(btn, "Product.IndexDetail");
            btn.Click += this.OnIndexDetailClick;
            return btn;
        }

        private void OnIndexDetailClick(object sender, RoutedEventArgs e)
        {
            var pack = (sender as WeldalioSecondaryBorderButton).Tag as BasePack;
            this.OpenIndicatorDetailWin(pack);
            // The click is marked handled so it does not bubble up to the chart underneath.
            e.Handled = true;
        }

        /// <summary>
        /// The pack key decides what happens: the big-volume threshold window, a chart-management
        /// menu for trend and candle packs, nothing for the position pack, or the setting window
        /// for any other pack. The click is marked handled in every case.
        /// </summary>
        private void SetButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            BasePack pack = ((Label)sender).Tag as BasePack;
            if (pack.PackKey.Equals(Sdk.IndicatorKeys.BigVolumePack))
            {
                Weldalio.Sdk.BigTransactionThresholdSetting.SingletonThresholdSetting.SetSettingWindowVis();
            }
            else if (pack.PackKey.Equals(Weldalio.Sdk.IndicatorKeys.TrendAndMaPack))
            {
                // Each menu is built on its first click and then reused. Its placement target, and
                // for the candle menu the captured pack and the choice of whether the setting item
                // exists, come from that first click.
                if (trendmenu == null)
                {
                    trendmenu = new ContextMenu();
                    trenditem = trendmenu.AddItem("图表管理", (sender1, e1) =>
                      {
                          WeldalioBratenor.Current.SendActionNew(WeldalioBratenorEvent.PAGE_OPERATION, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "图表管理" });
                          TrendConfig.OpenChartConfigWindow();
                      });
                    trenditem.set_header_text("ChartSetting.ChartManager");
                    trendmenu.PlacementTarget = sender as FrameworkElement;
                    trendmenu.Placement = PlacementMode.Right;
                }
                trendmenu.IsOpen = true;
            }
            else if (pack.PackKey.Equals(Weldalio.Sdk.IndicatorKeys.CandlePack))
            {
                if (candlemenu == null)
                {
                    candlemenu = new ContextMenu();
                    if (Weldalio.Core.Security.IsGood(Security) && !Security.IsOtcFund())
                    {
                        candleitem_tubiao = candlemenu.AddItem("指标设置", (sender1, e1) =>
                        {
                            OpenIndicatorSettingWin(pack);
                        });
                        candleitem_tubiao.set_header_text("SettingDialog.IndicatorsSetting");
                    }

                    candleitem_zhibiao = candlemenu.AddItem("图表管理", (sender1, e1) =>
                     {
                         WeldalioBratenor.Current.SendActionNew(WeldalioBratenorEvent.PAGE_OPERATION, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "图表", "图表管理" });
                         TrendConfig.OpenChartConfigWindow();
                     });
                    candleitem_zhibiao.set_header_text("ChartSetting.ChartManager");
                    candlemenu.PlacementTarget = sender as FrameworkElement;
                    candlemenu.Placement = PlacementMode.Right;
                }
                candlemenu.IsOpen = true;
            }
            else if (pack.PackKey.Equals(Sdk.IndicatorKeys.PositionPack))
            {

            }
            else
            {
                OpenIndicatorSettingWin(pack);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Created lazily by SetButton_MouseDown, at most one of each per group.
        /// </summary>
        private ContextMenu trendmenu;
        private MenuItem trenditem;
        private ContextMenu candlemenu;
        private MenuItem candleitem_tubiao;
        private MenuItem candleitem_zhibiao;

        /// <summary>
        /// Both window openers are empty in the base class and do something only in derived groups.
        /// </summary>
        protected virtual void OpenIndicatorSettingWin(BasePack pack)
        {
        }

        protected virtual void OpenIndicatorDetailWin(BasePack pack)
        {

        }

        #endregion

        #region picture tool

        public DateTime? GetCrossLineDate()
        {
            // The mouse position is taken relative to this group, while IsOutRange measures its
            // bounds against ChartGrid's size.
            if (IsOutRange(Mouse.GetPosition(this)))
            {
                return null;
            }

            return crossLineController.CurrentDateTime;
        }
        #endregion

        public virtual bool IsOutOfMainChartAutionRange(Point point)
        {
            return false;
        }

        public virtual bool IsOutOfMainChartAuctionCloseRange(Point point)
        {
            return false;
        }

        public virtual void SetShowChipsWidget()
        {
        }

        /// <summary>
        /// Unlike IsOutRange, this uses the static ChartHelpers.LeftAxisWidth rather than the
        /// group's own property. The horizontal bounds are inclusive, so X equal to a bound is out.
        /// The bottom limit is the master plot area's bottom rather than the grid's height.
        /// </summary>
        public bool IsOutOfMainChartRange(Point point)
        {
            if (point.X <= ChartHelpers.LeftAxisWidth ||
                point.X >= ChartGrid.ActualWidth - ChartHelpers.LeftAxisWidth -
                this.MasterChart.GetPlotAreaData().RightTagWidth)
            {
                return true;
            }

            if (point.Y < MasterChart.GetPlotAreaData().TitleBarHeight +
                MasterChart.GetPlotAreaData().TopInterval ||
                point.Y > MasterChart.GetPlotAreaData().GetPlotArea().Bottom)
            {
                return true;
            }

            return false;
        }

        #region 通知层移除方法(和 OnNotifyHostEvent 有重合)

        protected void HideCrossLineAndFloat()
        {
            // Hides only the lines. The mask and menu_is_show_cross_line are left as they are, and
            // HideCrossLine reaches both the dictionary subscribers and HideCrossLineNotify.
            this.crossLineController.HideLines();
            this.RaiseNotifyCustomizedEvent(EventType.HideCrossLine, null);
        }

        #endregion

        #region 活动推广handle

        /// <summary>
        /// Created on the first red dot. An element is in here exactly while its dot is shown.
        /// </summary>
        private Dictionary<UIElement, WeldalioShapeDecorator<RedDotAdorner>> AdornerDic { get; set; }

        /// <summary>
        /// An existing decorator for the element is reused, so calling this twice shows one dot.
        /// </summary>
        private void ShowRedAdornerLayer(UIElement element)
        {
            if (AdornerDic == null)
                AdornerDic = new Dictionary<UIElement, WeldalioShapeDecorator<RedDotAdorner>>();

            if (!AdornerDic.TryGetValue(element, out var weldalioShapeDecorator))
            {
                weldalioShapeDecorator = new WeldalioShapeDecorator<RedDotAdorner>(element);
                weldalioShapeDecorator.Decorator.Offset = new Point(12, 2);
                weldalioShapeDecorator.Decorator.DotSize = new Size(2.5, 2.5);
                AdornerDic[element] = weldalioShapeDecorator;
            }

            weldalioShapeDecorator.IsShowAdorned = true;
        }

        /// <summary>
        /// Removing the entry makes IsHasRedAdorner return false for the element afterwards.
        /// </summary>
        protected void HideRedAdornerLayer(UIElement element)
        {
            if (AdornerDic != null)
            {
                if (AdornerDic.TryGetValue(element, out var weldalioShapeDecorator))
                {
                    weldalioShapeDecorator.IsShowAdorned = false;
                    AdornerDic.Remove(element);
                }
            }
        }

        /// <summary>
        /// 如果有红点的话，就把相应的红点保存起来
        /// </summary>
        protected void SaveButtonAdornerVersion(string key)
        {
            // A negative version is not saved. CreateIndicatorBtn compares the saved value with
            // the current version.
            var version = OperationSwitches.Instance.GetVersion(OperationSwitches.ButtonRedAdornerID);
            if (version >= 0) personal_center.instance.SetValue(key, version.ToString(), true);
        }

        protected bool IsHasRedAdorner(UIElement element)
        {
            if (AdornerDic != null && AdornerDic.TryGetValue(element, out _))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates the pack's toggle button, registers it with the indicator control and returns
        /// it. Mini charts get a hidden button with no template. A red dot shows when no saved
        /// version parses, or when the saved version is below a current version that is zero or
        /// more. For example, saved 3 and current 5 shows the dot, saved 5 and current 5 does not,
        /// and a current value of -1 does not.
        /// </summary>
        protected ToggleButton CreateIndicatorBtn(IndicatorInfo indicatorInfo)
        {
            ToggleButton btn;

            //是否有红点装饰品
            if (_redAdornerPackToKey.ContainsKey(indicatorInfo.PackKey))
            {
                if (IsMiniChart) btn = new ToggleButton() { Template = null, Visibility = Visibility.Collapsed };
                else btn = new WeldalioTextToggleButton();
                btn.Tag = indicatorInfo;
                var saveKey = _redAdornerPackToKey[indicatorInfo.PackKey];
                var whetherNeedShow = false;
                if (int.TryParse(personal_center.instance.GetValue(saveKey), out int savedVersion))
                {
                    //防止当前null
                    var censorVersion = OperationSwitches.Instance.GetVersion(OperationSwitches.ButtonRedAdornerID);
                    if (censorVersion >= 0)
                        //点击记录版本小于 服务器版本 （构建新的）
                        if (savedVersion < censorVersion)
                            whetherNeedShow = true;
                }
                else
                {
                    whetherNeedShow = true;
                }

                if (whetherNeedShow) ShowRedAdornerLayer(btn);
            }
            else
            {
                if (IsMiniChart) btn = new ToggleButton() { Template = null, Visibility = Visibility.Collapsed };
                else btn = new WeldalioTextToggleButton();
                btn.Tag = indicatorInfo;
            }

            if (btn is WeldalioTextToggleButton textBtn)
                textBtn.Size = WidgetSize.Normal;

            btn.Content = new TextBlock
            {
                Text = DisplayUtils.ProcessIndexNameForDisplay(indicatorInfo.PackName),
                TextTrimming = TextTrimming.CharacterEllipsis,
                VerticalAlignment = VerticalAlignment.Center
            };
            // Measuring with unlimited space gives the text's natural width, which is taken before
            // MaxWidth caps the button at 113. A tooltip is added only when the text would be cut.
            btn.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            btn.ToolTip = btn.DesiredSize.Width > 113 ? DisplayUtils.ProcessIndexNameForDisplay(indicatorInfo.PackName) : null;
            btn.MaxWidth = 113;
            IndicatorControl.AddIndexBtn(indicatorInfo.PackKey, btn, indicatorInfo.IsMainPack);
            return btn;
        }

        #endregion

        public virtual void SetCrossDateAsync(DateTime time, bool needShowCrossLine)
        {
        }

        public virtual void SetKlineType(KLineType kLineType = KLineType.NormalKLine)
        {
        }

        #region 监控主题颜色改变处理

        /*
         好像没什么作用，所有的样式通过theme自动会改变，但是想象不出来为什么去掉整个app颜色就乱了，
         突然有一天搞明白了，去掉这几个方法app颜色就乱了是因为command里面的handler收不到theme颜色改变时候
         发出的colorloaded事件，没搞明白为什么会这样。
         */
        public void OnThemeColorLoaded(object obj, EventArgs e)
        {
        }

        public virtual void ReloadTitleBarFormattedText()
        {
        }

        /// <summary>
        /// Pens and brushes are reloaded first so that the replot and the functions paint with the
        /// new colors. The data feed restarts and the title text reloads after that. An exception
        /// skips the remaining steps and is logged, and color_profile_name is updated in either
        /// case.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            try
            {
                ChartHelpers.ReloadPenAndBrush();
                ResetAutionRectParamter();
                ReplotAllChart();
                // The functions that paint in theme colours (the draw lines, the quick-trade icon) paint again.
                RaiseNotifyCustomizedEvent(EventType.ThemeChanged, null);
                this.RestartDataFeed();
                ReloadTitleBarFormattedText();
            }
            catch (Exception e)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo
                    {
                        WidgetName = "BaseChartGroup",
                        Business = "HandleThemeColorChanged",
                        Message = "图表处理主题颜色改变"
                    }, e);
            }

            color_profile_name = Theme.LastThemeName;
        }

        #endregion

        #region IDisposable Support

        private bool _disposed = false;

        /// <summary>
        /// An explicit Dispose unregisters every function, working over a copy because
        /// UnRegisterFunction changes ListFunc. The finalizer path only marks the group disposed. A
        /// second call does nothing.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~BaseChartGroup()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    foreach (var item in new List<IChartFunction>(this.ListFunc))
                    {
                        UnRegisterFunction(item);
                    }
                }

                _disposed = true;
            }
        }

        #endregion

        public virtual void ResetMultiTrendStatus()
        {

        }

        public virtual T GetCurrentData<T>(DateTime dateTime) where T : class
        {
            return null;
        }

        public virtual bool OnAddtionalEventSolution<T>(T Param)
        {
            return false;
        }

        public virtual void ShowMutilPeriodLastDate()
        {

        }

        /// <summary>
        /// The cross line rules for multiple periods (the shared ClinkShowCrossLine and the date
        /// line) apply only when the bar type is MutilPeriod.
        /// </summary>
        protected bool IsMutilPeriod => this.MiniChartGroupBarTypes == ChartGroupBarTypes.MutilPeriod;

        #region  ----多周期十字光标

        /// <summary>
        /// Static, so it is shared by every chart group in the process. IsCrossLineHandled sets it,
        /// and the menu_is_show_cross_line getter reads it in multi-period groups.
        /// </summary>
        public static bool ClinkShowCrossLine { set; get; }

        /// <summary>
        /// 竖线时间变化set接口
        /// </summary>
        public event Action<DateLinkEventArgs> TimeLinkageNotify;

        public virtual void SetIntermediateTime(Period period, DateTime intermediateDate)
        {
        }

        /// <summary>
        /// Returns the given time unchanged in the base class; derived groups override it.
        /// </summary>
        public virtual DateTime GetPreDatetimeInCache(DateTime curTime)
        {
            return curTime;
        }

        public virtual void SetDateRange(DateTime preData, Period period, DateTime beginDate, DateTime endDate)
        {
        }

        public bool IsDateRangeLinkRequired { set; get; } = false;
        #endregion
    }
}
