// Stand-in for CS-Script (CSScriptLibrary): a namespace that the project imports without using any of its types; it
// holds one marker so that the import resolves.
namespace CSScriptLibrary { internal static class NamespaceMarker { } }
