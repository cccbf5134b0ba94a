using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// The library's scroll viewer (089's limit-up strength boards and 108's strategy list name it).
    /// They set only ScrollViewer's own members, so it keeps
    /// ScrollViewer's default style and behaviour; the inherited WeldalioScrollViewerAttach.AutoHide
    /// reaches it like any other scroll viewer.
    /// </summary>
    public class WeldalioScrollViewer : ScrollViewer
    {
    }
}
