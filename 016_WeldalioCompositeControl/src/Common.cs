/*
 * Holds the data pieces behind the option panel. A bindable button model keeps its combo text in
 * step with its display and extra text. A process-wide manager loads call/put and night-trading
 * facts for option securities and raises a refresh callback. A converter shows an element when
 * either of two bound visibilities is Visible. In the manager, BeginGetFilterDataTaskAsync starts
 * the load, GetSecuritiesFilterModelsAsync fills the shared dictionary, and
 * InitSecurityIsNightTradeInfoAsync then amends each entry in place. UpdateOptionRankPageAction is
 * its only outward signal.
 */
using Flight.Base;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Interface;
using Weldalio.Util;
using Jalsavan.Sdk;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// Bindable state for one option button. Every setter stores through OnPropertyChanged with its
    /// backing field, and the DisplayText and ExtraText setters also rewrite ComboboxText.
    /// </summary>
    public class OptionButtonModel : NotifyPropertyChanged
    {
        private string _displayText = string.Empty;
        private string _extraText = string.Empty;
        private string _comboboxText = string.Empty;
        private Security _security = Security.BadSecurity;
        private bool _isSeleceted = default;
        private bool _isMain = default;
        private bool _isSerial = default;
        private OptionKind _optionKind = default;
        private bool _isEnabled = true;

        public string DisplayText
        {
            get => _displayText;
            set
            {
                // Combines the incoming value with the stored extra text before storing the value.
                // For example, value "A" with extra "B" gives "A(B)", and with an empty extra it
                // gives "A", with null turned into empty. The order in which DisplayText and
                // ExtraText are assigned does not matter, since each setter combines its new value
                // with the other's stored one.
                if (!string.IsNullOrEmpty(_extraText))
                {
                    ComboboxText = $"{value}({_extraText})";
                }
                else
                {
                    ComboboxText = value ?? string.Empty;
                }

                OnPropertyChanged(value, ref _displayText);
            }
        }

        public string ExpireDateStr { get; set; } = string.Empty;

        public string ExtraText
        {
            get => _extraText;
            // Setting ExtraText to empty resets ComboboxText to the display text alone.
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    ComboboxText = $"{_displayText}({value})";
                }
                else
                {
                    ComboboxText = _displayText ?? string.Empty;
                }

                OnPropertyChanged(value, ref _extraText);
            }
        }

        /// <summary>
        /// In this file it is written only by the DisplayText and ExtraText setters. A direct
        /// assignment is replaced by the next change to either of them.
        /// </summary>
        public string ComboboxText
        {
            get => _comboboxText;
            set
            {
                OnPropertyChanged(value, ref _comboboxText);
            }
        }

        public Security Security
        {
            get => _security;
            set => OnPropertyChanged(value, ref _security);
        }

        public bool IsSelected
        {
            get => _isSeleceted;
            set
            {
                OnPropertyChanged(value, ref _isSeleceted);
            }
        }

        public bool IsMain
        {
            get => _isMain;
            set => OnPropertyChanged(value, ref _isMain);
        }

        public bool IsSerial
        {
            get => _isSerial;
            set => OnPropertyChanged(value, ref _isSerial);
        }

        public OptionKind OptionKind
        {
            get => _optionKind;
            set
            {
                OnPropertyChanged(value, ref _optionKind);
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                OnPropertyChanged(value, ref _isEnabled);
            }
        }
    }

    public class TemporaryButtonModel : OptionButtonModel
    {
        private string _key = string.Empty;

        public string Key
        {
            get => _key;
            set =>OnPropertyChanged(value, ref _key);
        }
    }

    public class OptionSecurityFilterModel
    {
        public OptionSecurityFilterModel(Market market, string optionType)
        {
            Market = market;
            OptionType = optionType;
        }
        public Market Market { get; set; }
        public string OptionType { get; set; }
        public bool IsNightTradeSecurity { get; set; } = true;
    }

    /// <summary>
    /// Singleton that maps each option security to its market, call/put flag and night-trading flag
    /// for readers of SecurityFilterModelDic, and signals them through UpdateOptionRankPageAction.
    /// </summary>
    public class OptionRankDataManager : IMarketChanged
    {
        /// <summary>
        /// Written by the background load and the night-trade pass while others read it, hence
        /// concurrent. Entries are keyed by security, and a later write for the same security
        /// replaces the entry.
        /// </summary>
        private ConcurrentDictionary<Security, OptionSecurityFilterModel> _securityFilterModelDic = new ConcurrentDictionary<Security, OptionSecurityFilterModel>();
        /// <summary>
        /// Day-session bounds compared against the server time of day. IsInNightTrade treats
        /// anything outside the open interval between them as night.
        /// </summary>
        private TimeSpan _beginTime = DateTime.Parse("08:30").TimeOfDay;
        private TimeSpan _endTime = DateTime.Parse("20:30").TimeOfDay;

        static OptionRankDataManager _optionRankDataManager = null;
        private object _taskLocker = new object();

        public Action UpdateOptionRankPageAction = null;
        Task _getOptionFilterModelsTask = null;

        private static readonly object _locker = new object();
        public static OptionRankDataManager Instance
        {
            get
            {
                // Double-checked locking. The outer null test skips the lock once the instance
                // exists, and the inner test stops two threads that both passed the first check
                // from creating two instances.
                if (_optionRankDataManager == null)
                {
                    lock (_locker)
                    {
                        if (_optionRankDataManager == null)
                        {
                            _optionRankDataManager = new OptionRankDataManager();
                        }
                    }
                }
                return _optionRankDataManager;
            }
        }

        public bool IsInNightTrade
        {
            get
            {
                var dateTimeNow = DateTimeService.ServerTime;
                var timeSpanNow = dateTimeNow.TimeOfDay;
                // Both bounds are exclusive, so 12:00 gives false, while 21:00, 07:00 and exactly
                // 08:30 or 20:30 give true.
                return !(_beginTime < timeSpanNow && timeSpanNow < _endTime);
            }
        }

        public ConcurrentDictionary<Security, OptionSecurityFilterModel> SecurityFilterModelDic
        {
            get { return _securityFilterModelDic; }
        }

        public void MarketChanged(string market)
        {
            // Only two-character codes are considered. The refresh is raised only when some
            // MarketKindDic value has the code at index 1 of its string form: "(AB)" matches code
            // "AB", while "AB…" (index 0) does not.
            if (market.Length != 2)
                return;
            bool hasMarket = false;
            foreach (var marketKindData in OptionCommon.MarketKindDic)
            {
                if (marketKindData.Value?.ToString()?.IndexOf(market) == 1)
                {
                    hasMarket = true;
                    break;
                }
            }
            if (!hasMarket)
                return;
            UpdateOptionRankPageAction?.Invoke();
        }

        /// <summary>
        /// A caller that finds no task creates it under the lock and returns without awaiting it.
        /// Callers that find the task await that same task. The field is never reset here, so the
        /// load runs once per process.
        /// </summary>
        public async Task BeginGetFilterDataTaskAsync()
        {
            if (_getOptionFilterModelsTask == null)
            {
                lock (_taskLocker)
                {
                    if (_getOptionFilterModelsTask == null)
                    {
                        _getOptionFilterModelsTask = Task.Run(async () =>
                        {
                            await GetSecuritiesFilterModelsAsync();
                        });
                    }
                }
            }
            else
            {
                await _getOptionFilterModelsTask;
            }
        }

        private async Task GetSecuritiesFilterModelsAsync()
        {
            // Requests the call/put flag field for the markets in OptionCommon.OptionRankMarkets,
            // with the 0 and -1 range arguments and no sort. It then wraps the reply to get a
            // security-to-fields map.
            var datas = new RealtimeReplyData(await DataCenterWrap.RequestMarketsSecurityListV2Async(OptionCommon.OptionRankMarkets, 0, -1,
                                                                                            QuoteFields.option_callput_flag, SortOrder.None).ConfigureAwait(false)).data;
            foreach (var data in datas)
            {
                var fieldValuePairs = data.Value;
                var security = data.Key;
                var market = security.Market;
                string callputFlag = string.Empty;
                // Securities without the flag are skipped, as are flag values other than "C" and
                // "P".
                if (fieldValuePairs.TryGetValue(QuoteFields.option_callput_flag, out object valueObj))
                {
                    callputFlag = valueObj.ToString();
                    if (callputFlag != "C" && callputFlag != "P")
                        continue;
                    var target = Security.BadSecurity;
                    // For Markets.SHOption securities the underlying is looked up, and an
                    // unresolved underlying drops the security. An underlying whose code without
                    // month equals ShangNengYuanCodeName is filed under OptionCommon.ShangNengYuan
                    // instead of the security's own market.
                    if (market == Markets.SHOption)
                    {
                        target = await OptionCommon.GetTargetSecurityAsync(security);
                        if (Security.IsNullOrBad(target))
                            continue;
                        var codeWidthoutMonth = OptionCommon.GetCodeWidthoutMonth(target.Code.ToString());
                        if (codeWidthoutMonth == OptionCommon.ShangNengYuanCodeName)
                        {
                            market = OptionCommon.ShangNengYuan;
                        }
                    }
                    // New entries start with IsNightTradeSecurity true until the night-trade pass
                    // overwrites it.
                    _securityFilterModelDic[security] = new OptionSecurityFilterModel(market, callputFlag);
                }
            }
            // The page is refreshed with the call/put data first. The night-trade pass is started
            // without awaiting, so its exceptions do not reach this method.
            UpdateOptionRankPageAction?.Invoke();
            _ = InitSecurityIsNightTradeInfoAsync();
        }

        /// <summary>
        /// Sets each entry's night flag from VarietyManager.VarietyInfos, keyed by "-" plus the
        /// type derived from the security's exchange code. Securities with no matching variety get
        /// false.
        /// </summary>
        private async Task InitSecurityIsNightTradeInfoAsync()
        {
            if (!_securityFilterModelDic.Any())
                return;
            foreach (var securityData in _securityFilterModelDic)
            {
                var security = securityData.Key;
                var securityModel = securityData.Value;
                var exchangeCode = QuerySupport.GetExchangeCode(security);
                var exchange = $"-{QuerySupport.GetTypeByOptionSymbol(exchangeCode)}";
                bool isInNightTrading = false;
                if (VarietyManager.VarietyInfos.TryGetValue(exchange, out var VarietyInfo))
                {
                    isInNightTrading = VarietyInfo.IsNightTrading;
                }
                securityModel.IsNightTradeSecurity = isInNightTrading;
            }
            // Refreshes again only when the server time is inside the night window; during the day
            // window the updated flags are not pushed by this method.
            if (IsInNightTrade)
            {
                UpdateOptionRankPageAction?.Invoke();
            }
        }
    }

    /// <summary>
    /// Returns Visible when either of the first two bound values parses as Visible, and Collapsed
    /// otherwise. Values beyond the second are ignored.
    /// </summary>
    internal class RedPointVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var defaultVisibility = Visibility.Collapsed;
            // With fewer than two values, or if either value fails to parse as a Visibility, the
            // result stays Collapsed.
            if (values == null || values.Length < 2)
            {
                return defaultVisibility;
            }
            if (Enum.TryParse<Visibility>(values[0].ToString(), out var redPointVisibility) &&
            Enum.TryParse<Visibility>(values[1].ToString(), out var defaultlabelVisibility))
            {
                if (redPointVisibility == Visibility.Visible ||
                    defaultlabelVisibility == Visibility.Visible)
                {
                    defaultVisibility = Visibility.Visible;
                }
            }
            return defaultVisibility;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion is one-way, so a TwoWay binding would throw here.
            throw new NotSupportedException();
        }
    }
}
