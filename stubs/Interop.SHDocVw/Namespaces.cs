// Stand-in for the Internet Explorer COM interop (SHDocVw): a namespace that the project imports without using any of its types; it
// holds one marker so that the import resolves.
namespace SHDocVw { internal static class NamespaceMarker { } }
