// Stand-in for ICSharpCode.AvalonEdit: namespaces that the project imports without using any of
// their types; each holds one marker so that the imports resolve.
namespace ICSharpCode.AvalonEdit.Folding { internal static class NamespaceMarker { } }
namespace ICSharpCode.AvalonEdit.Utils { internal static class NamespaceMarker { } }
namespace ICSharpCode.AvalonEdit.Indentation.CSharp { internal static class NamespaceMarker { } }
