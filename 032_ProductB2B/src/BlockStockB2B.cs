/*
 * Adapts the singleton WatchListBlockCenter store to the block interface: each edit goes to
 * WatchListBlockCenter.Instance first, and then a change notice is raised for the block id. Store
 * events come back out as this object's BlockListChanged and BlockSecuiritiesChanged events.
 * Securities edits also notify BlockStockManager.current. Getblocklist keeps a cache of
 * BlockStockSubItem objects in step with the store, and name-change notices reach only items
 * already in that cache. Cloud transfers go through BlockDataSource and record in isNetError
 * whether the last request got no answer. Start loads the local file before downloading, and Stop
 * saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.PPC.InterfaceRequest;
using Weldalio.Sdk;
using Weldalio.Core;

namespace Product.B2B
{
    public class BlockStockB2B : IBlockStockFun
    {
        public IWatchListBlockDataSource BlockDataSource { get; }

        /// <summary>
        /// Subscribes to the singleton store's events. A list change is passed on with an empty
        /// reply object, and a securities change with the block id, null and true.
        /// </summary>
        public BlockStockB2B()
        {
            WatchListBlockCenter.Instance.BlockAddedOrDeletedOrRenamed += (reply) =>
            {
                BlockListChanged?.Invoke(new BlockListChangedReplyData());
            };

            WatchListBlockCenter.Instance.SelfBlockSecuiritiesChanged += (id) =>
            {
                this.BlockSecuiritiesChanged?.Invoke(id, null, true);
            };
        }

        /// <summary>
        /// Securities changes are reported to BlockStockManager.current, not through this class's
        /// own events.
        /// </summary>
        private void RaiseBlockStockChangedEvent(int id)
        {
            BlockStockManager.current.BlockSecuritiesChanged(id);
        }

        /// <summary>
        /// The id is looked up only in the cache that Getblocklist fills, so nothing is raised
        /// before the first Getblocklist call or for an id the cache does not hold.
        /// </summary>
        private void RaiseBlockNameChangedEvent(int id)
        {
            var block = blockStockSubItemsCache.FirstOrDefault(b => b.id == id);
            if (block is not null)
            {
                block.RaiseBlockStockNameChangedEvent();
            }
        }

        public event block_list_changed_handler BlockListChanged;
        public event block_securities_changed_handler BlockSecuiritiesChanged;

        public void AddBlock(string name, int id)
        {
            WatchListBlockCenter.Instance.AddBlock(name, id);

            RaiseBlockStockChangedEvent(id);
            // For a newly added id the cache has no item yet, so this raises nothing unless an
            // item with the same id is still cached.
            RaiseBlockNameChangedEvent(id);
        }

        /// <summary>
        /// 添加自然语言板块
        /// </summary>
        public void AddIwencaiBlock(string name, int id, string Xn)
        {
            WatchListBlockCenter.Instance.AddStrangelyBlock(name, id, Xn);

            RaiseBlockStockChangedEvent(id);
            RaiseBlockNameChangedEvent(id);
        }

        /// <summary>
        /// The block is first added at the end, then the whole order is rewritten with it moved to
        /// index; the order is read from the store after the add, so it includes the new block.
        /// </summary>
        public void InsertBlock(string name, int id, int index)
        {
            AddBlock(name, id);
            SortBlockList(BlockIdsWithMovedTo(id, index));
        }

        public void InsertIwencaiBlock(string name, int id, string Xn, int index)
        {
            AddIwencaiBlock(name, id, Xn);
            SortBlockList(BlockIdsWithMovedTo(id, index));
        }

        /// <summary>
        /// The store's block order with the id put at the index (at the end past it).
        /// </summary>
        private List<int> BlockIdsWithMovedTo(int id, int index)
        {
            var ids = GetAllBlocksExpectWatchList().Select(b => b.BlockId).Where(i => i != id).ToList();
            // Example: store order 5, 7, 9 with id 7 and index 5 drops 7 to give 5, 9, clamps 5
            // down to the count 2, and gives 5, 9, 7. A negative index clamps to 0 and puts the id
            // first.
            ids.Insert(Math.Max(0, Math.Min(index, ids.Count)), id);
            return ids;
        }

        public string GetBlockName(int id)
        {
            // An unknown id gives an empty string rather than null.
            return WatchListBlockCenter.Instance.GetBlockExceptWatcList(id)?.BlockName ?? string.Empty;
        }

        public List<Security> GetSecuritysFormBlock(int id)
        {
            return GetBlockSecurities(id);
        }

        /// <summary>
        /// Reads the signed-in user's block file (once per user), then asks the cloud for its list.
        /// </summary>
        public Task Start()
        {
            WatchListBlockCenter.Instance.Load(WatchListBlockCenter.UserFilePath);
            return DownloadRequest();
        }

        public void Stop()
        {
            SaveDoc();
        }

        public void SaveDoc()
        {
            WatchListBlockCenter.Instance.Save();
        }

        /// <summary>
        /// Sends the blocks to the cloud when something changed locally (or when forced). Without a
        /// cloud data source (none is set in this product) nothing is sent and the answer is false.
        /// </summary>
        public async Task<bool> UploadRequestCloud(bool forceUpload = false)
        {
            // This reads as no source, or neither forced nor changed locally. These early returns
            // leave isNetError as it was.
            if (BlockDataSource == null || !forceUpload && !CheckIsChanged())
                return false;
            var respond = await BlockDataSource.UpdateBlockStockData(WatchListBlockCenter.Instance.GetBlockList());
            // Only a null response counts as a network error; a response that is not successful
            // does not.
            isNetError = respond == null;
            return respond?.IsSuccess == true;
        }

        /// <summary>
        /// Takes the cloud's list of the version (-1: the latest) as the blocks. Without a cloud
        /// data source the local blocks stay and the answer is false.
        /// </summary>
        public async Task<bool> DownloadRequest(long version = -1)
        {
            if (BlockDataSource == null)
                return false;
            var blockList = await BlockDataSource.FetchSelfBlocks(version);
            isNetError = blockList == null;
            if (blockList == null)
                return false;
            // The fetched list goes to the store's Replace, and the answer is true even if that
            // list is empty.
            WatchListBlockCenter.Instance.Replace(blockList);
            return true;
        }

        public async Task NotifyUpdate(int nofify_version)
        {
            // The int version widens to DownloadRequest's long parameter.
            await DownloadRequest(nofify_version);
        }

        public Task<bool> RevertCustomBlockVersion(long selectVersion)
        {
            return DownloadRequest(selectVersion);
        }

        /// <summary>
        /// Whether the last cloud request got no answer.
        /// </summary>
        public bool IsNetError()
        {
            return isNetError;
        }

        private bool isNetError;

        /// <summary>
        /// A pushed scheme change (as FuturesSelfStock takes it) fetches the cloud's version.
        /// </summary>
        public void SubscribeEvents(IPPCAggragetorEvent aggragetorEvent)
        {
            // The discard starts the download without awaiting it, so the handler returns at once
            // and a failed download is not observed here.
            aggragetorEvent.Subscribe<Weldalio.PPC.SchemeModifiedNotifyInfo>(info => _ = NotifyUpdate((int)info.Ver));
        }

        public void MoveSecuritiesAfter(int id, Security refer, List<Security> moveSecurities)
        {
            WatchListBlockCenter.Instance.MoveSecuritiesAfter(id, refer, moveSecurities.ToArray());

            RaiseBlockStockChangedEvent(id);
        }

        public void MoveSecuritiesBefore(int id, Security refer, List<Security> moveSecurities)
        {
            WatchListBlockCenter.Instance.MoveSecuritiesBefor(id, refer, moveSecurities.ToArray());

            RaiseBlockStockChangedEvent(id);
        }

        public void RemoveBlock(int id)
        {
            WatchListBlockCenter.Instance.DeleteBlock(id);

            RaiseBlockStockChangedEvent(id);
            RaiseBlockNameChangedEvent(id);
        }

        public void SortBlockList(List<int> ids)
        {
            // The id order is passed straight to the store, with no check and no event raised
            // here.
            WatchListBlockCenter.Instance.SetBlockOrder(ids);
        }

        public void UpdateIwencaiBlockXn(int id, string Xn)
        {
            WatchListBlockCenter.Instance.UpdateStrategy(id, Xn);

            // Only the name-change notice is raised; securities listeners are not told.
            RaiseBlockNameChangedEvent(id);
        }

        public void UpdateNameToBlock(int id, string name)
        {
            WatchListBlockCenter.Instance.RenameBlock(id, name);

            RaiseBlockNameChangedEvent(id);
        }

        public bool CheckIsChanged()
        {
            return WatchListBlockCenter.Instance.IsLocalDidOperation();
        }

        public void AddSecuritiesToBlock(int id, List<Security> securities)
        {
            // Only the securities notice follows, so cached names are not refreshed by this call.
            WatchListBlockCenter.Instance.AddSecurities(id, securities);

            RaiseBlockStockChangedEvent(id);
        }

        /// <summary>
        /// 股票置顶操作
        /// </summary>
        public void ChangeSecuritiesToTop(int id, List<Security> securities)
        {
            WatchListBlockCenter.Instance.SecuritiesTop(id, securities);

            RaiseBlockStockChangedEvent(id);
        }

        /// <summary>
        /// 放到底部操作
        /// </summary>
        public void ChangeSecuritiesToDown(int id, List<Security> securities)
        {
            WatchListBlockCenter.Instance.SecuritiesDown(id, securities);
            RaiseBlockStockChangedEvent(id);
        }

        /// <summary>
        /// 拖拽某支股票到某支股票后方
        /// </summary>
        public void MoveSecurityAfter(int id, Security refer, Security moveSecurity)
        {
            WatchListBlockCenter.Instance.MoveSecuritiesAfter(id, refer, moveSecurity);

            RaiseBlockStockChangedEvent(id);
        }

        /// <summary>
        /// 拖拽某支股票到某支股票前方
        /// </summary>
        public void MoveSecurityBefore(int id, Security refer, Security moveSecurity)
        {
            WatchListBlockCenter.Instance.MoveSecuritiesBefor(id, refer, moveSecurity);

            RaiseBlockStockChangedEvent(id);
        }

        public void DelSecuritiesToBlock(int id, List<Security> securities)
        {
            WatchListBlockCenter.Instance.DeleteSecurities(id, securities);
            RaiseBlockStockChangedEvent(id);
        }

        public void UpdateSecuriesToBlock(int id, List<Security> securities)
        {
            // The overwrite reaches the store before OverwriteSecuritiesAsync returns, so the
            // change event below follows it.
            WatchListBlockCenter.Instance.OverwriteSecuritiesAsync(id, securities);
            RaiseBlockStockChangedEvent(id);
        }

        public List<Security> GetBlockSecurities(int id)
        {
            var block = WatchListBlockCenter.Instance.GetBlockExceptWatcList(id);
            if (block == null)
                return new List<Security>();

            // Returns new Security copies built from market and code, so changing the list does
            // not touch the store. An unknown id gives an empty list rather than null.
            return block.Securities.Select(s => new Security(s.Market, s.Code)).ToList();
        }

        public bool IsBlockExsis(int id)
        {
            var block = WatchListBlockCenter.Instance.GetBlockExceptWatcList(id);

            return block is not null;
        }

        public List<BlockStockSubItem> Getblocklist()
        {
            var blocks = WatchListBlockCenter.Instance.GetAllBlocksExceptWatcList();
            var existBlockIds = blocks.Select(b => b.BlockId);

            // Drops cached items whose block is gone from the store. existBlockIds is a deferred
            // query over blocks, so each Contains call walks that list again.
            blockStockSubItemsCache.RemoveAll(b => !existBlockIds.Contains(b.id));

            foreach (var latestBlock in blocks)
            {
                var cachedBlock = blockStockSubItemsCache.FirstOrDefault(bl => bl.id == latestBlock.BlockId);

                // Existing items are updated in place, so callers and RaiseBlockNameChangedEvent
                // keep working with the same objects.
                if (cachedBlock is not null)
                {
                    cachedBlock.name = latestBlock.BlockName;
                    cachedBlock.securities = latestBlock.Securities.Select(s => new Security(s.Market, s.Code)).ToList();
                    cachedBlock.Version = latestBlock.StockVersion;
                }
                else
                {
                    cachedBlock = new BlockStockSubItem(latestBlock.BlockName, latestBlock.BlockId)
                    {
                        securities = latestBlock.Securities.Select(s => new Security(s.Market, s.Code)).ToList(),
                        Version = latestBlock.StockVersion
                    };
                    blockStockSubItemsCache.Add(cachedBlock);
                }

                // The xn field is written only for strategy blocks; other cached items keep the
                // value they already had.
                if (latestBlock.IsStrategyBlock)
                    cachedBlock.xn = latestBlock.StrategyContent;
            }

            // Sorts by the store's id order and returns the cache list itself, so a list a caller
            // holds changes on the next call.
            blockStockSubItemsCache.Sort(new Weldalio.Sdk.BlockStockListCoparision(existBlockIds.ToList()));
            return blockStockSubItemsCache;
        }

        private readonly List<BlockStockSubItem> blockStockSubItemsCache = new List<BlockStockSubItem>();

        public int MaxCount
        {
            get
            {
                return B2BProduct.Config.MaxStockCount;
            }
        }

        public int GetUnSystemBlockCount()
        {
            var blocks = GetAllBlocksExpectWatchList();
            if (!blocks.Any())
                return 0;

            // Counts blocks whose id is 232 or higher; with no blocks the answer is 0.
            return blocks.Count(b => b.BlockId >= 232);
        }

        public string GetBlockXn(int id)
        {
            var block = WatchListBlockCenter.Instance.GetBlockExceptWatcList(id);
            if (block is not null)
            {
                // StrategyContent is returned for any block that is found, whether or not it is a
                // strategy block.
                return block.StrategyContent;
            }
            return string.Empty;
        }

        private List<VersionBlock> GetAllBlocksExpectWatchList()
        {
            return WatchListBlockCenter.Instance.GetAllBlocksExceptWatcList();
        }

        public Block GetNewBlock(int StartId)
        {
            // Scans ids upward from the larger of PartOneStartId and StartId. It returns the first
            // default block that passes the self-or-strategy check and is not already in the
            // store.
            for (int i = SelfAndStrategyBlockId.PartOneStartId; i <= SelfAndStrategyBlockId.PartTwoEndId; i++)
            {
                if (i >= StartId)
                {
                    var block = this.GetDefaultBlock(i);
                    if (block.IsSelfBlockOrStrategyBlock() && !IsBlockExsis(block.id))
                    {
                        return block;
                    }
                }
            }

            // Reached when every id up to PartTwoEndId is rejected or taken.
            return Weldalio.DataModel.Business.Blocks.bad;
        }

        public bool IsSelfBlockOrStrategyBlock(Block block)
        {
            return IsSelfBlockOrStrategyBlockId(block.id);
        }

        public static bool IsSelfBlockOrStrategyBlockId(int id)
        {
            // Part two is bounded by PartTwoStartId + 101 here, not by PartTwoEndId.
            return id >= SelfAndStrategyBlockId.PartOneStartId && id <= SelfAndStrategyBlockId.PartOneEndId
                      || id >= SelfAndStrategyBlockId.PartTwoStartId && id <= SelfAndStrategyBlockId.PartTwoStartId + 101;
        }

        public Block GetDefaultBlock(int id)
        {
            var cnt = 0;
            if (id >= SelfAndStrategyBlockId.PartOneStartId && id <= SelfAndStrategyBlockId.PartOneEndId)
            {
                // The first part counts from 1, so id PartOneStartId gives the name 板块1.
                cnt = id - SelfAndStrategyBlockId.PartOneStartId + 1;
            }
            else
            {
                // Any id outside part one takes this branch; id PartTwoStartId gives 9, so it is
                // named 板块9.
                cnt = id - SelfAndStrategyBlockId.PartTwoStartId + 10 - 1;
            }
            var name = $"板块{cnt}";
            return new Block(id, name);
        }

        /// <summary>
        /// 板块是否超过配置的最大个数
        /// </summary>
        public bool IsOverMaxCount(int id)
        {
            var securities = GetBlockSecurities(id);
            // The limit is inclusive. With MaxCount 500, a block holding exactly 500 securities
            // already counts as over.
            if (securities != null && securities.Count >= MaxCount)
            {
                return true;
            }

            return false;
        }
        //外面不需要感知锁信息，只有自选从Level1过来的的板块设置了Lock
        public void SetBlockLock(int id, bool islock)
        {

            // Lock state is not stored, so setting does nothing and GetBlockLock always answers
            // false.
            return;
        }
        public bool GetBlockLock(int id)
        {
            return false;
        }

    }
}
