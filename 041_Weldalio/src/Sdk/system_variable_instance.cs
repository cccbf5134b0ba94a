using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The indicator packs known to this run: names and display names by key, the user's packs of
    /// each script language, and the indicators chosen per page. The chart groups and the indicator
    /// files fill the tables as they load packs; a pack's kind is read from its list or from the key
    /// prefix that IndicatorEntity gives each kind.
    /// </summary>
    public class system_variable_instance
    {
        public static readonly system_variable_instance instance = new system_variable_instance();

        /// <summary>Display name by pack key.</summary>
        public Dictionary<string, string> key_to_display_name = new Dictionary<string, string>();

        /// <summary>Main-chart pack name by pack key.</summary>
        public Dictionary<string, string> DicKeyToMainPackName = new Dictionary<string, string>();

        /// <summary>Pack name by pack key (the parameter files are named after it).</summary>
        public Dictionary<string, string> DicKeyToPackName = new Dictionary<string, string>();

        /// <summary>The indicators shown on each page, as SaveIndicatorToFile last kept them.</summary>
        public Dictionary<string, HashSet<string>> DicPageNameToIndicator = new Dictionary<string, HashSet<string>>();

        /// <summary>The indicators of each user group, by group name.</summary>
        public Dictionary<string, List<string>> CustomGroupToIndicatorListDic = new Dictionary<string, List<string>>();

        /// <summary>Display name of a Python pack by its key.</summary>
        public Dictionary<string, string> PythonPackNameDic = new Dictionary<string, string>();

        public List<string> list_system_packname = new List<string>();
        public List<string> list_system_packname_all = new List<string>();
        public List<string> list_system_packname_python = new List<string>();
        public List<string> MyLanguagePackNameList = new List<string>();
        public List<string> PineScriptPackNameList = new List<string>();
        public List<string> UserCustomPythonPackNameList = new List<string>();
        public List<string> UserMyLanguageReadonlyPackNameList = new List<string>();

        public bool IsSystemPack(string key)
        {
            return key != null && (list_system_packname.Contains(key) || list_system_packname_all.Contains(key)
                || key.StartsWith(IndicatorEntity.SystemMainPrefix));
        }

        public bool IsPythonPack(string key)
        {
            return key != null && (list_system_packname_python.Contains(key) || UserCustomPythonPackNameList.Contains(key)
                || PythonPackNameDic.ContainsKey(key)
                || key.StartsWith(IndicatorEntity.UserPythonCustomMainPrefix) || key.StartsWith(IndicatorEntity.UserPythonCustomDeputyPrefix));
        }

        public bool IsMyLanguagePack(string key)
        {
            return key != null && (MyLanguagePackNameList.Contains(key)
                || key.StartsWith(IndicatorEntity.UserMyLanguageCustomMainPrefix) || key.StartsWith(IndicatorEntity.UserMyLanguageCustomDeputyPrefix));
        }

        public bool IsPineScriptPack(string key)
        {
            return key != null && (PineScriptPackNameList.Contains(key)
                || key.StartsWith(IndicatorEntity.UserPineScriptCustomMainPrefix) || key.StartsWith(IndicatorEntity.UserPineScriptCustomDeputyPrefix));
        }

        public bool IsStrategyScriptPack(string key)
        {
            return key != null && key.StartsWith(IndicatorEntity.UserStrategyCustomMainPrefix);
        }

        public bool IsPatternScriptPack(string key)
        {
            return key != null && key.StartsWith(IndicatorEntity.UserPatternCustomMainPrefix);
        }

        /// <summary>
        /// A paid sub-chart indicator: one that the Level-2 list of sub-chart indicators holds and the
        /// Level-1 list does not, since it is drawn from the paid Level-2 data (063's combination cards
        /// mark such indicators).
        /// </summary>
        public bool IsCharge(string key)
        {
            return Weldalio.DataVisualization.Component.CommonPackName.Level2ListMelvinexPackname.Contains(key)
                && !Weldalio.DataVisualization.Component.CommonPackName.Level1ListMelvinexPackname.Contains(key);
        }

        /// <summary>
        /// Keeps a page's indicators: in the table, and as the "Candle" entry of the page's section
        /// in the signed-in user's index_show.ini, which IndicatorConfigManager reads back.
        /// </summary>
        public void SaveIndicatorToFile(string pageName, IEnumerable<string> indicators)
        {
            var list = indicators?.ToList() ?? new List<string>();
            DicPageNameToIndicator[pageName] = new HashSet<string>(list);
            var account = NewProtocol.CurrentToken?.Info?.Account;
            if (string.IsNullOrEmpty(account))
            {
                return;
            }
            ini_file.WritePrivateProfileString(pageName, "Candle", string.Join(",", list), IndicatorShowFile(account));
        }

        internal static string IndicatorShowFile(string account)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", account, "index_setting", "index_show.ini");
        }
    }
}
