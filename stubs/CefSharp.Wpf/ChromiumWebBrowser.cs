// Stand-in for CefSharp.Wpf: what the WPF browser controls (this one and the hosted-window one of
// CefSharp.Wpf.HwndHost) offer the project. No web engine runs: a control keeps its address,
// settings, handlers and bound objects, and once it is loaded each address it shows raises the
// load events of an empty page.
using System;
using System.Windows;
using System.Windows.Controls;
using CefSharp.Internals;

namespace CefSharp.Wpf.Internals
{
    public abstract class PlainBrowserControl : ContentControl, IWebBrowser
    {
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(
            nameof(Address), typeof(string), typeof(PlainBrowserControl), new PropertyMetadata(null));

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title), typeof(string), typeof(PlainBrowserControl),
            new PropertyMetadata(null, (d, e) => ((PlainBrowserControl)d).TitleChanged?.Invoke(d, e)));

        public static readonly DependencyProperty IsBrowserInitializedProperty = DependencyProperty.Register(
            nameof(IsBrowserInitialized), typeof(bool), typeof(PlainBrowserControl),
            new PropertyMetadata(false, (d, e) => ((PlainBrowserControl)d).OnIsBrowserInitializedChanged(e)));

        private readonly PlainBrowser browser;

        protected PlainBrowserControl(string initialAddress)
        {
            browser = new PlainBrowser(Show);
            Address = initialAddress;
            Loaded += (s, e) => InitializeBrowser();
        }

        public event DependencyPropertyChangedEventHandler TitleChanged;
        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public string Address
        {
            get => (string)GetValue(AddressProperty);
            private set => SetValue(AddressProperty, value);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            private set => SetValue(TitleProperty, value);
        }

        public bool IsBrowserInitialized
        {
            get => (bool)GetValue(IsBrowserInitializedProperty);
            private set => SetValue(IsBrowserInitializedProperty, value);
        }

        public bool IsDisposed { get; private set; }
        public bool CanExecuteJavascriptInMainFrame => IsBrowserInitialized && !IsDisposed;
        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();
        public IRequestHandler RequestHandler { get; set; }
        public ILifeSpanHandler LifeSpanHandler { get; set; }
        public IKeyboardHandler KeyboardHandler { get; set; }
        public IDownloadHandler DownloadHandler { get; set; }

        protected abstract void OnIsBrowserInitializedChanged(DependencyPropertyChangedEventArgs e);

        public void Load(string url)
        {
            Address = url;
            if (IsBrowserInitialized)
            {
                browser.Navigate(url);
            }
        }

        public IBrowser GetBrowser() => browser;

        public void Dispose()
        {
            if (!IsDisposed)
            {
                IsDisposed = true;
                browser.CloseBrowser(true);
                JavascriptObjectRepository.UnRegisterAll();
            }
        }

        private void InitializeBrowser()
        {
            if (IsBrowserInitialized || IsDisposed)
            {
                return;
            }
            IsBrowserInitialized = true;
            if (!string.IsNullOrEmpty(Address))
            {
                browser.Navigate(Address);
            }
        }

        private void Show(string url)
        {
            Address = url;
            FrameLoadStart?.Invoke(this, new FrameLoadStartEventArgs(browser, browser.MainFrame));
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(browser, browser.MainFrame, 200));
            Title = url;
        }
    }
}

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : Internals.PlainBrowserControl
    {
        public ChromiumWebBrowser() : this(null) { }

        public ChromiumWebBrowser(string initialAddress) : base(initialAddress) { }

        public event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged;

        protected override void OnIsBrowserInitializedChanged(DependencyPropertyChangedEventArgs e) => IsBrowserInitializedChanged?.Invoke(this, e);
    }
}

// Namespaces that the project imports without using any of their types.
namespace CefSharp.Wpf.Rendering { internal static class NamespaceMarker { } }
namespace CefSharp.Wpf.Experimental { internal static class NamespaceMarker { } }
