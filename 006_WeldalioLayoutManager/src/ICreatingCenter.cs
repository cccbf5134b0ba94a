using System.Windows;
using Weldalio.LayoutManager.Layout;

namespace Weldalio.LayoutManager
{
    /// <summary>
    /// Makes the blank parts of a layout: the placeholder shown for a content with no widget,
    /// and a pane that holds one blank anchorable.
    /// </summary>
    public interface ICreatingCenter
    {
        UIElement CreateEmptyContent(LayoutContent layoutContent);

        LayoutAnchorablePane CreateEmptyLayoutAnchorablePane();
    }
}
