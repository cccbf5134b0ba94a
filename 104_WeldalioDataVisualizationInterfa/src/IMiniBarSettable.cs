using System.Windows;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// A mini chart whose bar opens the page's context menu through the handler set here.
    /// </summary>
    public interface IMiniBarSettable
    {
        RoutedEventHandler ContextMenuEventHandler { set; }
    }
}
