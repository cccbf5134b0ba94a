// Stand-in for ChineseConverter: a namespace that the project imports without using any of its
// types; it holds one marker so that the import resolves.
namespace ChineseConverter { internal static class NamespaceMarker { } }
