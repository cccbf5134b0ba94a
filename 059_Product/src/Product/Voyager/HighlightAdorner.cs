/*
 * Draws a 2-pixel red dashed rectangle over the element it is attached to, and never takes mouse
 * hits, so clicks still reach the element beneath.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Product.Voyager
{
    /// <summary>
    /// 高亮Adorner - 用于可视化高亮显示UI元素
    /// </summary>
    public class HighlightAdorner : Adorner
    {
        private readonly Pen _pen;

        /// <summary>
        /// 初始化Adorner
        /// </summary>
        /// <param name="adornedElement">要装饰的UI元素</param>
        public HighlightAdorner(UIElement adornedElement) : base(adornedElement)
        {
            // 创建红色虚线边框
            _pen = new Pen(Brushes.Red, 2)
            {
                DashStyle = DashStyles.Dash
            };

            // 禁用命中测试，不影响鼠标交互
            IsHitTestVisible = false;
        }

        /// <summary>
        /// 渲染高亮框
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            var target = this.AdornedElement;
            if (target != null)
            {
                // 绘制红色虚线矩形边框
                var rect = new Rect(target.RenderSize);
                // The rectangle starts at the adorner's origin and spans the target's RenderSize,
                // so it traces the element's own bounds; with a null fill brush the element stays
                // visible inside it.
                drawingContext.DrawRectangle(null, _pen, rect);
            }
        }
    }
}
