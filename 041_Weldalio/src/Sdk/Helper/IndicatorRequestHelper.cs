using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Weldalio.Sdk.IndicatorCloudModel;
using Weldalio.Util;

namespace Weldalio.Sdk.Helper
{
    /// <summary>
    /// The indicator cloud client: asks for new indicator ids, reads, saves and deletes the user's indicators and
    /// drops their stored parameters, at the addresses WeldalioHttpReplaceUrl gives under UrlType, with the user's
    /// cookie, through HttpHelper. Each reply is an IndicatorCommonResponseModel (status_code 0 with its data);
    /// no reply gives null. The cloud itself is not part of this program.
    /// </summary>
    public static class IndicatorRequestHelper
    {
        /// <summary>The parameter storage's name in its addresses ({0}).</summary>
        public const string ParameterStorageName = "indicator_parameter";

        /// <summary>A new indicator id from the cloud; null when none came.</summary>
        public static async Task<string> RequestSingleIndicatorIdAsync()
        {
            var response = await RequestAsync(HttpManager.GetReplaceUrl(UrlType.RequestSingleIndicatorUUIDUrl), null);
            var id = IsSuccess(response) ? response.Data?.ToString() : null;
            return string.IsNullOrEmpty(id) ? null : id;
        }

        /// <summary>The cloud's copy of one indicator, of its type and version; null when the cloud has none.</summary>
        public static async Task<IndicatorModel> RequestSingleIndicatorAsync(string indicatorId, string indicatorType, int version)
        {
            if (string.IsNullOrEmpty(indicatorId))
                return null;
            var url = string.Format(HttpManager.GetReplaceUrl(UrlType.QueryIndicatorByIdUrl) ?? string.Empty,
                Uri.EscapeDataString(indicatorId), Uri.EscapeDataString(indicatorType ?? string.Empty), version);
            var response = await RequestAsync(url, null);
            return IsSuccess(response) && response.Data != null
                ? JsonHelper.DeserializeObjectByString<IndicatorModel>(response.Data.ToString(), false)
                : null;
        }

        /// <summary>The cloud's copies of these indicators; null when no answer came.</summary>
        public static async Task<List<IndicatorModel>> RequestIndicatorListAsync(IEnumerable<string> indicatorIds)
        {
            var response = await RequestAsync(HttpManager.GetReplaceUrl(UrlType.QueryIndicatorByIdListUrl),
                JsonHelper.SerializeObjectByModel(new { ids = indicatorIds }));
            if (!IsSuccess(response))
                return null;
            return response.Data == null ? new List<IndicatorModel>()
                : JsonHelper.DeserializeObjectByString<List<IndicatorModel>>(response.Data.ToString(), false) ?? new List<IndicatorModel>();
        }

        /// <summary>The user's indicators the cloud holds, with their versions; null when no answer came.</summary>
        public static async Task<List<CloudAvailableIndicatorModel>> RequestAvailableIndicatorsAsync()
        {
            var response = await RequestAsync(HttpManager.GetReplaceUrl(UrlType.IndicatorGatherUrl), null);
            if (!IsSuccess(response))
                return null;
            return response.Data == null ? new List<CloudAvailableIndicatorModel>()
                : JsonHelper.DeserializeObjectByString<List<CloudAvailableIndicatorModel>>(response.Data.ToString(), false) ?? new List<CloudAvailableIndicatorModel>();
        }

        /// <summary>Saves the indicator to the cloud, marked with this client's id; the cloud's reply, null when none came.</summary>
        public static Task<IndicatorCommonResponseModel> SaveIndicatorAsync(IndicatorModel indicatorModel)
        {
            return RequestAsync(HttpManager.GetReplaceUrl(UrlType.SaveSelfIndicatorUrl),
                JsonHelper.SerializeObjectByModel(new { client_id = IndicatorConfig.CurrentClientIndicatorGuid, indicator = indicatorModel }));
        }

        /// <summary>Deletes the user's indicator from the cloud; true when the cloud says it is gone.</summary>
        public static async Task<bool> TryDelectCloudCusntomIndicatorModelAsync(string indicatorId)
        {
            if (string.IsNullOrEmpty(indicatorId))
                return false;
            var response = await RequestAsync(HttpManager.GetReplaceUrl(UrlType.DeleteSelfIndicatorUrl),
                JsonHelper.SerializeObjectByModel(new { client_id = IndicatorConfig.CurrentClientIndicatorGuid, id = indicatorId }));
            return IsSuccess(response);
        }

        /// <summary>Drops the parameters and line styles stored in the cloud for the indicator; true when they are gone.</summary>
        public static async Task<bool> DeleteIndicatorUGCParameterAsync(string indicatorId)
        {
            if (string.IsNullOrEmpty(indicatorId))
                return false;
            var url = string.Format(HttpManager.GetReplaceUrl(UrlType.IndicatorParameterBatchDeleteUrl) ?? string.Empty, ParameterStorageName);
            var response = await RequestAsync(url, JsonHelper.SerializeObjectByModel(new { ids = new[] { indicatorId } }));
            return IsSuccess(response);
        }

        /// <summary>Keeps the indicator's line styles and parameters (their stored JSON) in the cloud; true when saved.</summary>
        public static async Task<bool> SaveIndicatorUGCParameterAsync(string indicatorId, string lineStyles, string paramStr)
        {
            if (string.IsNullOrEmpty(indicatorId))
                return false;
            var url = string.Format(HttpManager.GetReplaceUrl(UrlType.IndicatorParameterSaveUrl) ?? string.Empty, ParameterStorageName);
            var response = await RequestAsync(url, JsonHelper.SerializeObjectByModel(
                new IndicatorUGCParameterModel { IndicatorId = indicatorId, LineStyles = lineStyles, Params = paramStr }));
            return IsSuccess(response);
        }

        /// <summary>The line styles (Item1) and parameters (Item2) the cloud keeps for the indicator; null when no answer came.</summary>
        public static async Task<Tuple<string, string>> RequestIndicatorUGCParameterAsync(string indicatorId)
        {
            if (string.IsNullOrEmpty(indicatorId))
                return null;
            var url = string.Format(HttpManager.GetReplaceUrl(UrlType.IndicatorParameterBatchQueryUrl) ?? string.Empty, ParameterStorageName);
            var response = await RequestAsync(url, JsonHelper.SerializeObjectByModel(new { ids = new[] { indicatorId } }));
            if (!IsSuccess(response) || response.Data == null)
                return null;
            var stored = JsonHelper.DeserializeObjectByString<List<IndicatorUGCParameterModel>>(response.Data.ToString(), false)?
                .Find(p => p.IndicatorId == indicatorId);
            return stored == null ? null : Tuple.Create(stored.LineStyles, stored.Params);
        }

        /// <summary>One indicator's entry in the parameter storage.</summary>
        private sealed class IndicatorUGCParameterModel
        {
            [JsonPropertyName("id")]
            public string IndicatorId { get; set; }
            [JsonPropertyName("line_styles")]
            public string LineStyles { get; set; }
            [JsonPropertyName("params")]
            public string Params { get; set; }
        }

        internal static bool IsSuccess(IndicatorCommonResponseModel response)
        {
            return response != null && response.StatusCode == (int)IndicatorCloudEnum.RequestCloudStatusEnum.Success;
        }

        /// <summary>A GET when there is no body, else a JSON POST; the reply read as the cloud's common answer.</summary>
        private static async Task<IndicatorCommonResponseModel> RequestAsync(string url, string body)
        {
            if (string.IsNullOrEmpty(url))
                return null;
            var cookie = await CookieManager.ForceGetCookie();
            var reply = body == null
                ? await HttpHelper.HttpGetStringAsync(url, "application/json", HttpHelper.TIMEOUT, null, cookie)
                : await HttpHelper.HttpPostStringAsync(url, body, "application/json", HttpHelper.TIMEOUT, null, cookie);
            return JsonHelper.DeserializeObjectByString<IndicatorCommonResponseModel>(reply, false);
        }
    }
}
