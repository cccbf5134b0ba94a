using System;
using System.Collections.Generic;

namespace Weldalio.LayoutManager
{
    /// <summary>
    /// Hands out the one instance of each center of the docking library: creating
    /// (ICreatingCenter), the pool of docking managers (IDockingPoolCenter), floating windows
    /// (IFloatingDockCenter) and styles (IStyleCenter). A center is made at its first request;
    /// a type that is no center gives null.
    /// </summary>
    public class LayoutCenterFactory
    {
        private readonly Dictionary<Type, Func<object>> _makers = new Dictionary<Type, Func<object>>
        {
            [typeof(ICreatingCenter)] = () => new CreatingCenter(),
            [typeof(IDockingPoolCenter)] = () => new DockingPoolCenter(),
            [typeof(IFloatingDockCenter)] = () => new FloatingDockCenter(),
            [typeof(IStyleCenter)] = () => new StyleCenter(),
        };

        private readonly Dictionary<Type, object> _centers = new Dictionary<Type, object>();

        public static LayoutCenterFactory Instance { get; } = new LayoutCenterFactory();

        public T GetSingletonCenter<T>() where T : class
        {
            lock (_centers)
            {
                if (!_centers.TryGetValue(typeof(T), out var center) && _makers.TryGetValue(typeof(T), out var make))
                {
                    center = make();
                    _centers[typeof(T)] = center;
                }
                return center as T;
            }
        }
    }
}
