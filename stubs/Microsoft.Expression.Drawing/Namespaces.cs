// Stand-in for the Blend SDK drawing libraries: namespaces that the project imports without using
// any of their types; each holds one marker so that the imports resolve.
namespace Microsoft.Expression.Drawing { internal static class NamespaceMarker { } }
namespace Microsoft.Expression.Drawing.Core { internal static class NamespaceMarker { } }
namespace Microsoft.Expression.Drawing.Graph { internal static class NamespaceMarker { } }
namespace Microsoft.Expression.Media.Effects { internal static class NamespaceMarker { } }
