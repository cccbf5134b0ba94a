/*
 * Turns a data-API sort reply into reply data: the ranked securities in reply order, each
 * security's field values keyed by field, and the total count. CreateReplyData supplies the empty
 * container that Parse fills. Parse also merges each security's values into the shared DataPool,
 * so a successful parse changes state beyond the passed object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Dto.Sort;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Protocols;
using IResponse = Weldalio.Core.Interfaces.Response.IResponse;

namespace App.Parsing
{
    /// <summary>
    /// 排序行情返回解析类 基于IndexCode
    /// </summary>
    internal class DataApiSortParser : ISortParser
    {
        public ISortMarketReplyData CreateReplyData()
        {
            // A new, empty container on each call; Parse later writes Data, securities, Total or
            // ErrorCode into it.
            return new SortMarketReplyData();
        }

        public void Parse(IResponse response, ISortMarketReplyData data)
        {
            if (data is null)
            {
                Logger.Error("ReplyData is null.", true);
                return;
            }

            // Any other response type, a missing inner Data list or a non-success error code goes
            // to the else branch, which marks the reply as failed.
            if (response is DataApiResponseMessage dataApiResponseMessage &&
                dataApiResponseMessage.DataApiResponse?.Data?.Data != null &&
                dataApiResponseMessage.DataApiResponse.ErrorCode == BussinessResponseCode.Success)
            {
                // Column positions in every row line up with this list, so row value i belongs to
                // indexIds[i]. When Indexes is null this stays null and no row gets any field.
                var indexIds = dataApiResponseMessage.DataApiResponse.Data.Indexes?.Select(aa => aa.IndexId).ToList();
                var apiDatas = dataApiResponseMessage.DataApiResponse.Data.Data;
                var hash = new SecurityDataDic(apiDatas.Count);
                data.Data = new Dictionary<string, SecurityDataDic>
                {
                    {TradeClassDefinition.Intraday,hash }
                };
                data.securities = new List<Security>(apiDatas.Count);
                foreach (ResponseSpecificMataData mataData in apiDatas)
                {
                    // A code must contain exactly one dot. For example, "A.B" gives market "A" and
                    // code "B", while "AB" or "A.B.C" skips the row.
                    var codes = mataData.Code.Split('.');
                    if (codes.Length != 2)
                    {
                        continue;
                    }

                    Security security = Security.FromString(Market.Parse(codes[0]), codes[1]);

                    var dics = new Dictionary<Field, object>();
                    // Stops at the shorter of the two lists, so with 3 index ids and 2 values only
                    // columns 0 and 1 are read.
                    for (int i = 0; i < indexIds?.Count && i < mataData.Data?.Count; i++)
                    {
                        var field = Weldalio.Core.Data.DataModelConstants.GetDataApiFieldByIndexId(indexIds[i]);
                        //坏的时候不赋值， 为null
                        if (field is null || field.IsBad)
                        {
                            continue;
                        }

                        dics[field] = mataData.Data[i].Value;
                    }

                    // A repeated security overwrites its earlier entry here, but it is still
                    // appended again to the list below.
                    hash[security] = dics;//方便快速取值
                    data.securities.Add(security);
                    DataPool.MergeDataTable<Field>(security, dics);
                    // Set on every row with the same value, so an empty row list leaves Total
                    // unchanged.
                    data.Total = dataApiResponseMessage.DataApiResponse.Data.Total;
                }
            }
            else
            {
                Logger.Error("response is null .", true);
                data.ErrorCode = BussinessResponseCode.APIFailedNoResult;
            }
        }
    }
}
