using Weldalio.Sdk;
using Weldalio.Sdk.B2B;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;

namespace Product.B2B
{
    /// <summary>
    /// The widget under WidgetKeys.AnnouncementContent: one announcement's page, from the middle server's announcement
    /// link, in a browser that serves the page's Announcement calls (AnnouncementCefDispatcher finds this widget as the
    /// browser's nearest IAnnouncementSettable: whether the page offers "remind today" and for which item).
    /// </summary>
    public class AnnouncementContentWidget : Widget, IAnnouncementSettable
    {
        private readonly CefWinformBrowser browser = new CefWinformBrowser(DispatchType.Announcement) { EnableHttps = false };
        private int currentItemId;

        public AnnouncementContentWidget(ViewableModule parent_module) : base(parent_module)
        {
            Child = browser;
        }

        /// <summary>
        /// Setting an id shows that item's page: the link url followed by the id.
        /// </summary>
        public int CurrentItemId
        {
            get => currentItemId;
            set
            {
                currentItemId = value;
                browser.Url = AnnouncementUrls.LinkUrl + value;
            }
        }

        public bool CanRemind { get; set; }

        public override void Dispose()
        {
            base.Dispose();
            browser.CefDisposed();
        }
    }

    /// <summary>
    /// Makes the announcement content widget; the B2B start registers it.
    /// </summary>
    public class AnnouncementContentModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.AnnouncementContent;

        public override Widget CreateWidget()
        {
            return new AnnouncementContentWidget(this);
        }
    }
}
