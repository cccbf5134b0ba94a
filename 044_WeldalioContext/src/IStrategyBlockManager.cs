#nullable enable
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Context
{
    /// <summary>
    /// Handlers receive a sequence, so a single notification may cover more than one deleted
    /// strategy block.
    /// </summary>
    public delegate void OnStrategyBlockDeleted(IEnumerable<IStrategyBlock> strategyBlocks);
    /// <summary>
    /// Carries no arguments, so handlers must read the current list again, for example through
    /// GetBlocks.
    /// </summary>
    public delegate void OnStrategyBlockListChanged();
    /// <summary>
    /// Adds strategy-specific operations on top of the GetUserDefinedBlock lookup and block events
    /// inherited from IUserDefinedBlockManager.
    /// </summary>
    public interface IStrategyBlockManager : IUserDefinedBlockManager, IWeldalioInterface
    {
        /// <summary>
        /// 通过Block查找IStrategyBlock
        /// </summary>
        /// <param name="block"></param>
        /// <returns>返回找到的IStrategyBlock，如果没找到则返回null</returns>
        IStrategyBlock? GetStrategyBlock(Block? block);

        /// <summary>
        /// 创建一个策略板块
        /// </summary>
        /// <param name="name"></param>
        /// <param name="strategy"></param>
        /// <returns>创建的IStrategyBlock，如果创建失败返回null</returns>
        IStrategyBlock? CreateStrategyBlock(string name, string strategy);

        /// <summary>
        /// 删除一个策略板块
        /// </summary>
        /// <param name="block">需删除的策略板块</param>
        void DeleteStrategyBlock(IStrategyBlock block);

        /// <summary>
        /// 把板块 block 放置在板块 refBlock 之前
        /// </summary>
        /// <param name="block">需要放置的板块</param>
        /// <param name="refBlock">基准板块</param>
        void MoveBlockBefore(IStrategyBlock block, IStrategyBlock refBlock);

        /// <summary>
        /// 把板块 block 放置在板块 refBlock 之后
        /// </summary>
        /// <param name="block">需要放置的板块</param>
        /// <param name="refBlock">基准板块</param>
        void MoveBlockAfter(IStrategyBlock block, IStrategyBlock refBlock);

        /// <summary>
        /// The list is read-only to callers; change the order only through MoveBlockBefore and
        /// MoveBlockAfter.
        /// </summary>
        IReadOnlyList<IStrategyBlock> GetBlocks();
    }
}
#nullable restore
