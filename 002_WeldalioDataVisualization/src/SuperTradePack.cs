/*
 * Draws a security's intraday chart: today's price and average lines, optional multi-day lines,
 * and opening and closing auction segments. One TrendDataHandler holds the state: it caches pushed
 * and replied data, runs requests and computes series and axis ranges. The pack reads it to fill
 * each plotter's parameter list and to size the auction rectangles. The usual order is: set
 * security, request data, run CalcPlotData, then PlotParameterInit, then ReplotTodayPlotter.
 * Auction parts show only in single-day mode, for supporting securities, once SetAuctionState has
 * stored AuctionType.Open.
 */
using TradeHistoryReplyData = Weldalio.Core.TradeHistoryReplyData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Indicator;
using Weldalio.Sdk.Tip;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using static Weldalio.DataVisualization.Interface.ChartHelpers;

namespace Weldalio.DataVisualization
{
    public class SuperTradePack : TrendBasePack
    {
        #region 字段与构造函数
        /// <summary>
        /// Kept here for the getter; the setter also hands the same delegate to the data handler.
        /// </summary>
        private OnDataRelyChanged _OnMultiDataRelyChanged;
        /// <summary>
        /// The only data handler; the DataHandler property exposes it under its base type, and all
        /// cached series and axis handlers come from it.
        /// </summary>
        private readonly TrendDataHandler _DataHandler = new TrendDataHandler();
        /// <summary>
        /// Starts as Security.BadSecurity rather than null, so the first real assignment differs,
        /// gets past the setter's equality check and sets up the Y-axis digits.
        /// </summary>
        private Security _security = Security.BadSecurity;
        /// <summary>
        /// Set only through PlotAreaData. GetTrendSeriesPolyParameter and the rectangle code
        /// dereference it without a null check, so it must be assigned before any plotting.
        /// </summary>
        private IPlotArea plotArea;
        /// <summary>
        /// PlotterInit and MultipleTrendPlotInit clear each plotter's listParameter and refill it.
        /// ReplotTodayPlotter then draws whatever the lists hold.
        /// </summary>
        private readonly PolyLineVisual _trendPolylinePlotter = new PolyLineVisual { IsDrawSkipLine = false }; //价

        private readonly PolyLineVisual _maPolylinePlotter = new PolyLineVisual { IsDrawSkipLine = false }; //均价

        private readonly PolyLineVisual _multipleTrendPolylinePlotter = new PolyLineVisual { IsDrawSkipLine = false }; //多日分时的日期线

        private readonly PolyLineVisual _multipleMaPolylinePlotter = new PolyLineVisual { IsDrawSkipLine = false }; //多日分时均价线

        /// <summary>
        /// The opening auction price line. _auctionMaPolyLinePlotter below takes both the opening
        /// and the closing auction average sets, so it can hold two parameters at once.
        /// </summary>
        private readonly AuctionPolyLineVisual _auctionTrendPolyLinePlotter = new AuctionPolyLineVisual(); //集合竞价开盘价线

        private readonly AuctionPolyLineVisual _auctionMaPolyLinePlotter = new AuctionPolyLineVisual(); //集合竞价开盘均价线

        private readonly AuctionPolyLineVisual _auctionCloseTrendPolyLinePlotter = new AuctionPolyLineVisual(); //收盘竞价图形

        public List<TrendIndicatorsBaseDataHandler> currentMainIndicators = new List<TrendIndicatorsBaseDataHandler>();      //公式对应数据列表

        /// <summary>
        /// Starts at the cast value -1. IsShowAuction is true only when this equals
        /// AuctionType.Open, so no auction parts are drawn until SetAuctionState stores Open.
        /// </summary>
        private AuctionType _auctionState = (AuctionType)(-1);

        /// <summary>
        /// Only stores the key. The plotters are not layered or attached to the chart until
        /// InitVisual runs.
        /// </summary>
        public SuperTradePack(string key)
        {
            PackKey = key;
        }

        public override string PackKey { get; protected set; }

        public override string PackName
        {
            // Fixed display name; the protected setter discards any value.
            get => "超级盘口";
            protected set { }
        }

        public override BaseDataHandler DataHandler => _DataHandler;
        #endregion

        #region 接口
        /// <summary>
        /// 开放多日分时属性的绑定事件接口
        /// </summary>
        public OnDataRelyChanged OnMultiDataRelyChanged
        {
            get => _OnMultiDataRelyChanged;
            set
            {
                // The handler raises the callback itself, so both references must be updated
                // together.
                _OnMultiDataRelyChanged = value;
                _DataHandler.onMultiDataRelyChanged = value;
            }
        }

        public double AddCrossLineToCenter(double MouseX)
        {
            // Turns the mouse X into a time and then back into that time's X. This snaps the cross
            // line onto an axis slot.
            var time = DataHandler.BaseXAxisHandler.GetDatetimeByMouseX(MouseX);
            // The result is clamped by the handler's GetLatestMouseX. A mouse past the last drawn
            // point therefore gets that point's X instead.
            return Math.Min(DataHandler.BaseXAxisHandler.GetXAxis().DateTimeToPointX(time), _DataHandler.GetLatestMouseX());
        }

        public void ChangeDate(DateTime dateTime)
        {
            // Only the date part is kept; any time of day is dropped.
            _DataHandler.CurrentDate = dateTime.Date;
        }
        #endregion

        #region IPlotter

        #region Y轴高度设置

        private YSingleRange GetYRange(Security se)
        {
            // A null security gives an empty default range, so no handler call is made.
            if (null == se)
            {
                return new YSingleRange();
            }

            // The false argument is passed through to the handler unchanged.
            var range = _DataHandler.GetYAxisRange(se, false);

            return range;
        }

        /// <summary>
        /// 处理y轴范围
        /// </summary>
        private void HandleYAxisRange()
        {
            // The ya values are ratios against GridBaseLineValue; the y values are prices.
            var range = GetYRange(security);
            // Despite the names, standard_max_ratio holds ya_min and standard_min_ratio holds
            // ya_max, so the order passed on below is min, then max.
            var standard_max_ratio = range.ya_min;
            var standard_min_ratio = range.ya_max;
            // Each ratio becomes a price with base*(1+ratio). With base 10, ya_min -0.02 and
            // ya_max 0.03, this gives 9.8 and 10.3.
            var standard_new_min = _DataHandler.GridBaseLineValue * (1 + standard_max_ratio);
            var standard_new_max = _DataHandler.GridBaseLineValue * (1 + standard_min_ratio);

            // The price range is widened to also cover y_min and y_max. With y_min 9.7 the axis
            // starts at 9.7, not 9.8. The ratio range below is passed on unwidened.
            DataHandler.BaseYAxisHandler.SetYSingleRange(Math.Min(standard_new_min, range.y_min), Math.Max(standard_new_max, range.y_max));
            DataHandler.BaseYAxisHandler.SetYaSingleRange(standard_max_ratio, standard_min_ratio);
        }

        #endregion

        public override IPlotArea PlotAreaData
        {
            get => plotArea;
            set
            {
                plotArea = value;
                // Sets a fixed bottom height on each assignment and gives the same area to the
                // handler. A null value would throw here.
                plotArea.BottomHeight = 8;
                _DataHandler.plotAreaData = value;
            }
        }

        private PolylineParameter GetTrendSeriesPolyParameter(PolyLineDataSet polyLineDataSet)
        {
            // Uses the standard trend pen. Auction callers replace series_pen on the returned
            // object afterwards.
            return new PolylineParameter
            {
                series_pen = TrendConfig.TrendLinePen,
                plot_area = PlotAreaData.GetPlotArea(),
                series_data = polyLineDataSet,
                axis_x = DataHandler.BaseXAxisHandler.GetXAxis(),
                axis_y = DataHandler.BaseYAxisHandler.GetYAxis(),
            };
        }
        #endregion

        #region 分时图请求接口

        internal void CachedMultiData(Security code, string Date, TradeHistoryReplyData reply)
        {
            // The auction flags are refreshed on the handler before caching, so the multi-day data
            // is cached under the current auction settings.
            _DataHandler.SetAuctionState(IsShowAuction());
            // The close-auction check uses the pack's current security, not the code argument.
            _DataHandler.SetAuctionCloseState(IsShowAuction() && FutureHelper.IsSupportShowCloseAuction(security));

            // Today's price and average lists are emptied, so no stale line is drawn before the
            // next PlotParameterInit.
            _trendPolylinePlotter.listParameter.Clear();
            _maPolylinePlotter.listParameter.Clear();
            _DataHandler.CachedMultiData(code, Date, reply);
        }

        internal void CachedRealTimeData(Weldalio.Context.Misc.TradeHistoryReplyData reply)
        {
            // Takes the Context.Misc reply type. CachedRealTimePushData takes the Core type named
            // by the alias at the top.
            _DataHandler.CacheRealTimeData(reply);
        }

        public override Security security
        {
            get
            {
                return _security;
            }
            set
            {
                // Assigning the same security again is a no-op, so the digits are worked out only
                // on a real change.
                if (_security == value)
                {
                    return;
                }
                _security = value;
                _DataHandler.security = value;

                var decimalDigit = collection_profile.GetCodeDecimal(security);
                // A decimal count of 2 gives the format string "F2" for the Y-axis labels.
                Digit = "F" + decimalDigit; // 控制Y轴显示的小数点位数
                DataHandler.BaseYAxisHandler.SetDigit(Digit);
            }
        }

        /// <summary>
        /// Handles add, reduce or reset of multi-day mode and reports success. Failed add or reduce
        /// shows a tip anchored to the sender, or to bindChart when the sender is null. The tip is
        /// centered for a chart group and placed below otherwise. Any other operation type returns
        /// false. An exception is logged and reported, and the value returned is whatever result
        /// held at that moment.
        /// </summary>
        internal async Task<bool> ResolveMultipleTrendAsync(object sender, MultipleOperationType type, bool isLatest = true)
        {
            var result = false;
            try
            {
                if (type == MultipleOperationType.ADD_MULTIPLE)
                {
                    result = await _DataHandler.AddMultipleTrendAsync(isLatest);
                    if (!result)
                    {
                        TippBox.Show("Common.TipBox.5Trend", "", (sender ?? bindChart) as UIElement, sender is IRefactoryChartGroup ? System.Windows.Controls.Primitives.PlacementMode.Center : System.Windows.Controls.Primitives.PlacementMode.Bottom);
                    }
                }
                else if (type == MultipleOperationType.REDUCE_MULTIPLE)
                {
                    result = await _DataHandler.ReduceMultipleTrendAsync();
                    // Checked before the result, so the multi-day lines are emptied once
                    // single-day mode returns, even when the reduce reported failure.
                    if (!IsMultipleTrend())
                    {
                        _multipleTrendPolylinePlotter?.listParameter?.Clear();
                        _multipleMaPolylinePlotter?.listParameter?.Clear();
                    }
                    if (!result)
                    {
                        TippBox.Show("Common.TipBox.NoLess", "", (sender ?? bindChart) as UIElement, sender is IRefactoryChartGroup ? System.Windows.Controls.Primitives.PlacementMode.Center : System.Windows.Controls.Primitives.PlacementMode.Bottom);
                        return result;
                    }
                }
                else if (type == MultipleOperationType.RESET_MULTIPLE)
                {
                    // Reset only counts as done when multi-day mode was active; otherwise it
                    // returns false without touching the handler.
                    if (IsMultipleTrend())
                    {
                        _DataHandler.ResetMultipleTrend();
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(SuperTradePack),
                    Business = nameof(ResolveMultipleTrendAsync), // 所属业务
                    Message = "处理多日分时相关逻辑异常",
                },e);
            }

            return result;
        }

        /// <summary>
        /// 刷新页面
        /// </summary>
        /// <returns></returns>
        public async Task<bool> RequestTrendDataAsync(Security reqSecurity, string datetime = "", bool isLasted = true)
        {
            // A request for a security that is no longer current is dropped at once.
            if (security != reqSecurity)
            {
                return false;
            }

            var taskList = new List<Task>();
            // The time axis is awaited first, because the auction and trend requests below build
            // on it.
            await _DataHandler.RequestTimeAxisAsync(reqSecurity);

            // Old auction data is cleared on every refresh, so an empty task list still leaves no
            // stale auction points.
            _DataHandler.ClearAuctionData();

            if (IsShowAuction() && !IsMultipleTrend())
            {
                // The opening request (false) and, if supported, the closing request (true) run
                // together. WhenAll finishes at once when the list is empty, as in multi-day mode.
                taskList.Add(_DataHandler.RequestAuctionData(reqSecurity, datetime, false, isLasted));
                if (FutureHelper.IsSupportShowCloseAuction(security))
                {
                    taskList.Add(_DataHandler.RequestAuctionData(reqSecurity, datetime, true, isLasted));
                }
            }

            await Task.WhenAll(taskList);

            await _DataHandler.RequestTrendDataAsync(reqSecurity, datetime);

            // The security can change during the awaits above. In that case the data that arrived
            // belongs to an old security, and false is returned.
            return security == reqSecurity;
        }

        /// <summary>
        /// 请求多日分时数据
        /// </summary>
        /// <param name="reqSecurity"></param>
        /// <param name="datetime"></param>
        /// <returns></returns>
        public bool RequestMultiTrendDataAsync(Security reqSecurity, string datetime = "")
        {
            // Has the same stale-security guard as the async refresh. It returns the handler's
            // result directly and does not await anything.
            if (security != reqSecurity)
            {
                return false;
            }
            return _DataHandler.RequestMultiTrendDataAsync(reqSecurity, datetime);
        }

        #endregion

        #region 多日分时展示接口

        internal bool IsMultipleTrend()
        {
            // Multi-day mode is a flag on the X-axis handler. Any other handler type counts as
            // single-day.
            if (DataHandler.BaseXAxisHandler is TrendXAxisHandler handler)
            {
                return handler.IsMultipleTrend;
            }

            return false;
        }
        #endregion

        #region IPlotter Override

        public override void CalcPlotData(Security calSecurity = null, bool isPush = false)
        {
            // Calls for another security are ignored. Calling with no argument passes null, so it
            // does nothing unless the current security is null.
            if (calSecurity != security)
            {
                return;
            }

            _DataHandler.CalcTrendData(calSecurity, isPush);

            if (IsMultipleTrend() && !isPush)
            {
                // Multi-day series are only recalculated on full (non-push) updates.
                _DataHandler.CalculateMultipleTrendRepliedOnce(calSecurity);
            }

            if (!isPush)
            {
                // A push update keeps the current auction rectangles and X positions; only full
                // updates size them again.
                SetAuctionRectParameter(_DataHandler.security);
            }
        }

        #endregion

        /// <summary>
        /// 最后一个分时点的时间
        /// </summary>
        public DateTime GetLastShowTime()
        {
            // An empty series gives default(DateTime) instead of throwing from Last().
            if (_DataHandler.trend_series_data.Points.Count <= 0)
            {
                return default(DateTime);
            }
            return _DataHandler.trend_series_data.Points.Last().DateTime;
        }

        internal void SetEllpsesDrawAuctionLine(bool flag)
        {
            // All three auction plotters get the same flag.
            _auctionTrendPolyLinePlotter.IsDrawtEllpsesPoint = flag;
            _auctionMaPolyLinePlotter.IsDrawtEllpsesPoint = flag;
            _auctionCloseTrendPolyLinePlotter.IsDrawtEllpsesPoint = flag;
        }

        private void SetCloseAuctionRectangleParameters(double auctionCloseWidth)
        {
            // The close-auction rectangle hugs the right edge for the full plot height. With
            // TopRight.X 800 and a width of 40, it covers X 760 to 800.
            var pointStart = new Point(PlotAreaData.GetPlotArea().TopRight.X - auctionCloseWidth, PlotAreaData.GetPlotArea().TopRight.Y);
            var pointEnd = new Point(PlotAreaData.GetPlotArea().TopRight.X, PlotAreaData.GetPlotArea().TopRight.Y + PlotAreaData.PlotAreaHeight);

            var rectParameter = new RectParameter();
            rectParameter.rect = new Rect(pointStart, pointEnd);
            // Same translucent F3 brush as the opening auction rectangle.
            var horizonBrush = SolidColorBrushes.MakeOpacityBrush(BrushKeys.F3, OpacityKeys.Opacity5);
            rectParameter.brush = horizonBrush;
            _auctionCloseRectVisual.rectParamter = new List<RectParameter> { rectParameter };
            // 收盘竞价可见时，日期线位置需要设置
            PlotAreaData.CloseAuctionLeft = pointStart.X;
        }

        #region 集合竞价
        /// <summary>
        /// 本地维护的集合竞价开启状态
        /// </summary>
        /// <param name="state"></param>
        internal void SetAuctionState(AuctionType state)
        {
            // Only stores the state; nothing is replotted here. The new state takes effect on the
            // next rectangle sizing or PlotParameterInit.
            if (_auctionState != state)
            {
                _auctionState = state;
            }
        }

        // 设置X轴的交易时段数据
        internal void SetXAxisSessionData(Security security)
        {
            // Stays null unless auction is shown. The nulls passed to SetAuctionTimes then clear
            // any earlier auction times.
            TradeTimeSpan auctionTradeTimeSpan = null;  // 用于收存竞价的交易时间
            var sessionStr = time_zone_market_info_service.instance.GetSession(security);
            if (!string.IsNullOrEmpty(sessionStr))
            {
                var convertArg = GetTimeConvertArg(security);
                // A non-empty session string replaces the market's trade times, converted with the
                // security's time-zone arguments.
                TradeTimeSpanCollectionHelper.ChangeTradeTime(security.Market, sessionStr, convertArg);

                Logger.Info($"当前个股的交易时间：{sessionStr}");
            }
            // Without trade times the method returns before it installs new axis data, so the axis
            // keeps its previous TrendDiscreteXAxisData.
            if (security.Market.Info.TradeTime == null)
            {
                Logger.Warning($"SuperTradePack -> SetXAxisSessionData -> security.Market.Info.TradeTime 为空了！！");
                return;
            }

            // A fresh data object goes onto the X axis on each call. The cast assumes the axis is
            // a TrendDiscreteDateTimeAxis and throws otherwise.
            var trendXAxisData = new TrendDiscreteXAxisData();

            (DataHandler.BaseXAxisHandler.GetXAxis() as TrendDiscreteDateTimeAxis).TrendDiscreteXAxisData = trendXAxisData;

            TradeTimeSpan closeAuctionTradeTimeSpan = null;// 用于收存收盘竞价的交易时间

            // Auction spans come from the handler only for a supporting security in single-day
            // mode with auction shown. The close span also needs close-auction support.
            if (FutureHelper.IsAuctionSupportedBySecurity(security) && !IsMultipleTrend() && IsShowAuction())
            {
                auctionTradeTimeSpan = _DataHandler.GetAuctionTradeTimeSpan(true);
                if (FutureHelper.IsSupportShowCloseAuction(security))
                {
                    closeAuctionTradeTimeSpan = _DataHandler.GetAuctionCloseTradeTimeSpan(true);
                }
            }

            _DataHandler.SetAuctionTimes(auctionTradeTimeSpan, closeAuctionTradeTimeSpan);
        }

        internal ConvertTimeArg GetTimeConvertArg(Security security)
        {
            // The time zone and daylight flag come from the market service; the two conversion
            // fields are fixed.
            return new ConvertTimeArg
            {
                TimeZone = time_zone_market_info_service.instance.get_time_zone(security),
                IsDayLight = time_zone_market_info_service.instance.get_time_daylights(security),
                TimeZoneConvert = -28800,
                IsDayLightConvert = false,
            };
        }

        internal void CachedRealTimePushData(TradeHistoryReplyData data)
        {
            _DataHandler.CachedRealTimePushData(data);
        }

        public bool IsOutOfMainChartAutionRange(Point point)
        {
            // With no rectangle, Rect.Empty has Left at +infinity and Right at -infinity, so every
            // point counts as outside.
            var rect = _auctionRectVisual?.rectParamter?.FirstOrDefault()?.rect ?? Rect.Empty;
            // Only a point on or above the top edge counts as outside vertically; points below the
            // bottom are not tested.
            return point.X < rect.Left || point.X > rect.Right || point.Y <= rect.Top;
        }

        public bool IsOutOfMainChartAutionRange(DateTime dateTime)
        {
            // Time-based check, done entirely by the handler.
            return _DataHandler.IsOutOfAuctionRange(dateTime);
        }
        /// <summary>
        /// 集合竞价画图
        /// </summary>
        private void PlotterInit(bool isPush = false)
        {
            // Today's chart shows price on the left axis and change on the right.
            DataHandler.BaseYAxisHandler.YLeftAxisType = YAxisValueType.Price;
            DataHandler.BaseYAxisHandler.YRightAxisType = YAxisValueType.ChangeCheap;

            (DataHandler.BaseYAxisHandler as TrendYAxisHandler).grid_base_line = _DataHandler.GridBaseLineValue;
            // The base line is set before the range, because the range is built around
            // GridBaseLineValue.
            HandleYAxisRange();
            if (!isPush)
            {
                // Rectangles and X positions are refreshed only on full updates, as in
                // CalcPlotData.
                SetAuctionRectParameter(_DataHandler.security);
            }
            _trendPolylinePlotter.listParameter.Clear();
            _maPolylinePlotter.listParameter.Clear();

            //曲线
            if (_DataHandler.trend_series_data.Points.Count >= 0)
            {
                // The enclosing test is true for any count, zero included, so PlotterXYInit runs
                // on every call.
                PlotterXYInit();
            }
            if (_DataHandler.trend_series_data.Points.Count > 0)
            {
                _trendPolylinePlotter.listParameter.Add(GetTrendSeriesPolyParameter(_DataHandler.trend_series_data));
            }
            if (_DataHandler.ma_series_data.Points.Count > 0)
            {
                _maPolylinePlotter.listParameter.Add(GetMaSeriesPolyParameter(_DataHandler.ma_series_data));
            }



            // All auction lists are emptied on every call and refilled only when auction is shown.
            // Turning auction off therefore drops those lines on the next init.
            _auctionTrendPolyLinePlotter.listParameter.Clear();
            _auctionMaPolyLinePlotter.listParameter.Clear();
            _auctionCloseTrendPolyLinePlotter.listParameter.Clear();
            if (IsShowAuction())
            {
                // 规避存在交易时间为空的情况，封装时候收不到赋值的回调
                if (security.Market.Info.TradeTime != null && _DataHandler.BaseXAxisHandler.GetScales().Count > 0)
                {
                    // Runs only when trade times and axis scales exist, since the first scale is
                    // used as the anchor time below.
                    if (_DataHandler.AuctionSeriesData != null && _DataHandler.AuctionSeriesData.Points.Count > 0)
                    {
                        // ToList copies the points, so the anchor inserted below does not change
                        // the handler's own series.
                        var trendAuctionData = new PolyLineDataSet { Points = _DataHandler.AuctionSeriesData.Points.ToList() };

                        // An anchor at the base price and the first scale is put in front, unless
                        // the first point already sits there. With base 10.00, first scale 09:15
                        // and first point 10.05 at 09:16, the point 10.00 at 09:15 is prepended.
                        if (trendAuctionData.Points.FirstOrDefault().DateTime != _DataHandler.BaseXAxisHandler.GetScales().First() || trendAuctionData.Points.FirstOrDefault().Value != _DataHandler.GridBaseLineValue)
                        {
                            trendAuctionData.Points.Insert(0, new PolyLinePoint(_DataHandler.GridBaseLineValue, _DataHandler.BaseXAxisHandler.GetScales().First()));
                        }
                        var trendAuctionPoly = GetTrendSeriesPolyParameter(trendAuctionData);
                        // Replaces the trend pen with one made from the DataUnchanged brush.
                        trendAuctionPoly.series_pen = Pens.MakePen(BrushKeys.DataUnchanged);
                        _auctionTrendPolyLinePlotter.listParameter.Add(trendAuctionPoly);
                        // 有MA价集合竞价
                        if (security.Market.CanSupportLeadIndex())
                        {
                            // Only markets with lead-index support get an auction average line.
                            // Its anchor is always prepended, with no check against the first
                            // point.
                            var maAuctionData = new PolyLineDataSet { Points = _DataHandler.AuctionLeadIndexData.Points.ToList() }; //均价线
                            maAuctionData.Points.Insert(0, new PolyLinePoint(_DataHandler.GridBaseLineValue, _DataHandler.BaseXAxisHandler.GetScales().First()));
                            _auctionMaPolyLinePlotter.listParameter.Add(GetMaSeriesPolyParameter(maAuctionData));
                        }
                    }

                    // 收盘竞价画线
                    if (FutureHelper.IsSupportShowCloseAuction(security) && _DataHandler.AuctionCloseSeriesData != null)
                    {                        
                        // The closing line is used as-is, with no anchor point. Its average set
                        // goes into the same plotter as the opening average.
                        if (_DataHandler.AuctionCloseSeriesData.Points.Count > 0)
                        {
                            // 收盘竞价价格线
                            var closeAuctionLinePen = GetTrendSeriesPolyParameter(_DataHandler.AuctionCloseSeriesData);
                            closeAuctionLinePen.series_pen = Pens.MakePen(BrushKeys.DataUnchanged);
                            _auctionCloseTrendPolyLinePlotter.listParameter.Add(closeAuctionLinePen);
                            _auctionMaPolyLinePlotter.listParameter.Add(GetMaSeriesPolyParameter(_DataHandler.AuctionCloseLeadIndexData));
                        }
                    }
                }
            }
        }

        internal bool CalculateAuctionPushedData(DataResponse response)
        {
            return _DataHandler.CalculateAuctionPushedData(response);
        }
        internal DataPushJob GetAuctionPushJob(Security sec)
        {
            return _DataHandler.GetAuctionPushJob(sec);
        }

        /// <summary>
        /// 设置集合竞价矩形区域，并计算X轴各点的位置
        /// </summary>
        public override void SetAuctionRectParameter(Security security)
        {
            try
            {
                // leftWidth and auctionCloseWidth stay 0 unless auction is shown, so the X points
                // then use the full plot width.
                var xAxisCount = DataHandler.BaseXAxisHandler.GetXAxis().get_count();
                // 中部竞价区域宽度
                var leftWidth = 0.0;
                var auctionCloseWidth = 0.0;

                CreateAuctionRectangleParameters(xAxisCount, ref leftWidth, ref auctionCloseWidth);

                // Reads the data object that SetXAxisSessionData installed. If none is set, no X
                // positions are calculated.
                var data = (_DataHandler.GetXAxis() as TrendDiscreteDateTimeAxis).TrendDiscreteXAxisData;

                if (data != null)
                {
                    // The points are spread over the width left between the two auction areas.
                    // With width 1000, left 200 and close 50, they cover 750 units, offset from
                    // TopLeft.X.
                    data.CalPointsX(this.PlotAreaData.PlotAreaWidth - leftWidth - auctionCloseWidth, leftWidth, auctionCloseWidth, this.PlotAreaData.GetPlotArea().TopLeft.X);
                }
            }
            catch (Exception e)
            {
                // Errors are reported but not rethrown, so earlier rectangles and X positions stay
                // in place.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(TrendPack),
                    Business = nameof(SetAuctionRectParameter), // 所属业务
                    Message = "对象为空",
                },e);
            }
        }

        private void CreateAuctionRectangleParameters(int xAxisCount, ref double leftWidth, ref double auctionCloseWidth)
        {
            // Sizes the auction rectangles and returns their widths through ref. Without auction,
            // or with no axis points, both rectangles are cleared and the widths stay unchanged.
            if (IsShowAuction() && xAxisCount > 0)
            {
                var rectParameter = new RectParameter();
                var pointStart = PlotAreaData.GetPlotArea().TopLeft;
                // 左中右的左边
                leftWidth = PlotAreaData.PlotAreaWidth / (_DataHandler.IsShrink ? AuctionAreaOfPlotAreaMax : AuctionAreaOfPlotAreaMin);
                var pointEnd = new Point(pointStart.X + leftWidth, pointStart.Y + PlotAreaData.PlotAreaHeight);
                rectParameter.rect = new Rect(pointStart, pointEnd);

                // 收盘竞价集合矩形区域
                if (FutureHelper.IsSupportShowCloseAuction(security))
                {
                    auctionCloseWidth = PlotAreaData.PlotAreaWidth / (_DataHandler.IsShrink ? CloseAuctionAreaOfPlotAreaMax : CloseAuctionAreaOfPlotAreaMin);
                    SetCloseAuctionRectangleParameters(auctionCloseWidth);
                }
                else
                {
                    // A security without close-auction support loses any close rectangle left from
                    // an earlier one.
                    _auctionCloseRectVisual?.rectParamter?.Clear();
                }

                var horizonBrush = SolidColorBrushes.MakeOpacityBrush(BrushKeys.F3, OpacityKeys.Opacity5);
                rectParameter.brush = horizonBrush;
                _auctionRectVisual.rectParamter = new List<RectParameter> { rectParameter };
                // 记录开放盘集合竞价宽度数据，用于计算点击的操作柱实际对应的集合竞价时间点
                PlotAreaData.AuctionWidth = rectParameter.rect.Width;
            }
            else
            {
                _auctionRectVisual?.rectParamter?.Clear();
                _auctionCloseRectVisual?.rectParamter?.Clear();
            }
        }

        /// <summary>
        /// 当前竞价坐标点显示与不显示
        /// </summary>
        /// <returns></returns>
        internal bool IsShowAuction()
        {
            // Multi-day mode or an unsupported security hides auction regardless of the stored
            // state.
            if (IsMultipleTrend() || !FutureHelper.IsAuctionSupportedBySecurity(security))
            {
                return false;
            }

            if (_auctionState == AuctionType.Open)
            {
                return true;
            }

            return false;
        }
        private PolylineParameter GetMaSeriesPolyParameter(PolyLineDataSet polyLineDataSet)
        {
            return new PolylineParameter
            {
                series_pen = TrendConfig.AverageLinePen,
                plot_area = PlotAreaData?.GetPlotArea() ?? new Rect(),
                series_data = polyLineDataSet,
                axis_x = DataHandler.BaseXAxisHandler.GetXAxis(),
                axis_y = DataHandler.BaseYAxisHandler.GetYAxis(),
            };
        }

        public Tuple<Point, DateTime> GetAuctionPoint(Point point)
        {
            // 停牌，竞价数据为空导致
            if (_auctionRectVisual?.rectParamter?.FirstOrDefault()?.rect is Rect rect
                && rect.Contains(point))
            {
                // The third argument is true for the opening series and false for the closing one.
                return _DataHandler.GetAuctionPoint(_DataHandler.AuctionSeriesData, point, true);
            }
            if (_auctionCloseRectVisual?.rectParamter?.FirstOrDefault()?.rect is Rect closeAuctionPackRect
                 && closeAuctionPackRect.Contains(point))
            {
                return _DataHandler.GetAuctionPoint(_DataHandler.AuctionCloseSeriesData, point, false);
            }
            // Null when the point is in neither rectangle, including when no rectangles exist.
            return null;
        }

        internal void SetAutionSatatus()
        {
            // Sizes the rectangles and X positions again for the current security, for example
            // after SetAuctionState.
            SetAuctionRectParameter(_DataHandler.security);
        }

        /// <summary>
        /// 是否在收盘竞价区域之外
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public bool IsOutOfMainChartAuctionCloseRange(Point point)
        {
            var rect = _auctionCloseRectVisual?.rectParamter?.FirstOrDefault()?.rect ?? Rect.Empty;
            // Only X is tested. Without a close rectangle, Rect.Empty puts every point outside.
            return point.X < rect.Left || point.X > rect.Right;
        }
        /// <summary>
        /// 重绘
        /// </summary>
        public void ReplotTodayPlotter()
        {
            // Redraws today's lines, the auction lines and rectangles, the grid and both Y axes.
            // The multi-day plotters are not in this list.
            _trendPolylinePlotter.DoPlot();
            _maPolylinePlotter.DoPlot();
            _auctionTrendPolyLinePlotter.DoPlot();
            _auctionMaPolyLinePlotter.DoPlot();
            _auctionCloseTrendPolyLinePlotter.DoPlot();
            _auctionRectVisual.DoPlot();
            _auctionCloseRectVisual.DoPlot();
            gridLineVisual.DoPlot();
            yLeftAxisVisual.DoPlot();
            yRightAxisVisual.DoPlot();
        }


        #endregion

        #region 多日分时线

        /// <summary>
        /// 清除数据
        /// </summary>
        public override void ClearData()
        {
            // Empties every plotter list, the multi-day time index and the handler's multi-day
            // series. The auction rectangles are left as they are.
            _trendPolylinePlotter.listParameter.Clear();
            _maPolylinePlotter.listParameter.Clear();
            _multipleTrendPolylinePlotter.listParameter.Clear();
            _multipleMaPolylinePlotter.listParameter.Clear();

            _auctionTrendPolyLinePlotter.listParameter.Clear();
            _auctionMaPolyLinePlotter.listParameter.Clear();
            _auctionCloseTrendPolyLinePlotter.listParameter.Clear();

            (_DataHandler.BaseXAxisHandler as TrendXAxisHandler).FuturesMultipleTrendTimeIndex.Clear();
            _DataHandler.ClearMultipleTrendAndMaData();
        }

        /// <summary>
        /// 初始化画图参数
        /// </summary>
        /// <returns></returns>
        public override void PlotParameterInit(bool isPush = false)
        {
            // 需要判断是否展示多日分时，多日分时单独处理
            if (IsMultipleTrend())
            {
                // Multi-day mode has its own setup and skips the auction handling of PlotterInit.
                MultipleTrendPlotInit(isPush);
                return;
            }
            PlotterInit(isPush);
        }

        /// <summary>
        /// 多日分时画图
        /// </summary>
        private void MultipleTrendPlotInit(bool isPush)
        {
            // Same Y-axis setup as PlotterInit, but there are no auction rectangles, because
            // IsShowAuction is false in this mode.
            DataHandler.BaseYAxisHandler.YLeftAxisType = YAxisValueType.Price;
            DataHandler.BaseYAxisHandler.YRightAxisType = YAxisValueType.ChangeCheap;
            (DataHandler.BaseYAxisHandler as TrendYAxisHandler).grid_base_line = _DataHandler.GridBaseLineValue;
            HandleYAxisRange();
            PlotterXYInit();

            _trendPolylinePlotter.listParameter.Clear();
            // The auction lists are emptied so that no single-day auction lines remain after
            // switching modes.
            _auctionTrendPolyLinePlotter.listParameter.Clear();
            _auctionMaPolyLinePlotter.listParameter.Clear();
            _auctionCloseTrendPolyLinePlotter.listParameter.Clear();
            if (_DataHandler.trend_series_data.Points.Count > 0)
            {
                _trendPolylinePlotter.listParameter.Add(GetTrendSeriesPolyParameter(_DataHandler.trend_series_data));
            }

            // On push updates the other days' lines are kept and only today's price and average
            // are rebuilt.
            if (!isPush)
            {
                _multipleTrendPolylinePlotter.listParameter.Clear();
                foreach (var data in _DataHandler.MultipleTrendSeriesData)
                {
                    if (data.Points.Count > 0)
                    {
                        _multipleTrendPolylinePlotter.listParameter.Add(GetTrendSeriesPolyParameter(data));
                    }
                }
            }

            // Today's average is rebuilt on every call, push or not.
            _maPolylinePlotter.listParameter.Clear();
            if (_DataHandler.ma_series_data.Points.Count > 0)
            {
                _maPolylinePlotter.listParameter.Add(GetMaSeriesPolyParameter(_DataHandler.ma_series_data));
            }
            if (!isPush)
            {
                _multipleMaPolylinePlotter.listParameter.Clear();
                foreach (var data in _DataHandler.MultipleMaSeriesData)
                {
                    if (data.Points.Count > 0)
                    {
                        _multipleMaPolylinePlotter.listParameter.Add(GetMaSeriesPolyParameter(data));
                    }
                }
            }
        }

        public override void InitVisual()
        {
            // The base class sets up its own visuals first; the z-orders below are then set on
            // these plotters.
            base.InitVisual();
            CanvasLayered.SetZIndex(this._trendPolylinePlotter.AsDrawingVisual(), TrendCandleZIndexValue.MIN_TREND);
            // The multi-day lines share today's layers, and all three auction plotters share one
            // auction layer.
            CanvasLayered.SetZIndex(this._multipleTrendPolylinePlotter.AsDrawingVisual(), TrendCandleZIndexValue.MIN_TREND);
            CanvasLayered.SetZIndex(this._maPolylinePlotter.AsDrawingVisual(), TrendCandleZIndexValue.MIN_MA);
            CanvasLayered.SetZIndex(this._multipleMaPolylinePlotter.AsDrawingVisual(), TrendCandleZIndexValue.MIN_MA);
            CanvasLayered.SetZIndex(this._auctionTrendPolyLinePlotter.AsDrawingVisual(), TrendCandleZIndexValue.MIN_AUCTION);
            CanvasLayered.SetZIndex(this._auctionCloseTrendPolyLinePlotter.AsDrawingVisual(), TrendCandleZIndexValue.MIN_AUCTION);
            CanvasLayered.SetZIndex(this._auctionMaPolyLinePlotter.AsDrawingVisual(), TrendCandleZIndexValue.MIN_AUCTION);
            // Attaches each plotter's visual to the bound chart so that DoPlot output appears.
            bindChart.AdjustVisuals(_trendPolylinePlotter);
            bindChart.AdjustVisuals(_maPolylinePlotter);
            bindChart.AdjustVisuals(_multipleTrendPolylinePlotter);
            bindChart.AdjustVisuals(_multipleMaPolylinePlotter);
            bindChart.AdjustVisuals(_auctionTrendPolyLinePlotter);
            bindChart.AdjustVisuals(_auctionCloseTrendPolyLinePlotter);
            bindChart.AdjustVisuals(_auctionMaPolyLinePlotter);
        }
        #endregion
    }
}
