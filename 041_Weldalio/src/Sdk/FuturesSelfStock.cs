/*
 * Keeps one watch list made of two parts: futures securities stored in the cloud, and the
 * securities held by an inner SelfStock object (_stockSelf). Each edit (add, remove, move) goes at
 * once to the inner object for non-futures securities, and is also queued as a behaviour record
 * for every security. A timer later runs UploadFuturesSelfCodeToCloudAsync, which downloads the
 * cloud version, uploads the futures part of the merged list, and drops the records the upload
 * accepted. CurrentSecuities rebuilds the merged list lazily from the cloud stamp, the inner list
 * and the pending records, under the lock on _behavious that also guards the stamp and the dirty
 * flag. Until Query has loaded a stamp, no rebuild happens and no change event is raised.
 */
using Google.Protobuf;
using Weldalio.Core;
using Weldalio.Core.Clound;
using Weldalio.Core.Protocols;
using Weldalio.Core.Protos;
using Weldalio.Sdk;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using EntityFile = Weldalio.Api.Web.IxleNix.EntityFile;
using GarvitiaCloud = Weldalio.Api.Web.IxleNix.GarvitiaCloud;
using UploadRequest = Weldalio.Api.Web.IxleNix.UploadRequest;
using Markets = Weldalio.DataModel.Business.Markets;
using static Weldalio.DataModel.Business.MarketTypeExtension;


namespace Weldalio.Sdk
{


    /// <summary>
    /// The operations mirror those of the inner SelfStock and forward to it, so both lists see the
    /// same edits.
    /// </summary>
    public class FuturesSelfStock : ISelfStockFun
    {
        // 通知网格：行情数据已更新
        public event SelfStockChangedEventHandler SelfStockChanged;
        /// <summary>
        /// Raised only through NotifyMarkChanged; nothing else in this class touches it.
        /// </summary>
        public event Action MarkChanged;

        /// <summary>Tells the listeners that a mark of the list's securities changed (the mark menu saved it).</summary>
        public void NotifyMarkChanged()
        {
            MarkChanged?.Invoke();
        }

        // 新版本操作统一添加到 _stockSelf 中
        private readonly SelfStock _stockSelf = new SelfStock();

        // 用于时间是否经常刷新
        private readonly System.Timers.Timer _timer = new System.Timers.Timer();

        /// <summary>
        /// True while UploadFuturesSelfCodeToCloudAsync runs. NotifyUpdate checks it and skips push
        /// notifications that arrive mid-run; timer ticks and SyncNow do not check it.
        /// </summary>
        private bool _isUpdating = false;
        /// <summary>
        /// Dirty flag for the merged list. It is set whenever the stamp or the record queue
        /// changes. CurrentSecuities rebuilds only when it is set and a stamp exists, and then
        /// clears it.
        /// </summary>
        private bool _isNeedUpdate = false;


        /// <summary>
        /// 业务名：固定 futures
        /// </summary>
        private static readonly string s_bizName = "futures";

        /// <summary>
        /// 业务文件名：固定 futuresselfcode
        /// </summary>
        private static readonly string s_path = "/futuresselfcode";

        /// <summary>
        /// 客户端类型: 固定 pc
        /// </summary>
        private static readonly string s_clientType = "pc";

        /// <summary>
        /// 自选股最大数量
        /// </summary>
        private static readonly int s_maxSelfCodeCount = 600;

        /// <summary>
        /// 多久更新一次
        /// </summary>
        private static readonly int s_updateInterval = 120000;


        /// <summary>
        /// 目前客户端持有的云端的自选股列表。
        /// </summary>
        private SelfStockStamp _currentSelfStockStamp;
        /// <summary>
        /// 目前客户端持有的远航版的自选股列表
        /// </summary>
        private List<Security> _stockSelfSecurities;
        /// <summary>
        /// 获取自选列表
        /// </summary>
        public List<Security> SelfSecuities => CurrentSecuities.Where(f => !f.IsBad && !f.isUnsurpport).ToList();

        /// <summary>
        /// 行为队列。
        /// </summary>
        private readonly List<SelfStockEventInfo> _behavious = new List<SelfStockEventInfo>();

        /// <summary>
        /// 是否有行为处于未上传状态。
        /// </summary>
        public bool IsSelfStockChanged
        {
            get
            {
                lock (_behavious)
                {
                    return _behavious.Count > 0;
                }
            }
        }

        // 最近计算结果。
        private List<Security> _latestSecurities = new List<Security>();

        // 最近一次从云端下载的自选股列表。
        private List<Security> _lastCachedSecurities = new List<Security>();

        /// <summary>
        /// The merged list is the cloud securities first, then inner securities that are missing
        /// from them and are not in a futures market, then the pending records replayed over the
        /// result.
        /// </summary>
        public List<Security> CurrentSecuities
        {
            get
            {
                lock (_behavious)
                {
                    // With no stamp yet (before Query), the old list is returned unchanged, even
                    // when the flag is set.
                    if (_isNeedUpdate && _currentSelfStockStamp != null)
                    {
                        // The called method has no await, so it runs to completion here and
                        // _stockSelfSecurities is current before the merge below.
                        UpdateJalsavanStockSelfToLocal();
                        // This starts a download and returns at its first await, so its result is
                        // not part of this rebuild. When a higher version arrives, it replaces the
                        // stamp and sets the flag under this same lock, so a later read rebuilds
                        // again.
                        UpdateFuturesSelfToLocal();
                        _latestSecurities = new List<Security>();
                        // A union with an empty list copies the cloud list and drops repeated
                        // entries, keeping the first one: cloud [A, B, A] gives [A, B].
                        _latestSecurities = _latestSecurities.Union(_currentSelfStockStamp.Securities).ToList();

                        if (_stockSelfSecurities is not null)
                        {
                            ///进行合并
                            foreach (var securityInOriginaSelf in _stockSelfSecurities)
                            {
                                // Example: cloud [F1, F2] and inner [S1, F1, F3] give [F1, F2,
                                // S1]. F1 is already present, and F3 is skipped because futures
                                // entries come only from the cloud list.
                                if (!_latestSecurities.Contains(securityInOriginaSelf))
                                {
                                    if (!securityInOriginaSelf.Market.IsFuturesSelf())
                                    {
                                        _latestSecurities.Add(securityInOriginaSelf);
                                    }
                                }
                            }
                        }
                        
                        if (_behavious.Count > 0)
                        {
                            // The pending records are passed to MergeBehavors, and its result
                            // becomes the list, so edits that the cloud has not accepted yet still
                            // show.
                            _latestSecurities = _latestSecurities.MergeBehavors(_behavious);
                        }
                        // The flag is cleared inside the lock. A stamp replacement that lands
                        // later takes the same lock and sets the flag again.
                        _isNeedUpdate = false;
                    }

                    // A rebuild assigns a new list instead of changing this one, so callers that
                    // keep the returned list do not see later rebuilds.
                    return _latestSecurities;
                }
            }
        }

        /// <summary>
        /// The timer is not started here; DoQuery and AddBehaviour start it.
        /// </summary>
        public FuturesSelfStock()
        {
            _timer.Interval = s_updateInterval;
            // System.Timers.Timer raises Elapsed on a thread-pool thread and repeats at the
            // current interval until UploadFuturesSelfCodeToCloudAsync stops it.
            _timer.Elapsed += TickEventHandler;
            // 远航版自选股有变更
            _stockSelf.SelfStockChanged += CallBackSelfStockChanged;
        }


        /// <summary>
        /// 将远航版的自选股更新到本地。注意：他不会通知界面，因为远航版的自选股有通知，
        /// 因此界面会得到通知。
        /// </summary>
        private async void UpdateJalsavanStockSelfToLocal()
        {
            // Replaces the snapshot that CurrentSecuities merges and that CheckShouldUpdate
            // compares against.
            var jalsavanStockSelf = _stockSelf.query();
            _stockSelfSecurities = jalsavanStockSelf;
        }

        /// <summary>
        /// 判读是否需要更新云端到本地数据。
        /// 
        /// 现在判定条件是：如果数据的代码数量不一致则认为需要更新；否则判断 三个代码是否相同， 如果不同则需要更新
        /// 如果要详细的判定，需要将远航版的自选股(合并行数据变更)之后的值和云端(合并远航变更数据)之后的自选股进行对比
        /// 就目前来看要同时兼顾最新的远航版自选股和云端保存的自选股 就必须合并远航版数据之后和云端的最新自选股
        /// 因此可以采用简单的方式进行判定 如果不更新本地 但是请求的云端的时候必须合并远航
        /// </summary>
        /// <returns></returns>
        private async Task<bool> CheckShouldUpdate()
        {
            // Compares a fresh query of the inner object with the snapshot taken at the last
            // refresh.
            var currentLocalSecurities = _stockSelf.query();
            // 本地数据
            var currentFutureSecurities = _stockSelfSecurities;

            var localCount = currentLocalSecurities.Count;
            // A missing snapshot counts as -1, which no real count matches, so it always reports a
            // change.
            var futuresSelfCount = currentFutureSecurities?.Count ?? -1;

            if (localCount != futuresSelfCount)
            {
                return true;
            }

            var isChanged = false;
            // Both lists are empty, so they are equal.
            if (localCount == 0)
                return isChanged;
            // Only three positions are sampled. For 5 items the code compares indices 0, 4 and 2;
            // the counts are equal here, so one index serves both lists.
            isChanged = currentLocalSecurities[0] != currentFutureSecurities![0]
                        || currentLocalSecurities[localCount - 1] != currentFutureSecurities![futuresSelfCount - 1]
                        || currentLocalSecurities[localCount / 2] != currentFutureSecurities![futuresSelfCount / 2];


            return isChanged;
        }


        /// <summary>
        /// 从云端下载自选股信息
        /// </summary>
        private async void UpdateFuturesSelfToLocal()
        {
            // Version 0 asks for the full list; a held stamp asks for changes since its version.
            long version = 0;
            if (_currentSelfStockStamp != null)
            {
                version = _currentSelfStockStamp.VersionNumber;
            }
            var downloadData = await DownloadCloudDataAsync(version);
            // A lifted comparison with a null stamp is false, so without a stamp nothing is
            // stored. With version 7 held, a reply of 7 returns here and a reply of 8 is adopted.
            if (!(downloadData.VersionNumber > _currentSelfStockStamp?.VersionNumber)) return;
            lock (_behavious)
            {
                _currentSelfStockStamp = downloadData;
                _isNeedUpdate = true;
            }
        }


        /// <summary>
        /// 与云端立即同步
        /// </summary>
        public Task SyncNow(SelfStockOptions options = SelfStockOptions.none)
        {
            // The options argument is not read. The cloud upload runs first and the inner object's
            // sync after it, both on the thread pool.
            return Task.Run(async () =>
            {
                await UploadFuturesSelfCodeToCloudAsync();
                await _stockSelf.SyncNow();
            });
        }

        /// <summary>
        /// 定时自选股同步
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void TickEventHandler(object sender, EventArgs e)
        {
            BaseDotNetControlInstance.instance.AddCount("WeldalioTimer 定时自选股同步 TickEventHandler");
            // When the inner list has drifted from the snapshot, the list is marked dirty and an
            // event with no changes is sent, so listeners read the list again.
            if (await CheckShouldUpdate())
            {
                _isNeedUpdate = true;
                // The same empty list is passed as both Added and Removed.
                List<Security> securities = [];
                DoUIRaiseSelfStockChanged(securities, securities);
            }

            // The upload runs on every tick, whatever the check found.
            await UploadFuturesSelfCodeToCloudAsync();
            await _stockSelf.SyncNow();
        }


        /// <summary>
        /// 上传自选股到云端 主循环
        /// </summary>
        /// <returns></returns>
        private async Task UploadFuturesSelfCodeToCloudAsync()
        {
            // The timer is stopped for the whole run. Every exit path below sets a new interval
            // and restarts it.
            _isUpdating = true;
            try
            {
                // 重置时间，防止手动同步之后计时还在
                _timer.Interval = s_updateInterval;
                // Stopping the timer keeps a tick from starting a second run during the awaits
                // below. Setting the interval first means the later Start counts a full period.
                _timer.Stop();

                // 同步自选股的时候应当先下载云端数据，比较一下版本号
                // 如果是最新版本直接同步即可 如果版本号不符合 要覆盖之前的

                // 获取自选股最新版本
                long currentVersion = 0;
                if (_currentSelfStockStamp != null)
                {
                    currentVersion = _currentSelfStockStamp.VersionNumber;
                }
                // Downloads against the held version, so the server can answer with changes only
                // or with a not-modified reply.
                var downloadData = await DownloadCloudDataAsync(currentVersion);
                // A negative version marks a failed download. The next try is in 5 minutes and the
                // pending records stay queued.
                if (downloadData.VersionNumber < 0)
                {
                    _timer.Interval = 300 * 1000;
                    _timer.Start();
                    return;
                }
                var changed = false;

                // 这里的判定逻辑和那两个不一样 那两个永远判定是否下载的版本比自己的大 这个是要判定
                // 是否需要上传的版本比自己的小. 判定和上传是同一步 因此就没有合并到一起
                //  当有一个人进行上传的时候另一个人需要不停的进行下载 因为知道自己没有拥有最新的版本 要在上传的时候 强行更新
                if (downloadData.VersionNumber > _currentSelfStockStamp?.VersionNumber)
                {
                    // A newer cloud version is adopted before the upload, so the list sent below
                    // is the new cloud list with the pending records replayed over it.
                    lock (_behavious)
                    {
                        _currentSelfStockStamp = downloadData;
                        _isNeedUpdate = true;
                        changed = true;
                    }
                }
                else
                {
                    lock (_behavious)
                    {
                        // Nothing newer and nothing pending means there is nothing to send. A null
                        // stamp also takes this branch, because the comparison above is false.
                        if (_behavious.Count <= 0)
                        {
                            _timer.Interval = s_updateInterval;
                            _timer.Start();
                            return;
                        }
                    }
                }


                // 认为当前需同步的自选股处于正在同步状态。
                List<Security> toBeUploadedSelfCodes;
                lock (_behavious)
                {
                    foreach (var evInfo in _behavious)
                    {
                        // Every queued record is marked, including records left as Failure by an
                        // earlier run. Records added while the upload awaits keep the state they
                        // were created with, so the state change and the RemoveAll below leave
                        // them queued.
                        evInfo.state = SelfState.Uploading;
                    }
                    // Reading CurrentSecuities inside the lock rebuilds with the pending records.
                    // Only futures securities go to the cloud; the others stay with the inner
                    // object.
                    toBeUploadedSelfCodes =
                        CurrentSecuities.Where(f => f.Market.IsFuturesSelf()).ToList();
                }

                if (changed)
                {
                    // 通知界面, 但是不会刷新界面, 因为没有数据变更
                    List<Security> securities = [];
                    // Sent only when a newer cloud version was adopted above, so listeners read
                    // the changed list.
                    DoUIRaiseSelfStockChanged(securities, securities);
                }
                // The upload is awaited outside the lock, because a lock body cannot contain an
                // await.
                var bUploadOk = await UploadDataToCloud(toBeUploadedSelfCodes);
                lock (_behavious)
                {
                    foreach (var evInfo in _behavious)
                    {
                        if (evInfo.state == SelfState.Uploading)
                        {
                            // Only the records this run marked are changed. On failure they become
                            // Failure and are marked Uploading again on the next run.
                            evInfo.state = bUploadOk ? SelfState.Uploaded : SelfState.Failure;
                        }
                    }
                }

                if (!bUploadOk)
                {
                    LogToFile("自选股同步失败，过 5 分钟后重试。");
                    // A failed upload waits 5 minutes instead of 2, and the records stay queued.
                    _timer.Interval = 300 * 1000; // 5分钟后再次尝试
                    _timer.Start();
                    return;
                }

                lock (_behavious)
                {
                    // Once the records are removed, the flag makes the next read rebuild without
                    // replaying them.
                    _behavious.RemoveAll(item => item.state == SelfState.Uploaded);
                    _isNeedUpdate = true;
                }

                if (_currentSelfStockStamp != null)
                {
                    // The version is read again because UploadDataToCloud may have replaced the
                    // stamp during a conflict.
                    currentVersion = _currentSelfStockStamp.VersionNumber;
                }
                // 如果上传成功后，再做一次下载并判断版本号，达到上传下载始终保持最新版自选股的操作。
                var downloadDataWhenUploaded = await DownloadCloudDataAsync(currentVersion);
                // The upload already succeeded, so a failed check download only delays the next
                // run to 5 minutes.
                if (downloadDataWhenUploaded.VersionNumber < 0)
                {
                    _timer.Interval = 300 * 1000; // 5分钟后再次尝试
                    _timer.Start();
                    return;
                }

                // If the server now holds a higher version than the stamp, that version is adopted
                // so the next run downloads against it.
                if (downloadDataWhenUploaded.VersionNumber > _currentSelfStockStamp?.VersionNumber)
                {
                    lock (_behavious)
                    {
                        _currentSelfStockStamp = downloadDataWhenUploaded;
                        _isNeedUpdate = true;

                    }
                }
                _timer.Interval = s_updateInterval;
                _timer.Start();


            }
            catch (Exception exception)
            {
                // An exception restarts the timer at the normal 2-minute interval, not the
                // 5-minute retry.
                LogToFile($"UploadFuturesSelfCodeToCloudAsync Exception {exception}");
                _timer.Interval = s_updateInterval;
                _timer.Start();
                return;
            }
            finally
            {
                // The flag is cleared on every path, including the early returns and the catch.
                _isUpdating = false;
            }


        }
        /// <summary>
        /// 判定是否存在自选股
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public bool Contains(Security security)
        {
            // Reading CurrentSecuities may rebuild the list, so the answer includes edits that
            // have not been uploaded.
            return CurrentSecuities.Contains(security);
        }

        /// <summary>
        /// 添加新的变更到行为队列
        /// </summary>
        /// <param name="selfStockEventInfo"></param>
        private void AddBehaviour(SelfStockEventInfo selfStockEventInfo)
        {
            lock (_behavious)
            {
                // Records are kept in arrival order, and CurrentSecuities replays them in that
                // order.
                _behavious.Add(selfStockEventInfo);

                // 更新当前自选股列表
                _isNeedUpdate = true;

                // 30 秒左右上传
                _timer.Interval = 30 * 1000;
                // Setting Interval on a running System.Timers.Timer restarts its count. Five edits
                // 10 seconds apart therefore upload about 30 seconds after the last one. The run
                // then sets the interval back to 2 minutes.
                _timer.Start();
            }

        }

        /// <summary>
        /// UI 线程事件通知。
        /// </summary>
        /// <param name="AddedSecurities"></param>
        /// <param name="RemovedSecurites"></param>
        private void DoUIRaiseSelfStockChanged(List<Security> AddedSecurities, List<Security> RemovedSecurites)
        {
            // Dispatcher.Invoke blocks the calling thread until the delegate has run. Without a
            // WPF application nothing is raised. The delegate then queues the real event at idle
            // priority, so the event takes two dispatcher hops.
            System.Windows.Application.Current?.Dispatcher?.Invoke(delegate
            {
                RaiseSelfStockChangedEvent(new SelfStockChangedEventArgs { Added = AddedSecurities, Removed = RemovedSecurites });
            });
        }

        /// <summary>
        /// 远航版自选股事件处理。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void CallBackSelfStockChanged(object sender, SelfStockChangedEventArgs args)
        {
            // Events of the inner object are passed on unchanged, but only once a stamp is loaded.
            RaiseSelfStockChangedEvent(args);

        }

        /// <summary>
        /// 触发自选股变更事件。
        /// </summary>
        /// <param name="args"></param>
        private void RaiseSelfStockChangedEvent(SelfStockChangedEventArgs args)
        {
            // No event is raised before Query has loaded a stamp. BeginInvoke returns at once, and
            // the handlers run when the dispatcher reaches idle priority.
            if (_currentSelfStockStamp is not null)
            {
                // UI 处于空闲状态时才进行刷新，避免影响用户体验
                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (Action)(() => { SelfStockChanged?.Invoke(this, args); }));
            }
        }

        /// <summary>
        /// 将证券添加到自选股
        /// </summary>
        /// <param name="security"></param>
        /// <param name="isAddToHead"></param>
        public void Add(Security security, bool isAddToHead = true)
        {
            // The cap is checked against the last merged list with a strict greater-than. At
            // exactly 600 entries an add is still accepted.
            if (_latestSecurities.Count > s_maxSelfCodeCount)
            {
                return;
            }
            // 远航版的没有期货的自选股，不添加。
            if (!security.Market.IsFuturesSelf())
            {
                // Non-futures securities go to the inner object now; futures securities reach the
                // cloud only through the queued record.
                _stockSelf.Add(security, isAddToHead);
            }

            // 默认不查重
            var ev = new SelfStockEventInfo
            {
                Pos = (isAddToHead ? 0 : -1),
                Behave = SelfBehaveType.Add
            };
            // The record holds the security whatever its market. Pos 0 means the head and -1 the
            // tail.
            ev.securities.Add(security);
            AddBehaviour(ev);

            var args = new SelfStockChangedEventArgs { Added = new List<Security> { security }, Removed = new List<Security>() };

            // Listeners learn of the add at once, before any upload.
            RaiseSelfStockChangedEvent(args);
        }

        /// <summary>
        /// 添加证券
        /// </summary>
        /// <param name="securities"></param>
        /// <param name="addToHead"></param>
        public void AddRange(IEnumerable<Security> securities, bool addToHead = true)
        {
            // Only the current size is checked; the size of the batch is not counted against the
            // cap.
            if (_latestSecurities.Count > s_maxSelfCodeCount)
            {
                return;
            }
            // The input is enumerated once here, so a lazy sequence is not run again by the
            // filter, the record and the event.
            var secs = securities.ToList();
            // 远航版的没有期货的自选股，不添加。
            var filterSecs = new List<Security>();
            foreach (var security in secs)
            {
                if (!security.Market.IsFuturesSelf())
                {
                    filterSecs.Add(security);
                }
            }
            // An empty batch is not forwarded to the inner object.
            if (filterSecs.Count is not 0)
            {
                _stockSelf.AddRange(filterSecs, addToHead);
            }
            // 默认不查重
            var ev = new SelfStockEventInfo
            {
                Pos = (addToHead ? 0 : -1),
                Behave = SelfBehaveType.Add
            };


            // Unlike the inner object's batch, the record keeps the futures securities too.
            ev.securities.AddRange(secs);
            AddBehaviour(ev);

            var args = new SelfStockChangedEventArgs { Added = secs, Removed = new List<Security>() };

            // The whole batch, futures included, is reported as Added.
            RaiseSelfStockChangedEvent(args);
        }
        /// <summary>
        /// 移除自选股数据
        /// </summary>
        /// <param name="security"></param>
        public void Remove(Security security)
        {
            // 远航版的没有期货的自选股，不添加。
            if (!security.Market.IsFuturesSelf())
            {
                // Futures securities are removed only through the Delete record, which drops them
                // from the merged list and from the next upload.
                _stockSelf.Remove(security);
            }
            // A Delete record sets no Pos, so it keeps the type's default value.
            var ev = new SelfStockEventInfo { Behave = SelfBehaveType.Delete };
            ev.securities.Add(security);
            AddBehaviour(ev);

            var args = new SelfStockChangedEventArgs { Added = new List<Security>(), Removed = new List<Security> { security } };

            RaiseSelfStockChangedEvent(args);

        }
        /// <summary>
        /// 移除一系列自选代码
        /// </summary>
        /// <param name="securities"></param>
        public void RemoveRange(IEnumerable<Security> securities)
        {
            // Removes follow the same split as AddRange: non-futures go to the inner object, and
            // every security goes into one Delete record.
            var secs = securities.ToList();
            // 远航版的没有期货的自选股，不添加。
            var filterSecs = new List<Security>();
            foreach (var security in secs)
            {
                if (!security.Market.IsFuturesSelf())
                {
                    filterSecs.Add(security);
                }
            }
            if (filterSecs.Count is not 0)
            {
                _stockSelf.RemoveRange(filterSecs);
            }
            var ev = new SelfStockEventInfo { Behave = SelfBehaveType.Delete };
            ev.securities.AddRange(secs);
            AddBehaviour(ev);

            var args = new SelfStockChangedEventArgs { Added = new List<Security>(), Removed = secs };

            RaiseSelfStockChangedEvent(args);
        }

        /// <summary>
        /// 获取某证券在列表中的位置索引。
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        private int GetSecurityIndex(Security code)
        {
            // Returns -1 when the security is not in the merged list. The call may trigger a
            // rebuild.
            return CurrentSecuities.IndexOf(code);
        }
        /// <summary>
        /// 将某些证券移动到某证券的前面
        /// </summary>
        /// <param name="security"></param>
        /// <param name="movedSecurities"></param>
        public void MoveSecuritiesBefore(Security security, IEnumerable<Security> movedSecurities)
        {
            var securities = movedSecurities.ToList();
            // 远航版的没有期货的自选股，不添加。
            if (!security.Market.IsFuturesSelf())
            {
                // Only the target's market decides whether the inner object is told; the moved
                // securities are passed on as one list.
                _stockSelf.MoveSecuritiesBefore(security, securities);
            }

            // The index is taken in the merged list, which may differ from the inner object's own
            // order.
            var newPos = GetSecurityIndex(security);

            // 计算目标股票之前有几只被移动的股票，统一在目标之前进行插入的位置需要减去此数。
            var count = securities.Count(se => GetSecurityIndex(se) < newPos);
            // Example: in [A, B, C, D, E], moving [A, B] before D gives index 3. A and B both sit
            // above it, so Pos is 1, and inserting into [C, D, E] at 1 gives [C, A, B, D, E]. A
            // missing target gives Pos -1, the value MoveSecuritiesToEnd also uses.
            newPos -= count;

            var ev = new SelfStockEventInfo { Behave = SelfBehaveType.Move, Pos = newPos };
            ev.securities.AddRange(securities);

            AddBehaviour(ev);

            var args = new SelfStockChangedEventArgs { Added = new List<Security>(), Removed = new List<Security>() };

            // The event carries no changes; listeners just read the list again.
            RaiseSelfStockChangedEvent(args);
        }
        /// <summary>
        /// 将一些证券移动到一些证券的之后
        /// </summary>
        /// <param name="security"></param>
        /// <param name="movedSecurities"></param>
        public void MoveSecuritiesAfter(Security security, IEnumerable<Security> movedSecurities)
        {

            var securities = movedSecurities.ToList();

            // 远航版的没有期货的自选股，不添加。
            if (!security.Market.IsFuturesSelf())
            {
                _stockSelf.MoveSecuritiesAfter(security, securities);
            }

            // Example: in [A, B, C, D, E], moving [A] after C gives 3. A sits above it, so Pos is
            // 2, and inserting into [B, C, D, E] gives [B, C, A, D, E]. A missing target gives 0,
            // the same as MoveSecuritiesToBegin.
            var newPos = GetSecurityIndex(security) + 1;
            // The moved securities above the target are taken out first, as in MoveSecuritiesBefore.
            newPos -= securities.Count(se => GetSecurityIndex(se) < newPos);
            var ev = new SelfStockEventInfo { Behave = SelfBehaveType.Move, Pos = newPos };
            ev.securities.AddRange(securities);

            AddBehaviour(ev);

            var args = new SelfStockChangedEventArgs { Added = new List<Security>(), Removed = new List<Security>() };

            RaiseSelfStockChangedEvent(args);
        }
        /// <summary>
        /// 将一些证券移动到自选股末尾。
        /// </summary>
        /// <param name="movedSecurities"></param>
        public void MoveSecuritiesToEnd(IEnumerable<Security> movedSecurities)
        {
            var secs = movedSecurities.ToList();

            // 远航版的没有期货的自选股，不添加。
            var filterSecs = new List<Security>();
            foreach (var security in secs)
            {
                if (!security.Market.IsFuturesSelf())
                {
                    filterSecs.Add(security);
                }
            }
            if (filterSecs.Count is not 0)
            {
                _stockSelf.MoveSecuritiesToEnd(filterSecs);
            }

            // Pos -1 puts the moved securities at the tail when the record is replayed.
            var ev = new SelfStockEventInfo { Behave = SelfBehaveType.Move, Pos = -1 };
            ev.securities.AddRange(secs);
            AddBehaviour(ev);

            // The moved securities are reported as Added, with nothing Removed.
            var args = new SelfStockChangedEventArgs { Added = secs, Removed = new List<Security>() };

            RaiseSelfStockChangedEvent(args);
        }
        /// <summary>
        /// 将一些证券移动到自选股开头
        /// </summary>
        /// <param name="movedSecurities"></param>
        public void MoveSecuritiesToBegin(IEnumerable<Security> movedSecurities)
        {
            var secs = movedSecurities.ToList();

            // 远航版的没有期货的自选股，不添加。
            var filterSecs = new List<Security>();
            foreach (var security in secs)
            {
                if (!security.Market.IsFuturesSelf())
                {
                    filterSecs.Add(security);
                }
            }
            if (filterSecs.Count is not 0)
            {
                _stockSelf.MoveSecuritiesToBegin(filterSecs);
            }
            // Pos 0 puts the moved securities at the head when the record is replayed.
            var ev = new SelfStockEventInfo { Behave = SelfBehaveType.Move, Pos = 0 };
            ev.securities.AddRange(secs);
            AddBehaviour(ev);

            var args = new SelfStockChangedEventArgs { Added = secs, Removed = new List<Security>() };

            RaiseSelfStockChangedEvent(args);
        }

        /// <summary>
        /// Never throws. It returns a new stamp for a 200 reply with a matching file, the cached
        /// list for a 304, four default securities on a first use, the held stamp on a 404 or 500,
        /// and an empty stamp on any other reply or on an exception.
        /// </summary>
        private async Task<SelfStockStamp> DownloadCloudDataAsync(long version)
        {
            LogToFile($"DownloadCloudDataAsync，开始获取期货通App端自选股数据------，当前版本为{version.ToString()}");

            var tempSelfStockStamp = new SelfStockStamp();
            try
            {
                // The request names the business, path and client type from the static fields,
                // plus the version the caller holds.
                var selfCodeDataResponse = await NewProtocol
                    .DataCenter
                    .DownloadSelfCodeDataAsync(NewProtocol.CurrentToken.Info, s_bizName, s_path, version, s_clientType);
                // The server's version is stored before the reply is checked, so a reply that
                // falls through every case below still carries it.
                tempSelfStockStamp.Version = selfCodeDataResponse.Version.ToString();
                LogToFile(
                    $"DownloadCloudDataAsync，期货通App端返回状态码：{selfCodeDataResponse.Code}。文件数量,{selfCodeDataResponse.files?.Count ?? 0}， " +
                    $"版本号：{selfCodeDataResponse.Version.ToString()}");

                // Only the file whose version matches the reply's version is used. A 200 reply
                // without such a file falls through to the later checks.
                if (selfCodeDataResponse.files.Count > 0 && selfCodeDataResponse.Code == HttpStatusCode.OK)
                {
                    var file = selfCodeDataResponse.files
                        .FirstOrDefault(f => f.Version == selfCodeDataResponse.Version);

                    if (file != null)
                    {
                        // 这里需要把info 转换成自选股 边进行记录缓存列表 如果下面server没有返回
                        // 使用完全相同的版本接着使用这个内容
                        var selfCodes = GetSecurityList(file);
                        LogToFile($"DownloadCloudDataAsync，期货通App当前的自选股数量{selfCodes.Count.ToString()}");
                        var securityList = TransferSelfCodeToSecurityList(selfCodes);
                        // Kept so that a later 304 reply can return the list of the version
                        // already held.
                        _lastCachedSecurities = securityList;
                        tempSelfStockStamp.Securities = securityList;
                        return tempSelfStockStamp;
                    }
                }

                if (selfCodeDataResponse.Code is HttpStatusCode.NotModified && selfCodeDataResponse.Version > 0)
                {
                    // 只有返回的版本比自己的版本大的时候才重新下载。
                    LogToFile($"DownloadCloudDataAsync，版本一致，无需下载，服务端版本号为{selfCodeDataResponse.Version.ToString()}");
                    // 有上次缓存列表将列表返回出去
                    tempSelfStockStamp.Securities = _lastCachedSecurities;
                    // The requested version is returned, so callers comparing versions see nothing
                    // newer and keep their stamp.
                    tempSelfStockStamp.Version = version.ToString();
                    return tempSelfStockStamp;
                }

                // The cloud has no file, the caller held nothing, and the merged list is empty,
                // which is treated as first use.
                if (selfCodeDataResponse.Code == HttpStatusCode.NotFound && selfCodeDataResponse.Version == 0
                    && version == 0 && _latestSecurities.Count == 0)
                {
                    // 用户第一次使用。给他几只默认的自选股
                    LogToFile($"DownloadCloudDataAsync，用户从未进行过自选操作，默认给他几只自选。");
                    var defaultSelfStocks = new List<Security>
                    {
                         new(Markets.ShangHaiFutures, "au9999"),
                         new(Markets.ShangHaiFutures, "ag9999"),
                         new (Markets.ShangHaiFutures, "al9999"),
                         new(Markets.ShangHaiFutures, "cu9999")
                    };
                    // AddRange also queues an Add record and sets the 30-second timer, so the
                    // defaults are uploaded like a user's edit.
                    AddRange(defaultSelfStocks);
                    tempSelfStockStamp.Securities = defaultSelfStocks;
                    return tempSelfStockStamp;
                }
                // 404 兜底的方案：返回现在的版本
                if (selfCodeDataResponse.Code == HttpStatusCode.NotFound
                    && selfCodeDataResponse.Version == 0 && version != 0)
                {
                    LogToFile($"DownloadCloudDataAsync，返回的Code 为 404，版本为 0，本地去请求的版本为{version}");
                    // 返回现在就有数据
                    tempSelfStockStamp = _currentSelfStockStamp!;
                    return tempSelfStockStamp;
                }

                // 对应server online 发生错误会返回 500 code
                if (selfCodeDataResponse.Code == HttpStatusCode.InternalServerError
                    && selfCodeDataResponse.Version == 0)
                {
                    // 服务端如果出现问题以服务端为准 下次上传的时候自己上传数据会恢复版本
                    LogToFile("自选股兜底，返回上一次的自选");
                    // With no stamp yet, an empty one is returned in its place.
                    tempSelfStockStamp = _currentSelfStockStamp ?? new SelfStockStamp();
                    return tempSelfStockStamp;
                }

                return tempSelfStockStamp;
            }
            catch (Exception exception)
            {
                // 这里需要捕获，返回一个默认无版本的自选股，保证下次再次同步。以免异常抛出给调用者，导致定时自选同步停止。
                LogToFile($"DownloadCloudDataAsync，请求云端数据异常，异常信息：{exception}");
                // Callers read a negative or zero version as failure and retry later, so the sync
                // loop keeps running.
                return new SelfStockStamp();
            }
        }


        /// <summary>
        /// 获取可以上传的自选股代码。 上传自选股请求
        /// </summary>
        /// <param name="securities">可以上传的自选股列表</param>
        /// <returns></returns>
        private async Task<List<SelfCode>> GetUploadSelfCodes(IList<Security> securities)
        {
            var codes = new List<SelfCode>();
            // An empty list gives an empty result without a quote request.
            if (securities.Count == 0)
                return codes;

            // 修改时有信息缺失；加上查询获取完整信息。
            var response = await NewProtocol.DataCenter.RequestRealtimeV2(securities, new List<QuoteField> { QuoteFields.security_name });

            // The reply maps each security to its requested fields; only the name is read below.
            var data = new RealtimeReplyData(response, new List<QuoteField> { QuoteFields.security_name }).data;

            foreach (var security in data)
            {
                // The market is sent as its OldID, which TransferSelfCodeToSecurityList turns back
                // into a Market on download.
                var code = new SelfCode
                {
                    StockCode = security.Key.Code.ToString(),
                    StockName = security.Value[(Field)QuoteFields.security_name].ToString(),
                    StockMarket = Market.Parse(security.Key.Market.ToString()).Info.OldID
                };


                codes.Add(code);
            }

            // The reply order is not relied on; the codes are put back in the order of the input
            // list.
            return GetSortedSelfCodeList(codes, securities);
        }
        /// <summary>
        /// 排序自选股列表
        /// </summary>
        /// <param name="selfCodeList"></param>
        /// <param name="originalSecurities"></param>
        /// <returns></returns>
        private List<SelfCode> GetSortedSelfCodeList(List<SelfCode> selfCodeList, IList<Security> originalSecurities)
        {
            var sorteList = new List<SelfCode>();

            foreach (var item in originalSecurities)
            {
                // Matching is by code text only, not by market. Securities with no quote reply are
                // dropped: input [X, Y] with a reply only for X gives [X].
                var firstOrDefault = selfCodeList.FirstOrDefault(f => f.StockCode.Equals(item.Code.ToString()));
                if (firstOrDefault != null)
                    sorteList.Add(firstOrDefault);
            }

            return sorteList;
        }
        //可能的上传错误原因： 1.成功发送，但服务端版本出错。 2. 服务端宕机。


        /// <summary>
        /// 上传自选股到云端，异步 上传自选股请求
        /// </summary>
        /// <param name="securities"></param>
        /// <returns></returns>
        private async Task<bool> UploadDataToCloud(IList<Security> securities)
        {
            try
            {
                // A false result counts as a failed upload: the records become Failure and the
                // retry is in 5 minutes.
                if (securities is null)
                {
                    return false;
                }
                LogToFile(
                    $"UploadDataToCloud, 自选股上传,上传的数量为:{securities.Count.ToString()}");
                var content = GetComposedFileBytes(await GetUploadSelfCodes(securities));
                // The push is sent against the held stamp's version. A null stamp throws here, and
                // the catch turns that into false.
                var pushResponseData = await NewProtocol
                    .DataCenter
                    .PushSelfCodeToCloudAsync(NewProtocol.CurrentToken.Info,
                        s_bizName,
                        s_path,
                        (long)_currentSelfStockStamp!.VersionNumber!,
                        content,
                        s_clientType);
                LogToFile($"UploadDataToCloud, 自选股上传结果{pushResponseData.Code.ToString()}，版本号:{pushResponseData.Version.ToString()}");

                // A 503 reply is read as a version conflict. The full cloud list is downloaded,
                // adopted, merged with the pending records and pushed again.
                if (pushResponseData.Code == HttpStatusCode.ServiceUnavailable)
                {
                    LogToFile("UploadDataToCloud, 版本错误，先下载最新版本，然后再上传。");
                    // 版本出错 需要先下载最新版本，然后将自选股覆盖云端，然后重新变更版本。
                    var stamp = await DownloadCloudDataAsync(0);
                    // A download that fails gives a stamp of version 0 or -1.
                    if (stamp.VersionNumber <= 0)
                    {
                        return false;
                    }
                    lock (_behavious)
                    {
                        // The stamp is replaced under the lock, so CurrentSecuities rebuilds from
                        // the downloaded list on the next line.
                        _currentSelfStockStamp = stamp;
                        _isNeedUpdate = true;
                    }
                    var toBeUploadedSelfCodes =
                        CurrentSecuities.Where(f => f.Market.IsFuturesSelf()).ToList();

                    content = GetComposedFileBytes(await GetUploadSelfCodes(toBeUploadedSelfCodes));
                    // The second push uses the version from the 503 reply, not the stamp just
                    // adopted.
                    pushResponseData = await NewProtocol.DataCenter
                        .PushSelfCodeToCloudAsync(NewProtocol.CurrentToken.Info,
                            s_bizName, s_path, pushResponseData.Version, content, s_clientType);
                    LogToFile($"UploadDataToCloud, 版本错误后的自选股上传结果{pushResponseData.Code.ToString()}，版本号为{pushResponseData.Version.ToString()}");

                }
                // 直接判断状态码 OK
                return pushResponseData.Code == HttpStatusCode.OK;
            }
            catch (Exception exception)
            {
                // Every exception, the quote request included, ends as a failed upload.
                LogToFile($"UploadDataToCloud, 自选股同步异常：\n,{exception.ToString()}");
                return false;
            }
        }

        /// <summary>
        /// 获取上传的内容
        /// </summary>
        /// <param name="selfCodeList">自选股列表</param>
        /// <returns></returns>
        private static byte[] GetComposedFileBytes(IList<SelfCode> selfCodeList)
        {
            // The result is a protobuf UploadRequest holding one file entry.
            var request = new UploadRequest();
            try
            {
                var entity = new EntityFile();
                var id = "futuresselfcode";

                // The entry is sent with version 0; the version that counts goes with the push
                // request.
                entity.Version = 0;
                // 这个地方需要保持GBK 因为服务器是以GBK的形式进行接受的。
                entity.Id = ByteString.CopyFrom(id, WeldalioHelper.GbkEncoding);
                var jsonSelfCode = new StringBuilder();
                // The JSON is built by hand. JsonConvert.ToString escapes the name and adds its
                // quotes, while code and market are inserted as they are.
                jsonSelfCode.Append("[");
                if (selfCodeList.Count != 0)
                {
                    foreach (var selfCode in selfCodeList)
                    {
                        jsonSelfCode.Append(
                            $"{{\"stockName\":{JsonConvert.ToString(selfCode.StockName)},\"stockCode\":\"{selfCode.StockCode}\",\"stockMarket\":\"{selfCode.StockMarket}\"}},");
                    }
                    // Drops the trailing comma after the last object. With no codes the text stays
                    // "[]".
                    jsonSelfCode.Remove(jsonSelfCode.Length - 1, 1);
                }
                jsonSelfCode.Append("]");

                // Layering: the JSON text is UTF-8, is then encoded by GarviTiaBase64Encode, and
                // that string is stored as GBK bytes. GetSecurityList reverses these steps.
                var content =
                    ByteString.CopyFrom(
                        GarvitiaCloud.GarviTiaBase64Encode(Encoding.UTF8.GetBytes(jsonSelfCode.ToString())), WeldalioHelper.GbkEncoding);


                entity.Value = content;

                request.File.Add(entity);

                return request.ToByteArray();
            }
            catch (Exception e)
            {
                LogToFile($"GetComposedFileBytes Exception {e.ToString()}");
                // On an exception, an UploadRequest with no file is sent in its place.
                return new UploadRequest().ToByteArray();
            }
        }

        /// <summary>
        /// 下发的最新自选股数据
        /// </summary>
        /// <param name="file"> 下发的文件</param>
        /// <returns></returns>
        private static List<SelfCode> GetSecurityList(EntityFile file)
        {
            try
            {
                // server端是以GBk的进行的编码，所以在我们getstring的时候必须是以GBk的形式，
                // 同理 如果之前有byte[] 转换成字符串的地方。第二个参数也必须是GBk 这对应的是一个C++的 CString
                var base64Str = WeldalioHelper.GbkEncoding.GetString(file.Value.ToByteArray());

                var contentByteLength = GarvitiaCloud.GarviTiaBase64Decode(base64Str);
                // 期货通使用的是UTF8的方式进行编码的，所以解码之后 也要使用的UTF8的方式进行解码
                var strJson = Encoding.UTF8.GetString(contentByteLength);
                // Everything after the last ']' is cut off. With no ']' at all, LastIndexOf gives
                // -1, the string becomes empty, and the validity check returns an empty list.
                var lenght = strJson.LastIndexOf(']');
                strJson = strJson.Substring(0, lenght + 1);
                strJson = strJson.Trim();
                if (!IsValidJson(strJson))
                {
                    return [];
                }

                // The text has passed IsValidJson, so a parse here only fails on a wrong shape,
                // which the catch handles.
                var selfCodeList = JsonConvert.DeserializeObject<List<SelfCode>>(strJson);
                var list = new List<SelfCode>();
                foreach (var s in selfCodeList)
                {
                    list.Add(s);
                }

                return list;
            }
            catch (Exception exception)
            {
                LogToFile($"期货通App返回的文件JSON转换失败，返回空的 List<SelfCode> {exception.ToString()}");
                // Any decode failure gives an empty list, which the caller stores as that
                // version's securities.
                return [];
            }
        }


        public static bool IsValidJson(string str)
        {
            // Only text whose outer characters match is parsed. "{a}" passes that check but fails
            // JToken.Parse and returns false.
            str = str.Trim(); // 移除字符串两端的空白字符

            if ((str.StartsWith("{") && str.EndsWith("}")) ||
                (str.StartsWith("[") && str.EndsWith("]")))
            {
                try
                {
                    JToken.Parse(str);
                    return true;
                }
                catch (JsonReaderException jre)
                {
                    LogToFile($"IsValidJson JsonReaderException {jre.ToString()}");
                    return false;
                }
                catch (Exception e)
                {
                    LogToFile($"IsValidJson Exception {e.ToString()}");
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 将自选股对象转换为证券对象
        /// </summary>
        /// <param name="selfCodeList"></param>
        /// <returns></returns>
        private static List<Security> TransferSelfCodeToSecurityList(List<SelfCode> selfCodeList)
        {
            var securityList = new List<Security>();
            // A null or empty input gives an empty list, never null.
            if (selfCodeList is null || selfCodeList.Count is 0)
            {
                return securityList;
            }

            foreach (var selfCode in selfCodeList)
            {
                // A missing market is parsed as OldID 0.
                securityList.Add(new Security(Market.ParseFromOldID(selfCode.StockMarket ?? 0), selfCode.StockCode));
            }
            return securityList;
        }

        // 添加数据来源
        private async Task<List<Security>> DoQuery()
        {
            // The timer is started before the load, so the periodic sync runs even if the load
            // fails.
            _timer.Start();
            try
            {
                // 获取期货通自选
                _currentSelfStockStamp = await DownloadCloudDataAsync(0L);

                // 本地自选股
                var futuresSelfStockList = _currentSelfStockStamp.Securities;
                LogToFile($"DoQuery:期货自选股的数量为:{futuresSelfStockList.Count.ToString()}");
                // 获取远航版的
                var synthsSelfWeldalio = _stockSelf.query();
                LogToFile($"DoQuery:远航版的自选股数量为:{synthsSelfWeldalio.Count}");

                // The snapshot that CheckShouldUpdate compares against starts here.
                _stockSelfSecurities = synthsSelfWeldalio;
                // CurrentSecuities rebuilds here only if _isNeedUpdate is already set. Query sets
                // it afterwards, so the next read merges the loaded stamp.
                return CurrentSecuities;
            }
            catch (Exception e)
            {
                LogToFile($"DoQuery Expceiton {e.ToString()}");
                return [];
            }
        }

        public async Task<List<Security>> Query()
        {
            var self = new List<Security>();
            // Only the first call loads. Later calls return the filtered merged list.
            if (_currentSelfStockStamp is null)
            {
                var securities = await DoQuery();
                // Securities flagged IsBad or isUnsurpport are left out, the same filter
                // SelfSecuities applies.
                self.AddRange(securities
                    .Where(f => !f.IsBad && !f.isUnsurpport));
                RaiseSelfStockChangedEvent(new SelfStockChangedEventArgs
                { Added = new List<Security>(), Removed = new List<Security>() });
                // Set after the load so that the next read of CurrentSecuities merges the
                // downloaded stamp with the inner list.
                _isNeedUpdate = true;

                return self;
            }

            return SelfSecuities;
        }


        /// <summary>
        /// Returns the same 600 limit that Add and AddRange check.
        /// </summary>
        public int GetMaxCount => s_maxSelfCodeCount;

        /// <summary>
        /// Listens to the push channel's watch-list changes (the self-stock parser publishes them
        /// with the cloud's new version; the header-scheme parser publishes the same type, and its
        /// versions only cause a sync that finds nothing newer).
        /// </summary>
        public void SubscribeEvents(Weldalio.PPC.InterfaceRequest.IPPCAggragetorEvent aggragetorEvent)
        {
            // The returned task is discarded, so its exceptions are not observed here. The version
            // is cast to int.
            aggragetorEvent.Subscribe<Weldalio.PPC.SchemeModifiedNotifyInfo>(info => _ = NotifyUpdate((int)info.Ver));
        }

        public async Task NotifyUpdate(int data_version)
        {
            // Skips the notice while an upload run is in progress; that run downloads the cloud
            // version anyway.
            if (_isUpdating)
            {
                return;
            }
            await UploadFuturesSelfCodeToCloudAsync();
            // The version is passed only to the inner object. This class's own sync downloads
            // against its held stamp.
            await _stockSelf.NotifyUpdate(data_version);
        }

        private static void LogToFile(string content)
        {
            var logContent = $"[FuturesSelfStock]: {content}";

            // Every message gets the class prefix, so this class's lines can be found in the
            // shared log.
            Weldalio.Core.Protocols.Logger.Info(logContent, true);
        }
    }
}
