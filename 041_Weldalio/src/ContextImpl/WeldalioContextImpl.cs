/*
 * Exposes the application's service interfaces as properties of one shared context. Every property
 * except DataAccessor looks its service up through GetInterface, which forwards to the shared
 * WeldalioInterfaceFactory, so a property returns whatever has been registered there for that
 * interface type. DataAccessor instead comes straight from the core data center.
 */
using Weldalio.Context;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Util;

namespace Weldalio.ContextImpl
{
    public class WeldalioContextImpl : Singleton<WeldalioContextImpl>,IWeldalioContext
    {
        private IInterfaceFactory interfaceFactory => Singleton<WeldalioInterfaceFactory>.GetInstance();

        /// <summary>
        /// Each getter resolves again on every access and keeps nothing, so whether repeated reads
        /// give the same object depends on how the type was registered with the factory.
        /// </summary>
        public IAppInfo AppInfo => GetInterface<IAppInfo>();
        /// <summary>
        /// 单例协议服务
        /// </summary>
        public IAppCommand AppCommand => GetInterface<IAppCommand>();
        /// <summary>
        /// 配置读取器对象
        /// </summary>
        public IDataAccessor DataAccessor => Weldalio.Core.DataCenter.DataAccessor;
        /// <summary>
        /// 辅助工具集
        /// </summary>
        public IAuxiliaryFacilities AuxiliaryFacilities => GetInterface<IAuxiliaryFacilities>();
        /// <summary>
        /// 工具集
        /// </summary>
        public IToolSet ToolSet => GetInterface<IToolSet>();
        /// <summary>
        /// 业务特有集
        /// </summary>
        public IAppBusiness AppBusiness => GetInterface<IAppBusiness>();
        /// <summary>
        /// 用户信息集
        /// </summary>
        public IUserInfo UserInfo => GetInterface<IUserInfo>();
        /// <summary>
        /// 权限中心
        /// </summary>
        public IRightCenter RightCenter => GetInterface<IRightCenter>();
        /// <summary>
        /// Cookie 管理器
        /// </summary>
        public ICookieManager CookieManager => GetInterface<ICookieManager>();
        /// <summary>
        /// 用户业务
        /// </summary>
        public IUserBusiness UserBusiness => GetInterface<IUserBusiness>();
        /// <summary>
        /// 辅助类
        /// </summary>
        public Weldalio.Context.Misc.IMiscHelper MiscHelper => GetInterface<Weldalio.Context.Misc.IMiscHelper>();
        /// <summary>
        /// 获取客户端支持的接口
        /// </summary>
        /// <typeparam name="T">请求接口的类型</typeparam>
        /// <returns>所请求接口的实例</returns>
        public T GetInterface<T>() where T : IWeldalioInterface
        {
            // When nothing is registered for T this gives the type's default, which is null for an
            // interface, so these properties can be null before registration has run.
            return interfaceFactory.GetInterface<T>();
        }
    }

}
