using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.LayoutManager.Controls;
using Weldalio.LayoutManager.Layout;

namespace Weldalio.LayoutManager
{
    internal class FloatingDockCenter : IFloatingDockCenter
    {
        /// <summary>
        /// Where the mouse holds a window that is floated while dragging: inside its header.
        /// </summary>
        private static readonly Vector DragGrip = new Vector(30, 12);

        private readonly List<LayoutFloatingWindow> _windows = new List<LayoutFloatingWindow>();
        private Border _dropTarget;

        public event Action<DockingManager, Window> EndDragIn;

        public event StartDragInAreaHandler StartDragInArea;

        public int FloatChildrenCount()
        {
            return _windows.Count;
        }

        public IEnumerable<object> GetContents()
        {
            return _windows.Select(window => window.Model.Content).Where(content => content != null).ToList();
        }

        public IEnumerable<T> GetContentsOfType<T>()
        {
            return GetContents().OfType<T>().ToList();
        }

        public IEnumerable<T> GetContentsOfTypeByLogicalTree<T>()
        {
            var found = new List<T>();
            foreach (var content in GetContents())
                Collect(content, found);
            return found;
        }

        private static void Collect<T>(object node, List<T> found)
        {
            if (node is T item)
                found.Add(item);
            if (node is DependencyObject element)
                foreach (var child in LogicalTreeHelper.GetChildren(element))
                    Collect(child, found);
        }

        public void FloatLayoutContentWidthStarDrag(LayoutContent layoutContent, bool startDrag = true)
        {
            if (layoutContent == null)
                return;
            var window = _windows.FirstOrDefault(open => open.Model == layoutContent);
            if (window == null)
            {
                TakePlaceOfView(layoutContent);
                var root = layoutContent.Root;
                layoutContent.Parent?.RemoveChild(layoutContent);
                root?.CollectGarbage();
                window = new LayoutFloatingWindow(layoutContent);
                layoutContent.IsFloating = true;
                _windows.Add(window);
                window.Closed += (sender, e) => OnWindowClosed((LayoutFloatingWindow)sender);
                window.Show();
            }
            if (startDrag && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                var mouse = ToDips(window, window.PointToScreen(Mouse.GetPosition(window)));
                window.Left = mouse.X - DragGrip.X;
                window.Top = mouse.Y - DragGrip.Y;
                Drag(window);
            }
        }

        public void DropToTarget(LayoutAnchorablePane source, LayoutAnchorablePane target, DropTargetType dropTargetType)
        {
            foreach (var content in source.Children.Where(content => content.IsFloating).ToList())
                Dock(content);
            target.Drop(source, dropTargetType);
        }

        /// <summary>
        /// Moves the window with the mouse until the button is released, then docks its content
        /// into the pane under the mouse when a page takes it.
        /// </summary>
        internal void Drag(LayoutFloatingWindow window)
        {
            EventHandler follow = (sender, e) => ShowDropTarget(FindDropTarget(window).View);
            window.LocationChanged += follow;
            try
            {
                window.DragMove();
            }
            catch (InvalidOperationException)
            {
                return;
            }
            finally
            {
                window.LocationChanged -= follow;
                ShowDropTarget(null);
            }
            var target = FindDropTarget(window);
            Window floating = window;
            if (target.Pane != null && window.Model is LayoutAnchorable anchorable && AcceptsDrop(target.Manager, window))
            {
                DropToTarget(new LayoutAnchorablePane(anchorable), target.Pane, target.Type);
                floating = null;
            }
            EndDragIn?.Invoke(target.Manager, floating);
        }

        internal void Close(LayoutContent content)
        {
            var window = _windows.FirstOrDefault(open => open.Model == content);
            if (window != null)
                window.Close();
        }

        internal void Restyle()
        {
            foreach (var window in _windows)
                window.ApplyStyle();
        }

        private void Dock(LayoutContent content)
        {
            var window = _windows.FirstOrDefault(open => open.Model == content);
            content.IsFloating = false;
            if (window == null)
                return;
            _windows.Remove(window);
            window.Release();
            window.Close();
        }

        private void OnWindowClosed(LayoutFloatingWindow window)
        {
            if (!_windows.Remove(window))
                return;
            window.Model.IsFloating = false;
            window.Release();
        }

        /// <summary>
        /// A content floated from a page keeps the place and size it had there, unless it has
        /// its own floating place.
        /// </summary>
        private static void TakePlaceOfView(LayoutContent content)
        {
            if (!(content.View is FrameworkElement view) || !view.IsLoaded || PresentationSource.FromVisual(view) == null)
                return;
            if (content.FloatingWidth <= 0 || content.FloatingHeight <= 0)
            {
                content.FloatingWidth = view.ActualWidth;
                content.FloatingHeight = view.ActualHeight + LayoutFloatingWindow.HeaderHeight;
            }
            if (content.FloatingLeft == 0 && content.FloatingTop == 0)
            {
                var place = ToDips(view, view.PointToScreen(new Point()));
                content.FloatingLeft = place.X;
                content.FloatingTop = place.Y - LayoutFloatingWindow.HeaderHeight;
            }
        }

        private bool AcceptsDrop(DockingManager manager, Window window)
        {
            var contents = manager.GetLayoutContentFromRootPanel<LayoutContent>().Where(content => !content.IsBlank).ToList();
            var pool = LayoutCenterFactory.Instance.GetSingletonCenter<IDockingPoolCenter>();
            if (contents.Count >= pool.MaxDropInAnchorableCount)
                return false;
            var checks = StartDragInArea?.GetInvocationList() ?? new Delegate[0];
            if (checks.Length == 0)
                return true;
            var area = new Rect(manager.PointToScreen(new Point()), manager.PointToScreen(new Point(manager.ActualWidth, manager.ActualHeight)));
            var widgets = contents.Select(content => content.Content).ToList();
            foreach (StartDragInAreaHandler check in checks)
            {
                var (placed, limit, adding) = check(widgets, area, window);
                if (placed + adding > limit)
                    return false;
            }
            return true;
        }

        private (DockingManager Manager, LayoutAnchorablePane Pane, Border View, DropTargetType Type) FindDropTarget(Window window)
        {
            var screen = window.PointToScreen(Mouse.GetPosition(window));
            var pool = (DockingPoolCenter)LayoutCenterFactory.Instance.GetSingletonCenter<IDockingPoolCenter>();
            foreach (var manager in pool.Managers)
            {
                if (!manager.IsVisible || PresentationSource.FromVisual(manager) == null)
                    continue;
                var point = manager.PointFromScreen(screen);
                if (point.X < 0 || point.Y < 0 || point.X > manager.ActualWidth || point.Y > manager.ActualHeight)
                    continue;
                if (!manager.IsEditable)
                    return (manager, null, null, default);
                var hit = manager.InputHitTest(point) as DependencyObject;
                while (hit != null && !(hit is Border border && border.Tag is LayoutAnchorablePane))
                    hit = hit is Visual ? VisualTreeHelper.GetParent(hit) : LogicalTreeHelper.GetParent(hit);
                if (!(hit is Border view))
                    return (manager, null, null, default);
                var inView = manager.TranslatePoint(point, view);
                var x = inView.X / Math.Max(1, view.ActualWidth);
                var y = inView.Y / Math.Max(1, view.ActualHeight);
                var type = DropTargetType.AnchorablePaneDockInside;
                var edge = Math.Min(Math.Min(x, 1 - x), Math.Min(y, 1 - y));
                if (edge < 0.25)
                {
                    type = edge == x ? DropTargetType.AnchorablePaneDockLeft
                        : edge == 1 - x ? DropTargetType.AnchorablePaneDockRight
                        : edge == y ? DropTargetType.AnchorablePaneDockTop
                        : DropTargetType.AnchorablePaneDockBottom;
                }
                return (manager, (LayoutAnchorablePane)view.Tag, view, type);
            }
            return (null, null, null, default);
        }

        private void ShowDropTarget(Border view)
        {
            if (_dropTarget == view)
                return;
            if (_dropTarget != null)
            {
                _dropTarget.BorderThickness = new Thickness(1);
                ((StyleCenter)LayoutCenterFactory.Instance.GetSingletonCenter<IStyleCenter>()).StylePane(_dropTarget);
            }
            _dropTarget = view;
            if (view != null)
            {
                view.BorderThickness = new Thickness(2);
                view.BorderBrush = SystemColors.HighlightBrush;
                ((StyleCenter)LayoutCenterFactory.Instance.GetSingletonCenter<IStyleCenter>()).StyleDropTarget(view);
            }
        }

        internal static Point ToDips(Visual visual, Point screen)
        {
            var target = PresentationSource.FromVisual(visual)?.CompositionTarget;
            return target == null ? screen : target.TransformFromDevice.Transform(screen);
        }
    }
}
