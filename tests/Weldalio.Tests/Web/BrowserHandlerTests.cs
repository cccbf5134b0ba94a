using System;
using System.Collections.Generic;
using System.Reflection;
using CefSharp;
using Weldalio.CompositeControl.WebIntegration;
using Xunit;

namespace Weldalio.Tests.Web
{
    /// <summary>
    /// 016's request and life-span handlers hand a page's navigations and pop-ups back to the browser
    /// control that owns them (any IBrowserNavigationHost: the WPF or the WinForms browser).
    /// </summary>
    public class BrowserHandlerTests
    {
        private static readonly Assembly Lib = typeof(IBrowserNavigationHost).Assembly;

        private sealed class Host : IBrowserNavigationHost
        {
            public bool Deal = true;
            public List<string> Asked = new List<string>();
            public List<string> Opened = new List<string>();

            public bool Before_Navigate2_deal(ref object params2)
            {
                Asked.Add((string)params2);
                return Deal;
            }

            public void on_new_window(ref IWebBrowser disp, string url) => Opened.Add(url);
        }

        private sealed class Browser : IWebBrowser
        {
            public bool Initialized;
            public string Address => "";
            public bool IsBrowserInitialized => Initialized;
            public bool IsDisposed => false;
            public bool CanExecuteJavascriptInMainFrame => false;
            public IJavascriptObjectRepository JavascriptObjectRepository => null;
            public void Load(string url) { }
            public IBrowser GetBrowser() => null;
            public void Dispose() { }
        }

        private sealed class Request : IRequest
        {
            public string Url { get; set; }
            public string Method => "GET";
            public TransitionType TransitionType => default;
            public ResourceType ResourceType => default;
            public UrlRequestFlags Flags => default;
            public IPostData PostData => null;
            public string GetHeaderByName(string name) => null;
        }

        private static object Make(string name, Host host) =>
            Activator.CreateInstance(Lib.GetType("Weldalio.CompositeControl.WebIntegration." + name, true), host);

        private static bool Browse(object handler, Browser browser, string url) =>
            (bool)handler.GetType().GetMethod("OnBeforeBrowse").Invoke(handler, new object[] { browser, null, null, new Request { Url = url }, true, false });

        [Fact]
        public void Navigation_is_cancelled_only_when_the_host_deals_with_the_address()
        {
            var host = new Host();
            object handler = Make("RequestHandler", host);
            var browser = new Browser();

            Assert.False(Browse(handler, browser, "hxa://garvitia.exe 'opt=13&param=600000'"));
            Assert.Empty(host.Asked);

            browser.Initialized = true;
            Assert.False(Browse(handler, browser, "https://example.test/a"));
            host.Deal = false;
            Assert.True(Browse(handler, browser, "hxa://garvitia.exe 'opt=13&param=600000'"));
            Assert.Equal(new[] { "https://example.test/a", "hxa://garvitia.exe 'opt=13&param=600000'" }, host.Asked);
        }

        [Fact]
        public void Popup_opens_through_the_host_instead_of_the_engine()
        {
            var host = new Host();
            object handler = Make("LifeSpanHandler", host);
            var args = new object[] { null, null, null, "https://example.test/popup", "", default(WindowOpenDisposition), true, null, null, null, false, null };

            Assert.True((bool)handler.GetType().GetMethod("OnBeforePopup").Invoke(handler, args));
            Assert.Equal(new[] { "https://example.test/popup" }, host.Opened);
            Assert.Null(args[11]);
        }
    }
}
