using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using WeldalioBratenor = Weldalio.Context.WeldalioBratenor;
using Weldalio.Sdk.ContentSecurity;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;

namespace Weldalio.ContextImpl
{
    // The registrations of AuxiliaryFacilitiesImpl.cs whose service classes are not built yet (see the README, issue 27):
    // this file stays out of the build until they are; each line moves back as its class comes in.
    partial class AuxiliaryFacilitiesImpl
    {
        partial void RegisterPendingInterfaces(IInterfaceFactory interfaceFactory)
        {
            interfaceFactory.AddInterfaceResolver<ICloudStorage>(() => Singleton<CloudStorage>.GetInstance());
        }
    }
}
