/*
 * Base for a hit-test visual. Subclasses supply the WPF element through Content. Shared state
 * records whether it has been added, its parent series, brush, z-order and size, which defaults to
 * 10 by 10.
 */
using System.Windows;
using System.Windows.Media;

namespace GalvoLin.Abstractions
{
    public abstract class HitElement
    {
        public abstract FrameworkElement Content { get; }

        public bool IsAdded { get; set; }

        /// <summary>
        /// 父数据系列
        /// </summary>
        public SeriesVisual ParentSeries { get; set; }

        /// <summary>
        /// 颜色
        /// </summary>
        public Brush Color { get; set; }

        public int ZIndex { get; set; }

        /// <summary>
        /// 项目宽度
        /// </summary>
        /// <remarks>默认采用10d</remarks>
        public double Width { get; set; } = 10.0d;

        /// <summary>
        /// 项目高度
        /// </summary>
        /// <remarks>默认采用10d</remarks>
        public double Height { get; set; } = 10.0d;
    }
}
