// Stand-in for CefSharp (the core library): the browser, frame and script-binding members that the
// project calls. No web engine runs: a load shows an empty page, scripts are not run, and no page
// calls the bound .NET objects.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CefSharp.JavascriptBinding;

namespace CefSharp
{
    /// <summary>What every browser control offers (WPF, hosted-window and WinForms).</summary>
    public interface IWebBrowser : IDisposable
    {
        string Address { get; }
        bool IsBrowserInitialized { get; }
        bool IsDisposed { get; }
        bool CanExecuteJavascriptInMainFrame { get; }
        IJavascriptObjectRepository JavascriptObjectRepository { get; }
        void Load(string url);
        IBrowser GetBrowser();
    }

    public interface IBrowser
    {
        int Identifier { get; }
        IFrame MainFrame { get; }
        bool IsDisposed { get; }
        bool CanGoBack { get; }
        void GoBack();
        void Reload(bool ignoreCache = false);
        void CloseBrowser(bool forceClose);
        IBrowserHost GetHost();
    }

    public interface IBrowserHost
    {
        void ShowDevTools();
        void GetNavigationEntries(INavigationEntryVisitor visitor, bool currentOnly);
    }

    public interface IFrame
    {
        string Url { get; }
        bool IsMain { get; }
        bool IsValid { get; }
        void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1);
        Task<JavascriptResponse> EvaluateScriptAsync(string script, string scriptUrl = "about:blank", int startLine = 1, TimeSpan? timeout = null);
    }

    /// <summary>A JavaScript function handed to .NET; without an engine nothing hands one in.</summary>
    public interface IJavascriptCallback : IDisposable
    {
        bool IsDisposed { get; }
        bool CanExecute { get; }
        Task<JavascriptResponse> ExecuteAsync(params object[] parms);
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public object Result { get; set; }
    }

    public class BindingOptions { }

    /// <summary>The .NET objects a page may call, by name.</summary>
    public interface IJavascriptObjectRepository
    {
        JavascriptBindingSettings Settings { get; }
        IJavascriptNameConverter NameConverter { get; set; }
        void Register(string name, object objectToBind, BindingOptions options = null);
        void UnRegisterAll();
    }

    public class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        private readonly Dictionary<string, object> objects = new Dictionary<string, object>();

        public JavascriptBindingSettings Settings { get; } = new JavascriptBindingSettings();
        public IJavascriptNameConverter NameConverter { get; set; }

        public void Register(string name, object objectToBind, BindingOptions options = null)
        {
            if (objects.ContainsKey(name))
            {
                throw new ArgumentException("Object already bound: " + name, nameof(name));
            }
            objects.Add(name, objectToBind);
        }

        public void UnRegisterAll() => objects.Clear();
    }

    /// <summary>Calls made on any browser control or browser.</summary>
    public static class WebBrowserExtensions
    {
        public static void ExecuteScriptAsync(this IWebBrowser browser, string script) => browser.GetMainFrame().ExecuteJavaScriptAsync(script);

        public static void ExecuteScriptAsyncWhenPageLoaded(this IWebBrowser browser, string script, bool oneTime = true) => browser.ExecuteScriptAsync(script);

        public static IFrame GetMainFrame(this IWebBrowser browser) => browser.GetBrowser().MainFrame;

        public static Task<string> GetSourceAsync(this IWebBrowser browser) => Task.FromResult((browser.GetMainFrame() as Internals.PlainFrame)?.Source ?? "");

        public static void LoadHtml(this IWebBrowser browser, string html) => browser.Load(Internals.PlainFrame.HtmlAddress(html));

        public static void Reload(this IWebBrowser browser, bool ignoreCache = false) => browser.GetBrowser().Reload(ignoreCache);

        public static void ShowDevTools(this IBrowser browser) => browser.GetHost().ShowDevTools();

        public static DevTools.DevToolsClient GetDevToolsClient(this IWebBrowser browser) => new DevTools.DevToolsClient();
    }
}

namespace CefSharp.JavascriptBinding
{
    public class JavascriptBindingSettings
    {
        public bool LegacyBindingEnabled { get; set; }
    }

    public interface IJavascriptNameConverter { }
}

namespace CefSharp.Internals
{
    /// <summary>
    /// The engine-less browser behind each stand-in control: it keeps the address history and the
    /// page's source, and hands each shown address to its control, which raises the load events.
    /// </summary>
    public sealed class PlainBrowser : IBrowser, IBrowserHost
    {
        private static int lastIdentifier;
        private readonly List<string> history = new List<string>();
        private readonly Action<string> show;
        private int current = -1;

        public PlainBrowser(Action<string> show)
        {
            this.show = show;
            Identifier = System.Threading.Interlocked.Increment(ref lastIdentifier);
            Frame = new PlainFrame();
        }

        public int Identifier { get; }
        public PlainFrame Frame { get; }
        public IFrame MainFrame => Frame;
        public bool IsDisposed { get; private set; }
        public bool CanGoBack => current > 0;

        /// <summary>Adds the address to the history (dropping what lay ahead) and shows it.</summary>
        public void Navigate(string url)
        {
            history.RemoveRange(current + 1, history.Count - current - 1);
            history.Add(url);
            current++;
            Show();
        }

        public void GoBack()
        {
            if (CanGoBack)
            {
                current--;
                Show();
            }
        }

        public void Reload(bool ignoreCache = false)
        {
            if (current >= 0)
            {
                Show();
            }
        }

        public void CloseBrowser(bool forceClose)
        {
            IsDisposed = true;
            Frame.IsValid = false;
        }

        public IBrowserHost GetHost() => this;

        public void ShowDevTools() { }

        public void GetNavigationEntries(INavigationEntryVisitor visitor, bool currentOnly)
        {
            int first = currentOnly ? current : 0, last = currentOnly ? current : history.Count - 1;
            for (int i = first; i >= 0 && i <= last; i++)
            {
                var entry = new NavigationEntry { Url = history[i] };
                if (!visitor.Visit(entry, i == current, i, history.Count))
                {
                    break;
                }
            }
        }

        private void Show()
        {
            if (IsDisposed)
            {
                return;
            }
            Frame.Show(history[current]);
            show(history[current]);
        }
    }

    /// <summary>The main frame: its address and, for loaded HTML, its source. Scripts are not run.</summary>
    public sealed class PlainFrame : IFrame
    {
        private const string HtmlPrefix = "data:text/html;base64,";

        public string Url { get; private set; } = "";
        public string Source { get; private set; } = "";
        public bool IsMain => true;
        public bool IsValid { get; internal set; } = true;

        public static string HtmlAddress(string html) => HtmlPrefix + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(html));

        internal void Show(string url)
        {
            Url = url;
            Source = url.StartsWith(HtmlPrefix, StringComparison.Ordinal)
                ? System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(url.Substring(HtmlPrefix.Length)))
                : "<html><head></head><body></body></html>";
        }

        public void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1) { }

        public Task<JavascriptResponse> EvaluateScriptAsync(string script, string scriptUrl = "about:blank", int startLine = 1, TimeSpan? timeout = null)
            => Task.FromResult(new JavascriptResponse { Success = false, Message = "No script engine runs in this build." });
    }
}
