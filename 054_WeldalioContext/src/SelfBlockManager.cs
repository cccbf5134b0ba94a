/*
 * Wraps the block stock store in a cache of SelfBlock objects keyed by block id, and relays the
 * store's change notifications as typed events. The constructor registers two callbacks with
 * BlockStockManager.current. The first raises BlockSecuritiesChanged and then tells the cached
 * SelfBlock that its security list changed. The second raises BlockListChanged, then BlockCreated
 * or BlockDeleted, and drops a removed id from the cache. Every lookup goes through GetSelfBlock,
 * so one id yields the same SelfBlock instance until removal. Delete and reorder only call into
 * the store, while CreateBlock also caches the new block at once.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Util;

using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core.Extension;

namespace Weldalio.Context
{
    internal class SelfBlockManager : Singleton<SelfBlockManager>, ISelfBlockManager
    {
        /// <summary>
        /// Read from BlockStockManager.current on each access, so it follows whichever instance is
        /// current at that moment.
        /// </summary>
        private static BlockStockManager _blockStock => BlockStockManager.current;

        public event Action<IUserDefinedBlock> BlockSecuritiesChanged;

        public event Action<IUserDefinedBlock> BlockCreated;

        public event Action<IUserDefinedBlock> BlockDeleted;

        public event Action BlockListChanged;

        public SelfBlockManager()
        {
            // Replies of any other type are ignored. The event is raised before the SelfBlock
            // itself is notified, and only for ids that resolve to a self block.
            _blockStock.RegistorBlockSecurities((Sdk.ReplyData e) =>
            {
                var data = e as BlockSecuritiesChangedReplyData;

                if (data is null)
                {
                    return;
                }

                var block= GetSelfBlockFromId(data.blockid);

                if (block != null)
                {
                    BlockSecuritiesChanged?.Invoke(block);

                    if (block is SelfBlock sb)
                    {
                        sb.NotifySecurityListChanged();
                    }
                }
            });
            // BlockListChanged is raised for every reply, including ones that turn out not to be
            // BlockListChangedReplyData.
            _blockStock.RegistorBlockList((Sdk.ReplyData e) =>
            {
                BlockListChanged?.Invoke();

                var data = e as BlockListChangedReplyData;

                if (data is null)
                {
                    return;
                }

                if (data.Action == BlockListChangedAction.Add)
                {
                    // The lookup runs only when a handler is attached; when it runs,
                    // GetSelfBlockFromId may add the block to the cache.
                    if (BlockCreated != null)
                    {
                        var block = GetSelfBlockFromId(data.id);

                        if (block != null)
                        {
                            BlockCreated(block);
                        }
                    }
                }
                else if (data.Action == BlockListChangedAction.Remove)
                {
                    if (BlockDeleted != null)
                    {
                        var block = GetSelfBlockFromId(data.id);

                        if (block != null)
                        {
                            BlockDeleted(block);
                        }
                    }

                    // The cache entry is dropped only after BlockDeleted handlers run, so they
                    // still receive the cached instance. Removing an id that was never cached does
                    // nothing.
                    _selfBlocks.Remove(data.id);
                }
            });
        }

        /// <summary>
        /// Pairs the id with the name the store reports and resolves it through GetSelfBlock, so an
        /// already cached instance wins regardless of name.
        /// </summary>
        private ISelfBlock GetSelfBlockFromId(int blockId)
        {
            var name = BlockStockManager.GetBlockName(blockId);

            return GetSelfBlock(new Block(blockId, name));
        }

        /// <summary>
        /// Entries are added only by GetSelfBlock and removed only by the block-list Remove
        /// callback.
        /// </summary>
        private Dictionary<int, SelfBlock> _selfBlocks = new Dictionary<int, SelfBlock>();

        /// <summary>
        /// A cache hit is matched by id alone. On a miss, a SelfBlock is created and cached only
        /// when IsSelfBlock holds; otherwise null is returned and nothing is cached, so the check
        /// repeats next time.
        /// </summary>
        public ISelfBlock GetSelfBlock(Block block)
        {
            if (_selfBlocks.TryGetValue(block.id, out SelfBlock selfBlock))
            {
                return selfBlock;
            }

            if (block.IsSelfBlock())
            {
                selfBlock = new SelfBlock(block);

                // The ContainsKey guard keeps Dictionary.Add from throwing on a duplicate id.
                if (!_selfBlocks.ContainsKey(block.id)) _selfBlocks.Add(block.id, selfBlock);

                return selfBlock;
            }
            else
            {
                return null;
            }
        }

        public void DeleteSelfBlock(ISelfBlock block)
        {
            _blockStock.RemoveBlock(block.Block.id);
        }

        public ISelfBlock CreateBlock(string name)
        {
            // Names are compared with exact string equality; a duplicate name returns null and
            // nothing is created.
            if (_blockStock.GetBlockList().Any(item => item.name == name))
            {
                return null;
            }

            var block = _blockStock.GetNewBlock(0);

            // A null or bad block from the store yields null before anything is inserted.
            if (block.IsNull() || block.IsBad())
            {
                return null;
            }

            _blockStock.InsertBlock(name, block.id, 0);

            // Caches the new block here rather than waiting for the store's Add reply.
            return GetSelfBlock(block);
        }

        public void MoveBlockBefore(ISelfBlock block, ISelfBlock refBlock)
        {
            if (block is null || refBlock is null)
            {
                return;
            }

            // Both ids must be in the ordinary block list and must differ. Strategy block ids are
            // appended only after this check, so they can serve in the final order but not as
            // either argument. Example: blocks [1,2,3] and strategy [9], moving 3 before 1: the
            // list [1,2,3,9] becomes [1,2,9] after removal, the index of 1 is 0, and SortBlockList
            // receives [3,1,2,9].
            var idList = _blockStock.GetBlockList().Select(item => item.id).ToList();

            if (!idList.Contains(block.Block.id) || !idList.Contains(refBlock.Block.id) || block.Block.id == refBlock.Block.id)
            {
                return;
            }

            idList.AddRange(_blockStock.GetStragyBlockList().Select(item => item.id));
            idList.Remove(block.Block.id);

            var index = idList.IndexOf(refBlock.Block.id);

            idList.Insert(index, block.Block.id);

            _blockStock.SortBlockList(idList);
        }

        public void MoveBlockAfter(ISelfBlock block, ISelfBlock refBlock)
        {
            if (block is null || refBlock is null)
            {
                return;
            }

            var idList = _blockStock.GetBlockList().Select(item => item.id).ToList();
            // Unlike MoveBlockBefore, strategy ids are appended before the membership check, so
            // either argument may be a strategy block.
            idList.AddRange(_blockStock.GetStragyBlockList().Select(item => item.id));

            if (!idList.Contains(block.Block.id) || !idList.Contains(refBlock.Block.id) || block.Block.id == refBlock.Block.id)
            {
                return;
            }

            idList.Remove(block.Block.id);

            var index = idList.IndexOf(refBlock.Block.id);

            // Example with [1,2,3]: moving 1 after 3 gives [2,3], where index 1 is the last slot,
            // so 1 is appended for [2,3,1]. Moving 1 after 2 finds index 0 and inserts at 1 for
            // [2,1,3].
            if (index < idList.Count - 1)
            {
                idList.Insert(index + 1, block.Block.id);
            }
            else
            {
                idList.Add(block.Block.id);
            }

            _blockStock.SortBlockList(idList);
        }

        /// <summary>
        /// Keeps the store's order, skips null entries and blocks that are not self blocks, and
        /// fills the cache as a side effect.
        /// </summary>
        public IReadOnlyList<ISelfBlock> GetBlocks()
        {
            var list = _blockStock.GetBlockList();

            var result = new List<ISelfBlock>();

            foreach (var item in list)
            {
                if (item is null)
                {
                    continue;
                }

                var selfBlock = GetSelfBlock(new Block(item.id, item.name));

                if (selfBlock != null)
                {
                    result.Add(selfBlock);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null for blocks that are not self blocks, exactly as GetSelfBlock does.
        /// </summary>
        public IUserDefinedBlock GetUserDefinedBlock(Block block)
        {
            return GetSelfBlock(block);
        }
    }
}
