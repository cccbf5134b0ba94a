using Weldalio.Context;
using Weldalio.Context.DisplayScheme;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;

namespace Weldalio.ContextImpl
{
    // The registrations of DisplaySchemeManagerImpl.cs whose service classes are not built yet (see the README, issue 27):
    // this file stays out of the build until they are; each line moves back as its class comes in.
    partial class DisplaySchemeManagerImpl
    {
        partial void RegisterPendingInterfaces(IInterfaceFactory interfaceFactory)
        {
        }
    }
}
