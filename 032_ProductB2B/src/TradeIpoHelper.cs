/*
 * Keeps a per-account XML cache of IPO securities text keyed by calendar day, stored in the temp
 * cache folder. The constructor loads the file or starts empty. Add replaces that day's entry and
 * rewrites the whole file, and FirstOrDefaultSameDay looks up an entry by day.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Serialization;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;

namespace Product.B2B
{
    public class TradeIpoInfo
    {
        public string DateValue { get; set; }
        public string IpoSecurities { get; set; }
    }
    [Serializable]
    public class TradeIpoCache
    {
        public List<TradeIpoInfo> TradeIpoInfos { get; set; } = new List<TradeIpoInfo>();
    }
    public class TradeIpoCacheManager
    {
        /// <summary>
        /// Entries are keyed by day only, so any two DateTime values on the same calendar day map
        /// to the same entry.
        /// </summary>
        const string DateFormat = "yyyy-MM-dd";
        TradeIpoCache Cache { get; }
        public TradeIpoCacheManager()
        {
            string cacheFilePath = CacheFilePath;
            if (File.Exists(cacheFilePath))
            {
                Cache = Utility.Instance.DeserializeWithXML(typeof(TradeIpoCache), cacheFilePath) as TradeIpoCache;
            }
            if (Cache == null)
            {
                Cache = new TradeIpoCache();
            }
        }

        string CacheFilePath
        {
            get
            {
                // The path is recomputed on every access, and the account folder is created if
                // needed.
                var folder = Path.Combine(AppPath.TempCacheFolder, NewProtocol.CurrentToken.Info.Account);
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                return Path.Combine(folder, "TradeIpoInfos.xml");
            }
        }
        /// <summary>
        /// 将数据写入文件 xml
        /// </summary>
        public void Add(DateTime date, string securities)
        {
            var item = new TradeIpoInfo() { DateValue = date.ToString(DateFormat), IpoSecurities = securities };
            var oldItem = FirstOrDefaultSameDay(date);
            // Only the first entry for the day is removed; this keeps at most one entry per day as
            // long as entries arrive only through Add.
            if (oldItem != null)
            {
                Cache.TradeIpoInfos.Remove(oldItem);
            }
            Cache.TradeIpoInfos.Add(item);
            Save();
        }
        /// <summary>
        /// 查找第一个当天的数据
        /// </summary>
        public TradeIpoInfo FirstOrDefaultSameDay(DateTime date)
        {
            string dateValue = date.ToString(DateFormat);
            return Cache.TradeIpoInfos.FirstOrDefault(it => it.DateValue == dateValue);
        }
        void Save()
        {
            Utility.Instance.SerializeWithXML(typeof(TradeIpoCache), Cache, CacheFilePath);
        }
    }
}
