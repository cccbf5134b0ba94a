/*
 * Stores one shared context and registers resolvers for eight user-content manager interfaces,
 * each mapped to a `Singleton<T>.GetInstance` call. Initialize keeps the context first, then adds
 * the resolvers. The internal properties read through that stored context with null-conditional
 * access.
 */
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Util;
using System.Collections.Generic;

namespace Weldalio.Context
{
    public static class UserGeneratedContentHelper
    {
        /// <summary>
        /// One static context for the whole process; a later Initialize call replaces it for all
        /// readers.
        /// </summary>
        private static IWeldalioContext _weldalioContext;

        /// <summary>
        /// Must run before any manager is resolved or any property below is read; until then they
        /// all return null, because _weldalioContext is unset.
        /// </summary>
        public static void Initialize(IInterfaceFactory interfaceFactory, IWeldalioContext weldalioContext)
        {
            _weldalioContext = weldalioContext;

            // Each resolver is a lambda, so this line builds no manager itself; the instance comes
            // from `Singleton<T>.GetInstance` whenever the lambda runs.
            interfaceFactory.AddInterfaceResolver<IHoldStockManager>(() => Singleton<HoldStockManager>.GetInstance());
            interfaceFactory.AddInterfaceResolver<IMarkManager>(() => Singleton<MarkManager>.GetInstance());
            interfaceFactory.AddInterfaceResolver<IRecentSecurityManager>(() => Singleton<RecentSecurityManager>.GetInstance());
            interfaceFactory.AddInterfaceResolver<ISelfBlockManager>(() => Singleton<SelfBlockManager>.GetInstance());
            interfaceFactory.AddInterfaceResolver<ISelfStockManager>(() => Singleton<SelfStockManager>.GetInstance());
            interfaceFactory.AddInterfaceResolver<ISpecialAttentionManager>(() => Singleton<SpecialAttentionManager>.GetInstance());
            interfaceFactory.AddInterfaceResolver<IStickyNoteManager>(() => Singleton<StickyNoteManager>.GetInstance());
            interfaceFactory.AddInterfaceResolver<IStrategyBlockManager>(() => Singleton<StrategyBlockManager>.GetInstance());
        }

        internal static IWeldalioContext WeldalioContext => _weldalioContext;

        /// <summary>
        /// Yields null if either the context or its UserInfo is missing, so callers must handle a
        /// null account.
        /// </summary>
        internal static string UserAccount => _weldalioContext?.UserInfo?.UserAccount;

        /// <summary>
        /// Looked up through GetInterface on every read, not cached here.
        /// </summary>
        internal static ICloudStorage CloudStorage => _weldalioContext?.GetInterface<ICloudStorage>();

        /// <summary>
        /// These pass straight through to the context's members and give null whenever the context
        /// is unset.
        /// </summary>
        internal static ICookieManager CookieManager => _weldalioContext?.CookieManager;

        internal static IDataAccessor DataAccessor => _weldalioContext?.DataAccessor;
    }

}
