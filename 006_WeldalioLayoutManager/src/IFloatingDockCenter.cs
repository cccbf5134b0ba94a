using System;
using System.Collections.Generic;
using System.Windows;
using Weldalio.LayoutManager.Controls;
using Weldalio.LayoutManager.Layout;

namespace Weldalio.LayoutManager
{
    /// <summary>
    /// Asked when a floating content is dropped on a page: given the widgets of the page, the
    /// page's screen area and the dragged view, it answers the cost already placed, the page's
    /// cost limit and the cost of the dragged widget. A drop over the limit is refused.
    /// </summary>
    public delegate (int, int, int) StartDragInAreaHandler(IEnumerable<object> listObjects, Rect rectArg, object curObject);

    /// <summary>
    /// The floating windows of the program: contents float out of pages into windows, are
    /// dragged, and dock into the pane of a page they are dropped on.
    /// </summary>
    public interface IFloatingDockCenter
    {
        /// <summary>
        /// Raised when a drag of a floating window ends: with the page under the mouse (or null)
        /// and the window, or null when the content docked into the page.
        /// </summary>
        event Action<DockingManager, Window> EndDragIn;

        event StartDragInAreaHandler StartDragInArea;

        int FloatChildrenCount();

        /// <summary>
        /// Floats the content in a window (taking it out of its pane); with startDrag, while the
        /// left mouse button is down, the window follows the mouse and docks where it is dropped.
        /// </summary>
        void FloatLayoutContentWidthStarDrag(LayoutContent layoutContent, bool startDrag = true);

        /// <summary>
        /// The widgets of the floating windows.
        /// </summary>
        IEnumerable<object> GetContents();

        IEnumerable<T> GetContentsOfType<T>();

        /// <summary>
        /// The floating widgets and the elements of their logical trees that are T.
        /// </summary>
        IEnumerable<T> GetContentsOfTypeByLogicalTree<T>();

        /// <summary>
        /// Docks the source pane at the target pane (see LayoutAnchorablePane.Drop); floating
        /// contents of the source leave their windows.
        /// </summary>
        void DropToTarget(LayoutAnchorablePane source, LayoutAnchorablePane target, DropTargetType dropTargetType);
    }
}
