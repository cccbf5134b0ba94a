using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Weldalio.Core;

namespace Weldalio.Sdk.Internals
{
    /// <summary>
    /// The signed-in user's config file: the recently browsed securities (newest first) and
    /// string values under keys such as "language". Read when built, saved on each change.
    /// Current (UserConfig.Current.cs) is the config of the account signed in.
    /// </summary>
    public partial class UserConfig
    {
        private readonly object sync = new object();
        private readonly string filePath;
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public UserConfig(string filePath)
        {
            this.filePath = filePath;
            securities = new List<Security>();
            is_new_config = !File.Exists(filePath);
            if (is_new_config)
            {
                return;
            }
            try
            {
                XElement root = XElement.Load(filePath);
                foreach (XElement item in root.Elements("recent").Elements("security"))
                {
                    securities.Add(new Security(Market.Parse((string)item.Attribute("market")), new Code((string)item.Attribute("code"))));
                }
                foreach (XElement item in root.Elements("values").Elements("item"))
                {
                    values[(string)item.Attribute("key")] = (string)item.Attribute("value");
                }
            }
            catch (Exception e)
            {
                Weldalio.Core.Protocols.Logger.Error("UserConfig load failed: " + e.Message, true);
            }
        }

        /// <summary>
        /// True when the user had no config file yet (a first sign-in on this machine).
        /// </summary>
        public bool is_new_config { get; private set; }

        /// <summary>
        /// The recent securities, newest first: the list itself, which the recent block shows.
        /// </summary>
        public List<Security> securities { get; private set; }

        /// <summary>
        /// Raised after the recent list changed.
        /// </summary>
        public event EventHandler recent_changed;

        /// <summary>
        /// Puts the security at the head of the recent list (moving it there when already in it).
        /// block is the block it was browsed from.
        /// </summary>
        public void add_recent_browser_security(Security security, Block block = null)
        {
            if (Security.IsNullOrBad(security))
            {
                return;
            }
            lock (sync)
            {
                securities.Remove(security);
                securities.Insert(0, security);
            }
            RecentChanged();
        }

        public void del_recent_browser_security(Security security)
        {
            bool removed;
            lock (sync)
            {
                removed = securities.Remove(security);
            }
            if (removed)
            {
                RecentChanged();
            }
        }

        /// <summary>
        /// Puts security in the place of pre_security, keeping its position in the list.
        /// </summary>
        public void update_recent_browser_security(Security pre_security, Security security)
        {
            lock (sync)
            {
                int index = securities.IndexOf(pre_security);
                if (index < 0)
                {
                    return;
                }
                securities[index] = security;
            }
            RecentChanged();
        }

        /// <summary>
        /// The value stored under the key; empty when none is.
        /// </summary>
        public string get_key_value(string key)
        {
            lock (sync)
            {
                return values.TryGetValue(key, out string value) ? value : string.Empty;
            }
        }

        public void write_key_value(string key, string value)
        {
            lock (sync)
            {
                values[key] = value;
                Save();
            }
        }

        private void RecentChanged()
        {
            lock (sync)
            {
                Save();
            }
            recent_changed?.Invoke(this, EventArgs.Empty);
        }

        private void Save()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                new XElement("UserConfig",
                    new XElement("recent", securities.Select(s => new XElement("security",
                        new XAttribute("market", s.Market.ToString()), new XAttribute("code", s.Code.ToString())))),
                    new XElement("values", values.Select(v => new XElement("item",
                        new XAttribute("key", v.Key), new XAttribute("value", v.Value ?? string.Empty))))).Save(filePath);
            }
            catch (Exception e)
            {
                Weldalio.Core.Protocols.Logger.Error("UserConfig save failed: " + e.Message, true);
            }
        }
    }
}
