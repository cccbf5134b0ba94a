/*
 * Holds what an unusual-point drawing needs: the axes, the plot area, a data set, a dashed themed
 * pen, the bar width, gap and left margin, and a default rectangle size of 106 by 60.
 */
using System.Windows;
using System.Windows.Media;
namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// 异常点参数类
    /// </summary>
    public class KLineUnusualParamter
    {
        public DateTimeDiscreteAxis axis_x;
        public NumericAxis axis_y;
        public Rect plot_area;
        public KLineUnusualDataSet KLineUnusualDataSet { get; set; } = new KLineUnusualDataSet();
        /// <summary>
        /// WPF scales dash lengths by pen thickness, so with thickness 1 this gives 4 units drawn
        /// and 2 units blank, starting at offset 0.
        /// </summary>
        public Pen LinePen { get; set; } = Weldalio.UI.Theme.Pens.MakePen(Weldalio.UI.BrushKeys.L3, 1, new DashStyle(new DoubleCollection { 4, 2 }, 0));
        public double stickWidth { get; set; } = 5;
        public double stickInterval { get; set; } = 2;
        public double leftDefaultMargin { get; set; } = ChartHelpers.KlineDefaultMargin;


        /// <summary>
        /// 矩形宽度
        /// </summary>
        public double RectangleWidth { get; set; } = 106;
        /// <summary>
        /// 矩形高度
        /// </summary>
        public double RectangleHeight { get; set; } = 60;
    }

}
