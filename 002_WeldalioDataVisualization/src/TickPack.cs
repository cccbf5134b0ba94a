/*
 * Provides the tick chart pack, which draws a tick price polyline and a moving-average polyline
 * from a TickDataHandler. It requests tick data for the current security, filters pushed trade
 * replies before caching them, and supports keyboard moves and zooming. PlotParameterInit builds
 * the grid, the axes and both polyline parameters from the handler's series. InitVisual registers
 * the two polylines on bindChart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using Weldalio.Context.Misc;

using Weldalio.DataVisualization.DataHandler.Tick;
using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace Weldalio.DataVisualization
{
    public class TickPack : TickBasePack
    {
        public override string PackKey { get; protected set;}
        public override string PackName { get; protected set; }
        public override BaseDataHandler DataHandler => tickDataHandler;
        private Security _se = Security.BadSecurity;
        public override Security security
        {
            get => _se;
            set
            {
                // There is no equality check, so each assignment updates the handler and
                // recomputes the digit format (for example "F2"). The format reaches the Y axis
                // only in PlotParameterInit.
                _se = value;
                tickDataHandler.security = value;
                Digit = "F" + collection_profile.GetCodeDecimal(security);
            }
        }

        private readonly IPolyLineVisual tickPolylinePlotter = new PolyLineVisual();
        private readonly IPolyLineVisual maPolylinePlotter = new PolyLineVisual();
        private TickDataHandler tickDataHandler = new TickDataHandler();

        public TickPack(string packKey)
        {
            PackKey = packKey;
        }

        public async Task<bool> IsNeedReplotWhenTickMoved(int offest, DateTime date)
        {
            return await tickDataHandler.HandleLeftRightKeyDown(offest, date);
        }

        public void ZoomOut(DateTime dateTime, double MouseX)
        {
            tickDataHandler.ZoomOut(dateTime, MouseX);
        }

        public async Task<bool> ZoomIn(DateTime dateTime, double MouseX)
        {
            return await tickDataHandler.ZoomIn(dateTime, MouseX);
        }

        public async Task RequestDataAsync(Security _security, List<QuoteField> requestlist)
        {
            await tickDataHandler.RequestPreRealTimeField(_security);
            // The security may change while the pre-request is awaited. If it did, the tick
            // request for the old security is skipped.
            if (_security != _se)
            {
                return;
            }
            tickDataHandler.ClearData();
            // Requests from offset 0 as many ticks as fit on screen plus the handler's extra
            // count. For example, 200 visible and 50 additional gives 250.
            var total = tickDataHandler.GetVisibleCount() + tickDataHandler.additional_request_count;
            await tickDataHandler.RequestTickData(_security, requestlist, 0, total, false);
        }

        internal DataPushJob GetPushJob(Security reqSec, List<QuoteField> fields)
        {
            // Returns null when the requested security is not the current one.
            return reqSec != _se ? null : tickDataHandler.GetPushJob(reqSec, fields);
        }

        public void HandleTickPush(Weldalio.Core.TradeHistoryReplyData reply)
        {
            if (!reply.Code.Equals(_se))
            {
                return;
            }

            // Only the first data entry of the reply is checked for a volume.
            var currentData = reply.data[0];
            FieldValue value = FieldValue.bad_value;
            // If the field is missing, value stays bad_value.
            currentData.values.TryGetValue(QuoteFields.latest_transaction_volume, out value);
            // If server stopped cache and throws NaN, client skip NaN value in tick chart.   while pm metal is 24 hour,didnot use volume
            if (double.IsNaN(value.ValueAsDouble()) && security.Market.IsNotOneOf(Markets.PreciousMetal))
            {
                return;
            }

            // The final argument true marks the cached data as pushed.
            tickDataHandler.CacheTickSeriesData(reply, _se, true);
        }

        public bool GetPushData(out KeyValuePair<DateTime, Dictionary<Field, FieldValue>> pushData)
        {
            pushData = new KeyValuePair<DateTime, Dictionary<Field, FieldValue>>();
            var cachePushData = tickDataHandler.GetPushData();
            if (cachePushData == null || cachePushData.Count == 0)
            {
                return false;
            }
            // Only the first cached push entry is returned.
            pushData = cachePushData.First();
            return true;
        }

        public PolyLineDataSet GetTickPoints()
        {
            return tickDataHandler.tickSeriesData;
        }

        public DateTime GetLastShowTime()
        {
            // An empty series returns default(DateTime).
            return tickDataHandler.tickSeriesData.Points.Count <= 0 ? new DateTime() : tickDataHandler.tickSeriesData.Points.Last().DateTime;
        }
        
        public override void CalcPlotData(Security calSecurity, bool isPush = false)
        {
            tickDataHandler.CalcPlotData();
        }

        public override void ClearData()
        {
        }

        public override void InitVisual()
        {
            // The moving-average line is added before the tick line.
            bindChart.AdjustVisuals(maPolylinePlotter, VisualType.MainVisual);
            bindChart.AdjustVisuals(tickPolylinePlotter, VisualType.MainVisual);
        }

        public override void PlotParameterInit(bool isPush = false)
        {
            var hLine = tickDataHandler.GetTickMainHorizontalParameter();
            var vLine = tickDataHandler.BaseXAxisHandler.GetVerticalParameter();
            vLine.AddRange(hLine);
            gridLineVisual.ListLineParameter = vLine;

            if (XAxisVisiblity)
            {
                xAxisVisual.DataParameter = DataHandler.BaseXAxisHandler.GetAxisPlotParamer();
            }
            else
            {
                xAxisVisual.DataParameter.Clear();
            }
            // The current digit format is pushed to the Y axis here, because the security setter
            // does not do it.
            DataHandler.BaseYAxisHandler.SetDigit(Digit);
            DataHandler.BaseYAxisHandler.YRightAxisType = YAxisValueType.Real;
            var getyaxisYLeft = true;
            // Passes true as the second argument for both Y axes.
            yLeftAxisVisual.DataParameter = DataHandler.BaseYAxisHandler.GetAxisPlotParameter(AxisPosition.Left, getyaxisYLeft);

            yRightAxisVisual.DataParameter = DataHandler.BaseYAxisHandler.GetAxisPlotParameter(AxisPosition.Right, getyaxisYLeft);
            
            // Both lists are cleared before adding, so each polyline holds exactly one parameter
            // after this method.
            tickPolylinePlotter.listParameter.Clear();
            maPolylinePlotter.listParameter.Clear();
            tickPolylinePlotter.listParameter.Add(GetPolyParameter(tickDataHandler.tickSeriesData, TrendConfig.TrendLinePen));
            maPolylinePlotter.listParameter.Add(GetPolyParameter(tickDataHandler.maSeriesData, TrendConfig.AverageLinePen));
        }

        private PolylineParameter GetPolyParameter(PolyLineDataSet polyLineDataSet, Pen pen)
        {
            return new PolylineParameter()
            {
                series_pen = pen,
                plot_area = PlotAreaData.GetPlotArea(),
                series_data = polyLineDataSet,
                axis_x = DataHandler.BaseXAxisHandler.GetXAxis(),
                axis_y = DataHandler.BaseYAxisHandler.GetYAxis()
            };

        }
        public double AddCrossLineToCenter(double MouseX)
        {
            var index = DataHandler.BaseXAxisHandler.GetIndexByMouseX(MouseX);
            // Snaps the cross line to the scale index nearest the mouse. For example, width 400
            // with 5 scales and index 2 gives 400*2/4 = 200, and a left axis width of 50 gives
            // 250.
            return PlotAreaData.PlotAreaWidth * index / (DataHandler.BaseXAxisHandler.GetScalesCount() - 1) + PlotAreaData.LeftAxisWidth;
        }
    }
}
