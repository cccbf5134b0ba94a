using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 自选板块管理：the one entry through which widgets and the context read and change the
    /// user's blocks. The blocks themselves are kept by the product's IBlockStockFun service
    /// (AppService); this class passes each call on to it and hands the service's list and
    /// securities changes (its events, and BlockSecuritiesChanged) and the lock changes to the
    /// registered listeners. Strategy blocks are the blocks that carry a query (xn).
    /// </summary>
    public class BlockStockManager
    {
        public static BlockStockManager current { get; } = new BlockStockManager();

        private readonly object _sync = new object();
        private readonly List<Action<ReplyData>> _listHandlers = new List<Action<ReplyData>>();
        private readonly List<Action<ReplyData>> _securitiesHandlers = new List<Action<ReplyData>>();
        private readonly List<Action<int, bool>> _lockHandlers = new List<Action<int, bool>>();
        private IBlockStockFun _subscribed;
        private int? _maxCount;

        /// <summary>
        /// The product's block service, null until the product registers one.
        /// </summary>
        public IBlockStockFun Service
        {
            get
            {
                IBlockStockFun service = AppService.GetService<IBlockStockFun>();
                if (service != null && !ReferenceEquals(service, _subscribed))
                {
                    lock (_sync)
                    {
                        if (!ReferenceEquals(service, _subscribed))
                        {
                            if (_subscribed != null)
                            {
                                _subscribed.BlockListChanged -= OnServiceBlockListChanged;
                                _subscribed.BlockSecuiritiesChanged -= OnServiceBlockSecuritiesChanged;
                            }
                            service.BlockListChanged += OnServiceBlockListChanged;
                            service.BlockSecuiritiesChanged += OnServiceBlockSecuritiesChanged;
                            _subscribed = service;
                        }
                    }
                }
                return service;
            }
        }

        public static string GetBlockName(int id)
        {
            return current.Service?.GetBlockName(id) ?? string.Empty;
        }

        /// <summary>
        /// Most securities a block holds; a value set here wins over the service's.
        /// </summary>
        public int MaxCount
        {
            get => _maxCount ?? Service?.MaxCount ?? 0;
            set => _maxCount = value;
        }

        #region blocks

        public List<BlockStockSubItem> GetBlockList()
        {
            return Service?.Getblocklist() ?? new List<BlockStockSubItem>();
        }

        public List<BlockStockSubItem> GetStragyBlockList()
        {
            return GetBlockList().Where(b => !string.IsNullOrEmpty(b.xn)).ToList();
        }

        public int GetAllBlockListCount()
        {
            return GetBlockList().Count;
        }

        public int GetUnSystemBlockCount()
        {
            return Service?.GetUnSystemBlockCount() ?? 0;
        }

        public bool IsBlockExsis(int id)
        {
            return Service?.IsBlockExsis(id) ?? false;
        }

        /// <summary>
        /// The id of the block whose name or stock-pick query (xn) is the text, or
        /// <see cref="SpecialBlockId.HEVOW_NONE_ID"/> when none is (the web pages' "block exists" check).
        /// </summary>
        public int IsBlockExsis(string query)
        {
            var block = GetBlockList().FirstOrDefault(b => b.name == query || (!string.IsNullOrEmpty(b.xn) && b.xn == query));
            return block?.id ?? (int)SpecialBlockId.HEVOW_NONE_ID;
        }

        public Block GetNewBlock(int StartId)
        {
            return Service?.GetNewBlock(StartId) ?? Blocks.bad;
        }

        public Block GetDefaultBlock(int id)
        {
            return Service?.GetDefaultBlock(id) ?? Blocks.bad;
        }

        public void AddBlock(string name, int id)
        {
            Service?.AddBlock(name, id);
        }

        public void InsertBlock(string name, int id, int index = 0)
        {
            Service?.InsertBlock(name, id, index);
        }

        /// <summary>
        /// 添加自然语言（问财）板块
        /// </summary>
        public void AddIwencaiBlock(string name, int id, string Xn)
        {
            Service?.AddIwencaiBlock(name, id, Xn);
        }

        /// <summary>
        /// 插入自然语言（问财）板块，位置同 InsertBlock
        /// </summary>
        public void InsertIwencaiBlock(string name, int id, string Xn, int index = 0)
        {
            Service?.InsertIwencaiBlock(name, id, Xn, index);
        }

        /// <summary>
        /// False when there was no such block.
        /// </summary>
        public bool RemoveBlock(int id)
        {
            if (!IsBlockExsis(id))
            {
                return false;
            }
            Service.RemoveBlock(id);
            return true;
        }

        public void UpdateNameToBlock(int id, string name)
        {
            Service?.UpdateNameToBlock(id, name);
        }

        public string GetBlockXn(int id)
        {
            return Service?.GetBlockXn(id) ?? string.Empty;
        }

        public void UpdateIwencaiBlockXn(int id, string Xn)
        {
            Service?.UpdateIwencaiBlockXn(id, Xn);
        }

        public void SortBlockList(List<int> ids)
        {
            Service?.SortBlockList(ids);
        }

        public void SetBlockLock(int id, bool islock)
        {
            Service?.SetBlockLock(id, islock);
            foreach (var handler in Snapshot(_lockHandlers))
            {
                handler(id, islock);
            }
        }

        public bool GetBlockLock(int id)
        {
            return Service?.GetBlockLock(id) ?? false;
        }

        #endregion

        #region securities

        public List<Security> GetBlockSecurities(int id)
        {
            return Service?.GetBlockSecurities(id) ?? new List<Security>();
        }

        public bool IsInBlock(int id, Security security)
        {
            return GetBlockSecurities(id).Contains(security);
        }

        public bool IsInBlock(Block block, Security security)
        {
            return block != null && IsInBlock(block.id, security);
        }

        public void AddSecurityToBlock(int id, IEnumerable<Security> securities)
        {
            Service?.AddSecuritiesToBlock(id, securities?.ToList());
        }

        public void DelSecurityToBlock(int id, List<Security> securities)
        {
            Service?.DelSecuritiesToBlock(id, securities);
        }

        public void DeleteSecurityFromBlock(int id, List<Security> securities)
        {
            DelSecurityToBlock(id, securities);
        }

        public void UpdateSecuriesToBlock(int id, IEnumerable<Security> securities)
        {
            Service?.UpdateSecuriesToBlock(id, securities?.ToList());
        }

        public void ChangeSecuritiesToTop(int id, List<Security> securities)
        {
            Service?.ChangeSecuritiesToTop(id, securities);
        }

        public void ChangeSecuritiesToDown(int id, List<Security> securities)
        {
            Service?.ChangeSecuritiesToDown(id, securities);
        }

        public void MoveSecurityAfter(int id, Security refer, Security moveSecurity)
        {
            Service?.MoveSecurityAfter(id, refer, moveSecurity);
        }

        public void MoveSecurityBefore(int id, Security refer, Security moveSecurity)
        {
            Service?.MoveSecurityBefore(id, refer, moveSecurity);
        }

        public void MoveSecuritiesAfter(int id, Security refer, List<Security> moveSecurities)
        {
            Service?.MoveSecuritiesAfter(id, refer, moveSecurities);
        }

        public void MoveSecuritiesBefore(int id, Security refer, List<Security> moveSecurities)
        {
            Service?.MoveSecuritiesBefore(id, refer, moveSecurities);
        }

        /// <summary>
        /// Tells the securities listeners that block id changed; they read it again.
        /// </summary>
        public void BlockSecuritiesChanged(int id)
        {
            RaiseBlockSecuritiesChanged(new BlockSecuritiesChangedReplyData(id) { ReloadAll = true });
        }

        #endregion

        #region storage and cloud

        public void Save()
        {
            Service?.SaveDoc();
        }

        /// <summary>
        /// Uploads the local changes.
        /// </summary>
        public Task AsyncUpdate()
        {
            return Service?.UploadRequestCloud() ?? Task.CompletedTask;
        }

        /// <summary>
        /// Takes the cloud's blocks.
        /// </summary>
        public Task syncUpdate()
        {
            return Service?.DownloadRequest() ?? Task.CompletedTask;
        }

        /// <summary>
        /// Announces changes made block by block: the list listeners hear one update, and the
        /// changes are uploaded.
        /// </summary>
        public Task NotifyUpdate()
        {
            RaiseBlockListChanged(0, BlockListChangedAction.Update);
            return AsyncUpdate();
        }

        public bool isNetError()
        {
            return Service?.IsNetError() ?? false;
        }

        #endregion

        #region listeners

        public void RegistorBlockList(Action<ReplyData> handler) => Add(_listHandlers, handler);

        public void UnregistorBlockList(Action<ReplyData> handler) => Remove(_listHandlers, handler);

        public void UnRegistorBlockList(Action<ReplyData> handler) => Remove(_listHandlers, handler);

        public void RegistorBlockSecurities(Action<ReplyData> handler) => Add(_securitiesHandlers, handler);

        public void UnregistorBlockSecurities(Action<ReplyData> handler) => Remove(_securitiesHandlers, handler);

        public void UnRegistorBlockSecurities(Action<ReplyData> handler) => Remove(_securitiesHandlers, handler);

        public void RegistorBlockLockChange(Action<int, bool> handler) => Add(_lockHandlers, handler);

        public void UnregistorBlockLockChange(Action<int, bool> handler) => Remove(_lockHandlers, handler);

        private void OnServiceBlockListChanged(ReplyData data)
        {
            foreach (var handler in Snapshot(_listHandlers))
            {
                handler(data);
            }
        }

        private void OnServiceBlockSecuritiesChanged(int id, List<Security> listSecurities, bool reloadAll)
        {
            RaiseBlockSecuritiesChanged(new BlockSecuritiesChangedReplyData(id)
            {
                ReloadAll = reloadAll,
                AddSecurities = listSecurities ?? new List<Security>(),
            });
        }

        private void RaiseBlockListChanged(int id, BlockListChangedAction action)
        {
            OnServiceBlockListChanged(new BlockListChangedReplyData { id = id, Action = action });
        }

        private void RaiseBlockSecuritiesChanged(BlockSecuritiesChangedReplyData data)
        {
            foreach (var handler in Snapshot(_securitiesHandlers))
            {
                handler(data);
            }
        }

        private void Add<T>(List<T> handlers, T handler) where T : class
        {
            if (handler == null)
            {
                return;
            }
            lock (_sync)
            {
                if (!handlers.Contains(handler))
                {
                    handlers.Add(handler);
                }
            }
        }

        private void Remove<T>(List<T> handlers, T handler) where T : class
        {
            lock (_sync)
            {
                handlers.Remove(handler);
            }
        }

        private List<T> Snapshot<T>(List<T> handlers)
        {
            lock (_sync)
            {
                return handlers.ToList();
            }
        }

        #endregion
    }
}
