// Stand-in for the Windows Script Host COM interop (IWshRuntimeLibrary): a namespace that the project imports without using any of its types; it
// holds one marker so that the import resolves.
namespace IWshRuntimeLibrary { internal static class NamespaceMarker { } }
