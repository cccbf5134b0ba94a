/*
 * Registers resolvers for the application's business managers in an IInterfaceFactory, then serves
 * them back as IAppBusiness properties. RegisterInterfaces stores the factory, adds one resolver
 * per manager interface that returns a singleton instance, and registers this object itself as
 * IAppBusiness. Each property getter asks the stored factory again on every read instead of
 * caching the result. RegisterInterfaces must run before any property is read. Until then
 * InterfaceFactory is null, and any getter throws NullReferenceException.
 */
using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Util;

namespace Weldalio.ContextImpl
{
    /// <summary>
    /// 功能接口对象工厂
    /// </summary>
    partial class AppBusinessImpl : Singleton<AppBusinessImpl>, IAppBusiness
    {
        public void RegisterInterfaces(IInterfaceFactory interfaceFactory)
        {
            // The factory is kept so the getters can resolve through it. A second call replaces it
            // with the new factory.
            InterfaceFactory = interfaceFactory;

            // No manager is created here. Each lambda calls GetInstance only when the factory
            // invokes it, so registration order does not decide construction order.
            interfaceFactory.AddInterfaceResolver<IMarketTimeManager>(() => Singleton<MarketTimeManager>.GetInstance());
            interfaceFactory.AddInterfaceResolver<IBlockManager>(() => Singleton<BlockManager>.GetInstance());
            interfaceFactory.AddInterfaceResolver<IConceptManager>(() => Singleton<ConceptManager>.GetInstance());
            interfaceFactory.AddInterfaceResolver<IIndustryManager>(() => Singleton<IndustryManager>.GetInstance());
            interfaceFactory.AddInterfaceResolver<IRegionIndexManager>(() => Singleton<RegionIndexManager>.GetInstance());
            interfaceFactory.AddInterfaceResolver<IJalsavanIndexManager>(() => Singleton<JalsavanIndexManager>.GetInstance());
            interfaceFactory.AddInterfaceResolver<IWindDirectionManager>(() => Singleton<WindDirectionManager>.GetInstance());
            // This resolver and the ones for IStockStatusQueryService and IRecentSecurityTracker
            // call GetInstance on the type itself instead of going through Singleton<>.
            interfaceFactory.AddInterfaceResolver<IRecentFocusSecurities>(() => RecentFocusSecurities.GetInstance());
            interfaceFactory.AddInterfaceResolver<IRelatedSecurityManager>(() => Singleton<RelatedSecurityManager>.GetInstance());
            interfaceFactory.AddInterfaceResolver<IStockQuery>(() => Singleton<StockQuery>.GetInstance());
            interfaceFactory.AddInterfaceResolver<ISecurityBelongTo>(() => Singleton<SecurityBelongTo>.GetInstance());           
            interfaceFactory.AddInterfaceResolver<IMultiStock>(() => Singleton<MultiStock>.GetInstance());
            // IStockStatusQueryService resolves to StockQueryService, a different type from the
            // StockQuery behind IStockQuery.
            interfaceFactory.AddInterfaceResolver<IStockStatusQueryService>(() => StockQueryService.GetInstance());
            interfaceFactory.AddInterfaceResolver<IClientContextManager>(() => Singleton<ClientContextManager>.GetInstance());
            interfaceFactory.AddInterfaceResolver<IClawManager>(() => Singleton<ClawManager>.GetInstance());
            interfaceFactory.AddInterfaceResolver<IRecentSecurityTracker>(() => RecentSecurityTracker.GetInstance());
            interfaceFactory.AddInterfaceResolver<ILimitStateManager>(() => Singleton<LimitStateManager>.GetInstance());

            // Registered as an instance rather than a resolver, so the factory hands out this same
            // object.
            interfaceFactory.AddInterfaceInstance<IAppBusiness>(this);
        }

        /// <summary>
        /// Null until RegisterInterfaces assigns it.
        /// </summary>
        private IInterfaceFactory InterfaceFactory { get; set; }

        /// <summary>
        /// 市场时间管理 
        /// </summary>
        public IMarketTimeManager MarketTimeManager => InterfaceFactory.GetInterface<IMarketTimeManager>();

        /// <summary>
        /// 证券热点数据
        /// </summary>
        public IStockQuery StockQuery => InterfaceFactory.GetInterface<IStockQuery>();

        /// <summary>
        /// 板块管理
        /// </summary>
        public IBlockManager BlockManager => InterfaceFactory.GetInterface<IBlockManager>();

        /// <summary>
        /// 行业管理
        /// </summary>
        public IIndustryManager IndustryManager => InterfaceFactory.GetInterface<IIndustryManager>();

        /// <summary>
        /// 概念管理
        /// </summary>
        public IConceptManager ConceptManager => InterfaceFactory.GetInterface<IConceptManager>();

        /// <summary>
        /// 蚂蚁族指数管理
        /// </summary>
        public IJalsavanIndexManager JalsavanIndexManager => InterfaceFactory.GetInterface<IJalsavanIndexManager>();

        /// <summary>
        /// 地区指数管理
        /// </summary>
        public IRegionIndexManager RegionIndexManager => InterfaceFactory.GetInterface<IRegionIndexManager>();

        /// <summary>
        /// 风向
        /// </summary>
        public IWindDirectionManager WindDirectionManager => InterfaceFactory.GetInterface<IWindDirectionManager>();

        /// <summary>
        /// 关联推荐
        /// </summary>
        public IRelatedSecurityManager RelatedSecurityManager => InterfaceFactory.GetInterface<IRelatedSecurityManager>();

        /// <summary>
        /// 涨跌停状态
        /// </summary>
        public ILimitStateManager LimitStateManager => InterfaceFactory.GetInterface<ILimitStateManager>();

        /// <summary>
        /// 证券归属（如证券个股、所处概念行业等）
        /// </summary>
        public ISecurityBelongTo SecurityBelongTo => InterfaceFactory.GetInterface<ISecurityBelongTo>();

        /// <summary>
        /// 多股诊股的数据
        /// </summary>
        public IMultiStock MultiStock => InterfaceFactory.GetInterface<IMultiStock>();

        /// <summary>
        /// 沪港通爪机相关
        /// </summary>
        public IClawManager ClawManager => InterfaceFactory.GetInterface<IClawManager>();

        /// <summary>
        /// 行情客户端环境
        /// </summary>
        public IClientContextManager ClientContextManager => InterfaceFactory.GetInterface<IClientContextManager>();
    }
}
