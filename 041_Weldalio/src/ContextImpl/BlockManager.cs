/*
 * Routes block lookups. GetSecurityGroup and GetUserDefinedBlock first match personal blocks
 * (favourites, recent, holdings, self-made and strategy blocks) by delegating to managers that are
 * fetched from the shared context on every access. Only after that do they consult a table of
 * system blocks keyed by block id. The constructor fills that table with predicate-based blocks
 * and with the index managers. A positive id that is not in the table, but for which InitTransXml
 * returns a name, is added on its first request.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Datas;
using Weldalio.Sdk.Util;
using Weldalio.Util;


namespace Weldalio.ContextImpl
{
    class BlockManager : Singleton<BlockManager>, IBlockManager
    {
        /// <summary>
        /// Each accessor below re-reads the context on every use, so a manager registered or
        /// replaced later is picked up without caching. The ?. forms yield null when no context is
        /// set.
        /// </summary>
        private IWeldalioContext WeldalioContext => WeldalioContextHelper.WeldalioContext;
        private ISelfStockManager _selfStockManager => WeldalioContext?.GetInterface<ISelfStockManager>();
        private ISelfBlockManager _selfBlockManager => WeldalioContext?.GetInterface<ISelfBlockManager>();
        private IStrategyBlockManager _strategyBlockManager => WeldalioContext?.GetInterface<IStrategyBlockManager>();
        private IHoldStockManager _holdStockManager => WeldalioContext?.GetInterface<IHoldStockManager>();
        private IRecentSecurityManager _recentSecurityManager => WeldalioContext?.GetInterface<IRecentSecurityManager>();

        private IIndustryManager _industryManager => WeldalioContext.GetInterface<IIndustryManager>();
        private IConceptManager _conceptManager => WeldalioContext.GetInterface<IConceptManager>();
        private IWindDirectionManager _windDirectionManager => WeldalioContext.GetInterface<IWindDirectionManager>();
        private IJalsavanIndexManager _jalsavanIndexManager => WeldalioContext.GetInterface<IJalsavanIndexManager>();
        private IRegionIndexManager _regionIndexManager => WeldalioContext.GetInterface<IRegionIndexManager>();

        /// <summary>
        /// Keyed by Block.id. Registration through the indexer means a later entry with the same id
        /// replaces an earlier one, while lazy additions use TryAdd and never replace.
        /// </summary>
        ConcurrentDictionary<int, ISystemBlock> _systemBlocks = new ConcurrentDictionary<int, ISystemBlock>();

        public BlockManager()
        {
            // Order matters only for duplicate ids: the manager registrations at the end would
            // overwrite a predicate block with the same id. The first three predicates test the
            // security directly. The rest combine a market filter with IsSecurityInBlock, so a
            // Shenzhen fund is checked against reits_s membership while a Shanghai fund never is.
            AddSystemBlock(Blocks.cyb, security => SecurityToBlock.instance.IsCYBSecurity(security));

            AddSystemBlock(Blocks.st_block, security => security.IsStBlock());
            AddSystemBlock(Blocks.sz_t, security => security.IsSzt());
            AddSystemBlock(Blocks.reits_hs, security => security.Market.IsOneOf(Markets.ShanghaiFund, Markets.ShenzhenFund)
                                                && IsSecurityInBlock(security, Blocks.reits_hs));
            AddSystemBlock(Blocks.reits_s, security => security.Market.IsOneOf(Markets.ShenzhenFund)
                                                && IsSecurityInBlock(security, Blocks.reits_s));
            AddSystemBlock(Blocks.reits_h, security => security.Market.IsOneOf(Markets.ShanghaiFund)
                                                && IsSecurityInBlock(security, Blocks.reits_h));
            AddSystemBlock(Blocks.KCB, security => security.Market.Equals(Markets.ShanghaiStockA)
                                                && IsSecurityInBlock(security, Blocks.KCB));
            AddSystemBlock(Blocks.xiaogongmu_bonds, security => security.Market.IsOneofBonds()
                                                && IsSecurityInBlock(security, Blocks.xiaogongmu_bonds));
            AddSystemBlock(Blocks.XieYiZhuangRang_three, security => security.Market == Markets.NewThreeBoardA
                                                && IsSecurityInBlock(security, Blocks.XieYiZhuangRang_three));
            // These calls read the context-backed properties during construction, so the context
            // must already offer these interfaces when the singleton is first created. Each
            // manager's own Block.id becomes its key.
            AddSystemBlock(_industryManager);
            AddSystemBlock(_conceptManager);
            AddSystemBlock(_windDirectionManager);
            AddSystemBlock(_regionIndexManager);
            AddSystemBlock(_jalsavanIndexManager);
        }

        /// <summary>
        /// Membership test used by the market-filtered predicates. If GetUserDefinedBlock resolves
        /// a personal block for this id, that block's group decides; otherwise the static
        /// SecurityToBlock mapping does.
        /// </summary>
        private bool IsSecurityInBlock(Security security, Block block)
        {
            var userDefinedBlock = GetUserDefinedBlock(block);
            if (userDefinedBlock is object)
            {
                return userDefinedBlock.SecurityGroup.Contains(security);
            }
            else
            {
                return SecurityToBlock.instance.IsSecurity(security, block);
            }
        }

        private void AddSystemBlock(ISystemBlock systemBlock)
        {
            _systemBlocks[systemBlock.Block.id] = systemBlock;
        }

        private void AddSystemBlock(Block block, SecurityBlongToChecker checker)
        {
            _systemBlocks[block.id] = new SystemBlock(block, checker);
        }

        public event Action SystemBlockUpdated;

        /// <summary>
        /// The fixed personal ids are checked before the category tests and the system table, so
        /// those ids resolve to their managers even when they are positive. Null is returned when
        /// the matching manager is absent, when a non-personal id is zero or negative, or when an
        /// unknown id has no name.
        /// </summary>
        public IReadOnlySecurityGroup? GetSecurityGroup(Block block)
        {
            if (block.id == Blocks.my_favourite.id)
            {
                return _selfStockManager?.SecurityGroup;
            }
            else if (block.id == Blocks.my_recent.id)
            {
                return _recentSecurityManager?.SecurityGroup;
            }
            else if (block.id == Blocks.HoldStock.id)
            {
                return _holdStockManager?.SecurityGroup;
            }
            else if (block.IsSelfBlock())
            {
                return _selfBlockManager?.GetUserDefinedBlock(block)?.SecurityGroup;
            }
            else if (block.IsStrategyBlock())
            {
                return _strategyBlockManager?.GetUserDefinedBlock(block)?.SecurityGroup;
            }
            else if (block.id > 0)
            {
                if (_systemBlocks.TryGetValue(block.id, out var sblock))
                {
                    // A stored null entry yields null rather than falling through to lazy
                    // creation.
                    if (sblock == null)
                    {
                        return null;
                    }
                    else
                    {
                        return sblock.SecurityGroup;
                    }
                }
                else
                {
                    // Unknown ids get a SystemBlock with no checker, whose Contains falls back to
                    // SecurityToBlock. If another thread added the same id first, TryAdd returns
                    // false and this caller still gets the group of its own new block.
                    var blockName = InitTransXml.GetBlockNameByBlockId(block);
                    if (!string.IsNullOrEmpty(blockName))
                    {
                        var newBlock = new SystemBlock(block, null);
                        _systemBlocks.TryAdd(block.id, newBlock);
                        return newBlock.SecurityGroup;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same dispatch order as GetSecurityGroup but stops before the system table, so
        /// system blocks are never returned here. IsSecurityInBlock therefore falls back to the
        /// static mapping for them.
        /// </summary>
        public IUserDefinedBlock? GetUserDefinedBlock(Block block)
        {
            if (block.id == Blocks.my_favourite.id)
            {
                return _selfStockManager;
            }
            else if (block.id == Blocks.my_recent.id)
            {
                return _recentSecurityManager;
            }
            else if (block.id == Blocks.HoldStock.id)
            {
                return _holdStockManager;
            }
            else if (block.IsSelfBlock())
            {
                return _selfBlockManager?.GetUserDefinedBlock(block);
            }
            else if (block.IsStrategyBlock())
            {
                return _strategyBlockManager?.GetUserDefinedBlock(block);
            }
            return null;
        }
    }
}
