using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The newer indicator generation's cache, by indicator id: the formula editor (016 MyLanguageEditor) and its
    /// window manager read and change it. A model added here is also kept under its pack name, where the older
    /// callers (GetIndicatorModel, GetCustomIndicatorModels) look.
    /// </summary>
    public sealed partial class IndicatorConfig
    {
        /// <summary>The id prefix of an indicator or group that has no id from the indicator cloud yet.</summary>
        public const string TempIndicatorId = "TEMP_";

        /// <summary>The suffix a user indicator's name gets when the program renamed it off a system indicator's name.</summary>
        public const string SelfIndicatorEndStr = "_自编";

        /// <summary>What the editor shows in place of a source that is not given out (system or encrypted indicators).</summary>
        public const string NoSourceCodeStr = "源码不公开";

        /// <summary>The version an indicator push message carries when the indicator was deleted.</summary>
        public const string GMSIndicatorPushDeleteCode = "-1";

        /// <summary>This client's id in the indicator push messages, so that it can skip its own.</summary>
        public static readonly string CurrentClientIndicatorGuid = Guid.NewGuid().ToString("N");

        /// <summary>The user's indicators by id.</summary>
        public Dictionary<string, IndicatorModel> UserMyLanguagePackIdToIndicatorModelDic { get; } = new Dictionary<string, IndicatorModel>();

        /// <summary>Groups the user created that hold no indicator yet.</summary>
        public HashSet<string> IndicatorTempCategorySet { get; } = new HashSet<string>();

        /// <summary>Each page's candle indicators, by id, as the indicator window last saved them.</summary>
        public Dictionary<string, HashSet<string>> PageNameToCandleIndicatorIdsDic { get; } = new Dictionary<string, HashSet<string>>();

        /// <summary>Each indicator key with its indicator's name (Item1) and id (Item2).</summary>
        public Dictionary<string, Tuple<string, string>> IndicatorKeyToIdDic { get; } = new Dictionary<string, Tuple<string, string>>();

        /// <summary>The former name of each user indicator that was renamed with SelfIndicatorEndStr, with its id.</summary>
        public Dictionary<string, string> ForceReplaceNameIndicatorDic { get; } = new Dictionary<string, string>();

        private readonly Dictionary<string, IndicatorModel> _systemIdToIndicatorModel = new Dictionary<string, IndicatorModel>();

        public static bool IsSystemIndicator(string indicatorType)
        {
            return IndicatorCloudEnum.IndicatorTypeEnum.System.GetDescription().Equals(indicatorType);
        }

        /// <summary>The indicator of this id among the user's and the system's; null when there is none.</summary>
        public static IndicatorModel GetIndicatorModelById(string indicatorId)
        {
            if (string.IsNullOrEmpty(indicatorId))
                return null;
            lock (Instance)
            {
                if (Instance.UserMyLanguagePackIdToIndicatorModelDic.TryGetValue(indicatorId, out var model))
                    return model;
                return Instance._systemIdToIndicatorModel.TryGetValue(indicatorId, out model) ? model : null;
            }
        }

        /// <summary>A python indicator: its source language is Python.</summary>
        public static bool IsPythonIndicator(string indicatorId)
        {
            var model = GetIndicatorModelById(indicatorId);
            return model != null && IndicatorCloudEnum.IndicatorLanguageTypeEnum.Python.GetDescription().Equals(model.SourceCodeLang, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>An indicator the program computes itself: a system one that carries no formula source.</summary>
        public static bool IsPcAchieveIndicator(string indicatorId)
        {
            var model = GetIndicatorModelById(indicatorId);
            return model != null && IsSystemIndicator(model.IndicatorType) && string.IsNullOrEmpty(model.SourceCode)
                   && !IsPythonIndicator(indicatorId);
        }

        public static void AddIndicatorToCache(IndicatorModel model)
        {
            if (model == null || string.IsNullOrEmpty(model.IndicatorId))
                return;
            var config = Instance;
            lock (config)
            {
                if (IsSystemIndicator(model.IndicatorType))
                {
                    config._systemIdToIndicatorModel[model.IndicatorId] = model;
                    if (!string.IsNullOrEmpty(model.Name))
                        config.SystemMyLanguagePackNameToIndicatoModelDic[model.Name] = model;
                }
                else
                {
                    config.UserMyLanguagePackIdToIndicatorModelDic[model.IndicatorId] = model;
                    if (!string.IsNullOrEmpty(model.Name))
                        config._userPackNameToIndicatorModel[model.Name] = model;
                    if (!string.IsNullOrEmpty(model.Name) && model.Name.Length > SelfIndicatorEndStr.Length && model.Name.EndsWith(SelfIndicatorEndStr))
                        config.ForceReplaceNameIndicatorDic[model.Name.Substring(0, model.Name.Length - SelfIndicatorEndStr.Length)] = model.IndicatorId;
                }
                if (!string.IsNullOrEmpty(model.IndicatorKey))
                    config.IndicatorKeyToIdDic[model.IndicatorKey] = Tuple.Create(model.Name, model.IndicatorId);
            }
        }

        public static void RemoveCacheIndicatorModel(IndicatorModel model)
        {
            if (model == null || string.IsNullOrEmpty(model.IndicatorId))
                return;
            var config = Instance;
            lock (config)
            {
                // The id entry may be gone already (the editor takes it out before it deletes the indicator): the
                // name entry of the same id goes then too.
                var cached = config.UserMyLanguagePackIdToIndicatorModelDic.TryGetValue(model.IndicatorId, out var byId) ? byId : model;
                config.UserMyLanguagePackIdToIndicatorModelDic.Remove(model.IndicatorId);
                if (!string.IsNullOrEmpty(cached.Name) && config._userPackNameToIndicatorModel.TryGetValue(cached.Name, out var byName) && byName.IndicatorId == model.IndicatorId)
                    config._userPackNameToIndicatorModel.Remove(cached.Name);
                config._systemIdToIndicatorModel.Remove(model.IndicatorId);
            }
        }

        /// <summary>Moves a cached indicator, and its place in the pages' indicator lists, to its new id.</summary>
        public static void ChangeIndicatorCacheId(string oldId, string newId)
        {
            if (string.IsNullOrEmpty(oldId) || string.IsNullOrEmpty(newId) || oldId == newId)
                return;
            var config = Instance;
            lock (config)
            {
                if (config.UserMyLanguagePackIdToIndicatorModelDic.TryGetValue(oldId, out var model))
                {
                    config.UserMyLanguagePackIdToIndicatorModelDic.Remove(oldId);
                    model.IndicatorId = newId;
                    config.UserMyLanguagePackIdToIndicatorModelDic[newId] = model;
                    if (!string.IsNullOrEmpty(model.IndicatorKey))
                        config.IndicatorKeyToIdDic[model.IndicatorKey] = Tuple.Create(model.Name, newId);
                }
                foreach (var pair in config.ForceReplaceNameIndicatorDic.Where(p => p.Value == oldId).ToList())
                    config.ForceReplaceNameIndicatorDic[pair.Key] = newId;
                foreach (var ids in config.PageNameToCandleIndicatorIdsDic.Values)
                {
                    if (ids.Remove(oldId))
                        ids.Add(newId);
                }
            }
        }

        public static void MoveLocalIndicatorToCloud(string indicatorId)
        {
            var model = GetIndicatorModelById(indicatorId);
            if (model != null)
                model.IsCloudSync = (long)IndicatorCloudEnum.IsCloudSyncEnum.Cloud;
        }

        public static void MoveCloudIndicatorToLocal(string indicatorId, string newIndicatorId)
        {
            var model = GetIndicatorModelById(indicatorId);
            if (model == null)
                return;
            model.IsCloudSync = (long)IndicatorCloudEnum.IsCloudSyncEnum.Local;
            ChangeIndicatorCacheId(indicatorId, newIndicatorId);
        }

        /// <summary>The user's indicators that are kept on this machine only.</summary>
        public static List<IndicatorModel> GetAllLocalIndicator()
        {
            lock (Instance)
            {
                return Instance.UserMyLanguagePackIdToIndicatorModelDic.Values.Where(p => p.IsCloudSync == (long)IndicatorCloudEnum.IsCloudSyncEnum.Local).ToList();
            }
        }

        /// <summary>Every cached indicator, the system's first.</summary>
        public List<IndicatorModel> GetAllIndicatorCacheAsync()
        {
            lock (this)
            {
                return _systemIdToIndicatorModel.Values.Concat(UserMyLanguagePackIdToIndicatorModelDic.Values).ToList();
            }
        }

        /// <summary>Takes a deleted indicator off every page's indicator list.</summary>
        public static void DeletePageIndicatorCache(string indicatorId)
        {
            lock (Instance)
            {
                foreach (var ids in Instance.PageNameToCandleIndicatorIdsDic.Values)
                    ids.Remove(indicatorId);
            }
        }

        /// <summary>
        /// Saves a page's candle indicators where the program keeps them (system_variable_instance.SaveIndicatorToFile:
        /// the account's index_show.ini) and refreshes IndicatorConfigManager's copy of the page.
        /// </summary>
        public static void SaveIndicatorToFile(string pageName, HashSet<string> indicatorIds)
        {
            if (string.IsNullOrEmpty(pageName) || indicatorIds == null)
                return;
            system_variable_instance.instance.SaveIndicatorToFile(pageName, indicatorIds);
            IndicatorConfigManager.Instance.RefreshCandleCacheSync(pageName);
        }

        /// <summary>
        /// Sets one period's parameters in an indicator's stored parameters: these are a JSON object of lists by
        /// period key ("ALL" for every period), or, in the older form, one plain list, which is kept as "ALL".
        /// An empty periodJson takes the period's entry out.
        /// </summary>
        public static string GetParamPeriodStr(string periodKey, string periodJson, string storedJson)
        {
            return SetPeriodEntry(periodKey, periodJson, storedJson);
        }

        /// <summary>As GetParamPeriodStr, for the stored line styles.</summary>
        public static string GetLineStylePeriodStr(string periodKey, string periodJson, string storedJson)
        {
            return SetPeriodEntry(periodKey, periodJson, storedJson);
        }

        private static string SetPeriodEntry(string periodKey, string periodJson, string storedJson)
        {
            JObject byPeriod = null;
            JToken stored = null;
            if (!string.IsNullOrWhiteSpace(storedJson))
            {
                try
                {
                    stored = JToken.Parse(storedJson);
                }
                catch (Newtonsoft.Json.JsonException)
                {
                    stored = null;
                }
            }
            if (stored is JObject storedObject)
                byPeriod = storedObject;
            else
            {
                byPeriod = new JObject();
                if (stored is JArray storedList)
                    byPeriod[IndicatorParameterManager.AllPeriodKey] = storedList;
            }
            if (string.IsNullOrWhiteSpace(periodJson))
                byPeriod.Remove(periodKey);
            else
                byPeriod[periodKey] = JToken.Parse(periodJson);
            return byPeriod.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
