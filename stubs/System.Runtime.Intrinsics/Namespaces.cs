// Stand-in for System.Runtime.Intrinsics (.NET Core only, not in .NET Framework): a namespace that the project imports without using any of its types; it
// holds one marker so that the import resolves.
namespace System.Runtime.Intrinsics.X86 { internal static class NamespaceMarker { } }
