using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Weldalio.Core;
using Weldalio.Sdk.GatewayPro;
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Sdk.OpsIndicators
{
    /// <summary>
    /// The option indicators of one security from the optioncalc service, over the one gateway connection
    /// (OpsIndicatorClientManager): today's trend and a period's history, as rows of quote fields (date_time and the
    /// asked indicators, through OpsIndicatorMapper). The requests follow the callers and PeriodEncoder's notes:
    /// method GetOpsTrend or GetOpsHistory, a JSON body in the snake case of the gateway's other models, and a reply
    /// whose "data" is an array of rows keyed date_time and the indicators' names. A failed query gives null.
    /// </summary>
    public static class OpsIndicatorManager
    {
        public const string TrendMethod = "GetOpsTrend";
        public const string HistoryMethod = "GetOpsHistory";

        /// <summary>Today's trend from <paramref name="startTime"/>; a serial query waits for any other serial one.</summary>
        public static Task<List<Dictionary<Field, FieldValue>>?> GetOpsTrendWithJson(Security security, List<QuoteField> fields,
            string startTime, bool isSerial)
        {
            var body = Request(security, fields);
            body["start_time"] = startTime;
            return QueryAsync(TrendMethod, body, fields, isSerial);
        }

        /// <summary>
        /// <paramref name="count"/> bars of the period before <paramref name="endTime"/> (negative: backwards; an end of 0
        /// is the latest bar).
        /// </summary>
        public static Task<List<Dictionary<Field, FieldValue>>?> GetOpsHistoryWithJson(Security security, PeriodType periodType,
            int periodValue, int count, long endTime, List<QuoteField> fields)
        {
            var body = Request(security, fields);
            body["period_type"] = periodType.ToString().ToLowerInvariant();
            body["period_value"] = periodValue;
            body["count"] = count;
            body["end_time"] = endTime;
            return QueryAsync(HistoryMethod, body, fields, false);
        }

        private static JObject Request(Security security, List<QuoteField> fields)
        {
            return new JObject
            {
                ["market"] = security.Market.ToString(),
                ["code"] = security.Code.ToString(),
                ["indicators"] = new JArray(fields.Where(OpsIndicatorMapper.QuoteFieldToIndicator.ContainsKey)
                    .Select(field => OpsIndicatorMapper.QuoteFieldToIndicator[field].ToString())),
            };
        }

        private static async Task<List<Dictionary<Field, FieldValue>>?> QueryAsync(string method, JObject body,
            List<QuoteField> fields, bool isSerial)
        {
            try
            {
                var client = await OpsIndicatorClientManager.GetInstanceAsync().ConfigureAwait(false);
                string request = body.ToString(Formatting.None);
                var (code, reply) = isSerial
                    ? await client.QuerySerialAsync(OpsIndicatorClientManager.OPSINDICATORKEY, method, request).ConfigureAwait(false)
                    : await client.QueryParallelAsync(OpsIndicatorClientManager.OPSINDICATORKEY, method, request).ConfigureAwait(false);
                if (code != GatewayClient.GatewayErrorCode.GATEWAY_ERROR_SUCCESS || string.IsNullOrEmpty(reply))
                    return null;
                return Rows(JObject.Parse(reply)["data"] as JArray, fields);
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"[OpsIndicator] {method} failed: {ex.Message}");
                return null;
            }
        }

        /// <summary>Each row's date_time and the asked indicators it holds (names matched without case).</summary>
        private static List<Dictionary<Field, FieldValue>> Rows(JArray? data, List<QuoteField> fields)
        {
            var rows = new List<Dictionary<Field, FieldValue>>();
            foreach (var row in (data ?? new JArray()).OfType<JObject>())
            {
                var values = new Dictionary<Field, FieldValue>();
                var time = row.GetValue("date_time", StringComparison.OrdinalIgnoreCase);
                if (time != null)
                    values[QuoteFields.date_time] = new FieldValue(time.Value<long>());
                foreach (var field in fields)
                {
                    if (OpsIndicatorMapper.QuoteFieldToIndicator.TryGetValue(field, out var indicator)
                        && row.GetValue(indicator.ToString(), StringComparison.OrdinalIgnoreCase) is JToken value
                        && value.Type != JTokenType.Null)
                    {
                        values[field] = new FieldValue(value.Value<double>());
                    }
                }
                rows.Add(values);
            }
            return rows;
        }
    }
}
