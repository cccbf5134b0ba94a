/*
 * Supplies ranked V2 and V3 server groups built from a remote configuration service, with a local
 * cache file as fallback. The singleton's constructor loads the cached configuration. The first
 * GetServerGroupV2 or GetServerGroupV3 call runs RequestServerConfig, which fetches a fresh
 * configuration through RequestConfig; on success it writes that configuration to the cache and
 * replaces Config. The server items are then ranked by ClassicEqualization's speed test and
 * weighting, split by QuoteType, and converted by Transformation into the DataServerGroup lists
 * held in ServerGroupsV2 and ServerGroupsV3. The remaining types model the JSON of the service
 * reply and of the configuration.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Logger = Weldalio.Core.Protocols.Logger;
using Weldalio.Sdk;
using System.Linq;
using System.Text.Json.Serialization;
using Weldalio.Util;

namespace Product.B2B
{
    class B2BServerConfigManager
    {
        /// <summary>
        /// Marked volatile so that the unlocked null test in Instanse sees a fully constructed
        /// object that another thread wrote under the lock.
        /// </summary>
        private static volatile B2BServerConfigManager instanse;
        public static B2BServerConfigManager Instanse
        {
            get
            {
                if (instanse == null)
                {
                    lock (_sync) {
                        // The outer check skips the lock once an instance exists. This inner
                        // check, made under _sync, stops two threads that both saw null from each
                        // building an instance.
                        if (instanse == null)
                        {
                            instanse = new B2BServerConfigManager();
                        }
                    }
                }
                return instanse;
            }
        }
        /// <summary>
        /// A request slower than 3000 ms ends in an exception that RequestConfig catches and logs,
        /// so the caller receives null.
        /// </summary>
        private HttpClient HttpClient { get; } = new HttpClient() { Timeout = TimeSpan.FromMilliseconds(3000) };
        /// <summary>
        /// Loads the last fetched configuration from the cache file, if it exists, so Config is
        /// usable even when a later network request fails or is skipped. A read or parse error is
        /// only logged and leaves Config null.
        /// </summary>
        public B2BServerConfigManager()
        {
            try
            {
                if (File.Exists(LocalFilePath))
                {
                    var jsonData = File.ReadAllText(LocalFilePath);
                    Config = JsonParser.Instanse.DeserializeToStr<B2BServerGroupConfig>(jsonData);
                }
            }
            catch (Exception e)
            {
                Logger.Warning($"{typeof(B2BServerConfigManager)} init Error {e}");
            }
        }
        private B2BServerGroupConfig Config { get; set; }
        private string LocalFilePath
        {
            // The cache file lives under B2BProduct.Config.CachePath. RequestServerConfig writes
            // it and the constructor reads it.
            get { return Path.Combine(B2BProduct.Config.CachePath, "ServerConfig.bin"); }
        }

        /// <summary>
        /// Sends a GET whose query string holds appVersion, code (the application ID), configType
        /// and an empty configVersion. It returns the body only on HTTP 200. It returns null on any
        /// other status, on timeout, or on any exception, which is logged.
        /// </summary>
        private async Task<string> RequestConfig(string requestUrl, string appId)
        {
            string responseValue = null;
            try {
                var parameters = new Dictionary<string, string>();
                parameters["appVersion"] = Weldalio.Sdk.Helpers.GetExeVersion();
                parameters["code"] = appId;
                parameters["configType"] = "shoujizhuzhan";
                parameters["configVersion"] = "";
                var data = Utility.Instance.MakeQueryString(parameters);
                var url = requestUrl + "?" + data;
                using (var response = await HttpClient.GetAsync(url))
                {
                    if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        responseValue = await response.Content.ReadAsStringAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Weldalio.Core.Protocols.Logger.Error("RequestConfig 获取B2B消息类型失败 : " + ex.ToString());
            }
            return responseValue;
        }

        private List<Weldalio.Core.DataServerGroup> ServerGroupsV2 { get; set; }

        private List<Weldalio.Core.DataServerGroup> ServerGroupsV3 { get; set; }

        private async Task RequestServerConfig()
        {
            ProgramStartLogger.AddLog("RequestServerConfig start!");
            var middleserver = PassportParser.Current.MiddleServer;
            // Without a middle server URL or application ID, the method returns before touching
            // ServerGroupsV2 or ServerGroupsV3. They stay null, so each later GetServerGroupV2 or
            // GetServerGroupV3 call tries again.
            if (middleserver == null || String.IsNullOrEmpty(middleserver.URL))
            {
                return;
            }
            var applicationID = middleserver.ApplicationID;
            if (string.IsNullOrEmpty(applicationID))
            {
                return;
            }
            // Falls back to a default path when none is configured. The path is joined to URL by
            // plain concatenation, with no separator added.
            var configurationCenterUrl = middleserver.ConfigurationCenterUrl ?? "config-openapi/config/getConfig";
            var url = middleserver.URL + configurationCenterUrl;
            
            var responseValue = await RequestConfig(url, applicationID);
            if (!string.IsNullOrEmpty(responseValue))
            {
                try
                {
                    var models = JsonParser.Instanse.DeserializeToStr<B2BServerGroupResponse>(responseValue);
                    // Flag "0" is the only value treated as success. Any other flag is logged with
                    // the full response, and Config keeps its earlier value, which may have come
                    // from the cache file.
                    if (models.Flag != "0")
                    {
                        Logger.Warning($"RequestServerConfig Response {responseValue}");
                    }
                    else
                    {
                        var responseConfig = models.Data?.Config;
                        if (!string.IsNullOrEmpty(responseConfig))
                        {
                            // The raw fullConfig text is written to the cache before it is parsed,
                            // so the constructor reads the same format on the next start. If
                            // parsing then throws, the file has already been replaced while Config
                            // keeps its old value.
                            File.WriteAllText(LocalFilePath, responseConfig);
                            Config = JsonParser.Instanse.DeserializeToStr<B2BServerGroupConfig>(models.Data.Config);

                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Error($"RequestServerConfig Error {e}");
                }
            }
            // With no usable group list, both lists are set to empty rather than left null, so the
            // getters will not request again.
            if (Config?.GroupItems == null)
            {
                ServerGroupsV2 = new List<DataServerGroup>();
                ServerGroupsV3 = new List<DataServerGroup>();
                return;
            }
            // Only items with ServerType 0 are ranked. The Where filters keep the ranked order
            // within each list. Items whose QuoteType is neither V2 nor V3 map to SessionType.B2B
            // and end up in neither list.
            var equalityGroups = await ClassicEqualization.StartCalculate(Config.GroupItems.Where(it => it.ServerType == 0));
            ServerGroupsV2 = Transformation(equalityGroups.Where(it => it.Type == SessionType.V2));
            ServerGroupsV3 = Transformation(equalityGroups.Where(it => it.Type == SessionType.V3));
            ProgramStartLogger.AddLog("RequestServerConfig end!");
        }  

        /// <summary>
        /// Runs RequestServerConfig only while the V2 list is null. That run sets both lists unless
        /// it returns early, so a later GetServerGroupV3 normally returns without a second request.
        /// The ?? covers the early-return case, in which the list is still null.
        /// </summary>
        public async Task<List<Weldalio.Core.DataServerGroup>> GetServerGroupV2()
        {
            if (ServerGroupsV2 == null)
            {   
                await RequestServerConfig();
            }
            return ServerGroupsV2 ?? new List<DataServerGroup>();    
        }

        public async Task<List<Weldalio.Core.DataServerGroup>> GetServerGroupV3()
        {
            if (ServerGroupsV3 == null)
            {
                await RequestServerConfig();
            }
            return ServerGroupsV3 ?? new List<DataServerGroup>();
        }
        /// <summary>
        /// Maps ranked items to DataServerGroup and keeps their order. An item whose Port does not
        /// parse as a ushort (0 to 65535), such as "70000" or "", is skipped. IpAddress is copied
        /// as text without checks.
        /// </summary>
        private List<Weldalio.Core.DataServerGroup> Transformation(IEnumerable<B2BServerGroupsItem> items)
        {
            var result = new List<Weldalio.Core.DataServerGroup>();
            if (items == null || !items.Any())
            {
                return result;
            }
            foreach (var item in items)
            {
                var ipAddr = item.IpAddress;
                if (ushort.TryParse(item.Port, out ushort port) )
                {
                    var serverGroup = new Weldalio.Core.DataServerGroup()
                    {
                        HostOrIp = ipAddr,
                        Port = port,
                        TagString = item.Tag,
                        Priority = Weldalio.Core.DataServerGroupPriority.Ordinary,
                        DisplayName = item.Name
                    };
                    result.Add(serverGroup);
                }
            }
            return result;
        }
        /// <summary>
        /// Static, and initialized before any static member of the class is used, so it exists when
        /// Instanse first locks on it.
        /// </summary>
        private static object _sync = new object();
    }

    /// <summary>
    /// Envelope of the config service reply. Data.Config carries the group configuration as a JSON
    /// string, which RequestServerConfig deserializes in a second step.
    /// </summary>
    internal class B2BServerGroupResponse
    {
        [JsonPropertyName("flag")]
        public string Flag { get; set; }
        [JsonPropertyName("msg")]
        public string Msg { get; set; }
        [JsonPropertyName("data")]
        public B2BServerGroupResponseData Data { get; set; }
    }

    internal class B2BServerGroupResponseData
    {
        [JsonPropertyName("code")]
        public string Code { get; set; }
        [JsonPropertyName("configVersion")]
        public string ConfigVersion { get; set; }
        [JsonPropertyName("fullConfig")]
        public string Config { get; set; }
        [JsonPropertyName("hash")]
        public string Hash { get; set; }
        [JsonPropertyName("patch")]
        public string Patch { get; set; }
        [JsonPropertyName("patchStart")]
        public string PatchStart { get; set; }
    }
    /// <summary>
    /// Shape of both the fullConfig text and the cache file. The group list sits under the same key
    /// that RequestConfig sends as configType.
    /// </summary>
    internal class B2BServerGroupConfig
    {
        [JsonPropertyName("configVersion")]
        public string ConfigVersion { get; set; }
        [JsonPropertyName("shoujizhuzhan")]
        public List<B2BServerGroupsItem> GroupItems { get; set; }
    }

    internal class B2BServerGroupsItem
    {
        [JsonPropertyName("ip")]
        public string IpAddress { get; set; }
        [JsonPropertyName("port")]
        public string Port { get; set; }
        [JsonPropertyName("name")]
        public string Name { get; set; }
        [JsonPropertyName("protocol")]
        public string Protocol { get; set; }
        [JsonPropertyName("serverType")]
        public int ServerType { get; set; }
        [JsonPropertyName("quoteType")]
        public string QuoteType { get; set; }
        [JsonPropertyName("priority")]
        public string Priority { get; set; }
        [JsonPropertyName("percentage")]
        public string Percentage { get; set; }
        [JsonPropertyName("identification")]
        public string Tag { get; set; }
        /// <summary>
        /// Parses Percentage once and caches the result in percentageValue, where -1 marks "not yet
        /// parsed". Negative or unparsable text becomes 0: "30" gives 30, while "-5" and "abc" give
        /// 0. The value is therefore never negative.
        /// </summary>
        public int PercentageValue
        {
            get
            {
                if (percentageValue >= 0)
                {
                    return percentageValue;
                }
                if (int.TryParse(Percentage, out int res) && res >= 0)
                {
                    percentageValue = res;
                }
                else
                {
                    percentageValue = 0;
                }
                return percentageValue;
            }
        }

        /// <summary>
        /// Returns null when IpAddress is not a literal IP address (a host name does not parse) or
        /// Port is not an integer. A port outside 0 to 65535 makes the IPEndPoint constructor
        /// throw; that exception is logged and also yields null.
        /// </summary>
        public System.Net.IPEndPoint GetEndPoint()
        {
            try
            {
                if (IPAddress.TryParse(IpAddress, out IPAddress ipAddress) && int.TryParse(Port, out int port))
                {
                    return new IPEndPoint(ipAddress, port);
                }
            }
            catch (System.Exception e)
            {
                Logger.Warning("GetEndPoint Error " + e.ToString());
            }
            return null;
        }
        
        /// <summary>
        /// Compares QuoteType with "V2" and "V3", ignoring case, with null treated as empty.
        /// Anything else, including null, maps to SessionType.B2B.
        /// </summary>
        public Weldalio.Core.SessionType Type
        {
            get
            {
                if (string.Equals(QuoteType ?? "", "V2", StringComparison.CurrentCultureIgnoreCase))
                {
                    return Weldalio.Core.SessionType.V2;
                }
                else if(string.Equals(QuoteType ?? "", "V3", StringComparison.CurrentCultureIgnoreCase))
                {
                    return Weldalio.Core.SessionType.V3;
                }
                else
                {
                    return Weldalio.Core.SessionType.B2B;
                }
            }
        }
        private int percentageValue = -1;
    }

}
