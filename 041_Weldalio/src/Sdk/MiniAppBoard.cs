using System.Collections.Generic;
using System.Windows.Controls;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The mini-app board, the content of the mini-app window: one page per app type, each a web
    /// page, made on the type's first show and brought forward after. A page opens the address it
    /// is given, else the one kept in the mini-app settings under the type's name (MiniAppManager.AddressOf); the
    /// data the caller hands on is kept as the page's user data for its scripts.
    /// </summary>
    public class MiniAppBoard : UserControl
    {
        private readonly WeldalioTabControl tabs = new WeldalioTabControl();
        private readonly Dictionary<MinAppType, TabItem> pages = new Dictionary<MinAppType, TabItem>();
        private readonly Dictionary<MinAppType, string> addresses = new Dictionary<MinAppType, string>();

        public MiniAppBoard()
        {
            Content = tabs;
        }

        public void ShowApp(MinAppType type, string data, string url)
        {
            if (!pages.TryGetValue(type, out var page))
            {
                page = new TabItem { Header = type.ToString(), Content = new CefWinformBrowser(DispatchType.JsObj) };
                pages.Add(type, page);
                tabs.AddItem(page);
            }
            var browser = (CefWinformBrowser)page.Content;
            browser.user_data = data;
            var address = MiniAppManager.instance.AddressOf(type, url);
            if (address != null && (!addresses.TryGetValue(type, out var shown) || shown != address))
            {
                addresses[type] = address;
                browser.Url = address;
            }
            tabs.SelectedItem = page;
        }
    }
}
