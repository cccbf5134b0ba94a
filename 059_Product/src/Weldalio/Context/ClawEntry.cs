/*
 * Manages a directory of pages and, for each page, a collection of selected and unselected tab
 * items that the UI arranges by dragging. The directory comes from a per-user JSON file or, when
 * that is absent or empty, from a built-in default list. Each page's collection is loaded on first
 * request from a per-user XML file, else from a shared defaults JSON, and then cached in memory.
 * Navigation and edits publish events through the event aggregator so the UI can react, and edits
 * other than AddCustomPage stay in memory until Save writes the cached collections and the
 * directory back to disk. Artifact ids are also tracked as previews or temporary windows, so
 * GetClawPage can resolve which page an artifact belongs to.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Weldalio.Context.Misc;
using Weldalio.Context.Tools;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.Util;
using Weldalio.NanoApps;
using static Weldalio.Sdk.WeldalioContextHelper;

namespace Weldalio.Context;

/// <summary>
/// Used as one shared instance through Singleton, with a private constructor; state is held in
/// plain fields, and only the item cache is a concurrent dictionary.
/// </summary>
internal class ClawEntry : Singleton<ClawEntry>, IClawEntry, IWeldalioInterface
{
    /// <summary>
    /// Built-in page order, used when the user has no saved directory. The expand page is the only
    /// node with sub-entries, which IsFavoritePage, GetClawPage and GetExpandEntry rely on to find
    /// sub-pages. Titles are read from Theme.Strings when the instance is built.
    /// </summary>
    private readonly List<EntryNode> _defaultEntryDirectory = new List<EntryNode>
    {
        new() { UniqueId = PageNames.FavouritesPage, Key = Theme.Strings["TitleTag.SelfStock"] },
        new()
        {
            UniqueId = PageNames.ChineseMarketPage,
            Key = Theme.Strings["TitleTag.ShanghaiShenzhen"]
        },
        new() { UniqueId = PageNames.HkPage, Key = Theme.Strings["TitleTag.HKStock"] },
        new() { UniqueId = PageNames.UsaPage, Key = Theme.Strings["TitleTag.UsaStock"] },
        new() { UniqueId = PageNames.UkPage, Key = Theme.Strings["TitleTag.UKStock"] }, //英股
        new() { UniqueId = PageNames.GlobalMarketPage, Key = Theme.Strings["TitleTag.GlobalMarket"] },
        new EntryNode
        {
            UniqueId = PageNames.ExpandPage, Key = Theme.Strings["TitleTag.ExPand"],
            SubEntries = new List<EntryNode>
            {
                new() { UniqueId = PageNames.NewThreeBoardPage, Key = Theme.Strings["TitleTag.NewThreeBoard"] },
                new() { UniqueId = PageNames.FuturesPage, Key = Theme.Strings["TitleTag.Futures"] },
                new() { UniqueId = PageNames.OptionPage, Key = Theme.Strings["Product.Option"] },
                new() { UniqueId = PageNames.ShangHaiGoldPage, Key = Theme.Strings["TitleTag.ShangHaiGold"] },
                new() { UniqueId = PageNames.BondsPage, Key = Theme.Strings["TitleTag.Bonds"] },
                new() { UniqueId = PageNames.ForeignExchangePage, Key = Theme.Strings["TitleTag.ForeignExchange"] }
            }
        }, //扩展
        new() { UniqueId = PageNames.IwencaiPage, Key = Theme.Strings["TitleTag.Iwencai"] }, //问财
        new() { UniqueId = PageNames.DiscoveryPage, Key = Theme.Strings["TitleTag.Discovery"] }, //发现
        new() { UniqueId = PageNames.InfoPage, Key = Theme.Strings["TitleTag.Infomation"] }
    };

    /// <summary>
    /// Sub-pages that the main widget does not open as pages of their own. Navigation to any of
    /// them goes to the expand page, and an ExpandPageEvent names the sub-page to show.
    /// </summary>
    private readonly List<string> _expandPageDic = new List<string>
    {
        PageNames.NewThreeBoardPage, PageNames.FuturesPage, PageNames.OptionPage, PageNames.ShangHaiGoldPage
        , PageNames.BondsPage, PageNames.ForeignExchangePage
    };

    /// <summary>
    /// Only its keys are read, as a membership test in GoToPage and SaveLumi. A page absent here is
    /// navigated to directly, the same as a listed page outside the expand set.
    /// </summary>
    private readonly Dictionary<string, string>
        _defaultPageKey = new Dictionary<string, string>
        {
            { PageNames.FavouritesPage, "TitleTag.SelfStock" },
            { PageNames.ChineseMarketPage, "TitleTag.ShanghaiShenzhen" },
            { PageNames.HkPage, "TitleTag.HKStock" },
            { PageNames.UsaPage, "TitleTag.UsaStock" },
            { PageNames.UkPage, "TitleTag.UKStock" }, //英股
            { PageNames.ExpandPage, "TitleTag.ExPand" }, //扩展
            { PageNames.GlobalMarketPage, "TitleTag.GlobalMarket" },
            { PageNames.NewThreeBoardPage, "TitleTag.NewThreeBoard" },
            { PageNames.FuturesPage, "TitleTag.Futures" },
            { PageNames.ShangHaiGoldPage, "TitleTag.ShangHaiGold" },
            { PageNames.BondsPage, "TitleTag.Bonds" },
            { PageNames.OptionPage, "Product.Option" },
            { PageNames.ForeignExchangePage, "TitleTag.ForeignExchange" },
            { PageNames.IwencaiPage, "TitleTag.Iwencai" }, //问财
            { PageNames.InfoPage, "TitleTag.Infomation" }, //资讯
            { PageNames.DiscoveryPage, "TitleTag.Discovery" }
        };

    /// <summary>
    /// Cache of item collections keyed by entry name. Save writes only the entries present here, so
    /// an entry that was never read or set is not written.
    /// </summary>
    private readonly ConcurrentDictionary<string, DragTabItemCollection>
        _currentEntryCollection = new ConcurrentDictionary<string, DragTabItemCollection>();

    /// <summary>
    /// Temporary windows by artifact id, with their title and handle; kept only in memory and
    /// consulted last by GetClawPage.
    /// </summary>
    private readonly Dictionary<string, (string title, IntPtr handle)> _tempClaw = new();
    /// <summary>
    /// Maps a preview artifact id to the page it was opened from. GetClawPage returns this page
    /// when no saved collection contains the artifact.
    /// </summary>
    private readonly Dictionary<string, string> _clawPrevEntry = new();
    /// <summary>
    /// Loaded lazily from the shared defaults file on first need and then reused for the life of
    /// the instance.
    /// </summary>
    private List<EntryConfig> _defaultEntryConfig;
    private List<EntryNode> _customEntryDirectory;
    /// <summary>
    /// Prefix that GoToPage strips from artifact ids before publishing them.
    /// </summary>
    public string ClawEntryPrefix { get; } = "LumiDebug_";

    private ClawEntry()
    {
        // Reads the per-user directory once. A missing or unreadable file yields an empty list,
        // which triggers the fallback below.
        _customEntryDirectory = GetCustomEntryDirectory();
        if (_customEntryDirectory?.Any() != true) // 空
        {
            // A copy of the default list, so later add, remove and clear calls on the custom
            // directory leave the list that GetDefaultEntries returns unchanged.
            _customEntryDirectory = new List<EntryNode>(_defaultEntryDirectory);
        }
    }


    /// <summary>
    /// 获取所有的Entry列表Key - 用户展示的路由名
    /// </summary>
    /// <returns></returns>
    public List<EntryNode> GetAllEntries()
    {
        // Returns the live list, not a copy, so callers see later changes from SetAllEntries,
        // AddCustomPage and RemoveCustomPage, until RestoreDefault swaps in a new list.
        return _customEntryDirectory;
    }

    /// <summary>
    /// 获取默认的全部EntryNode
    /// </summary>
    /// <returns></returns>
    public List<EntryNode> GetDefaultEntries()
    {
        // Returns the built-in list itself; the custom directory holds a separate list, so edits
        // made there never reach it.
        return _defaultEntryDirectory;
    }

    /// <summary>
    /// 获取指定Entry下的所以Item Key 默认的
    /// </summary>
    /// <param name="uniqueId"></param>
    /// <returns></returns>
    public DragTabItemCollection GetDefaultEntryConfig(string uniqueId)
    {
        // Builds a fresh collection from the defaults on every call, without looking at the cache
        // or the user's XML, so it gives the factory layout for a page. An unknown id yields an
        // empty collection.
        _defaultEntryConfig ??= GetDefaultEntryConfig();
        var entry = _defaultEntryConfig.FirstOrDefault(item => item.PageName == uniqueId);
        var customModel = new DragTabItemCollection();
        if (entry is not null)
        {
            // Display names come from Theme.Strings keyed by each item's TabKey, while Name is
            // kept as the identifier that other methods match on.
            foreach (var item in entry.SelectedItems)
            {
                var model = new DragTabItemDataModel
                {
                    Name = item.Name,
                    FullName = Theme.Strings[item.TabKey]
                };
                customModel.SelectedItemKey.Add(model);
            }

            foreach (var item in entry.AvailableItems)
            {
                var model = new DragTabItemDataModel
                {
                    Name = item.Name,
                    FullName = Theme.Strings[item.TabKey]
                };
                customModel.UnselectedItemKey.Add(model);
            }
        }

        return customModel;
    }

    public void RemoveCustomPage(string pageUnique)
    {
        // Removes every node with this id, then tells listeners to drop the page. The directory
        // file is not rewritten here, so the removal reaches disk on the next Save.
        _customEntryDirectory.RemoveAll(item => item.UniqueId == pageUnique);
        AggregatorInstance.EventAggregator.Publisher<CustomPageEvent>(new CustomPageEvent
        {
            Remove = true,
            PageUnique = pageUnique
        });
    }

    public void AddCustomPage(string pageUnique, string pageName)
    {
        // Appends without checking for an existing id, so calling this twice with the same id adds
        // two nodes.
        _customEntryDirectory.Add(new EntryNode { UniqueId = pageUnique, Key = pageName });
        AggregatorInstance.EventAggregator.Publisher<CustomPageEvent>(new CustomPageEvent
        {
            Title = pageName,
            PageName = pageName,
            PageUnique = pageUnique
        });
        // The directory file is rewritten right away, so the added page is on disk even if Save is
        // never called.
        SaveEntryDirectory();
    }

    /// <summary>
    /// 切换到指定的pageName界面，并添加lumi供用户使用
    /// </summary>
    public void GoToPage(string pageName, string artifactId)
    {
        // Sub-pages of the expand page are reached through it: the event tells the expand page
        // which sub-page to show before the main widget switches to it. Every other name, listed
        // or not, is passed to GotoPage as it is.
        if (_defaultPageKey.ContainsKey(pageName))
        {
            if (_expandPageDic.Contains(pageName))
            {
                AggregatorInstance.EventAggregator.Publisher<ExpandPageEvent>(new ExpandPageEvent
                {
                    PageName = pageName
                });
                ModuleHost.Product.MainWidget.GotoPage(PageNames.ExpandPage);
            }
            else
            {
                ModuleHost.Product.MainWidget.GotoPage(pageName);
            }
        }
        else
        {
            ModuleHost.Product.MainWidget.GotoPage(pageName);
        }

        // The prefix is removed before publishing. For example, "LumiDebug_abc" is sent as "abc"
        // because the slice starts at index 10, the prefix length; an id without the prefix is
        // sent unchanged.
        AggregatorInstance.EventAggregator.Publisher<LumiDebugWindowEvent>(new LumiDebugWindowEvent
        {
            IsSelected = true,
            PageName = pageName,
            ArtifactId = artifactId.StartsWith(ClawEntryPrefix)
                ? artifactId[ClawEntryPrefix.Length..]
                : artifactId
        });
    }

    public void AdjustItemPage(DragTabItemDataModel model, string fromPage, string toPage)
    {
        // Matching is by Name, so every item with that name leaves the source page's selected
        // list, and the same model object is then added to the target page. Both lookups load and
        // cache the pages if needed, and the changes stay in memory until Save.
        GetEntryCollectionByEntryName(fromPage).SelectedItemKey.RemoveAll(item => item.Name == model.Name);
        GetEntryCollectionByEntryName(toPage).SelectedItemKey.Add(model);
        // One event per page, source first, so each page's view can refresh from its own
        // collection.
        AggregatorInstance.EventAggregator.Publisher<ClawEntryEvent>(new ClawEntryEvent
        {
            EntryName = fromPage
        });
        AggregatorInstance.EventAggregator.Publisher<ClawEntryEvent>(new ClawEntryEvent
        {
            EntryName = toPage
        });
    }

    /// <summary>
    /// A preview (opened from fromPage) is saved: it leaves the previews and opens on toPage.
    /// </summary>
    public void SaveLumiItem(string artifactId, string fromPage, string toPage, nint intPtr, string title)
    {
        // The preview entry is dropped first, so GetClawPage no longer falls back to the preview
        // page for this artifact.
        RemovePreviewClaw(artifactId);
        SaveLumi(toPage, artifactId, title, intPtr);
    }

    private void SaveLumi(string pageName, string artifactId, string title, IntPtr intPtr)
    {
        // Navigation follows the same rule as GoToPage. For an expand sub-page, the event also
        // carries the sub-page title from the current directory, or an empty string when that node
        // is missing.
        if (_defaultPageKey.ContainsKey(pageName))
        {
            if (_expandPageDic.Contains(pageName))
            {
                var subNode =
                    _customEntryDirectory.FirstOrDefault(item => item.UniqueId == PageNames.ExpandPage)?.SubEntries
                        ?.FirstOrDefault(item => item.UniqueId == pageName);
                AggregatorInstance.EventAggregator.Publisher<ExpandPageEvent>(new ExpandPageEvent
                {
                    PageName = pageName,
                    Title = subNode?.Key ?? ""
                });
                ModuleHost.Product.MainWidget.GotoPage(PageNames.ExpandPage);
            }
            else
            {
                ModuleHost.Product.MainWidget.GotoPage(pageName);
            }
        }
        else
        {
            ModuleHost.Product.MainWidget.GotoPage(pageName);
        }

        // Unlike GoToPage, the artifact id is sent as given, together with the window handle, and
        // an empty or null title becomes "Lumi".
        AggregatorInstance.EventAggregator.Publisher<LumiDebugWindowEvent>(new LumiDebugWindowEvent
        {
            IsPreview = false,
            PageName = pageName,
            Handle = intPtr,
            ArtifactId = artifactId,
            Title = string.IsNullOrEmpty(title) ? "Lumi" : title
        });

        // Published after the debug window event and names only the artifact.
        AggregatorInstance.EventAggregator.Publisher<ClawTabEvent>(new ClawTabEvent
        {
            ArtifactId = artifactId
        });
    }

    /// <summary>
    /// 用户退出过程中 保存数据
    /// </summary>
    public void Save()
    {
        // Writes only entries that are in the cache, each to its own XML file, and then writes the
        // directory JSON. Preview items are filtered out inside SaveSerializedData.
        foreach (var (key, value) in _currentEntryCollection)
        {
            var configPath = DefaultConfigPath(key);
            SaveSerializedData(configPath, value);
        }

        SaveEntryDirectory();
    }

    public void Save(string controlName)
    {
        // Writes just the named entry if it is cached and does nothing otherwise; the directory
        // file is left as it is.
        foreach (var (key, value) in _currentEntryCollection)
        {
            if (key != controlName) continue;

            var configPath = DefaultConfigPath(controlName);
            SaveSerializedData(configPath, value);
            break;
        }
    }

    /// <summary>
    /// 还原默认的样式
    /// </summary>
    public void RestoreDefault()
    {
        // Takes a fresh copy of the default list, so later edits to the custom directory leave
        // the defaults unchanged; cached tab collections are dropped and reload from disk or
        // defaults on next access.
        _customEntryDirectory = new List<EntryNode>(_defaultEntryDirectory);
        _currentEntryCollection.Clear();
    }

    public void SetClawEntryCollection(string entry, DragTabItemCollection entryCollection, string pageName = "")
    {
        // Replaces any cached collection for this entry, so the next Save writes this one.
        _currentEntryCollection[entry] = entryCollection;
    }

    public void SetAllEntries(IEnumerable<EntryNode> entries)
    {
        // The input is copied into a new list first because the directory is cleared below. If the
        // caller passed the directory list itself, reading it after Clear would find nothing.
        var newEntries = entries.ToList();
        // Ids new to the directory announce a page only when they are visible; hidden new entries
        // are added silently.
        foreach (var curItem in newEntries)
        {
            if (_customEntryDirectory.Any(oldItem => oldItem.UniqueId == curItem.UniqueId)) continue;

            if (curItem.IsVisible)
            {
                AggregatorInstance.EventAggregator.Publisher<CustomPageEvent>(new CustomPageEvent
                {
                    Title = curItem.Key,
                    PageName = curItem.UniqueId,
                    PageUnique = curItem.UniqueId
                });
            }
        }

        // Compares each old node with its new counterpart by id. Example: with old A (visible) and
        // B (hidden) and new B (visible) and C (visible), the first loop announces C, and this
        // loop removes A, drops A's cached items and announces B using its old Key as title.
        foreach (var oldItem in _customEntryDirectory)
        {
            var newItem = newEntries.FirstOrDefault(curItem => curItem.UniqueId == oldItem.UniqueId);
            if (newItem is null)
            {
                AggregatorInstance.EventAggregator.Publisher<CustomPageEvent>(new CustomPageEvent
                {
                    Remove = true,
                    PageUnique = oldItem.UniqueId
                });
                // A removed entry's cached collection is dropped so that Save does not write it;
                // its XML file on disk is kept.
                _currentEntryCollection.TryRemove(oldItem.UniqueId, out _);
            }
            else if (oldItem.IsVisible && !newItem.IsVisible)
            {
                // Becoming hidden only removes the page from view; its cached items stay.
                AggregatorInstance.EventAggregator.Publisher<CustomPageEvent>(new CustomPageEvent
                {
                    Remove = true,
                    PageUnique = oldItem.UniqueId
                });
            }
            else if (!oldItem.IsVisible && newItem.IsVisible)
            {
                AggregatorInstance.EventAggregator.Publisher<CustomPageEvent>(new CustomPageEvent
                {
                    Title = oldItem.Key,
                    PageName = oldItem.UniqueId,
                    PageUnique = oldItem.UniqueId
                });
            }
        }

        // Contents are replaced in place, keeping the same list instance that GetAllEntries has
        // handed out. The final event asks listeners to re-sort pages to the new order, and the
        // file is written on the next Save.
        _customEntryDirectory.Clear();
        _customEntryDirectory.AddRange(newEntries);
        AggregatorInstance.EventAggregator.Publisher<CustomPageEvent>(new CustomPageEvent()
        {
            PageSort = true
        });
    }


    /// <summary>
    /// 添加预览Claw
    /// </summary>
    public void AddPreviewClaw(string artifactId, string pageName)
    {
        // The first page registered for an artifact wins; later calls with the same id are ignored
        // rather than moving the artifact.
        if (_clawPrevEntry.ContainsKey(artifactId))
        {
            return;
        }

        _clawPrevEntry[artifactId] = pageName;
    }

    /// <summary>
    /// 在预览窗口被保存时移除
    /// </summary>
    public void RemovePreviewClaw(string artifactId)
    {
        // Removing an unknown id does nothing.
        _clawPrevEntry.Remove(artifactId);
    }

    /// <summary>
    /// 添加临时Claw 不会存储的
    /// </summary>
    /// <returns></returns>
    public void AddTempClaw(string artifactId, string title, IntPtr handle)
    {
        // As with previews, an existing id keeps its first title and handle.
        if (_tempClaw.ContainsKey(artifactId))
        {
            return;
        }

        _tempClaw[artifactId] = (title, handle);
    }

    /// <summary>
    /// Claw窗口 关闭时被移除
    /// </summary>
    /// <param name="artifactId"></param>
    public void RemoveTempClaw(string artifactId)
    {
        _tempClaw.Remove(artifactId);
    }

    /// <summary>
    /// 判断是否是自选页
    /// </summary>
    /// <param name="artifactId"></param>
    /// <returns></returns>
    public bool IsFavoritePage(string artifactId)
    {
        // Visits every directory node, descending into sub-entries when present, so each page's
        // collection is loaded and cached as a side effect. An item matches when it is not a
        // preview and its Name ends with the artifact id, in either the selected or the unselected
        // list.
        foreach (var entry in GetAllEntries())
        {
            if (entry.SubEntries?.Any() == true)
            {
                foreach (var sub in entry.SubEntries)
                {
                    var el = GetEntryCollectionByEntryName(sub.UniqueId);
                    // EndsWith means that a name such as "page_abc" matches the id "abc".
                    if (el.SelectedItemKey.Any(item => item.Name.EndsWith(artifactId) && !item.IsPreview) ||
                        el.UnselectedItemKey.Any(item => item.Name.EndsWith(artifactId) && !item.IsPreview))
                    {
                        return true;
                    }
                }
            }
            else
            {
                var el = GetEntryCollectionByEntryName(entry.UniqueId);
                if (el.SelectedItemKey.Any(item => item.Name.EndsWith(artifactId) && !item.IsPreview) ||
                    el.UnselectedItemKey.Any(item => item.Name.EndsWith(artifactId) && !item.IsPreview))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// 根据artifactId 返回当前所对应的PageName  考虑到目前就五个 线性遍历
    /// </summary>
    public string GetClawPage(string artifactId)
    {
        // Searches saved collections first, then previews, then temporary windows. Unlike
        // IsFavoritePage, preview items in collections also count here. For a parent with
        // sub-entries, the sub-page id is returned, never the parent's.
        foreach (var entry in GetAllEntries())
        {
            if (entry.SubEntries?.Any() == true)
            {
                foreach (var sub in entry.SubEntries)
                {
                    var el = GetEntryCollectionByEntryName(sub.UniqueId);
                    if (el.SelectedItemKey.Any(item => item.Name.EndsWith(artifactId)) ||
                        el.UnselectedItemKey.Any(item => item.Name.EndsWith(artifactId)))
                    {
                        return sub.UniqueId;
                    }
                }
            }
            else
            {
                var el = GetEntryCollectionByEntryName(entry.UniqueId);
                if (el.SelectedItemKey.Any(item => item.Name.EndsWith(artifactId)) ||
                    el.UnselectedItemKey.Any(item => item.Name.EndsWith(artifactId)))
                {
                    return entry.UniqueId;
                }
            }
        }

        if (_clawPrevEntry.TryGetValue(artifactId, out var detailPage))
        {
            return detailPage;
        }

        // Returns "temp" for a temporary window and an empty string when the id is found nowhere.
        return !_tempClaw.ContainsKey(artifactId) ? "" : "temp";
    }

    /// <summary>
    /// 获取扩展页显示
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, bool> GetExpandEntry()
    {
        // Takes the first node that has sub-entries, which is the expand page in the default
        // layout, and maps each sub-page id to its visibility. Returns null when no node has
        // sub-entries, and ToDictionary throws on duplicate sub-page ids.
        var expandEntry = _customEntryDirectory.FirstOrDefault(item => item.SubEntries?.Any() == true);
        return expandEntry?.SubEntries.ToDictionary(item => item.UniqueId, item => item.IsVisible);
    }

    /// <summary>
    /// 获取单个Entry中的Item Key
    /// </summary>
    /// <param name="entry"></param>
    /// <returns></returns>
    public DragTabItemCollection GetEntryCollectionByEntryName(string entry)
    {
        // Lookup order is cache, then the user's XML file, then the shared defaults. Whatever is
        // found is cached, even an empty collection for an unknown entry, so later calls skip the
        // disk.
        if (_currentEntryCollection.TryGetValue(entry, out DragTabItemCollection currentCollection)) return currentCollection;

        var collection = LoadSerializerData(DefaultConfigPath(entry));
        if (collection is null)
        {
            // Same conversion as GetDefaultEntryConfig(string), repeated inline.
            _defaultEntryConfig ??= GetDefaultEntryConfig();
            var defaultEntry = _defaultEntryConfig.FirstOrDefault(item => item.PageName == entry);
            collection = new DragTabItemCollection();
            if (defaultEntry is not null)
            {
                foreach (var item in defaultEntry.SelectedItems)
                {
                    var model = new DragTabItemDataModel
                    {
                        Name = item.Name,
                        FullName = Theme.Strings[item.TabKey]
                    };
                    collection.SelectedItemKey.Add(model);
                }

                foreach (var item in defaultEntry.AvailableItems)
                {
                    var model = new DragTabItemDataModel
                    {
                        Name = item.Name,
                        FullName = Theme.Strings[item.TabKey]
                    };
                    collection.UnselectedItemKey.Add(model);
                }
            }
        }

        _currentEntryCollection[entry] = collection;
        return collection;
    }

    #region Private That's All

    private static string GetClawPath()
    {
        // Uses a per-user folder under the program directory and creates it if missing, e.g.
        // users/<user>/modules/ClawEntry/ClawDirectory.json.
        var outputPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users",
            Helpers.GetCurUserName(),
            "modules", "ClawEntry");
        if (!Directory.Exists(outputPath))
        {
            Directory.CreateDirectory(outputPath);
        }

        return Path.Combine(outputPath, "ClawDirectory.json");
    }

    private void SaveEntryDirectory()
    {
        // Serialises the whole current directory, including hidden and custom nodes, to the
        // per-user JSON.
        WeldalioContext.GetInterface<IJsonHelper>().SaveJsonFile(_customEntryDirectory, GetClawPath());
    }

    private static List<EntryNode> GetCustomEntryDirectory()
    {
        // A null result becomes an empty list, which makes the constructor fall back to the
        // built-in directory.
        var result =
            WeldalioContext.GetInterface<IJsonHelper>()
                .ReadJsonFileData<List<EntryNode>>(GetClawPath(), out bool _,
                    false);
        return result ?? new List<EntryNode>();
    }

    private static List<EntryConfig> GetDefaultEntryConfig()
    {
        // The defaults come from one file in the program directory, shared by all users, and the
        // path is joined by plain string concatenation with a Windows separator. A missing file
        // gives an empty list, so every page then starts empty.
        var configPath = AppDomain.CurrentDomain.BaseDirectory + @"modules\ClawEntry\ClawEntry.json";
        var result =
            WeldalioContext.GetInterface<IJsonHelper>()
                .ReadJsonFileData<List<EntryConfig>>(configPath, out bool _,
                    false);
        return result ?? new List<EntryConfig>();
    }

    private DragTabItemCollection LoadSerializerData(string configPath)
    {
        // Returns null for a missing file, for a file whose selected items include one with no
        // Name, and for any read or parse error after reporting it. Each null makes the caller
        // fall back to the defaults.
        if (!File.Exists(configPath))
        {
            return null;
        }

        DragTabItemCollection collection = null;
        try
        {
            collection = DeserializeXml(configPath);
            if (collection.SelectedItemKey.Any(item => item.Name is null))
            {
                return null;
            }
        }
        catch (Exception e)
        {
            StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
            {
                WidgetName = "ClawEntry",
                Business = "LoadSerializerData"
            }, e);
            return null;
        }

        return collection;
    }

    private static DragTabItemCollection DeserializeXml(string xmlPath)
    {
        using XmlReader reader = XmlReader.Create(xmlPath);
        // XmlSerializer builds the object graph from the file, and the reader is disposed when the
        // method returns.
        XmlSerializer xmlSer = new XmlSerializer(typeof(DragTabItemCollection));
        return xmlSer.Deserialize(reader) as DragTabItemCollection;
    }

    private void SaveSerializedData(string configPath, DragTabItemCollection collection)
    {
        // A null collection or an empty path writes nothing.
        if (collection is null || String.IsNullOrEmpty(configPath))
        {
            return;
        }

        if (!File.Exists(configPath))
        {
            // Makes sure the file exists; the StreamWriter below then overwrites its contents from
            // the start.
            File.Create(configPath).Close();
        }

        try
        {
            // Preview items are filtered out so only saved items reach the file; the caller's
            // collection is left unchanged.
            var newDragTabCollection = new DragTabItemCollection()
            {
                SelectedItemKey = collection.SelectedItemKey.Where(item => !item.IsPreview).ToList(),
                UnselectedItemKey = collection.UnselectedItemKey.Where(item => !item.IsPreview).ToList(),
            };
            using StreamWriter sw = new StreamWriter(configPath);
            XmlSerializer xmlSer = new XmlSerializer(typeof(DragTabItemCollection));
            xmlSer.Serialize(sw, newDragTabCollection);
        }
        catch (Exception e)
        {
            // Failures are logged and reported but not rethrown, so Save carries on with the
            // remaining entries.
            Weldalio.Core.Protocols.Logger.Error("保存用户自定义页面配置异常" + e.Message, true);
            StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
            {
                WidgetName = "SaveableDragTabControl",
                Business = "SaveSerializedData"
            }, e);
        }
    }

    private static string DefaultConfigPath(string controlName)
    {
        // Example: controlName "X" gives users/<user>/CustomPage/CustomPageTemplate/XConfig.xml
        // under the program directory. The folder is created on first use, even when the path is
        // only wanted for reading.
        var outputPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users",
            Helpers.GetCurUserName(),
            "CustomPage", "CustomPageTemplate");
        if (!Directory.Exists(outputPath))
        {
            Directory.CreateDirectory(outputPath);
        }

        return Path.Combine(outputPath, controlName + "Config.xml");
    }
    #endregion
}
