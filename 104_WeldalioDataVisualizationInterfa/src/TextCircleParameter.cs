using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// Style and placement of a circle marker with a line. IsLineBelowCircle only matters when
    /// IsTop is false.
    /// </summary>
    public class TextCircleParameter
    {
        /// <summary>
        /// 外框颜色
        /// 原样跟着K线的颜色色
        /// </summary>
        public Brush NormalBrush { get; set; }
        /// <summary>
        /// 填充颜色
        /// </summary>
        public Brush FillBrush { get; set; }
        /// <summary>
        /// true：圆圈在上面，这时，线是向下的
        /// false：圆圈在下面，这时，线是向上的
        /// </summary>
        public bool IsTop { get; set; }
        /// <summary>
        /// true:圆圈在虚线下面
        /// false:圆圈在虚线上面
        /// 如果是圆圈在上面，就不管这个值了
        /// </summary>
        public bool IsLineBelowCircle { get; set; }
        public Point Point { get; set; }
    }
}
