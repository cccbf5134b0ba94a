/*
 * An adorner that shows one child element at an explicit point over the adorned element. The child
 * is measured against the full constraint and arranged at Position with its desired size. Setting
 * Position triggers a new arrange pass. A maximized window whose type is named InstanceWindow has
 * its left and top margin added to the point.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// 泡泡弹出装饰器
    /// </summary>
    public class PopBubbleAdorner : Adorner
    {
        private readonly UIElement _child;

        private Point _position;

        public PopBubbleAdorner(UIElement adornedElement, UIElement child, Point position) : base(adornedElement)
        {
            _child = child;
            _position = position;
            AddVisualChild(_child);
        }

        /// <summary>
        /// 显示位置
        /// </summary>
        public Point Position
        {
            get => _position;
            set
            {
                _position = value;
                InvalidateArrange();
            }
        }

        protected override int VisualChildrenCount => 1;

        /// <summary>
        /// There is only one visual child, so the index is not checked.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return _child;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _child.Measure(constraint);
            return _child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Size childSize = _child.DesiredSize;
            Window window = Window.GetWindow(AdornedElement);
            bool maximizedInstance = window is not null
                && window.WindowState == WindowState.Maximized
                && window.GetType().Name == "InstanceWindow";
            Point location = _position;
            if (maximizedInstance)
            {
                // Example: position (100, 50) with a window margin of 8 on each side arranges the
                // child at (108, 58).
                location = new Point(location.X + window.Margin.Left, location.Y + window.Margin.Top);
            }
            _child.Arrange(new Rect(location, childSize));
            return finalSize;
        }
    }
}
