/*
 * Registers the display-scheme converters with an interface factory and exposes them through
 * properties that resolve from that factory on each access. RegisterInterfaces stores the factory
 * and adds resolvers for the number, axis scale, field text and color key converters. It then
 * registers this object as IDisplaySchemeManager. AuxiliaryFacilitiesImpl.RegisterInterfaces calls
 * it, and the getters need it to have run first.
 */
using Weldalio.Context;
using Weldalio.Context.DisplayScheme;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Util;

namespace Weldalio.ContextImpl
{
    class DisplaySchemeManagerImpl : Singleton<DisplaySchemeManagerImpl>, IDisplaySchemeManager
    {
        internal void RegisterInterfaces(IInterfaceFactory interfaceFactory)
        {
            InterfaceFactory = interfaceFactory;
            interfaceFactory.AddInterfaceResolver<INumberConverter>(() => Singleton<NumberConverter>.GetInstance());
            interfaceFactory.AddInterfaceResolver<IAxisScaleAdapter>(() => Singleton<AxisScaleAdapter>.GetInstance());
            interfaceFactory.AddInterfaceResolver<IFieldTextConverter>(() => Singleton<FieldTextConverter>.GetInstance());
            interfaceFactory.AddInterfaceResolver<IColorKeyConverter>(() => Singleton<Sdk.ModuleModel.ColorConvert>.GetInstance());

            // Registered as an instance, so lookups of IDisplaySchemeManager return this same
            // singleton.
            interfaceFactory.AddInterfaceInstance<IDisplaySchemeManager>(this);
        }

        IInterfaceFactory InterfaceFactory { get; set; }

        public IColorKeyConverter ColorKeyConverter
        {
            get { return InterfaceFactory.GetInterface<IColorKeyConverter>(); }
        }
        public IFieldTextConverter FieldTextConverter
        {
            get { return InterfaceFactory.GetInterface<IFieldTextConverter>(); }
        }
        public INumberConverter NumberConverter
        {
            get { return InterfaceFactory.GetInterface<INumberConverter>(); }
        }
        public IAxisScaleAdapter AxisScaleAdapter
        {
            get { return InterfaceFactory.GetInterface<IAxisScaleAdapter>(); }
        }
    }
}
