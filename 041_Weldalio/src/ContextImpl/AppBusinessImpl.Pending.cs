using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Util;

namespace Weldalio.ContextImpl
{
    // The registrations of AppBusinessImpl.cs whose service classes are not built yet (see the README, issue 27):
    // this file stays out of the build until they are; each line moves back as its class comes in.
    partial class AppBusinessImpl
    {
        partial void RegisterPendingInterfaces(IInterfaceFactory interfaceFactory)
        {
            interfaceFactory.AddInterfaceResolver<ILimitStateManager>(() => Singleton<LimitStateManager>.GetInstance());
        }
    }
}
