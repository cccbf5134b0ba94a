/*
 * Holds the application's context in a static property, has a fixed set of singleton
 * implementations register with an interface factory, and exposes shortcuts to services reached
 * through that context. The interface shortcuts return null until WeldalioContext is set, which
 * RegisterInterfaces does as its first step.
 */
using Weldalio.Context;
using Weldalio.ContextImpl;
using Weldalio.Context.Misc;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Indicator;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    public static class WeldalioContextHelper
    {
        private static IndictorEngine _indictorEngine;

        public static IWeldalioContext WeldalioContext { get; set; }

        /// <summary>
        /// 注册程序中一些关键组件
        /// </summary>
        /// <param name="interfaceFactory"></param>
        /// <param name="weldalioContext"></param>
        public static void RegisterInterfaces(IInterfaceFactory interfaceFactory, IWeldalioContext weldalioContext)
        {
            WeldalioContext = weldalioContext;
            Singleton<ToolSetImpl>.GetInstance().RegisterInterfaces(interfaceFactory);
            Singleton<MiscHelperImpl>.GetInstance().RegisterInterface(interfaceFactory);
            Singleton<AuxiliaryFacilitiesImpl>.GetInstance().RegisterInterfaces(interfaceFactory);
            Singleton<AppBusinessImpl>.GetInstance().RegisterInterfaces(interfaceFactory);
            Singleton<UserBusinessImpl>.GetInstance().RegisterInterfaces(interfaceFactory);
            Singleton<AppCommandImpl>.GetInstance().RegisterInterfaces(interfaceFactory);

            // The six registration calls above run even when the factory is null. The resolvers
            // are lambdas, so each Singleton instance is fetched only when the factory invokes the
            // resolver.
            if (interfaceFactory != null)
            {
                interfaceFactory.AddInterfaceResolver<IUserInfo>(() => Singleton<UserInfo>.GetInstance());
                interfaceFactory.AddInterfaceResolver<ICookieManager>(() => Singleton<ContextImpl.CookieManager>.GetInstance());
                interfaceFactory.AddInterfaceResolver<IRightCenter>(() => Singleton<RightCenter>.GetInstance());
            }
        }

        /// <summary>
        /// 指标引擎
        /// </summary>
        public static IndictorEngine IndictorEngine
        {
            get
            {
                // Built lazily from whatever WeldalioContext holds at first access; reassigning the
                // context later does not rebuild the engine.
                if (_indictorEngine == null)
                {
                    _indictorEngine = new IndictorEngine(WeldalioContext);
                }
                return _indictorEngine;
            }
        }

        /// <summary>
        /// Each shortcut reads WeldalioContext on every access, so unlike IndictorEngine it follows
        /// a reassigned context, and it yields null while no context is set.
        /// </summary>
        public static IMarkManager MarkManager => WeldalioContext?.GetInterface<IMarkManager>();

        public static IStickyNoteManager StickyNoteManager => WeldalioContext?.GetInterface<IStickyNoteManager>();

        public static IDataAccessor DataAccessor => WeldalioContext?.DataAccessor;

        public static IUserInfo UserInfo => WeldalioContext?.UserInfo;
               
        public static IAppInfo AppInfo => WeldalioContext?.AppInfo;

    }
}
