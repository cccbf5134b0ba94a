/*
 * Serves the application's command objects as IAppCommand properties resolved through an
 * IInterfaceFactory. RegisterInterfaces stores the factory and registers only this object, as
 * IAppCommand. It adds no resolver for any command interface, so each property returns only what
 * the factory holds for that interface when it is read.
 */
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Util;

namespace Weldalio.ContextImpl
{
    /// <summary>
    /// 命令对象工厂
    /// </summary>
    class AppCommandImpl : Singleton<AppCommandImpl>, IAppCommand
    {
        /// <summary>
        /// Must run before any command property is read, because every getter resolves through the
        /// factory stored here.
        /// </summary>
        public void RegisterInterfaces(IInterfaceFactory interfaceFactory)
        {
            InterfaceFactory = interfaceFactory;

            // Registered as an instance, so the factory hands out this same object for
            // IAppCommand.
            interfaceFactory.AddInterfaceInstance<IAppCommand>(this);
        }

        /// <summary>
        /// Null until RegisterInterfaces runs, and reading any command property before then throws
        /// NullReferenceException.
        /// </summary>
        private IInterfaceFactory InterfaceFactory { get; set; }

        /// <summary>
        /// 登录命令
        /// </summary>
        public ILoginCommand LoginCommand => InterfaceFactory.GetInterface<ILoginCommand>();

        /// <summary>
        /// 页面命令
        /// </summary>
        public IPageCommand PageCommand => InterfaceFactory.GetInterface<IPageCommand>();

        /// <summary>
        /// 版本命令
        /// </summary>
        public IVersionCommand VersionCommand => InterfaceFactory.GetInterface<IVersionCommand>();

        /// <summary>
        /// 系统设置命令
        /// </summary>
        public ISystemSettingCommand SystemSettingCommand => InterfaceFactory.GetInterface<ISystemSettingCommand>();

        /// <summary>
        /// 技术支持命令
        /// </summary>
        public ISupportCommand SupportCommand => InterfaceFactory.GetInterface<ISupportCommand>();

        /// <summary>
        /// 左侧边栏命令
        /// </summary>
        public ILeftSideBarCommand LeftBarCommand => InterfaceFactory.GetInterface<ILeftSideBarCommand>();

        /// <summary>
        /// 功能模块(市场、大众、vip、多股诊股)命令
        /// </summary>
        public IFunctionCommand FunctionCommand => InterfaceFactory.GetInterface<IFunctionCommand>();

        /// <summary>
        /// 插件命令
        /// </summary>
        public IPluginCommand PluginCommand => InterfaceFactory.GetInterface<IPluginCommand>();
    }
}
