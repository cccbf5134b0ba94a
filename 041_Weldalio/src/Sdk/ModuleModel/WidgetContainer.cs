using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A tab control that holds widgets, one per tab. A tab header shows the text resource of its
    /// language key, or the plain title when no key is given.
    /// </summary>
    public class WidgetContainer : TabControl
    {
        private Visibility _header_defualt_visibility = Visibility.Collapsed;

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

        /// <summary>
        /// The header visibility of the tabs added from now on; setting it also applies it to the
        /// tabs already there.
        /// </summary>
        public Visibility HeaderDefualtVisibility
        {
            get => _header_defualt_visibility;
            set
            {
                _header_defualt_visibility = value;
                foreach (var item in Items.OfType<TabItem>())
                    item.Visibility = value;
            }
        }

        /// <summary>
        /// The least width of each tab header; 0 for none.
        /// </summary>
        public double TabItemMinWidth { get; set; }

        /// <summary>
        /// Shows the headers once the container holds more than one tab.
        /// </summary>
        public bool IsEnableAutoShowHeader { get; set; }

        /// <summary>
        /// While set, added tabs are not selected, so a batch of tabs can be added before the
        /// caller picks the one to show.
        /// </summary>
        public bool isStop { get; set; }

        /// <summary>
        /// Hides (or shows) the tab headers of this container.
        /// </summary>
        public void HideHeader(bool hide)
        {
            HeaderDefualtVisibility = hide ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Adds a tab made by the caller, with this container's header settings.
        /// </summary>
        public void AddTag(TabItem item)
        {
            AddItem(item);
        }

        public void AddItem(TabItem item)
        {
            if (TabItemMinWidth > 0)
                item.MinWidth = TabItemMinWidth;
            Items.Add(item);
            UpdateAutoHeader();
        }

        public void ClearItem()
        {
            Items.Clear();
        }

        /// <summary>
        /// Makes an empty tab with its header, not yet added.
        /// </summary>
        public TabItem CreateWidget(string title, string header_key)
        {
            return MakeTab(new TabItem(), null, header_key, title, HeaderDefualtVisibility);
        }

        /// <summary>
        /// Shows only this widget, under one tab.
        /// </summary>
        public TabItem SetSingleWidget(UIElement widget, string header_key, string title, Visibility header_visibility = Visibility.Collapsed)
        {
            Items.Clear();
            var item = MakeTab(new TabItem(), widget, header_key, title, header_visibility);
            AddItem(item);
            SelectedItem = item;
            return item;
        }

        /// <summary>
        /// Adds a tab whose header shows its text.
        /// </summary>
        public TabItem AddWidgetTextHeader(UIElement widget, string header_key, string title, Visibility header_visibility = Visibility.Visible)
        {
            var item = MakeTab(new TabItem(), widget, header_key, title, header_visibility);
            AddItem(item);
            return item;
        }

        /// <summary>
        /// Adds a tab for a widget or, when the content is a widget key, for the widget that key
        /// makes once the tab is first shown; the tab is selected unless isStop is set. Without a
        /// language key the header shows the title.
        /// </summary>
        public TabItemAnimation AddWidget_Animation(object content, string header_key, string title, object info = null)
        {
            var item = new TabItemAnimation(header_key, content, this) { Tag = info, Visibility = HeaderDefualtVisibility };
            if (string.IsNullOrEmpty(header_key))
                item.tb.Text = title;
            AddItem(item);
            if (!isStop)
                SelectedItem = item;
            return item;
        }

        /// <summary>
        /// Adds a tab for a page or object, its header the module name.
        /// </summary>
        public TabItemAnimation AddObject_Animation(object content, string name, object info)
        {
            return AddWidget_Animation(content, null, name, info);
        }

        /// <summary>
        /// Adds a tab whose header is the text of a language key.
        /// </summary>
        public TabItem add_tag_and_item(string header_key, object content)
        {
            var item = MakeTab(new TabItem(), content, header_key, header_key, HeaderDefualtVisibility);
            AddItem(item);
            return item;
        }

        private TabItem MakeTab(TabItem item, object content, string header_key, string title, Visibility header_visibility)
        {
            item.Header = title;
            if (!string.IsNullOrEmpty(header_key))
                item.SetResourceReference(HeaderedContentControl.HeaderProperty, header_key);
            if (content != null)
                item.Content = content;
            item.Visibility = header_visibility;
            return item;
        }

        private void UpdateAutoHeader()
        {
            if (IsEnableAutoShowHeader)
                HeaderDefualtVisibility = Items.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
