/*
 * Runs an option quote board. A kind picked in the exchange title becomes a row of month buttons,
 * part shown flat and the rest folded into a combo box. Each month fills an option chain grid,
 * filtered by call/put, in/out of the money, strike count or a top-5 ranking. In strategy
 * price-diff mode, strikes are grouped into multi-leg combinations. Choices live in
 * OptionDataBoardConfigModel and are saved after most changes. Per-month dictionaries kept by the
 * base class feed both the grid filters and the JSON strings handed to an embedded analysis web
 * page through OptionPageHelper callbacks keyed by _guid. Handlers attached in the constructor are
 * removed again in Dispose.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Flight.Base;
using Weldalio.Api.Quotes;
using Weldalio.Bratenor;
using Weldalio.CompositeControl.Contorls;
using Weldalio.CompositeControl.WebIntegration;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.OptionStrategy;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.StandardWindows;
using Weldalio.Util;
using Jalsavan.Sdk;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using System.Linq;
using CefSharp;
using Weldalio.DataModel.Business;
using DispatchType = Weldalio.Sdk.WebIntegration.DispatchType;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;
using DragItemModel = Weldalio.Sdk.DragItemModel;

namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// OptionDataBoardCtl.xaml 的交互逻辑
    /// </summary>
    public partial class OptionDataBoardCtl : OptionDataFilterBaseCtl
    {
        /// <summary>
        /// Joins the ascending strike prices of one strategy group into its key; for example,
        /// strikes 2.5 and 2.6 give "2.5/2.6". These keys stand in for strike strings in price-diff
        /// mode.
        /// </summary>
        private const string GroupSeparator = "/";
        /// <summary>
        /// Page id sent with every user action this board reports through
        /// BratenorControl.SendActionInPage; only the option kind switch uses the separate id
        /// below.
        /// </summary>
        private const int OptionPageActionId = 1;
        private const int ExchangeSelectionChangedActionId = 25070;

        /// <summary>
        /// Only the first Loaded event keeps _needlinkOtherCtl as it is; every later Loaded clears
        /// it, so the next month selection made while reloading is not forwarded to linked
        /// controls.
        /// </summary>
        private bool _isFirstLoaded = true;
        /// <summary>
        /// Records whether the up collapse icon was showing when OpenQQFXWebPage hid both icons, so
        /// SetQQHQSelected can restore the third row and the right icon.
        /// </summary>
        private bool _lastUpIconVisible;
        ///所选合约
        public Action<OptionStrategy, List<OptionStrategySelectModel>> TradeSecuritySelectedChangedEvent;
        /// <summary>
        /// Together with a DIY board, true means the board shows only the analysis web page: no
        /// option chain grid is built, and the constructor's layout margins differ.
        /// </summary>
        private bool _isOnlyAnalysis = false;
        /// <summary>
        /// Created on the first call to OpenQQFXWebPage and reused afterwards. While it is null,
        /// ExecuteWebJSFunction ignores every script call and Dispose has no browser to release.
        /// </summary>
        private CefWPFBrowser _analysisWebBrowser;

        /// <summary>
        /// Static, so one header settings window and its drag control serve every board instance.
        /// They are built on first use and only hidden on closing (IsHiddenOnClosing).
        /// </summary>
        private static BusinessWindow _gridHeaderSettingWindow;
        private static DragSettingCtl _dragSettingCtl;
        /// <summary>
        /// Month key whose call/put position totals SetPositionLineValue draws. SYYF selects the
        /// totals summed over every month by InitSelectedItemAsync.
        /// </summary>
        private string _selectedKey = SYYF;
        private OptionType _optionType;
        private OptionFilterType _optionFilter;
        /// <summary>
        /// Number of strikes kept around the underlying price when _optionFilter is Number;
        /// GetFilterData treats values below 2, or at least the strike count, as keep all.
        /// </summary>
        private int _displaySecuritiesNumber = 0;

        /// <summary>
        /// Sum of call positions per month key, plus an SYYF entry holding the total over all
        /// months. Rebuilt by InitSelectedItemAsync and cleared by ClearData.
        /// </summary>
        private Dictionary<string, double> _callPercentDic = new Dictionary<string, double>();
        private Dictionary<string, double> _putPercentDic = new Dictionary<string, double>();
        /// <summary>
        /// IDs of header columns the user selected but the grid hides because price-diff mode does
        /// not support them. SetOptionGridHeader also leaves them out of the available column list.
        /// </summary>
        private List<string> _hideHeaderList = new List<string>();

        /// <summary>
        /// Bound from the view. The month command receives the clicked OptionButtonModel; the other
        /// three receive the button's display text and ignore anything that is not a string.
        /// </summary>
        public RelayCommand SecurityMonthSelectionChanged { get; set; }
        public RelayCommand CallOrPutSelectionChanged { get; set; }
        public RelayCommand InOrOutMoneySelectionChanged { get; set; }
        public RelayCommand FilterConditionSelectionChanged { get; set; }

        /// <summary>
        /// Creates the config on first access. If _config holds another config type, every access
        /// returns a fresh default model, so values written through this property do not carry over
        /// to the next access.
        /// </summary>
        public OptionDataBoardConfigModel OptionDataModel
        {
            get
            {
                if (_config == null)
                {
                    _config = new OptionDataBoardConfigModel();
                }

                if (_config is OptionDataBoardConfigModel model)
                {
                    return model;
                }

                return new OptionDataBoardConfigModel();
            }
        }

        /// <summary>
        /// Security key of the month whose contract MainContractClass reports as main. Set by
        /// GetFutureMonthModel, cleared on an option kind change, and used to mark that month with
        /// IsMainContract "1" in every JSON sent to the web page.
        /// </summary>
        private string _mainContractMonthKey;

        #region 期权策略

        /// <summary>
        /// Caches group keys per "{month key}_{strategy name}_{price diff}_{ascending}". The two
        /// dictionaries below cache the matching group-security maps under the same key, and
        /// GetGroupExercisePriceList trusts the cache only when all three hold it.
        /// </summary>
        private readonly ConcurrentDictionary<string, List<string>> _exerciseGroupKeysDic =
            new ConcurrentDictionary<string, List<string>>();

        private readonly Dictionary<string, Dictionary<Security, string>> _callGroupExercisePriceDic =
            new Dictionary<string, Dictionary<Security, string>>();

        private readonly Dictionary<string, Dictionary<Security, string>> _putGroupExercisePriceDic =
            new Dictionary<string, Dictionary<Security, string>>();

        /// <summary>
        /// Filled once by InitViewData and bound to the filter bars; each button's IsSelected
        /// mirrors the saved choice in OptionDataModel.
        /// </summary>
        public ObservableCollection<OptionButtonModel> CallOrPutList { get; set; } = new();
        public ObservableCollection<OptionButtonModel> InOrOutMoneyList { get; set; } = new();
        public ObservableCollection<OptionButtonModel> FilterList { get; set; } = new();
        /// <summary>
        /// Mode flags for multi-leg strategies. When the strategy leaves Normal mode,
        /// AdvancedModeModel.IsSelected decides whether it starts in ProactiveQuote or PriceDiff.
        /// </summary>
        public OptionButtonModel SimpleModeModel { get; set; } = new() { DisplayText = "简洁模式", IsSelected = true };
        public OptionButtonModel AdvancedModeModel { get; set; } = new() { DisplayText = "专业模式", IsSelected = false };
        /// <summary>
        /// Shared with the option chain grid as its TradeSecurityCtlManager. It holds the legs the
        /// user has picked, and this board clears it on every filter, sort, mode, kind or
        /// visibility change.
        /// </summary>
        public OptionTradeSecurityCtlManager CurOptionTradeSecurityCtlManager = new OptionTradeSecurityCtlManager();
        private OptionStrategyTradeMode _currentOptionStrategyTradeMode = OptionStrategyTradeMode.Normal;

        /// <summary>
        /// Any change of mode first drops picked legs. The setter then hides the price-diff filter
        /// in ProactiveQuote, shows it in Normal and PriceDiff, and rebuilds headers without the
        /// dialog and without a grid refresh. Last it re-applies call/put locking and filter
        /// enablement. Assigning the current value skips only the clearing, which the strategy
        /// handler uses to re-run the refresh.
        /// </summary>
        public OptionStrategyTradeMode CurrentOptionStrategyTradeMode
        {
            get => _currentOptionStrategyTradeMode;
            set
            {
                if (_currentOptionStrategyTradeMode != value)
                {
                    CurOptionTradeSecurityCtlManager.ClearTradeSecuritySelected();
                }

                _currentOptionStrategyTradeMode = value;
                CurOptionTradeSecurityCtlManager.OptionStrategyTradeMode = value;

                if (value == OptionStrategyTradeMode.ProactiveQuote)
                {
                    PriceDiffFilterBtn.Visibility = Visibility.Collapsed;
                }
                else if (value == OptionStrategyTradeMode.Normal || value == OptionStrategyTradeMode.PriceDiff)
                {
                    PriceDiffFilterBtn.Visibility = Visibility.Visible;
                }

                SetOptionGridHeader(false, false);
                UpdateCallPutMode();
                UpdateFilterBtnEnable();
            }
        }

        /// <summary>
        /// Current strategy. Its LegCount is the price group count used when grids are filled, and
        /// its name is part of the group cache key.
        /// </summary>
        private OptionStrategy _optionStrategy = OptionStrategyManage.Instance.NoneStrategy;

        /// <summary>
        /// Number of strike groups the last GetGroupExercisePriceList produced, cached or fresh.
        /// PriceDiffFilterNumberChanged shows a warning when a reload leaves it at zero.
        /// </summary>
        private uint _conformPriceDiffCount = 0;

        #endregion

        /// <summary>
        /// Builds the board in a set order. The config comes first: from file for a non-DIY board
        /// with an owner window, or later in UserControl_Loaded for DIY boards. Web callbacks are
        /// registered next, then InitializeComponent runs, and only after it can named elements,
        /// commands and the chain grid be wired.
        /// </summary>
        public OptionDataBoardCtl(Weldalio.Sdk.LayoutWindow ownerWindow, bool isDiy, bool isOnlyAnalysis)
        {
            _ownerWindow = ownerWindow;
            _isDiy = isDiy;
            _isOnlyAnalysis = isOnlyAnalysis;
            _configKey = "OptionConfig";

            // Quote fields requested for each option security; the second list holds the
            // volatility fields requested separately.
            _optionFieldsList = new List<QuoteField>()
            {
                QuoteFields.full_code,
                QuoteFields.security_name,
                QuoteFields.latest,
                QuoteFields.option_info,
                QuoteFields.option_exercise_day,
                QuoteFields.option_expire_day,
                QuoteFields.option_callput_flag,
                QuoteFields.option_exercise_price,
                QuoteFields.position,
                QuoteFields.transaction_volume,
                QuoteFields.open,
                QuoteFields.pre_settlement,
                QuoteFields.rise_percentage
            };
            _optionArgFields = new List<QuoteField>()
            {
                QuoteFields.implied_volatility,
                QuoteFields.history_volatility
            };

            // A missing config file gives a default model, while an existing one is parsed by
            // SetConfigJson, which may also switch a DIY analysis-only board to the analysis tab.
            if (ownerWindow != null && !isDiy)
            {
                if (File.Exists(ConfigfilePath))
                {
                    string json = File.ReadAllText(ConfigfilePath);
                    SetConfigJson(json);
                }
                else
                {
                    _config = new OptionDataBoardConfigModel();
                }
            }

            // RegisterEvent must run before the per-guid dictionaries are indexed. Dispose removes
            // the same handlers under the same condition, so the two conditions must stay
            // identical.
            if (!_isDiy || _isOnlyAnalysis)
            {
                OptionPageHelper.GetInstance().RegisterEvent(_guid);
                OptionPageHelper.GetInstance().GetVolumeDataEventDic[_guid] +=
                    OptionMarketPage_GetVolumeDataEvent;
                OptionPageHelper.GetInstance().GetPositionDataEventDic[_guid] +=
                    OptionMarketPage_GetPositionDataEvent;
                OptionPageHelper.GetInstance().GetVolatilityDataEventDic[_guid] +=
                    OptionMarketPage_GetVolatilityDataEvent;
                OptionPageHelper.GetInstance().GetLatestPriceDataEventDic[_guid] +=
                    OptionMarketPage_GetLatestPriceDataEvent;
                OptionPageHelper.GetInstance().GetSelectedPriceEventDic[_guid] +=
                    OptionMarketPage_GetSelectedPriceEvent;
                OptionPageHelper.GetInstance().SetSelectedPriceEventDic[_guid] +=
                    OptionMarketPage_SetSelectedPriceEvent;
                OptionPageHelper.GetInstance().ShowTipsEventDic[_guid] += OptionMarketPage_ShowTipsEvent;
            }

            // Named elements such as FoldMonthCbb, BtnSimpleMode and OptionChainBorder exist only
            // after this call, so everything below depends on it.
            InitializeComponent();

            FoldModelComBox = FoldMonthCbb;
            // The lambdas drop the Task returned by the month handler, so its exceptions are not
            // observed by the command.
            SecurityMonthSelectionChanged = new RelayCommand(null, (o) => { MonthSelectionChangedHandler(o); });
            CallOrPutSelectionChanged = new RelayCommand(null, (o) => { CallOrPutSelectionChangedHandler(o); });
            InOrOutMoneySelectionChanged = new RelayCommand(null, (o) => { InOrOutMoneySelectionChangedHandler(o); });
            FilterConditionSelectionChanged =
                new RelayCommand(null, (o) => { FilterConditionSelectionChangedHandler(o); });
            // The board is its own binding source for the button lists and commands, while the two
            // mode buttons bind to their own models.
            DataContext = this;
            BtnSimpleMode.DataContext = SimpleModeModel;
            BtnAdavancedMode.DataContext = AdvancedModeModel;


            // The chain grid exists unless the board is a DIY analysis-only board; every later use
            // of _optionGridCtl checks it for null for that reason.
            if (!_isDiy || !isOnlyAnalysis)
            {
                _optionGridCtl = new OptionChainCtl(true)
                {
                    TradeSecurityCtlManager = CurOptionTradeSecurityCtlManager,
                    IsJumpEnable = true,
                    IsDiy = isDiy,
                    GridHeaderIsHide = true,
                };
                _optionGridCtl.SortOrderTypeChanged += OptionGridCtl_SortOrderTypeChanged;
                _optionGridCtl.SecuritySelectionChangedEvent += OptionGridCtl_SecuritySelectionChangedEvent;
                _optionGridCtl.SendProcessMessage += SendProcessMessageEvent;
                _optionGridCtl.LastPriceChangedEvent += OptionGridCtl_LastPriceChangedEvent;

                // Lets header changes made in another board (raised by
                // OptionCommon.RiseGridHeaderChanged) reach this grid; Dispose unsubscribes.
                DistributedEventBus.Instance.Subscribe<GridHeaderChangedEventArg>(OptionCommon_GridHeaderChangedEvent);
                OptionChainBorder.Child = _optionGridCtl;
            }

            if (isDiy)
            {
                if (_isOnlyAnalysis)
                {
                    WebOwnerBorder.BorderThickness = new Thickness(1, 0, 1, 1);
                    WebBorder.Margin = new Thickness(0, 0, 4, 0);
                }
                else
                {
                    OptionChainBorder.Margin = new Thickness(4);
                    PositionPanel.Margin = new Thickness(8, 0, 16, 0);
                }

                ContentBorder.SetResourceReference(Border.BackgroundProperty, BrushKeys.F1);
            }

            // A change of the rise/fall display mode reloads data through RiseTypeChanged; Dispose
            // unsubscribes with the same selector.
            AppService.ConfigAccessor.Subscribe<ChartShowConfig, int>(s => s.RiseAndFallMode,
                RiseTypeChanged);
            OptionStrategyBtn.OptionStrategyChangedEvent += OptionStrategyBtn_OptionStrategyChangedEvent;

            // Forwards leg selections from the shared manager to
            // TradeSecuritySelectedChangedEvent.
            CurOptionTradeSecurityCtlManager.OnSelectTradeSecurity += OnSelectTradeSecurity;
            
            // Showing the price-diff filter after load also shows the bid/ask column tip once.
            PriceDiffFilterBtn.IsVisibleChanged += PriceDiffFilterBtn_IsVisibleChanged;

            PriceDiffFilterBtn.FilterNumberChanged += PriceDiffFilterNumberChanged;

            DownCollapseIcon.IconFillKey = BrushKeys.C2;
            UpCollapseIcon.IconFillKey = BrushKeys.C2;
        }

        /// <summary>
        /// Undoes the constructor's subscriptions and clears data and picked legs. It must be
        /// called by the owner, since the bus, config and helper subscriptions otherwise keep this
        /// board reachable.
        /// </summary>
        public void Dispose()
        {
            DistributedEventBus.Instance.Unsubscribe<GridHeaderChangedEventArg>(OptionCommon_GridHeaderChangedEvent);
            ClearData();

            if (!_isDiy || _isOnlyAnalysis)
            {
                OptionPageHelper.GetInstance().GetVolumeDataEventDic[_guid] -=
                    OptionMarketPage_GetVolumeDataEvent;
                OptionPageHelper.GetInstance().GetPositionDataEventDic[_guid] -=
                    OptionMarketPage_GetPositionDataEvent;
                OptionPageHelper.GetInstance().GetVolatilityDataEventDic[_guid] -=
                    OptionMarketPage_GetVolatilityDataEvent;
                OptionPageHelper.GetInstance().GetLatestPriceDataEventDic[_guid] -=
                    OptionMarketPage_GetLatestPriceDataEvent;
                OptionPageHelper.GetInstance().GetSelectedPriceEventDic[_guid] -=
                    OptionMarketPage_GetSelectedPriceEvent;
                OptionPageHelper.GetInstance().SetSelectedPriceEventDic[_guid] -=
                    OptionMarketPage_SetSelectedPriceEvent;
                OptionPageHelper.GetInstance().ShowTipsEventDic[_guid] -= OptionMarketPage_ShowTipsEvent;

                OptionPageHelper.GetInstance().UnregisterEvent(_guid);
            }

            AppService.ConfigAccessor.Unsubscribe<ChartShowConfig, int>(s => s.RiseAndFallMode,
                RiseTypeChanged);

            // Browser and ExchangeTitle resources are released only when the analysis page was
            // opened at least once.
            if (_analysisWebBrowser != null)
            {
                _analysisWebBrowser.CefDisposed();
                ExchangeTitle.Dispose();
            }
        }

        /// <summary>
        /// After the base applies the new order, picked legs are cleared, as every other change to
        /// the grid's rows does here.
        /// </summary>
        protected override void OptionGridCtl_SortOrderTypeChanged(bool ascending)
        {
            base.OptionGridCtl_SortOrderTypeChanged(ascending);
            CurOptionTradeSecurityCtlManager.ClearTradeSecuritySelected();
        }

        /// <summary>
        /// On becoming visible after load, the tip is shown (and marked as shown). On hiding, an
        /// existing tip is collapsed and the shown flag is written so it does not return.
        /// </summary>
        private void PriceDiffFilterBtn_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsLoaded && (bool)e.NewValue)
            {
                ShowBidAskCloumnTip();
                return;
            }

            if (tipGrid != null)
            {
                tipGrid.Visibility = Visibility.Collapsed;
                TitleBarUserConfigManagement.instance.SetValue(TitleBarUserConfigManagement.ShowOptionStrategyTip,
                    "True");
            }
        }


        /// <summary>
        /// One-leg, calendar spread and straddle strategies hide the strategy panel and force
        /// Normal mode. Other strategies show it. Coming from Normal, they pick ProactiveQuote when
        /// advanced mode is selected and PriceDiff otherwise; in any other mode they re-assign the
        /// same value so the setter refreshes headers, call/put locking and filters for the new
        /// strategy. _optionStrategy is set first because the setter reads it.
        /// </summary>
        private void OptionStrategyBtn_OptionStrategyChangedEvent(OptionStrategy strategy)
        {
            _optionStrategy = strategy;
            if (strategy.IsOneLegStrategy ||
                strategy.StrategyType == OptionStrategyType.CalendarSpreadStrategy ||
                strategy.StrategyType == OptionStrategyType.StraddleStrategy
               )
            {
                OptionStartegyPanel.Visibility = Visibility.Collapsed;
                CurrentOptionStrategyTradeMode = OptionStrategyTradeMode.Normal;
            }
            else
            {
                OptionStartegyPanel.Visibility = Visibility.Visible;

                if (CurrentOptionStrategyTradeMode == OptionStrategyTradeMode.Normal)
                {
                    if (AdvancedModeModel.IsSelected)
                    {
                        CurrentOptionStrategyTradeMode = OptionStrategyTradeMode.ProactiveQuote;
                    }
                    else
                    {
                        CurrentOptionStrategyTradeMode = OptionStrategyTradeMode.PriceDiff;
                    }
                }
                else
                {
                    CurrentOptionStrategyTradeMode = _currentOptionStrategyTradeMode;
                }
            }

            CurOptionTradeSecurityCtlManager.ChangeOptionStrategy(strategy);
        }

        /// <summary>
        /// The web callbacks below ignore kind and build their JSON from the current per-month
        /// dictionaries at call time.
        /// </summary>
        private string OptionMarketPage_GetVolumeDataEvent(string kind)
        {
            return GetVolumeDataToWeb();
        }

        private string OptionMarketPage_GetPositionDataEvent(string kind)
        {
            return GetPositionDataToWeb();
        }

        private string OptionMarketPage_GetVolatilityDataEvent(string kind)
        {
            return GetExercisePriceVolatilityData();
        }

        private string OptionMarketPage_GetLatestPriceDataEvent(string kind)
        {
            return GetMonthLatestPriceData();
        }

        /// <summary>
        /// Returns the price string the analysis page saved earlier for the current option kind's
        /// display name, or an empty string when none is saved or no kind is selected.
        /// </summary>
        private string OptionMarketPage_GetSelectedPriceEvent(string kind)
        {
            string priceData = string.Empty;
            if (_selectedOption != null &&
                OptionDataModel.AnalysisSelectedPriceDic.TryGetValue(_selectedOption.display_name,
                    out string analysisPrice))
            {
                return analysisPrice;
            }

            return priceData;
        }

        /// <summary>
        /// Stores the page's price string per option kind display name and persists it; with no
        /// kind selected the value is dropped.
        /// </summary>
        private void OptionMarketPage_SetSelectedPriceEvent(string priceData, string kind)
        {
            if (_selectedOption != null)
            {
                OptionDataModel.AnalysisSelectedPriceDic[_selectedOption.display_name] = priceData;
                SaveOptionConfig();
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs the tip on the application's UI thread whichever thread raised
        /// the callback, and blocks the caller until it is shown.
        /// </summary>
        private void OptionMarketPage_ShowTipsEvent(string tip, string kind)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                MessageTipWindowShow.GlobalTipShow(tip, "GeometryGroup.Warning", null, 3);
            });
        }

        /// <summary>
        /// A DIY board has no config until its first load, so the config is built from an empty
        /// JSON string and the view data is initialised here. RefreshPageAsync is then started
        /// without being awaited.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isFirstLoaded == false)
            {
                _needlinkOtherCtl = false;
            }

            _isFirstLoaded = false;
            if (_isDiy && _config == null)
            {
                SetConfigJson(string.Empty);
                InitViewData();
            }

            RefreshPageAsync();
        }


        /// <summary>
        /// Re-folds the month buttons to the new width. Linking is cleared first so combo box
        /// selections caused by the refold are not applied or forwarded.
        /// </summary>
        private void LeftLayoutPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _needlinkOtherCtl = false;
            double width = GetCurrentMonthICWidth() - DropDownIconWidth;
            SetFolderModelList(width);
            SetPositionLineValue();
        }

        /// <summary>
        /// When hidden, every futures info control stops its push subscription and picked legs are
        /// cleared; becoming visible again changes nothing here.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue && _optionGridCtl != null)
            {
                foreach (FutureSecurityCtl securityCtl in _optionGridCtl.FutureSecurityCtls)
                {
                    securityCtl.PushStop();
                }
            }

            if (!(bool)e.NewValue)
            {
                CurOptionTradeSecurityCtlManager.ClearTradeSecuritySelected();
            }
        }

        /// <summary>
        /// async void, so all failures are caught and logged here. It runs only while visible;
        /// resetting _lastRequestFilteDataTime starts a new one-minute window for UpdateAllData's
        /// throttle before the full reload.
        /// </summary>
        private async void RiseTypeChanged()
        {
            try
            {
                if (IsVisible)
                {
                    _lastRequestFilteDataTime = DateTime.Now;
                    PushStop();
                    await InitSelectedItemAsync(true, true);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "OptionPage.RiseTypeChanged",
                    "RsieType changed error：" + ex + ".");
            }
        }

        /// <summary>
        /// Collapses the third row to zero height and swaps the up icon for the down icon;
        /// DownCollapseIcon_MouseUp restores RowHeight.
        /// </summary>
        private void UpCollapseIcon_MouseUp(object sender, MouseButtonEventArgs e)
        {
            UpCollapseIcon.Visibility = Visibility.Collapsed;
            DownCollapseIcon.Visibility = Visibility.Visible;
            ThridRow.Height = new GridLength(0);
        }

        private void DownCollapseIcon_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DownCollapseIcon.Visibility = Visibility.Collapsed;
            UpCollapseIcon.Visibility = Visibility.Visible;
            ThridRow.Height = new GridLength(RowHeight);
        }

        /// <summary>
        /// Reports the click, then opens the header dialog and applies its result with a grid
        /// refresh; boards without a chain grid stop after reporting.
        /// </summary>
        private void GridHeadSetting_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            BratenorControl.SendActionInPage(OptionPageActionId, BratenorKeyInput.NoneKey,
                BratenorMouseInput.LeftButtonDown, "表头设置");

            if (_optionGridCtl == null)
                return;

            SetOptionGridHeader(true, true);
        }

        /// <summary>
        /// The dialog lists every system header definition for option quotes. Columns already in
        /// PutHeadList or hidden by price-diff mode are left out of the available side; PutHeadList
        /// forms the selected side. "买价" and "卖价" cannot be removed. A dialog not closed with Ok
        /// applies nothing. Otherwise the control's selection is mapped back to definitions, and in
        /// PriceDiff mode unsupported fields are hidden while staying selected.
        /// </summary>
        private void SetOptionGridHeader(bool isShowWindow = false, bool isNeedUpdateSecGrid = true)
        {
            if (_optionGridCtl == null)
                return;
            //获取表头信息
            List<RelatedQuotationDefinition> defs = GridHeaderSchemeManager.Instance.GetSystemItemsDefs(
                board_type.OptionQuote);
            List<DragItemModel> availableItems = new List<DragItemModel>();
            List<DragItemModel> availableCallItems = new List<DragItemModel>();
            List<DragItemModel> selectItems = new List<DragItemModel>();
            foreach (var def in defs)
            {
                var callItem = new DragItemModel()
                {
                    DisplayName = def.name,
                    ID = def.id.ToString()
                };

                if (def.name == "买价" || def.name == "卖价")
                {
                    callItem.IsSupportRemove = false;
                }

                availableItems.Add(callItem);
                if (!_optionGridCtl.PutHeadList.Contains(def) && !_hideHeaderList.Contains(def.id.ToString()))
                    availableCallItems.Add(new DragItemModel()
                    {
                        DisplayName = def.name,
                        ID = def.id.ToString()
                    });
            }

            foreach (var relatedData in _optionGridCtl.PutHeadList)
            {
                var putItem = new DragItemModel()
                {
                    DisplayName = relatedData.name,
                    ID = relatedData.id.ToString()
                };

                if (relatedData.name == "买价" || relatedData.name == "卖价")
                {
                    putItem.IsSupportRemove = false;
                }

                selectItems.Add(putItem);
            }

            // The static window is built with the first board's full definition list; later calls
            // only replace its items through SetItems.
            if (_gridHeaderSettingWindow == null)
            {
                _dragSettingCtl = new DragSettingCtl(1, null, availableItems, 0, 1, Orientation.Vertical)
                {
                    Width = 460,
                    Height = 440
                };
                _gridHeaderSettingWindow = new BusinessWindow(_dragSettingCtl, BottomBarType.RecoverOkCancel)
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Title = BTSZ,
                    IsHiddenOnClosing = true
                };

                // The drag control requires at least two selected columns.
                _dragSettingCtl.SelectMinItemsCount = 2;
                _gridHeaderSettingWindow.OnRecoverButtonClick += _dragSettingCtl.ResetDefaultItems;
                _gridHeaderSettingWindow.OnClosing += GridHeaderSettingWindow_Closing;
                _dragSettingCtl.SameWidthDefaultSettingEvent += DragSettingCtl_SameWidthDefaultSettingEvent;
            }

            if (_dragSettingCtl != null)
            {
                _dragSettingCtl.HadChanged = false;
                _dragSettingCtl.SetItems(availableCallItems, selectItems);

                List<RelatedQuotationDefinition> selectedItems = new List<RelatedQuotationDefinition>();
                List<string> hideHeaderList = new List<string>();
                // ShowDialog blocks until GridHeaderSettingWindow_Closing has set DialogResult;
                // any result other than Ok leaves the grid unchanged.
                if (isShowWindow)
                {
                    _gridHeaderSettingWindow.ShowDialog();
                    if (_gridHeaderSettingWindow.DialogResult != StandardDialogResult.Ok)
                        return;
                }

                foreach (var item in _dragSettingCtl.SelectItems)
                {
                    var def = defs.Find(x => x.id.ToString() == item.ID);
                    if (def != null)
                    {
                        if (CurrentOptionStrategyTradeMode == OptionStrategyTradeMode.PriceDiff)
                        {
                            if (OptionStrategySecurityHelper.NotSupportFields.Where(field =>
                                    field.FieldID.ToString() == item.ID).Any())
                            {
                                hideHeaderList.Add(item.ID);
                            }
                        }

                        selectedItems.Add(def);
                    }
                }

                _hideHeaderList = hideHeaderList;
                _optionGridCtl.SetGridColumnHeaders(selectedItems, hideHeaderList, isNeedUpdateSecGrid);
                // Only a change made through the dialog is broadcast to other boards; refreshes
                // triggered by a mode change stay local.
                if (isShowWindow)
                {
                    OptionCommon.RiseGridHeaderChanged(this, selectedItems);
                }
            }
        }

        /// <summary>
        /// Unsaved changes prompt for confirmation. Closing the prompt by its icon keeps the window open; its 取消 does not save. Closing with no
        /// changes counts as No.
        /// </summary>
        private void GridHeaderSettingWindow_Closing()
        {
            // HadChanged is reset before each dialog, so the prompt appears only for edits made in
            // the current session.
            if (_dragSettingCtl != null && _dragSettingCtl.HadChanged)
            {
                var result = DialogWindowShow.Show("确认保存修改内容？", "保存设置", "确认保存", "取消",
                    parent: _gridHeaderSettingWindow);
                if (_gridHeaderSettingWindow != null)
                {
                    switch (result)
                    {
                        case StandardDialogResult.Ok:
                            _gridHeaderSettingWindow.DialogResult = StandardDialogResult.Ok;
                            break;
                        case StandardDialogResult.No:
                            _gridHeaderSettingWindow.DialogResult = StandardDialogResult.No;
                            break;
                        // Close leaves DialogResult unset and sets IsCancelOnClosing, which the
                        // window uses to stay open.
                        case StandardDialogResult.Close:
                            _gridHeaderSettingWindow.IsCancelOnClosing = true;
                            break;
                    }
                }
            }
            else if (_gridHeaderSettingWindow != null)
            {
                _gridHeaderSettingWindow.DialogResult = StandardDialogResult.No;
            }
        }

        /// <summary>
        /// Enables the restore-defaults button only while the drag control reports that the current
        /// items differ from its defaults.
        /// </summary>
        private void DragSettingCtl_SameWidthDefaultSettingEvent(bool same)
        {
            if (_gridHeaderSettingWindow != null)
            {
                _gridHeaderSettingWindow.BtnRecover.IsEnabled = !same;
            }
        }

        /// <summary>
        /// Applies the clicked month, then forwards it to linked controls only on a DIY board while
        /// linking is allowed. Linking is re-enabled afterwards, so one suppression skips exactly
        /// one broadcast.
        /// </summary>
        private async Task MonthSelectionChangedHandler(object o)
        {
            OptionButtonModel selectedModel = o as OptionButtonModel;
            if (selectedModel != null)
            {
                await SetSelectionMonthAsync(selectedModel.DisplayText, selectedModel.ExtraText,
                    selectedModel.Security);
                if (_isDiy && _needlinkOtherCtl)
                {
                    MonthSelectionChangedEvent?.Invoke(_selectedOption?.market_code ?? string.Empty,
                        _selectedOption?.display_name ?? string.Empty,
                        selectedModel.DisplayText, selectedModel.ExtraText, selectedModel.Security);
                }

                _needlinkOtherCtl = true;
            }
        }

        /// <summary>
        /// Returns whether a flat month button matched, so a caller can fall back to the folded
        /// list. For SYYF, every flat month except SYYF is loaded and the grid shows all months
        /// through the "-1" key. For a specific month, only the button matching both display and
        /// extra text is loaded and shown. A serial month is stored as displayText + "_" +
        /// OptionCommon.SerialEn, and that key is both saved and sent to the web page.
        /// </summary>
        private async Task<bool> SetSelectionMonthAsync(string displayText, string extraText,
            Security selectedSecurity)
        {
            bool matched = false;
            string selectMonthKey = displayText;

            string logType;
            if (selectMonthKey == SYYF)
            {
                BratenorControl.SendActionInPage(OptionPageActionId, BratenorKeyInput.NoneKey,
                    BratenorMouseInput.LeftButtonDown,
                    "切换月份", "所有月份");
                logType = ALLEn;
                if (_optionGridCtl != null)
                {
                    _optionGridCtl.IsSelectedAll = true;
                }
            }
            else
            {
                if (_optionGridCtl != null)
                {
                    _optionGridCtl.IsSelectedAll = false;
                }

                logType = selectMonthKey;
                BratenorControl.SendActionInPage(OptionPageActionId, BratenorKeyInput.NoneKey,
                    BratenorMouseInput.LeftButtonDown,
                    "切换月份", "其他月份");
            }

            if (extraText == OptionCommon.SerialText)
            {
                selectMonthKey = displayText + "_" + OptionCommon.SerialEn;
                logType = selectMonthKey;
            }


            try
            {
                OptionDataModel.SelectedOptionMonth = selectMonthKey;

                // The web page is told only once exercise prices are loaded; earlier,
                // OpenQQFXWebPage passes the month in its URL instead.
                if (_exercisePriceDic.Count > 0)
                {
                    string jsFunction = "getMonthData('" + logType + "')";
                    ExecuteWebJSFunction(jsFunction);
                }

                // All month grids are hidden before the chosen one is shown. IsBorderHighLight
                // false marks a flat-button selection, where a folded selection sets it true.
                HideAllGridControls();
                IsBorderHighLight = false;
                // A flat selection clears any folded selection and puts the combo box back to the
                // MORE text.
                if (FoldMonthCbb.Visibility == Visibility.Visible)
                {
                    foreach (OptionButtonModel foldBtnModel in FoldOptionBtnList)
                    {
                        foldBtnModel.IsSelected = false;
                    }

                    FoldMonthCbb.SelectedIndex = -1;
                    FoldMonthCbb.Text = MORE;
                }

                // Iterates over a copy so the loop is not disturbed if FlatOptionBtnList changes
                // during the awaits.
                List<OptionButtonModel> btnList = new List<OptionButtonModel>(FlatOptionBtnList);
                foreach (OptionButtonModel model in btnList)
                {
                    if (selectMonthKey == SYYF)
                    {
                        matched = true;
                        if (model.DisplayText == SYYF)
                        {
                            model.IsSelected = true;
                        }
                        else
                        {
                            model.IsSelected = false;
                            if (model.ExtraText == OptionCommon.SerialText)
                            {
                                await SelectedBtnModelAsync(model.DisplayText, model.Security, true);
                            }
                            else
                            {
                                await SelectedBtnModelAsync(model.DisplayText, model.Security, false);
                            }
                        }

                        _selectedKey = SYYF;
                    }
                    else if (model.DisplayText == displayText && model.ExtraText == extraText)
                    {
                        matched = true;
                        model.IsSelected = true;
                        if (extraText == OptionCommon.SerialText)
                        {
                            await SelectedBtnModelAsync(model.DisplayText, model.Security, true);
                            SetGridVisibility(model.DisplayText, model.Security, true);
                            _selectedKey =
                                OptionCommon.GetSecuirtyKey(model.Security, model.DisplayText, true);
                        }
                        else
                        {
                            await SelectedBtnModelAsync(model.DisplayText, model.Security, false);
                            SetGridVisibility(model.DisplayText, model.Security, false);
                            _selectedKey =
                                OptionCommon.GetSecuirtyKey(model.Security, model.DisplayText, false);
                        }
                    }
                    else
                    {
                        model.IsSelected = false;
                    }
                }

                // With SYYF, the "-1" key makes SetGridVisibility lay out every month's controls.
                if (selectMonthKey == SYYF)
                {
                    SetGridVisibility("-1", Security.BadSecurity, false);
                }

                OnSelectedFuturesSecurityChanged(selectedSecurity);
                SetPositionLineValue();
                SaveOptionConfig();
                return matched;
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "OptionPage.SetSelectionMonth",
                    $"Select Month:{selectMonthKey} changed error：{ex}.");
                HideAllGridControls();
                return false;
            }
        }

        /// <summary>
        /// Ignores a cleared selection and the MORE item. While linking is suppressed (after a
        /// resize, reload or linked selection), the selected month is not applied at all; only the
        /// flag is restored for the next user choice.
        /// </summary>
        private void FoldMonthCbb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (FoldMonthCbb.SelectedItem == null)
                return;

            OptionButtonModel selectedModel = FoldMonthCbb.SelectedItem as OptionButtonModel;
            if (selectedModel != null && selectedModel.ComboboxText != MORE)
            {
                if (_needlinkOtherCtl)
                {
                    BratenorControl.SendActionInPage(OptionPageActionId, BratenorKeyInput.NoneKey,
                        BratenorMouseInput.LeftButtonDown,
                        "切换月份", "其他月份");
                    SetFoldSelectedMonth(selectedModel);
                    if (_isDiy)
                    {
                        MonthSelectionChangedEvent?.Invoke(_selectedOption?.market_code ?? string.Empty,
                            _selectedOption?.display_name ?? string.Empty,
                            selectedModel.DisplayText,
                            selectedModel.ExtraText, selectedModel.Security);
                    }
                }

                _needlinkOtherCtl = true;
            }
        }

        /// <summary>
        /// async void, so failures are caught here and all grids hidden. It deselects every month,
        /// marks the chosen one and notifies the web page with the serial-suffixed key. It then
        /// loads and shows that month, records its key for the position line, sets
        /// IsBorderHighLight, and saves. For a serial month the saved month is updated before
        /// loading; for a normal month, after.
        /// </summary>
        private async void SetFoldSelectedMonth(OptionButtonModel model)
        {
            try
            {
                if (_optionGridCtl != null)
                {
                    _optionGridCtl.IsSelectedAll = false;
                }

                HideAllGridControls();

                foreach (var optionModel in AllOptionBtnList)
                {
                    optionModel.IsSelected = false;
                }

                model.IsSelected = true;

                string key = model.DisplayText ?? "";
                string logKey = key;

                if (model.ExtraText == OptionCommon.SerialText)
                {
                    logKey = key + "_" + OptionCommon.SerialEn;
                }

                if (_exercisePriceDic.Count > 0)
                {
                    string jsFunction = "getMonthData('" + logKey + "')";
                    ExecuteWebJSFunction(jsFunction);
                }

                if (model.ExtraText == OptionCommon.SerialText)
                {
                    key = model.DisplayText + "_" + OptionCommon.SerialEn;
                    OptionDataModel.SelectedOptionMonth = key;
                    await SelectedBtnModelAsync(model.DisplayText, model.Security, true);
                    SetGridVisibility(model.DisplayText, model.Security, true);
                    _selectedKey = OptionCommon.GetSecuirtyKey(model.Security, model.DisplayText, true);
                }
                else
                {
                    await SelectedBtnModelAsync(model.DisplayText, model.Security, false);
                    OptionDataModel.SelectedOptionMonth = key;
                    SetGridVisibility(model.DisplayText, model.Security, false);
                    _selectedKey = OptionCommon.GetSecuirtyKey(model.Security, model.DisplayText, false);
                }

                IsBorderHighLight = true;

                OnSelectedFuturesSecurityChanged(model.Security);
                SetPositionLineValue();
                SaveOptionConfig();
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex,
                    "Option data board SetFoldSelectedMonth error:" + ex.ToString(),
                    "");
                HideAllGridControls();
            }
        }

        /// <summary>
        /// Maps the choice to the web page's code: CALL is "1", PUT is "0", anything else ALLEn.
        /// For the matching button it persists the choice, sets the grid's OptionKind and starts a
        /// grid reload without awaiting it. Legs are always cleared and other months are always
        /// marked for reload, even for a non-string parameter.
        /// </summary>
        private void CallOrPutSelectionChangedHandler(object o)
        {
            CurOptionTradeSecurityCtlManager.ClearTradeSecuritySelected();

            string selectedText = o as string;
            if (selectedText != null)
            {
                string logText;
                if (selectedText == CALL)
                {
                    logText = "1";
                    BratenorControl.SendActionInPage(OptionPageActionId, BratenorKeyInput.NoneKey,
                        BratenorMouseInput.LeftButtonDown,
                        "认购认沽筛选", "认购");
                }
                else if (selectedText == PUT)
                {
                    logText = "0";
                    BratenorControl.SendActionInPage(OptionPageActionId, BratenorKeyInput.NoneKey,
                        BratenorMouseInput.LeftButtonDown,
                        "认购认沽筛选", "认沽");
                }
                else
                {
                    logText = ALLEn;
                    BratenorControl.SendActionInPage(OptionPageActionId, BratenorKeyInput.NoneKey,
                        BratenorMouseInput.LeftButtonDown,
                        "认购认沽筛选", "全部");
                }

                string jsFunction = "getBuyOrSellData('" + logText + "')";
                ExecuteWebJSFunction(jsFunction);


                foreach (OptionButtonModel model in CallOrPutList)
                {
                    if (model.DisplayText == selectedText)
                    {
                        model.IsSelected = true;
                        OptionDataModel.SelectedCallOrPut = model.DisplayText;
                        SetCallOrPutOption(selectedText);
                        ResetGridDataAsync();
                        SaveOptionConfig();
                    }
                    else
                    {
                        model.IsSelected = false;
                    }
                }
            }

            OnFilterChanged();
        }

        /// <summary>
        /// Same flow as the call/put handler, with INMONEY sent as "1", OUTMONEY as "0", others as
        /// ALLEn. The choice sets _optionType, which GetFilterData applies through
        /// GetOptionTypeData.
        /// </summary>
        private void InOrOutMoneySelectionChangedHandler(object o)
        {
            CurOptionTradeSecurityCtlManager.ClearTradeSecuritySelected();

            string selectedText = o as string;
            if (selectedText != null)
            {
                string logText;
                if (selectedText == INMONEY)
                {
                    logText = "1";
                    BratenorControl.SendActionInPage(OptionPageActionId, BratenorKeyInput.NoneKey,
                        BratenorMouseInput.LeftButtonDown,
                        "实值虚值筛选", "实值");
                }
                else if (selectedText == OUTMONEY)
                {
                    logText = "0";
                    BratenorControl.SendActionInPage(OptionPageActionId, BratenorKeyInput.NoneKey,
                        BratenorMouseInput.LeftButtonDown,
                        "实值虚值筛选", "虚值");
                }
                else
                {
                    logText = ALLEn;
                    BratenorControl.SendActionInPage(OptionPageActionId, BratenorKeyInput.NoneKey,
                        BratenorMouseInput.LeftButtonDown,
                        "实值虚值筛选", "全部");
                }

                string jsFunction = "getInOrOutData('" + logText + "')";
                ExecuteWebJSFunction(jsFunction);

                foreach (OptionButtonModel model in InOrOutMoneyList)
                {
                    if (model.DisplayText == selectedText)
                    {
                        model.IsSelected = true;
                        OptionDataModel.SelectedInOrOutMoney = model.DisplayText;
                        SetInOrOutMoney(selectedText);
                        ResetGridDataAsync();
                        SaveOptionConfig();
                    }
                    else
                    {
                        model.IsSelected = false;
                    }
                }
            }

            OnFilterChanged();
        }

        /// <summary>
        /// Picking a top-5 filter deselects the number filter. UpdateAllData does a full reload
        /// when the last request is over a minute old, and otherwise only resets the grids.
        /// </summary>
        private void FilterConditionSelectionChangedHandler(object o)
        {
            CurOptionTradeSecurityCtlManager.ClearTradeSecuritySelected();
            NumberFilterBtn.IsSelected = false;
            string selectedText = o as string;
            if (selectedText != null)
            {
                foreach (OptionButtonModel model in FilterList)
                {
                    if (model.DisplayText == selectedText)
                    {
                        model.IsSelected = true;
                        OptionDataModel.SelectedNumberType = model.DisplayText;
                        SetNumberFilter(selectedText);
                        UpdateAllData(updateGrid: true);
                        SaveOptionConfig();
                    }
                    else
                    {
                        model.IsSelected = false;
                    }
                }
            }

            OnFilterChanged();
        }

        /// <summary>
        /// Deselects every top-5 button. A positive number switches to the Number filter with that
        /// many strikes, for example 6 keeps six strikes around the underlying price. Zero or less
        /// means all; _displaySecuritiesNumber then keeps its old value, which the All filter
        /// ignores.
        /// </summary>
        private void NumberFilterBtn_FilterNumberChanged(int number)
        {
            CurOptionTradeSecurityCtlManager.ClearTradeSecuritySelected();
            NumberFilterBtn.IsSelected = true;
            foreach (OptionButtonModel model in FilterList)
            {
                if (model.IsSelected)
                {
                    model.IsSelected = false;
                }
            }

            OptionDataModel.SelectedNumber = number;

            if (number > 0)
            {
                OptionDataModel.SelectedNumberType = OptionDataFilterBaseCtl.Number;
                _displaySecuritiesNumber = number;
                SetNumberFilter(OptionDataModel.SelectedNumberType);
                BratenorControl.SendActionInPage(OptionPageActionId, BratenorKeyInput.NoneKey,
                    BratenorMouseInput.LeftButtonDown,
                    "合约数量", $"{number}个");
            }
            else
            {
                OptionDataModel.SelectedNumberType = ALLNUMBER;
                SetNumberFilter(ALLNUMBER);
            }

            OnFilterChanged();
            ResetGridDataAsync();
            SaveOptionConfig();
        }

        /// <summary>
        /// The reload recounts matching groups through GetGroupExercisePriceList. For example,
        /// strikes 2.5, 2.55 and 2.6 with a diff of 0.05 and two legs give two groups, so no tip
        /// appears. With no match, the tip appears and the button goes back to its last price.
        /// </summary>
        private async void PriceDiffFilterNumberChanged(double number)
        {
            _conformPriceDiffCount = 0;
            await OnPriceDiffChanged();
            if (_conformPriceDiffCount == 0)
            {
                MessageTipWindowShow.GlobalTipShow("没有符合价差的策略组合", "GeometryGroup.Warning", null, 3);
                PriceDiffFilterBtn.SetLastPrice();
            }

            BratenorControl.SendActionInPage(OptionPageActionId, BratenorKeyInput.NoneKey,
                BratenorMouseInput.LeftButtonDown,
                _optionStrategy.StrategyName, "策略价差", $"{number}");
        }

        /// <summary>
        /// Flags every unselected month other than SYYF so SelectedBtnModelAsync rebuilds it with
        /// the new filters when it is next chosen; callers reload the selected month themselves.
        /// </summary>
        private void OnFilterChanged()
        {
            foreach (var optionBtnModel in AllOptionBtnList)
            {
                if (!optionBtnModel.IsSelected && optionBtnModel.DisplayText != SYYF)
                {
                    _isReloadGridCtlDic[optionBtnModel.DisplayText] = true;
                }
            }
        }

        /// <summary>
        /// Stops pushes, then refills every month when SYYF is saved and only the selected month
        /// otherwise, always with a price group count of 1. The selected month is shown, or every
        /// month is laid out for SYYF.
        /// </summary>
        protected override async Task ResetGridDataAsync()
        {
            PushStop();
            foreach (OptionButtonModel model in AllOptionBtnList)
            {
                if (model.ExtraText == OptionCommon.SerialText)
                {
                    if (OptionDataModel.SelectedOptionMonth == SYYF || model.IsSelected)
                    {
                        await FillGridData(model.DisplayText, model.Security, true, false, true, 1);
                    }

                    if (model.IsSelected)
                    {
                        SetGridVisibility(model.DisplayText, model.Security, true);
                    }
                }
                else
                {
                    if (OptionDataModel.SelectedOptionMonth == SYYF || model.IsSelected)
                    {
                        await FillGridData(model.DisplayText, model.Security, false, false, true, 1);
                    }

                    if (model.IsSelected)
                    {
                        SetGridVisibility(model.DisplayText, model.Security, false);
                    }
                }
            }

            if (OptionDataModel.SelectedOptionMonth == SYYF)
            {
                SetGridVisibility("-1", Security.BadSecurity, false);
            }
        }

        /// <summary>
        /// Does nothing for null or the kind already selected. A kind whose display name differs
        /// from the saved one resets the month to SYYF, stores the new market and name, and clears
        /// the grid's visible months. A matching name, as when the saved kind is restored, keeps
        /// the saved month. The month load is started without being awaited.
        /// </summary>
        private void ExchangeTitleButton_ItemSelectionChangedEvent(OptionKind optionKind)
        {
            try
            {
                if (optionKind == null || _selectedOption == optionKind)
                {
                    return;
                }

                ClearData();

                _selectedOption = optionKind;
                if (optionKind.display_name != OptionDataModel.SelectedOptionName)
                {
                    _mainContractMonthKey = string.Empty;
                    OptionDataModel.SelectedOptionMonth = SYYF;
                    OptionDataModel.SelectedMarketName = optionKind.market_code;
                    OptionDataModel.SelectedOptionName = optionKind.display_name;
                    _optionGridCtl?.VisibleMonths.Clear();
                    SaveOptionConfig();
                }

                _lastRequestFilteDataTime = DateTime.Now;
                OptionKindSelectedChangedAsync();

                BratenorControl.SendActionInPage(ExchangeSelectionChangedActionId, BratenorKeyInput.NoneKey,
                    BratenorMouseInput.LeftButtonDown, "切换品种", "期权");
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"Option kind：{optionKind} Selected error:{ex.ToString()}");
                APMLogger.AddQuoteExceptionAndLocal(ex, "OptionPage.ExchangeTitleButton_ItemSelectionChangedEventAsync",
                    $"Option kind：{optionKind} Selected error");
            }
        }

        /// <summary>
        /// Grids are reloaded before legs are cleared, so the count read afterwards by
        /// PriceDiffFilterNumberChanged comes from the new price diff.
        /// </summary>
        private async Task OnPriceDiffChanged()
        {
            await ResetGridDataAsync();
            CurOptionTradeSecurityCtlManager.ClearTradeSecuritySelected();
        }

        /// <summary>
        /// Chooses a month source by kind. Futures options with futures_code ask OptionCommon for
        /// month securities. Futures options with link_name list the market, fetch names, keep
        /// those whose first two characters equal link_name, and drop those containing ZHULIAN,
        /// "连续" or "指数". Other futures options get no months. Non-futures kinds split link_code on
        /// commas: one valid code loads directly under key "-1" without month buttons, several
        /// become month buttons, none clears them.
        /// </summary>
        private async Task OptionKindSelectedChangedAsync()
        {
            TradeSecuritySelectedChangedEvent?.Invoke(CurOptionTradeSecurityCtlManager.curOptionStrategy,
                new List<OptionStrategySelectModel>());
            if (_selectedOption?.is_futures == "1")
            {
                if (!String.IsNullOrWhiteSpace(_selectedOption.futures_code) &&
                    !String.IsNullOrWhiteSpace(_selectedOption.market_code))
                {
                    List<SecurityMonthModel>
                        monthSecurities =
                            await OptionCommon.GetFutureSecuritiesWithOptionKind(_selectedOption,
                                _selectedOption.Market);
                    await UpdateFuturesMonth(monthSecurities);
                }
                else if (!String.IsNullOrWhiteSpace(_selectedOption.link_name) &&
                         !String.IsNullOrWhiteSpace(_selectedOption.market_code))
                {
                    var marketListReplyData =
                        new MarketListReplyData(await DataCenterWrap.RequestMarketSecurityListV2(
                            (Market)_selectedOption.market_code, 0, 0, QuoteFields.full_code, 0));
                    if (marketListReplyData.securities != null)
                    {
                        RealtimeReplyData realtimeReplyData = new RealtimeReplyData(
                            await DataCenterWrap.RequestRealtimeV2(marketListReplyData.securities,
                                new List<QuoteField>()
                                {
                                    QuoteFields.security_name
                                }));
                        var realtimeData = realtimeReplyData.data.Where(se =>
                            se.Value.ContainsKey(QuoteFields.security_name) &&
                            !String.IsNullOrWhiteSpace(se.Value[QuoteFields.security_name].ToString()) &&
                            se.Value[QuoteFields.security_name].ToString().Substring(0, 2)
                                .Equals(_selectedOption.link_name)).ToList();
                        var nomalRealtimeData = realtimeData.Where(q =>
                            !string.IsNullOrEmpty(q.Value[QuoteFields.security_name].ToString()) &&
                            !q.Value[QuoteFields.security_name].ToString().Contains(ZHULIAN) &&
                            !q.Value[QuoteFields.security_name].ToString().Contains("连续") &&
                            !q.Value[QuoteFields.security_name].ToString().Contains("指数")).ToList();
                        List<SecurityMonthModel> monthSecurities = new List<SecurityMonthModel>();
                        foreach (var securityData in nomalRealtimeData)
                        {
                            monthSecurities.Add(new SecurityMonthModel(securityData.Key, false));
                        }

                        await UpdateFuturesMonth(monthSecurities);
                    }
                    else
                    {
                        await UpdateFuturesMonth(null);
                    }
                }
                else
                {
                    await UpdateFuturesMonth(null);
                }
            }
            else
            {
                if (string.IsNullOrWhiteSpace(_selectedOption?.link_code) ||
                    string.IsNullOrWhiteSpace(_selectedOption.market_code))
                {
                    await UpdateFuturesMonth(null);
                }
                else
                {
                    // Empty entries are dropped, so for example "X1," yields one code and takes
                    // the single-security path.
                    string[] codeList =
                        _selectedOption.link_code.Split(new char[] { ',' },
                            StringSplitOptions.RemoveEmptyEntries);
                    List<SecurityMonthModel> securities = new List<SecurityMonthModel>();
                    foreach (string linkCode in codeList)
                    {
                        Security security = new Security(_selectedOption.market_code, linkCode);
                        if (!Security.IsNullOrBad(security))
                        {
                            securities.Add(new SecurityMonthModel(security, false));
                        }
                    }

                    if (securities.Count == 1)
                    {
                        // Not awaited. The "-1" button key is also the key SetGridVisibility uses
                        // for the all-months layout.
                        InitOptionSecuritiesAsync("-1", securities[0].TarSecurity, false, true);
                    }
                    else if (securities.Count > 1)
                    {
                        await UpdateFuturesMonth(securities);
                    }
                    else
                    {
                        await UpdateFuturesMonth(null);
                    }
                }
            }
        }

        /// <summary>
        /// Skips a bad security. Stops pushes and needs a selected kind; legs are cleared
        /// afterwards. A month flagged by OnFilterChanged is rebuilt with the strategy's LegCount
        /// as price group count, then unflagged. Any other month is refreshed only when the last
        /// request is over a minute old.
        /// </summary>
        private async Task SelectedBtnModelAsync(string btnKey, Security selectedSecurity,
            bool isSerialOption, bool isHideControl = false)
        {
            if (Security.IsNullOrBad(selectedSecurity))
            {
                return;
            }

            PushStop();
            if (_selectedOption == null)
            {
                return;
            }

            CurOptionTradeSecurityCtlManager.ClearTradeSecuritySelected();

            if (_isReloadGridCtlDic.ContainsKey(btnKey) && _isReloadGridCtlDic[btnKey])
            {
                await InitOptionSecuritiesAsync(btnKey, selectedSecurity, isSerialOption, false);
                await FillGridData(btnKey, selectedSecurity, isSerialOption, isHideControl, true,
                    _optionStrategy.LegCount);
                _isReloadGridCtlDic[btnKey] = false;
            }
            else
            {
                if ((DateTime.Now - _lastRequestFilteDataTime).TotalMinutes > 1)
                {
                    await UpdateAllData(false);
                }
            }
        }

        /// <summary>
        /// The price-diff button's strike step is set from the month's security before the base
        /// fills the grid.
        /// </summary>
        protected override void SetOptionGridInformation(string key, Security selectedSecurity,
            string selectedBtnKey, bool isSerialOption, bool hideControl, bool isFold = true,
            int priceGroupCount = 1)
        {
            PriceDiffFilterBtn.SetExercisePriceStep(selectedSecurity);
            base.SetOptionGridInformation(key, selectedSecurity, selectedBtnKey, isSerialOption, hideControl,
                isFold, priceGroupCount);
        }

        private void SaveOptionConfig()
        {
            this.SaveOptionConfig(OptionDataModel);
        }

        #region 混合列表相关方法

        /// <summary>
        /// 获取当月合约ItemsControl的宽度
        /// </summary>
        private double GetCurrentMonthICWidth()
        {
            // The second row width, clamped to SecondRowMinWidth, minus the exchange title width
            // (DefaultExchangeButtonWidth when the title is narrower than SimpleButtonWidth) and a
            // fixed 354 of other elements, plus 30 more when the grid is shown. For example, width
            // 1200 and title 100 give 1200 - 100 - 354 - 30 = 716.
            double width = SecondRowPanel.ActualWidth;
            if (width < SecondRowMinWidth)
            {
                width = SecondRowMinWidth;
            }

            double exchangeWidth = ExchangeTitle.ActualWidth < SimpleButtonWidth
                ? DefaultExchangeButtonWidth
                : ExchangeTitle.ActualWidth;

            double curWidth;

            if (_isOnlyAnalysis)
            {
                curWidth = width - exchangeWidth - 8 - 68 - 8 - 270;
            }
            else
            {
                curWidth = width - exchangeWidth - 8 - 68 - 8 - 270 - 30;
            }

            return curWidth;
        }

        /// <summary>
        /// ButtonMargin plus ExtraButtonWidth for SYYF or a button with extra text (main or
        /// serial), otherwise plus SimpleButtonWidth; the folding code uses these widths to decide
        /// how many buttons stay flat.
        /// </summary>
        public override double GetBtnModelItemWidth(OptionButtonModel btnModel)
        {
            double width = ButtonMargin;
            if (btnModel.DisplayText == SYYF)
            {
                width += ExtraButtonWidth;
            }
            else if (!String.IsNullOrEmpty(btnModel.ExtraText))
            {
                width += OptionDataFilterBaseCtl.ExtraButtonWidth;
            }
            else
            {
                width += OptionDataFilterBaseCtl.SimpleButtonWidth;
            }

            return width;
        }

        #endregion

        /// <summary>
        /// Sets which side the grid shows; any text other than CALL or PUT means both.
        /// </summary>
        private void SetCallOrPutOption(string text)
        {
            if (_optionGridCtl == null)
            {
                return;
            }

            if (text == CALL)
            {
                _optionGridCtl.OptionKind = OptionKindType.Call;
            }
            else if (text == PUT)
            {
                _optionGridCtl.OptionKind = OptionKindType.Put;
            }
            else
            {
                _optionGridCtl.OptionKind = OptionKindType.CallOrPut;
            }
        }

        /// <summary>
        /// Any text other than INMONEY or OUTMONEY, ALL included, selects OptionType.All.
        /// </summary>
        private void SetInOrOutMoney(string text)
        {
            if (text == INMONEY)
            {
                _optionType = OptionType.InOfMoney;
            }
            else if (text == OUTMONEY)
            {
                _optionType = OptionType.OutOfMoney;
            }
            else
            {
                _optionType = OptionType.All;
            }
        }

        /// <summary>
        /// Maps a filter text to _optionFilter and reports it. Any text not matched,
        /// OptionDataFilterBaseCtl.Number included, selects the Number filter without reporting.
        /// </summary>
        private void SetNumberFilter(string text)
        {
            if (text == CJLQ5)
            {
                _optionFilter = OptionFilterType.VolumeTop5;
                BratenorControl.SendActionInPage(OptionPageActionId, BratenorKeyInput.NoneKey,
                    BratenorMouseInput.LeftButtonDown,
                    "筛选", "成交量前5");
            }
            else if (text == CCLQ5)
            {
                _optionFilter = OptionFilterType.PositionTop5;
                BratenorControl.SendActionInPage(OptionPageActionId, BratenorKeyInput.NoneKey,
                    BratenorMouseInput.LeftButtonDown,
                    "筛选", "持仓量前5");
            }
            else if (text == ZFQ5)
            {
                _optionFilter = OptionFilterType.RiseTop5;
                BratenorControl.SendActionInPage(OptionPageActionId, BratenorKeyInput.NoneKey,
                    BratenorMouseInput.LeftButtonDown,
                    "筛选", "涨幅前5");
            }
            else if (text == DFQ5)
            {
                _optionFilter = OptionFilterType.FallTop5;
                BratenorControl.SendActionInPage(OptionPageActionId, BratenorKeyInput.NoneKey,
                    BratenorMouseInput.LeftButtonDown,
                    "筛选", "跌幅前5");
            }
            else if (text == YHBDLQ5)
            {
                _optionFilter = OptionFilterType.VolatilityTop5;
                BratenorControl.SendActionInPage(OptionPageActionId, BratenorKeyInput.NoneKey,
                    BratenorMouseInput.LeftButtonDown,
                    "筛选", "隐含波动率前5");
            }
            else if (text == ALLNUMBER)
            {
                _optionFilter = OptionFilterType.All;
                BratenorControl.SendActionInPage(OptionPageActionId, BratenorKeyInput.NoneKey,
                    BratenorMouseInput.LeftButtonDown,
                    "合约数量", "全部");
            }
            else
            {
                _optionFilter = OptionFilterType.Number;
            }
        }

        /// <summary>
        /// Also empties both position sum dictionaries and the leg manager's security grid.
        /// </summary>
        public override void ClearData()
        {
            base.ClearData();
            _callPercentDic.Clear();
            _putPercentDic.Clear();

            CurOptionTradeSecurityCtlManager.ClearSecurityGrid();
        }

        /// <summary>
        /// Throttled to once a minute. A reload after a minute re-initialises securities and, when
        /// updateGrid is true, the grids. Within the minute only the grids are reset, and only when
        /// updateGrid is true. The grid reset is not awaited, so only failures from the full reload
        /// reach the log here.
        /// </summary>
        private async Task UpdateAllData(bool updateGrid)
        {
            try
            {
                if ((DateTime.Now - _lastRequestFilteDataTime).TotalMinutes > 1)
                {
                    _lastRequestFilteDataTime = DateTime.Now;
                    PushStop();
                    await InitSelectedItemAsync(true, updateGrid);
                }
                else
                {
                    if (updateGrid)
                    {
                        ResetGridDataAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "UpdateAllData",
                    "UpdateAllData error:" + ex);
            }
        }

        /// <summary>
        /// Rebuilds the button list with the SYYF button first and one button per month string, all
        /// sharing belongSecurity. The saved month wins; otherwise the first month is chosen when
        /// nothing is saved or SYYF is saved with no visible months. For example, with nothing
        /// saved, months "06" and "07" select "06" and save it. If still nothing is selected, the
        /// first month (index 1) or SYYF is used. An empty list leaves only SYYF flat, hides the
        /// grids and loads nothing.
        /// </summary>
        protected override async Task UpdateFinancialMonth(List<string> monthList, Security belongSecurity)
        {
            try
            {
                AllOptionBtnList.Clear();
                var allBtn = GetFutureMonthModel(Security.BadSecurity);
                AllOptionBtnList.Add(allBtn);
                bool hasSelected = allBtn.IsSelected;

                if (monthList == null || monthList.Count == 0)
                {
                    FlatOptionBtnList.Clear();
                    FlatOptionBtnList.Add(allBtn);
                    FoldMonthCbb.Visibility = Visibility.Collapsed;
                    HideAllGridControls();
                }
                else
                {
                    int count = 0;
                    foreach (string month in monthList)
                    {
                        var model = new OptionButtonModel()
                        {
                            DisplayText = month,
                            Security = belongSecurity
                        };

                        if (OptionDataModel.SelectedOptionMonth == model.DisplayText)
                        {
                            model.IsSelected = true;
                        }
                        else if (count == 0)
                        {
                            if (String.IsNullOrEmpty(OptionDataModel.SelectedOptionMonth) ||
                                (OptionDataModel.SelectedOptionMonth == SYYF &&
                                 _optionGridCtl?.VisibleMonths.Count == 0))
                            {
                                model.IsSelected = true;
                                OptionDataModel.SelectedOptionMonth = model.DisplayText;
                            }
                        }

                        if (!hasSelected && model.IsSelected)
                        {
                            hasSelected = true;
                        }

                        count++;
                        AllOptionBtnList.Add(model);
                    }

                    if (!hasSelected)
                    {
                        if (AllOptionBtnList.Count > 1)
                        {
                            AllOptionBtnList[1].IsSelected = true;
                            OptionDataModel.SelectedOptionMonth = AllOptionBtnList[1].DisplayText;
                        }
                        else
                        {
                            AllOptionBtnList[0].IsSelected = true;
                            OptionDataModel.SelectedOptionMonth = SYYF;
                        }
                    }

                    double width = GetCurrentMonthICWidth() - DropDownIconWidth;
                    SetFolderModelList(width);
                    await InitSelectedItemAsync(false, true);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("UpdateFinancialMonth error:" + ex.ToString());
                APMLogger.AddQuoteExceptionAndLocal(ex, "OptionPage.UpdateFinancialMonth",
                    "UpdateFinancialMonth error");
            }
        }

        /// <summary>
        /// Same selection scheme as UpdateFinancialMonth, with buttons built by
        /// GetFutureMonthModel, which may already select a month and save it. The fallback prefers
        /// the button marked ZHULI, then the first month, then SYYF. An empty list leaves the
        /// folded list holding only an all-months button, hides the combo box and the grids, and
        /// loads nothing.
        /// </summary>
        protected override async Task UpdateFuturesMonth(List<SecurityMonthModel> monthModels)
        {
            try
            {
                AllOptionBtnList.Clear();
                FoldOptionBtnList.Clear();

                var allBtn =
                    GetFutureMonthModel(Security.BadSecurity);
                bool hasSelected = allBtn.IsSelected;
                AllOptionBtnList.Add(allBtn);

                if (monthModels == null || monthModels.Count == 0)
                {
                    FoldOptionBtnList.Clear();
                    FoldOptionBtnList.Add(GetFutureMonthModel(Security.BadSecurity));
                    FoldMonthCbb.Visibility = Visibility.Collapsed;
                    HideAllGridControls();
                }
                else
                {
                    foreach (var monthModel in monthModels)
                    {
                        var model = GetFutureMonthModel(monthModel.TarSecurity, monthModel.IsSerial);
                        // Serial months show OptionCommon.SerialText as extra text, replacing any
                        // main mark from GetFutureMonthModel.
                        model.ExtraText = monthModel.IsSerial ? OptionCommon.SerialText : model.ExtraText;
                        AllOptionBtnList.Add(model);
                        if (!hasSelected && model.IsSelected)
                        {
                            hasSelected = true;
                        }
                    }

                    if (!hasSelected)
                    {
                        if (AllOptionBtnList.Count > 1)
                        {
                            foreach (OptionButtonModel model in AllOptionBtnList)
                            {
                                if (model.ExtraText == ZHULI)
                                {
                                    model.IsSelected = true;
                                    OptionDataModel.SelectedOptionMonth = model.DisplayText;
                                    hasSelected = true;
                                    break;
                                }
                            }

                            if (!hasSelected)
                            {
                                AllOptionBtnList[1].IsSelected = true;
                                OptionDataModel.SelectedOptionMonth = AllOptionBtnList[1].DisplayText;
                            }
                        }
                        else
                        {
                            AllOptionBtnList[0].IsSelected = true;
                            OptionDataModel.SelectedOptionMonth = SYYF;
                        }
                    }

                    double width = GetCurrentMonthICWidth() - DropDownIconWidth;
                    SetFolderModelList(width);
                    await InitSelectedItemAsync(false, true);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("UpdateFuturesMonth error:" + ex.ToString());
                APMLogger.AddQuoteExceptionAndLocal(ex, "OptionPage.UpdateFuturesMonth",
                    "UpdateFuturesMonth error");
            }
        }

        /// <summary>
        /// Loads every month button. The selected one is moved to the end so its grid visibility
        /// and _selectedKey are set after all other months are filled. Securities are
        /// re-initialised for futures kinds always and for other kinds only when
        /// updateFinancialOption is true. Afterwards the call and put positions are summed per
        /// month for the position line.
        /// </summary>
        private async Task InitSelectedItemAsync(bool updateFinancialOption, bool updateGrid)
        {
            List<OptionButtonModel> updateList = new List<OptionButtonModel>();
            OptionButtonModel cur = null;
            foreach (var model in AllOptionBtnList)
            {
                updateList.Add(model);
                if (model.IsSelected)
                {
                    cur = model;
                }
            }

            if (cur != null)
            {
                updateList.Remove(cur);
                updateList.Add(cur);
            }

            foreach (var model in updateList)
            {
                bool isSerialOption = false;
                if (model.ExtraText == OptionCommon.SerialText)
                {
                    isSerialOption = true;
                }

                if (updateFinancialOption || _selectedOption?.is_futures == "1")
                {
                    await InitOptionSecuritiesAsync(model.DisplayText, model.Security, isSerialOption,
                        updateGrid);
                }

                if (updateGrid)
                {
                    await FillGridData(model.DisplayText, model.Security, isSerialOption, true, true,
                        _optionStrategy.LegCount);

                    if (OptionDataModel.SelectedOptionMonth != SYYF && model.IsSelected)
                    {
                        SetGridVisibility(model.DisplayText, model.Security, isSerialOption);
                        _selectedKey =
                            OptionCommon.GetSecuirtyKey(model.Security, model.DisplayText, isSerialOption);
                        OnSelectedFuturesSecurityChanged(SelectedFutureSecurity);
                    }
                }
            }

            if (updateGrid && OptionDataModel.SelectedOptionMonth == SYYF)
            {
                SetGridVisibility("-1", Security.BadSecurity, false);
                _selectedKey = SYYF;
                OnSelectedFuturesSecurityChanged(SelectedFutureSecurity);
            }

            #region 仓位

            // For example, call positions {s1: 100, s2: 50} for month A give _callPercentDic[A] =
            // 150, and the SYYF entry adds that to every other month's sum.
            double allCallDic = 0;
            double allPutDic = 0;
            foreach (var keyValue in _callPostionDic)
            {
                double count = 0;
                foreach (var countValue in keyValue.Value)
                {
                    count += countValue.Value;
                }

                allCallDic += count;
                _callPercentDic[keyValue.Key] = count;
            }

            _callPercentDic[SYYF] = allCallDic;

            foreach (var keyValue in _putPostionDic)
            {
                double count = 0;
                foreach (var countValue in keyValue.Value)
                {
                    count += countValue.Value;
                }

                allPutDic += count;
                _putPercentDic[keyValue.Key] = count;
            }

            _putPercentDic[SYYF] = allPutDic;
            #endregion

            SetPositionLineValue();

            // When the analysis tab is active, the web page is reopened so it picks up the
            // reloaded data.
            if (OptionDataModel.SelectedTabPage == OptionCommon.QQFX)
            {
                OpenQQFXWebPage();
            }
        }

        /// <summary>
        /// Skipped on analysis-only boards, and stops after resetting the labels while the panel
        /// has no width yet. Each side's share is its sum over both sums for _selectedKey; for
        /// example, call 150 and put 50 give 75.0% and 25.0%. A zero total keeps 50/50 with plain
        /// labels. When only one side has data, that side gets 100%. Each path runs to the panel
        /// width minus both ratio texts and 8, times its share; a zero share collapses it.
        /// </summary>
        private void SetPositionLineValue()
        {
            if (!_isOnlyAnalysis)
            {
                double allLength = SecondRowPanel.ActualWidth;

                CallPositionTb.Text = CALL;
                PutPositionTb.Text = PUT;

                if (allLength <= 0)
                    return;
                double callDrawLength = 0.5;
                double putDrawLength = 0.5;
                //选中月份切换后更改所有显示数值
                if (_callPercentDic.ContainsKey(_selectedKey) && _putPercentDic.ContainsKey(_selectedKey))
                {
                    double allPositionDic = _callPercentDic[_selectedKey] + _putPercentDic[_selectedKey];
                    if (allPositionDic > 0)
                    {
                        callDrawLength = _callPercentDic[_selectedKey] / allPositionDic;
                        putDrawLength = 1 - callDrawLength;

                        CallPositionTb.Text = CALL + " " + _callPercentDic[_selectedKey];
                        PutPositionTb.Text = PUT + " " + _putPercentDic[_selectedKey];
                    }
                }
                else
                {
                    if (_callPercentDic.ContainsKey(_selectedKey))
                    {
                        CallPositionTb.Text = CALL + " " + _callPercentDic[_selectedKey];
                        callDrawLength = 1;
                        putDrawLength = 0;
                    }

                    if (_putPercentDic.ContainsKey(_selectedKey))
                    {
                        PutPositionTb.Text = PUT + " " + _putPercentDic[_selectedKey];
                        callDrawLength = 0;
                        putDrawLength = 1;
                    }
                }

                CallRatioTb.Text = (callDrawLength * 100).ToString("F1") + "%";
                PutRatioTb.Text = (putDrawLength * 100).ToString("F1") + "%";

                allLength = allLength - CallRatioTb.ActualWidth - PutRatioTb.ActualWidth - 8;
                if (callDrawLength >= 0 && putDrawLength >= 0)
                {
                    if (callDrawLength == 0)
                    {
                        CallPath.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        CallPath.Visibility = Visibility.Visible;

                        CallTopLine.Point = new Point(allLength * callDrawLength, 0);
                        CallBottomLine.Point = new Point(allLength * callDrawLength - 3, 6);
                    }

                    if (putDrawLength == 0)
                    {
                        PutPath.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        PutPath.Visibility = Visibility.Visible;

                        PutTopLine.Point = new Point(allLength * putDrawLength, 0);
                        PutBottomLine.Point = new Point(allLength * putDrawLength, 6);
                    }
                }
            }
        }

        /// <summary>
        /// A bad security gives the SYYF button, selected only when SYYF is saved and the grid has
        /// visible months. Otherwise the text is the month from the code. A main contract gets
        /// ZHULI and records _mainContractMonthKey when the text parses as an integer. It is
        /// selected, and saved, when nothing is saved or when SYYF is saved with no visible months
        /// and the month is not serial. Any button whose key (serial ones with "_" + SerialEn)
        /// equals the saved month is also selected.
        /// </summary>
        private OptionButtonModel GetFutureMonthModel(Security security, bool isSerial = false)
        {
            OptionButtonModel btnModel = new OptionButtonModel();
            btnModel.Security = security;
            btnModel.IsSerial = isSerial;
            if (Security.IsNullOrBad(security))
            {
                btnModel.DisplayText = SYYF;
                if (OptionDataModel.SelectedOptionMonth == SYYF)
                {
                    if (_optionGridCtl?.VisibleMonths.Count > 0)
                    {
                        btnModel.IsSelected = true;
                    }
                }
            }
            else
            {
                btnModel.DisplayText = OptionCommon.GetMonthFromCode(security.Code.ToString());
                if (MainContractClass.Getinstance().IsMainContract(security))
                {
                    btnModel.ExtraText = ZHULI;
                    btnModel.IsMain = true;
                    if (int.TryParse(btnModel.DisplayText, out int month))
                    {
                        _mainContractMonthKey =
                            OptionCommon.GetSecuirtyKey(security, month.ToString(), false);
                        if (String.IsNullOrEmpty(OptionDataModel.SelectedOptionMonth) ||
                            (OptionDataModel.SelectedOptionMonth == SYYF &&
                             (_optionGridCtl?.VisibleMonths.Count == 0 && !isSerial)))
                        {
                            btnModel.IsSelected = true;
                            OptionDataModel.SelectedOptionMonth = btnModel.DisplayText;
                        }
                    }
                }

                String selectMonth = isSerial ? btnModel.DisplayText + "_" + OptionCommon.SerialEn :
                    btnModel.DisplayText;
                if (OptionDataModel.SelectedOptionMonth == selectMonth)
                {
                    btnModel.IsSelected = true;
                }
            }

            return btnModel;
        }

        /// <summary>
        /// Waits for the full option kind list, then builds the exchange title from it.
        /// </summary>
        public override async Task RefreshPageAsync()
        {
            await OptionCommon.GetAllOptionKindsAsync();
            InitExchange();
        }

        /// <summary>
        /// Moves the market order from this board's config into the shared OptionMarketConfigModel
        /// when the shared list is empty, then clears the board's copy. A shared list with exactly
        /// one entry per known market kind is applied in that order. A wrong count, or a name
        /// missing from MarketKindDic (which stops the ordering), falls back to the default order
        /// and resets the shared config to a new model.
        /// </summary>
        private void InitExchange()
        {
            if (_config != null)
            {
                bool isUpdate = false;
                if (AppService.ConfigAccessor.GetProperty<OptionMarketConfigModel, List<string>>(s =>
                        s.MarketSortList).Count == 0)
                {
                    AppService.ConfigAccessor.SetProperty<OptionMarketConfigModel, List<string>>(
                        s => s.MarketSortList, OptionDataModel.MarketSortList);
                    OptionDataModel.MarketSortList = new List<string>();
                }

                if (AppService.ConfigAccessor.GetProperty<OptionMarketConfigModel, List<string>>(s =>
                            s.MarketSortList).Count ==
                        OptionCommon.MarketKindDic.Count)
                {
                    Dictionary<string, List<Market>> showDic = new Dictionary<string, List<Market>>();
                    foreach (string key in AppService.ConfigAccessor
                                 .GetProperty<OptionMarketConfigModel, List<string>>(s => s.MarketSortList))
                    {
                        if (OptionCommon.MarketKindDic.ContainsKey(key))
                        {
                            showDic.Add(key, OptionCommon.MarketKindDic[key]);
                        }
                        else
                        {
                            isUpdate = true;
                            break;
                        }
                    }

                    ExchangeTitle.InitOptionInfo(showDic, OptionCommon.AllOptionKinds,
                        OptionDataModel.SelectedOptionName,
                        OptionDataModel.SelectedMarketName);
                }
                else
                {
                    isUpdate = true;
                }


                if (isUpdate)
                {
                    ExchangeTitle.InitOptionInfo(OptionCommon.MarketKindDic, OptionCommon.AllOptionKinds,
                        OptionDataModel.SelectedOptionName,
                        OptionDataModel.SelectedMarketName);
                    AppService.ConfigAccessor.Set(new OptionMarketConfigModel(), null);
                }
            }
        }

        /// <summary>
        /// Not used on DIY boards with a grid. It hides both collapse icons, remembering which one
        /// showed, and replaces the grid content with the web area, creating the browser on first
        /// use. The URL template receives, in order, the month with SerialText replaced by
        /// SerialEn, the call/put code, the in/out code ("1", "0" or ALLEn) and this board's _guid,
        /// the key of its OptionPageHelper callbacks.
        /// </summary>
        private void OpenQQFXWebPage()
        {
            if (_isDiy && !_isOnlyAnalysis)
                return;

            if (UpCollapseIcon.IsVisible)
            {
                _lastUpIconVisible = true;
                UpCollapseIcon.Visibility = Visibility.Collapsed;
            }

            if (DownCollapseIcon.IsVisible)
            {
                _lastUpIconVisible = false;
                DownCollapseIcon.Visibility = Visibility.Collapsed;
            }

            ThridRow.Height = new GridLength(0);
            ContentBorder.Visibility = Visibility.Collapsed;
            WebOwnerBorder.Visibility = Visibility.Visible;

            if (_analysisWebBrowser == null)
            {
                _analysisWebBrowser =
                    new CefWPFBrowser(DispatchType.WeldalioCef, DispatchType.Util) { isNeedThemeColorChangedReload = true };
                WebBorder.Child = _analysisWebBrowser;
            }

            string monthText = OptionDataModel.SelectedOptionMonth;

            if (OptionDataModel.SelectedOptionMonth.Contains(OptionCommon.SerialText))
            {
                monthText =
                    OptionDataModel.SelectedOptionMonth.Replace(OptionCommon.SerialText, OptionCommon.SerialEn);
            }

            string monthKind;
            if (OptionDataModel.SelectedCallOrPut == CALL)
            {
                monthKind = "1";
            }
            else if (OptionDataModel.SelectedCallOrPut == PUT)
            {
                monthKind = "0";
            }
            else
            {
                monthKind = ALLEn;
            }

            string kind;
            if (OptionDataModel.SelectedInOrOutMoney == INMONEY)
            {
                kind = "1";
            }
            else if (OptionDataModel.SelectedInOrOutMoney == OUTMONEY)
            {
                kind = "0";
            }
            else
            {
                kind = ALLEn;
            }

            string url = string.Format(HttpManager.GetReplaceUrl(UrlType.OptionAnalysisWebPage), monthText,
                monthKind,
                kind, _guid);
            _analysisWebBrowser.nagevite(url);

            // The JSON string is built and discarded here.
            GetMonthLatestPriceData();
        }

        /// <summary>
        /// Runs a script only while the web area is visible and the browser exists, through the
        /// window-handle hosted browser when CefWPFBrowser.UseHwnd is set; calls made while hidden
        /// are dropped.
        /// </summary>
        public void ExecuteWebJSFunction(string functionText)
        {
            if (WebOwnerBorder.IsVisible && _analysisWebBrowser != null)
            {
                if (CefWPFBrowser.UseHwnd)
                {
                    _analysisWebBrowser.CefWebBrowserHwnd?.ExecuteScriptAsync(functionText);
                }
                else
                {
                    _analysisWebBrowser.CefWebBrowser.ExecuteScriptAsync(functionText);
                }
            }
        }

        /// <summary>
        /// 得到Web页面所需的成交量数据
        /// </summary>
        private string GetVolumeDataToWeb()
        {
            // Each month key becomes a web month through GetWebMonthKey, and the first call entry
            // for a web month wins. Put volumes are attached only to months that already have call
            // data. Values are keyed by strike text through GetExercisePriceDic.
            OptionVolumeJsonModel volumeJsonModel = new OptionVolumeJsonModel();

            foreach (var keyValue in _callVolumeDic)
            {
                var month = OptionCommon.GetWebMonthKey(keyValue.Key);
                if (volumeJsonModel.OptionVolumeDatas.Find(x => x.SelectedMonth == month) == null)
                {
                    OptionVolumeData data = new OptionVolumeData();

                    data.SelectedMonth = month;
                    data.CallOptionVolumeData = GetExercisePriceDic(keyValue.Key, keyValue.Value, true);
                    if (_mainContractMonthKey == keyValue.Key)
                    {
                        data.IsMainContract = "1";
                    }

                    volumeJsonModel.OptionVolumeDatas.Add(data);
                }
            }

            foreach (var keyValue in _putVolumeDic)
            {
                var month = OptionCommon.GetWebMonthKey(keyValue.Key);
                var optionData =
                    volumeJsonModel.OptionVolumeDatas.Find(x => x.SelectedMonth == month);
                if (optionData != null)
                {
                    optionData.PutOptionVolumeData =
                        GetExercisePriceDic(keyValue.Key, keyValue.Value, false);
                }
            }

            return JsonHelper.SerializeObjectByModel(volumeJsonModel);
        }

        /// <summary>
        /// 得到Web页面所需的持仓量数据
        /// </summary>
        private string GetPositionDataToWeb()
        {
            // Built the same way as the volume JSON: call data creates the month entries, puts
            // attach to existing ones, and the main month is flagged.
            OptionPositionJsonModel positionJsonModel = new OptionPositionJsonModel();

            foreach (var keyValue in _callPostionDic)
            {
                var month = OptionCommon.GetWebMonthKey(keyValue.Key);
                if (positionJsonModel.OptionPositionDatas.Find(x => x.SelectedMonth == month) == null)
                {
                    OptionPositionData data = new OptionPositionData();

                    data.SelectedMonth = month;
                    data.CallOptionPositionData = GetExercisePriceDic(keyValue.Key, keyValue.Value, true);
                    if (_mainContractMonthKey == keyValue.Key)
                    {
                        data.IsMainContract = "1";
                    }

                    positionJsonModel.OptionPositionDatas.Add(data);
                }
            }

            foreach (var keyValue in _putPostionDic)
            {
                var month = OptionCommon.GetWebMonthKey(keyValue.Key);
                var optionData =
                    positionJsonModel.OptionPositionDatas.Find(x => x.SelectedMonth == month);
                if (optionData != null)
                {
                    optionData.PutOptionPositionData =
                        GetExercisePriceDic(keyValue.Key, keyValue.Value, false);
                }
            }

            return JsonHelper.SerializeObjectByModel(positionJsonModel);
        }

        /// <summary>
        /// 得到Web页面所需的行权价隐波数据
        /// </summary>
        private string GetExercisePriceVolatilityData()
        {
            // Same scheme for implied volatility: months come from the call side and put values
            // only join months already present.
            OptionVolatilityJsonModel volatilityJsonModel = new OptionVolatilityJsonModel();

            foreach (var keyValue in _callVolatilityDic)
            {
                var month = OptionCommon.GetWebMonthKey(keyValue.Key);
                if (volatilityJsonModel.OptionVolatilityDatas.Find(x => x.SelectedMonth == month) == null)
                {
                    OptionVolatilityData data = new OptionVolatilityData();

                    data.SelectedMonth = month;
                    data.CallOptionVolatilityData = GetExercisePriceDic(keyValue.Key, keyValue.Value, true);
                    if (_mainContractMonthKey == keyValue.Key)
                    {
                        data.IsMainContract = "1";
                    }

                    volatilityJsonModel.OptionVolatilityDatas.Add(data);
                }
            }

            foreach (var keyValue in _putVolatilityDic)
            {
                var month = OptionCommon.GetWebMonthKey(keyValue.Key);
                var optionData =
                    volatilityJsonModel.OptionVolatilityDatas.Find(x => x.SelectedMonth == month);
                if (optionData != null)
                {
                    optionData.PutOptionVolatilityData =
                        GetExercisePriceDic(keyValue.Key, keyValue.Value, false);
                }
            }

            return JsonHelper.SerializeObjectByModel(volatilityJsonModel);
        }

        /// <summary>
        /// Re-keys one month's per-security values by strike text, using that month's call or put
        /// strike map; a security with no value gets 0. A month without a strike map gives an empty
        /// dictionary.
        /// </summary>
        private Dictionary<string, double> GetExercisePriceDic(string key,
            Dictionary<Security, double> securityData, bool isCall)
        {
            Dictionary<string, double> dataDic = new Dictionary<string, double>();
            Dictionary<Security, string> exerciseDic;

            if (isCall)
            {
                _callExercisePriceDic.TryGetValue(key, out exerciseDic);
            }
            else
            {
                _putExercisePriceDic.TryGetValue(key, out exerciseDic);
            }

            if (exerciseDic != null && exerciseDic.Count > 0)
            {
                foreach (var securityKeyValue in exerciseDic)
                {
                    if (securityData.TryGetValue(securityKeyValue.Key, out double data))
                    {
                        dataDic.Add(securityKeyValue.Value, data);
                    }
                    else
                    {
                        dataDic.Add(securityKeyValue.Value, 0);
                    }
                }
            }

            return dataDic;
        }

        /// <summary>
        /// Lists only months that have an expire date entry. A latest price whose magnitude is
        /// below the threshold tested here, zero included, or that is infinite is sent as an empty
        /// string.
        /// </summary>
        private string GetMonthLatestPriceData()
        {
            OptionLatestPriceJsonModel latestPriceJsonModel = new OptionLatestPriceJsonModel();
            foreach (var keyValue in _latestPriceDic)
            {
                if (_expireDateDic.ContainsKey(keyValue.Key))
                {
                    OptionLatestPriceData latestPrice = new OptionLatestPriceData();
                    var monthText = OptionCommon.GetWebMonthKey(keyValue.Key);
                    latestPrice.SelectedMonth = monthText;
                    if (Math.Abs(keyValue.Value) >= 2.2250738585072014E-308 && !double.IsInfinity(keyValue.Value))
                    {
                        latestPrice.LatestPrice = keyValue.Value.ToString();
                    }
                    else
                    {
                        latestPrice.LatestPrice = string.Empty;
                    }

                    latestPrice.ExpireDate = _optionExpireDayDic[keyValue.Key];
                    if (_mainContractMonthKey == keyValue.Key)
                    {
                        latestPrice.IsMainContract = "1";
                    }

                    latestPriceJsonModel.OptionLatestPriceDatas.Add(latestPrice);
                }
            }

            return JsonHelper.SerializeObjectByModel(latestPriceJsonModel);
        }

        /// <summary>
        /// With SYYF saved, every exercise, futures, call and put control is laid out by the base
        /// helpers from the normal/serial flags, with positions accumulated through ref. Otherwise
        /// only controls matching the button key, security and serial flag are shown and the rest
        /// set Hidden, which keeps their layout space. The futures info control is placed and
        /// scrolled to only when strike and latest price data exist for the month key.
        /// </summary>
        private void SetGridVisibility(string selectedBtnKey, Security selectedSecurity, bool isSerialOption)
        {
            if (_optionGridCtl == null)
            {
                return;
            }

            string key = OptionCommon.GetSecuirtyKey(selectedSecurity, selectedBtnKey,
                isSerialOption);
            if (OptionDataModel.SelectedOptionMonth == SYYF)
            {
                foreach (ExercisePriceListCtl exercisePriceCtl in _optionGridCtl.ExerciseCtls)
                {
                    SetExerciseCtl(exercisePriceCtl, OptionDataModel.NormalOption,
                        OptionDataModel.SerialOption);
                }
            }
            else
            {
                foreach (ExercisePriceListCtl exercisePriceCtl in _optionGridCtl.ExerciseCtls)
                {
                    if (exercisePriceCtl.BtnKey == selectedBtnKey &&
                        exercisePriceCtl.FutureSecurity == selectedSecurity &&
                        exercisePriceCtl.IsSerialOption == isSerialOption)
                    {
                        exercisePriceCtl.VisibleSecurityGrid();
                        exercisePriceCtl.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        exercisePriceCtl.Visibility = Visibility.Hidden;
                    }
                }
            }

            #region 设置公共行情信息

            // Layout starts one pixel above the bottom of the chain title so the first control
            // overlaps its border.
            double curPosition = OptionChainCtl.TitleHeight - 1;
            foreach (FutureSecurityCtl securityCtl in _optionGridCtl.FutureSecurityCtls)
            {
                if (OptionDataModel.SelectedOptionMonth == SYYF)
                {
                    SetSecurityInfoBorder(securityCtl, ref curPosition, OptionDataModel.NormalOption,
                        OptionDataModel.SerialOption);
                }
                else if (securityCtl.BtnKey == selectedBtnKey &&
                         securityCtl.FutureSecurity == selectedSecurity &&
                         securityCtl.IsSerialOption == isSerialOption &&
                         _optionGridCtl.ExercisePriceDic.ContainsKey(key) &&
                         _latestPriceDic.ContainsKey(key) && _config != null)
                {
                    int logSelectedPosition = _optionGridCtl.ProcessSecurityInfoBorderPosition(
                        curPosition, _optionGridCtl.ExercisePriceDic[key], _latestPriceDic[key], securityCtl,
                        _config.OrderAscending);
                    securityCtl.VisibleStatus = true;
                    securityCtl.Visibility = Visibility.Visible;
                    securityCtl.SubscribeAsync();

                    _optionGridCtl.SetScrollToMiddle(_optionGridCtl.ExercisePriceDic[key].Count,
                        logSelectedPosition, curPosition);
                }
                else
                {
                    securityCtl.Visibility = Visibility.Hidden;
                    securityCtl.VisibleStatus = false;
                }
            }

            #endregion

            #region 设置认购行情

            if (OptionDataModel.SelectedOptionMonth == SYYF)
            {
                int position = 0;
                foreach (CallOptionSecurityGridCtl callSecurityCtl in _optionGridCtl.CallCtls)
                {
                    SetCallSecurityCtl(callSecurityCtl, ref position, OptionDataModel.NormalOption,
                        OptionDataModel.SerialOption);
                }
            }
            else
            {
                foreach (CallOptionSecurityGridCtl callSecurityCtl in _optionGridCtl.CallCtls)
                {
                    if (callSecurityCtl.BtnKey == selectedBtnKey &&
                        callSecurityCtl.FutureSecurity == selectedSecurity &&
                        callSecurityCtl.IsSerialOption == isSerialOption)
                    {
                        callSecurityCtl.CollapseEnable = false;
                        callSecurityCtl.HeaderCacheList = _optionGridCtl.GetTargetHeaderList(true);
                        callSecurityCtl.VisibleSecurityGrid();
                        callSecurityCtl.Visibility = Visibility.Visible;

                        // With both sides shown, the call grid selects its latest-price security
                        // when the month has no saved selection or the grid is not yet on screen;
                        // a call-only grid always does.
                        switch (_optionGridCtl.OptionKind)
                        {
                            case OptionKindType.CallOrPut:
                                string optionKey =
                                    OptionCommon.GetSelectedSecurityKey(callSecurityCtl.FutureSecurity,
                                        callSecurityCtl.BtnKey, callSecurityCtl.IsSerialOption, false);
                                if (!_optionGridCtl.MonthSelectedSecurityDic.ContainsKey(optionKey))
                                {
                                    callSecurityCtl.SelectedLatestPriceSecurity();
                                }

                                if (!callSecurityCtl.IsVisible)
                                {
                                    callSecurityCtl.SelectedLatestPriceSecurity();
                                }

                                break;
                            case OptionKindType.Call:
                                callSecurityCtl.SelectedLatestPriceSecurity();
                                break;
                        }
                    }
                    else
                    {
                        callSecurityCtl.Visibility = Visibility.Hidden;
                    }
                }
            }

            #endregion

            #region 设置认沽行情

            if (OptionDataModel.SelectedOptionMonth == SYYF)
            {
                int position = 0;
                foreach (PutOptionSecurityGridCtl putSecurityCtl in _optionGridCtl.PutCtls)
                {
                    SetPutSecurityCtl(putSecurityCtl, ref position, OptionDataModel.NormalOption,
                        OptionDataModel.SerialOption);
                }
            }
            else
            {
                foreach (PutOptionSecurityGridCtl putSecurityCtl in _optionGridCtl.PutCtls)
                {
                    if (putSecurityCtl.BtnKey == selectedBtnKey &&
                        putSecurityCtl.FutureSecurity == selectedSecurity &&
                        putSecurityCtl.IsSerialOption == isSerialOption)
                    {
                        putSecurityCtl.CollapseEnable = false;
                        putSecurityCtl.HeaderCacheList = _optionGridCtl.GetTargetHeaderList(false);
                        putSecurityCtl.VisibleSecurityGrid();
                        putSecurityCtl.Visibility = Visibility.Visible;
                        switch (_optionGridCtl.OptionKind)
                        {
                            // With both sides shown, a put grid selects its latest-price security
                            // only when the month already has a saved selection; otherwise
                            // continue moves on to the next put grid. A put-only grid always
                            // selects it.
                            case OptionKindType.CallOrPut:
                                string optionKey =
                                    OptionCommon.GetSelectedSecurityKey(putSecurityCtl.FutureSecurity,
                                        putSecurityCtl.BtnKey, putSecurityCtl.IsSerialOption, false);
                                if (!_optionGridCtl.MonthSelectedSecurityDic.ContainsKey(optionKey))
                                {
                                    continue;
                                }

                                putSecurityCtl.SelectedLatestPriceSecurity();
                                break;
                            case OptionKindType.Put:
                                putSecurityCtl.SelectedLatestPriceSecurity();
                                break;
                        }
                    }
                    else
                    {
                        putSecurityCtl.Visibility = Visibility.Hidden;
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Returns false when the grid or this month's strike data is missing. It applies the
        /// in/out filter, then narrows by _optionFilter into the ref outputs. In PriceDiff mode the
        /// strike list is replaced by group keys, from the call side or else the put side. Numeric
        /// strikes are used only to find the underlying price's position.
        /// </summary>
        protected override bool GetFilterData(string key, double lastPrice,
            ref List<string> outExerciseList,
            ref Dictionary<Security, string> outCallExercisePriceDic,
            ref Dictionary<Security, string> outPutExercisePriceDic, bool isFold = true)
        {
            if (_optionGridCtl == null)
            {
                return false;
            }

            if (!_exercisePriceDic.ContainsKey(key) || !_callExercisePriceDic.ContainsKey(key) ||
                !_putExercisePriceDic.ContainsKey(key))
            {
                return false;
            }

            Dictionary<Security, string> callExercisePriceDic = new Dictionary<Security, string>();
            Dictionary<Security, string> putExercisePriceDic = new Dictionary<Security, string>();
            List<string> exerciseList = new List<string>();

            exerciseList = _exercisePriceDic[key];
            GetOptionTypeData(key, lastPrice, _optionType, out callExercisePriceDic, out putExercisePriceDic);

            if (CurrentOptionStrategyTradeMode == OptionStrategyTradeMode.PriceDiff)
            {
                List<string> securityExerciseList =
                    callExercisePriceDic.Values.ToList();
                if (!securityExerciseList.Any())
                {
                    securityExerciseList =
                        putExercisePriceDic.Values.ToList();
                }

                exerciseList = securityExerciseList;
            }


            var callExercisePriceDics = new Dictionary<Security, double>();
            var putExercisePriceDics = new Dictionary<Security, double>();
            var exercisePriceList = new List<double>();
            foreach (var callPriceStr in callExercisePriceDic)
            {
                double callPriceDouble = OptionCommon.GetExercisePrice(callPriceStr.Key, callPriceStr.Value);
                callExercisePriceDics[callPriceStr.Key] = callPriceDouble;
            }

            foreach (var putPriceStr in putExercisePriceDic)
            {
                double putPriceDouble = OptionCommon.GetExercisePrice(putPriceStr.Key, putPriceStr.Value);
                putExercisePriceDics[putPriceStr.Key] = putPriceDouble;
            }

            if (callExercisePriceDics.Count != 0)
            {
                exercisePriceList = callExercisePriceDics.Values.ToList();
            }
            else
            {
                exercisePriceList = putExercisePriceDics.Values.ToList();
            }

            switch (_optionFilter)
            {
                case OptionFilterType.All:
                    outExerciseList = exerciseList;
                    outCallExercisePriceDic = callExercisePriceDic;
                    outPutExercisePriceDic = putExercisePriceDic;
                    break;
                case OptionFilterType.Number:
                    // For example, N = 0 or N = 1 keeps everything, as does N = 6 with six
                    // strikes.
                    if (_displaySecuritiesNumber < 2 || _displaySecuritiesNumber >= exerciseList.Count)
                    {
                        outExerciseList = exerciseList;
                        outCallExercisePriceDic = callExercisePriceDic;
                        outPutExercisePriceDic = putExercisePriceDic;
                    }
                    else
                    {
                        //用期权价格集合获取价格的索引
                        int exerciseIndex = 0;
                        // The index is the first strike at or above lastPrice when ascending, or
                        // below it when descending. For example, ascending [2.4, 2.5, 2.6, 2.7,
                        // 2.8, 2.9] with lastPrice 2.65 gives index 3.
                        foreach (var exercisePriceDouble in exercisePriceList)
                        {
                            if (_config != null && _config.OrderAscending)
                            {
                                if (lastPrice <= exercisePriceDouble)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                if (lastPrice > exercisePriceDouble)
                                {
                                    break;
                                }
                            }

                            exerciseIndex++;
                        }

                        //从期权价格集合得到索引范围
                        int firstIndex = exerciseIndex - _displaySecuritiesNumber / 2;
                        int lastIndex = exerciseIndex + _displaySecuritiesNumber / 2 - 1;
                        if (_displaySecuritiesNumber % 2 == 1)
                        {
                            firstIndex--;
                        }

                        // A window past either end is shifted back inside; for example, index 0
                        // with N = 4 becomes indices 0 to 3.
                        if (firstIndex < 0)
                        {
                            lastIndex -= firstIndex;
                            firstIndex = 0;
                            if (lastIndex > exercisePriceList.Count - 1)
                            {
                                lastIndex = exercisePriceList.Count - 1;
                            }
                        }

                        if (lastIndex > exercisePriceList.Count - 1)
                        {
                            int backNumber = lastIndex - exercisePriceList.Count + 1;
                            lastIndex = exercisePriceList.Count - 1;
                            firstIndex -= backNumber;
                            if (firstIndex < 0)
                            {
                                firstIndex = 0;
                            }
                        }

                        // The outputs are appended to, and the call and put maps receive the first
                        // security whose strike text equals each kept strike.
                        for (int exerciseListIndex = firstIndex; exerciseListIndex <= lastIndex; exerciseListIndex++)
                        {
                            outExerciseList.Add(exerciseList[exerciseListIndex]);
                        }

                        foreach (string price in outExerciseList)
                        {
                            var callValue =
                                callExercisePriceDic.FirstOrDefault(x => (x.Value == price));
                            if (callValue.Key != null)
                            {
                                outCallExercisePriceDic.Add(callValue.Key, callValue.Value);
                            }

                            var putValue =
                                putExercisePriceDic.FirstOrDefault(x => (x.Value == price));
                            if (putValue.Key != null)
                            {
                                outPutExercisePriceDic.Add(putValue.Key, putValue.Value);
                            }
                        }
                    }

                    break;

                case OptionFilterType.VolumeTop5:
                    GetMatchedKeyValuePair(false, key, _optionType, 5, lastPrice,
                        callExercisePriceDic, putExercisePriceDic, _callVolumeDic, _putVolumeDic,
                        QuoteFields.transaction_volume,
                        ref outExerciseList, ref outCallExercisePriceDic, ref outPutExercisePriceDic);
                    break;

                case OptionFilterType.PositionTop5:
                    GetMatchedKeyValuePair(false, key, _optionType, 5, lastPrice,
                        callExercisePriceDic, putExercisePriceDic, _callPostionDic, _putPostionDic,
                        QuoteFields.position,
                        ref outExerciseList, ref outCallExercisePriceDic, ref outPutExercisePriceDic);
                    break;
                case OptionFilterType.RiseTop5:
                    GetMatchedKeyValuePair(false, key, _optionType, 5, lastPrice, callExercisePriceDic,
                        putExercisePriceDic, _callRiseFallDic, _putRiseFallDic,
                        QuoteFields.rise_percentage,
                        ref outExerciseList, ref outCallExercisePriceDic, ref outPutExercisePriceDic);
                    break;
                case OptionFilterType.FallTop5:
                    // Only the fall ranking passes true, sorting the rise/fall values ascending.
                    GetMatchedKeyValuePair(true, key, _optionType, 5, lastPrice, callExercisePriceDic,
                        putExercisePriceDic, _callRiseFallDic, _putRiseFallDic,
                        QuoteFields.rise_percentage,
                        ref outExerciseList, ref outCallExercisePriceDic, ref outPutExercisePriceDic);
                    break;
                case OptionFilterType.VolatilityTop5:
                    GetMatchedKeyValuePair(false, key, _optionType, 5, lastPrice, callExercisePriceDic,
                        putExercisePriceDic, _callVolatilityDic, _putVolatilityDic,
                        QuoteFields.implied_volatility,
                        ref outExerciseList, ref outCallExercisePriceDic, ref outPutExercisePriceDic);
                    break;
            }

            return true;
        }

        /// <summary>
        /// In PriceDiff mode the per-month data is replaced by values read for the group securities
        /// from the put grid of the selected month, looked up with its expire date. A missing
        /// selected button, grid, expire date or put grid leaves both maps empty. Other modes pass
        /// the stored dictionaries through.
        /// </summary>
        protected override void GetMatchedKeyValuePair(bool isAscent, string key, OptionType optionType,
            int filterNum,
            double lastPrice,
            Dictionary<Security, string> callFilterData, Dictionary<Security, string> putFilterData,
            IDictionary<string, Dictionary<Security, double>> callDataDic,
            IDictionary<string, Dictionary<Security, double>> putDataDic,
            QuoteField quoteField, ref List<string> exerciseList,
            ref Dictionary<Security, string> callExercisePriceDic,
            ref Dictionary<Security, string> putExercisePriceDic)
        {
            if (CurrentOptionStrategyTradeMode == OptionStrategyTradeMode.PriceDiff)
            {
                IDictionary<string, Dictionary<Security, double>>
                    newCallDataDic = new Dictionary<string, Dictionary<Security, double>>();
                IDictionary<string, Dictionary<Security, double>>
                    newPutDataDic = new Dictionary<string, Dictionary<Security, double>>();

                Dictionary<Security, double> callSecurityValueDic = new Dictionary<Security, double>();
                Dictionary<Security, double> putSecurityValueDic = new Dictionary<Security, double>();
                _optionStrategy.GetOperates();
                var allOptionBtnList = AllOptionBtnList.Where(model => model.IsSelected);
                var curOptionBtn = allOptionBtnList.FirstOrDefault(x => x.IsSelected);
                if (curOptionBtn != null && _optionGridCtl != null &&
                    _expireDateDic.TryGetValue(key, out int expireDate))
                {
                    var putOptionSecurityGridCtl = _optionGridCtl.GetPutOptionCtl(curOptionBtn.Security,
                        curOptionBtn.DisplayText, curOptionBtn.IsSerial, expireDate);
                    if (putOptionSecurityGridCtl != null)
                    {
                        var callSecurityList = callFilterData.Keys.ToList();
                        callSecurityValueDic = putOptionSecurityGridCtl
                            .GetSecurityFieldValueDic(callSecurityList, quoteField).ToDictionary(
                                keySelector: pair => pair.Key,
                                elementSelector: pair => pair.Value.ValueAsDouble()
                            );

                        var putSecurityList = putFilterData.Keys.ToList();
                        putSecurityValueDic = putOptionSecurityGridCtl
                            .GetSecurityFieldValueDic(putSecurityList, quoteField).ToDictionary(
                                keySelector: pair => pair.Key,
                                elementSelector: pair => pair.Value.ValueAsDouble()
                            );
                    }
                }

                newCallDataDic[key] = callSecurityValueDic;
                newPutDataDic[key] = putSecurityValueDic;
                base.GetMatchedKeyValuePair(
                    isAscent, key, optionType, filterNum, lastPrice,
                    callFilterData, putFilterData, newCallDataDic, newPutDataDic, quoteField,
                    ref exerciseList,
                    ref callExercisePriceDic, ref putExercisePriceDic);
            }
            else
            {
                base.GetMatchedKeyValuePair(
                    isAscent, key, optionType, filterNum, lastPrice,
                    callFilterData, putFilterData, callDataDic, putDataDic, quoteField,
                    ref exerciseList,
                    ref callExercisePriceDic, ref putExercisePriceDic);
            }
        }

        /// <summary>
        /// In PriceDiff mode the maps come from GetGroupExercisePriceList. For in or out of the
        /// money, a group whose parsed strike is on the required side of lastPrice keeps its
        /// security. Others are re-keyed under a new Security built from the group key in
        /// Markets.BasicForeignExchange with isUnsurpport true. Groups whose strike does not parse
        /// are dropped. For example, with lastPrice 2.65 and in the money, a call group at 2.6
        /// keeps its security and one at 2.7 is flagged.
        /// </summary>
        protected override void GetOptionTypeData(string key, double lastPrice, OptionType optionType,
            out Dictionary<Security, string> callExercisePriceDic,
            out Dictionary<Security, string> putExercisePriceDic)
        {
            if (CurrentOptionStrategyTradeMode == OptionStrategyTradeMode.PriceDiff)
            {
                GetGroupExercisePriceList(key, _optionStrategy.LegCount, PriceDiffFilterBtn.SelectedNumber,
                    _config.OrderAscending,
                    out callExercisePriceDic, out putExercisePriceDic);
                if (optionType != OptionType.All)
                {
                    var callData =
                        new Dictionary<Security, string>();
                    var putData =
                        new Dictionary<Security, string>();

                    switch (optionType)
                    {
                        case OptionType.InOfMoney:
                            foreach (var call in callExercisePriceDic)
                            {
                                if (OptionCommon.GetExercisePrice(call.Value, out var exercisePrice, "F0"))
                                {
                                    if (exercisePrice < lastPrice)
                                        callData.Add(call.Key, call.Value);
                                    else
                                        callData[new Security(Markets.BasicForeignExchange, call.Value.ToString())
                                        {
                                            isUnsurpport = true
                                        }] = call.Value;
                                }
                            }

                            foreach (var put in putExercisePriceDic)
                            {
                                if (OptionCommon.GetExercisePrice(put.Value, out var exercisePrice, "F0"))
                                {
                                    if (exercisePrice > lastPrice)
                                        putData.Add(put.Key, put.Value);
                                    else
                                        putData[new Security(Markets.BasicForeignExchange, put.Value.ToString())
                                        {
                                            isUnsurpport = true
                                        }] = put.Value;
                                }
                            }

                            break;
                        case OptionType.OutOfMoney:
                            foreach (var call in callExercisePriceDic)
                            {
                                if (OptionCommon.GetExercisePrice(call.Value, out var exercisePrice, "F0"))
                                {
                                    if (exercisePrice > lastPrice)
                                        callData.Add(call.Key, call.Value);
                                    else
                                        callData[new Security(Markets.BasicForeignExchange, call.Value.ToString())
                                        {
                                            isUnsurpport = true
                                        }] = call.Value;
                                }
                            }

                            foreach (var put in putExercisePriceDic)
                            {
                                if (OptionCommon.GetExercisePrice(put.Value, out var exercisePrice, "F0"))
                                {
                                    if (exercisePrice < lastPrice)
                                        putData.Add(put.Key, put.Value);
                                    else
                                        putData[new Security(Markets.BasicForeignExchange, put.Value.ToString())
                                        {
                                            isUnsurpport = true
                                        }] = put.Value;
                                }
                            }

                            break;
                    }

                    callExercisePriceDic = callData;
                    putExercisePriceDic = putData;
                }
            }
            else
            {
                base.GetOptionTypeData(key, lastPrice, optionType,
                    out callExercisePriceDic, out putExercisePriceDic);
            }
        }

        /// <summary>
        /// Each start index collects strikes forward, skipping any that do not differ from the last
        /// collected one by exactly exercisePriceDiff after rounding to 6 places, until groupCount
        /// are found. For example, strikes [2.5, 2.55, 2.6], two legs and a diff of 0.05 give
        /// "2.5/2.55" and "2.55/2.6". A diff of 0.1 gives only "2.5/2.6", since the start at 2.55
        /// finds no partner. Results are cached per cacheKey, and the count is set from cached
        /// results as well.
        /// </summary>
        private void GetGroupExercisePriceList(string key, int groupCount,
            double exercisePriceDiff, bool isAscend,
            out Dictionary<Security, string> callDataDic, out Dictionary<Security, string> putDataDic)
        {
            var exercisePriceList = _exercisePriceDic[key];
            callDataDic = _callExercisePriceDic[key];
            putDataDic = _putExercisePriceDic[key];

            var exerciseKeys = new List<string>();
            var cacheKey = $"{key}_{_optionStrategy.StrategyName}_{exercisePriceDiff}_{isAscend}";
            if (_exerciseGroupKeysDic.ContainsKey(cacheKey) && _callGroupExercisePriceDic.ContainsKey(cacheKey) &&
                _putGroupExercisePriceDic.ContainsKey(cacheKey))
            {
                callDataDic = _callGroupExercisePriceDic[cacheKey];
                putDataDic = _putGroupExercisePriceDic[cacheKey];
                exerciseKeys = _exerciseGroupKeysDic[cacheKey];
            }
            else
            {
                var newCallDataDic = new Dictionary<Security, string>();
                var newPutDataDic = new Dictionary<Security, string>();


                // A group cannot start fewer than groupCount strikes before the end, so there are
                // Count − groupCount + 1 start indices.
                for (var index = 0; index < exercisePriceList.Count - groupCount + 1; index++)
                {
                    var securityList = new List<Security>();
                    var priceList = new List<double>();
                    string exerciseKey = string.Empty;

                    var leftCount = groupCount;
                    for (int i = index; i < exercisePriceList.Count; i++)
                    {
                        if (leftCount < 1)
                        {
                            break;
                        }

                        var exercisePriceDouble =
                            OptionCommon.GetExercisePrice(exercisePriceList[i], out _);
                        if (priceList.Any())
                        {
                            if (Math.Round(Math.Abs(exercisePriceDouble - priceList.Last()), 6) !=
                                exercisePriceDiff)
                            {
                                continue;
                            }
                            else
                            {
                                priceList.Add(exercisePriceDouble);
                            }
                        }
                        else
                        {
                            priceList.Add(exercisePriceDouble);
                        }

                        leftCount--;
                    }

                    if (leftCount == 0)
                    {
                        priceList = priceList.OrderBy(x => x).ToList();
                        foreach (double price in priceList)
                        {
                            if (exerciseKey.Length == 0)
                            {
                                exerciseKey += $"{price}";
                            }
                            else
                            {
                                exerciseKey += $"{GroupSeparator}{price}";
                            }
                        }

                        exerciseKeys.Add(exerciseKey);


                        // Leg i takes a call or a put according to the strategy's CallOrPut form
                        // at position i. It is found by comparing the strike's ToString() text
                        // with the stored strike strings, so legs whose texts differ are left out
                        // of securityList.
                        foreach (var priceStr in priceList)
                        {
                            var priceIndex = priceList.IndexOf(priceStr);
                            if (priceIndex < _optionStrategy.OptionLegsFormDic[OptionLegsFormType.CallOrPut]
                                    .Count)
                            {
                                var security =
                                    (bool)_optionStrategy.OptionLegsFormDic[OptionLegsFormType.CallOrPut][
                                        priceIndex]
                                        ? callDataDic.FirstOrDefault(item => item.Value.Equals(priceStr.ToString()))
                                            .Key
                                        : putDataDic.FirstOrDefault(item => item.Value.Equals(priceStr.ToString()))
                                            .Key;
                                if (Security.IsGood(security))
                                    securityList.Add(security);
                            }
                        }

                        var arbitrageSecurity =
                            OptionStrategySecurityHelper.GetOptionGroupSecurity(securityList, _optionStrategy);

                        // The combined security goes into the call or the put map, as
                        // GroupSecurityIsCall says, keyed by the group key; UpdateCallPutMode
                        // locks the call/put filter to the same side.
                        if (_optionStrategy.GroupSecurityIsCall)
                        {
                            newCallDataDic[arbitrageSecurity] = exerciseKey;
                        }
                        else
                        {
                            newPutDataDic[arbitrageSecurity] = exerciseKey;
                        }
                    }
                }

                _exerciseGroupKeysDic[cacheKey] = exerciseKeys;
                _putGroupExercisePriceDic[cacheKey] = newPutDataDic;
                _callGroupExercisePriceDic[cacheKey] = newCallDataDic;

                callDataDic = newCallDataDic;
                putDataDic = newPutDataDic;
            }

            _conformPriceDiffCount = (uint)exerciseKeys.Count;
        }

        /// <summary>
        /// 处理套利搜索下，品种当月的认购认沽显示内容
        /// </summary>
        private void UpdateCallPutMode()
        {
            // Calendar spreads and straddles force the in/out filter to ALL and disable it.
            if (_optionStrategy.StrategyType == OptionStrategyType.CalendarSpreadStrategy ||
                _optionStrategy.StrategyType == OptionStrategyType.StraddleStrategy)
            {
                foreach (OptionButtonModel inOrOutModel in InOrOutMoneyList)
                {
                    if (inOrOutModel.DisplayText == ALL)
                    {
                        inOrOutModel.IsSelected = true;
                        OptionDataModel.SelectedInOrOutMoney = inOrOutModel.DisplayText;
                        SetInOrOutMoney(ALL);
                        SaveOptionConfig();
                    }
                    else
                    {
                        inOrOutModel.IsSelected = false;
                    }
                }

                InOrOutMoneyIC.IsEnabled = false;
            }
            else
            {
                InOrOutMoneyIC.IsEnabled = true;
            }

            OptionButtonModel selectEdModel =
                CallOrPutList.Where(c => c.IsSelected).FirstOrDefault();

            // Strategies with all call legs, or PriceDiff with a call group security, lock the
            // filter to CALL. Switching through the handler reloads; an existing CALL selection
            // just reloads. Puts follow the same rule.
            if (_optionStrategy.IsFullCallLegs ||
                (CurrentOptionStrategyTradeMode == OptionStrategyTradeMode.PriceDiff &&
                 _optionStrategy.GroupSecurityIsCall))
            {
                CallOrPutIC.IsEnabled = false;
                if (selectEdModel == null || selectEdModel.DisplayText != CALL)
                {
                    CallOrPutSelectionChangedHandler(CALL);
                }
                else
                {
                    ResetGridDataAsync();
                }
            }
            else if (_optionStrategy.IsFullPutLegs ||
                     (CurrentOptionStrategyTradeMode == OptionStrategyTradeMode.PriceDiff &&
                      !_optionStrategy.GroupSecurityIsCall))
            {
                CallOrPutIC.IsEnabled = false;
                if (selectEdModel == null || selectEdModel.DisplayText != PUT)
                {
                    CallOrPutSelectionChangedHandler(PUT);
                }
                else
                {
                    ResetGridDataAsync();
                }
            }
            else
            {
                // Mixed strategies allow the call/put choice only for vertical spread and normal
                // strategies, and move the selection to ALL. An existing ALL selection is
                // re-applied only for calendar spreads and straddles, which is what reloads their
                // grids.
                if (_optionStrategy.StrategyType == OptionStrategyType.VerticalSpreadedOptionsStrategy ||
                    _optionStrategy.StrategyType == OptionStrategyType.NormalOptionsStrategy)
                {
                    CallOrPutIC.IsEnabled = true;
                }
                else
                {
                    CallOrPutIC.IsEnabled = false;
                }

                //最后更改下期权和增减期权的认购认沽预期显示效果
                //或者目前是跨式,且认购认沽的"全部"显示的备选框
                if (selectEdModel == null || selectEdModel.DisplayText != ALL)
                {
                    CallOrPutSelectionChangedHandler(ALL);
                }

                if (selectEdModel != null && selectEdModel.DisplayText == ALL)
                {
                    if (_optionStrategy.StrategyType == OptionStrategyType.CalendarSpreadStrategy ||
                        _optionStrategy.StrategyType == OptionStrategyType.StraddleStrategy)
                    {
                        CallOrPutSelectionChangedHandler(ALL);
                    }
                }
            }
        }

        /// <summary>
        /// In PriceDiff mode, and for calendar spreads and straddles, the top-5 filters are
        /// disabled. If one was selected, it is dropped and the number filter takes over, with the
        /// saved count when positive and all otherwise. Other months are always marked for reload.
        /// In any other case all filters are enabled again.
        /// </summary>
        private void UpdateFilterBtnEnable()
        {
            if (CurrentOptionStrategyTradeMode == OptionStrategyTradeMode.PriceDiff ||
                _optionStrategy.StrategyType == OptionStrategyType.CalendarSpreadStrategy ||
                _optionStrategy.StrategyType == OptionStrategyType.StraddleStrategy)
            {
                bool isChanged = false;
                foreach (OptionButtonModel filterModel in FilterList)
                {
                    filterModel.IsEnabled = false;
                    if (filterModel.IsSelected)
                    {
                        filterModel.IsSelected = false;
                        isChanged = true;
                    }
                }

                if (isChanged)
                {
                    NumberFilterBtn.IsSelected = true;
                    if (OptionDataModel.SelectedNumber > 0)
                    {
                        SetNumberFilter(OptionDataFilterBaseCtl.Number);
                    }
                    else
                    {
                        SetNumberFilter(OptionDataFilterBaseCtl.ALLNUMBER);
                    }
                }

                OnFilterChanged();
            }
            else
            {
                foreach (OptionButtonModel filterModel in FilterList)
                {
                    filterModel.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Replaces the config with the parsed model. A DIY analysis-only board always opens on the
        /// analysis tab whatever the JSON holds.
        /// </summary>
        public void SetConfigJson(string json)
        {
            _config = this.GetModelWithConfigJson<OptionDataBoardConfigModel>(json);
            if (_isDiy && _isOnlyAnalysis)
            {
                OptionDataModel.SelectedTabPage = OptionCommon.QQFX;
            }
        }

        /// <summary>
        /// Each call appends a new set of buttons to the three lists, so the lists grow on every
        /// call. The analysis tab or an analysis-only board shows the web area and tells the grid
        /// to keep requesting while invisible. Saved choices are restored button by button, and the
        /// number filter shows the saved count when it is positive.
        /// </summary>
        public void InitViewData()
        {
            if (OptionDataModel.SelectedTabPage == OptionCommon.QQFX || _isOnlyAnalysis)
            {
                ThridRow.Height = new GridLength(0);
                ContentBorder.Visibility = Visibility.Collapsed;
                WebOwnerBorder.Visibility = Visibility.Visible;
                UpCollapseIcon.Visibility = Visibility.Collapsed;

                if (_optionGridCtl != null)
                {
                    _optionGridCtl.UpdateAllSecurityGridsShouldRequestWhenInvisible(true);
                }
            }

            CallOrPutList.Add(new OptionButtonModel() { DisplayText = ALL });
            CallOrPutList.Add(new OptionButtonModel() { DisplayText = CALL });
            CallOrPutList.Add(new OptionButtonModel() { DisplayText = PUT });
            foreach (OptionButtonModel model in CallOrPutList)
            {
                if (model.DisplayText == OptionDataModel.SelectedCallOrPut)
                {
                    model.IsSelected = true;
                    SetCallOrPutOption(OptionDataModel.SelectedCallOrPut);
                    break;
                }
            }

            InOrOutMoneyList.Add(new OptionButtonModel() { DisplayText = ALL });
            InOrOutMoneyList.Add(new OptionButtonModel() { DisplayText = INMONEY });
            InOrOutMoneyList.Add(new OptionButtonModel() { DisplayText = OUTMONEY });
            foreach (OptionButtonModel model in InOrOutMoneyList)
            {
                if (model.DisplayText == OptionDataModel.SelectedInOrOutMoney)
                {
                    model.IsSelected = true;
                    SetInOrOutMoney(OptionDataModel.SelectedInOrOutMoney);
                    break;
                }
            }

            FilterList.Add(new OptionButtonModel() { DisplayText = CJLQ5 });
            FilterList.Add(new OptionButtonModel() { DisplayText = CCLQ5 });
            FilterList.Add(new OptionButtonModel() { DisplayText = ZFQ5 });
            FilterList.Add(new OptionButtonModel() { DisplayText = DFQ5 });
            FilterList.Add(new OptionButtonModel() { DisplayText = YHBDLQ5 });
            if (OptionDataModel.SelectedNumber > 0)
            {
                NumberFilterBtn.SelectedText = OptionDataModel.SelectedNumber.ToString();
                BratenorControl.SendActionInPage(OptionPageActionId, BratenorKeyInput.NoneKey,
                    BratenorMouseInput.LeftButtonDown,
                    "合约数量", $"{OptionDataModel.SelectedNumber}个");
            }
            else
            {
                NumberFilterBtn.SelectedText = OptionDataFilterBaseCtl.ALLNUMBER;
            }

            // An ALLNUMBER or Number type selects the number filter; any other saved type selects
            // the matching top-5 button, and none is selected when nothing matches.
            if (OptionDataModel.SelectedNumberType == ALLNUMBER)
            {
                NumberFilterBtn.SelectedText = OptionDataFilterBaseCtl.ALLNUMBER;
                NumberFilterBtn.IsSelected = true;
                SetNumberFilter(ALLNUMBER);
            }
            else if (OptionDataModel.SelectedNumberType == OptionDataFilterBaseCtl.Number)
            {
                NumberFilterBtn.IsSelected = true;
                _displaySecuritiesNumber = OptionDataModel.SelectedNumber;
                SetNumberFilter(OptionDataFilterBaseCtl.Number);
            }
            else
            {
                foreach (OptionButtonModel model in FilterList)
                {
                    if (model.DisplayText == OptionDataModel.SelectedNumberType)
                    {
                        model.IsSelected = true;
                        SetNumberFilter(OptionDataModel.SelectedNumberType);
                        break;
                    }
                }
            }

            PriceDiffFilterBtn.SelectedText = "默认价差";
            if (_config != null && _optionGridCtl != null)
            {
                _optionGridCtl.SortOrderAscending = _config.OrderAscending;
            }
        }

        /// <summary>
        /// Only writes the kind and month of the given futures security into the config and saves
        /// it, with a serial month stored with the SerialEn suffix. It reloads nothing; nothing
        /// changes when no option kind matches the security.
        /// </summary>
        public void ChangePageShowTabAsync(Security newSecurity, bool isSerial)
        {
            if (_config != null)
            {
                var selectedOption = OptionCommon.GetFutureOptionKind(newSecurity);
                if (selectedOption != null && !string.IsNullOrEmpty(selectedOption.market_code)
                                           && !string.IsNullOrEmpty(selectedOption.display_name))
                {
                    string displayText =
                        OptionCommon.GetMonthFromCode(newSecurity.Code.ToString());
                    OptionDataModel.SelectedMarketName = selectedOption.market_code;
                    OptionDataModel.SelectedOptionName = selectedOption.display_name;
                    OptionDataModel.SelectedOptionMonth = isSerial
                        ? displayText + "_" + OptionCommon.SerialEn
                        : displayText;
                    SaveOptionConfig();
                }
            }
        }

        /// <summary>
        /// Applies a selection from a linked control with linking suppressed so it is not sent
        /// back. For the same kind, flat buttons are tried first, then folded ones matched by
        /// ComboboxText, "display(extra)" or just the display text. For another kind, the target is
        /// saved and the page refreshed, and the month buttons pick the saved month as they are
        /// rebuilt.
        /// </summary>
        public async Task SetSelectionKindAndMonthAsync(string marketCode, string kindName, string displayText,
            string extraText,
            Security selectedSecurity)
        {
            if (_selectedOption == null || _config == null)
            {
                return;
            }

            _needlinkOtherCtl = false;
            if (_selectedOption.market_code == marketCode && _selectedOption.display_name == kindName)
            {
                if (!await SetSelectionMonthAsync(displayText, extraText, selectedSecurity))
                {
                    string selectedBtnText;
                    if (!string.IsNullOrEmpty(extraText))
                    {
                        selectedBtnText = displayText + "(" + extraText + ")";
                    }
                    else
                    {
                        selectedBtnText = displayText ?? "";
                    }

                    foreach (var btnModel in FoldOptionBtnList)
                    {
                        if (btnModel.ComboboxText == selectedBtnText)
                        {
                            btnModel.IsSelected = true;
                            FoldMonthCbb.SelectedItem = btnModel;
                            SetFoldSelectedMonth(btnModel);
                        }
                        else
                        {
                            btnModel.IsSelected = false;
                        }
                    }
                }
            }
            else
            {
                OptionDataModel.SelectedMarketName = marketCode;
                OptionDataModel.SelectedOptionName = kindName;
                OptionDataModel.SelectedOptionMonth = extraText == OptionCommon.SerialText
                    ? displayText + "_" + OptionCommon.SerialEn
                    : displayText;
                SaveOptionConfig();
                await RefreshPageAsync();
            }
        }

        /// <summary>
        /// Restores the grid view and the collapse state OpenQQFXWebPage remembered. When the down
        /// icon was showing, the third row keeps its zero height. The grid stops requesting while
        /// invisible.
        /// </summary>
        public void SetQQHQSelected()
        {
            ContentBorder.Visibility = Visibility.Visible;
            WebOwnerBorder.Visibility = Visibility.Collapsed;
            if (_lastUpIconVisible)
            {
                ThridRow.Height = new GridLength(RowHeight);
                UpCollapseIcon.Visibility = Visibility.Visible;
                DownCollapseIcon.Visibility = Visibility.Collapsed;
            }
            else
            {
                UpCollapseIcon.Visibility = Visibility.Collapsed;
                DownCollapseIcon.Visibility = Visibility.Visible;
            }

            OptionDataModel.SelectedTabPage = OptionCommon.QQHQ;
            if (_optionGridCtl != null)
            {
                _optionGridCtl.UpdateAllSecurityGridsShouldRequestWhenInvisible(false);
            }

            SaveOptionConfig();
            BratenorControl.SendActionInPage(OptionPageActionId, BratenorKeyInput.NoneKey,
                BratenorMouseInput.LeftButtonDown, "期权行情");
        }

        /// <summary>
        /// Data is refreshed, throttled as in UpdateAllData, before the page opens so its callbacks
        /// see current dictionaries; the tab is saved afterwards.
        /// </summary>
        public async Task SetQQFXSelectedAsync()
        {
            await UpdateAllData(false);

            OpenQQFXWebPage();

            OptionDataModel.SelectedTabPage = OptionCommon.QQFX;
            if (_optionGridCtl != null)
            {
                _optionGridCtl.UpdateAllSecurityGridsShouldRequestWhenInvisible(true);
            }

            SaveOptionConfig();
            BratenorControl.SendActionInPage(OptionPageActionId, BratenorKeyInput.NoneKey,
                BratenorMouseInput.LeftButtonDown, OptionCommon.QQFX);
        }

        /// <summary>
        /// Stores the tab and makes the grid keep requesting while invisible only on the analysis
        /// tab.
        /// </summary>
        public void SetSelectedTabPage(string pageName)
        {
            OptionDataModel.SelectedTabPage = pageName;
            if (_optionGridCtl != null)
            {
                _optionGridCtl.UpdateAllSecurityGridsShouldRequestWhenInvisible(pageName == OptionCommon.QQFX);
            }

            SaveOptionConfig();
        }

        public string GetSelectedTabPage()
        {
            return OptionDataModel.SelectedTabPage;
        }

        /// <summary>
        /// With no security given, SYYF returns the first month button's security (index 1, so at
        /// least one month button is needed) and an empty key. Otherwise it returns the selected
        /// button's security and its key. A given security is left unchanged, and the key comes
        /// from the selected button unless SYYF is saved. The month is parsed as an integer first,
        /// so "06" becomes "6" in the key, and a text that does not parse leaves the key empty.
        /// </summary>
        public string GetSelectedFuturesSecurityKey(ref Security setSecurity)
        {
            string key = String.Empty;
            string selectedMonth = OptionDataModel.SelectedOptionMonth;
            if (setSecurity == null || setSecurity == Security.BadSecurity)
            {
                if (selectedMonth == SYYF)
                {
                    setSecurity = AllOptionBtnList[1].Security;
                }
                else
                {
                    foreach (OptionButtonModel model in AllOptionBtnList)
                    {
                        if (model.IsSelected)
                        {
                            setSecurity = model.Security;
                            if (int.TryParse(model.DisplayText, out int month))
                            {
                                key = OptionCommon.GetSecuirtyKey(setSecurity, month.ToString(),
                                    model.ExtraText == OptionCommon.SerialText);
                            }

                            break;
                        }
                    }
                }
            }
            else
            {
                if (selectedMonth != SYYF)
                {
                    foreach (OptionButtonModel model in AllOptionBtnList)
                    {
                        if (model.IsSelected)
                        {
                            if (int.TryParse(model.DisplayText, out int month))
                            {
                                key = OptionCommon.GetSecuirtyKey(model.Security, month.ToString(),
                                    model.ExtraText == OptionCommon.SerialText);
                            }

                            break;
                        }
                    }
                }
            }

            return key;
        }

        /// <summary>
        /// Answers only on the analysis tab, or with SYYF saved and no visible months; otherwise it
        /// returns BadSecurity. It picks the first call, or the first put when the grid shows only
        /// puts, from the first month for SYYF or an empty key, or from the given month.
        /// </summary>
        public Security GetSelectedOptionSecurity(string key)
        {
            Security querySecurity = Security.BadSecurity;
            if (_optionGridCtl == null)
            {
                return querySecurity;
            }

            if (OptionDataModel.SelectedTabPage == OptionCommon.QQFX ||
                (OptionDataModel.SelectedOptionMonth == SYYF && _optionGridCtl.VisibleMonths.Count == 0))
            {
                if (_callExercisePriceDic.Count > 0)
                {
                    if (OptionDataModel.SelectedOptionMonth == SYYF || String.IsNullOrEmpty(key))
                    {
                        if (_optionGridCtl.OptionKind != OptionKindType.Put)
                        {
                            querySecurity = _callExercisePriceDic.FirstOrDefault().Value.FirstOrDefault().Key;
                        }
                        else
                        {
                            querySecurity = _putExercisePriceDic.FirstOrDefault().Value.FirstOrDefault().Key;
                        }
                    }
                    else
                    {
                        if (_optionGridCtl.OptionKind != OptionKindType.Put)
                        {
                            if (_callExercisePriceDic.ContainsKey(key))
                            {
                                querySecurity = _callExercisePriceDic[key].FirstOrDefault().Key;
                            }
                        }
                        else
                        {
                            if (_putExercisePriceDic.ContainsKey(key))
                            {
                                querySecurity = _putExercisePriceDic[key].FirstOrDefault().Key;
                            }
                        }
                    }
                }
            }

            return querySecurity;
        }

        private void OnSelectTradeSecurity(OptionStrategy optionStrategy,
            List<OptionStrategySelectModel> selectModelList)

        {
            TradeSecuritySelectedChangedEvent?.Invoke(optionStrategy, selectModelList);
        }

        /// <summary>
        /// Simple mode switches to PriceDiff and advanced mode to ProactiveQuote through the
        /// setter, which clears legs and refreshes headers and filters.
        /// </summary>
        private void BtnMode_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender == BtnSimpleMode)
            {
                SimpleModeModel.IsSelected = true;
                AdvancedModeModel.IsSelected = false;
                CurrentOptionStrategyTradeMode = OptionStrategyTradeMode.PriceDiff;
                BratenorControl.SendActionInPage(OptionPageActionId, BratenorKeyInput.NoneKey,
                    BratenorMouseInput.LeftButtonDown, _optionStrategy.StrategyName, "简洁模式");
            }
            else
            {
                SimpleModeModel.IsSelected = false;
                AdvancedModeModel.IsSelected = true;
                CurrentOptionStrategyTradeMode = OptionStrategyTradeMode.ProactiveQuote;
                BratenorControl.SendActionInPage(OptionPageActionId, BratenorKeyInput.NoneKey,
                    BratenorMouseInput.LeftButtonDown, _optionStrategy.StrategyName, "专业模式");
            }
        }

        /// <summary>
        /// Created once by ShowBidAskCloumnTip inside the owner window's main grid and only
        /// collapsed afterwards.
        /// </summary>
        private HornTipContainer tipGrid = null;

        /// <summary>
        /// Returns early when the stored flag reads "True", compared without case. The tip is
        /// created once, spanning every row and column of the owner's main grid on top. It is
        /// placed at ApplicationIdle priority so layout is done: left edge at the content's x plus
        /// half its width minus 130, and 32 above it. For example, content at x 100 and 800 wide
        /// gives a left edge of 370. The flag is written after the try block even when showing
        /// fails.
        /// </summary>
        public void ShowBidAskCloumnTip()
        {
            try
            {
                var ownerWindow = this.GetOwnerWindow();
                if (ownerWindow == null || ownerWindow.MainWidget == null)
                {
                    return;
                }

                var contentGrid = ownerWindow.MainWidget.Child as Grid;

                if (TitleBarUserConfigManagement.instance.GetValue(TitleBarUserConfigManagement
                        .ShowOptionStrategyTip)
                    .ToLower()
                    .Equals("True".ToLower()))
                {
                    return;
                }

                if (tipGrid == null)
                {
                    var tipsPanel = new StackPanel() { Orientation = Orientation.Horizontal };
                    var txt = new TextBlock() { Text = "点击买价列/卖价列创建卖出/买入订单" };
                    txt.SetForegroundKey(BrushKeys.Gray9);
                    txt.SetFontSizeKey(FontKeys.Small);

                    var closeBtn = new WeldalioIcon("GeometryGroup.CloseBtn") { SizePattern = IconSizePattern.Size12 };
                    closeBtn.Cursor = Cursors.Hand;
                    closeBtn.Margin = new Thickness(5, 0, 0, 0);
                    closeBtn.MouseDown += OptionNewTabTipClose_MouseDown;

                    tipsPanel.Children.Add(txt);
                    tipsPanel.Children.Add(closeBtn);

                    tipGrid = new HornTipContainer(tipsPanel, 268,
                        new Thickness(110, 32, 0, 0), 3);
                    tipGrid.Visibility = Visibility.Collapsed;

                    var row = contentGrid.RowDefinitions.Count;
                    var column = contentGrid.ColumnDefinitions.Count;
                    contentGrid.AddChild(tipGrid, 0, column, 0, row);
                    Panel.SetZIndex(tipGrid, int.MaxValue);
                }

                this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    tipGrid.Visibility = Visibility.Visible;
                    //这里表格位置以Option页面和Ownerwindow的位置计算
                    var pt = ContentBorder.TranslatePoint(new Point(0, 0),
                        ownerWindow);
                    double movingDistance = ContentBorder.ActualWidth / 2 - 130;
                    tipGrid.Margin = new Thickness(
                        pt.X + movingDistance, pt.Y - 32, 0, 0);
                }));
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "OptionDataBoardCtl.ShowBidAskCloumnTip", "");
            }

            TitleBarUserConfigManagement.instance.SetValue(TitleBarUserConfigManagement.ShowOptionStrategyTip,
                "True");
        }

        /// <summary>
        /// Closing the tip writes the same flag, so it stays hidden in later sessions.
        /// </summary>
        private void OptionNewTabTipClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.tipGrid.Visibility = Visibility.Collapsed;
            TitleBarUserConfigManagement.instance.SetValue(TitleBarUserConfigManagement.ShowOptionStrategyTip,
                "True");
        }
    }
}
