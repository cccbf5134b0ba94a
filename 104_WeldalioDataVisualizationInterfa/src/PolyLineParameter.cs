using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// 折线参数类
    /// </summary>
    public class PolylineParameter
    {
        public Pen series_pen;
        public Rect plot_area;
        public NumericAxis axis_y;
        public DateTimeDiscreteAxis axis_x;
        /// <summary>
        /// When true, X comes from the stick slot index, otherwise from the time axis.
        /// </summary>
        public bool isCandle;
        /// <summary>
        /// 折线中使用的柱体的宽度
        /// </summary>
        public double stickWidth;
        /// <summary>
        /// 柱子之间的间隔
        /// </summary>
        public double stickInterval;
        /// <summary>
        /// 往右缩进，主要是为了指标周期时，画一半的K线
        /// </summary>
        public double leftDefaultMargin;

        public bool IsCanDrawPath { get; set; }
        /// <summary>
        /// 063's candle time belt names the area fill under the line so.
        /// </summary>
        public bool isTrend { get => IsCanDrawPath; set => IsCanDrawPath = value; }
        /// <summary>
        /// False fills the area with trendFillBrush (else the pen's brush) instead of the fading gradient.
        /// </summary>
        public bool IsTrendLinearBrush = true;
        public Brush trendFillBrush;
        /// <summary>
        /// Starts as an empty data set, so StepLineVisual skips it until points are added.
        /// </summary>
        public PolyLineDataSet series_data = new PolyLineDataSet();
    }
}
