/*
 * Wraps one process-wide MemoryCache in static methods that each reject a null key and guard the
 * cache with one ReaderWriterLockSlim. Lookups share a read lock, writes take the write lock, and
 * removal checks under an upgradeable read lock before upgrading. Because every setter rejects
 * null values, a null from GetCache means the key is missing.
 */
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Weldalio.Sdk
{
    public static class CacheHelper
    {
        /// <summary>
        /// Created with default options, so no size limit applies to entries.
        /// </summary>
        private static readonly IMemoryCache _cache = new MemoryCache(new MemoryCacheOptions());
        private static readonly ReaderWriterLockSlim _cacheLock = new ReaderWriterLockSlim();

        #region

        /// <summary>
        /// 判断缓存中是否存在具有指定Key
        /// </summary>
        /// <param name="key">缓存key</param>
        /// <returns></returns>
        public static bool Exists(object key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            object res = null;
            bool isSuccess = false;
            // The lock is entered before the try block, so finally only exits a lock that was
            // actually taken.
            _cacheLock.EnterReadLock();
            try
            {
                // The found value is discarded; only presence counts, and an expired entry reports
                // false.
                isSuccess = _cache.TryGetValue(key, out res);
            }
            finally
            {
                _cacheLock.ExitReadLock();
            }
            return isSuccess;
        }

        /// <summary>
        /// 获取缓存
        /// </summary>
        /// <typeparam name="T">缓存数据的类型</typeparam>
        /// <param name="key">缓存key</param>
        /// <returns></returns>
        public static T GetCache<T>(object key) where T : class
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            T res = null;
            _cacheLock.EnterReadLock();
            try
            {
                // The generic TryGetValue leaves res null both when the key is absent and when the
                // stored value is not a T, so callers cannot tell the two apart.
                _cache.TryGetValue(key, out res);
            }
            finally
            {
                _cacheLock.ExitReadLock();
            }
            return res;
        }

        /// <summary>
        /// 变更缓存
        /// </summary>
        /// <param name="key">缓存key</param>
        /// <param name="value">缓存数据</param>
        public static void SetCache(object key, object value)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            // Null values are refused, which keeps null free to mean absent in GetCache.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            _cacheLock.EnterWriteLock();
            try
            {
                // Set replaces any entry already under the key, dropping its earlier expiration.
                _cache.Set(key, value);
            }
            finally
            {
                _cacheLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// 变更缓存
        /// </summary>
        /// <param name="key">缓存key</param>
        /// <param name="value">缓存数据</param>
        /// <param name="absoluteExpirationRelativeToNow">绝对到期时间 </param>
        public static void SetCache(object key, object value, TimeSpan absoluteExpirationRelativeToNow)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            _cacheLock.EnterWriteLock();
            try
            {
                // The span counts from now: a ten-minute span set at 12:00 makes the entry expire
                // at 12:10.
                _cache.Set(key, value, absoluteExpirationRelativeToNow);
            }
            finally
            {
                _cacheLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// 变更缓存，设置绝对到期时间
        /// </summary>
        /// <param name="key">缓存key</param>
        /// <param name="value">缓存数据</param>
        /// <param name="absoluteExpiration">绝对到期时间</param>
        public static void SetCache(object key, object value, DateTimeOffset absoluteExpiration)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            _cacheLock.EnterWriteLock();
            try
            {
                // Here the entry expires at the given moment rather than after a span counted from
                // now.
                _cache.Set(key, value, absoluteExpiration);
            }
            finally
            {
                _cacheLock.ExitWriteLock();
            }
        }


        /// <summary>
        /// 移除指定Key的缓存
        /// </summary>
        /// <param name="key">缓存key</param>
        public static void RemoveCache(object key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            // Only one thread can hold the upgradeable read lock, so only one remover checks at a
            // time while readers continue. The write lock is taken only when the key is found, so
            // removing a missing key never blocks readers.
            _cacheLock.EnterUpgradeableReadLock();
            try
            {
                if (_cache.TryGetValue(key, out object res))
                {
                    _cacheLock.EnterWriteLock();
                    try
                    {
                        _cache.Remove(key);
                    }
                    finally
                    {
                        _cacheLock.ExitWriteLock();
                    }
                }
            }
            finally
            {
                _cacheLock.ExitUpgradeableReadLock();
            }

        }

        #endregion
    }
}
