using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.LayoutManager.Layout;

namespace Weldalio.LayoutManager
{
    internal class DockingPoolCenter : IDockingPoolCenter
    {
        private readonly List<WeakReference<DockingManager>> _managers = new List<WeakReference<DockingManager>>();
        private double _gridSplitterSize = 4;
        private double _paddingSize;

        public int MaxDropInAnchorableCount { get; set; } = 15;

        public double GridSplitterSize
        {
            get => _gridSplitterSize;
            set
            {
                _gridSplitterSize = value;
                foreach (var manager in Managers)
                    manager.GridSplitterWidth = manager.GridSplitterHeight = value;
            }
        }

        public double PaddingSize
        {
            get => _paddingSize;
            set
            {
                _paddingSize = value;
                foreach (var manager in Managers)
                    manager.Padding = new Thickness(value);
            }
        }

        public int ContentCount(string dockingName)
        {
            return Managers.Where(manager => manager.DockingName == dockingName)
                .Sum(manager => manager.GetLayoutContentFromRootPanel<LayoutContent>().Count(content => !content.IsBlank));
        }

        internal IEnumerable<DockingManager> Managers
        {
            get
            {
                lock (_managers)
                {
                    _managers.RemoveAll(reference => !reference.TryGetTarget(out _));
                    return _managers.Select(reference => reference.TryGetTarget(out var manager) ? manager : null).Where(manager => manager != null).ToList();
                }
            }
        }

        internal void Register(DockingManager manager)
        {
            lock (_managers)
                _managers.Add(new WeakReference<DockingManager>(manager));
            manager.GridSplitterWidth = manager.GridSplitterHeight = _gridSplitterSize;
            manager.Padding = new Thickness(_paddingSize);
        }
    }
}
