// Stand-in for CefSharp (the core library): namespaces that the project imports without using any
// of their types; each holds one marker so that the imports resolve.
namespace CefSharp.SchemeHandler { internal static class NamespaceMarker { } }
namespace CefSharp.Event { internal static class NamespaceMarker { } }
