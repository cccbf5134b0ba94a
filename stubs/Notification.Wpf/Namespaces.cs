// Stand-in for Notification.Wpf: a namespace that the project imports without using any of its types; it
// holds one marker so that the import resolves.
namespace Notification.Wpf { internal static class NamespaceMarker { } }
