// Stand-in for the System.IO.Enumeration namespace (.NET Core only, not in .NET Framework): a namespace that the project imports without using any of its types; it
// holds one marker so that the import resolves.
namespace System.IO.Enumeration { internal static class NamespaceMarker { } }
