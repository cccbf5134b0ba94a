/*
 * Keeps a user's list of securities in a local XML file and serves it through IStockManager,
 * alongside an INI file helper and an empty StackPanel subclass. LocalStockInfo holds the list
 * twice: OrgSecurities as plain market and code strings that get serialized, and Securities as
 * runtime objects rebuilt from them. OrgVersion and Version track whether those two forms agree.
 * LocalStockManager.Initialize must run first to load the file or start empty; Upload then
 * replaces the list through Set and writes it with Save, and Query hands out a stamp. IniHelper
 * reads and writes one INI file through WinApi profile calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Security.Cryptography;
using System.Management.Instrumentation;
using System.Net.Http;
using System.IO;
using System.Collections;
using System.Net.Http.Headers;
using System.Xml.Serialization;

using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.UI.Theming;
using Product.B2B.Center;
using Product.B2B.Defines;

namespace Product.B2B
{
    public class AutoRun : StackPanel
    {
        public AutoRun()
        {
        }
    }

    /// <summary>
    /// Only OrgVersion and OrgSecurities are written to XML; Version and Securities are rebuilt in
    /// memory, so a freshly loaded object has Version 0 and a nonzero OrgVersion until Update runs.
    /// </summary>
    public class LocalStockInfo
    {
        public ulong OrgVersion;
        [XmlIgnore]
        public ulong Version;
        public List<SecurityItem> OrgSecurities = new List<SecurityItem>();
        [XmlIgnore]
        public List<Security> Securities = new List<Security>();

        // OrgSecurities <===> Securities

        /// <summary>
        /// OrgSecurities--->Securities
        /// </summary>
        public void Update()
        {
            // Clearing first makes Update a full rebuild; without it, repeated calls would
            // duplicate entries.
            Securities.Clear();
            foreach (SecurityItem orgSec in OrgSecurities)
            {
                Security sec = new Security(orgSec.Market, orgSec.Code);

                Securities.Add(sec);
            }
            // Equal versions tell GetStockStamp that Securities already mirrors OrgSecurities.
            Version = OrgVersion;
        }

        /// <summary>
        /// Securities--->OrgSecurities
        /// </summary>
        public void Set(IEnumerable<Security> list)
        {
            OrgSecurities.Clear();
            foreach (Weldalio.Core.Security item in list)
            {
                OrgSecurities.Add(new SecurityItem() { Code = item.Code.ToString(), Market = item.Market.ToString() });
            }
            // Each Set yields a new version: OrgVersion 4 becomes 5, and the next stamp carries
            // "5". Update then brings Version up to the same value.
            ++OrgVersion;
            Update();
        }

        public SelfStockStamp GetStockStamp()
        {
            // Rebuilds lazily after deserialization: a file saved with OrgVersion 3 loads with
            // Version 0, so the first call runs Update.
            if (OrgVersion != Version)
                Update();
            // The stamp holds the same List object as Securities, so a later Set or Update clears
            // and refills the list the caller already holds.
            return new SelfStockStamp()
            {
                Securities = Securities,
                Version = Version.ToString()
            };
        }

    }

    public class LocalStockManager : IStockManager
    {
        /// <summary>
        /// Stays null until Initialize, and Save locks on it, so Query, Upload and Save all need
        /// Initialize to have run.
        /// </summary>
        LocalStockInfo StockInfo { get; set; }
        public string LocalFilePath { get; set; }

        public void Initialize(string path, UserInfo userInfo)
        {
            this.LocalFilePath = path;

            if (File.Exists(LocalFilePath))
            {
                try
                {
                    // A null result deletes the file; an exception is only logged, and the file
                    // stays in place.
                    StockInfo = Utility.Instance.DeserializeWithXML(typeof(LocalStockInfo), LocalFilePath) as LocalStockInfo;
                    if (StockInfo == null)
                        File.Delete(LocalFilePath);
                }
                catch (Exception ex)
                {
                    Logger.Info(ex.ToString(), true);
                }
            }
            // Either failure path ends with an empty list rather than null.
            StockInfo = StockInfo ?? new LocalStockInfo();
        }

        private void Save()
        {
            // Locking the shared StockInfo keeps two concurrent Save calls from writing the file
            // at the same time.
            lock (StockInfo)
            {
                try
                {
                    var f = new FileInfo(LocalFilePath);
                    if (!Directory.Exists(f.DirectoryName))
                        Directory.CreateDirectory(f.DirectoryName);

                    Utility.Instance.SerializeWithXML(typeof(LocalStockInfo), StockInfo, LocalFilePath);
                }
                catch (Exception ex)
                {
                    // Errors are logged and rethrown, so Upload reports false when the write
                    // failed.
                    Logger.Error(ex.ToString(), true);
                    throw;
                }
            }
        }

        public async Task<SelfStockStamp> Query()
        {
            return StockInfo.GetStockStamp();
        }

        public async Task<bool> Upload(IEnumerable<Security> new_full_selfstocks)
        {
            try
            {
                // Set runs before Save, so if the write fails, the in-memory list and version
                // already hold the new data while Upload reports false.
                StockInfo.Set(new_full_selfstocks);
                Save();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

    }

    public class IniHelper
    {
        public string inipath;

        public IniHelper(string INIPath)
        {
            inipath = INIPath;
        }

        public void WriteValue(string Section, string Key, string Value)
        {
            WinApi.WritePrivateProfileString(Section, Key, Value, inipath);
        }

        public string ReadValue(string Section, string Key)
        {
            // At most 500 characters are read, and an empty string is passed as the default for a
            // missing key.
            StringBuilder value = new StringBuilder(500);
            WinApi.GetPrivateProfileString(Section, Key, "", value, 500, inipath);
            return value.ToString();
        }

        public Dictionary<string, string> GetAllKeyValues(string Section)
        {
            // The section comes back as key=value entries separated by zero bytes in a 65535-byte
            // buffer; the unused trailing zeros split into empty strings that the Where drops.
            byte[] buffer = new byte[65535];
            WinApi.GetPrivateProfileSection(Section, buffer, buffer.Length, inipath);
            string[] entries = Encoding.Default.GetString(buffer).Split(new char[] { '\0' })
                .Where(t => !string.IsNullOrWhiteSpace(t))
                .ToArray();

            List<string> lines = new List<string>();
            foreach (string entry in entries)
            {
                if (entry != string.Empty)
                    lines.Add(entry);
            }

            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (string line in lines)
            {
                string key = null;
                string value = null;
                // "url=a=b" splits into three parts, so the value is taken from the line after the
                // first '=', giving "a=b". "k = v" gives "k" and "v", and "flag" gives an empty
                // value.
                string[] parts = line.Split(new char[] { '=' });
                if (parts.Length > 2)
                {
                    key = parts[0].Trim();
                    value = line.Substring(key.Length + 1);
                }
                else if (parts.Length == 2)
                {
                    key = parts[0].Trim();
                    value = parts[1].Trim();
                }
                else if (parts.Length == 1)
                {
                    key = parts[0].Trim();
                    value = "";
                }

                // Entries with an empty key or value are skipped, so "flag" is not returned; a
                // repeated key keeps its last value.
                if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
                    result[key] = value;
            }
            return result;
        }

        public bool ExistINIFile()
        {
            return File.Exists(inipath);
        }
    }
}
