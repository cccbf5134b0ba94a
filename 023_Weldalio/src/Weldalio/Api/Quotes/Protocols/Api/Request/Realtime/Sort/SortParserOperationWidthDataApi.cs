/*
 * Turns a DataApi sort reply into ISortMarketReplyData. Each row's i-th value is paired with the
 * reply's i-th index id. That id maps to a field, and the rows are stored under the Intraday trade
 * class. Rows are also merged into DataPool and listed in securities in reply order. A missing
 * payload or a non-OK code sets InvalidArgument.
 */
using D = Weldalio.Core.Interfaces.DataAccess.Business;
using I = Weldalio.Core.Interfaces.Interface.Reponse;
using J = Weldalio.Core.Protocols;
using R = Weldalio.Core.Interfaces.Response;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Realtime.Sort
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Weldalio.Api.Quotes.Protocols.Dto.Sort;
    using Weldalio.Core;
    using Weldalio.Core.Interfaces.Parser;
    using Weldalio.Core.Protocols;

    internal class SortParserOperationWidthDataApi : ISortParser
    {
        #region 分析器实现

        /// <summary>
        /// 创建应答数据
        /// </summary>
        /// <returns>行情列表</returns>
        public I.ISortMarketReplyData CreateReplyData()
        {
            return new SortMarketReplyData();
        }

        /// <summary>
        /// 分析应答
        /// </summary>
        /// <param name="response">网络适配器的应答</param>
        /// <param name="data">输出的应答数据</param>
        public void Parse(R.IResponse response, I.ISortMarketReplyData data)
        {
            if (data == null)
            {
                Logger.Error("SortParserOperationWidthDataApi.ISortMarketReplyData is null");
                return;
            }

            // A null DataApiResponse, as the dispatcher sends when its query returns nothing,
            // lands in the else branch.
            if (response is DataApiResponseMessage dataApiResponseMessage && dataApiResponseMessage.DataApiResponse?.Data?.Data != null &&
                dataApiResponseMessage.DataApiResponse.ErrorCode == D.BussinessResponseCode.OK)
            {
                var dataApiResponse = dataApiResponseMessage.DataApiResponse;
                // Null when the reply lists no indexes; rows then carry no fields.
                var specificIndexId = dataApiResponse.Data.Indexes?.Select(item => item.IndexId).ToList();
                var securityDatas = dataApiResponse.Data.Data;

                var indexId = specificIndexId;
                var securityData = new I.SecurityDataDic(securityDatas.Count);
                //将行情数据存入
                data.Data = new Dictionary<string, I.SecurityDataDic>
                {
                    {
                        Api.Define.TradeClassDefinition.Intraday, securityData
                    }
                };
                data.securities = new List<Security>(securityDatas.Count);
                foreach (var responsedata in securityDatas)
                {
                    // Codes must split into exactly two parts on ':', market then code. "X" or
                    // "X:Y:Z" is skipped silently.
                    var securitys = responsedata.Code.Split(':');
                    if (securitys.Length != 2)
                        continue;

                    var security = Security.FromString(Market.Parse(securitys[0]), securitys[1]);

                    var securityDataFields = new Dictionary<Field, object>();
                    // Stops at the shorter of the index list and the row values. With 3 index ids
                    // and 2 values, only the first two fields are set. A null on either side gives
                    // no iterations, because the lifted comparison is false.
                    for (var i = 0; i < indexId?.Count && i < responsedata.Data?.Count; i++)
                    {
                        var rtfield = Core.Data.DataModelConstants.GetDataApiFieldByIndexId(indexId[i]);
                        // Index ids with no known field, or a bad one, are dropped, and the
                        // remaining positions keep their pairing.
                        if (rtfield == null || rtfield.IsBad)
                            continue;
                        securityDataFields[rtfield] = responsedata.Data[i].Value;
                    }

                    securityData[security] = securityDataFields;
                    data.securities.Add(security);
                    // The pool merge happens per row after the row is recorded in securityData and
                    // securities.
                    J.DataPool.MergeDataTable(security, securityDataFields,false);
                    // Total is reassigned on every kept row with the same value. If every row is
                    // skipped it is never set.
                    data.Total = dataApiResponse.Data.Total;
                }
            }
            else
            {
                Logger.Error("SortParserOperationWidthDataApi.ISortMarketReplyData Data is null");
                data.ErrorCode = D.BussinessResponseCode.InvalidArgument;
            }
        }

        #endregion
    }
}
