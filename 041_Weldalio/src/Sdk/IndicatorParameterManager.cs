using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Sdk.Helper;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The newer indicator generation's parameters and line styles, by indicator id and period key ("ALL" for every
    /// period, else the period's id): filled from the indicator's own Params/LineStyles (a JSON object of lists by
    /// period key, or one plain list meaning "ALL") when first asked, changed by the editor, and kept in the
    /// indicator cloud (IndicatorRequestHelper) for cloud indicators.
    /// </summary>
    public sealed class IndicatorParameterManager
    {
        public const string AllPeriodKey = "ALL";

        public static IndicatorParameterManager Instance { get; } = new IndicatorParameterManager();

        private readonly Dictionary<string, Dictionary<string, List<IndicatorParamModel>>> _params = new Dictionary<string, Dictionary<string, List<IndicatorParamModel>>>();
        private readonly Dictionary<string, Dictionary<string, List<IndicatorLineInfoModel>>> _lines = new Dictionary<string, Dictionary<string, List<IndicatorLineInfoModel>>>();

        private IndicatorParameterManager()
        {
        }

        /// <summary>The indicator's parameters for the period: its own entry, else the "ALL" one; empty when it has none.</summary>
        public List<IndicatorParamModel> GetIndicatorParamModels(string indicatorId, Period period)
        {
            lock (this)
            {
                return ForPeriod(ParamsOf(indicatorId), period);
            }
        }

        /// <summary>The indicator's line styles for the period, as GetIndicatorParamModels.</summary>
        public List<IndicatorLineInfoModel> GetIndicatorLineInfoModels(string indicatorId, Period period)
        {
            lock (this)
            {
                return ForPeriod(LinesOf(indicatorId), period);
            }
        }

        /// <summary>
        /// Sets the indicator's parameters for the period key: the models when given, else built from the values,
        /// names and (low, high) ranges, which run in the same order.
        /// </summary>
        public void SetParamValList(string indicatorId, string periodKey, List<double> paramValList, List<string> paramNameList,
            List<KeyValuePair<double, double>> paramMinMaxList, List<IndicatorParamModel> indicatorParamModels)
        {
            var models = indicatorParamModels ?? paramNameList.Select((name, i) => new IndicatorParamModel
            {
                ParamName = name,
                Default = paramValList[i],
                Low = paramMinMaxList[i].Key,
                High = paramMinMaxList[i].Value,
            }).ToList();
            lock (this)
            {
                ParamsOf(indicatorId)[periodKey] = models;
            }
        }

        public void SetLineInfoList(string indicatorId, List<IndicatorLineInfoModel> lineInfoModels, string periodKey)
        {
            lock (this)
            {
                LinesOf(indicatorId)[periodKey] = lineInfoModels ?? new List<IndicatorLineInfoModel>();
            }
        }

        /// <summary>Moves the indicator's stored parameters and line styles to its new id.</summary>
        public void ChangeIndicatorParamId(string oldId, string newId)
        {
            if (string.IsNullOrEmpty(oldId) || string.IsNullOrEmpty(newId) || oldId == newId)
                return;
            lock (this)
            {
                if (_params.TryGetValue(oldId, out var byPeriod))
                {
                    _params.Remove(oldId);
                    _params[newId] = byPeriod;
                }
                if (_lines.TryGetValue(oldId, out var linesByPeriod))
                {
                    _lines.Remove(oldId);
                    _lines[newId] = linesByPeriod;
                }
            }
        }

        /// <summary>Gives the target indicator the source indicator's line styles, in the cloud too when the target is a cloud one.</summary>
        public async Task CopyLineInfoListAsync(string sourceIndicatorId, string targetIndicatorId)
        {
            Dictionary<string, List<IndicatorLineInfoModel>> copy;
            lock (this)
            {
                copy = LinesOf(sourceIndicatorId).ToDictionary(p => p.Key, p => p.Value.ToList());
                _lines[targetIndicatorId] = copy;
            }
            var target = IndicatorConfig.GetIndicatorModelById(targetIndicatorId);
            if (target != null && target.IsCloudSync == (long)IndicatorCloudEnum.IsCloudSyncEnum.Cloud)
                await UploadIndicatorParameterAsync(targetIndicatorId, JsonHelper.SerializeObjectByModel(copy), target.Params);
        }

        /// <summary>Forgets the indicator's parameters and line styles, and drops those the cloud keeps for it.</summary>
        public async Task<bool> RemoveIndicatorParameterAsync(string indicatorId)
        {
            lock (this)
            {
                _params.Remove(indicatorId);
                _lines.Remove(indicatorId);
            }
            return await IndicatorRequestHelper.DeleteIndicatorUGCParameterAsync(indicatorId);
        }

        /// <summary>Keeps the indicator's line styles and parameters (their stored JSON) in the cloud; true when saved.</summary>
        public Task<bool> UploadIndicatorParameterAsync(string indicatorId, string lineStyles, string paramStr)
        {
            return IndicatorRequestHelper.SaveIndicatorUGCParameterAsync(indicatorId, lineStyles, paramStr);
        }

        /// <summary>Reads the indicator's parameters and line styles again from the cloud; without an answer the stored ones stay.</summary>
        public async Task ForceUpdateIndicatorParameterAsync(string indicatorId)
        {
            var stored = await IndicatorRequestHelper.RequestIndicatorUGCParameterAsync(indicatorId);
            if (stored == null)
                return;
            var paramsByPeriod = ParseByPeriod<IndicatorParamModel>(stored.Item2);
            var linesByPeriod = ParseByPeriod<IndicatorLineInfoModel>(stored.Item1);
            lock (this)
            {
                if (paramsByPeriod != null)
                    _params[indicatorId] = paramsByPeriod;
                if (linesByPeriod != null)
                    _lines[indicatorId] = linesByPeriod;
            }
        }

        /// <summary>Every period's line styles of the indicator; null when it has none.</summary>
        public static Dictionary<string, List<IndicatorLineInfoModel>> GetIndicatorAllLineStyleStr(string indicatorId)
        {
            lock (Instance)
            {
                var byPeriod = Instance.LinesOf(indicatorId);
                return byPeriod.Count == 0 ? null : byPeriod.ToDictionary(p => p.Key, p => p.Value.ToList());
            }
        }

        /// <summary>Every period's parameters of the indicator; null when it has none.</summary>
        public static Dictionary<string, List<IndicatorParamModel>> GetIndicatorAllParamStr(string indicatorId)
        {
            lock (Instance)
            {
                var byPeriod = Instance.ParamsOf(indicatorId);
                return byPeriod.Count == 0 ? null : byPeriod.ToDictionary(p => p.Key, p => p.Value.ToList());
            }
        }

        private static List<T> ForPeriod<T>(Dictionary<string, List<T>> byPeriod, Period period)
        {
            if (period != null && byPeriod.TryGetValue(period.Id().ToString(), out var list))
                return list;
            return byPeriod.TryGetValue(AllPeriodKey, out list) ? list : new List<T>();
        }

        private Dictionary<string, List<IndicatorParamModel>> ParamsOf(string indicatorId)
        {
            if (!_params.TryGetValue(indicatorId ?? string.Empty, out var byPeriod))
            {
                byPeriod = ParseByPeriod<IndicatorParamModel>(IndicatorConfig.GetIndicatorModelById(indicatorId)?.Params)
                           ?? new Dictionary<string, List<IndicatorParamModel>>();
                _params[indicatorId ?? string.Empty] = byPeriod;
            }
            return byPeriod;
        }

        private Dictionary<string, List<IndicatorLineInfoModel>> LinesOf(string indicatorId)
        {
            if (!_lines.TryGetValue(indicatorId ?? string.Empty, out var byPeriod))
            {
                byPeriod = ParseByPeriod<IndicatorLineInfoModel>(IndicatorConfig.GetIndicatorModelById(indicatorId)?.LineStyles)
                           ?? new Dictionary<string, List<IndicatorLineInfoModel>>();
                _lines[indicatorId ?? string.Empty] = byPeriod;
            }
            return byPeriod;
        }

        /// <summary>Stored JSON by period key, or one plain list taken as "ALL"; null when it is neither.</summary>
        private static Dictionary<string, List<T>> ParseByPeriod<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return null;
            var trimmed = json.TrimStart();
            if (trimmed.StartsWith("["))
            {
                var list = JsonHelper.DeserializeObjectByString<List<T>>(json, false);
                return list == null ? null : new Dictionary<string, List<T>> { [AllPeriodKey] = list };
            }
            return JsonHelper.DeserializeObjectByString<Dictionary<string, List<T>>>(json, false);
        }
    }
}
