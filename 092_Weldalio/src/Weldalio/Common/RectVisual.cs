/*
 * Draws every RectParameter into this visual as either a plain or a rounded rectangle, using that
 * parameter's brush and pen. Each DoPlot call replaces the previous drawing.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Weldalio.Interface;
using GalvoLin.Interface;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.Common
{
    /// <summary>
    /// 长方形绘图类，用于封装一个绘图上的长方形，该类可以实现在绘图对象上绘制单个 长方形的功能。
    /// </summary>
    public class RectVisual : DrawingVisual, IRectVisual
    {
        /// <summary>
        /// 矩形参数列表
        /// </summary>
        public List<RectParameter> rectParamter { get; set; } = new List<RectParameter>();

        /// <summary>
        /// 绘制图形。
        /// </summary>
        public void DoPlot()
        {
            // With no parameters it still opens and closes a context. This wipes any rectangles
            // drawn earlier instead of leaving them on screen.
            if (rectParamter == null || rectParamter.Count == 0)
            {
                RenderOpen().Close();
                return;
            }
            DrawingContext dc = RenderOpen();
            foreach (var parameter in rectParamter)
            {
                if (parameter.UseDrawRoundedRectangle)
                {
                    // The radii apply only when UseDrawRoundedRectangle is set; otherwise they are
                    // ignored.
                    dc.DrawRoundedRectangle(parameter.brush, parameter.pen, parameter.rect, parameter.radiusX, parameter.radiusY);
                }
                else
                {
                    dc.DrawRectangle(parameter.brush, parameter.pen, parameter.rect);
                }
            }

            dc.Close();
        }

        /// <summary>
        /// 将当前对象作为 System.Windows.Media.DrawingVisual 对象返回，以便其他对象
        /// 通过当前对象访问绘图成果，无需转换为本项目引用的 DrawingVisual 对象。
        /// </summary>
        /// <returns>
        /// 返回一个 System.Windows.Media.DrawingVisual 对象。
        /// </returns>
        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }
    }
}
