/*
 * Serves intraday trend requests for one security. DoWork decodes the security and field list,
 * asks DataCenter for the trend series, and converts the reply into a TrendDataResponse holding a
 * single QuotationList. TrendReplyData turns reply times into DateTime values using the
 * ConvertTimeArg from GetTimeConvertArg. ParseTrendReplyData then emits one RealtimeData per point
 * with formatted field values. Both the request and the serialized reply are logged.
 */
using Google.Protobuf;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Quotation;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZenveFen.NET.SDK
{
    /// <summary>
    /// 请求分时走势数据
    /// </summary>
    /// <remarks>
    /// 对 <see cref="TrendDataWorker"/> 来说, <see cref="DataRequest"/> 中需要使用 <see cref="collection_profile.SetSecurities(Security[])"/> 方法指定需要请求的股票, 
    /// 使用 <see cref="collection_profile.SetFieldProtocol{T}(T[])"/> 方法指定需要请求的 Filed, 使用 <see cref="collection_profile.SetDateRange(System.DateTime?, System.DateTime?)"/> 方法设置日期区间参数. 
    /// 对返回的 <see cref="DataResponse"/> 的 <see cref="DataResponse.reply_data"/> 配合使用 <see cref="TrendReplyData"/> 类来获取数据.
    /// </remarks>
    internal class TrendDataWorker : IWorker
    {
        public RequestType WorkerType
        {
            get
            {
                return RequestType.TrendData;
            }
        }

        public async Task<QuotationResponse> DoWork(ByteString byteString)
        {
            ParseByteString.ParseTrendDataRequest(byteString, out var security, out var fields);
            Weldalio.Core.Protocols.Logger.Info($"交易日志：Trend请求数据: securities:{security}, fields:{string.Join(",", fields.Select(item => item.ToString()))}", true);

            var trendDataResponse = new TrendDataResponse();

            // Exceptions from this request are not caught here and reach the caller of DoWork.
            var response = await DataCenter.Current.RequestTrendV2(security, "0", fields);

            var data = new TrendReplyData(response, GetTimeConvertArg(security));
            var quotationList = ParseTrendReplyData(security, fields, data);
            trendDataResponse.List.Add(quotationList);

            Weldalio.Core.Protocols.Logger.Info("交易日志：KLine返回数据: " + trendDataResponse.ToByteString().ToStringUtf8(), true);
            return new QuotationResponse
            {
                ResponseData = trendDataResponse.ToByteString()
            };
        }

        /// <summary>
        /// Emits one RealtimeData per trend point in reply order, timed from the point's date_time
        /// as yyyy-MM-ddTHH:mm:ss. Only requested fields present in the point are copied. A numeric
        /// value gets Value plus StrValue rounded to the price decimals, so 10.256 with 2 decimals
        /// gives "10.26". NaN values are dropped, and non-numeric ones go only into StrValue.
        /// </summary>
        private static QuotationList ParseTrendReplyData(Weldalio.Core.Security security, IEnumerable<Weldalio.Core.QuoteField> fields, TrendReplyData trendReplyData)
        {
            var quotationList = new QuotationList();
            var codeDecimal = Weldalio.Core.collection_profile.GetCodeDecimal(security);
            quotationList.Security = new Base.Security() { Market = security.Market.ToString(), Code = security.Code.ToString() };


            foreach (var data in trendReplyData.data)
            {
                var realtimeData = new RealtimeData();

                realtimeData.Time = data.date_time.ToString("yyyy-MM-ddTHH:mm:ss");

                foreach (var field in fields)
                {
                    if (data.field_values.ContainsKey(field))
                    {
                        FieldData f = new FieldData();
                        f.Id = field.FieldID;

                        var fieldValue = data.field_values[field].ToString();

                        if (double.TryParse(fieldValue, out var doubleValue))
                        {
                            if (double.IsNaN(doubleValue))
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
                        realtimeData.List.Add(f);
                    }
                }

                quotationList.List.Add(realtimeData);

            }

            return quotationList;
        }

        /// <summary>
        /// Time zone and daylight flag are looked up per security in PublicDictionary;
        /// TimeZoneConvert is fixed at minus 8 hours (-28800 seconds), and daylight conversion is
        /// turned off.
        /// </summary>
        private static Weldalio.Core.ConvertTimeArg GetTimeConvertArg(Weldalio.Core.Security security)
        {
            return new Weldalio.Core.ConvertTimeArg()
            {
                TimeZone = PublicDictionary.instance.get_time_zone(security),
                IsDayLight = PublicDictionary.instance.get_time_daylights(security),
                TimeZoneConvert = 0 - (8 * 3600),
                IsDayLightConvert = false
            };
        }
    }
}
