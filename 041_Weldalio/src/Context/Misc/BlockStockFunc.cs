/*
 * Reads block lists and their member securities from Sdk.NewProtocol.BlockStock. When that object
 * is null, each method returns an empty or false value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Context.Misc
{
#pragma warning disable BitHound_Framework__AnonymousClassDeclaration // Class is instantiated more than once
    class BlockStockFunc : Util.Singleton<BlockStockFunc>, IBlockStockFunc
#pragma warning restore BitHound_Framework__AnonymousClassDeclaration // Class is instantiated more than once
    {
        public List<int> GetBlockList()
        {
            // Only each block's id is kept, in the order the Sdk returns them. A null BlockStock
            // yields a new empty list.
            return Sdk.NewProtocol.BlockStock?.Getblocklist().Select(item => item.id).ToList() ?? new List<int>();
        }

        public string GetBlockName(int id)
        {
            // A null name from the Sdk also turns into String.Empty.
            return Sdk.NewProtocol.BlockStock?.GetBlockName(id) ?? String.Empty;
        }

        public List<Core.Security> GetSecuritysFormBlock(int id)
        {
            return Sdk.NewProtocol.BlockStock?.GetSecuritysFormBlock(id) ?? new List<Core.Security> { };
        }

        public bool IsBlockExsis(int id)
        {
            return Sdk.NewProtocol.BlockStock?.IsBlockExsis(id) ?? false;
        }
    }
}
