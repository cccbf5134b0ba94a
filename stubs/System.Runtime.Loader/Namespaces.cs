// Stand-in for System.Runtime.Loader (.NET Core only, not in .NET Framework): a namespace that the project imports without using any of its types; it
// holds one marker so that the import resolves.
namespace System.Runtime.Loader { internal static class NamespaceMarker { } }
