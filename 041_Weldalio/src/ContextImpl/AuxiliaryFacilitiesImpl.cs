/*
 * Wires the auxiliary services into an interface factory and then serves them through properties.
 * RegisterInterfaces stores the factory and has DisplaySchemeManagerImpl register its converters.
 * It then adds lazy resolvers for the timer, APM, Bratenor, service status, trace id, HTTP,
 * content security and cloud storage services, and finally registers this object as
 * IAuxiliaryFacilities. Every property except DisplaySchemeManager asks the stored factory on each
 * access, so RegisterInterfaces must run before those properties are read.
 */
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using WeldalioBratenor = Weldalio.Context.WeldalioBratenor;
using Weldalio.Sdk.ContentSecurity;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;

namespace Weldalio.ContextImpl
{
    partial class AuxiliaryFacilitiesImpl : Singleton<AuxiliaryFacilitiesImpl>, IAuxiliaryFacilities
    {

        internal void RegisterInterfaces(IInterfaceFactory interfaceFactory)
        {
            InterfaceFactory = interfaceFactory;

            // The display scheme converters are registered before this object's own resolvers, and
            // DisplaySchemeManagerImpl keeps its own reference to the same factory.
            Singleton<DisplaySchemeManagerImpl>.GetInstance().RegisterInterfaces(interfaceFactory);
            interfaceFactory.AddInterfaceResolver<IGlobalTimer>(() => Core.GlobalTimers.Instance);
            interfaceFactory.AddInterfaceResolver<IApmCenter>(() => Singleton<ApmCenter>.GetInstance());
            interfaceFactory.AddInterfaceResolver<IWeldalioBratenor>(() => Singleton<WeldalioBratenor>.GetInstance());
            interfaceFactory.AddInterfaceResolver<IServiceStatusCenter>(() => Singleton<ServiceStatusCenter>.GetInstance());
            if (interfaceFactory != null)
                interfaceFactory.AddInterfaceResolver<ITraceIDControl>(() => Sdk.TraceIDControl.Instance);
            if (interfaceFactory != null)
                interfaceFactory.AddInterfaceResolver<IWeldalioHttp>(() => Util.Singleton<WeldalioHttp>.GetInstance());
            interfaceFactory.AddInterfaceResolver<IContentSecurityChecker>(() => Singleton<ContentSecurityChecker>.GetInstance());
            interfaceFactory.AddInterfaceResolver<ICloudStorage>(() => Singleton<CloudStorage>.GetInstance());

            // Added last, as an instance rather than a resolver, so the factory hands out this
            // same singleton for IAuxiliaryFacilities.
            interfaceFactory.AddInterfaceInstance<IAuxiliaryFacilities>(this);
        }

        IInterfaceFactory InterfaceFactory { get; set; }

        public IDisplaySchemeManager DisplaySchemeManager
        {
            // Bypasses the factory and returns the singleton directly, so it works even before
            // RegisterInterfaces has stored a factory.
            get { return Singleton<DisplaySchemeManagerImpl>.GetInstance(); }
        }
        public IGlobalTimer GlobalTimer
        {
            get { return InterfaceFactory.GetInterface<IGlobalTimer>(); }
        }
        public IServiceStatusCenter ServiceStatusCenter
        {
            get { return InterfaceFactory.GetInterface<IServiceStatusCenter>(); }
        }
        public ICloudStorage CloudStorage
        {
            get { return InterfaceFactory.GetInterface<ICloudStorage>(); }
        }
        public IApmCenter ApmCenter
        {
            get { return InterfaceFactory.GetInterface<IApmCenter>(); }
        }
        public IWeldalioBratenor WeldalioBratenor
        {
            get { return InterfaceFactory.GetInterface<IWeldalioBratenor>(); }
        }
        public ILogger Logger
        {
            get { return InterfaceFactory.GetInterface<ILogger>(); }
        }
        public IContentSecurityChecker ContentSecurityChecker
        {
            get { return InterfaceFactory.GetInterface<IContentSecurityChecker>(); }
        }
        public ITraceIDControl TraceIDControl
        {
            // The null-conditional makes this getter and WeldalioHttp return null instead of
            // throwing when no factory has been stored; the other factory-backed getters
            // dereference the factory directly.
            get { return InterfaceFactory?.GetInterface<ITraceIDControl>(); }
        }
        public IWeldalioHttp WeldalioHttp
        {
            get { return InterfaceFactory?.GetInterface<IWeldalioHttp>(); }
        }
    }
}
