/*
 * Posts a range calculation for a block of securities and returns the parsed response. The first
 * RequestRangeCal works out the end date, checks that the security carries the block tag and a
 * numeric code, and collects the block's members. It then gets the start from the caller's
 * startTimeGetter and builds a RangeRequestModel, which the second overload serializes and posts.
 * Most failed checks return null, but ToRangeType throws for periods other than day and one
 * minute. fieldDic maps request keys to QuoteFields in both directions, and a field without an
 * entry falls back to its numeric id.
 */
using Weldalio.Util;
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Misc;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Unicode;
using System.Threading.Tasks;

namespace Weldalio.Sdk.DataApi
{
    public class CalculatorApi : Singleton<CalculatorApi>
    {
        /// <summary>
        /// Only fields listed here get a named key; every other field goes out as its FieldID.
        /// </summary>
        static readonly Dictionary<string, QuoteField> fieldDic = new()
        {
            { "index_zdf", QuoteFields.rise_percentage }
        };

        public static string ToRequestField(QuoteField field)
        {
            // When no value matches, FirstOrDefault yields a default KeyValuePair whose Key is
            // null, and the next check catches that.
            var tryGet = fieldDic.FirstOrDefault(it => it.Value == field);

            if (tryGet.Key == null || !fieldDic.ContainsKey(tryGet.Key))
                return field.FieldID.ToString();

            return tryGet.Key;
        }

        /// <summary>
        /// Reverses ToRequestField. A named key is tried first, so index_zdf gives rise_percentage;
        /// next a numeric string is read as a stock field id; anything else gives null.
        /// </summary>
        public static QuoteField FromRequestField(string key)
        {
            if (fieldDic.TryGetValue(key, out var field))
                return field;

            if (uint.TryParse(key, out var filedId))
                return DataModelConstants.GetQuoteField(filedId, TradeClass.Stock);

            return null;
        }

        /// <summary>
        /// Cookies are not sent, and gzip or deflate bodies are unpacked before they are read.
        /// </summary>
        static readonly HttpClientHandler CloudHttpHandler = new HttpClientHandler
        {
            UseCookies = false,
            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
        };

        /// <summary>
        /// A request running past 3 seconds throws; the second RequestRangeCal logs that and
        /// returns null.
        /// </summary>
        readonly HttpClient CloudHttpClient = new HttpClient(CloudHttpHandler) { Timeout = TimeSpan.FromSeconds(3) };
        readonly string RangeCalApiUrl = "http://calc.example/telsatix/official/mobileweb_tic_extapi/tic/extapi/calculate/v2/range_result";

        public async Task<RangeResponseModel> RequestRangeCal(Security security, List<QuoteField> requestlist, Period period, string endtime, Func<DateTime, Task<DateTime?>> startTimeGetter)
        {
            DateTime? end;
            // "0" means the current server time. Any other value must match yyyyMMdd exactly, or
            // the method returns null.
            if (endtime == "0")
            {
                end = DataCenter.Current.ServerTimeV2;
            }
            else
            {
                if (DateTime.TryParseExact(endtime, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var time))
                {
                    end = time;
                }
                else
                {
                    return null;
                }
            }

            // The code must parse as an int block id, and a null ServerTimeV2 also stops here.
            if (!int.TryParse($"{security.Code}", out var blockId) || end == null)
                return null;

            if (security.IsBlockSecurity() is false)
                return null;

            List<Security> securities = null;
            var block = new Block(blockId, "");
            // Only the favourites block and self or strategy blocks supply members. For any other
            // block, securities stays null and the method returns null.
            if (blockId == Blocks.my_favourite.id)
            {
                securities = await NewProtocol.SelfStock.Query();
            }
            else if (block.IsSelfBlockOrStrategyBlock())
            {
                var blockstocks = BlockStockManager.current.GetBlockSecurities(blockId);
                // Null or bad entries are dropped, so each SecurityItemModel is built from a
                // usable security.
                securities = blockstocks.Where(code => Security.IsNullOrBad(code) is false).ToList();
            }
            if (securities == null || securities.Any() is false) return null;

            // The getter receives the resolved end, and a null result cancels the request.
            var starttime = await startTimeGetter(end.Value);
            if (starttime == null) return null;

            var uid = NewProtocol.CurrentToken.Info.UserID;
            string hashcid;
            // The id is the uppercase hex MD5 of the user id with dashes removed, joined to the
            // block code by an underscore. The same user and block therefore always give the same
            // id.
            using (var md5 = MD5.Create())
                hashcid = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(uid))).Replace("-", "");
            // to_timestamp() is multiplied by 1000 to give milliseconds.
            var rangeRequestModel = new RangeRequestModel($"{hashcid}_{security.Code}",
                new()
                {
                    StartTime = starttime.Value.to_timestamp() * 1000,
                    EndTime = end.Value.to_timestamp() * 1000,
                    Type = period.ToRangeType()
                })
            {
                Fields = requestlist.Select(e => ToRequestField(e)).ToList(),
                CodeList = securities.Select(it => new SecurityItemModel(it)).ToList()
            };

            return await RequestRangeCal(rangeRequestModel);
        }

        public async Task<RangeResponseModel> RequestRangeCal(RangeRequestModel request)
        {
            // Object-typed values in the response come back as plain numbers, strings and
            // booleans, and enums are read and written by name.
            JsonSerializerOptions options = new()
            {
                Converters =
                {
                    new ObjectToActualTypeConverter(),
                    new JsonStringEnumConverter()
                }
            };

            try
            {
                var req = new HttpRequestMessage();
                var content = new StringContent(JsonSerializer.Serialize(request, options), Encoding.UTF8, "application/json");
                req.Content = content;
                req.Method = HttpMethod.Post;
                req.RequestUri = new Uri(RangeCalApiUrl);
                // SendAsync returns once the headers arrive. The body is read only for a success
                // status; any other status falls through to null without a log entry.
                using (var response = await CloudHttpClient.SendAsync(req, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        var text = await response.Content.ReadAsStringAsync();
                        return JsonSerializer.Deserialize<RangeResponseModel>(text, options);
                    }
                }
            }
            catch (Exception ex)
            {
                // Network, timeout and JSON errors all end here, and only the exception message is
                // logged.
                Core.Protocols.Logger.Error($"【RequestRangeCal】{ex.Message}", true);
            }
            return null;
        }
    }

    static class Extension
    {
        /// <summary>
        /// Only day and one minute are mapped. RequestRangeCal does not catch the exception thrown
        /// for other periods.
        /// </summary>
        public static RangeType ToRangeType(this Period period)
        {
            if (period == Periods.day)
            {
                return RangeType.day_1;
            }
            else if (period == Periods.one_min)
            {
                return RangeType.min_1;
            }

            throw new ArgumentOutOfRangeException($"【{nameof(ToRangeType)}】 {period} is not support");
        }
    }
}
