using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The indicator settings as schemes, as 063's indicator dialogs and delegate settings use them:
    /// a pack's settings a period, built from the same table and user files as GetParamList/GetLineInfoList, edited by
    /// the dialogs and written back to those files by Dispose in the form LoadParam reads.
    /// </summary>
    public partial class IndicatorParamterManager
    {
        private const string DefaultGroup = "默认参数";

        private readonly Dictionary<string, IndicatorConfigParamters> _configParamtersDic = new Dictionary<string, IndicatorConfigParamters>();

        /// <summary>
        /// The pack's settings with the period's entry in them; false for a pack the table does not hold. With
        /// retCurSelectedDefault the period's scheme is handed back at its defaults, in a copy that is not kept.
        /// </summary>
        public bool GetIndicatorConfigParamtersByKey(string packKey, Period period, out IndicatorConfigParamters configs, bool retCurSelectedDefault)
        {
            configs = null;
            if (packKey == null || period == null || !DefualtParamterDic.ContainsKey(packKey))
            {
                return false;
            }
            if (retCurSelectedDefault)
            {
                configs = new IndicatorConfigParamters { PackKey = packKey };
                var entry = NewConfigParamter(packKey, period);
                entry.CurrentScheme.IndicatorParamter.LineInfoList = DeepCopyLineInfos(entry.CurrentScheme.IndicatorParamter.LineInfoList);
                SetSchemeToDefault(packKey, entry.CurrentScheme);
                configs.IndicatorConfigCollections.Add(entry);
                return true;
            }
            if (!_configParamtersDic.TryGetValue(packKey, out configs))
            {
                configs = _configParamtersDic[packKey] = new IndicatorConfigParamters { PackKey = packKey };
            }
            if (configs.GetIndicatorConfigParamter(period) == null)
            {
                configs.IndicatorConfigCollections.Add(NewConfigParamter(packKey, period));
            }
            return true;
        }

        private IndicatorConfigParamter NewConfigParamter(string packKey, Period period)
        {
            var entry = new IndicatorConfigParamter { PeriodId = period.name, Period = period };
            entry.IndicatorSchemeCollections.Add(GetIndicatorConfigParamter(packKey, period, 0));
            return entry;
        }

        /// <summary>
        /// Puts the period's scheme back to the table's defaults: each parameter's default value and show flag, each
        /// line width 1 with its default colour and show flag (as LoadParam does when the user files give none).
        /// </summary>
        public void RestorSchemeToDefault(string packKey, Period period, int schemeId)
        {
            if (GetIndicatorConfigParamtersByKey(packKey, period, out var configs, false))
            {
                var scheme = configs.GetIndicatorConfigParamter(period).IndicatorSchemeCollections.FirstOrDefault(it => it.SchemeId == schemeId);
                if (scheme != null)
                {
                    SetSchemeToDefault(packKey, scheme);
                }
            }
        }

        private void SetSchemeToDefault(string packKey, IndicatorScheme scheme)
        {
            foreach (var param in scheme.IndicatorParamter.ParamList)
            {
                param.ParamValue = param._defaultParamValue;
                param.IsShow = param._defaultIsShow;
            }
            var colors = GetDefaultColor(packKey);
            var shows = GetDefaultShow(packKey);
            var lines = scheme.IndicatorParamter.LineInfoList;
            for (var i = 0; i < lines.Count && i < colors.Count; i++)
            {
                lines[i].ColorIndex = colors[i];
                lines[i].LineWidth = 1;
                lines[i].IsShow = i < shows.Count && shows[i] == 1;
            }
        }

        public IndicatorScheme SchemeCopy(IndicatorScheme scheme)
        {
            var copy = new IndicatorScheme { SchemeId = scheme.SchemeId };
            copy.IndicatorParamter.ParamList = DeepCopyParamtsInfo(scheme.IndicatorParamter.ParamList);
            copy.IndicatorParamter.LineInfoList = DeepCopyLineInfos(scheme.IndicatorParamter.LineInfoList);
            return copy;
        }

        public List<IndicatorParamsInfo> DeepCopyParamtsInfo(List<IndicatorParamsInfo> paramList)
        {
            return paramList.Select(it => new IndicatorParamsInfo
            {
                DisplayName = it.DisplayName,
                NameIsChinese = it.NameIsChinese,
                Max = it.Max,
                Min = it.Min,
                ParamValue = it.ParamValue,
                _defaultParamValue = it._defaultParamValue,
                IsShow = it.IsShow,
                _defaultIsShow = it._defaultIsShow,
                SpecaialType = it.SpecaialType,
            }).ToList();
        }

        public List<IndicatorLineInfo> DeepCopyLineInfos(List<IndicatorLineInfo> lineInfos)
        {
            return lineInfos.Select(it => new IndicatorLineInfo
            {
                LineWidth = it.LineWidth,
                ColorIndex = it.ColorIndex,
                Opacity = it.Opacity,
                IsShow = it.IsShow,
                _defaultIsShow = it._defaultIsShow,
                _defaultColorIndex = it._defaultColorIndex,
                name = it.name,
            }).ToList();
        }

        /// <summary>
        /// Writes every changed pack's settings: each period's selected scheme into the period's file (its values
        /// become the period's parameters and lines at once), the all-periods scheme into the pack's shared file.
        /// </summary>
        public void Dispose()
        {
            foreach (var configs in _configParamtersDic.Values.Where(it => it.IsChanged))
            {
                foreach (var entry in configs.IndicatorConfigCollections)
                {
                    var scheme = entry.CurrentScheme;
                    if (scheme == null)
                    {
                        continue;
                    }
                    SetParamList(configs.PackKey, entry.Period, scheme.IndicatorParamter.ParamList.Select(it => it.ParamValue).ToList());
                    DefualtParamterDic[configs.PackKey].LineInfoDic[entry.Period] = scheme.IndicatorParamter.LineInfoList;
                    WriteScheme(configs.PackKey, entry.Period.name, scheme);
                }
                if (configs.AllPeriodScheme != null)
                {
                    WriteScheme(configs.PackKey, null, configs.AllPeriodScheme);
                    configs.AllPeriodScheme = null;
                }
                configs.IsChanged = false;
            }
        }

        /// <summary>
        /// A scheme into NEW_pack_period.ini (NEW_pack.ini without a period) in the user's index_setting folder of
        /// the pack's kind: [group] 默认参数 = the values, [默认参数] line = "width,colour,show", [config] select_group;
        /// the file is queued for upload as LoadParam does.
        /// </summary>
        private void WriteScheme(string packKey, string periodName, IndicatorScheme scheme)
        {
            if (!system_variable_instance.instance.DicKeyToPackName.TryGetValue(packKey, out var packName))
            {
                return;
            }
            var kind = packKey.ToUpper().Contains("CANDLE") ? "candle\\" : packKey.ToUpper().Contains("TICK") ? "tick\\" : "trend\\";
            var remote = "index_setting\\" + kind;
            var dir = AppDomain.CurrentDomain.BaseDirectory + @"users\" + NewProtocol.CurrentToken.Info.Account + @"\" + remote;
            var fileName = "NEW_" + packName + (periodName == null ? "" : "_" + periodName) + ".ini";
            Directory.CreateDirectory(dir);
            var path = dir + fileName;
            // LoadParam reads the MA pack's values and lines from its shared file, whichever file selects the group.
            var valuesPath = packKey.Equals(IndicatorKeys.CandleMaPack) ? dir + "NEW_" + packName + ".ini" : path;
            ini_file.WritePrivateProfileString("config", "select_group", DefaultGroup, path);
            ini_file.WritePrivateProfileString("group", DefaultGroup, string.Join(",", scheme.IndicatorParamter.ParamList.Select(it => it.ParamValue)), valuesPath);
            foreach (var line in scheme.IndicatorParamter.LineInfoList)
            {
                ini_file.WritePrivateProfileString(DefaultGroup, line.name, line.LineWidth + "," + line.ColorIndex + "," + (line.IsShow ? "1" : "0"), valuesPath);
            }
            UsersDirectoryManager.instance.uploadfiles += remote + fileName;
        }
    }
}
