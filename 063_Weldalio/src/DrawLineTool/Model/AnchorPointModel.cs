using System.Windows;

namespace Weldalio.DrawLineTool.Model
{
    /// <summary>
    /// 描述锚点（即顶点）的数据结构
    /// </summary>
    public class AnchorPointModel
    {
        /// <summary>
        /// 坐标点
        /// </summary>
        public Point Point { get; set; }

        /// <summary>
        /// 是否为关键点
        /// </summary>
        public bool IsKeyPoint { get; set; } = true;
    }
}
