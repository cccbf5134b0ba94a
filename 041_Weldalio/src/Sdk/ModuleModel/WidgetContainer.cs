using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A tab control that holds widgets, one per tab.
    /// </summary>
    public class WidgetContainer : TabControl
    {
        public WidgetContainer(bool is_title_bar = false)
        {
            IsTitleBar = is_title_bar;
        }

        /// <summary>
        /// Whether the container shows its tabs as a title bar above one widget.
        /// </summary>
        public bool IsTitleBar { get; }

        /// <summary>
        /// The tab control itself, for code that reaches into its template.
        /// </summary>
        public TabControl InnerTab => this;
    }
}
