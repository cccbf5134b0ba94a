using CefSharp.Wpf;
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B
{
    /// <summary>
    /// A page of the shell that shows one web address: the one the passport configuration gives
    /// for it, else the edition's own. Clicking the page's tab again refreshes it only where the
    /// edition asks for that.
    /// </summary>
    public abstract class BaseWebPage : Widget
    {
        protected readonly ChromiumWebBrowser Browser = new ChromiumWebBrowser();

        /// <summary>
        /// The name the page goes by among the web pages.
        /// </summary>
        protected abstract string WebName { get; }

        /// <summary>
        /// The passport's configuration of this page, or null.
        /// </summary>
        protected virtual IPassportWebConfig WebConfig => null;

        /// <summary>
        /// The address shown when the passport gives none.
        /// </summary>
        protected abstract string NormalWebUrl { get; }

        public string Url => string.IsNullOrEmpty(WebConfig?.WebURL) ? NormalWebUrl : WebConfig.WebURL;

        /// <summary>
        /// The address the page loads: <see cref="Url"/>, unless the edition builds its own from it
        /// (the business page adds the order client's token).
        /// </summary>
        protected virtual string WebUrl => Url;

        protected BaseWebPage()
        {
            Loaded += (sender, e) =>
            {
                if (Browser.Address == null)
                    Browser.Load(WebUrl);
            };
            Child = Browser;
        }

        /// <summary>
        /// Called when the page's tab is clicked while the page is shown: loads the page if it is
        /// not loaded yet.
        /// </summary>
        public virtual void PageClickedHandle()
        {
            if (Browser.Address == null)
                PageRefreshed();
        }

        /// <summary>
        /// Loads the page's address again.
        /// </summary>
        public void PageRefreshed()
        {
            Browser.Load(WebUrl);
        }
    }

    /// <summary>
    /// The page shown for a web page the edition enables without giving its address.
    /// </summary>
    public class ErrorWebPage : BaseWebPage
    {
        protected override string WebName => nameof(ErrorWebPage);

        protected override string NormalWebUrl => "about:blank";
    }
}
