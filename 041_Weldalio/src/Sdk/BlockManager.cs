/*
 * Manages a user's stock blocks (watch lists) and a separate favorites list. It wraps a
 * BlockStockList, stores it as JSON in a per-account file, and raises BlocksChanged and
 * FavoritesChanged. A single lazily built instance wires two paths in its constructor. List
 * changes lead to a save, preceded by a cloud download and upload when an upload is flagged. Cloud
 * sync results are written back into the list. Load must run first: it restores items, the sort
 * order and the change flags from disk, then starts the cloud helper with the stored version and
 * sort string.
 */
#nullable enable
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using WeldalioNext.Glue;
using WeldalioNext.Glue.SelfBlock;
using WeldalioNext.Interop.Quote;
using Newtonsoft.Json;
using WeldalioNext.Util;
using WeldalioNext.Util.Common;
using WeldalioNext.Util.Platform;
using WeldalioNext.Util.Helpers;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Sdk.SelfBlock;
using BaseAuth = Weldalio.Core.Common.BaseAuth;
using Logger = Weldalio.Core.Protocols.Logger;
using Avalonia;

namespace Weldalio.Sdk;

public class RegexInfo
{
    public string? RegexString;
    public WildCardsType WildCards;

    public RegexInfo(string Regex)
    {
        // A lone "*" matches every security and leaves RegexString null. Any other text containing
        // "*" has all asterisks stripped, so "60*" becomes "60" with WildCardType. Text without an
        // asterisk is kept whole as an exact Security match.
        if (Regex == "*")
            WildCards = WildCardsType.AllSecurity;
        else if (Regex.Contains("*"))
        {
            RegexString = Regex.Replace("*", "");
            WildCards = WildCardsType.WildCardType;
        }
        else
        {
            WildCards = WildCardsType.Security;
            RegexString = Regex;
        }
    }

    /// <summary>
    /// Leaves RegexString null and WildCards at its default value.
    /// </summary>
    public RegexInfo()
    {
    }
}

public class BlocksChangedEventArgs : EventArgs
{
    /// <summary>
    /// Must be set by the creator; in this class favorites always come first.
    /// </summary>
    public IEnumerable<BlockStockItem> Blocks { get; init; } = null!;
}

public class FavoritesChangedEventArgs : EventArgs
{
    public IEnumerable<Security> Securites { get; init; } = null!;
}

/// <summary>
/// 自选股管理
/// </summary>
public class BlockManager
{
    public event BlocksChangedEventHandler? BlocksChanged;
    public event FavoritesChangedEventHandler? FavoritesChanged;

    private BlockManager()
    {
        // The handler is async, so the list's raiser does not wait for it. With NeedUpload, it
        // downloads before uploading and then saves the whole list instead of e.List.
        _blockStockList.BlockListChanged += async (sender, e) =>
        {
            if (e.NeedUpload)
            {
                await _cloud.Download();
                await this._cloud.Upload();
                this.Save(_blockStockList.AllBlocks());
            }
            else this.Save(e.List);
        };

        // Each account gets its own folder, created if missing. The cast requires the current
        // token info to be a BaseAuth, otherwise construction throws.
        var filePath = AppPath.GetAndMakeSureFolderCreated(Path.Combine(AppPath.UserFolder, ((BaseAuth) DataCenter.Current.UserToken.Info).Account));

        _fileName = Path.Combine(filePath, "SelfBlocks.json");
        _cloud.SynchronizeChanged += (_, e) =>
        {
            // Cloud blocks replace the local items. The rise-rate flag is then applied again so
            // the new items keep the current display mode.
            _blockStockList.ReplaceItems((List<BlockStockItem>) e.Blocks, true);
            SwitchRiseRate(_isOpenRiseRate);
        };
    }

    /// <summary>
    /// 获取下一个的block
    /// </summary>
    /// <returns></returns>
    public Block? GetNextBlock()
    {
        // The favorites item is always included, so the list passed on is never empty, even before
        // Load has filled the cache.
        var tmpList = new List<BlockStockItem> {_favoriteStock};
        if (_cacheItems != null)
        {
            tmpList.AddRange(_cacheItems!);
        }

        return GetNextBlock(tmpList);
    }

    /// <summary>
    /// Guards only the double-checked creation in Instance.
    /// </summary>
    private static object _lock = new object();

    /// <summary>
    /// 获取下一个可以用的板块
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    public Block? GetNextBlock(IEnumerable<BlockStockItem> list)
    {

        // Each existing id is tried in ascending order, and the first free successor wins. For
        // example, ids {35, 36} give next(35)=36 (taken), then next(36)=37 (free), so 37 is
        // returned. The default name counts existing self blocks: with 2 of them it is "板块3".
        var ids = list.Select(t => t.Id).OrderBy(t => t);
        var selfCount = list.Count(t => t.IsSelfBlock);
        var names = list.Select(t => t.Name);
        var id = 0;
        foreach (var i in ids)
        {
            id = GetNextId(i);
            if (ids.Contains(id) == false && id != int.MinValue)
                return new Block(id, DecorateBlockName($"板块{selfCount + 1}", names));
        }

        // Reached when no successor was free. The successor of the largest id is taken, and one
        // more is added to it. An invalid successor means no block can be made, so null is
        // returned.
        var maxId = GetNextId(ids.Max());
        if (maxId == int.MinValue)
            return null;
        id = maxId + 1;
        return new Block(id, DecorateBlockName($"板块{selfCount + 1}", names));
    }

    private string DecorateBlockName(string name, IEnumerable<string> names)
    {
        // Letters A to Z are appended in turn, so "板块3" becomes "板块3A" if the plain name exists.
        // If all 26 are taken, the undecorated name is returned anyway.
        if (names.Any(t => t.Equals(name)))
        {
            for (byte i = 65; i <= 90; i++)
            {
                var tmpName = name + Encoding.Default.GetString(new[] {i});
                if (!names.Any(t => t.Equals(tmpName)))
                    return tmpName;
            }
        }

        return name;
    }

    private static int GetNextId(int id)
    {
        // Valid ids lie in two ranges: -1 leads to 35, 35 to 42 step by one, 42 jumps to 233, and
        // 233 to 523 step by one. Every other input, including 523 itself, yields int.MinValue as
        // "no next id".
        return id switch
        {
            -1 => 35,
            >= 35 and < 42 => id + 1,
            42 => 233,
            >= 233 and < 523 => id + 1,
            _ => int.MinValue
        };
    }

    /// <summary>
    /// Set by adds, removals, moves and merges. It is cleared only by ResetChangeMark, and it is
    /// persisted and restored through the config file.
    /// </summary>
    public bool IsBlockListChanged { get; private set; }
    public List<int> RemovedIds => _blockStockList.RemovedIds;
    public int Count => _blockStockList.Count;

    public static BlockManager Instance
    {
        get
        {
            // Double-checked locking: the lock is taken only while no instance exists yet.
            if (_instance == null)
            {
                lock(_lock)
                {
                    if (_instance == null)
                        _instance = new BlockManager();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// 自选板块列表
    /// </summary>
    private readonly BlockStockList _blockStockList = new BlockStockList();

    /// <summary>
    /// Favorites are kept outside _blockStockList. Every method here special-cases
    /// Blocks.my_favourite to reach this item.
    /// </summary>
    private readonly FavoriteStockItem _favoriteStock = new FavoriteStockItem();
    private readonly object _sync = new();
    private readonly CloudBlock _cloud = new();

    private string _sortStr = "";
    private readonly string? _fileName;

    /// <summary>
    /// Holds the last loaded or saved items. It stays null until Load or Save sets it, which
    /// RaiseBlocksChange and GetNextBlock check for.
    /// </summary>
    private IEnumerable<BlockStockItem> _cacheItems = null!;
    private long _cloudVersion;
    private bool _isOpenRiseRate;

    public bool IsValidName(string name)
    {
        return _blockStockList.IsValidName(name);
    }

    /// <summary>
    /// 添加板块
    /// </summary>
    /// <param name="block"></param>
    public void AddBlock(Block block)
    {
        IsBlockListChanged = true;
        _blockStockList.Add(block);
    }

    public void AddBlockStockItem(BlockStockItem item, bool notifyChanged = true)
    {
        _blockStockList.Add(item, notifyChanged);

    }

    /// <summary>
    /// 按照ids排顺序。
    /// </summary>
    /// <param name="ids"></param>
    public void SortItems(IList<int> ids)
    {
        this._blockStockList.Sort(ids);
    }
    public void RemoveBlock(Block block, bool raiseListChange = true, bool addToRemovedList = true)
    {
        // The change flag is set only when the removal is also recorded in the removed-id list.
        if (addToRemovedList)
            IsBlockListChanged = true;
        _blockStockList.Remove(block, raiseListChange, addToRemovedList);
    }

    public void RemoveBlock(int id)
    {
        // Removes silently: no list-change event is raised and the id is not recorded as removed.
        _blockStockList.Remove(id, raiseListChange: false, false);
    }

    public BlockStockItem? SelectBlock(Block block)
    {
        if (block == Blocks.my_favourite)
            return this._favoriteStock;
        return this._blockStockList.Select(block);
    }

    /// <summary>
    /// 添加股票到指定板块
    /// </summary>
    /// <param name="block"></param>
    /// <param name="securities"></param>
    public void AddSecurityToBlock(Block block, List<Security> securities, bool isAddToTop)
    {
        // Favorites are updated locally, and listeners get the full current favorites list, not
        // just the added securities.
        if (block == Blocks.my_favourite)
        {
            securities.ForEach(t => _favoriteStock.AddSecurity(t, isAddToTop));
            FavoritesChanged?.Invoke(this,
                new FavoritesChangedEventArgs() {Securites = _favoriteStock.GetSecurityList()});
            return;
        }

        _blockStockList.AddSecurity(block, securities, raiseChangedEvent: true, toFirst: isAddToTop);
    }

    /// <summary>
    /// 从指定板块删除股票
    /// </summary>
    /// <param name="block"></param>
    /// <param name="securities"></param>
    public void RemoveSecurityFromBlock(Block block, List<Security> securities)
    {
        if (block == Blocks.my_favourite)
        {
            securities.ForEach(t => _favoriteStock.RemoveSecurity(t));
            FavoritesChanged?.Invoke(this,
                new FavoritesChangedEventArgs() {Securites = _favoriteStock.GetSecurityList()});
            return;
        }

        _blockStockList.DeleteSecurity(block, securities);
    }

    /// <summary>
    /// 对板块重命名
    /// </summary>
    /// <param name="block"></param>
    /// <param name="name"></param>
    public void RenameBlock(Block block, string name)
    {
        _blockStockList.Rename(block, name);
    }

    /// <summary>
    /// 置顶行情列表的证券
    /// </summary>
    /// <param name="block"></param>
    /// <param name="security"></param>
    public void MoveSecurityToTop(Block block, Security security)
    {
        if (block != Blocks.my_favourite)
        {
            var securityList = new List<Security> {security};

            // Deleting without an event and then re-adding at the top moves the security.
            // Favorites cannot be reordered this way.
            _blockStockList.DeleteSecurity(block, securityList, false);
            _blockStockList.AddSecurity(block, securityList, true, true);
            IsBlockListChanged = true;
        }
    }

    public void MoveSecurityToBottom(Block block, Security security)
    {
        if (block != Blocks.my_favourite)
        {
            var securityList = new List<Security> {security};

            _blockStockList.DeleteSecurity(block, securityList, false);
            // Re-adding with default arguments places the security at the end.
            _blockStockList.AddSecurity(block, securityList);
            IsBlockListChanged = true;
        }
    }

    /// <summary>
    /// 移动板块中的证券到target之前
    /// </summary>
    /// <param name="block"></param>
    /// <param name="target"></param>
    /// <param name="moved"></param>
    public void MoveSecurityBefore(Block block, Security target, Security moved)
    {
        if (target != null && moved != null && block != Blocks.my_favourite)
        {
            _blockStockList.MoveSecurity(block, target, moved);
            IsBlockListChanged = true;
        }
    }
/// <summary>
/// 移动板块中的证券到target之后
/// </summary>
/// <param name="block"></param>
/// <param name="target"></param>
/// <param name="moved"></param>
    public void MoveSecurityAfter(Block block, Security target, Security moved)
    {
        if (target != null && moved != null && block != Blocks.my_favourite)
        {
            // The trailing false places the moved security after the target instead of before it.
            _blockStockList.MoveSecurity(block, target, moved, false);
            IsBlockListChanged = true;
        }
    }

    #region 合并10.45自选股板块

    /// <summary>
    /// 10.45自选股列表
    /// </summary>
    /// <returns></returns>
    public List<BlockStockItem> GetDuplicateList()
    {
        // The favorites entry is a clone, so callers can edit the result without touching the live
        // favorites. Only duplicates with an empty XN are added after it.
        var dupList = new List<BlockStockItem> {_favoriteStock.Clone<FavoriteStockItem>()!};
        var dupByNameList = _blockStockList.GetDuplicateList().Where(it => string.IsNullOrEmpty(it.XN));
        if (dupByNameList != null) dupList.AddRange(dupByNameList);
        return dupList;
    }

    public void MergeBlocks(IList<BlockStockItem> list)
    {
        // Merging happens only if the incoming list contains a favorites entry. Without one,
        // nothing is merged.
        var favorite = list.FirstOrDefault(t => t.Block == Blocks.my_favourite);
        if (favorite != null)
        {
            // Listeners get the incoming favorites before the local list is replaced. The
            // favorites entry is then removed from the caller's list, so only ordinary blocks
            // reach _blockStockList.MergeBlocks.
            FavoritesChanged?.Invoke(this, new FavoritesChangedEventArgs() {Securites = favorite.Securities});
            _favoriteStock.RemoveAllSecurity();
            _favoriteStock.AddSecurityRange(favorite.Securities, true);
            list.Remove(favorite);
            IsBlockListChanged = true;
            _blockStockList.MergeBlocks(list);
        }
    }

    #endregion

    public void Load()
    {
        // Guests who still need an invitation skip everything, including the BlocksChanged event
        // and cloud initialisation.
        if (DataCenter.Current.UserToken.IsGuest &&
            Singleton<FunctionSwitchHelper>.GetInstance().IsNeedGuestInvitation)
            return;
        lock (_sync)
        {
            if (File.Exists(_fileName))
            {
                var configText = File.ReadAllText(_fileName);
                List<BlockStockItem>? items;
                List<int>? removedIds = null;
                try
                {
                     var config = JsonConvert.DeserializeObject<BlockConfig>(configText)
                                  ?? new BlockConfig { Items = new List<BlockStockItem>() };
                    _cloudVersion = config.Version;
                    // Without a stored sort string, one is built from the item ids in hex. Ids 35
                    // and 233 give "23,E9".
                    _sortStr = string.IsNullOrEmpty(config.SortStr)
                        ? string.Join(",", config.Items.Select(t => t.Id.ToString("X")))
                        : config.SortStr;
                    IsBlockListChanged = config.IsListChanged;
                    items = config.Items;
                    removedIds = config.RemovedIds;
                }
                catch (JsonSerializationException)
                {
                    // A file that is not a BlockConfig is read as a plain item array. Every block
                    // is marked changed and the version is reset to 0, so the data is treated as
                    // unsynced. _sortStr keeps its previous value, and removedIds stays null.
                    items = JsonConvert.DeserializeObject<List<BlockStockItem>>(configText);
                    items.ForEach(t => t.SetBlockChange());
                    IsBlockListChanged = true;
                    _cloudVersion = 0;
                }

                _blockStockList.Clear();
                _blockStockList.ReplaceItems(items, false);
                _blockStockList.RemovedIds = removedIds;

                string[] from = _sortStr.Split(',');
                var ids = new List<int>();
                foreach (var s in from)
                {
                    // Ids are parsed back as hex. Empty or malformed tokens are skipped, so an
                    // empty sort string passes an empty id list to Sort.
                    if (int.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var id))
                    {
                        ids.Add(id);
                    }
                }

                _blockStockList.Sort(ids);
                this._cacheItems = _blockStockList.AllBlocks();
            }
        }

        // Runs even when no file exists, so listeners still receive at least the favorites item.
        RaiseBlocksChange();
        _cloud.Init(this, _cloudVersion, this._sortStr);
    }

    /// <summary>
    /// 周期变成10.45秒级，导致股价后面不显示。
    /// /// bug 68673
    /// </summary>
    /// <param name="isOpen"></param>
    public void SwitchRiseRate(bool isOpen)
    {
        // The flag is stored so that cloud sync replacements can apply it again to new items.
        _isOpenRiseRate = isOpen;
        _blockStockList.SwitchRiseRate(isOpen);
    }

    public void UpdateFavoriteStocks(List<Security> securities)
    {
        // Favorites are replaced wholesale. This raises BlocksChanged rather than
        // FavoritesChanged.
        _favoriteStock.RemoveAllSecurity();
        _favoriteStock.AddSecurityRange(securities, true);
        RaiseBlocksChange();
    }

    public void StartSynchronize() =>_cloud?.StartSynchronize();
    public void StopSynchronize() => _cloud?.StopSynchronize();
    public List<BlockStockItem> ChangedBlocks() => _blockStockList.ChangedBlocks();
    public List<BlockStockItem> AllBlocks() => _blockStockList.AllBlocks();
    public void ResetChangeMark()
    {
        IsBlockListChanged = false;
        _blockStockList.ResetChangedMark();
    }

    private void Save(IEnumerable<BlockStockItem> items)
    {
        lock (_sync)
        {
            try
            {
                if (!File.Exists(_fileName))
                    File.Create(_fileName!).Close();
                AvaloniaLocator.Current.GetService<IFormulas>().AddAccess777Rule(_fileName!);
                // Version and sort string come from the cloud helper, not from the _sortStr loaded
                // here. The items must be a List<BlockStockItem>, otherwise the cast fails and the
                // failure is only logged.
                File.WriteAllText(_fileName!, JsonConvert.SerializeObject(new BlockConfig
                    {
                        Items = (List<BlockStockItem>) items,
                        Version = _cloud.Version,
                        SortStr = _cloud.SortStr,
                        IsListChanged = IsBlockListChanged,
                        RemovedIds = RemovedIds
                    },
                    Formatting.Indented));
                // The cache is updated only after a successful write. On any exception, the cache
                // and the event are both skipped, and the error is logged as a warning.
                _cacheItems = items;
                RaiseBlocksChange();

            }
            catch (Exception exception)
            {
                Logger.Warning(exception.Message, true);
            }
        }
    }

    private void RaiseBlocksChange()
    {
        // Favorites always come first, followed by the cached blocks, if any.
        var tmpList = new List<BlockStockItem> {_favoriteStock};
        if (_cacheItems != null)
        {
            tmpList.AddRange(_cacheItems!);
        }
        BlocksChanged?.Invoke(this, new BlocksChangedEventArgs() {Blocks = tmpList});
    }

    /// <summary>
    /// Created on first access to Instance under _lock.
    /// </summary>
    private static BlockManager? _instance;
}
