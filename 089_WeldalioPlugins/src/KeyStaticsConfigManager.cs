/*
 * Keeps per-market lists of key statistic items, selected and available, for the system defaults
 * and for the current user. Both are read from XML whose Handicap root holds one element per
 * market key, each with a StatusBoard section (selected) and a StatusBoard_Nomal_Add section
 * (available). Each config is parsed on first access and then cached in a lazily created shared
 * instance. The user getters seed missing markets from the system config and derive the available
 * list as system items not yet selected. IndicatorChanged stores a new selection and rewrites the
 * whole user file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Weldalio.Core.Helpers;
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.UGC.Service;
using Weldalio.Sdk.ModuleModel;
using System.IO;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.Util;
using System.Windows;
using System.Windows.Media.Effects;

namespace Weldalio.Plugins
{
    /// <summary>
    /// KeyStaticsConfigManager
    /// </summary>
    public class KeyStaticsConfigManager
    {
        #region  获取配置信息
        /// <summary>
        /// 系统默认配置目录
        /// </summary>
        readonly string _systemConfigDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "modules", "tape_config");
        /// <summary>
        /// 个人配置目录
        /// </summary>
        static readonly string _userDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName());
        /// <summary>
        /// Older user file name, read only when the newer file is missing.
        /// </summary>
        readonly string _oldUserConfigPath = Path.Combine(_userDirectory, "StatusBoardConfig.xml");
        /// <summary>
        /// Reads prefer this file, and SaveUserConfig always writes here, so after the first save
        /// the older file is no longer read.
        /// </summary>
        readonly string _newUserConfigPath = Path.Combine(_userDirectory, "KeyStaticsConfig.xml");
        static KeyStaticsConfigManager _keyStaticsManager;
        public static KeyStaticsConfigManager KeyStaticsManagerInstance
        {
            // Created on the first read of this property and then shared by every caller.
            get => _keyStaticsManager ?? (_keyStaticsManager = new KeyStaticsConfigManager());
        }
        KeyStaticsConfig _systemConfig;
        public KeyStaticsConfig SystemConfig
        {
            get
            {
                // Parsed once; later edits to the file on disk are not reread.
                if (_systemConfig == null)
                {
                    _systemConfig = ParseConfig(_systemConfigDir, "SystemStatusBoardConfig.xml");
                }
                return _systemConfig;
            }
        }

        /// <summary>
        /// 解析个性化配置文件XML
        /// </summary>
        /// <param name="fileDir"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        static KeyStaticsConfig ParseConfig(string fileDir, string fileName)
        {
            var doc = XmlHelper.LoadXml(fileDir, fileName);
            // Loads the document once and parses it twice, once per section name, giving two
            // dictionaries keyed by market element name.
            return new KeyStaticsConfig { SelectedOptions = ParseOptions(doc, "StatusBoard"), AvailableOptions = ParseOptions(doc, "StatusBoard_Nomal_Add") };
        }
        KeyStaticsConfig _userConfig;
        public KeyStaticsConfig UserConfig
        {
            get
            {
                // Order of precedence: new user file, then old user file, then the system file as
                // a starting point.
                if (_userConfig == null)
                {
                    // NewParseConfig
                    if (File.Exists(_newUserConfigPath))
                    {
                        _userConfig = ParseConfig(_userDirectory, "KeyStaticsConfig.xml");
                    }
                    else if (File.Exists(_oldUserConfigPath))
                    {
                        _userConfig = ParseConfig(_userDirectory, "StatusBoardConfig.xml");
                    }
                    else
                    {
                        // This is a separate parse from SystemConfig's, so it yields its own
                        // dictionaries and item lists.
                        _userConfig = ParseConfig(_systemConfigDir, "SystemStatusBoardConfig.xml");
                    }
                }
                return _userConfig;
            }
        }
        /// <summary>
        /// 解析配置项
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="nodeName"></param>
        /// <returns></returns>
        static Dictionary<string, ICollection<KeyStaticsItem>> ParseOptions(XmlDocument doc, string nodeName)
        {
            Dictionary<String, ICollection<KeyStaticsItem>> options = new Dictionary<String, ICollection<KeyStaticsItem>>();
            // Each child element's name becomes a dictionary key. Dictionary.Add throws
            // ArgumentException if two market elements share a name.
            var handicaps = doc.SelectSingleNode("Handicap").ChildNodes;
            foreach (var item in handicaps)
            {
                XmlElement element = item as XmlElement;
                var key = element.Name;
                var node = element.SelectSingleNode(nodeName);
                // Every market element must contain the named section; a null node makes
                // ParseItemFromNode throw.
                options.Add(key, ParseItemFromNode(node));
            }
            return options;
        }
        /// <summary>
        /// 拿到配置项的数据
        /// </summary>
        /// <param name="ParentNode"></param>
        /// <returns></returns>
        static List<KeyStaticsItem> ParseItemFromNode(XmlNode ParentNode)
        {
            List<KeyStaticsItem> items = new List<KeyStaticsItem>();
            var childeNodes = ParentNode.ChildNodes;
            foreach (XmlNode item in childeNodes)
            {
                // name, id, color and format are required, since a missing one gives a null
                // attribute and .Value throws. type and index_id default to an empty string.
                var element = new KeyStaticsItem
                {
                    Name = item.Attributes["name"].Value,
                    Id = item.Attributes["id"].Value,
                    Color = item.Attributes["color"].Value,
                    Format = item.Attributes["format"].Value,
                    Type = item.Attributes.GetNamedItem("type")?.Value ?? string.Empty,
                     IndexId = item.Attributes.GetNamedItem("index_id")?.Value ?? string.Empty,
                };
                // The color and format text must parse as FieldValueColor and FieldValueFormat
                // values, or Enum.Parse throws.
                element.FieldColor = (FieldValueColor)Enum.Parse(typeof(FieldValueColor), element.Color);
                element.FieldFormat = (FieldValueFormat)Enum.Parse(typeof(FieldValueFormat), element.Format);
                items.Add(element);
            }
            return items;
        }
        #endregion

        #region 获取用户可用和已选配置

        /// <summary>
        /// 根据市场ID获取用户可用的配置
        /// </summary>
        /// <param name="marketKey"></param>
        /// <returns></returns>
        public IEnumerable<KeyStaticsItem> GetUserAvaibleConfig(string marketKey)
        {
            // A market the user has no entry for gets the system's list objects assigned as its
            // own.
            if (!UserConfig.SelectedOptions.ContainsKey(marketKey))
            {
                UserConfig.AvailableOptions[marketKey] = SystemConfig.AvailableOptions[marketKey];
                UserConfig.SelectedOptions[marketKey] = SystemConfig.SelectedOptions[marketKey];
            }
            // Example: system available [A,B] and selected [C,D], user selected [D,A]. The total
            // is [A,B,C,D], and removing items the user's selection Contains leaves [B,C].
            var totalOptions = SystemConfig.AvailableOptions[marketKey].ToList();
            totalOptions.AddRange(SystemConfig.SelectedOptions[marketKey]);

            // Stored back into UserConfig, so the next SaveUserConfig writes this derived list.
            UserConfig.AvailableOptions[marketKey] = totalOptions.Where(each => !UserConfig.SelectedOptions[marketKey].Contains(each)).ToList();
            return UserConfig.AvailableOptions[marketKey];
        }
        /// <summary>
        /// 根据市场ID获取用户的已选配置
        /// </summary>
        /// <param name="marketKey"></param>
        /// <returns></returns>
        public IEnumerable<KeyStaticsItem> GetUserSelectedConfig(string marketKey)
        {
            // The market must exist in the system config, or the indexer throws
            // KeyNotFoundException.
            if (!UserConfig.SelectedOptions.ContainsKey(marketKey))
            {
                UserConfig.AvailableOptions[marketKey] = SystemConfig.AvailableOptions[marketKey];
                UserConfig.SelectedOptions[marketKey] = SystemConfig.SelectedOptions[marketKey];
            }
            return UserConfig.SelectedOptions[marketKey];
        }
        #endregion

        #region 获取系统可用和已选配置

        /// <summary>
        /// 根据市场ID获取系统可用的配置
        /// </summary>
        /// <param name="marketKey"></param>
        /// <returns></returns>
        public IEnumerable<KeyStaticsItem> GetSystemAvaibleConfig(string marketKey)
        {
            // Throws KeyNotFoundException when the system file has no element for the market.
            return SystemConfig.AvailableOptions[marketKey];
        }

        /// <summary>
        /// 根据市场ID获取系统已选的配置
        /// </summary>
        /// <param name="marketKey"></param>
        /// <returns></returns>
        public IEnumerable<KeyStaticsItem> GetSystemSelectedConfig(string marketKey)
        {
            return SystemConfig.SelectedOptions[marketKey];
        }
        #endregion

        /// <summary>
        /// Uses the existing new user file as a template, or else the system file. It rewrites both
        /// sections only for markets present in both user dictionaries and in the template, then
        /// saves to the new user path. Markets absent from the template are not written.
        /// </summary>
        void SaveUserConfig()
        {
            bool hastNewUserConfig = File.Exists(_newUserConfigPath);
            var doc = hastNewUserConfig ? XmlHelper.LoadXml(_userDirectory, "KeyStaticsConfig.xml") : XmlHelper.LoadXml(_systemConfigDir, "SystemStatusBoardConfig.xml");
            var handicaps = doc.SelectSingleNode("Handicap").ChildNodes;
            // The foreach casts every Handicap child to XmlElement, so a non-element child throws
            // InvalidCastException.
            foreach (XmlElement item in handicaps)
            {
                if (UserConfig.SelectedOptions.ContainsKey(item.Name) && UserConfig.AvailableOptions.ContainsKey(item.Name))
                {
                    var node = item.SelectSingleNode("StatusBoard");
                    // RemoveAll clears the section's children and attributes before the current
                    // user items are appended.
                    node.RemoveAll();
                    foreach (var element in UserConfig.SelectedOptions[item.Name])
                    {
                        var newnode = doc.CreateElement("item");
                        node.AppendChild(CreateConfigNode(newnode, element));
                    }

                    var keyStaticsAdd = item.SelectSingleNode("StatusBoard_Nomal_Add");
                    keyStaticsAdd.RemoveAll();
                    foreach (var element in UserConfig.AvailableOptions[item.Name])
                    {
                        var newnode = doc.CreateElement("item");
                        keyStaticsAdd.AppendChild(CreateConfigNode(newnode, element));
                    }
                }
            }
            // The users directory must already exist for the save to succeed.
            doc.Save(_newUserConfigPath);
        }
        /// <summary>
        /// 选中的项发生改变时
        /// 更新User信息
        /// </summary>
        /// <param name="selectedItems"></param>
        /// <param name="marketKey"></param>
        public void IndicatorChanged(ICollection<KeyStaticsItem> selectedItems, string marketKey)
        {
            // Stores the caller's collection itself, not a copy. The available list is not
            // recomputed here, so the save writes the one last derived by GetUserAvaibleConfig.
            UserConfig.SelectedOptions[marketKey] = selectedItems;
            SaveUserConfig();
        }

        /// <summary>
        /// All six attributes are written, with empty type or index_id kept as empty strings so a
        /// reload parses them back the same way.
        /// </summary>
        static XmlNode CreateConfigNode(XmlElement newnode, KeyStaticsItem item)
        {
            newnode.SetAttribute("name", item.Name);
            newnode.SetAttribute("id", item.Id);
            newnode.SetAttribute("color", item.Color);
            newnode.SetAttribute("format", item.Format);
            newnode.SetAttribute("type", item.Type);
            newnode.SetAttribute("index_id", item.IndexId);
            return newnode;
        }
    }
}
