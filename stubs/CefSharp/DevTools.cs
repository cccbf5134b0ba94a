// Stand-in for CefSharp (the core library): the DevTools client members the project calls. No web
// engine runs, so an override changes nothing.
using System;
using System.Threading.Tasks;

namespace CefSharp.DevTools
{
    public sealed class DevToolsClient : IDisposable
    {
        public Network.NetworkClient Network { get; } = new Network.NetworkClient();

        public void Dispose() { }
    }
}

namespace CefSharp.DevTools.Network
{
    public sealed class NetworkClient
    {
        public Task SetUserAgentOverrideAsync(string userAgent, string acceptLanguage = null, string platform = null, object userAgentMetadata = null)
            => Task.CompletedTask;
    }
}

// Namespaces that the project imports without using any of their types.
namespace CefSharp.DevTools.Page { internal static class NamespaceMarker { } }
namespace CefSharp.DevTools.Console { internal static class NamespaceMarker { } }
namespace CefSharp.DevTools.CSS { internal static class NamespaceMarker { } }
namespace CefSharp.DevTools.Debugger { internal static class NamespaceMarker { } }
namespace CefSharp.DevTools.Fetch { internal static class NamespaceMarker { } }
