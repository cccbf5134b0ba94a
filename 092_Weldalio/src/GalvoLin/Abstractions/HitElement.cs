/*
 * An abstract base for an element drawn into a series. Subclasses supply the framework element to
 * draw. Callers set its brush, z-order, owning series, added flag and size, which is 10 by 10
 * unless changed.
 */
using System.Windows;
using System.Windows.Media;

namespace GalvoLin.Abstractions
{
    /// <summary>
    /// 命中元素
    /// </summary>
    public abstract class HitElement
    {
        /// <summary>
        /// 绘制的目标元素内容
        /// </summary>
        public abstract FrameworkElement Content { get; }
        /// <summary>
        /// 是否已添加到父系列中
        /// </summary>
        public bool IsAdded { get; set; }
        public SeriesVisual ParentSeries { get; set; }
        /// <summary>
        /// 元素颜色
        /// </summary>
        public Brush Color { get; set; }
        public int ZIndex { get; set; }

        public double Width { get; set; } = 10;

        public double Height { get; set; } = 10;
    }
}
