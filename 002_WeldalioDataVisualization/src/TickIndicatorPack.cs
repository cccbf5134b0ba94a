/*
 * Holds the tick-chart pack base class and the tick indicator pack built on it.
 * TickBasePack.PlotterXYInit fills the grid lines, the X axis and both Y axes from whichever data
 * handler a subclass exposes. TickIndicatorsPack gets its handler only through CreateDataHandler,
 * which builds one for the tick-volume key. Calculation, clearing and visual setup are all
 * delegated to that handler.
 */
using System.Collections.Generic;

using Weldalio.DataVisualization.Interface;
using GalvoLin.Interface;
using Weldalio.Core;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization
{
    public abstract class TickBasePack : BasePack
    {
        public virtual void PlotterXYInit(bool isYAxisOverflow = false)
        {
            // The X handler's vertical lines plus the Y handler's horizontal lines form the grid.
            var lines = DataHandler.BaseXAxisHandler.GetVerticalParameter();
            var horizontalParameter = DataHandler.BaseYAxisHandler.GetHorizontalParameter();
            lines.AddRange(horizontalParameter);
            gridLineVisual.ListLineParameter = lines;

            if (XAxisVisiblity)
            {
                // The X axis is filled only when visible, otherwise cleared. Both Y axes are
                // always filled.
                xAxisVisual.DataParameter = DataHandler.BaseXAxisHandler.GetAxisPlotParamer();
            }
            else
            {
                xAxisVisual.DataParameter.Clear();
            }
            
            yLeftAxisVisual.DataParameter = DataHandler.BaseYAxisHandler.GetAxisPlotParameter(AxisPosition.Left, isYAxisOverflow);
            yRightAxisVisual.DataParameter = DataHandler.BaseYAxisHandler.GetAxisPlotParameter(AxisPosition.Right, isYAxisOverflow);
        }
    }
    public class TickIndicatorsPack :TickBasePack
    {
        public override string PackKey { get; protected set; }
        public override string PackName { get; protected set; }
        public override BaseDataHandler DataHandler => tickIndexDataHandler;
        /// <summary>
        /// Stays null until CreateDataHandler succeeds. CalcPlotData, ClearData, InitVisual and
        /// PlotParameterInit use it without a check, so CreateDataHandler must run first.
        /// </summary>
        private TickIndicatorsBaseDataHandler tickIndexDataHandler;

        public TickIndicatorsPack(string key, string packName)

        {
            PackKey = key;
            PackName = packName;
        }
        public bool CreateDataHandler(ITickInnerDataProvider trendDataHandler)
        {
               // Only the tick-volume key creates a handler. Any other key returns false.
               if(PackKey == IndicatorKeys.TickVolumePack)
               {
                   tickIndexDataHandler =new TickVolumeDataHandler(trendDataHandler);
               }

               return tickIndexDataHandler != null;
        }

        public override void CalcPlotData(Security calSecurity = null, bool isPush = false)
        {
            if (!ChartHelpers.IsPlotAreaValid(PlotAreaData))
            {
                return;
            }
            tickIndexDataHandler.CalcPlotData(calSecurity);
        }

        public override void ClearData()
        {
            tickIndexDataHandler.ClearData();
        }

        public override void InitVisual()
        {
            tickIndexDataHandler.InitVisual(bindChart);
        }

        public override void PlotParameterInit(bool isPush = false)
        {
            if (!ChartHelpers.IsPlotAreaValid(PlotAreaData))
            {
                return;
            }
            PlotterXYInit();
            tickIndexDataHandler.InitVisualParameter();
        }
    }
}
