using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.FuturePro;
using Weldalio.Sdk.Internals;

namespace Weldalio.BusinessModule
{
    /// <summary>
    /// The paint grids' block requests (used by the request functions): one page of
    /// a block's securities in the grid's sort. A list the client holds (the user's self-stocks, a
    /// self-defined block, the recent list, a grid's local list) is sorted and paged by the quote
    /// server; with no sort field (QuoteFields.zero) it comes back whole and in its own order, and the
    /// caller cuts the page. Any other block is asked of the server as a sorted collection.
    /// </summary>
    public static class BlockSecurityRequestManager
    {
        /// <summary>
        /// The self-stock list of the grid's window (the user's self-stocks; the window and source name
        /// the grid that asks, the list is the one the product keeps). A grid of the futures favourites
        /// gets the self-stocks of the futures markets, one of the stock favourites the others, any other
        /// kind the whole list.
        /// </summary>
        public static Task<SortedSecurityReply> GetSortSelfSecurities(WatchListType watchListType, string windowId, bool isFromDiyWidget,
            bool isFromFuturesSmallWindow, string requestKey, SortArgs sortArgs)
        {
            var securities = SelfStockManager.instance.Query();
            if (watchListType == WatchListType.Futures || watchListType == WatchListType.Stock)
            {
                securities = securities.Where(it => it.Market.IsFuturesSelf() == (watchListType == WatchListType.Futures)).ToList();
            }
            return GetSortListSecurities(securities, sortArgs);
        }

        /// <summary>
        /// A block's page: a self-defined block's and the recent list's securities are held here, any
        /// other block is the server's sorted collection of its id.
        /// </summary>
        public static async Task<SortedSecurityReply> GetSortSecuritiesByBlockid(Block block, SortArgs sortArgs, Security security)
        {
            if (block.isBlockStockId)
            {
                return await GetSortListSecurities(BlockStockManager.current.GetBlockSecurities(block.id), sortArgs);
            }
            if (block == Blocks.my_recent)
            {
                return await GetSortListSecurities(UserConfig.Current.securities, sortArgs);
            }
            DataResponseV2 response = await DataCenterWrap.RequestSortedCollectionV2(block.id, sortArgs);
            var reply = new SortedCollectionReplyData(response, sortArgs);
            return new SortedSecurityReply
            {
                securities = reply.securities ?? new List<Security>(),
                total = reply.total,
                isTimeOut = DataResponseV2Extension.IsTimeOutResponse(new[] { response }),
            };
        }

        /// <summary>A grid's local securities, sorted and paged by the server.</summary>
        public static async Task<SortedSecurityReply> GetSortLocalSecurities(List<Security> securities, SortArgs sortArgs)
        {
            IEnumerable<DataResponseV2> responses = (await DataCenterWrap.RequestSortedSecuritiesV2(securities, sortArgs)).ToList();
            var reply = new SortedCollectionReplyData(responses, sortArgs);
            return new SortedSecurityReply
            {
                securities = reply.securities ?? new List<Security>(),
                total = reply.total,
                isTimeOut = DataResponseV2Extension.IsTimeOutResponse(responses),
            };
        }

        private static Task<SortedSecurityReply> GetSortListSecurities(List<Security> securities, SortArgs sortArgs)
        {
            var list = (securities ?? new List<Security>()).Where(it => !Security.IsNullOrBad(it)).ToList();
            if (list.Count == 0 || sortArgs.sort_by == null || sortArgs.sort_by.FieldID == QuoteFields.zero.FieldID)
            {
                return Task.FromResult(new SortedSecurityReply { securities = list, total = list.Count });
            }
            return GetSortLocalSecurities(list, sortArgs);
        }
    }
}
