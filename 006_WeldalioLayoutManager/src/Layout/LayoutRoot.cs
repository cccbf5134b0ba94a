using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.LayoutManager.Model;

namespace Weldalio.LayoutManager.Layout
{
    /// <summary>
    /// The root of a layout tree: its root panel, and what the page that shows it says of its
    /// contents (LayoutFlag, DisplayMode). Updated is raised on each change of the arrangement.
    /// </summary>
    public class LayoutRoot : LayoutElement, ILayoutContainer
    {
        private LayoutPanel _rootPanel;

        public LayoutRoot()
        {
            RootPanel = new LayoutPanel();
        }

        public LayoutPanel RootPanel
        {
            get => _rootPanel;
            set
            {
                if (_rootPanel == value)
                    return;
                if (_rootPanel != null && _rootPanel.Parent == this)
                    _rootPanel.Parent = null;
                value?.Parent?.RemoveChild(value);
                _rootPanel = value;
                if (value != null)
                    value.Parent = this;
                RaisePropertyChanged(nameof(RootPanel));
                OnUpdated();
            }
        }

        public IEnumerable<ILayoutElement> Children => RootPanel == null ? Enumerable.Empty<ILayoutElement>() : new ILayoutElement[] { RootPanel };

        public int ChildrenCount => RootPanel == null ? 0 : 1;

        public void RemoveChild(ILayoutElement element)
        {
            if (element == RootPanel)
                RootPanel = null;
        }

        /// <summary>
        /// DockingLayoutMarks of the page (1: its widgets take no cast security).
        /// </summary>
        public int LayoutFlag { get; set; }

        public DisplayModel DisplayMode { get; set; } = DisplayModel.Docking;

        public event EventHandler Updated;

        internal void OnUpdated()
        {
            Updated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Every element of the tree of the given type, depth first in order.
        /// </summary>
        public IEnumerable<T> Descendents<T>() where T : class
        {
            var stack = new Stack<ILayoutElement>(Children.Reverse());
            while (stack.Count > 0)
            {
                var element = stack.Pop();
                if (element is T found)
                    yield return found;
                if (element is ILayoutContainer container)
                    foreach (var child in container.Children.Reverse())
                        stack.Push(child);
            }
        }

        /// <summary>
        /// Takes out the panes, pane groups and panels (below the root panel) that hold nothing.
        /// </summary>
        public void CollectGarbage()
        {
            if (RootPanel != null)
                Collect(RootPanel);
        }

        private static void Collect(ILayoutGroup group)
        {
            foreach (var child in group.Children.OfType<ILayoutGroup>().ToList())
            {
                if (!(child is LayoutAnchorablePane))
                    Collect(child);
                if (child.ChildrenCount == 0)
                    group.RemoveChild(child);
            }
        }
    }
}
