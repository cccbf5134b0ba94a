/*
 * Turns an indicator sort reply into the ordered list of securities and a total count, without
 * copying any field values. CreateReplyData gives the empty container that Parse fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Dto.Sort;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Protocols;
using IResponse = Weldalio.Core.Interfaces.Response.IResponse;

namespace App.Parsing
{
    /// <summary>
    /// 指数排序行情返回解析类 基于IndicatorCode+TradeClass
    /// </summary>
    internal class IndicatorSortParser : ISortParser
    {
        public ISortMarketReplyData CreateReplyData()
        {
            return new SortMarketReplyData();
        }

        public void Parse(IResponse response, ISortMarketReplyData data)
        {
            if (data is null)
            {
                Logger.Error("ReplyData is null.", true);
                return;
            }

            // Both the Indicator and Data collections must be non-empty. Otherwise, or for any
            // other response type, the reply is marked as failed.
            if (response is IndicatorResponseMessage indicatorResponseMessage &&
                indicatorResponseMessage?.IndicatorResponse?.Indicator?.Any() is true &&
                indicatorResponseMessage?.IndicatorResponse?.Data?.Any() is true)
            {
                var indicator = indicatorResponseMessage?.IndicatorResponse;
                data.securities = new List<Security>(indicator.Data.Count);
                foreach (SymbolData symbolData in indicator.Data)
                {
                    // Symbols that parse to a null or bad security are dropped, so securities can
                    // hold fewer entries than Data.
                    var sec = Security.FromString(symbolData.SymbolCode);
                    if (Security.IsNullOrBad(sec))
                    {
                        continue;
                    }

                    data.securities.Add(sec);
                }

                // Taken from the page info rather than counted from the list above, so it can
                // differ from securities.Count.
                data.Total = (uint)indicator.Page.Total;
            }
            else
            {
                Logger.Error("response is null .", true);
                data.ErrorCode = BussinessResponseCode.APIFailedNoResult;
            }
        }

    }

}
