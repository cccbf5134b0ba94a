// Stand-in for the WPF Toolkit charting library: namespaces that the project imports without using
// any of their types; each holds one marker so that the imports resolve.
namespace System.Windows.Controls.DataVisualization { internal static class NamespaceMarker { } }
namespace System.Windows.Controls.DataVisualization.Charting { internal static class NamespaceMarker { } }
