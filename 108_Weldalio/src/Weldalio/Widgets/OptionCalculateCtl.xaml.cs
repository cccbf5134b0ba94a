/*
 * Drives an option-strategy calculator view. For the chosen legs it fetches option and underlying
 * quotes, historical volatility and a risk-free rate into editable boxes, then computes a
 * theoretical strategy price and its percentage deviation from the market price.
 * ChangeOptionStrategy runs these steps in a fixed order and keeps _isNeedUpdate false while the
 * inputs load, so the change events they fire do not trigger calculations. Edits to the input
 * boxes, date changes and pushed price changes all lead into UpdateOptionCalcualteDataAsync. That
 * method debounces through a replaceable cancellation token source and a 200 ms delay. The parsed
 * input fields are shared between the UI handlers and that delayed continuation.
 */
using Flight.Base;
using Weldalio.Api.Quotes;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Table;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.OptionStrategy;
using Weldalio.UI;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalsavan.Sdk;

namespace Weldalio.Widgets
{
    public partial class OptionCalculateCtl : UserControl, INotifyPropertyChanged, IDisposable
    {
        public OptionStrategy CurOptionStrategy { get => _optionStrategy; set => _optionStrategy = value; }
        /// <summary>
        /// Setting a non-empty list also rebuilds the distinct option and underlying security lists
        /// that quote requests and subscriptions use. An empty list leaves the previous security
        /// lists in place.
        /// </summary>
        public List<OptionStrategySelectModel> SelectModelList
        {
            get => _selectModels;
            set
            {
                this._selectModels = value;
                if (_selectModels.Any())
                {
                    _optionSecurityList = _selectModels.Select(x => x.OptionSecurity).Distinct().ToList();
                    _targetSecurityList = _selectModels.Select(x => x.TargetSecurity).Distinct().ToList();
                }
            }
        }
               
        /// <summary>
        /// Default strategy until ChangeOptionStrategy assigns one; its name and operations feed
        /// the label and the group calculation.
        /// </summary>
        private OptionStrategy _optionStrategy = OptionStrategyManage.Instance.NoneStrategy;
        private List<OptionStrategySelectModel> _selectModels = new List<OptionStrategySelectModel>();

        /// <summary>
        /// Last realtime snapshot per option security, keyed by security and then by quote field.
        /// </summary>
        private Dictionary<Security, Dictionary<Field, object>> _optionSecurityFieldDic = new Dictionary<Security, Dictionary<Field, object>>();
        /// <summary>
        /// Historical volatility per underlying. It is filled at most once per security and nothing
        /// here removes entries, so later refreshes reuse the first computed value.
        /// </summary>
        private Dictionary<Security, double> _historyVolatilityCache = new Dictionary<Security, double>();
        private List<Security> _targetSecurityList = new List<Security>();
        private List<Security> _optionSecurityList = new List<Security>();
        private List<DataPushJob> _pushJobList = new List<DataPushJob>();
        /// <summary>
        /// Guards unhooking of push handlers in PushStop.
        /// </summary>
        private object _pushStopLocker = new object();

        /// <summary>
        /// Gates UpdateOptionCalcualteDataAsync. It is false while ChangeOptionStrategy fills the
        /// inputs and true afterwards.
        /// </summary>
        private bool _isNeedUpdate;
        /// <summary>
        /// Replaced on every calculation request. Cancelling the previous source makes its pending
        /// delayed run return without computing.
        /// </summary>
        private CancellationTokenSource _cancellationToken = new CancellationTokenSource();
        /// <summary>
        /// Debounce delay in milliseconds.
        /// </summary>
        private int _delayTimeSpan = 200;
        /// <summary>
        /// Holds the volatility box text in percent when it parses as a number, otherwise "--".
        /// CalcOptSenseField parses it again.
        /// </summary>
        private string _implyVolatility;
        private string _theroyPrice;
        /// <summary>
        /// Market price of the whole strategy, recomputed from leg latest prices on each
        /// calculation. It is the base for the deviation percentage.
        /// </summary>
        private double _realPrice;
        private string _deviatePer;
        /// <summary>
        /// NaN until the target price box holds a number.
        /// </summary>
        private double _targetPrice = double.NaN;
        /// <summary>
        /// Risk-free rate in percent. It is divided by 100 before use, so 2.5 becomes 0.025.
        /// </summary>
        private double _riskFree = 1;
        /// <summary>
        /// Valuation date from the picker. Remaining days to expiry are counted from it.
        /// </summary>
        private DateTime _date;

       

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Bound from XAML through DataContext = this, so assigning these setters updates the
        /// displayed values.
        /// </summary>
        public string DeviatePer { get => _deviatePer; set => OnPropertyChanged(value, ref _deviatePer); }
        public string TheroyPrice { get => _theroyPrice; set => OnPropertyChanged(value, ref _theroyPrice); }

        public OptionCalculateCtl()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        /// <summary>
        /// Assigns the value and raises PropertyChanged only when Equals reports a difference.
        /// CallerMemberName supplies the calling property's name.
        /// </summary>
        protected void OnPropertyChanged<T>(T value, ref T result, [CallerMemberName] string propertyName = null)
        {
            if (!Equals(result, value))
            {
                result = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName.ToString()));
            }
        }

        /// <summary>
        /// async void, so the catch below is the only place its exceptions surface. The strategy
        /// and legs must be set first, because the later steps read the security lists built by the
        /// SelectModelList setter.
        /// </summary>
        public async void ChangeOptionStrategy(OptionStrategy strategy, List<OptionStrategySelectModel> selectModelList)
        {
            try
            {
                this.CurOptionStrategy = strategy;
                this.SelectModelList = selectModelList;
                // Suppresses recalculation while the boxes and picker are filled below. Their
                // change handlers still call the update method, but it does nothing until the flag
                // is set.
                _isNeedUpdate = false;

                await UpdateImplyVolatilityAsync();
                DateTime curTime = DateTimeService.ServerTime;
                // Midnight of the server date. Setting it raises SelectedDateChanged when the date
                // differs, and that handler stores _date.
                CurDatePicker.SelectedDate = new DateTime(curTime.Year, curTime.Month, curTime.Day, 0, 0, 0);
                RiskFreeTbx.Text = await EarningRatioManager.Getinstance().RequestEarningRatio();

                await DoRequestOptionDataAsync();
                await UpdateTargetPriceAsync();

                // Enabled only after every input is loaded, then one explicit calculation runs
                // with the complete set.
                _isNeedUpdate = true;
                await UpdateOptionCalcualteDataAsync();

                // The label is the strategy name plus a full-width colon, followed by the legs'
                // group name when there are any legs.
                if (selectModelList != null && selectModelList.Count > 0)
                {
                    var chineseName = OptionStrategySecurityHelper.GetOptionGroupSecurityName(selectModelList);
                    OptionStartegyName.Text = _optionStrategy.StrategyName + "：" + chineseName;
                }
                else
                {
                    OptionStartegyName.Text = _optionStrategy.StrategyName + "：";
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, nameof(OptionCalculateCtl) + ".OptionCalculateCtl_Loaded");
            }
        }

        /// <summary>
        /// Debounce: each call cancels the previous token, then waits the delay. Only a call whose
        /// token is still live afterwards computes, so three edits within 200 ms yield one
        /// calculation. Brush changes are marshalled through the Dispatcher because the
        /// continuation may not run on the UI thread.
        /// </summary>
        public async Task UpdateOptionCalcualteDataAsync()
        {
            if (_isNeedUpdate)
            {
                _cancellationToken.Cancel();
                _cancellationToken = new CancellationTokenSource();
                CancellationToken token = _cancellationToken.Token;

                await Task.Delay(_delayTimeSpan).ContinueWith(task =>
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                    var optionSensitiveFieldValue = GetOptionSenstiveFieldValue();
                    // Two decimals with banker's rounding, so 0.125 becomes 0.12.
                    optionSensitiveFieldValue = Math.Round(optionSensitiveFieldValue, 2, MidpointRounding.ToEven);
                    TheroyPrice = double.IsNaN(optionSensitiveFieldValue) ? "--" : optionSensitiveFieldValue.ToString();

                    // The deviation is skipped when the market price is NaN or zero, which would
                    // divide by zero. DeviatePer then keeps its previous text.
                    if (!double.IsNaN(_realPrice) && _realPrice != 0)
                    {
                        // Dividing by the absolute market price keeps a positive result meaning
                        // "theory above market" even for a negative net price. Theory 2.2 against
                        // market 2.0 gives 0.2 / 2.0 * 100 = 10, shown as "10%".
                        double deviateValue = (optionSensitiveFieldValue - _realPrice) * 1 / Math.Abs(_realPrice) * 100;
                        deviateValue = Math.Round(deviateValue, 2, MidpointRounding.ToEven);

                        DeviatePer = double.IsNaN(deviateValue) ? "--" : deviateValue + "%";
                        this.Dispatcher.Invoke(() =>
                        {
                            // Positive uses the rise brush and negative the fall brush. Zero and
                            // NaN both fail the comparisons and get the neutral brush.
                            if (deviateValue > 0)
                            {
                                this.DeviatePerTbk.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.DataRise);
                            }
                            else if (deviateValue < 0)
                            {
                                this.DeviatePerTbk.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.DataFall);
                            }
                            else
                            {
                                this.DeviatePerTbk.SetResourceReference(TextBlock.ForegroundProperty, BrushKeys.C2);
                            }
                        });
                    }
                });
            }
        }

        /// <summary>
        /// Fetches name, latest price and exercise day for all option legs in one request and
        /// copies the latest price and days left into each leg model. It then sets each leg's price
        /// tick from its underlying's market and starts the push subscription.
        /// </summary>
        private async Task DoRequestOptionDataAsync()
        {
            List<QuoteField> quoteFields = new List<QuoteField> { QuoteFields.security_name, QuoteFields.latest, QuoteFields.option_exercise_day };
            var resps = await DataCenterWrap.RequestRealtimeV2(_optionSecurityList, quoteFields);
            RealtimeReplyData reponse = new RealtimeReplyData(resps);
            // Reset runs only after RealtimeReplyData has been built from the response.
            resps.Reset();
            _optionSecurityFieldDic = reponse.data;

            // The target box tick ends up as the step of the last leg that matched a rule below.
            // It stays 1 if no leg matches or a futures variety is unknown.
            double priceStep = 1;
            foreach (var model in _selectModels)
            {
                if (_optionSecurityFieldDic.TryGetValue(model.OptionSecurity, out Dictionary<Field, object> fieldValues))
                {
                    if (fieldValues.TryGetValue(QuoteFields.latest, out object latest))
                    {
                        model.OptLatest = latest.ValueAsDouble();
                    }
                    if (fieldValues.TryGetValue(QuoteFields.option_exercise_day, out object optDate))
                    {
                        DateTime parsedDate;
                        // A failed parse leaves parsedDate at DateTime.MinValue, which the next
                        // line turns into 0 days.
                        DateTime.TryParseExact(optDate.ToString(), "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out parsedDate);
                        // Whole days from today to expiry, with past dates clamped to 0. An expiry
                        // 20 days from today gives 20.
                        var leftDay = parsedDate.Subtract(DateTime.Today) < TimeSpan.Zero ? 0 : (parsedDate.Subtract(DateTime.Today)).Days;
                        model.LeftDays = leftDay;
                    }
                }

                if (model.TargetSecurity.Market.IsOnlyChinaFutures())
                {
                    // Futures ticks come from variety info keyed by the variety part of the
                    // contract code. An unknown variety leaves the leg's step unchanged.
                    string varietyCode = new Code_F(model.TargetSecurity.Code.ToString()).GetVarietyCode();
                    VarietyInfo info = null;
                    if (VarietyManager.VarietyInfos.ContainsKey(varietyCode))
                    {
                        info = VarietyManager.VarietyInfos[varietyCode];
                    }

                    if (info != null)
                    {
                        model.PriceStep = info.PriceStep;
                        priceStep = info.PriceStep;
                    }
                }
                else if (model.TargetSecurity.Market == Markets.ShanghaiIndex)
                {
                    model.PriceStep = 0.01;
                    priceStep = 0.01;
                }
                else if (model.TargetSecurity.Market == Markets.ShanghaiFund  || model.TargetSecurity.Market == Markets.ShenzhenFund)
                {
                    model.PriceStep = 0.001;
                    priceStep = 0.001;
                }
            }
            TargetPriceTbx.PriceStep = priceStep;
            DoSubscribe();
        }

        /// <summary>
        /// Drops any existing jobs first, so a refresh does not stack subscriptions. It then
        /// subscribes to latest prices for every option leg and logs failures.
        /// </summary>
        public async Task DoSubscribe()
        {
            PushStop();
            //订阅行情
            List<QuoteField> quoteFields = new List<QuoteField> { QuoteFields.latest };
            try
            {
                foreach (var job in await DataCenterWrap.SubscribeRealtimeV2(_optionSecurityList, quoteFields))
                {
                    job.Pushed += OnDataPushed;
                    _pushJobList.Add(job);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, nameof(OptionCalculateCtl) + ".DoSubscribe");
            }
        }

        /// <summary>
        /// Copies a pushed latest price to every leg whose option matches the pushed full code, so
        /// two legs on the same option both update. NaN and unchanged prices are ignored, and a
        /// recalculation is requested only if some leg changed.
        /// </summary>
        private void OnDataPushed(DataPushJob pushJob, DataResponse rspV2)
        {
            bool isNeedUpdate = false;
            GenericSubscribePushData pushData = new GenericSubscribePushData(rspV2 as DataResponseV2, new List<QuoteField> { QuoteFields.latest });
            foreach (Dictionary<Field, object> fieldValues in pushData.data)
            {
                if (fieldValues.TryGetValue(QuoteFields.full_code, out object securityCode)
                    && fieldValues.TryGetValue(QuoteFields.latest, out object latest)
                    && !double.IsNaN(latest.ValueAsDouble()))
                {
                    Security curSecurity = new Security(securityCode.ValueAsString());
                    foreach (var item in _selectModels)
                    {
                        if (item.OptionSecurity == curSecurity && item.OptLatest != latest.ValueAsDouble())
                        {
                            item.OptLatest = latest.ValueAsDouble();
                            isNeedUpdate = true;
                        }
                    }
                }
            }

            if (isNeedUpdate)
            {
                UpdateOptionCalcualteDataAsync();
            }
        }

        /// <summary>
        /// Unhooks OnDataPushed from each job under the lock, then stops and empties the job list.
        /// </summary>
        private void PushStop()
        {
            if (_pushJobList == null)
            {
                return;
            }
            lock (_pushStopLocker)
            {
                foreach (DataPushJob job in _pushJobList)
                {
                    if (job != null)
                    {
                        job.Pushed -= OnDataPushed;
                    }
                }
            }
            _pushJobList?.Stop();
            this._pushJobList?.Clear();
        }

        /// <summary>
        /// Builds per-leg theoretical and latest prices in SelectModelList order and adapts the
        /// strategy's operations to those legs. It combines each list into a group value. The
        /// latest-price group is stored in _realPrice as a side effect.
        /// </summary>
        private double GetOptionSenstiveFieldValue()
        {
            List<object> valueList = new List<object>();
            List<object> latestList = new List<object>();
            foreach (OptionStrategySelectModel optModel in SelectModelList)
            {
                double curOptValue = CalcOptSenseField(optModel);
                valueList.Add(curOptValue);
                latestList.Add(optModel.OptLatest);
            }
            var operates = _optionStrategy.GetOperates();
            var newOperates = OptionStrategySecurityHelper.GetAdapteOperates(SelectModelList, operates);

            //实际价格用最新价计算
            _realPrice = OptionStrategySecurityHelper.GetGroupSecurityFieldValue(QuoteFields.latest, latestList, newOperates, null).ValueAsDouble();

            var theoryValue = OptionStrategySecurityHelper.GetGroupSecurityFieldValue(QuoteFields.theory_price, valueList, newOperates, null);
            return theoryValue.ValueAsDouble();
        }

        /// <summary>
        /// Prices one leg from the box inputs. Expiry is server time plus the leg's days left,
        /// measured from _date and clamped at 0. With 30 days left and the picker 10 days ahead of
        /// the server date, 20 days are used.
        /// </summary>
        private double CalcOptSenseField(OptionStrategySelectModel model)
        {
            Security targetSecurity = model.TargetSecurity;
            Security optionSecurity = model.OptionSecurity;

            var optDate = DateTimeService.ServerTime.AddDays(model.LeftDays);
            var parsedDate = optDate.Date;
            var dateDiff = parsedDate.Subtract(_date);
            var subDays = dateDiff.Days;
            subDays = subDays < 0 ? 0 : subDays;
            // Percent inputs become fractions: risk-free 2 becomes 0.02, volatility text "25"
            // becomes 0.25, and "--" becomes NaN.
            OptionData optionBaseData = new OptionData
            {
                OptType = model.IsCall ? OptDirType.Call : OptDirType.Put,
                Step = 50,
                RiskFreeRate = _riskFree * 1 / 100.0,
                TgtPrice = (double)_targetPrice,
                ExePrice = (double)model.ExecutePrice,
                ExpireDay = subDays,
                OptPrice = (double)model.OptLatest,
                Volatility = _implyVolatility == "--" ? double.NaN : (double.Parse(_implyVolatility) * 1 / 100),
                HasVolatility = true,
            };

            var senseFiled = OptionSenseFieldCalc.GetOptCalcField(QuoteFields.theory_price);
            // Underlyings whose market is futures or spot use the RealTime module; all others use
            // Main.
            return OptionSenseFieldCalc.CalcSensitive(targetSecurity.Market.IsFutureOrSpot() ? OptCalcModule.RealTime : OptCalcModule.Main, senseFiled, optionBaseData);
        }

        /// <summary>
        /// Computes historical volatility only for underlyings missing from the cache. It then
        /// shows the first underlying's value as a rounded percent, so 0.2345 shows as 23.45. When
        /// the underlying list is empty but the cache is not, the first cached value is used
        /// instead.
        /// </summary>
        private async Task UpdateImplyVolatilityAsync()
        {
            foreach (var security in _targetSecurityList)
            {
                if (!_historyVolatilityCache.ContainsKey(security))
                {
                    //计算历史波动率不考虑剩余到期时间
                    double value = await OptionSenseFieldCalc.CalcHistoryVolatilityAsync(security, "0");
                    _historyVolatilityCache[security] = value;
                }
            }

            if (_historyVolatilityCache.Any())
            {
                var result = _historyVolatilityCache.First().Value;
                if (_targetSecurityList.Count > 0)
                {
                    result = _historyVolatilityCache[_targetSecurityList[0]];
                }

                result = result * 100;
                result = Math.Round(result, 2, MidpointRounding.ToEven);

                // Setting the text raises the box's TextChanged handler, which stores the value
                // and requests a recalculation.
                _ = Application.Current.Dispatcher.InvokeAsync(async () =>
                {
                    ImplyVolatilityTbx.Text = double.IsNaN(result) ? "--" : result.ToString();
                });
            }
        }

        /// <summary>
        /// Requests the underlyings' latest prices and writes the latest price of the first entry
        /// in the reply into the target price box. Nothing is written when the reply is empty or
        /// lacks a latest price.
        /// </summary>
        private async Task UpdateTargetPriceAsync()
        {
            List<QuoteField> quoteFields = new List<QuoteField> { QuoteFields.full_code, QuoteFields.latest };
            var resps = await DataCenterWrap.RequestRealtimeV2(_targetSecurityList, quoteFields);
            RealtimeReplyData reponse = new RealtimeReplyData(resps);
            resps.Reset();
            Dictionary<Security, Dictionary<Field, object>> data = reponse.data;
            if (data.Any())
            {
                if (data.First().Value.TryGetValue(QuoteFields.latest, out object latest))
                {
                    _ = Application.Current.Dispatcher.InvokeAsync(async () =>
                    {
                        TargetPriceTbx.Text = latest.ValueAsString();
                    });
                }
            }
        }

        /// <summary>
        /// Stops pushes and clears the underlying list and option snapshot. The option list, leg
        /// models and volatility cache are kept.
        /// </summary>
        public void ClearCache()
        {
            PushStop();
            _targetSecurityList.Clear();
            _optionSecurityFieldDic.Clear();
        }

        #region UI操作
        /// <summary>
        /// Refetches the rate; the box's TextChanged handler then recalculates.
        /// </summary>
        private async void RiskFreeBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            RiskFreeTbx.Text = await EarningRatioManager.Getinstance().RequestEarningRatio();
        }

        private async void ImplyVolatilityBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                await UpdateImplyVolatilityAsync();
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "OptionCalculate." + nameof(ImplyVolatilityBtn_MouseLeftButtonUp));
            }
        }

        private async void TargetPriceBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                await UpdateTargetPriceAsync();
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "OptionCalculate." + nameof(TargetPriceBtn_MouseLeftButtonUp));
            }
        }

        /// <summary>
        /// A cleared picker keeps the previous _date but still requests a recalculation.
        /// </summary>
        private void CurDatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CurDatePicker.SelectedDate.HasValue)
            {
                _date = CurDatePicker.SelectedDate.Value;
            }
            UpdateOptionCalcualteDataAsync();
        }

        private void TargetPriceTbx_TextChanged(object sender, TextChangedEventArgs e)
        {
            // TryParse leaves 0 on failure, so this resets to NaN to make the calculation see a
            // missing price rather than zero.
            if (!double.TryParse(TargetPriceTbx.Text, out _targetPrice))
            {
                _targetPrice = double.NaN;
            }
            UpdateOptionCalcualteDataAsync();
        }

        private void ImplyVolatilityTbx_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Stores the raw text rather than the parsed number; CalcOptSenseField parses it
            // again.
            if (double.TryParse(ImplyVolatilityTbx.Text, out double target))
            {
                _implyVolatility = ImplyVolatilityTbx.Text;
            }
            else
            {
                _implyVolatility = "--";
            }
            UpdateOptionCalcualteDataAsync();
        }

        private void RiskFreeTbx_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!double.TryParse(RiskFreeTbx.Text, out _riskFree))
            {
                // Unparsable text becomes NaN instead of the 0 that TryParse leaves.
                _riskFree = double.NaN;
            }
            UpdateOptionCalcualteDataAsync();
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Tab moves focus to the next control, wrapping around after the last one.
            if (e.Key == Key.Tab)
            {
                TraversalRequest tRequest = new TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next);
                tRequest.Wrapped = true;
                (sender as TextBox).MoveFocus(tRequest);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the current debounce token source whatever the disposing flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            _cancellationToken.Dispose();
        }
        #endregion
    }
}
