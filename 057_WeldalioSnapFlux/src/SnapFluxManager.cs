/*
 * Takes stock snapshots, drops any that a filter rejects, and passes the rest to the transcoders
 * registered for each data type that the security's subscribers asked for. The constructor
 * connects four default transcoders to the push service and to the TranscodeCompleted event before
 * registering them, and AddTranscoder does the same for custom ones. Import runs the filters in
 * list order, wraps an accepted snapshot in a SnapshotContext and calls ProcessSnapshot.
 * ProcessSnapshot runs a RealTime transcode first and only then the other subscribed types. A
 * memory cache, created here unless one is supplied, is reached through typed get, set and remove
 * helpers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.SnapFlux.Transcoding;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.DataModel.Business;
using Weldalio.SnapFlux.Services.Subscription;

namespace Weldalio.SnapFlux
{
    /// <summary>
    /// SnapFlux 转码器，将股票快照转为 SnapFlux 格式
    /// </summary>
    public class SnapFluxManager
    {
        /// <summary>
        /// Holds either the injected cache or a private MemoryCache created in the constructor, so
        /// it is never null after construction.
        /// </summary>
        private readonly IMemoryCache _memoryCache;
        private readonly ILogger<SnapFluxManager> _logger;
        /// <summary>
        /// May be null, and then ProcessSnapshot does nothing with accepted snapshots.
        /// </summary>
        private readonly ISubscriptionManager _subscriptionManager;
        private readonly IPushService _pushService;
        private readonly ITranscoderRegistry _transcoderRegistry;
        /// <summary>
        /// Import checks these in insertion order, and the built-in LatestPriceFilter is always
        /// first because AddFilter only appends.
        /// </summary>
        private readonly List<ISnapFluxFilter> _filters;
        private readonly IDataAccessor _dataAccessor;

        /// <summary>
        /// 全局转码回调事件，当任意转码器完成转码后触发
        /// </summary>
        public event Action<TranscodeContext, object> TranscodeCompleted;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dataAccessor">K线数据查询服务（可选）</param>
        /// <param name="memoryCache">内存缓存服务（可选）</param>
        /// <param name="logger">日志记录器（可选）</param>
        public SnapFluxManager(
            IPushService pushService,
            ITranscoderRegistry transcoderRegistry = default(ITranscoderRegistry),
            ISubscriptionManager subscriptionManager = default(ISubscriptionManager),
            IDataAccessor dataAccessor = default(IDataAccessor),
            IMemoryCache memoryCache = default(IMemoryCache),
            ILogger<SnapFluxManager> logger = default(ILogger<SnapFluxManager>)
        )
        {
            // The push service is the only required dependency, because every transcoder receives
            // it and BaseTranscoder.SetPushService rejects null.
            _pushService = pushService ?? throw new ArgumentNullException(nameof(pushService));
            _subscriptionManager = subscriptionManager;
            _dataAccessor = dataAccessor;
            _memoryCache = memoryCache ?? new MemoryCache(new MemoryCacheOptions());
            _logger = logger;
            // A new registry is created when none is passed, so TranscoderRegistry is never null
            // and the default transcoders below can always be registered.
            _transcoderRegistry = transcoderRegistry ?? new TranscoderRegistry();

            _filters = new List<ISnapFluxFilter> { new Weldalio.SnapFlux.Filters.LatestPriceFilter() };

            // Must run after the push service, data accessor, logger and registry are assigned,
            // because the default transcoders receive them here.
            InitializeDefaultTranscoders();
        }

        /// <summary>
        /// 初始化默认转码器
        /// </summary>
        private void InitializeDefaultTranscoders()
        {
            var defaultTranscoders = new ITranscoder[]
            {
                new RealTimeTranscoder(_dataAccessor, _logger),
                new TimeSeriesTranscoder(_dataAccessor, _logger),
                new KLineTranscoder(_dataAccessor, _logger),
                new TickDataTranscoder(_dataAccessor, _logger)
            };

            foreach (var transcoder in defaultTranscoders)
            {
                transcoder.SetPushService(_pushService);
                // The lambda reads TranscodeCompleted when a transcode finishes, not at
                // registration, so handlers attached after construction still get results; with no
                // handlers the null-conditional call does nothing.
                transcoder.SetTranscodeCallback((context, data) => TranscodeCompleted?.Invoke(context, data));
                _transcoderRegistry.Register(transcoder);
            }
        }

        /// <summary>
        /// 添加数据过滤器
        /// </summary>
        /// <param name="filter">数据过滤器</param>
        public void AddFilter(ISnapFluxFilter filter)
        {
            _filters.Add(filter);
        }
        
		/// <summary>
		/// 转码
		/// </summary>
		/// <param name="security">股票</param>
		/// <param name="values">数据</param>
		/// <param name="time">时间戳</param>
		/// <param name="options">选项</param>
		public bool Import(Security security, IDictionary<QuoteField, object> values, long time, uint options = 0)
        {
            // The first filter that returns true rejects the snapshot and Import returns false, so
            // later filters are not asked and nothing is transcoded. Import returns true once
            // every filter passes, even when nobody is subscribed.
            foreach (var filter in _filters)
            {
                var shouldFilter = filter.ShouldFilter(security, values);
                if (shouldFilter)
                {
                    return false;
                }
            }

            var snapshotContext = new SnapshotContext(security, values, time, options);
            ProcessSnapshot(snapshotContext);
            return true;
        }
        /// <summary>
        /// 处理股票快照数据 - 转码到所有策略类型，并通过推送服务推送给订阅者
        /// </summary>
        internal void ProcessSnapshot(SnapshotContext snapshotContext)
        {
            // Without a subscription manager there is no list of wanted data types, so an accepted
            // snapshot is dropped without any message.
            if (_subscriptionManager != null)
            {
                var subscriptionContexts = _subscriptionManager.GetSubscriptions(snapshotContext.Security);
                // IsEnabled is checked first so the Select and string.Join only run when debug
                // logging is on; a null logger counts as disabled.
                if (_logger?.IsEnabled(LogLevel.Debug) ?? false)
                {
                    _logger.LogDebug("Security {Code} 订阅的数据类型: {Types}",
                        snapshotContext.Security.Code, string.Join(", ", subscriptionContexts.Select(it => it.DataType)));
                }
                // Only the first RealTime subscription is used, and its Period and Fields shape
                // the single RealTime transcode for this snapshot.
                var realTime = subscriptionContexts.FirstOrDefault(c => c.DataType == DataType.RealTime);
                if (realTime != null)
                {
                    // The registry result is checked again with CanHandle, so a disabled RealTime
                    // transcoder is skipped and the other types go ahead as if none were
                    // registered.
                    var realTimeTranscoder = _transcoderRegistry.GetTranscoders(DataType.RealTime).FirstOrDefault(t =>
                        t.CanHandle(DataType.RealTime));
                    if (realTimeTranscoder != null)
                    {
                        var realtimeCtx = new TranscodeContext(snapshotContext)
                        {
                            DataType = DataType.RealTime,
                            Period = realTime.Period,
                            Fields = realTime.Fields,
                        };
                        realTimeTranscoder.ExecuteTranscode(realtimeCtx);
                        // A null TransResult from RealTime stops all further work. For example,
                        // with a RealTime subscription and a one-minute KLine subscription, a null
                        // RealTime result means the KLine transcoder never sees this snapshot. If
                        // there is no RealTime subscription or no RealTime transcoder, this check
                        // is skipped entirely.
                        if (realtimeCtx.TransResult == null)
                        {
                            _logger?.LogDebug($"RealTime转码失败，跳过其他转码器: {snapshotContext.Security.Code}");
                            return;
                        }
                    }
                }

                var tasks = new List<System.Threading.Tasks.Task>();
                foreach (var subscriptionContext in subscriptionContexts)
                {
                    // RealTime was handled above, so it is skipped here to avoid transcoding it
                    // twice.
                    if (subscriptionContext.DataType == DataType.RealTime)
                    {
                        continue;
                    }
                    var transcoders = _transcoderRegistry.GetTranscoders(subscriptionContext.DataType);
                    // Every registered transcoder that can handle the type runs, not only the
                    // first, so two KLine transcoders would both produce output for the same
                    // subscription.
                    foreach (var transcoder in transcoders)
                    {
                        if (transcoder.CanHandle(subscriptionContext.DataType))
                        {
                            // A new context for each subscription keeps Period, Fields and
                            // TransResult separate. All of these contexts share the same
                            // SnapshotContext and its Values dictionary.
                            var timeSeriesContext = new TranscodeContext(snapshotContext)
                            {
                                DataType = subscriptionContext.DataType,
                                Period = subscriptionContext.Period,
                                Fields = subscriptionContext.Fields,
                            };
                            // Runs synchronously on the caller's thread, one subscription after
                            // another, in the order the subscription manager returned them.
                            transcoder.ExecuteTranscode(timeSeriesContext);
                        }
                    }
                }

                if (tasks.Any())
                {
                    System.Threading.Tasks.Task.WaitAll(tasks.ToArray());
                }
            }
        }


        /// <summary>
        /// 添加自定义转码器
        /// </summary>
        /// <param name="transcoder">转码器实例</param>
        public void AddTranscoder(ITranscoder transcoder)
        {
            // Uses the same wiring as the default transcoders, so custom transcoders push through
            // the shared service and also raise TranscodeCompleted.
            transcoder.SetPushService(_pushService);
            transcoder.SetTranscodeCallback((context, data) => TranscodeCompleted?.Invoke(context, data));
            _transcoderRegistry.Register(transcoder);
        }

        #region 推送服务管理
        /// <summary>
        /// 注册实时行情推送包装器
        /// </summary>
        /// <param name="security">证券</param>
        /// <param name="wrapper">推送包装器</param>
        public void RegisterRealtimePush(Security security,
            IPushWrapper<IRealtimeSubScribeData> wrapper)
        {
            // Passes straight through to the push service; the manager keeps no record of the
            // registration itself.
            _pushService.RegisterRealtimePush(security, wrapper);
            if (_logger?.IsEnabled(LogLevel.Debug) ?? false)
            {
                _logger.LogDebug("已为证券 {Symbol} 注册实时行情推送包装器", security.Code);
            }
        }

        /// <summary>
        /// 注册Quote订阅推送包装器（Tick和指定周期的Time Series）
        /// </summary>
        /// <param name="security">证券</param>
        /// <param name="subscriptionContext">订阅上下文</param>
        /// <param name="wrapper">推送包装器</param>
        public void RegisterQuotePush(Security security,
            SubscriptionContext subscriptionContext,
            IPushWrapper<IQuoteSubscribeData> wrapper)
        {
            // The subscription context is passed on as given, so its DataType and Period decide
            // which quote pushes this wrapper is registered for.
            _pushService.RegisterQuotePush(security, subscriptionContext, wrapper);
            if (_logger?.IsEnabled(LogLevel.Debug) ?? false)
            {
                _logger.LogDebug("已为证券 {Symbol} 注册 {DataType} 推送包装器, Period={Period}",
                    security.Code, subscriptionContext.DataType, subscriptionContext.Period);
            }
        }

        /// <summary>
        /// 取消注册推送包装器
        /// </summary>
        /// <param name="security">证券</param>
        /// <param name="dataType">数据类型</param>
        public void UnregisterPush(Security security, DataType dataType)
        {
            // Unregisters by security and data type only, with no Period argument.
            _pushService.UnregisterPush(security, dataType);
            if (_logger?.IsEnabled(LogLevel.Debug) ?? false)
            {
                _logger.LogDebug("已为证券 {Symbol} 取消注册 {DataType} 推送包装器", security.Code, dataType);
            }
        }
        #endregion

        #region 公开属性
        /// <summary>
        /// 获取转码器注册服务
        /// </summary>
        public ITranscoderRegistry TranscoderRegistry => _transcoderRegistry;

        /// <summary>
        /// 获取已注册的过滤器列表
        /// </summary>
        public IReadOnlyList<ISnapFluxFilter> Filters => _filters;

        /// <summary>
        /// 获取数据订阅服务
        /// </summary>
        public ISubscriptionManager SubscriptionManager => _subscriptionManager;

        /// <summary>
        /// 获取K线数据查询服务
        /// </summary>
        public IDataAccessor DataAccessor => _dataAccessor;
        #endregion

        #region 缓存管理方法
        /// <summary>
        /// 设置缓存
        /// </summary>
        /// <typeparam name="T">缓存数据类型</typeparam>
        /// <param name="key">缓存键</param>
        /// <param name="value">缓存值</param>
        /// <param name="expiration">过期时间（可选）</param>
        public void SetCache<T>(string key, T value, TimeSpan? expiration = null)
        {
            var options = new MemoryCacheEntryOptions();
            if (expiration.HasValue)
            {
                // Without an expiration the entry has no absolute lifetime and stays until it is
                // removed or the cache evicts it.
                options.AbsoluteExpirationRelativeToNow = expiration;
            }
            _memoryCache.Set(key, value, options);
        }

        /// <summary>
        /// 获取缓存
        /// </summary>
        /// <typeparam name="T">缓存数据类型</typeparam>
        /// <param name="key">缓存键</param>
        /// <returns>缓存值</returns>
        public T GetCache<T>(string key)
        {
            // A missing key gives default(T), but a stored value of another type makes the cast
            // throw InvalidCastException instead of returning default.
            return _memoryCache.TryGetValue(key, out object value) ? (T)value : default(T);
        }

        /// <summary>
        /// 尝试获取缓存
        /// </summary>
        /// <typeparam name="T">缓存数据类型</typeparam>
        /// <param name="key">缓存键</param>
        /// <param name="value">输出的缓存值</param>
        /// <returns>是否获取成功</returns>
        public bool TryGetCache<T>(string key, out T value)
        {
            // Returns false only when the key is absent; an entry of the wrong type throws from
            // the cast instead of returning false.
            if (_memoryCache.TryGetValue(key, out object cached))
            {
                value = (T)cached;
                return true;
            }

            value = default(T);
            return false;
        }

        /// <summary>
        /// 删除缓存
        /// </summary>
        /// <param name="key">缓存键</param>
        public void RemoveCache(string key)
        {
            // Removing a key that is not present does nothing.
            _memoryCache.Remove(key);
        }
        #endregion
    }
}
