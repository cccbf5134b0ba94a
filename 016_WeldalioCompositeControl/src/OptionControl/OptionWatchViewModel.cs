/*
 * Holds a user's filter settings for an option watch board: a filter mode, three pairs of numeric
 * bounds typed as text, and four checkbox lists for exchanges, unusual-trade kinds, call/put and
 * in/out of the money. Each bound is edited as a string. Its setter runs IsValidateSuccess against
 * a fixed range and against the opposite bound's current numeric value, then stores both the text
 * and a parsed double used for filtering, or falls back to a default. Only the string forms and
 * the lists are serialized, so the numeric bounds are rebuilt by those setters on load, in the
 * order the properties arrive. The Get methods turn checked boxes into market objects or key lists
 * for callers.
 */
using Weldalio.CompositeControl.WatchAssist;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// String keys naming the six bounds and the three filter modes; the three Filter constants are
    /// the only values FilterKey accepts.
    /// </summary>
    public class OptionWatchBoardKey
    {
        /// <summary>
        /// 最小/大剩余日
        /// </summary>
        public const string MinLeftDays = "MinLeftDays";

        /// <summary>
        /// 最小/大剩余日
        /// </summary>
        public const string MaxLeftDays = "MaxLeftDays";

        /// <summary>
        /// 最小/大成交量
        /// </summary>
        public const string MinTradeVolume = "MinTradeVolume";

        /// <summary>
        /// 最小/大成交量
        /// </summary>
        public const string MaxTradeVolume = "MaxTradeVolume";

        /// <summary>
        /// 最小/大持仓量
        /// </summary>
        public const string MinPositionVolume = "MinPositionVolume";

        /// <summary>
        /// 最小/大持仓量
        /// </summary>
        public const string MaxPositionVolume = "MaxPositionVolume";

        /// <summary>
        /// 最小/大成交额
        /// </summary>
        public const string MinTradeAmount = "MinTradeAmount";

        /// <summary>
        /// 最小/大成交额
        /// </summary>
        public const string MaxTradeAmount = "MaxTradeAmount";

        /// <summary>
        /// 筛选方式
        /// </summary>
        public const string ExchangeFilter = "ExchangeFilter";

		/// <summary>
		/// 选约筛选
		/// </summary>
		public const string ContractFilter = "ContractFilter";

		/// <summary>
		/// 自选期权筛选
		/// </summary>
		public const string FavorListFilter = "FavorListFilter";
    }

    /// <summary>
    /// 自选期权筛选实体类
    /// </summary>
    public class OptionWatchViewModel : INotifyPropertyChanged
    {
        public string SecurityCode { get; set; } = string.Empty;

        /// <summary>
        /// A new instance starts in exchange filter mode.
        /// </summary>
        private string _filterKey = OptionWatchBoardKey.ExchangeFilter;
        /// <summary>
        /// 选择筛选方式
        /// </summary>
        public string FilterKey
        {
            get => _filterKey;
            set
            {
                // Any value other than the three filter-mode constants is dropped without raising
                // PropertyChanged, so the current mode stays.
                if (value == OptionWatchBoardKey.ExchangeFilter || value == OptionWatchBoardKey.FavorListFilter
                    || value == OptionWatchBoardKey.ContractFilter)
                {
                    OnPropertyChanged(value, ref _filterKey);
                }
            }
        }

        /// <summary>
        /// 分组名（界面radio使用）
        /// </summary>
        public string GroupName { get; }

        /// <summary>
        /// 最小剩余天数
        /// </summary>
        private string _minLeftDaysStr = "0";
        /// <summary>
        /// Text form of the minimum remaining days, limited to whole numbers 0..366 and not above
        /// MaxLeftDays. Example: with MaxLeftDays at 30, setting "40" fails the cross-check, so
        /// MinLeftDays becomes 0 and the text becomes "0". Setting "" passes validation but fails
        /// double.TryParse, so it lands in the empty branch below.
        /// </summary>
        public string MinLeftDaysStr
        {
            get => _minLeftDaysStr;
            set
            {
                if (IsValidateSuccess(value, 0, 366, MaxLeftDays) && double.TryParse(value, out var doubleValue))
                {
                    // 输入满足正整数，且大于等于minLimit，小于等于MaxLeftDays才让其赋值，正确通过
                    MinLeftDays = doubleValue;
                    OnPropertyChanged(value, ref _minLeftDaysStr);
                }
                else
                {
                    // Empty text means no lower bound: double.MinValue lets every item pass the
                    // minimum test.
                    if (string.IsNullOrEmpty(value))
                    {
                        // 为空表示最小值
                        MinLeftDays = double.MinValue;
                        OnPropertyChanged(string.Empty, ref _minLeftDaysStr);
                    }
                    else
                    {
                        // Other rejected text, such as letters, negatives or values outside
                        // 0..366, resets to the default 0 instead of clearing the box. If the text
                        // was already "0", no PropertyChanged is raised.
                        MinLeftDays = 0d;
                        OnPropertyChanged("0", ref _minLeftDaysStr);
                    }
                }
            }
        }
        /// <summary>
        /// 最小剩余天数
        /// </summary>
        [field: NonSerialized]
        [JsonIgnore]
        public double MinLeftDays { get; protected set; } = 0;

        /// <summary>
        /// The default upper bound equals the 366 limit, so a fresh instance admits every
        /// remaining-days value in range.
        /// </summary>
        private string _maxLeftDaysStr = "366";
        /// <summary>
        /// 最大剩余天数
        /// </summary>
        public string MaxLeftDaysStr
        {
            get => _maxLeftDaysStr;
            set
            {
                // This is checked against the current MinLeftDays, so the order in which the two
                // texts are set matters. Deserializing Min "300" and then Max "100" rejects the
                // max and resets it to "366".
                if (IsValidateSuccess(value, 0, 366, MinLeftDays, false) && double.TryParse(value, out var doubleValue))
                {
                    // 输入满足正整数，且大于等于MinLeftDays，小于等于maxLimit才让其赋值，正确通过
                    MaxLeftDays = doubleValue;
                    OnPropertyChanged(value, ref _maxLeftDaysStr);
                }
                else
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        // Empty text means there is no upper bound.
                        MaxLeftDays = double.MaxValue;
                        OnPropertyChanged(string.Empty, ref _maxLeftDaysStr);
                    }
                    else
                    {
                        // Rejected non-empty text restores the default 366.
                        MaxLeftDays = 366;
                        OnPropertyChanged("366", ref _maxLeftDaysStr);
                    }
                }
            }
        }
        /// <summary>
        /// 最大剩余天数
        /// </summary>
        [field: NonSerialized]
        [JsonIgnore]
        public double MaxLeftDays { get; protected set; } = 366;

        /// <summary>
        /// 最小成交量
        /// </summary>
        private string _minTradeVolumeStr = string.Empty;
        /// <summary>
        /// Unlike the days bounds, the volume and amount bounds start empty. Any rejected text, not
        /// only empty text, clears the box and removes the bound. Input must also fit an int,
        /// because IsValidateSuccess parses with int.TryParse, so "3000000000" is rejected.
        /// </summary>
        public string MinTradeVolumeStr
        {
            get => _minTradeVolumeStr;
            set
            {
                // The upper limit is double.MaxValue, so in practice only negativity, non-integer
                // text and the cross-check against MaxTradeVolume can reject a value.
                if (IsValidateSuccess(value, 0, double.MaxValue, MaxTradeVolume) && double.TryParse(value, out var doubleValue))
                {
                    // 输入满足正整数，且大于等于minLimit，小于等于MaxTradeVolume才让其赋值，正确通过
                    MinTradeVolume = doubleValue;
                    OnPropertyChanged(value, ref _minTradeVolumeStr);
                }
                else
                {
                    // 为空表示最小值
                    MinTradeVolume = double.MinValue;
                    OnPropertyChanged(string.Empty, ref _minTradeVolumeStr);
                }
            }
        }
        /// <summary>
        /// 最小成交量
        /// </summary>
        [field: NonSerialized]
        [JsonIgnore]
        public double MinTradeVolume { get; protected set; } = double.MinValue;

        /// <summary>
        /// 最大成交量
        /// </summary>
        private string _maxTradeVolumeStr = string.Empty;
        public string MaxTradeVolumeStr
        {
            get => _maxTradeVolumeStr;
            set
            {
                // Validated as a maximum: the value must be no smaller than the current
                // MinTradeVolume. Equal values pass.
                if (IsValidateSuccess(value, 0, double.MaxValue, MinTradeVolume, false) && double.TryParse(value, out var doubleValue))
                {
                    MaxTradeVolume = doubleValue;
                    OnPropertyChanged(value, ref _maxTradeVolumeStr);
                }
                else
                {
                    // Empty or rejected input removes the upper bound.
                    MaxTradeVolume = double.MaxValue;
                    OnPropertyChanged(string.Empty, ref _maxTradeVolumeStr);
                }
            }
        }
        /// <summary>
        /// 最大成交量
        /// </summary>
        [field: NonSerialized]
        [JsonIgnore]
        public double MaxTradeVolume { get; protected set; } = double.MaxValue;

        /// <summary>
        /// 最小持仓量
        /// </summary>
        private string _minPositionVolumeStr = string.Empty;
        /// <summary>
        /// The pattern matches the trade volume pair, with MaxPositionVolume as the cross-check for
        /// the minimum.
        /// </summary>
        public string MinPositionVolumeStr
        {
            get => _minPositionVolumeStr;
            set
            {
                if (IsValidateSuccess(value, 0, double.MaxValue, MaxPositionVolume) && double.TryParse(value, out var doubleValue))
                {
                    // 输入满足正整数，且大于等于minLimit，小于等于MaxPositionVolume才让其赋值，正确通过
                    MinPositionVolume = doubleValue;
                    OnPropertyChanged(value, ref _minPositionVolumeStr);
                }
                else
                {
                    // 为空表示最小值
                    MinPositionVolume = double.MinValue;
                    OnPropertyChanged(string.Empty, ref _minPositionVolumeStr);
                }
            }
        }
        /// <summary>
        /// 最小持仓量
        /// </summary>
        [field: NonSerialized]
        [JsonIgnore]
        public double MinPositionVolume { get; protected set; } = double.MinValue;

        /// <summary>
        /// 最大持仓量
        /// </summary>
        private string _maxPositionVolumeStr = string.Empty;
        public string MaxPositionVolumeStr
        {
            get => _maxPositionVolumeStr;
            set
            {
                // Checked against the current MinPositionVolume; failure clears the text and lifts
                // the upper bound.
                if (IsValidateSuccess(value, 0, double.MaxValue, MinPositionVolume, false) && double.TryParse(value, out var doubleValue))
                {
                    MaxPositionVolume = doubleValue;
                    OnPropertyChanged(value, ref _maxPositionVolumeStr);
                }
                else
                {
                    MaxPositionVolume = double.MaxValue;
                    OnPropertyChanged(string.Empty, ref _maxPositionVolumeStr);
                }
            }
        }
        /// <summary>
        /// 最大持仓量
        /// </summary>
        [field: NonSerialized]
        [JsonIgnore]
        public double MaxPositionVolume { get; protected set; } = double.MaxValue;

        /// <summary>
        /// 最小成交额
        /// </summary>
        private string _minTradeAmountStr = string.Empty;
        /// <summary>
        /// The pattern matches the trade volume pair, with MaxTradeAmount as the cross-check for
        /// the minimum.
        /// </summary>
        public string MinTradeAmountStr
        {
            get => _minTradeAmountStr;
            set
            {
                if (IsValidateSuccess(value, 0, double.MaxValue, MaxTradeAmount) && double.TryParse(value, out var doubleValue))
                {
                    // 输入满足正整数，且大于等于minLimit，小于等于MaxTradeAmount才让其赋值，正确通过
                    MinTradeAmount = doubleValue;
                    OnPropertyChanged(value, ref _minTradeAmountStr);
                }
                else
                {
                    // 为空表示最小值
                    MinTradeAmount = double.MinValue;
                    OnPropertyChanged(string.Empty, ref _minTradeAmountStr);
                }
            }
        }
        /// <summary>
        /// 最小成交额
        /// </summary>
        [field: NonSerialized]
        [JsonIgnore]
        public double MinTradeAmount { get; protected set; } = double.MinValue;

        /// <summary>
        /// 最大成交额
        /// </summary>
        private string _maxTradeAmountStr = string.Empty;
        public string MaxTradeAmountStr
        {
            get => _maxTradeAmountStr;
            set
            {
                // Checked against the current MinTradeAmount; failure clears the text and lifts
                // the upper bound.
                if (IsValidateSuccess(value, 0, double.MaxValue, MinTradeAmount, false) && double.TryParse(value, out var doubleValue))
                {
                    MaxTradeAmount = doubleValue;
                    OnPropertyChanged(value, ref _maxTradeAmountStr);
                }
                else
                {
                    MaxTradeAmount = double.MaxValue;
                    OnPropertyChanged(string.Empty, ref _maxTradeAmountStr);
                }
            }
        }
        /// <summary>
        /// 最大成交额
        /// </summary>
        [field: NonSerialized]
        [JsonIgnore]
        public double MaxTradeAmount { get; protected set; } = double.MaxValue;

        /// <summary>
        /// Six exchange checkboxes, all checked by default. Each entry has a fixed position, and
        /// the setter below enforces it.
        /// </summary>
        private ObservableCollection<CheckBoxModel> _marketsRangeList = [
            new CheckBoxModel("中金所", WatchAssistKey.CFFE.ToString(), true),
            new CheckBoxModel("上期所", WatchAssistKey.SHFE.ToString(), true),
            new CheckBoxModel("大商所", WatchAssistKey.DCEX.ToString(), true),
            new CheckBoxModel("郑商所", WatchAssistKey.ZCEX.ToString(), true),
            new CheckBoxModel("上能源", WatchAssistKey.UCFS.ToString(), true),
            new CheckBoxModel("广期所", WatchAssistKey.GZFE.ToString(), true),
        ];
        public ObservableCollection<CheckBoxModel> MarketsRangeList
        {
            get => _marketsRangeList;
            set
            {
                // Collections of any other size are ignored. For a six-item collection, each slot
                // whose name or key differs from the expected exchange is replaced in place with a
                // fresh checked entry, so a stale or reordered saved list cannot mislabel
                // exchanges. Matching slots keep their saved IsSelected.
                if (value.Count == 6)
                {
                    if (value[0].Name != "中金所" || value[0].Key != WatchAssistKey.CFFE.ToString())
                    {
                        value[0] = new CheckBoxModel("中金所", WatchAssistKey.CFFE.ToString(), true);
                    }

					if (value[1].Name != "上期所" || value[1].Key != WatchAssistKey.SHFE.ToString())
					{
						value[1] = new CheckBoxModel("上期所", WatchAssistKey.SHFE.ToString(), true);
					}

                    if (value[2].Name != "大商所" || value[2].Key != WatchAssistKey.DCEX.ToString())
					{
						value[2] = new CheckBoxModel("大商所", WatchAssistKey.DCEX.ToString(), true);
					}

                    if (value[3].Name != "郑商所" || value[3].Key != WatchAssistKey.ZCEX.ToString())
					{
						value[3] = new CheckBoxModel("郑商所", WatchAssistKey.ZCEX.ToString(), true);
					}

					if (value[4].Name != "上能源" || value[4].Key != WatchAssistKey.UCFS.ToString())
					{
						value[4] = new CheckBoxModel("上能源", WatchAssistKey.UCFS.ToString(), true);
					}

					if (value[5].Name != "广期所" || value[5].Key != WatchAssistKey.GZFE.ToString())
					{
						value[5] = new CheckBoxModel("广期所", WatchAssistKey.GZFE.ToString(), true);
					}

					// ObservableCollection compares by reference here, so PropertyChanged fires
					// whenever a different collection instance is assigned.
					OnPropertyChanged(value, ref _marketsRangeList);
                }
            }
        }

        /// <summary>
        /// Four abnormal-trade kinds, all checked by default. The setter below applies the same
        /// fixed-slot repair and requires exactly 4 items.
        /// </summary>
        private ObservableCollection<CheckBoxModel> _abnormalList = [
            new CheckBoxModel("大单买入", WatchAssistKey.BigBuy.ToString(), true),
            new CheckBoxModel("大单卖出", WatchAssistKey.BigSell.ToString(), true),
            new CheckBoxModel("急速拉升", WatchAssistKey.RiseQuickly.ToString(), true),
            new CheckBoxModel("猛烈打压", WatchAssistKey.FallQuickly.ToString(), true),
        ];
        public ObservableCollection<CheckBoxModel> AbnormalList
        {
            get => _abnormalList;
            set
            {
                // Any count other than 4 leaves the current list unchanged.
                if (value.Count == 4)
                {
                    if (value[0].Name != "大单买入" || value[0].Key != WatchAssistKey.BigBuy.ToString())
                    {
                        value[0] = new CheckBoxModel("大单买入", WatchAssistKey.BigBuy.ToString(), true);
                    }

                    if (value[1].Name != "大单卖出" || value[1].Key != WatchAssistKey.BigSell.ToString())
					{
                        value[1] = new CheckBoxModel("大单卖出", WatchAssistKey.BigSell.ToString(), true);
					}

                    if (value[2].Name != "急速拉升" || value[2].Key != WatchAssistKey.RiseQuickly.ToString())
					{
                        value[2] = new CheckBoxModel("急速拉升", WatchAssistKey.RiseQuickly.ToString(), true);
					}

					if (value[3].Name != "猛烈打压" || value[3].Key != WatchAssistKey.FallQuickly.ToString())
					{
                        value[3] = new CheckBoxModel("猛烈打压", WatchAssistKey.FallQuickly.ToString(), true);
					}

					OnPropertyChanged(value, ref _abnormalList);
                }
            }
        }

        /// <summary>
        /// Call and put checkboxes. The setter requires exactly 2 items, in this order.
        /// </summary>
        private ObservableCollection<CheckBoxModel> _optionKindList = [
            new CheckBoxModel("认购期权", WatchAssistKey.CallOption.ToString(), true),
            new CheckBoxModel("认沽期权", WatchAssistKey.PutOption.ToString(), true),
        ];
        public ObservableCollection<CheckBoxModel> OptionKindList
        {
            get => _optionKindList;
            set
            {
                // Any count other than 2 is ignored. Mismatched slots are replaced in place with
                // checked defaults.
                if (value.Count == 2)
                {
                    if(value[0].Name != "认购期权" || value[0].Key != WatchAssistKey.CallOption.ToString())
                    {
                        value[0] = new CheckBoxModel("认购期权", WatchAssistKey.CallOption.ToString(), true);
                    }

                    if (value[1].Name != "认沽期权" || value[1].Key != WatchAssistKey.PutOption.ToString())
                    { 
                        value[1] = new CheckBoxModel("认沽期权", WatchAssistKey.PutOption.ToString(), true); 
                    }

                    OnPropertyChanged(value, ref _optionKindList);
                }
            }
        }

         /// <summary>
         /// In-the-money and out-of-money checkboxes, kept under the same two-slot rule.
         /// </summary>
         private ObservableCollection<CheckBoxModel> _optionMoneyTypeList = [
            new CheckBoxModel("实值期权", WatchAssistKey.InTheMoneyOption.ToString(), true),
            new CheckBoxModel("虚值期权", WatchAssistKey.OutOfMoneyOption.ToString(), true),
         ];
        public ObservableCollection<CheckBoxModel> OptionMoneyTypeList
        {
            get => _optionMoneyTypeList;
            set
            {
                // Any count other than 2 is ignored, and each wrong slot is rebuilt as a checked
                // default.
                if (value.Count == 2)
                {
                    if (value[0].Name != "实值期权" || value[0].Key != WatchAssistKey.InTheMoneyOption.ToString())
                    {
                        value[0] = new CheckBoxModel("实值期权", WatchAssistKey.InTheMoneyOption.ToString(), true);
                    }

					if (value[1].Name != "虚值期权" || value[1].Key != WatchAssistKey.OutOfMoneyOption.ToString())
					{
						value[1] = new CheckBoxModel("虚值期权", WatchAssistKey.OutOfMoneyOption.ToString(), true);
					}

					OnPropertyChanged(value, ref _optionMoneyTypeList);
                }
            }
        }

        /// <summary>
        /// Holds the message written by IsValidateSuccess on a failed check. Empty input clears it.
        /// </summary>
        [JsonIgnore]
        public string ErrorMessage = string.Empty;

		public OptionWatchViewModel()
        {
            // The name is built from this instance's hash code, which gives radio buttons bound to
            // different instances distinct group names.
            GroupName = $"WatchGroup{GetHashCode()}";
        }

        /// <summary>
        /// 验证控件输入框内容是否符合要求
        /// </summary>
        /// <param name="text">输入框文本</param>
        /// <param name="minLimit">取值范围：最小</param>
        /// <param name="maxLimit">取值范围：最大</param>
        /// <param name="isMinRange">当前控件筛选值是最大值/还是最小值</param>
        private bool IsValidateSuccess(string text, double minLimit, double maxLimit, double minOrMaxValue, bool isMinRange = true)
        {
            // Returns true only for empty text, or for a non-negative int that lies within
            // minLimit..maxLimit and on the correct side of minOrMaxValue. Each failure writes a
            // message to ErrorMessage. minOrMaxValue is the opposite bound's current value: the
            // current maximum when isMinRange is true, and the current minimum otherwise.
            bool result = false;
            if (string.IsNullOrEmpty(text))
            {
                //全部，则为不受控
                ErrorMessage = string.Empty;
                // Empty input counts as valid so callers can treat it as "no bound". Callers must
                // still test for empty themselves, because double.TryParse then fails.
                return true;
            }

            // Decimal text such as "1.5" fails int.TryParse and is rejected here, so only whole
            // numbers pass.
            if (!int.TryParse(text, out var resultValue) || resultValue < 0)
            {
                ErrorMessage = "输入值不为正整数或超出界限！";
            }
            else if (resultValue < minLimit)
            {
                ErrorMessage = minLimit == double.MinValue ? "输入值不能超出界限！" : $"输入值不能小于{minLimit}！";
            }
            else if (resultValue > maxLimit)
            {
                // Example: "400" checked against maxLimit 366 gives "输入值不能大于366！" and returns
                // false.
                ErrorMessage = maxLimit == double.MaxValue ? "输入值不能超出界限！" : $"输入值不能大于{maxLimit}！";
            }
            else
            {
                // Example: checking a minimum of "50" while the maximum is 40 gives "最小值不能大于最大值！".
                // Equal values pass because both comparisons are strict.
                if (isMinRange)
                {
                    if (resultValue > minOrMaxValue)
                    {
                        ErrorMessage = "最小值不能大于最大值！";
                    }
                    else
                    {
                        result = true;
                    }
                }
                else
                {
                    if (resultValue < minOrMaxValue)
                    {
                        ErrorMessage = "最大值不能小于最小值！";
                    }
                    else
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Maps each checked exchange key, in list order, to its Market. For example, checking only
        /// CFFE and GZFE gives Markets.IndexOption followed by Markets.GZOption. A key that matches
        /// none of the six adds nothing, and with nothing checked the array is empty.
        /// </summary>
        public Market[] GetSelectedMarkets()
        {
            var keys = _marketsRangeList.Where(item => item.IsSelected).Select(item => item.Key).ToArray();
            List<Market> markets = [];
            foreach (var key in keys)
            {
                if (key == WatchAssistKey.CFFE.ToString())
                {
                    markets.Add(Markets.IndexOption);
                }

                if (key == WatchAssistKey.SHFE.ToString())
                {
                    markets.Add(Markets.SHOption);
                }

                if (key == WatchAssistKey.DCEX.ToString())
                {
                    markets.Add(Markets.DLOption);
                }

                if (key == WatchAssistKey.ZCEX.ToString())
                {
                    markets.Add(Markets.ZZOption);
                }

				if (key == WatchAssistKey.UCFS.ToString())
				{
					markets.Add(OptionCommon.ShangNengYuan);
				}

                if(key == WatchAssistKey.GZFE.ToString())
                {
					markets.Add(Markets.GZOption);
				}
            }

            return [..markets];
        }

        /// <summary>
        /// Returns the keys of checked entries from the call/put list and the money-type list in
        /// one list, with call/put keys first. Union also drops entries that compare equal.
        /// </summary>
        public List<string> GetSelectedOptionKinds()
        {
            return _optionKindList.Union(_optionMoneyTypeList).Where(item => item.IsSelected).Select(item => item.Key).ToList();
        }

        /// <summary>
        /// Returns the keys of the checked abnormal-trade kinds, in list order.
        /// </summary>
        public string[] GetSeletedAbnormalKinds()
        {
            return _abnormalList.Where(item => item.IsSelected).Select(item => item.Key).ToArray();
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Assigns the value and raises PropertyChanged only when it differs by Equals.
        /// CallerMemberName fills in the calling property's name, so setters need not pass it.
        /// </summary>
        protected void OnPropertyChanged<T>(T value, ref T result, [CallerMemberName] string propertyName = null!)
        {
            if (!Equals(result, value))
            {
                result = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName?.ToString()));
            }
        }
    }
}
