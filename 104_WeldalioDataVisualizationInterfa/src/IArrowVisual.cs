/*
 * Two drawing-visual contracts built on IPaintDrawingVisual. Each carries its settable
 * DataParameter: an ArrowDataSet for the full arrow, an ArrowHeadDataSet for the head.
 */
using GalvoLin.Interface;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// 箭头绘图接口
    /// </summary>
    public interface IArrowVisual : IPaintDrawingVisual
    {
        /// <summary>
        /// 绘图数据结构
        /// </summary>
        ArrowDataSet DataParameter { get; set; }
    }
    
    /// <summary>
    /// Has the same shape as IArrowVisual, but carries a head-only data set.
    /// </summary>
    public interface IArrowHeadVisual : IPaintDrawingVisual
    {
        /// <summary>
        /// 绘图数据结构
        /// </summary>
        ArrowHeadDataSet DataParameter { get; set; }
    }
}
