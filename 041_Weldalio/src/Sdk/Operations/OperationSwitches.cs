using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The operations' remote feature switches (ids in OperationDefines): fetched once from the
    /// operation server at the configured OperationUrl address (HttpManager, so the workspace's URL
    /// settings can point it elsewhere) and kept for the run. A switch the server does not list, or
    /// any switch before the list came, answers the caller's default.
    /// The answer is JSON: {"data":[{"id":1758,"name":"...","isOpen":true,"version":2,"url":"..."}]}.
    /// </summary>
    public class OperationSwitches
    {
        /// <summary>The name of the US-stock operation (its switch and its web page).</summary>
        public const string USAOperationString = "USAOperation";

        /// <summary>The switch whose version marks the indicator buttons' red dots as new.</summary>
        public const int ButtonRedAdornerID = 1785;

        public static OperationSwitches Instance { get; } = new OperationSwitches();

        private sealed class Switch
        {
            public string Name;
            public bool IsOpen;
            public int Version;
            public string Url;
        }

        private readonly ConcurrentDictionary<int, Switch> _switches = new ConcurrentDictionary<int, Switch>();
        private readonly object _loadLock = new object();
        private Task<bool> _loading;

        /// <summary>
        /// Fetches the switches once; true when they are held. A failed fetch is tried again on the
        /// next call.
        /// </summary>
        public Task<bool> InitialOperationSwich()
        {
            lock (_loadLock)
            {
                if (_loading == null || (_loading.IsCompleted && !_loading.Result))
                {
                    _loading = Load();
                }
                return _loading;
            }
        }

        private async Task<bool> Load()
        {
            string response = await HttpHelper.HttpGetStringAsync(HttpManager.GetReplaceUrl(UrlType.OperationUrl)).ConfigureAwait(false);
            if (string.IsNullOrEmpty(response))
            {
                return false;
            }
            try
            {
                if (!(JObject.Parse(response)["data"] is JArray items))
                {
                    return false;
                }
                foreach (var item in items)
                {
                    var id = item.Value<int?>("id");
                    if (id == null) continue;
                    _switches[id.Value] = new Switch
                    {
                        Name = item.Value<string>("name"),
                        IsOpen = item.Value<bool?>("isOpen") ?? false,
                        Version = item.Value<int?>("version") ?? -1,
                        Url = item.Value<string>("url")
                    };
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError("OperationSwitches: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The held state of the switch; the default while it is unknown (the fetch is started if it
        /// has not been).
        /// </summary>
        public bool IsOpen(int id, bool defaultValue = false)
        {
            if (_switches.TryGetValue(id, out var item))
            {
                return item.IsOpen;
            }
            _ = InitialOperationSwich();
            return defaultValue;
        }

        /// <summary>
        /// The switch's state once the switches were fetched: found by its id, else by its name;
        /// the default when the server lists neither.
        /// </summary>
        public async Task<bool> IsOpen(string name, int id, bool defaultValue = false)
        {
            await InitialOperationSwich().ConfigureAwait(false);
            var item = Find(name, id);
            return item == null ? defaultValue : item.IsOpen;
        }

        /// <summary>The switch's version; -1 when it is unknown.</summary>
        public int GetVersion(int id)
        {
            if (_switches.TryGetValue(id, out var item))
            {
                return item.Version;
            }
            _ = InitialOperationSwich();
            return -1;
        }

        /// <summary>
        /// The named switch as an operation config (IsAvailable 1 when open, else 0); null while it
        /// is unknown (the fetch is started if it has not been).
        /// </summary>
        public OperationConfig GetOperationConfig(string name)
        {
            foreach (var item in _switches.Values)
            {
                if (item.Name == name)
                {
                    return new OperationConfig { DisplayName = item.Name, Url = item.Url, IsAvailable = item.IsOpen ? 1 : 0 };
                }
            }
            _ = InitialOperationSwich();
            return null;
        }

        /// <summary>Opens the web page of the named operation in the operation window, where the server gives one.</summary>
        public void OpenOperationWeb(string name)
        {
            var url = Find(name, 0)?.Url;
            if (!string.IsNullOrEmpty(url))
            {
                Weldalio.Common.AdRequester.show_operation_window("Operation." + name, url);
            }
        }

        private Switch Find(string name, int id)
        {
            if (_switches.TryGetValue(id, out var item))
            {
                return item;
            }
            foreach (var candidate in _switches.Values)
            {
                if (name != null && candidate.Name == name) return candidate;
            }
            return null;
        }
    }
}
