// Stand-in for CefSharp.Wpf.HwndHost: the hosted-window WPF browser control. No web engine runs;
// it shares the engine-less behaviour of the CefSharp.Wpf stand-in.
using System;
using System.Windows;

namespace CefSharp.Wpf.HwndHost
{
    public class ChromiumWebBrowser : Internals.PlainBrowserControl
    {
        public ChromiumWebBrowser() : this(null) { }

        public ChromiumWebBrowser(string initialAddress) : base(initialAddress) { }

        public event EventHandler IsBrowserInitializedChanged;

        protected override void OnIsBrowserInitializedChanged(DependencyPropertyChangedEventArgs e) => IsBrowserInitializedChanged?.Invoke(this, EventArgs.Empty);
    }
}
