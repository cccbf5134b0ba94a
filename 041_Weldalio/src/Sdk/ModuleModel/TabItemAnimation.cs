using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Where a tab's header text sits.
    /// </summary>
    public enum TabItemOrientation
    {
        Left,
        Right,
    }

    /// <summary>
    /// A tab of a WidgetContainer whose header is the text resource of a language key. Its
    /// content is a widget, or a widget key whose widget the ModuleHost makes when the tab is
    /// first selected.
    /// </summary>
    public class TabItemAnimation : TabItem
    {
        /// <summary>
        /// The header text.
        /// </summary>
        public readonly TextBlock tb = new TextBlock();

        public TabItemAnimation(string header_name_key, object content, WidgetContainer container)
        {
            Container = container;
            if (!string.IsNullOrEmpty(header_name_key))
                tb.SetResourceReference(TextBlock.TextProperty, header_name_key);
            Header = tb;
            if (content is string widget_key)
                PendingWidgetKey = string.IsNullOrEmpty(widget_key) ? null : widget_key;
            else if (content != null)
                Content = content;
            if (container != null && container.TabItemMinWidth > 0)
                MinWidth = container.TabItemMinWidth;
        }

        /// <summary>
        /// The container the tab was made for.
        /// </summary>
        public WidgetContainer Container { get; }

        /// <summary>
        /// The widget key whose widget is still to be made, or null.
        /// </summary>
        public string PendingWidgetKey { get; private set; }

        public TabItemOrientation TbOriention
        {
            get => tb.HorizontalAlignment == HorizontalAlignment.Right ? TabItemOrientation.Right : TabItemOrientation.Left;
            set => tb.HorizontalAlignment = value == TabItemOrientation.Right ? HorizontalAlignment.Right : HorizontalAlignment.Left;
        }

        public string GetHeaderName()
        {
            return tb.Text;
        }

        protected override void OnSelected(RoutedEventArgs e)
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
