using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The user's settings: string values under slash-separated keys such as
    /// "basic_set/Display/animation", kept in users\config\personal_center.json beside the program
    /// (loaded on first use, saved on each change). A key that was never set reads as bad_value.
    /// Layout keys ("layout_set/layout_btn_state/&lt;page&gt;/&lt;key&gt;") hold comma-separated
    /// lists of the indicators shown on a page.
    /// </summary>
    public class personal_center
    {
        public const string bad_value = "bad_value";
        private const string LayoutPrefix = "layout_set/layout_btn_state/";

        public static readonly personal_center instance =
            new personal_center(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "config", "personal_center.json"));

        private readonly object sync = new object();
        private readonly string filePath;
        private Dictionary<string, string> values;

        public personal_center(string filePath)
        {
            this.filePath = filePath;
        }

        /// <summary>
        /// Raised after SetValue (and SetLayoutValue) changes a value: key and new value.
        /// </summary>
        public event Action<string, string> ConfigChanged;

        /// <summary>
        /// Raised after SetBoolValue changes a value: key and new value.
        /// </summary>
        public event Action<string, bool> BoolConfigChanged;

        public string GetValue(string configuration)
        {
            lock (sync)
            {
                return Values.TryGetValue(configuration, out var value) ? value : bad_value;
            }
        }

        public T GetValue<T>(string configuration)
        {
            return (T)Convert.ChangeType(GetValue(configuration), typeof(T));
        }

        /// <summary>
        /// A key that was never set, or holds no true/false text, gives defaultValue (false when
        /// none is given).
        /// </summary>
        public bool GetBoolValue(string strConfigKey, bool? defaultValue = null)
        {
            return bool.TryParse(GetValue(strConfigKey), out var value) ? value : defaultValue ?? false;
        }

        /// <summary>
        /// Stores the value and saves the file; false when the value was already stored. The
        /// settings' upload to the user's cloud storage (Fresh) goes through the cloud file
        /// tasks of NewProtocol.FileCloud, which are not built yet: the value is kept locally.
        /// </summary>
        public bool SetValue(string configuration, string value, bool Fresh = true)
        {
            if (!Store(configuration, value))
            {
                return false;
            }
            ConfigChanged?.Invoke(configuration, value);
            return true;
        }

        public bool SetBoolValue(string configuration, bool value, bool isNeedUpload = true)
        {
            if (!Store(configuration, value ? "true" : "false"))
            {
                return false;
            }
            BoolConfigChanged?.Invoke(configuration, value);
            return true;
        }

        /// <summary>
        /// The comma-separated list under a page's layout key; empty when none was stored.
        /// </summary>
        public string GetLayoutValue(string PageInfo, string Key)
        {
            var value = GetValue(LayoutPrefix + PageInfo + "/" + Key);
            return value == bad_value ? string.Empty : value;
        }

        /// <summary>
        /// Adds value to the comma-separated list under the key when isChecked is "true", and
        /// removes it otherwise; false when the list does not change.
        /// </summary>
        public bool SetLayoutValue(string configuration, string value, string isChecked)
        {
            var current = GetValue(configuration);
            var items = current == bad_value
                ? new List<string>()
                : current.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (isChecked == "true")
            {
                if (items.Contains(value))
                {
                    return false;
                }
                items.Add(value);
            }
            else if (!items.Remove(value))
            {
                return false;
            }
            return SetValue(configuration, string.Join(",", items));
        }

        /// <summary>
        /// The stored key of a sub-chart's display name (成交量 is volume, ...), the names the layout
        /// keys hold: ChartDeputyConfig's map.
        /// </summary>
        public string resetvalue(string value)
        {
            return new ChartDeputyConfig().resetvalue(value);
        }

        private Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    try
                    {
                        values = File.Exists(filePath)
                            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(filePath))
                            : null;
                    }
                    catch (Exception e)
                    {
                        LogHelper.Quote.LogError("personal_center: " + filePath + " is unreadable: " + e.Message);
                    }
                    values = values ?? new Dictionary<string, string>();
                }
                return values;
            }
        }

        private bool Store(string configuration, string value)
        {
            lock (sync)
            {
                if (Values.TryGetValue(configuration, out var old) && old == value)
                {
                    return false;
                }
                Values[configuration] = value;
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                    File.WriteAllText(filePath, JsonConvert.SerializeObject(values, Formatting.Indented));
                }
                catch (Exception e)
                {
                    LogHelper.Quote.LogError("personal_center: cannot save " + filePath + ": " + e.Message);
                }
                return true;
            }
        }
    }
}
