/*
 * Keeps the per-account mouse-order settings in two places: a JSON config object cached in static
 * state, and an INI file that holds two comma-separated lists under the key PositionItemsID. Both
 * file paths are built from the current account. The config getter reloads whenever the account's
 * path differs from the one it last loaded, and falls back to defaults when the file is absent or
 * reads as null. The save methods write the INI value and then raise MouseOrderConfigChange with
 * the kind of change, so listeners re-read settings only after the write.
 */
using Weldalio.Core.Protocols;
using Weldalio.Interface;
using Jalsavan.Sdk;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.IO;

namespace Weldalio.Sdk
{
    public class MouseOrderTradeManager
    {

        /// <summary>
        /// 打开索引档位式
        /// </summary>
        public const string MouseOrderSettingItems = "MouseOrderSettingItems";

        /// <summary>
        /// 打开键值式
        /// </summary>
        public const string KeyValueSettingItems = "KeyValueSettingItems";

        /// <summary>
        /// Cached config shared by all callers; it is null until the first read or assignment.
        /// </summary>
        private static MouseOrderConfig _mouseOrderConfig;
        /// <summary>
        /// Guards the load so that concurrent first readers parse the file only once.
        /// </summary>
        private static readonly object lockhelper = new object();
        /// <summary>
        /// Path the cached config belongs to; it is compared with filePath to detect an account
        /// switch.
        /// </summary>
        private static string _mouseOrderConfigPath;

        /// <summary>
        /// The path depends on the current account, so the cached config is reloaded after the
        /// account changes.
        /// </summary>
        private static string filePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users\\" + NewProtocol.CurrentToken.Info.Account + "\\mouseOrder.json");

        /// <summary>
        /// 更改配置信息后触发
        /// </summary>
        public static event Action<MouseOrderConfigType, MouseOrderConfig> MouseOrderConfigChange;

        public static MouseOrderConfig MouseOrderConfig
        {
            get
            {
                // Checked first without the lock for the common cached case, then again inside it,
                // because another thread may have loaded the config while this one waited.
                if (_mouseOrderConfig == null || _mouseOrderConfigPath != filePath)
                {
                    lock (lockhelper)
                    {
                        // The path is read once so that the comparison and the stored path agree
                        // even if the account changes during the load.
                        var path = filePath;
                        if (_mouseOrderConfig == null || _mouseOrderConfigPath != path)
                        {
                            if (!File.Exists(path))
                            {
                                _mouseOrderConfig = GetNotNullDefaultMouseOrderConfig(null);
                            }
                            else
                            {
                                // The success flag is not consulted; a null result is replaced by
                                // the defaults on the next line.
                                _mouseOrderConfig = Util.JsonHelper.ReadJsonFileData<Interface.MouseOrderConfig>(path, out var isSuccess);
                                _mouseOrderConfig = GetNotNullDefaultMouseOrderConfig(_mouseOrderConfig);
                            }
                            _mouseOrderConfigPath = path;
                        }
                    }
                }
                return _mouseOrderConfig;
            }
            set
            {
                // Assigning also records the current account's path, so the next read returns this
                // object instead of reloading from disk.
                _mouseOrderConfig = value;
                _mouseOrderConfigPath = filePath;
            }
        }

        private static MouseOrderConfig GetNotNullDefaultMouseOrderConfig(MouseOrderConfig mouseOrderConfig)
        {
            // Only a null config is filled; a loaded config is returned as read, without defaults
            // merged into it.
            if (mouseOrderConfig == null)
            {
                mouseOrderConfig = new MouseOrderConfig();
                mouseOrderConfig.MouseOrderSkip = 1;
                mouseOrderConfig.MouseOrderIsShowTips = true;
                mouseOrderConfig.MouseOrderIsShowNumber = true;
            }
            return mouseOrderConfig;
        }

        /// <summary>
        /// 配置更改后触发MouseOrderConfigChange事件
        /// </summary>
        /// <param name="mouseOrderConfigType"></param>
        public static void ExecMouseOrderConfigChangeEvent(MouseOrderConfigType mouseOrderConfigType)
        {
            // Handlers get the config through the property, so raising the event may load it from
            // disk if nothing is cached yet.
            MouseOrderConfigChange?.Invoke(mouseOrderConfigType, MouseOrderConfig);
        }

        public static void SaveChartConfigFile()
        {
            // Writes the backing field rather than the property, so no load is triggered. The path
            // the config was loaded from is preferred, so a config cached for one account is saved
            // to that account's file even after an account switch.
            JsonHelper.SaveJsonFile(_mouseOrderConfig, _mouseOrderConfigPath ?? filePath);
        }

        private static string ItemfilePath => AppDomain.CurrentDomain.BaseDirectory + "users\\" + NewProtocol.CurrentToken.Info.Account + "\\MouseOrderItemsSetting\\" + "MouseOrderItemsSetting.ini";


        public static List<MouseOrderColumnType> GetMouseOrderSettingItems()
        {
            List<MouseOrderColumnType> listMouseOrderColumnItems = new List<MouseOrderColumnType>();
            var strQuotationShortcutId = IniHelpers.GetPrivateProfileString(MouseOrderSettingItems, "PositionItemsID", "", ItemfilePath);
            if (!string.IsNullOrEmpty(strQuotationShortcutId))
            {
                Array.ForEach<string>(strQuotationShortcutId.Split(','), o =>
                {
                    var number = o;
                    MouseOrderColumnType mouseOrderColumnType;
                    // A failed parse leaves the enum's default value in place and it is still
                    // added, so a bad entry never shortens the list.
                    Enum.TryParse(number, out mouseOrderColumnType);
                    listMouseOrderColumnItems.Add(mouseOrderColumnType);
                });
            }
            else
            {
                //默认
                listMouseOrderColumnItems.Add(MouseOrderColumnType.Avarage);
                listMouseOrderColumnItems.Add(MouseOrderColumnType.TotalPosition);
                listMouseOrderColumnItems.Add(MouseOrderColumnType.FloatingProfit);
                listMouseOrderColumnItems.Add(MouseOrderColumnType.FundWarnings);
            }
            return listMouseOrderColumnItems;
        }

        /// <summary>
        /// Returns the raw comma-separated key list, or an empty string when nothing is stored;
        /// unlike the column list, it is not parsed and gets no defaults.
        /// </summary>
        public static string GetKeyDataString() => IniHelpers.GetPrivateProfileString(KeyValueSettingItems, "PositionItemsID", "", ItemfilePath);

        public static void WritePrivateProfileString(string section, string key, string val, string filePath)
        {
            // The two mouse-order sections are routed to the save methods. These ignore key and
            // filePath, always write PositionItemsID in the account's item file, and also raise
            // the change event. Any other section goes straight to the given file.
            if (section == KeyValueSettingItems) //兼容下SaveKeyDataString
            {
                SaveKeyDataString(val);
                return;
            }
            else if (section == MouseOrderSettingItems)
            {
                SaveColumnDataString(val);
                return;
            }
            IniHelpers.WriteProfileString(section, key, val, filePath);
        }

        public static void SaveKeyDataString(string val)
        {
            IniHelpers.WriteProfileString(KeyValueSettingItems, "PositionItemsID", val, ItemfilePath);
            // The event is raised after the write, so handlers that read the INI see the new
            // value.
            ExecMouseOrderConfigChangeEvent(MouseOrderConfigType.KeyboardConfig);
        }

        public static void SaveColumnDataString(string val)
        {
            IniHelpers.WriteProfileString(MouseOrderSettingItems, "PositionItemsID", val, ItemfilePath);
            ExecMouseOrderConfigChangeEvent(MouseOrderConfigType.ColumnConfig);
        }
    }
}
