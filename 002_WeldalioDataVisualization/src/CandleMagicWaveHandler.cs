/*
 * Draws a stock signal indicator on daily candlestick charts and writes its trend and signal text
 * into the chart title. RequestOtherData picks a date range from the cached candles and the
 * records already held. RequestMagicWaveData fetches per-day records over HTTP, and ParseReplyData
 * stores them in _dicMagicWaveData keyed by date. CalcPlotData then matches candle dates against
 * that dictionary to build coloured up/down triangles, and it wipes everything when the period is
 * not daily. The HasRight passport check and the market check decide what the title shows, and a
 * mask over the chart takes clicks that open the purchase window. InitVisual has to run before
 * InitVisualParameter, because the mouse hooks need MasterChart to be set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.Sdk;
using Weldalio.UI;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// 神奇电波指标
    /// </summary>
    internal class CandleMagicWaveHandler : CandleChargetIndicatorHandler
    {
        /// <summary>
        /// Fetched and subscribed in RegisterEvents; the handler reads its IsOpen flag each time
        /// the event fires.
        /// </summary>
        private MagicWaveBuyEvent? _magicWaveBuyEvent;

        /// <summary>
        /// One list is reused: GetTitleInfoDataSet clears and refills it, so callers always receive
        /// this same instance.
        /// </summary>
        private List<MainTitleArgs> _titleArgsList = new List<MainTitleArgs>();

        /// <summary>
        /// Keys are midnight values parsed from yyyyMMdd strings, so a candle finds its record only
        /// when its date_time equals that exact midnight value.
        /// </summary>
        private Dictionary<DateTime, MagicWaveDataInDay> _dicMagicWaveData = new Dictionary<DateTime, MagicWaveDataInDay>();

        /// <summary>
        /// The cursor set most recently, so SetCursor writes to the element only when the cursor
        /// actually changes.
        /// </summary>
        private System.Windows.Input.Cursor? _prevCurosr;

        private TriangleVisual _triangleVisual = new TriangleVisual();

        private StraightLineVisual _centerLineVisual = new StraightLineVisual();

        private readonly string _maskTipText = "查看涨跌信号";

        private readonly string _maskGeoemetryKey = "DrawingGroup.MaigcWaveLogo";

        public CandleMagicWaveHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
            // Marks that this indicator needs data beyond the candles; that data is fetched in
            // RequestOtherData.
            IsNeedRequestOtherData = true;

            // 自定义的画布
            visualList.Add(_centerLineVisual);
            visualList.Add(_triangleVisual);
            // The mask visuals are inherited fields, filled in by the base HandleMaskData and
            // redrawn in RefreshMask.
            visualList.Add(_maskRect);
            visualList.Add(_maskLogo);
            visualList.Add(_maskText);
            visualList.Add(_maskNotSupportedText);

            // Subscribes once per instance, so every handler that is created keeps its own
            // subscription to the buy event.
            RegisterEvents();
        }

        /// <summary>
        /// Adds the same visuals to the chart's main layer and stores the chart, which
        /// InitMasterChartMark and ClearData need later to reach the mask canvas.
        /// </summary>
        public override void InitVisual(IGetContainer chart)
        {
            // 将自定义的画布添加到Chart控件中
            chart.AdjustVisuals(_centerLineVisual, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(_triangleVisual, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(_maskRect, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(_maskLogo, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(_maskText, VisualType.MainVisual, CurdType.Add);
            chart.AdjustVisuals(_maskNotSupportedText, VisualType.MainVisual, CurdType.Add);
            MasterChart = chart;
        }

        public override void InitVisualParameter()
        {
            // Center lines are cleared on every call; on non-daily periods nothing is
            // re-initialised, so the mouse hooks and triangle parameters stay as they were.
            _centerLineVisual.ListLineParameter.Clear();
            if (IsDayLine == false)
            {
                return;
            }
            InitMasterChartMark();
            
            InitTriangleVisual();
        }

        /// <summary>
        /// 初始化三角形画布Params
        /// </summary>
        private void InitTriangleVisual()
        {
            _triangleVisual.TriangleParameter.plot_area = plotAreaData.GetPlotArea();
            _triangleVisual.TriangleParameter.axis_x = BaseXAxisHandler.GetXAxis();
            _triangleVisual.TriangleParameter.axis_y = BaseYAxisHandler.GetYAxis();
            _triangleVisual.TriangleParameter.stickWidth = _candleDataHandler.GetCandleSeriesData().stickWidth;
            _triangleVisual.TriangleParameter.stickInterval = _candleDataHandler.GetCandleSeriesData().stickInterval;
            _triangleVisual.TriangleParameter.leftDefaultMargin = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            // Triangles are drawn three sticks wide; a stick width of 5 gives a triangle width of
            // 15.
            _triangleVisual.TriangleParameter.lineWidth = _triangleVisual.TriangleParameter.stickWidth * 3;
        }

        /// <summary>
        /// Rebuilds the triangles and the mask on each recalculation, then fixes the y axis,
        /// because the signals carry no values that need scaling.
        /// </summary>
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            // 处理标记指标的数据
            HandleIndicatorPlotData();

            // 处理遮罩数据
            HandleMaskData(_maskTipText, _maskGeoemetryKey);

            // 处理非日K线数据下的异常情况
            HandleNotDayLineData();

            var pixel = 1d;
            BaseYAxisHandler.SetDigit("F3");
            // Sets a fixed range of -1 to 1 around a base of 0, so the axis never follows price
            // data.
            BaseYAxisHandler.SetYSingleRange(-pixel, pixel);
            BaseYAxisHandler.SetYBaseValue(0);
            BaseYAxisHandler.SetYaSingleRange(-pixel, pixel);

            // 由于神奇电波指标只有日K线展示所以日K线外不更新绘制
            if (_candleDataHandler.KlinePeriod != Periods.day)
            {
                // ClearData also empties the record dictionary and unhooks the mouse handlers, so
                // switching away from daily leaves nothing drawn or clickable.
                ClearData();
            }
        }

        /// <summary>
        /// 处理标记（三角形）指标的数据
        /// </summary>
        private void HandleIndicatorPlotData()
        {
            _triangleVisual.TriangleParameter.SeriesData?.Clear();

            CandleLineDataSet? moneyChargeSeriesData = _candleDataHandler.GetCandleSeriesData();
            if (moneyChargeSeriesData == null || moneyChargeSeriesData.points == null || moneyChargeSeriesData.points.Count == 0)
            {
                return;
            }

            // Each candle on screen is looked up by its date; a date with no record, or whose
            // record is not a signal, adds no triangle.
            foreach (CandlePoint candlePoint in moneyChargeSeriesData.points)
            {
                _dicMagicWaveData.TryGetValue(candlePoint.date_time, out MagicWaveDataInDay? magicWaveDataInDay);
                if (magicWaveDataInDay != null)
                {
                    TrianglePoint? trianglePoint = GetTrianglePointParam(candlePoint.date_time, magicWaveDataInDay);
                    if (trianglePoint != null)
                    {
                        _triangleVisual.TriangleParameter.SeriesData.Triangles.Add(trianglePoint);
                    }
                }
            }
        }

        private TrianglePoint? GetTrianglePointParam(DateTime dateTime, MagicWaveDataInDay magicWaveDataInDay)
        {
            // Only isSignal values of -1 and 1 are signals; 0 or any other value returns null and
            // draws nothing.
            if (magicWaveDataInDay.isSignal != -1 && magicWaveDataInDay.isSignal != 1)
            {
                return null;
            }

            DateTime date = dateTime;
            // A Green signal points up and a Red one points down; any other signal also points
            // down but gets a transparent brush, so it cannot be seen.
            ArrowDirection dir = magicWaveDataInDay.GetMagicWaveSignal() switch
            {
                MagicWaveSignal.Green => ArrowDirection.Up,
                MagicWaveSignal.Red => ArrowDirection.Down,
                _ => ArrowDirection.Down
            };
            Brush brush = magicWaveDataInDay.GetMagicWaveSignal() switch
            {
                MagicWaveSignal.Green => UI.Theme.SolidColorBrushes[BrushKeys.Green6],
                MagicWaveSignal.Red => UI.Theme.SolidColorBrushes[BrushKeys.Red6],
                _ => UI.Theme.SolidColorBrushes[BrushKeys.Transparent],
            };
            return new TrianglePoint(date, dir, brush);
        }

        /// <summary>
        /// Emptying the dictionary makes the next RequestOtherData act as if no records exist: it
        /// requests the full candle range and clears the cache first.
        /// </summary>
        public override void ClearData()
        {
            _centerLineVisual.ListLineParameter.Clear();
            _triangleVisual.TriangleParameter.SeriesData?.Clear();
            _dicMagicWaveData.Clear();

            if (MasterChart != null)
            {
                MasterChart.GetElementMask().AsCanvas().MouseMove -= OnMasterChartMouseMove;
                MasterChart.GetElementMask().AsCanvas().MouseLeftButtonDown -= OnMasterChartMouseDown;
            }
        }

        /// <summary>
        /// Finds the next keyboard-cursor point: it moves offest steps from date along the x axis
        /// and returns a point only when that date has a record. The left-end and right-end offsets
        /// then jump to the earliest or latest record. On an exception, it logs and returns null.
        /// </summary>
        public override Tuple<Point, DateTime>? GetMoveNextPoint(int offest, DateTime date)
        {
            try
            {
                DateTime offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
                if (_dicMagicWaveData.Count > 0 && _dicMagicWaveData.ContainsKey(offestDate))
                {
                    var data = _dicMagicWaveData.First(p => p.Key == offestDate);
                    if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
                    {
                        // The end jumps happen only after offestDate has been found in the
                        // dictionary, and they replace it with the smallest or largest key.
                        data = offest == CandleConfig.KeyRightEnd ? _dicMagicWaveData.OrderBy(p => p.Key).LastOrDefault() : _dicMagicWaveData.OrderBy(p => p.Key).FirstOrDefault();
                    }

                    var point = this.plotAreaData.GetPlotArea().TopLeft;
                    var index = BaseXAxisHandler.GetXAxis().value_to_index(data.Key);
                    var candleSeriesData = _candleDataHandler.GetCandleSeriesData();
                    // Gives the centre of the candle: index 10, stickWidth 7, stickInterval 3,
                    // plot left 50 and margin 4 give 10*10+50+4+3 = 157.
                    var pointX = index * (candleSeriesData.stickWidth + candleSeriesData.stickInterval) + point.X + candleSeriesData.leftDefaultMargin + ((candleSeriesData.stickWidth - 1d) / 2d);
                    // Red signals sit at the top of the plot, Green at the bottom, and anything
                    // else at the vertical middle.
                    var pointY = data.Value.GetMagicWaveSignal() switch
                    {
                        MagicWaveSignal.None => (this.plotAreaData.GetPlotArea().BottomLeft.Y + point.Y) / 2d,
                        MagicWaveSignal.Red => point.Y,
                        MagicWaveSignal.Green => this.plotAreaData.GetPlotArea().BottomLeft.Y,
                        _=> (this.plotAreaData.GetPlotArea().BottomLeft.Y + point.Y) / 2d,
                    };
                    // Without the right, a point whose middle position falls inside the mask
                    // rectangle is moved to that middle position.
                    if(HasRight == false)
                    {
                        if (_rcMask.Contains(new Point(pointX, (this.plotAreaData.GetPlotArea().BottomLeft.Y + point.Y) / 2d)))
                        {
                            pointY = (this.plotAreaData.GetPlotArea().BottomLeft.Y + point.Y) / 2d;
                        }
                    }

                    return new Tuple<Point, DateTime>(new Point(pointX, pointY), data.Key);
                }
            }
            catch (Exception exception)
            {
                Logger.Error($"[MagicWave] GetMoveNextPoint error 日期：{date} 堆栈：{exception}");
            }
            return null;
        }

        /// <summary>
        /// Removes the handlers before adding them, so repeated calls never attach them twice.
        /// </summary>
        private void InitMasterChartMark()
        {
            if (MasterChart != null)
            {
                MasterChart.GetElementMask().AsCanvas().MouseMove -= OnMasterChartMouseMove;
                MasterChart.GetElementMask().AsCanvas().MouseLeftButtonDown -= OnMasterChartMouseDown;

                MasterChart.GetElementMask().AsCanvas().MouseMove += OnMasterChartMouseMove;
                MasterChart.GetElementMask().AsCanvas().MouseLeftButtonDown += OnMasterChartMouseDown;
            }
        }

        /// <summary>
        /// A left click inside the mask rectangle opens the purchase window and sends a fixed
        /// action record with the listed category labels.
        /// </summary>
        private void OnMasterChartMouseDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement? element = sender as FrameworkElement;
            Point pt = e.GetPosition(element);
            if (_rcMask.Contains(pt))
            {
                MagicWave.ShowPurchaseWindow();
                WeldalioBratenor.Current.SendActionNew(25332, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, "个股", "K线", "指标", "神奇电波", "购买遮罩");
            }
        }

        /// <summary>
        /// Shows a hand cursor over the mask rectangle and an arrow cursor everywhere else.
        /// </summary>
        private void OnMasterChartMouseMove(object sender, MouseEventArgs e)
        {
            FrameworkElement? element = sender as FrameworkElement;
            Point point = e.GetPosition(element);
            if (_rcMask.Contains(point))
            {
                SetCursor(element, Cursors.Hand);
                return;
            }
            SetCursor(element, Cursors.Arrow);
        }

        private void SetCursor(FrameworkElement? element, System.Windows.Input.Cursor cursor)
        {
            if (_prevCurosr != cursor)
            {
                element.Cursor = cursor;
                _prevCurosr = cursor;
            }
        }

        /// <summary>
        /// The callback runs on the UI thread, because UpdateRight redraws visuals.
        /// </summary>
        private void RegisterEvents()
        {
            _magicWaveBuyEvent = AggregatorInstance.EventAggregator.GetEvent<MagicWaveBuyEvent>();
            _magicWaveBuyEvent.Subscribe(() =>
            {
                UpdateRight(_magicWaveBuyEvent.IsOpen);
            }, ThreadOption.UIThread, false);
        }

        private void RefreshMask()
        {
            _maskRect.DoPlot();
            _maskLogo.DoPlot();
            _maskText.DoPlot();
        }

        /// <summary>
        /// The flag is only logged, next to the current HasRight value; the mask is rebuilt through
        /// HandleMaskData, replotted, and the mask canvas is invalidated so it repaints.
        /// </summary>
        private void UpdateRight(bool flag)
        {
            Logger.Info($"[MagicWave] UpdateRight，hasRight={flag}, PassportRight={HasRight}");

            HandleMaskData(_maskTipText, _maskGeoemetryKey);
            RefreshMask();

            MasterChart?.GetElementMask().AsCanvas().InvalidateVisual();
        }

        /// <summary>
        /// Builds the title for one date. Real trend and signal text appears only with the right, a
        /// supported market, the daily period and a record for that date. An unsupported market
        /// shows one notice line, and every other case shows two placeholder lines.
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime date)
        {
            _titleArgsList.Clear();
            
            MagicWaveDataInDay? magicWaveDataInDay;
            _dicMagicWaveData.TryGetValue(date, out magicWaveDataInDay);

            // Without the right, record data is never shown in the title, even when a record
            // exists.
            if (HasRight)
            {
                if (IsSupported == true)
                {
                    if (IsDayLine && magicWaveDataInDay != null)
                    {
                        SetTitleWithData(magicWaveDataInDay);
                    }
                    else
                    {
                        SetTitleNoData();
                    }
                }
                else
                {
                    SetTitleNotSupported();
                }
            }
            else
            {
                if (IsSupported == true)
                {
                    SetTitleNoData();
                }
                else
                {
                    SetTitleNotSupported();
                }
            }
            return _titleArgsList;
        }

        private void SetTitleNotSupported()
        {
            _titleArgsList.Add(new MainTitleArgs("神奇电波暂不支持该标的", BrushKeys.Cyan6));
        }
        private void SetTitleNoData()
        {
            // Placeholder trend and signal lines, shown when no data can be displayed.
            _titleArgsList.Add(new MainTitleArgs("个股趋势：--", BrushKeys.Cyan6));
            _titleArgsList.Add(new MainTitleArgs("个股信号：--", BrushKeys.C2, thickness: ChartHelpers.DefaultParamThickness));
        }
        private void SetTitleWithData(MagicWaveDataInDay magicWaveData)
        {
            GetStockTrend(magicWaveData, out string trend, out string colorKey);
            _titleArgsList.Add(new MainTitleArgs("个股趋势：" + trend, colorKey));

            GetStockSignal(magicWaveData, out string type, out colorKey);
            _titleArgsList.Add(new MainTitleArgs("个股信号：" + type, colorKey, thickness: ChartHelpers.DefaultParamThickness));
        }

        /// <summary>
        /// Maps the trend to text, with "--" for None or unknown; the colour is always Cyan6.
        /// </summary>
        private void GetStockTrend(MagicWaveDataInDay magicWaveDataInDay, out string trend, out string colorKey) 
        {
            trend = magicWaveDataInDay.GetMagicWaveTrend() switch
            {
                MagicWaveTrend.Weak => "趋势走弱",
                MagicWaveTrend.Shake => "趋势震荡",
                MagicWaveTrend.Strong => "趋势走强",
                _ => "--",
            };
            colorKey = BrushKeys.Cyan6;
        }
        private void GetStockSignal(MagicWaveDataInDay magicWaveDataInDay, out string type, out string colorKey)
        {
            // The three buy-type signals are coloured Red6 and the danger signal Green6; an
            // unknown type gets "--" in C2.
            switch(magicWaveDataInDay.GetMagicWaveType())
            {
                case MagicWaveType.ShortLine:
                    type = "短线抄底";
                    colorKey = BrushKeys.Red6;
                    break;
                case MagicWaveType.BottomInPeriod:
                    type = "波段低点";
                    colorKey = BrushKeys.Red6;
                    break;
                case MagicWaveType.Breakthrough:
                    type = "横盘突破";
                    colorKey = BrushKeys.Red6;
                    break;
                case MagicWaveType.DangerSingal:
                    type = "危险信号";
                    colorKey = BrushKeys.Green6;
                    break;
                default:
                    type = "--";
                    colorKey = BrushKeys.C2; 
                    break;
            }
        }

        /// <summary>
        /// Chooses the request range. Say the candles cover days D1..D100. With no records held, it
        /// requests D1..D100 and clears the cache. If the records end at or after D100 (say they
        /// span D50..D120), it requests only D1..D50 and merges, keeping the cache. If their
        /// minimum is before D1, it stops.
        /// </summary>
        public override async Task RequestOtherData()
        {
            var stockData = _candleDataHandler.GetAllCandleCacheData();
            if (stockData == null || stockData.Count == 0)
            {
                return;
            }

            if (IsDayLine)
            {
                var clearCache = true;
                // The first and last keys of the candle cache are used as the start and end of the
                // candle range.
                var startDate = stockData.First().Key;
                var stockDataEndDate = stockData.Last().Key;
                DateTime endDate;
                var hasExistStockMagicWaveDataFlag = _dicMagicWaveData.Count != 0;
                if (hasExistStockMagicWaveDataFlag == false)
                {
                    endDate = stockData.Last().Key;
                }
                else
                {
                    var magicWaveDataEndDate = _dicMagicWaveData.Keys.Max();
                    if (magicWaveDataEndDate >= stockDataEndDate)
                    {
                        endDate = _dicMagicWaveData.Keys.Min();
                        clearCache = false;
                    }
                    else
                    {
                        endDate = stockData.Last().Key;
                    }
                }

                if (endDate < startDate)
                {
                    return;
                }
                await RequestMagicWaveData(startDate, endDate, clearCache);
            }
        }

        /// <summary>
        /// Fetches records only for a valid security in a supported market; otherwise it empties
        /// the dictionary. The dates are sent as yyyyMMdd, and the request code is captured before
        /// the await for the check that follows it.
        /// </summary>
        private async Task RequestMagicWaveData(DateTime startDate, DateTime endDate, bool clearCache)
        {
            if (!Security.IsNullOrBad(_candleDataHandler.curSecurity) && IsSupported == true)
            {
                string queryString = $"https://apigate.charting.example/d/charge/smallcharge/signal/index?stock={_candleDataHandler.curSecurity.Code}&start={startDate.ToString("yyyyMMdd")}&end={endDate.ToString("yyyyMMdd")}";
                // The cache is cleared before the await, so lookups made while the request is in
                // flight find no records.
                if (clearCache)
                {
                    _dicMagicWaveData.Clear();
                }

                var requestCode = _candleDataHandler.curSecurity.Code;
                string strReplyData = await Globals.HttpGetStringAsync(queryString);
                // A reply for a stock that is no longer shown is dropped.
                if (Security.IsNullOrBad(_candleDataHandler.curSecurity) || !Equals(requestCode, _candleDataHandler.curSecurity.Code))
                {
                    return;
                }
                if (!String.IsNullOrEmpty(strReplyData))
                {
                    ParseReplyData(strReplyData);
                    return;
                }

                // An empty reply is logged and leaves the dictionary as it is.
                Logger.Info($"[MagicWave] RequestMagicWaveData Error.No Data Returned");
                return;
            }

            _dicMagicWaveData.Clear();
        }

        /// <summary>
        /// Deserializes the reply. A non-zero code is logged and ignored. Each key parsed as
        /// yyyyMMdd is stored, overwriting any existing entry for that date, and unparsable keys
        /// are skipped. Any exception is logged together with the raw reply text.
        /// </summary>
        private void ParseReplyData(string strReplyData)
        {
            try
            {
                // System.Text.Json matches property names case-sensitively by default, so the
                // lower-case property names must match the JSON fields exactly.
                MagicWaveReplyData? magicWaveReplyData = System.Text.Json.JsonSerializer
                    .Deserialize<MagicWaveReplyData>(strReplyData);

                if (magicWaveReplyData.code != 0)
                {
                    Logger.Error($"[MagicWave] Response Data Error, code={magicWaveReplyData.code} message={magicWaveReplyData.message}");
                    return;
                }

                foreach (var item in magicWaveReplyData.data)
                {
                    DateTime dateTime;
                    if(DateTime.TryParseExact(item.Key, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
                    {
                        _dicMagicWaveData[dateTime] = item.Value;
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.Error($"[MagicWave] ParseReplyData Error, {ex} strReplyData={strReplyData}");
            }
        }

        /// <summary>
        /// Returns null when the security has no market; callers compare the result with true, so
        /// null counts as unsupported.
        /// </summary>
        public override bool? IsSupported
        {
            get
            {
                return _candleDataHandler.curSecurity.Market?.IsOneOfShanghaiShenzhenStockA();
            }
        }
        /// <summary>
        /// Read from the current token on every access, so a change in rights takes effect on the
        /// next read.
        /// </summary>
        public override bool HasRight 
        {
            get 
            { 
                return NewProtocol.CurrentToken.AuthPassport.IsMagicWave();
            }
        }
    }

    /// <summary>
    /// 神奇电波的返回报文
    /// </summary>
    class MagicWaveReplyData
    {
        /// <summary>
        /// ParseReplyData treats 0 as success; any other value is logged together with message.
        /// </summary>
        public int code{ get; set; }
        public string message { get; set; } = string.Empty;
        /// <summary>
        /// Keys are dates in yyyyMMdd form; ParseReplyData turns them into DateTime keys.
        /// </summary>
        public Dictionary<string, MagicWaveDataInDay> data { get; set; } = new Dictionary<string, MagicWaveDataInDay>();
    }

    /// <summary>
    /// 某一天的MagicWave数据
    /// </summary>
    class MagicWaveDataInDay
    {
        /// <summary>
        /// 个股类型
        /// </summary>
        public int? type { get; set; }
        /// <summary>
        /// 趋势状态
        /// </summary>
        public int? trend { get; set; }
        /// <summary>
        /// 信号类型
        /// </summary>
        public int isSignal { get; set; }

        /// <summary>
        /// A null type, or a value that MagicWaveType does not define, becomes None.
        /// </summary>
        public MagicWaveType GetMagicWaveType()
        {
            if(type == null || Enum.IsDefined(typeof(MagicWaveType), type) == false)
            {
                return MagicWaveType.None;
            }
            return (MagicWaveType)type.Value;
        }
        /// <summary>
        /// A null trend, or a value that MagicWaveTrend does not define, becomes None.
        /// </summary>
        public MagicWaveTrend GetMagicWaveTrend()
        {
            if (trend == null || Enum.IsDefined(typeof(MagicWaveTrend), trend) == false)
            {
                return MagicWaveTrend.None;
            }
            return (MagicWaveTrend)trend.Value;
        }
        /// <summary>
        /// isSignal cannot be null, so only a value that MagicWaveSignal does not define maps to
        /// None.
        /// </summary>
        public MagicWaveSignal GetMagicWaveSignal()
        {
            if (Enum.IsDefined(typeof(MagicWaveSignal), isSignal) == false)
            {
                return MagicWaveSignal.None;
            }
            return (MagicWaveSignal)isSignal;
        }
    }

}
