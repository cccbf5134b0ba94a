/*
 * Keeps a process-wide registry of subscriptions to horizontal draw lines stored in per-symbol XML
 * files, and pushes JSON events to each subscriber's callback when a subscribed line is found,
 * changed or removed. Subscribe reads each target's file once and validates the line. It then
 * records the line in the shared indexes: subscription by id, subscribers by cloud id, last
 * key_points snapshot, file path and per-file reference counts. It also starts one
 * FileSystemWatcher over the draw-line folder. File events for registered paths are queued and
 * flushed by a 500 ms debounce timer, which rereads each file and compares compact key_points text
 * against the stored snapshot; watcher errors trigger a full rescan instead. Unsubscribing, handle
 * disposal and detected deletions unwind the same indexes, and the watcher and timer are torn down
 * when no subscription remains.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Sdk;
using Weldalio.DrawLineLib.Util;
using Newtonsoft.Json.Linq;

namespace Product.Voyager
{
    /// <summary>
    /// Reachable only through Instance because the constructor is private. The indexes are
    /// concurrent dictionaries, but each per-cloud subscriber HashSet is guarded by locking the set
    /// itself.
    /// </summary>
    public class DrawLineSubscriptionManager : IDrawLineSubscriptionService, IDisposable
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safety mode creates the single instance on first
        /// access to Instance, even when several threads race for it.
        /// </summary>
        private static readonly Lazy<DrawLineSubscriptionManager> _instance = new Lazy<DrawLineSubscriptionManager>(() => new DrawLineSubscriptionManager());
        public static DrawLineSubscriptionManager Instance
        {
            get { return _instance.Value; }
        }

        // subscribe_id -> 订阅上下文
        private readonly ConcurrentDictionary<string, DrawLineSubscription> _subscriptions = new ConcurrentDictionary<string, DrawLineSubscription>();
        // cloud_id -> 订阅它的 subscribe_id 集合（hashset 用 lock）
        private readonly ConcurrentDictionary<string, HashSet<string>> _cloudIdToSubscribeIds = new ConcurrentDictionary<string, HashSet<string>>();
        // cloud_id -> 上次上报的 key_points 原始 JSON 串（用于精确判定变化）
        private readonly ConcurrentDictionary<string, string> _cloudIdToKeyPointsRaw = new ConcurrentDictionary<string, string>();
        // cloud_id -> XML 文件路径
        private readonly ConcurrentDictionary<string, string> _cloudIdToFilePath = new ConcurrentDictionary<string, string>();
        // 文件路径 -> 订阅该文件的 CloudId 计数（用于判断是否需要监听）
        private readonly ConcurrentDictionary<string, int> _subscribedFiles = new ConcurrentDictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Created by EnsureWatcherStarted and nulled by TryStopWatcher, both under _watcherLock.
        /// The unlocked null check in EnsureWatcherStarted is only a fast path.
        /// </summary>
        private FileSystemWatcher _fileWatcher;
        /// <summary>
        /// Starts disarmed. OnFileChanged re-arms it on each event, so it fires once, DebounceMs
        /// after the latest event in a burst.
        /// </summary>
        private Timer _debounceTimer;
        private readonly object _watcherLock = new object();
        /// <summary>
        /// Used as a concurrent set of file paths, with the byte value ignored. It is
        /// case-insensitive, so repeated events for one file collapse to one entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte> _pendingFileChanges = new ConcurrentDictionary<string, byte>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Also used as the wait before the full rescan that follows a watcher error.
        /// </summary>
        private const int DebounceMs = 500;
        /// <summary>
        /// Wait before the single retry of a file that failed to parse, in case it was read
        /// mid-write.
        /// </summary>
        private const int RetryDelayMs = 200;
        /// <summary>
        /// Watcher buffer in bytes (64 KB). When it overflows, the watcher raises Error and
        /// OnFileWatcherError rescans everything.
        /// </summary>
        private const int WatcherBufferSize = 65536;

        // `line_type=54` 代表水平线（唯一支持类型）
        private const int HorizonLineType = 54;

        private DrawLineSubscriptionManager() { }

        /// <summary>
        /// Subscribes every target under one subscribe id and reports the outcome of each through
        /// onPush before returning. A success pushes 'subscribed' with the current key_points; a
        /// failure pushes 'subscribed_failed' with a reason. The subscription is stored and the
        /// watcher started only if at least one cloud id was accepted. The returned handle
        /// unsubscribes the whole id when disposed. Callbacks run synchronously on the caller's
        /// thread.
        /// </summary>
        public IDisposable Subscribe(string subscribeId, List<DrawLineSubscriptionTarget> targets, Action<JObject> onPush)
        {
            if (targets == null || targets.Count == 0 || onPush == null || string.IsNullOrEmpty(subscribeId))
            {
                // Invalid input returns a handle with no manager, so disposing it does nothing,
                // and no event is pushed.
                return new DrawLineSubscriptionHandle(null, null, null);
            }

            var subscription = new DrawLineSubscription
            {
                SubscribeId = subscribeId,
                OnPush = onPush,
                SubscribedCloudIds = new HashSet<string>()
            };

            // 先把所有 target 的 XmlFilePath 与 SubscribedAt 初始化好
            foreach (var target in targets)
            {
                // Targets are mutated in place: the computed path and timestamp are written back
                // to the caller's objects. BuildXmlPath returns null on failure, which the
                // grouping below maps to an empty key.
                target.XmlFilePath = BuildXmlPath(target.Market, target.Code, target.Period, target.IndicatorKey);
                target.SubscribedAt = DateTime.Now;
            }

            // 按 XmlFilePath 分组，一次文件读取覆盖组内所有 cloudId
            var groups = targets.GroupBy(t => t.XmlFilePath ?? string.Empty);
            // For example, three targets on the same market, code, period and indicator key share
            // one path, so the file is read once and all three are resolved from one dictionary.
            foreach (var group in groups)
            {
                var firstTarget = group.First();
                // Reads by the target's fields rather than by the computed path. Item1 is the list
                // of line objects and Item2 the read status.
                var drawLines = DrawLineLocalReader.ListLocalDrawLines(firstTarget.Market, firstTarget.Code, firstTarget.Period, firstTarget.IndicatorKey);
                var lines = drawLines.Item1;
                var error = drawLines.Item2;

                // 构建当前文件内的 cloudId->(lineType, keyPoints) 字典
                var existingByCloud = new Dictionary<string, (int LineType, JArray KeyPoints)>();
                // On any status other than OK the dictionary stays empty, so the per-target checks
                // below decide from the status alone.
                if (error == ReadError.OK)
                {
                    foreach (JObject evt in lines.Cast<JObject>())
                    {
                        string cloudId = evt["cloud_id"]?.Value<string>();
                        // When a cloud_id appears more than once, the first entry wins; entries
                        // without a cloud_id are skipped.
                        if (string.IsNullOrEmpty(cloudId) || existingByCloud.ContainsKey(cloudId))
                        {
                            continue;
                        }
                        // A missing line_type becomes 0 and is then rejected as unsupported. A
                        // missing or non-array key_points becomes an empty array.
                        int lineType = evt["line_type"]?.Value<int>() ?? 0;
                        var keyPoints = evt["key_points"] as JArray ?? new JArray();
                        existingByCloud[cloudId] = (lineType, keyPoints);
                    }
                }

                foreach (var target in group)
                {
                    // 读取错误（XML 格式异常）
                    if (error == ReadError.ParseError)
                    {
                        // A parse error fails every target in the group, including those whose
                        // line may exist in the file.
                        PushEvent(BuildFailEvent(target, "read error"), onPush);
                        continue;
                    }

                    // Also reached when the file read fine but holds no line with this cloud_id.
                    if (error == ReadError.FileNotFound || !existingByCloud.TryGetValue(target.CloudId, out var entry))
                    {
                        PushEvent(BuildFailEvent(target, "not found"), onPush);
                        continue;
                    }

                    // For example, a line stored with line_type 3 yields 'unsupported line_type:
                    // 3', because only 54 is accepted.
                    if (entry.LineType != HorizonLineType)
                    {
                        PushEvent(BuildFailEvent(target, $"unsupported line_type: {entry.LineType}"), onPush);
                        continue;
                    }

                    var keyPointsArray = entry.KeyPoints;
                    // Compact serialization gives one text form per array. Later change detection
                    // is a plain string comparison against this value, so any difference in
                    // points, their order or their values counts as a change.
                    string keyPointsRaw = keyPointsArray.ToString(Newtonsoft.Json.Formatting.None);

                    // 同一 subscribe_id 内重复的 cloudId 只登记一次，但每个 target 都推送 subscribed
                    bool isNewInThisSubscribe = subscription.SubscribedCloudIds.Add(target.CloudId);
                    // Presence in the file-path index marks a cloud id that another subscription
                    // already watches. Such an id must not be counted again in the per-file
                    // reference count.
                    bool isNewInGlobal = !_cloudIdToFilePath.ContainsKey(target.CloudId);

                    if (isNewInThisSubscribe)
                    {
                        subscription.TargetsByCloudId[target.CloudId] = target;
                        // Per-target copy of the snapshot; change detection itself reads the
                        // shared _cloudIdToKeyPointsRaw.
                        target.LastKeyPointsRaw = keyPointsRaw;

                        // The update delegate can run while Unsubscribe edits the same set on
                        // another thread, hence the lock on the set.
                        _cloudIdToSubscribeIds.AddOrUpdate(target.CloudId,
                            _ => new HashSet<string> { subscribeId },
                            (_, set) => { lock (set) { set.Add(subscribeId); } return set; });

                        if (isNewInGlobal)
                        {
                            _cloudIdToKeyPointsRaw[target.CloudId] = keyPointsRaw;
                            _cloudIdToFilePath[target.CloudId] = target.XmlFilePath;
                            // Adds one to the file's count for each newly watched cloud id. For
                            // example, two cloud ids in day.xml give a count of 2, and the file
                            // stays watched until both are released.
                            RegisterSubscribedFile(target.XmlFilePath);
                        }
                        else
                        {
                            // 已有订阅，只需同步最新快照（代表当前快照，收到通知后与之比较）
                            _cloudIdToKeyPointsRaw[target.CloudId] = keyPointsRaw;
                        }
                    }

                    // Pushed for every accepted target, repeats included, carrying the key_points
                    // array taken from the file.
                    PushEvent(BuildEvent("subscribed", target, keyPointsArray), onPush);
                }
            }

            // If every target failed, nothing is stored and the watcher is not started. The handle
            // still carries the id, but its disposal finds nothing to remove.
            if (subscription.SubscribedCloudIds.Count > 0)
            {
                // The assignment replaces any subscription already stored under the same id.
                _subscriptions[subscribeId] = subscription;
                EnsureWatcherStarted();
            }

            return new DrawLineSubscriptionHandle(subscribeId, this, subscription);
        }

        /// <summary>
        /// Removes a whole subscription; called from the handle's Dispose. For each of its cloud
        /// ids the subscriber set is trimmed. Only when a set becomes empty are the snapshot, file
        /// path and file reference released, so a cloud id stays indexed while another subscription
        /// still holds it.
        /// </summary>
        private void Unsubscribe(string subscribeId)
        {
            if (string.IsNullOrEmpty(subscribeId))
            {
                return;
            }

            if (!_subscriptions.TryRemove(subscribeId, out var subscription))
            {
                return;
            }

            // ToList copies the set, so the loop does not enumerate a collection that may be
            // edited meanwhile.
            foreach (string cloudId in subscription.SubscribedCloudIds.ToList())
            {
                if (_cloudIdToSubscribeIds.TryGetValue(cloudId, out var set))
                {
                    lock (set)
                    {
                        set.Remove(subscribeId);
                        // The last subscriber leaving a cloud id releases all per-cloud state
                        // along with the subscriber set.
                        if (set.Count == 0)
                        {
                            _cloudIdToSubscribeIds.TryRemove(cloudId, out _);
                            _cloudIdToKeyPointsRaw.TryRemove(cloudId, out _);
                            if (_cloudIdToFilePath.TryRemove(cloudId, out var filePath))
                            {
                                UnregisterSubscribedFile(filePath);
                            }
                        }
                    }
                }
            }

            // The watcher stops when no subscription is left; the next Subscribe that stores one
            // starts it again.
            if (_subscriptions.IsEmpty)
            {
                TryStopWatcher();
            }
        }

        /// <summary>
        /// Removes only the listed cloud ids from one subscription and returns those actually
        /// removed, in input order. For example, passing a, a, x when only a is held returns just
        /// a. When the subscription ends up empty it is dropped, and if it was the last one the
        /// watcher stops.
        /// </summary>
        public List<string> Unsubscribe(string subscribeId, List<string> cloudIds)
        {
            var removed = new List<string>();
            if (string.IsNullOrEmpty(subscribeId) || cloudIds == null || cloudIds.Count == 0)
            {
                return removed;
            }

            if (!_subscriptions.TryGetValue(subscribeId, out var subscription))
            {
                return removed;
            }

            foreach (string cloudId in cloudIds)
            {
                // Remove returns false for ids not held or already removed earlier in this loop,
                // which keeps unknown ids and duplicates out of the result.
                if (subscription.SubscribedCloudIds.Remove(cloudId))
                {
                    subscription.TargetsByCloudId.Remove(cloudId);
                    removed.Add(cloudId);

                    if (_cloudIdToSubscribeIds.TryGetValue(cloudId, out var set))
                    {
                        lock (set)
                        {
                            set.Remove(subscribeId);
                            if (set.Count == 0)
                            {
                                _cloudIdToSubscribeIds.TryRemove(cloudId, out _);
                                _cloudIdToKeyPointsRaw.TryRemove(cloudId, out _);
                                if (_cloudIdToFilePath.TryRemove(cloudId, out var filePath))
                                {
                                    UnregisterSubscribedFile(filePath);
                                }
                            }
                        }
                    }
                }
            }

            if (subscription.SubscribedCloudIds.Count == 0)
            {
                _subscriptions.TryRemove(subscribeId, out _);
                if (_subscriptions.IsEmpty)
                {
                    TryStopWatcher();
                }
            }

            return removed;
        }

        /// <summary>
        /// Counts watched cloud ids per file path. OnFileChanged drops events for any path not
        /// present in this map, and keys compare case-insensitively.
        /// </summary>
        private void RegisterSubscribedFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            _subscribedFiles.AddOrUpdate(filePath, 1, (_, count) => count + 1);
        }

        /// <summary>
        /// Decrements the count and removes the key once it is at 1 or below, after which events
        /// for that file are ignored. An unknown or empty path is ignored.
        /// </summary>
        private void UnregisterSubscribedFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            if (_subscribedFiles.TryGetValue(filePath, out int count))
            {
                if (count <= 1)
                {
                    _subscribedFiles.TryRemove(filePath, out _);
                }
                else
                {
                    _subscribedFiles[filePath] = count - 1;
                }
            }
        }

        /// <summary>
        /// Double-checked start: the outer check skips the lock once a watcher exists, and the
        /// inner one keeps two callers from both creating one. On an empty or missing folder, or
        /// any exception, it logs and leaves _fileWatcher null, so a later Subscribe tries again.
        /// </summary>
        private void EnsureWatcherStarted()
        {
            if (_fileWatcher != null)
            {
                return;
            }
            lock (_watcherLock)
            {
                if (_fileWatcher != null)
                {
                    return;
                }

                try
                {
                    string folder = DrawLineCommon.DrawLineFolder;
                    if (string.IsNullOrEmpty(folder))
                    {
                        LoggerAi.Error("DrawLineSubscriptionManager: DrawLineFolder 为空，无法启动文件监听");
                        return;
                    }
                    if (!Directory.Exists(folder))
                    {
                        LoggerAi.Error("DrawLineSubscriptionManager: DrawLineFolder 不存在: " + folder);
                        return;
                    }

                    // Subdirectories are included because each symbol's files live in their own
                    // market_code folder under the root. The notify flags cover file-name, size,
                    // last-write and creation-time changes of XML files.
                    _fileWatcher = new FileSystemWatcher(folder, "*.xml")
                    {
                        IncludeSubdirectories = true,
                        InternalBufferSize = WatcherBufferSize,
                        NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.CreationTime
                    };

                    // Created, Changed and Deleted share one handler because it only queues the
                    // path; the later reread decides what actually happened.
                    _fileWatcher.Changed += OnFileChanged;
                    _fileWatcher.Created += OnFileChanged;
                    _fileWatcher.Deleted += OnFileChanged;
                    _fileWatcher.Error += OnFileWatcherError;
                    _fileWatcher.EnableRaisingEvents = true;

                    // 创建防抖定时器（复用同一 Timer，每次文件事件重置到期时间）
                    _debounceTimer = new Timer(ProcessPendingChanges, null, Timeout.Infinite, Timeout.Infinite);

                    LoggerAi.Info("DrawLineSubscriptionManager: 文件监听已启动，目录: " + folder);
                }
                catch (Exception ex)
                {
                    LoggerAi.Error("DrawLineSubscriptionManager: 启动 FileSystemWatcher 失败: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Stops the watcher and timer only; subscriptions and indexes are left as they are.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool _disposed;

        /// <summary>
        /// Acts at most once thanks to _disposed. With disposing false it only sets the flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            if (disposing)
            {
                TryStopWatcher();
            }
            _disposed = true;
        }

        /// <summary>
        /// Can be called repeatedly: each resource is disposed only if present and then nulled.
        /// Disposal errors are logged, not thrown. Pending paths are dropped, so a restarted
        /// watcher begins with an empty queue.
        /// </summary>
        private void TryStopWatcher()
        {
            lock (_watcherLock)
            {
                if (_fileWatcher != null)
                {
                    try
                    {
                        _fileWatcher.EnableRaisingEvents = false;
                        _fileWatcher.Changed -= OnFileChanged;
                        _fileWatcher.Created -= OnFileChanged;
                        _fileWatcher.Deleted -= OnFileChanged;
                        _fileWatcher.Error -= OnFileWatcherError;
                        _fileWatcher.Dispose();
                    }
                    catch (Exception ex)
                    {
                        LoggerAi.Error("DrawLineSubscriptionManager: 停止 FileSystemWatcher 异常: " + ex.Message);
                    }
                    _fileWatcher = null;
                }

                if (_debounceTimer != null)
                {
                    try
                    {
                        _debounceTimer.Dispose();
                    }
                    catch (Exception ex)
                    {
                        LoggerAi.Error("DrawLineSubscriptionManager: 停止防抖 Timer 异常: " + ex.Message);
                    }
                    _debounceTimer = null;
                }

                _pendingFileChanges.Clear();
            }
        }

        /// <summary>
        /// 文件变更回调：O(1) 查表确认是否订阅中的文件，将路径加入待处理列表后重置防抖定时器。
        /// </summary>
        private void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            // Watcher callbacks arrive on pool threads, so the handler only records the path and
            // re-arms the timer, leaving file reading to the timer callback.
            if (e == null || string.IsNullOrEmpty(e.FullPath))
            {
                return;
            }

            // Requires an exact match, ignoring case, with a path built by BuildXmlPath. Any other
            // XML in the folder tree is dropped here.
            if (!_subscribedFiles.ContainsKey(e.FullPath))
            {
                return;
            }

            _pendingFileChanges[e.FullPath] = 1;
            // Change restarts the countdown. For example, writes at 0, 100 and 300 ms lead to one
            // flush at about 800 ms. The null-conditional covers the time after TryStopWatcher has
            // nulled the timer.
            _debounceTimer?.Change(DebounceMs, Timeout.Infinite);
        }

        /// <summary>
        /// FileSystemWatcher 错误回调（如缓冲区溢出），延时后全量重扫所有订阅文件。
        /// </summary>
        private void OnFileWatcherError(object sender, ErrorEventArgs e)
        {
            LoggerAi.Info("DrawLineSubscriptionManager: FileSystemWatcher 错误，全量重扫订阅: " + e.GetException()?.Message);

            // 当作收到延时后的重扫，统一走 RecheckAllSubscriptions
            Task.Run(() =>
            {
                try
                {
                    // Sleeps on a pool thread so the error callback returns at once, giving
                    // in-progress writes time to finish before the rescan.
                    Thread.Sleep(DebounceMs);
                    RecheckAllSubscriptions();
                }
                catch (Exception ex)
                {
                    LoggerAi.Error("DrawLineSubscriptionManager: OnFileWatcherError 重扫异常: " + ex.Message);
                }
            });
        }

        /// <summary>
        /// 防抖定时器回调：处理所有待处理的文件变更。
        /// </summary>
        private void ProcessPendingChanges(object state)
        {
            // Runs on a timer thread. Each file is handled in its own try block, so one failing
            // file does not stop the rest.
            try
            {
                // 取出所有待处理的文件路径
                var filesToProcess = _pendingFileChanges.Keys.ToList();
                _pendingFileChanges.Clear();

                // Nothing is read if every subscription has gone since the events were queued.
                if (filesToProcess.Count == 0 || _subscriptions.IsEmpty)
                {
                    return;
                }

                foreach (var filePath in filesToProcess)
                {
                    try
                    {
                        // A retryCount of 0 allows one delayed retry on a parse error.
                        CheckAndPushChangesForFile(filePath, 0);
                    }
                    catch (Exception ex)
                    {
                        LoggerAi.Error($"DrawLineSubscriptionManager: 处理文件变更异常: {filePath}, {ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerAi.Error("DrawLineSubscriptionManager: ProcessPendingChanges 异常: " + ex.Message);
            }
        }

        /// <summary>
        /// 检查单个文件中订阅的 CloudId 对应的水平线是否发生变化，仅在变化时推送 modified 事件。
        /// </summary>
        /// <param name="filePath">XML 文件路径</param>
        /// <param name="retryCount">当前重试次数，0 表示首次尝试</param>
        private void CheckAndPushChangesForFile(string filePath, int retryCount)
        {
            // 找出受此文件影响的所有 cloudId（按文件名路径匹配）
            var affectedCloudIds = new List<string>();
            // Linear scan of all watched cloud ids, because the path index maps cloud id to file
            // and not file to cloud ids.
            foreach (var kvp in _cloudIdToFilePath)
            {
                if (string.Equals(kvp.Value, filePath, StringComparison.OrdinalIgnoreCase))
                {
                    affectedCloudIds.Add(kvp.Key);
                }
            }

            if (affectedCloudIds.Count == 0)
            {
                return;
            }

            // Reads by full path; unlike Subscribe, it does not rebuild the path from target
            // fields.
            var drawLines = DrawLineLocalReader.ListLocalDrawLinesByPath(filePath);
            var lines = drawLines.Item1;
            var readError = drawLines.Item2;

            // 读取错误（XML 格式异常）时延时重试一次，避免瞬时写入中断
            if (readError == ReadError.ParseError)
            {
                // Only the first attempt schedules a retry, passing retryCount 1, so a file that
                // still fails to parse is left alone until its next event.
                if (retryCount == 0)
                {
                    Task.Run(() =>
                    {
                        Thread.Sleep(RetryDelayMs);
                        try
                        {
                            CheckAndPushChangesForFile(filePath, 1);
                        }
                        catch (Exception ex)
                        {
                            LoggerAi.Error($"DrawLineSubscriptionManager: 重试检查异常: {filePath}, {ex.Message}");
                        }
                    });
                }
                return;
            }

            // 文件不存在或为空 → 相关 cloudId 视为已删除
            if (readError == ReadError.FileNotFound || lines.Count == 0)
            {
                // An empty file counts as deletion of every watched line in it, the same as a
                // missing file.
                foreach (var cloudId in affectedCloudIds)
                {
                    NotifyDeleted(cloudId);
                }
                return;
            }

            // 构建当前文件内的 cloudId->(lineType, keyPoints) 字典
            var existingByCloud = new Dictionary<string, (int LineType, JArray KeyPoints)>();
            foreach (JObject evt in lines.Cast<JObject>())
            {
                string cloudId = evt["cloud_id"]?.Value<string>();
                if (string.IsNullOrEmpty(cloudId) || existingByCloud.ContainsKey(cloudId))
                {
                    continue;
                }
                int lineType = evt["line_type"]?.Value<int>() ?? 0;
                var keyPoints = evt["key_points"] as JArray ?? new JArray();
                existingByCloud[cloudId] = (lineType, keyPoints);
            }

            foreach (var cloudId in affectedCloudIds)
            {
                if (existingByCloud.TryGetValue(cloudId, out var entry))
                {
                    // 类型不匹配 → 忽略
                    if (entry.LineType != HorizonLineType)
                    {
                        // A line whose type changed away from 54 keeps its subscription and
                        // snapshot but produces no event.
                        continue;
                    }
                    string newKeyPointsRaw = entry.KeyPoints.ToString(Newtonsoft.Json.Formatting.None);
                    // lastRaw is null if the cloud id was released in the meantime, so any new
                    // text compares unequal.
                    _cloudIdToKeyPointsRaw.TryGetValue(cloudId, out string lastRaw);
                    if (newKeyPointsRaw != lastRaw)
                    {
                        // The snapshot is updated before notifying, so the same content is not
                        // reported again on the next event for this file.
                        _cloudIdToKeyPointsRaw[cloudId] = newKeyPointsRaw;
                        NotifyModified(cloudId, entry.KeyPoints);
                    }
                }
                else
                {
                    // A watched cloud id that is missing from a file that still has lines is
                    // reported as deleted.
                    NotifyDeleted(cloudId);
                }
            }

            if (_subscriptions.IsEmpty)
            {
                TryStopWatcher();
            }
        }

        /// <summary>
        /// 全量重扫所有订阅的 CloudId（降级路径：FileSystemWatcher 缓冲区溢出时使用）。
        /// </summary>
        private void RecheckAllSubscriptions()
        {
            if (_subscriptions.IsEmpty)
            {
                return;
            }

            // 按文件路径分组后重扫（避免同文件重复读取）
            var filesToCheck = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            // The cloud id lists gathered here only build the set of distinct files;
            // CheckAndPushChangesForFile finds the affected ids again on its own.
            foreach (var kvp in _cloudIdToFilePath)
            {
                if (kvp.Value == null)
                {
                    continue;
                }
                if (!filesToCheck.TryGetValue(kvp.Value, out var list))
                {
                    list = new List<string>();
                    filesToCheck[kvp.Value] = list;
                }
                list.Add(kvp.Key);
            }

            foreach (var kvp in filesToCheck)
            {
                try
                {
                    // A retryCount of 1 means a parse error during the rescan is not retried.
                    CheckAndPushChangesForFile(kvp.Key, 1);
                }
                catch (Exception ex)
                {
                    LoggerAi.Error($"DrawLineSubscriptionManager: RecheckAllSubscriptions 异常: {kvp.Key}, {ex.Message}");
                }
            }

            if (_subscriptions.IsEmpty)
            {
                TryStopWatcher();
            }
        }

        /// <summary>
        /// 检测到水平线被修改，向所有订阅推送 modified 事件。
        /// </summary>
        private void NotifyModified(string cloudId, JArray keyPoints)
        {
            if (!_cloudIdToSubscribeIds.TryGetValue(cloudId, out var subscribeSet) || subscribeSet == null)
            {
                return;
            }

            // The payload uses the fields of one stored target, found by searching all
            // subscriptions.
            var target = FindTargetByCloudId(cloudId);
            if (target == null)
            {
                return;
            }

            // One JObject is built, and the same instance is handed to every subscriber.
            var evt = BuildEvent("modified", target, keyPoints);
            List<string> snapshot;
            // Subscribers are copied under the set's lock, so callbacks run without holding it.
            lock (subscribeSet) { snapshot = subscribeSet.ToList(); }
            foreach (var subscribeId in snapshot)
            {
                if (_subscriptions.TryGetValue(subscribeId, out var sub))
                {
                    PushEvent(evt, sub.OnPush);
                }
            }
        }

        /// <summary>
        /// 检测到水平线被删除，向所有订阅推送 deleted 事件并清理内部索引。
        /// </summary>
        private void NotifyDeleted(string cloudId)
        {
            if (!_cloudIdToSubscribeIds.TryGetValue(cloudId, out var subscribeSet) || subscribeSet == null)
            {
                return;
            }

            var target = FindTargetByCloudId(cloudId);
            if (target == null)
            {
                return;
            }

            // A deletion event carries no key_points.
            var evt = BuildEvent("deleted", target, null);
            List<string> snapshot;
            lock (subscribeSet) { snapshot = subscribeSet.ToList(); }
            foreach (var subscribeId in snapshot)
            {
                if (_subscriptions.TryGetValue(subscribeId, out var sub))
                {
                    PushEvent(evt, sub.OnPush);
                    // The id leaves each subscription's set, so a later Unsubscribe of it does not
                    // list it as removed.
                    sub.SubscribedCloudIds.Remove(cloudId);
                }
            }

            // 清理内部索引：该 cloudId 已无订阅意义
            _cloudIdToSubscribeIds.TryRemove(cloudId, out _);
            _cloudIdToKeyPointsRaw.TryRemove(cloudId, out _);
            // The per-file count drops once per deleted cloud id, matching the single increment
            // made when the id was first watched.
            if (_cloudIdToFilePath.TryRemove(cloudId, out var filePath))
            {
                UnregisterSubscribedFile(filePath);
            }

            if (_subscriptions.IsEmpty)
            {
                TryStopWatcher();
            }
        }

        /// <summary>
        /// 从任一订阅的 TargetsByCloudId 中按 cloudId 取回原始 target（用于组装事件载荷）。
        /// </summary>
        private DrawLineSubscriptionTarget FindTargetByCloudId(string cloudId)
        {
            // When several subscriptions hold the same cloud id, the enumeration order of the
            // dictionary decides whose target is used. If the first match lists the id but has no
            // stored target, null is returned without looking further.
            foreach (var sub in _subscriptions.Values)
            {
                if (sub.SubscribedCloudIds.Contains(cloudId))
                {
                    return sub.TargetsByCloudId.TryGetValue(cloudId, out var t) ? t : null;
                }
            }
            return null;
        }

        #region 事件组装与推送

        /// <summary>
        /// 构建事件载荷 JSON：包含 cloud_id / market / code / period / indicator_key / event。
        /// </summary>
        private static JObject BuildEvent(string eventType, DrawLineSubscriptionTarget target, JArray keyPoints)
        {
            // For example, a 'modified' event carries event, cloud_id, market, code and period,
            // then indicator_key when it is set and key_points when given.
            var jo = new JObject
            {
                ["event"] = eventType,
                ["cloud_id"] = target.CloudId,
                ["market"] = target.Market,
                ["code"] = target.Code,
                ["period"] = target.Period
            };
            if (!string.IsNullOrEmpty(target.IndicatorKey))
            {
                jo["indicator_key"] = target.IndicatorKey;
            }
            if (keyPoints != null)
            {
                jo["key_points"] = keyPoints;
            }
            return jo;
        }

        /// <summary>
        /// Same fields as BuildEvent plus error, with the event fixed to 'subscribed_failed' and
        /// never any key_points.
        /// </summary>
        private static JObject BuildFailEvent(DrawLineSubscriptionTarget target, string error)
        {
            var jo = new JObject
            {
                ["event"] = "subscribed_failed",
                ["cloud_id"] = target.CloudId,
                ["market"] = target.Market,
                ["code"] = target.Code,
                ["period"] = target.Period,
                ["error"] = error
            };
            if (!string.IsNullOrEmpty(target.IndicatorKey))
            {
                jo["indicator_key"] = target.IndicatorKey;
            }
            return jo;
        }

        /// <summary>
        /// Every callback goes through here. An exception from the subscriber is logged and
        /// swallowed, so a failing callback does not break Subscribe's loop or the timer thread.
        /// </summary>
        private static void PushEvent(JObject evt, Action<JObject> onPush)
        {
            try
            {
                onPush?.Invoke(evt);
            }
            catch (Exception ex)
            {
                LoggerAi.Error("DrawLineSubscriptionManager: PushEvent 异常: " + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 用简化后的 market/code/period/indicator_key 构建 XML 路径：
        /// 目录：{DrawLineFolder}\{market}_{code}\
        /// 文件：{period}.xml 或 {period}_{indicator_key}.xml
        /// </summary>
        private static string BuildXmlPath(string market, string code, string period, string indicatorKey)
        {
            try
            {
                // For example, market SH, code 600000, period day and indicator key MA give
                // SH_600000 under the draw-line folder with file day_MA.xml. With no indicator key
                // the file is day.xml.
                string drawFolder = Path.Combine(DrawLineCommon.DrawLineFolder, $"{market}_{code}");
                string fileName = string.IsNullOrEmpty(indicatorKey) ? $"{period}.xml" : $"{period}_{indicatorKey}.xml";
                return Path.Combine(drawFolder, fileName);
            }
            catch (Exception ex)
            {
                // Path.Combine can throw, for example on a null folder. The null returned here
                // becomes the target's path and is grouped under an empty key.
                LoggerAi.Error("DrawLineSubscriptionManager.BuildXmlPath 异常: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 订阅上下文：供管理器单一数据源维护；外部持有的是返回的 <see cref="IDisposable"/> 句柄。
        /// </summary>
        private class DrawLineSubscription
        {
            public string SubscribeId { get; set; }
            public System.Action<JObject> OnPush { get; set; }
            /// <summary>
            /// The cloud ids this subscription holds. FindTargetByCloudId and Unsubscribe test
            /// membership here, not in TargetsByCloudId.
            /// </summary>
            public HashSet<string> SubscribedCloudIds { get; set; }
            /// <summary>
            /// The first target registered for each cloud id within this subscription.
            /// </summary>
            public Dictionary<string, DrawLineSubscriptionTarget> TargetsByCloudId { get; set; } = new Dictionary<string, DrawLineSubscriptionTarget>();
        }

        /// <summary>
        /// 订阅句柄：调用 <see cref="Dispose"/> 等价于退订此订阅（与 <see cref="DrawLineSubscriptionManager.Unsubscribe(string)"/> 行为一致）。
        /// </summary>
        private sealed class DrawLineSubscriptionHandle : IDisposable
        {
            private readonly string _subscribeId;
            private readonly DrawLineSubscriptionManager _manager;
            private readonly DrawLineSubscription _subscription;
            /// <summary>
            /// Stays 0 until the first Dispose; Interlocked.Exchange lets only that first call act,
            /// even across threads.
            /// </summary>
            private int _disposed;

            public DrawLineSubscriptionHandle(string subscribeId, DrawLineSubscriptionManager manager, DrawLineSubscription subscription)
            {
                _subscribeId = subscribeId;
                _manager = manager;
                _subscription = subscription;
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            private void Dispose(bool disposing)
            {
                if (Interlocked.Exchange(ref _disposed, 1) == 0 && disposing)
                {
                    // The manager is null for handles from rejected input, which makes disposal a
                    // no-op.
                    _manager?.Unsubscribe(_subscribeId);
                }
            }
        }

    }
}
