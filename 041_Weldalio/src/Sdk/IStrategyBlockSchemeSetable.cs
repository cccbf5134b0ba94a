/*
 * Reads and writes IDDtos column schemes for strategy blocks keyed by Guid. GetNormalBlockScheme
 * takes no block id at all.
 */
using Weldalio.Core;
using Weldalio.Table.BaseModel;
using System;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 自定义操盘手板块方案接口
    /// </summary>
    public interface IStrategyBlockSchemeSetable
    {
        List<IDDtos> GetNormalBlockScheme();
        List<IDDtos> GetBlockScheme(Guid blockId);
        void SetBlockScheme(Guid blockId, ICollection<IDDtos> defins);
    }
}
