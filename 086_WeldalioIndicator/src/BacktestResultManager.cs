/*
 * Keeps backtest responses in memory and passes them on to registered callbacks. Subscribers are
 * grouped under a key built from symbol, period string and script id. UpdateCache stores a
 * response under that same key for two minutes and invokes every callback in the group. Subscribe
 * can hand back a cached result at once, or on a miss report a pending status through the handler
 * given to the constructor. Validate responses share the same MemoryCache under prefixed SHA-256
 * keys for one day. Subscriber lists are changed and copied under one lock, and a separate Guid
 * map lets Unsubscribe find an entry.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Security.Cryptography;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Serialization;
using Microsoft.Extensions.Caching.Memory;

namespace Weldalio.Indicator
{
    /// <summary>
    /// 回测结果缓存项
    /// </summary>
    public class BacktestCacheItem
    {
        /// <summary>
        /// 股票代码
        /// </summary>
        public string Code { get; set; } = "";

        /// <summary>
        /// 周期
        /// </summary>
        public string Period { get; set; } = "";

        /// <summary>
        /// 脚本哈希值
        /// </summary>
        public string ScriptHash { get; set; } = "";

        /// <summary>
        /// 回测数据
        /// </summary>
        public ApiResponse Data { get; set; } = new ApiResponse();
    }


    /// <summary>
    /// 回测订阅者
    /// </summary>
    public class BacktestSubscriber
    {
        /// <summary>
        /// 订阅者ID
        /// </summary>
        public Guid SubscriberId { get; set; }

        /// <summary>
        /// 订阅者脚本ID
        /// </summary>
        public string ScriptId { get; set; } = "";

        /// <summary>
        /// 缓存键
        /// </summary>
        public string CacheKey { get; set; } = "";

        /// <summary>
        /// 股票代码
        /// </summary>
        public Security Security { get; set; }

        /// <summary>
        /// 周期
        /// </summary>
        public Period Period { get; set; }

        /// <summary>
        /// 回调函数
        /// </summary>
        public Action<ApiResponse> Callback { get; set; }

    }

    internal class BacktestResultManager
    {
        /// <summary>
        /// Marks validate entries so they live apart from backtest entries in the shared cache.
        /// </summary>
        private const string ValidateCachePrefix = "validate_";
        private readonly ILogger? _Logger;
        /// <summary>
        /// Never null after construction: a missing handler becomes a no-op wrapper.
        /// </summary>
        private readonly Action<Security, Period, string, ApiResponse> _onDataReceived;

        private readonly MemoryCache _cache = new MemoryCache(new MemoryCacheOptions());
        /// <summary>
        /// The inner List instances are not thread-safe, so they are only changed or copied while
        /// holding _subscribersLock.
        /// </summary>
        private readonly ConcurrentDictionary<string, List<BacktestSubscriber>> _subscribers = new ConcurrentDictionary<string, List<BacktestSubscriber>>();
        /// <summary>
        /// Lets Unsubscribe go straight from an id to its subscriber and cache key without scanning
        /// every group.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, BacktestSubscriber> _subscriberMap = new ConcurrentDictionary<Guid, BacktestSubscriber>();
        /// <summary>
        /// Absolute expiry, so each UpdateCache for a key restarts the two-minute window.
        /// </summary>
        private readonly TimeSpan _cacheDuration = TimeSpan.FromMinutes(2); // 缓存2分钟
        private readonly TimeSpan _validateCacheDuration = TimeSpan.FromDays(1); // validate缓存1天
        private readonly object _subscribersLock = new object();

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="logger">日志记录器</param>
        /// <param name="onDataReceived">数据接收回调</param>
        public BacktestResultManager(ILogger? logger, Action<Security, Period, string, ApiResponse>? onDataReceived = null)
        {
            _Logger = logger;
            _onDataReceived = (security, period, script, response) =>
            {
                onDataReceived?.Invoke(security, period, script, response);
            };
        }



        /// <summary>
        /// 生成缓存键
        /// </summary>
        /// <param name="code"></param>
        /// <param name="period"></param>
        /// <param name="script"></param>
        /// <returns>
        /// 缓存键
        /// </returns>
        public string GetCacheKey(string code, string period, string script)
        {
            // Example: code "600000", period "1d", script "abc" gives "600000_1d_abc". UpdateCache
            // callers must pass code and period in the same format that Subscribe gets from
            // IndictorEngine, or their notifications reach no subscriber.
            return $"{code}_{period}_{script}";
        }

        /// <summary>
        /// 计算脚本文本的简单哈希值（供 validate 缓存使用）
        /// </summary>
        /// <param name="scriptText">脚本文本</param>
        /// <returns>哈希值字符串</returns>
        public string ComputeScriptTextHash(string scriptText)
        {
            // SHA-256 of the UTF-8 text, so distinct texts get distinct keys.
            return ComputeScriptHash(scriptText);
        }

        /// <summary>
        /// 根据脚本文本生成 validate 缓存键
        /// </summary>
        /// <param name="scriptText">脚本文本</param>
        /// <returns>缓存键</returns>
        public string GetValidateCacheKey(string scriptText)
        {
            var hash = ComputeScriptTextHash(scriptText);
            // The result is "validate_" followed by 64 lowercase hex characters.
            return $"{ValidateCachePrefix}{hash}";
        }

        /// <summary>
        /// 获取 validate 结果缓存
        /// </summary>
        /// <param name="scriptText">脚本文本</param>
        /// <returns>缓存的 validate 响应，不存在则返回 null</returns>
        public ValidateScriptResponse? GetValidateCache(string scriptText)
        {
            var key = GetValidateCacheKey(scriptText);
            // The 'as' cast gives null both on a miss and when the key holds some other type.
            return _cache.Get(key) as ValidateScriptResponse;
        }

        /// <summary>
        /// 设置 validate 结果缓存
        /// </summary>
        /// <param name="scriptText">脚本文本</param>
        /// <param name="response">validate 响应</param>
        public void SetValidateCache(string scriptText, ValidateScriptResponse response)
        {
            var key = GetValidateCacheKey(scriptText);
            // Setting the same text again replaces the entry and restarts the one-day expiry.
            var options = new MemoryCacheEntryOptions().SetAbsoluteExpiration(_validateCacheDuration);
            _cache.Set(key, response, options);
        }

        /// <summary>
        /// 脚本哈希值
        /// </summary>
        /// <param name="script"></param>
        /// <returns>
        /// 脚本哈希值
        /// </returns>
        private string ComputeScriptHash(string script)
        {
            using (var sha256 = SHA256.Create())
            {
                // A null script throws from GetBytes, while an empty string still hashes normally.
                var hashBytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(script));
                // BitConverter gives uppercase pairs joined by dashes, so stripping dashes and
                // lowercasing leaves 64 hex characters for 32 bytes.
                return BitConverter.ToString(hashBytes).Replace("-", "").ToLowerInvariant();
            }
        }


        /// <summary>
        /// 订阅入口，按缓存键合并相同请求的订阅者
        /// </summary>
        /// <param name="security"></param>
        /// <param name="period"></param>
        /// <param name="scriptId"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public Guid Subscribe(Security security, Period period, string scriptId, Action<ApiResponse> callback, bool isNeedReturnCahce = false)
        {
            // Requests with the same security, period and scriptId share this key, so one
            // UpdateCache reaches all of them.
            var cacheKey = GetCacheKey(IndictorEngine.GetSymbol(security), IndictorEngine.GetPeriodString(period), scriptId);
            // Each call gets a fresh id, so subscribing the same callback twice adds two entries
            // and it is called twice.
            var subscriberId = Guid.NewGuid();

            var subscriber = new BacktestSubscriber
            {
                SubscriberId = subscriberId,
                Security = security,
                Period = period,
                ScriptId = scriptId,
                CacheKey = cacheKey,
                Callback = callback
            };

            // 将订阅者添加到字典中
            lock (_subscribersLock)
            {
                // The update delegate changes a shared List in place, and under contention
                // AddOrUpdate may run it more than once. The lock serializes it against
                // Unsubscribe and the snapshot taken in UpdateCache.
                _subscribers.AddOrUpdate(cacheKey,
                    new List<BacktestSubscriber> { subscriber },
                    (_, existing) =>
                    {
                        existing.Add(subscriber);
                        return existing;
                    });
            }
            // Registered after the group entry, so the id only becomes removable once the
            // subscriber is in its list.
            _subscriberMap[subscriberId] = subscriber;


            // 检查缓存
            if (isNeedReturnCahce)
            {
                var cachedResult = _cache.Get(cacheKey) as BacktestCacheItem;
                if (cachedResult != null)
                {
                    // 有缓存，立即返回给回调
                    try
                    {
                        // Runs synchronously on the caller's thread before Subscribe returns. An
                        // exception is logged and swallowed, so the subscription stays in place.
                        callback(cachedResult.Data);
                    }
                    catch (Exception ex)
                    {
                        _Logger?.Error($"回调执行失败: {ex.Message}");
                    }
                    _Logger?.Info($"[BacktestResultManager] 订阅命中缓存，key={cacheKey}");
                }
                else
                {
                    // 没有缓存，通知请求中状态
                    _Logger?.Info($"[BacktestResultManager] 订阅未命中缓存，key={cacheKey}");
                    // On a miss the subscriber's own callback is not called. The manager-wide
                    // handler instead gets a placeholder response with StatusCode -1.
                    _onDataReceived?.Invoke(security, period, scriptId, new ApiResponse { StatusCode = -1, Msg = "请求中..." });
                }
            }
            // Callers keep this id to pass to Unsubscribe later.
            return subscriberId;
        }

        /// <summary>
        /// 取消订阅
        /// </summary>
        /// <param name="subscriberId"></param>
        public void Unsubscribe(Guid subscriberId)
        {
            // Guid.Empty stands for "no subscription" and is ignored without logging.
            if (subscriberId == Guid.Empty)
            {
                return;
            }

            // Removing from the map first means a second Unsubscribe with the same id only logs
            // and returns.
            if (!_subscriberMap.TryRemove(subscriberId, out var subscriber))
            {
                _Logger?.Info($"[BacktestResultManager] 取消订阅失败，找不到订阅者，subscriberId={subscriberId}");
                return;
            }

            lock (_subscribersLock)
            {
                if (_subscribers.TryGetValue(subscriber.CacheKey, out var subs))
                {
                    // Removes by reference, so only this subscriber's object leaves the group.
                    subs.Remove(subscriber);
                    _Logger?.Info($"[BacktestResultManager] 取消订阅成功，subscriberId={subscriberId}");
                    return;
                }

            }


        }

        // 收到服务器返回数据，通知所有订阅者
        public void UpdateCache(string code, string period, string script, ApiResponse data)
        {
            var cacheKey = GetCacheKey(code, period, script);
            // Hashes the script string exactly as passed in, and only the cache item records it.
            var scriptHash = ComputeScriptHash(script);

            var cacheItem = new BacktestCacheItem
            {
                Code = code,
                Period = period,
                ScriptHash = scriptHash,
                Data = data
            };

            // 保存缓存
            var cacheOptions = new MemoryCacheEntryOptions()
                .SetAbsoluteExpiration(_cacheDuration);
            // Cached even when nobody is subscribed, so a later Subscribe with isNeedReturnCahce
            // set can pick it up within two minutes.
            _cache.Set(cacheKey, cacheItem, cacheOptions);
            _Logger?.Info($"[BacktestResultManager] 更新缓存成功，key={cacheKey}");
            // 通知订阅者
            List<BacktestSubscriber> subs;
            lock (_subscribersLock)
            {
                // No group for this key means there is no one to notify, but the data has already
                // been cached.
                if (!_subscribers.TryGetValue(cacheKey, out var list))
                {
                    return;
                }
                // Callbacks then run on a snapshot outside the lock, so a callback that subscribes
                // or unsubscribes cannot change the list being iterated.
                subs = list.ToList();
            }
            foreach (var sub in subs)
            {
                try
                {
                    // Each callback is wrapped on its own, so one that throws does not stop the
                    // rest.
                    sub.Callback(data);
                }
                catch (Exception ex)
                {
                    _Logger?.Error($"[BacktestResultManager] 通知订阅者失败: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// 获取状态
        /// </summary>
        public (int cacheCount, int subscriberCount) GetStatus()
        {
            // The cache count includes validate entries as well as backtest entries. The
            // subscriber count sums every group, including empty ones.
            return (_cache.Count, _subscribers.Values.Sum(l => l.Count));
        }

        /// <summary>
        /// 释放资源（清除所有缓存和订阅）
        /// </summary>
        public void Dispose()
        {
            // MemoryCache 清理
            // 先获取所有key，然后逐个移除
            var cacheKeys = _cache.GetType().GetProperty("Keys")?.GetValue(_cache) as IEnumerable<string>;
            // When the property is missing or not a string sequence, the loop is skipped, and
            // Compact(1.0) below still evicts every entry.
            if (cacheKeys != null)
            {
                // Copies the keys first so removing entries does not disturb the enumeration.
                foreach (var key in cacheKeys.ToList())
                {
                    _cache.Remove(key);
                }
            }
            _cache.Compact(1.0);
            _cache.Dispose();
            // Clears every group, so no later UpdateCache can reach the old callbacks.
            _subscribers.Clear();
        }
    }

}
