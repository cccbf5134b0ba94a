/*
 * Stores each table block's divider lines as a JSON list in a per-user folder, one file per block
 * id, and mirrors them to cloud storage when a cloud interface is available. The first Load starts
 * synchronisation once: it uploads every local file when no cloud version is recorded and local
 * files exist, and otherwise requests a single download. Downloaded files overwrite local ones and
 * raise the change event. Add, Remove and Clear write locally at once and defer the upload through
 * a debounce timer, while Save uploads immediately. FileLock guards file access; C# locks are
 * re-entrant, so methods holding it can still call Load, which locks it again.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using Weldalio.Context;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Weldalio.Table;

public static class DividerLineRepository
{
    private const string FolderName = "divider_lines";
    private const string CloudStorePath = @"\divider_lines";
    /// <summary>
    /// Holds the last version number reported by cloud results; the *.json scans do not match it.
    /// </summary>
    private const string VersionFileName = ".version";
    private static readonly object SyncRoot = new();
    private static readonly object FileLock = new();
    /// <summary>
    /// Set under SyncRoot, so only the first Load that finds cloud storage starts synchronisation.
    /// </summary>
    private static bool _cloudInitialized;
    private static bool _downloadRequested;

    #region 批量防抖上传

    /// <summary>
    /// Used as a concurrent set of block ids awaiting upload; the byte value carries no meaning.
    /// </summary>
    private static readonly ConcurrentDictionary<string, byte> _dirtyBlocks = new();
    private static readonly object _timerLock = new();
    /// <summary>
    /// A one-shot timer, created lazily by MarkDirty and re-armed on each change. Its period is
    /// infinite, so it fires once per arming.
    /// </summary>
    private static Timer _uploadTimer;
    private const int UploadDebounceMs = 5000;

    #endregion

    #region 路径与版本

    private static string GetPath(string blockId)
    {
        return Path.Combine(GetFolder(), blockId + ".json");
    }

    /// <summary>
    /// Creates the folder on every call if needed. Without user info, the folder is the relative
    /// path divider_lines.
    /// </summary>
    private static string GetFolder()
    {
        string userDir = TableServiceProvider.Instance.WeldalioContext.GetInterface<IUserInfo>()?.UserDirectory ?? string.Empty;
        string folder = Path.Combine(userDir, FolderName);
        Directory.CreateDirectory(folder);
        return folder;
    }

    private static string GetVersionPath()
    {
        return Path.Combine(GetFolder(), VersionFileName);
    }

    /// <summary>
    /// Returns 0 when the version file is missing, unreadable or not an integer, which
    /// InitializeCloudSync treats as never synchronised.
    /// </summary>
    private static int LoadVersion()
    {
        try
        {
            string path = GetVersionPath();
            if (File.Exists(path) && int.TryParse(File.ReadAllText(path), out int version))
                return version;
            return 0;
        }
        catch (Exception ex)
        {
            LogError("Load divider line cloud version failed", ex);
            return 0;
        }
    }

    private static void SaveVersion(int version)
    {
        try
        {
            File.WriteAllText(GetVersionPath(), version.ToString());
        }
        catch (Exception ex)
        {
            LogError($"Save divider line cloud version failed, version={version}", ex);
        }
    }

    #endregion

    #region 云端同步

    private static ICloudStorage GetCloudStorage()
    {
        return TableServiceProvider.Instance.WeldalioContext?.GetInterface<ICloudStorage>();
    }

    private static void LogError(string message, Exception ex)
    {
        TableServiceProvider.Instance.WeldalioContext?.GetInterface<ILogger>()
            ?.Error($"[DividerLineRepository] {message}: {ex}");
    }

    #endregion

    #region 读写

    public static List<DividerLineData> Load(string blockId)
    {
        lock (FileLock)
        {
            InitializeCloudSync();

            string path = GetPath(blockId);
            if (!File.Exists(path))
                return new List<DividerLineData>();

            try
            {
                string json = File.ReadAllText(path);
                return JsonSerializer.Deserialize<List<DividerLineData>>(json) ?? new List<DividerLineData>();
            }
            catch (Exception ex)
            {
                LogError($"Load divider lines failed, blockId={blockId}, path={path}", ex);
                return new List<DividerLineData>();
            }
        }
    }

    public static void Save(string blockId, List<DividerLineData> items)
    {
        SaveLocal(blockId, items);
        Upload(blockId, items);
    }

    private static void SaveLocal(string blockId, List<DividerLineData> items)
    {
        string json = JsonSerializer.Serialize(items);
        File.WriteAllText(GetPath(blockId), json);
    }

    /// <summary>
    /// When no cloud storage is available the flag stays unset, so a later Load tries again.
    /// </summary>
    private static void InitializeCloudSync()
    {
        ICloudStorage cloudStorage = GetCloudStorage();
        if (cloudStorage == null)
            return;

        lock (SyncRoot)
        {
            if (_cloudInitialized)
                return;
            _cloudInitialized = true;
        }

        int version = LoadVersion();

        // Local files with no recorded version are pushed up first instead of being overwritten by
        // a download, and no download is requested in that case.
        if (version == 0 &&
            Directory.EnumerateFiles(GetFolder(), "*.json").Any())
        {
            UploadAllLocalFiles(cloudStorage);
            return;
        }

        RequestDownload(cloudStorage);
    }

    private static void Upload(string blockId, List<DividerLineData> items)
    {
        ICloudStorage cloudStorage = GetCloudStorage();
        if (cloudStorage == null)
            return;

        // Each task carries the currently stored version, and OnCloudFileResult records the
        // version that comes back.
        CloudFileTask task = new(LoadVersion())
        {
            StorePath = CloudStorePath,
            ResultHandler = OnCloudFileResult
        };

        task.Files.Add(new CloudFile
        {
            FileName = blockId + ".json",
            FileContent = JsonSerializer.Serialize(items)
        });
        cloudStorage.AddTask(task);
    }

    private static void UploadAllLocalFiles(ICloudStorage cloudStorage)
    {
        CloudFileTask task = new(LoadVersion())
        {
            StorePath = CloudStorePath,
            ResultHandler = OnCloudFileResult
        };

        foreach (string path in Directory.EnumerateFiles(GetFolder(), "*.json"))
        {
            task.Files.Add(new CloudFile
            {
                FileName = Path.GetFileName(path),
                FileContent = File.ReadAllText(path)
            });
        }

        if (task.Files.Count > 0)
            cloudStorage.AddTask(task);
    }

    private static void RequestDownload(ICloudStorage cloudStorage)
    {
        lock (SyncRoot)
        {
            if (_downloadRequested)
                return;
            _downloadRequested = true;
        }

        CloudFileTask task = new(LoadVersion())
        {
            StorePath = CloudStorePath,
            IsUpload = false,
            ResultHandler = OnCloudFileResult
        };
        cloudStorage.AddTask(task);
    }

    /// <summary>
    /// Handles results of both uploads and downloads. A positive version is stored, but only
    /// download results with files go on to update local data.
    /// </summary>
    private static void OnCloudFileResult(List<CloudFile> files, bool isConflict, bool isUpload, int version)
    {
        if (version > 0)
            SaveVersion(version);

        if (isUpload || files == null)
            return;

        foreach (CloudFile file in files)
        {
            if (string.IsNullOrEmpty(file?.FileName) || string.IsNullOrEmpty(file.FileContent))
                continue;

            // The file name without its extension is the block id, e.g. "abc.json" gives "abc".
            // Entries with an empty name or content are skipped.
            string blockId = Path.GetFileNameWithoutExtension(file.FileName);
            if (string.IsNullOrEmpty(blockId))
                continue;

            try
            {
                // A file that fails to parse is logged and skipped, and the remaining files are
                // still applied.
                List<DividerLineData> items = JsonSerializer.Deserialize<List<DividerLineData>>(file.FileContent);
                if (items == null) continue;

                lock (FileLock)
                {
                    SaveLocal(blockId, items);
                }

                DividerLineChangedEvent.Raise(blockId);
            }
            catch (Exception ex)
            {
                LogError($"Apply cloud divider line file failed, fileName={file.FileName}", ex);
            }
        }
    }

    #endregion

    #region 增删改查

    public static void Add(string blockId, DividerLineData item)
    {
        lock (FileLock)
        {
            var list = Load(blockId);
            // Replaces any line with the item's code and market, keeping one line for that
            // security in the block.
            list.RemoveAll(d => d.SecurityCode == item.SecurityCode && d.Market == item.Market);
            list.Add(item);
            SaveLocal(blockId, list);
        }

        MarkDirty(blockId);
        DividerLineChangedEvent.Raise(blockId);
    }

    public static void Remove(string blockId, string dividerId)
    {
        int removed;
        lock (FileLock)
        {
            var list = Load(blockId);
            // Matches on Id, which is code and market joined by an underscore. When nothing
            // matches, no file is written, no upload is queued and no event is raised.
            removed = list.RemoveAll(d => d.Id == dividerId);
            if (removed > 0)
                SaveLocal(blockId, list);
        }

        if (removed > 0)
        {
            MarkDirty(blockId);
            DividerLineChangedEvent.Raise(blockId);
        }
    }

    /// <summary>
    /// Unlike the Id overload, this one rewrites the file, queues an upload and raises the event
    /// even when no line matched.
    /// </summary>
    public static void Remove(string blockId, string code, string market)
    {
        lock (FileLock)
        {
            var list = Load(blockId);
            list.RemoveAll(d => d.SecurityCode == code && d.Market == market);
            SaveLocal(blockId, list);
        }
        
        MarkDirty(blockId);
        DividerLineChangedEvent.Raise(blockId);
    }

    public static DividerLineData Get(string blockId, string dividerId)
    {
        var list = Load(blockId);
        return list.Find(d => d.Id == dividerId);
    }

    /// <summary>
    /// An already empty list returns early from inside the lock, so nothing is written, uploaded or
    /// announced.
    /// </summary>
    public static void Clear(string blockId)
    {
        lock (FileLock)
        {
            var list = Load(blockId);
            if (list.Count == 0) return;
            list.Clear();
            SaveLocal(blockId, list);
        }

        MarkDirty(blockId);
        DividerLineChangedEvent.Raise(blockId);
    }

    private static void MarkDirty(string blockId)
    {
        _dirtyBlocks[blockId] = 0;
        lock (_timerLock)
        {
            // Each call pushes the single upload 5000 ms past the latest change. For example,
            // edits at 0 s and 3 s lead to one flush at about 8 s covering both blocks.
            if (_uploadTimer == null)
                _uploadTimer = new Timer(_ => FlushDirty(), null, UploadDebounceMs, Timeout.Infinite);
            else
                _uploadTimer.Change(UploadDebounceMs, Timeout.Infinite);
        }
    }

    private static void FlushDirty()
    {
        try
        {
            var keys = new List<string>();
            foreach (var kv in _dirtyBlocks)
            {
                // Only keys this call actually removes are uploaded; a block marked again after
                // removal is re-added and re-arms the timer for the next flush.
                if (_dirtyBlocks.TryRemove(kv.Key, out _))
                    keys.Add(kv.Key);
            }
            if (keys.Count == 0) return;

            foreach (var blockId in keys)
            {
                try
                {
                    List<DividerLineData> items;
                    lock (FileLock) { items = Load(blockId); }
                    Upload(blockId, items);
                }
                catch (Exception ex)
                {
                    LogError($"FlushDirty upload failed, blockId={blockId}", ex);
                    // A failed block is queued again and the timer re-armed, so it is retried
                    // after another 5000 ms.
                    _dirtyBlocks.TryAdd(blockId, 0);
                    lock (_timerLock)
                    {
                        _uploadTimer?.Change(UploadDebounceMs, Timeout.Infinite);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogError("FlushDirty unexpected error", ex);
            lock (_timerLock)
            {
                if (_uploadTimer != null && !_dirtyBlocks.IsEmpty)
                    _uploadTimer.Change(UploadDebounceMs, Timeout.Infinite);
            }
        }
    }

    #endregion
}
