using Weldalio.Sdk;
using Weldalio.Sdk.Trade;
using Weldalio.Sdk.TradeProtocol;
using Weldalio.Util;

namespace Weldalio.Context
{
    namespace Misc
    {
        // The registrations of miscHelperImpl.cs whose service classes are not built yet (see the
        // README, issue 27): this file stays out of the build until they are; each line moves back
        // as its class comes in.
        partial class MiscHelperImpl
        {
            partial void RegisterPendingInterfaces(IInterfaceFactory interfaceFactory)
            {
                interfaceFactory?.AddInterfaceResolver<IHelpers>(() => { return Singleton<Helpers>.GetInstance(); });
            }
        }
    }
}
