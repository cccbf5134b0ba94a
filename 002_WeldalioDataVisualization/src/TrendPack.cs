using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Tip;
using Weldalio.UI;
using Weldalio.DataModel.Business;
using static Weldalio.UI.Theme;
using static Weldalio.DataVisualization.Interface.ChartHelpers;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// The intraday (trend) chart's main pane: the price and average
    /// lines of the shown day (and of the earlier days of a multi-day view), the opening and
    /// closing auction areas, over the built <see cref="TrendDataHandler"/>. It draws as the
    /// super-trade pack does; the data come from the handler's own requests.
    /// </summary>
    public class TrendPack : TrendBasePack
    {
        private TrendDataHandler _DataHandler = new TrendDataHandler();
        private Security _security = Security.BadSecurity;
        private IPlotArea plotArea;
        private readonly PolyLineVisual _trendPolylinePlotter = new PolyLineVisual { IsDrawSkipLine = false };
        private readonly PolyLineVisual _maPolylinePlotter = new PolyLineVisual { IsDrawSkipLine = false };
        private readonly PolyLineVisual _multipleTrendPolylinePlotter = new PolyLineVisual { IsDrawSkipLine = false };
        private readonly PolyLineVisual _multipleMaPolylinePlotter = new PolyLineVisual { IsDrawSkipLine = false };
        private readonly AuctionPolyLineVisual _auctionTrendPolyLinePlotter = new AuctionPolyLineVisual();
        private readonly AuctionPolyLineVisual _auctionMaPolyLinePlotter = new AuctionPolyLineVisual();
        private readonly AuctionPolyLineVisual _auctionCloseTrendPolyLinePlotter = new AuctionPolyLineVisual();
        private AuctionType _auctionState = (AuctionType)(-1);

        public List<TrendIndicatorsBaseDataHandler> currentMainIndicators = new List<TrendIndicatorsBaseDataHandler>();

        public TrendPack(string key)
        {
            PackKey = key;
        }

        public override string PackKey { get; protected set; }

        public override string PackName
        {
            get => "分时";
            protected set { }
        }

        public override BaseDataHandler DataHandler => _DataHandler;

        public TrendDataHandler TrendHandler => _DataHandler;

        public override IPlotArea PlotAreaData
        {
            get => plotArea;
            set
            {
                plotArea = value;
                plotArea.BottomHeight = 8;
                _DataHandler.plotAreaData = value;
            }
        }

        public override Security security
        {
            get => _security;
            set
            {
                if (_security == value)
                {
                    return;
                }
                _security = value;
                _DataHandler.security = value;
                Digit = "F" + collection_profile.GetCodeDecimal(value);
                DataHandler.BaseYAxisHandler.SetDigit(Digit);
                // Whether the auctions show depends on the security's market.
                SetAuctionState(_auctionState);
            }
        }

        /// <summary>
        /// The crosshair is held to the last drawn minute.
        /// </summary>
        public double AddCrossLineToCenter(double MouseX)
        {
            var time = DataHandler.BaseXAxisHandler.GetDatetimeByMouseX(MouseX);
            return Math.Min(DataHandler.BaseXAxisHandler.GetXAxis().DateTimeToPointX(time), _DataHandler.GetLatestMouseX());
        }

        #region requests

        /// <summary>
        /// The time axis, then the auctions (single day, auction shown), then the day's trend and
        /// quote, then the earlier days of a multi-day view. False when the security changed meanwhile.
        /// </summary>
        public async Task<bool> RequestTrendDataAsync(Security reqSecurity)
        {
            if (security != reqSecurity)
            {
                return false;
            }
            await _DataHandler.RequestTimeAxisAsync(reqSecurity);
            var tasks = new List<Task>();
            if (IsShowAuction() && !IsMultipleTrend())
            {
                tasks.Add(_DataHandler.RequestAuctionData(reqSecurity));
                if (FutureHelper.IsSupportShowCloseAuction(reqSecurity))
                {
                    tasks.Add(_DataHandler.RequestAuctionData(reqSecurity, true));
                }
            }
            await Task.WhenAll(tasks);
            await _DataHandler.RequestDataAsync(reqSecurity);
            if (IsMultipleTrend())
            {
                await _DataHandler.RequestTenDayDataAsync(reqSecurity);
            }
            return security == reqSecurity;
        }

        /// <summary>
        /// Adds or removes an earlier day, or goes back to one day. A tip tells when no day can be
        /// added or removed.
        /// </summary>
        internal async Task<bool> ResolveMultipleTrendAsync(object sender, MultipleOperationType type)
        {
            var result = false;
            try
            {
                if (type == MultipleOperationType.ADD_MULTIPLE)
                {
                    result = await _DataHandler.AddMultipleTrendAsync();
                    if (!result)
                    {
                        TippBox.Show("Common.TipBox.5Trend", "", (sender ?? bindChart) as UIElement, sender is IRefactoryChartGroup ? System.Windows.Controls.Primitives.PlacementMode.Center : System.Windows.Controls.Primitives.PlacementMode.Bottom);
                    }
                }
                else if (type == MultipleOperationType.REDUCE_MULTIPLE)
                {
                    result = await _DataHandler.ReduceMultipleTrendAsync();
                    if (!IsMultipleTrend())
                    {
                        _multipleTrendPolylinePlotter.listParameter.Clear();
                        _multipleMaPolylinePlotter.listParameter.Clear();
                    }
                    if (!result)
                    {
                        TippBox.Show("Common.TipBox.NoLess", "", (sender ?? bindChart) as UIElement, sender is IRefactoryChartGroup ? System.Windows.Controls.Primitives.PlacementMode.Center : System.Windows.Controls.Primitives.PlacementMode.Bottom);
                    }
                }
                else if (type == MultipleOperationType.RESET_MULTIPLE && IsMultipleTrend())
                {
                    _DataHandler.ResetMultipleTrend();
                    result = true;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(TrendPack),
                    Business = nameof(ResolveMultipleTrendAsync),
                    Message = "处理多日分时相关逻辑异常",
                }, e);
            }
            return result;
        }

        internal bool IsMultipleTrend()
        {
            return (DataHandler.BaseXAxisHandler as TrendXAxisHandler)?.IsMultipleTrend ?? false;
        }

        #endregion

        #region auction

        /// <summary>
        /// Draws from another trend handler (the intraday playback's details handler), given the pack's security, plot area and auction state.
        /// </summary>
        internal void SetDataHandler(TrendDataHandler handler)
        {
            _DataHandler = handler;
            _DataHandler.security = _security;
            if (plotArea != null)
                _DataHandler.plotAreaData = plotArea;
            DataHandler.BaseYAxisHandler.SetDigit(Digit);
            SetAuctionState(_auctionState);
        }

        internal void SetAuctionState(AuctionType state)
        {
            _auctionState = state;
            _DataHandler.SetAuctionState(IsShowAuction());
            _DataHandler.SetAuctionCloseState(IsShowAuction() && FutureHelper.IsSupportShowCloseAuction(security));
        }

        /// <summary>
        /// Auction points show for one day, where the security has auctions and they are switched on.
        /// </summary>
        internal bool IsShowAuction()
        {
            if (IsMultipleTrend() || !FutureHelper.IsAuctionSupportedBySecurity(security))
            {
                return false;
            }
            return _auctionState == AuctionType.Open;
        }

        internal void SetEllpsesDrawAuctionLine(bool flag)
        {
            _auctionTrendPolyLinePlotter.IsDrawtEllpsesPoint = flag;
            _auctionMaPolyLinePlotter.IsDrawtEllpsesPoint = flag;
            _auctionCloseTrendPolyLinePlotter.IsDrawtEllpsesPoint = flag;
        }

        /// <summary>
        /// The x axis of the security's sessions, with the auction spans in front and behind when
        /// they are shown.
        /// </summary>
        internal void SetXAxisSessionData(Security sec)
        {
            if (sec?.Market?.Info?.TradeTime == null)
            {
                return;
            }
            var xAxis = DataHandler.BaseXAxisHandler as TrendXAxisHandler;
            var axisData = new TrendDiscreteXAxisData();
            (xAxis.GetXAxis() as TrendDiscreteDateTimeAxis).TrendDiscreteXAxisData = axisData;
            TradeTimeSpan auction = null;
            TradeTimeSpan closeAuction = null;
            if (IsShowAuction())
            {
                auction = _DataHandler.GetAuctionTradeTimeSpan(true);
                if (FutureHelper.IsSupportShowCloseAuction(sec))
                {
                    closeAuction = _DataHandler.GetAuctionCloseTradeTimeSpan(true);
                }
            }
            var sessions = new TradeTimeSpanCollection();
            sessions.AddRange(sec.Market.Info.TradeTime);
            xAxis.SetAuctionTimes(sessions, auction, closeAuction, axisData);
        }

        public bool IsOutOfMainChartAutionRange(Point point)
        {
            var rect = _auctionRectVisual?.rectParamter?.FirstOrDefault()?.rect ?? Rect.Empty;
            return point.X < rect.Left || point.X > rect.Right || point.Y <= rect.Top;
        }

        public bool IsOutOfMainChartAutionRange(DateTime dateTime)
        {
            return _DataHandler.IsOutOfAuctionRange(dateTime);
        }

        public bool IsOutOfMainChartAuctionCloseRange(Point point)
        {
            var rect = _auctionCloseRectVisual?.rectParamter?.FirstOrDefault()?.rect ?? Rect.Empty;
            return point.X < rect.Left || point.X > rect.Right;
        }

        public Tuple<Point, DateTime> GetAuctionPoint(Point point)
        {
            if (_auctionRectVisual?.rectParamter?.FirstOrDefault()?.rect is Rect rect && rect.Contains(point))
            {
                return _DataHandler.GetAuctionPoint(_DataHandler.AuctionSeriesData, point, true);
            }
            if (_auctionCloseRectVisual?.rectParamter?.FirstOrDefault()?.rect is Rect closeRect && closeRect.Contains(point))
            {
                return _DataHandler.GetAuctionPoint(_DataHandler.AuctionCloseSeriesData, point, false);
            }
            return null;
        }

        /// <summary>
        /// The auction areas (a share of the plot width, wider when zoomed in) and the x of each
        /// minute in what is left between them.
        /// </summary>
        public override void SetAuctionRectParameter(Security sec)
        {
            try
            {
                var leftWidth = 0.0;
                var closeWidth = 0.0;
                if (IsShowAuction() && DataHandler.BaseXAxisHandler.GetXAxis().get_count() > 0)
                {
                    var start = PlotAreaData.GetPlotArea().TopLeft;
                    leftWidth = PlotAreaData.PlotAreaWidth / (_DataHandler.IsShrink ? AuctionAreaOfPlotAreaMax : AuctionAreaOfPlotAreaMin);
                    var brush = SolidColorBrushes.MakeOpacityBrush(BrushKeys.F3, OpacityKeys.Opacity5);
                    var open = new RectParameter { rect = new Rect(start, new Point(start.X + leftWidth, start.Y + PlotAreaData.PlotAreaHeight)), brush = brush };
                    _auctionRectVisual.rectParamter = new List<RectParameter> { open };
                    PlotAreaData.AuctionWidth = open.rect.Width;
                    if (FutureHelper.IsSupportShowCloseAuction(sec))
                    {
                        closeWidth = PlotAreaData.PlotAreaWidth / (_DataHandler.IsShrink ? CloseAuctionAreaOfPlotAreaMax : CloseAuctionAreaOfPlotAreaMin);
                        var topRight = PlotAreaData.GetPlotArea().TopRight;
                        var close = new RectParameter { rect = new Rect(new Point(topRight.X - closeWidth, topRight.Y), new Point(topRight.X, topRight.Y + PlotAreaData.PlotAreaHeight)), brush = brush };
                        _auctionCloseRectVisual.rectParamter = new List<RectParameter> { close };
                        PlotAreaData.CloseAuctionLeft = close.rect.Left;
                    }
                    else
                    {
                        _auctionCloseRectVisual?.rectParamter?.Clear();
                    }
                }
                else
                {
                    _auctionRectVisual?.rectParamter?.Clear();
                    _auctionCloseRectVisual?.rectParamter?.Clear();
                }
                var data = (DataHandler.BaseXAxisHandler.GetXAxis() as TrendDiscreteDateTimeAxis)?.TrendDiscreteXAxisData;
                data?.CalPointsX(PlotAreaData.PlotAreaWidth - leftWidth - closeWidth, leftWidth, closeWidth, PlotAreaData.GetPlotArea().TopLeft.X);
            }
            catch (Exception e)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(TrendPack),
                    Business = nameof(SetAuctionRectParameter),
                    Message = "对象为空",
                }, e);
            }
        }

        #endregion

        #region plot

        public override void CalcPlotData(Security calSecurity = null, bool isPush = false)
        {
            if (calSecurity != security)
            {
                return;
            }
            _DataHandler.CalcTrendData(calSecurity, isPush);
            if (IsMultipleTrend() && !isPush)
            {
                _DataHandler.CalculateMultipleTrendRepliedOnce(calSecurity);
            }
            if (!isPush)
            {
                SetAuctionRectParameter(calSecurity);
            }
        }

        public override void PlotParameterInit(bool isPush = false)
        {
            DataHandler.BaseYAxisHandler.YLeftAxisType = YAxisValueType.Price;
            DataHandler.BaseYAxisHandler.YRightAxisType = YAxisValueType.ChangeCheap;
            (DataHandler.BaseYAxisHandler as TrendYAxisHandler).grid_base_line = _DataHandler.GridBaseLineValue;
            HandleYAxisRange();
            PlotterXYInit();

            _trendPolylinePlotter.listParameter.Clear();
            _maPolylinePlotter.listParameter.Clear();
            _auctionTrendPolyLinePlotter.listParameter.Clear();
            _auctionMaPolyLinePlotter.listParameter.Clear();
            _auctionCloseTrendPolyLinePlotter.listParameter.Clear();
            if (_DataHandler.trend_series_data.Points.Count > 0)
            {
                _trendPolylinePlotter.listParameter.Add(GetSeriesParameter(_DataHandler.trend_series_data, TrendConfig.TrendLinePen));
            }
            if (_DataHandler.ma_series_data.Points.Count > 0)
            {
                _maPolylinePlotter.listParameter.Add(GetSeriesParameter(_DataHandler.ma_series_data, TrendConfig.AverageLinePen));
            }
            if (IsMultipleTrend())
            {
                if (!isPush)
                {
                    _multipleTrendPolylinePlotter.listParameter.Clear();
                    _multipleMaPolylinePlotter.listParameter.Clear();
                    foreach (var data in _DataHandler.MultipleTrendSeriesData.Where(d => d.Points.Count > 0))
                    {
                        _multipleTrendPolylinePlotter.listParameter.Add(GetSeriesParameter(data, TrendConfig.TrendLinePen));
                    }
                    foreach (var data in _DataHandler.MultipleMaSeriesData.Where(d => d.Points.Count > 0))
                    {
                        _multipleMaPolylinePlotter.listParameter.Add(GetSeriesParameter(data, TrendConfig.AverageLinePen));
                    }
                }
                return;
            }
            if (!isPush)
            {
                SetAuctionRectParameter(_DataHandler.security);
            }
            PlotAuctionLines();
        }

        /// <summary>
        /// The auction lines: the opening one starts from the base line at the axis's first time,
        /// the closing one stands as replied; both in the unchanged colour.
        /// </summary>
        private void PlotAuctionLines()
        {
            var scales = _DataHandler.BaseXAxisHandler.GetScales();
            if (!IsShowAuction() || security.Market.Info.TradeTime == null || scales.Count == 0)
            {
                return;
            }
            var auctionPen = Pens.MakePen(BrushKeys.DataUnchanged);
            if (_DataHandler.AuctionSeriesData.Points.Count > 0)
            {
                var open = new PolyLineDataSet { Points = _DataHandler.AuctionSeriesData.Points.ToList() };
                var first = open.Points.First();
                if (first.DateTime != scales.First() || first.Value != _DataHandler.GridBaseLineValue)
                {
                    open.Points.Insert(0, new PolyLinePoint(_DataHandler.GridBaseLineValue, scales.First()));
                }
                _auctionTrendPolyLinePlotter.listParameter.Add(GetSeriesParameter(open, auctionPen));
                if (security.Market.CanSupportLeadIndex())
                {
                    var ma = new PolyLineDataSet { Points = _DataHandler.AuctionLeadIndexData.Points.ToList() };
                    ma.Points.Insert(0, new PolyLinePoint(_DataHandler.GridBaseLineValue, scales.First()));
                    _auctionMaPolyLinePlotter.listParameter.Add(GetSeriesParameter(ma, TrendConfig.AverageLinePen));
                }
            }
            if (FutureHelper.IsSupportShowCloseAuction(security) && _DataHandler.AuctionCloseSeriesData.Points.Count > 0)
            {
                _auctionCloseTrendPolyLinePlotter.listParameter.Add(GetSeriesParameter(_DataHandler.AuctionCloseSeriesData, auctionPen));
                _auctionMaPolyLinePlotter.listParameter.Add(GetSeriesParameter(_DataHandler.AuctionCloseLeadIndexData, TrendConfig.AverageLinePen));
            }
        }

        /// <summary>
        /// The price axis covers the data and the band the handler gives around the base line.
        /// </summary>
        private void HandleYAxisRange()
        {
            if (security == null)
            {
                return;
            }
            var range = _DataHandler.GetYAxisRange(security);
            var min = _DataHandler.GridBaseLineValue * (1 + range.ya_min);
            var max = _DataHandler.GridBaseLineValue * (1 + range.ya_max);
            DataHandler.BaseYAxisHandler.SetYSingleRange(Math.Min(min, range.y_min), Math.Max(max, range.y_max));
            DataHandler.BaseYAxisHandler.SetYaSingleRange(range.ya_min, range.ya_max);
        }

        private PolylineParameter GetSeriesParameter(PolyLineDataSet data, System.Windows.Media.Pen pen)
        {
            return new PolylineParameter
            {
                series_pen = pen,
                plot_area = PlotAreaData?.GetPlotArea() ?? new Rect(),
                series_data = data,
                axis_x = DataHandler.BaseXAxisHandler.GetXAxis(),
                axis_y = DataHandler.BaseYAxisHandler.GetYAxis(),
            };
        }

        /// <summary>
        /// The last drawn minute's time, default when nothing is drawn.
        /// </summary>
        public DateTime GetLastShowTime()
        {
            var points = _DataHandler.trend_series_data.Points;
            return points.Count > 0 ? points.Last().DateTime : default(DateTime);
        }

        /// <summary>
        /// Draws today's lines, the auctions and the axes again, without the earlier days.
        /// </summary>
        public void ReplotTodayPlotter()
        {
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

        /// <summary>
        /// The lines and the handler's data of the last security.
        /// </summary>
        public override void ClearData()
        {
            _trendPolylinePlotter.listParameter.Clear();
            _maPolylinePlotter.listParameter.Clear();
            _multipleTrendPolylinePlotter.listParameter.Clear();
            _multipleMaPolylinePlotter.listParameter.Clear();
            _auctionTrendPolyLinePlotter.listParameter.Clear();
            _auctionMaPolyLinePlotter.listParameter.Clear();
            _auctionCloseTrendPolyLinePlotter.listParameter.Clear();
            _DataHandler.ClearTrendCalculateDataState();
        }

        public override void InitVisual()
        {
            base.InitVisual();
            CanvasLayered.SetZIndex(_trendPolylinePlotter.AsDrawingVisual(), TrendCandleZIndexValue.MIN_TREND);
            CanvasLayered.SetZIndex(_multipleTrendPolylinePlotter.AsDrawingVisual(), TrendCandleZIndexValue.MIN_TREND);
            CanvasLayered.SetZIndex(_maPolylinePlotter.AsDrawingVisual(), TrendCandleZIndexValue.MIN_MA);
            CanvasLayered.SetZIndex(_multipleMaPolylinePlotter.AsDrawingVisual(), TrendCandleZIndexValue.MIN_MA);
            CanvasLayered.SetZIndex(_auctionTrendPolyLinePlotter.AsDrawingVisual(), TrendCandleZIndexValue.MIN_AUCTION);
            CanvasLayered.SetZIndex(_auctionCloseTrendPolyLinePlotter.AsDrawingVisual(), TrendCandleZIndexValue.MIN_AUCTION);
            CanvasLayered.SetZIndex(_auctionMaPolyLinePlotter.AsDrawingVisual(), TrendCandleZIndexValue.MIN_AUCTION);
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
