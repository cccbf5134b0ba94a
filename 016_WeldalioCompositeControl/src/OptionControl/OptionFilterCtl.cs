/*
 * Holds the settings of an option filter. OptionFilterKey names the configuration fields for the
 * lower and upper bounds of remaining days, trade volume, trade amount, position volume, position
 * value, implied volatility and ImaginaryRealValue. OptionFilterViewModel keeps those bounds as
 * strings for binding, plus two checkbox lists: six exchanges, and call and put. It turns the
 * selected boxes into Market values and into "C" and "P" codes. The setters of both lists accept
 * only a list of the expected length and rebuild any entry whose name or key is out of place, so
 * lookups by name keep matching.
 */
using Jalsavan.Sdk;
using Weldalio.CompositeControl.WatchAssist;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Weldalio.CompositeControl.OptionControl
{
    /// <summary>
    /// 期权筛选配置字段
    /// </summary>
    public class OptionFilterKey
    {
        /// <summary>
        /// 最大剩余天数
        /// </summary>
        public const string MaxLeftDays = "MaxLeftDays";
        /// <summary>
        /// 最小剩余天数
        /// </summary>
        public const string MinLeftDays = "MinLeftDays";
        /// <summary>
        /// 最大成交量
        /// </summary>
        public const string MaxTradeVolume = "MaxTradeVolume";
        /// <summary>
        /// 最小成交量
        /// </summary>
        public const string MinTradeVolume = "MinTradeVolume";
        /// <summary>
        /// 最大成交额
        /// </summary>
        public const string MaxTradeAmount = "MaxTradeAmount";
        /// <summary>
        /// 最小成交额
        /// </summary>
        public const string MinTradeAmount = "MinTradeAmount";
        /// <summary>
        /// 最大持仓量
        /// </summary>
        public const string MaxPositionVolume = "MaxPositionVolume";
        /// <summary>
        /// 最小持仓量
        /// </summary>
        public const string MinPositionVolume = "MinPositionVolume";
        /// <summary>
        /// 最大持仓额
        /// </summary>
        public const string MaxPositionValue = "MaxPositionValue";
        /// <summary>
        /// 最小持仓额
        /// </summary>
        public const string MinPositionValue = "MinPositionValue";
        /// <summary>
        /// 最大隐含波动率
        /// </summary>
        public const string MaxImpliedVolatility = "MaxImpliedVolatility";
        /// <summary>
        /// 最小隐含波动率
        /// </summary>
        public const string MinImpliedVolatility = "MinImpliedVolatility";
        /// <summary>
        /// 最大实虚值
        /// </summary>
        public const string MaxImaginaryRealValue = "MaxImaginaryRealValue";
        /// <summary>
        /// 最小实虚值
        /// </summary>
        public const string MinImaginaryRealValue = "MinImaginaryRealValue";
    }
    /// <summary>
    /// Change notification comes from its own OnPropertyChanged helper, which raises only when the
    /// new value differs from the stored one.
    /// </summary>
    public class OptionFilterViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The remaining-day bounds start at 0 and 366 and every other bound starts empty; the
        /// values are kept as text and are not parsed here.
        /// </summary>
        private string _minLeftDaysStr = "0";
        public string MinLeftDaysStr { get => _minLeftDaysStr; set => this.OnPropertyChanged(value, ref _minLeftDaysStr); }

        private string _maxLeftDaysStr = "366";
        public string MaxLeftDaysStr { get => _maxLeftDaysStr; set => this.OnPropertyChanged(value, ref _maxLeftDaysStr); }

        private string _minTradeVolumeStr = string.Empty;
        public string MinTradeVolumeStr { get => _minTradeVolumeStr; set => this.OnPropertyChanged(value, ref _minTradeVolumeStr); }

        private string _maxTradeVolumeStr = string.Empty;
        public string MaxTradeVolumeStr { get => _maxTradeVolumeStr; set => this.OnPropertyChanged(value, ref _maxTradeVolumeStr); }

        private string _minTradeAmountStr = string.Empty;
        public string MinTradeAmountStr { get => _minTradeAmountStr; set => this.OnPropertyChanged(value, ref _minTradeAmountStr); }

        private string _maxTradeAmountStr = string.Empty;
        public string MaxTradeAmountStr { get => _maxTradeAmountStr; set => this.OnPropertyChanged(value, ref _maxTradeAmountStr); }

        private string _minPositionVolumeStr = string.Empty;
        public string MinPositionVolumeStr { get => _minPositionVolumeStr; set => this.OnPropertyChanged(value, ref _minPositionVolumeStr); }

        private string _maxPositionVolumeStr = string.Empty;
        public string MaxPositionVolumeStr { get => _maxPositionVolumeStr; set => this.OnPropertyChanged(value, ref _maxPositionVolumeStr); }

        private string _minPositionValueStr = string.Empty;
        public string MinPositionValueStr { get => _minPositionValueStr; set => this.OnPropertyChanged(value, ref _minPositionValueStr); }

        private string _maxPositionValueStr = string.Empty;
        public string MaxPositionValueStr { get => _maxPositionValueStr; set => this.OnPropertyChanged(value, ref _maxPositionValueStr); }

        private string _minImpliedVolatilityStr = string.Empty;
        public string MinImpliedVolatilityStr { get => _minImpliedVolatilityStr; set => this.OnPropertyChanged(value, ref _minImpliedVolatilityStr); }

        private string _maxImpliedVolatilityStr = string.Empty;
        public string MaxImpliedVolatilityStr { get => _maxImpliedVolatilityStr; set => this.OnPropertyChanged(value, ref _maxImpliedVolatilityStr); }

        private string _minImaginaryRealValueStr = string.Empty;
        public string MinImaginaryRealValueStr { get => _minImaginaryRealValueStr; set => this.OnPropertyChanged(value, ref _minImaginaryRealValueStr); }

        private string _maxImaginaryRealValueStr = string.Empty;
        public string MaxImaginaryRealValueStr { get => _maxImaginaryRealValueStr; set => this.OnPropertyChanged(value, ref _maxImaginaryRealValueStr); }

        /// <summary>
        /// Default exchange list, all six in a fixed order; the setter restores this order's names
        /// and keys, and GetSelectedMarkets maps entries by Name.
        /// </summary>
        private ObservableCollection<CheckBoxModel> _marketsRangeList = new ObservableCollection<CheckBoxModel>
        {
            new CheckBoxModel("中金所", WatchAssistKey.CFFE.ToString(), true),
            new CheckBoxModel("上期所", WatchAssistKey.SHFE.ToString(), true),
            new CheckBoxModel("上能源", WatchAssistKey.UCFS.ToString(), true),
            new CheckBoxModel("郑商所", WatchAssistKey.ZCEX.ToString(), true),
            new CheckBoxModel("大商所", WatchAssistKey.DCEX.ToString(), true),
            new CheckBoxModel("广期所", WatchAssistKey.GZFE.ToString(), true)
        };
        public ObservableCollection<CheckBoxModel> MarketsRangeList { get => _marketsRangeList; set 
            { 
                // A list of any other length is dropped silently, leaving the stored list
                // unchanged and raising no notification.
                if (value.Count == 6)
                {
                    // Each slot is checked against its expected name and key. On a mismatch, that
                    // slot of the incoming collection itself is replaced with the initializer's
                    // default entry, so the caller's list changes too.
                    if (value[0].Name != "中金所" || value[0].Key != WatchAssistKey.CFFE.ToString())
                    {
                        value[0] = new CheckBoxModel("中金所", WatchAssistKey.CFFE.ToString(), true);
                    }
                    if (value[1].Name != "上期所" || value[1].Key != WatchAssistKey.SHFE.ToString())
                    {
                        value[1] = new CheckBoxModel("上期所", WatchAssistKey.SHFE.ToString(), true);
                    }
                    if (value[2].Name != "上能源" || value[2].Key != WatchAssistKey.UCFS.ToString())
                    {
                        value[2] = new CheckBoxModel("上能源", WatchAssistKey.UCFS.ToString(), true);
                    }
                    if (value[3].Name != "郑商所" || value[3].Key != WatchAssistKey.ZCEX.ToString())
                    {
                        value[3] = new CheckBoxModel("郑商所", WatchAssistKey.ZCEX.ToString(), true);
                    }
                    if (value[4].Name != "大商所" || value[4].Key != WatchAssistKey.DCEX.ToString())
                    {
                        value[4] = new CheckBoxModel("大商所", WatchAssistKey.DCEX.ToString(), true);
                    }
                    if (value[5].Name != "广期所" || value[5].Key != WatchAssistKey.GZFE.ToString())
                    {
                        value[5] = new CheckBoxModel("广期所", WatchAssistKey.GZFE.ToString(), true);
                    }
                    // Stored and announced only when it is a different collection instance, since
                    // ObservableCollection compares by reference.
                    this.OnPropertyChanged(value, ref this._marketsRangeList);
                }
            } 
        }

        private ObservableCollection<CheckBoxModel> _optionKindList = new ObservableCollection<CheckBoxModel>
        {
            new CheckBoxModel("认购期权", WatchAssistKey.CallOption.ToString(), true),
            new CheckBoxModel("认沽期权", WatchAssistKey.PutOption.ToString(), true)
        };
        public ObservableCollection<CheckBoxModel> OptionKindList { get => _optionKindList; set 
            {
                // Same rule as MarketsRangeList: only a two-entry list is accepted, and slot 0
                // (call) and slot 1 (put) are restored when wrong.
                if (value.Count == 2)
                {
                    if (value[0].Name != "认购期权" || value[0].Key != WatchAssistKey.CallOption.ToString())
                    {
                        value[0] = new CheckBoxModel("认购期权", WatchAssistKey.CallOption.ToString(), true);
                    }
                    if (value[1].Name != "认沽期权" || value[1].Key != WatchAssistKey.PutOption.ToString())
                    {
                        value[1] = new CheckBoxModel("认沽期权", WatchAssistKey.PutOption.ToString(), true);
                    }
                    this.OnPropertyChanged(value, ref this._optionKindList);
                }
            }
        }

        /// <summary>
        /// Raised by OnPropertyChanged with the name of the calling property.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region public method
        /// <summary>
        /// 获取选中的市场
        /// </summary>
        /// <returns></returns>
        public List<Market> GetSelectedMarkets()
        {
            List<Market> markets = new List<Market>();
            // Reads the backing field directly. Markets come out in list order, and an entry that
            // is not selected or has an unknown name adds nothing.
            foreach (var item in this._marketsRangeList)
            {
                if (item.IsSelected)
                {
                    switch (item.Name)
                    {
                        case "中金所":
                            // The Name decides the market, not the Key; the setter's repair keeps
                            // names in their slots.
                            markets.Add(Markets.IndexOption);
                            break;
                        case "上期所":
                            markets.Add(Markets.SHOption);
                            break;
                        case "上能源":
                            markets.Add(OptionCommon.ShangNengYuan);
                            break;
                        case "郑商所":
                            markets.Add(Markets.ZZOption);
                            // 郑商所 and 大商所 each add a second market when
                            // OptionCommon.IsEnableSerialOption is set, so all six selected give
                            // eight markets, and otherwise six.
                            if (OptionCommon.IsEnableSerialOption)
                            {
                                markets.Add(Markets.ZZSOption);
                            }
                            break;
                        case "大商所":
                            markets.Add(Markets.DLOption);
                            if (OptionCommon.IsEnableSerialOption)
                            {
                                markets.Add(Markets.DLSOption);
                            }
                            break;
                        case "广期所":
                            markets.Add(Markets.GZOption);
                            break;
                        default:
                            break;
                    }
                }
            }
            // An empty list means no exchange was selected.
            return markets;
        }

        public List<string> GetOptionKindTypes()
        {
            List<string> list = new List<string>();
            // Maps selected entries to one-letter codes in list order: both selected give C then
            // P, and none gives an empty list.
            foreach (var item in this.OptionKindList)
            {
                if (item.IsSelected)
                {
                    switch (item.Name)
                    {
                        case "认购期权":
                            list.Add("C");
                            break;
                        case "认沽期权":
                            list.Add("P");
                            break;
                        default:
                            break;
                    }
                }
            }
            return list;
        }
        #endregion
        /// <summary>
        /// CallerMemberName fills propertyName with the calling property's name, so setters pass no
        /// name argument.
        /// </summary>
        protected void OnPropertyChanged<T>(T value, ref T result, [CallerMemberName] string propertyName = null)
        {
            // object.Equals compares strings by value and the collections by reference, so setting
            // an equal string raises nothing.
            if (!Equals(result, value))
            {
                result = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName?.ToString()));
            }
        }
    }
}
