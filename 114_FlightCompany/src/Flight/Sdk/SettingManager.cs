using System;
using System.IO;
using Weldalio.Sdk;

namespace Flight.Sdk
{
    /// <summary>
    /// The trade settings (order confirmations, the signed-in trade account): string values by key.
    /// Global values (the form every caller uses) are kept in one file for the machine, beside the
    /// other settings in users/config; the others in the signed-in user's folder.
    /// </summary>
    public sealed class SettingManager
    {
        public static SettingManager Instance { get; } = new SettingManager();

        private readonly object _lock = new object();
        private readonly personal_center _global =
            new personal_center(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "config", "TradeSetting.json"));
        private string _account;
        private personal_center _user;

        private SettingManager()
        {
        }

        /// <summary>The stored value, or <paramref name="defaultValue"/> when none is stored.</summary>
        public string GetValue(string key, string defaultValue, bool isGlobal = false)
        {
            var value = Store(isGlobal).GetValue(key);
            return value == personal_center.bad_value ? defaultValue : value;
        }

        public void SetValue(string key, string value, bool isGlobal = true)
        {
            Store(isGlobal).SetValue(key, value);
        }

        /// <summary>
        /// The signed-in person's default order lots of a variety type (of that product class),
        /// kept under "Lots/{class}/{type}"; empty when none is set.
        /// </summary>
        public string GetLotsByVariety(string type, Flight.Base.ProductClass productClass)
        {
            return GetValue($"Lots/{productClass}/{type}", string.Empty);
        }

        private personal_center Store(bool isGlobal)
        {
            if (isGlobal)
            {
                return _global;
            }
            lock (_lock)
            {
                var account = Helpers.GetCurUserName();
                if (_user == null || account != _account)
                {
                    _account = account;
                    _user = new personal_center(string.IsNullOrEmpty(account)
                        ? null
                        : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", account, "TradeSetting.json"));
                }
                return _user;
            }
        }
    }
}
