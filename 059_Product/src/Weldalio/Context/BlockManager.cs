/*
 * Looks up block members through the SDK's NewProtocol.BlockStock service. When that service is
 * null, the lookup falls back to an empty list.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Context
{
    public class BlockManager : IBlockManager
    {
        public event Action<object, Block> OnBlockUpdated;
        public event Action OnAllBlockUpdated;

        public IReadOnlyCollection<Security> GetSecurityList(Block block)
        {
            if (NewProtocol.BlockStock != null)
            {
                return NewProtocol.BlockStock.GetBlockSecurities(block.id);
            }
            else
            {
                return new List<Security>();
            }
        }

        /// <summary>
        /// Returns false whenever BlockStock is null, because the list is then empty. Otherwise it
        /// uses the collection's Contains on Security.
        /// </summary>
        public bool IsSecurityInBlock(Block block, Security security)
        {
            return GetSecurityList(block).Contains(security);
        }
    }
}
