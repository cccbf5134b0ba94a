/*
 * Resolves service URLs by UrlType, letting entries in a JSON file override the built-in table in
 * WeldalioHttpReplaceUrl.ReplaceUrls. The file is workspace\HttpReplaceConfig.json beside the
 * entry assembly. It is read once, lazily and under a lock, on the first get of HttpReplaceConfig,
 * and the list is then cached for the process. GetReplaceUrl takes the built-in URL and replaces
 * it with the first configured entry for the same key. SaveDefalutConfigFile writes the cached
 * list back to that path.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
namespace Weldalio.Util
{
    public class HttpManager
    {
        private static readonly object lockhelper = new Object();
        private static List<ReplaceConfig> _httpReplaceConfig;

        /// <summary>
        /// The URL replacement configuration, loaded from the workspace file
        /// </summary>
        public static List<ReplaceConfig> HttpReplaceConfig
        {
            get
            {
                // Unlocked fast path; once the list is loaded, reads never take the lock.
                if (_httpReplaceConfig  == null)
                {
                    lock (lockhelper)
                    {
                        // Checked again inside the lock because another thread may have finished
                        // loading while this one waited.
                        if (_httpReplaceConfig != null)
                            return _httpReplaceConfig;
                        var httpReplacePath = GetHttpReplacePath();
                        if (File.Exists(httpReplacePath))
                        {
                            bool noExist;
                            _httpReplaceConfig = JsonHelper.ReadJsonFileData<List<ReplaceConfig>>(httpReplacePath,out noExist);
                        }
                        else
                        {
                            // A missing file yields an empty list, so every lookup falls back to
                            // the built-in URLs, and nothing is written to disk here.
                            _httpReplaceConfig = new List<ReplaceConfig>();
                        }
                      
                    }
                }
                return _httpReplaceConfig;
            }
            set
            { 
                _httpReplaceConfig = value;
            }        
        }
        /// <summary>
        /// Returns the built-in URL for urlType, unless a configured entry matches it. In that case
        /// NewUrlString is returned exactly as stored; a key with no built-in URL is read from the
        /// configuration alone (null when it has no entry either).
        /// </summary>
        public  static string GetReplaceUrl(UrlType urlType)
        {
            // When the key is not in the built-in table, TryGetValue leaves preUrl null.
            WeldalioHttpReplaceUrl.ReplaceUrls.TryGetValue(urlType, out string preUrl);
            var replaceConfig = GetReplaceConfig(urlType);
            if (replaceConfig != null)
            {
                string repeatUrl = replaceConfig.NewUrlString;
               
                //方便在log中查找替换是否成功
                LogHelper.Quote.LogInfo("ReapeatUrl Success PreUrl : " + preUrl + " RepeatUrl : " + repeatUrl);
                preUrl = repeatUrl;
            }
            return preUrl;
        }

        private static ReplaceConfig GetReplaceConfig(UrlType urlType)
        {
            if (HttpReplaceConfig != null)
            {
                // Find returns the first entry whose key matches, so later duplicates for the same
                // UrlType are ignored.
                return HttpReplaceConfig.Find(o => o.MatchKeyString == urlType);
            }
            return null;
        }
       
        #region 实例化文本
        /// <summary>
        /// Reading HttpReplaceConfig first triggers the load, so with no file present this writes
        /// an empty list to the file.
        /// </summary>
        public static List<ReplaceConfig> SaveDefalutConfigFile()
        {          
            JsonHelper.SaveJsonFile<List<ReplaceConfig>>(HttpReplaceConfig,GetHttpReplacePath());     
            return HttpReplaceConfig;
        }
        /// <summary>
        /// GetHttpReplacePath
        /// </summary>
        private static string GetHttpReplacePath()
        {
            string applicationLocation = Assembly.GetEntryAssembly().Location;
            // For an entry assembly at C:\App\App.exe, this gives
            // C:\App\workspace\HttpReplaceConfig.json.
            string httpReplacePath = Path.Combine(Path.GetDirectoryName(applicationLocation), @"workspace\HttpReplaceConfig.json");
            return httpReplacePath;
        }
        #endregion
    }
    public class ReplaceConfig
    {
        public UrlType MatchKeyString { get; set; }
        public string NewUrlString { get; set; }
    }
}
