using System.Collections.Generic;

namespace Weldalio.LayoutManager.Layout
{
    /// <summary>
    /// A layout element that holds others: the root, panels, pane groups and panes.
    /// </summary>
    public interface ILayoutContainer : ILayoutElement
    {
        IEnumerable<ILayoutElement> Children { get; }

        int ChildrenCount { get; }

        void RemoveChild(ILayoutElement element);
    }
}
