using System.Windows.Controls;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A tab of a WidgetContainer. Its content is a widget, or a widget key whose widget the
    /// ModuleHost makes when the tab is first selected.
    /// </summary>
    public class TabItemAnimation : TabItem
    {
        private readonly string _header_name;

        public TabItemAnimation(object content, string header_name)
        {
            _header_name = header_name;
            if (content is string widget_key)
                PendingWidgetKey = string.IsNullOrEmpty(widget_key) ? null : widget_key;
            else
                Content = content;
        }

        /// <summary>
        /// The widget key whose widget is still to be made, or null.
        /// </summary>
        public string PendingWidgetKey { get; private set; }

        public string GetHeaderName()
        {
            return _header_name;
        }

        protected override void OnSelected(System.Windows.RoutedEventArgs e)
        {
            if (PendingWidgetKey != null)
            {
                Content = ModuleHost.CreateObject(PendingWidgetKey);
                PendingWidgetKey = null;
            }
            base.OnSelected(e);
        }
    }
}
