/*
 * Process-wide store that keeps values in a MemoryCache by string key, plus a separate bag of
 * DataIndex records that describe them. Writers call Set with a key and then AddIndex with a
 * record holding that key. Readers pick records from GetAllDataIndexs and resolve them with
 * GetBatch, which drops keys that are no longer cached. Init empties only the index bag, and
 * cached values stay until they expire.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using Weldalio.Core.Protocols;

namespace Weldalio.Core.Center.Center
{
    /// <summary>
    /// 数据缓存池
    /// 全局单例
    /// </summary>
    public class DataPool : IDataPool
    {
        private static readonly Lazy<DataPool> _Instance = new Lazy<DataPool>(() =>
        {
            return new DataPool();
        });

        public static DataPool Instance
        {
            get
            {
                return _Instance.Value;
            }
        }

        private readonly CacheOptions<MemoryCacheOptions> CacheOptions = ConfigurationManager.CacheOptions;

        private readonly IMemoryCache Cache;

        private readonly ConcurrentBag<DataIndex> Indexs;

        private DataPool()
        {
            Logger.Info("DataCenter Init");
            Indexs = new ConcurrentBag<DataIndex>();
            Cache = new MemoryCache(CacheOptions.Caches);
        }

        public void Init()
        {
            Indexs.Clear();
        }

        /// <summary>
        /// 查询key: 即 数据索引的Key, val: 是 关联行情数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public (Boolean flag, T val) Get<T>(String key)
        {
            // Every miss is logged as an error, and a cached value of a different type also counts
            // as a miss. GetBatch calls this once per index, so a batch of expired keys logs one
            // error for each.
            if (Cache.TryGetValue(key, out T val))
            {
                return (true, val);
            }
            Logger.Error("DataCenter Get Failed");
            return (false, default(T));
        }

        /// <summary>
        /// 缓存设置
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="val"></param>
        /// <param name="absoluteExpirationRelativeToNow"></param>
        public void Set<T>(String key, T val, TimeSpan? absoluteExpirationRelativeToNow = default)
        {
            // Size 1 makes each entry count as one unit toward any SizeLimit in
            // CacheOptions.Caches, because MemoryCache throws on entries without a size when a
            // limit is set. A null expiry leaves the entry with no absolute deadline.
            var options = new MemoryCacheEntryOptions()
            {
                Size = 1,
                AbsoluteExpirationRelativeToNow = absoluteExpirationRelativeToNow
            };
            Cache.Set(key, val, options);
        }

        /// <summary>
        /// 添加数据缓存索引
        /// </summary>
        /// <param name="index"></param>
        /// <returns>返回索引与数据的Key,实际就是原数据返回不变</returns>
        public String AddIndex(DataIndex index)
        {
            Indexs.Add(index);
            return index.Key;
        }

        public TimeSpan GetExpireTimeSpan()
        {
            // Random.Next excludes its upper bound, so the result is ExpireSeconds plus 0 to
            // MaxExpireSeed - 1 seconds. With 60 and 10 that is 60 to 69 s, which spreads entries
            // saved together over different expiry times.
            Int32 seed = new Random().Next(0, CacheOptions.MaxExpireSeed);
            var timeSpan = new TimeSpan(0, 0, CacheOptions.ExpireSeconds);
            return timeSpan.Add(new TimeSpan(0, 0, seed));
        }

        /// <summary>
        /// 获取所有时间范围内的数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="indexs"></param>
        /// <returns></returns>
        public IEnumerable<T> GetBatch<T>(IEnumerable<DataIndex> indexs)
        {
            // Null or empty input gives null, not an empty sequence.
            if (indexs == null || indexs.Any() == false)
            {
                Logger.Debug("DataCenter GetBatch Indexs is nullorempty");
                return null;
            }
            ConcurrentBag<(DataIndex dataIndex, T data)> vals = new ConcurrentBag<(DataIndex dataIndex, T data)>();
            Parallel.ForEach(indexs,index=>
            {
                try
                {
                    var result = Get<T>(index.Key);
                    if (result.flag)
                    {
                        vals.Add((index, result.val));
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("DataCenter GetBatch Error:" + ex.Message + " " + ex.StackTrace);
                }
            });
            // Results come newest first by TimeTicks. Entries that were missing or threw are left
            // out, so the output can be shorter than the input.
            return vals.OrderByDescending(t => t.dataIndex.TimeTicks).Select(t => t.data);
        }


        /// <summary>
        /// 获取 IDex
        /// </summary>
        /// <returns></returns>
        public IEnumerable<DataIndex> GetAllDataIndexs()
        {
            // The live bag is returned. Enumerating a ConcurrentBag walks a snapshot, so indexes
            // added during that enumeration are not seen.
            return Indexs;
        }

    }
}
