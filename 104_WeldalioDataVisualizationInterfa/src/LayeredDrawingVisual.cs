/*
 * Gives drawing visuals a layer value through a dependency property registered on
 * LayeredDrawingVisual. CanvasLayered reads and writes that same property on any DrawingVisual, so
 * plain visuals can carry a layer too. A visual with no value set reports Default.
 */
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// ZIndex属性扩展
    /// </summary>
    public class LayeredDrawingVisual : DrawingVisual
    {
        /// <summary>
        /// ZIndex属性可绑定实现
        /// </summary>
        public TrendCandleZIndexValue ZIndexValue
        {
            get { return (TrendCandleZIndexValue)GetValue(TrendCandleZIndexProperty); }
            set { SetValue(TrendCandleZIndexProperty, value); }
        }

        /// <summary>
        /// 自定义依赖属性注册
        /// </summary>
        public static readonly DependencyProperty TrendCandleZIndexProperty =
            DependencyProperty.Register("ZIndexValue", typeof(TrendCandleZIndexValue),
              typeof(LayeredDrawingVisual), new PropertyMetadata(TrendCandleZIndexValue.Default));
    }

    public static class CanvasLayered
    {
        public static void SetZIndex(DrawingVisual dv, TrendCandleZIndexValue value)
        {
            dv.SetValue(LayeredDrawingVisual.TrendCandleZIndexProperty, value);
        }

        public static TrendCandleZIndexValue GetZIndex(DrawingVisual dv)
        {
            return (TrendCandleZIndexValue)dv.GetValue(LayeredDrawingVisual.TrendCandleZIndexProperty);
        }
    }
}
