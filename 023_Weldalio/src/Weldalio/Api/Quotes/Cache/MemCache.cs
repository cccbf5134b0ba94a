/*
 * Keeps process-local cached values in one Microsoft.Extensions.Caching.Memory cache, either as
 * plain key/value entries or as "hash" entries whose value is a Dictionary of fields stored under
 * one key. The hash writers read the stored dictionary, change it and store it again through
 * SetCache, so expiration is set anew on each write. A static lock serialises those
 * read-modify-write steps and the field reads. Removing fields changes the stored dictionary in
 * place and does not store it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Text;
using Weldalio.Core.Protocols;
using Microsoft.Extensions.Caching.Memory;

namespace Weldalio.Api.Quotes.Cache
{
    public class MemCache : ICache
    {
        /// <summary>
        /// Lazily built shared instance. The constructor is public, so each other instance made
        /// with new gets its own separate MemoryCache but still shares the static lock below.
        /// </summary>
        private static readonly Lazy<MemCache> instance = new Lazy<MemCache>(() => new MemCache());
        private static readonly object _objLock = new object();
        private readonly IMemoryCache _cache;
        public static MemCache Instance => instance.Value;
        private static readonly MemoryCacheOptions CacheOptions = new MemoryCacheOptions();

        public MemCache()
        {
            _cache = new MemoryCache(CacheOptions);
        }

        /// <summary>
        /// 设置缓存
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="expireTime">过期时间，不传则表示不过期</param>
        /// <returns></returns>
        public bool SetCache<T>(string key, T value, DateTime? expireTime = null)
        {
            try
            {
                // The absolute expireTime becomes a span from now: an expireTime ten minutes ahead
                // gives a ten-minute relative expiration. A time already past gives a negative
                // span, which MemoryCache rejects with an exception, so the catch logs it and the
                // method returns false. Set returns the value it stored, so storing a null value
                // also yields false.
                return (expireTime == null) ? _cache.Set(key, value) != null : _cache.Set(key, value, expireTime.Value - DateTime.Now) != null;
            }
            catch (Exception ex)
            {
                // Logs a warning made of a fixed prefix and the exception message.
                Logger.Warning(StringTable.GetString744() + ex.Message, true);
            }
            return false;
        }

        /// <summary>
        /// 移除缓存
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool RemoveCache(string key)
        {
            _cache.Remove(key);
            // Returns true whether or not the key existed.
            return true;
        }


        /// <summary>
        /// 获取缓存
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public T GetCache<T>(string key)
        {
            // Returns default(T) when the key is missing. The stored value is cast to T, so a
            // value of another type throws.
            var value = _cache.Get<T>(key);
            return value;
        }

        /// <summary>
        /// 设置Hash field 缓存
        /// </summary>
        /// <typeparam name="Tkey"></typeparam>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="fieldKey"></param>
        /// <param name="fieldValue"></param>
        /// <param name="expireTime"></param>
        /// <returns></returns>
        public bool SetHashFieldCache<Tkey, T>(string key, Tkey fieldKey, T fieldValue, DateTime? expireTime = null)
        {
            lock(_objLock)
            {
                // When the key exists, this is the live dictionary held by the cache, so the field
                // change below takes effect before SetCache runs, even if SetCache fails.
                var dicval = GetHashCache<Tkey, T>(key);
                if (dicval.Any(x => x.Key.Equals(fieldKey)))
                {
                    dicval[fieldKey] = fieldValue;
                }
                else
                {
                    dicval.Add(fieldKey, fieldValue);
                }

                // Stores the dictionary again. A null expireTime means the key no longer expires,
                // even if it had an expiration before.
                return SetCache(key, dicval, expireTime);
            }
        }

        /// <summary>
        /// 设置多个Hash field 缓存
        /// </summary>
        public bool SetHashFieldsCache<Tkey, T>(string key, Dictionary<Tkey, T> fieldList, DateTime? expireTime = null)
        {
            lock(_objLock)
            {
                var dicval = GetHashCache<Tkey, T>(key);
                foreach (var field in fieldList)
                {
                    // Indexer assignment overwrites existing fields and adds new ones, so
                    // duplicate-safe.
                    dicval[field.Key] = field.Value;
                }
                return SetCache(key, dicval, expireTime);
            }
        }


        /// <summary>
        /// 获取Hash filed 缓存
        /// </summary>
        /// <typeparam name="Tkey"></typeparam>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="fieldKey"></param>
        /// <returns></returns>
        public T GetHashFieldCache<Tkey, T>(string key, Tkey fieldKey)
        {
            var result = GetHashFieldListCache<Tkey, T>(key, new List<Tkey>() { fieldKey });
            T value;
            // Gives default(T) both for a missing field and for a field stored as null.
            return result.TryGetValue(fieldKey, out value) ? value : default(T);
        }

        /// <summary>
        /// 获取Hash Field 缓存
        /// </summary>
        /// <typeparam name="Tkey"></typeparam>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="filedKeyList"></param>
        /// <returns></returns>
        public Dictionary<Tkey, T> GetHashFieldListCache<Tkey, T>(string key, List<Tkey> filedKeyList)
        {
            lock(_objLock)
            {
                var result = new Dictionary<Tkey, T>();
                var list = _cache.Get<Dictionary<Tkey, T>>(key);
                if(list!=null)
                {
                    foreach(var s in filedKeyList)
                    {
                        T value;
                        // Fields that are absent or hold null are left out of the result. A field
                        // key listed twice that is present makes result.Add throw.
                        if(list.TryGetValue(s,out value) && value!=null)
                        {
                            result.Add(s, value);
                        }
                    }
                }
                return result;
            }

        }

        /// <summary>
        /// 根据key 获取Hash字典缓存
        /// </summary>
        /// <typeparam name="Tkey"></typeparam>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public Dictionary<Tkey, T> GetHashCache<Tkey, T>(string key)
        {
            // No lock. Returns the cached dictionary itself, so callers that change it change the
            // cache. The empty dictionary made for a missing key is not stored.
            return _cache.Get<Dictionary<Tkey, T>>(key) ?? new Dictionary<Tkey, T>();
        }

        /// <summary>
        /// 根据 key 获取list
        /// </summary>
        /// <typeparam name="Tkey"></typeparam>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<T> GetHashToListCache<Tkey, T>(string key)
        {
            lock(_objLock)
            {
                var resList = new List<T>();
                var dic = _cache.Get<Dictionary<Tkey, T>>(key);
                if (dic == null)
                {
                    return resList;
                }
                foreach (var s in dic.Keys)
                {
                    // Values come in the dictionary's own enumeration order, not sorted.
                    resList.Add(dic[s]);
                }
                return resList;
            }
        }

        /// <summary>
        /// 移除hash field 缓存
        /// </summary>
        /// <typeparam name="Tkey"></typeparam>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="fieldKey"></param>
        /// <returns></returns>
        public bool RemoveHashFieldCache<Tkey, T>(string key, Tkey fieldKey)
        {
            var result = RemoveHashFieldCache<Tkey, T>(key, new List<Tkey>() { fieldKey });
            bool removed;
            // False when the key or field was absent.
            return result.TryGetValue(fieldKey, out removed) && removed;
        }

        /// <summary>
        /// 移除 Hash field 缓存
        /// </summary>
        /// <typeparam name="Tkey"></typeparam>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="fieldKeyList"></param>
        /// <returns></returns>
        public Dictionary<Tkey, bool> RemoveHashFieldCache<Tkey, T>(string key, List<Tkey> fieldKeyList)
        {
            lock(_objLock)
            {
                var res = new Dictionary<Tkey, bool>();
                var list = _cache.Get<Dictionary<Tkey, T>>(key);
                if(list!=null)
                {
                    foreach(var s in fieldKeyList)
                    {
                        // Removes from the cached dictionary directly, leaving its expiration
                        // unchanged. A missing key gives an empty result. A field key listed twice
                        // makes res.Add throw after the first removal has already happened.
                        res.Add(s,list.Remove(s));
                    }
                }

                return res;
            }
        }
    }
}
