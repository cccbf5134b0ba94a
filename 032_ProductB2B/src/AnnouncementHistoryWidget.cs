using Weldalio.Sdk;
using Weldalio.Sdk.B2B;
using Weldalio.Sdk.ModuleModel;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace Product.B2B
{
    /// <summary>
    /// The widget under WidgetKeys.AnnouncementHistory: the announcements in server order, asked for page by page
    /// through RequestHistoryEventHandler (the first page when the widget is shown, the next one when the list is
    /// scrolled to its end), beside the selected item's page. Selecting an unread item raises ReadEventHandler.
    /// </summary>
    public class AnnouncementHistoryWidget : Widget, IAnnouncementRequest, IAnnouncementRead
    {
        private const int PageSize = 20;
        private readonly ObservableCollection<AnnouncementContentItem> items = new ObservableCollection<AnnouncementContentItem>();
        private readonly ListBox list;
        private readonly AnnouncementContentWidget content = new AnnouncementContentWidget(null) { CanRemind = false };
        private int total = -1;
        private bool requesting;

        public event AnnouncementReuquestHistoryEventHandler RequestHistoryEventHandler;
        public event AnnouncementReadEventHandler ReadEventHandler;

        public AnnouncementHistoryWidget(ViewableModule parent_module) : base(parent_module)
        {
            list = new ListBox { ItemsSource = items, DisplayMemberPath = nameof(AnnouncementContentItem.Title), Width = 260 };
            list.SelectionChanged += List_SelectionChanged;
            list.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(List_ScrollChanged));
            var panel = new DockPanel();
            DockPanel.SetDock(list, Dock.Left);
            panel.Children.Add(list);
            panel.Children.Add(content);
            Child = panel;
        }

        public override async void StartDataFeed()
        {
            if (items.Count == 0)
            {
                await RequestNextPage();
            }
        }

        /// <summary>
        /// Asks for the page after the items held; nothing while a request runs or once the server's total is held.
        /// </summary>
        private async Task RequestNextPage()
        {
            var request = RequestHistoryEventHandler;
            if (request == null || requesting || (total >= 0 && items.Count >= total))
            {
                return;
            }
            requesting = true;
            var page = await request(items.Count, PageSize);
            requesting = false;
            if (page?.ContentItems == null)
            {
                return;
            }
            total = page.Total;
            foreach (var item in page.ContentItems)
            {
                items.Add(item);
            }
            if (list.SelectedIndex < 0 && items.Count > 0)
            {
                list.SelectedIndex = 0;
            }
        }

        private async void List_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.ExtentHeight > 0 && e.VerticalOffset + e.ViewportHeight >= e.ExtentHeight)
            {
                await RequestNextPage();
            }
        }

        private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(list.SelectedItem is AnnouncementContentItem item))
            {
                return;
            }
            content.CurrentItemId = item.ID;
            if (!item.IsRead)
            {
                item.IsRead = true;
                ReadEventHandler?.Invoke(item.ID);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            content.Dispose();
        }
    }

    /// <summary>
    /// Makes the announcement history widget; the B2B start registers it.
    /// </summary>
    public class AnnouncementHistoryModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.AnnouncementHistory;

        public override Widget CreateWidget()
        {
            return new AnnouncementHistoryWidget(this);
        }
    }
}
