/*
 * Fetches real-time values for a set of securities by giving each requested field to the first
 * request service in the list that claims it, then merging every service's per-security results
 * into one dictionary. Each IFieldRquestInterface implementation picks its fields through
 * IsFilter, by field type or by a fixed list, and answers GetFieldData for those fields only. The
 * caller's field list is consumed as services claim fields, so the order of services decides which
 * one serves a field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Weldalio.Core;
using Weldalio.Core.Extension;

using Weldalio.Api.Quotes.Protocols;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Request;

using Weldalio.DataModel.Business;

using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Interface.Reponse;

using Weldalio.Table.BaseModel;

using static Weldalio.Core.Data.DataModelConstants;

using Weldalio.Api.Quotes.Protocols.DataModel.Telsatix;
using Weldalio.Api.Quotes.Cache;
using System.Net;
using Weldalio.Api.Quotes.Protocols.Telsatix;
using Weldalio.Sdk.Datas.Telsatix;

namespace Weldalio.Sdk.Biz.Request
{
    public static class RealTimeDataRequest
    {
        /// <summary>
        /// Returns null when no services or no securities are given. fields is not null-checked and
        /// loses every field a service claims, so afterwards the caller's list holds only fields no
        /// service accepted.
        /// </summary>
        public static async Task<Dictionary<Security, Dictionary<Field, object>>> RequestRealTimeDataAsync(List<IFieldRquestInterface> requestServices, List<Security> securityList, List<Field> fields)
        {
            if (requestServices == null || securityList == null || securityList.Count <= 0)
                return null;

            // Sizes the outer dictionary from the security count so it need not grow; for example,
            // 100 securities give a capacity of 139.
            int initCapcity = GetDictionaryInitCapacity(securityList.Count);
            Dictionary<Security, Dictionary<Field, object>> dicResult = new Dictionary<Security, Dictionary<Field, object>>(initCapcity);
            foreach (var service in requestServices)
            {
                List<Field> iterFields = fields.Where(field => service.IsFilter(field)).ToList();
                if (iterFields.Any())
                {
                    var dicRawResult = await service.GetFieldData(securityList, iterFields);

                    // 从总字段里去掉被处理过的字段
                    fields.RemoveAll(it => iterFields.Contains(it));

                    // The claimed fields were already removed above, so a service that returns
                    // null leaves them unanswered instead of passing them to a later service.
                    if (dicRawResult == null)
                        continue;

                    foreach (var key in dicRawResult)
                    {
                        foreach (var kv in dicRawResult[key.Key])
                        {
                            // The entry is created inside the inner loop, so a security whose
                            // field map is empty gets no entry in the result.
                            if (!dicResult.ContainsKey(key.Key))
                                dicResult.Add(key.Key, new Dictionary<Field, object>());

                            // Assigns by index, so a value already set for this security and field
                            // is overwritten.
                            dicResult[key.Key][kv.Key] = kv.Value;
                        }
                    }
                }

            }


            return dicResult;
        }

        private static int GetDictionaryInitCapacity(int count)
        {
            return (int)Math.Ceiling(count / 0.72);
        }
    }

    public class RequestV2WithCache : IFieldRquestInterface
    {
        public bool IsFilter(Field field)
        {
            // Takes every quote field except the six listed below. Four of those are exactly the
            // fields RequestV3Statscalc claims, so the two services do not compete for them.
            return field is QuoteField && !_unSupportQuoteFields.Contains(field);
        }

        public async Task<Dictionary<Security, Dictionary<Field, object>>> GetFieldData(List<Security> Codes, List<Field> fields)
        {
            if (Codes.Count <= 0)
                return null;

            // Each field is converted by its FieldID to a quote field, always with
            // TradeClass.Stock.
            var quoteFields = fields.Select(field => GetQuoteField(field.FieldID, TradeClass.Stock)).ToList();

            var innerResult = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(Codes, quoteFields);
            RealtimeReplyDataWithCache result = new RealtimeReplyDataWithCache(innerResult, quoteFields);
            // The wrapper is built from the response before Reset is called on it; calling Reset
            // earlier would hand the wrapper a reset response.
            innerResult.RealTimeResponse.Reset();

            return result.Data;
        }

        private static List<Field> _unSupportQuoteFields = new List<Field>()
        {
            QuoteFields.SCZTTIME,
            QuoteFields.ZZZTTIME,
            QuoteFields.RiseLimitState,
            QuoteFields.RiseLimitType,
            QuoteFields.industry,
            QuoteFields.ZGIndustry,
        };
    }

    public class RequestV3Statscalc : IFieldRquestInterface
    {
        public bool IsFilter(Field field)
        {
            return _supportedV3StatsCalcFields.Contains(field);
        }

        public async Task<Dictionary<Security, Dictionary<Field, object>>> GetFieldData(List<Security> Codes, List<Field> fields)
        {
            if (Codes.Count <= 0)
                return null;

            var innerResult = await NewProtocol.DataCenter.RequestStatscalcRealtimeV3(Codes, fields);
            RealtimeReplyDataV3 result = new RealtimeReplyDataV3(innerResult);
            // Each returned item is reset only after RealtimeReplyDataV3 has been built from the
            // list.
            foreach (var item in innerResult)
            {
                item.Reset();
            }
            return result.data;
        }

        public static List<Field> _supportedV3StatsCalcFields = new List<Field>()
        {
            QuoteFields.SCZTTIME,
            QuoteFields.ZZZTTIME,
            QuoteFields.RiseLimitState,
            QuoteFields.RiseLimitType,
        };
    }

    /// <summary>
    /// 问财实时数据
    /// </summary>
    public class RequestIWenCai : IFieldRquestInterface
    {

        public bool IsFilter(Field field)
        {
            return field is IwencaiField;
        }

        public async Task<Dictionary<Security, Dictionary<Field, object>>> GetFieldData(List<Security> Codes, List<Field> fields)
        {
            // Unlike the two quote services, this one has no empty-security check.
            List<IwencaiField> iFields = fields.OfType<IwencaiField>().ToList();
            var wencaiResponse = await NewProtocol.DataCenter.RequestWencaiRealtime(Codes, iFields);
            var res = new RealtimeReplyData(new WencaiRealtimeReplyData(wencaiResponse, null).data.ConvertToObjectDic());
            return res.data;
        }
    }

    /// <summary>
    /// Claims every TelsatixField and sends the request with the user's cookies for the Web
    /// business domain attached.
    /// </summary>
    public class RequestTelsatix : IFieldRquestInterface
    {
        public bool IsFilter(Field field)
        {
            return field is TelsatixField;
        }


        /// <summary>
        /// Builds a DataId-to-field map for turning the reply back into fields. ToDictionary throws
        /// if two fields share a DataId, and (f as TelsatixField).DataId throws for a field that is
        /// not a TelsatixField.
        /// </summary>
        public async Task<Dictionary<Security, Dictionary<Field, object>>> GetFieldData(List<Security> Codes, List<Field> fields)
        {
            // 从字段中获取实际数据
            Dictionary<string, Field> dic = fields.ToDictionary(f => (f as TelsatixField).DataId, f => f);
            // Weldalio.Web获取cookies
            var domain = DataCenterService.Current.GetBusinessUrl(ApiBusinessType.Web);
            CookieContainer cookieContainer = UGCHelpers.MakeCookieContainer(await UGCHelpers.GetCookies(), domain);

            var model = new TelsatixRequestModel()
            {
                DataIds = fields.Select(f => (f as TelsatixField).DataId),
                Include = new CodesTelsatixRequestRangeInfo() { Codes = Codes, },
            };

            var result = await NewProtocol.DataCenter.RequestTelsatixDataWithCookie(model, cookieContainer);
            var dicResult = new Dictionary<Security, Dictionary<Field, object>>();

            if (result?.Data != null)
            {
                foreach (var keyValue in result.Data)
                {
                    // Each returned data id is looked up in the map built at the start, so an id
                    // that was not among the requested fields throws KeyNotFoundException.
                    Dictionary<Field, object> dicSecurityData = keyValue.Value.ToDictionary(it => dic[it.Key], it => it.Value);
                    dicResult[keyValue.Key] = dicSecurityData;
                }
            }


            // Returns an empty dictionary, not null, when the reply or its data is missing.
            return dicResult;
        }
    }
}
