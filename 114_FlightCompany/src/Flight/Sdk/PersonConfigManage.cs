using System;
using System.IO;
using Weldalio.Sdk;

namespace Flight.Sdk
{
    /// <summary>
    /// The signed-in person's own trade settings (such as a signed risk agreement), by section and
    /// key, kept in the user's folder beside the trade settings; with no one signed in they are kept
    /// for the session only.
    /// </summary>
    public sealed class PersonConfigManage
    {
        public static PersonConfigManage Instance { get; } = new PersonConfigManage();

        private readonly object _lock = new object();
        private string _account;
        private personal_center _store;

        private PersonConfigManage()
        {
        }

        /// <summary>The stored value, or an empty text when none is stored.</summary>
        public string GetValue(string section, string key)
        {
            var value = Store().GetValue(section + "/" + key);
            return value == personal_center.bad_value ? string.Empty : value;
        }

        public void SetValue(string section, string key, string value)
        {
            Store().SetValue(section + "/" + key, value);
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
                        : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", account, "PersonConfig.json"));
                }
                return _store;
            }
        }
    }
}
