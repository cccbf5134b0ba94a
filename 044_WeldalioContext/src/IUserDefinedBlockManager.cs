/*
 * Maps a Block, which may be null, to its user-defined block, which may be absent, and raises
 * events when the block list changes or when a block is created, deleted or has its securities
 * changed.
 */
#nullable enable
using Weldalio.Core;

namespace Weldalio.Context
{
    public interface IUserDefinedBlockManager
    {
        IUserDefinedBlock? GetUserDefinedBlock(Block? block);

        event System.Action? BlockListChanged;

        /// <summary>
        /// 当板块数据变化的时候，通知这个事件
        /// </summary>
        event System.Action<IUserDefinedBlock> BlockSecuritiesChanged;


        /// <summary>
        /// 当创建板块的时候，通知这个事件
        /// </summary>
        event System.Action<IUserDefinedBlock> BlockCreated;


        /// <summary>
        /// 当删除板块的时候，发送这个事件
        /// </summary>
        event System.Action<IUserDefinedBlock> BlockDeleted;
    }
}
#nullable restore
