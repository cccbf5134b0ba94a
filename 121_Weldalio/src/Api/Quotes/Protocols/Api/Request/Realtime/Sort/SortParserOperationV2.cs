/*
 * Turns a version-2 sort response into market sort data. SortedCollectionReplyData supplies the
 * total and the ordered securities. RealtimeReplyData, built from the same response, supplies each
 * security's quote data, stored under one trade-class key.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Realtime.Sort
{
    internal class SortParserOperationV2 : ISortParser
    {
        public ISortMarketReplyData CreateReplyData()
        {
            return new Weldalio.Api.Quotes.Protocols.Dto.Sort.SortMarketReplyData();
        }


        public void Parse(IResponse response, ISortMarketReplyData? data)
        {
            if (response.IsBad || data == null)
            {
                return;
            }
            var weldalioResponse = response as DataResponseV2;
            if (weldalioResponse == null)
            {
                return;
            }

            SortedCollectionReplyData sortedCollection = new SortedCollectionReplyData(weldalioResponse);
            data.Total = (uint)sortedCollection.total;
            data.securities = sortedCollection.securities;
            // With no securities, Total and securities are set but Data is left untouched.
            if (data.securities.Count <= 0)
            {
                return;
            }

            string key = TradeClassHelper.GetTradeClassKey(Core.TradeClass.支持集合竞价的stock);

            var innerMethod = new Weldalio.Core.Interfaces.Interface.Reponse.SecurityDataDic(data.securities.Count);
            RealtimeReplyData realtimeData = new RealtimeReplyData(weldalioResponse);
            // innerMethod is placed in the dictionary before it is filled; the loop below writes
            // into that same object, so its entries show up under key.
            data.Data = new Dictionary<string, Weldalio.Core.Interfaces.Interface.Reponse.SecurityDataDic>() { { key, innerMethod }
           };
            foreach (var kev in realtimeData.data)
            {
                innerMethod[kev.Key] = kev.Value;
            }
        }
    }
}
