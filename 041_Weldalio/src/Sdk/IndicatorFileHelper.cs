/*
 * Keeps the current user's custom indicator scripts on disk as one JSON file per indicator under a
 * per-user folder. Each save, delete, move or rename is mirrored into the in-memory name lists and
 * the name-to-model dictionary held by IndicatorConfig and system_variable_instance. Every save
 * and delete resolves its folder through GetUserCustomIndicatorPath, and the group operations are
 * built from the single-indicator save and delete calls. It also checks proposed names against
 * built-in and user names without regard to case, and stores the read-only indicator names as an
 * XML list. A few small helpers copy or delete script files and build function-library paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using Weldalio.Core;
using Weldalio.Sdk.Apm;
using Weldalio.Util;

namespace Weldalio.Sdk
{
  public partial class IndicatorFileHelper
    {
        //单例图表图标
        public static readonly List<string> IconStr = new List<string>
        {
            "↑",
            "↓",
            "B",
            "S",
            "买",
            "卖",
            "多",
            "空",
            "✔",
            "❌",
            "✈",
            "⚡",
            "❤",
            "❄",
            "✌",
            "😀",
            "😀",
            "😊",
            "😂",
            "🤣",
            "😍",
            "😒",
            "👌",
            "😘",
            "💕",
            "😁",
            "👍",
            "🤞",
            "😉",
            "😎",
            "🔥",
            "💢",
            "💯"
        };

        /// <summary>
        /// 获取用户自定义公用函数库保存路径
        /// </summary>
        /// <returns></returns>
        public static string GetUserCustomIndicatorPath(uint flag)
        {
            // Returns the base directory plus a per-user folder for candle, custom-indicator or
            // PineScript scripts; any other flag yields just the base directory.
            string curUserName = Helpers.GetCurUserName();
            string userPath = string.Empty;
            if (flag == (uint)IndicatorContextType.CandleIndicatorType)
            {
                userPath = "users\\" + curUserName + "\\function\\candle\\";
            }
            else if (flag == (uint)IndicatorContextType.MyLangaugeType)
            {
                userPath = "users\\" + curUserName + "\\function\\CustomIndicator\\";
            }
            else if (flag == (uint)IndicatorContextType.PineScriptType)
            {
                userPath = "users\\" + curUserName + "\\function\\PineScript\\";
            }
            else
            {
                userPath = string.Empty;
            }
            // Example: flag CandleIndicatorType and user name U give the base directory followed
            // by users\U\function\candle\, which ends in a separator.
            var saveName = AppDomainBaseDirectory + userPath;
            return saveName;
        }

        /// <summary>
        /// Writes the model as &lt;Name&gt;.json into the MyLanguage folder, creating the folder
        /// first; system indicators are not written and still report true. With isInitSave true
        /// only the file is written. Otherwise the model also replaces any dictionary entry of the
        /// same name, and its name is added to MyLanguagePackNameList. Any exception is reported to
        /// the APM center under this method's name and becomes false, so callers never see a throw.
        /// </summary>
        public static bool TrySaveMyLanguageFile(IndicatorModel indicatorModel, bool isSystem, bool isInitSave = false)
        {
            try
            {
                if (isSystem)
                {
                    return true;
                }
                string userPath = GetUserCustomIndicatorPath((uint)IndicatorContextType.MyLangaugeType);
                if (!Directory.Exists(userPath)) Directory.CreateDirectory(userPath);
                // The indicator name becomes the file name as is, so saving again under the same
                // name overwrites this file.
                string saveName = userPath + "\\" + indicatorModel.Name + ".json";
                JsonHelper.SaveJsonFile(indicatorModel, saveName);
                if (!isInitSave)
                {
                    IndicatorConfig.Instance.GetAllUserPackNameToIndicatoModelDic()[indicatorModel.Name] = indicatorModel;
                    // The Contains check keeps the list free of duplicates when an existing
                    // indicator is saved again.
                    if (!system_variable_instance.instance.MyLanguagePackNameList.Contains(indicatorModel.Name))
                    {
                        system_variable_instance.instance.MyLanguagePackNameList.Add(indicatorModel.Name);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo { WidgetName = "IndicatorFileHelper", Business = "TrySaveMyLanguageFile" }, ex);
                return false;
            }
        }

        /// <summary>
        /// Writes an edited custom indicator back into its own folder: the PineScript one when its name is among the
        /// PineScript packs, else the MyLanguage one.
        /// </summary>
        public static bool TrySaveCustomIndicatorModelToFile(IndicatorModel indicatorModel, bool isSystem = false)
        {
            return system_variable_instance.instance.PineScriptPackNameList.Contains(indicatorModel.Name)
                ? TrySavePineScriptFile(indicatorModel, isSystem)
                : TrySaveMyLanguageFile(indicatorModel, isSystem);
        }

        /// <summary>
        /// Deletes &lt;name&gt;.json from the MyLanguage folder and drops the name from
        /// MyLanguagePackNameList. The user name-to-model dictionary is left untouched, so callers
        /// such as TryMoveMyLanguageIndicator remove that entry themselves. A missing folder or
        /// file counts as success.
        /// </summary>
        public static bool TryDeleteMyLanguageIndicator(string indicatorName, bool isSystem)
        {
            try
            {
                if (isSystem)
                {
                    return true;
                }
                string userPath = GetUserCustomIndicatorPath((uint)IndicatorContextType.MyLangaugeType);
                if (!Directory.Exists(userPath)) return true;
                string saveName = userPath + "\\" + indicatorName + ".json";
                if (File.Exists(saveName))
                {
                    File.Delete(saveName);
                    // The name leaves the list only when a file was actually deleted; a missing
                    // file leaves the list unchanged.
                    system_variable_instance.instance.MyLanguagePackNameList.Remove(indicatorName);
                }
                return true;
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo { WidgetName = "IndicatorFileHelper", Business = "TryDeleteMyLanguageIndicator" }, ex);
                return false;
            }
        }

        /// <summary>
        /// Deletes every user indicator whose Category equals groupName and returns true even when
        /// nothing matched. Enumerating the dictionary while deleting works because
        /// TryDeleteMyLanguageIndicator does not modify that dictionary.
        /// </summary>
        public static bool TryDeleteMyLanguageGroup(string groupName)
        {
            foreach (var item in IndicatorConfig.Instance.GetAllUserPackNameToIndicatoModelDic())
            {
                if (item.Value.Category == groupName)
                {
                    TryDeleteMyLanguageIndicator(item.Key, false);
                }
            }
            return true;
        }

        /// <summary>
        /// Moves every indicator of the group, together with its CustomGroupToIndicatorListDic
        /// entry, to targetName; the move's own result is not passed on.
        /// </summary>
        public static bool TryRenameMyLanguageGroup(string sourceName, string targetName)
        {
            TryMoveMyLanguageGroupIndicator(sourceName, targetName);
            return false;
        }

        /// <summary>
        /// Gives the model the target group, main-chart flag and name, then removes the old file
        /// and dictionary entry and saves under the new name. The delete must run before the save:
        /// when source and target names are equal, the save rewrites the very file the delete just
        /// removed, and the name is added back to the list.
        /// </summary>
        public static bool TryMoveMyLanguageIndicator(string targetGroupName, string sourceIndicatorName, string targetIndicatorName, bool targetIsMain, bool isSystemGroup)
        {
            try
            {
                if (isSystemGroup)
                {
                    return true;
                }
                // A null model ends the move with false before any file, list or dictionary has
                // been changed.
                IndicatorModel indicatorModel = IndicatorConfig.GetIndicatorModel(sourceIndicatorName, false);

                if (indicatorModel == null) return false;
                indicatorModel.Category = targetGroupName;
                indicatorModel.IsMain = targetIsMain;
                indicatorModel.Name = targetIndicatorName;
                TryDeleteMyLanguageIndicator(sourceIndicatorName, false);
                IndicatorConfig.Instance.GetAllUserPackNameToIndicatoModelDic().Remove(sourceIndicatorName);
                TrySaveMyLanguageFile(indicatorModel, false);
                // This runs even when the save caught an exception and returned false, so the
                // in-memory entry exists under the new name either way.
                IndicatorConfig.Instance.GetAllUserPackNameToIndicatoModelDic()[targetIndicatorName] = indicatorModel;
                return true;
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo { WidgetName = "IndicatorFileHelper", Business = "TryMoveMyLanguageIndicator" }, ex);
                return false;
            }
        }

        /// <summary>
        /// Re-tags every custom indicator in sourceGroupName with targetGroupName and saves each
        /// one's JSON, then moves the group's list to the new key. An exception midway leaves the
        /// indicators handled so far already re-tagged and saved. An existing target key is
        /// overwritten by the source list.
        /// </summary>
        public static bool TryMoveMyLanguageGroupIndicator(string sourceGroupName, string targetGroupName)
        {
            try
            {
                List<IndicatorModel> indicators = IndicatorConfig.GetCustomIndicatorModels();
                foreach (var item in indicators)
                {
                    if (item.Category == sourceGroupName)
                    {
                        item.Category = targetGroupName;
                        TrySaveMyLanguageFile(item, false);
                        IndicatorConfig.Instance.GetAllUserPackNameToIndicatoModelDic()[item.Name] = item;
                    }
                }
                if (system_variable_instance.instance.CustomGroupToIndicatorListDic.TryGetValue(sourceGroupName, out var groupIndicators))
                {
                    system_variable_instance.instance.CustomGroupToIndicatorListDic[targetGroupName] = groupIndicators;
                    system_variable_instance.instance.CustomGroupToIndicatorListDic.Remove(sourceGroupName);
                }

                return true;
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo { WidgetName = "IndicatorFileHelper", Business = "TryMoveMyLanguageGroupIndicator" }, ex);
                return false;
            }
        }

        /// <summary>
        /// Same flow as TrySaveMyLanguageFile, but it writes into the PineScript folder and tracks
        /// the name in PineScriptPackNameList. TrySaveCustomIndicatorModelToFile uses that list to
        /// route later edits back here.
        /// </summary>
        public static bool TrySavePineScriptFile(IndicatorModel indicatorModel, bool isSystem, bool isInitSave = false)
        {
            try
            {
                if (isSystem)
                {
                    return true;
                }
                string userPath = GetUserCustomIndicatorPath((uint)IndicatorContextType.PineScriptType);
                if (!Directory.Exists(userPath)) Directory.CreateDirectory(userPath);
                string saveName = userPath + "\\" + indicatorModel.Name + ".json";
                JsonHelper.SaveJsonFile(indicatorModel, saveName);
                if (!isInitSave)
                {
                    IndicatorConfig.Instance.GetAllUserPackNameToIndicatoModelDic()[indicatorModel.Name] = indicatorModel;
                    if (!system_variable_instance.instance.PineScriptPackNameList.Contains(indicatorModel.Name))
                    {
                        system_variable_instance.instance.PineScriptPackNameList.Add(indicatorModel.Name);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo { WidgetName = "IndicatorFileHelper", Business = "TrySavePineScriptFile" }, ex);
                return false;
            }
        }

        /// <summary>
        /// Mirror of TryDeleteMyLanguageIndicator for the PineScript folder and name list; the
        /// dictionary entry is not removed here either.
        /// </summary>
        public static bool TryDeletePineScriptIndicator(string indicatorName, bool isSystem)
        {
            try
            {
                if (isSystem)
                {
                    return true;
                }
                string userPath = GetUserCustomIndicatorPath((uint)IndicatorContextType.PineScriptType);
                if (!Directory.Exists(userPath)) return true;
                string saveName = userPath + "\\" + indicatorName + ".json";
                if (File.Exists(saveName))
                {
                    File.Delete(saveName);
                    system_variable_instance.instance.PineScriptPackNameList.Remove(indicatorName);
                }
                return true;
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo { WidgetName = "IndicatorFileHelper", Business = "TryDeletePineScriptIndicator" }, ex);
                return false;
            }
        }

        /// <summary>
        /// Writes a file holding only a declaration with GB2312 encoding and an empty root element
        /// named by element. An existing file is left as it is, so this never resets content.
        /// </summary>
        public static void CreateNewUserXmlConfig(string xmlpath, string element)
        {
            if (!File.Exists(xmlpath))
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlDeclaration xmldecl;
                xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "GB2312", "");
                xmlDoc.AppendChild(xmldecl);
                XmlElement root = xmlDoc.CreateElement(element);
                xmlDoc.AppendChild(root);
                xmlDoc.Save(xmlpath);
            }
        }

        /// <summary>
        /// Makes sure ItemPath ends with the platform separator and exists, then copies the first
        /// file in OriginPath's listing whose extension equals PythonFileSuffix, overwriting only
        /// when strength is true. Returns false when no such file is found or on any exception,
        /// including an empty or null ItemPath and a missing OriginPath.
        /// </summary>
        public static bool Copy(string OriginPath, string ItemPath, bool strength = false)
        {
            try
            {
                if (ItemPath[ItemPath.Length - 1] != Path.DirectorySeparatorChar) ItemPath += Path.DirectorySeparatorChar;
                if (!Directory.Exists(ItemPath)) Directory.CreateDirectory(ItemPath);
                string[] arr = Directory.GetFiles(OriginPath);
                foreach (string file in arr)
                {
                    // Extension and suffix are compared with ordinal string equality, so a suffix
                    // that differs only in case does not match.
                    if (File.Exists(file) && Path.GetExtension(file) == PythonFileSuffix)
                    {
                        File.Copy(file, ItemPath + Path.GetFileName(file), strength);
                        return true;
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// IndexPath carries no extension. The Python-suffixed file is tried first and the
        /// text-suffixed one only when it is absent, so at most one file is deleted per call.
        /// Returns false when neither exists or when deletion throws.
        /// </summary>
        public static bool DeleteIndex(string IndexPath)
        {
            try
            {
                if (File.Exists(IndexPath + PythonFileSuffix))
                {
                    File.Delete(IndexPath + PythonFileSuffix);
                    return true;
                }
                else if (File.Exists(IndexPath + TextFileSuffix))
                {
                    File.Delete(IndexPath + TextFileSuffix);
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Example: folder F and function G give the base directory +
        /// modules\MyLanguageFuncLib\F\G.txt; whether the file exists is not checked.
        /// </summary>
        public static string GetFuncPath(string folderName, string funcName)
        {
            var tmppath = "modules\\MyLanguageFuncLib";
            var path = AppDomainBaseDirectory + tmppath;
            return path + "\\" + folderName + "\\" + funcName + ".txt";
        }

        /// <summary>
        /// Returns the static IconStr list itself, not a copy, so a caller that changes it changes
        /// the icons for every later caller.
        /// </summary>
        public static List<string> GetMyLanguageIconList()
        {
            return IconStr;
        }

        /// <summary>
        /// With isGroup true, only existing custom group names are compared. Otherwise the name is
        /// checked against built-in keys and their mapped main, pack and display names, plus the
        /// user MyLanguage names and the system and Python system pack lists. Every comparison
        /// ignores case, so macd collides with MACD.
        /// </summary>
        public static bool IsNameDuplicated(string name, bool isGroup)
        {
            if (isGroup)//分组
            {
                foreach (var customName in system_variable_instance.instance.CustomGroupToIndicatorListDic.Keys)
                {
                    if (customName.Equals(name, StringComparison.OrdinalIgnoreCase)) return true;
                }

                return false;
            }
            //指标
            var isExist1 = false;
            // For each built-in key, the name is compared with the key and with whichever of its
            // mapped names exist; the first hit ends the loop.
            foreach (var sysName in system_variable_instance.instance.list_system_packname_all)
            {
                if (sysName.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    isExist1 = true;
                    break;
                }
                if (system_variable_instance.instance.DicKeyToMainPackName.ContainsKey(sysName)
                    && name.Equals(system_variable_instance.instance.DicKeyToMainPackName[sysName], StringComparison.OrdinalIgnoreCase))
                {
                    isExist1 = true;
                    break;
                }
                if (system_variable_instance.instance.DicKeyToPackName.ContainsKey(sysName)
                    && name.Equals(system_variable_instance.instance.DicKeyToPackName[sysName], StringComparison.OrdinalIgnoreCase))
                {
                    isExist1 = true;
                    break;
                }
                if (system_variable_instance.instance.key_to_display_name.ContainsKey(sysName)
                    && name.Equals(system_variable_instance.instance.key_to_display_name[sysName], StringComparison.OrdinalIgnoreCase))
                {
                    isExist1 = true;
                    break;
                }
            }

            var isExist2 = system_variable_instance.instance.MyLanguagePackNameList.Exists(item => item.Equals(name, StringComparison.OrdinalIgnoreCase)) ||
                system_variable_instance.instance.list_system_packname.Contains(name, StringComparer.OrdinalIgnoreCase);
            var isExist3 = system_variable_instance.instance.MyLanguagePackNameList.Exists(item => item.Equals(name, StringComparison.OrdinalIgnoreCase)) ||
                system_variable_instance.instance.list_system_packname_python.Exists(item => item.Equals(name, StringComparison.OrdinalIgnoreCase));
            return isExist1 || isExist2 || isExist3;
        }

        /// <summary>
        /// 保存用户只读的我的语言指标列表到文件
        /// </summary>
        public static bool SaveReadonlyIndicatorToFile()
        {
            // Rewrites users\<user>\MyLanguageReadonlyIndicator.xml from
            // UserMyLanguageReadonlyPackNameList, making each name an Indicator element with a
            // Name attribute. An empty list still leaves a file with an empty IndicatorList root,
            // which GetMyLanguageReadonlyIndicatos reads back as no names.
            string rootStr = "IndicatorList";
            string secondStr = "Indicator";
            string userpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", Helpers.GetCurUserName(), "MyLanguageReadonlyIndicator.xml");
            try
            {
                if (File.Exists(userpath))
                {
                    // The old file must be deleted first, because CreateNewUserXmlConfig writes
                    // only when the file is absent.
                    File.Delete(userpath);
                }
                CreateNewUserXmlConfig(userpath, rootStr);
                List<string> readonIndicatorNameList = system_variable_instance.instance.UserMyLanguageReadonlyPackNameList;
                if (readonIndicatorNameList.Count == 0)
                {
                    return true;
                }
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(userpath);
                var root = xmlDoc.SelectSingleNode($"//{rootStr}");
                foreach (var readonIndicatorName in readonIndicatorNameList)
                {
                    XmlElement second = xmlDoc.CreateElement(secondStr);
                    second.SetAttribute("Name", readonIndicatorName);
                    root.AppendChild(second);
                }
                xmlDoc.Save(userpath);
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo { WidgetName = "IndicatorFileHelper", Business = "SaveReadonlyIndicatorToFile" }, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取用户只读的我的语言指标
        /// </summary>
        /// <returns></returns>
        public static List<string> GetMyLanguageReadonlyIndicatos()
        {
            try
            {
                // Reads the Name attribute of each Indicator element in the per-user XML; a
                // missing file gives an empty list, and empty names are skipped.
                XmlDocument xmlDoc = new XmlDocument();
                string savePath = Path.Combine(AppDomainBaseDirectory, "users", Helpers.GetCurUserName(), "MyLanguageReadonlyIndicator.xml");
                if (!File.Exists(savePath))
                {
                    return new List<string>();
                }
                List<string> result = new List<string>();
                xmlDoc.Load(savePath);
                string rootStr = "IndicatorList";
                string secondStr = "Indicator";
                string attrStr = "Name";
                // The descendant axis matches Indicator elements at any depth under any
                // IndicatorList, not only its direct children.
                var indicatorNames = xmlDoc.SelectNodes($"//{rootStr}//{secondStr}");
                foreach (XmlNode indicatorName in indicatorNames)
                {
                    // An Indicator element without a Name attribute makes the indexer return null
                    // and throw, and the catch then returns an empty list for the whole file.
                    string packName = indicatorName.Attributes[attrStr].Value;
                    if (!string.IsNullOrEmpty(packName)) result.Add(packName);
                }
                return result;
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo { WidgetName = "IndicatorFileHelper", Business = "GetMyLanguageReadonlyIndicatos" }, ex);
                return new List<string>();
            }
        }

    }
}
