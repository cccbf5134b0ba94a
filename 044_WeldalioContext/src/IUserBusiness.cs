using Weldalio.Core;

namespace Weldalio.Context
{
    /// <summary>
    /// 这是一个所有登录用户都有权限操作的业务管理器接口。
    /// </summary>
    public interface IUserBusiness : IWeldalioInterface
    {
        /// <summary>
        /// 用户的标记数据管理器。
        /// </summary>
        IMarkManager MarkManager { get; }

        /// <summary>
        /// 用户的股市便签数据管理器。
        /// </summary>
        IStickyNoteManager StickyNoteManager { get; }

        /// <summary>
        /// 用户的自选股管理器。
        /// </summary>
        ISelfStockManager SelfStockManager { get; }

        /// <summary>
        /// 用户的自选板块管理器。
        /// </summary>
        ISelfBlockManager SelfBlockManager { get; }

        /// <summary>
        /// 用户的策略板块管理器。
        /// </summary>
        IStrategyBlockManager StrategyBlockManager { get; }

        /// <summary>
        /// 用户的特别关注管理器。
        /// </summary>
        ISpecialAttentionManager SpecialAttentionManager { get; }

        /// <summary>
        /// 用户的持仓管理器。
        /// </summary>
        IHoldStockManager HoldStockManager { get; }

        /// <summary>
        /// 用户的最近打开管理器。
        /// </summary>
        IRecentSecurityManager RecentSecurityManager { get; }

        /// <summary>
        /// 用户的PINE策略。
        /// </summary>
        IPineScriptManager PineScriptManager { get; }
    }
}
