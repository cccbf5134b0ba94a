/*
 * Draws the profit-and-loss curve of an option strategy against the underlying price, with marks
 * at the current price, the strikes and the break-even points. A strategy change or a resize calls
 * StartDataFeed, and the OnStartup handler runs StartUpAsync. StartUpAsync collapses bursts of
 * calls into one run and requests realtime quotes for the option and underlying legs. It then lets
 * UpdateModelFileld fill each leg's premium, price step and break-even price, together with the
 * shared lists of strikes, limits, steps and digits. From these it picks an X range snapped to a
 * common price step, samples GetOptionStrategyProfit across it, sets both axes and hands a curve
 * dictionary and a key-point dictionary to two series packs, while _keyPointDic, rebuilt on every
 * run, is what the mark groups' conditions look up.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Flight.Base;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.OptionStrategy;
using Weldalio.Util;
using Weldalio.Widgets.Analysis.Piplines;
using Weldalio.Widgets.Templates;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using static Weldalio.UI.Theme;
using Weldalio.UI;
using Jalsavan.Sdk;
using Weldalio.CompositeControl.OptionControl;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The per-leg lists are mutable fields shared by UpdateModelFileld, StartUpAsync and the
    /// profit methods. Within one run they must be filled by UpdateModelFileld before the range and
    /// profit code reads them.
    /// </summary>
    public class OptionProfitChartPack : ChartWidget, INewThemeColorChangedInterface
    {
        #region 图形组件

        /// <summary>
        /// 取消令牌源
        /// </summary>
        private CancellationTokenSource _cancellationToken;
        /// <summary>
        /// X轴
        /// </summary>
        private PriceXAxis axisX;
        /// <summary>
        /// Y轴
        /// </summary>
        private ContinuousAxis axisY;
        /// <summary>
        /// 预期收益值组里
        /// </summary>
        private PolyLineSeriesVisual lineSeries;
        /// <summary>
        /// 盈亏图上涨下跌阴影
        /// </summary>
        private RaiseFallShadowVisual raiseFallShadow;
        /// <summary>
        /// 期权盈亏关键点
        /// </summary>
        private OptionProfitMarkVisual optionMark;

        #endregion

        #region 控制图形显示组件

        /// <summary>
        /// 盈亏数据
        /// </summary>
        private Weldalio.Widgets.SeriesPacks.OptionProfitPack optionPake;
        /// <summary>
        /// X轴管道
        /// </summary>
        private XaxisPricePipeLine _xaxisPricePipeLine;
        /// <summary>
        /// Y轴非对称性
        /// </summary>
        private YAxisAsymmetry<double> _yAxisAsymmetry;
        /// <summary>
        /// 0轴隐藏精度
        /// </summary>
        private readonly double ZeroHideValue = 0.04d;

        #endregion

        #region 属性值

        /// <summary>
        /// 当前选择的策略
        /// </summary>
        public OptionStrategy CurOptionStrategy
        {
            get
            {
                return _strategy;
            }
            set
            {
                // A null assignment is ignored and the previous strategy stays.
                // ChangeOptionStrategy writes _strategy directly and can still store null, which
                // the null checks in StartUpAsync and GetOptionStrategyProfit handle.
                if (value != null)
                {
                    _strategy = value;
                }
            }
        }
        /// <summary>
        /// 选择的价差组合
        /// </summary>
        public List<OptionStrategySelectModel> SelectModelList
        {
            get
            {
                return _selectModelList;
            }
            set
            {
                // The value must not be null, because the next two lines enumerate it.
                _selectModelList = value;
                // Legs that share one option or one underlying appear only once in the quote
                // request lists, using the default equality of Security.
                _optionSecurityList = value.Select(x => x.OptionSecurity).Distinct().ToList();
                _targetSecurityList = value.Select(x => x.TargetSecurity).Distinct().ToList();
            }
        }

        #endregion

        #region 成员变量

        /// <summary>
        /// 总权利金
        /// </summary>
        private double _totalRolty;
        /// <summary>
        /// 组合中每一个商品的盈亏平衡点列表
        /// </summary>
        private List<double> _balancePriceList = new List<double>();
        /// <summary>
        /// 组合中不同商品的行权价格
        /// </summary>
        private List<double> _executePriceList = new List<double>();
        /// <summary>
        /// 组合中所有标的下界列表
        /// </summary>
        private List<double> _targetLowerList = new List<double>();
        /// <summary>
        /// 组合中所有标的上界列表
        /// </summary>
        private List<double> _targetUpperList = new List<double>();
        /// <summary>
        /// 组合中每个标的价格最小变动单位列表
        /// </summary>
        private List<double> _priceStepList = new List<double>();
        /// <summary>
        /// 组合中每个标的的精度列表
        /// </summary>
        private List<int> _digitList = new List<int>();
        /// <summary>
        /// 买卖方向
        /// </summary>
        private string _direction = string.Empty;
        /// <summary>
        /// 当前选择的策略
        /// </summary>
        private OptionStrategy _strategy = OptionStrategyManage.Instance.NoneStrategy;
        /// <summary>
        /// 期权合约
        /// </summary>
        private List<Security> _optionSecurityList = new List<Security>();
        /// <summary>
        /// 标的合约
        /// </summary>
        private List<Security> _targetSecurityList = new List<Security>();
        /// <summary>
        /// 选择的价差组合
        /// </summary>
        private List<OptionStrategySelectModel> _selectModelList = new List<OptionStrategySelectModel>();
        /// <summary>
        /// 标的行情关注字段
        /// </summary>
        private List<QuoteField> _targetFieldsList = new List<QuoteField>()
        {
            QuoteFields.full_code,
            QuoteFields.latest,
            QuoteFields.upperlim,
            QuoteFields.lowerlim,
        };
        /// <summary>
        /// 期权行情关注字段
        /// </summary>
        private List<QuoteField> _optionFieldsList = new List<QuoteField>()
        {
            QuoteFields.full_code,
            QuoteFields.security_name,
            QuoteFields.latest,
            QuoteFields.option_callput_flag,
            QuoteFields.option_exercise_price
        };
        /// <summary>
        /// 当前标的合约价格字典
        /// </summary>
        private Dictionary<Security, Dictionary<Field, object>> _targetSecurityFieldDic = new Dictionary<Security, Dictionary<Field, object>>();
        /// <summary>
        /// 当前期权合约价格字典
        /// </summary>
        private Dictionary<Security, Dictionary<Field, object>> _optionSecurityFieldDic = new Dictionary<Security, Dictionary<Field, object>>();
        /// <summary>
        /// 期权关键点图层
        /// </summary>
        private Weldalio.Widgets.SeriesPacks.OptionProfitPack optionMarkPake;
        /// <summary>
        /// 当价格等于盈亏平衡点的价格或行权价时，将该点添加到markvisual，并在xaxis中显示标识
        /// </summary>
        private Dictionary<string, double> _keyPointDic = new Dictionary<string, double>(); 

        #endregion

        #region 构造
        public OptionProfitChartPack()
        {
            // Each StartUpAsync run cancels and replaces this source, so only the latest run gets
            // past its delay.
            _cancellationToken = new CancellationTokenSource();
            #region 初始化图形组件

            // Shows the underlying price. Its tick positions are not fixed here; each run sets
            // them through _xaxisPricePipeLine.DoubleOffsetSplits.
            this.axisX = new PriceXAxis(AxisPosition.Bottom)
            {
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0}"),
                Name = "标的价格",
                IsInterregional = false,
                ShowGridLine = true,
                IsGridLineClose = true,
            };
            // Its bounds come from _yAxisAsymmetry, and each run rewrites its number format to
            // match the largest leg precision.
            this.axisY = new ContinuousAxis(AxisPosition.Left)
            {
                ValueDisplayScheme = DisplayFormattingFactory.CreateScheme("{0}"),
                ShowGridLine = true
            };

            this.lineSeries = new PolyLineSeriesVisual()
            {
                Name = "预计收益",
                BrushKey = BrushKeys.Blue6,
                LinePen = Weldalio.UI.Theme.Pens.MakePen(BrushKeys.Blue6),
            };

            // Shades the profit curve with a raise brush and a fall brush relative to
            // RaiseFallBase, which every run and SetDefault set to 0.
            this.raiseFallShadow = new RaiseFallShadowVisual()
            {
                Name = "",
                IsVisualEnable = false,
                IsDrawHead = false,
                RaiseBrush = BrushKeys.Red6,
                FallBrush = BrushKeys.Green6,
            };

            // Draws only the points placed in optionMarkPake. The three groups added below decide
            // which of those points get a mark, or a mark and a line.
            optionMark = new OptionProfitMarkVisual()
            {
                Name = "",
                IsVisualEnable = false,
                IsDrawHead = false,
                BrushKey = BrushKeys.Gray6,
            };


            #endregion

            this.Name = "期权预期收益";
            // The curve and its shading share one pack and so one PointData. The key points live
            // in a separate pack, so they are drawn from their own smaller dictionary.
            optionPake = new Weldalio.Widgets.SeriesPacks.OptionProfitPack(lineSeries, raiseFallShadow);
            this.optionMarkPake = new Weldalio.Widgets.SeriesPacks.OptionProfitPack(optionMark);

            //当价格等于现价时，将该点添加到markvisual
            optionMark.AddGroup(new DataGroup
            {
                GroupCondition = (x, y) =>
                {
                    // Matches only when X equals the stored current price exactly. That price is
                    // inserted into the mark data as the same double, so the equality holds.
                    if (x is Value<double> point && _keyPointDic.ContainsKey("现价") && _keyPointDic["现价"] == point.Data)
                    {
                        return true;
                    }
                    return false;
                },
                DrawPointLineTypes = new HashSet<DrawPointLineType>() { DrawPointLineType.Mark },
                Name = "现价"
            });
            //当价格等于行权价时，将该点添加到markvisual
            optionMark.AddGroup(new DataGroup
            {
                GroupCondition = (x, y) =>
                {
                    if (x is Value<double> xValue)
                    {
                        // Takes the first entry whose value equals this X. When a strike and a
                        // break-even point share a price, only that first key decides the group.
                        string key = _keyPointDic.FirstOrDefault(kvp => kvp.Value == xValue.Data).Key;
                        if (key != null && key.Contains("行权价"))
                        {
                            return true;
                        }
                    }
                    return false;
                },
                DrawPointLineTypes = new HashSet<DrawPointLineType>() { DrawPointLineType.Mark },
                Name = "行权价"
            });
            //当价格等于盈亏平衡点的价格时，将该点添加的markvisual
            optionMark.AddGroup(new DataGroup
            {
                GroupCondition = (x, y) =>
                {
                    if (x is Value<double> xValue)
                    {
                        // Uses the same lookup as the strike group. A point whose first matching
                        // key is a break-even key gets both a mark and a line.
                        string key = _keyPointDic.FirstOrDefault(kvp => kvp.Value == xValue.Data).Key;
                        if (key != null && key.Contains("盈亏平衡点"))
                        {
                            return true;
                        }
                    }
                    return false;
                },
                DrawPointLineTypes = new HashSet<DrawPointLineType>() { DrawPointLineType.Mark, DrawPointLineType.Line },
                Name = "盈亏平衡点"
            });
            // Picks the brush from the group stored under the empty key: yellow for the current
            // price, pink for strikes and gray for break-even points. Any other case falls back to
            // C1.
            optionMark.Fill = (groups) =>
            {
                if (groups.ContainsKey(string.Empty))
                {
                    var group = groups[string.Empty];
                    if (group.Name.Contains("现价"))
                    {
                        return BrushKeys.Yellow6;
                    }
                    else if (group.Name.Contains("行权价"))
                    {
                        return BrushKeys.Pink6;
                    }
                    else if (group.Name.Contains("盈亏平衡点"))
                    {
                        return BrushKeys.Gray7;
                    }
                }
                return BrushKeys.C1;
            };
            this.AddYAxis(this.axisY);
            this.AddXAxis(this.axisX);

            ChartTemplate = new OptionProfitHeadTemplate(this) 
            {
                HeaderTemplate = new DefaultDataHeaderTemplate(this)
                {
                    Margin = new System.Windows.Thickness(5, 4, 0, 0),
                    Interval = 8
                }
            };

            // The curve pack is added before the mark pack.
            AddSeriesPack(optionPake);
            AddSeriesPack(optionMarkPake);
         
            //X轴与Y轴只需注册一个处理管道就好了
            this._xaxisPricePipeLine = new XaxisPricePipeLine(this.axisX);
            // SplitNum 4 is also read by the zero-line check in StartUpAsync, which tests the same
            // number of tick positions.
            this._yAxisAsymmetry = new YAxisAsymmetry<double>(this.axisY) { SplitNum = 4 };

            AddResponsePipline(_xaxisPricePipeLine);
            AddResponsePipline(new DataHeaderDefaultPipline());

            // OnStartup runs the computation. SizeChanged restarts the feed because the sampling
            // stride depends on the chart width.
            base.OnStartup += Chart_OnStartup;
            // 图表大小改变时，更新数据
            this.SizeChanged += OptionProfitChartPack_SizeChanged;

            AddResponsePipline(_yAxisAsymmetry);

        }

        private void OptionProfitChartPack_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            StartDataFeed();
        }

        /// <summary>
        /// 图表启动
        /// </summary>
        /// <param name="chart">图表</param>
        /// <param name="packs">序列包</param>
        private void Chart_OnStartup(ChartWidget chart, IEnumerable<SeriesPackBase> packs)
        {
            // 开始进行数据填充
            int width = (int)base.ActualWidth;

            // Width is a divisor of the sampling stride, so an unloaded or zero-width chart
            // computes nothing yet.
            if (!base.IsLoaded || width == 0)
            {
                return;
            }

            // Not awaited. The task logs its own exceptions, and a later call cancels it while it
            // is still waiting.
            StartUpAsync(chart, packs, width);
        }
        /// <summary>
        /// 图表启动，异步版
        /// </summary>
        /// <param name="chart">图表</param>
        /// <param name="packs">序列包</param>
        /// <param name="width">图表宽度</param>
        /// <returns></returns>
        private async Task StartUpAsync(ChartWidget chart, IEnumerable<SeriesPackBase> packs, int width)
        {
            try
            {
                // Cancelling the previous source first makes any earlier run that is still in its
                // 300 ms delay return. A burst of resizes or strategy changes therefore ends in
                // one computation. Runs already past the delay are not stopped.
                _cancellationToken.Cancel();
                _cancellationToken = new CancellationTokenSource();
                try
                {
                    await Task.Delay(300, _cancellationToken.Token);
                }
                catch (OperationCanceledException)
                {
                    // A call cancelled by a later one returns here.
                    return;
                }

                // Falls back to an empty chart when there is nothing to quote, or when a strategy
                // is set but has no legs.
                if (!_optionSecurityList.Any() || !_targetSecurityList.Any() || (_strategy != null && _selectModelList.Count == 0))
                {
                    SetDefault();
                    await StartAsync(packs);
                    return;
                }

                // The reply is wrapped in RealtimeReplyData before Reset is called on it. The
                // resulting dictionaries replace the previous ones, so GetTargetSecurityProfit
                // reads this run's prices.
                var _optionSecurityResult = await DataCenterWrap.RequestRealtimeV2(_optionSecurityList, _optionFieldsList);
                var optionSecurityData = new RealtimeReplyData(_optionSecurityResult);
                _optionSecurityResult.Reset();
                _optionSecurityFieldDic = optionSecurityData.data;

                var _targetSecurityResult = await DataCenterWrap.RequestRealtimeV2(_targetSecurityList, _targetFieldsList);
                var targetSecurityData = new RealtimeReplyData(_targetSecurityResult);
                _targetSecurityResult.Reset();
                _targetSecurityFieldDic = targetSecurityData.data;

                // A false result means a leg lacked a usable quote, a variety or a supported
                // market. The lists may then be only partly filled, so defaults are drawn.
                var flag = await UpdateModelFileld(_optionSecurityFieldDic, _targetSecurityFieldDic);

                if (_executePriceList.Count == 0 || !flag)
                {
                    SetDefault();
                    await StartAsync(packs);
                    return;
                }
                UpdateOptionStrategyTitle();

                //组合中最低盈亏平衡点
                double minBalancePrice = _balancePriceList.Any() ? _balancePriceList.Min() : Double.MaxValue;
                //组合中最高盈亏平衡点
                double maxBalancePrice = _balancePriceList.Any() ? _balancePriceList.Max() : Double.MinValue;
                //组合中标的下界
                double minTargetLower = _targetLowerList.Any() ? _targetLowerList.Min() : Double.MaxValue;
                //组合中标的上界
                double maxTargetUpper = _targetUpperList.Any() ? _targetUpperList.Max() : Double.MinValue;
                //组合中最低行权价
                double minExecutePrice = _executePriceList.Any() ? _executePriceList.Min() : Double.MaxValue;
                //组合中最高行权价
                double maxExecutePrice = _executePriceList.Any() ? _executePriceList.Max() : Double.MinValue;

                // The range covers every break-even price, underlying limit and strike. An empty
                // list contributes MaxValue to the minimum or MinValue to the maximum, so it drops
                // out of Math.Min and Math.Max.
                double min = Math.Min(Math.Min(minBalancePrice, minTargetLower), minExecutePrice);
                double max = Math.Max(Math.Max(maxBalancePrice, maxTargetUpper), maxExecutePrice);

                if (min == Double.MinValue || max == Double.MaxValue)
                {
                    SetDefault();
                    await StartAsync(packs);
                    return;
                }

                // An edge that comes from a break-even price or a strike, rather than a price
                // limit, gets an eighth of the range as padding so its mark is not on the border.
                // Example: min 2.8 and max 3.6, both strikes, give an offset of 0.1 and a range of
                // 2.7 to 3.7.
                bool minEnds = min == minBalancePrice || min == minExecutePrice;
                bool maxEnds = max == maxBalancePrice || max == maxExecutePrice;

                if (minEnds && maxEnds)
                {
                    double Offset = (max - min) / 8;
                    min -= Offset;
                    // Padding never moves the lower edge below zero.
                    min = min < 0 ? 0 : min;
                    max += Offset;
                }
                else if (minEnds)
                {
                    min -= (max - min) / 8;
                    min = min < 0 ? 0 : min;
                }
                else if (maxEnds)
                {
                    max += (max - min) / 8;
                }

                int maxDigit = _digitList.Max(); //最大精度
                // This is the grid step for sampling and for aligning the edges.
                double LCM = CalculateDecimalLCM();//价格步长的最小公倍数

                // Snaps min down and max up to a multiple of LCM. Rounding the remainder to 6
                // places keeps floating noise from moving an edge that is already aligned. Example
                // with LCM 0.05: min 2.73 gives (int)54.6 = 54, so 2.70; max 3.71 gives 74 + 1 =
                // 75, so 3.75.
                if (Math.Round(min % LCM, 6) != 0)
                {
                    min = ((int)(min / LCM)) * LCM;
                }
                if (Math.Round(max % LCM, 6) != 0)
                {
                    max = ((int)(max / LCM) + 1) * LCM;
                }

                min = Math.Round(min, maxDigit);
                max = Math.Round(max, maxDigit);

                int cout = 1;
                // segmentNum counts the LCM steps from min to max, plus one for the start point
                // and one more when max is off the grid.
                int segmentNum = (int)((max - min) / LCM);
                segmentNum = (max - min) % LCM > 0 ? segmentNum + 2 : segmentNum + 1;

                // cout is the sampling stride, ceil(segmentNum / width), so about one computed
                // point per pixel at most. Example: min 100, max 400 and LCM 1 give 300 steps and
                // segmentNum 301. At width 100, 301 % 100 = 1, so cout is 4 and every fourth step
                // is computed.
                cout = segmentNum % width > 0 ? (int)(segmentNum / width) + 1 : (int)(segmentNum / width);

                var dataDic = new Dictionary<double, double>();
                var optionMarkDataDic = new Dictionary<double, double>();
                //价格从低到高滚动，计算组合策略的盈亏。
                for (var i = 0; i < segmentNum; i++)
                {
                    // Stops at max. The branch below adds max itself.
                    if (min + (LCM * i) >= max)
                    {
                        break;
                    }
                    if (i % cout == 0)
                    {
                        double pofit = GetOptionStrategyProfit(min + (LCM * i));
                        // The key is rounded to maxDigit so grid prices carry no floating error,
                        // but the profit was computed at the unrounded price.
                        var futurePrice = Math.Round(min + (LCM * i), maxDigit);
                        dataDic[futurePrice] = pofit;
                    }
                    // On the last step before max, the exact right edge is added whatever the
                    // stride, and the loop ends. In the example above this happens at i = 299.
                    if (min + (LCM * i) < max && min + (LCM * (i + 1)) >= max)
                    {
                        double dataValue = GetOptionStrategyProfit(max);
                        dataDic[max] = dataValue;
                        break;
                    }
                }

                //更新关键点字典
                _keyPointDic.Clear();
                //寻找所有盈亏平衡点
                if(_strategy != null && _strategy.StrategyType != OptionStrategyType.SingleHand)
                {
                    // For strategies that are not single-hand, the per-leg break-even prices from
                    // UpdateModelFileld are replaced by the zero crossings found on the sampled
                    // curve.
                    FindAllBalancePoints(dataDic);
                }
                //将盈亏平衡点计入字典，并将盈亏平衡点的盈亏置0，放入markvisual画关键点
                var index = 1;
                // Each break-even price is forced to zero profit in both dictionaries. It gets a
                // numbered key such as 盈亏平衡点1, which the break-even group matches with Contains.
                foreach (var balancePrice in _balancePriceList)
                {
                    _keyPointDic[$"盈亏平衡点{index}"] = balancePrice;
                    dataDic[balancePrice] = 0;
                    optionMarkDataDic[balancePrice] = 0;
                    index++;
                }
                //将关键行权价计入字典
                index = 1;
                // Strikes are added as exact points with their computed profit, so the curve's
                // kinks at the strikes are drawn even when the stride skips them.
                foreach (var kv in _executePriceList)
                {
                    _keyPointDic[$"行权价{index}"] = kv;
                    double profit = GetOptionStrategyProfit(kv);
                    dataDic[kv] = profit;
                    optionMarkDataDic[kv] = profit;
                    index++;
                }
                //将现价计入字典
                foreach (var security in _targetSecurityList)
                {
                    // Uses the indexer, so every underlying must be in the reply.
                    // UpdateModelFileld has already returned false when one is not.
                    var latest = _targetSecurityFieldDic[security][QuoteFields.latest].ValueAsDouble();
                    if(!double.IsNaN(latest) && latest >= min && latest <= max)
                    {
                        // All underlyings share the one 现价 key, so when several are in range the
                        // last one owns the mark, although each still adds a curve point.
                        _keyPointDic[$"现价"] = latest;
                        double profit = GetOptionStrategyProfit(latest);
                        dataDic[latest] = profit;
                        optionMarkDataDic[latest] = profit;
                    }
                }

                //X轴刻度
                double Xinterval = (max - min) / 4;
                // Five ticks: both edges and three rounded quarter points. Example: 2.70 to 3.70
                // gives 2.70, 2.95, 3.20, 3.45 and 3.70.
                List<double> Xpoints = new List<double>()
                {
                    min,
                    Math.Round(min + Xinterval, maxDigit),
                    Math.Round(min + Xinterval * 2, maxDigit),
                    Math.Round(min + Xinterval * 3, maxDigit),
                    max
                };
                this._xaxisPricePipeLine.DoubleOffsetSplits = Xpoints;

                //Y轴上下界
                if (_strategy != null && _strategy.StrategyType != OptionStrategyType.SingleHand && _selectModelList.Count > 1
                   || _strategy != null && _strategy.OptionLegsFormDic.ContainsKey(OptionLegsFormType.StockOptionCombinations))
                {
                     // The bounds cover both the curve and the key points. range is 4/3 of |yMax|
                     // + |yMin|, and an eighth of it pads each side. Example: yMax 300 and yMin
                     // -100 give a range of 533.33 and bounds of 366.67 and -166.67.
                     double yMax = optionMarkDataDic.Values.Max();
                     if (yMax < dataDic.Values.Max())
                     {
                         yMax = dataDic.Values.Max();
                     }
                     double yMin = optionMarkDataDic.Values.Min();
                     if (yMin > dataDic.Values.Min())
                     {
                         yMin = dataDic.Values.Min();
                     }
                     double range = (Math.Abs(yMax) + Math.Abs(yMin)) / 3 * 4;
                     _yAxisAsymmetry.YMax = yMax + range / 8;
                     _yAxisAsymmetry.YMin = yMin - range / 8;
                }
                else
                {
                    // Otherwise the axis spans twice the total premium each way. Example: a total
                    // premium of 500 gives -1000 to 1000.
                    _yAxisAsymmetry.YMax = _totalRolty * 2;
                    _yAxisAsymmetry.YMin = -_totalRolty * 2;
                }

                //y轴不对称，0轴不对齐时隐藏0轴
                if ( 0 > _yAxisAsymmetry.YMax || 0 < _yAxisAsymmetry.YMin)
                {
                    // Zero lies outside the Y range, so there is no base line.
                    axisY.ShowBaseLine = false;
                }
                else
                {
                    axisY.ShowBaseLine = true;
                    //如果0轴位置靠近底部或这顶部隐藏0轴，防止0轴贴边
                    bool zeroHide = false;
                    // Hides the base line when any of the SplitNum positions starting at YMin is
                    // within 4% of the range from zero. Example: YMin -2 and YMax 98 give diff
                    // 100, and 2/100 < 0.04 hides it. With YMin -10 the positions -10, 15, 40 and
                    // 65 are all farther away, so it stays.
                    double diffValue = _yAxisAsymmetry.YMax - _yAxisAsymmetry.YMin;
                    double spaceValue = diffValue / _yAxisAsymmetry.SplitNum;
                    for (int i = 0; i < _yAxisAsymmetry.SplitNum; i++)
                    {
                        if (System.Math.Abs((_yAxisAsymmetry.YMin + spaceValue * i - 0)) / diffValue < ZeroHideValue)
                        {
                            zeroHide = true;
                        }
                        if (zeroHide)
                        {
                            axisY.ShowBaseLine = false;
                        }
                    }
                }

                // Optional decimals up to the largest leg precision. maxDigit 3 gives {0:0.###},
                // so 1.5 shows as 1.5 and 2 as 2.
                string decimals = maxDigit == 0 ? "" : "."+new string('#', maxDigit);
                this.axisY.ValueDisplayScheme.ValueFormat = "{0:0" + decimals + "}";

                this.raiseFallShadow.RaiseFallBase = 0;

                //刷新图表数据
                optionPake.PointData = dataDic.OrderBy(x => x.Key).ToDictionary(o => o.Key, p => p.Value);
                // Only the curve data is ordered by price. The mark points stay in insertion
                // order.
                optionMarkPake.PointData = optionMarkDataDic;
                
                await StartAsync(packs);

            }
            catch (Exception e)
            {
                // Any exception in the run is logged, and StartAsync is not reached for this run.
                LogHelper.Quote.LogError(e.ToString());
            }
        }
        /// <summary>
        /// 更新数据模型
        /// </summary>
        /// <param name="optionSecurityDic">所有期权报价</param>
        /// <param name="tarSecurityDic">标的所有报价</param>
        private async Task<bool> UpdateModelFileld(Dictionary<Security, Dictionary<Field, object>> optionSecurityDic, Dictionary<Security, Dictionary<Field, object>> tarSecurityDic)
        {
            // Resets the accumulators so each run starts fresh. Strikes, break-evens, steps and
            // digits get one entry per processed leg, while the limit lists can be shorter.
            _totalRolty = 0;
            _digitList.Clear();
            _targetUpperList.Clear();
            _targetLowerList.Clear();
            _priceStepList.Clear();
            _balancePriceList.Clear();
            _executePriceList.Clear();
            double rolty = 0;
            double stepProfit = 0;
            double optionLastPrice = 0.0;
            double balancePrice = 0.0;
            VarietyInfo varietyInfo = null;
            foreach (var model in SelectModelList)
            {
                double priceStep;

                // The option's latest price must be present, be a boxed double and not be NaN.
                // Otherwise the whole update returns false.
                if (optionSecurityDic.TryGetValue(model.OptionSecurity, out var optionSecurityDictionary) &&
                    optionSecurityDictionary.TryGetValue(QuoteFields.latest, out var latest) &&
                    latest is double optLatest)
                {
                    if (!Double.IsNaN(optLatest))
                    {
                        optionLastPrice = (double)optLatest;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

                // 权利金
                if (model.OptionSecurity.Market == Markets.SHANGFOption || model.OptionSecurity.Market == Markets.SHENFOption)
                {
                    // For these option markets the premium of one contract is 10000 times the
                    // quoted price. Example: 0.05 gives 500.
                    rolty = 10000 * optionLastPrice;
                }
                else
                {
                    // Other options take their contract size from the variety of their order code,
                    // looked up in VarietyManager.
                    var varietyCode = new Code_F(await FutureHelper.GetQuamevikOrderCode(model.OptionSecurity)).GetVarietyCode();
                    varietyInfo = null;
                    if (VarietyManager.VarietyInfos.ContainsKey(varietyCode))
                    {
                        varietyInfo = VarietyManager.VarietyInfos[varietyCode];
                    }

                    // A leg whose variety is not found stops here.
                    if (varietyInfo == null)
                    {
                        return false;
                    }

                    // The premium is BidUnit times TradeUnit times the quoted price.
                    rolty = varietyInfo.BidUnit * varietyInfo.TradeUnit * optionLastPrice;
                }
                model.Rolty = rolty;
                // _totalRolty adds the premiums of all legs regardless of buy or sell. It is only
                // used to scale the Y axis in the simple case.
                _totalRolty += rolty;
                #region 每一步合约的盈亏以及步长
                // stepProfit is the money per one unit of underlying price move. It turns price
                // distances into profit.
                if (model.TargetSecurity.Market.IsOnlyChinaFutures())
                {
                    //期货合约最小变动价
                    string variety = new Code_F(model.TargetSecurity.Code.ToString()).GetVarietyCode();
                    varietyInfo = null;
                    if (VarietyManager.VarietyInfos.ContainsKey(variety))
                    {
                        varietyInfo = VarietyManager.VarietyInfos[variety];
                    }

                    if (varietyInfo == null)
                    {
                        return false;
                    }
                    priceStep = varietyInfo.PriceStep;
                    stepProfit = varietyInfo.BidUnit * varietyInfo.TradeUnit;
                }
                else if (model.TargetSecurity.Market == Markets.ShanghaiIndex) //上证指数
                {
                    // Index underlyings use step 0.01 with 100 per unit.
                    priceStep = 0.01;
                    stepProfit = 100;
                }
                else if (model.TargetSecurity.Market == Markets.ShanghaiFund || model.TargetSecurity.Market == Markets.ShenzhenFund)
                {
                    //ETF基金
                    priceStep = 0.001;
                    // Fund underlyings use step 0.001 with 10000 per unit.
                    stepProfit = 10000;
                }
                else
                {
                    return false;
                }

                model.StepProfit = stepProfit;
                model.PriceStep = priceStep;

                #endregion

                #region 每一份标的合约的盈亏平衡点
                if (model.IsCall)
                {
                    // A call breaks even above the strike by the premium converted to price units,
                    // and a put breaks even below it. Example: call strike 3.0, premium 500 and
                    // stepProfit 10000 give 3.05.
                    balancePrice = model.ExecutePrice + rolty / stepProfit;
                }
                else
                {
                    balancePrice = model.ExecutePrice - rolty / stepProfit;
                }
                // The precision is the count of characters after '.' in the step's string form.
                // 0.001 gives 3, and 5 gives 0.
                int digit = priceStep.ToString().IndexOf(@".");
                //小数位数
                model.Digit = digit < 0 ? 0 : (priceStep.ToString().Substring(digit + 1)).Length;
                balancePrice = Math.Round(balancePrice, model.Digit);
                _balancePriceList.Add(balancePrice);
                _executePriceList.Add(model.ExecutePrice);
                _priceStepList.Add(priceStep);
                _digitList.Add(model.Digit);
                #endregion
               
                #region 标的上下界
                // A missing underlying quote fails the update. A quote without both limits, or
                // with a NaN limit, only leaves that leg out of the range.
                if (tarSecurityDic.ContainsKey(model.TargetSecurity))
                {
                    if (tarSecurityDic[model.TargetSecurity].ContainsKey(QuoteFields.upperlim) &&
                        tarSecurityDic[model.TargetSecurity].ContainsKey(QuoteFields.lowerlim))
                    {
                        double targetUpperlim = tarSecurityDic[model.TargetSecurity][QuoteFields.upperlim].ValueAsDouble();
                        double targetLowerlim = tarSecurityDic[model.TargetSecurity][QuoteFields.lowerlim].ValueAsDouble();

                        if (!Double.IsNaN(targetUpperlim) && !Double.IsNaN(targetLowerlim))
                        {
                            _targetLowerList.Add(targetLowerlim);
                            _targetUpperList.Add(targetUpperlim);
                        }
                    }
                }
                else
                {
                    return false;
                }

                #endregion
            }
            return true;
        }

        /// <summary>
        /// 计算组合期权策略的盈亏
        /// </summary>
        /// <param name="futurePrice">标的价格</param>
        /// <returns></returns>
        private double GetOptionStrategyProfit(double futurePrice)
        {
            // NaN tells callers there is no strategy to evaluate.
            if (CurOptionStrategy == null)
            {
                return double.NaN;
            }
            //获取期权盈亏
            double profit = 0;
            var i = 0;
            foreach (var model in SelectModelList)
            {
                // The trade count is taken by position, so SelectModelList must follow the
                // strategy's leg order. The sign is dropped because IsBuy already gives the
                // direction.
                int tradeCount = CurOptionStrategy.GetStrategyLegTradeCount(i);
                double optionProfit = GetOptionProfit(model, futurePrice) * Math.Abs(tradeCount);
                profit += optionProfit;
                i++;
            }
            //正股期权组合使用某一个期权合约和标的正股合约计算盈亏
            if(CurOptionStrategy.OptionLegsFormDic.TryGetValue(OptionLegsFormType.StockOptionCombinations, out var tradeCounts))
            {
                // For stock-option combinations, each listed count is paired with the leg at the
                // same index and adds a stock position on that leg's underlying. Counts beyond the
                // leg list are skipped.
                List<int> tradeCountList = tradeCounts.Select(item => item.ValueAsInt32()).ToList();
                i = 0;
                foreach (var tradeCount in tradeCountList)
                {
                    if(i < SelectModelList.Count)
                    {
                        var model = SelectModelList[i];
                        double stockProfit = GetTargetSecurityProfit(model, futurePrice, tradeCount);
                        profit += stockProfit;
                    }
                    i++;
                }
            }
            
            return profit;
        }

        /// <summary>
        /// 获取盈亏
        /// </summary>
        /// <param name="model">期权策略数据模型</param>
        /// <param name="futurePrice">标的价格</param>
        /// <returns></returns>
        private double GetOptionProfit(OptionStrategySelectModel model, double futurePrice)
        {
            // Gives the expiry payoff of one contract: intrinsic value times StepProfit, minus the
            // premium for bought legs or plus it for sold legs. Example: a bought call with strike
            // 3.0, premium 500 and StepProfit 10000 gives 0.2 * 10000 - 500 = 1500 at 3.2, and
            // -500 at 2.9.
            double retProfit = 0.0;
            if (model.IsBuy && model.IsCall)
            {
                //买入看涨  结果一定是一条向上的曲线，收取权利金
                if (futurePrice <= model.ExecutePrice)
                {
                    retProfit = model.Rolty * (-1);
                }
                else
                {
                    // The price move times step profit converts the distance into money.
                    retProfit = (futurePrice - model.ExecutePrice) * model.StepProfit - model.Rolty;
                }
            }
            else if (model.IsBuy && !model.IsCall)
            {
                //买入看跌  一定是一条向下的曲线，收取权利金
                if (futurePrice <= model.ExecutePrice)
                {
                    // A bought put gains below the strike. Example: strike 3.0, premium 500 and
                    // StepProfit 10000 give 0.1 * 10000 - 500 = 500 at 2.9.
                    retProfit = (model.ExecutePrice - futurePrice) * model.StepProfit - model.Rolty;
                }
                else
                {
                    retProfit = model.Rolty * (-1);
                }
            }
            else if (!model.IsBuy && model.IsCall)
            {
                //卖出看涨一定是一条向下的曲线，需要交出权利金
                if (futurePrice <= model.ExecutePrice)
                {
                    // A sold call keeps the whole premium up to the strike and loses the intrinsic
                    // value above it.
                    retProfit = model.Rolty;
                }
                else
                {
                    retProfit = model.Rolty - (futurePrice - model.ExecutePrice) * model.StepProfit;
                }

            }
            else if (!model.IsBuy && !model.IsCall)
            {
                //卖出看跌一定是一条向上的曲线，需要交出权利金
                if (futurePrice <= model.ExecutePrice)
                {
                    // A sold put keeps the premium above the strike and loses the intrinsic value
                    // below it.
                    retProfit = model.Rolty - (model.ExecutePrice - futurePrice) * model.StepProfit;
                }
                else
                {
                    retProfit = model.Rolty;
                }

            }

            // The result is rounded to the leg's price precision, so a leg with digit 0 gives
            // whole-money profits.
            return Math.Round(retProfit, model.Digit);

        }
        /// <summary>
        /// 获取证券的盈亏
        /// </summary>
        /// <param name="model">期权策略数据模型</param>
        /// <param name="futurePrice">标的价格</param>
        /// <returns></returns>
        private double GetTargetSecurityProfit(OptionStrategySelectModel model, double futurePrice, int tradeCount)
        {
            // tradeCount keeps its sign here, unlike the option legs, so a negative count is a
            // short stock position.
            if (tradeCount == 0) return 0;
            
            //证券盈亏
            if (_targetSecurityFieldDic.TryGetValue(model.TargetSecurity, out var SecurityDictionary) &&
            SecurityDictionary.TryGetValue(QuoteFields.latest, out var latest))
            {
                // Profit is measured from the current latest price. Example: latest 3.0, price
                // 3.1, StepProfit 10000 and count 1 give 1000. Without a quote the stock leg adds
                // nothing.
                var lastPrice = latest.ValueAsDouble();
                return (futurePrice - lastPrice) * model.StepProfit * tradeCount;
            }
            return 0;
        }
        /// <summary>
        /// 计算价格步长最小公倍数
        /// </summary>
        /// <returns></returns>
        private double CalculateDecimalLCM()
        {
            // Scales each step to an integer by 10 raised to its decimal count in "G" format, so
            // the LCM is taken in integers.
            int[] scales = _priceStepList.Select(num =>
            {
                string strValue = num.ToString("G"); 
                int decimalPlaces = strValue.Contains('.') ? strValue.Length - strValue.IndexOf('.') - 1 : 0;
                return (int)Math.Pow(10, decimalPlaces); 
            }).ToArray();
            // Divides the integer LCM by the LCM of the scales. Example: steps 0.02 and 0.05 give
            // scales 100 and 100 and integers 2 and 5, so LCM 10 and a result of 10 / 100 = 0.1.
            // Aggregate needs at least one step, and StartUpAsync only gets here with a nonempty
            // strike list, which is filled together with the steps.
            int intLCM = _priceStepList.Select((num, index) => (int)(num * scales[index])).ToArray().Aggregate(MathHelper.CalculateLCM);
            int scaleLCM = scales.Aggregate(MathHelper.CalculateLCM);

            return ((double)intLCM / scaleLCM);
        }
        /// <summary>
        /// 寻找曲线上所有的盈亏平衡点
        /// </summary>
        /// <param name="data"></param>
        private void FindAllBalancePoints(Dictionary<double, double> data)
        {
            // Every point is tested against the next one, and the last point is tested on its own.
            _balancePriceList.Clear();
            // Sorted so that neighbouring entries are neighbouring prices.
            List<double> xList = new List<double>(data.Keys);
            xList.Sort();
            // 遍历 xList 寻找盈亏平衡点
            for (int i = 0; i < xList.Count - 1; i++)
            {
                double currentX = xList[i];
                double currentY = data[currentX];
                double nextX = xList[i + 1];
                double nextY = data[nextX];

                // A sign change between neighbours is located by linear interpolation. Example:
                // (10, -2) and (12, 2) give 10 - (-2) * 2 / 4 = 11.
                if (currentY * nextY < 0) // 只使用当前和下一个点的情况
                {
                    // 使用线性插值计算平衡点
                    double breakEvenPoint = currentX - currentY * (nextX - currentX) / (nextY - currentY);
                    _balancePriceList.Add(breakEvenPoint);
                }
                else if (currentY == 0)
                {
                    // 如果当前点y=0，直接将其视为平衡点
                    _balancePriceList.Add(currentX);
                }
            }
            // 检查最后一个点是否也是平衡点
            if (data[xList[xList.Count - 1]] == 0)
            {
                // The loop above never tests the last point as currentX, so a zero there is added
                // here.
                _balancePriceList.Add(xList[xList.Count - 1]);
            }

            // When more crossings are found than there are legs, only the first crossing is kept.
            if(_balancePriceList.Count > _selectModelList.Count)
            {
                _balancePriceList.RemoveRange(1, _balancePriceList.Count - 1);
            }
        }

        #endregion

        /// <summary>
        /// 设置默认值
        /// </summary>
        private void SetDefault()
        {
            // Zeroes the Y bounds and empties the ticks, both point dictionaries and the key
            // points, so StartAsync draws an empty chart instead of the previous strategy.
            _yAxisAsymmetry.YMin = 0;
            _yAxisAsymmetry.YMax = 0;
            _xaxisPricePipeLine.DoubleOffsetSplits.Clear();
            optionPake.PointData.Clear();
            optionMarkPake.PointData.Clear();
            _keyPointDic.Clear();
            this.raiseFallShadow.RaiseFallBase = 0;
        }

        #region 公共方法
        public void ChangeOptionStrategy(OptionStrategy strategy, List<OptionStrategySelectModel> selectModelList)
        {
            // Assigns the field directly, so unlike the CurOptionStrategy setter this can store a
            // null strategy.
            _strategy = strategy;
            // The setter also rebuilds the distinct option and underlying lists that the quote
            // requests use.
            SelectModelList = selectModelList;
            UpdateOptionStrategyTitle();
            StartDataFeed();
        }

        public void UpdateOptionStrategyTitle()
        {
            // Only the option profit header template shows a strategy name. With no legs the group
            // name is empty.
            if (ChartTemplate is OptionProfitHeadTemplate template)
            {
                if (_selectModelList != null && _selectModelList.Count > 0)
                {
                    var groupName = OptionStrategySecurityHelper.GetOptionGroupSecurityName(_selectModelList);
                    template.SetOptionStrategyName(_strategy, groupName);
                }
                else
                {
                    template.SetOptionStrategyName(_strategy, string.Empty);
                }
            }
        }
        public void HandleThemeColorChanged()
        {
        }

        #endregion
    }
}
