namespace Weldalio.LayoutManager.Interface
{
    /// <summary>
    /// Marks a docking widget whose pane height the widget sets itself (through
    /// ILayoutContent.AdjustDockHeight) rather than sharing the page's height.
    /// </summary>
    public interface IFixedWidget
    {
    }
}
