/*
 * Manages local strategy blocks by Guid: adding one to a group, renaming it, fetching one or a
 * group's blocks, stepping to the next block, and tracking the current one.
 */
using Weldalio.Core;
using System;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 自定义操盘手板块设置接口
    /// </summary>
    public interface IStrategyBlockSetable
    {
        /// <summary>
        /// securities and defs are both optional, so a block can be added with only its group and
        /// name.
        /// </summary>
        void AddNewBlock(Guid groupId, string blockName, ICollection<Security> securities = null, ICollection<Table.BaseModel.IDDtos> defs = null);
        void RenameBlock(Guid blockId, string blockName);
        LocalStrategyBlock GetBlock(Guid blockid);
        ICollection<LocalStrategyBlock> GetGroupBlocks(Guid groupid);
        /// <summary>
        /// blockId is optional, so callers may ask for a next block without naming a starting one.
        /// </summary>
        Guid GetNextBlock(Guid blockId = default);
        Guid CurrentBlockId { get; set; }

    }
}
