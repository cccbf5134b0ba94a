using System.Windows.Controls.Primitives;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Drawing geometry for one mark. The NaN defaults on the Y bounds mean no limit is set;
    /// callers must test with double.IsNaN, since NaN never compares equal. LineLength defaults to
    /// 15 and MarkTextHeight to 17, and PlacementMode defaults to Top, placing the point above the
    /// line end.
    /// </summary>
    public class MarkPositionArg
    {
        /// <summary>
        /// X方向位置
        /// </summary>
        public double XPosition { get; set; }
        /// <summary>
        /// 线尾Y方向位置
        /// </summary>
        public double LineYPosition { get; set; }
        /// <summary>
        /// 线头Y方向位置
        /// </summary>
        public double PointYPosition { get; set; }
        /// <summary>
        /// 线尾Y方向上限
        /// </summary>
        public double LineYPositionTop { get; set; } = double.NaN;
        /// <summary>
        /// 线尾Y方向下限
        /// </summary>
        public double LineYPositionBottom { get; set; } = double.NaN;
        /// <summary>
        /// 线尾和线头长度
        /// </summary>
        public double LineLength { get; set; } = 15;
        /// <summary>
        /// 标记文字相对横坐标的位置
        /// </summary>
        public double MarkTextXPosition { get; set; }
        /// <summary>
        ///标记文字纵轴方向长度
        /// </summary>
        public double MarkTextHeight { get; set; } = 17;
        /// <summary>
        /// 线头相对线尾的位置
        /// </summary>
        public PlacementMode PlacementMode { get; set; } = PlacementMode.Top;
        /// <summary>
        /// 是否将标记位置反向
        /// </summary>
        public bool IsReverse { get; set; }
    }
}
