/*
 * Exposes strategy blocks from BlockStockManager as cached StrategyBlock objects and turns its
 * replies into events. The constructor registers two reply handlers. Securities-changed replies
 * raise BlockSecuritiesChanged and the block's own SecurityListChanged; list-changed replies raise
 * BlockListChanged plus BlockCreated or BlockDeleted. GetStrategyBlock is the one place blocks
 * enter the per-id cache, so each id maps to one instance whose subscribers keep receiving
 * notifications. A Remove reply evicts the id, and reordering hands a full id order to
 * SortBlockList.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk;
using Weldalio.Util;

#endregion

namespace Weldalio.Context
{
    internal class StrategyBlockManager : Singleton<StrategyBlockManager>, IStrategyBlockManager
    {
        private static Sdk.BlockStockManager _blockStock => Sdk.BlockStockManager.current;
        public event Action BlockListChanged;
        public event Action<IUserDefinedBlock> BlockSecuritiesChanged;
        public event Action<IUserDefinedBlock> BlockCreated;
        public event Action<IUserDefinedBlock> BlockDeleted;

        /// <summary>
        /// Builds a block from the id and the stored name, then goes through the cache, so it
        /// returns the cached instance, or null for a non-strategy block.
        /// </summary>
        private IStrategyBlock GetStrategyBlockFromId(int blockId)
        {
            var blockName = Sdk.BlockStockManager.GetBlockName(blockId);
            return this.GetStrategyBlock(new Core.Block(blockId, blockName));
        }

        private Dictionary<int, StrategyBlock> _strategyBlocks = new Dictionary<int, StrategyBlock>();

        public StrategyBlockManager()
        {
            _blockStock.RegistorBlockSecurities(BlockSecuritiesChanged_REQUESTDONE);
            _blockStock.RegistorBlockList(BlockListChanged_REQUESTDONE);
        }

        private void BlockSecuritiesChanged_REQUESTDONE(Core.ReplyData data)
        {
            if (data is Sdk.BlockSecuritiesChangedReplyData reply)
            {
                // The lookup may create and cache the block, so a reply for a strategy block not
                // seen before still notifies.
                var block = GetStrategyBlockFromId(reply.blockid);
                if (block != null)
                {
                    BlockSecuritiesChanged?.Invoke(block);
                    (block as StrategyBlock)?.NotifySecurityListChanged();
                }
            }
        }

        private void BlockListChanged_REQUESTDONE(Core.ReplyData data)
        {
            // Raised for every reply, before its type or action is checked.
            BlockListChanged?.Invoke();
            if (data is Sdk.BlockListChangedReplyData reply)
            {
                if (reply.Action == Sdk.BlockListChangedAction.Add)
                {
                    // The lookup, which can create a cache entry, runs only when BlockCreated has
                    // subscribers.
                    if (BlockCreated != null)
                    {
                        var block = GetStrategyBlockFromId(reply.id);
                        if (block != null)
                        {
                            BlockCreated?.Invoke(block);
                        }
                    }
                }
                else if (reply.Action == Sdk.BlockListChangedAction.Remove)
                {
                    if (BlockDeleted != null)
                    {
                        // The block is looked up before its id is evicted below, so BlockDeleted
                        // receives the cached instance when one exists.
                        var block = GetStrategyBlockFromId(reply.id);
                        if (block != null)
                        {
                            BlockDeleted?.Invoke(block);
                        }
                    }

                    _strategyBlocks.Remove(reply.id);
                }
            }
        }

        #region IStrategyBlockManager

        public IStrategyBlock GetStrategyBlock(Core.Block block)
        {
            if (_strategyBlocks.TryGetValue(block.id, out var strategyBlock))
            {
                return strategyBlock;
            }
            else
            {
                // Non-strategy blocks are not cached and give null, which GetBlocks skips and
                // CreateStrategyBlock returns.
                if (Sdk.BlockExtension.IsStrategyBlock(block))
                {
                    var b = new StrategyBlock(block);
                    if (!_strategyBlocks.ContainsKey(block.id)) _strategyBlocks.Add(block.id, b);
                    return b;
                }
            }

            return null;
        }
        #endregion

        public IUserDefinedBlock GetUserDefinedBlock(Core.Block block)
        {
            return GetStrategyBlock(block);
        }

        public IStrategyBlock CreateStrategyBlock(string name, string strategy)
        {
            var block = Sdk.BlockStockManager.current.GetNewBlock(232);
            // On a null or bad block nothing is inserted and null is returned.
            if (!block.IsNull() && !block.IsBad)
            {
                _blockStock.InsertIwencaiBlock(name, block.id, strategy, 0 );
                return GetStrategyBlock(block);
            }

            return null;
        }

        public void DeleteStrategyBlock(IStrategyBlock block)
        {
            // The cache entry is dropped only when the matching Remove reply reaches
            // BlockListChanged_REQUESTDONE.
            _blockStock.RemoveBlock(block.Block.id);
        }

        public void MoveBlockBefore(IStrategyBlock block, IStrategyBlock refBlock)
        {
            if (block == null || refBlock == null)
            {
                return;
            }
            // Both blocks must be in the strategy list; otherwise the order is left unchanged.
            List<int> blocks = new List<int>(_blockStock.GetStragyBlockList().Select(item => item.id));
            if (!blocks.Contains(block.Block.id) || !blocks.Contains(refBlock.Block.id))
            {
                return;
            }

            // Ids from GetBlockList follow the strategy ids, so SortBlockList receives one
            // combined order. Example: strategy ids 1, 2, 3 and others 7, 8; moving 3 before 1
            // leaves 1, 2, 7, 8, finds index 0 and gives 3, 1, 2, 7, 8.
            blocks.AddRange(_blockStock.GetBlockList().Select(item => item.id) );
            blocks.Remove(block.Block.id);
            int index = blocks.IndexOf(refBlock.Block.id);
            blocks.Insert(index,block.Block.id);
            _blockStock.SortBlockList(blocks);
        }

        public void MoveBlockAfter(IStrategyBlock block, IStrategyBlock refBlock)
        {
            if (block == null || refBlock == null)
            {
                return;
            }
            List<int> blocks = new List<int>(_blockStock.GetStragyBlockList().Select(item => item.id));
            if (!blocks.Contains(block.Block.id) || !blocks.Contains(refBlock.Block.id))
            {
                return;
            }

            blocks.AddRange(_blockStock.GetBlockList().Select(item => item.id));
            blocks.Remove(block.Block.id);
            int index = blocks.IndexOf(refBlock.Block.id);
            // The block goes right after the reference, or is appended when the reference is last.
            // Example: moving 1 after 2 leaves 2, 3, 7, 8, finds index 0 and gives 2, 1, 3, 7, 8.
            if (index < blocks.Count-1)
            {
                blocks.Insert(index + 1, block.Block.id);
            }
            else
            {
                blocks.Add(block.Block.id);
            }
            _blockStock.SortBlockList(blocks);
        }

        public IReadOnlyList<IStrategyBlock> GetBlocks()
        {
            var strategyBlocks = _blockStock.GetStragyBlockList();
            List<IStrategyBlock> blocks = new List<IStrategyBlock>();
            foreach (var block in strategyBlocks)
            {
                if (block != null)
                {
                    // An empty name is enough here, since StrategyBlock.Name reads the name by id
                    // from BlockStockManager.
                    var strategyBlock = GetStrategyBlock(new Core.Block(block.id, ""));
                    if (strategyBlock != null)
                    {
                        blocks.Add(strategyBlock);
                    }
                }
            }

            return blocks;
        }
    }
}
