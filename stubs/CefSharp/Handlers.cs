// Stand-in for CefSharp (the core library): the handler interfaces, callbacks, requests, cookies,
// enums and event arguments that the project names. No web engine runs, so no handler is called
// by a page; the project's own handlers are kept and set on the controls.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace CefSharp
{
    public interface IRequestHandler { }
    public interface IResourceRequestHandler { }
    public interface ILifeSpanHandler { }
    public interface IKeyboardHandler { }
    public interface IDownloadHandler { }
    public interface IDialogHandler { }
    public interface IContextMenuHandler { }
    public interface ISchemeHandlerFactory { }
    public interface IResourceHandler { }
    public interface IResponseFilter { }
    public interface IPopupFeatures { }
    public interface IWindowInfo { }
    public interface ISslInfo { }
    public interface ISelectClientCertificateCallback { }
    public interface IAuthCallback
    {
        void Continue(string username, string password);
    }
    public interface IBrowserSettings { }

    public interface INavigationEntryVisitor : IDisposable
    {
        bool Visit(NavigationEntry entry, bool current, int index, int total);
    }

    public class NavigationEntry
    {
        public string Url { get; set; }
    }

    public interface ICallback
    {
        void Continue();
        void Cancel();
    }

    public interface IRequestCallback { }

    public interface IFileDialogCallback
    {
        void Continue(int selectedAcceptFilter, List<string> filePaths);
        void Cancel();
    }

    public interface IBeforeDownloadCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Continue(string downloadPath, bool showDialog);
    }

    public interface IDownloadItemCallback { }

    public class DownloadItem
    {
        public string SuggestedFileName { get; set; }
    }

    public interface IRequest
    {
        string Url { get; }
        string Method { get; }
        TransitionType TransitionType { get; }
        ResourceType ResourceType { get; }
        UrlRequestFlags Flags { get; }
        IPostData PostData { get; }
        string GetHeaderByName(string name);
    }

    public interface IPostData
    {
        IList<IPostDataElement> Elements { get; }
    }

    public interface IPostDataElement
    {
        byte[] Bytes { get; }
    }

    public interface IResponse
    {
        int StatusCode { get; set; }
        string StatusText { get; set; }
        string MimeType { get; set; }
        string Charset { get; set; }
        CefErrorCode ErrorCode { get; set; }
        NameValueCollection Headers { get; set; }
    }

    public class Cookie
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Domain { get; set; }
        public DateTime? Expires { get; set; }
    }

    public interface ICookieManager
    {
        Task<bool> SetCookieAsync(string url, Cookie cookie);
    }

    public enum TransitionType { }
    public enum ResourceType { }
    public enum UrlRequestFlags { }
    public enum WindowOpenDisposition { }
    public enum UrlRequestStatus { }
    public enum KeyType { Char }
    public enum CefTerminationStatus { }
    public enum CefReturnValue { Continue }
    public enum CefErrorCode { ConnectionClosed }
    [Flags] public enum CefEventFlags { ControlDown = 1 }
    public enum LogSeverity { Disable }

    public class FrameLoadStartEventArgs : EventArgs
    {
        public FrameLoadStartEventArgs(IBrowser browser, IFrame frame)
        {
            Browser = browser;
            Frame = frame;
            Url = frame.Url;
        }

        public IBrowser Browser { get; }
        public IFrame Frame { get; }
        public string Url { get; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(IBrowser browser, IFrame frame, int httpStatusCode)
        {
            Browser = browser;
            Frame = frame;
            Url = frame.Url;
            HttpStatusCode = httpStatusCode;
        }

        public IBrowser Browser { get; }
        public IFrame Frame { get; }
        public string Url { get; }
        public int HttpStatusCode { get; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(IBrowser browser, IFrame frame, CefErrorCode errorCode, string errorText, string failedUrl)
        {
            Browser = browser;
            Frame = frame;
            ErrorCode = errorCode;
            ErrorText = errorText;
            FailedUrl = failedUrl;
        }

        public IBrowser Browser { get; }
        public IFrame Frame { get; }
        public CefErrorCode ErrorCode { get; }
        public string ErrorText { get; }
        public string FailedUrl { get; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(IBrowser browser, bool isLoading)
        {
            Browser = browser;
            IsLoading = isLoading;
        }

        public IBrowser Browser { get; }
        public bool IsLoading { get; }
    }

    public class AddressChangedEventArgs : EventArgs
    {
        public AddressChangedEventArgs(IBrowser browser, string address)
        {
            Browser = browser;
            Address = address;
        }

        public IBrowser Browser { get; }
        public string Address { get; }
    }

    public class TitleChangedEventArgs : EventArgs
    {
        public TitleChangedEventArgs(string title)
        {
            Title = title;
        }

        public string Title { get; }
    }

    /// <summary>Process-wide switches read when the engine starts.</summary>
    public static class CefSharpSettings
    {
        public static bool ShutdownOnExit { get; set; } = true;
        public static bool SubprocessExitIfParentProcessClosed { get; set; }
    }
}

namespace CefSharp.Handler
{
    /// <summary>Base for a per-request handler; the project overrides what it needs.</summary>
    public class ResourceRequestHandler : IResourceRequestHandler
    {
        protected virtual void OnResourceLoadComplete(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength) { }
    }
}

namespace CefSharp.Callback
{
    public interface IResourceReadCallback
    {
        void Continue(int bytesRead);
    }

    public interface IResourceSkipCallback
    {
        void Continue(long bytesSkipped);
    }
}

namespace CefSharp.Enums
{
    public enum CefFileDialogMode { OpenMultiple, OpenFolder, Save }
    public enum CefFileDialogFlags { }
}
