using Weldalio.Context;
using Weldalio.ContextImpl;
using Weldalio.NanoApps;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Call RegisterInterfaces once at startup, before any GetInterface, after the product has added
    /// its own services to the factory. Running it again leaves existing registrations in place
    /// because of TryAdd.
    /// </summary>
    public class WeldalioInterfaceHelper : Singleton<WeldalioInterfaceHelper>
    {
        /// <summary>
        /// 用户应用程序接口工厂
        /// </summary>
        public IInterfaceFactory InterfaceFactory => Singleton<WeldalioInterfaceFactory>.GetInstance();
        /// <summary>
        /// 用户应用程序上下文
        /// </summary>
        public Weldalio.Context.IWeldalioContext WeldalioContext => Singleton<WeldalioContextImpl>.GetInstance();

        /// <summary>
        /// 注册应用程序层支持的所有接口
        /// </summary>
        public void RegisterInterfaces()
        {
            // 注册SDK库需要支持的接口
            WeldalioContextHelper.RegisterInterfaces(InterfaceFactory, WeldalioContext);

            //用户自定义内容助手接口初始化
            UserGeneratedContentHelper.Initialize(InterfaceFactory, WeldalioContext);
            //软件应用程序上下文初始化
            NanoContextHelper.Initialize(WeldalioContext);
        }
    }
}
