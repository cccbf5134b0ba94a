// Stand-in for the cloud-settings (UGC) server's web client. The server is not reached: each
// business type's modules are kept as one JSON file in ugc_store beside the program, with a
// version per module. A change is taken only from a client that holds the module's current
// version, and it raises the version by one; a query gives each module's version and its values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Jalsavan.Sdk.Ugc
{
    /// <summary>The answer of a call: the data, or IsError with the reason.</summary>
    public class UgcResult<T>
    {
        public bool IsError { get; set; }
        public string ErrorMsg { get; set; }
        public T Data { get; set; }
    }

    /// <summary>A module as the server keeps it: its version and its values as a JSON array of {key, value}.</summary>
    public class UgcModuleData
    {
        public string Module { get; set; }
        public int Version { get; set; }
        public string JsonString { get; set; }
    }

    public static class UgcWebHelper
    {
        private static readonly object _lock = new object();

        /// <summary>Where the modules are kept: beside the program.</summary>
        private static readonly string StoreDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ugc_store");

        private class StoredModule
        {
            public int Version { get; set; }
            public Dictionary<string, string> Values { get; set; } = new Dictionary<string, string>();
        }

        /// <summary>
        /// Replaces the module's values when curVer is its version on the server (0 for a module
        /// never stored); answers the new version.
        /// </summary>
        public static Task<UgcResult<int>> ModifyAsync(string bizType, string module, int curVer, Dictionary<string, string> values)
        {
            return Task.Run(() =>
            {
                lock (_lock)
                {
                    var store = Load(bizType);
                    store.TryGetValue(module, out var stored);
                    int version = stored?.Version ?? 0;
                    if (curVer != version)
                    {
                        return new UgcResult<int> { IsError = true, ErrorMsg = $"version {curVer} of {module} is not the current {version}" };
                    }
                    store[module] = new StoredModule { Version = version + 1, Values = new Dictionary<string, string>(values) };
                    Save(bizType, store);
                    return new UgcResult<int> { Data = version + 1 };
                }
            });
        }

        /// <summary>The stored modules among those asked for.</summary>
        public static Task<UgcResult<List<UgcModuleData>>> QueryAsync(string bizType, List<string> modules)
        {
            return Task.Run(() =>
            {
                lock (_lock)
                {
                    var store = Load(bizType);
                    var data = modules.Where(store.ContainsKey).Select(m => new UgcModuleData
                    {
                        Module = m,
                        Version = store[m].Version,
                        JsonString = new JArray(store[m].Values.Select(p => new JObject { ["key"] = p.Key, ["value"] = p.Value })).ToString(Formatting.None),
                    }).ToList();
                    return new UgcResult<List<UgcModuleData>> { Data = data };
                }
            });
        }

        private static string PathOf(string bizType) => Path.Combine(StoreDirectory, bizType + ".json");

        private static Dictionary<string, StoredModule> Load(string bizType)
        {
            var path = PathOf(bizType);
            return File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, StoredModule>>(File.ReadAllText(path)) ?? new Dictionary<string, StoredModule>()
                : new Dictionary<string, StoredModule>();
        }

        private static void Save(string bizType, Dictionary<string, StoredModule> store)
        {
            Directory.CreateDirectory(StoreDirectory);
            File.WriteAllText(PathOf(bizType), JsonConvert.SerializeObject(store));
        }
    }
}
