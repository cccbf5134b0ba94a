/*
 * Holds the numeric Y axis of the plot area, hands it to callers, and lets them set its low and
 * high bounds in one call.
 */
using System.Windows;
using Weldalio.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;


using Weldalio.DataVisualization.Component;
using System.ComponentModel;


namespace Weldalio.DataVisualization.Component
{
    public class CandleTimeBeltYAxisHandler
    {

        public Rect PlotAreaData { get; set; }

        protected NumericAxis axis_y = new NumericAxis();


        #region Public Method
        public NumericAxis GetYAxis()
        {
            return this.axis_y;
        }

        /// <summary>
        /// 更新Y轴
        /// </summary>
        public bool SetYSingleRange(double low, double high)
        {
            // Passes back whatever the axis reports for the requested range.
            bool bSuccess = axis_y.set_single_range(low, high);
            return bSuccess;
        }
        #endregion       
        
      
    }
}
