/*
 * Serves snapshot quote requests for several securities and fields at once. DoWork decodes the
 * securities and field list, RequestQuotationFieldsData collects DataCenter replies, and
 * ParseQuotationFieldsData turns them into a RealtimeResponse with one SecurityData per security.
 * The industry field is handled apart: it is fetched by its own request and merged with the
 * regular realtime reply before parsing. A failed fetch is logged, rethrown, and answered by
 * DoWork with a QuotationResponse that carries only ErrorMessage.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Quotation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZenveFen.NET.SDK
{
    /// <summary>
    /// 请求行情数据
    /// </summary>
    /// <remarks>
    /// 对 <see cref="RealTimeWorker"/> 来说, <see cref="Weldalio.Core.Protocols.DataRequest"/> 中需要使用 <see cref="Weldalio.Core.collection_profile.SetSecurities"/> 方法指定需要请求的股票, 
    /// 使用 <see cref="Weldalio.Core.collection_profile.SetFieldProtocol{T}(T[])"/> 方法指定需要请求的 Filed, 使用 <see cref="Weldalio.Core.collection_profile.SetDateRange(System.DateTime?, System.DateTime?)"/> 方法设置日期区间参数. 
    /// 对返回的 <see cref="Weldalio.Core.Protocols.DataResponse"/> 的 <see cref="Weldalio.Core.Protocols.DataResponse.reply_data"/> 配合使用 <see cref="Weldalio.Core.RealtimeReplyData"/> 类来获取数据.
    /// </remarks>
    internal class RealTimeWorker : IWorker
    {
        public RequestType WorkerType
        {
            get
            {
                return RequestType.RealTime;
            }
        }

        public async Task<QuotationResponse> DoWork(ByteString byteString)
        {
            // The parser's return value is ignored; its outputs are used as it left them.
            ParseByteString.ParseRealtimeRequest(byteString, out var requestSecurities, out var requestFields);
            IEnumerable<DataResponseV2> dataV2;
            try
            {
                dataV2 = await RequestQuotationFieldsData(requestSecurities, requestFields);
            }
            catch (Exception e)
            {
                // A failed request is answered with its error, so the page still gets a reply.
                return new QuotationResponse() { ErrorMessage = e.Message };
            }
            return ParseQuotationFieldsData(dataV2, requestSecurities, requestFields);
        }

        /// <summary>
        /// 请求行情数据
        /// </summary>
        /// <param name="securities">请求的证券</param>
        /// <param name="fields">请求的行情字段</param>
        /// <returns></returns>
        private async Task<IEnumerable<DataResponseV2>> RequestQuotationFieldsData(IEnumerable<Weldalio.Core.Security> securities, IEnumerable<Weldalio.Core.QuoteField> fields)
        {
            // Copying to a list lets industry be removed without changing the caller's field
            // sequence.
            var quotationFields = fields.ToList();
            List<DataResponseV2> result = new List<DataResponseV2>();

            try
            {
                // Industry is taken out of the realtime field list and requested through
                // RequestBelongIndustryNameV2; its reply goes first in result, ahead of the
                // realtime replies.
                if (quotationFields.Contains(QuoteFields.industry))
                {
                    quotationFields.Remove(QuoteFields.industry);
                    var industry = await DataCenter.Current.RequestBelongIndustryNameV2(securities);
                    result.Add(industry);
                }

                var response = await DataCenter.Current.RequestRealtimeV2(securities, quotationFields);

                result.AddRange(response);
            }
            catch (Exception e)
            {
                Logger.Error("交易请求行情数据异常，Message: " + e.ToString(), true);
                // The exception is rethrown so DoWork can put its message into ErrorMessage; the
                // full stack trace is kept only in this log.
                throw;
            }
            return result;
        }

        /// <summary>
        /// 解析股票数据
        /// </summary>
        /// <returns></returns>
        private QuotationResponse ParseQuotationFieldsData(IEnumerable<DataResponseV2> dataResponseV2s, IEnumerable<Weldalio.Core.Security> securities, IEnumerable<Weldalio.Core.QuoteField> fields)
        {
            var reponse = new QuotationResponse();
            var realtimeResponse = new RealtimeResponse();

            // The full field list, still including industry, is passed so RealtimeReplyData can
            // match values from both kinds of reply.
            var data = new RealtimeReplyData(dataResponseV2s, securities, fields.ToList());
            foreach (var kvp in data.data)
            {
                var securityData = new SecurityData();

                // Null-conditional access keeps a null security key from throwing; Market and Code
                // then stay null.
                securityData.Security = new Base.Security() { Market = kvp.Key?.Market?.ToString(), Code = kvp.Key?.Code?.ToString() };
                var codeDecimal = Weldalio.Core.collection_profile.GetCodeDecimal(kvp.Key);

                foreach (var fieldKvp in kvp.Value)
                {
                    // A field with no key or no value is left out rather than sent empty.
                    if (fieldKvp.Key == null || fieldKvp.Value == null)
                    {
                        continue;
                    }

                    FieldData f = new FieldData();
                    f.Id = fieldKvp.Key.FieldID;

                    var fieldValue = fieldKvp.Value.ToString();

                    // A number gets Value plus StrValue rounded to the security's price decimals,
                    // so 3.14159 with 3 decimals gives "3.142". NaN values are omitted, and other
                    // text goes only into StrValue.
                    if (Double.TryParse(fieldValue, out var doubleValue))
                    {
                        if (Double.IsNaN(doubleValue))
                        {
                            continue;
                        }
                        f.Value = doubleValue;
                        f.StrValue = doubleValue.ToString($"F{codeDecimal}");
                    }
                    else
                    {
                        f.StrValue = fieldValue;
                    }

                    securityData.Fields.Add(f);
                }
                realtimeResponse.List.Add(securityData);
            }
            reponse.ResponseData = realtimeResponse.ToByteString();
            return reponse;
        }
    }
}
