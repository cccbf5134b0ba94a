/*
 * Carries the plot rectangle, axes, series data and bar width, gap and margin for a column line
 * drawing. The main variant hides series_data with a MainColumnDataSet field, so code typed to the
 * base class reads a separate field.
 */
using System.Windows;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// 中轴线 数据抽离
    /// </summary>
    public class CandleColumnLineParameter
    {
        public Rect plot_area;
        public ColumnDataSet series_data;
        public NumericAxis axis_y;
        public DateTimeDiscreteAxis axis_x;
        public double stickWidth = 5;
        public double stickInterval = 2;
        public double LineWidth = 5;
        public double leftDefaultMargin = ChartHelpers.KlineDefaultMargin;
    }

    public class MainCandleColumnLineParameter : CandleColumnLineParameter
    {
        public new MainColumnDataSet series_data;
    }
}
