/*
 * Plots how one greek of a multi-leg option strategy, chosen by Field, changes as the underlying
 * price moves across a range. ChangeOptionStrategy stores the strategy and selected legs and
 * restarts the data feed. Chart_OnStartup then loads the risk-free rate and hands off to
 * StartUpAsync, which pulls realtime quotes for the option and underlying securities, refreshes
 * each leg through UpdateModelFileld, and builds a price grid. Each sampled price becomes a
 * combined greek in GetOptionSenstiveFieldValue, which evaluates every leg with CalcOptSenseField
 * and merges the results with the strategy's operators. The sampled points, the current-price mark
 * and the axis ranges are written to the series packs and axis helpers before the chart is
 * started, and two per-option caches cleared on each startup hold implied volatilities and greek
 * values.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Windows.Controls;
using GalvoLin;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Core.Protocols;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.UI;
using Weldalio.Util;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.Widgets.Analysis.Piplines;
using System.Collections.Generic;
using Weldalio.Interface;
using Flight.Base;
using Weldalio.Core;
using Weldalio.Widgets.SeriesPacks;
using Jalsavan.Sdk;
using System.Linq;
using Weldalio.Sdk;
using Weldalio.Sdk.OptionStrategy;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 此控件为期权组合希腊字母敏感性图
    /// </summary>
    public class OptionSentiveChart : ChartWidget, INewThemeColorChangedInterface, Weldalio.Context.IFieldSettable
    {
        private PriceXAxis _axisX;
        private ContinuousAxis _axisY;
        private PolyLineSeriesVisual _lineSeries;
        private OptionProfitMarkVisual _dataMark;  //现价标记
        private OptionSenstiveSeriesPack _dataPack;     //走势图价格系列
        private OptionSenstiveSeriesPack _pointMarkPack;    //价格点标记系列
        private XaxisPricePipeLine _xaxisPricePipeLine;     //横坐标转换价格逻辑
        /// <summary>
        /// Receives the lowest and highest non-NaN greek values of the plotted points, or 0 and 0
        /// when no legs are selected.
        /// </summary>
        private YAxisAsymmetry<double> _yAxisAsymmetry;
        private OptionStrategy _strategy;

        public OptionStrategy CurOptionStrategy
        {
            get => _strategy;
            // A null strategy is ignored, so the previous strategy stays in place;
            // GetOptionSenstiveFieldValue reads its operators for every sampled price.
            set {
                if (value != null)
                {
                    _strategy = value;
                }
            }
        }

        private List<Security> _targetSecurityList;  //对应标的列表
        private List<Security> _optionSecurityList; //对应期权列表
        private List<OptionStrategySelectModel> _selectModelList;    //选中列表
        public List<OptionStrategySelectModel> SelectModelList
        {
            get => _selectModelList;
            set
            {
                _selectModelList = value;
                // Setting the legs also rebuilds the distinct option and underlying security lists
                // that StartUpAsync requests quotes for; two legs on the same option produce one
                // entry.
                _optionSecurityList = value.Select(x => x.OptionSecurity).Distinct().ToList();
                _targetSecurityList = value.Select(x => x.TargetSecurity).Distinct().ToList();
            }
        }
        /// <summary>
        /// Only the key "现价" is written in this class; asc compares axis values against it to draw
        /// the current-price line.
        /// </summary>
        private Dictionary<string, double> _keyPointDic;//价格重要点集合 可选择，止损，行权，现价
        /// <summary>
        /// Replaced on each startup with the underlying reply; its latest prices feed both the
        /// implied-volatility calculation and the current-price point.
        /// </summary>
        private Dictionary<Security, Dictionary<Field, object>> _targetSecurityFieldDic; //标的证券 对应字段值
        /// <summary>
        /// Filled by UpdateModelFileld with one exercise price per leg; StartUpAsync uses its
        /// smallest and largest values to decide whether the X range is padded.
        /// </summary>
        private List<double> _executePriceList;    //行权价集合，每期权行权价不同
        /// <summary>
        /// The limit lists only get entries for underlyings whose reply carries both limits as
        /// non-NaN numbers, so they can be shorter than the leg list or empty.
        /// </summary>
        private List<double> _targetLowerList;  //跌停价
        private List<double> _targetUpperList;  //涨停价
        private List<double> _priceStepList;  //相应标的价差
        private List<int> _digitList;   //期权小数点位数
        /// <summary>
        /// The greek being plotted; it picks the calculator field in CalcOptSenseField and is
        /// passed to the combining step in GetOptionSenstiveFieldValue.
        /// </summary>
        public Field Field { get; set; }
        /// <summary>
        /// Keyed by option security, then by moved underlying price; holds the greek computed at
        /// that price so a repeated price for the same option is not recalculated.
        /// </summary>
        private ConcurrentDictionary<Security, ConcurrentDictionary<double, double>> _senstiveDataCache = new ConcurrentDictionary<Security, ConcurrentDictionary<double, double>>();  //敏感性字母值缓存
        /// <summary>
        /// Keyed by option security, then by the underlying's latest price; implied volatility
        /// depends on the current quotes, not on the moved price, so one value serves the whole
        /// grid.
        /// </summary>
        private ConcurrentDictionary<Security, ConcurrentDictionary<double, double>> _impliedVolatilityCache = new ConcurrentDictionary<Security, ConcurrentDictionary<double, double>>();
        /// <summary>
        /// Kept as a percentage and divided by 100 before it reaches the calculator, so 2.5 is
        /// passed as 0.025.
        /// </summary>
        private double EarningRatio; //无风险利率
        public OptionSentiveChart()
        {
            this._keyPointDic = new Dictionary<string, double>();
            this._targetSecurityFieldDic = new Dictionary<Security, Dictionary<Field, object>>();
        }

        /// <summary>
        /// A new width changes how densely StartUpAsync samples the grid, so the chart is rebuilt.
        /// </summary>
        private void OptionProfitChartPack_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            this.StartDataFeed();
        }

        private async void Chart_OnStartup(ChartWidget chart, IEnumerable<SeriesPackBase> packs)
        {
            try
            {
                // Sampling density is tied to the pixel width, so nothing is drawn until the
                // control is loaded and has a non-zero width.
                int width = (int)this.ActualWidth;
                if (!this.IsLoaded || width == 0)
                {
                    return;
                }
                double dBA;
                // If the reply does not parse as a number, EarningRatio keeps its previous value,
                // which starts at 0.
                if (double.TryParse(await EarningRatioManager.Getinstance().RequestEarningRatio(), out dBA))
                {
                    EarningRatio = dBA;
                }
                // StartUpAsync is not awaited here; it catches and logs its own exceptions.
                _ = this.StartUpAsync(chart, packs, width);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// width sets how many grid prices are skipped between samples; see the step calculation
        /// below.
        /// </summary>
        private async Task StartUpAsync(ChartWidget chart, IEnumerable<SeriesPackBase> packs, int width)
        {
            try
            {
                List<Security> optsecurityList = _optionSecurityList;
                List<Security> tempTarSecList = _targetSecurityList;
                // With no legs there is nothing to price, so the axes and packs are cleared and
                // the empty chart is started.
                if (!optsecurityList.Any() || !_targetSecurityList.Any())
                {
                    SetDefault();
                    await StartAsync(packs);
                    return;
                }
                List<QuoteField> optQuoFields = new()
                {
                    QuoteFields.full_code,
                    QuoteFields.latest,
                    QuoteFields.option_exercise_day
                };

                //获取选择期权最新价;
                var reps = await DataCenterWrap.RequestRealtimeV2(optsecurityList, optQuoFields);
                var optionSecurityreply = new RealtimeReplyData(reps);
                reps.Reset();

                List<QuoteField> tarQuoFields = new()
                {
                    QuoteFields.full_code,
                    QuoteFields.latest,
                    QuoteFields.upperlim,
                    QuoteFields.lowerlim
                };
                //获取标的最新价，涨停价，跌停价
                var tarReps = await DataCenterWrap.RequestRealtimeV2(tempTarSecList, tarQuoFields);
                RealtimeReplyData tarSecurityreply = new RealtimeReplyData(tarReps);
                tarReps.Reset();
                // UpdateModelFileld must run before the range calculation, because it refills the
                // per-leg exercise price, limit, step and digit lists read below.
                _targetSecurityFieldDic = tarSecurityreply.data;
                UpdateModelFileld(optionSecurityreply.data, tarSecurityreply.data);
                // Quotes have just been refreshed, so cached volatilities and greeks from the
                // previous run are discarded.
                _senstiveDataCache.Clear();
                _impliedVolatilityCache.Clear();

                #region 一些计算
                //X轴最大，最小值
                double min = 0, max = 0;
                // The exercise-price table is looked up only for the first underlying; when it
                // lists at least two strikes their span becomes the X range, otherwise the range
                // comes from the limit prices and the legs' exercise prices.
                var strExePriceList = OptionCommon.TargetSecurityExePriceListDic.TryGetValue(tempTarSecList.FirstOrDefault(), out var dataList);
                if (strExePriceList && dataList.Count >= 2)
                {
                    var list = dataList.Select(o => OptionCommon.GetExercisePrice(o, out var _)).ToList();
                    if (list != null && list.Any())
                    {
                        min = list.Min();
                        max = list.Max();
                    }
                }
                else
                {
                    //最小值，min:跌停价和行权价的最小值
                    if (_targetLowerList.Count > 0 && _executePriceList.Count > 0)
                    {
                        // For example a lower limit of 2.7 with strikes 3.0 and 3.5 gives min 2.7;
                        // if a limit list is empty that end stays 0.
                        min = Math.Min(_targetLowerList.Min(), _executePriceList.Min());
                    }
                    //最大值
                    if (_targetUpperList.Count > 0 && _executePriceList.Count > 0)
                    {
                        max = Math.Max(_targetUpperList.Max(), _executePriceList.Max());
                    }
                }
                //最小值等于行权价时，减去最大值-最小值的1/8
                bool isMinPriceZero = min == _executePriceList.Min();  //最小值是不是行权价
                bool IsMaxPriceZero = max == _executePriceList.Max();  //最大值是不是行权价
                // When an end of the range lands on a leg's strike it is pushed out by one eighth
                // of the span, and min is never lowered below 0. For example min 3.0 and max 3.8,
                // both strikes, give a span of 0.1 and a range of 2.9 to 3.9. In the single-end
                // cases the eighth is taken from the span at that moment.
                if (isMinPriceZero && IsMaxPriceZero)
                {
                    double priceSpan = (max - min) / 8;
                    min -= priceSpan;
                    min = min < 0 ? 0 : min;
                    max += priceSpan;
                }
                else if (isMinPriceZero)
                {
                    min -= (max - min) / 8;
                    min = min < 0 ? 0 : min;
                }
                else if (IsMaxPriceZero)
                {
                    max += (max - min) / 8;
                }

                // The largest leg digit count is used for rounding, so the finest tick among the
                // legs is kept.
                int digit = _digitList.Max();
                // The grid spacing is derived from all legs' price steps; see CalculateDecimalLCM.
                double priceStep = this.CalculateDecimalLCM();
                // min is truncated down to a multiple of the spacing and max raised to the next
                // multiple; the remainder is rounded to 6 places so tiny floating errors do not
                // count as off-grid. For example spacing 0.01 and min 2.905 give 2.9.
                if (Math.Round(min % priceStep, 6) != 0)
                {
                    min = ((int)(min / priceStep)) * priceStep;
                }
                if (Math.Round(max % priceStep, 6) != 0)
                {
                    max = ((int)(max / priceStep) + 1) * priceStep;
                }
                min = Math.Round(min, digit);
                max = Math.Round(max, digit);
                int step = 1;
                int pointCount = (int)((max - min) / priceStep);
                // pointCount is the number of grid prices from min to max, one more when max is
                // off the grid. For example min 2.9, max 3.9 and spacing 0.001 give about 1001
                // points.
                pointCount = (max - min) % priceStep > 0 ? pointCount + 2 : pointCount + 1;
                // step is how many grid prices lie between samples. With 1001 points and width
                // 500, 1001 % 500 is 1, so step is 3 and then 30; with exactly 1000 points it is 2
                // * 2 = 4 and then 40; with fewer points than pixels it is 1 and then 10.
                step = pointCount % width > 0 ? (pointCount / width) + 1 : (pointCount / width) * 2;
                step *= 10;
                Dictionary<double, double> pointDic = new Dictionary<double, double>();
                Dictionary<double, double> keyPointDic = new();
                // All greek evaluations for the grid run on a worker thread so the caller is not
                // held while the legs are priced.
                await Task.Run(() => {
                    for (int i = 0; i < pointCount; i++)
                    {
                        // Grid prices at or past max are never sampled; max itself is added by the
                        // check below.
                        if (min + priceStep * i >= max)
                        {
                            break;
                        }
                        if (i % step == 0)
                        {
                            double senfield = GetOptionSenstiveFieldValue(min + priceStep * i);
                            double key = Math.Round(min + priceStep * i, digit);
                            pointDic[key] = senfield;
                        }
                        // On the last grid price before max, max is added as the final point and
                        // the loop ends, so the right edge is plotted even when it falls between
                        // samples.
                        if (min + priceStep * i < max && (min + priceStep * (i + 1) >= max))
                        {
                            double senfield = GetOptionSenstiveFieldValue(max);
                            pointDic[max] = senfield;
                            break;
                        }
                    }
                }
                );
                //现价
                _keyPointDic.Remove("现价");
                // The latest underlying price is plotted only when it lies inside the range; with
                // several underlyings the last one in range owns the "现价" key.
                foreach (var security in tempTarSecList)
                {
                    if (!_targetSecurityFieldDic.ContainsKey(security))
                    {
                        // An underlying missing from the reply ends the method here, so the axes
                        // and packs keep their previous data and the chart is not restarted.
                        return;
                    }
                    double lastPrice = _targetSecurityFieldDic[security][QuoteFields.latest].ValueAsDouble();
                    if (!double.IsNaN(lastPrice) && lastPrice >= min && lastPrice <= max)
                    {
                        _keyPointDic["现价"] = lastPrice;
                        double senseKeyPointSenseValue = GetOptionSenstiveFieldValue(lastPrice);
                        pointDic[lastPrice] = senseKeyPointSenseValue;
                        keyPointDic[lastPrice] = senseKeyPointSenseValue;
                    }

                }
                //绘制初始图表
                #region X坐标轴
                max = pointDic.Keys.Max();
                // The X range is read back from the sampled keys, which include max and may
                // include the current price; an empty point set throws and is logged by the catch.
                min = pointDic.Keys.Min();
                //X轴5个点 (max - min) / 4 + min
                double splitValue = (max - min) / 4;
                // Five evenly spaced labels; for min 2.9 and max 3.9 they are 2.9, 3.15, 3.4, 3.65
                // and 3.9.
                List<double> xAxisKeyList = new List<double>()
                {
                    min,
                    Math.Round(min + splitValue, digit),
                    Math.Round(min + splitValue * 2 , digit),
                    Math.Round(min + splitValue * 3 , digit),
                    max
                };
                _xaxisPricePipeLine.DoubleOffsetSplits = xAxisKeyList;
                //X坐标轴
                #endregion
                #region Y坐标轴最大、最小值获取
                Dictionary<double,double> _pointDic = new Dictionary<double, double>(pointDic);
                // NaN values from legs without quotes or failed calculations are left out of the
                // range; if every value is NaN both limits become NaN.
                double YAxisMax = _pointDic.Values.Any(value => !double.IsNaN(value)) ? _pointDic.Values.Where(value => !double.IsNaN(value)).Max() : double.NaN;
                double YAxisMin = _pointDic.Values.Any(value => !double.IsNaN(value)) ? _pointDic.Values.Where(value => !double.IsNaN(value)).Min():double.NaN;

                _yAxisAsymmetry.YMax = YAxisMax;
                _yAxisAsymmetry.YMin = YAxisMin;
                #endregion
                #region 绘制
                // The line series gets its points ordered by price, since the current price was
                // added after the grid.
                _dataPack.PointData = pointDic.OrderBy(x => x.Key).ToDictionary(o => o.Key, p => p.Value);//走势图      
                // The mark pack holds only the current-price point, or nothing when it was out of
                // range.
                _pointMarkPack.PointData = keyPointDic;

                await this.StartAsync(packs);

                #endregion
                #endregion
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "OptionSentiveChart.StartUpAsync", "");
            }
        }

       
        #region 获取期权组合中指定模块的希腊字段值
        /// <summary>
        /// 获取期权组合中指定模块的希腊字段值
        /// </summary>
        /// <param name="movePrice"></param>
        /// <returns></returns>
        private double GetOptionSenstiveFieldValue(double movePrice)
        {
            // Each leg's greek is collected in SelectModelList order, so the list lines up with
            // the operators adapted from the strategy. A leg without a latest underlying price
            // contributes NaN.
            List<object> securityFields = new List<object>();
            // movePrice is the hypothetical underlying price being plotted, while each leg's own
            // underlying latest price is passed separately for backing out implied volatility.
            foreach (var model in this.SelectModelList)
            {
                if (_targetSecurityFieldDic.TryGetValue(model.TargetSecurity, out var securityField))
                {
                    if (securityField.TryGetValue(QuoteFields.latest, out var obj))
                    {
                        double targetPrice = obj.ValueAsDouble();

                        double targetSenstiveValue = CalcOptSenseField(model, movePrice, targetPrice);

                        securityFields.Add(targetSenstiveValue);
                        continue;
                    }
                }
                securityFields.Add(double.NaN);
            }
            // The strategy's operators are adapted to the selected legs, then the per-leg values
            // are combined according to Field.
            List<string> operates = CurOptionStrategy.GetOperates();
            List<string> targetOperates = OptionStrategySecurityHelper.GetAdapteOperates(SelectModelList, operates);
            double finalZuheSenstiveValue = OptionStrategySecurityHelper.GetGroupSecurityFieldValue(Field, securityFields, targetOperates, null).ValueAsDouble();
            return finalZuheSenstiveValue;

        }

        #endregion

        #region 更新现价字段，行权价字段，跌停价字段，涨停价字段，交割日字段，最小价格步长
        /// <summary>
        /// 更新现价字段，行权价字段，跌停价字段，涨停价字段，交割日字段，最小价格步长
        /// </summary>
        /// <param name="optSecurityFieldDic"></param>
        /// <param name="tarSecurityFieldDic"></param>
        private void UpdateModelFileld(Dictionary<Security, Dictionary<Field, object>> optSecurityFieldDic, Dictionary<Security, Dictionary<Field, object>> tarSecurityFieldDic)
        {
            // Every per-leg list is rebuilt from scratch, one entry per leg in SelectModelList
            // order, except the limit lists which may skip legs.
            _digitList.Clear();
            _executePriceList.Clear();  //行权价集合          
            _targetUpperList.Clear(); //涨跌停价集合
            _targetLowerList.Clear();//涨跌停价集合 
            _priceStepList.Clear();//最小变动单位集合     
            VarietyInfo varietyInfo = null;
            // varietyInfo and priceStep live outside the loop, so a leg whose market matches none
            // of the branches below, or whose variety is not found, keeps the previous leg's
            // values; a first such leg gets 0.
            double priceStep = 0;   //最小变动价位  
            foreach (var selectModel in SelectModelList)
            {
                if (optSecurityFieldDic.TryGetValue(selectModel.OptionSecurity, out var fieldvalue))
                {
                    // OptLatest only changes when the quote is a non-NaN double; otherwise the leg
                    // keeps its earlier option price.
                    if (fieldvalue.TryGetValue(QuoteFields.latest, out var obj) && obj is double latest)
                    {
                        if (!double.IsNaN(latest))
                        {
                            selectModel.OptLatest = latest;
                        }
                    }
                }
                if (optSecurityFieldDic.TryGetValue(selectModel.OptionSecurity, out var optfieldvalue))
                {
                    //距离行权日天数
                    if (optfieldvalue.TryGetValue(QuoteFields.option_exercise_day, out var expireDayObj))
                    {
                        // A value that does not parse as yyyyMMdd leaves result at
                        // DateTime.MinValue, which gives a negative day count and so 0 below.
                        DateTime.TryParseExact(expireDayObj.ToString(), "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out DateTime result);
                        // Days to exercise are counted from today and floored at 0 for expired
                        // options.
                        int expireDay = result.Subtract(DateTime.Today).Days < 0 ? 0 : result.Subtract(DateTime.Today).Days; //距离到期日天数
                        selectModel.LeftDays = expireDay;
                    }
                }
                //期权行权价格 涨停 跌停
                //标的： 最小变动价格 小数点后位数 现价 涨停 跌停
                if (selectModel.TargetSecurity.Market.IsOnlyChinaFutures())
                {
                    // Futures steps come from the variety table, keyed by the variety part of the
                    // underlying code.
                    var code_f = new Code_F(selectModel.TargetSecurity.Code.ToString() as string);
                    string code = code_f.GetVarietyCode();
                    if (VarietyManager.VarietyInfos.ContainsKey(code))
                    {
                        varietyInfo = VarietyManager.VarietyInfos[code];
                    }
                    if (varietyInfo != null)
                    {
                        priceStep = varietyInfo.PriceStep;
                    }
                }
                else if (selectModel.TargetSecurity.Market == Markets.ShanghaiIndex) //沪深指数
                {
                    priceStep = 0.01;
                }
                else if (selectModel.TargetSecurity.Market == Markets.ShanghaiFund || selectModel.TargetSecurity.Market == Markets.ShenzhenFund)
                {//上证基金  深证基金
                    priceStep = 0.001;
                }
                selectModel.PriceStep = priceStep;
                int index = priceStep.ToString().IndexOf(".");
                // The digit count is the number of characters after the decimal point in the
                // step's text, so 0.001 gives 3 and 1 gives 0.
                selectModel.Digit = (index < 0) ? 0 : priceStep.ToString().Substring(index + 1).Length;//小数点后位数    
                _executePriceList.Add(selectModel.ExecutePrice);    
                _priceStepList.Add(priceStep);
                _digitList.Add(selectModel.Digit);
                // Limit prices are added only when both are present and not NaN.
                if (tarSecurityFieldDic.ContainsKey(selectModel.TargetSecurity) && tarSecurityFieldDic[selectModel.TargetSecurity].ContainsKey(QuoteFields.upperlim) && tarSecurityFieldDic[selectModel.TargetSecurity].ContainsKey(QuoteFields.lowerlim))
                {
                    double upperlim = tarSecurityFieldDic[selectModel.TargetSecurity][QuoteFields.upperlim].ValueAsDouble();
                    double lowerlim = tarSecurityFieldDic[selectModel.TargetSecurity][QuoteFields.lowerlim].ValueAsDouble();
                    if (!double.IsNaN(upperlim) && !double.IsNaN(lowerlim))
                    {
                        _targetLowerList.Add(lowerlim);//跌停价
                        _targetUpperList.Add(upperlim);//涨停价
                    }
                }
            }
        }
        #endregion
        #region 计算某模块的希腊字母指标敏感性
        /// <summary>
        /// Returns the greek for one leg at movePrice; targetPrice is the underlying's current
        /// price and is used only to back out implied volatility from the option's latest price.
        /// </summary>
        private double CalcOptSenseField(OptionStrategySelectModel model, double movePrice, double targetPrice)
        {
            double senField = double.NaN;
            Security targetSecurity = model.TargetSecurity;
            Security optSecurity = model.OptionSecurity;
            // A cached NaN is not reused, so a failed calculation is retried on the next call.
            if (this._senstiveDataCache.TryGetValue(optSecurity, out var cache) && cache.TryGetValue(movePrice, out var cacheSenseValue) && !double.IsNaN(cacheSenseValue))
            {
                return cacheSenseValue;
            }
            
            // Futures and spot underlyings use module C, all others use BS.
            OptCalcModule module = targetSecurity.Market.IsFutureOrSpot() ? OptCalcModule.C : OptCalcModule.BS;
            double impliedVolatility = 0;
            // Implied volatility is solved from the option's latest price with HasVolatility
            // false, and is recalculated only when no non-NaN value is cached for this option and
            // underlying price.
            if (!this._impliedVolatilityCache.TryGetValue(optSecurity,out var cache2) ||
                !cache2.TryGetValue(targetPrice,out impliedVolatility) || double.IsNaN(impliedVolatility))
            {
                var optData = new OptionData()
                {
                    OptType = model.IsCall ? OptDirType.Call : OptDirType.Put,
                    Step = 50,
                    RiskFreeRate = this.EarningRatio/100,
                    TgtPrice = targetPrice,
                    ExePrice = model.ExecutePrice,
                    ExpireDay = model.LeftDays,
                    OptPrice = model.OptLatest,
                    HasVolatility = false,
                    Volatility = 0
                };
                OptCalcField impliedvolatilityField = OptionSenseFieldCalc.GetOptCalcField(QuoteFields.implied_volatility);
                impliedVolatility = OptionSenseFieldCalc.CalcSensitive(module, impliedvolatilityField, optData);
                // A result of exactly 0.0001 is stored as NaN, and that NaN is then passed as the
                // volatility of the second calculation.
                if (impliedVolatility == 0.0001)
                {
                    impliedVolatility = double.NaN;
                }
                if (!_impliedVolatilityCache.TryGetValue(optSecurity,out var cache3))
                {
                    cache3 = new ConcurrentDictionary<double, double>();
                    _impliedVolatilityCache[optSecurity] = cache3;
                }
                cache3[targetPrice] = impliedVolatility;
            }
            // The second pass prices the leg at the moved underlying price with the volatility
            // fixed, keeping strike, days and rate from the first pass, so the curve reflects only
            // the price move.
            var optData2 = new OptionData()
            {
                OptType = model.IsCall ? OptDirType.Call : OptDirType.Put,
                Step = 50,
                RiskFreeRate = this.EarningRatio / 100,
                TgtPrice = movePrice,
                ExePrice = model.ExecutePrice ,
                ExpireDay = model.LeftDays,
                OptPrice = model.OptLatest,
                HasVolatility = true,
                Volatility = impliedVolatility
            };
            OptCalcField carfield = OptionSenseFieldCalc.GetOptCalcField(Field);
            senField = OptionSenseFieldCalc.CalcSensitive(module, carfield, optData2);
            // The greek is cached under the moved price, so a later call with the same price for
            // this option returns it until the next startup clears the cache.
            if (!_senstiveDataCache.ContainsKey(optSecurity))
            {
                _senstiveDataCache[optSecurity]=new ConcurrentDictionary<double, double>();
            }
            _senstiveDataCache[optSecurity][movePrice]=senField;
            return senField;
        }
        #endregion

        #region 计算小数的最小公倍数
        /// <summary>
        /// Each price step is scaled to an integer by 10 to the power of its decimal places; the
        /// integers are folded pairwise with MathHelper.CalculateLCM, and so are the scales, and
        /// the first result divided by the second is the grid spacing. A single step of 0.05 gives
        /// scale 100 and integer 5, so the spacing is 5 / 100 = 0.05.
        /// </summary>
        private double CalculateDecimalLCM()
        {
            // 转换成整数 根据每个Double数据获取小数位数
            int[] scales = _priceStepList.Select(num =>
             {// 将数字转换为字符串，以处理小数点后的位数
                 // The decimal places are counted from the text after '.', so 0.01 gives 2 places
                 // and scale 100, and 2 gives 0 places and scale 1.
                 string numStr = num.ToString("G");

                 // 计算小数点后的位数
                 int decimalPlaces = numStr.Contains('.') ? numStr.Length - numStr.IndexOf('.') - 1 : 0;

                 return (int)Math.Pow(10, decimalPlaces);
             }).ToArray();
            // 如果数字是double类型,有小数 转换为整数
            int[] ints = _priceStepList.Select((num, index) => (int)(num * scales[index])).ToArray();
            // 计算所有数字的最小公倍数
            int num2 = ints.Aggregate(MathHelper.CalculateLCM);
            // 计算缩放倍数的最小公倍数，用于还原为小数
            int coprime = scales.Aggregate(MathHelper.CalculateLCM);
            // Dividing by the combined scale turns the integer result back into a price.
            return (double)num2 / (double)coprime;
        }
        #endregion
        #region 当无选择模块时，清空现有数据

        /// <summary>
        /// 当无选择模块时，清空现有数据
        /// </summary>
        private void SetDefault()
        {
            // Clears the axis ranges, both packs and the key points so an empty selection draws
            // nothing.
            _yAxisAsymmetry.YMin = 0;
            _yAxisAsymmetry.YMax = 0;
            _xaxisPricePipeLine.DoubleOffsetSplits.Clear();
            _dataPack.PointData.Clear();
            _pointMarkPack.PointData.Clear();
            this._keyPointDic.Clear();

        }

        #endregion
        #region 更新组合或选择标的

        /// <summary>
        /// A null strategy leaves the current one in place, but the legs are always replaced before
        /// the chart is rebuilt.
        /// </summary>
        public void ChangeOptionStrategy(OptionStrategy strategy, List<OptionStrategySelectModel> selectModelList)
        {            
            CurOptionStrategy = strategy;
            SelectModelList = selectModelList;
            this.StartDataFeed();
        }

        #endregion

        #region 主题切换时重绘
        /// <summary>
        /// 主题切换时重绘
        /// </summary>
        public void HandleThemeColorChanged()
            => this.StartDataFeed();
        #endregion
        #region 委托，价格轴画现价线
        /// <summary>
        /// 委托，价格轴画现价线
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        bool asc(IVariable x, GalvoLin.Value<double> y)
        {
            // Exact equality is used, so the axis value must be the same double as the stored
            // current price to draw the line.
            if (x is GalvoLin.Value<double> value && (_keyPointDic.ContainsKey("现价")) && _keyPointDic["现价"] == value.Data)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
