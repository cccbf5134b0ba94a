// Stand-in for CefSharp.WinForms: the WinForms browser control with the members the project calls.
// No web engine runs: the control keeps its address, settings, handlers and bound objects, and
// once its window exists each address it shows raises the load events of an empty page.
using System;
using System.Windows.Forms;
using CefSharp.Internals;

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private readonly PlainBrowser browser;

        public ChromiumWebBrowser(string address)
        {
            browser = new PlainBrowser(Show);
            Address = address;
        }

        public event EventHandler IsBrowserInitializedChanged;
        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        public event EventHandler<LoadErrorEventArgs> LoadError;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler<AddressChangedEventArgs> AddressChanged;
        public event EventHandler<TitleChangedEventArgs> TitleChanged;

        public string Address { get; private set; }
        public bool IsBrowserInitialized { get; private set; }
        public bool CanGoBack => browser.CanGoBack;
        public bool CanExecuteJavascriptInMainFrame => IsBrowserInitialized && !IsDisposed;
        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();
        public IBrowserSettings BrowserSettings { get; set; } = new BrowserSettings();
        public IRequestHandler RequestHandler { get; set; }
        public ILifeSpanHandler LifeSpanHandler { get; set; }
        public IKeyboardHandler KeyboardHandler { get; set; }
        public IDownloadHandler DownloadHandler { get; set; }
        public IDialogHandler DialogHandler { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }

        public void Load(string url)
        {
            Address = url;
            if (IsBrowserInitialized)
            {
                browser.Navigate(url);
            }
        }

        public IBrowser GetBrowser() => browser;

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (!IsBrowserInitialized)
            {
                IsBrowserInitialized = true;
                IsBrowserInitializedChanged?.Invoke(this, EventArgs.Empty);
                if (!string.IsNullOrEmpty(Address))
                {
                    browser.Navigate(Address);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            browser.CloseBrowser(true);
            JavascriptObjectRepository.UnRegisterAll();
            base.Dispose(disposing);
        }

        private void Show(string url)
        {
            if (url != Address)
            {
                Address = url;
                AddressChanged?.Invoke(this, new AddressChangedEventArgs(browser, url));
            }
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(browser, true));
            FrameLoadStart?.Invoke(this, new FrameLoadStartEventArgs(browser, browser.MainFrame));
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(browser, browser.MainFrame, 200));
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(browser, false));
            TitleChanged?.Invoke(this, new TitleChangedEventArgs(url));
        }
    }
}
