// The native objects that the condition-order adapter holds pointers to: the Kingstar API object
// (KingstarAPI.CKSCosApi, in the native library) and the wrapper's own native callback object
// (Native.CCosSpi). Managed code only keeps their addresses, so they are declared opaque.
namespace KingstarAPI
{
    public struct CKSCosApi { }
}

namespace Native
{
    public struct CCosSpi { }
}
