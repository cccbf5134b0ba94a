// Stand-in for Microsoft.Practices.Composite: a namespace that the project imports without using
// any of its types; it holds one marker so that the import resolves.
namespace Microsoft.Practices.Composite.Events { internal static class NamespaceMarker { } }
