/*
 * Builds a WPF option-chain view with three columns per expiry group: call grids on the left,
 * strike-price lists in the middle, and put grids on the right, all stacked in one vertical scroll
 * area. Get*Ctl methods create each group's controls once. They find a group by future security,
 * button key and serial flag, and insert it in order of remaining days. A floating future-price
 * row is placed between strikes from its last price and moves when pushed prices change. Two
 * horizontal scroll bars, one per side, drive the grid offsets and mirror each other. When headers
 * are hidden, a pinned title follows the group at the top of the viewport.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Flight.Base;
using Jalsavan.Sdk;
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using Weldalio.DataModel.Business;
using Weldalio.Context.Misc;
using ColumnAlignment = Weldalio.Table.BaseModel.ColumnAlignment;

namespace Weldalio.CompositeControl.OptionControl
{
    public partial class OptionChainCtl : UserControl, IHotKeyboardGlobal
    {
        /// <summary>
        /// Guard flags used while one side's scroll bar is moving. While one is set, the other
        /// bar's ValueChanged handler does nothing, so mirroring one bar into the other cannot loop
        /// back. They are cleared on mouse-up, after arrow-key moves and after view-size updates.
        /// </summary>
        private bool _leftScrollBarChanged = false;
        private bool _rightScrollBarChanged = false;
        /// <summary>
        /// Set to whichever side (call or put) last reported a selection; HandleKeyLeftRightEvent
        /// uses it to pick the scroll bar the arrow keys move.
        /// </summary>
        private bool _isSelectedCallCtl = true;
        /// <summary>
        /// Keys from OptionCommon.GetSecuirtyKey for the groups the user has expanded. The pinned
        /// title only adopts a group from this list when IsSelectedAll is on.
        /// </summary>
        private List<string> _visibleMonths = new List<string>();
        /// <summary>
        /// Field ids (as strings) hidden from the grids; header lists are filtered against it
        /// whenever a grid is created, reused or queried for its headers.
        /// </summary>
        private List<string> _hideHeaderFieldIds = new List<string>();
        /// <summary>
        /// Set by LoadOptionHead when a header used OptionPreciseFormat and was switched to
        /// FiveDecimal. The Loaded handler then writes the adjusted header lists back.
        /// </summary>
        private bool _existOptionPreciseFormat = false;
        /// <summary>
        /// Sum of the visible header widths on each side, computed in LoadOptionHead; it is the
        /// content width that sets each scroll bar's range and clamps its value.
        /// </summary>
        private double _leftGridWidth = 0;
        private double _rightGridWidth = 0;
        /// <summary>
        /// Panel widths last used to size the scroll bars. UpdateCallViewSize and UpdatePutViewSize
        /// skip work while the live width stays within 0.1 of these.
        /// </summary>
        private double _preLeftPanelActualWidth = 0;
        private double _preRightPanelActualWidth = 0;
        /// <summary>
        /// Group key currently shown in the pinned title, or empty when the pinned title is hidden;
        /// FixBorder_MouseUp uses it to find which group to fold.
        /// </summary>
        private string _fixTitleSecurityKey = string.Empty;
        private OptionTradeSecurityCtlManager _tradeSecurityCtlManager;
        public LayoutWindow OwnerWindow { get; set; }
        public List<FutureSecurityCtl> FutureSecurityCtls { get; set; } = new List<FutureSecurityCtl>();
        public List<CallOptionSecurityGridCtl> CallCtls { get; set; } = new List<CallOptionSecurityGridCtl>();
        public List<ExercisePriceListCtl> ExerciseCtls { get; set; } = new List<ExercisePriceListCtl>();
        public List<PutOptionSecurityGridCtl> PutCtls { get; set; } = new List<PutOptionSecurityGridCtl>();
        /// <summary>
        /// Binding sources for the two horizontal scroll bars. Their m_visible, scroll_value,
        /// portview_size and max_value members are bound in InitLeftHorizontalScrollBar and
        /// InitRightHorizontalScrollBar, so changing them moves the bars.
        /// </summary>
        public scroll_bar_manager LeftScrollManager { get; set; } = new scroll_bar_manager();
        public scroll_bar_manager RightScrollManager { get; set; } = new scroll_bar_manager();

        /// <summary>
        /// Remembered option selection per group. The key comes from GetSelectedSecurityKey with a
        /// call/put flag, so a grid rebuilt by GetCallOptionCtl or GetPutOptionCtl gets its
        /// previous selection back.
        /// </summary>
        public Dictionary<string, Security> MonthSelectedSecurityDic { get; set; } =
            new Dictionary<string, Security>();

        public ObservableCollection<SecurityGridHeadModel> CallOptionheadList { get; set; } =
            new ObservableCollection<SecurityGridHeadModel>();

        public ObservableCollection<SecurityGridHeadModel> PutOptionheadList { get; set; } =
            new ObservableCollection<SecurityGridHeadModel>();

        /// <summary>
        /// Last known price per future. Moves of the price row compare the new price with this one
        /// before it is overwritten. SetSecurityGridVisiblity only re-lays out rows for futures
        /// present here.
        /// </summary>
        public Dictionary<Security, double> LastPriceDic { get; set; } = new Dictionary<Security, double>();
        /// <summary>
        /// Strike strings per group key, filled by the caller. A group's price row can only be
        /// positioned once its entry exists here.
        /// </summary>
        public Dictionary<string, List<string>> ExercisePriceDic { get; set; } = new Dictionary<string, List<string>>();
        /// <summary>
        /// Remaining-day counts, one per put grid in stack order. The call, strike and put insert
        /// points are all looked up in this list, and only GetPutOptionCtl adds to it. So for one
        /// group, the call and strike controls must be fetched before the put control for the three
        /// lists to get the same index.
        /// </summary>
        public List<int> LeftDaysList { get; set; } = new List<int>();
        /// <summary>
        /// Header definitions per side. SetGridColumnHeaders fills CallHeadList in reverse order of
        /// PutHeadList, and both keep hidden columns.
        /// </summary>
        public List<RelatedQuotationDefinition> CallHeadList { get; set; } = new List<RelatedQuotationDefinition>();
        public List<RelatedQuotationDefinition> PutHeadList { get; set; } = new List<RelatedQuotationDefinition>();


        /// <summary>
        /// Fixed pixel heights used in the layout maths: a group title, a column header row, and
        /// one strike row or price row.
        /// </summary>
        public static readonly double TitleHeight = 30;
        public static readonly double HeadHeight = 23;
        public static readonly double RowHeight = 28;

        /// <summary>
        /// Row height used by ProcessSecurityInfoBorderPosition to step the price row down one
        /// strike at a time; it defaults to RowHeight.
        /// </summary>
        public static readonly DependencyProperty ItemHeightProperty =
            DependencyProperty.Register(nameof(ItemHeight), typeof(double), typeof(OptionChainCtl),
                new PropertyMetadata(RowHeight));

        public double ItemHeight
        {
            get => (double)GetValue(ItemHeightProperty);
            set => SetValue(ItemHeightProperty, value);
        }


        // 单双边常规系列按钮标题
        public OptionButtonModel NormalOptionBtnModel = new OptionButtonModel() { DisplayText = "常规" };
        /// <summary>
        /// Both mode buttons bind to these models through DataContext set in the constructor; only
        /// the option-chain board shows them.
        /// </summary>
        public OptionButtonModel SerialOptionBtnModel = new OptionButtonModel() { DisplayText = "系列" };

        /// <summary>
        /// Raised with the new direction after the strike-column sort is toggled from either the
        /// header or a strike list.
        /// </summary>
        public event Action<bool> SortOrderTypeChanged;

        public bool IsSelectedAll
        {
            get { return _isSelectedAll; }
            // Turning this off hides the pinned title and forgets its group, because the pinned
            // title's fold action is only enabled in select-all mode.
            set
            {
                _isSelectedAll = value;
                if (!value)
                {
                    FixCallBorder.Visibility = Visibility.Collapsed;
                    FixDetailBorder.Visibility = Visibility.Collapsed;
                    FixPutBorder.Visibility = Visibility.Collapsed;
                    _fixTitleSecurityKey = string.Empty;
                }
            }
        }

        //临时板块模式
        public bool IsDiy { get; set; }

        //表头隐藏
        public bool GridHeaderIsHide
        {
            get => _gridHeaderIsHide;
            // Showing the title row (24 px) while headers are hidden gives the pinned title room;
            // with headers shown the row is zero height. The flag is pushed to existing strike
            // lists here; call and put grids take it only when they are constructed.
            set
            {
                if (value)
                {
                    TitleRow.Height = new GridLength(24);
                    FixCallBorder.Visibility = Visibility.Collapsed;
                    FixDetailBorder.Visibility = Visibility.Collapsed;
                    FixPutBorder.Visibility = Visibility.Collapsed;
                    ChainLeftHeaderBorder.Visibility = Visibility.Collapsed;
                    ChainExerciseBorder.Visibility = Visibility.Collapsed;
                    ChainRightHeaderBorder.Visibility = Visibility.Collapsed;
                    DetailTb.Visibility = Visibility.Collapsed;
                }
                else
                {
                    TitleRow.Height = new GridLength(0);
                }

                _gridHeaderIsHide = value;
                foreach (var item in ExerciseCtls)
                {
                    item.GridHeaderIsHide = value;
                }
            }
        }
        //是否在不可见情况下请求数据
        public bool ShouldRequestWhenInvisible { get; set; }

        /// <summary>
        /// Stores the flag so grids created later get it too, then pushes it to every existing call
        /// and put grid.
        /// </summary>
        public void UpdateAllSecurityGridsShouldRequestWhenInvisible(bool value)
        {
            ShouldRequestWhenInvisible = value;
            foreach (var ctl in CallCtls)
            {
                ctl.UpdateShouldRequestWhenInvisible(value);
            }

            foreach (var ctl in PutCtls)
            {
                ctl.UpdateShouldRequestWhenInvisible(value);
            }
        }
        /// <summary>
        /// Raised with true for serial mode and false for normal mode when a mode button is
        /// clicked.
        /// </summary>
        public event Action<bool> OptionModeChanged;
        public bool SortOrderAscending
        {
            get { return _sortOrderAscending; }
            // Updates both strike-column titles with an up or down marker and pushes the direction
            // to existing call and put grids; new grids copy it on creation.
            set
            {
                _sortOrderAscending = value;
                if (value)
                {
                    ExercisePriceTitle.Text = OptionCommon.ExercisePriceTitle + OptionCommon.UP;
                    ChainExercisePriceTitle.Text = OptionCommon.ExercisePriceTitle + OptionCommon.UP;
                }
                else
                {
                    ExercisePriceTitle.Text = OptionCommon.ExercisePriceTitle + OptionCommon.DOWN;
                    ChainExercisePriceTitle.Text = OptionCommon.ExercisePriceTitle + OptionCommon.DOWN;
                }

                foreach (var callCtl in CallCtls)
                {
                    callCtl.SortOrderAscending = value;
                }
                foreach (var putCtl in PutCtls)
                {
                    putCtl.SortOrderAscending = value;
                }
            }
        }

        public bool IsJumpEnable { get; set; }

        /// <summary>
        /// Exposes the list instance itself, so changes made through the getter show up in the
        /// pinned-title logic.
        /// </summary>
        public List<string> VisibleMonths
        {
            get { return _visibleMonths; }
            set { _visibleMonths = value; }
        }

        /// <summary>
        /// BoardType selects the Temporary path in several places: grids start folded, the pinned
        /// title has its own layout, and clicking it raises FixBoardCollapsedEvent instead of
        /// folding in place.
        /// </summary>
        public OptionDataBoardType BoardType;
        public bool IsGridSecurityTradeEnable;

        public event Action<Security, Security> SecuritySelectionChangedEvent;
        public event SendSecurityInfoMessage SendProcessMessage;

        // 当最新价变化时通知
        public event Action<double, Security, string, bool> LastPriceChangedEvent;

        //临时模式下返回上一级菜单
        public event Action<string, Security, bool> FixBoardCollapsedEvent;

        /// <summary>
        /// Raised after every vertical scroll, after the pinned title has been recomputed.
        /// </summary>
        public event Action ScrollChangedEvent;

        public OptionKindType OptionKind
        {
            get { return _optionKind; }
            // Pushes the kind to every call and put grid, then lays out the columns. Call gives
            // the whole width to the left side and Put to the right side. Any other value splits
            // it evenly and shows both scroll bars.
            set
            {
                _optionKind = value;
                foreach (var ctl in CallCtls)
                {
                    ctl.OptionKind = value;
                }

                foreach (var ctl in PutCtls)
                {
                    ctl.OptionKind = value;
                }

                if (value == OptionKindType.Call)
                {
                    RightPanel.Visibility = Visibility.Collapsed;
                    RightScrollBar.Visibility = Visibility.Collapsed;
                    LeftHeaderBorder.Visibility = Visibility.Visible;
                    LeftPanel.Visibility = Visibility.Visible;
                    LeftScrollBar.Visibility = Visibility.Visible;
                    LeftColumn.Width = new GridLength(1, GridUnitType.Star);
                    RightColumn.Width = new GridLength(0);
                    InSideLeftColumn.Width = new GridLength(1, GridUnitType.Star);
                    InSideRightColumn.Width = new GridLength(0);
                }
                else if (value == OptionKindType.Put)
                {
                    LeftPanel.Visibility = Visibility.Collapsed;
                    LeftScrollBar.Visibility = Visibility.Collapsed;
                    RightPanel.Visibility = Visibility.Visible;
                    RightScrollBar.Visibility = Visibility.Visible;
                    LeftColumn.Width = new GridLength(0);
                    RightColumn.Width = new GridLength(1, GridUnitType.Star);
                    InSideRightColumn.Width = new GridLength(1, GridUnitType.Star);
                    InSideLeftColumn.Width = new GridLength(0);
                }
                else
                {
                    RightPanel.Visibility = Visibility.Visible;
                    RightScrollBar.Visibility = Visibility.Visible;
                    LeftPanel.Visibility = Visibility.Visible;
                    LeftScrollBar.Visibility = Visibility.Visible;
                    LeftColumn.Width = new GridLength(1, GridUnitType.Star);
                    RightColumn.Width = new GridLength(1, GridUnitType.Star);
                    InSideLeftColumn.Width = new GridLength(1, GridUnitType.Star);
                    InSideRightColumn.Width = new GridLength(1, GridUnitType.Star);
                }
            }
        }

        /// <summary>
        /// Handed to each new grid only when grid trading is enabled at construction.
        /// </summary>
        public OptionTradeSecurityCtlManager TradeSecurityCtlManager
        {
            get { return _tradeSecurityCtlManager; }
            set { _tradeSecurityCtlManager = value; }
        }

        public Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }
        private Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> _hotKeyGlobalHandleDic;
        /// <summary>
        /// Built on first access. PreviewKeyDownAction is passed as a lambda rather than a value,
        /// so the delegate is read when the route is invoked, not when the table is built.
        /// </summary>
        public Dictionary<HotkeyEnum, Action<object, KeyEventArgs>> HotKeyGlobalHandleDic { get => _hotKeyGlobalHandleDic ??= HotKeyActions.Route(() => PreviewKeyDownAction); set => _hotKeyGlobalHandleDic = value; }
        public Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction { get; set; }

        /// <summary>
        /// Headers are loaded before the scroll bars are bound, so the content widths exist when
        /// the view is first sized. DataContext is the control itself so the XAML can bind to the
        /// header collections.
        /// </summary>
        public OptionChainCtl(bool isSecurityTradeEnable)
        {
            InitializeComponent();
            DataContext = this;
            IsGridSecurityTradeEnable = isSecurityTradeEnable;
            LoadGridHeader();
            InitLeftHorizontalScrollBar();
            InitRightHorizontalScrollBar();
            NormalOptionBtn.DataContext = NormalOptionBtnModel;
            SerialOptionBtn.DataContext = SerialOptionBtnModel;
            this.Loaded += OptionChainCtl_Loaded;
            PreviewKeyDownAction += PreviewKeyDownHandler;
        }

        /// <summary>
        /// Only Left and Right are handled; they page the active side's scroll bar and mark the key
        /// handled so it does not scroll anything else.
        /// </summary>
        private void PreviewKeyDownHandler(HotkeyEnum hotkeyEnum, object obj, KeyEventArgs e)
        {
            if (hotkeyEnum == HotkeyEnum.Left)
            {
                HandleKeyLeftRightEvent(true);
                e.Handled = true;
            }
            else if (hotkeyEnum == HotkeyEnum.Right)
            {
                HandleKeyLeftRightEvent(false);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Opens the option page for the first future row, which is the one with the fewest
        /// remaining days because the list is kept sorted by LeftDays. It does nothing without an
        /// owner window or any future row. Errors from the async steps are logged, since an async
        /// void handler's exceptions would otherwise go uncaught.
        /// </summary>
        private async void DetailTb_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (OwnerWindow != null)
                {
                    // Option kinds are loaded before navigation so the target page has them when
                    // it reads the arguments.
                    await OptionCommon.GetAllOptionKindsAsync();
                    if (FutureSecurityCtls.Count > 0)
                    {
                        OptionSecurityGirdCastArgs args =
                            new OptionSecurityGirdCastArgs()
                            {
                                BlockID = Blocks.bad,
                                ListSecurity = new List<Security>(),
                                NewSecurity = FutureSecurityCtls[0].FutureSecurity,
                                FromType = WhereFromType.ModuleManager
                            };

                        // The serial flag is only ever set to true here; normal mode leaves the
                        // args default.
                        if (SerialOptionBtnModel.IsSelected)
                        {
                            args.IsSerialOption = true;
                        }

                        OwnerWindow.MainWidget.GotoPage(PageNames.OptionPage, args);
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "ExercisePriceListCtl.DetailTb_PreviewMouseUpAsync",
                    "Go to option page error：" + ex.ToString() + ".");
            }
        }

        /// <summary>
        /// Both sort triggers flip the same property, so the header and all grids stay in one
        /// direction before listeners are told.
        /// </summary>
        private void SortBoder_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            SortOrderAscending = !SortOrderAscending;
            SortOrderTypeChanged?.Invoke(SortOrderAscending);
        }

        private void ExercisePriceListCtl_SortOrderTypeChanged()
        {
            SortOrderAscending = !SortOrderAscending;
            SortOrderTypeChanged?.Invoke(SortOrderAscending);
        }

        /// <summary>
        /// A group grid was expanded: its key is recorded as visible, all three columns of the
        /// group are shown, and the pinned title is recomputed for the new layout.
        /// </summary>
        private void OptionSecurityGridCtl_VisibleSecurityGridEvent(string btnKey, Security security,
            bool isSerialOption)
        {
            string monthAndSeriesStr = OptionCommon.GetSecuirtyKey(security, btnKey, isSerialOption);
            _visibleMonths.Add(monthAndSeriesStr);
            SetSecurityGridVisiblity(true, btnKey, security, isSerialOption);
            CalculatorFixTitleVisible();
        }

        /// <summary>
        /// Mirror of the expand handler. The key is removed only if present, and the pinned title
        /// is left for the next scroll to recompute.
        /// </summary>
        private void OptionSecurityGridCtl_CollapsedSecurityGridEvent(string btnKey, Security security,
            bool isSerialOption)
        {
            SetSecurityGridVisiblity(false, btnKey, security, isSerialOption);

            string monthAndSeriesStr = OptionCommon.GetSecuirtyKey(security, btnKey, isSerialOption);
            if (_visibleMonths.Contains(monthAndSeriesStr))
            {
                _visibleMonths.Remove(monthAndSeriesStr);
            }
        }

        /// <summary>
        /// Clicking the pinned title only acts when headers are hidden, select-all is on and a
        /// group is pinned. It finds the strike list whose key matches the pinned key. A Temporary
        /// board passes the group up through FixBoardCollapsedEvent; other boards fold the group
        /// here and drop it from the visible keys. The pinned title is hidden either way.
        /// </summary>
        private void FixBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (GridHeaderIsHide)
            {
                if (IsSelectedAll)
                {
                    if (!string.IsNullOrEmpty(_fixTitleSecurityKey))
                    {
                        foreach (var item in ExerciseCtls)
                        {
                            string monthAndSeriesStr = OptionCommon.GetSecuirtyKey(item.FutureSecurity, item.BtnKey,
                                item.IsSerialOption);
                            if (_fixTitleSecurityKey == monthAndSeriesStr)
                            {
                                //上段，返回板块
                                if (BoardType == OptionDataBoardType.Temporary)
                                {
                                    FixBoardCollapsedEvent?.Invoke(item.BtnKey, item.FutureSecurity, item.IsSerialOption);
                                }
                                //下段折叠上段
                                else
                                {
                                    SetSecurityGridVisiblity(false, item.BtnKey, item.FutureSecurity, item.IsSerialOption);
                                    if (_visibleMonths.Contains(_fixTitleSecurityKey))
                                    {
                                        _visibleMonths.Remove(_fixTitleSecurityKey);
                                    }
                                }

                                _fixTitleSecurityKey = string.Empty;
                                break;
                            }
                        }

                        FixCallBorder.Visibility = Visibility.Collapsed;
                        FixDetailBorder.Visibility = Visibility.Collapsed;
                        FixPutBorder.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Every vertical scroll recomputes which group owns the pinned title before outside
        /// listeners are told.
        /// </summary>
        private void VerticlScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            CalculatorFixTitleVisible();

            ScrollChangedEvent?.Invoke();
        }

        /// <summary>
        /// Keeps a single selection across the chain: every grid except the sender is cleared. The
        /// sender's selection is stored under its own side's key, and the other side's key for the
        /// same group is removed, so a group remembers at most one selected option. The side is
        /// also recorded for arrow-key paging.
        /// </summary>
        private void OptionSecurityGridCtl_SecuritySelectionChangedEvent(object sender, EventArgs e)
        {
            foreach (var item in CallCtls)
            {
                if (item != sender)
                {
                    item.ClearSelection();
                }
                else
                {
                    string monthAndSeriesStr = OptionCommon.GetSelectedSecurityKey(item.FutureSecurity, item.BtnKey,
                        item.IsSerialOption, true);
                    MonthSelectedSecurityDic[monthAndSeriesStr] = item.SelectedOptionSecurity;
                    var removeMonthSeriesStr = OptionCommon.GetSelectedSecurityKey(item.FutureSecurity, item.BtnKey,
                        item.IsSerialOption, false);
                    MonthSelectedSecurityDic.Remove(removeMonthSeriesStr);
                    _isSelectedCallCtl = true;
                    SecuritySelectionChangedEvent?.Invoke(item.FutureSecurity, item.SelectedOptionSecurity);
                }
            }

            foreach (var item in PutCtls)
            {
                if (item != sender)
                {
                    item.ClearSelection();
                }
                else
                {
                    string monthAndSeriesStr = OptionCommon.GetSelectedSecurityKey(item.FutureSecurity, item.BtnKey,
                        item.IsSerialOption, false);
                    MonthSelectedSecurityDic[monthAndSeriesStr] = item.SelectedOptionSecurity;
                    var removeMonthSeriesStr = OptionCommon.GetSelectedSecurityKey(item.FutureSecurity, item.BtnKey,
                        item.IsSerialOption, true);
                    MonthSelectedSecurityDic.Remove(removeMonthSeriesStr);
                    _isSelectedCallCtl = false;
                    SecuritySelectionChangedEvent?.Invoke(item.FutureSecurity, item.SelectedOptionSecurity);
                }
            }
        }

        /// <summary>
        /// Forwards a process message only for a valid security; the optional keyboard result
        /// argument is not passed on.
        /// </summary>
        private void CallOptionSecurityGridCtl_CallOptionSendProcessMessage(Security security,
            KeyboardElfResultCastArgs _args = null)
        {
            if (Security.IsGood(security))
            {
                SendProcessMessage?.Invoke(security, null);
            }
        }

        /// <summary>
        /// Skipped when laid out at zero size. It sizes both scroll bars and, if a precise-format
        /// header was downgraded while loading, saves the adjusted header lists. It also registers
        /// the faded red and green brush keys.
        /// </summary>
        private void OptionChainCtl_Loaded(object sender, RoutedEventArgs e)
        {
            if (ActualHeight <= 0 || ActualWidth <= 0)
                return;
            UpdateCallViewSize(false);
            UpdatePutViewSize(false);
            if (_existOptionPreciseFormat)
            {
                GridHeaderSchemeManager.Instance.InsertData(board_type.TOTAL_OPTION_CALL, CallHeadList);
                GridHeaderSchemeManager.Instance.InsertData(board_type.TOTAL_OPTION_PUT, PutHeadList);
            }

            SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Red6, OpacityKeys.Opacity2);
            SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Green6, OpacityKeys.Opacity2);
        }

        /// <summary>
        /// Size changes before Loaded are ignored; the Loaded handler does the first sizing.
        /// </summary>
        private void LeftPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!IsLoaded || ActualHeight <= 0 || ActualWidth <= 0)
                return;
            UpdateCallViewSize(false);
        }

        private void RightPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!IsLoaded || ActualHeight <= 0 || ActualWidth <= 0)
                return;
            UpdatePutViewSize(false);
        }

        /// <summary>
        /// A mouse-up on either bar ends a drag, so both guards are released and the next drag on
        /// either side is handled again.
        /// </summary>
        private void ScrollBar_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _leftScrollBarChanged = false;
            _rightScrollBarChanged = false;
        }

        /// <summary>
        /// Scrolling the call side moves the put side to the mirrored position (range maximum minus
        /// this value) and shifts every call grid and both call headers by the same amount.
        /// Example: with max_value 300, a call value of 100 sets the put side to 200. The event is
        /// always marked handled so it does not bubble.
        /// </summary>
        private void LeftScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!_rightScrollBarChanged)
            {
                _leftScrollBarChanged = true;
                int scrollValue = (int)LeftScrollBar.Value;
                // The mirrored value is sent through SetScrollbarValue, which clamps it to 0 up to
                // the put content width.
                double value = LeftScrollManager.max_value - scrollValue;

                SetScrollbarValue((int)value, false);
                foreach (var item in CallCtls)
                {
                    item.SetHorizontalScrollBarValue(scrollValue);
                }

                // The chain header sits 2 px further left than the plain header at every offset.
                LeftGridHeader.Margin = new Thickness(-1 * scrollValue, 0, 0, 0);
                ChainLeftGridHeader.Margin = new Thickness(-1 * scrollValue - 2, 0, 0, 0);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Same mirroring in the other direction: the call side gets max_value minus the put value,
        /// and the put grids and headers follow the put value directly.
        /// </summary>
        private void RightScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!_leftScrollBarChanged)
            {
                _rightScrollBarChanged = true;
                double value = LeftScrollManager.max_value - RightScrollBar.Value;
                SetScrollbarValue((int)value, true);
                foreach (var item in PutCtls)
                {
                    item.SetHorizontalScrollBarValue((int)RightScrollBar.Value);
                }

                RightGridHeader.Margin = new Thickness(-1 * RightScrollBar.Value, 0, 0, 0);
                ChainRightGridHeader.Margin = new Thickness(-1 * RightScrollBar.Value, 0, 0, 0);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Handles a new pushed price for a future row. An unchanged price is ignored. The new row
        /// index is computed while LastPriceDic still holds the previous price, because
        /// ShouldInsertSecurityInfoBorder compares with it to tell rise from fall. Only after that
        /// is the stored price replaced, and the index is pushed to the first matching strike, call
        /// and put control.
        /// </summary>
        private void SecurityBorder_LastPriceChangedEvent(FutureSecurityCtl futureSecurityCtl, double lastPrice,
            Security security, string btnKey, bool isSerial)
        {
            if (LastPriceDic.TryGetValue(futureSecurityCtl.FutureSecurity, out var oldlastPrice))
            {
                if (lastPrice == oldlastPrice)
                    return;
            }

            // The group key comes from the event's security and button key, while the price is
            // stored under the row's own future; no move happens until the group has strikes in
            // ExercisePriceDic.
            string monthAndSeriesStr = OptionCommon.GetSecuirtyKey(security, btnKey, isSerial);
            if (ExercisePriceDic.ContainsKey(monthAndSeriesStr))
            {
                var newIndex = ProcessSecurityInfoBorderPosition(futureSecurityCtl.InitHeight,
                    ExercisePriceDic[monthAndSeriesStr],
                    lastPrice, futureSecurityCtl, SortOrderAscending);
                LastPriceDic[futureSecurityCtl.FutureSecurity] = lastPrice;
                foreach (var item in ExerciseCtls)
                {
                    if (item.FutureSecurity == security && item.BtnKey == btnKey && item.IsSerialOption == isSerial)
                    {
                        item.UpdateLastPrice(lastPrice, newIndex);
                        break;
                    }
                }

                foreach (var item in CallCtls)
                {
                    if (item.FutureSecurity == security && item.BtnKey == btnKey && item.IsSerialOption == isSerial)
                    {
                        item.UpdateLastPrice(lastPrice, newIndex);
                        break;
                    }
                }

                foreach (var item in PutCtls)
                {
                    if (item.FutureSecurity == security && item.BtnKey == btnKey && item.IsSerialOption == isSerial)
                    {
                        item.UpdateLastPrice(lastPrice, newIndex);
                        break;
                    }
                }

                LastPriceChangedEvent?.Invoke(lastPrice, security, btnKey, isSerial);
            }
        }

        /// <summary>
        /// Absolute vertical offset in content pixels, passed straight to the scroll viewer.
        /// </summary>
        public void SetVerScrollToSpecifyPosi(double posi)
        {
            VerticlScrollViewer.ScrollToVerticalOffset(posi);
        }

        /// <summary>
        /// Runs synchronously on the control's dispatcher, so it may be called from a non-UI
        /// thread; the caller waits until the height is set.
        /// </summary>
        public void SetScrollViewerHeight(double height)
        {
            Dispatcher.Invoke(() => { TrapezoidalPriceGrid.Height = height; });
        }

        /// <summary>
        /// Content offset of the viewport's bottom edge: current offset plus visible height.
        /// </summary>
        public double GetVerScrollEndPosi()
        {
            return VerticlScrollViewer.VerticalOffset + VerticlScrollViewer.ActualHeight;
        }

        public void SetExpireText(string expireText)
        {
            FixCallExpireTb.Text = expireText;
        }

        /// <summary>
        /// Returns the existing call grid for the group, refreshing its header cache, or creates
        /// one wired to this control. A new grid copies the current sort, kind, board type, request
        /// and trade settings. Any remembered selection is restored, the horizontal offset is
        /// matched, and the grid is inserted in remaining-days order in both CallCtls and
        /// LeftPanel.
        /// </summary>
        public CallOptionSecurityGridCtl GetCallOptionCtl(Security selectedSecurity, string btnKey,
            bool isSerialOption, int leftDays, bool isHiddenDataGrid = true)
        {
            // Hidden columns are dropped from the cache. An empty result leaves the grid's
            // existing header cache untouched.
            List<RelatedQuotationDefinition> headerList = CallHeadList
                .Where(o => !_hideHeaderFieldIds.Contains(o.id.ToString()))
                .ToList();
            foreach (var ctl in CallCtls)
            {
                if (ctl.FutureSecurity == selectedSecurity && ctl.BtnKey == btnKey &&
                    ctl.IsSerialOption == isSerialOption)
                {
                    if (headerList.Any())
                    {
                        ctl.HeaderCacheList = headerList;
                    }

                    return ctl;
                }
            }

            var optionSecurityGridCtl = new CallOptionSecurityGridCtl(selectedSecurity, btnKey, isSerialOption,
                leftDays, GridHeaderIsHide, IsGridSecurityTradeEnable, IsDiy);
            // Non-temporary grids report expand and collapse back here; temporary grids start
            // folded and are opened from outside.
            if (BoardType != OptionDataBoardType.Temporary)
            {
                optionSecurityGridCtl.VisibleSecurityGridEvent += OptionSecurityGridCtl_VisibleSecurityGridEvent;
                optionSecurityGridCtl.CollapsedSecurityGridEvent +=
                    OptionSecurityGridCtl_CollapsedSecurityGridEvent;
            }
            else
            {
                optionSecurityGridCtl.IsFold = true;
            }

            optionSecurityGridCtl.SecuritySelectionChangedEvent +=
                OptionSecurityGridCtl_SecuritySelectionChangedEvent;
            optionSecurityGridCtl.CallOptionSendProcessMessage += CallOptionSecurityGridCtl_CallOptionSendProcessMessage;
            optionSecurityGridCtl.ShouldRequestWhenInvisible = ShouldRequestWhenInvisible;
            optionSecurityGridCtl.SortOrderAscending = SortOrderAscending;
            optionSecurityGridCtl.OptionKind = OptionKind;
            optionSecurityGridCtl.DataBoardType = BoardType;
            if (IsGridSecurityTradeEnable)
            {
                optionSecurityGridCtl.OptionTradeCtlManager = _tradeSecurityCtlManager;
            }

            if (headerList.Any())
            {
                optionSecurityGridCtl.HeaderCacheList = headerList;
            }

            string monthAndSeriesStr =
                OptionCommon.GetSelectedSecurityKey(selectedSecurity, btnKey, isSerialOption, true);
            // The parameter is reused as the out target; nothing after this point reads it for
            // matching.
            if (MonthSelectedSecurityDic.TryGetValue(monthAndSeriesStr, out selectedSecurity))
            {
                optionSecurityGridCtl.SelectedOptionSecurity = selectedSecurity;
            }

            // When the call bar is hidden, the new grid gets the same offset the fitting case uses
            // (content width minus panel width), so it lines up with the existing call
            // grids.
            if (LeftScrollManager.m_visible == Visibility.Visible)
            {
                optionSecurityGridCtl.SetHorizontalScrollBarValue((int)LeftScrollBar.Value);
            }
            else
            {
                optionSecurityGridCtl.SetHorizontalScrollBarValue(
                    (int)(_leftGridWidth - _preLeftPanelActualWidth));
            }

            // Inserts before the first recorded day count strictly greater than leftDays,
            // otherwise appends. Example: LeftDaysList [10, 30] and leftDays 20 gives index 1;
            // leftDays 30 goes after the existing 30.
            for (var i = 0; i < LeftDaysList.Count; i++)
            {
                if (leftDays < LeftDaysList[i])
                {
                    CallCtls.Insert(i, optionSecurityGridCtl);
                    LeftPanel.Children.Insert(i, optionSecurityGridCtl);
                    return optionSecurityGridCtl;
                }
            }

            CallCtls.Add(optionSecurityGridCtl);
            LeftPanel.Children.Add(optionSecurityGridCtl);
            return optionSecurityGridCtl;
        }

        /// <summary>
        /// Same lookup-or-create as GetCallOptionCtl for the put side, with its own selection key.
        /// This method also records the group's day count in LeftDaysList, so it must run after the
        /// call and strike controls for the group are fetched.
        /// </summary>
        public PutOptionSecurityGridCtl GetPutOptionCtl(Security selectedSecurity, string btnKey, bool isSerialOption,
            int leftDays)
        {
            List<RelatedQuotationDefinition> headerList = PutHeadList
                .Where(o => !_hideHeaderFieldIds.Contains(o.id.ToString()))
                .ToList();
            foreach (var ctl in PutCtls)
            {
                if (ctl.FutureSecurity == selectedSecurity && ctl.BtnKey == btnKey &&
                    ctl.IsSerialOption == isSerialOption)
                {
                    if (headerList.Any())
                    {
                        ctl.HeaderCacheList = headerList;
                    }

                    return ctl;
                }
            }

            var optionSecurityGridCtl = new PutOptionSecurityGridCtl(selectedSecurity, btnKey, isSerialOption,
                leftDays, GridHeaderIsHide, IsGridSecurityTradeEnable, IsDiy);
            if (BoardType != OptionDataBoardType.Temporary)
            {
                optionSecurityGridCtl.VisibleSecurityGridEvent += OptionSecurityGridCtl_VisibleSecurityGridEvent;
                optionSecurityGridCtl.CollapsedSecurityGridEvent +=
                    OptionSecurityGridCtl_CollapsedSecurityGridEvent;
            }
            else
            {
                optionSecurityGridCtl.IsFold = true;
            }

            optionSecurityGridCtl.SecuritySelectionChangedEvent +=
                OptionSecurityGridCtl_SecuritySelectionChangedEvent;
            optionSecurityGridCtl.PutOptionSendProcessMessage += CallOptionSecurityGridCtl_CallOptionSendProcessMessage;
            optionSecurityGridCtl.ShouldRequestWhenInvisible = ShouldRequestWhenInvisible;
            optionSecurityGridCtl.OptionKind = OptionKind;
            optionSecurityGridCtl.SortOrderAscending = SortOrderAscending;
            optionSecurityGridCtl.DataBoardType = BoardType;
            if (IsGridSecurityTradeEnable)
            {
                optionSecurityGridCtl.OptionTradeCtlManager = _tradeSecurityCtlManager;
            }

            if (headerList.Any())
            {
                optionSecurityGridCtl.HeaderCacheList = headerList;
            }

            string monthAndSeriesStr =
                OptionCommon.GetSelectedSecurityKey(selectedSecurity, btnKey, isSerialOption, false);
            if (MonthSelectedSecurityDic.TryGetValue(monthAndSeriesStr, out selectedSecurity))
            {
                optionSecurityGridCtl.SelectedOptionSecurity = selectedSecurity;
            }

            // Put grids start at offset 0 when the put bar is hidden, unlike call grids, which
            // take the content-minus-panel offset.
            if (RightScrollManager.m_visible == Visibility.Visible)
            {
                optionSecurityGridCtl.SetHorizontalScrollBarValue((int)RightScrollBar.Value);
            }
            else
            {
                optionSecurityGridCtl.SetHorizontalScrollBarValue(0);
            }

            for (var i = 0; i < LeftDaysList.Count; i++)
            {
                if (leftDays < LeftDaysList[i])
                {
                    PutCtls.Insert(i, optionSecurityGridCtl);
                    RightPanel.Children.Insert(i, optionSecurityGridCtl);
                    // Day counts are recorded once per group. A second group with the same days is
                    // placed after the existing one.
                    LeftDaysList.Insert(i, leftDays);

                    return optionSecurityGridCtl;
                }
            }

            PutCtls.Add(optionSecurityGridCtl);
            RightPanel.Children.Add(optionSecurityGridCtl);
            LeftDaysList.Add(leftDays);

            return optionSecurityGridCtl;
        }

        /// <summary>
        /// Returns the existing strike list for the group, or creates one that starts collapsed,
        /// folded on temporary boards, and reports sort clicks. It is inserted in remaining-days
        /// order using the same list as the call grids.
        /// </summary>
        public ExercisePriceListCtl GetExercisePriceCtl(Security selectedSecurity, string btnKey, bool isSerialOption,
            int leftDays)
        {
            foreach (var ctl in ExerciseCtls)
            {
                if (ctl.FutureSecurity == selectedSecurity && ctl.BtnKey == btnKey &&
                    ctl.IsSerialOption == isSerialOption)
                {
                    return ctl;
                }
            }

            var optionSecurityGridCtl = new ExercisePriceListCtl(selectedSecurity, btnKey, isSerialOption,
                leftDays, GridHeaderIsHide);
            optionSecurityGridCtl.DataBoardType = BoardType;
            optionSecurityGridCtl.IsFold = BoardType == OptionDataBoardType.Temporary;
            optionSecurityGridCtl.SortOrderTypeChanged += ExercisePriceListCtl_SortOrderTypeChanged;
            optionSecurityGridCtl.CollapsedSecurityGrid();
            for (var i = 0; i < LeftDaysList.Count; i++)
            {
                if (leftDays < LeftDaysList[i])
                {
                    ExerciseCtls.Insert(i, optionSecurityGridCtl);
                    MiddlePanel.Children.Insert(i, optionSecurityGridCtl);
                    return optionSecurityGridCtl;
                }
            }

            ExerciseCtls.Add(optionSecurityGridCtl);
            MiddlePanel.Children.Add(optionSecurityGridCtl);
            return optionSecurityGridCtl;
        }

        /// <summary>
        /// Fills a group's future row and call grid header from a quote field map. Without a map or
        /// a security name nothing is created or changed. The row shows "code name" and the change,
        /// rate and amplitude texts, and the call grid is created if absent.
        /// </summary>
        public void SetFutureInfo(Dictionary<Field, object> dic, Security security, string btnKey, bool isSerialOption,
            int leftDays)
        {
            string securityName = string.Empty;
            string securityNameAndCode;
            if (dic != null && dic.ContainsKey(QuoteFields.security_name))
            {
                securityName = FieldTextConverter.Convert(security, QuoteFields.security_name, dic);
                securityNameAndCode = security.Code + " " + securityName;
            }
            else
            {
                return;
            }

            var futureSecurityCtl = GetFutureSecurityBorder(security, btnKey, isSerialOption, leftDays);
            futureSecurityCtl.SetSecurityTbText(securityNameAndCode);
            var lastPrice = double.NaN;
            var rise = string.Empty;
            var riseRate = string.Empty;
            var amplitude = string.Empty;
            var lastPriceString = string.Empty;
            // double.MinValue is passed as the reference price; the ref arguments come back filled
            // with the price and its formatted texts.
            OptionCommon.GetSecurityPriceInfo(security, dic, double.MinValue, ref lastPrice, ref rise,
                ref riseRate,
                ref amplitude, ref lastPriceString);
            futureSecurityCtl.LastPrice = lastPrice;
            futureSecurityCtl.SetRisePriceTbTextAndBrush($"{rise}   {riseRate}   {amplitude}",
                lastPriceString);
            var optionSecurityGridCtl =
                (CallOptionSecurityGridCtl)GetCallOptionCtl(security, btnKey, isSerialOption, leftDays);
            optionSecurityGridCtl.SetRisePriceTbTextAndBrush(securityName, amplitude, lastPriceString);
        }

        /// <summary>
        /// Places the future-price row among a group's strikes and returns how many strike rows sit
        /// above it. Starting at initHeight, it steps one ItemHeight per parsed strike until
        /// ShouldInsertSecurityInfoBorder says the row belongs there. Strikes that do not parse are
        /// skipped without moving. Example: initHeight 52, ascending, first price 3050, strikes
        /// 3000/3050/3100: 3000 fails, top 80 and index 1; 3050 matches, so the result is index 1
        /// at top 80.
        /// </summary>
        public int ProcessSecurityInfoBorderPosition(double initHeight, List<string> expirePriceList,
            double lastPrice,
            FutureSecurityCtl securityCtl, bool orderAscending)
        {
            int index = 0;
            double top = initHeight;
            securityCtl.InitHeight = initHeight;
            foreach (var expirePrice in expirePriceList)
            {
                if (OptionCommon.GetExercisePrice(expirePrice, out double priceValue, "F0"))
                {
                    if (ShouldInsertSecurityInfoBorder(securityCtl, lastPrice, priceValue, orderAscending))
                    {
                        break;
                    }

                    top += ItemHeight;
                    index++;
                }
            }

            // Margin and visibility are only touched when the position changes, so repeated prices
            // do not re-show a row the user folded.
            if (securityCtl.Margin.Top != top)
            {
                securityCtl.Margin = new Thickness(0, top, 0, 0);
                if (securityCtl.IsFold)
                {
                    securityCtl.Visibility = Visibility.Collapsed;
                    securityCtl.VisibleStatus = false;
                }
                else
                {
                    securityCtl.Visibility = Visibility.Visible;
                    securityCtl.VisibleStatus = true;
                }
            }

            return index;
        }

        /// <summary>
        /// Decides whether the row goes just before this strike. A first price, or one that rose or
        /// held, is treated as rising. Rising in ascending order stops at the first strike at or
        /// above the price. Falling in ascending order stops at the first strike strictly above it,
        /// so a price equal to a strike sits after it when falling and before it when rising.
        /// Descending order uses the mirrored comparisons.
        /// </summary>
        private bool ShouldInsertSecurityInfoBorder(FutureSecurityCtl securityCtl, double lastPrice, double priceValue,
            bool orderAscending)
        {
            var shouldInsert = true;
            if (LastPriceDic.TryGetValue(securityCtl.FutureSecurity, out var oldlastPrice))
            {
                shouldInsert = oldlastPrice <= lastPrice;
            }

            if (shouldInsert)
            {
                if (!orderAscending)
                {
                    return lastPrice > priceValue;
                }

                return lastPrice <= priceValue;
            }

            if (!orderAscending)
            {
                return lastPrice >= priceValue;
            }

            return lastPrice < priceValue;
        }

        /// <summary>
        /// 将指定行放置到滚动条中间
        /// </summary>
        /// <param name="rowCount">显示的表格数量</param>
        /// <param name="index">需要转动到中间的位置</param>
        /// <param name="initHeight">初始值高度</param>
        public void SetScrollToMiddle(int rowCount, int index, double initHeight)
        {
            // Example: 20 rows, index 15, initHeight 52, control height 300. Total 612 exceeds 300
            // and the row top 472 is past half the height (150), so the offset becomes 472 - 150 +
            // 28 = 350. Nothing scrolls when everything fits.
            var totalHeight = (rowCount * RowHeight) + initHeight;
            // index前面的高度
            var currentItemHeight = (index * RowHeight) + initHeight;

            if (ActualHeight < totalHeight)
            {
                if (currentItemHeight > ActualHeight / 2)
                {
                    // 为了将跳转的行放置到正中间
                    double newScrollPosi = currentItemHeight - (ActualHeight / 2) + RowHeight;
                    VerticlScrollViewer.ScrollToVerticalOffset(newScrollPosi);
                }
                else
                {
                    // Rows in the top half scroll to offset 1 rather than 0.
                    VerticlScrollViewer.ScrollToVerticalOffset(1);
                }
            }
        }

        /// <summary>
        /// Removes every group control and also forgets the strike lists and prices; selections and
        /// visible-group keys are kept, so rebuilt grids reselect.
        /// </summary>
        public void ClearAllData()
        {
            ClearAllControls();
            ExercisePriceDic.Clear();
            LastPriceDic.Clear();
        }

        /// <summary>
        /// Call and put grids are disposed, and each future row is stopped, unhooked and removed
        /// from the price grid before disposal. Clearing LeftDaysList restarts the day ordering for
        /// the next build.
        /// </summary>
        public void ClearAllControls()
        {
            foreach (CallOptionSecurityGridCtl item in CallCtls)
            {
                item.Dispose();
            }

            foreach (var item in PutCtls)
            {
                item.Dispose();
            }

            LeftPanel.Children.Clear();
            RightPanel.Children.Clear();
            MiddlePanel.Children.Clear();
            CallCtls.Clear();
            PutCtls.Clear();
            ExerciseCtls.Clear();
            LeftDaysList.Clear();
            foreach (var item in FutureSecurityCtls)
            {
                item.PushStop();
                item.LastPriceChangedEvent -= SecurityBorder_LastPriceChangedEvent;
                TrapezoidalPriceGrid.Children.Remove(item);
                item.Dispose();
            }

            FutureSecurityCtls.Clear();
            LastPriceDic.Clear();
        }

        /// <summary>
        /// Applies a new column set to both sides. The hidden-id list is stored first, so later
        /// filtering uses it even when the early return below is taken. The new list is compared
        /// with PutHeadList by id and order; an identical sequence changes nothing else, even if
        /// the hidden list differs.
        /// </summary>
        public void SetGridColumnHeaders(List<RelatedQuotationDefinition> headerList,
            List<string> hideHeaderList = null, bool isNeedUpdateSecGrid = true)
        {
            bool isDiffrent = false;
            hideHeaderList ??= new List<string>();
            _hideHeaderFieldIds = hideHeaderList;
            if (PutHeadList.Count == headerList.Count)
            {
                int i = 0;
                foreach (var item in headerList)
                {
                    if (item.id != PutHeadList[i].id)
                    {
                        isDiffrent = true;
                        break;
                    }
                    i++;
                }
            }
            else
            {
                isDiffrent = true;
            }

            if (!isDiffrent)
                return;

            // Example: headers A, B, C with B hidden. Put fields become A, C and call fields C, A.
            // PutHeadList becomes A, B, C and CallHeadList C, B, A, with B still present but zero
            // width after LoadOptionHead.
            if (headerList != null && headerList.Count > 0)
            {
                CallHeadList.Clear();
                CallOptionheadList.Clear();
                PutHeadList.Clear();
                PutOptionheadList.Clear();
                List<Field> fieldList = new List<Field>();
                List<Field> putFieldList = new List<Field>();
                for (int i = 0; i < headerList.Count; i++)
                {
                    if (!hideHeaderList.Contains(headerList[i].id.ToString()))
                    {
                        putFieldList.Add(new QuoteField((uint)headerList[i].id, headerList[i].name, FieldDataType.Float));
                    }
                    PutHeadList.Add(headerList[i]);
                }

                for (int i = headerList.Count - 1; i >= 0; i--)
                {
                    if (!hideHeaderList.Contains(headerList[i].id.ToString()))
                    {
                        fieldList.Add(new QuoteField((uint)headerList[i].id, headerList[i].name, FieldDataType.Float));
                    }
                    CallHeadList.Add(headerList[i]);
                }

                // Head models and content widths are rebuilt before the grids get their columns
                // and before the scroll bars are force-resized from the new widths.
                LoadOptionHead(CallHeadList, true, hideHeaderList);
                LoadOptionHead(PutHeadList, false, hideHeaderList);
                foreach (var item in PutCtls)
                {
                    item.SetGridColumnHeader(putFieldList, isNeedUpdateSecGrid);
                }

                foreach (var item in CallCtls)
                {
                    item.SetGridColumnHeader(fieldList, isNeedUpdateSecGrid);
                }

                UpdateCallViewSize(true);
                UpdatePutViewSize(true);
                // When the call content fits its panel, call grids get the same
                // content-minus-panel offset used for new grids, and put grids are reset to 0.
                if (_leftGridWidth <= LeftPanel.ActualWidth)
                {
                    var leftValue = (int)(_leftGridWidth - _preLeftPanelActualWidth);
                    foreach (var ctl in CallCtls)
                    {
                        ctl.SetHorizontalOffsetValue(leftValue);
                    }

                    foreach (var ctl in PutCtls)
                    {
                        ctl.SetHorizontalOffsetValue(0);
                    }
                }

                // Both header lists, including hidden columns, are saved back through the scheme
                // manager.
                GridHeaderSchemeManager.Instance.InsertData(board_type.TOTAL_OPTION_CALL, CallHeadList);
                GridHeaderSchemeManager.Instance.InsertData(board_type.TOTAL_OPTION_PUT, PutHeadList);
            }
            else
            {
                // An empty list leaves all headers as they were and only shows a warning tip.
                MessageTipWindowShow.GlobalTipShow("列表不能为空", "GeometryGroup.Warning", null, 3);
            }
        }

        /// <summary>
        /// Returns a new filtered copy without hidden columns, in each side's own stored order.
        /// </summary>
        public List<RelatedQuotationDefinition> GetTargetHeaderList(bool isCallGrid)
        {
            if (isCallGrid)
                return CallHeadList
                .Where(o => !_hideHeaderFieldIds.Contains(o.id.ToString()))
                .ToList();
            else
                return PutHeadList
                .Where(o => !_hideHeaderFieldIds.Contains(o.id.ToString()))
                .ToList();
        }

        /// <summary>
        /// Pages the bar of the side that last had a selection by one viewport, clamped to 0 and
        /// Maximum. Example: value 250 and viewport 600 moving left gives 0. Nothing moves while
        /// the viewport is 0. The guards are cleared afterwards so the mirror update can run on the
        /// next change.
        /// </summary>
        private void HandleKeyLeftRightEvent(bool isLeft)
        {
            System.Windows.Controls.Primitives.ScrollBar scrollBar =
                _isSelectedCallCtl ? LeftScrollBar : RightScrollBar;
            if (scrollBar.ViewportSize > 0)
            {
                if (isLeft)
                {
                    scrollBar.Value = Math.Max(0, scrollBar.Value - scrollBar.ViewportSize);
                }
                else
                {
                    scrollBar.Value =
                        Math.Min(scrollBar.Maximum, scrollBar.Value + scrollBar.ViewportSize);
                }
            }

            _leftScrollBarChanged = false;
            _rightScrollBarChanged = false;
        }

        private OptionKindType _optionKind;
        private bool _isSelectedAll;
        private bool _gridHeaderIsHide;
        private bool _sortOrderAscending;

        /// <summary>
        /// Sizes the call scroll bar from the content width and the current panel width. Before the
        /// panel has a width, only the range is reset. The bar is hidden when the content fits. If
        /// the width is within 0.1 of the last one and the update is not forced, only a fitting
        /// layout gets its range reset. Otherwise both guards are raised so the bar changes do not
        /// trigger mirroring, and the new width becomes the range base and viewport.
        /// </summary>
        private void UpdateCallViewSize(bool forceUpdate)
        {
            if (LeftPanel.ActualWidth == 0)
            {
                SetScrollbarMaxValue(_leftGridWidth, true);
                return;
            }

            if (_leftGridWidth <= LeftPanel.ActualWidth)
            {
                LeftScrollManager.m_visible = Visibility.Collapsed;
            }
            else
            {
                LeftScrollManager.m_visible = Visibility.Visible;
            }

            if (!forceUpdate && (_preLeftPanelActualWidth < LeftPanel.ActualWidth + 0.1 &&
                                 _preLeftPanelActualWidth > LeftPanel.ActualWidth - 0.1))
            {
                if (!forceUpdate && _leftGridWidth <= LeftPanel.ActualWidth)
                {
                    SetScrollbarMaxValue(_leftGridWidth, true);
                }

                return;
            }

            _leftScrollBarChanged = true;
            _rightScrollBarChanged = true;
            _preLeftPanelActualWidth = LeftPanel.ActualWidth;
            SetScrollbarMaxValue(_leftGridWidth, true);
            SetScrollBarViewPortSize(_preLeftPanelActualWidth, true);
            _leftScrollBarChanged = false;
            _rightScrollBarChanged = false;
        }

        /// <summary>
        /// Same as UpdateCallViewSize for the put side, except that an unchanged width returns with
        /// no range reset.
        /// </summary>
        private void UpdatePutViewSize(bool forceUpdate)
        {
            if (RightPanel.ActualWidth == 0)
            {
                SetScrollbarMaxValue(_rightGridWidth, false);
                return;
            }

            if (_rightGridWidth <= RightPanel.ActualWidth)
            {
                RightScrollManager.m_visible = Visibility.Collapsed;
            }
            else
            {
                RightScrollManager.m_visible = Visibility.Visible;
            }

            if (!forceUpdate && (_preRightPanelActualWidth < RightPanel.ActualWidth + 0.1 &&
                                 _preRightPanelActualWidth > RightPanel.ActualWidth - 0.1))
            {
                return;
            }

            _leftScrollBarChanged = true;
            _rightScrollBarChanged = true;
            _preRightPanelActualWidth = RightPanel.ActualWidth;
            SetScrollbarMaxValue(_rightGridWidth, false);
            SetScrollBarViewPortSize(_preRightPanelActualWidth, false);
            _rightScrollBarChanged = false;
            _leftScrollBarChanged = false;
        }

        /// <summary>
        /// Returns the group's existing price row or creates one. A new row is one RowHeight tall,
        /// starts collapsed, is folded on temporary boards, listens for price pushes, and spans the
        /// three columns of the price grid.
        /// </summary>
        public FutureSecurityCtl GetFutureSecurityBorder(Security selectedSecurity, string btnKey,
            bool isSerialOption, int leftDays)
        {
            foreach (FutureSecurityCtl ctl in FutureSecurityCtls)
            {
                if (ctl.FutureSecurity == selectedSecurity && ctl.BtnKey == btnKey &&
                    ctl.IsSerialOption == isSerialOption)
                {
                    return ctl;
                }
            }

            var futureSecurityCtl = new FutureSecurityCtl(selectedSecurity, btnKey, isSerialOption, leftDays,
                IsJumpEnable);
            futureSecurityCtl.Height = RowHeight;
            futureSecurityCtl.Visibility = Visibility.Collapsed;
            futureSecurityCtl.LastPriceChangedEvent += SecurityBorder_LastPriceChangedEvent;
            futureSecurityCtl.IsFold = BoardType == OptionDataBoardType.Temporary;
            FutureSecurityCtls.Add(futureSecurityCtl);
            TrapezoidalPriceGrid.Children.Add(futureSecurityCtl);
            Grid.SetColumnSpan(futureSecurityCtl, 3);

            // Replaces the list with a copy sorted by LeftDays (a stable sort), so later layout
            // passes stack rows in day order; references to the old list are not updated.
            FutureSecurityCtls = FutureSecurityCtls.OrderBy(x => x.LeftDays).ToList();

            return futureSecurityCtl;
        }

        /// <summary>
        /// Shows or hides one group's call, put and strike controls, then re-lays out the price
        /// rows if this future has a known price. Layout runs over all rows in day order, adding
        /// each group's height to a running top. Since this is async void, the awaits on price
        /// requests and subscriptions let other UI work run in between, and any failure is only
        /// logged.
        /// </summary>
        public async void SetSecurityGridVisiblity(bool isVisible, string btnKey, Security security,
            bool isSerialOption)
        {
            try
            {
                foreach (var item in CallCtls)
                {
                    if (item.BtnKey == btnKey && item.FutureSecurity == security &&
                        item.IsSerialOption == isSerialOption)
                    {
                        if (isVisible)
                        {
                            item.VisibleSecurityGrid();
                        }
                        else
                        {
                            item.CollapsedSecurityGrid();
                        }
                    }
                }

                foreach (var item in PutCtls)
                {
                    if (item.BtnKey == btnKey && item.FutureSecurity == security &&
                        item.IsSerialOption == isSerialOption)
                    {
                        if (isVisible)
                        {
                            item.VisibleSecurityGrid();
                        }
                        else
                        {
                            item.CollapsedSecurityGrid();
                        }
                    }
                }

                foreach (var item in ExerciseCtls)
                {
                    if (item.BtnKey == btnKey && item.FutureSecurity == security &&
                        item.IsSerialOption == isSerialOption)
                    {
                        if (isVisible)
                        {
                            item.VisibleSecurityGrid();
                        }
                        else
                        {
                            item.CollapsedSecurityGrid();
                        }
                    }
                }

                if (LastPriceDic.ContainsKey(security))
                {
                    // Starting top: under the title alone (29) or under title plus header (52)
                    // when headers are shown; the -1 overlaps a border line.
                    var initHeight = TitleHeight - 1;
                    if (!GridHeaderIsHide)
                    {
                        initHeight = TitleHeight + HeadHeight - 1;
                    }

                    foreach (var item in FutureSecurityCtls)
                    {
                        if (item.BtnKey == btnKey && item.FutureSecurity == security &&
                            item.IsSerialOption == isSerialOption)
                        {
                            // A shown row first fetches a fresh price so its position is computed
                            // from current data, then subscribes. A hidden row stops its push and
                            // is marked not visible.
                            item.IsFold = !isVisible;
                            if (isVisible)
                            {
                                item.Visibility = Visibility.Visible;
                                var quoteField =
                                    await OptionCommon.RequestLastPriceAsync(item.FutureSecurity);
                                var lastPrice =
                                    OptionCommon.GetLatestPrice(quoteField);
                                LastPriceDic[item.FutureSecurity] = lastPrice;
                                await item.SubscribeAsync();
                            }
                            else
                            {
                                item.Visibility = Visibility.Collapsed;
                                item.PushStop();
                                item.VisibleStatus = false;
                            }
                        }

                        // On temporary boards every group adds height: unfolded groups take their
                        // strikes plus the price row, and folded groups take only their strikes.
                        // ExercisePriceDic is read without a key check here, so every temporary
                        // group needs a strike list. Example: 10 strikes unfolded from 52 gives 52
                        // + 308 = 360, then the title step makes 390.
                        if (BoardType == OptionDataBoardType.Temporary)
                        {
                            string monthAndSeriesStr =
                                OptionCommon.GetSecuirtyKey(item.FutureSecurity, item.BtnKey, item.IsSerialOption);
                            if (!item.IsFold)
                            {
                                ProcessSecurityInfoBorderPosition(initHeight, ExercisePriceDic[monthAndSeriesStr],
                                    LastPriceDic[item.FutureSecurity], item, SortOrderAscending);
                                initHeight +=
                                    (ExercisePriceDic[monthAndSeriesStr].Count + 1) * RowHeight;
                            }
                            else
                            {
                                initHeight += ExercisePriceDic[monthAndSeriesStr].Count * RowHeight;
                            }
                        }
                        else if (item.IsVisible)
                        {
                            string monthAndSeriesStr =
                                OptionCommon.GetSecuirtyKey(item.FutureSecurity, item.BtnKey, item.IsSerialOption);
                            // Other boards count only rows currently visible that have strikes;
                            // collapsed groups add just the title height below.
                            if (ExercisePriceDic.ContainsKey(monthAndSeriesStr))
                            {
                                ProcessSecurityInfoBorderPosition(initHeight, ExercisePriceDic[monthAndSeriesStr],
                                    LastPriceDic[item.FutureSecurity], item, SortOrderAscending);
                                initHeight +=
                                    (ExercisePriceDic[monthAndSeriesStr].Count + 1) * RowHeight;
                            }
                        }

                        initHeight += TitleHeight;
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "OptionChainCtl.SetSecurityGridVisiblity",
                    $"Set option contronls Visiblity={isVisible}, error:{ex.ToString()}");
            }
        }

        /// <summary>
        /// Mode buttons exist only on the option-chain board. Showing them resets the selection to
        /// normal mode without raising OptionModeChanged.
        /// </summary>
        public void SetModeBtnVisibility(bool isVisible)
        {
            if (BoardType != OptionDataBoardType.OptionChain)
            {
                NormalOptionBtn.Visibility = Visibility.Collapsed;
                SerialOptionBtn.Visibility = Visibility.Collapsed;
            }
            else
            {
                NormalOptionBtn.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
                SerialOptionBtn.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
                if (isVisible)
                {
                    NormalOptionBtnModel.IsSelected = true;
                    SerialOptionBtnModel.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Width is clamped to at least 80 and applied to the middle column of both the header grid
        /// and the price grid, when that column exists, and to the strike border.
        /// </summary>
        public void SetExerciseColumnWidth(double width)
        {
            if (width < 80)
            {
                width = 80;
            }

            if (HeaderGrid.ColumnDefinitions.Count >= 2)
            {
                HeaderGrid.ColumnDefinitions[1].Width = new GridLength(width);
            }

            if (TrapezoidalPriceGrid.ColumnDefinitions.Count >= 2)
            {
                TrapezoidalPriceGrid.ColumnDefinitions[1].Width = new GridLength(width);
            }

            ExerciseBorder.Width = width;
        }

        /// <summary>
        /// Picks which group, if any, owns the pinned title; it only runs when headers are hidden.
        /// Walking the strike lists from the top, the scroll offset is reduced by each visible
        /// group's height until it lands inside a group. Example: offset 500 over groups 400 and
        /// 600 tall leaves remainders of -100 and then 500, so the second group is pinned.
        /// </summary>
        private void CalculatorFixTitleVisible()
        {
            if (!GridHeaderIsHide) return;
            double offset = VerticlScrollViewer.VerticalOffset;
            if (BoardType == OptionDataBoardType.Temporary)
            {
                //临时分类
                CalculatorFixTitleVisibleWithTemporary(offset);
            }
            else
            {
                //非临时分类
                if (offset > 0)
                {
                    foreach (var item in ExerciseCtls)
                    {
                        if (item.IsVisible)
                        {
                            string monthAndSeriesStr =
                                OptionCommon.GetSecuirtyKey(item.FutureSecurity, item.BtnKey, item.IsSerialOption);
                            var remainderHeight = item.ActualHeight - offset;
                            // When less than one title height of the group is left on screen, the
                            // pinned title is hidden, so it does not cover the next group's own
                            // title.
                            if (remainderHeight > 0 && remainderHeight < FixDetailBorder.Height)
                            {
                                FixCallBorder.Visibility = Visibility.Collapsed;
                                FixDetailBorder.Visibility = Visibility.Collapsed;
                                FixPutBorder.Visibility = Visibility.Collapsed;
                                offset -= item.ActualHeight;
                                return;
                            }

                            // In select-all mode only groups the user expanded can be pinned;
                            // otherwise any visible group can.
                            if (IsSelectedAll && _visibleMonths.Contains(monthAndSeriesStr) ||
                                !IsSelectedAll)
                            {
                                if (remainderHeight - FixDetailBorder.Height > 0)
                                {
                                    FixCallBorder.Visibility = Visibility.Visible;
                                    FixDetailBorder.Visibility = Visibility.Visible;
                                    FixPutBorder.Visibility = Visibility.Visible;
                                    // Collapse buttons on the pinned title appear only in
                                    // select-all mode, where clicking it can fold the group;
                                    // IsEnabled below follows the same rule.
                                    if (!IsSelectedAll)
                                    {
                                        CallUpCollapseBtn.Visibility = Visibility.Collapsed;
                                        PutUpCollapseBtn.Visibility = Visibility.Collapsed;
                                    }

                                    if (OptionKind != OptionKindType.Put)
                                    {
                                        if (IsSelectedAll)
                                        {
                                            CallUpCollapseBtn.Visibility = Visibility.Visible;
                                        }

                                        if (OptionKind == OptionKindType.Call)
                                        {
                                            FixCallTextTb.HorizontalAlignment = HorizontalAlignment.Center;
                                        }
                                        else
                                        {
                                            FixCallTextTb.HorizontalAlignment = HorizontalAlignment.Right;
                                        }

                                        // The pinned title copies the expiry text of the matching
                                        // call grid. In select-all mode the main-contract and
                                        // serial tags appear on both the grid and the pinned
                                        // title; otherwise they are hidden.
                                        foreach (var bindingCtl in CallCtls)
                                        {
                                            string monthAndCombo =
                                                OptionCommon.GetSecuirtyKey(bindingCtl.FutureSecurity,
                                                    bindingCtl.BtnKey,
                                                    bindingCtl.IsSerialOption);
                                            if (monthAndSeriesStr == monthAndCombo)
                                            {
                                                FixCallExpireTb.Text = bindingCtl.ExpireTb.Text;
                                                if (IsSelectedAll)
                                                {
                                                    bindingCtl.MainBorder.Visibility =
                                                        MainContractClass.Getinstance()
                                                            .IsMainContract(bindingCtl.FutureSecurity)
                                                            ? Visibility.Visible
                                                            : Visibility.Collapsed;
                                                    bindingCtl.SerialBorder.Visibility = bindingCtl.IsSerialOption
                                                        ? Visibility.Visible
                                                        : Visibility.Collapsed;
                                                    FixSerialTagBorder.Visibility = bindingCtl.IsSerialOption
                                                        ? Visibility.Visible
                                                        : Visibility.Collapsed;
                                                    FixMainTagBorder.Visibility = MainContractClass.Getinstance()
                                                        .IsMainContract(bindingCtl.FutureSecurity)
                                                        ? Visibility.Visible
                                                        : Visibility.Collapsed;
                                                }
                                                else
                                                {
                                                    bindingCtl.MainBorder.Visibility = Visibility.Collapsed;
                                                    bindingCtl.SerialBorder.Visibility = Visibility.Collapsed;
                                                    FixSerialTagBorder.Visibility = Visibility.Collapsed;
                                                    FixMainTagBorder.Visibility = Visibility.Collapsed;
                                                }

                                                break;
                                            }
                                        }
                                    }

                                    // The put part of the pinned title shows its own expiry only
                                    // when the put side is the only side shown.
                                    if (OptionKind == OptionKindType.Put)
                                    {
                                        FixPutExpireTb.Visibility = Visibility.Visible;
                                        FixPutTextTb.HorizontalAlignment = HorizontalAlignment.Center;
                                        if (IsSelectedAll)
                                        {
                                            PutUpCollapseBtn.Visibility = Visibility.Visible;
                                        }

                                        foreach (var bindingCtl in PutCtls)
                                        {
                                            string monthAndCombo =
                                                OptionCommon.GetSecuirtyKey(bindingCtl.FutureSecurity,
                                                    bindingCtl.BtnKey,
                                                    bindingCtl.IsSerialOption);
                                            if (monthAndSeriesStr == monthAndCombo)
                                            {
                                                FixPutExpireTb.Text = bindingCtl.ExpireTb.Text;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        FixPutTextTb.HorizontalAlignment = HorizontalAlignment.Left;
                                        PutUpCollapseBtn.Visibility = Visibility.Collapsed;
                                        FixPutExpireTb.Visibility = Visibility.Collapsed;
                                    }

                                    _fixTitleSecurityKey = monthAndSeriesStr;

                                    //能不能折叠
                                    FixCallBorder.IsEnabled = IsSelectedAll;
                                    FixPutBorder.IsEnabled = IsSelectedAll;
                                    return;
                                }
                            }

                            // A group that does not qualify is skipped by subtracting its height;
                            // if no group qualifies, the pinned title is hidden below.
                            offset -= item.ActualHeight;
                        }
                    }
                }
                else
                {
                    // At the very top nothing is pinned, and each call grid's main and serial tags
                    // are shown or hidden by the select-all rule.
                    foreach (var bindingCtl in CallCtls)
                    {
                        if (IsSelectedAll)
                        {
                            bindingCtl.MainBorder.Visibility =
                                MainContractClass.Getinstance().IsMainContract(bindingCtl.FutureSecurity)
                                    ? Visibility.Visible
                                    : Visibility.Collapsed;
                            bindingCtl.SerialBorder.Visibility = bindingCtl.IsSerialOption
                                ? Visibility.Visible
                                : Visibility.Collapsed;
                        }
                        else
                        {
                            bindingCtl.MainBorder.Visibility = Visibility.Collapsed;
                            bindingCtl.SerialBorder.Visibility = Visibility.Collapsed;
                        }
                    }
                }

                FixCallBorder.Visibility = Visibility.Collapsed;
                FixDetailBorder.Visibility = Visibility.Collapsed;
                FixPutBorder.Visibility = Visibility.Collapsed;
                _fixTitleSecurityKey = string.Empty;
            }
        }

        /// <summary>
        /// Temporary-board version of the pinned title. Only unfolded groups can be pinned, but
        /// every group's height is subtracted while walking. currentHeight stays 0, so any group
        /// with part of itself below the offset is pinned, unless less than one title height of it
        /// remains.
        /// </summary>
        private void CalculatorFixTitleVisibleWithTemporary(double offset)
        {
            // The main-contract tag is never shown on the pinned title for temporary boards.
            FixMainTagBorder.Visibility = Visibility.Collapsed;
            if (offset > 0)
            {
                double currentHeight = 0;
                foreach (var item in ExerciseCtls)
                {
                    //临时板块模式
                    if (!item.IsFold)
                    {
                        string monthAndSeriesStr =
                            OptionCommon.GetSecuirtyKey(item.FutureSecurity, item.BtnKey, item.IsSerialOption);
                        var remainderHeight = item.ActualHeight - offset;
                        if (remainderHeight > 0 && remainderHeight < FixDetailBorder.Height)
                        {
                            FixCallBorder.Visibility = Visibility.Collapsed;
                            FixDetailBorder.Visibility = Visibility.Collapsed;
                            FixPutBorder.Visibility = Visibility.Collapsed;
                            offset -= item.ActualHeight;
                            return;
                        }

                        if (remainderHeight - currentHeight > 0 && offset > 0)
                        {
                            FixCallBorder.Visibility = Visibility.Visible;
                            FixDetailBorder.Visibility = Visibility.Visible;
                            FixPutBorder.Visibility = Visibility.Visible;
                            CallUpCollapseBtn.Visibility = Visibility.Visible;
                            FixCallTextTb.HorizontalAlignment = HorizontalAlignment.Right;
                            foreach (var bindingCtl in CallCtls)
                            {
                                string monthAndCombo =
                                    OptionCommon.GetSecuirtyKey(bindingCtl.FutureSecurity, bindingCtl.BtnKey,
                                        bindingCtl.IsSerialOption);
                                if (monthAndSeriesStr == monthAndCombo)
                                {
                                    if (BoardType != OptionDataBoardType.Temporary)
                                    {
                                        FixPutExpireTb.Text = bindingCtl.ExpireTb.Text;
                                        FixSecurityNameTb.Visibility = Visibility.Collapsed;
                                        FixLeftDaysTb.Visibility = Visibility.Collapsed;
                                        FixRisePercentTb.Visibility = Visibility.Collapsed;
                                        FixCallExpireTb.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        // GetCallOptionCtl returns the existing grid for this
                                        // group here, so the pinned title reads that grid's name
                                        // and days.
                                        var clonedCallCtl = (CallOptionSecurityGridCtl)
                                            GetCallOptionCtl(bindingCtl.FutureSecurity, bindingCtl.BtnKey,
                                                bindingCtl.IsSerialOption, bindingCtl.LeftDays);
                                        FixSecurityNameTb.Text = clonedCallCtl.SecurityNameTb.Text;
                                        FixLeftDaysTb.Text = clonedCallCtl.LeftDaysTb.Text;
                                        // Text and color are bound one-way to the grid's change
                                        // text, so the pinned title follows live updates without
                                        // recomputing.
                                        FixRisePercentTb.SetBinding(TextBlock.TextProperty, new Binding(nameof(TextBlock.Text))
                                        {
                                            Mode = BindingMode.OneWay,
                                            Source = clonedCallCtl.RisePercentTb
                                        });
                                        FixRisePercentTb.SetBinding(TextBlock.ForegroundProperty, new Binding(nameof(TextBlock.Foreground))
                                        {
                                            Mode = BindingMode.OneWay,
                                            Source = clonedCallCtl.RisePercentTb
                                        });
                                        FixSerialTagBorder.Visibility = bindingCtl.IsSerialOption
                                            ? Visibility.Visible
                                            : Visibility.Collapsed;
                                        FixSecurityNameTb.Visibility = Visibility.Visible;
                                        FixLeftDaysTb.Visibility = Visibility.Visible;
                                        FixRisePercentTb.Visibility = Visibility.Visible;
                                        FixCallExpireTb.Visibility = Visibility.Collapsed;
                                    }

                                    // The call expiry text is copied in both branches even when
                                    // that text block is hidden.
                                    FixCallExpireTb.Text = bindingCtl.ExpireTb.Text;
                                    break;
                                }
                            }

                            _fixTitleSecurityKey = monthAndSeriesStr;

                            FixCallBorder.IsEnabled = IsSelectedAll;
                            FixPutBorder.IsEnabled = IsSelectedAll;
                            return;
                        }
                    }

                    offset -= item.ActualHeight;
                }
            }

            FixCallBorder.Visibility = Visibility.Collapsed;
            FixDetailBorder.Visibility = Visibility.Collapsed;
            FixPutBorder.Visibility = Visibility.Collapsed;
            _fixTitleSecurityKey = string.Empty;
        }

        /// <summary>
        /// Binds the call scroll bar to LeftScrollManager. The value binding is two-way, so user
        /// drags write back to scroll_value, and visibility, viewport and maximum follow the
        /// manager. The mouse-up hook releases the mirroring guards.
        /// </summary>
        private void InitLeftHorizontalScrollBar()
        {
            LeftScrollBar.DataContext = LeftScrollManager;
            LeftScrollBar.Orientation = Orientation.Horizontal;
            LeftScrollBar.SmallChange = 100; // 为了方便计算， 刚开始的时候设置的很大，后续会在计算中再设置
            Binding binding = new Binding("m_visible");
            LeftScrollBar.SetBinding(ScrollBar.VisibilityProperty, binding);
            // Only the value binding is two-way; visibility, viewport and maximum are read-only
            // from the manager.
            binding = new Binding("scroll_value")
            {
                Mode = BindingMode.TwoWay
            };
            LeftScrollBar.SetBinding(ScrollBar.ValueProperty, binding);
            binding = new Binding("portview_size");
            LeftScrollBar.SetBinding(ScrollBar.ViewportSizeProperty, binding);
            binding = new Binding("max_value");
            LeftScrollBar.SetBinding(ScrollBar.MaximumProperty, binding);
            LeftScrollBar.ValueChanged += LeftScrollBar_ValueChanged;
            LeftScrollBar.PreviewMouseUp += ScrollBar_MouseUp;
        }

        private void InitRightHorizontalScrollBar()
        {
            RightScrollBar.DataContext = RightScrollManager;
            RightScrollBar.Orientation = Orientation.Horizontal;
            RightScrollBar.SmallChange = 100; // 为了方便计算， 刚开始的时候设置的很大，后续会在计算中再设置
            Binding binding = new Binding("m_visible");
            RightScrollBar.SetBinding(ScrollBar.VisibilityProperty, binding);
            binding = new Binding("scroll_value")
            {
                Mode = BindingMode.TwoWay
            };
            RightScrollBar.SetBinding(ScrollBar.ValueProperty, binding);
            binding = new Binding("portview_size");
            RightScrollBar.SetBinding(ScrollBar.ViewportSizeProperty, binding);
            binding = new Binding("max_value");
            RightScrollBar.SetBinding(ScrollBar.MaximumProperty, binding);
            RightScrollBar.ValueChanged += RightScrollBar_ValueChanged;
            RightScrollBar.PreviewMouseUp += ScrollBar_MouseUp;
        }

        /// <summary>
        /// 根据内容设置scrollBar滚动范围, max为期权列表的宽度
        /// </summary>
        /// <param name="max"></param>
        private void SetScrollbarMaxValue(double max, bool isLeft)
        {
            // The range is content width minus the last panel width, floored at 0. The call side
            // moves to that far end, and the put side resets to 0. Example: content 900, panel 600
            // gives range and value 300. With content 500 the range is 0 and the bar value is
            // clamped to 0, while the call grids still receive -100 from the loop below.
            if (isLeft)
            {
                double preViewPortSize = _preLeftPanelActualWidth;
                int scrollValue = (int)(max - preViewPortSize);
                LeftScrollManager.max_value = Math.Max(0, scrollValue); // 设置范围
                SetScrollbarValue(scrollValue, true);
                foreach (var ctl in CallCtls)
                {
                    ctl.SetHorizontalScrollBarValue(scrollValue);
                }
            }
            else
            {
                double preViewPortSize = _preRightPanelActualWidth;
                int scrollValue = (int)(max - preViewPortSize); // 需要多少
                RightScrollManager.max_value = Math.Max(0, scrollValue); // 设置范围
                SetScrollbarValue(0, false);
                foreach (var ctl in PutCtls)
                {
                    ctl.SetHorizontalScrollBarValue(0);
                }
            }
        }

        /// <summary>
        /// 设置滚轮的“屏幕大小”, 也就是问价格boarder的长度
        /// </summary>
        /// <param name="size"></param>
        private void SetScrollBarViewPortSize(double size, bool isLeft)
        {
            // SmallChange matches the viewport, so each arrow step on the bar moves a full visible
            // width.
            if (isLeft)
            {
                LeftScrollManager.portview_size = size;
                LeftScrollBar.SmallChange = size;
            }
            else
            {
                RightScrollManager.portview_size = size;
                RightScrollBar.SmallChange = size;
            }
        }

        /// <summary>
        /// 设置水平滚轮的位置
        /// </summary>
        /// <param name="value">scrollbar控件的Value</param>
        private void SetScrollbarValue(int value, bool isLeft)
        {
            // Clamps to 0 up to the content width, writes the bar's bound value, and shifts every
            // grid and both headers on that side by the result.
            if (isLeft)
            {
                value = Math.Min(value, (int)_leftGridWidth);
                value = Math.Max(value, 0);
                LeftScrollManager.scroll_value = value;
                foreach (var item in CallCtls)
                {
                    item.SetHorizontalScrollBarValue(value);
                }

                LeftGridHeader.Margin = new Thickness(-1 * value, 0, 0, 0);
                ChainLeftGridHeader.Margin = new Thickness(-1 * value - 2, 0, 0, 0);
            }
            else
            {
                value = Math.Min(value, (int)_rightGridWidth);
                value = Math.Max(value, 0);
                RightScrollManager.scroll_value = value;
                foreach (var item in PutCtls)
                {
                    item.SetHorizontalScrollBarValue(value);
                }

                RightGridHeader.Margin = new Thickness(-1 * value, 0, 0, 0);
                ChainRightGridHeader.Margin = new Thickness(-1 * value, 0, 0, 0);
            }
        }

        /// <summary>
        /// Loads the saved header sets for both sides. It makes sure each contains the default
        /// fields named 买价 and 卖价, found by name in the system defaults. On the call side they are
        /// appended as sell then buy; on the put side they are inserted at the front, ending as buy
        /// then sell. If a saved set is missing, loading stops there. The lists are saved back only
        /// when a field was added.
        /// </summary>
        private void LoadGridHeader()
        {
            var defaultHeadList = GridHeaderSchemeManager.Instance.GetSystemItemsDefs(board_type.TOTAL_OPTION_CALL);
            RelatedQuotationDefinition buyFieldDef = null;
            RelatedQuotationDefinition sellFieldDef = null;
            foreach (var item in defaultHeadList)
            {
                if (item.name == "买价")
                {
                    buyFieldDef = item;
                }

                if (item.name == "卖价")
                {
                    sellFieldDef = item;
                }
            }

            var headList = GridHeaderSchemeManager.Instance.GetHeaderDefinitionListByType(board_type.TOTAL_OPTION_CALL);

            if (headList == null)
            {
                return;
            }

            bool isAddHead = false;
            if (sellFieldDef != null && !headList.Where(def => def.name == sellFieldDef.name).Any())
            {
                isAddHead = true;
                headList.Add(sellFieldDef);
            }

            if (buyFieldDef != null && !headList.Where(def => def.name == buyFieldDef.name).Any())
            {
                isAddHead = true;
                headList.Add(buyFieldDef);
            }

            CallHeadList = headList;
            LoadOptionHead(headList, true);

            var putHeadList = GridHeaderSchemeManager.Instance.GetHeaderDefinitionListByType(board_type.TOTAL_OPTION_PUT);
            if (putHeadList == null)
            {
                return;
            }

            if (sellFieldDef != null && !putHeadList.Where(def => def.name == sellFieldDef.name).Any())
            {
                isAddHead = true;
                putHeadList.Insert(0, sellFieldDef);
            }

            if (buyFieldDef != null && !putHeadList.Where(def => def.name == buyFieldDef.name).Any())
            {
                isAddHead = true;
                putHeadList.Insert(0, buyFieldDef);
            }

            PutHeadList = putHeadList;
            LoadOptionHead(putHeadList, false);
            if (isAddHead)
            {
                GridHeaderSchemeManager.Instance.InsertData(board_type.TOTAL_OPTION_PUT, PutHeadList);
                GridHeaderSchemeManager.Instance.InsertData(board_type.TOTAL_OPTION_CALL, CallHeadList);
            }
        }

        /// <summary>
        /// Turns header definitions into grid head models with index, field id, name, alignment and
        /// width, and sums the widths into that side's content width. Hidden fields keep their
        /// place with width 0. Example: widths 80, 100 and 120 with the 100 hidden give a content
        /// width of 200. The head collection is appended to, not cleared.
        /// </summary>
        private void LoadOptionHead(List<RelatedQuotationDefinition> list, bool isCall,
            List<string> hideHeaderList = null)
        {
            var gridWidth = 0.0;
            var index = 0;
            hideHeaderList ??= new List<string>();
            foreach (var item in list)
            {
                var securityGridHead = new SecurityGridHeadModel();
                securityGridHead.ColumnAlignment = HorizontalAlignment.Left;
                var field = new QuoteField((uint)item.id, item.name, FieldDataType.Float);
                // The precise format is rewritten in the definition itself to five decimals, and
                // the flag makes Loaded save the changed lists.
                if (item.m_format == FieldValueFormat.OptionPreciseFormat)
                {
                    _existOptionPreciseFormat = true;
                    item.m_format = FieldValueFormat.FiveDecimal;
                }

                // Unified alignment right-aligns every field except the five listed here; an
                // explicit Right alignment is kept, and all others stay left.
                if (item.alignment == ColumnAlignment.Unify)
                {
                    if (!field.Equals(QuoteFields.full_code)
                        && !field.Equals(QuoteFields.security_name)
                        && !field.Equals(QuoteFields.LKYY)
                        && !field.Equals(QuoteFields.industry)
                        && !field.Equals(QuoteFields.original_code))
                    {
                        securityGridHead.ColumnAlignment = HorizontalAlignment.Right;
                    }
                }
                else if (item.alignment == ColumnAlignment.Right)
                {
                    securityGridHead.ColumnAlignment = HorizontalAlignment.Right;
                }

                securityGridHead.Index = index;
                securityGridHead.FieldID = field.FieldID;
                securityGridHead.FieldName = field.DisplayName;
                securityGridHead.ItemWidth =
                    hideHeaderList.Contains(field.FieldID.ToString()) ? 0 : item.width;
                gridWidth += securityGridHead.ItemWidth;
                if (isCall)
                {
                    CallOptionheadList.Add(securityGridHead);
                }
                else
                {
                    PutOptionheadList.Add(securityGridHead);
                }

                index++;
            }

            if (isCall)
            {
                _leftGridWidth = gridWidth;
            }
            else
            {
                _rightGridWidth = gridWidth;
            }
        }

        /// <summary>
        /// Listeners are told the new mode before the button states change.
        /// </summary>
        private void NormalOptionBtn_MouseUp(object sender, MouseButtonEventArgs e)
        {
            OptionModeChanged?.Invoke(false);
            NormalOptionBtnModel.IsSelected = true;
            SerialOptionBtnModel.IsSelected = false;
        }

        private void SerialOptionBtn_MouseUp(object sender, MouseButtonEventArgs e)
        {
            OptionModeChanged?.Invoke(true);
            NormalOptionBtnModel.IsSelected = false;
            SerialOptionBtnModel.IsSelected = true;
        }

        /// <summary>
        /// Marking the request handled stops the enclosing scroll viewer from jumping to a child
        /// row that asks to be brought into view.
        /// </summary>
        private void TrapezoidalPriceGrid_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }
    }
}
