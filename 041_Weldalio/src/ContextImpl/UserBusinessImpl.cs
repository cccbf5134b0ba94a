/*
 * Provides user-level managers through an interface factory. RegisterInterfaces stores the
 * factory, registers this object as IUserBusiness, and makes IPineScriptManager resolve to the
 * PineScriptManagerImpl singleton. Every manager property asks the factory on each access and
 * returns null until RegisterInterfaces has run.
 */
using Weldalio.Context;
using Weldalio.Util;

namespace Weldalio.ContextImpl
{
    class UserBusinessImpl : Singleton<UserBusinessImpl>, IUserBusiness
    {
        public void RegisterInterfaces(IInterfaceFactory interfaceFactory)
        {
            InterfaceFactory = interfaceFactory;

            interfaceFactory.AddInterfaceInstance<IUserBusiness>(this);
            // This is registered as a resolver rather than an instance, so GetInstance is called
            // only when the factory runs the resolver.
            interfaceFactory.AddInterfaceResolver<IPineScriptManager>(() =>
            {
                return PineScriptManagerImpl.GetInstance();
            });
        }

        IInterfaceFactory InterfaceFactory { get; set; }


        public IMarkManager MarkManager => InterfaceFactory?.GetInterface<IMarkManager>();

        public IStickyNoteManager StickyNoteManager => InterfaceFactory?.GetInterface<IStickyNoteManager>();

        public ISelfStockManager SelfStockManager => InterfaceFactory?.GetInterface<ISelfStockManager>();

        public ISelfBlockManager SelfBlockManager => InterfaceFactory?.GetInterface<ISelfBlockManager>();

        public IStrategyBlockManager StrategyBlockManager => InterfaceFactory?.GetInterface<IStrategyBlockManager>();

        public ISpecialAttentionManager SpecialAttentionManager => InterfaceFactory?.GetInterface<ISpecialAttentionManager>();

        public IHoldStockManager HoldStockManager => InterfaceFactory?.GetInterface<IHoldStockManager>();

        public IRecentSecurityManager RecentSecurityManager => InterfaceFactory?.GetInterface<IRecentSecurityManager>();

        public IPineScriptManager PineScriptManager => InterfaceFactory?.GetInterface<IPineScriptManager>();
    }
}
