using System;
using System.IO;

namespace Weldalio.Sdk.FuturePro
{
    /// <summary>
    /// The futures small window's settings (ConfigureKeys), as text by key, kept like the user's
    /// other settings, for the signed-in user in users\&lt;account&gt;\SmallWindowConfig.json and read
    /// again when the user changes; before sign-in they are not saved.
    /// </summary>
    public sealed class SmallWindowConfig
    {
        public static SmallWindowConfig Instance { get; } = new SmallWindowConfig();

        private readonly object _lock = new object();
        private string _account;
        private personal_center _store;

        private SmallWindowConfig()
        {
        }

        /// <summary>
        /// The stored text of the key, or defaultValue when none is stored.
        /// </summary>
        public string GetValue(string key, string defaultValue = "")
        {
            var value = Store().GetValue(key);
            return value == personal_center.bad_value ? defaultValue : value;
        }

        public void SetValue(string key, string value)
        {
            Store().SetValue(key, value);
        }

        private personal_center Store()
        {
            lock (_lock)
            {
                var account = Helpers.GetCurUserName();
                if (_store == null || account != _account)
                {
                    _account = account;
                    _store = new personal_center(string.IsNullOrEmpty(account)
                        ? null
                        : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", account, "SmallWindowConfig.json"));
                }
                return _store;
            }
        }
    }
}
