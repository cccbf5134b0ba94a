/*
 * Parses a sort reply into ISortMarketReplyData. Failed responses become InvalidArgument and
 * timed-out ones become Timeout. A DataResponseV2 is then read either as a table file or, for an
 * industry sort, as plain text. The table path fills securities, Total and a single trade-class
 * entry in Data, and may merge rows into DataPool. The text path fills only securities.
 */
using D = Weldalio.Core.Interfaces.DataAccess.Business;
using I = Weldalio.Core.Interfaces.Interface.Reponse;
using J = Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Realtime.Sort
{
    using System.Collections.Generic;
    using System.Linq;

    using Weldalio.Api.Quotes.Protocols.Dto.Sort;
    using Weldalio.Api.Quotes.Protocols.V2;
    using Weldalio.Core;
    using Weldalio.Core.Interfaces.Parser;
    using Weldalio.Core.Interfaces.Response;
    using Weldalio.Core.Protocols;
    using Weldalio.DataModel.Business;

    internal class SortParserOperationV2 : ISortParser
    {
        /// <summary>
        /// 创建应答数据
        /// </summary>
        /// <returns>行情列表</returns>
        public Core.Interfaces.Interface.Reponse.ISortMarketReplyData CreateReplyData()
        {
            return new SortMarketReplyData();
        }

        /// <summary>
        /// 分析应答
        /// </summary>
        /// <param name="response">网络适配器的应答</param>
        /// <param name="data">输出的应答数据</param>
        public void Parse(Core.Interfaces.Response.IResponse response, Core.Interfaces.Interface.Reponse.ISortMarketReplyData data)
        {
            if (data == null)
            {
                Logger.Error("SortParserOperationV2.ISortMarketReplyData is null");
                return;
            }

            // The bad check comes first, so a response that is both bad and timed out reports
            // InvalidArgument, not Timeout.
            if (response.IsBad)
            {
                data.ErrorCode = D.BussinessResponseCode.InvalidArgument;
                return;
            }

            if (response.IsTimeOuut())
            {
                data.ErrorCode = D.BussinessResponseCode.Timeout;
                return;
            }

            // Any other response type leaves data untouched with its default error code.
            if (response is DataResponseV2 dataResponse)
            {
                if (dataResponse.IsHxFile)
                {
                    ParseFromHxFile(response, data);
                }
                else if (dataResponse.IsString && (data as SortMarketReplyData)?.RequestModel?.SortField.Equals(QuoteFields.industry) == true)
                {
                    // 获取概念板块成员列表，单独处理
                    var stocks = dataResponse.AsString();

                    // Each line "A,B,..." yields Security.FromString("A"). Lines without a comma,
                    // such as the empty piece after a trailing '\n', are dropped.
                    var secList = stocks.Split('\n')

                        // 每一行是个股信息，第一个字段是secucode
                        .Where(it => it.Contains(','))
                        .Select(it => Security.FromString(it.Substring(0, it.IndexOf(','))))
                        .ToList();

                    data.securities = secList;
                }
            }
        }

        private static void ParseFromHxFile(IResponse response, Core.Interfaces.Interface.Reponse.ISortMarketReplyData data)
        {
            // A null table leaves data untouched. An empty one yields an empty securities list and
            // no Total or Data.
            var innerData = response.ToListDictionary();

            if (innerData != null)
            {
                // 把证券集合保存至securities
                data.securities = innerData.Select(iter => Security.FromString(iter[QuoteFields.full_code].ToString())).ToList();

                if (data.securities.Count > 0)
                {
                    // 把其它响应解析保存至securityData
                    var extra = response.GetExtraDic();
                    // The total comes from the response's extra dictionary rather than the row
                    // count, since the reply may hold only one page of it.
                    data.Total = (uint)extra[QuoteFields.total_count].ValueAsInt32();

                    var tradeClassKey = TradeClass.Normal.GetTradeClassKey();
                    // The dictionary is sized to the security count and filled by SaveToDataPool
                    // after it is placed in data.Data, so data sees the rows through this shared
                    // reference.
                    var securityData = new I.SecurityDataDic(data.securities.Count);

                    data.Data = new Dictionary<string, I.SecurityDataDic>
                    {
                        {
                            tradeClassKey, securityData
                        }
                    };

                    SaveToDataPool(innerData, securityData);
                }
            }
        }

        private static void SaveToDataPool(List<Dictionary<Core.Field, object>> result,
            I.SecurityDataDic securityData)
        {
            // Rows are merged and recorded only when the first row lacks security_name. When it
            // has one, securities is still filled but securityData stays empty and DataPool is not
            // touched.
            if (!result.Any() || !result.First().ContainsKey(QuoteFields.security_name))
            {
                foreach (var dataDic in result)
                {
                    var security = Security.FromString(dataDic[QuoteFields.full_code].ToString());
                    // The false argument is passed through unchanged to DataPool.MergeDataTable.
                    DataPool.MergeDataTable(security, dataDic, false);
                    securityData[security] = dataDic;
                }
            }
        }
    }
}
