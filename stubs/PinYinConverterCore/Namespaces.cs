// Stand-in for PinYinConverterCore: a namespace that the project imports without using any of its types; it
// holds one marker so that the import resolves.
namespace PinYinConverterCore { internal static class NamespaceMarker { } }
