/*
 * Connects data services to the shared DataPool. Sub creates a service from a type, once per type,
 * asks it for push jobs and attaches Save to DataCenter.Current.Pushed, which stores each pushed
 * response under a new key along with an index. A background loop started in the constructor runs
 * every RefreshTimeSlice milliseconds. On each pass it gives every subscribed service all indexes
 * and the tick window since the previous pass, fetches the indexes FilterData returns, and passes
 * those responses to SuccessProcess. Init, reached from both unsubscribe methods, clears all
 * indexes and stops all jobs, whichever service they belong to.
 */
using Weldalio.Core.Center.Center;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Core.Center.Manage
{
    public class DataManager
    {
        private static readonly Lazy<DataManager> _Instance = new Lazy<DataManager>(() =>
        {
            return new DataManager();
        });

        public static DataManager Instance
        {
            get
            {
                return _Instance.Value;
            }
        }

        private readonly IDataPool _Pool;

        private readonly ConcurrentDictionary<Type, IDataService> DataServices;

        private readonly ConcurrentBag<DataPushJob> DataPushJobs;

        /// <summary>
        /// 微服务缓存
        /// </summary>
        private readonly ConcurrentDictionary<Type, IDataService> DataServiceInstanceCache;

        /// <summary>
        /// Shared by every service. A Sub with a non-zero value replaces it, and the loop reads it
        /// again on each pass.
        /// </summary>
        private Int32 RefreshTimeSlice = 100;//单位是毫秒，refreshview的频次

        private DataManager()
        {
            // 数据缓存池
            _Pool = Weldalio.Core.Center.Center.DataPool.Instance;
            // 发布服务
            DataServices = new ConcurrentDictionary<Type, IDataService>();
            // 推送作业
            DataPushJobs = new ConcurrentBag<DataPushJob>();
            // 微服务缓存
            DataServiceInstanceCache = new ConcurrentDictionary<Type, IDataService>();
            Task.Run(() => RefreshViewProcess());
        }

        /// <summary>
        /// 订阅数据服务
        /// </summary>
        /// <param name="options"></param>
        public void Sub(DataManagerOptions options)
        {
            try
            {
                // Resubscribing starts from a clean state: UnSub runs Init, which clears the
                // pool's indexes and stops every job, including jobs of other services.
                UnSub(options.Type);
                var service = DataServiceInstanceCache.GetOrAdd(options.Type, (type) =>
                {
                    // Activator needs a public parameterless constructor; if it throws, the catch
                    // below logs the error. A type that is not an IDataService is cached as null,
                    // so later Subs for it stop at the check below without creating another
                    // instance.
                    var instance = Activator.CreateInstance(type);
                    if (instance is IDataService)
                    {
                        return instance as IDataService;
                    }
                    return null;
                });
                if (service == null)
                {
                    Logger.Info("DataCenter Sub DataService Type Not Match: " + options.Type.FullName);
                    return;
                }
                DataServices.TryAdd(options.Type, service);
                // 初始化握手请求 向微服务请求PushJobs
                var jobs = service.SubscribeRealtime(options.SubDto);
                AddBatchJobs(jobs);
                if (options.RefreshTimeSlice.HasValue && options.RefreshTimeSlice.Value != 0)
                {
                    RefreshTimeSlice = options.RefreshTimeSlice.Value;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("DataCenter Sub Error: " + ex.Message + " " + ex.StackTrace);
                // A service whose SubscribeRealtime or job setup failed is removed, so the refresh
                // loop never calls it.
                DataServices.TryRemove(options.Type, out _);
            }
            finally
            {
                // Save is attached exactly once while any service remains subscribed, and
                // detached otherwise.
                DataCenter.Current.Pushed -= Save;
                if (!DataServices.IsEmpty)
                {
                    DataCenter.Current.Pushed += Save;
                }
            }
        }

        /// <summary>
        /// 批量添加Job
        /// </summary>
        /// <param name="jobs"></param>
        private void AddBatchJobs(IEnumerable<DataPushJob> jobs)
        {
            foreach (var job in jobs)
            {
                DataPushJobs.Add(job);
            }
        }

        /// <summary>
        /// 清空Job
        /// </summary>
        private void InitJobs()
        {
            foreach (var job in DataPushJobs)
            {
                job.Stop();
            }
            DataPushJobs.Clear();
        }

        public void UnSub(Type type)
        {
            Init();
            if (DataServices == null || DataServices.Count() == 0)
            {
                Logger.Debug("DataCenter DataServices is nullorempty");
                return;
            }
            if (!DataServices.TryRemove(type, out var removedService))
            {
                Logger.Info("DataCenter DataServices TryRemove Failed");
            }
        }

        public void UnSubAll()
        {
            Init();
            DataServices.Clear();
        }

        public void Init()
        {
            _Pool.Init();
            InitJobs();
            DataCenter.Current.Pushed -= Save;
        }

        /// <summary>
        /// Each push becomes its own entry under a fresh GUID key. The value is written before the
        /// index is added, so the refresh loop never sees an index whose key is not yet set.
        /// TimeTicks uses DateTime.Now, like the loop's window bounds, and PushShareKey is null
        /// when the response has no PushKey.
        /// </summary>
        private void Save(DataResponse response)
        {
            try
            {
                var index = new DataIndex() { TimeTicks = DateTime.Now.Ticks, Key = Guid.NewGuid().ToString(), PushShareKey = response.PushKey?.SharedKey };
                var timeSpan = _Pool.GetExpireTimeSpan();
                _Pool.Set(index.Key, response, timeSpan);
                _Pool.AddIndex(index);
            }
            catch (Exception ex)
            {
                Logger.Error("DataCenter Save Error:" + ex.Message + " " + ex.StackTrace);
            }
        }

        private async Task RefreshViewProcess()
        {
            await Task.Factory.StartNew(() =>
            {
                Int64 startTimeTicks = 0;
                while (true)
                {
                    // The end of the window is read before sleeping, so responses saved during the
                    // sleep or during the pass fall into the next window. Example: the first pass
                    // covers ticks 0 to t0, which includes everything saved before it. The next
                    // covers t0 to t1, where t1 is read when that pass's sleep starts.
                    var endTimeTicks = DateTime.Now.Ticks;
                    System.Threading.Thread.Sleep(RefreshTimeSlice);
                    // Services are processed in parallel. A failure in one is logged and does not
                    // stop the others or the loop.
                    Parallel.ForEach(DataServices.Values, service =>
                    {
                        try
                        {
                            GetIndexsDto dto = new GetIndexsDto()
                            {
                                Indexs = _Pool.GetAllDataIndexs(),
                                StartTimeTicks = startTimeTicks,
                                EndTimeTicks = endTimeTicks,
                                PushShareKeys = DataPushJobs.Select(t => t.Subscription.PushKey.SharedKey)
                            };
                            var filterIndex = service.FilterData(dto);
                            var releatedData = _Pool.GetBatch<DataResponse>(filterIndex);
                            // releatedData is null when FilterData returned no indexes.
                            service.SuccessProcess(releatedData);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error("DataCenter RefreshHandleProcess" + ex.StackTrace);
                        }
                    });
                    startTimeTicks = endTimeTicks;
                }
            }, TaskCreationOptions.LongRunning);

        }

    }

    /// <summary>
    /// Type must implement IDataService. A RefreshTimeSlice of null or 0 keeps the current
    /// interval.
    /// </summary>
    public class DataManagerOptions
    {
        public Type Type { get; set; }

        public SubScribeDto SubDto { get; set; }

        public Int32? RefreshTimeSlice { get; set; }
    }

}
