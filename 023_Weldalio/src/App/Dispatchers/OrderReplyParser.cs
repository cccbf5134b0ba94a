/*
 * Turns data responses into order reply items appended to one reply object, which CreateReplyData
 * supplies and Parse fills across possibly several responses. Parse leaves the reply unchanged for
 * bad responses, for responses that are not DataResponse, and when data is null. It sets ErrorCode
 * to -1 when the DataResponse itself is bad. Otherwise it converts each stock order record,
 * decoding price and count ascending for pushed responses and descending otherwise.
 */
using System.Collections.Generic;
using DataProtocolHandlers;
using Weldalio.Api.Quotes;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Newtonsoft.Json;

namespace App.Dispatchers
{
    internal class OrderReplyParser : IOrderReplyParser
    {
        public IOrderReplyData CreateReplyData()
        {
            return new OrderReplyData();
        }

        public void Parse(IOrderQuoteParameter parameter, IResponse response, ref IOrderReplyData data)
        {
            if (response.IsBad || data == null)
            {
                return;
            }

            if (response is not DataResponse it)
            {
                return;
            }

            if (it.IsBad)
            {
                data.ErrorCode = -1;
                return;
            }

            // The list is created lazily, so items from later responses are added to those already
            // parsed instead of replacing them.
            if (data.Data == null)
            {
                data.Data = new List<IOrderReplyItem>();
            }

            // A null record list still leaves Data as an empty list, so IsBad reports the reply as
            // bad.
            var stockOrderDataList = it.AsStockOrderDataList();
            if (stockOrderDataList == null)
            {
                return;
            }

            var direction = Direction.Descending;
            if (it.IsPushResponse)
            {
                direction = Direction.Ascending;
            }

            foreach (var stockOrderData in stockOrderDataList)
            {
                var orderReplyItem = new OrderReplyItem
                {
                    Time = (uint)stockOrderData.info.m_lTime,
                    Price = stockOrderData.info.m_hxPrice.Apply(direction),
                    Count = stockOrderData.info.m_hxCount.Apply(direction),
                    Record = (uint)stockOrderData.info.m_nRecord,
                    Total = (uint)stockOrderData.info.m_nTotal,
                    Oldcode = stockOrderData.code,
                    OldMarket = stockOrderData.Market,
                    OrderOptions = (uint)stockOrderData.info.m_nOrderLength,
                    Volumes = stockOrderData.volumes
                };
                data.Data!.Add(orderReplyItem);
            }
        }
    }
}
