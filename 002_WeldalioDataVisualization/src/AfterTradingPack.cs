/*
 * Provides the after-hours fixed-price chart pack, which draws one price polyline from data held
 * by an AfterTradingDatahandler. Setting security passes the security to the handler and sets the
 * digit format. Requests, push jobs, cached replies and auto-flush calls are all forwarded to the
 * same handler. PlotParameterInit then configures the Y axes from the handler's grid base line and
 * range, builds the X/Y axes and adds one polyline parameter when the handler has points.
 * InitVisual must run first so the polyline visual is registered on bindChart.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Context.Misc;

using Weldalio.DataVisualization.Interface;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// trend这个名字不太容易理解，例如在weekly，monthly内。这个方式的命名习惯再重新命名一次的话，建议命名为line。
    /// </summary>
    public class AfterTradingPack : TrendBasePack
    {
        private IPlotArea plotArea;
        /// <summary>
        /// The single main visual. It receives at most one parameter, rebuilt each time PlotterInit
        /// runs.
        /// </summary>
        private readonly IPolyLineVisual _trendPolylinePlotter = new PolyLineVisual() { IsDrawSkipLine = false };
        public PolyLineDataSet trend_series_data = new PolyLineDataSet();
        private readonly AfterTradingDatahandler _DataHandler = new AfterTradingDatahandler();
        private Security _security = Security.BadSecurity;

        public AfterTradingPack(string key)
        {
            PackKey = key;
        }

        public override string PackKey { get; protected set; }
        public override string PackName { get => "盘后固价"; protected set { } }

        public override BaseDataHandler DataHandler => _DataHandler;
        public override void CalcPlotData(Security calSecurity = null, bool isPush = false)
        {
            if (calSecurity != security)
            {
                return;
            }


        }
        public override void ClearData()
        {
            // Empties this pack's own trend_series_data field, not the handler's series, and drops
            // the plotted parameter.
            trend_series_data.Points.Clear();
            _trendPolylinePlotter.listParameter.Clear();
        }
        public override void PlotParameterInit(bool isPush = false)
        {
            PlotterInit();
        }
        public override void InitVisual()
        {
            base.InitVisual();

            bindChart.AdjustVisuals(_trendPolylinePlotter, VisualType.MainVisual);
        }
        private void PlotterInit()
        {
            // The left axis shows prices and the right axis shows percentages relative to the grid
            // base line.
            DataHandler.BaseYAxisHandler.YLeftAxisType = YAxisValueType.Real;
            DataHandler.BaseYAxisHandler.YRightAxisType = YAxisValueType.Percentage;

            (DataHandler.BaseYAxisHandler as TrendYAxisHandler).grid_base_line = _DataHandler.GridBaseLineValue;

            // The Y range is set before PlotterXYInit so the axis labels and horizontal grid lines
            // use the new bounds.
            HandleYAxisRange();
            _trendPolylinePlotter.listParameter.Clear();

            if (_DataHandler.trend_series_data.Points.Count >= 0)
            {
                PlotterXYInit(true);
            }

            if (_DataHandler.trend_series_data.Points.Count > 0)
            {
                // A polyline parameter is added only when the handler holds points, so an empty
                // series draws nothing.
                _trendPolylinePlotter.listParameter.Add(GetTrendSeriesPolyParameter(_DataHandler.trend_series_data));
            }
        }

        private YSingleRange GetYRange(Security se)
        {
            // With no security, an empty range is returned instead of calling the handler.
            if (null == se)
            {
                return new YSingleRange();
            }
            return _DataHandler.GetYAxisRange(se);
        }
        private void HandleYAxisRange()
        {
            var range = GetYRange(security);
            var ya_min = double.IsNaN(_DataHandler.GridBaseLineValue) ? _DataHandler.GridBaseLineValue : range.ya_min;
            var ya_max = double.IsNaN(_DataHandler.GridBaseLineValue) ? _DataHandler.GridBaseLineValue : range.ya_max;

            // The ratio bounds become price bounds. For example, base 10 with ya_min -0.05 gives
            // 9.5. The Min and Max calls below widen the result so it covers both the handler's y
            // range and the base-line-derived range.
            double rangeMin = _DataHandler.GridBaseLineValue * (1 + ya_min);
            double rangeMax = _DataHandler.GridBaseLineValue * (1 + ya_max);
            DataHandler.BaseYAxisHandler.SetYSingleRange(Math.Min(rangeMin, range.y_min), Math.Max(rangeMax, range.y_max));
            DataHandler.BaseYAxisHandler.SetYaSingleRange(ya_min, ya_max);
        }


        public override IPlotArea PlotAreaData { get => plotArea;
            set
            {
                plotArea = value;
                // Every assignment resets the bottom margin to 8 and gives the same plot area to
                // the data handler. A null value would fail on the BottomHeight line.
                plotArea.BottomHeight = 8f;
                DataHandler.plotAreaData = value;
            }
        }
        
        private PolylineParameter GetTrendSeriesPolyParameter(PolyLineDataSet polyLineDataSet)
        {
            return new PolylineParameter()
            {
                series_pen = TrendConfig.TrendLinePen,
                plot_area = PlotAreaData.GetPlotArea(),
                series_data = polyLineDataSet,
                axis_x = DataHandler.BaseXAxisHandler.GetXAxis(),
                axis_y = DataHandler.BaseYAxisHandler.GetYAxis()
            };
        }

        internal DataPushJob GetAfterTradingPushJob(Security reqSec)
        {
            return _DataHandler.GetTrendRequestPushJob(reqSec);
        }

        internal void CachedData(Weldalio.Context.Misc.TradeHistoryReplyData reply)
        {
            _DataHandler.CachedData(reply);
        }

        /// <summary>
        /// if push is working, we need to join the race
        /// </summary>
        /// <param name="reqSecurity"></param>
        /// <returns></returns>
        public async Task<bool> RequestTrendDataAsync(Security reqSecurity)
        {
            // A request for a security other than the current one returns false without contacting
            // the handler.
            if (security != reqSecurity)
            {
                return false;
            }
            
            return await _DataHandler.RequestTrendDataAsync(reqSecurity);
        }

        public override Security security
        {
            get => _security;
            set
            {
                // Assigning the same security again skips the handler update and the digit
                // recalculation.
                if (_security == value)
                {
                    return;
                }
                
                _security = value;
                _DataHandler.security = value;
                
                // The format string is built from the code's decimal count, for example 2 decimals
                // gives "F2". It is also pushed to the Y-axis handler.
                Digit = "F" + collection_profile.GetCodeDecimal(security);
                DataHandler.BaseYAxisHandler.SetDigit(Digit);
            }
        }



        public void AutoFlushTrendLineStart()
        {
            // Auto-flush starts only after the handler holds an after-trading cache.
            if (_DataHandler.GetAfterTradingCache() == null) return; 
            _DataHandler.AutoFlushTrendLine();
        }

        public override void SetAuctionRectParameter(Security security)
        {
        }
    }

}
