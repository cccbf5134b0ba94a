/*
 * Keeps a client-to-server block ID map in an observable dictionary and mirrors it to a JSON file.
 * The constructor loads any cached file and falls back to an empty map when the file is absent or
 * unreadable. Only after that does it subscribe the save handler, so each later change that raises
 * CollectionChanged rewrites the whole file. Lookup by client ID uses the dictionary key, while
 * lookup by server ID scans the values.
 */
using System.Collections.Generic;
using System.Linq;

namespace Product.B2B
{
    using Weldalio.Core.Protocols;
    using System;
    using System.IO;
    using System.Text.Json;
    using System.Text.Unicode;
    using System.Threading.Tasks;

    public class BlockClientToServerMapper
    {
        /// <summary>
        /// 本地板块ID和服务端板块ID的映射关系文件位置
        /// </summary>
        private readonly string BlockIdMapFileCache;

        public BlockClientToServerMapper(string fileCachePath)
        {
            BlockIdMapFileCache = fileCachePath;
            InitMap();
            // Subscribed after InitMap so the handler attaches to the instance InitMap settled on,
            // and loading the cache does not write it straight back.
            LocalServerBlockIdMap.CollectionChanged += SaveFileCache; // 监听变更自动存储
        }

        /// <summary>
        /// 通过服务端ID查询客户端ID
        /// </summary>
        public int GetClientIdByServerId(int serverId)
        {
            // Scans values in enumeration order. When nothing matches, FirstOrDefault yields a
            // default pair, so the result is 0. When several client IDs map to the same server ID,
            // the first one enumerated wins.
            return LocalServerBlockIdMap.FirstOrDefault(b => b.Value == serverId).Key;
        }

        /// <summary>
        /// 通过客户端ID查询服务端ID
        /// </summary>
        public bool TryGetServerBlockIdByClientId(int clientId, out int serverId)
        {
            return LocalServerBlockIdMap.TryGetValue(clientId, out serverId);
        }

        /// <summary>
        /// 服务端返回新的板块，清除旧的服务端ID对应关系
        /// </summary>
        public void ClearPairsByLatestServerIds(IEnumerable<int> allServerIds)
        {
            // Keeps only pairs whose server ID appears in allServerIds. The keys to drop are
            // copied to a list first so the dictionary is not modified while it is being
            // enumerated, and each Remove may trigger its own save.
            LocalServerBlockIdMap.Where(kv => !allServerIds.Contains(kv.Value)).ToList().Select(kv => kv.Key).ToList().ForEach(d => LocalServerBlockIdMap.Remove(d));
        }

        /// <summary>
        /// 服务器Id是否包含到映射关系中
        /// </summary>
        public bool IsServerIdMapped(int id)
        {
            return LocalServerBlockIdMap.Any(b => b.Value == id);
        }

        /// <summary>
        /// 添加新的对应关系
        /// </summary>
        public void AddClientServerIdPair(int clientId, int serverId)
        {
            // Indexer assignment, so an existing client ID is overwritten rather than duplicated.
            LocalServerBlockIdMap[clientId] = serverId;
        }

        public List<int> GetAllClientIds()
        {
            return LocalServerBlockIdMap.Keys.ToList();
        }

        private void SaveFileCache(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            try
            {
                // Creates the parent folder on first save. FileMode.Create then truncates any
                // existing file, so the file holds the full current map.
                FileInfo fi = new FileInfo(BlockIdMapFileCache);
                if (!System.IO.Directory.Exists(fi.DirectoryName))
                {
                    System.IO.Directory.CreateDirectory(fi.DirectoryName);
                }

                JsonSerializerOptions options = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.Create(UnicodeRanges.All), };
                string json = JsonSerializer.Serialize(LocalServerBlockIdMap, options);
                using (FileStream fsCombine = new FileStream(BlockIdMapFileCache, FileMode.Create))
                using (StreamWriter sw = new StreamWriter(fsCombine))
                {
                    sw.Write(json);
                }
            }
            catch (Exception ex) { Logger.Error(string.Format("板块映射关系文件，保存失败:{0}", ex), true); }
        }



        private void InitMap()
        {
            if (System.IO.File.Exists(BlockIdMapFileCache))
            {
               // Blocks on the async read with .Result. A missing, unreadable or malformed file
               // yields null and leaves the map to the fallback below.
               var cache = DeserializeJsonFileAsync<ObservableDictionary<int, int>>(BlockIdMapFileCache).Result;
                if (cache != null)
                {
                    LocalServerBlockIdMap = cache;
                }
            }
            if (LocalServerBlockIdMap == null)
            {
                LocalServerBlockIdMap = new ObservableDictionary<int, int>();
            }
        }

        private ObservableDictionary<int, int> LocalServerBlockIdMap { get; set; }

        public async Task<T> DeserializeJsonFileAsync<T>(string filePath) where T : class
        {
            try
            {
                using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var json = await new StreamReader(fileStream).ReadToEndAsync();
                    var options = new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true,
                    };
                    return JsonSerializer.Deserialize<T>(json, options);
                }
            }
            catch
            {
                // Any failure, including a missing file or invalid JSON, is swallowed and reported
                // as null.
                return default(T);
            }
        }
    }

}
