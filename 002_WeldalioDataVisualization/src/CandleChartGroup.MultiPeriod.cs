/*
 * Supports linked multi-period candle charts and exports chart data as JSON. The crosshair methods
 * raise CrossStockChanged events built from the chart under the mouse, or a cleared event when the
 * crosshair is hidden. SetIntermediateTime and SetDateRange first make sure the candle cache holds
 * enough history: when the left end has not been reached, they request older candles and indicator
 * extra data. They then pick a zoom through GetAdaptZoomParms, apply it to candlePack, and redraw
 * with ReCalcDeoutyChart, InitAllParameter(false) and ReplotAllChart, in that order. Zoom index
 * changes made on candlePack are raised again as CandleStateChangedEvent. The MCP methods read a
 * quote name, convert candle fields to English keys and load per-user indicator config files.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Util;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;                 // Mouse
using System.Collections.Generic;           // List
using System.Linq;                          // Enumerable
using System;                               // Action
using System.Threading.Tasks;               // await task
using Weldalio.Core.Common;
using Weldalio.Context.Interface.MCP;           // MCPExtension
using System.IO;                            // File、Path、Directory
using Newtonsoft.Json.Linq;                 // JArray、JObject、JToken

namespace Weldalio.DataVisualization {
    public partial class CandleChartGroup : BaseChartGroup, ICandleChartGroupGettable, IIndicatorManage, ICandleAxisSettable, ICandleBTSDateReplyed, IMcpGetDataInterface, IChartGroupDataInterface {
        // 设置十字光标状态
        private bool MutilPeriodNotifyHidereticle() {
            // Only in multi-period mode is a cleared crosshair sent: DateTime.MinValue as time and
            // NaN as MouseX tell linked charts there is no current point. The return value tells
            // the caller whether the event was raised.
            if (IsMutilPeriod) {
                // 多周期制空十字光标
                RaiseNotifyCustomizedEvent(EventType.CrossStockChanged, new CrossDateChangedArgs {
                    Source = this,
                    time = DateTime.MinValue,
                    MouseX = double.NaN,
                    YAxisValue = string.Empty,
                    IsOverMainChart = MasterChart.AsFrameworkElement().IsMouseOver
                });
                return true;
            }

            // Outside multi-period mode no event is raised, so the caller must handle the
            // crosshair itself.
            return false;
        }

        // 多周期显示到最右侧
        public override void ShowMutilPeriodLastDate() {
            // Moves the crosshair to the last shown candle time so the title shows the newest bar;
            // outside multi-period mode nothing changes.
            if (IsMutilPeriod) {
                // 直接显示到数据最后一个时间
                crossLineController.CurrentDateTime = candlePack.GetLastShowTime();
                UpdateTitleInfo();
            }
        }

        ///<summary>K线设置周期中间位置时间</summary>
        public override async void SetIntermediateTime(Period period, DateTime intermediateDate) {
            // Leaves early when no candles are loaded or when the date is default(DateTime), whose
            // year is 1.
            if (candlePack.GetCandleData().points.Count == 0 || intermediateDate.Year == 1) {
                return;
            }

            // Periods of a day or longer are keyed by date alone, so the time part is dropped
            // before lookups, or an exact match would fail.
            if (module_period.IsOverDay) {
                intermediateDate = new DateTime(intermediateDate.Year, intermediateDate.Month, intermediateDate.Day);
            }

            var dataHandler = candlePack.DataHandler as CandleDataHandler;
            // A non-negative index means the date is already on screen, so nothing needs
            // recentring.
            var indexOld = dataHandler.GetDatePointIndex(period, intermediateDate);
            // 已展示，如果右边有变化会通过 SetXDataHander() 引入
            if (indexOld != -1) {
                return;
            }

            // 有效数据的索引，相对 cache
            var indexInCache = dataHandler.GetDatePointIndex(period, intermediateDate, true);
            // 是否可以找到历史数据
            var isHistoryFound = dataHandler.CheckDateInCache(intermediateDate);
            // Fetching is needed when the cache holds less than one screen, when the target has
            // fewer than half a screen of bars to its left, or when the date is not cached. For
            // example, with showCount 120 and indexInCache 40, 40 < 60, so older data is requested
            // so that 60 bars can sit to the left of the centre.
            var showCount = dataHandler.GetShowCount();
            // 没有到最左侧
            if (!dataHandler.isDataToLeftEnd) {
                // 连网查数据
                if (dataHandler.GetCacheCount() < showCount || indexInCache < showCount / 2 || !isHistoryFound) {
                    // When the date is missing, periods of a day or longer fetch back to the date
                    // itself; shorter periods fetch a fixed _maxRequstCount bars.
                    if (!isHistoryFound) {
                        // 决定查询个数
                        if (module_period.IsOverDay) {
                            await dataHandler.RequestFrontCandleData(this.Security, intermediateDate);
                        } else {
                            await dataHandler.RequestFrontCandleData(this.Security, _maxRequstCount);
                        }
                    }
                    // 请求显示区数据,否则最左侧会断层
                    await dataHandler.RequestFrontCandleData(this.Security, dataHandler.GetXAxisCount());
                    // 请求指标外部数据
                    await RequestIndicatorExtraData(true);
                }
            }

            // Centring runs only after any fetch has finished. The recalculation, parameter reset
            // and full replot then follow in that order so that every sub-chart uses the new
            // window.
            candlePack.SetIntermediateTime(period, intermediateDate);
            ReCalcDeoutyChart();
            InitAllParameter(false);
            ReplotAllChart();
        }

        ///<summary>多周期K线，不走八叉限制，很特殊，独立处理</summary>
        private void ReticleLink() {
            // 全局控制十字光标展示
            if (!menu_is_show_cross_line) {
                return;
            }
            // Picks the first child chart under the mouse; when none is under it, no event is
            // raised.
            var chart = ChartGrid.Children.Cast<IChart>().FirstOrDefault(chart => chart.AsFrameworkElement().IsMouseOver);
            if (chart == null) {
                return;
            }

            // 获取各自包中的yAxis值
            var postion = Mouse.GetPosition(chart.AsFrameworkElement());
            // The mouse point is passed through ChartGrid.TranslatePoint before the chart's own
            // pack converts it into y-axis strings. Only the first string is used below.
            var ysliderValue = chart.bussinessPack.GetYSliderValue(ChartGrid.TranslatePoint(postion, (chart as Chart)));
            double datumPriceValue = double.NaN;
            // Only a candle pack's first y-value is read as a price. double.TryParse sets its out
            // value to 0 on failure, so NaN is restored here to mean "no price" rather than a
            // price of zero.
            if (chart.bussinessPack is CandlePack && !double.TryParse(ysliderValue[0], out datumPriceValue)) {
                datumPriceValue = double.NaN;
            }

            RaiseNotifyCustomizedEvent(EventType.CrossStockChanged, new CrossDateChangedArgs {
                PriceValue = datumPriceValue,
                time = crossLineController.CurrentDateTime,
                MouseX = postion.X,
                YAxisValue = ysliderValue[0],
                IsOverMainChart = MasterChart.AsFrameworkElement().IsMouseOver
            });
        }

        // 获取日期之前一个K线
        // 目的 解决历史数据不足情况下，当前K线停到边界，画线数据对不上问题
        public override DateTime GetPreDatetimeInCache(DateTime curTime) {
            var dataHandler = candlePack.DataHandler as CandleDataHandler;
            // Gives the candle before curTime from the whole cache, not only the visible part, so
            // drawings still line up when the current bar sits at the history edge.
            return dataHandler.GetPreDatetimeInCache(curTime);
        }

        /// <summary>
        /// Links this chart to a date range shown elsewhere. preData is the left anchor and
        /// beginDate to endDate is the range to fit on screen. The range is fitted by choosing a
        /// candle width, not by scrolling alone.
        /// </summary>
        public override async void SetDateRange(DateTime preData, Period period, DateTime beginDate, DateTime endDate) {
            // A default preData (year 1) falls back to beginDate, so the left anchor is always a
            // real date.
            if (preData.Year == 1) {
                preData = beginDate;
            }

            if (module_period.IsOverDay) {
                preData = new DateTime(preData.Year, preData.Month, preData.Day);
                beginDate = new DateTime(beginDate.Year, beginDate.Month, beginDate.Day);
                endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day);
            }

            var dataHandler = candlePack.DataHandler;
            var candleDataHandler = dataHandler as CandleDataHandler;
            // Nothing happens without a CandleDataHandler, with an empty cache, with a reversed
            // range, or when either end is a default date.
            if (candleDataHandler == null || candleDataHandler.GetCacheCount() == 0 || beginDate > endDate || beginDate.Year == 1 || endDate.Year == 1) {
                return;
            }
            // 没到最左侧
            if (!candleDataHandler.isDataToLeftEnd && !candleDataHandler.CheckDateInCache(preData)) {
                // 连网查数据
                if (module_period.IsOverDay) {
                   await candleDataHandler.RequestFrontCandleData(this.Security, preData);
                } else {
                    await candleDataHandler.RequestFrontCandleData(this.Security, _maxRequstCount);
                }
                // 请求指标外部数据
                await RequestIndicatorExtraData(true);
            }

            // 重新计算宽度
            var preIndex = Math.Max(0, candleDataHandler.GetDateRangeLinkLeftIndex(period, preData, beginDate));
            var lastIndex = candleDataHandler.GetDatePointIndex(period, endDate, true);
            if (lastIndex == -1) {
                lastIndex = candleDataHandler.GetCacheCount() - 1;
            }
            var zoomParms = GetAdaptZoomParms(lastIndex - preIndex + 1);
            // 通过计算得到新的宽度及间距后，关联的显示蜡烛数量可能不够，需要重新请求
            if (!candleDataHandler.isDataToLeftEnd && zoomParms.showCount > candleDataHandler.GetCacheCount()) {
                // 连网查数据
                if (module_period.IsOverDay) {
                    await candleDataHandler.RequestFrontCandleData(this.Security, preData);
                } else {
                    await candleDataHandler.RequestFrontCandleData(this.Security, _maxRequstCount);
                }
                // 请求指标外部数据
                await RequestIndicatorExtraData(true);

                // 重新计算一次
                preIndex = Math.Max(0, candleDataHandler.GetDateRangeLinkLeftIndex(period, preData, beginDate));
                lastIndex = candleDataHandler.GetDatePointIndex(period, endDate, true);
                if (lastIndex == -1) {
                    lastIndex = candleDataHandler.GetCacheCount() - 1;
                }
                zoomParms = GetAdaptZoomParms(lastIndex - preIndex + 1);
            }

            // 计算关联后的右侧索引，因为可能存在不足情况
            if (candlePack.DateRangeZoom(lastIndex, zoomParms)) {
                // 处理回调函数
                SetXHandlerStickWidthAndInterval();
                ReCalcDeoutyChart();
                InitAllParameter(false);
                // 所有图重绘
                ReplotAllChart();
            }
        }

        ///<summary>自定义K线range方法，适应不足情况，单分析师个用</summary>
        private int FindAdaptZoomIndexMutilPeriod(int count) {
            // 获取本图能放下最大缩放比
            var index = ChartHelpers.stickWidths.Length - 1;
            // Walks from the last table entry downwards and keeps each index whose bar width plus
            // interval, times count, still fits the plot width less the margin. It stops at the
            // first entry that does not fit. For example, with count 100 and 800 usable pixels, an
            // entry fits when width+interval ≤ 8. If even the last entry does not fit, the last
            // index is still returned.
            for (int i = ChartHelpers.stickWidths.Length - 1; i >= 0; i--) {
                if (count * (ChartHelpers.stickWidths[i] + ChartHelpers.stickIntervals[i]) > candlePack.PlotAreaData.GetPlotArea().Width - ChartHelpers.KlineDefaultMargin) {
                    break;
                }
                index = i;
            }

            return index;
        }

        #region 目标，解决添加新图表后，以前的图表联动数据过长的问题
        /// <summary>解决添加新图表后，以前的图表联动数据过长的问题</summary>
        protected override void NotifyReticleLink() {
            // In multi-period mode an event is raised only when a chart is under the mouse, both
            // crosshair flags are on and the position is in range. In every other case this branch
            // raises nothing.
            if (IsMutilPeriod) {
                var chart = ChartGrid.Children.Cast<IChart>().FirstOrDefault(chart => chart.AsFrameworkElement().IsMouseOver);
                if (chart != null) {
                    double datumPriceValue = double.NaN;
                    Point postion = Mouse.GetPosition(chart.AsFrameworkElement());
                    if (is_have_cross_line && menu_is_show_cross_line && !IsOutRange(postion)) {
                        var ysliderValue = chart.bussinessPack.GetYSliderValue(ChartGrid.TranslatePoint(postion, (chart as Chart)));
                        // Trend and candle packs both turn their first y-value into a price.
                        // TryParse leaves 0 on failure, so NaN is set again to mean "no price".
                        if (chart.bussinessPack is TrendPack || chart.bussinessPack is CandlePack) {
                            // 获取数值对应的 x坐标，附图情况下
                            if (!double.TryParse(ysliderValue[0], out datumPriceValue)) {
                                datumPriceValue = double.NaN;
                            }
                        }
                        // MouseX 0, an empty YAxisValue and NeedUpdateVisibility false share the
                        // time and price without changing the visibility of the linked crosshairs.
                        RaiseNotifyCustomizedEvent(EventType.CrossStockChanged, new CrossDateChangedArgs {
                            PriceValue = datumPriceValue,
                            time = crossLineController.CurrentDateTime,
                            MouseX = 0D,
                            YAxisValue = "",
                            NeedUpdateVisibility = false,
                            IsOverMainChart = MasterChart.AsFrameworkElement().IsMouseOver
                        });
                        return;
                    }
                }
            } else {
                // Outside multi-period mode the event is always raised and carries the candle
                // state for the current crosshair time.
                RaiseNotifyCustomizedEvent(EventType.CrossStockChanged, new CrossDateChangedArgs {
                    KLineState = GetCandleState(crossLineController.CurrentDateTime),
                    time = crossLineController.CurrentDateTime,
                    MouseX = 0D,
                    YAxisValue = "",
                    NeedUpdateVisibility = false,
                    IsOverMainChart = MasterChart.AsFrameworkElement().IsMouseOver
                });
            }
        }

        private string GetCandleState(DateTime dateTime) {
            // A candle state is looked up only for a single-period day chart under the mouse whose
            // security supports it; every other case gives the placeholder "--".
            if (!IsMutilPeriod && this.IsMouseOver && this.module_period.Equals(Periods.day) && SeurityExtension.IsSupportCandleState(Security)) {
                return candlePack.GetCandleStateByDateTime(dateTime);
            }
            return "--";
        }
        #endregion

        private (int zoomIndex, double width, double interval, int showCount) GetAdaptZoomParms(int count) {
            int zoomIndex = FindAdaptZoomIndexMutilPeriod(count);
            double width = ChartHelpers.stickWidths[zoomIndex];
            double interval = ChartHelpers.stickIntervals[zoomIndex];

            // The number of bars that fit is the usable width divided by bar pitch, truncated. For
            // example, 800 usable pixels with width 6 and interval 2 give 100.
            int showCount = (int)((candlePack.PlotAreaData.GetPlotArea().Width - ChartHelpers.KlineDefaultMargin) / (width + interval));

            // The width shrinks past the table's smallest entry only when the table is exhausted.
            // Even then it happens only for HSJ stocks and the Shanghai and Shenzhen index
            // markets; other securities keep the last table entry.
            if (zoomIndex >= ChartHelpers.stickWidths.Length - 1) {
                double wValue = width;
                int wIndex = zoomIndex;
                // 只有个股和沪深指数继续缩小宽度
                if (!Security.IsHSJStock() && !Security.Market.IsOneOf(new Market[] { Markets.ShanghaiIndex, Markets.ShenzhenIndex })) {
                    return (zoomIndex, width, interval, showCount);
                }
                // Keeps shrinking the width until count bars fit, unless the plot has no usable
                // width. wIndex goes past the end of stickWidths, so interval stays at the last
                // table value. The divisor grows with the steps past the table: with a table of
                // length 5 and wIndex 6, the width is halved and then divided by 2, so it drops to
                // a quarter.
                double usableWidth = candlePack.PlotAreaData.GetPlotArea().Width - ChartHelpers.KlineDefaultMargin;
                while (usableWidth > 0 && usableWidth / wValue < count) {
                    wIndex++;
                    wValue = wValue / 2 / (wIndex == ChartHelpers.stickIntervals.Length - 1 ? 1 : wIndex - ChartHelpers.stickWidths.Length + 1);
                }
                zoomIndex = wIndex;
                width = wValue;

                // Steps back toward the table, undoing each shrink step. It keeps the wider width
                // while count bars still fit and stops at the first width that does not, so the
                // widest fitting width past the table is chosen.
                while (--wIndex > ChartHelpers.stickWidths.Length - 1) {
                    wValue = wValue * 2 * Math.Max(1, wIndex - ChartHelpers.stickWidths.Length + 1);
                    if ((candlePack.PlotAreaData.GetPlotArea().Width - ChartHelpers.KlineDefaultMargin) / wValue >= count) {
                        zoomIndex = wIndex;
                        width = wValue;
                    } else {
                        break;
                    }
                }

                // showCount is worked out again with the final width; interval stays at the last
                // table value.
                showCount = (int)((candlePack.PlotAreaData.GetPlotArea().Width - ChartHelpers.KlineDefaultMargin) / (width + interval));
            }

            return (zoomIndex, width, interval, showCount);
        }


        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Passes changes of ZoomIndex or IsLockZoomIndex on as a routed
            // CandleStateChangedEvent. A null lock state is reported as unlocked.
            if (sender is CandlePack candlePack) {
                if (e.PropertyName == nameof(CandlePack.ZoomIndex) || e.PropertyName == nameof(CandlePack.IsLockZoomIndex)) {
                    var args = new CandleStateChangedEventArgs(CustomEvents.CandleStateChangedEvent, this, candlePack.IsLockZoomIndex.HasValue && candlePack.IsLockZoomIndex.Value, candlePack.ZoomIndex);
                    RaiseEvent(args);
                }
            }
        }

        public int GetZoomIndex() {
            return candlePack.ZoomIndex;
        }
        public void SetZoomIndex(int zoomIndex, bool isLock) {
            // Clamps the index into the stick tables; for example, -3 becomes 0 and any value past
            // the end becomes the last index.
            var index = Math.Max(0, Math.Min(ChartHelpers.stickWidths.Length - 1, zoomIndex));
            candlePack.ZoomIndex = index;
            candlePack.IsLockZoomIndex = isLock;
            (candlePack.DataHandler as CandleDataHandler).stickWidth = ChartHelpers.stickWidths[index];
            (candlePack.DataHandler as CandleDataHandler).stickInterval = ChartHelpers.stickIntervals[index];

            // A hidden group keeps the new zoom but is redrawn only while visible.
            if (IsVisible) {
                ZoomWithReplot(true);
            }
        }

        #region ICandleChartGroupGettable
        public string ComponentId {
            get {
                // The GUID is made on first read and then kept, so one instance always reports the
                // same id.
                if (_componentId == null) {
                    _componentId = Guid.NewGuid().ToString();
                }

                return _componentId;
            }
        }
        public bool IsCanVisble => this.IsVisible;
        #endregion

        #region IMCPDataInterface 实现
        public async Task<JArray> GetDataToMcpServiceAsync(string moduleName = "kline", bool includeDataConfig = false, bool includeCurrentData = false) {
            // 1. 获取基础信息（股票代码、名称等）
            var responses = await NewProtocol.DataCenter.RequestRealtimeV2(_security, new List<QuoteField> { QuoteFields.security_name });
            // Only the security name field is requested. The name comes from the first reply entry
            // and stays empty when there is no reply data; the `as string` cast gives null for a
            // value that is not a string.
            var realtimeData = new RealtimeReplyData(responses, new List<QuoteField> { QuoteFields.security_name }).data;

            // 2. 获取股票名称（可以根据需求处理）
            string stockName = string.Empty;
            if (realtimeData != null && realtimeData.Any()) {
                var firstItem = realtimeData.FirstOrDefault();
                stockName = firstItem.Value[QuoteFields.security_name] as string;
            }

            // The name is then passed to the overload that builds the result, together with
            // moduleName and includeDataConfig.
            return await GetDataToMcpServiceAsync(moduleName, stockName, includeDataConfig);
        }

        /// <summary>
        /// **限制返回数据量，避免返回过多历史数据导致性能问题**
        /// </summary>
        /// <param name="candleSeriesData">原始数据</param>
        /// <param name="maxCount">最大返回数量</param>
        /// <returns>限制后的数据</returns>
        private SortedDictionary<DateTime, Dictionary<Field, FieldValue>> LimitCandleData(SortedDictionary<DateTime, Dictionary<Field, FieldValue>> candleSeriesData, int maxCount = 1000) {
            // A null dictionary, or one within the limit, is returned as the same instance without
            // copying.
            if (candleSeriesData == null || candleSeriesData.Count <= maxCount) {
                return candleSeriesData;
            }

            // 取最新的数据
            var sortedKeys = candleSeriesData.Keys.ToList();
            // The keys are already in date order, so skipping from the front keeps the newest
            // ones. For example, 1500 bars with maxCount 1000 skip 500 and keep the latest 1000.
            var latestKeys = sortedKeys.Skip(Math.Max(0, sortedKeys.Count - maxCount)).ToList();

            var limitedData = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>();
            foreach (var key in latestKeys) {
                limitedData[key] = candleSeriesData[key];
            }

            return limitedData;
        }

        /// <summary>
        /// The "date" string of a bar: the date alone for a bar at midnight, otherwise also its
        /// time of day, so intraday bars that share a day stay apart.
        /// </summary>
        private static string FormatMcpDate(DateTime d) {
            // Midnight bars give "2020-01-02"-style dates; other bars add "HH:mm:ss" so intraday
            // bars from one day stay distinct.
            return d.TimeOfDay == TimeSpan.Zero ? d.ToString("yyyy-MM-dd") : d.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// 新增分离方法：只返回K线数据
        /// </summary>
        /// <param name="candleSeriesData">K线数据</param>
        /// <param name="stockName">股票名称</param>
        /// <param name="includeDataConfig">是否包含配置</param>
        /// <returns>只包含K线的JSON数据</returns>
        private JArray GetKlineOnlyData(SortedDictionary<DateTime, Dictionary<Field, FieldValue>> candleSeriesData, string stockName, bool includeDataConfig) {
            // 字段ID到英文名称的映射
            var fieldNameMapping = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                    // K线基础数据
                    { "时间", "date" }, { "昨收", "pre" }, { "总量", "volume" }, { "开盘", "open" }, { "最高", "high" }, { "最低", "low" }, { "收盘", "close" }, { "成交量", "volume" }, { "成交额", "amount" }, { "换手", "turnoverRate" }, { "振幅", "amplitude" }, { "涨跌额", "change" }, { "涨跌幅", "changePercent" }
            };

            var klineData = new JArray();

            foreach (var kvp in candleSeriesData) {
                var item = new JObject();
                // The date comes from the dictionary key, so a "时间" field in the values is skipped
                // below to avoid overwriting it.
                item["date"] = FormatMcpDate(kvp.Key);

                foreach (var fieldValue in kvp.Value) {
                    var fieldName = fieldValue.Key.GetFieldDisplayName() ?? "";
                    if (fieldName == "时间") continue;

                    // 转换字段名为英文
                    string englishFieldName = fieldNameMapping.TryGetValue(fieldName, out string mappedName) ? mappedName : fieldName;

                    var value = fieldValue.Value;
                    // Null, bad and NaN values are left out, so an item may lack some fields
                    // instead of holding placeholders.
                    if (!value.IsNull && !value.IsBad) {
                        var doubleValue = value.ValueAsDouble();
                        if (!double.IsNaN(doubleValue)) {
                            item[englishFieldName] = doubleValue;
                        }
                    }
                }

                klineData.Add(item);
            }

            // 构建字段元数据（中文说明）
            var metaData = new JObject {
                ["pre"] = new JObject { ["desc"] = "昨收价" },
                ["open"] = new JObject { ["desc"] = "开盘价" },
                ["high"] = new JObject { ["desc"] = "最高价" },
                ["low"] = new JObject { ["desc"] = "最低价" },
                ["close"] = new JObject { ["desc"] = "收盘价" },
                ["volume"] = new JObject { ["desc"] = "成交量", ["unit"] = "股" },
                ["amount"] = new JObject { ["desc"] = "成交额", ["unit"] = "元" },
                ["turnoverRate"] = new JObject { ["desc"] = "换手", ["unit"] = "%" },
                ["amplitude"] = new JObject { ["desc"] = "振幅", ["unit"] = "%" },
                ["change"] = new JObject { ["desc"] = "涨跌额" },
                ["changePercent"] = new JObject { ["desc"] = "涨跌幅", ["unit"] = "%" }
            };

            // 构建最终的只包含K线的JSON数据
            var klineObject = new JObject {
                    ["security"] = _security?.ToString() ?? "",
                    ["period"] = module_period?.name ?? "",
                    ["periodId"] = module_period?.Id() ?? 0,
                    ["stockCode"] = _security?.Code?.ToString() ?? "",
                    ["stockName"] = stockName ?? "",
                    ["klineData"] = klineData,
                    ["_meta"] = metaData
                };

            // The result is always a one-element array, matching the shape of the indicator
            // export.
            return new JArray { klineObject };
        }

        /// <summary>
        /// 新增分离方法：只返回指标数据
        /// </summary>
        /// <param name="stockName">股票名称</param>
        /// <param name="includeDataConfig">是否包含配置</param>
        /// <param name="moduleName">模块名称</param>
        /// <returns>只包含技术指标和配置文件的JSON数据</returns>
        private JArray GetIndicatorOnlyData(string stockName, bool includeDataConfig, string moduleName = "") {
            // 构建包含所有模块数据的结果
            var result = new JArray();

            // 构建基础数据结构
            var dataItem = new JObject {
                ["currentData"] = BuildBaseDataObject(stockName)
            };

            // 构建数据
            var indicatorData = BuildIndicatorData(moduleName);

            ((JObject)dataItem["currentData"])["indicatorData"] = indicatorData;

            // The config section is added only on request, since it reads files from disk.
            if (includeDataConfig) {
                var dataConfig = BuildDataConfig(moduleName);
                dataItem["dataConfig"] = dataConfig;
            }

            result.Add(dataItem);

            return result;
        }

        /// <summary>
        /// 构建配置文件数据
        /// </summary>
        /// <param name="moduleName">模块名称</param>
        /// <returns>配置文件数据数组</returns>
        private JObject BuildDataConfig(string moduleName = "") {
            var configFiles = new JArray();
            List<string> indicatorsToLoad = new List<string>();

            // 根据 moduleName 确定要加载哪些指标
            if (string.IsNullOrEmpty(moduleName) || moduleName.Equals("all", StringComparison.OrdinalIgnoreCase)) {
                // 'all' 或空值,加载默认的指标集
                indicatorsToLoad.AddRange(DefaultIndicators);
            } else {
                // 加载指定的指标
                indicatorsToLoad.Add(moduleName.ToLowerInvariant());
            }

            // 技术指标映射 - 将英文ID转换为中文名称
            var technicalIndicatorsMapping = system_variable_instance.instance.DicKeyToPackName
                .GroupBy(kvp => kvp.Value, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.Last().Key, StringComparer.OrdinalIgnoreCase); // 同名时使用最后一个key

            // 获取指标配置文件路径
            var configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Weldalio.Sdk.Helpers.GetCurUserName(), "index_setting", "IndexConfig", "Candle");

            foreach (var indicator in indicatorsToLoad) {
                // 直接使用 indicator 作为 ID (已经是小写的英文 ID)
                string id = indicator;
                string configFilePath = "";
                string content = "";

                // 根据忽略大小写匹配技术指标名称
                if (technicalIndicatorsMapping.TryGetValue(indicator, out string chineseName)) {
                    // 找到对应中文名称的配置文件
                    configFilePath = Path.Combine(configPath, $"{chineseName}.json");

                    if (File.Exists(configFilePath)) {
                        try {
                            content = File.ReadAllText(configFilePath);
                            // 添加到结果中
                            configFiles.Add(new JObject {
                                ["type"] = id,
                                ["filePath"] = configFilePath,
                                ["content"] = content
                            });
                        } catch (Exception) {
                            // A failed read still adds an entry with the path and a fixed message
                            // as content, so the caller can see which file failed.
                            configFiles.Add(new JObject {
                                ["type"] = id,
                                ["filePath"] = configFilePath,
                                ["content"] = "文件读取异常"
                            });
                        }
                    } else {
                        // A missing file adds an entry whose filePath holds a fixed message
                        // instead of the path, with empty content.
                        configFiles.Add(new JObject {
                            ["type"] = id,
                            ["filePath"] = "文件不存在",
                            ["content"] = ""
                        });
                    }
                }
            }

            return new JObject { ["configFiles"] = configFiles };
        }
        #endregion
    }
}
