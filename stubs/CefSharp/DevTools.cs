// Stand-in for CefSharp (the core library): the DevTools client members the project calls. No web
// engine runs; an override is kept on the client for the browser it was made for.
using System;
using System.Threading.Tasks;

namespace CefSharp.DevTools
{
    public sealed class DevToolsClient : IDisposable
    {
        public DevToolsClient(IBrowser browser)
        {
            Browser = browser;
            Network = new Network.NetworkClient();
        }

        public IBrowser Browser { get; }
        public Network.NetworkClient Network { get; }

        public void Dispose() { }
    }
}

namespace CefSharp.DevTools.Network
{
    public sealed class NetworkClient
    {
        public string UserAgentOverride { get; private set; }

        public Task SetUserAgentOverrideAsync(string userAgent, string acceptLanguage = null, string platform = null, object userAgentMetadata = null)
        {
            UserAgentOverride = userAgent;
            return Task.CompletedTask;
        }
    }
}

// Namespaces that the project imports without using any of their types.
namespace CefSharp.DevTools.Page { internal static class NamespaceMarker { } }
namespace CefSharp.DevTools.Console { internal static class NamespaceMarker { } }
namespace CefSharp.DevTools.CSS { internal static class NamespaceMarker { } }
namespace CefSharp.DevTools.Debugger { internal static class NamespaceMarker { } }
namespace CefSharp.DevTools.Fetch { internal static class NamespaceMarker { } }
