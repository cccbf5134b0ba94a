/*
 * Turns a Telsatix HTTP reply into an ITelsatixReplyData. Parse deserialises the response string
 * and stops on a nonzero status code after reporting it. Otherwise it fills the reply in order:
 * the count, the metadata keyed by DataId, then for each security a map from DataId to a scalar
 * value. Values are matched to metadata by position, and SortedSecurities keeps the securities in
 * reply order.
 */
using System.Collections.Generic;
using App.Dispatchers;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Request;
using Weldalio.Core;
using Weldalio.Core.Helpers;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Common.Extensions;

namespace Weldalio.Api.Quotes.Protocols.Dto.Telsatix
{
    public class TelsatixParserOperation : ITelsatixParser
    {
        #region Implementation of ITelsatixParser

        /// <summary>
        /// 创建Fuyao数据包
        /// </summary>
        /// <returns></returns>
        public ITelsatixReplyData CreateReplyData()
        {
            return new Realtime.Intraday.TelsatixReplyData();
        }

        /// <summary>
        /// 解析数据
        /// </summary>
        /// <param name="response">响应</param>
        /// <param name="telsatixData">Fuyao数据包</param>
        public void Parse(IResponse response, ITelsatixReplyData telsatixData)
        {
            if (response.IsBad || telsatixData == null)
            {
                return;
            }
            // Only WeldalioHttpResponseMessage carries the JSON string; any other response type
            // leaves telsatixData untouched.
            if (response is WeldalioHttpResponseMessage httpResponse)
            {
                string str = httpResponse.ResponseString;
                TelsatixResponseData telsatixResponseData = JsonHelper.NewDeserializeObjectByString<TelsatixResponseData>(str);
                // A null deserialisation result leaves the reply untouched.
                if (telsatixResponseData == null)
                {
                    return;
                }
                if (telsatixResponseData.StatusCode != 0)
                {
                    // The error goes to the handler with the Telsatix business URL, code and
                    // message; if no handler is set it is not reported. In both cases the reply
                    // stays unfilled.
                    HttpClientLogExtension.HttpHandler?.OnRequestError(DataCenterService.Current.GetBusinessUrl(ApiBusinessType.Telsatix), telsatixResponseData.StatusCode.ToString(), StringTable.Text123(), telsatixResponseData.StatusMsg);
                    return;
                }

                // From here on, Data, its MetaData and its CodeValues must be present.
                telsatixData.Count = telsatixResponseData.Data.Total;
                int metaDataCount = telsatixResponseData.Data.MetaData.Count;

                // A repeated DataId keeps the last metadata entry.
                telsatixResponseData.Data.MetaData.ForEach(g =>
                {
                    telsatixData.MetaDataInfos[g.DataId] = g;
                });

                //多加两个位置，一个是Total位置，一个是报告期位置
                int valuesCount = telsatixResponseData.Data.CodeValues.Count + 2;
                telsatixData.SortedSecurities = new List<Security>(valuesCount);
                // These replace earlier collections rather than appending, so each Parse call
                // discards previous rows.
                telsatixData.Data = new Dictionary<Security, IDictionary<string, object>>(valuesCount);
                foreach (TelsatixCodeValue codeValue in telsatixResponseData.Data.CodeValues)
                {
                    // A security repeated in the reply appears twice in SortedSecurities, but Data
                    // keeps only its last row.
                    Security security = Security.FromString(Market.Parse(codeValue.Market), codeValue.Code);
                    telsatixData.SortedSecurities.Add(security);
                    Dictionary<string, object> values = new();
                    int index = 0;
                    foreach (object value in codeValue.Values)
                    {
                        // Extra values are dropped: with 4 metadata entries and 5 values, only the
                        // first 4 are stored. With fewer values, the later fields are absent from
                        // the map rather than null.
                        if (index >= metaDataCount)
                        {
                            break;
                        }
                        string field = telsatixResponseData.Data.MetaData[index++].DataId;
                        // A JSON null is stored as null, so the field key is still present.
                        if (value == null)
                        {
                            values[field] = null;
                        }
                        else
                        {
                            // The cast relies on System.Text.Json producing JsonElement for
                            // object-typed list items; ToScalarValue turns it into a plain value.
                            object obj = JsonElementExtensions.ToScalarValue((System.Text.Json.JsonElement)value);
                            values[field] = obj;
                        }
                    }
                    telsatixData.Data[security] = values;
                }
            }
        }

        #endregion
    }
}
