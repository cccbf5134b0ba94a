using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// Lets the browser tabs of the discovery page be put in another order by dragging one over
    /// another. The last tab is the page's add button: it is neither dragged nor gives its place to a
    /// dragged tab. The dragged tab stays selected.
    /// </summary>
    public class DragDiscoveryWebBrowserMoveBehavior : Behavior<TabControl>
    {
        private TabItem dragged;
        private Point lastPoint;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseLeftButtonDown += OnMouseDown;
            AssociatedObject.PreviewMouseMove += OnMouseMove;
            AssociatedObject.PreviewMouseLeftButtonUp += OnMouseUp;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseLeftButtonDown -= OnMouseDown;
            AssociatedObject.PreviewMouseMove -= OnMouseMove;
            AssociatedObject.PreviewMouseLeftButtonUp -= OnMouseUp;
            base.OnDetaching();
        }

        /// <summary>
        /// The browser tab under the point; null over the add button or outside the tabs.
        /// </summary>
        private TabItem MovableTabAt(Point point)
        {
            var element = AssociatedObject.InputHitTest(point) as DependencyObject;
            while (element != null && !(element is TabItem))
            {
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            var index = element == null ? -1 : AssociatedObject.Items.IndexOf(element);
            return index >= 0 && index < AssociatedObject.Items.Count - 1 ? (TabItem)element : null;
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            lastPoint = e.GetPosition(AssociatedObject);
            dragged = MovableTabAt(lastPoint);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (dragged == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            var point = e.GetPosition(AssociatedObject);
            if (Math.Abs(point.X - lastPoint.X) < SystemParameters.MinimumHorizontalDragDistance)
            {
                return;
            }
            var target = MovableTabAt(point);
            if (target == null || target == dragged)
            {
                return;
            }
            var to = AssociatedObject.Items.IndexOf(target);
            AssociatedObject.Items.Remove(dragged);
            AssociatedObject.Items.Insert(to, dragged);
            AssociatedObject.SelectedItem = dragged;
            lastPoint = point;
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            dragged = null;
        }
    }
}
