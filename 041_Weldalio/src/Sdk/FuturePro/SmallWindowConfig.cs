using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Weldalio.Util;

namespace Weldalio.Sdk.FuturePro
{
    /// <summary>
    /// The futures small window's settings (ConfigureKeys), as text by key, kept for the signed-in
    /// user in users\&lt;account&gt;\SmallWindowConfig.json and read again when the user changes;
    /// before sign-in they are kept in memory only.
    /// </summary>
    public sealed class SmallWindowConfig
    {
        public static SmallWindowConfig Instance { get; } = new SmallWindowConfig();

        private readonly object _lock = new object();
        private string _account;
        private Dictionary<string, string> _values;

        private SmallWindowConfig()
        {
        }

        /// <summary>
        /// The stored text of the key, or defaultValue when none is stored.
        /// </summary>
        public string GetValue(string key, string defaultValue = "")
        {
            lock (_lock)
                return Values().TryGetValue(key, out var value) ? value : defaultValue;
        }

        public void SetValue(string key, string value)
        {
            lock (_lock)
            {
                var values = Values();
                values[key] = value;
                var path = FilePath(_account);
                if (path == null)
                    return;
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllText(path, JsonConvert.SerializeObject(values));
                }
                catch (Exception ex)
                {
                    APMLogger.AddQuoteExceptionAndLocal(ex, "SmallWindowConfig.SetValue", ex.ToString());
                }
            }
        }

        private Dictionary<string, string> Values()
        {
            var account = Helpers.GetCurUserName();
            if (_values != null && account == _account)
                return _values;
            _account = account;
            _values = null;
            var path = FilePath(account);
            try
            {
                if (path != null && File.Exists(path))
                    _values = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path));
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "SmallWindowConfig.Load", ex.ToString());
            }
            return _values ?? (_values = new Dictionary<string, string>());
        }

        private static string FilePath(string account) => string.IsNullOrEmpty(account)
            ? null
            : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", account, "SmallWindowConfig.json");
    }
}
