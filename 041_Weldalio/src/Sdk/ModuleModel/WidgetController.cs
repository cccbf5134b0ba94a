using System.Windows.Controls;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// The interactive part of a widget, built by Widget.CreateController and shown inside the
    /// widget's layout.
    /// </summary>
    public class WidgetController : UserControl
    {
        public WidgetController(Widget widget)
        {
            Widget = widget;
        }

        /// <summary>
        /// The widget this controller belongs to.
        /// </summary>
        public Widget Widget { get; }
    }
}
