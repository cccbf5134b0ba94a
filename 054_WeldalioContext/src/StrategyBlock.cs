/*
 * Wraps one block as a strategy block, reading and writing its name, strategy text, lock flag and
 * securities through BlockStockManager.current by block id, so nothing is cached here.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace Weldalio.Context
{
    internal class StrategyBlock : IStrategyBlock
    {
        /// <summary>
        /// Resolved on every access, so it follows whatever instance BlockStockManager.current
        /// holds.
        /// </summary>
        private static Sdk.BlockStockManager _blockStock => Sdk.BlockStockManager.current;

        public string Name
        {
            get => Sdk.BlockStockManager.GetBlockName(Block.id);
            set => _blockStock.UpdateNameToBlock(Block.id, value);
        }

        public string Strategy
        {
            get => _blockStock.GetBlockXn(Block.id);
            set => _blockStock.UpdateIwencaiBlockXn(Block.id, value);
        }

        public bool IsLocked
        {
            get => _blockStock.GetBlockLock(Block.id);
            set => _blockStock.SetBlockLock(Block.id, value);
        }

        public Core.Block Block { get; private set; }

        public IReadOnlySecurityGroup SecurityGroup { get; private set; }
        public event Action SecurityListChanged;

        public StrategyBlock(Core.Block block)
        {
            Block = block;
            // The group calls GetSecurities on each query, so membership checks see the block's
            // current list.
            SecurityGroup = new UserDefinedSecurityGroup(new GetSecuritiesFunc(GetSecurities));
        }

        public List<Core.Security> GetSecurities()
        {
            return _blockStock.GetBlockSecurities(Block.id);
        }

        public void UpdateSecurities(IEnumerable<Core.Security> securities)
        {
            _blockStock.UpdateSecuriesToBlock(Block.id, securities);
        }

        public void AddSecurities(IEnumerable<Core.Security> securities)
        {
            _blockStock.AddSecurityToBlock(Block.id, securities);
        }


        /// <summary>
        /// StrategyBlockManager calls this when a securities-changed reply names this block.
        /// </summary>
        public void NotifySecurityListChanged()
        {
            SecurityListChanged?.Invoke();
        }
    }
}
