/*
 * Registers lazy resolvers for the context's helper tools and exposes each through an IToolSet
 * property that asks the stored factory on every read, with no caching here. RegisterInterfaces
 * must run first: it stores the factory, registers one Singleton-returning resolver per tool, and
 * registers this instance as IToolSet. The using aliases pin IIniFileHelper, JsonHelper,
 * CollectionExtension and GarvitiaBase64 to the Weldalio.Context.Tools types.
 */
using Weldalio.Context;
using Weldalio.Context.Tools;
using Weldalio.Util;
using IIniFileHelper = Weldalio.Context.Tools.IIniFileHelper;
using JsonHelper = Weldalio.Context.Tools.JsonHelper;
using CollectionExtension = Weldalio.Context.Tools.CollectionExtension;
using GarvitiaBase64 = Weldalio.Context.Tools.GarvitiaBase64;

namespace Weldalio.ContextImpl
{
    class ToolSetImpl : Singleton<ToolSetImpl>, IToolSet
    {
        public void RegisterInterfaces(IInterfaceFactory interfaceFactory)
        {
            // Stored even when null; the thirteen properties that call the factory without ?. then
            // throw NullReferenceException.
            InterfaceFactory = interfaceFactory;
            // Each lambda defers Singleton<T>.GetInstance() until the factory runs the resolver,
            // so no tool is built during registration.
            interfaceFactory?.AddInterfaceResolver<IMathTool>(() => Singleton<MathTool>.GetInstance());
            interfaceFactory?.AddInterfaceResolver<IXmlHelper>(() => Singleton<XmlHelper>.GetInstance());
            interfaceFactory?.AddInterfaceResolver<IJsonHelper>(() => Singleton<JsonHelper>.GetInstance());
            interfaceFactory?.AddInterfaceResolver<IIniFileHelper>(() => Singleton<IniFileHelper>.GetInstance());
            interfaceFactory?.AddInterfaceResolver<IFileHelper>(() => Singleton<FileHelper>.GetInstance());
            interfaceFactory?.AddInterfaceResolver<IDirectoryHelper>(() => Singleton<DirectoryHelper>.GetInstance());
            // Property names differ from type names for two tools: ISbcDbc is exposed as
            // SbcDbcTool and ICryptography as CryptographyTool.
            interfaceFactory?.AddInterfaceResolver<ISbcDbc>(() => Singleton<SbcDbc>.GetInstance());
            interfaceFactory?.AddInterfaceResolver<IMd5Helper>(() => Singleton<Md5Helper>.GetInstance());
            interfaceFactory?.AddInterfaceResolver<ICryptography>(() => Singleton<CryptographyTool>.GetInstance());
            interfaceFactory?.AddInterfaceResolver<IObjectHelper>(() => Singleton<ObjectHelper>.GetInstance());
            interfaceFactory?.AddInterfaceResolver<ICollectionExtension>(() => Singleton<CollectionExtension>.GetInstance());
            interfaceFactory?.AddInterfaceResolver<INumberHelper>(() => Singleton<NumberHelper>.GetInstance());
            interfaceFactory?.AddInterfaceResolver<IGarvitiaBase64>(() => Singleton<GarvitiaBase64>.GetInstance());
            interfaceFactory?.AddInterfaceResolver<IClipboardHelper>(() => Singleton<ClipboardHelper>.GetInstance());
            interfaceFactory?.AddInterfaceResolver<IPinYinHelper>(() => Singleton<PinYinHelper>.GetInstance());
            interfaceFactory?.AddInterfaceResolver<ILogicTreeHelper>(() => Singleton<LogicTreeHelper>.GetInstance());
            interfaceFactory?.AddInterfaceResolver<IVisualTreeHelper>(() => Singleton<VisualTreeHelper>.GetInstance());
            // Registers this object itself rather than a resolver, after all tool resolvers.
            interfaceFactory?.AddInterfaceInstance<IToolSet>(this);
        }

        /// <summary>
        /// Only assigned by RegisterInterfaces; it is private, so no other path sets it.
        /// </summary>
        IInterfaceFactory InterfaceFactory { get; set; }

        /// <summary>
        /// Reads InterfaceFactory on each access, so the property reflects whatever the factory
        /// resolves at that moment.
        /// </summary>
        public IMathTool MathTool => InterfaceFactory.GetInterface<IMathTool>();

        public IXmlHelper XmlHelper => InterfaceFactory.GetInterface<IXmlHelper>();

        public IJsonHelper JsonHelper => InterfaceFactory.GetInterface<IJsonHelper>();

        public IIniFileHelper IniFileHelper => InterfaceFactory.GetInterface<IIniFileHelper>();

        public IFileHelper FileHelper => InterfaceFactory.GetInterface<IFileHelper>();

        public IDirectoryHelper DirectoryHelper => InterfaceFactory.GetInterface<IDirectoryHelper>();

        public ISbcDbc SbcDbcTool => InterfaceFactory.GetInterface<ISbcDbc>();

        public IMd5Helper Md5Helper => InterfaceFactory.GetInterface<IMd5Helper>();

        public ICryptography CryptographyTool => InterfaceFactory.GetInterface<ICryptography>();

        public IObjectHelper ObjectHelper => InterfaceFactory.GetInterface<IObjectHelper>();

        public ICollectionExtension CollectionExtension => InterfaceFactory.GetInterface<ICollectionExtension>();
        public INumberHelper NumberHelper => InterfaceFactory.GetInterface<INumberHelper>();
        public IGarvitiaBase64 GarvitiaBase64 => InterfaceFactory.GetInterface<IGarvitiaBase64>();

        /// <summary>
        /// From here on ?. is used, so these four return null instead of throwing when no factory
        /// was stored.
        /// </summary>
        public IClipboardHelper ClipboardHelper => InterfaceFactory?.GetInterface<IClipboardHelper>();
        public IPinYinHelper PinYinHelper => InterfaceFactory?.GetInterface<IPinYinHelper>();

        public ILogicTreeHelper LogicTreeHelper => InterfaceFactory?.GetInterface<ILogicTreeHelper>();

        public IVisualTreeHelper VisualTreeHelper => InterfaceFactory?.GetInterface<IVisualTreeHelper>();
    }
}
